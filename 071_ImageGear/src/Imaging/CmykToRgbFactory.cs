/*
 * Builds the converter from four pixel channels to three color channels. Samples are scaled to
 * 0..1, the fourth channel is folded into the other three, and the results are inverted, scaled
 * back to maxValue, rounded and clamped.
 */
using App.ByteConversion;
using BitmapCodec;
using Conversion;

namespace Imaging
{
    internal sealed class CmykToRgbFactory
    {
        private CmykToRgbFactory()
        {
        }

        public static ChannelConverter Create(ColorTransform.TransformLayout layout)
        {
            return PixelToColorFactory.Create(new CmykToRgbTransform(layout.Bits), layout);
        }

        private class CmykToRgbTransform : IXPairHandler
        {
            private double maxValue;

            public CmykToRgbTransform(int bits)
            {
                maxValue = MathUtil.maxValues[bits];
            }

            public void Handle(PixelVector source, ColorVector target)
            {
                // This changes the source pixel vector itself, leaving every channel as a fraction
                // of maxValue.
                source.DivideAll(maxValue);
                // Each of the first three becomes c * (1 - k) + k. With c 0.5 and k 0.5 this gives
                // 0.75, and the output is 1 - 0.75 = 0.25 before scaling.
                source.Channel0 = source.Channel0 * (1d - source.Channel3) + source.Channel3;
                source.Channel1 = source.Channel1 * (1d - source.Channel3) + source.Channel3;
                source.Channel2 = source.Channel2 * (1d - source.Channel3) + source.Channel3;
                target.Channel0 = 1d - source.Channel0;
                target.Channel1 = 1d - source.Channel1;
                target.Channel2 = 1d - source.Channel2;
                target.MultiplyAll(maxValue);
                // Half a unit is added for rounding before the channels are limited to
                // 0..maxValue.
                target.Add(0.5, 0.5, 0.5);
                target.ClampChannels(0d, maxValue);
            }
        }
    }
}
