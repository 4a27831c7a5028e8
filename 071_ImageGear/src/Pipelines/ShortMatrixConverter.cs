/*
 * Applies the matrix to 16-bit samples read as unsigned. Convert checks the matrix shape. A
 * four-input, three-output matrix or a three-by-three matrix goes to an unrolled loop that holds
 * the coefficients in locals. Other shapes use the general nested loop with 0.5 rounding and
 * ClampToMax. On every path each output is limited to 0..maxValue and stored through ushort into
 * the short array, so a 65535 result is held as -1.
 */
using Conversion;
using ImageGear.Core;

namespace Pipelines
{
    internal sealed class ShortMatrixConverter : MatrixConverter
    {
        public ShortMatrixConverter(int bits, double[,] matrix) : base(bits, matrix)
        {
        }

        /// <summary>
        /// Reads four consecutive elements per source pixel and writes three per target pixel,
        /// using the top three rows and four columns of the matrix.
        /// </summary>
        public void Convert4x3(ImGearArrayRef source, int sourceStride, ImGearArrayRef target, int targetStride, int count)
        {
            short[] sourceData = (short[])source.Content;
            short[] targetData = (short[])target.Content;
            int sourceIndex = source.Offset;
            int targetIndex = target.Offset;
            // The twelve coefficients are read once before the loop, so per-pixel work does no
            // matrix indexing.
            double m00 = matrix[0, 0];
            double m01 = matrix[0, 1];
            double m02 = matrix[0, 2];
            double m03 = matrix[0, 3];
            double m10 = matrix[1, 0];
            double m11 = matrix[1, 1];
            double m12 = matrix[1, 2];
            double m13 = matrix[1, 3];
            double m20 = matrix[2, 0];
            double m21 = matrix[2, 1];
            double m22 = matrix[2, 2];
            double m23 = matrix[2, 3];
            while (count-- != 0)
            {
                double value;
                // The ushort casts treat samples as 0..65535, so a stored -1 is weighted as 65535.
                ushort c0 = (ushort)sourceData[sourceIndex];
                ushort c1 = (ushort)sourceData[sourceIndex + 1];
                ushort c2 = (ushort)sourceData[sourceIndex + 2];
                ushort c3 = (ushort)sourceData[sourceIndex + 3];
                value = m00 * c0 + m01 * c1 + m02 * c2 + m03 * c3;
                // The nested conditional caps at maxValue and raises negatives to 0, then the
                // ushort cast drops the fraction. If maxValue is 65535, a sum of 70000.4 stores as
                // 65535 and 1234.9 as 1234.
                targetData[targetIndex++] = (short)(ushort)(value > maxValue ? maxValue : value < 0d ? 0d : value);
                value = m10 * c0 + m11 * c1 + m12 * c2 + m13 * c3;
                targetData[targetIndex++] = (short)(ushort)(value > maxValue ? maxValue : value < 0d ? 0d : value);
                value = m20 * c0 + m21 * c1 + m22 * c2 + m23 * c3;
                targetData[targetIndex++] = (short)(ushort)(value > maxValue ? maxValue : value < 0d ? 0d : value);
                // Both indices move by their strides; the target index has already advanced by the
                // three values written.
                sourceIndex += sourceStride;
                targetIndex += targetStride - 3;
            }
        }

        /// <summary>
        /// Reads three consecutive elements per source pixel and writes three per target pixel,
        /// using the top-left three by three block of the matrix.
        /// </summary>
        public void Convert3x3(ImGearArrayRef source, int sourceStride, ImGearArrayRef target, int targetStride, int count)
        {
            short[] sourceData = (short[])source.Content;
            short[] targetData = (short[])target.Content;
            int sourceIndex = source.Offset;
            int targetIndex = target.Offset;
            double m00 = matrix[0, 0];
            double m01 = matrix[0, 1];
            double m02 = matrix[0, 2];
            double m10 = matrix[1, 0];
            double m11 = matrix[1, 1];
            double m12 = matrix[1, 2];
            double m20 = matrix[2, 0];
            double m21 = matrix[2, 1];
            double m22 = matrix[2, 2];
            while (count-- != 0)
            {
                double value;
                // Samples are read as unsigned, the same as in Convert4x3.
                ushort c0 = (ushort)sourceData[sourceIndex];
                ushort c1 = (ushort)sourceData[sourceIndex + 1];
                ushort c2 = (ushort)sourceData[sourceIndex + 2];
                value = m00 * c0 + m01 * c1 + m02 * c2;
                targetData[targetIndex++] = (short)(ushort)(value > maxValue ? maxValue : value < 0d ? 0d : value);
                value = m10 * c0 + m11 * c1 + m12 * c2;
                targetData[targetIndex++] = (short)(ushort)(value > maxValue ? maxValue : value < 0d ? 0d : value);
                value = m20 * c0 + m21 * c1 + m22 * c2;
                targetData[targetIndex++] = (short)(ushort)(value > maxValue ? maxValue : value < 0d ? 0d : value);
                sourceIndex += sourceStride;
                // targetIndex has already moved three past the pixel start, hence targetStride -
                // 3. With stride 4, one target element per pixel is left untouched.
                targetIndex += targetStride - 3;
            }
        }

        public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef target, int targetStride, int count)
        {
            short[] sourceData = (short[])source.Content;
            short[] targetData = (short[])target.Content;
            int inputs = matrix.GetLength(1);
            int outputs = matrix.GetLength(0);
            // Only the matrix dimensions choose the path, and both fast paths return once they
            // finish.
            if (inputs == 4 && outputs == 3)
            {
                Convert4x3(source, sourceStride, target, targetStride, count);
                return;
            }
            if (inputs == 3 && outputs == 3)
            {
                Convert3x3(source, sourceStride, target, targetStride, count);
                return;
            }
            int sourceIndex = source.Offset;
            int targetIndex = target.Offset;
            while (count-- != 0)
            {
                int row = outputs;
                while (row-- != 0)
                {
                    double sum = 0d;
                    int column = inputs;
                    while (column-- != 0)
                    {
                        // The sum uses unsigned source values, the same as the fast paths.
                        sum += matrix[row, column] * (ushort)sourceData[sourceIndex + column];
                    }
                    // A sum of 100.6 becomes 101.1 after adding 0.5 and is stored as 101. Anything
                    // above maxValue stores as maxValue.
                    targetData[targetIndex + row] = (short)(ushort)ClampToMax(sum + 0.5);
                }
                targetIndex += targetStride;
                sourceIndex += sourceStride;
            }
        }
    }
}
