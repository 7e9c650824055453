/*
 * Immutable pair of an algorithm name and its device-wide ID.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// A device dependent profile algorithm (e.g. Maximum, Center of Gravity...)
    /// </summary>
    public class ProfileAlgorithm
    {
        /// <summary>
        /// The name comes first in the constructor. AlgorithmId in ProfileAlgorithmParams and
        /// ProfileAlgorithmParamsLimits carries an ID of this kind.
        /// </summary>
        public ProfileAlgorithm(string name, int id)
        {
            Name = name;
            Id = id;
        }

        /// <summary>
        /// Name of algorithm
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Device wide unique algorithm ID
        /// </summary>
        public int Id { get; }
    }
}
