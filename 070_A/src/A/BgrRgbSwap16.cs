namespace A
{
    /// <summary>
    /// Moves 16-bit BGR pixels into RGB order and back, for the filters that work on RGB: one pixel,
    /// or a run of pixels that are a given number of samples apart in the image and three apart in
    /// the RGB buffer.
    /// </summary>
    internal sealed class BgrRgbSwap16
    {
        private BgrRgbSwap16()
        {
        }

        internal static void A(ushort[] source, int offset, ushort[] rgb)
        {
            A(source, offset, rgb, 3, 1);
        }

        internal static void B(ushort[] rgb, ushort[] target, int offset)
        {
            B(rgb, target, offset, 3, 1);
        }

        internal static void A(ushort[] source, int offset, ushort[] rgb, int channelCount, int count)
        {
            for (int i = 0; i < count; i++, offset += channelCount)
            {
                rgb[i * 3] = source[offset + 2];
                rgb[i * 3 + 1] = source[offset + 1];
                rgb[i * 3 + 2] = source[offset];
            }
        }

        internal static void B(ushort[] rgb, ushort[] target, int offset, int channelCount, int count)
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
