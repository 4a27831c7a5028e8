/*
 * Builds a converter that turns three source channels into one weighted-sum channel and two
 * difference channels shifted by an offset, then clamps all three into 0..maxValue for the
 * layout's bit count.
 */
using App.ByteConversion;
using Conversion;

namespace BitmapCodec
{
    internal sealed class RgbToYiqFactory
    {
        private RgbToYiqFactory()
        {
        }

        public static ChannelConverter Create(ColorTransform.TransformLayout layout)
        {
            return VectorTransformFactory.Create(new RgbToYiqTransform(layout.Bits), layout);
        }

        private class RgbToYiqTransform : IPairHandler
        {
            private double maxValue;
            private double offset;

            public RgbToYiqTransform(int bits)
            {
                maxValue = MathUtil.maxValues[bits];
                // Both values are looked up in MathUtil tables by bit count.
                offset = MathUtil.roundingOffsets[bits];
            }

            public void Handle(ColorVector source, ColorVector target)
            {
                target.Channel0 = 0.299 * source.Channel0 + 0.587 * source.Channel1 + 0.114 * source.Channel2;
                // These weights sum to 0, as do the third channel's (0.212 - 0.523 + 0.311), so
                // equal inputs give offset there. The first channel's weights sum to 1.0, so equal
                // inputs v give v.
                target.Channel1 = 0.596 * source.Channel0 - 0.274 * source.Channel1 - 0.322 * source.Channel2 + offset;
                target.Channel2 = 0.212 * source.Channel0 - 0.523 * source.Channel1 + 0.311 * source.Channel2 + offset;
                target.ClampChannels(0d, maxValue);
            }
        }
    }
}
