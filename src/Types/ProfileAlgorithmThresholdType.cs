/*
 * Immutable pair of an integer type ID and its name, both stored exactly as passed.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Device dependent profile algorithm threshold type 
    /// </summary>
    public class ProfileAlgorithmThresholdType
    {
        public int TypeId { get; }
        public string Name { get; }

        public ProfileAlgorithmThresholdType(int typeId, string name)
        {
            TypeId = typeId;
            Name = name;
        }
    }
}
