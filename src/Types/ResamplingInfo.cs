/*
 * Immutable unit, precision and range for the resampling grid, created only inside this assembly.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Contains all details about unit and precision for resampling grid
    /// </summary>
    public class ResamplingInfo
    {
        /// <summary>
        /// Values are stored as given, with no check that MinimumGridValue does not exceed
        /// MaximumGridValue. The unit is a free-form string and the precision an integer.
        /// </summary>
        internal ResamplingInfo(string gridUnit, int gridPrecision, double minimumGridValue, double maximumGridValue)
        {
            GridUnit = gridUnit;
            GridPrecision = gridPrecision;
            MinimumGridValue = minimumGridValue;
            MaximumGridValue = maximumGridValue;
        }

        /// <summary>
        /// Unit for resampling grid
        /// </summary>
        public string GridUnit { get; }

        /// <summary>
        /// Precision for resampling grid
        /// </summary>
        public int GridPrecision { get; }

        /// <summary>
        /// Minimum value (without factor) for resamplig grid
        /// </summary>
        public double MinimumGridValue { get; }

        /// <summary>
        /// Maximum value (without factor) for resampling grid
        /// </summary>
        public double MaximumGridValue { get; }
    }
}
