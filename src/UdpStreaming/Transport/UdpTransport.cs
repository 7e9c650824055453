/*
 * Receives UDP datagrams for the streaming protocol through a UdpClient that Open binds to every
 * local address at the configured port. Receive, ReceiveAsync and ReceiveBufferSize all use the
 * client that Open creates, so Open must run first. Close disposes the client and clears the
 * field, so IsOpen reports false until Open runs again.
 */
namespace Lorsavo.OXApi.UdpStreaming.Transport
{
    using System.Net;
    using System.Net.Sockets;
    using System.Threading.Tasks;

    /// <summary>
    /// <see cref="IUdpTransport"/> implementation.
    /// </summary>
    internal class UdpTransport : IUdpTransport
    {
        public UdpTransport(string ip, int port)
        {
            this.Ip = ip;
            this.Port = port;
            _localEndPoint = new IPEndPoint(IPAddress.Any, this.Port);
        }

        public string Ip { get; }

        public int Port { get; }

        public int ReceiveBufferSize
        {
            get => _udpClient.Client.ReceiveBufferSize;
            set => _udpClient.Client.ReceiveBufferSize = value;
        }

        /// <summary>
        /// IsOpen only tracks whether a client object exists. Open creates that object and Close
        /// clears it.
        /// </summary>
        public bool IsOpen => _udpClient != null;

        public void Open()
        {
            // A second Open while a client exists does nothing, so the socket is bound only once
            // per Open/Close cycle.
            if (_udpClient == null)
            {
                _udpClient = new UdpClient(_localEndPoint);

                // Defines how long (ms) blocking on "Receive" function can take until returning
                _udpClient.Client.ReceiveTimeout = 1000;
            }
        }

        public async Task<UdpReceiveResult> ReceiveAsync() { return await _udpClient.ReceiveAsync(); }

        /// <summary>
        /// UdpClient.Receive writes the sender's address into the ref endpoint, so it gets its own
        /// endpoint and the local bind address stays for the next Open.
        /// </summary>
        public byte[] Receive() { var sender = new IPEndPoint(IPAddress.Any, 0); return _udpClient.Receive(ref sender); }

        public void Close()
        {
            _udpClient?.Close();
            _udpClient = null;
        }

        private UdpClient _udpClient;

        private IPEndPoint _localEndPoint;
    }
}
