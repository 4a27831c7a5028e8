/*
 * Builds a converter that inverts three channels against the largest sample value for the layout's
 * bit count, and hands the per-pixel handler to VectorTransformFactory to wrap.
 */
using App.ByteConversion;
using Conversion;

namespace BitmapCodec
{
    internal sealed class InvertFactory
    {
        private InvertFactory()
        {
        }

        public static ChannelConverter Create(ColorTransform.TransformLayout layout)
        {
            return VectorTransformFactory.Create(new InvertTransform(layout.Bits), layout);
        }

        private class InvertTransform : IPairHandler
        {
            private double maxValue;

            public InvertTransform(int bits)
            {
                // maxValue is looked up in MathUtil.maxValues by bit count.
                maxValue = MathUtil.maxValues[bits];
            }

            public void Handle(ColorVector source, ColorVector target)
            {
                // Only the first three channels are inverted; for a maxValue of 255, a source of
                // 10 becomes 245.
                target.Channel0 = maxValue - source.Channel0;
                target.Channel1 = maxValue - source.Channel1;
                target.Channel2 = maxValue - source.Channel2;
            }
        }
    }
}
