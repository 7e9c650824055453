/*
 * The source of the datagrams that OxStream hands to the streaming protocol.
 */
namespace Lorsavo.OXApi.UdpStreaming.Transport
{
    using System.Net.Sockets;
    using System.Threading.Tasks;

    /// <summary>
    /// Receives the UDP datagrams of the stream.
    /// </summary>
    internal interface IUdpTransport
    {
        bool IsOpen { get; }

        int ReceiveBufferSize { get; set; }

        void Open();

        void Close();

        Task<UdpReceiveResult> ReceiveAsync();

        byte[] Receive();
    }
}
