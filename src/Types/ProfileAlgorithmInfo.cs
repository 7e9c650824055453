/*
 * Immutable wrapper around the device's ProfileAlgorithm array, stored by reference. An empty
 * array leaves no algorithm to choose.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Used for configuring the profile algorithm
    /// </summary>
    public class ProfileAlgorithmInfo
    {
        public ProfileAlgorithmInfo(ProfileAlgorithm[] algorithms)
        {
            Algorithms = algorithms;
        }

        /// <summary>
        /// Device dependent list of available profile algorithms
        /// </summary>
        public ProfileAlgorithm[] Algorithms { get; }
    }
}
