/*
 * Holds a dense row-major grid of doubles and provides the linear algebra the processing code
 * needs: products with matrices and vectors, sums, scaling, transposition, Gauss-Jordan inversion
 * and a least-squares pseudo-inverse built from these. GetValues exposes the live backing array,
 * and Inverse and the operators write through it to fill the new matrices they return. The cached
 * row and column counts are set once in the constructors and stay valid because the array is never
 * replaced. The MultiplyByVector variants apply the matrix to integer pixel vectors, rounding to
 * nearest and turning negative sums into zero.
 */
namespace ImageGear.Processing
{
    using ImageGear.Core;
    using System;

    public class IGDoubleMatrix
    {
        /// <summary>
        /// Backing store indexed [row, column]; the reference is never replaced after construction,
        /// so its size fixes the matrix shape.
        /// </summary>
        private double[,] values;
        private int columnCount;
        private int rowCount;

        public IGDoubleMatrix(double[,] values)
        {
            // Cloning the caller's array keeps later edits on either side from reaching the other.
            this.values = (double[,]) values.Clone();
            this.columnCount = this.values.GetLength(1);
            this.rowCount = this.values.GetLength(0);
        }

        public IGDoubleMatrix(int rowCount, int columnCount)
        {
            this.values = new double[rowCount, columnCount];
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < columnCount; j++)
                {
                    this.values[i, j] = 0.0;
                }
            }
            this.columnCount = this.values.GetLength(1);
            this.rowCount = this.values.GetLength(0);
        }

        /// <summary>
        /// Goes through the array constructor, which clones values, so the result shares no storage
        /// with this matrix.
        /// </summary>
        public IGDoubleMatrix Clone() => 
            new IGDoubleMatrix(this.values);

        public static IGDoubleMatrix Create(double[,] values) => 
            new IGDoubleMatrix(values);

        public static IGDoubleMatrix Create(int rowCount, int columnCount) => 
            new IGDoubleMatrix(rowCount, columnCount);

        public static IGDoubleMatrix CreateDefault(int rowCount, int columnCount) => 
            new IGDoubleMatrix(columnCount, rowCount);

        /// <summary>
        /// Builds a square identity on a fresh zero-filled matrix, setting only the diagonal to 1;
        /// unequal sizes raise PARAMETER_HAS_INVALID_VALUE. Inverse uses it as the starting point
        /// of its result.
        /// </summary>
        public IGDoubleMatrix CreateIdentity(int rowCount, int columnCount)
        {
            if (rowCount != columnCount)
            {
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
            }
            IGDoubleMatrix matrix = new IGDoubleMatrix(rowCount, columnCount);
            for (int i = 0; i < rowCount; i++)
            {
                matrix.GetValues()[i, i] = 1.0;
            }
            return matrix;
        }

        public int GetColCount() => 
            this.values.GetLength(1);

        public double GetElem(int row, int column) => 
            this.values[row, column];

        public int GetRowCount() => 
            this.values.GetLength(0);

        /// <summary>
        /// Returns the live array, not a copy; writing into it changes this matrix, which is how
        /// the arithmetic below fills its results.
        /// </summary>
        public double[,] GetValues() => 
            this.values;

        /// <summary>
        /// Gauss-Jordan elimination: a working copy is reduced to the identity while every row
        /// operation is repeated on an identity matrix, which thereby becomes the inverse. Example:
        /// for diag(2, 4), step 0 divides row 0 by 2 and step 1 divides row 1 by 4, giving
        /// diag(0.5, 0.25).
        /// </summary>
        public IGDoubleMatrix Inverse()
        {
            int columns = this.values.GetLength(1);
            int rows = this.values.GetLength(0);
            if (rows != columns)
            {
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
            }
            IGDoubleMatrix matrix = new IGDoubleMatrix((double[,]) this.GetValues().Clone());
            IGDoubleMatrix matrix2 = this.CreateIdentity(rows, columns);
            // Rows are never exchanged, so each diagonal value reached at step i must be nonzero;
            // double division by zero yields infinity or NaN rather than an exception.
            for (int i = 0; i < rows; i++)
            {
                // The pivot is read before the row is divided, because the division itself turns
                // matrix[i, i] into 1.
                double factor = matrix.GetElem(i, i);
                for (int k = 0; k < columns; k++)
                {
                    matrix.GetValues()[i, k] /= factor;
                    matrix2.GetValues()[i, k] /= factor;
                }
                for (int j = 0; j < rows; j++)
                {
                    if (j != i)
                    {
                        // Elimination factor for row j: subtracting factor times the already
                        // normalized row i zeroes column i of row j.
                        factor = matrix.GetValues()[j, i];
                        for (int m = 0; m < columns; m++)
                        {
                            matrix.GetValues()[j, m] -= matrix.GetValues()[i, m] * factor;
                            matrix2.GetValues()[j, m] -= matrix2.GetValues()[i, m] * factor;
                        }
                    }
                }
            }
            return matrix2;
        }

        /// <summary>
        /// Column-vector product: result[j] is row j dotted with vector. Example: [[1,2],[3,4]]
        /// times [5,6] gives [17, 39].
        /// </summary>
        public static double[] operator *(IGDoubleMatrix matrix, double[] vector)
        {
            if (matrix.GetValues().GetLength(1) != vector.GetLength(0))
            {
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
            }
            int columns = matrix.GetValues().GetLength(1);
            int rows = matrix.GetValues().GetLength(0);
            double[] result = new double[rows];
            for (int i = 0; i < rows; i++)
            {
                result[i] = 0.0;
            }
            for (int j = 0; j < rows; j++)
            {
                for (int k = 0; k < columns; k++)
                {
                    result[j] += matrix.GetElem(j, k) * vector[k];
                }
            }
            return result;
        }

        /// <summary>
        /// Scales a clone, so the operand is left unchanged, unlike calling Scale directly.
        /// </summary>
        public static IGDoubleMatrix operator *(IGDoubleMatrix matrix, double value)
        {
            IGDoubleMatrix matrix2 = matrix.Clone();
            matrix2.Scale(value);
            return matrix2;
        }

        /// <summary>
        /// Row-by-column product accumulated into a zero-filled rowCount by colCount matrix; the
        /// inner sizes must match. Example: a 2x3 times a 3x4 gives a 2x4.
        /// </summary>
        public static IGDoubleMatrix operator *(IGDoubleMatrix matrix1, IGDoubleMatrix matrix2)
        {
            if (matrix1.GetColCount() != matrix2.GetRowCount())
            {
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
            }
            int rowCount = matrix1.GetRowCount();
            int colCount = matrix2.GetColCount();
            IGDoubleMatrix matrix = new IGDoubleMatrix(rowCount, colCount);
            for (int i = 0; i < rowCount; i++)
            {
                for (int k = 0; k < colCount; k++)
                {
                    for (int j = 0; j < matrix1.GetColCount(); j++)
                    {
                        matrix.GetValues()[i, k] += matrix1.GetElem(i, j) * matrix2.GetElem(j, k);
                    }
                }
            }
            return matrix;
        }

        /// <summary>
        /// Elementwise sum; both operands must have matrix1's shape, since the loops follow
        /// matrix1's sizes and read matrix2 at the same indices.
        /// </summary>
        public static IGDoubleMatrix operator +(IGDoubleMatrix matrix1, IGDoubleMatrix matrix2)
        {
            IGDoubleMatrix matrix = new IGDoubleMatrix(matrix1.GetRowCount(), matrix2.GetColCount());
            for (int i = 0; i < matrix1.GetRowCount(); i++)
            {
                for (int j = 0; j < matrix1.GetColCount(); j++)
                {
                    matrix.GetValues()[i, j] = matrix1.GetElem(i, j) + matrix2.GetElem(i, j);
                }
            }
            return matrix;
        }

        /// <summary>
        /// Row-vector product: result[i] sums vector[j] times element (j, i), so the vector length
        /// must equal the row count. Example: [5,6] times [[1,2],[3,4]] gives [23, 34].
        /// </summary>
        public double[] LeftMultiply(double[] vector)
        {
            if (vector.GetLength(0) != this.rowCount)
            {
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
            }
            int length = vector.GetLength(0);
            int columns = this.columnCount;
            double[] result = new double[columns];
            for (int i = 0; i < columns; i++)
            {
                for (int j = 0; j < length; j++)
                {
                    result[i] += vector[j] * this.GetElem(j, i);
                }
            }
            return result;
        }

        /// <summary>
        /// Writes rowCount results into resultVector and reads columnCount entries of
        /// vectorToMultiply. Sums are rounded by adding 0.5 and truncating, and negatives become 0:
        /// a sum of 2.6 gives 3, a sum of -3.2 gives 0.
        /// </summary>
        public void MultiplyByVector(uint[] vectorToMultiply, uint[] resultVector)
        {
            for (int i = 0; i < this.rowCount; i++)
            {
                double sum = 0.0;
                for (int j = 0; j < this.columnCount; j++)
                {
                    sum += this.GetElem(i, j) * vectorToMultiply[j];
                }
                resultVector[i] = (uint) Math.Max(0.0, sum + 0.5);
            }
        }

        /// <summary>
        /// In-place variant on the slice starting at vectorOffset. Results go to a temporary array
        /// first, because writing each row straight back would change inputs that later rows still
        /// read.
        /// </summary>
        public void MultiplyByVector(ushort[] vectorContent, int vectorOffset)
        {
            ushort[] result = new ushort[this.rowCount];
            for (int i = 0; i < this.rowCount; i++)
            {
                double sum = 0.0;
                for (int j = 0; j < this.columnCount; j++)
                {
                    sum += this.GetElem(i, j) * vectorContent[vectorOffset + j];
                }
                result[i] = (ushort) Math.Max(0.0, sum + 0.5);
            }
            for (int k = 0; k < this.rowCount; k++)
            {
                vectorContent[vectorOffset + k] = result[k];
            }
        }

        public void MultiplyByVectorWithCast(short[] vectorContent, int vectorOffset)
        {
            uint[] result = new uint[this.rowCount];
            for (int i = 0; i < this.rowCount; i++)
            {
                double sum = 0.0;
                for (int j = 0; j < this.columnCount; j++)
                {
                    // A short is read as its raw unsigned 16-bit pattern. Results are clamped to 0..65535 and
                    // then stored as the raw 16-bit pattern.
                    sum += this.GetElem(i, j) * (ushort) vectorContent[vectorOffset + j];
                }
                // Example: a sum of 70000.4 rounds to 70000, is then limited to 65535 and stored
                // as the short -1.
                result[i] = (uint) Math.Max(0.0, sum + 0.5);
            }
            for (int k = 0; k < this.rowCount; k++)
            {
                if (result[k] > 0xffff)
                {
                    result[k] = 0xffff;
                }
                vectorContent[vectorOffset + k] = (short) result[k];
            }
        }

        /// <summary>
        /// Multiplies every element in place.
        /// </summary>
        public void Scale(double value)
        {
            for (int i = 0; i < this.rowCount; i++)
            {
                for (int j = 0; j < this.columnCount; j++)
                {
                    this.values[i, j] *= value;
                }
            }
        }

        /// <summary>
        /// Builds a columnCount by rowCount matrix whose element (i, j) is this matrix's (j, i).
        /// </summary>
        public IGDoubleMatrix Transpose()
        {
            IGDoubleMatrix matrix = new IGDoubleMatrix(this.columnCount, this.rowCount);
            for (int i = 0; i < this.columnCount; i++)
            {
                for (int j = 0; j < this.rowCount; j++)
                {
                    matrix.SetElem(i, j, this.GetElem(j, i));
                }
            }
            return matrix;
        }

        /// <summary>
        /// Left pseudo-inverse (AᵀA)⁻¹Aᵀ: a rows by columns matrix yields a columns by rows result,
        /// and AᵀA must pass Inverse, whose pivots must all be nonzero.
        /// </summary>
        public IGDoubleMatrix PseudoInverse()
        {
            IGDoubleMatrix matrix = this.Transpose();
            return ((matrix * this).Inverse() * matrix);
        }

        public void SetElem(int row, int column, double value)
        {
            this.values[row, column] = value;
        }
    }
}
