/*
 * Immutable minimum and maximum exposure time, created only within this assembly through the
 * internal constructor.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Is used for defining the limitations of the laser exposure time.
    /// </summary>
    public class ExposureTimeLimits
    {
        /// <summary>
        /// Both values are stored without checking their order.
        /// </summary>
        internal ExposureTimeLimits(int minimum, int maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }
        /// <summary>
        /// Minimum exposure time in ms
        /// </summary>
        public int Minimum { get; }

        /// <summary>
        /// Maximum exposure time in ms
        /// </summary>
        public int Maximum { get; }
    }
}
