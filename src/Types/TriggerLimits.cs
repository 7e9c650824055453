/*
 * Immutable bounds for the trigger timer and the encoder step count.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Defines the limitations of available timers and encode steps. The encoder will be active if the parameter EncodeSteps is not zero.
    /// </summary>
    public class TriggerLimits
    {
        /// <summary>
        /// The four values are stored without checking that each minimum does not exceed its
        /// maximum. A Trigger's Time is read against MinTime and MaxTime, and its EncodeSteps
        /// against MinSteps and MaxSteps. For example, with limits 1 to 1000 a Time of 0 lies
        /// outside the range.
        /// </summary>
        public TriggerLimits(int minTime, int maxTime, int minSteps, int maxSteps)
        {
            MinTime = minTime;
            MaxTime = maxTime;
            MinSteps = minSteps;
            MaxSteps = maxSteps;
        }

        /// <summary>
        /// Minimum possible trigger frequency for short-timed trigger (ms)
        /// </summary>
        public int MinTime { get; }

        /// <summary>
        /// Maximum supported trigger frequency for short-timed trigger (ms)
        /// </summary>
        public int MaxTime { get; }

        /// <summary>
        /// Minimum number of steps for encoder triggering
        /// </summary>
        public int MinSteps { get; }

        /// <summary>
        /// Maximum number of steps for encoder triggering
        /// </summary>
        public int MaxSteps { get; }
    }
}
