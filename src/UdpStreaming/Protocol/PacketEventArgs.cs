/*
 * Event data pairing a block ID with its raw bytes. The array is handed over by reference, not
 * copied.
 */
namespace Lorsavo.OXApi.UdpStreaming.Protocol
{
    using System;

    /// <summary>
    /// Data class for packet event.
    /// </summary>
    public class PacketEventArgs : EventArgs
    {
        public uint BlockId { get; set; }

        public byte[] Data { get; set; }
    }
}
