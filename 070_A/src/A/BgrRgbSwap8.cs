namespace A
{
    /// <summary>
    /// Moves 8-bit BGR pixels into RGB order and back, for the filters that work on RGB: one pixel,
    /// or a run of pixels that are a given number of samples apart in the image and three apart in
    /// the RGB buffer.
    /// </summary>
    internal sealed class BgrRgbSwap8
    {
        private BgrRgbSwap8()
        {
        }

        internal static void A(byte[] source, int offset, byte[] rgb)
        {
            A(source, offset, rgb, 3, 1);
        }

        internal static void B(byte[] rgb, byte[] target, int offset)
        {
            B(rgb, target, offset, 3, 1);
        }

        internal static void A(byte[] source, int offset, byte[] rgb, int channelCount, int count)
        {
            for (int i = 0; i < count; i++, offset += channelCount)
            {
                rgb[i * 3] = source[offset + 2];
                rgb[i * 3 + 1] = source[offset + 1];
                rgb[i * 3 + 2] = source[offset];
            }
        }

        internal static void B(byte[] rgb, byte[] target, int offset, int channelCount, int count)
        {
            for (int i = 0; i < count; i++, offset += channelCount)
            {
                target[offset + 2] = rgb[i * 3];
                target[offset + 1] = rgb[i * 3 + 1];
                target[offset] = rgb[i * 3 + 2];
            }
        }
    }
}
