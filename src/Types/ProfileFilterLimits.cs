/*
 * Immutable bounds for ProfileFilter.MovingAverageLength, created only inside this assembly.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Sensor specific limits for configuring length of profile filter
    /// </summary>
    public class ProfileFilterLimits
    {
        /// <summary>
        /// Minimum and maximum are stored without an order check. With limits 1 and 64, a window
        /// length of 65 lies outside the range.
        /// </summary>
        internal ProfileFilterLimits(int minimumLength, int maximumLength)
        {
            MinimumLength = minimumLength;
            MaximumLength = maximumLength;
        }

        /// <summary>
        /// Minimum value for parameter length of the profile filter (moving average)
        /// </summary>
        public int MinimumLength { get; }

        /// <summary>
        /// Maximum value for parameter length of the profile filter (moving average)
        /// </summary>
        public int MaximumLength { get; }
    }
}
