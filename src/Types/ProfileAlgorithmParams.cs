/*
 * Immutable pairing of an algorithm ID with its Parameters object, which is kept by reference.
 */
namespace Lorsavo.OXApi.Types
{
    public class ProfileAlgorithmParams
    {
        public int AlgorithmId { get; }
        public Parameters Parameters { get; }

        public ProfileAlgorithmParams(int algorithmId, Parameters parameters)
        {
            AlgorithmId = algorithmId;
            Parameters = parameters;
        }
    }
}
