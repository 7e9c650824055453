/*
 * Stand-in for the sensor: the UDP stream that TriggerFire starts. Where ProcessInterfaces enables
 * it, each block sends one datagram for each ID of UDPStreamData (0: measurement, 1: profile X/Z,
 * 2: profile X/I, 3: profile X/Z/I) to the configured destination, filled from the state. Each
 * datagram is the block ID and the packet ID as UInt32, then the packet.
 */
namespace SensorStandIn
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;
    using Newtonsoft.Json.Linq;

    internal class UdpSender
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private int _blockId;
        private int _packetId;

        /// <summary>
        /// A count above 0 sends blocks for count milliseconds, at least one; 0 sends them until
        /// the token is cancelled. One block every Trigger.triggerTime milliseconds.
        /// </summary>
        public void Start(SensorState state, int count, CancellationToken token)
        {
            var interfaces = state.Get("ProcessInterfaces");
            if (!(bool)interfaces["enableUDPStreaming"])
            {
                return;
            }

            var destination = new IPEndPoint(IPAddress.Parse((string)interfaces["udpDestinationIP"]), (int)interfaces["udpDestinationPort"]);
            var period = Math.Max(1, (int)state.Get("Trigger")["triggerTime"]);
            Task.Run(() =>
            {
                using (var client = new UdpClient())
                {
                    var clock = Stopwatch.StartNew();
                    do
                    {
                        SendBlock(client, destination, state);
                    }
                    while (!token.WaitHandle.WaitOne(period) && (count == 0 || clock.ElapsedMilliseconds < count));
                }
            });
        }

        private void SendBlock(UdpClient client, IPEndPoint destination, SensorState state)
        {
            var blockId = (uint)Interlocked.Increment(ref _blockId);
            var measurement = state.Get("MeasurementValues");
            foreach (var id in state.Get("UDPStreamData")["enabledDataIDs"].Values<int>().Where(i => i >= 0 && i <= 3))
            {
                var datagram = new MemoryStream();
                var writer = new BinaryWriter(datagram);
                writer.Write(blockId);
                writer.Write((uint)Interlocked.Increment(ref _packetId));
                if (id == 0)
                {
                    WriteMeasurement(writer, measurement);
                }
                else
                {
                    WriteProfile(writer, id, measurement, state.Get("AugmentedProfile"));
                }

                client.Send(datagram.ToArray(), (int)datagram.Length, destination);
            }
        }

        private static void WriteMeasurement(BinaryWriter writer, JToken measurement)
        {
            var digitalOuts = measurement["digitalOuts"].Values<bool>().ToArray();
            writer.Write((byte)0);
            writer.Write((bool)measurement["configmode"]);
            writer.Write(false);
            writer.Write(true);
            writer.Write((bool)measurement["alarm"]);
            writer.Write((byte)(int)measurement["qualityID"]);
            writer.Write(digitalOuts.Length > 0 && digitalOuts[0]);
            writer.Write(digitalOuts.Length > 1 && digitalOuts[1]);
            foreach (var value in measurement["values"].Concat(Enumerable.Repeat(new JValue(0), 7)).Take(7))
            {
                writer.Write(ToSingle(value));
            }

            writer.Write((float)measurement["measrate"]);
            WriteTimestamp(writer);
            writer.Write((ushort)(int)measurement["EncoderValue"]);
        }

        private static void WriteProfile(BinaryWriter writer, int id, JToken measurement, JToken profile)
        {
            var points = profile["points"].Values<int>().ToArray();
            var brightness = profile["brightness"].Values<int>().ToArray();
            var length = Math.Min(points.Length / 2, brightness.Length);
            writer.Write((byte)id);
            writer.Write(false);
            writer.Write(false);
            writer.Write(true);
            writer.Write(false);
            writer.Write((byte)(int)profile["qualityID"]);
            writer.Write((float)measurement["measrate"]);
            WriteTimestamp(writer);
            writer.Write((ushort)(int)measurement["EncoderValue"]);
            writer.Write((uint)length);
            for (var i = 0; i < length; i++)
            {
                writer.Write((short)points[i * 2]);
                if (id != 2)
                {
                    writer.Write((ushort)points[i * 2 + 1]);
                }

                if (id != 1)
                {
                    writer.Write((ushort)brightness[i]);
                }
            }
        }

        private static void WriteTimestamp(BinaryWriter writer)
        {
            var ticks = (DateTime.UtcNow - Epoch).Ticks;
            writer.Write((uint)(ticks / TimeSpan.TicksPerSecond));
            writer.Write((uint)(ticks % TimeSpan.TicksPerSecond / 10));
        }

        private static float ToSingle(JToken value)
        {
            switch ((string)value)
            {
                case "NAN":
                    return float.NaN;
                case "INF":
                    return float.PositiveInfinity;
                case "-INF":
                    return float.NegativeInfinity;
                default:
                    return (float)value;
            }
        }
    }
}
