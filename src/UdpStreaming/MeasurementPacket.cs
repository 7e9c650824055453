/*
 * Decodes one measurement datagram into a MeasurementPacket and picks the layout by exact length.
 * A 50-byte buffer is read with the current layout and a 47-byte one with the older layout. Any
 * other length throws ArgumentException, which OxStream records as an invalid-content-size error.
 * Both parsers read seven floats, status flags, an encoder value and a seconds-plus-microseconds
 * time through BitConverter in the machine's byte order. The old layout has no config-mode or
 * quality field, so those get fixed defaults.
 */
using System;

namespace Lorsavo.OXApi.UdpStreaming
{
    public class MeasurementPacket : Packet
    {
        public bool ConfigModeActive { get; protected set; }
        public bool TimeSyncedByNtp { get; protected set; }
        public bool ValuesValid { get; protected set; }
        public UInt64 TimestampS { get; protected set; }
        public UInt64 TimestampUS { get; protected set; }
        /// <summary>
        /// Combined time in microseconds: seconds × 1,000,000 plus the microsecond field, so 3 s
        /// and 250,000 µs give 3,250,000.
        /// </summary>
        public UInt64 Timestamp { get; private set; }
        public uint Quality { get; protected set; }
        public bool Alarm { get; private set; }
        public bool Out1 { get; private set; }
        public bool Out2 { get; private set; }
        public float MeasurementRate { get; private set; }
        public UInt32 Encoder { get; private set; }
        /// <summary>
        /// Holds seven entries whenever the packet comes from FromBytes.
        /// </summary>
        public float[] Values { get; private set; }

        public static MeasurementPacket FromBytes(byte[] bytes, uint blockId)
        {
            if (bytes.Length == 50)
                return ParseMeasurementPacket(bytes, blockId);

            if (bytes.Length == 47)
                return ParseOldMeasurementPacket(bytes, blockId);

            throw new ArgumentException(
                $"Expected 47 or 50 bytes, got {bytes.Length}");
        }


        private static MeasurementPacket ParseMeasurementPacket(byte[] bytes, uint blockId)
        {
            if (bytes.Length != 50)
                throw new ArgumentException(
                    $"Expected 50 bytes, got {bytes.Length}");

            // Byte 0 is the packet type, which OxStream checks for 0 before calling here, and
            // flags sit in bytes 1–7. Seven floats fill bytes 8–35, followed by the rate at 36,
            // seconds at 40, microseconds at 44 and a 16-bit encoder at 48, which ends exactly at
            // byte 50.
            var values = new float[7];

            for (var i = 0; i < values.Length; i++)
            {
                values[i] = BitConverter.ToSingle(bytes, 8 + (4*i));
            }

            return new MeasurementPacket
                {
                    BlockId = blockId,
                    ConfigModeActive = bytes[1] != 0,
                    TimeSyncedByNtp = bytes[2] != 0,
                    ValuesValid = bytes[3] != 0,
                    Alarm = bytes[4] != 0,
                    Quality = bytes[5],
                    Out1 = bytes[6] != 0,
                    Out2 = bytes[7] != 0,
                    Values = values,
                    MeasurementRate = BitConverter.ToSingle(bytes, 36),
                    TimestampS = BitConverter.ToUInt32(bytes, 40),
                    TimestampUS = BitConverter.ToUInt32(bytes, 44),
                    Timestamp = (UInt64)BitConverter.ToUInt32(bytes, 40) * 1000000u + BitConverter.ToUInt32(bytes, 44),
                    Encoder = BitConverter.ToUInt16(bytes, 48),
                };
        }

        /// <summary>
        /// In the old layout, flags are in bytes 1–4, the rate is at 5, the encoder at 9, seven
        /// floats at 11–38, seconds at 39 and microseconds at 43, ending at byte 47.
        /// </summary>
        private static MeasurementPacket ParseOldMeasurementPacket(byte[] bytes, uint blockId)
        {
            if (bytes.Length != 47)
                throw new ArgumentException(
                    $"Expected 47 bytes, got {bytes.Length}");

            var values = new float[7];

            for (var i = 0; i < values.Length; i++)
            {
                values[i] = BitConverter.ToSingle(bytes, 11 + (4 * i));
            }

            return new MeasurementPacket
            {
                BlockId = blockId,
                Out1 = bytes[1] != 0,
                Out2 = bytes[2] != 0,
                Alarm = bytes[3] != 0,
                TimeSyncedByNtp = bytes[4] != 0,
                MeasurementRate = BitConverter.ToSingle(bytes, 5),
                Encoder = BitConverter.ToUInt16(bytes, 9),
                Timestamp = (UInt64)BitConverter.ToUInt32(bytes, 39) * 1000000u + BitConverter.ToUInt32(bytes, 43),
                TimestampS = BitConverter.ToUInt32(bytes, 39),
                TimestampUS = BitConverter.ToUInt32(bytes, 43),
                Values = values,

                ValuesValid = true,
                ConfigModeActive = false,
                Quality = 0,
            };
        }
    }
}
