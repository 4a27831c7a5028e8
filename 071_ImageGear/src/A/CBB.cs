using App.ByteConversion;
using ImageGear.Core;

namespace A
{
    /// <summary>
    /// Byte conversions of the VDB stream family, under its short names; each hands on to
    /// App.ByteConversion.EndianConverter (the readable stream's converter), the byte order passed
    /// as the DrawMode with the same number.
    /// </summary>
    static class CBB
    {
        public static short C(byte[] buffer, int offset, ABB byteOrder) {
            return EndianConverter.ReadInt16(buffer, offset, (DrawMode)byteOrder);
        }
        public static short D(byte[] buffer, int offset) {
            return EndianConverter.ReadInt16LittleEndian(buffer, offset);
        }
        public static short E(byte[] buffer, int offset) {
            return EndianConverter.ReadInt16BigEndian(buffer, offset);
        }
        public static ushort F(byte[] buffer, int offset, ABB byteOrder) {
            return EndianConverter.ReadUInt16(buffer, offset, (DrawMode)byteOrder);
        }
        public static int G(byte[] buffer, int offset, ABB byteOrder) {
            return EndianConverter.ReadInt32(buffer, offset, (DrawMode)byteOrder);
        }
        public static int H(byte[] buffer, int offset) {
            return EndianConverter.ReadInt32LittleEndian(buffer, offset);
        }
        public static int I(byte[] buffer, int offset) {
            return EndianConverter.ReadInt32BigEndian(buffer, offset);
        }
        public static uint J(byte[] buffer, int offset, ABB byteOrder) {
            return EndianConverter.ReadUInt32(buffer, offset, (DrawMode)byteOrder);
        }
        public static long K(byte[] buffer, int offset, ABB byteOrder) {
            return EndianConverter.ReadInt64(buffer, offset, (DrawMode)byteOrder);
        }
        public static ulong L(byte[] buffer, int offset, ABB byteOrder) {
            return EndianConverter.ReadUInt64(buffer, offset, (DrawMode)byteOrder);
        }
        public static float M(byte[] buffer, int offset) {
            return EndianConverter.ReadSingle(buffer, offset);
        }
        public static float M(byte[] buffer, int offset, ABB byteOrder) {
            return System.BitConverter.ToSingle(System.BitConverter.GetBytes(G(buffer, offset, byteOrder)), 0);
        }
        public static double N(byte[] buffer, int offset) {
            return EndianConverter.ReadDouble(buffer, offset);
        }
        public static void O(short value, byte[] buffer, int offset, ABB byteOrder) {
            EndianConverter.WriteInt16(value, buffer, offset, (DrawMode)byteOrder);
        }
        public static void O(ushort value, byte[] buffer, int offset, ABB byteOrder) {
            EndianConverter.WriteUInt16(value, buffer, offset, (DrawMode)byteOrder);
        }
        public static void O(int value, byte[] buffer, int offset, ABB byteOrder) {
            EndianConverter.WriteInt32(value, buffer, offset, (DrawMode)byteOrder);
        }
        public static void O(uint value, byte[] buffer, int offset, ABB byteOrder) {
            EndianConverter.WriteUInt32(value, buffer, offset, (DrawMode)byteOrder);
        }
        public static void O(long value, byte[] buffer, int offset, ABB byteOrder) {
            EndianConverter.WriteInt64(value, buffer, offset, (DrawMode)byteOrder);
        }
        public static void O(ImGearRationalInt value, byte[] buffer, int offset, ABB byteOrder) {
            EndianConverter.WriteRationalInt(value, buffer, offset, (DrawMode)byteOrder);
        }
        public static void O(ImGearRationalUInt value, byte[] buffer, int offset, ABB byteOrder) {
            EndianConverter.WriteRationalUInt(value, buffer, offset, (DrawMode)byteOrder);
        }
        public static void O(float value, byte[] buffer, int offset) {
            EndianConverter.WriteSingle(value, buffer, offset);
        }
        public static void O(double value, byte[] buffer, int offset) {
            EndianConverter.WriteDouble(value, buffer, offset);
        }
        public static byte[] P(short value, ABB byteOrder) {
            return EndianConverter.GetBytesInt16(value, (DrawMode)byteOrder);
        }
        public static byte[] P(ushort value, ABB byteOrder) {
            return EndianConverter.GetBytesUInt16(value, (DrawMode)byteOrder);
        }
        public static byte[] P(int value, ABB byteOrder) {
            return EndianConverter.GetBytesInt32(value, (DrawMode)byteOrder);
        }
        public static byte[] P(uint value, ABB byteOrder) {
            return EndianConverter.GetBytesUInt32(value, (DrawMode)byteOrder);
        }
    }
}
