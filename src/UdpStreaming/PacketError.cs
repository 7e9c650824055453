/*
 * Immutable record of one receive or parse failure, giving its block id, kind and message.
 */
using Lorsavo.OXApi.UdpStreaming.Protocol;

namespace Lorsavo.OXApi.UdpStreaming
{
    public class PacketError
    {
        public uint BlockId { get; }
        public PackerErrorType ErrorType { get; }
        public string Message { get; }

        public PacketError(uint blockId, PackerErrorType errorType, string message)
        {
            this.BlockId = blockId;
            this.ErrorType = errorType;
            this.Message = message;
        }
    }
}
