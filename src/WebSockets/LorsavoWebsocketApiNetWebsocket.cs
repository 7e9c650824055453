/*
 * Gives the same request/response contract as the WebSocketSharp client, built on ClientWebSocket.
 * Replies are read in parts into one reusable 64 KiB buffer and joined until EndOfMessage. The
 * socket allows only one outstanding receive, so a receive that timed out is kept in _receiveTask
 * and reused by the next read instead of starting another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lorsavo.OXApi.WebSockets.Messages;
using Newtonsoft.Json;

namespace Lorsavo.OXApi.WebSockets
{
    class LorsavoWebsocketApiNetWebsocket : ILorsavoWebsocketApi
    {
        private ClientWebSocket _webSocket;
        private readonly string _uri = "ws://192.168.0.250/websocket";
        readonly AutoResetEvent _responseReceived = new AutoResetEvent(false);
        string _response = string.Empty;
        private readonly ArraySegment<byte> _receiveSegment = new ArraySegment<byte>(new byte[65536]);
        /// <summary>
        /// Pending receive left behind by a timeout; null when no receive is outstanding.
        /// </summary>
        private Task<WebSocketReceiveResult> _receiveTask;

        public LorsavoWebsocketApiNetWebsocket()
        {
        }

        public LorsavoWebsocketApiNetWebsocket(string uri)
        {
            _uri = uri;
        }


        public void Open()
        {
            Uri uri = new Uri(_uri);

            // The old socket's pending receive is dropped together with the old socket.
            _webSocket?.Dispose();
            _receiveTask = null;
            _webSocket = new ClientWebSocket();
            _webSocket.Options.AddSubProtocol("BWS");
            _webSocket.ConnectAsync(uri, CancellationToken.None).Wait();
        }

        public void Close()
        {
            if (_webSocket.State != WebSocketState.Closed)
            {
                // Waits up to one second for the close handshake.
                _webSocket.CloseAsync(WebSocketCloseStatus.Empty, "", CancellationToken.None).Wait(1000);
            }

            _webSocket.Dispose();
        }

        /// <summary>
        /// The timeout applies to each received part and defaults to 1000 ms.
        /// </summary>
        public string Request(string request, int timeout = 1000)
        {
            var reqBytes = new ArraySegment<byte>(Encoding.UTF8.GetBytes(request));

            // A reply that came after its request timed out is no answer to this one.
            if (_receiveTask != null && _receiveTask.IsCompleted)
            {
                // Reading with timeout 0 into a throwaway list discards that stale part.
                ReceivePart(new List<byte>(), 0);
            }

            var sendTask = _webSocket.SendAsync(reqBytes, WebSocketMessageType.Text, true, CancellationToken.None);
            List<byte> received = new List<byte>();
            bool messageFinished;
            do
            {
                // If a part times out, TimeoutException leaves this method and the bytes read so
                // far are lost.
                messageFinished = ReceivePart(received, timeout);

                // All UPDATE messages are silently dropped
                if (messageFinished && JsonConvert.DeserializeObject<MessageType>(Encoding.UTF8.GetString(received.ToArray())).Type == "UPDATE")
                {
                    received.Clear();
                    messageFinished = false;
                }
            } while (!messageFinished);

            return Encoding.UTF8.GetString(received.ToArray());
        }

        private bool ReceivePart(List<byte> target, int timeout)
        {
            // Reuses the kept receive if there is one, otherwise starts a new one into the shared
            // buffer. The field is cleared so the same task is not used twice.
            var receiveTask = _receiveTask ?? _webSocket.ReceiveAsync(_receiveSegment, CancellationToken.None);
            _receiveTask = null;
            if (receiveTask.Wait(timeout)) 
            {
                // Only the first Count bytes of the shared buffer belong to this part.
                target.AddRange(_receiveSegment.Take(receiveTask.Result.Count));
                return receiveTask.Result.EndOfMessage;
            }

            // The receive stays pending for the next request, as the socket takes one at a time.
            _receiveTask = receiveTask;
            throw new TimeoutException($"No response received within {timeout} ms");
        }
    }
}
