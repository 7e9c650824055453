/*
 * Immutable wrapper around the array of transmittable measurement types. The array is kept by
 * reference, so the caller's changes remain visible.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Configuration of transmission MeasurementValues
    /// </summary>
    public class MeasurementValuesInfo
    {
        public MeasurementValuesInfo(MeasurementType[] measurementTypes)
        {
            MeasurementTypes = measurementTypes;
        }

        /// <summary>
        /// Get all possible values for transmission
        /// </summary>
        public MeasurementType[] MeasurementTypes { get; }
    }
}
