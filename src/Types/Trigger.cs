/*
 * Immutable trigger setting made of mode and option IDs plus the timer and encoder step values.
 */
namespace Lorsavo.OXApi.Types
{
    public class Trigger
    {
        /// <summary>
        /// Values are stored without checks. TriggerInfo lists the mode and option IDs, and
        /// TriggerLimits carries MinTime/MaxTime and MinSteps/MaxSteps, so a caller building a
        /// request should compare Time and EncodeSteps against those first.
        /// </summary>
        public Trigger(int mode, int option, int time, int encodeSteps)
        {
            Mode = mode;
            Option = option;
            Time = time;
            EncodeSteps = encodeSteps;
        }

        /// <summary>
        /// Active trigger mode ID. Currently any trigger input can be configured
        /// Check the trigger modes in the response of the trigger info request
        /// </summary>
        public int Mode { get; }

        /// <summary>
        /// Active mode option ID. Currently any trigger input can be configured
        /// Check the trigger options in the response of the trigger info request
        /// </summary>
        public int Option { get; }

        /// <summary>
        /// Trigger frequency for short-timed trigger (ms) 
        /// </summary>
        public int Time { get; }

        /// <summary>
        /// Number of Steps for encoder triggering
        /// </summary>
        public int EncodeSteps { get; }
    }
}
