/*
 * Receives UDP datagrams on a background task, passes them to UdpStreamingProtocol, and sorts the
 * packets it reports into a measurement queue and a profile queue that callers drain with the Read
 * methods. Failures are queued as PacketError entries instead of being thrown. The receive task
 * starts in the constructor but pulls datagrams only after Start and before Stop. QueueSize caps
 * each data queue, and FullQueueHandling decides whether a new packet replaces the oldest one or
 * is dropped. Dispose ends the loop, detaches the protocol events and closes the transport.
 */
using Lorsavo.OXApi.UdpStreaming.Protocol;
using Lorsavo.OXApi.UdpStreaming.Transport;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Lorsavo.OXApi.UdpStreaming
{

    public class OxStream : IDisposable
    {
        private readonly UdpStreamingProtocol _protocol;
        private readonly Task _receiveTask;
        private readonly IUdpTransport _transport;
        /// <summary>
        /// Set by Start and Stop. The receive loop polls it and sleeps 10 ms between checks while
        /// it is false.
        /// </summary>
        private bool _running = false;
        /// <summary>
        /// Ends the receive loop and makes Dispose run only once.
        /// </summary>
        private bool _abort = false;
        private readonly CancellationTokenSource _tokenSource = new CancellationTokenSource();
        private readonly ConcurrentQueue<PacketError> _errorQueue = new ConcurrentQueue<PacketError>();

        /// <summary>
        /// Limit applied separately to each data queue as packets arrive. Lowering it does not
        /// remove packets that are already queued.
        /// </summary>
        public int QueueSize { get; set; } = 10000;


        /// <summary>
        /// Queue for the profile packets
        /// </summary>
        private ConcurrentQueue<ProfilePacket> _profileQueue = new ConcurrentQueue<ProfilePacket>();

        /// <summary>
        /// Queue for the measurement packets
        /// </summary>
        private ConcurrentQueue<MeasurementPacket> _measurementQueue = new ConcurrentQueue<MeasurementPacket>();

        internal OxStream(IUdpTransport transport)
        {
            _transport = transport;

            // The transport may arrive already open, so it is opened here only when it is not.
            if (!_transport.IsOpen)
            {
                _transport.Open();
            }

            _protocol = new UdpStreamingProtocol();
            _protocol.PacketReceived += ProtocolPacketReceived;
            _protocol.PacketError += ProtocolPacketError;

            // LongRunning hints that the blocking receive loop should get its own thread instead
            // of a pool thread.
            _receiveTask = Task.Factory.StartNew(ReceiveTask, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Close the stream.
        /// </summary>
        public void Close()
        {
            Dispose();
        }

        /// <summary>
        /// Starts receiving. Packets are put into the queue.
        /// </summary>
        public void Start()
        {
            _running = true;
        }

        /// <summary>
        /// Stops receiving.
        /// </summary>
        public void Stop()
        {
            // A receive already waiting on the transport still completes and gets processed; only
            // the later iterations sleep.
            _running = false;
        }

        /// <summary>
        /// The receiv buffer size of the stream.
        /// </summary>
        public int ReceiveBufferSize
        {
            get { return _transport.ReceiveBufferSize; }
            set
            {
                _transport.ReceiveBufferSize = value;
            }
        }

        /// <summary>
        /// Overwrite drops the oldest packet to make room; any other value discards the incoming
        /// packet when its queue is full.
        /// </summary>
        public FullQueueHandling FullQueueHandling { get; set; }

        #region Profile Stream

        /// <summary>
        /// Returns the number of available profile packets.
        /// </summary>
        public int ProfileCount => _profileQueue.Count;

        /// <summary>
        /// Returns true is a profile packet is available.
        /// </summary>
        public bool ProfileAvailable => !_profileQueue.IsEmpty;

        /// <summary>
        /// Reads a profile packet from the queue.
        /// </summary>
        /// <returns>Returns the profile packet.</returns>
        public ProfilePacket ReadProfile()
        {
            ProfilePacket packet;

            if (_profileQueue.TryDequeue(out packet))
            {
                return packet;
            }

            // Callers check ProfileAvailable first, because an empty queue is reported by an
            // exception, not by null.
            throw new InvalidOperationException("Profile queue is empty.");
        }

        /// <summary>
        /// Clears the profile queue.
        /// </summary>
        public void ClearProfileQueue()
        {
            // A fresh queue is swapped in first so the receive thread enqueues into it at once,
            // and then the old queue is drained.
            var old = _profileQueue;
            _profileQueue = new ConcurrentQueue<ProfilePacket>();

            while (!old.IsEmpty)
            {
                ProfilePacket packet;
                old.TryDequeue(out packet);
            }
        }

        #endregion

        #region Measurement Stream

        /// <summary>
        /// Reads a measurement packet from the queue.
        /// </summary>
        /// <returns>Returns the measurement packet.</returns>
        public MeasurementPacket ReadMeasurement()
        {
            MeasurementPacket packet;

            if (_measurementQueue.TryDequeue(out packet))
            {
                return packet;
            }

            throw new InvalidOperationException("Measurement queue is empty.");
        }

        #endregion

        #region Error handling

        /// <summary>
        /// Returns true is an error occurd in the Osx-API.
        /// </summary>
        public bool ErrorOccured => _errorQueue.Count > 0;

        /// <summary>
        /// Reads an error from the queue.
        /// </summary>
        /// <returns>Returns the next error.</returns>
        public PacketError ReadError()
        {
            PacketError error;

            if (_errorQueue.TryDequeue(out error))
            {
                return error;
            }

            throw new InvalidOperationException("Error queue is empty.");
        }

        #endregion

        /// <summary>
        /// Returns the number of available measurement packets.
        /// </summary>
        public int MeasurementCount => _measurementQueue.Count;

        /// <summary>
        /// Returns true is a measurement packet is available.
        /// </summary>
        public bool MeasurementAvailable => !_measurementQueue.IsEmpty;

        /// <summary>
        /// Clears the measurement queue.
        /// </summary>
        public void ClearMeasurementQueue()
        {
            var old = _measurementQueue;
            _measurementQueue = new ConcurrentQueue<MeasurementPacket>();

            while (!old.IsEmpty)
            {
                MeasurementPacket packet;
                old.TryDequeue(out packet);
            }
        }

        public void Dispose()
        {
            // Later calls return here, so Close followed by Dispose does nothing more.
            if (_abort)
            {
                return;
            }

            // Cancelling first ends a receive wait that would otherwise block until the next
            // datagram arrives.
            _tokenSource.Cancel();

            // Detaching the handlers stops datagrams still being processed from reaching the
            // queues after disposal.
            _protocol.PacketReceived -= ProtocolPacketReceived;
            _protocol.PacketError -= ProtocolPacketError;
            _abort = true;
            _running = false;

            // Waits at most one second for the loop to end, and does not wait on a task that has
            // faulted.
            if (_receiveTask != null && !_receiveTask.IsFaulted)
                _receiveTask?.Wait(1000);

            // The transport is closed even if the loop has not ended yet.
            _transport.Close();

            _tokenSource.Dispose();
        }


        void ProtocolPacketError(object sender, PacketErrorEventArgs e)
        {
            _errorQueue.Enqueue(e.Error);
        }

        private void ProtocolPacketReceived(object sender, PacketEventArgs e)
        {
            // Empty content has no type byte, so it cannot be dispatched.
            if (e.Data.Length == 0)
            {
                _errorQueue.Enqueue(new PacketError(e.BlockId, PackerErrorType.PacketContentEmpty, "Received a packet with empty content."));
                return;
            }

            try
            {
                // Byte 0 selects the kind: 0 means a measurement and any other value a profile,
                // whose byte 0 also carries the Z and intensity flags.
                if (e.Data[0] == 0)
                {
                    var packet = MeasurementPacket.FromBytes(e.Data, e.BlockId);

                    // For example, with QueueSize 10000 and 10000 packets queued, Overwrite
                    // dequeues one and enqueues the new one, so the count stays at 10000.
                    // Otherwise the new packet is lost and no error entry is written.
                    if (_measurementQueue.Count >= QueueSize)
                    {
                        if (FullQueueHandling == FullQueueHandling.Overwrite)
                        {
                            MeasurementPacket temp;
                            _measurementQueue.TryDequeue(out temp);
                            _measurementQueue.Enqueue(packet);
                        }
                    }
                    else
                    {
                        _measurementQueue.Enqueue(packet);
                    }
                }
                else
                {
                    var packet = ProfilePacket.FromBytes(e.Data, e.BlockId);
                    if (_profileQueue.Count >= QueueSize)
                    {
                        if (FullQueueHandling == FullQueueHandling.Overwrite)
                        {
                            ProfilePacket temp;
                            _profileQueue.TryDequeue(out temp);
                            _profileQueue.Enqueue(packet);
                        }
                    }
                    else
                    {
                        _profileQueue.Enqueue(packet);
                    }
                }
            }
            catch (ArgumentException ae)
            {
                _errorQueue.Enqueue(new PacketError(e.BlockId, PackerErrorType.InvalidContentSize, ae.Message));
            }
            catch (Exception ex)
            {
                _errorQueue.Enqueue(new PacketError(e.BlockId, PackerErrorType.UnknownError, ex.Message));
            }
        }

        private void ReceiveTask()
        {
            while (!_abort)
            {
                try
                {
                    if (_running)
                    {
                        var task = _transport.ReceiveAsync();

                        // When Dispose cancels the token, this wait throws
                        // OperationCanceledException. The catch below records it, and the loop
                        // condition is then checked again.
                        task.Wait(_tokenSource.Token);
                        if (task.IsCompleted)
                        {
                            _protocol.ProcessDatagram(task.Result.Buffer);
                        }
                    }
                    else
                    {
                        Thread.Sleep(10);
                    }
                }
                catch (Exception ex)
                {
                    // Every exception, including a failed receive, is queued with block id 0, and
                    // the loop keeps running instead of ending the task.
                    _errorQueue.Enqueue(new PacketError(0, PackerErrorType.UnknownError, "Exception in streaming task: " + ex.Message));
                }
            }
        }
    }
}
