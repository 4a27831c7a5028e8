/*
 * Converts integer and floating-point values to and from byte arrays at a given offset, with a
 * DrawMode value choosing the byte order. In the integer methods DrawNone selects little-endian
 * layout (least significant byte first) and any other value selects big-endian; the fixed-order
 * variants skip that choice. Single and double methods without a byteOrder parameter use
 * BitConverter's host order. Write methods fill a caller's buffer in place, and the GetBytes
 * methods allocate a fresh array and delegate to them. No method checks bounds, so the runtime
 * throws when an index falls outside the buffer.
 */
using System;

namespace App.ByteConversion {
    internal sealed class EndianConverter {
        /// <summary>
        /// Reports DrawNone, which the integer methods here treat as little-endian.
        /// </summary>
        public static DrawMode DefaultOrder {
            get {
                return DrawMode.DrawNone;
            }
        }
        /// <summary>
        /// Reads two bytes as a signed 16-bit value; for bytes 0x12 0x34, DrawNone gives 0x3412 and
        /// any other order gives 0x1234. The cast to short turns a set top bit negative, so 0xFF
        /// 0xFF reads as -1.
        /// </summary>
        public static short ReadInt16(byte[] buffer, int offset, DrawMode byteOrder) {
            if (byteOrder != DrawMode.DrawNone) {
                return (short)(buffer[offset] << 8 | buffer[(offset + 1)]);
            }
            return (short)(buffer[(offset + 1)] << 8 | buffer[offset]);
        }
        /// <summary>
        /// Fixed-order counterparts of ReadInt16 for callers that already know the layout.
        /// </summary>
        public static short ReadInt16LittleEndian(byte[] buffer, int offset) {
            return (short)(buffer[(offset + 1)] << 8 | buffer[offset]);
        }
        public static short ReadInt16BigEndian(byte[] buffer, int offset) {
            return (short)(buffer[offset] << 8 | buffer[(offset + 1)]);
        }
        /// <summary>
        /// Same byte selection as ReadInt16, but the ushort cast keeps the result in 0 to 65535, so
        /// 0xFF 0xFF reads as 65535.
        /// </summary>
        public static ushort ReadUInt16(byte[] buffer, int offset, DrawMode byteOrder) {
            if (byteOrder != DrawMode.DrawNone) {
                return (ushort)(buffer[offset] << 8 | buffer[(offset + 1)]);
            }
            return (ushort)(buffer[(offset + 1)] << 8 | buffer[offset]);
        }
        /// <summary>
        /// Assembles four bytes with shifts of 24, 16, 8 and 0; because the OR is done in int, a
        /// top byte of 0x80 or more gives a negative value, e.g. 0x80 0x00 0x00 0x00 in big-endian
        /// order is int.MinValue.
        /// </summary>
        public static int ReadInt32(byte[] buffer, int offset, DrawMode byteOrder) {
            if (byteOrder != DrawMode.DrawNone) {
                return buffer[offset] << 24 | buffer[(offset + 1)] << 16 | buffer[(offset + 2)] << 8 | buffer[(offset + 3)];
            }
            return buffer[(offset + 3)] << 24 | buffer[(offset + 2)] << 16 | buffer[(offset + 1)] << 8 | buffer[offset];
        }
        public static int ReadInt32LittleEndian(byte[] buffer, int offset) {
            return buffer[(offset + 3)] << 24 | buffer[(offset + 2)] << 16 | buffer[(offset + 1)] << 8 | buffer[offset];
        }
        public static int ReadInt32BigEndian(byte[] buffer, int offset) {
            return buffer[offset] << 24 | buffer[(offset + 1)] << 16 | buffer[(offset + 2)] << 8 | buffer[(offset + 3)];
        }
        /// <summary>
        /// Reinterprets the signed result's bits as unsigned, so the int.MinValue bit pattern
        /// becomes 2147483648.
        /// </summary>
        public static uint ReadUInt32(byte[] buffer, int offset, DrawMode byteOrder) {
            return (uint)EndianConverter.ReadInt32(buffer, offset, byteOrder);
        }
        /// <summary>
        /// Builds the value from two 32-bit halves, each widened through uint before reaching ulong
        /// so a set top bit is not sign-extended into the other half; the upper half is shifted
        /// left 32 and ORed with the lower. For little-endian bytes 01 00 00 00 00 00 00 80, the
        /// low half is 1 and the high half 0x80000000, giving long.MinValue + 1.
        /// </summary>
        public static long ReadInt64(byte[] buffer, int offset, DrawMode byteOrder) {
            if (byteOrder == DrawMode.DrawNone) {
                uint littleLow = (uint)buffer[(offset + 3)] << 24 | (uint)buffer[(offset + 2)] << 16 | (uint)buffer[(offset + 1)] << 8 | (uint)buffer[offset];
                return (long)((ulong)(uint)(buffer[(offset + 7)] << 24 | buffer[(offset + 6)] << 16 | buffer[(offset + 5)] << 8 | buffer[(offset + 4)]) << 32 | (ulong)littleLow);
            }
            uint bigLow = (uint)buffer[(offset + 4)] << 24 | (uint)buffer[(offset + 5)] << 16 | (uint)buffer[(offset + 6)] << 8 | (uint)buffer[(offset + 7)];
            return (long)((ulong)(uint)(buffer[offset] << 24 | buffer[(offset + 1)] << 16 | buffer[(offset + 2)] << 8 | buffer[(offset + 3)]) << 32 | (ulong)bigLow);
        }
        /// <summary>
        /// Same assembly as ReadInt64, without the final signed cast.
        /// </summary>
        public static ulong ReadUInt64(byte[] buffer, int offset, DrawMode byteOrder) {
            if (byteOrder == DrawMode.DrawNone) {
                uint littleLow = (uint)buffer[(offset + 3)] << 24 | (uint)buffer[(offset + 2)] << 16 | (uint)buffer[(offset + 1)] << 8 | (uint)buffer[offset];
                return (ulong)(uint)(buffer[(offset + 7)] << 24 | buffer[(offset + 6)] << 16 | buffer[(offset + 5)] << 8 | buffer[(offset + 4)]) << 32 | (ulong)littleLow;
            }
            uint bigLow = (uint)buffer[(offset + 4)] << 24 | (uint)buffer[(offset + 5)] << 16 | (uint)buffer[(offset + 6)] << 8 | (uint)buffer[(offset + 7)];
            return (ulong)(uint)(buffer[offset] << 24 | buffer[(offset + 1)] << 16 | buffer[(offset + 2)] << 8 | buffer[(offset + 3)]) << 32 | (ulong)bigLow;
        }
        /// <summary>
        /// Uses BitConverter directly, so the bytes are read in the host's native order whatever
        /// layout produced them.
        /// </summary>
        public static float ReadSingle(byte[] buffer, int offset) {
            return BitConverter.ToSingle(buffer, offset);
        }
        /// <summary>
        /// Swaps the four bytes only when the requested order differs from the host: DrawAlt on a
        /// little-endian host or DrawNone on a big-endian one. A DrawMode other than these two
        /// causes no swap, unlike the integer methods, which treat every non-DrawNone value as
        /// big-endian.
        /// </summary>
        public static float ReadSingleByteOrder(byte[] buffer, int offset, DrawMode byteOrder) {
            if ((DrawMode.DrawAlt == byteOrder && BitConverter.IsLittleEndian) || (byteOrder == DrawMode.DrawNone && !BitConverter.IsLittleEndian)) {
                // The reversal happens inside the caller's buffer, not a copy, so after the call
                // those four bytes stay in host order; reading the same offset again with the same
                // byteOrder swaps them back.
                byte swap = buffer[offset];
                buffer[offset] = buffer[(offset + 3)];
                buffer[(offset + 3)] = swap;
                swap = buffer[(offset + 1)];
                buffer[(offset + 1)] = buffer[(offset + 2)];
                buffer[(offset + 2)] = swap;
            }
            return BitConverter.ToSingle(buffer, offset);
        }
        /// <summary>
        /// Host-order read like ReadSingle, with no byteOrder handling.
        /// </summary>
        public static double ReadDouble(byte[] buffer, int offset) {
            return BitConverter.ToDouble(buffer, offset);
        }
        /// <summary>
        /// Writes the low byte first under DrawNone and the high byte first otherwise, mirroring
        /// ReadInt16. The byte casts keep only the lowest eight bits, so sign bits from shifting a
        /// negative value do not leak. Example: 0x1234 with DrawNone stores 0x34 0x12.
        /// </summary>
        public static void WriteInt16(short value, byte[] buffer, int offset, DrawMode byteOrder) {
            if (byteOrder == DrawMode.DrawNone) {
                buffer[offset] = (byte)value;
                buffer[(offset + 1)] = (byte)(value >> 8);
            }
            else {
                buffer[offset] = (byte)(value >> 8);
                buffer[(offset + 1)] = (byte)value;
            }
        }
        public static void WriteUInt16(ushort value, byte[] buffer, int offset, DrawMode byteOrder) {
            if (byteOrder == DrawMode.DrawNone) {
                buffer[offset] = (byte)value;
                buffer[(offset + 1)] = (byte)(value >> 8);
            }
            else {
                buffer[offset] = (byte)(value >> 8);
                buffer[(offset + 1)] = (byte)value;
            }
        }
        /// <summary>
        /// Example: 0x01020304 is stored as 04 03 02 01 under DrawNone and as 01 02 03 04
        /// otherwise; reading it back with ReadInt32 and the same order returns the original.
        /// </summary>
        public static void WriteInt32(int value, byte[] buffer, int offset, DrawMode byteOrder) {
            if (byteOrder == DrawMode.DrawNone) {
                buffer[offset] = (byte)value;
                buffer[(offset + 1)] = (byte)(value >> 8);
                buffer[(offset + 2)] = (byte)(value >> 16);
                buffer[(offset + 3)] = (byte)(value >> 24);
            }
            else {
                buffer[offset] = (byte)(value >> 24);
                buffer[(offset + 1)] = (byte)(value >> 16);
                buffer[(offset + 2)] = (byte)(value >> 8);
                buffer[(offset + 3)] = (byte)value;
            }
        }
        public static void WriteUInt32(uint value, byte[] buffer, int offset, DrawMode byteOrder) {
            if (byteOrder == DrawMode.DrawNone) {
                buffer[offset] = (byte)value;
                buffer[(offset + 1)] = (byte)(value >> 8);
                buffer[(offset + 2)] = (byte)(value >> 16);
                buffer[(offset + 3)] = (byte)(value >> 24);
            }
            else {
                buffer[offset] = (byte)(value >> 24);
                buffer[(offset + 1)] = (byte)(value >> 16);
                buffer[(offset + 2)] = (byte)(value >> 8);
                buffer[(offset + 3)] = (byte)value;
            }
        }
        /// <summary>
        /// The eight-byte layout follows the same pattern, each byte taken from a shift by a
        /// multiple of 8 up to 56.
        /// </summary>
        public static void WriteInt64(long value, byte[] buffer, int offset, DrawMode byteOrder) {
            if (byteOrder == DrawMode.DrawNone) {
                buffer[offset] = (byte)value;
                buffer[(offset + 1)] = (byte)(value >> 8);
                buffer[(offset + 2)] = (byte)(value >> 16);
                buffer[(offset + 3)] = (byte)(value >> 24);
                buffer[(offset + 4)] = (byte)(value >> 32);
                buffer[(offset + 5)] = (byte)(value >> 40);
                buffer[(offset + 6)] = (byte)(value >> 48);
                buffer[(offset + 7)] = (byte)(value >> 56);
            }
            else {
                buffer[offset] = (byte)(value >> 56);
                buffer[(offset + 1)] = (byte)(value >> 48);
                buffer[(offset + 2)] = (byte)(value >> 40);
                buffer[(offset + 3)] = (byte)(value >> 32);
                buffer[(offset + 4)] = (byte)(value >> 24);
                buffer[(offset + 5)] = (byte)(value >> 16);
                buffer[(offset + 6)] = (byte)(value >> 8);
                buffer[(offset + 7)] = (byte)value;
            }
        }
        public static void WriteUInt64(ulong value, byte[] buffer, int offset, DrawMode byteOrder) {
            if (byteOrder == DrawMode.DrawNone) {
                buffer[offset] = (byte)value;
                buffer[(offset + 1)] = (byte)(value >> 8);
                buffer[(offset + 2)] = (byte)(value >> 16);
                buffer[(offset + 3)] = (byte)(value >> 24);
                buffer[(offset + 4)] = (byte)(value >> 32);
                buffer[(offset + 5)] = (byte)(value >> 40);
                buffer[(offset + 6)] = (byte)(value >> 48);
                buffer[(offset + 7)] = (byte)(value >> 56);
            }
            else {
                buffer[offset] = (byte)(value >> 56);
                buffer[(offset + 1)] = (byte)(value >> 48);
                buffer[(offset + 2)] = (byte)(value >> 40);
                buffer[(offset + 3)] = (byte)(value >> 32);
                buffer[(offset + 4)] = (byte)(value >> 24);
                buffer[(offset + 5)] = (byte)(value >> 16);
                buffer[(offset + 6)] = (byte)(value >> 8);
                buffer[(offset + 7)] = (byte)value;
            }
        }
        /// <summary>
        /// Occupies eight bytes: the numerator at offset and the denominator at offset + 4, both in
        /// the requested order.
        /// </summary>
        public static void WriteRationalInt(ImageGear.Core.ImGearRationalInt value, byte[] buffer, int offset, DrawMode byteOrder) {
            EndianConverter.WriteInt32(value.Numerator, buffer, offset, byteOrder);
            EndianConverter.WriteInt32(value.Denominator, buffer, offset + 4, byteOrder);
        }
        public static void WriteRationalUInt(ImageGear.Core.ImGearRationalUInt value, byte[] buffer, int offset, DrawMode byteOrder) {
            EndianConverter.WriteUInt32(value.Numerator, buffer, offset, byteOrder);
            EndianConverter.WriteUInt32(value.Denominator, buffer, offset + 4, byteOrder);
        }
        /// <summary>
        /// Writes BitConverter's host-order bytes, going through a temporary array that is copied
        /// into buffer at offset.
        /// </summary>
        public static void WriteSingle(float value, byte[] buffer, int offset) {
            BitConverter.GetBytes(value).CopyTo(buffer, offset);
        }
        public static void WriteDouble(double value, byte[] buffer, int offset) {
            BitConverter.GetBytes(value).CopyTo(buffer, offset);
        }
        /// <summary>
        /// Each GetBytes method allocates an array exactly the size of its type and fills it from
        /// offset 0 through the matching Write method.
        /// </summary>
        public static byte[] GetBytesInt16(short value, DrawMode byteOrder) {
            byte[] result = new byte[2];
            EndianConverter.WriteInt16(value, result, 0, byteOrder);
            return result;
        }
        public static byte[] GetBytesUInt16(ushort value, DrawMode byteOrder) {
            byte[] result = new byte[2];
            EndianConverter.WriteUInt16(value, result, 0, byteOrder);
            return result;
        }
        public static byte[] GetBytesInt32(int value, DrawMode byteOrder) {
            byte[] result = new byte[4];
            EndianConverter.WriteInt32(value, result, 0, byteOrder);
            return result;
        }
        public static byte[] GetBytesUInt32(uint value, DrawMode byteOrder) {
            byte[] result = new byte[4];
            EndianConverter.WriteUInt32(value, result, 0, byteOrder);
            return result;
        }
        public static byte[] GetBytesInt64(long value, DrawMode byteOrder) {
            byte[] result = new byte[8];
            EndianConverter.WriteInt64(value, result, 0, byteOrder);
            return result;
        }
        public static byte[] GetBytesUInt64(ulong value, DrawMode byteOrder) {
            byte[] result = new byte[8];
            EndianConverter.WriteUInt64(value, result, 0, byteOrder);
            return result;
        }
        public static byte[] GetBytesSingle(float value) {
            byte[] result = new byte[4];
            EndianConverter.WriteSingle(value, result, 0);
            return result;
        }
        public static byte[] GetBytesDouble(double value) {
            byte[] result = new byte[8];
            EndianConverter.WriteDouble(value, result, 0);
            return result;
        }
        /// <summary>
        /// The private constructor leaves only the static members usable.
        /// </summary>
        private EndianConverter() {
        }
    }
}
