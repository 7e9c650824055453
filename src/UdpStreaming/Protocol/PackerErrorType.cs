/*
 * The kinds of error that a received packet can give.
 */
namespace Lorsavo.OXApi.UdpStreaming.Protocol
{
    /// <summary>
    /// Type of a packet error.
    /// </summary>
    public enum PackerErrorType
    {
        PacketContentEmpty,
        InvalidContentSize,
        UnknownError
    }
}
