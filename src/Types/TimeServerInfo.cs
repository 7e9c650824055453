/*
 * Immutable pair of a time server enable flag and the list of server addresses.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Configures used time servers and enabling
    /// </summary>
    public class TimeServerInfo
    {
        /// <summary>
        /// The address array is kept by reference and may be empty. Enabled is stored independently
        /// of whether any address is present.
        /// </summary>
        public TimeServerInfo(bool enabled, string[] timeServers)
        {
            Enabled = enabled;
            TimeServers = timeServers;
        }

        /// <summary>
        /// Flag for activation the time server
        /// </summary>
        public bool Enabled { get; }

        /// <summary>
        /// List of addresses (IP or internet address) of the used time servers
        /// </summary>
        public string[] TimeServers { get; }
    }
}
