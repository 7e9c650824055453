/*
 * The rules of the UDP stream, with datagrams that the test sends to the stream's port: the
 * header, the packet formats, the errors, and the queues.
 */
namespace Lorsavo.OXApi.Tests
{
    using System;
    using System.Linq;
    using System.Net.Sockets;
    using Lorsavo.OXApi.UdpStreaming;
    using Lorsavo.OXApi.UdpStreaming.Protocol;
    using Xunit;

    /// <summary>
    /// No sensor is used: the test builds datagrams itself and sends them from its own UdpClient to
    /// the port the stream listens on.
    /// </summary>
    public class StreamTests : IDisposable
    {
        private readonly UdpClient _sender = new UdpClient();
        /// <summary>
        /// A free loopback port, given to Ox.Create as the streaming port and used by Send as the
        /// target.
        /// </summary>
        private readonly int _port = SensorTest.FreePort();
        private readonly OxStream _stream;

        public StreamTests()
        {
            // This Ox is never connected; creating and starting the stream is enough to receive.
            _stream = Ox.Create("127.0.0.1", _port).CreateStream();
            _stream.Start();
        }

        public void Dispose()
        {
            _stream.Close();
            _sender.Close();
        }

        [Fact]
        public void PacketsComeOutWithTheirValues()
        {
            // Block ids 5 and 6 go into the header, so each packet's BlockId shows which datagram
            // it came from.
            Send(Datagram(5, Profile(1, new short[] { -120, 340 }, new ushort[] { 1500, 1600 })));
            Send(Datagram(6, Measurement(2.5f)));
            Assert.True(SensorTest.WaitFor(() => _stream.ProfileCount == 1 && _stream.MeasurementCount == 1));

            var profile = _stream.ReadProfile();
            Assert.Equal(5u, profile.BlockId);
            Assert.Equal(2u, profile.Length);
            Assert.Equal(new[] { -120, 340 }, profile.X);
            Assert.Equal(new[] { 1500, 1600 }, profile.Z);
            Assert.Null(profile.I);
            Assert.Equal(200.0f, profile.MeasurementRateHz);
            // The seconds 1700000000 and 250 microseconds that Profile writes combine to
            // 1700000000 * 1000000 + 250 = 1700000000000250.
            Assert.Equal(1700000000000250ul, profile.Timestamp);

            var measurement = _stream.ReadMeasurement();
            Assert.Equal(6u, measurement.BlockId);
            Assert.Equal(2.5f, measurement.Values[0]);
            // Measurement writes firstValue + i into seven slots, so slot 6 is 2.5 + 6 = 8.5.
            Assert.Equal(8.5f, measurement.Values[6]);
            Assert.True(measurement.Alarm);
            Assert.Equal(3u, measurement.Quality);
            Assert.Equal(200.0f, measurement.MeasurementRate);
            Assert.Equal(1700000000000250ul, measurement.Timestamp);
            // 77 is the ushort that Measurement writes at offset 48.
            Assert.Equal(77u, measurement.Encoder);
            // Both reads emptied their queues, and no datagram was malformed.
            Assert.False(_stream.ProfileAvailable || _stream.MeasurementAvailable || _stream.ErrorOccured);
        }

        [Fact]
        public void MalformedDatagramsAreReportedAsErrors()
        {
            // Three bytes are shorter than the 8-byte header that Datagram builds from two uint
            // values, so no block id can be read, and this error is checked without one.
            Send(new byte[] { 1, 2, 3 });
            // A header with no content is its own error type and keeps its block id.
            Send(Datagram(8, new byte[0]));
            // Only the first 30 of the 50 content bytes.
            Send(Datagram(9, Measurement(1f).Take(30).ToArray()));
            // A well-formed last packet: once it is queued, the three datagrams before it have
            // been handled.
            Send(Datagram(10, Measurement(1f)));
            Assert.True(SensorTest.WaitFor(() => _stream.MeasurementAvailable));

            // Errors are read in the order the datagrams were sent.
            Assert.Equal(PackerErrorType.InvalidContentSize, _stream.ReadError().ErrorType);
            var empty = _stream.ReadError();
            Assert.Equal(PackerErrorType.PacketContentEmpty, empty.ErrorType);
            Assert.Equal(8u, empty.BlockId);
            var wrongSize = _stream.ReadError();
            Assert.Equal(PackerErrorType.InvalidContentSize, wrongSize.ErrorType);
            Assert.Equal(9u, wrongSize.BlockId);
            Assert.False(_stream.ErrorOccured);
            // Reading from an empty error queue throws instead of returning null.
            Assert.Throws<InvalidOperationException>(() => _stream.ReadError());
        }

