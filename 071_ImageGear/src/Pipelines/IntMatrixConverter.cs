/*
 * Applies the matrix to int samples in the same row-by-column way as the byte version, reading
 * each source element as unsigned.
 */
using Conversion;
using ImageGear.Core;

namespace Pipelines
{
    internal sealed class IntMatrixConverter : MatrixConverter
    {
        public IntMatrixConverter(int bits, double[,] matrix) : base(bits, matrix)
        {
        }

        public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef target, int targetStride, int count)
        {
            int[] sourceData = (int[])source.Content;
            int[] targetData = (int[])target.Content;
            // GetLength(1) gives the input channels per pixel and GetLength(0) the outputs.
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
                        // The uint cast reads a negative element such as -1 as 4294967295 before
                        // weighting.
                        sum += matrix[row, column] * (uint)sourceData[sourceIndex + column];
                    }
                    // Rounds with 0.5 and clamps through ClampToMax to 0..maxValue.
                    targetData[targetIndex + row] = (int)ClampToMax(sum + 0.5);
                }
                // The outputs are written packed from the pixel start, and the strides then move
                // both indexes to the next pixel.
                targetIndex += targetStride;
                sourceIndex += sourceStride;
            }
        }
    }
}
