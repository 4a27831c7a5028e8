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
    /// Array helpers of the advanced formats (020): O fills an array or part of it with one value, C reads
    /// 16-bit values in a byte order (ABB.A little-endian, ABB.B big-endian).
    /// </summary>
    internal static class RAB
    {
        public static void O(byte[] array, byte value)
        {
            O(array, 0, array.Length, value);
        }

        public static void O(byte[] array, int offset, int count, byte value)
        {
            for (int i = offset; i < offset + count; i++)
            {
                array[i] = value;
            }
        }

        public static void O(int[] array, int value)
        {
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = value;
            }
        }

        public static short[] C(int count, byte[] data, int offset, ABB byteOrder)
        {
            short[] values = new short[count];
            for (int i = 0; i < count; i++)
            {
                int first = data[offset + 2 * i];
                int second = data[offset + 2 * i + 1];
                values[i] = byteOrder == ABB.B ? (short)(first << 8 | second) : (short)(second << 8 | first);
            }
            return values;
        }
    }
}
