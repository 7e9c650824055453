/*
 * One test for each job of the websocket session, through Ox as a caller uses it, against the
 * sensor stand-in. Configure calls are read back with values other than the state file's.
 */
namespace Lorsavo.OXApi.Tests
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Lorsavo.OXApi.Types;
    using Xunit;

    /// <summary>
    /// Each test gets a fresh sensor and a connected Ox from SensorTest, so a configure call in one
    /// test does not carry into another, and each read-back is compared with a value set in the
    /// same test.
    /// </summary>
    public class SessionJobTests : SensorTest
    {
        [Fact]
        public void OpenAndCloseSession()
        {
            // Built with the address only and not through Connect, so this test sets its own
            // timeout before connecting.
            var ox = Ox.Create(Address);
            ox.TimeoutMs = 300;
            // The getter must return exactly the value that was set.
            Assert.Equal(300, ox.TimeoutMs);
            ox.Connect();

            // A reply that comes after its request timed out is not the answer to the next one.
            for (var i = 0; i < 3; i++)
            {
                // A zero timeout makes some GetSensorInfo call throw TimeoutException; the loop
                // keeps calling until one does, because a call may still get its answer in time.
                ox.TimeoutMs = 0;
                Assert.Throws<TimeoutException>(() => { while (ox.GetSensorInfo() != null) { } });
                // Waiting one timeout length gives the reply to the timed-out request time to
                // arrive; the Login that follows must still get its own answer, and three rounds
                // check that this holds more than once.
                Thread.Sleep(300);
                ox.TimeoutMs = 300;
                ox.Login();
            }

            // The Login of each round keeps the role on this connection until this call.
            ox.Disconnect();

            // The role is freed by the disconnect, so another connection can take it.
            Connect(FreePort()).Login();
        }

        [Fact]
        public void SensorIdentity()
        {
            // The SoftwareVersion string joins three versions as I:, M: and L: parts, separated by
            // commas.
            var info = Ox.GetSensorInfo();
            Assert.Equal("LLS-Standin-100", info.Type);
            Assert.Equal("SN-0001", info.SerialNumber);
            Assert.Equal("Lorsavo", info.VendorName);
            Assert.Equal("A1", info.AggregateVersion);
            Assert.Equal("I:1.4.2,M:2.1.0,L:1.0.3", info.SoftwareVersion);
        }

        [Fact]
        public void SensorHealthData()
        {
            var data = Ox.GetSecondaryData();
            // The five counters are packed into one array, so a failed compare shows all of them
            // at once.
            Assert.Equal(new[] { 17, 5230, 3600, 38, 24 },
                new[] { data.BootUpCounter, data.OperationTime, data.UpTime, data.Temperature, data.OperatingVoltage });
        }

        [Fact]
        public void NetworkSettings()
        {
            // ConfigureNetwork needs the admin role, as DeviceErrorsBecomeExceptions shows, so
            // Login comes first.
            Ox.Login();
            Ox.ConfigureNetwork(true, "192.0.2.20", "255.255.0.0", "192.0.2.254");
            var network = Ox.GetNetworkConfiguration();
            Assert.True(network.DhcpActive);
            Assert.Equal("192.0.2.20", network.IpAddress);
            Assert.Equal("255.255.0.0", network.SubnetMask);
            Assert.Equal("192.0.2.254", network.Gateway);
            // The MAC address is not among the configure arguments and reads back unchanged from
            // the state.
            Assert.Equal("00:00:5e:00:53:01", network.MacAddress);

            // The overload that takes a NetworkConfiguration must set the same fields as the
            // four-argument form; the read-back shows DHCP off and the new address.
            Ox.ConfigureNetwork(new NetworkConfiguration(false, "192.0.2.30", "255.255.255.0", "192.0.2.1"));
            network = Ox.GetNetworkConfiguration();
            Assert.False(network.DhcpActive);
            Assert.Equal("192.0.2.30", network.IpAddress);
        }

        [Fact]
        public void TimeServers()
        {
            // The count read before configuring is 2, the same number of names configured next.
            Assert.Equal(2, Ox.GetNumberOfTimeServers());
            Ox.ConfigureTimeServer(true, new[] { "ntp.example.net", "ntp2.example.net" });
            var servers = Ox.GetTimeServerConfiguration();
            Assert.True(servers.Enabled);
            // The names read back in the order they were sent.
            Assert.Equal(new[] { "ntp.example.net", "ntp2.example.net" }, servers.TimeServers);
        }

        [Fact]
        public void ProcessInterfaces()
        {
            // Interfaces are listed by id and name; id 1, checked here, is the realtime protocol
            // id configured below.
            var protocols = Ox.GetProcessInterfacesInfo().ProcessInterfaces;
            Assert.Equal("Realtime Ethernet", protocols.Single(p => p.Id == 1).Name);

            // Argument order, as the read-back shows: Modbus, OPC UA and UDP streaming flags, then
            // the UDP target address and port, then the realtime protocol id.
            Ox.ConfigureProcessInterfaces(true, true, true, "127.0.0.1", 5000, 1);
            var interfaces = Ox.GetProcessInterfaces();
            Assert.True(interfaces.ModbusEnabled && interfaces.OPCUAEnabled && interfaces.UdpStreamingEnabled);
            Assert.Equal(1, interfaces.RealtimeProtocol);
            Assert.Equal("127.0.0.1", interfaces.UdpStreamingIp);
            Assert.Equal(5000, interfaces.UdpStreamingPort);
        }

        [Fact]
        public void UdpStreamSelection()
        {
            // Stream ids run from 0 to 3 without gaps, so streams[3] is the entry with id 3.
            var streams = Ox.GetUdpStreamingInfo().Streams;
            Assert.Equal(new[] { 0, 1, 2, 3 }, streams.Select(s => s.Id));
            Assert.Equal("Profile X/Z/I", streams[3].Name);

            // Only the selected ids come back, in the order given.
            Ox.ConfigureUdpStreams(new[] { 1, 3 });
            Assert.Equal(new[] { 1, 3 }, Ox.GetActiveUdpStreams());
        }

        [Fact]
        public void LoginWithRole()
        {
            // Same role rule as NetworkSettings; here the check is that a change made after Login
            // takes effect.
            Ox.Login();
            Ox.ConfigureNetwork(false, "192.0.2.40", "255.255.255.0", "192.0.2.1");
            Assert.Equal("192.0.2.40", Ox.GetNetworkConfiguration().IpAddress);
        }

        [Fact]
        public void LaserPower()
        {
            // The power factor is a double and must read back exactly as 0.5, one of the
            // predefined factors listed below.
            Ox.ConfigureLaserPower(0.5);
            Assert.Equal(0.5, Ox.GetLaserPower());
            var info = Ox.GetLaserPowerInfo();
            Assert.Equal(0.01, info.FactorPrecision);
            Assert.Equal("%", info.FactorUnit);
            var limits = Ox.GetLaserPowerLimits();
            Assert.Equal(0.1, limits.MinFactor);
            Assert.Equal(1.0, limits.MaxFactor);
            Assert.Equal(new[] { 0.25, 0.5, 1.0 }, limits.PredefinedFactors);
        }

        [Fact]
        public void ExposureTime()
        {
            // Exposure time is an integer; 1200 lies between the limits 10 and 10000 read below.
            Ox.ConfigureExposureTime(1200);
            Assert.Equal(1200, Ox.GetExposureTime());
            var limits = Ox.GetExposureTimeLimits();
            Assert.Equal(10, limits.Minimum);
            Assert.Equal(10000, limits.Maximum);
            // The resolution comes back as a unit string, not a number.
            Assert.Equal("us", Ox.GetExposureTimeResolution());
        }

        [Fact]
        public void ProfileFilter()
        {
            // The two-argument form sets the enable flag and the moving average length;
            // IsProfileFilterEnabled reads the flag alone.
            Ox.ConfigureProfileFilter(true, 7);
            Assert.True(Ox.IsProfileFilterEnabled());
            Assert.Equal(7, Ox.GetProfileFilter().MovingAverageLength);

            // Disabling through a ProfileFilter object still stores the new length 9, so the flag
            // and the length are set independently.
            Ox.ConfigureProfileFilter(new ProfileFilter(false, 9));
            var filter = Ox.GetProfileFilter();
            Assert.False(filter.Enabled);
            Assert.Equal(9, filter.MovingAverageLength);

            // Both lengths used above, 7 and 9, lie within the limits 3 to 15.
            var limits = Ox.GetProfileFilterLimits();
            Assert.Equal(3, limits.MinimumLength);
            Assert.Equal(15, limits.MaximumLength);
        }

        [Fact]
        public void ProfileAlgorithmAndParameters()
        {
            // Algorithms are chosen by id; the test finds id 1 by name, then configures it.
            Assert.Equal("Center of Gravity", Ox.GetProfileAlgorithms().Algorithms.Single(a => a.Id == 1).Name);
            Ox.ConfigureProfileAlgorithm(1);
            Assert.Equal(1, Ox.GetProfileAlgorithm());

            // Limits are per algorithm, and the answer carries back the id it was asked for.
            var limits = Ox.GetProfileAlgorithmParamsLimits(1);
            Assert.Equal(1, limits.AlgorithmId);
            Assert.Equal(200, limits.Limit.MinPeakHeight.Maximum);
            Assert.Equal(2, limits.Limit.MinPeakWidth.Minimum);
            Assert.Equal("Absolute", limits.Limit.ThresholdTypes.Single().Name);
            Assert.Equal("pixels", Ox.GetProfileAlgorithmParamsInfo().MinPeakWidthUnit);

            // Argument order is algorithm id, then MinPeakHeight, ThresholdValue, ThresholdType
            // and MinPeakWidth, matching the array compared below.
            Ox.ConfigureProfileAlgorithmParameters(1, 30, 60, 1, 6);
            var parameters = Ox.GetProfileAlgorithmParameters(1);
            Assert.Equal(new[] { 30, 60, 1, 6 },
                new[] { parameters.MinPeakHeight, parameters.ThresholdValue, parameters.ThresholdType, parameters.MinPeakWidth });
            // Parameters are stored per algorithm: configuring algorithm 1 leaves algorithm 0 with
            // a MinPeakHeight of 20.
            Assert.Equal(20, Ox.GetProfileAlgorithmParameters(0).MinPeakHeight);
        }

        [Fact]
        public void MeasurementZAxis()
        {
            // The z-axis definition is chosen by id, found here by its name.
            Assert.Equal("Field of view", Ox.GetAxesInfo().ZAxisDefinitions.Single(d => d.Id == 1).Name);
            Ox.ConfigureZAxis(1);
            Assert.Equal(1, Ox.GetZAxis());
        }

        [Fact]
        public void TriggerSettings()
        {
            // Argument order is mode, option, time and encoder steps, matching the array read
            // back.
            Ox.ConfigureTrigger(1, 1, 50, 4);
            var trigger = Ox.GetTrigger();
            Assert.Equal(new[] { 1, 1, 50, 4 }, new[] { trigger.Mode, trigger.Option, trigger.Time, trigger.EncodeSteps });

            var limits = Ox.GetTriggerLimits();
            Assert.Equal(new[] { 1, 1000, 1, 1000 }, new[] { limits.MinTime, limits.MaxTime, limits.MinSteps, limits.MaxSteps });

            var info = Ox.GetTriggerInfo();
            Assert.Equal("ms", info.TimeUnit);
            // The Encoder mode allows options 0 and 1, and option 1 is the one configured above.
            Assert.Equal(new[] { 0, 1 }, info.TriggerModes.Single(m => m.Name == "Encoder").Options);
            Assert.Equal("Backward", info.TriggerOptions.Single(o => o.Id == 1).Name);

            // The test checks only that this call returns without an exception.
            Ox.Trigger(1);
        }

        [Fact]
        public void Resolution()
        {
            // 320 and 1000 come from the allowed lists read below; X and Z have separate lists.
            Ox.ConfigureResolution(320, 1000);
            var resolution = Ox.GetResolution();
            Assert.Equal(320, resolution.XResolution);
            Assert.Equal(1000, resolution.ZResolution);
            var info = Ox.GetResolutionInfo();
            Assert.Equal(new[] { 160, 320, 640 }, info.XResolutions);
            Assert.Equal(new[] { 250, 500, 1000 }, info.ZResolutions);
        }

        [Fact]
        public void FieldOfView()
        {
            // Arguments are left limit, right limit, offset and height; the negative left limit
            // reads back as given.
            Ox.ConfigureFieldOfView(-10.5, 12.5, 85.0, 20.0);
            var fov = Ox.GetFieldOfView();
            Assert.Equal(new[] { -10.5, 12.5, 85.0, 20.0 }, new[] { fov.LimitLeft, fov.LimitRight, fov.Offset, fov.Height });
            // The object overload sets all four values at once; only Offset is checked.
            Ox.ConfigureFieldOfView(new FieldOfView(-5.0, 5.0, 90.0, 10.0));
            Assert.Equal(90.0, Ox.GetFieldOfView().Offset);

            // The distance form has near and far in place of offset and height, and is set and
            // read through its own calls.
            Ox.ConfigureFieldOfViewDistance(-8.0, 9.0, 82.0, 110.0);
            var distance = Ox.GetFieldOfViewDistance();
            Assert.Equal(new[] { -8.0, 9.0, 82.0, 110.0 }, new[] { distance.LimitLeft, distance.LimitRight, distance.Near, distance.Far });

            var limits = Ox.GetFieldOfViewLimits();
            // The limits set above, -10.5 and 12.5, lie inside -40 and 40, and the height 20 lies
            // inside 5 to 60.
            Assert.Equal(new[] { -40.0, 40.0, 5.0, 5.0, 60.0 },
                new[] { limits.MaxXMinus, limits.MaxXPlus, limits.MinWidth, limits.MinHeight, limits.MaxHeight });
            var info = Ox.GetFieldOfViewInfo();
            Assert.Equal("mm", info.XUnit);
            Assert.Equal(2, info.ZPrecision);
        }

        [Fact]
        public void Resampling()
        {
            // The flag and the grid value are set in one call; 0.05 lies between the grid limits
            // 0.01 and 1.0 read below.
            Ox.ConfigureResampling(true, 0.05);
            Assert.True(Ox.IsResamplingEnabled());
            var grid = Ox.GetResamplingGridValue();
            Assert.True(grid.Enabled);
            Assert.Equal(0.05, grid.GridValue);
            var info = Ox.GetResamplingInfo();
            Assert.Equal("mm", info.GridUnit);
            Assert.Equal(3, info.GridPrecision);
            Assert.Equal(0.01, info.MinimumGridValue);
            Assert.Equal(1.0, info.MaximumGridValue);
        }

        [Fact]
        public void BackUpAndRestoreAllSettings()
        {
            // The settings come back as a byte array and are read before any change, so they hold
            // the values the test started with.
            var settings = Ox.ReadAllSettings();
            Assert.True(settings.Length > 64, "the blob takes several blocks");
            // Both new values differ from those in the array, so the read-backs after the write
            // show whether it took effect.
            Ox.ConfigureExposureTime(999);
            Ox.ConfigureResolution(160, 250);

            Ox.WriteAllSettings(settings);

            // 500 and 640 are the values in effect when the array was read, so the write has
            // undone both changes.
            Assert.Equal(500, Ox.GetExposureTime());
            Assert.Equal(640, Ox.GetResolution().XResolution);
            // A second read gives identical bytes, so reading and writing back keeps every byte.
            Assert.Equal(settings, Ox.ReadAllSettings());
        }

        [Fact]
        public void ParameterSetups()
        {
            // The count is 2; setup 1 is used below, and setup 0 is the one active after a full
            // reset.
            Assert.Equal(2, Ox.GetNumberOfSetups());
            Ox.ConfigureExposureTime(700);
            // Changing a setting marks the active setup as not saved.
            Assert.False(Ox.GetActiveSetup().Saved);
            // Storing puts the current settings, with exposure time 700, into setup 1 and marks
            // the active setup as saved.
            Ox.StoreParameterSetup(1);
            Assert.True(Ox.GetActiveSetup().Saved);
            // GetParameterSetup returns the setup as JSON text, so the check looks for the key and
            // its value in that text.
            Assert.Contains("\"ExposureTime\":700", Ox.GetParameterSetup(1));

            // ResetSettings(1) gives the stored setup an exposure time of 800, a value different
            // from both 700 and the 500 of the starting state.
            Ox.ResetSettings(1);
            Assert.Contains("\"ExposureTime\":800", Ox.GetParameterSetup(1));
            // Loading makes the setup's values the live ones, so exposure time reads 800 after it.
            Ox.LoadParameterSetup(1);
            Assert.Equal(800, Ox.GetExposureTime());
            var active = Ox.GetActiveSetup();
            Assert.Equal(1, active.Number);
            Assert.True(active.Saved);

            // The startup setup is a separate number from the active one and is set and read
            // through its own calls.
            Ox.ConfigureStartupSetup(1);
            Assert.Equal(1, Ox.GetStartupSetup());

            // ResetAllSettings comes after Login; it brings exposure time back to 500 and both the
            // active and the startup setup numbers to 0.
            Ox.Login();
            Ox.ResetAllSettings();
            Assert.Equal(500, Ox.GetExposureTime());
            Assert.Equal(0, Ox.GetActiveSetup().Number);
            Assert.Equal(0, Ox.GetStartupSetup());
        }

        [Fact]
        public void MeasurementValues()
        {
            var measurement = Ox.GetMeasurement();
            // The reader must turn the special values into NaN and both infinities; Assert.Equal
            // counts NaN as equal to NaN, so one array can hold them all.
            Assert.Equal(new[] { 12.5, -3.25, double.NaN, double.PositiveInfinity, double.NegativeInfinity, 0.75, 100 }, measurement.Values);
            // The timestamp is a double, in seconds with a fraction.
            Assert.Equal(1700000000.25, measurement.TimeStamp);
            Assert.Equal(new[] { true, false }, measurement.DigitalOuts);
            Assert.True(measurement.Alarm);
            Assert.Equal(321, measurement.EncoderValue);
            Assert.Equal(250.5, measurement.MeasurementRate);

            var info = Ox.GetMeasurementInfo();
            Assert.Equal(new[] { "s", "us" }, info.TimeStampUnits);
            // Quality texts are indexed by their code; index 1 is checked.
            Assert.Equal("No peak", info.QualityValues[1]);
            Assert.Equal("Hz", info.MeasurementRateUnit);

            var type = Ox.GetMeasurementValuesInfo().MeasurementTypes.Single();
            Assert.Equal("Step", type.Name);
            Assert.Equal(0.01, type.Precision);
            // The type's range is open at both ends, given as the two infinities.
            Assert.Equal(double.NegativeInfinity, type.Minimum);
            Assert.Equal(double.PositiveInfinity, type.Maximum);
        }

        [Fact]
        public void ProfilesOverTheSession()
        {
            var profile = Ox.GetProfile();
            // X steps by 100 from XStart: -550, -450, -350, and so on.
            Assert.Equal(12, profile.Length);
            Assert.Equal(-550, profile.XStart);
            Assert.Equal(new[] { -550, -450, -350 }, profile.X.Take(3));
            Assert.Equal(new[] { 2000, 2025, 2050 }, profile.Z.Take(3));
            Assert.Equal(1700000000.5, profile.TimeStamp);

            var intensity = Ox.GetIntensityProfile();
            // The intensity profile has the same X: X[11] = -550 + 11 * 100 = 550.
            Assert.Equal(550, intensity.X[11]);
            Assert.Equal(2075, intensity.Z[11]);
            Assert.Equal(new[] { 10, 40, 80 }, intensity.I.Take(3));

            var info = Ox.GetProfileInfo();
            Assert.Equal(640, info.MaxLength);
            Assert.Equal("1/100 mm", info.ZUnit);
        }

        [Fact]
        public void CameraImage()
        {
            // The image is 8 wide and 6 high, so Pixels holds 6 * 8 = 48 values, the same as the
            // MaxROIPixels that the info reports.
            var image = Ox.GetImage();
            Assert.Equal(6, image.RoiHeight);
            Assert.Equal(8, image.RoiWidth);
            Assert.Equal(48, image.Pixels.Length);
            var info = Ox.GetImageInfo();
            Assert.Equal(48, info.MaxROIPixels);

            // A new Guid name keeps this file apart from those of other runs.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            image.Save(file);
            // Bitmap holds the file open while it lives, so it is disposed before the delete.
            using (var saved = new Bitmap(file))
            {
                Assert.Equal(8, saved.Width);
                // Rows are mirrored: the first pixel of row 1 is the last column of that row.
                Assert.Equal(image.Pixels[8], saved.GetPixel(7, 1).R);
                // Pixels[15] is the last pixel of row 1 (1 * 8 + 7) and lands in column 0;
                // checking the green channel shows the value is written to more than the red
                // channel.
                Assert.Equal(image.Pixels[15], saved.GetPixel(0, 1).G);
            }

            File.Delete(file);
        }

        [Fact]
        public void LongSession()
        {
            // Checks only that the call returns without an exception.
            Ox.EnableLongSession();
        }

        [Fact]
        public void UdpStreaming()
        {
            // UDP streaming is switched on towards StreamingPort, the port this Ox was created
            // with, while Modbus and OPC UA stay off.
            Ox.ConfigureProcessInterfaces(false, false, true, "127.0.0.1", StreamingPort, 0);
            Ox.ConfigureUdpStreams(new[] { 0, 3 });
            var stream = Ox.CreateStream();
            // 1 << 16 is 65536 bytes; the check allows a larger size than the one asked for.
            stream.ReceiveBufferSize = 1 << 16;
            Assert.True(stream.ReceiveBufferSize >= 1 << 16);
            stream.Start();
            Ox.Trigger(30);

            // Packets arrive asynchronously, so the test polls for up to five seconds until both
            // kinds are queued.
            Assert.True(WaitFor(() => stream.ProfileAvailable && stream.MeasurementAvailable));
            var profile = stream.ReadProfile();
            // BlockId and Length are unsigned in stream packets, unlike the int fields of
            // GetProfile.
            Assert.Equal(1u, profile.BlockId);
            Assert.Equal(12u, profile.Length);
            Assert.Equal(new[] { -550, -450, -350 }, profile.X.Take(3));
            Assert.Equal(new[] { 2000, 2025, 2050 }, profile.Z.Take(3));
            Assert.Equal(new[] { 10, 40, 80 }, profile.I.Take(3));
            var measurement = stream.ReadMeasurement();
            Assert.Equal(1u, measurement.BlockId);
            // Stream values are floats, not doubles, but carry the same numbers and special values
            // as the session does.
            Assert.Equal(new[] { 12.5f, -3.25f, float.NaN, float.PositiveInfinity }, measurement.Values.Take(4));
            Assert.True(measurement.Alarm && measurement.Out1 && !measurement.Out2);
            Assert.Equal(250.5f, measurement.MeasurementRate);
            Assert.Equal(321u, measurement.Encoder);

            stream.Stop();
            stream.Close();
            stream.Dispose();
        }

        [Fact]
        public void SwitchToBootloader()
        {
            // Login comes first, as with the other calls that change the device.
            Ox.Login();
            Ox.SwitchToBootloader();
            // The check passes once a GetSensorInfo call throws, which must happen within five
            // seconds of the switch.
            Assert.True(WaitFor(() => { try { Ox.GetSensorInfo(); return false; } catch (Exception) { return true; } }));
        }
    }
}
