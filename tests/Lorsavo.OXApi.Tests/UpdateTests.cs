/*
 * The firmware and web interface uploads over HTTP, against the sensor stand-in, and the checks
 * that Ox makes of the file before it uploads.
 */
namespace Lorsavo.OXApi.Tests
{
    using System;
    using System.IO;
    using Xunit;

    /// <summary>
    /// Each test writes its upload files into its own folder, under the temp path and named by a
    /// new Guid.
    /// </summary>
    public class UpdateTests : SensorTest
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public UpdateTests()
        {
            Directory.CreateDirectory(_folder);
        }

        [Fact]
        public void FirmwareUpdateOverHttp()
        {
            // Uploads a 300-byte file of zeros; the sensor records the file name, the length and
            // the flag it received.
            Ox.UpdateFirmware(Address, File("firmware-2.1.fup", 300), true);

            // The bool argument reaches the sensor as the text "true".
            Assert.Equal("true", Sensor.IgnoreParamLayoutVersion);
            Assert.Equal("firmware-2.1.fup", Sensor.FirmwareFileName);
            Assert.Equal(300, Sensor.FirmwareLength);
        }

        [Fact]
        public void WebInterfaceUpdateOverHttp()
        {
            Ox.UpdateWebInterface(Address, File("webinterface.zip", 120));

            Assert.Equal("webinterface.zip", Sensor.WebInterfaceFileName);
            Assert.Equal(120, Sensor.WebInterfaceLength);
        }

        [Fact]
        public void DeviceErrorOfTheFirmwareUploadIsRaised()
        {
            // An empty file passes Ox's own checks and is sent; the sensor's error text comes back
            // in an InvalidOperationException.
            var error = Assert.Throws<InvalidOperationException>(() => Ox.UpdateFirmware(Address, File("empty.fup", 0), false));
            Assert.Contains("Error: empty firmware package", error.Message);
        }

        [Fact]
        public void FilesAreCheckedBeforeTheUpload()
        {
            var missing = Path.Combine(_folder, "missing.fup");
            // A path that does not exist is refused for both kinds of upload.
            Assert.Throws<ArgumentException>(() => Ox.UpdateFirmware(Address, missing, false));
            Assert.Throws<ArgumentException>(() => Ox.UpdateWebInterface(Address, missing));
            // The file exists, so only its 51-character name, 47 letters plus ".fup", sets it
            // apart from the names that upload.
            Assert.Throws<ArgumentException>(() => Ox.UpdateFirmware(Address, File(new string('f', 47) + ".fup", 10), false));
            // None of the three calls reached the sensor, since it recorded no firmware file name.
            Assert.Null(Sensor.FirmwareFileName);
        }

        private string File(string name, int length)
        {
            // Writes length zero bytes under the given name in the test's folder and returns the
            // full path.
            var path = Path.Combine(_folder, name);
            System.IO.File.WriteAllBytes(path, new byte[length]);
            return path;
        }
    }
}
