/*
 * Decodes a profile datagram into X, Z and intensity arrays plus header fields. FromBytes first
 * infers the layout from the buffer length: either a current 24-byte header or an older 19-byte
 * header, each followed by points whose size depends on the channels that byte 0 announces.
 * ElementCount sizes the arrays from both the declared point count and the bytes actually present,
 * and the parse loop stops at whichever ends first. Header fields that the old layout lacks get
 * fixed defaults.
 */
using System;
using Lorsavo.OXApi.UdpStreaming.Protocol;

namespace Lorsavo.OXApi.UdpStreaming
{
    public class ProfilePacket : Packet
    {
        public bool ConfigModeActive { get; protected set; }
        public bool TimeSyncedByNtp { get; protected set; }
        public bool ValuesValid { get; protected set; }
        public bool Alarm { get; protected set; }
        public UInt64 TimestampS { get; protected set; }
        public UInt64 TimestampUS { get; protected set; }
        public UInt64 Timestamp { get; protected set; }
        public uint Quality { get; protected set; }
        /// <summary>
        /// Point count declared in the header. The arrays can be shorter when the datagram holds
        /// fewer points.
        /// </summary>
        public uint Length { get; set; }
        public ushort Encoder { get; set; }
        public float MeasurementRateHz { get; set; }
        public int[] X { get; set; }
        /// <summary>
        /// Null unless byte 0 is 1 or 3.
        /// </summary>
        public int[] Z { get; set; }
        /// <summary>
        /// Null unless byte 0 is 2 or 3.
        /// </summary>
        public int[] I { get; set; }
        public bool ZValid { get; protected set; }
        public bool IntensityValid { get; protected set; }

        public static ProfilePacket FromBytes(byte[] bytes, UInt32 blockId)
        {
            if (IsOldFormat(bytes))
            {
                return ParseOldProfilePacket(bytes, blockId);
            }
            else
            {
                return ParseProfilePacket(bytes, blockId);
            }
        }

        private static ProfilePacket ParseProfilePacket(byte[] bytes, UInt32 blockId)
        {
            // Byte 0 gives the channels: 1 means X and Z, 2 means X and intensity, and 3 means all
            // three. Any other value gives X alone.
            var zValid = (bytes[0] == 1 || bytes[0] == 3);
            var intenValid = (bytes[0] == 2 || bytes[0] == 3);

            var package = new ProfilePacket
            {
                BlockId = blockId,
                ConfigModeActive = bytes[1] != 0,
                TimeSyncedByNtp = bytes[2] != 0,
                ValuesValid = bytes[3] != 0,
                Alarm = bytes[4] != 0,
                Quality = bytes[5],
                MeasurementRateHz = BitConverter.ToSingle(bytes, 6),
                TimestampS = BitConverter.ToUInt32(bytes, 10),
                TimestampUS = BitConverter.ToUInt32(bytes, 14),
                Timestamp = (UInt64)BitConverter.ToUInt32(bytes, 10) * 1000000u + BitConverter.ToUInt32(bytes, 14),
                Encoder = BitConverter.ToUInt16(bytes, 18),
                Length = BitConverter.ToUInt32(bytes, 20),

                ZValid = zValid,
                IntensityValid = intenValid
            };

            var count = ElementCount(bytes, 24, package.Length, zValid, intenValid);

            package.X = new int[count];

            if (zValid)
                package.Z = new int[count];
            if (intenValid)
                package.I = new int[count];

            var off = 24;
            // Stops at the buffer end or after Length points. X is read as signed 16-bit, while Z
            // and intensity are read as unsigned 16-bit, and each is widened to int.
            for (int i = 0; off < bytes.Length && i < package.Length; i++)
            {
                package.X[i] = BitConverter.ToInt16(bytes, off);
                off += 2;

                if (zValid)
                {
                    package.Z[i] = BitConverter.ToUInt16(bytes, off);
                    off += 2;
                }

                if (intenValid)
                {
                    package.I[i] = BitConverter.ToUInt16(bytes, off);
                    off += 2;
                }
            }

            return package;
        }

