/*
 * Applies the matrix to byte samples. For each of count pixels, every output channel is the dot
 * product of a matrix row with the pixel's input channels. The result is rounded by adding 0.5 and
 * clamped to 0..maxValue.
 */
using Conversion;
using ImageGear.Core;

namespace Pipelines
{
    internal sealed class ByteMatrixConverter : MatrixConverter
    {
        public ByteMatrixConverter(int bits, double[,] matrix) : base(bits, matrix)
        {
        }

        public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef target, int targetStride, int count)
        {
            byte[] sourceData = (byte[])source.Content;
            byte[] targetData = (byte[])target.Content;
            // GetLength(1) is the column count, or inputs; GetLength(0) is the row count, or
            // outputs.
            int inputs = matrix.GetLength(1);
            int outputs = matrix.GetLength(0);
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
                        // A row of 0.5, 0.5, 0 with inputs 10, 21, 7 sums to 15.5. Adding 0.5
                        // gives 16, which is stored.
                        sum += matrix[row, column] * sourceData[sourceIndex + column];
                    }
                    // Outputs go to targetIndex + row, so they are packed from the pixel's start
                    // whatever the stride.
                    targetData[targetIndex + row] = (byte)ClampToMax(sum + 0.5);
                }
                targetIndex += targetStride;
                sourceIndex += sourceStride;
            }
        }
    }
}
