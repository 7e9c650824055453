/*
 * Immutable lists of the selectable X and Z resolutions.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Value pairs of available X and Z resolutions
    /// </summary>
    public class ResolutionInfo
    {
        /// <summary>
        /// Both arrays are stored by reference, and nothing requires them to have equal lengths.
        /// </summary>
        public ResolutionInfo(int[] xResolutions, int[] zResolutions)
        {
            XResolutions = xResolutions;
            ZResolutions = zResolutions;
        }

        /// <summary>
        /// Available X resolutions
        /// </summary>
        public int[] XResolutions { get; }

        /// <summary>
        /// Available Z resolutions
        /// </summary>
        public int[] ZResolutions { get; }
    }
}
