/*
 * Immutable moving-average filter setting made of an enable flag and a window length.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Used for configure profile filter
    /// </summary>
    public class ProfileFilter
    {
        /// <summary>
        /// The length parameter becomes MovingAverageLength. ProfileFilterLimits gives its allowed
        /// range, which is not enforced here.
        /// </summary>
        public ProfileFilter(bool enabled, int length)
        {
            Enabled = enabled;
            MovingAverageLength = length;
        }

        /// <summary>
        /// Flag for activation profile filter
        /// </summary>
        public bool Enabled { get; }

        /// <summary>
        /// Window length of profile filter
        /// </summary>
        public int MovingAverageLength { get; }
    }
}
