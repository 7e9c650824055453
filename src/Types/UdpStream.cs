/*
 * Immutable pair of a UDP data stream name and its ID.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// A data stream the sensor can send over UDP
    /// </summary>
    public class UdpStream
    {
        public UdpStream(string name, int id)
        {
            Name = name;
            Id = id;
        }

        /// <summary>
        /// Name of the stream
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The ID used to activate the stream
        /// </summary>
        public int Id { get; }
    }
}
