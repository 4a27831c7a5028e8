/*
 * Picks the converter that runs a handler from color vectors to four-channel pixel vectors,
 * choosing the version for the layout's sample arrays: byte, short or int.
 */
using Conversion;

namespace BitmapCodec
{
    internal sealed class ColorToPixelFactory
    {
        private ColorToPixelFactory()
        {
        }

        public static ChannelConverter Create(IPairXHandler handler, ColorTransform.TransformLayout layout)
        {
            // The depth is asserted before the switch, and any depth kind not listed here returns
            // null.
            Imaging.PlanValidator.AssertKnownDepth(layout);
            switch (layout.Depth)
            {
                case Palettes.PixelFormats.ColorModelKind.Byte:
                    return new ByteForwardConverter(handler);
                case Palettes.PixelFormats.ColorModelKind.Short:
                    return new ShortForwardConverter(handler);
                case Palettes.PixelFormats.ColorModelKind.Int:
                    return new IntForwardConverter(handler);
                default:
                    return null;
            }
        }
    }
}
