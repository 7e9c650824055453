/*
 * Immutable pair of a process interface ID and its name.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// A real time ethernet protocol of the sensor
    /// </summary>
    public class ProcessInterface
    {
        public ProcessInterface(int id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// The device wide unique ID of the protocol
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// Name of the protocol
        /// </summary>
        public string Name { get; }
    }
}
