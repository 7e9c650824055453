/*
 * PASSWORD request that adds the role being claimed and its password.
 */
using Newtonsoft.Json;

namespace Lorsavo.OXApi.WebSockets.Messages
{
    public class PasswordMessage : Message
    {
        [JsonProperty("role")]
        public string Role { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
