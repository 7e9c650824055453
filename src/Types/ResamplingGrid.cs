/*
 * Immutable resampling setting made of an enable flag and a grid factor.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    ///Configuration of measurement value resampling
    /// </summary>
    public class ResamplingGrid
    {
        /// <summary>
        /// GridValue is stored as given and is not checked against any range here. ResamplingInfo
        /// carries MinimumGridValue and MaximumGridValue for that comparison.
        /// </summary>
        public ResamplingGrid(bool enabled, double gridValue)
        {
            Enabled = enabled;
            GridValue = gridValue;
        }

        /// <summary>
        /// Resampling mode
        /// True: local filter behaviour
        /// False: the following filter chain is applied after the resampling
        /// </summary>
        public bool Enabled { get; }

        /// <summary>
        /// Grid value (for gumbel filter) as a factor, which defines the resampling grid 
        /// (grid Multiplied by the confidence interval CurrentMeasurementRangeThis value 
        /// can be set between 0.1 to 2, with 0.5 steps. This variable is unitless.
        /// A grid value of 1 means that 95% (=conf.) of all points lie in the grid.
        /// </summary>
        public double GridValue { get; }
    }
}
