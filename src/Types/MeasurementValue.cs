/*
 * Immutable measurement record: status flags, digital output states, timestamp, encoder value,
 * measurement rate and the value array.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// 	Contains measurement value from device
    /// </summary>
    public class MeasurementValue
    {
        /// <summary>
        /// Arrays are stored by reference, and DigitalOuts and Values are taken as delivered with
        /// no length check. The constructor takes timeStamp before encoderValue, while the
        /// properties declare EncoderValue first, so positional callers must follow the constructor
        /// order. MeasurementInfo.QualityValues maps QualityId to its text.
        /// </summary>
        public MeasurementValue(int qualityId, bool configMode, bool alarm, bool[] digitalOuts, double timeStamp, int encoderValue, double measurementRate, double[] values)
        {
            QualityId = qualityId;
            ConfigMode = configMode;
            Alarm = alarm;
            DigitalOuts = digitalOuts;
            TimeStamp = timeStamp;
            EncoderValue = encoderValue;
            MeasurementRate = measurementRate;
            Values = values;
        }

        /// <summary>
        /// ID of quality value
        /// </summary>
        public int QualityId { get; }

        /// <summary>
        /// Flag indicating that the measurement value was measured in config state
        /// </summary>
        public bool ConfigMode { get; }

        /// <summary>
        /// General alarm indicator
        /// </summary>
        public bool Alarm { get; }

        /// <summary>
        /// Array with values of digital outputs
        /// </summary>
        public bool[] DigitalOuts { get; }

        /// <summary>
        /// Value of incremental encoder
        /// </summary>
        public int EncoderValue { get; }

        /// <summary>
        /// 	Measurement ticket
        /// </summary>
        public double TimeStamp { get; }

        /// <summary>
        /// Measurement rate
        /// </summary>
        public double MeasurementRate { get; }

        /// <summary>
        /// Measurement values
        /// </summary>
        public double[] Values { get; }
    }
}
