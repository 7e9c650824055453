/*
 * Request/response client over WebSocketSharp. Request sends a text frame and blocks until the
 * message handler stores a reply or the timeout passes. UPDATE messages are ignored, so only other
 * messages count as replies. One lock serialises Open, Close and Request, so only one request is
 * in flight at a time.
 */
using System;
using System.Threading;
using WebSocketSharp;
using Newtonsoft.Json;
using Lorsavo.OXApi.WebSockets.Messages;

namespace Lorsavo.OXApi.WebSockets
{
    internal class LorsavoWebsocketApi : ILorsavoWebsocketApi
    {
        private readonly string _uri;
        private WebSocket _webSocket;
        readonly AutoResetEvent _responseReceived = new AutoResetEvent(false);
        string _response = string.Empty;

        public LorsavoWebsocketApi(string uri)
        {
            _uri = uri;
        }

        public void Open()
        {
            lock (this)
            {
                if (_webSocket == null)
                {
                    // Connects with the "BWS" subprotocol. Open does nothing when a socket already
                    // exists, and Close clears the field so that a later Open reconnects.
                    _webSocket = new WebSocket(_uri, "BWS");
                    _webSocket.Log.Level = LogLevel.Error;
                    _webSocket.OnClose += OnClose;
                    _webSocket.OnMessage += OnMessage;
                    _webSocket.Connect();
                }
            }
        }

        public void Close()
        {
            lock (this)
            {
                if (_webSocket == null)
                {
                    return;
                }

                if (_webSocket.IsAlive)
                {
                    _webSocket.Close();
                }

                _webSocket = null;
            }
        }

        /// <summary>
        /// Open must have been called first. The timeout is in milliseconds with a default of 200,
        /// and a missed reply throws TimeoutException after the lock is released.
        /// </summary>
        public string Request(string request, int timeout = 200)
        {
            lock (this)
            {
                // A reply that came after its request timed out is no answer to this one.
                _responseReceived.Reset();
                _webSocket.Send(request);
                if (_responseReceived.WaitOne(timeout))
                {
                    string response = _response;
                    _response = string.Empty;
                    return response;

                }
            }
            throw new TimeoutException($"No response received within {timeout} ms");
        }

        private void OnMessage(object sender, MessageEventArgs e)
        {
            // All UPDATE messages are silently dropped
            if (JsonConvert.DeserializeObject<MessageType>(e.Data).Type == "UPDATE") return;

            // Only one reply is held, so a second message that arrives before Request reads the
            // first one overwrites it.
            _response = e.Data;
            _responseReceived.Set();
        }

        private void OnClose(object sender, CloseEventArgs e)
        {
            // Detaches the handlers when the connection closes. The socket field stays set until
            // Close is called.
            if (_webSocket != null)
            {
                _webSocket.OnClose -= OnClose;
                _webSocket.OnMessage -= OnMessage;
            }
        }
    }
}
