/*
 * Builds the converter from three color channels to four pixel channels. Samples are scaled into
 * 0..1 and inverted, and the shared minimum becomes the fourth channel and is removed from the
 * other three. The results are scaled back to maxValue, rounded and clamped.
 */
using System;
using App.ByteConversion;
using BitmapCodec;
using Conversion;

namespace Imaging
{
    internal sealed class RgbToCmykFactory
    {
        private RgbToCmykFactory()
        {
        }

        public static ChannelConverter Create(ColorTransform.TransformLayout layout)
        {
            return ColorToPixelFactory.Create(new RgbToCmykTransform(layout.Bits), layout);
        }

        private class RgbToCmykTransform : IPairXHandler
        {
            private double maxValue;

            public RgbToCmykTransform(int bits)
            {
                maxValue = MathUtil.maxValues[bits];
            }

            public void Handle(ColorVector source, PixelVector target)
            {
                // This changes the source color vector itself, scaling it against maxValue.
                source.DivideAll(maxValue);
                target.Channel0 = 1d - source.Channel0;
                target.Channel1 = 1d - source.Channel1;
                target.Channel2 = 1d - source.Channel2;
                // Inputs 0.2, 0.4 and 0.6 invert to 0.8, 0.6 and 0.4, so the fourth channel is
                // 0.4. The scale of 0.6 then turns the first three into about 0.667, 0.333 and 0.
                target.Channel3 = Math.Min(target.Channel0, Math.Min(target.Channel1, target.Channel2));
                // Above 0.99 the divisor 1 - Channel3 would be near or at zero. The result is set
                // to 0, 0, 0, 1 instead of dividing.
                if (0.99 < target.Channel3)
                {
                    target.Channel0 = target.Channel1 = target.Channel2 = 0d;
                    target.Channel3 = 1d;
                }
                else
                {
                    double scale = 1d - target.Channel3;
                    target.Channel0 = (target.Channel0 - target.Channel3) / scale;
                    target.Channel1 = (target.Channel1 - target.Channel3) / scale;
                    target.Channel2 = (target.Channel2 - target.Channel3) / scale;
                }
                // Adding 0.5 before clamping lets the truncating casts in PixelVector's Store
                // methods round to the nearest value.
                target.MultiplyAll(maxValue);
                target.Add(0.5, 0.5, 0.5, 0.5);
                target.ClampAll(0d, maxValue);
            }
        }
    }
}
