/*
 * Session layer over an ILorsavoWebsocketApi transport. Connect opens the socket and keeps the
 * session id from the CONNECT reply; GetResource and SetResource then send GET and SET messages,
 * and Disconnect ends the session. Request serialises each message, retries the transport call,
 * checks that the reply id matches the request id, and re-reads ACK and ERR replies as DataMessage
 * so their msgData can be used. ErrorToException turns ERR payloads into .NET exceptions. Other
 * calls must come after Connect, because the factory refuses them while the session id is 0.
 */
using Lorsavo.OXApi.WebSockets.Messages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading;

namespace Lorsavo.OXApi.WebSockets
{
    public class Protocol
    {
        private readonly ILorsavoWebsocketApi _api;
        /// <summary>
        /// The default check is plain equality of the reply and request ids; the internal
        /// constructor can replace it.
        /// </summary>
        private readonly Func<uint, uint, bool> _messageIdChecker = (req, res) => req == res;
        private readonly MessageFactory _messageFactory = new MessageFactory();

        /// <summary>
        /// Reply timeout in milliseconds for each attempt, passed on to the transport.
        /// </summary>
        public int Timeout { get; set; } = 200;

        public Protocol(ILorsavoWebsocketApi api)
        {
            _api = api;
        }

        internal Protocol(ILorsavoWebsocketApi api, Func<uint, uint, bool> messageIdChecker)
        {
            _api = api;
            _messageIdChecker = messageIdChecker;
        }

        public uint SessionId => _messageFactory.SessionId;

        public void Connect()
        {
            _api.Open();

            var connectMessage = _messageFactory.CreateConnectMessage();
            Message sidMessage = Request(connectMessage);

            // A reply without sessionID leaves this at 0, and the factory then refuses every later
            // message.
            _messageFactory.SessionId = sidMessage.SessionId;
        }

        public void Disconnect()
        {
            var msg = _messageFactory.CreateDisconnectMessage();
            try
            {
                Request(msg, 0); // due to #91780 we will not get any response here, so retry with timeout-exception would always fail.
            }
            catch (TimeoutException) {}
            finally
            {
                // The transport is closed even when the request throws something other than a
                // timeout.
                _api.Close();
            }
        }

        public object GetResource(string resourceName, Object data = null)
        {
            var getMessage = _messageFactory.CreateGetMessage(resourceName, data);
            // The expected reply is an ACK whose msgData is [resourceName, value].
            var ackMessage = Request(getMessage);

            if (ackMessage.MessageType == "ACK")
            {
                DataMessage dataAckMessage = ackMessage as DataMessage;
                if (dataAckMessage != null)
                {
                    JArray ackMessageData = dataAckMessage.MessageData as JArray;
                    if (ackMessageData != null &&
                        (string) ackMessageData[0] == resourceName)
                    {
                        // Returns the raw JSON token, which callers convert to the type they need.
                        return ackMessageData[1];
                    }
                }
            }

            if (ackMessage.MessageType == "ERR")
            {
                DataMessage dataErrMessage = ackMessage as DataMessage;
                if (dataErrMessage != null)
                {
                    throw ErrorToException(getMessage, dataErrMessage);
                }
            }

            // Reached for an ACK without matching data, an ERR without data, or any other reply
            // type.
            throw new Exception($"GetResource failed {getMessage.MessageId}");
        }

        public void SetResource(string resourceName, object data)
        {
            var setMessage = _messageFactory.CreateSetMessage(resourceName, data);

            var ackMessage = Request(setMessage);

            if (ackMessage.MessageType == "ACK")
            {
                return;
            }

            if (ackMessage.MessageType == "ERR")
            {
                var dataMessage = ackMessage as DataMessage;
                if (dataMessage != null)
                {
                    throw ErrorToException(setMessage, dataMessage);
                }
            }

            throw new Exception("Unknwon message received :" + ackMessage.MessageType);
        }

