/*
 * Stand-in for the sensor: one websocket connection. It answers CONNECT, GET and SET as the
 * sensor does, with the request's msgID, sends UPDATE after a SET that changed a resource, and
 * closes the connection after FWUpdate, as a sensor that goes to its bootloader does.
 */
namespace SensorStandIn
{
    using System.Linq;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using WebSocketSharp;
    using WebSocketSharp.Server;

    internal class SensorSession : WebSocketBehavior
    {
        private uint _sessionId;

        public SensorSession()
        {
            Protocol = "BWS";
        }

        public Sensor Sensor { get; set; }

        public string Address => Context.UserEndPoint.Address.ToString();

        protected override void OnMessage(MessageEventArgs e)
        {
            var request = JObject.Parse(e.Data);
            var type = (string)request["msgType"];
            var data = request["msgData"] as JArray ?? new JArray();
            var name = (string)data.FirstOrDefault();
            var argument = data.Count > 1 ? data[1] as JObject : null;
            try
            {
                switch (type)
                {
                    case "CONNECT":
                        _sessionId = Sensor.NewSessionId();
                        Answer(request, "SESSIONID", null);
                        break;
                    case "DISCONNECT":
                        Sensor.Release(this);
                        Sensor.Log(e.Data + " -> (no answer)");
                        break;
                    case "GET":
                        Answer(request, "ACK", new JArray(name, Sensor.State.Get(name, argument)));
                        break;
                    case "SET":
                        var update = Set(name, argument);
                        Answer(request, "ACK", new JArray(name));
                        if (update != null)
                        {
                            Send(Message("UPDATE", null, new JArray(name, update)));
                        }

                        if (name == "FWUpdate")
                        {
                            Context.WebSocket.Close();
                        }

                        break;
                    default:
                        throw new SensorError(type, "InvalidArgument");
                }
            }
            catch (SensorError error)
            {
                Answer(request, "ERR", error.MessageData);
            }
        }

        protected override void OnClose(CloseEventArgs e)
        {
            Sensor.Release(this);
        }

        private JToken Set(string name, JObject data)
        {
            if (name == "myRole")
            {
                Sensor.TakeRole(this, data);
                return null;
            }

            if (Sensor.State.IsAdminOnly(name) && !Sensor.Holds(this, "admin"))
            {
                throw new SensorError(name, "Forbidden", new JObject(new JProperty("NeededRole", "admin")));
            }

            switch (name)
            {
                case "FWUpdate":
                    return null;
                case "TriggerFire":
                    Sensor.Fire(this, (int?)data?["count"] ?? 0);
                    return null;
                default:
                    return Sensor.State.Set(name, data);
            }
        }

        private void Answer(JObject request, string type, JArray data)
        {
            var answer = Message(type, request["msgID"], data);
            Sensor.Log(request.ToString(Formatting.None) + " -> " + answer);
            Send(answer);
        }

        private string Message(string type, JToken messageId, JArray data)
        {
            var message = new JObject(
                new JProperty("msgType", type),
                new JProperty("msgID", messageId ?? 0),
                new JProperty("sessionID", _sessionId));
            if (data != null)
            {
                message.Add("msgData", data);
            }

            return message.ToString(Formatting.None);
        }
    }
}
