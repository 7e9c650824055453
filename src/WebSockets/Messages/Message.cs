/*
 * JSON envelope shared by all websocket messages: the type, a per-request id and the session id.
 */
using Newtonsoft.Json;

namespace Lorsavo.OXApi.WebSockets.Messages
{
    public class Message
    {
        [JsonProperty("msgType")]
        public string MessageType { get; set; }

        [JsonProperty("msgID")]
        public uint MessageId { get; set; }

        [JsonProperty("sessionID")]
        public uint SessionId { get; set; }
    }
}
