/*
 * Builds the converter back from the offset form. It removes the offset from the second and third
 * source channels, mixes them with the first into three outputs, and clamps the results to
 * 0..maxValue for the layout's bit count.
 */
using App.ByteConversion;
using Conversion;

namespace BitmapCodec
{
    internal sealed class YiqToRgbFactory
    {
        private YiqToRgbFactory()
        {
        }

        public static ChannelConverter Create(ColorTransform.TransformLayout layout)
        {
            return VectorTransformFactory.Create(new YiqToRgbTransform(layout.Bits), layout);
        }

        private class YiqToRgbTransform : IPairHandler
        {
            private double maxValue;
            private double offset;

            public YiqToRgbTransform(int bits)
            {
                maxValue = MathUtil.maxValues[bits];
                offset = MathUtil.roundingOffsets[bits];
            }

            public void Handle(ColorVector source, ColorVector target)
            {
                // Removing the offset first means chroma channels equal to offset count as zero.
                // Input (v, offset, offset) becomes (v, 0, 0), and each output is then v.
                source.Subtract(0d, offset, offset);
                target.Channel0 = source.Channel0 + 0.956 * source.Channel1 + 0.621 * source.Channel2;
                target.Channel1 = source.Channel0 - 0.272 * source.Channel1 - 0.647 * source.Channel2;
                target.Channel2 = source.Channel0 - 1.105 * source.Channel1 + 1.702 * source.Channel2;
                // Results are limited to 0..maxValue, as the mixing can leave that range.
                target.ClampChannels(0d, maxValue);
            }
        }
    }
}
