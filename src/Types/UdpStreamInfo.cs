/*
 * Immutable wrapper around the sensor's UdpStream array, stored by reference.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// List of the data streams the sensor can send over UDP
    /// </summary>
    public class UdpStreamInfo
    {
        public UdpStreamInfo(UdpStream[] streams)
        {
            Streams = streams;
        }

        /// <summary>
        /// All available data streams
        /// </summary>
        public UdpStream[] Streams { get; }
    }
}
