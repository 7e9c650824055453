/*
 * Immutable set of process interface switches plus the UDP streaming target address and port.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Used for configuring the available sensor interfaces
    /// </summary>
    public class ProcessInterfaces
    {
        /// <summary>
        /// Every value is stored as given, so changing a setting means building a new instance.
        /// RealtimeProtocol is an integer ID, not a flag. UdpStreamingIp is kept as a string with
        /// no address parsing, so a malformed address passes through unchanged. UdpStreamingPort is
        /// not range checked either, so values outside 0 to 65535 are accepted here.
        /// </summary>
        public ProcessInterfaces(bool modbusEnabled, bool opcuaEnabled, int realtimeProtocol, bool udpStreamingEnabled, string udpStreamingIp, int udpStreamingPort)
        {
            ModbusEnabled = modbusEnabled;
            OPCUAEnabled = opcuaEnabled;
            RealtimeProtocol = realtimeProtocol;
            UdpStreamingEnabled = udpStreamingEnabled;
            UdpStreamingIp = udpStreamingIp;
            UdpStreamingPort = udpStreamingPort;
        }

        /// <summary>
        /// Configuration if modbus process interface is active
        /// </summary>
        public bool ModbusEnabled { get; }

        /// <summary>
        /// Configuration if OPCUA process interface is active
        /// </summary>
        public bool OPCUAEnabled { get; }

        /// <summary>
        /// Configuration of active realtime protocol
        /// </summary>
        public int RealtimeProtocol { get; }

        /// <summary>
        /// Configuration if UDP streaming interface is active
        /// </summary>
        public bool UdpStreamingEnabled { get; }

        /// <summary>
        /// Configuration of IP address of UDP streaming target
        /// </summary>
        public string UdpStreamingIp { get; }

        /// <summary>
        /// Configuration of port for UDP streaming target
        /// </summary>
        public int UdpStreamingPort { get; }
    }
}
