/*
 * Picks the converter that runs a handler from four-channel pixel vectors to color vectors,
 * choosing the version for the layout's sample arrays: byte, short or int.
 */
using Conversion;

namespace BitmapCodec
{
    internal sealed class PixelToColorFactory
    {
        private PixelToColorFactory()
        {
        }

        public static ChannelConverter Create(IXPairHandler handler, ColorTransform.TransformLayout layout)
        {
            // The depth is asserted before the switch, and any depth kind not listed here returns
            // null.
            Imaging.PlanValidator.AssertKnownDepth(layout);
            switch (layout.Depth)
            {
                case Palettes.PixelFormats.ColorModelKind.Byte:
                    return new ByteReverseConverter(handler);
                case Palettes.PixelFormats.ColorModelKind.Short:
                    return new ShortReverseConverter(handler);
                case Palettes.PixelFormats.ColorModelKind.Int:
                    return new IntReverseConverter(handler);
                default:
                    return null;
            }
        }
    }
}
