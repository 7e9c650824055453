/*
 * Immutable pair of the currently configured X and Z resolutions as integers.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Value pair for actual configured x and z resolution
    /// </summary>
    public class Resolution
    {
        /// <summary>
        /// The lowercase parameter names map one to one onto XResolution and ZResolution, with no
        /// range check.
        /// </summary>
        public Resolution(int xresolution, int zresolution)
        {
            XResolution = xresolution;
            ZResolution = zresolution;
        }

        /// <summary>
        /// Actual X resolution
        /// </summary>
        public int XResolution { get; }

        /// <summary>
        /// Actual Z resolution
        /// </summary>
        public int ZResolution { get; }
    }
}
