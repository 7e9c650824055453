/*
 * Adds the msgData payload to a message; its shape depends on the message type.
 */
using Newtonsoft.Json;

namespace Lorsavo.OXApi.WebSockets.Messages
{
    public class DataMessage : Message
    {
        [JsonProperty("msgData")]
        public object MessageData { get; set; }
    }
}
