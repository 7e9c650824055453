/*
 * Splits each datagram of the UDP stream into its 8-byte header, the block ID and the packet ID as
 * UInt32 in machine byte order, and the packet content that follows. The content is handed on
 * with its block ID; a datagram shorter than the header is reported as an error.
 */
namespace Lorsavo.OXApi.UdpStreaming.Protocol
{
    using System;

    /// <summary>
    /// Protocol of the UDP stream.
    /// </summary>
    internal class UdpStreamingProtocol
    {
        private const int BlockIdPos = 0;
        private const int HeaderSize = 8;

        public event EventHandler<PacketEventArgs> PacketReceived;

        public event EventHandler<PacketErrorEventArgs> PacketError;

        /// <summary>
        /// Processes one received datagram, which holds one packet.
        /// </summary>
        public void ProcessDatagram(byte[] datagram)
        {
            if (datagram.Length < HeaderSize)
            {
                PacketError?.Invoke(this, new PacketErrorEventArgs
                {
                    Error = new PacketError(0, PackerErrorType.InvalidContentSize,
                        $"Expected at least {HeaderSize} bytes, got {datagram.Length}")
                });
                return;
            }

            var data = new byte[datagram.Length - HeaderSize];
            Array.Copy(datagram, HeaderSize, data, 0, data.Length);

            PacketReceived?.Invoke(this, new PacketEventArgs
            {
                BlockId = BitConverter.ToUInt32(datagram, BlockIdPos),
                Data = data
            });
        }
    }
}
