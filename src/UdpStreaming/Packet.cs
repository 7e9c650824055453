/*
 * Common base of measurement and profile packets that holds their block and packet ids.
 */
using System;
using Lorsavo.OXApi.UdpStreaming.Protocol;

namespace Lorsavo.OXApi.UdpStreaming
{
    public class Packet
    {
        protected const int BlockIdPos = 0;
        protected const int PacketIdPos = 4;

        public UInt32 BlockId { get; set; }
        public UInt32 PacketId { get; set; }
    }
}
