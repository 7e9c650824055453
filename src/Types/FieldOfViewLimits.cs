/*
 * Immutable bounds for configuring a FieldOfView: the farthest left and right X limits, a minimum
 * width and a height range.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Is used for defining the height of measuring field in relation to a sensor part at a specific offset.
    /// </summary>
    public class FieldOfViewLimits
    {
        /// <summary>
        /// All five doubles are stored as given with no ordering checks, so MinHeight may exceed
        /// MaxHeight. For example, with MinWidth 10, a LimitLeft of -3 and LimitRight of 5 are only
        /// eight apart and fall short.
        /// </summary>
        public FieldOfViewLimits(double maxXMinus, double maxXPlus, double minWidth, double minHeight, double maxHeight)
        {
            MaxXMinus = maxXMinus;
            MaxXPlus = maxXPlus;
            MinWidth = minWidth;
            MinHeight = minHeight;
            MaxHeight = maxHeight;
        }

        /// <summary>
        /// Maximum left measuring field limit 
        /// </summary>
        public double MaxXMinus { get; }

        /// <summary>
        /// Maximum right measuring field limit 
        /// </summary>
        public double MaxXPlus { get; }

        /// <summary>
        /// Minimum width of the measurement field limits 
        /// </summary>
        public double MinWidth { get; }

        /// <summary>
        /// Minimum height of the measurement field limits 
        /// </summary>
        public double MinHeight { get; }

        /// <summary>
        /// Maximum height of the measurement field limits 
        /// </summary>
        public double MaxHeight { get; }
    }
}
