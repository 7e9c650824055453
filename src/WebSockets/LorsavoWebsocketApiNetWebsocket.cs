using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;

namespace Lorsavo.OXApi.WebSockets
{
    class LorsavoWebsocketApiNetWebsocket : ILorsavoWebsocketApi
    {
        private ClientWebSocket _webSocket;
        private readonly string _uri = "ws://192.168.0.250/websocket";
        readonly AutoResetEvent _responseReceived = new AutoResetEvent(false);
        string _reponse = string.Empty;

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

            _webSocket = new ClientWebSocket();
            _webSocket.Options.AddSubProtocol("BWS");
            _webSocket.ConnectAsync(uri, CancellationToken.None).Wait();
        }

        public void Close()
        {
            if (_webSocket.State != WebSocketState.Closed)
            {
                _webSocket.CloseAsync(WebSocketCloseStatus.Empty, "", CancellationToken.None).Wait(1000);
            }
        }

        public string Request(string request, int timeout = 1000)
        {
            var reqBytes = new ArraySegment<byte>(Encoding.ASCII.GetBytes(request));

            var sendTask = _webSocket.SendAsync(reqBytes, WebSocketMessageType.Text, true, CancellationToken.None);
            List<byte> received = new List<byte>();
            bool messageFinished;
            do
            {
                messageFinished = ReceivePart(received, timeout);
            } while (!messageFinished);

            return Encoding.ASCII.GetString(received.ToArray());
        }

        private bool ReceivePart(List<byte> target, int timeout)
        {
            byte[] buf = new byte[65536];
            ArraySegment<byte> bufSeg = new ArraySegment<byte>(buf);
            var receiveTask = _webSocket.ReceiveAsync(bufSeg, CancellationToken.None);
            if (receiveTask.Wait(timeout)) 
            {
                target.AddRange(bufSeg.Take(receiveTask.Result.Count));
                return receiveTask.Result.EndOfMessage;
            }

            return true;
        }
    }
}
