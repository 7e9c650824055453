/*
 * Event data holding one settable PacketError for handlers of a packet error event.
 */
namespace Lorsavo.OXApi.UdpStreaming.Protocol
{
    using System;

    /// <summary>
    /// Data class for packet error event.
    /// </summary>
    public class PacketErrorEventArgs : EventArgs
    {
        public PacketError Error { get; set; }
    }
}
