namespace A
{
    /// <summary>
    /// The row conversions of Palettes.BitPacker under the short names the advanced formats (020) use:
    /// run-length rows of bilevel images (O scratch row, M blank row, R packed bits to runs, P the used
    /// part to store, S runs to packed bits) and 4-bit rows (EB spreads two pixels a byte to one a byte,
    /// FB packs them back).
    /// </summary>
    internal static class GDB
    {
        public static int[] O(int width)
        {
            return Palettes.BitPacker.AllocateRow(width);
        }

        public static int[] M(int width)
        {
            return Palettes.BitPacker.CreateBlankRow(width);
        }

        public static void R(byte[] data, int offset, int[] row, int width)
        {
            Palettes.BitPacker.UnpackBits(data, offset, row, width);
        }

        public static int[] P(int[] row)
        {
            return Palettes.BitPacker.PackRow(row);
        }

        public static void S(int[] row, byte[] buffer, int offset, int count)
        {
            Palettes.BitPacker.PackBits(row, buffer, offset, count);
        }

        public static void EB(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count)
        {
            Palettes.BitPacker.b(source, sourceOffset, target, targetOffset, count);
        }

        public static void FB(byte[] source, int sourceOffset, byte[] target, int count, int width)
        {
            Palettes.BitPacker.C(source, sourceOffset, target, count, width);
        }
    }

    /// <summary>
    /// The array helpers under the short names the format parts (008, 020, 069) call: the core's
    /// App.ByteConversion.ArrayCodec (A packs values into bytes in a byte order, C/E read 16-/32-bit values, L/M/N
    /// unpack a row of samples, K resizes an array, O fills). ABB.B is big-endian, as the codec's DrawAlt.
    /// </summary>
    internal static class RAB
    {
        public static byte[] A(int length, ushort[] values, int start, ABB order) { return App.ByteConversion.ArrayCodec.PackUShorts(length, values, start, (App.ByteConversion.DrawMode)order); }
        public static byte[] A(int length, short[] values, int start, ABB order) { return App.ByteConversion.ArrayCodec.PackShorts(length, values, start, (App.ByteConversion.DrawMode)order); }
        public static byte[] A(int length, uint[] values, int start, ABB order) { return App.ByteConversion.ArrayCodec.PackUInts(length, values, start, (App.ByteConversion.DrawMode)order); }
        public static byte[] A(int length, int[] values, int start, ABB order) { return App.ByteConversion.ArrayCodec.PackInts(length, values, start, (App.ByteConversion.DrawMode)order); }
        public static byte[] A(int length, float[] values, int start, ABB order) { return App.ByteConversion.ArrayCodec.PackFloats(length, values, start, (App.ByteConversion.DrawMode)order); }
        public static byte[] A(int length, double[] values, int start, ABB order) { return App.ByteConversion.ArrayCodec.PackDoubles(length, values, start, (App.ByteConversion.DrawMode)order); }

        public static short[] C(int count, byte[] data, int offset, ABB order) { return App.ByteConversion.ArrayCodec.UnpackShorts(count, data, offset, (App.ByteConversion.DrawMode)order); }
        public static int[] E(int count, byte[] data, int offset, ABB order) { return App.ByteConversion.ArrayCodec.UnpackInts(count, data, offset, (App.ByteConversion.DrawMode)order); }
        public static System.Array K(System.Array array, int length) { return App.ByteConversion.ArrayCodec.ResizeArray(array, length); }

        public static void L(byte[] destination, int offset, int count, byte[] source, ushort? mask, ushort? bits, ABB order) { App.ByteConversion.ArrayCodec.UnpackBytesMasked(destination, offset, count, source, mask, bits, (App.ByteConversion.DrawMode)order); }
        public static void M(short[] destination, int offset, int count, byte[] source, ushort? mask, ushort? bits, ABB order) { App.ByteConversion.ArrayCodec.UnpackShortsMasked(destination, offset, count, source, mask, bits, (App.ByteConversion.DrawMode)order); }
        public static void N(int[] destination, int offset, int count, byte[] source, ABB order) { App.ByteConversion.ArrayCodec.UnpackIntsByOrder(destination, offset, count, source, (App.ByteConversion.DrawMode)order); }

        public static void O(byte[] array, byte value) { App.ByteConversion.ArrayCodec.FillBytes(array, value); }
        public static void O(byte[] array, int start, int count, byte value) { App.ByteConversion.ArrayCodec.FillByteRange(array, start, count, value); }
        public static void O(short[] array, short value) { App.ByteConversion.ArrayCodec.FillShorts(array, value); }
        public static void O(int[] array, int value) { App.ByteConversion.ArrayCodec.FillInts(array, value); }
        public static void O(uint[] array, uint value) { App.ByteConversion.ArrayCodec.FillUInts(array, value); }
        public static void O(double[] array, double value) { App.ByteConversion.ArrayCodec.FillDoubles(array, value); }
    }
}
