/*
 * Maps PDF points to page coordinates with 3x3 row-vector matrices laid out as [a b 0; c d 0; h v
 * 1], so (x, y) becomes (a·x + c·y + h, b·x + d·y + v). The constructor stores a local matrix and
 * builds a page matrix from the crop box and rotation. It then premultiplies that page matrix by
 * the given matrices. Transform applies the local matrix first and the page matrix second. The
 * static helpers use the same layout for callers that combine matrices themselves.
 */
namespace A
{
    using ImageGear.Core;
    using ImageGear.Formats.PDF;
    using System;
    using System.Drawing.Drawing2D;

    internal class PageTransform
    {
        /// <summary>
        /// Never null after construction; identity when no local matrix is given.
        /// </summary>
        private double[,] localMatrix;
        /// <summary>
        /// Null only when page is null and the matrices array is empty.
        /// </summary>
        public double[,] PageMatrix;
        private ImGearPDFPage page;

        public PageTransform(ImGearPDFPage page, ImGearPDFFixedMatrix[] matrices, ImGearPDFFixedMatrix local)
        {
            this.localMatrix = ToMatrix(local);
            if (this.localMatrix == null)
            {
                this.localMatrix = this.Identity();
            }
            this.page = page;
            if (this.page != null)
            {
                this.BuildPageMatrix();
            }
            // PageMatrix is null when page is null; ApplyMatrices then starts from identity.
            this.ApplyMatrices(matrices);
        }

        public ImGearDoublePoint Transform(ImGearPDFFixedPoint point, bool ignoreLocal = false)
        {
            ImGearDoublePoint point1 = new ImGearDoublePoint(ImGearPDF.FixedToDouble(point.H), ImGearPDF.FixedToDouble(point.V));
            return this.Transform(point1, ignoreLocal);
        }

        /// <summary>
        /// ignoreLocal skips the local matrix. BuildPageMatrix uses this to place the crop corners
        /// with only the page matrix built so far.
        /// </summary>
        public ImGearDoublePoint Transform(ImGearDoublePoint point, bool ignoreLocal = false)
        {
            double[,] a;
            ImGearDoublePoint ptDst = point;
            if (!ignoreLocal)
            {
                a = this.localMatrix;
            }
            else
            {
                a = this.Identity();
            }
            ImGearDoublePoint point2 = this.Apply(ptDst, a);
            return this.Apply(point2, this.PageMatrix);
        }

        private void ApplyMatrices(ImGearPDFFixedMatrix[] matrices)
        {
            // Walking backward and premultiplying yields matrices[0]·…·matrices[n-1]·PageMatrix.
            // With row vectors, matrices[0] acts first and the page matrix last. The array itself
            // must not be null.
            for (int i = matrices.Length - 1; i >= 0; i--)
            {
                double[,] b = ToMatrix(matrices[i]);
                this.PageMatrix = this.Multiply(b, this.PageMatrix ?? this.Identity());
            }
        }

        private double[,] Identity()
        {
            return new double[,] { { 1.0, 0.0, 0.0 }, { 0.0, 1.0, 0.0 }, { 0.0, 0.0, 1.0 } };
        }

        /// <summary>
        /// Appends a translation: the result maps points through matrix first and then shifts them
        /// by (x, y).
        /// </summary>
        private double[,] Translate(double[,] matrix, double x, double y)
        {
            double[,] numArray = this.Identity();
            numArray[2, 0] = x;
            numArray[2, 1] = y;
            return this.Multiply(matrix, numArray);
        }

        /// <summary>
        /// Appends a scale in the same way as Translate: matrix first, then scaling by (x, y).
        /// </summary>
        private double[,] Scale(double[,] matrix, double x, double y)
        {
            double[,] numArray = this.Identity();
            numArray[0, 0] = x;
            numArray[1, 1] = y;
            return this.Multiply(matrix, numArray);
        }

