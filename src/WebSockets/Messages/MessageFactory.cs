/*
 * Builds outgoing protocol messages and gives each one an id from a counter that starts at 1 and
 * rises by one per message. Every message except CONNECT throws ArgumentException unless SessionId
 * has first been set to a non-zero value, normally taken from the CONNECT reply. GET and SET carry
 * msgData as an array holding the resource name, followed by the data when data is not null.
 */
using System;

namespace Lorsavo.OXApi.WebSockets.Messages
{
    public class MessageFactory
    {
        /// <summary>
        /// The first message created gets id 1 and the next gets 2. Protocol matches replies
        /// against these ids.
        /// </summary>
        private uint _messageId = 1;

        public MessageFactory()
        {
        }

        public uint SessionId { get; set; }

        /// <summary>
        /// CONNECT needs no session, because its reply is what supplies the session id.
        /// </summary>
        public Message CreateConnectMessage()
        {
            return new Message()
            {
                MessageType = "CONNECT",
                MessageId = _messageId++
            };
        }

        public Message CreateReconnectMessage()
        {
            if (SessionId == 0)
            {
                throw new ArgumentException("SessionId must not be 0");
            }

            return new Message()
            {
                MessageType = "RECONNECT",
                MessageId = _messageId++,
                SessionId = SessionId
            };
        }

        public Message CreateDisconnectMessage()
        {
            if (SessionId == 0)
            {
                throw new ArgumentException("SessionId must not be 0");
            }

            return new Message()
            {
                MessageType = "DISCONNECT",
                MessageId = _messageId++,
                SessionId = SessionId
            };
        }

        public Message CreatePasswordMessage(string role, string password)
        {
            if (SessionId == 0)
            {
                throw new ArgumentException("SessionId must not be 0");
            }

            return new PasswordMessage
            {
                MessageType = "PASSWORD",
                MessageId = _messageId++,
                SessionId = SessionId,
                Role = role,
                Password = password
            };
        }

        public Message CreateGetMessage(string resource, object data)
        {
            if (SessionId == 0)
            {
                throw new ArgumentException("SessionId must not be 0");
            }

            // Without data, msgData is just the resource name in an array. With data it becomes
            // [resource, data], so a GET for "name" with data 5 serialises as ["name", 5].
            if (data == null)
            {
                return new DataMessage()
                {
                    MessageType = "GET",
                    MessageId = _messageId++,
                    SessionId = SessionId,
                    MessageData = new string[] { resource }
                };
            }

            return new DataMessage()
            {
                MessageType = "GET",
                MessageId = _messageId++,
                SessionId = SessionId,
                MessageData =  new object[] { resource, data }
            };
        }

        public Message CreateSetMessage(string resource, object data)
        {
            if (SessionId == 0)
            {
                throw new ArgumentException("SessionId must not be 0");
            }

            if (data == null)
            {
                return new DataMessage()
                {
                    MessageType = "SET",
                    MessageId = _messageId++,
                    SessionId = SessionId,
                    MessageData = new object[] { resource }
                };
            }

            return new DataMessage()
            {
                MessageType = "SET",
                MessageId = _messageId++,
                SessionId = SessionId,
                MessageData = new object[] { resource, data }
            };
        }
    }
}
