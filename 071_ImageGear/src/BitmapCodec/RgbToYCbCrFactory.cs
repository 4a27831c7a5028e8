/*
 * Builds a converter that turns three source channels into one weighted-sum channel and two
 * difference channels shifted by an offset, then clamps all three into 0..maxValue for the
 * layout's bit count.
 */
using App.ByteConversion;
using Conversion;

namespace BitmapCodec
{
    internal sealed class RgbToYCbCrFactory
    {
        private RgbToYCbCrFactory()
        {
        }

        public static ChannelConverter Create(ColorTransform.TransformLayout layout)
        {
            return VectorTransformFactory.Create(new RgbToYCbCrTransform(layout.Bits), layout);
        }

        private class RgbToYCbCrTransform : IPairHandler
        {
            private double maxValue;
            private double offset;

            public RgbToYCbCrTransform(int bits)
            {
                // Both values are looked up in MathUtil tables by bit count.
                maxValue = MathUtil.maxValues[bits];
                offset = MathUtil.roundingOffsets[bits];
            }

            public void Handle(ColorVector source, ColorVector target)
            {
                // The first channel's weights sum to 1.0, so three equal inputs v give v. The
                // weights of the other two channels sum to 0, so equal inputs leave each at
                // exactly offset.
                target.Channel0 = 0.299 * source.Channel0 + 0.587 * source.Channel1 + 0.114 * source.Channel2;
                target.Channel1 = -0.1687 * source.Channel0 - 0.3313 * source.Channel1 + 0.5 * source.Channel2 + offset;
                target.Channel2 = 0.5 * source.Channel0 - 0.4187 * source.Channel1 - 0.0813 * source.Channel2 + offset;
                target.ClampChannels(0d, maxValue);
            }
        }
    }
}
