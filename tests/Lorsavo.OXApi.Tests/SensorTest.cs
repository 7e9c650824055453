/*
 * Base of the tests that talk to a sensor: each test gets its own sensor stand-in on a free
 * loopback port, and an Ox connected to it as a caller connects.
 */
namespace Lorsavo.OXApi.Tests
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using SensorStandIn;

    public abstract class SensorTest : IDisposable
    {
        protected SensorTest(string stateFile = null)
        {
            var port = FreePort();
            Address = "127.0.0.1:" + port;
            Sensor = new Sensor(port, stateFile);
            Sensor.Start();
            StreamingPort = FreePort();
            Ox = Connect(StreamingPort);
        }

        protected string Address { get; }

        protected Sensor Sensor { get; }

        protected Ox Ox { get; }

        protected int StreamingPort { get; }

        public void Dispose()
        {
            Sensor.Dispose();
        }

        protected Ox Connect(int streamingPort)
        {
            var ox = Ox.Create(Address, streamingPort);
            ox.TimeoutMs = 2000;
            ox.Connect();
            return ox;
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Polls for at most five seconds until the condition holds.
        /// </summary>
        internal static bool WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 250 && !condition(); i++)
            {
                Thread.Sleep(20);
            }

            return condition();
        }
    }
}