        /// <summary>
        /// retryCount is the total number of attempts, and 0 also means one attempt. Connect and
        /// the resource calls use the default of 1, so a single timeout ends the request.
        /// </summary>
        private Message Request(Message request, int retryCount = 1)
        {
            var jsonRequest = JsonConvert.SerializeObject(request);

            var jsonResponse = RetryHelper.RetryOnException(retryCount, () => _api.Request(jsonRequest, Timeout));

            // DISCONNECT may get no reply, so an empty reply to it counts as success.
            if (string.IsNullOrEmpty(jsonResponse) && request.MessageType == "DISCONNECT")
            {
                return new Message();
            }

            Message message = JsonConvert.DeserializeObject<Message>(jsonResponse);
            // An empty or JSON-null reply deserialises to null and becomes an empty Message with
            // no type. GetResource and SetResource then throw for an unknown reply.
            if (message == null)
            {
                return new Message();
            }
            if (_messageIdChecker(message.MessageId, request.MessageId))
            {
                if (message.MessageType == "ACK" || message.MessageType == "ERR")
                {
                    // The reply is parsed again as DataMessage to reach msgData, which Newtonsoft
                    // produces as a JArray when the payload is a JSON array.
                    return JsonConvert.DeserializeObject<DataMessage>(jsonResponse);
                }
                else if (message.MessageType == "SESSIONID")
                {
                    return message;
                }
                else if (message.MessageType == "PASSWORD?")
                {
                    return message;
                }
                else throw new Exception("Invalid message received: " + jsonResponse);
            }

            throw new Exception($"Recevied message id {message.MessageId} does not match request message id {request.MessageId}!");
        }

        /// <summary>
        /// Reads msgData as [resource, code, details], and missing entries stay empty. For example,
        /// ["cfg", "Forbidden", {"NeededRole": "service"}] becomes an UnauthorizedAccessException
        /// naming role service. An unrecognised code or a payload that is not an array gives a
        /// plain Exception containing the payload text.
        /// </summary>
        private Exception ErrorToException(Message request, DataMessage error)
        {
            var errorMessage = error.MessageData as JArray;
            if (errorMessage != null)
            {
                var resourceName = string.Empty;
                var errorCode = string.Empty;
                if (errorMessage.Count > 0)
                {
                    resourceName = (string)errorMessage[0];
                }

                if (errorMessage.Count > 1)
                {
                    errorCode = (string)errorMessage[1];
                }

                if (errorCode == "InvalidArgument")
                {
                    return new ArgumentException(request.MessageType + " returned an error: Invalid parameters passed for resource <" + resourceName +">");
                }

                if (errorCode == "Forbidden")
                {
                    var role = string.Empty;

                    if(errorMessage.Count > 2)
                    {
                        role = "you need role <" + (string)errorMessage[2]["NeededRole"] + ">";
                    }

                    return new UnauthorizedAccessException(request.MessageType + " returned an error: Your role is not allowed to access resource <" + resourceName + ">, " + role + ".");
                }

                if (errorCode == "PasswordWrong")
                {
                    // For PasswordWrong, the first element is read as the role name.
                    return new UnauthorizedAccessException(request.MessageType + " returned an error: You password was wrong for role <" + resourceName +">");
                }

                if (errorCode == "RoleTaken")
                {
                    var takenBy = string.Empty;

                    if (errorMessage.Count > 2)
                    {
                        takenBy = (string)errorMessage[2]["takenBy"] ?? "";
                    }

                    return new UnauthorizedAccessException(request.MessageType + " returned an error: You role is aleady used by <" + takenBy + ">");
                }
            }

            return new Exception($"{request.MessageType} returned an error: {error.MessageData}");
        }

        static class RetryHelper
        {
            /// <summary>
            /// times counts every attempt including the first: 3 allows up to three tries, while 1
            /// or 0 allows one. The last exception is rethrown.
            /// </summary>
            public static T RetryOnException<T>(int times, Func<T> operation)
            {
                int attempts = 0;

                while(true)
                {
                    try
                    {
                        attempts++;
                        return operation(); // Execute
                    }
                    catch (Exception)
                    {
                        if (times == 0 || attempts == times)
                        {
                            throw; // Rethrow
                        }
                    }
                }
            }
        }
    }
}
