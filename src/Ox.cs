/*
 * Exposes a measuring device as typed C# methods over a Protocol object that reads and writes
 * named resources. Each setter hands SetResource a resource name and an anonymous object whose
 * property names become the request's member names. Each getter calls GetResource and casts the
 * reply to a JToken. It then checks for a null reply and for every required field, using helpers
 * that throw a plain Exception naming the field, and only then reads values with Newtonsoft's
 * Value<T> or Values<T> into result types. Create also builds a UDP transport for one lazily
 * created OxStream. The two static update methods work without any instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Lorsavo.OXApi.UdpStreaming;
using Lorsavo.OXApi.UdpStreaming.Transport;
using Lorsavo.OXApi.WebSockets;
using Lorsavo.OXApi.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Globalization;
using System.Collections.ObjectModel;

namespace Lorsavo.OXApi
{

    /// <summary>
    /// Instances come only from Create or from code that can reach the internal constructor. Both
    /// routes store a Protocol, but only Create also sets the UDP transport.
    /// </summary>
    public class Ox
    {
        /// <summary>
        /// Every resource request of this instance goes through this one Protocol object. It is
        /// readonly and assigned once in the constructor.
        /// </summary>
        private readonly Protocol _protocol;
        /// <summary>
        /// Assigned only by Create's object initializer. An instance built through the constructor
        /// alone keeps it null, and CreateStream then passes that null to OxStream.
        /// </summary>
        private IUdpTransport _transport;
        /// <summary>
        /// Cache for CreateStream: null until the first call, then the single stream that every
        /// later call returns.
        /// </summary>
        private OxStream _stream;

        
        /// Initializes a new instance of the <see cref="Ox"/> class.
        internal Ox(Protocol protocol)
        {
            // Only stores the protocol. No request is made until one of the methods calls it.
            _protocol = protocol;
        }

        /// Update firmware with bin file.
        public static void UpdateFirmware(string ipAddress, string fupFilePath, bool ignoreParameterLayout)
        {
            // Both file checks run before any network call, so a bad path fails at once with
            // ArgumentException and nothing reaches the downloader.
            var fupFile = new FileInfo(fupFilePath);
            if (!fupFile.Exists)
            {
                throw new ArgumentException("Firmware update file " + fupFilePath + " does not exist.");
            }

            // Only the bare file name counts, not its directory. For "/a/b/fw.fup", Name is
            // "fw.fup" (6 characters) and passes; a name of 51 characters or more throws.
            if (fupFile.Name.Length > 50)
            {
                throw new ArgumentException("Filename " + fupFile.Name + " must not be longer than 50 characters.");
            }

            // Any failure inside the downloader is written to the console, with its inner
            // exception when there is one. The bare throw then rethrows the same exception object
            // with its original stack trace.
            try
            {
                FirmwareDownloader.DownloadFirmware(ipAddress, fupFile, ignoreParameterLayout);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                if (e.InnerException != null)
                {
                    Console.WriteLine(e.InnerException);
                }

                throw;
            }
        }

        /// Update web interface with zip file.
        public static void UpdateWebInterface(string ipAddress, string filePath)
        {
            // Same pattern as UpdateFirmware, but only existence is checked; there is no limit on
            // the file name length.
            var zipFile = new FileInfo(filePath);
            if (!zipFile.Exists)
            {
                throw new ArgumentException("Web interface update file " + filePath + " does not exist.");
            }
            // Errors are echoed to the console, inner exception included, and then rethrown
            // unchanged to the caller.
            try
            {
                FirmwareDownloader.DownloadWebInterface(ipAddress, zipFile);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                if (e.InnerException != null)
                {
                    Console.WriteLine(e.InnerException);
                }

                throw;
            }
        }

        
        /// Creates an instance of the Ox class
        public static Ox Create(string ipAddress, int streamingPort = 1234)
        {
            return new Ox(new Protocol(new LorsavoWebsocketApi("ws://" + ipAddress + "/websocket"))) { _transport = new UdpTransport(ipAddress, streamingPort) };
        }

        
        /// Timeout in milliseconds for requests to the Ox. May be set depending on your needs. Default value is 2 seconds
        public int TimeoutMs
        {
            // No local copy is kept: both the getter and the setter go straight to the protocol's
            // Timeout property.
            get { return _protocol.Timeout; }
            set { _protocol.Timeout = value; }
        }

        /// <summary>
        /// Returns the same OxStream on every call, built on first use from the transport that
        /// Create set. Callers share one stream rather than each getting a new one.
        /// </summary>
        public OxStream CreateStream()
        {
            if (_stream == null)
            {
                _stream = new OxStream(_transport);
            }
            return _stream;
        }

              
        /// Opens the connection to the Ox
        public void Connect()
        {
            // Forwards straight to the protocol without touching the stream or the transport.
            _protocol.Connect();
        }

        /// <summary>
        /// Forwards to the protocol only. The cached stream and the UDP transport are left as they
        /// are, so a later CreateStream still returns the old stream.
        /// </summary>
        public void Disconnect()
        {
            _protocol.Disconnect();
        }

        
        /// Switches the Ox into bootloader state. The websocket connection will be closed. After the device reboots a new connection must be established.
        public void SwitchToBootloader()
        {
            // Writes the firmware-update resource with a null payload. The write itself is the
            // whole command; no reply is read.
            _protocol.SetResource(ResourceNames.FirmwareUpdate, null);
        }

        #region Network Settings
        /// Configure network settings
        public void ConfigureNetwork(bool useDHCP, string staticIP, string subnetMask, string gateway)
        {
            // The anonymous object's property names (useDHCP, staticIP, subnetMask, gateway) are
            // the member names SetResource receives. Renaming a parameter therefore changes the
            // request sent to the device.
            _protocol.SetResource(ResourceNames.Network, new { useDHCP, staticIP, subnetMask, gateway });
        }

        
        /// Configure network settings
        public void ConfigureNetwork(NetworkConfiguration configuration)
        {
            // Forwards only four fields. The MAC address that GetNetworkConfiguration reads into
            // the same type is not part of the request.
            ConfigureNetwork(configuration.DhcpActive, configuration.IpAddress, configuration.SubnetMask, configuration.Gateway);
        }

        
        /// Get network configuration
        public NetworkConfiguration GetNetworkConfiguration()
        {
            // The as-cast turns a reply of any other type into null, which ThrowIfResponseIsNull
            // rejects. The five field checks run before any value is read, so a missing field
            // raises an Exception naming it instead of failing inside the constructor call.
            var response = _protocol.GetResource(ResourceNames.Network) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.UseDhcp);
            ThrowIfPropertyNotExisting(response, ResourceNames.StaticIp);
            ThrowIfPropertyNotExisting(response, ResourceNames.SubnetMask);
            ThrowIfPropertyNotExisting(response, ResourceNames.Gateway);
            ThrowIfPropertyNotExisting(response, ResourceNames.MacAddress);

            // Constructor argument order: DHCP flag, static IP, subnet mask, gateway, MAC address.
            return new NetworkConfiguration(response[ResourceNames.UseDhcp].Value<bool>(),
                response[ResourceNames.StaticIp].Value<string>(),
                response[ResourceNames.SubnetMask].Value<string>(),
                response[ResourceNames.Gateway].Value<string>(),
                response[ResourceNames.MacAddress].Value<string>());
        }
        #endregion

        #region Time / NTP
        /// Get the number of configured time servers.
        public int GetNumberOfTimeServers()
        {
            var response = _protocol.GetResource(ResourceNames.TimeserverMeta) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.NumServers);
            // Value<int> converts the token to an int. A value that cannot be converted makes
            // Newtonsoft throw rather than return zero.
            return response[ResourceNames.NumServers].Value<int>();
        }

        /// Retrieve time server configuration.
        public TimeServerInfo GetTimeServerConfiguration()
        {
            var response = _protocol.GetResource(ResourceNames.Timeserver) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.UseNTP);
            ThrowIfPropertyNotExisting(response, ResourceNames.NtpServers);
            // The server field is flattened with Values<string> into an array that keeps the
            // reply's order; an empty list gives a zero-length array.
            return new TimeServerInfo(response[ResourceNames.UseNTP].Value<bool>(),
                response[ResourceNames.NtpServers].Values<string>().ToArray());
        }

        /// Configure time servers.
        public void ConfigureTimeServer(bool useNTP, string[] timeServers)
        {
            // The NTP flag and the server list always travel together in one request, under the
            // member names useNTP and timeServers.
            _protocol.SetResource(ResourceNames.Timeserver, new { useNTP, timeServers });
        }
        #endregion

        #region Process Interfaces
        /// Retrieve which real time ethernet protocols are available.
        public ProcessInterfacesInfo GetProcessInterfacesInfo()
        {
            // Here the resource is named by a string literal rather than a ResourceNames constant,
            // unlike the other calls in this file.
            var response = _protocol.GetResource("ProcessInterfacesMeta") as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.AvailableRTEthProtocols);
            var rtEthProtocols = response[ResourceNames.AvailableRTEthProtocols];
            var processInterfaces = new List<ProcessInterface>();
            // Each protocol entry is read directly for Id and Name, with no per-entry field check.
            // The array keeps the reply's order.
            foreach (var process in rtEthProtocols)
            {
                processInterfaces.Add(new ProcessInterface(process[ResourceNames.Id].Value<int>(),
                    process[ResourceNames.Name].Value<string>()));
            }
            return new ProcessInterfacesInfo(processInterfaces.ToArray());
        }

        /// Configure process interfaces.
        public void ConfigureProcessInterfaces(
            bool enableModbus, bool enableOpcUa, bool enableUdpStreaming, string udpDestinationIp, int udpDestinationPort, int realtimeProtocolId)
        {
            // All six settings go in one request, with member names taken from the parameter
            // names, e.g. enableOpcUa and realtimeProtocolId.
            _protocol.SetResource(ResourceNames.ProcessInterfaces, new
            {
                enableModbus,
                enableOpcUa,
                enableUdpStreaming,
                udpDestinationIp,
                udpDestinationPort,
                realtimeProtocolId
            });
        }

        /// Get process interfaces configuration.
        public ProcessInterfaces GetProcessInterfaces()
        {
            var response = _protocol.GetResource(ResourceNames.ProcessInterfaces) as JToken;
            ThrowIfResponseIsNull(response);
            // The reply keys are literal strings with their own casing (enableOPCUA,
            // realtimeProtocolID, udpDestinationIP), which is not the casing of the setter's
            // member names. Changing either side changes what is sent or what is expected.
            ThrowIfPropertyNotExisting(response, "enableModbus");
            ThrowIfPropertyNotExisting(response, "enableOPCUA");
            ThrowIfPropertyNotExisting(response, "realtimeProtocolID");
            ThrowIfPropertyNotExisting(response, "enableUDPStreaming");
            ThrowIfPropertyNotExisting(response, "udpDestinationIP");
            ThrowIfPropertyNotExisting(response, "udpDestinationPort");

            // The constructor order is not the setter's order: the realtime protocol id comes
            // third here, right after the two flags, and the UDP flag, IP and port follow.
            return new ProcessInterfaces(response["enableModbus"].Value<bool>(),
                response["enableOPCUA"].Value<bool>(),
                response["realtimeProtocolID"].Value<int>(),
                response["enableUDPStreaming"].Value<bool>(),
                response["udpDestinationIP"].Value<string>(),
                response["udpDestinationPort"].Value<int>());
        }
        #endregion

        #region Udp Streaming
        /// Get UDP streaming information.
        /// including possible data streams.
        public UdpStreamInfo GetUdpStreamingInfo()
        {
            var response = _protocol.GetResource(ResourceNames.UDPMeta) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.Data);

            var udpStreams = new List<UdpStream>();
            // Each stream entry is checked for Id and Name before it is read. UdpStream takes the
            // name first and the id second.
            foreach (var stream in response[ResourceNames.Data])
            {
                ThrowIfPropertyNotExisting(stream, ResourceNames.Id);
                ThrowIfPropertyNotExisting(stream, ResourceNames.Name);

                var id = stream[ResourceNames.Id].Value<int>();
                var name = stream[ResourceNames.Name].Value<string>();
                udpStreams.Add(new UdpStream(name, id));
            }

            return new UdpStreamInfo(udpStreams.ToArray());
        }

        /// Returns the IDs of the streams that are currently active.
        public int[] GetActiveUdpStreams()
        {
            var response = _protocol.GetResource(ResourceNames.UDPStreamData) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.UDPEnabledStreams);

            // Returns the enabled stream ids in the reply's order; an empty list gives an empty
            // array.
            return response[ResourceNames.UDPEnabledStreams].Values<int>().ToArray();
        }

        /// Activate UDP streaming for the specified set of streams.
        public void ConfigureUdpStreams(int[] streamIds)
        {
            // The C# parameter streamIds is sent under the member name streamIDs. An empty array
            // sends an empty list.
            _protocol.SetResource(ResourceNames.UDPStreamData, new { streamIDs = streamIds });
        }
        #endregion

        #region Role Configuration
        /// Perform a login to allow access to user-only resources.
        public void Login(string role = "admin", string password = "")
        {
            // The role and password travel together in one request. With no arguments, the
            // defaults from the signature are used.
            _protocol.SetResource(ResourceNames.Role, new { role, password });
        }
        #endregion

        #region Sensor Information
        /// Retrieve sensor information.
        public SensorInfo GetSensorInfo()
        {
            // Only vendor, sensor type and serial number are required. The four version strings
            // below are optional.
            var response = _protocol.GetResource(ResourceNames.SensorMetaData) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.VendorName);
            ThrowIfPropertyNotExisting(response, ResourceNames.SensorType);
            ThrowIfPropertyNotExisting(response, ResourceNames.SerialNumber);

            // Each version starts as "-", so a missing field still yields a displayable value
            // instead of null.
            var interfaceControllerVersion = "-";
            var measurementControllerVersion = "-";
            var laserControllerVersion = "-";
            var aggregateVersion = "-";
            // The four reads run in order inside one try block. If one throws, it and every later
            // version keep "-", while earlier ones keep what was read. The exception is swallowed
            // and not logged.
            try
            {
                interfaceControllerVersion = response[ResourceNames.InterfaceControllerVersion].Value<string>();
                measurementControllerVersion = response[ResourceNames.MeasurementControllerVersion].Value<string>();
                laserControllerVersion = response[ResourceNames.LaserControllerVersion].Value<string>();
                aggregateVersion = response[ResourceNames.AggregateVersion].Value<string>();
            }
            catch (Exception) {}

            // SensorInfo takes sensor type, serial number and vendor, then the aggregate,
            // interface, measurement and laser versions. That is not the order in which the
            // versions were read.
            return new SensorInfo(response[ResourceNames.SensorType].Value<string>(), response[ResourceNames.SerialNumber].Value<string>(),
                response[ResourceNames.VendorName].Value<string>(),
                aggregateVersion, interfaceControllerVersion,
                measurementControllerVersion, laserControllerVersion);
        }
        #endregion

        #region Secondary Data

        /// Get secondary data of the scanning head.
        public SecondaryData GetSecondaryData()
        {
            var response = _protocol.GetResource(ResourceNames.SecondaryData) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.BootUpCounter);
            ThrowIfPropertyNotExisting(response, ResourceNames.OperatingTime);
            ThrowIfPropertyNotExisting(response, ResourceNames.UpTime);
            ThrowIfPropertyNotExisting(response, ResourceNames.Temperature);
            ThrowIfPropertyNotExisting(response, ResourceNames.OperatingVoltage);

            // Argument order: boot-up counter, operating time, up time, temperature, operating
            // voltage. All five are read as int.
            return new SecondaryData(
                response[ResourceNames.BootUpCounter].Value<int>(), 
                response[ResourceNames.OperatingTime].Value<int>(),
                response[ResourceNames.UpTime].Value<int>(),
                response[ResourceNames.Temperature].Value<int>(),
                response[ResourceNames.OperatingVoltage].Value<int>()
              );
        }

        #endregion
        #region Power Factor
        /// Configure laser power factor.
        public void ConfigureLaserPower(double factor)
        {
            // The factor is sent under the member name factor. GetLaserPower reads it back from
            // the same resource under the LaserPowerFactor key.
            _protocol.SetResource(ResourceNames.LaserPower, new { factor });
        }
        
        /// Return laser power factor.
        public double GetLaserPower()
        {
            var response = _protocol.GetResource(ResourceNames.LaserPower) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.LaserPowerFactor);
            // Read as double, so a fractional factor survives the round trip.
            return response[ResourceNames.LaserPowerFactor].Value<double>();
        }

        /// Get information about laser power factor.
        public LaserPowerInfo GetLaserPowerInfo()
        {
            var response = _protocol.GetResource(ResourceNames.LaserPowerMeta) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.LaserPowerFactorPrec);
            ThrowIfPropertyNotExisting(response, ResourceNames.LaserPowerFactorUnit);

            // Precision is read as a double and the unit as a string, in that constructor order.
            return new LaserPowerInfo(
                response[ResourceNames.LaserPowerFactorPrec].Value<double>(),
                response[ResourceNames.LaserPowerFactorUnit].Value<string>());
        }

        /// Retrieve configurable power factors (as configured).
        public LaserPowerLimits GetLaserPowerLimits()
        {
            var response = _protocol.GetResource(ResourceNames.LaserPowerLimits) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.LaserPowerMaxFactor);
            ThrowIfPropertyNotExisting(response, ResourceNames.LaserPowerMinFactor);
            ThrowIfPropertyNotExisting(response, ResourceNames.LaserPowerPredefinedFactors);

            // The checks list the maximum first, but LaserPowerLimits takes the minimum before the
            // maximum. The predefined factors keep the reply's order.
            return new LaserPowerLimits(
                response[ResourceNames.LaserPowerMinFactor].Value<double>(),
                response[ResourceNames.LaserPowerMaxFactor].Value<double>(),
                response[ResourceNames.LaserPowerPredefinedFactors].Values<double>().ToArray());
        }
        #endregion

        #region Exposure Time
        /// Configure exposure time.
        public void ConfigureExposureTime(int exposureTime)
        {
            // The same resource is both the write target and the read source for GetExposureTime.
            _protocol.SetResource(ResourceNames.ExposureTime, new { exposureTime });
        }

        /// Retrieves current exposure time.
        public int GetExposureTime()
        {
            var response = _protocol.GetResource(ResourceNames.ExposureTime) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.ExposureTime);
            // The field key reuses the resource-name constant. Renaming that constant changes both
            // the resource requested and the field read.
            return response[ResourceNames.ExposureTime].Value<int>();
        }

        /// <summary>
        /// Reads the exposure limits. ExposureTimeLimits takes the minimum, then the maximum.
        /// </summary>
        public ExposureTimeLimits GetExposureTimeLimits()
        {
            var response = _protocol.GetResource(ResourceNames.ExposureTimeLimits) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.MinTime);
            ThrowIfPropertyNotExisting(response, ResourceNames.MaxTime);

            return new ExposureTimeLimits(
                response[ResourceNames.MinTime].Value<int>(),
                response[ResourceNames.MaxTime].Value<int>());
        }

        /// <summary>
        /// Returns only the time-unit string from the exposure meta resource, not a numeric step
        /// size.
        /// </summary>
        public string GetExposureTimeResolution()
        {
            var response = _protocol.GetResource(ResourceNames.ExposureTimeMeta) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.TimeUnit);

            return response[ResourceNames.TimeUnit].Value<string>();
        }
        #endregion

        #region Profile Filter/Smoothing
        /// <summary>
        /// Configures the moving average filter.
        /// </summary>
        /// <param name="movingAverageEnabled">Enable or disable filter.</param>
        /// <param name="movingAverageLength">The length of the filter (unit: points)</param>
        public void ConfigureProfileFilter(bool movingAverageEnabled, int movingAverageLength)
        {
            // Both members are always sent together, so the length is sent even when the filter is
            // being disabled.
            _protocol.SetResource(ResourceNames.ProfileFilter, new
            {
                movingAverageEnabled,
                movingAverageLength
            });
        }
        /// Configures the moving average filter.

        public void ConfigureProfileFilter(ProfileFilter profileFilter)
        {
            // Unpacks the object and delegates to the two-argument overload, so both overloads
            // share one request shape.
            ConfigureProfileFilter(profileFilter.Enabled, profileFilter.MovingAverageLength);
        }

        /// Get moving average filter configuration.
        public ProfileFilter GetProfileFilter()
        {
            var response = _protocol.GetResource(ResourceNames.ProfileFilter) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.MovingAverageEnabled);
            ThrowIfPropertyNotExisting(response, ResourceNames.MovingAverageLength);

            // ProfileFilter takes the enabled flag first, then the length.
            return new ProfileFilter(response[ResourceNames.MovingAverageEnabled].Value<bool>(), 
                response[ResourceNames.MovingAverageLength].Value<int>());
        }

        /// <summary>
        /// Fetches the whole filter resource but checks and reads only the enabled flag, so it
        /// still works if the length field is absent.
        /// </summary>
        public bool IsProfileFilterEnabled()
        {
            var response = _protocol.GetResource(ResourceNames.ProfileFilter) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.MovingAverageEnabled);
            return response[ResourceNames.MovingAverageEnabled].Value<bool>();
        }

        /// Get moving average filter limits.
        public ProfileFilterLimits GetProfileFilterLimits()
        {
            var response = _protocol.GetResource(ResourceNames.ProfileFilterLimits) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.MovingAverageMinimumLength);
            ThrowIfPropertyNotExisting(response, ResourceNames.MovingAverageMaximumLength);

            // ProfileFilterLimits takes the minimum length, then the maximum.
            return new ProfileFilterLimits(
                response[ResourceNames.MovingAverageMinimumLength].Value<int>(),
                response[ResourceNames.MovingAverageMaximumLength].Value<int>());
        }
        #endregion

        #region Profile Algorithm
        /// Configures profile algorithm.
        public void ConfigureProfileAlgorithm(int algorithmID)
        {
            // The id is sent under the member name algorithmID. GetProfileAlgorithm reads it back
            // under the ProfileAlgorithmId key.
            _protocol.SetResource(ResourceNames.ProfileAlgorithm, new { algorithmID });
        }

        /// Retrieves current profile algorithm ID.
        public int GetProfileAlgorithm()
        {
            var response = _protocol.GetResource(ResourceNames.ProfileAlgorithm) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.ProfileAlgorithmId);
            return response[ResourceNames.ProfileAlgorithmId].Value<int>();
        }

        /// Get profile algorithm information.
        public ProfileAlgorithmInfo GetProfileAlgorithms()
        {
            var response = _protocol.GetResource(ResourceNames.ProfileAlgorithmsList) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.ProfileAlgorithms);
            var algorithms = new List<ProfileAlgorithm>();
            // Each algorithm entry is validated for Id and Name. ProfileAlgorithm takes the name
            // before the id, and the order of the reply is kept.
            foreach (var algorithm in response[ResourceNames.ProfileAlgorithms])
            {
                ThrowIfPropertyNotExisting(algorithm, ResourceNames.Id);
                ThrowIfPropertyNotExisting(algorithm, ResourceNames.Name);
                
                var id = algorithm[ResourceNames.Id].Value<int>();
                var name = algorithm[ResourceNames.Name].Value<string>();
                algorithms.Add(new ProfileAlgorithm(name, id));
            }

            return new ProfileAlgorithmInfo(algorithms.ToArray());
        }

        /// Retrieves the setup limits for profile algorithms.
        public ProfileAlgorithmParamsLimits GetProfileAlgorithmParamsLimits(int algorithmId)
        {
            // The algorithm id is passed to GetResource as a second argument, an anonymous object
            // with member algorithmID. The reply carries an id plus a nested Limits object.
            var response = _protocol.GetResource(ResourceNames.ProfileAlgorithmParamsLimits, new {algorithmID = algorithmId}) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.ProfileAlgorithmId);
            ThrowIfPropertyNotExisting(response, ResourceNames.Limits);

            var limits = response[ResourceNames.Limits];

            // These four checks apply to the nested limits object, not to the top-level reply.
            ThrowIfPropertyNotExisting(limits, ResourceNames.MinPeakHeight);
            ThrowIfPropertyNotExisting(limits, ResourceNames.ThresholdValue);
            ThrowIfPropertyNotExisting(limits, ResourceNames.ThresholdType);
            ThrowIfPropertyNotExisting(limits, ResourceNames.MinPeakWidth);

            // The array is sized from the threshold-type list's Count. Each element is then read
            // by index for a type id and a name, with no per-element check.
            var thresholdTypes = new ProfileAlgorithmThresholdType[limits[ResourceNames.ThresholdType].Count()];

            for(int i = 0; i < limits[ResourceNames.ThresholdType].Count(); i++)
            {
                thresholdTypes[i] = new ProfileAlgorithmThresholdType(
                    limits[ResourceNames.ThresholdType][i][ResourceNames.TypeID].Value<int>(),
                    limits[ResourceNames.ThresholdType][i][ResourceNames.TypeName].Value<string>());
            }

            // Each numeric limit is a two-element array whose items [0] and [1] are passed in that
            // order to Limit. For example, MinPeakHeight [5, 200] gives Limit(5, 200). An array
            // with fewer than two items throws when it is indexed.
            var parametersLimit = new ProfileAlgorithmParamsLimit(
                new Limit(limits[ResourceNames.MinPeakHeight][0].Value<int>(), limits[ResourceNames.MinPeakHeight][1].Value<int>()),
                new Limit(limits[ResourceNames.ThresholdValue][0].Value<int>(), limits[ResourceNames.ThresholdValue][1].Value<int>()),
                thresholdTypes,
                new Limit(limits[ResourceNames.MinPeakWidth][0].Value<int>(), limits[ResourceNames.MinPeakWidth][1].Value<int>()));

            // The id stored in the result comes from the reply, not from the algorithmId argument.
            return new ProfileAlgorithmParamsLimits(response[ResourceNames.ProfileAlgorithmId].Value<int>(), parametersLimit);
        }

        /// Get profile algorithm parameters information.
        public ProfileAlgorithmParamsInfo GetProfileAlgorithmParamsInfo()
        {
            // An empty anonymous object is passed as request arguments. The three unit keys are
            // literal strings.
            var response = _protocol.GetResource(ResourceNames.ProfileAlgorithmParamsMeta, new { }) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, "minPeakHeightUnit");
            ThrowIfPropertyNotExisting(response, "thresholdValueUnit");
            ThrowIfPropertyNotExisting(response, "minPeakWidthUnit");

            return new ProfileAlgorithmParamsInfo(
                response["minPeakHeightUnit"].Value<string>(),
                response["thresholdValueUnit"].Value<string>(),
                response["minPeakWidthUnit"].Value<string>());
        }

        /// Configures profile algorithm parameters.
        public void ConfigureProfileAlgorithmParameters(int algorithmId, int minPeakHeight, int thresholdValue, int thresholdType, int minPeakWidth)
        {
            // The four values are nested under parameters, beside algorithmId. The member names
            // are spelled exactly as written in this anonymous type, and the device receives that
            // spelling.
            _protocol.SetResource(ResourceNames.ProfileAlgorithmParams, new
            {
                algorithmId = algorithmId,
                parameters = new {
                    minPeakHeight = minPeakHeight,
                    thresholdvalue = thresholdValue,
                    thresholdType = thresholdType,
                    minPeakWidth = minPeakWidth
                }
            });
        }

        /// Retrieves current profile algorithms parameters.
        public Parameters GetProfileAlgorithmParameters(int algorithmId)
        {
            // Requests with algorithmID in the arguments and reads the four values from the nested
            // Parameters object. The threshold type comes back under the ThresholdTypeID key, not
            // the ThresholdType key used in the limits.
            var response = _protocol.GetResource(ResourceNames.ProfileAlgorithmParams, new { algorithmID = algorithmId }) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.ProfileAlgorithmId);
            ThrowIfPropertyNotExisting(response, ResourceNames.Parameters);
            var parameters = response[ResourceNames.Parameters];
            ThrowIfPropertyNotExisting(parameters, ResourceNames.MinPeakHeight);
            ThrowIfPropertyNotExisting(parameters, ResourceNames.ThresholdValue);
            ThrowIfPropertyNotExisting(parameters, ResourceNames.ThresholdTypeID);
            ThrowIfPropertyNotExisting(parameters, ResourceNames.MinPeakWidth);
            return new Parameters(
                parameters[ResourceNames.MinPeakHeight].Value<int>(),
                parameters[ResourceNames.ThresholdValue].Value<int>(),
                parameters[ResourceNames.ThresholdTypeID].Value<int>(),
                parameters[ResourceNames.MinPeakWidth].Value<int>());
        }
        #endregion

        #region Measurement Z Axis
        /// Returns axes meta data, including possible measurement axes.
        public AxesInfo GetAxesInfo()
        {
            var response = _protocol.GetResource(ResourceNames.AxesMeta) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.ZAxisDefinitions);
            
            var axes = response[ResourceNames.ZAxisDefinitions];

            // The array is sized by the definition count, and entries are read by index for Id and
            // Name with no per-entry check.
            var zAxisDefinitions = new ZAxisDefinition[axes.Count()];
            for (int i = 0; i < axes.Count(); i++)
            {
                zAxisDefinitions[i] = new ZAxisDefinition(axes[i][ResourceNames.Id].Value<int>(), axes[i][ResourceNames.Name].Value<string>());
            }

            return new AxesInfo(zAxisDefinitions);
        }

        /// Returns the id of the currently selected measurement axis.
        public int GetZAxis()
        {
            var response = _protocol.GetResource(ResourceNames.Axes) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.ZAxisDefinitionID);
            // Returns the id under the ZAxisDefinitionID key, which is the value ConfigureZAxis
            // writes.
            return response[ResourceNames.ZAxisDefinitionID].Value<int>();
        }

        /// Selects the id of the currently selected measurement axis.
        public void ConfigureZAxis(int zAxisId)
        {
            // The parameter zAxisId is sent under the member name zAxisDefinitionID.
            _protocol.SetResource(ResourceNames.Axes, new { zAxisDefinitionID = zAxisId });
        }
        #endregion

        #region Trigger

        /// Trigger for Measurement.
        /// If count is 0, continuous scanning is started, else it's the time in ms or number of encoder steps.
        public void Trigger(int count)
        {
            // The count is sent unchanged; no range check happens here.
            _protocol.SetResource(ResourceNames.TriggerFire, new { count });
        }

        /// Configure trigger settings.
        public void ConfigureTrigger(int triggerMode, int modeOption, int triggerTime, int encoderSteps)
        {
            // All four trigger settings go in one request under their parameter names.
            _protocol.SetResource(ResourceNames.Trigger, new { triggerMode, modeOption, triggerTime, encoderSteps });
        }

        /// Retrieve trigger settings.
        public Trigger GetTrigger()
        {
            var response = _protocol.GetResource(ResourceNames.Trigger) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.TriggerMode);
            ThrowIfPropertyNotExisting(response, ResourceNames.TriggerModeOption);
            ThrowIfPropertyNotExisting(response, ResourceNames.TriggerTime);
            ThrowIfPropertyNotExisting(response, ResourceNames.EncoderSteps);

            // Trigger takes mode, mode option, time and encoder steps, in that order.
            return new Trigger(response[ResourceNames.TriggerMode].Value<int>(),
                response[ResourceNames.TriggerModeOption].Value<int>(),
                response[ResourceNames.TriggerTime].Value<int>(),
                response[ResourceNames.EncoderSteps].Value<int>());
        }

        /// Retrieve trigger limit settings.
        public TriggerLimits GetTriggerLimits()
        {
            var response = _protocol.GetResource(ResourceNames.TriggerLimits) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.MinTime);
            ThrowIfPropertyNotExisting(response, ResourceNames.MaxTime);
            ThrowIfPropertyNotExisting(response, ResourceNames.MinSteps);
            ThrowIfPropertyNotExisting(response, ResourceNames.MaxSteps);

            // TriggerLimits takes minimum time, maximum time, minimum steps and maximum steps.
            return new TriggerLimits(response[ResourceNames.MinTime].Value<int>(),
                response[ResourceNames.MaxTime].Value<int>(),
                response[ResourceNames.MinSteps].Value<int>(),
                response[ResourceNames.MaxSteps].Value<int>());
        }

        /// Return information about trigger settings.
        public TriggerInfo GetTriggerInfo()
        {
            var response = _protocol.GetResource(ResourceNames.TriggerMeta) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.TimeUnit);
            ThrowIfPropertyNotExisting(response, ResourceNames.TriggerModes);
            ThrowIfPropertyNotExisting(response, ResourceNames.TriggerOptions);

            // The time unit and both lists are checked for presence before they are read.
            var timeUnit = response[ResourceNames.TimeUnit].Value<string>();
            var triggerModes = response[ResourceNames.TriggerModes];
            var triggerOptions = response[ResourceNames.TriggerOptions];

            var triggerModesList = new List<TriggerMode>();
            var triggerOptionsList = new List<TriggerOption>();

            // Each mode lists its option ids as ints, under the same TriggerOptions key that also
            // names the top-level option list. Only Id and Name are checked per mode.
            foreach (var mode in triggerModes)
            {
                ThrowIfPropertyNotExisting(mode, ResourceNames.Id);
                ThrowIfPropertyNotExisting(mode, ResourceNames.Name);
                var id = mode[ResourceNames.Id].Value<int>();
                var name = mode[ResourceNames.Name].Value<string>();
                var options = mode[ResourceNames.TriggerOptions].Values<int>();

                triggerModesList.Add(new TriggerMode(id, name, options.ToArray()));
            }

            // Options are collected in a second pass, as id/name pairs, after all modes are done.
            foreach (var option in triggerOptions)
            {
                ThrowIfPropertyNotExisting(option, ResourceNames.Id);
                ThrowIfPropertyNotExisting(option, ResourceNames.Name);
                var id = option[ResourceNames.Id].Value<int>();
                var name = option[ResourceNames.Name].Value<string>();
                triggerOptionsList.Add(new TriggerOption(id, name));
            }

            return new TriggerInfo(timeUnit, triggerModesList.ToArray(), triggerOptionsList.ToArray());
        }
        #endregion

        #region Resolution
        /// Configure profiles per second and points per profiles.
        public void ConfigureResolution(int xResolution, int zResolution)
        {
            // Both values are sent under the member names xResolution and zResolution.
            _protocol.SetResource(ResourceNames.Resolution, new { xResolution, zResolution });
        }

        /// Returns currently configured profiles per second and points per profiles.
        public Resolution GetResolution()
        {
            var response = _protocol.GetResource(ResourceNames.Resolution) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.XResolution);
            ThrowIfPropertyNotExisting(response, ResourceNames.ZResolution);
            
            // Resolution takes the x value first, then the z value.
            return new Resolution(response[ResourceNames.XResolution].Value<int>(), response[ResourceNames.ZResolution].Value<int>());
        }

        /// Returns possible resolution values for points and profiles per second.
        public ResolutionInfo GetResolutionInfo()
        {
            var response = _protocol.GetResource(ResourceNames.ResolutionLimits) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.XResolution);
            ThrowIfPropertyNotExisting(response, ResourceNames.ZResolution);

            // The limits resource holds arrays of allowed values under the same keys that hold
            // single ints in GetResolution, so here they are read with Values<int>.
            return new ResolutionInfo(response[ResourceNames.XResolution].Values<int>().ToArray(), response[ResourceNames.ZResolution].Values<int>().ToArray());
        }
        #endregion

        #region Field Of View
        /// Configure field of view.
        public void ConfigureFieldOfView(double limitLeft, double limitRight, double offset, double height)
        {
            // Four doubles are sent as limitLeft, limitRight, offset and height.
            _protocol.SetResource(ResourceNames.FieldOfView, new { limitLeft, limitRight, offset, height });
        }

        /// Configure field of view with respect to a predefined field of view.
        public void ConfigureFieldOfView(FieldOfView fieldOfView)
        {
            // Unpacks the object and delegates to the four-argument overload.
            ConfigureFieldOfView(fieldOfView.LimitLeft, fieldOfView.LimitRight, fieldOfView.Offset, fieldOfView.Height);
        }

        /// Configure field of view.
        public void ConfigureFieldOfViewDistance(double limitLeft, double limitRight, double near, double far)
        {
            // The distance form sends near and far instead of offset and height, and it writes a
            // separate resource.
            _protocol.SetResource(ResourceNames.FieldOfViewDistance, new { limitLeft, limitRight, near, far });
        }

        /// Return field of view distances.
        /// The returned values are dependant on resampling period 
        public FieldOfViewDistance GetFieldOfViewDistance()
        {
            var response = _protocol.GetResource(ResourceNames.FieldOfViewDistance) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.LimitLeft);
            ThrowIfPropertyNotExisting(response, ResourceNames.LimitRight);
            ThrowIfPropertyNotExisting(response, ResourceNames.Near);
            ThrowIfPropertyNotExisting(response, ResourceNames.Far);

            // FieldOfViewDistance takes left limit, right limit, near and far.
            return new FieldOfViewDistance(response[ResourceNames.LimitLeft].Value<double>(), response[ResourceNames.LimitRight].Value<double>(), response[ResourceNames.Near].Value<double>(), response[ResourceNames.Far].Value<double>());
        }

        /// Return field of view (mirrored at the y axis).
        /// The returned values are independent from resampling period 
        public FieldOfView GetFieldOfView()
        {
            var response = _protocol.GetResource(ResourceNames.FieldOfView) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.LimitLeft);
            ThrowIfPropertyNotExisting(response, ResourceNames.LimitRight);
            ThrowIfPropertyNotExisting(response, ResourceNames.Offset);
            ThrowIfPropertyNotExisting(response, ResourceNames.Height);

            // FieldOfView takes left limit, right limit, offset and height, which matches the
            // setter's order.
            return new FieldOfView(response[ResourceNames.LimitLeft].Value<double>(), response[ResourceNames.LimitRight].Value<double>(), response[ResourceNames.Offset].Value<double>(), response[ResourceNames.Height].Value<double>());
        }

        /// Return field of view limits of complete x axis (mirrored there).
        public FieldOfViewLimits GetFieldOfViewLimits()
        {
            var response = _protocol.GetResource(ResourceNames.FieldOfViewLimits) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.MaxXMinus);
            ThrowIfPropertyNotExisting(response, ResourceNames.MaxXPlus);
            ThrowIfPropertyNotExisting(response, ResourceNames.MinWidth);
            ThrowIfPropertyNotExisting(response, ResourceNames.MinHeight);
            ThrowIfPropertyNotExisting(response, ResourceNames.MaxHeight);

            // Argument order: maximum x minus, maximum x plus, minimum width, minimum height,
            // maximum height.
            return new FieldOfViewLimits(response[ResourceNames.MaxXMinus].Value<double>(), response[ResourceNames.MaxXPlus].Value<double>(),
                response[ResourceNames.MinWidth].Value<double>(), response[ResourceNames.MinHeight].Value<double>(), response[ResourceNames.MaxHeight].Value<double>());
        }

        /// Get field of view information.
        public FieldOfViewInfo GetFieldOfViewInfo()
        {
            var response = _protocol.GetResource(ResourceNames.FieldOfViewMeta) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.XUnit);
            ThrowIfPropertyNotExisting(response, ResourceNames.ZUnit);
            ThrowIfPropertyNotExisting(response, ResourceNames.XPrecision);
            ThrowIfPropertyNotExisting(response, ResourceNames.ZPrecision);
            // Units are read as strings and precisions as ints: x unit, z unit, x precision, z
            // precision.
            return new FieldOfViewInfo(response[ResourceNames.XUnit].Value<string>(), response[ResourceNames.ZUnit].Value<string>(),
                response[ResourceNames.XPrecision].Value<int>(), response[ResourceNames.ZPrecision].Value<int>());
        }
        #endregion

        #region Resampling
        /// <summary>
        /// Enable or disable X-axis resampling and set grid value.
        /// </summary>
        /// <param name="enabled">X-axis resampling enabled</param>
        /// <param name="gridValue">Grid value in mm (valid for GetResamplingInfo x-grid-value-precision)</param>
        public void ConfigureResampling(bool enabled, double gridValue)
        {
            // Both values are sent under the member names enabled and gridValue.
            _protocol.SetResource(ResourceNames.Resampling, new { enabled, gridValue });
        }

        /// Get whether X-axis resampling is enabled.
        /// Note settings are different from GetResamplingGridValue to maintain backward compatibility with the v2.5
        /// web interface.
        public bool IsResamplingEnabled()
        {
            var response = _protocol.GetResource(ResourceNames.Resampling) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.Enabled);
            // Reads the key from ResourceNames.Enabled, while GetResamplingGridValue reads
            // ResourceNames.EnabledLowerCase from the same resource.
            return response[ResourceNames.Enabled].Value<bool>();
        }

        /// Get whether X-axis resampling is enabled and the grid value.
        public ResamplingGrid GetResamplingGridValue()
        {
            var response = _protocol.GetResource(ResourceNames.Resampling) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.EnabledLowerCase);
            ThrowIfPropertyNotExisting(response, ResourceNames.GridValue);
            // ResamplingGrid takes the flag first, then the grid value as a double.
            return new ResamplingGrid(response[ResourceNames.EnabledLowerCase].Value<bool>(),
                response[ResourceNames.GridValue].Value<double>());
        }

        /// Get resampling units, precision and min / max values.
        /// This information is used to interpret the settings in GetResamplingGridValue.
        public ResamplingInfo GetResamplingInfo()
        {
            var response = _protocol.GetResource(ResourceNames.ResamplingMeta) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.GridUnit);
            ThrowIfPropertyNotExisting(response, ResourceNames.GridPrecision);
            ThrowIfPropertyNotExisting(response, ResourceNames.MinGridValue);
            ThrowIfPropertyNotExisting(response, ResourceNames.MaxGridValue);
            var gridUnit = response[ResourceNames.GridUnit].Value<string>();
            var gridPrecision = response[ResourceNames.GridPrecision].Value<int>();
            var minGridValue = response[ResourceNames.MinGridValue].Value<double>();
            var maxGridValue = response[ResourceNames.MaxGridValue].Value<double>();
            // ResamplingInfo takes unit, precision, minimum and maximum grid value.
            return new ResamplingInfo(gridUnit, gridPrecision, minGridValue, maxGridValue);
        }
        #endregion

        #region Storage Settings
        /// Read all settings.
        public string ReadAllSettings()
        {
            var response = _protocol.GetResource(ResourceNames.ReadAllSettings) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.Blob);
            // Returns the Blob field as a string, without parsing it.
            return response[ResourceNames.Blob].Value<string>();
        }

        /// Write all settings.
        public void WriteAllSettings(string settings)
        {
            // The block limit is fetched first, then StartWriteSettings is sent, and only after
            // that are blocks written in ascending index from 0.
            var blockSize = GetWriteSettingsBlockLimit();
            StartWriteSettings();

            var blockIndex = 0;
            // pos walks the string in steps of blockSize. A 2500-character string with blockSize
            // 1000 sends blocks 0 and 1 with 1000 characters each and block 2 with 500. An empty
            // string sends no block at all.
            for (var pos = 0; pos < settings.Length; pos += blockSize)
            {
                var copyLength = Math.Min(blockSize, settings.Length - pos);
                var block = settings.Substring(pos, copyLength);
                // True only for the block that reaches the end of the string: in the example,
                // block 2, since 2000 + 500 = 2500.
                var lastBlock = pos + block.Length == settings.Length;
                WriteSettingsBlock(blockIndex, lastBlock, block);
                blockIndex++;
            }

            // A 200 ms pause follows the last block before the method returns.
            SkipUpdateMessages();
        }

        /// Returns the number of the parameter set used for startup.
        public int GetStartupSetup()
        {
            var response = _protocol.GetResource(ResourceNames.StartupSetup) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.SetupNumber);
            // Returns the number stored under SetupNumber, which is the value
            // ConfigureStartupSetup sends as storage.
            return response[ResourceNames.SetupNumber].Value<int>();
        }

        /// Configures the parameter set which is used at startup.
        public void ConfigureStartupSetup(int storageNumber)
        {
            // The parameter storageNumber is sent under the member name storage.
            _protocol.SetResource(ResourceNames.StartupSetup, new { storage = storageNumber });
        }

        /// Loads the selected parameter set.
        public void LoadParameterSetup(int storageNumber)
        {
            // Selects the setup through the member active, then pauses 200 ms before returning.
            _protocol.SetResource(ResourceNames.ActiveSetup, new { active = storageNumber });
            SkipUpdateMessages();
        }

        /// Stores current parameter set to selected location.
        public void StoreParameterSetup(int storageNumber)
        {
            // Sends the storage number and returns at once, with no pause.
            _protocol.SetResource(ResourceNames.StoreSetup, new { storage = storageNumber });
        }
        /// Resets the selected parameter set to factory state.
        public void ResetSettings(int storageNumber)
        {
            _protocol.SetResource(ResourceNames.SettingsReset, new { storage = storageNumber });
            // Unlike StoreParameterSetup, this waits 200 ms after the reset request.
            SkipUpdateMessages();
        }

        
        /// Resets all settings to factory state.
        public void ResetAllSettings()
        {
            // Sends a null payload, then pauses 200 ms.
            _protocol.SetResource(ResourceNames.AllSettingsReset, null);
            SkipUpdateMessages();
        }

        /// Allows to receive the parameter set of the selected storage location.
        public string GetParameterSetup(int storageNumber)
        {
            // Only the null check runs. JsonConvert turns the whole reply back into JSON text, so
            // the result has whatever shape the device returned.
            var response = _protocol.GetResource(ResourceNames.ParameterSetup, new { storage = storageNumber }) as JToken;
            ThrowIfResponseIsNull(response);

            return JsonConvert.SerializeObject(response);
        }

        /// Returns the amount of parameter storages.
        public int GetNumberOfSetups()
        {
            var response = _protocol.GetResource(ResourceNames.ParameterSetupMeta) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.NumberOfStorages);
            // The count of storages, read as an int from the setup meta resource.
            return response[ResourceNames.NumberOfStorages].Value<int>();
        }

        /// Retrieves information about storage locations.
        public ActiveSetup GetActiveSetup()
        {
            var response = _protocol.GetResource(ResourceNames.ActiveSetup) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.Active);
            ThrowIfPropertyNotExisting(response, ResourceNames.Saved);
            // ActiveSetup takes the active storage number and the saved flag.
            return new ActiveSetup(response[ResourceNames.Active].Value<int>(),
                response[ResourceNames.Saved].Value<bool>());
        }
        #endregion

        #region Measurement
        /// Retrieves measurement results.
        public MeasurementValue GetMeasurement()
        {
            var response = _protocol.GetResource(ResourceNames.MeasurementValues) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.QualityId);
            ThrowIfPropertyNotExisting(response, ResourceNames.Configmode);
            ThrowIfPropertyNotExisting(response, ResourceNames.Alarm);
            ThrowIfPropertyNotExisting(response, ResourceNames.DigitalOuts);
            ThrowIfPropertyNotExisting(response, ResourceNames.EncoderValue);
            ThrowIfPropertyNotExisting(response, ResourceNames.MeasurementRate);
            ThrowIfPropertyNotExisting(response, ResourceNames.Timestamp);
            ThrowIfPropertyNotExisting(response, ResourceNames.Values);

            // All eight fields were checked above. The values are read in this order, but
            // MeasurementValue takes the timestamp before the encoder value and the rate.
            var qualityId = response[ResourceNames.QualityId].Value<int>();
            var configmode = response[ResourceNames.Configmode].Value<bool>();
            var alarm = response[ResourceNames.Alarm].Value<bool>();
            // Digital outputs come as a list of booleans, kept in the reply's order.
            var digitalOuts = response[ResourceNames.DigitalOuts].Values<bool>().ToArray();
            var encoderValue = response[ResourceNames.EncoderValue].Value<int>();
            var measurementRate = response[ResourceNames.MeasurementRate].Value<double>();
            // The timestamp is a seconds/microseconds array that ProcessTimestamp turns into
            // fractional seconds.
            var timestamp = ProcessTimestamp(response[ResourceNames.Timestamp]);
            // Each value token is turned into text first, so the NAN/INF markers and ordinary
            // numbers go through one parser. Select is lazy and runs inside the loop below.
            var strValues = response[ResourceNames.Values].Select(v => v.ToString());
            var values = new List<double>();
            foreach (var strValue in strValues)
            {
                values.Add(CheckForInfinityOrNaNBeforeConvertingToDouble(strValue));
            }

            return new MeasurementValue(qualityId, configmode, alarm, digitalOuts, timestamp, encoderValue, measurementRate, values.ToArray());
        }

        /// Returns information for interpreting the measurement value response
        public MeasurementInfo GetMeasurementInfo()
        {
            var response = _protocol.GetResource(ResourceNames.MeasurementMeta) as JToken;
            ThrowIfResponseIsNull(response);
            // The four keys are literal strings, not ResourceNames constants.
            ThrowIfPropertyNotExisting(response, "timestampUnits");
            ThrowIfPropertyNotExisting(response, "qualityValues");
            ThrowIfPropertyNotExisting(response, "measrateUnit");
            ThrowIfPropertyNotExisting(response, "measratePrec");
            var qualityValues = response["qualityValues"];

            var qualityMap = new Dictionary<int, string>();
            // Dictionary.Add throws ArgumentException on a repeated id, so duplicate quality ids
            // in the reply fail the call. The finished map is wrapped read-only.
            foreach (var qualityValue in qualityValues)
            {
                qualityMap.Add(qualityValue[ResourceNames.Id].Value<int>(), qualityValue[ResourceNames.Name].Value<string>());
            }

            return new MeasurementInfo(
                response["timestampUnits"].Values<string>().ToArray(),
                new ReadOnlyDictionary<int, string>(qualityMap),
                response["measrateUnit"].Value<string>(),
                response["measratePrec"].Value<int>());
        }

        /// Return information about the measurement values.
        public MeasurementValuesInfo GetMeasurementValuesInfo()
        {
            // Each entry of the Types list is read by literal key, with no null or field checks.
            var meta = _protocol.GetResource(ResourceNames.MeasurementValuesMeta) as JToken;
            var metaInfos = meta[ResourceNames.Types];

            var measurementTypes = new List<MeasurementType>();

            foreach (var info in metaInfos)
            {
                // prec, min and max are read as strings and go through the same NAN/INF-aware
                // parser as measurement values, so a max of "INF" becomes positive infinity.
                measurementTypes.Add(
                    new MeasurementType(
                        info["toolID"].Value<int>(),
                        info["modeName"].Value<string>(),
                        info["toolName"].Value<string>(),
                        info["userDefinedName"].Value<string>(),
                        info["unit"].Value<string>(),
                        CheckForInfinityOrNaNBeforeConvertingToDouble(info["prec"].Value<string>()),
                        CheckForInfinityOrNaNBeforeConvertingToDouble(info["min"].Value<string>()),
                        CheckForInfinityOrNaNBeforeConvertingToDouble(info["max"].Value<string>())));
            }

            return new MeasurementValuesInfo(measurementTypes.ToArray());
        }

        /// Retrieve a profile via rest api.
        public Profile GetProfile()
        {
            var response = _protocol.GetResource(ResourceNames.Profile) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.QualityId);
            ThrowIfPropertyNotExisting(response, ResourceNames.Length);
            ThrowIfPropertyNotExisting(response, ResourceNames.Precision);
            ThrowIfPropertyNotExisting(response, ResourceNames.XStart);
            ThrowIfPropertyNotExisting(response, ResourceNames.Timestamp);
            // The header fields are read as ints, and the timestamp goes through ProcessTimestamp.
            var qualityId = response[ResourceNames.QualityId].Value<int>();
            var length = response[ResourceNames.Length].Value<int>();
            var precision = response[ResourceNames.Precision].Value<int>();
            var xStart = response[ResourceNames.XStart].Value<int>();
            var timestamp = ProcessTimestamp(response[ResourceNames.Timestamp]);

            // Points is a flat list of x,z pairs: point i has x at index 2i and z at index 2i+1.
            // With length 2 and points [10, 50, 20, 60], x is [10, 20] and z is [50, 60]. The loop
            // bound comes from the reply's length, so points must hold at least twice that many
            // entries.
            var points = response[ResourceNames.Points].Values<int>().ToArray();
            var xValues = new int[length];
            var zValues = new int[length];
            for (var i = 0; i < length; i++)
            {
                xValues[i] = points[i * 2];
                zValues[i] = points[i * 2 + 1];
            }

            return new Profile(qualityId, timestamp, precision, xStart, length, xValues, zValues);
        }

        /// Return information about the profiles.
        public ProfileInfo GetProfileInfo()
        {
            var response = _protocol.GetResource(ResourceNames.ProfileMeta) as JToken;
            ThrowIfPropertyNotExisting(response, ResourceNames.MaxLength);
            ThrowIfPropertyNotExisting(response, ResourceNames.XUnit);
            ThrowIfPropertyNotExisting(response, ResourceNames.ZUnit);
            // ProfileInfo takes the maximum length, then the x unit and the z unit.
            return new ProfileInfo(response[ResourceNames.MaxLength].Value<int>(), response[ResourceNames.XUnit].Value<string>(), response[ResourceNames.ZUnit].Value<string>());
        }

        /// Retrieve an intensity profile via rest api.
        public IntensityProfile GetIntensityProfile()
        {
            // Same layout as GetProfile plus a Brightness list. Both Points and Brightness are
            // checked here.
            var response = _protocol.GetResource(ResourceNames.AugmentedProfile) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.QualityId);
            ThrowIfPropertyNotExisting(response, ResourceNames.Length);
            ThrowIfPropertyNotExisting(response, ResourceNames.Precision);
            ThrowIfPropertyNotExisting(response, ResourceNames.XStart);
            ThrowIfPropertyNotExisting(response, ResourceNames.Timestamp);
            ThrowIfPropertyNotExisting(response, ResourceNames.Points);
            ThrowIfPropertyNotExisting(response, ResourceNames.Brightness);
            var qualityId = response[ResourceNames.QualityId].Value<int>();
            var length = response[ResourceNames.Length].Value<int>();
            var precision = response[ResourceNames.Precision].Value<int>();
            var xStart = response[ResourceNames.XStart].Value<int>();
            var timestamp = ProcessTimestamp(response[ResourceNames.Timestamp]);

            var points = response[ResourceNames.Points].Values<int>().ToArray();
            // Brightness is copied whole as ints; its size is not checked against length.
            var brightness = response[ResourceNames.Brightness].Values<int>().ToArray();
            var xValues = new int[length];
            var zValues = new int[length];
            // The same pair split as in GetProfile, with x at 2i and z at 2i+1.
            for (var i = 0; i < length; i++)
            {
                xValues[i] = points[i * 2];
                zValues[i] = points[i * 2 + 1];
            }

            return new IntensityProfile(qualityId, timestamp, precision, xStart, length, xValues, zValues, brightness);
        }
        #endregion

        #region Image

        /// Return the last CCD images.
        public Types.Image GetImage()
        {
            var response = _protocol.GetResource(ResourceNames.Image) as JToken;
            ThrowIfResponseIsNull(response);
            ThrowIfPropertyNotExisting(response, ResourceNames.RoiHeight);
            ThrowIfPropertyNotExisting(response, ResourceNames.RoiWidth);
            ThrowIfPropertyNotExisting(response, ResourceNames.RowOffset);
            ThrowIfPropertyNotExisting(response, ResourceNames.ColumnOffset);
            ThrowIfPropertyNotExisting(response, ResourceNames.RowBinning);
            ThrowIfPropertyNotExisting(response, ResourceNames.ColBinning);
            ThrowIfPropertyNotExisting(response, ResourceNames.Pixels);
            var roiHeight = response[ResourceNames.RoiHeight].Value<int>();
            var roiWidth = response[ResourceNames.RoiWidth].Value<int>();
            var rowOffset = response[ResourceNames.RowOffset].Value<int>();
            var columnOffset = response[ResourceNames.ColumnOffset].Value<int>();
            var rowBinning = response[ResourceNames.RowBinning].Value<int>();
            var columnBinning = response[ResourceNames.ColBinning].Value<int>();
            // The pixels arrive as a base64 string. Convert.FromBase64String decodes them to bytes
            // and throws FormatException on malformed text.
            var base64Pixels = Convert.FromBase64String(response[ResourceNames.Pixels].Value<string>());
            // Image takes ROI height, ROI width, row offset, column offset, row binning, column
            // binning and then the pixel bytes.
            return new Types.Image(roiHeight, roiWidth, rowOffset, columnOffset, rowBinning, columnBinning, base64Pixels);
        }

        /// Return information about the images.
        public ImageInfo GetImageInfo()
        {
            var response = _protocol.GetResource(ResourceNames.ImageMeta) as JToken;
            ThrowIfPropertyNotExisting(response, ResourceNames.SensorHeight);
            ThrowIfPropertyNotExisting(response, ResourceNames.SensorWidth);
            ThrowIfPropertyNotExisting(response, ResourceNames.MaxROIPixels);

            // ImageInfo takes sensor height, sensor width, then the maximum number of ROI pixels.
            return new ImageInfo(response[ResourceNames.SensorHeight].Value<int>(),
                response[ResourceNames.SensorWidth].Value<int>(),
                response[ResourceNames.MaxROIPixels].Value<int>());
        }

  
        #endregion

        #region Long Session
        /// <summary>
        /// Sets configuration and measurement interface to long session, meaning it doesn't send BIN preview and login request on connect.
        /// </summary>
        public void EnableLongSession()
        {
            // The flag is sent as a member named value set to true. No method in this class sends
            // it as false.
            _protocol.SetResource(ResourceNames.LongSession, new { value = true });
        }
        #endregion

        #region private methods
        /// <summary>
        /// Sends a null payload. WriteAllSettings calls this once, after fetching the block limit
        /// and before the first block.
        /// </summary>
        void StartWriteSettings()
        {
            _protocol.SetResource(ResourceNames.StartSettingsWrite, null);
        }

        /// <summary>
        /// Writes one chunk: index counts from 0, lastBlock marks the final chunk, and data is the
        /// substring.
        /// </summary>
        void WriteSettingsBlock(int index, bool lastBlock, string data)
        {
            _protocol.SetResource(ResourceNames.WriteSettingsBlock, new { index, lastBlock, data });
        }

        /// <summary>
        /// Gives the maximum chunk size in characters, used by WriteAllSettings for its Substring
        /// calls.
        /// </summary>
        int GetWriteSettingsBlockLimit()
        {
            var response = _protocol.GetResource(ResourceNames.WriteSettingsBlockLimits) as JToken;
            ThrowIfPropertyNotExisting(response, ResourceNames.MaxLength);
            return response[ResourceNames.MaxLength].Value<int>();
        }

        /// <summary>
        /// The first element is seconds and the last is microseconds. Dividing by 1,000,000.0 keeps
        /// the division in floating point, so [12, 250000] gives 12.25. With a one-element array,
        /// First and Last are the same token.
        /// </summary>
        double ProcessTimestamp(JToken jToken)
        {
            var sec = jToken.First.Value<int>();
            var usec = jToken.Last.Value<int>();
            return sec + (usec / 1_000_000.0);
        }


        /// <summary>
        /// Throws a plain Exception, so callers cannot tell it apart from other failures by type.
        /// </summary>
        void ThrowIfResponseIsNull(JToken response)
        {
            if (response == null)
            {
                throw new Exception("No response received (is null).");
            }
        }

        /// <summary>
        /// Uses the JToken indexer. A key that is absent returns null and throws here, but a key
        /// present with JSON null yields a null-typed token and passes.
        /// </summary>
        void ThrowIfPropertyNotExisting(JToken response, string propertyName)
        {
            if (response[propertyName] == null)
            {
                throw new Exception("Field " + propertyName + " missing in response.");
            }
        }

        /// <summary>
        /// Blocks the calling thread for 200 ms. It reads and discards nothing itself.
        /// </summary>
        static void SkipUpdateMessages()
        {
            Thread.Sleep(200);
        }

        /// <summary>
        /// Only the exact upper-case markers "NAN", "INF" and "-INF" are mapped directly. Any other
        /// text goes to the parser, and a null string throws when Replace is called on it.
        /// </summary>
        static double CheckForInfinityOrNaNBeforeConvertingToDouble(string value)
        {
            double result;
            switch (value)
            {
                case "NAN":
                    result = double.NaN;
                    break;
                case "INF":
                    result = double.PositiveInfinity;
                    break;
                case "-INF":
                    result = double.NegativeInfinity;
                    break;
                default:
                    // Commas become dots before an invariant-culture parse, so "3,25" and "3.25"
                    // both give 3.25. A string with both, like "1,234.5", becomes "1.234.5" and
                    // fails to parse.
                    result = double.Parse(value.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture);
                    break;
            }        
            return result;
        }

       
        #endregion
    }
}