        /// <summary>
        /// Appends a rotation; numArray and numArray2 are the same array. 90 maps (x, y) to (-y,
        /// x), 270 to (y, -x) and 180 to (-x, -y). 0 and any other value append identity.
        /// </summary>
        private double[,] Rotate(double[,] matrix, ImGearRotationValues rotation)
        {
            double[,] numArray;
            double[,] numArray2 = this.Identity();
            switch (rotation)
            {
                case ImGearRotationValues.VALUE_180:
                    numArray = numArray2;
                    numArray[0, 0] = numArray[1, 1] = -1.0;
                    break;

                case ImGearRotationValues.VALUE_270:
                    numArray = numArray2;
                    numArray[0, 0] = numArray[1, 1] = 0.0;
                    numArray2[0, 1] = -1.0;
                    numArray2[1, 0] = 1.0;
                    break;

                case ImGearRotationValues.VALUE_90:
                    numArray = numArray2;
                    numArray[0, 0] = numArray[1, 1] = 0.0;
                    numArray2[0, 1] = 1.0;
                    numArray2[1, 0] = -1.0;
                    break;

                case ImGearRotationValues.VALUE_0:
                    break;

                default:
                    break;
            }
            return this.Multiply(matrix, numArray2);
        }

        /// <summary>
        /// Plain row-by-column product, left·right.
        /// </summary>
        private double[,] Multiply(double[,] left, double[,] right)
        {
            double[,] matrix = left;
            double[,] numArray2 = right;
            double[,] numArray3 = new double[3, 3];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    numArray3[i, j] = 0.0;
                    for (int k = 0; k < 3; k++)
                    {
                        numArray3[i, j] += matrix[i, k] * numArray2[k, j];
                    }
                }
            }
            return numArray3;
        }

        /// <summary>
        /// Returns null for a null matrix so the constructor can fall back to identity. The fixed
        /// values are converted to double.
        /// </summary>
        public static double[,] ToMatrix(ImGearPDFFixedMatrix matrix)
        {
            if (matrix == null)
            {
                return null;
            }
            return new double[,] { { ImGearPDF.FixedToDouble(matrix.A), ImGearPDF.FixedToDouble(matrix.B), 0.0 }, { ImGearPDF.FixedToDouble(matrix.C), ImGearPDF.FixedToDouble(matrix.D), 0.0 }, { ImGearPDF.FixedToDouble(matrix.H), ImGearPDF.FixedToDouble(matrix.V), 1.0 } };
        }

        /// <summary>
        /// For crop box Left 0, Bottom 0, Right 612, Top 792 with rotation 0, y goes to 792-y. The
        /// corner (0,792) lands at (0,0) and (612,0) at (612,792), so the top-left is the origin
        /// and y grows downward. A negative Bottom enlarges the shift by its size.
        /// </summary>
        private void BuildPageMatrix()
        {
            double num = Math.Abs((double) this.page.CropRectangle.Top);
            if (this.page.CropRectangle.Bottom < 0)
            {
                num -= this.page.CropRectangle.Bottom;
            }
            this.PageMatrix = this.Identity();
            this.PageMatrix = this.Translate(this.PageMatrix, 0.0, -num);
            this.PageMatrix = this.Scale(this.PageMatrix, 1.0, -1.0);
            this.PageMatrix = this.Translate(this.PageMatrix, -(double) this.page.CropRectangle.Left, 0.0);
            this.PageMatrix = this.Rotate(this.PageMatrix, this.page.Rotation);
            // Two opposite crop corners are pushed through the matrix built so far. Shifting by
            // their smallest x and y puts the box's minimum corner at the origin, which undoes the
            // negative coordinates a rotation produces.
            ImGearPDFFixedPoint point1 = new ImGearPDFFixedPoint(ImGearPDF.IntToFixed(this.page.CropRectangle.Left), ImGearPDF.IntToFixed(this.page.CropRectangle.Top));
            ImGearPDFFixedPoint point2 = new ImGearPDFFixedPoint(ImGearPDF.IntToFixed(this.page.CropRectangle.Right), ImGearPDF.IntToFixed(this.page.CropRectangle.Bottom));
            ImGearDoublePoint point3 = this.Transform(point1, true);
            ImGearDoublePoint point4 = this.Transform(point2, true);
            double x = Math.Min(point3.X, point4.X);
            double y = Math.Min(point3.Y, point4.Y);
            this.PageMatrix = this.Translate(this.PageMatrix, -x, -y);
        }

        private ImGearDoublePoint Apply(ImGearDoublePoint point, double[,] matrix)
        {
            return new ImGearDoublePoint { X = (((matrix[0, 0] * point.X) + (matrix[1, 0] * point.Y)) + matrix[2, 0]), Y = (((matrix[0, 1] * point.X) + (matrix[1, 1] * point.Y)) + matrix[2, 1]) };
        }

        /// <summary>
        /// MultiplyMatrices(left, right) applies right first and left second. So append false
        /// scales after matrix and append true scales before it. With matrix a shift of (10,0) and
        /// x=2, (1,0) becomes (22,0) when append is false and (12,0) when it is true.
        /// </summary>
        public static double[,] ScaleMatrix(double[,] matrix, double x, double y, bool append)
        {
            double[,] matrix2 = new double[,] { { x, 0.0, 0.0 }, { 0.0, y, 0.0 }, { 0.0, 0.0, 1.0 } };
            if (!append)
            {
                return MultiplyMatrices(matrix2, matrix);
            }
            return MultiplyMatrices(matrix, matrix2);
        }

        /// <summary>
        /// Follows the same order as ScaleMatrix: append false shifts after matrix, and append true
        /// shifts before it.
        /// </summary>
        public static double[,] TranslateMatrix(double[,] matrix, double x, double y, bool append)
        {
            double[,] matrix2 = new double[,] { { 1.0, 0.0, 0.0 }, { 0.0, 1.0, 0.0 }, { x, y, 1.0 } };
            if (!append)
            {
                return MultiplyMatrices(matrix2, matrix);
            }
            return MultiplyMatrices(matrix, matrix2);
        }

        public static ImGearDoublePoint TransformPoint(double[,] matrix, ImGearDoublePoint point)
        {
            return new ImGearDoublePoint { X = (((matrix[0, 0] * point.X) + (matrix[1, 0] * point.Y)) + matrix[2, 0]), Y = (((matrix[0, 1] * point.X) + (matrix[1, 1] * point.Y)) + matrix[2, 1]) };
        }

        /// <summary>
        /// x is held in a temporary because computing y still needs the original x.
        /// </summary>
        public static void TransformPoint(double[,] matrix, ref double x, ref double y)
        {
            double num = ((matrix[0, 0] * x) + (matrix[1, 0] * y)) + matrix[2, 0];
            y = ((matrix[0, 1] * x) + (matrix[1, 1] * y)) + matrix[2, 1];
            x = num;
        }

        /// <summary>
        /// Computes right·left in ordinary notation, so with row vectors a point passes through
        /// right and then left.
        /// </summary>
        public static double[,] MultiplyMatrices(double[,] left, double[,] right)
        {
            double[,] numArray = new double[3, 3];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    numArray[j, i] = ((left[0, i] * right[j, 0]) + (left[1, i] * right[j, 1])) + (left[2, i] * right[j, 2]);
                }
            }
            return numArray;
        }

        /// <summary>
        /// Goes through System.Drawing's Matrix, so values are narrowed to float. Returns null for
        /// a singular matrix; otherwise the third column is rebuilt as (0, 0, 1).
        /// </summary>
        public static double[,] Invert(double[,] source)
        {
            Matrix matrix = new Matrix((float) source[0, 0], (float) source[0, 1], (float) source[1, 0], (float) source[1, 1], (float) source[2, 0], (float) source[2, 1]);
            double[,] numArray = new double[3, 3];
            if (matrix.IsInvertible)
            {
                matrix.Invert();
                numArray[0, 0] = matrix.Elements[0];
                numArray[0, 1] = matrix.Elements[1];
                numArray[1, 0] = matrix.Elements[2];
                numArray[1, 1] = matrix.Elements[3];
                numArray[2, 0] = matrix.Elements[4];
                numArray[2, 1] = matrix.Elements[5];
                numArray[2, 2] = 1.0;
                return numArray;
            }
            return null;
        }

        /// <summary>
        /// Without a page matrix, returns a new copy of the local matrix. Otherwise the local
        /// matrix acts first and the page matrix second, the same order Transform uses.
        /// </summary>
        public double[,] GetCombinedMatrix()
        {
            double[,] numArray = null;
            if (this.PageMatrix == null)
            {
                numArray = new double[3, 3];
                Array.Copy(this.localMatrix, 0, numArray, 0, 9);
                return numArray;
            }
            return MultiplyMatrices(this.PageMatrix, this.localMatrix);
        }
    }
}
