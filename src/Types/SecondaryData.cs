/*
 * Immutable snapshot of sensor counters and health readings, filled once through the constructor
 * and exposed as read-only properties.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Contains general secondary information about the sensor, e.g. operation time, estimated remaining time until maintenance...
    /// </summary>
    public class SecondaryData
    {
        /// <summary>
        /// Values are stored as given, with no range checks. The units are the ones stated on each
        /// property, so a temperature of 300 means 300 K and an operating voltage of 24000 means
        /// 24000 mV.
        /// </summary>
        public SecondaryData(int bootUpCounter, int operationTime, int upTime, int temperature, int operatingVoltage)
        {
            BootUpCounter = bootUpCounter;
            OperationTime = operationTime;
            UpTime = upTime;
            Temperature = temperature;
            OperatingVoltage = operatingVoltage;
        }

        /// <summary>
        /// Counts the number of all power up/on cycles of the sensor
        /// </summary>
        public int BootUpCounter { get; }

        /// <summary>
        /// Sum of power on/off cycles in seconds
        /// </summary>
        public int OperationTime { get; }

        /// <summary>
        /// Counts power on cycle in seconds
        /// </summary>
        public int UpTime { get; }

        /// <summary>
        /// Actual temperature of the sensor in K
        /// </summary>
        public int Temperature { get; }

        /// <summary>
        /// Actual operating voltage in mV
        /// </summary>
        public int OperatingVoltage { get; }
    }
}
