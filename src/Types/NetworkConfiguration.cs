/*
 * Holds the sensor's network settings: the DHCP flag, IP address, subnet mask, gateway and MAC
 * address. The two constructors differ only in the MAC address. The public one, for settings built
 * by callers, leaves it empty, while the internal one, usable only inside the assembly, takes the
 * MAC from its caller.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Contains the network configurations (DHCP, SubnetMask, Gateway, MACAddress...) of the sensor.
    /// </summary>
    public class NetworkConfiguration
    {
        /// <summary>
        /// Addresses are kept as strings with no parsing, and MacAddress becomes an empty string
        /// rather than null. DhcpActive is the only property with a setter, so it can be switched
        /// on an existing instance while the addresses stay fixed.
        /// </summary>
        public NetworkConfiguration(bool useDhcp, string ipAddress, string subnetMask, string gateway)
        {
            DhcpActive = useDhcp;
            IpAddress = ipAddress;
            SubnetMask = subnetMask;
            Gateway = gateway;
            MacAddress = "";
        }

        internal NetworkConfiguration(bool useDhcp, string ipAddress, string subnetMask, string gateway,
            string macAddress)
        {
            DhcpActive = useDhcp;
            IpAddress = ipAddress;
            SubnetMask = subnetMask;
            Gateway = gateway;
            MacAddress = macAddress;
        }

        /// <summary>
        /// Enables/Disables DHCP
        /// The sensor uses preferably the IP address obtained by DHCP from the DHCP server
        /// If no DHCP server is found during the start-up phase of the sensor, the sensor uses the configured IP address.
        /// True if IP address is assigned by a DHCP server; False if ip address is configured explicitly.
        /// </summary>
        public bool DhcpActive { get; set; }

        /// <summary>
        /// Sets the IP address of the sensor
        /// </summary>
        public string IpAddress { get; }

        /// <summary>
        /// Sets the subnet mask of the sensor
        /// </summary>
        public string SubnetMask { get; }

        /// <summary>
        /// Sets the gateway IP address of the sensor
        /// </summary>
        public string Gateway { get; }

        /// <summary>
        /// Defines the MAC address of the sensor
        /// </summary>
        public string MacAddress { get; }
    }
}
