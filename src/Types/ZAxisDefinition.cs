/*
 * Immutable pair of a Z axis definition ID and its name.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// A reference position that can be added to the Z value
    /// </summary>
    public class ZAxisDefinition
    {
        public ZAxisDefinition(int id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// The device wide unique ID of the definition
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Name of the definition
        /// </summary>
        public string Name { get; }
    }
}
