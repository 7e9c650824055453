/*
 * Stand-in for the sensor: starts it on 127.0.0.1:<port>, with the state of sensor.json or of the
 * state file that the second argument names, and serves until the process ends.
 */
namespace SensorStandIn
{
    using System;
    using System.Threading;

    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("Usage: SensorStandIn <port> [state file]");
                return 1;
            }

            var sensor = new Sensor(port, args.Length > 1 ? args[1] : null);
            sensor.Start();
            Console.WriteLine("Sensor stand-in listening on 127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
