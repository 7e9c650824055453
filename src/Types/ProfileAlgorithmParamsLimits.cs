/*
 * Immutable pairing of an algorithm ID with the ProfileAlgorithmParamsLimit that bounds that
 * algorithm's parameters.
 */
namespace Lorsavo.OXApi.Types
{
    public class ProfileAlgorithmParamsLimits
    {
        public int AlgorithmId { get; }
        public ProfileAlgorithmParamsLimit Limit { get; }

        public ProfileAlgorithmParamsLimits(int algorithmId, ProfileAlgorithmParamsLimit limit)
        {
            AlgorithmId = algorithmId;
            Limit = limit;
        }
    }
}