        [Fact]
        public void OldFormatsParse()
        {
            // A 47-byte measurement in an older layout, unlike the 50 bytes Measurement builds:
            // rate at 5, encoder as ushort at 9, first value at 11, seconds at 39 and microseconds
            // at 43.
            var measurement = new byte[47];
            measurement[3] = 1;
            BitConverter.GetBytes(100f).CopyTo(measurement, 5);
            BitConverter.GetBytes((ushort)12).CopyTo(measurement, 9);
            BitConverter.GetBytes(4.5f).CopyTo(measurement, 11);
            BitConverter.GetBytes(1700000000u).CopyTo(measurement, 39);
            // 1700000000 seconds and 7 microseconds give 1700000000 * 1000000 + 7 =
            // 1700000000000007, the timestamp checked below.
            BitConverter.GetBytes(7u).CopyTo(measurement, 43);

            var profile = new byte[19 + 2 * 6];
            // Type 3 at byte 0, quality 4 at offset 9 and point count 2 at offset 15.
            profile[0] = 3;
            BitConverter.GetBytes(4u).CopyTo(profile, 9);
            BitConverter.GetBytes(2u).CopyTo(profile, 15);
            BitConverter.GetBytes((short)-5).CopyTo(profile, 19);
            BitConverter.GetBytes((ushort)900).CopyTo(profile, 21);
            BitConverter.GetBytes((ushort)33).CopyTo(profile, 23);
            BitConverter.GetBytes((short)6).CopyTo(profile, 25);

            Send(Datagram(1, measurement));
            Send(Datagram(2, profile));
            Assert.True(SensorTest.WaitFor(() => _stream.MeasurementAvailable && _stream.ProfileAvailable));

            var oldMeasurement = _stream.ReadMeasurement();
            Assert.True(oldMeasurement.Alarm);
            Assert.Equal(100f, oldMeasurement.MeasurementRate);
            Assert.Equal(12u, oldMeasurement.Encoder);
            Assert.Equal(4.5f, oldMeasurement.Values[0]);
            Assert.Equal(1700000000000007ul, oldMeasurement.Timestamp);

            var oldProfile = _stream.ReadProfile();
            Assert.Equal(4u, oldProfile.Quality);
            Assert.Equal(new[] { -5, 6 }, oldProfile.X);
            Assert.Equal(900, oldProfile.Z[0]);
            Assert.Equal(33, oldProfile.I[0]);
        }

        /// <summary>
        /// Room for two, three blocks of each kind: Discard keeps blocks 1 and 2 and drops block 3,
        /// Overwrite drops the oldest and keeps blocks 2 and 3.
        /// </summary>
        [Theory]
        [InlineData(FullQueueHandling.Discard, new uint[] { 1, 2 })]
        [InlineData(FullQueueHandling.Overwrite, new uint[] { 2, 3 })]
        public void FullQueueKeepsOldestOrNewest(FullQueueHandling handling, uint[] kept)
        {
            // Size and handling are set before any datagram is sent, so they apply to all six
            // packets.
            _stream.QueueSize = 2;
            _stream.FullQueueHandling = handling;
            for (uint block = 1; block <= 3; block++)
            {
                // Each block id is used for one profile and one measurement, which go to separate
                // queues, each limited to two.
                Send(Datagram(block, Profile(1, new short[] { 1 }, new ushort[] { 2 })));
                Send(Datagram(block, Measurement(block)));
            }

            // The error of a last, short datagram shows that all before it were taken.
            Send(new byte[1]);
            // Polling on the counts would not work with Discard, where they stay at two whatever
            // arrives later, so the test waits for the error instead.
            Assert.True(SensorTest.WaitFor(() => _stream.ErrorOccured));
            Assert.Equal(kept, new[] { _stream.ReadProfile().BlockId, _stream.ReadProfile().BlockId });
            Assert.Equal(kept, new[] { _stream.ReadMeasurement().BlockId, _stream.ReadMeasurement().BlockId });
        }

