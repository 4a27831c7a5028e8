namespace PngCodec
{
    /// <summary>
    /// Sample conversions of the TIFF strip reader and writer: the TIFF CIELab a*/b* channels
    /// (stored signed) to and from the page's unsigned form, and 2-, 4- and 12-bit samples to and
    /// from the 8- and 16-bit channels of a page (scaled to the full range, bits packed from the
    /// high end as TIFF packs them).
    /// </summary>
    internal static class DataQuantizer
    {
        /// <summary>
        /// Signed a*/b* (channels 1 and 2 of each pixel) to unsigned: the sign bit flipped, so -128
        /// becomes 0 and 0 becomes 128 (32768 for 16-bit samples).
        /// </summary>
        public static void QuantizeCIEL_AB(int channels, int[] depths, int width, byte[] data, int offset)
        {
            FlipChromaSigns(channels, width, data, offset);
        }

        public static void QuantizeCIEL_AB(int channels, int[] depths, int width, short[] data, int offset)
        {
            FlipChromaSigns(channels, width, data, offset);
        }

        /// <summary>
        /// Unsigned a*/b* back to the signed TIFF form (the same sign-bit flip).
        /// </summary>
        public static void EncodeCIEL_AB(int channels, int[] depths, int count, byte[] data, int offset)
        {
            FlipChromaSigns(channels, count, data, offset);
        }

        public static void EncodeCIEL_AB(int channels, int[] depths, int count, short[] data, int offset)
        {
            FlipChromaSigns(channels, count, data, offset);
        }

        private static void FlipChromaSigns(int channels, int pixels, byte[] data, int offset)
        {
            if (channels < 3)
            {
                return;
            }
            for (int i = 0; i < pixels; i++)
            {
                int index = offset + i * channels;
                if (index + 2 >= data.Length)
                {
                    break;
                }
                data[index + 1] ^= 0x80;
                data[index + 2] ^= 0x80;
            }
        }

        private static void FlipChromaSigns(int channels, int pixels, short[] data, int offset)
        {
            if (channels < 3)
            {
                return;
            }
            for (int i = 0; i < pixels; i++)
            {
                int index = offset + i * channels;
                if (index + 2 >= data.Length)
                {
                    break;
                }
                data[index + 1] = (short)(data[index + 1] ^ 0x8000);
                data[index + 2] = (short)(data[index + 2] ^ 0x8000);
            }
        }

        /// <summary>
        /// count 2-bit samples (four to a byte) to 8 bits: 0, 85, 170, 255.
        /// </summary>
        public static void Convert2To8(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                int value = (source[sourceOffset + (i >> 2)] >> (6 - ((i & 3) << 1))) & 3;
                target[targetOffset + i] = (byte)(value * 85);
            }
        }

        /// <summary>
        /// count 4-bit samples (two to a byte) to 8 bits: 0, 17, ..., 255.
        /// </summary>
        public static void Convert4To8(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                int value = (source[sourceOffset + (i >> 1)] >> ((i & 1) == 0 ? 4 : 0)) & 15;
                target[targetOffset + i] = (byte)(value * 17);
            }
        }

        /// <summary>
        /// count 12-bit samples (two in three bytes) to 16 bits, the top four bits repeated below.
        /// </summary>
        public static void Convert12To16(byte[] source, int sourceOffset, short[] target, int targetOffset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                int at = sourceOffset + (i >> 1) * 3;
                int value = (i & 1) == 0
                    ? (source[at] << 4) | (source[at + 1] >> 4)
                    : ((source[at + 1] & 15) << 8) | source[at + 2];
                target[targetOffset + i] = (short)((value << 4) | (value >> 8));
            }
        }

        /// <summary>
        /// count 8-bit samples to 4 bits (two to a byte), into target[0..targetLength).
        /// </summary>
        public static void Convert8To4(byte[] source, int sourceOffset, byte[] target, int targetLength, int count)
        {
            System.Array.Clear(target, 0, System.Math.Min(targetLength, target.Length));
            for (int i = 0; i < count && (i >> 1) < targetLength; i++)
            {
                int value = source[sourceOffset + i] >> 4;
                target[i >> 1] |= (byte)((i & 1) == 0 ? value << 4 : value);
            }
        }

        /// <summary>
        /// count 16-bit samples to 12 bits (two in three bytes), into target[0..targetLength).
        /// </summary>
        public static void Convert16To12(short[] source, int sourceOffset, byte[] target, int targetLength, int count)
        {
            System.Array.Clear(target, 0, System.Math.Min(targetLength, target.Length));
            for (int i = 0; i < count; i++)
            {
                int value = (ushort)source[sourceOffset + i] >> 4;
                int at = (i >> 1) * 3;
                if (at + 2 >= targetLength + ((i & 1) == 0 ? 1 : 0))
                {
                    break;
                }
                if ((i & 1) == 0)
                {
                    target[at] = (byte)(value >> 4);
                    target[at + 1] = (byte)((value & 15) << 4);
                }
                else
                {
                    target[at + 1] |= (byte)(value >> 8);
                    target[at + 2] = (byte)value;
                }
            }
        }
    }
}
