/*
 * Immutable catalogue of trigger choices: the time unit, all modes and all options.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Contains the unit of the trigger time and a list of all configurable trigger modes
    /// </summary>
    public class TriggerInfo
    {
        /// <summary>
        /// Each TriggerMode lists its supported options as integer IDs in its Options array, while
        /// TriggerOptions supplies the names for those IDs. All arrays are stored by reference.
        /// </summary>
        public TriggerInfo(string timeUnit, TriggerMode[] triggerModes, TriggerOption[] triggerOptions)
        {
            TimeUnit = timeUnit;
            TriggerModes = triggerModes;
            TriggerOptions = triggerOptions;
        }

        /// <summary>
        /// Unit of trigger time
        /// </summary>
        public string TimeUnit { get; }

        /// <summary>
        /// List of configurable trigger modes
        /// </summary>
        public TriggerMode[] TriggerModes { get; }

        /// <summary>
        /// List of configurable trigger options
        /// </summary>
        public TriggerOption[] TriggerOptions { get; }
    }
}
