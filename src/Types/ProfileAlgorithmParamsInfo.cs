/*
 * Immutable set of three unit strings for the profile algorithm parameters: minimal peak height,
 * threshold and minimal peak width.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Contains device specific limits and ranges of values and parameters of laser profile
    /// </summary>
    public class ProfileAlgorithmParamsInfo
    {
        /// <summary>
        /// Each unit string is stored as given, null included. Nothing here ties a unit to a
        /// numeric value, so callers must pair each unit with the matching value in Parameters
        /// themselves.
        /// </summary>
        public ProfileAlgorithmParamsInfo(string minPeakHeightUnit, string thresholdUnit, string minPeakWidthUnit)
        {
            MinPeakHeightUnit = minPeakHeightUnit;
            ThresholdUnit = thresholdUnit;
            MinPeakWidthUnit = minPeakWidthUnit;
        }

        /// <summary>
        /// Unit of minimal peak height (Min), in sensor coordinates (with the current precision and unit) 
        /// </summary>
        public string MinPeakHeightUnit { get; }

        /// <summary>
        /// Unit of profile threshold, in sensor coordinates (with the current precision and unit) 
        /// </summary>
        public string ThresholdUnit { get; }

        /// <summary>
        /// Unit of minimal peak width (MinPeakWidthUnit), in sensor coordinates (with the current precision and unit)
        /// </summary>
        public string MinPeakWidthUnit { get; }
    }
}
