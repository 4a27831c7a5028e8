/*
 * Base for converters that multiply each pixel's channels by a matrix, with rows as output
 * channels and columns as input channels. It keeps the matrix and the largest sample value for the
 * bit count and offers clamping. Create picks the byte, short or int subclass for the layout's
 * depth.
 */
using System;
using App.ByteConversion;
using BitmapCodec;

namespace Conversion
{
    internal abstract class MatrixConverter : ChannelConverter
    {
        protected readonly double[,] matrix;
        protected readonly uint maxValue;

        protected MatrixConverter(int bits, double[,] matrix)
        {
            this.matrix = matrix;
            maxValue = MathUtil.maxValues[bits];
        }

        protected uint ClampToMax(double value)
        {
            // Clamps into 0..maxValue, then the uint cast drops the fraction. 12.9 gives 12, -3
            // gives 0, and anything above maxValue gives maxValue.
            return (uint)Math.Min(Math.Max(0.0, value), (double)maxValue);
        }

        public static MatrixConverter Create(ColorTransform.TransformLayout layout, double[,] matrix)
        {
            // After the depth assertion, any depth kind not listed returns null.
            Imaging.PlanValidator.AssertKnownDepth(layout);
            switch (layout.Depth)
            {
                case Palettes.PixelFormats.ColorModelKind.Byte:
                    return new Pipelines.ByteMatrixConverter(layout.Bits, matrix);
                case Palettes.PixelFormats.ColorModelKind.Short:
                    return new Pipelines.ShortMatrixConverter(layout.Bits, matrix);
                case Palettes.PixelFormats.ColorModelKind.Int:
                    return new Pipelines.IntMatrixConverter(layout.Bits, matrix);
                default:
                    return null;
            }
        }
    }
}