        /// <summary>
        /// In the old header, seconds are at byte 1, microseconds at 5, a 32-bit quality at 9, the
        /// encoder at 13 and the point count at 15, and points start at byte 19.
        /// </summary>
        private static ProfilePacket ParseOldProfilePacket(byte[] bytes, UInt32 blockId)
        {
            var zValid = (bytes[0] == 1 || bytes[0] == 3);
            var intenValid = (bytes[0] == 2 || bytes[0] == 3);

            var package = new ProfilePacket
            {
                BlockId = blockId,
                TimestampS = BitConverter.ToUInt32(bytes, 1),
                TimestampUS = BitConverter.ToUInt32(bytes, 5),
                Timestamp = (UInt64)BitConverter.ToUInt32(bytes, 1) * 1000000u + BitConverter.ToUInt32(bytes, 5),

                Quality = BitConverter.ToUInt32(bytes, 9),
                Encoder = BitConverter.ToUInt16(bytes, 13),
                Length = BitConverter.ToUInt32(bytes, 15),

                ZValid = zValid,
                IntensityValid = intenValid,

                // Default Settings für alte Formate
                Alarm = false,
                ConfigModeActive = false,
                MeasurementRateHz = 0,
                TimeSyncedByNtp = false,
                ValuesValid = true
            };

            var count = ElementCount(bytes, 19, package.Length, zValid, intenValid);

            package.X = new int[count];

            if (zValid)
            {
                package.Z = new int[count];
            }

            if (intenValid)
            {
                package.I = new int[count];
            }

            var off = 19;
            for (int i = 0; off < bytes.Length && i < package.Length; i++)
            {
                package.X[i] = BitConverter.ToInt16(bytes, off);
                off += 2;

                if (zValid)
                {
                    package.Z[i] = BitConverter.ToUInt16(bytes, off);
                    off += 2;
                }

                if (intenValid)
                {
                    package.I[i] = BitConverter.ToUInt16(bytes, off);
                    off += 2;
                }
            }

            return package;
        }

        /// <summary>
        /// Counts the points to allocate: the bytes after the header are divided by the point size,
        /// rounded up and capped at the declared length. For example, a 24-byte header in a 37-byte
        /// buffer with X and Z (4 bytes per point) gives (37−24+3)/4 = 4, so with Length 100 the
        /// arrays hold 4 points. Rounding up keeps room for a trailing partial point, but reading
        /// that point runs past the buffer and makes BitConverter throw.
        /// </summary>
        private static int ElementCount(byte[] bytes, int offset, uint length, bool zValid, bool intenValid)
        {
            var elementSize = 2 + (zValid ? 2 : 0) + (intenValid ? 2 : 0);
            // A buffer no longer than the header yields 0 points.
            long available = bytes.Length > offset ? ((long)bytes.Length - offset + elementSize - 1) / elementSize : 0;
            return (int)Math.Min(length, available);
        }

        /// <summary>
        /// Tests both header layouts against the exact buffer length. If 24 + Length×point size
        /// matches, the buffer is the new layout; if 19 + old Length×point size matches, it is the
        /// old one; if neither matches, the new layout is assumed. For example, byte 0 = 3 gives
        /// 6-byte points, so Length 10 at byte 20 with an 84-byte buffer means the new layout.
        /// Buffers under 24 bytes cannot hold the new header and are treated as old.
        /// </summary>
        private static bool IsOldFormat(byte[] bytes)
        {
            if (bytes.Length < 24)
            {
                return true;
            }

            var zValid = (bytes[0] == 1 || bytes[0] == 3);
            var intenValid = (bytes[0] == 2 || bytes[0] == 3);

            var streamElementSize = 2;
            if (zValid)
                streamElementSize += 2;

            if (intenValid)
                streamElementSize += 2;

            var length = BitConverter.ToUInt32(bytes, 20);
            var oldLength = BitConverter.ToUInt32(bytes, 15);

            // Multiplying as long keeps a corrupt 32-bit count from overflowing before the
            // comparison.
            var lenBin = (long)length * streamElementSize;
            var oldLenBin = (long)oldLength * streamElementSize;

            if (bytes.Length == (24 + lenBin))
            {
                return false;
            }
            else if(bytes.Length == (19 + oldLenBin))
            {
                return true;
            }

            return false;
        }
    }
}
