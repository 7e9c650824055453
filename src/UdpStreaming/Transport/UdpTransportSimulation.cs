/*
 * Builds measurement blocks in memory so the receiving code can run without a sensor. Open creates
 * the stopwatch and random source that Receive reads, so Open must come before any Receive. Close
 * does nothing and IsOpen is always true. ReceiveAsync runs Receive on the thread pool and tags
 * each result with a fixed endpoint.
 */
namespace Lorsavo.OXApi.UdpStreaming.Transport
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// <see cref="IUdpTransport"/> implementation to simulate the data receiving.
    /// </summary>
    internal class UdpTransportSimulation : IUdpTransport
    {
        public void Close() { }

        public void Open(){
            _stopwatch = Stopwatch.StartNew();
            _random = new Random();
        }

        public byte[] Receive()
        {
            Thread.Sleep(1);
            // The counter starts at 0, so the first block carries ID 1 and each later call adds
            // one.
            _blockId++;
            var data = new List<byte>();
            // Block layout, in machine byte order: a 4-byte block ID, five fixed bytes, whole
            // elapsed seconds, the millisecond component (0 to 999) of the elapsed time, quality
            // (never assigned, so 0), length, then 4 bytes per row. With length 100 the block is
            // 25 + 400 = 425 bytes.
            data.AddRange(BitConverter.GetBytes(_blockId));
            data.Add(0);
            data.Add(0);
            data.Add(0);
            data.Add(0);
            data.Add(2);
            data.AddRange(BitConverter.GetBytes((uint)_stopwatch.Elapsed.TotalSeconds));
            data.AddRange(BitConverter.GetBytes((uint)_stopwatch.Elapsed.Milliseconds));
            data.AddRange(BitConverter.GetBytes(_quality));
            data.AddRange(BitConverter.GetBytes(_length));

            for (ushort rowIndex = 0; rowIndex < _length; rowIndex++)
            {
                data.AddRange(BitConverter.GetBytes(rowIndex));
                // Each value is a sine wave centred on 100 with amplitude 100, plus noise from 0
                // to 4, truncated to ushort. Row 0 gives 100 to 104. Row 16 (sin 1.6 ≈ 0.9996)
                // gives 199 to 203.
                var value = (ushort)(Math.Sin(rowIndex / 10.0) * 100 + 100 + _random.Next(0, 5));
                data.AddRange(BitConverter.GetBytes(value));
            }
            return data.ToArray();
        }

        public Task<UdpReceiveResult> ReceiveAsync(){
            return Task.Run(() => new UdpReceiveResult(Receive(), _endPoint));
        }

        public bool IsOpen => true;

        public int ReceiveBufferSize { get; set; }

        private uint _blockId;

        private uint _length = 100;

        private uint _quality;

        private Random _random;

        readonly IPEndPoint _endPoint = new IPEndPoint(IPAddress.Any, 1234);

        private Stopwatch _stopwatch;
    }
}
