/*
 * Example: connects to the sensor at the address given as argument (host:port), prints its
 * identity, exposure time, one profile and one measurement, saves the camera image to image.png
 * and disconnects.
 */
namespace Example
{
    using System;
    using System.Linq;
    using Lorsavo.OXApi;

    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: Example <host:port>");
                return 1;
            }

            var ox = Ox.Create(args[0]);
            ox.TimeoutMs = 2000;
            ox.Connect();

            var info = ox.GetSensorInfo();
            Console.WriteLine($"Sensor: {info.Type}, serial number {info.SerialNumber}, {info.VendorName}, {info.SoftwareVersion}");
            Console.WriteLine($"Exposure time: {ox.GetExposureTime()} {ox.GetExposureTimeResolution()}");

            var profile = ox.GetProfile();
            var points = Enumerable.Range(0, Math.Min(3, profile.Length)).Select(i => $"({profile.X[i]}, {profile.Z[i]})");
            Console.WriteLine($"Profile: {profile.Length} points, first {string.Join(" ", points)}");

            var measurement = ox.GetMeasurement();
            Console.WriteLine($"Measurement: {string.Join(" ", measurement.Values)}");

            ox.GetImage().Save("image.png");
            Console.WriteLine("Camera image saved to image.png");

            ox.Disconnect();
            return 0;
        }
    }
}
