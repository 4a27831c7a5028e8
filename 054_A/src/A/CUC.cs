/*
 * Writes a flat ImGear path array, where each element-type code is followed by its coordinates, as
 * path-operator text in F. H walks the array, passes every coordinate through transformer.D, and
 * keeps currentPoint and subpathStart in step with the elements. Move-to and curve-to-y points are
 * written absolute, while line-to, curve-to and curve-to-v points are written as offsets from the
 * origin argument, the current point. R appends a closed four-corner outline to the same builder.
 */
using System.Globalization;
using System.Text;
using ImageGear.Core;
using ImageGear.Formats.PDF;


namespace A
{
    internal class CUC
    {
        private const string MoveToOperator = " m ";
        private const string CurveToYOperator = " y ";
        private const string LineToOperator = " l ";
        private const string Separator = " ";
        private const string ClosePathOperator = "h";
        private const string RectangleOperator = "re";

        /// <summary>
        /// Read sequentially through position; element codes are stored as floats and cast to the
        /// element enum.
        /// </summary>
        private float[] pathData;
        private int position;
        /// <summary>
        /// Scratch buffer: ReadPoints fills up to three entries and ReadRectangle all four.
        /// </summary>
        private ImGearDoublePoint[] points = new ImGearDoublePoint[4];
        private ImGearDoublePoint currentPoint;
        private ImGearDoublePoint subpathStart;
        internal StringBuilder F;
        private XTC transformer;

        public CUC(float[] pathData, XTC transformer) {
            this.pathData = pathData;
            this.transformer = transformer;
            F = new StringBuilder(1024);
        }

        public string H(bool unused) {
            currentPoint.X = 0;
            currentPoint.Y = 0;

            var previous = ImGearPDEPathElementType.CLOSE_PATH;

            do {
                var element = (ImGearPDEPathElementType)(int)pathData[position++];

                switch (element) {
                    case ImGearPDEPathElementType.CLOSE_PATH:
                        F.Append(ClosePathOperator);
                        currentPoint = subpathStart;
                        break;
                    case ImGearPDEPathElementType.CURVE_TO:
                        // Consecutive elements of the same kind form one run. A separator is
                        // written only when the kind changes, and no operator is written for
                        // curve-to, curve-to-v or line-to.
                        if (previous != ImGearPDEPathElementType.CURVE_TO)
                            F.Append(Separator);

                        ReadAndAppendRelative(3, currentPoint);
                        break;
                    case ImGearPDEPathElementType.CURVE_TO_V:
                        if (previous != ImGearPDEPathElementType.CURVE_TO_V)
                            F.Append(Separator);

                        // For this form the current point serves as the first point, so a zero
                        // offset (0.00 0.00) is written before the two read points.
                        AppendOffset(currentPoint, currentPoint);
                        ReadAndAppendRelative(2, currentPoint);
                        break;
                    case ImGearPDEPathElementType.CURVE_TO_Y:
                        F.Append(CurveToYOperator);
                        ReadAndAppendAbsolute(2);
                        // The last read point, now currentPoint, is written again after the two
                        // absolute points.
                        AppendPoint(currentPoint);
                        break;
                    case ImGearPDEPathElementType.LINE_TO:
                        if (previous != ImGearPDEPathElementType.LINE_TO)
                            F.Append(Separator);

                        ReadAndAppendRelative(1, currentPoint);
                        break;
                    case ImGearPDEPathElementType.MOVE_TO:
                        F.Append(MoveToOperator);
                        ReadAndAppendAbsolute(1);
                        // Remembered so that a later close-path resets currentPoint to this start.
                        subpathStart = currentPoint;
                        break;
                    case ImGearPDEPathElementType.RECT:
                        // A rectangle is written as a move-to its first corner, a line-to operator
                        // followed by the other three corners, then re. It becomes its own subpath
                        // starting at the first corner.
                        ReadRectangle();

                        subpathStart = points[0];

                        F.Append(MoveToOperator);
                        AppendPoint(points[0]);
                        F.Append(LineToOperator);
                        AppendPoint(points[1]);
                        AppendPoint(points[2]);
                        AppendPoint(points[3]);
                        F.Append(RectangleOperator);

                        currentPoint = points[0];
                        break;
                }

                previous = element;
            } while (position < pathData.GetLength(0));

            return F.ToString();
        }

        private void ReadAndAppendRelative(int count, ImGearDoublePoint origin) {
            ReadPoints(count);
            AppendRelativePoints(count, origin);
        }

        private void ReadAndAppendAbsolute(int count) {
            ReadPoints(count);
            AppendAbsolutePoints(count);
        }

        private void ReadPoints(int count) {
            ImGearDoublePoint dp = new ImGearDoublePoint();

            for (int i = 0; i < count; i++) {
                dp.X = pathData[position++];
                dp.Y = pathData[position++];

                points[i] = transformer.D(dp, false);
            }

            // currentPoint becomes the last point read, for example the end point of a three-point
            // curve.
            currentPoint = points[count - 1];
        }

        private void ReadRectangle() {
            // The operands are x, y, width and height: 10, 20, 5, 8 give corners (10, 20), (15,
            // 20), (15, 28), (10, 28) before transformation.
            double x = pathData[position++], y = pathData[position++], wx = pathData[position++], hy = pathData[position++];
            double xx = x + wx;
            double yy = y + hy;

            points[0] = transformer.D(new ImGearDoublePoint(x, y), false);
            points[1] = transformer.D(new ImGearDoublePoint(xx, y), false); // Add x to wx
            points[2] = transformer.D(new ImGearDoublePoint(xx, yy), false); // Add y to hy
            points[3] = transformer.D(new ImGearDoublePoint(x, yy), false);
        }

        private void AppendRelativePoints(int count, ImGearDoublePoint origin) {
            for (int i = 0; i < count; i++) {
                AppendOffset(points[i], origin);
            }
        }

        private void AppendAbsolutePoints(int count) {
            for (int i = 0; i < count; i++) {
                AppendPoint(points[i]);
            }
        }

        private void AppendPoint(ImGearDoublePoint point) {
            AppendNumber(point.X);
            AppendNumber(point.Y);
        }

        private void AppendNumber(double value) {
            // Two decimals with invariant culture plus a trailing separator, so 3.14159 becomes
            // "3.14 " whatever the thread culture.
            F.AppendFormat(value.ToString("0.00", CultureInfo.InvariantCulture));
            F.Append(Separator);
        }

        private void AppendOffset(ImGearDoublePoint point, ImGearDoublePoint origin) {
            AppendNumber(point.X - origin.X);
            AppendNumber(point.Y - origin.Y);
        }

        /// <summary>
        /// Draws a closed outline in the order A, B, D, C, A. With A and B as the top corners and
        /// C, D as the bottom-left and bottom-right, the path goes around without crossing.
        /// </summary>
        internal void R(ImGearDoublePoint A, ImGearDoublePoint B, ImGearDoublePoint C, ImGearDoublePoint D) {
            F.Append(MoveToOperator);
            AppendPoint(A);
            F.Append(LineToOperator);
            AppendPoint(B);
            F.Append(LineToOperator);
            AppendPoint(D);
            F.Append(LineToOperator);
            AppendPoint(C);
            F.Append(LineToOperator);
            AppendPoint(A);
            F.Append(ClosePathOperator);
        }
    }
}