        [Fact]
        public void ClearedQueuesAreEmpty()
        {
            // A type 2 profile: X with intensity in place of z.
            Send(Datagram(1, Profile(2, new short[] { 1 }, new ushort[] { 2 })));
            Send(Datagram(2, Measurement(1f)));
            Assert.True(SensorTest.WaitFor(() => _stream.ProfileAvailable && _stream.MeasurementAvailable));

            // After clearing, the counts are 0 and reads throw as on a queue that never held data.
            _stream.ClearProfileQueue();
            _stream.ClearMeasurementQueue();

            Assert.Equal(0, _stream.ProfileCount);
            Assert.Equal(0, _stream.MeasurementCount);
            Assert.Throws<InvalidOperationException>(() => _stream.ReadProfile());
            Assert.Throws<InvalidOperationException>(() => _stream.ReadMeasurement());
        }

        private void Send(byte[] datagram)
        {
            _sender.Send(datagram, datagram.Length, "127.0.0.1", _port);
        }

        private static byte[] Datagram(uint blockId, byte[] content) =>
            BitConverter.GetBytes(blockId).Concat(BitConverter.GetBytes(blockId * 10)).Concat(content).ToArray();

        private static byte[] Measurement(float firstValue)
        {
            // 50 content bytes: bytes 3 to 5 set to 1, 1 and 3, seven floats from offset 8, rate
            // at 36, seconds at 40, microseconds at 44 and the encoder as ushort at 48, which
            // fills the buffer to its end.
            var bytes = new byte[50];
            bytes[3] = 1;
            bytes[4] = 1;
            bytes[5] = 3;
            for (var i = 0; i < 7; i++)
            {
                BitConverter.GetBytes(firstValue + i).CopyTo(bytes, 8 + 4 * i);
            }

            BitConverter.GetBytes(200f).CopyTo(bytes, 36);
            BitConverter.GetBytes(1700000000u).CopyTo(bytes, 40);
            BitConverter.GetBytes(250u).CopyTo(bytes, 44);
            BitConverter.GetBytes((ushort)77).CopyTo(bytes, 48);
            return bytes;
        }

        /// <summary>
        /// A profile packet of type 1 (X and Z) or 2 (X and intensity, given as z).
        /// </summary>
        private static byte[] Profile(byte type, short[] x, ushort[] z)
        {
            // 24 header bytes plus 4 per point (a short X and a ushort z); two points make 32
            // bytes.
            var bytes = new byte[24 + x.Length * 4];
            bytes[0] = type;
            BitConverter.GetBytes(200f).CopyTo(bytes, 6);
            BitConverter.GetBytes(1700000000u).CopyTo(bytes, 10);
            BitConverter.GetBytes(250u).CopyTo(bytes, 14);
            // Point count at offset 20; rate, seconds and microseconds sit at 6, 10 and 14.
            BitConverter.GetBytes((uint)x.Length).CopyTo(bytes, 20);
            for (var i = 0; i < x.Length; i++)
            {
                BitConverter.GetBytes(x[i]).CopyTo(bytes, 24 + 4 * i);
                // z is read for as many points as x has, so it must be at least as long as x.
                BitConverter.GetBytes(z[i]).CopyTo(bytes, 26 + 4 * i);
            }

            return bytes;
        }
    }
}
