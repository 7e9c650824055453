/*
 * What OxStream does with a new packet when its queue holds QueueSize packets.
 */
namespace Lorsavo.OXApi.UdpStreaming
{
    /// <summary>
    /// Handling of a full packet queue.
    /// </summary>
    public enum FullQueueHandling
    {
        /// <summary>
        /// The queue keeps what it holds and the new packet is dropped.
        /// </summary>
        Discard,

        /// <summary>
        /// The oldest packet is dropped to make room for the new one.
        /// </summary>
        Overwrite
    }
}
