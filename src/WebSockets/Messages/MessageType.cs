/*
 * Reads only msgType, so a message can be classified before its full shape is known.
 */
using Newtonsoft.Json;

namespace Lorsavo.OXApi.WebSockets.Messages
{
    public class MessageType
    {
        [JsonProperty("msgType")]
        public string Type { get; set; }
    }
}
