/*
 * Immutable description of the timestamp units, the quality ID lookup table, and the measurement
 * rate unit and precision.
 */
namespace Lorsavo.OXApi.Types
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Maximum measurement rate of sensor and information about timestamp
    /// </summary>
    public class MeasurementInfo
    {
        /// <summary>
        /// The ReadOnlyDictionary stops callers from adding or removing entries through it, but it
        /// wraps the caller's dictionary and reflects later changes to it. A QualityId from Profile
        /// or MeasurementValue is looked up here. A missing ID makes the indexer throw
        /// KeyNotFoundException, which TryGetValue avoids.
        /// </summary>
        public MeasurementInfo(
            string[] timeStampUnits,
            ReadOnlyDictionary<int, string> qualityValues,
            string measurementRateUnit,
            int measurementRatePrecision)
        {
            TimeStampUnits = timeStampUnits;
            QualityValues = qualityValues;
            MeasurementRateUnit = measurementRateUnit;
            MeasurementRatePrecision = measurementRatePrecision;
        }

        /// <summary>
        /// Possible unit values for timestamp (usecs or msecs)
        /// </summary>
        public string[] TimeStampUnits { get; }

        /// <summary>
        /// Conversion table for quality value ID
        /// </summary>
        public ReadOnlyDictionary<int, string> QualityValues { get; }

        /// <summary>
        /// Current measuremnt rate unit of sensor
        /// </summary>
        public string MeasurementRateUnit { get; }

        /// <summary>
        /// Current measuremnt rate precision of sensor
        /// </summary>
        public int MeasurementRatePrecision { get; }
    }
}
