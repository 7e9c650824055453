/*
 * The rules that the session jobs rest on: how device errors and incomplete answers reach the
 * caller, and how measurement values are read.
 */
namespace Lorsavo.OXApi.Tests
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using Newtonsoft.Json.Linq;
    using Xunit;

    public class ProtocolTests : SensorTest
    {
        [Fact]
        public void DeviceErrorsBecomeExceptions()
        {
            // LoadParameterSetup(5) must throw ArgumentException; the session tests read a count
            // of two setups, so setup 5 is not one of them.
            Assert.Throws<ArgumentException>(() => Ox.LoadParameterSetup(5));

            // No Login has been made yet on this connection, so the call is refused, and the
            // message must name the role it needs.
            var forbidden = Assert.Throws<UnauthorizedAccessException>(() => Ox.ConfigureNetwork(true, "", "", ""));
            Assert.Contains("you need role <admin>", forbidden.Message);

            // A wrong password also ends in UnauthorizedAccessException with the same role text,
            // so the message, not the exception type, is what tells these cases apart.
            var wrongPassword = Assert.Throws<UnauthorizedAccessException>(() => Ox.Login("admin", "secret"));
            Assert.Contains("role <admin>", wrongPassword.Message);

            // Login() with no arguments must succeed and keeps the role on this connection for the
            // rest of the test.
            Ox.Login();
            // A second Ox, on its own streaming port, connects to the same sensor; its Login fails
            // while the first holds the role, and the message carries the holder's loopback
            // address.
            var taken = Assert.Throws<UnauthorizedAccessException>(() => Connect(FreePort()).Login());
            Assert.Contains("<127.0.0.1>", taken.Message);
        }

        [Fact]
        public void MeasurementValuesWithCommaDecimals()
        {
            // The culture belongs to the thread, so it is saved here and put back in finally, and
            // the change does not reach later tests run on that thread.
            var culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE the decimal separator is a comma; the values must still come out as
            // 12.5, -3.25 and 250.5, so reading them must not follow the thread's culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var measurement = Ox.GetMeasurement();
                Assert.Equal(12.5, measurement.Values[0]);
                Assert.Equal(-3.25, measurement.Values[1]);
                Assert.Equal(250.5, measurement.MeasurementRate);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }

    /// <summary>
    /// Every test here runs against the state file that ReducedState builds, with three entries
    /// taken out, so the sensor's answers lack those parts.
    /// </summary>
    public class IncompleteAnswerTests : SensorTest
    {
        /// <summary>
        /// ReducedState runs before the base constructor starts the sensor, because its result is
        /// the constructor argument.
        /// </summary>
        public IncompleteAnswerTests()
            : base(ReducedState())
        {
        }

        [Fact]
        public void MissingFieldIsNamed()
        {
            // A missing key becomes a plain Exception whose message names the key exactly as
            // removed, spelling included, instead of a property left empty.
            var error = Assert.Throws<Exception>(() => Ox.GetNetworkConfiguration());
            Assert.Equal("Field macAdress missing in response.", error.Message);
        }

        [Fact]
        public void MissingVersionsAreShownAsDash()
        {
            // A missing version does not throw: only lasCtrlVersion is removed, yet both the L
            // part and AggregateVersion read as a dash, against "A1" and "1.0.3" with the full
            // state.
            var info = Ox.GetSensorInfo();
            Assert.Equal("I:1.4.2,M:2.1.0,L:-", info.SoftwareVersion);
            Assert.Equal("-", info.AggregateVersion);
        }

        [Fact]
        public void OtherDeviceErrorIsPlainException()
        {
            // With the Image resource removed, the error fits none of the kinds mapped to a
            // special exception, so it comes out as a plain Exception that carries the error name.
            var error = Assert.Throws<Exception>(() => Ox.GetImage());
            Assert.Contains("NotFound", error.Message);
        }

        /// <summary>
        /// The stand-in's state without the MAC address, the laser controller version and the image.
        /// </summary>
        private static string ReducedState()
        {
            // Reads sensor.json from the test assembly's folder and edits an in-memory copy, so
            // the shared file stays unchanged.
            var state = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sensor.json")));
            var resources = (JObject)state["resources"];
            ((JObject)resources["Network"]).Remove("macAdress");
            ((JObject)resources["SensorMetaData"]).Remove("lasCtrlVersion");
            resources.Remove("Image");
            // The edited JSON goes to a new temp file, and its path is what the base constructor
            // receives.
            var file = Path.GetTempFileName();
            File.WriteAllText(file, state.ToString());
            return file;
        }
    }
}
