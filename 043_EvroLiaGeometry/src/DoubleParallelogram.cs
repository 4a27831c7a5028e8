/*
 * Represents a parallelogram as an origin and two further corners. The edges E1 and E2 run from
 * the origin to those corners, and the fourth corner is derived as P0 + E1 + E2. The constructor
 * rejects any corner triple whose % product of the edges is not positive beyond the tolerance, and
 * because the corners are readonly that check holds for the object's life. Bounds, containment,
 * coordinate transforms, splitting and direction are computed on demand from the three stored
 * corners. Relative position is found in two steps: containment flags for each corner are filled
 * into a PositionInformation, then a fixed ladder of tests turns them into a RelativePosition,
 * with rectangles and integer shapes converted to this type first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using EvroLia.Messaging;

namespace EvroLia.Geometry
{
    /// <summary>
    /// Stores no derived state. Every edge, fourth corner and bounding value is recomputed on each
    /// access, so repeated property reads repeat the work.
    /// </summary>
    public class DoubleParallelogram
        : IGeometry<double,DoubleVector2D>
    {
        /// <summary>
        /// _p0 is the origin. E1 and E2 are measured from it, and it fills the TopLeft slot
        /// whenever corners are recorded in position information.
        /// </summary>
        private readonly DoubleVector2D _p0;
        /// <summary>
        /// _p1 equals P0 + E1 and fills the TopRight slot in position information.
        /// </summary>
        private readonly DoubleVector2D _p1;
        /// <summary>
        /// _p2 equals P0 + E2 and fills the BottomLeft slot; the derived P3 fills BottomRight.
        /// </summary>
        private readonly DoubleVector2D _p2;

        public DoubleParallelogram(DoubleVector2D p0, DoubleVector2D p1, DoubleVector2D p2)
        {
            _p0 = p0;
            _p1 = p1;
            _p2 = p2;
            DoubleVector2D u = p1 - p0;
            DoubleVector2D v = p2 - p0;
            // The % product of the two edges is the same value GetArea returns. It must be
            // positive beyond the tolerance. Collinear or repeated points, or any other result at
            // or below zero, throw OrientationMismatch before the instance can be used.
            if (Constants.IsLessEqualWithTolerance(u % v, 0))
                throw new Hint(HintType.OrientationMismatch);
        }

        /// <summary>
        /// Reads the six numbers in pairs as P0, P1 and P2 and chains to the vector constructor, so
        /// the same orientation check runs.
        /// </summary>
        public DoubleParallelogram(double p0_x, double p0_y, double p1_x, double p1_y, double p2_x, double p2_y)
            : this(new DoubleVector2D(p0_x, p0_y), new DoubleVector2D(p1_x, p1_y), new DoubleVector2D(p2_x, p2_y))
        {
        }

        /// <summary>
        /// Copies the three corners of another instance and runs the orientation check again.
        /// </summary>
        public DoubleParallelogram(DoubleParallelogram other)
            : this(other._p0, other._p1, other._p2)
        {
        }

        public void FromString(string xmlValue)
        {
            // Parsing is not supported: every call throws NotImplementedException.
            throw new NotImplementedException("DoubleParallelogram.FromString");
        }

        /// <summary>
        /// Each bounding property builds a fresh surrounding rectangle over all four corners and
        /// reads one side from it. Top is the smallest y and Bottom the largest, in the order
        /// GetSurroundingRectangle passes them.
        /// </summary>
        public double Left
        {
            get
            {
                return GetSurroundingRectangle().Left;
            }
        }

        public double Right
        {
            get
            {
                return GetSurroundingRectangle().Right;
            }
        }

        public double Top
        {
            get
            {
                return GetSurroundingRectangle().Top;
            }
        }

        public double Bottom
        {
            get
            {
                return GetSurroundingRectangle().Bottom;
            }
        }

        /// <summary>
        /// These are corners of the bounding box, not of the parallelogram. For a tilted shape they
        /// can differ from P0 to P3.
        /// </summary>
        public DoubleVector2D TopLeft
        {
            get
            {
                return GetSurroundingRectangle().TopLeft;
            }
        }

        public DoubleVector2D TopRight
        {
            get
            {
                return GetSurroundingRectangle().TopRight;
            }
        }

        public DoubleVector2D BottomLeft
        {
            get
            {
                return GetSurroundingRectangle().BottomLeft;
            }
        }

        public DoubleVector2D BottomRight
        {
            get
            {
                return GetSurroundingRectangle().BottomRight;
            }
        }

        public DoubleVector2D Center
        {
            get
            {
                // Takes the midpoint of the P1–P2 diagonal, which for a parallelogram is also the
                // midpoint of P0–P3. Example: P1=(4,0) and P2=(0,2) give a center of (2,1).
                double x_value = ((double)(P1.X + P2.X)) / 2;
                double y_value = ((double)(P1.Y + P2.Y)) / 2;
                return new DoubleVector2D(x_value, y_value);
            }
        }

        public DoubleVector2D P0
        {
            get
            {
                return _p0;
            }
        }

        /// <summary>
        /// Origin returns the same stored corner as P0.
        /// </summary>
        public DoubleVector2D Origin
        {
            get
            {
                return _p0;
            }
        }

        public DoubleVector2D P1
        {
            get
            {
                return _p1;
            }
        }

        public DoubleVector2D P2
        {
            get
            {
                return _p2;
            }
        }

        public DoubleVector2D P3
        {
            get
            {
                // The fourth corner is never stored. With P0=(0,0), E1=(4,0) and E2=(0,2) it comes
                // out as (4,2).
                return _p0 + E1 + E2;
            }
        }
        /// <summary>
        /// E1 and E2 are differences of the stored corners and are recomputed on every read.
        /// </summary>
        public DoubleVector2D E1
        {
            get
            {
                return _p1 - _p0;
            }
        }
        public DoubleVector2D E2
        {
            get
            {
                return _p2 - _p0;
            }
        }

        public int NumberOfCorners
        {
            get
            {
                return 4;
            }
        }

        public double GetArea()
        {
            // Returns the % product the constructor checked, so for any constructed instance it is
            // positive beyond the tolerance.
            return (E1 % E2);
        }

        public double GetWidth()
        {
            // Width is the length of E1 and height the length of E2, whatever their direction. For
            // a tilted shape both differ from the extents of the bounding box.
            return E1.Norm();
        }

        public double GetHeight()
        {
            return E2.Norm();
        }

        public bool IsParallelAndEquallyOrientedTo(DoubleParallelogram other)
        {
            bool result = false;
            // Each edge pair must be parallel and have a positive * product beyond the tolerance,
            // and all four tests must pass. Only the edges are compared, so shapes at different
            // places can still return true.
            if (
                DoubleVector2D.AreParallel(E1, other.E1)
                && Constants.IsGreaterWithTolerance(E1 * other.E1, 0)
                &&
                DoubleVector2D.AreParallel(E2, other.E2)
                && Constants.IsGreaterWithTolerance(E2 * other.E2, 0)
                )
                result = true;

            return result;
        }

        /**
	     * A parallelogram is rectangle if the edges are defined by two orthogonal vectors.
	     */
        public bool IsRectangle()
        {
            // Applies the tolerance-aware perpendicular test to the two edges only. Position and
            // edge lengths do not affect the answer.
            return (DoubleVector2D.ArePerpendicular(E1, E2));
        }

        /**
	     * A parallelogram is axial if the edges are defined by two vectors either parallel to the x-axis or 
	     * to the y-axis. The orientation in the true case. Otherwise the function returns false and orientation is undefined.
	     */
        public bool IsParaxial(out Orientation o)
        {
            // o starts as Unknown and is replaced on every return path.
            bool result = false;
            o = Orientation.Unknown;

            // There are two accepted layouts: E1 horizontal with E2 vertical, or E1 vertical with
            // E2 horizontal. Example: E1=(4,0) and E2=(0,2) match the first layout with both
            // components positive, giving Orientation_0.
            if (Constants.IsEqualWithTolerance(E1.Y, 0))
                if (Constants.IsEqualWithTolerance(E2.X, 0))
                {
                    result = true;
                    // Once the edges are axis-aligned, only the two sign pairings tested here are
                    // accepted. Any other pairing throws OrientationMismatch instead of returning
                    // false, which callers must be ready for.
                    if (Constants.IsGreaterWithTolerance(E1.X, 0) && Constants.IsGreaterWithTolerance(E2.Y, 0))
                        o = Orientation.Orientation_0;
                    else if (Constants.IsLessWithTolerance(E1.X, 0) && Constants.IsLessWithTolerance(E2.Y, 0))
                        o = Orientation.Orientation_180;
                    else throw new Hint(HintType.OrientationMismatch);
                }
            // This is not an else. It also matches when all four edge components are near zero,
            // and in that case it overwrites the o set above.
            if (Constants.IsEqualWithTolerance(E1.X, 0))
                if (Constants.IsEqualWithTolerance(E2.Y, 0))
                {
                    result = true;
                    // Orientation_90 needs E1 pointing to +y and E2 to −x. Orientation_270 needs
                    // the reverse signs.
                    if (Constants.IsGreaterWithTolerance(E1.Y, 0) && Constants.IsLessWithTolerance(E2.X, 0))
                        o = Orientation.Orientation_90;
                    else if (Constants.IsLessWithTolerance(E1.Y, 0) && Constants.IsGreaterWithTolerance(E2.X, 0))
                        o = Orientation.Orientation_270;
                    else throw new Hint(HintType.OrientationMismatch);
                }

            // Whenever neither layout matched, NonParaxial replaces Unknown, so a false return
            // always carries NonParaxial.
            if (!result)
                o = Orientation.NonParaxial;
            return result;
        }

        /**
	     * Get the smallest para-axial rectangle surrounding this parallelogram.
	     */
        public DoubleParaxialRectangle GetSurroundingRectangle()
        {
            // Starts from P0 and widens the bounds with P1, P2 and the derived P3. The else-if is
            // sound because a value below the current minimum cannot also exceed the current
            // maximum. A value within tolerance of a current bound does not replace it, so the box
            // can be up to one tolerance smaller than the exact extremes.
            double minX, maxX;
            minX = maxX = P0.X;
            double minY, maxY;
            minY = maxY = P0.Y;

            if (Constants.IsLessWithTolerance(_p1.X, minX)) minX = _p1.X;
            else if (Constants.IsGreaterWithTolerance(_p1.X, maxX)) maxX = _p1.X;
            if (Constants.IsLessWithTolerance(_p1.Y, minY)) minY = _p1.Y;
            else if (Constants.IsGreaterWithTolerance(_p1.Y, maxY)) maxY = _p1.Y;
            if (Constants.IsLessWithTolerance(_p2.X, minX)) minX = _p2.X;
            else if (Constants.IsGreaterWithTolerance(_p2.X, maxX)) maxX = _p2.X;
            if (Constants.IsLessWithTolerance(_p2.Y, minY)) minY = _p2.Y;
            else if (Constants.IsGreaterWithTolerance(_p2.Y, maxY)) maxY = _p2.Y;
            // P3 is recomputed for each of its four uses in these two lines.
            if (Constants.IsLessWithTolerance(P3.X, minX)) minX = P3.X;
            else if (Constants.IsGreaterWithTolerance(P3.X, maxX)) maxX = P3.X;
            if (Constants.IsLessWithTolerance(P3.Y, minY)) minY = P3.Y;
            else if (Constants.IsGreaterWithTolerance(P3.Y, maxY)) maxY = P3.Y;

            // Arguments go in the order left, right, top, bottom. The rectangle constructor throws
            // when width or height is within tolerance of zero, so a parallelogram that is very
            // thin in x or y can fail here even after passing its own constructor.
            return new DoubleParaxialRectangle(minX, maxX, minY, maxY);
        }

        /**
         * Rectify this parallelogram without moving the origin by changing the lengths of the defining vectors.
         */
        public DoubleParallelogram Rectify()
        {
            // orthogonal if scalar product = 0
            double areaSquared = DoubleVector2D.ScalarMultiply(E1, E2);
            // A scalar product within tolerance of zero means the edges already meet at a right
            // angle. In that case the same instance is returned, not a copy.
            if (Constants.IsEqualWithTolerance(areaSquared, 0)) return this;
            // lengths
            double l1 = E1.Norm();
            double l2 = E2.Norm();
            // sinA is the scalar product divided by both edge lengths, so it lies between −1 and
            // 1. Its sign tells whether the edges meet at an acute (positive) or obtuse angle, and
            // it is made positive before use.
            double sinA = areaSquared / (l1 * l2);
            // check for obtuse.
            bool acute = Constants.IsGreaterWithTolerance(sinA, 0);
            if (!acute) sinA = -sinA;

            // In the obtuse case P1 and P2 stay fixed, and a new origin is placed on the line of
            // E2 so both new edges become perpendicular. Example: P0=(0,0), E1=(4,0) and E2=(−1,2)
            // give a factor of 0.8 and a new origin of (0.8,−1.6). The new edges are (3.2,1.6) and
            // (−1.8,3.6), whose scalar product is 0.
            if (!acute)
            {
                // new first vector
                double l1_prime = sinA * l1;
                double x1 = P0.X - ((l1_prime / l2) * E2.X);
                double y1 = P0.Y - ((l1_prime / l2) * E2.Y);
                // new vectors.
                return new DoubleParallelogram(new DoubleVector2D(x1, y1), P1, P2);
            }
            else
            {
                // new second vector
                double l2_prime = sinA * l1;
                // In the acute case P0 stays fixed. The new second corner is P1 moved back along
                // E2, and the new third corner is P2 moved forward along E2. Example: P0=(0,0),
                // E1=(4,0) and E2=(1,2) give a factor of 0.8 and corners (3.2,−1.6) and (1.8,3.6),
                // whose edges have a scalar product of 0.
                double p2x1 = P1.X - ((l2_prime / l2) * E2.X);
                double p2y1 = P1.Y - ((l2_prime / l2) * E2.Y);
                DoubleVector2D p2 = new DoubleVector2D(p2x1, p2y1);

                double p1x1 = P2.X + ((l2_prime / l2) * E2.X);
                double p1y1 = P2.Y + ((l2_prime / l2) * E2.Y);
                DoubleVector2D p1 = new DoubleVector2D(p1x1, p1y1);
                // Both branches build a new instance through the constructor, so the orientation
                // check runs on the result and this instance is left unchanged.
                return new DoubleParallelogram(P0, p2, p1);
            }
        }

        /// <summary>
        /// Returns true only for points strictly inside. A point on an edge returns false with
        /// boundary set to true, and a point outside returns false with boundary false.
        /// </summary>
        public bool Encloses(DoubleVector2D P, out bool boundary)
        {
            bool encloses = false;
            bool possibilityToEncolose = true;

            boundary = false;

            double W1Sign = 0;
            double W2Sign = 0;
            double H1Sign = 0;
            double H2Sign = 0;

            // For each pair of opposite edge lines, the product of the two distance values is at
            // or below zero when P lies between the lines or on one of them.
            W1Sign = P.GetRelativeDistanceFromLine(_p0, E1);
            W2Sign = P.GetRelativeDistanceFromLine(_p2, E1);
            if (Constants.IsLessEqualWithTolerance(W1Sign * W2Sign, 0))
            {
                // The second pair of lines is measured only when the first pair passes. Otherwise
                // H1Sign and H2Sign stay 0 and are never read, because possibilityToEncolose stays
                // true.
                H1Sign = P.GetRelativeDistanceFromLine(_p0, E2);
                H2Sign = P.GetRelativeDistanceFromLine(_p1, E2);
                if (Constants.IsLessEqualWithTolerance(H1Sign * H2Sign, 0))
                {
                    // A false value here marks P as lying between both pairs of lines, that is,
                    // inside or on the boundary.
                    possibilityToEncolose = false;
                }
            }

            if (!possibilityToEncolose)
            {
                // A distance within tolerance of zero on any of the four lines puts P on an edge,
                // and that takes precedence over interior.
                if (Constants.IsEqualWithTolerance(W1Sign, 0) || Constants.IsEqualWithTolerance(W2Sign, 0) || Constants.IsEqualWithTolerance(H1Sign, 0) || Constants.IsEqualWithTolerance(H2Sign, 0))
                {
                    // possible boundary
                    boundary = true;
                }
                else
                {
                    // encloses
                    encloses = true;
                }
            }

            return encloses;
        }

        /// <summary>
        /// The rectangle overloads convert the argument with the implicit operator below, which
        /// places Left,Top at P0, and then reuse the parallelogram comparison.
        /// </summary>
        public RelativePosition GetRelativePosition(DoubleParaxialRectangle other, out PositionInformation info)
        {
            DoubleParallelogram otherPara = (DoubleParallelogram)other;
            return GetRelativePosition(otherPara, out info);
        }
        public RelativePosition GetRelativePosition(IntParaxialRectangle other, out PositionInformation info)
        {
            // An integer rectangle is converted in two steps, first to DoubleParaxialRectangle and
            // then to this type.
            DoubleParallelogram otherPara = (DoubleParallelogram)(DoubleParaxialRectangle)other;
            return GetRelativePosition(otherPara, out info);
        }

        public RelativePosition GetRelativePosition(DoubleParallelogram other, out PositionInformation info)
        {
            RelativePosition relPos = RelativePosition.Unknown;

            // A fresh PositionInformation is needed on each call because UpdatePositionInfo only
            // ever sets the enclose flags to true, never back to false.
            info = new PositionInformation(4, 4);

            // The order matters: EvaluatePositionInfo reads the flags filled in here. Encloses
            // reports only strict interior, so a corner lying on the other shape's edge shows up
            // only in the boundary arrays. That is why the later tests in the ladder combine both
            // kinds of flag.
            UpdatePositionInfo(other, info);
            EvaluatePositionInfo(other, info, ref relPos);

            return relPos;
        }

        public RelativePosition GetRelativePosition(IntParallelogram other, out PositionInformation info)
        {
            // An integer parallelogram is converted to this type before the comparison.
            DoubleParallelogram otherPara = (DoubleParallelogram)other;
            return GetRelativePosition(otherPara, out info);
        }

        /**
         * Get the coordinates of the input point in the coordinate system defined by the two vectors constituting this parallelogram.
         * @param inputPoint the point in the global reference system.
         * @return the point in the local reference system.
         */
        public DoubleVector2D GetCoordinatesInLocalReferenceSystem(DoubleVector2D inputPoint)
        {
            // Both edges are scaled to unit length before the transform is built, and the point is
            // shifted so that P0 becomes the local origin.
            double l1 = this.E1.Norm();
            double l2 = this.E2.Norm();
            DoubleVector2D e1_norm = new DoubleVector2D(this.E1.X / l1, this.E1.Y / l1);
            DoubleVector2D e2_norm = new DoubleVector2D(this.E2.X / l2, this.E2.Y / l2);
            DoubleMatrix2D hostToOther = DoubleMatrix2D.CoordinateTransform(e1_norm, e2_norm);
            return hostToOther * (inputPoint - this.P0);
        }

        /**
         * Get the coordinates of the input point from the coordinate system defined by the two vectors constituting this parallelogram.
         * @param inputPoint the point in the local reference system.
         * @return the point in the global reference system.
         */
        public DoubleVector2D GetCoordinatesInGlobalReferenceSystem(DoubleVector2D inputPoint)
        {
            double l1 = this.E1.Norm();
            double l2 = this.E2.Norm();
            DoubleVector2D e1_norm = new DoubleVector2D(this.E1.X / l1, this.E1.Y / l1);
            DoubleVector2D e2_norm = new DoubleVector2D(this.E2.X / l2, this.E2.Y / l2);
            // This undoes GetCoordinatesInLocalReferenceSystem. It uses the same unit edges with
            // the transform inverted, and adds P0 back after the matrix product, the reverse of
            // the local order.
            DoubleMatrix2D otherToHost = DoubleMatrix2D.Inverse(DoubleMatrix2D.CoordinateTransform(e1_norm, e2_norm));
            return otherToHost * inputPoint + this.P0;
        }

        /**
         * Calculate the surrounding rectangle of the other rectangle with coordinates given in the local reference system defined by the vectors defining this parallelogram.
         * @param inputParallelogram the parallelogram with coordinates to be transformed to the local coordinate system.
         * @return the surrounding rectangle of the input parallelogram in the local coordinate system.
         */ 
        public DoubleParaxialRectangle GetSurroundingRectangleInLocalReferenceSystem(DoubleParallelogram inputParallelogram)
        {
            // All four corners, including the derived P3, are transformed and taken into the bounds.
            DoubleVector2D c0 = this.GetCoordinatesInLocalReferenceSystem(inputParallelogram.P0);
            DoubleVector2D c1 = this.GetCoordinatesInLocalReferenceSystem(inputParallelogram.P1);
            DoubleVector2D c2 = this.GetCoordinatesInLocalReferenceSystem(inputParallelogram.P2);
            DoubleVector2D c3 = this.GetCoordinatesInLocalReferenceSystem(inputParallelogram.P3);

            // Compute the surrounding rectangle
            double min_x = c0.X;
            double max_x = c0.X;
            double min_y = c0.Y;
            double max_y = c0.Y;

            // Plain comparisons are used here, without the tolerance helpers of
            // GetSurroundingRectangle, so every transformed corner counts exactly.
            min_x = c1.X < min_x ? c1.X : min_x;
            max_x = c1.X > max_x ? c1.X : max_x;
            min_y = c1.Y < min_y ? c1.Y : min_y;
            max_y = c1.Y > max_y ? c1.Y : max_y;

            min_x = c2.X < min_x ? c2.X : min_x;
            max_x = c2.X > max_x ? c2.X : max_x;
            min_y = c2.Y < min_y ? c2.Y : min_y;
            max_y = c2.Y > max_y ? c2.Y : max_y;

            min_x = c3.X < min_x ? c3.X : min_x;
            max_x = c3.X > max_x ? c3.X : max_x;
            min_y = c3.Y < min_y ? c3.Y : min_y;
            max_y = c3.Y > max_y ? c3.Y : max_y;

            // Arguments go in the order left, right, top, bottom. The constructor throws if the
            // local extent in x or y is within tolerance of zero.
            return new DoubleParaxialRectangle(min_x, max_x, min_y, max_y);
        }

        /**
         * Get the corners of the input rectangle in the coordinate system defined by the two vectors constituting this parallelogram.
         * @param inputRectangle the rectangle in the local reference system.
         * @return the input rectangle transformed to the global reference system.
         */
        public DoubleParallelogram GetCoordinatesInGlobalReferenceSystem(DoubleParaxialRectangle inputRectangle)
        {
            // Only three rectangle corners are mapped: TopLeft, TopRight and BottomLeft fill P0,
            // P1 and P2. The fourth corner comes back as the derived P3.
            DoubleVector2D p0 = new DoubleVector2D(inputRectangle.Left, inputRectangle.Top);
            DoubleVector2D p1 = new DoubleVector2D(inputRectangle.Right, inputRectangle.Top);
            DoubleVector2D p2 = new DoubleVector2D(inputRectangle.Left, inputRectangle.Bottom);
            DoubleVector2D c0 = this.GetCoordinatesInGlobalReferenceSystem(p0);
            DoubleVector2D c1 = this.GetCoordinatesInGlobalReferenceSystem(p1);
            DoubleVector2D c2 = this.GetCoordinatesInGlobalReferenceSystem(p2);

            // The mapped corners must pass the parallelogram constructor's orientation check, or
            // this call throws.
            return new DoubleParallelogram(c0, c1, c2);
        }

        public static implicit operator DoubleParallelogram(DoubleParaxialRectangle rectangle)
        {
            // Maps TopLeft to P0, TopRight to P1 and BottomLeft to P2, so E1=(width,0) and
            // E2=(0,height). With positive width and height, IsParaxial reports Orientation_0 and
            // P3 equals BottomRight.
            DoubleVector2D p0 = new DoubleVector2D(rectangle.Left, rectangle.Top);
            DoubleVector2D p1 = new DoubleVector2D(rectangle.Right, rectangle.Top);
            DoubleVector2D p2 = new DoubleVector2D(rectangle.Left, rectangle.Bottom);
            return new DoubleParallelogram(p0, p1, p2);
        }

        /**
         * Split the parallelogram into n equal-sized parallelograms.
         * Basically, we overlay a grid of size n times n on this parallelogram, and we obtain n parallelograms that constitute the original parallelogram.
         * We assume that the parameter n is larger than one.
         */
        public List<DoubleParallelogram> nSplitHorizontally(int n)
        {
            // In this parallelogram-based definition, we have 2 vectors and a point: E1, E2, and P0.
            // The E1 vector is supposed to be horizontal, and the E2 vector is vertical here.

            List<DoubleParallelogram> parallelograms = new List<DoubleParallelogram>();
            // The step is E1/n, computed through the unit vector of E1. Every piece keeps this
            // shape's E2, so each one spans the full E2 side.
            double length = E1.l2_Norm();
            DoubleVector2D e1_u = (1.0 / length) * E1;
            DoubleVector2D step = (length / n) * e1_u;

            // The first n−1 pieces start at P0 + index*step. Example: E1=(6,0) and n=3 give pieces
            // starting at x offsets 0, 2 and 4. With n=1 the loop is skipped and the single piece
            // matches this shape.
            for (int index = 0; index < n - 1; index++)
            {
                DoubleVector2D topLeftPoint = P0 + (index * step);
                // Each piece is built through the constructor, so its orientation check runs
                // again.
                DoubleParallelogram nextPara = new DoubleParallelogram(topLeftPoint, topLeftPoint + step, topLeftPoint + E2);
                parallelograms.Add(nextPara);
            }

            // The last piece is built separately and ends exactly at P1, so rounding in the
            // accumulated steps does not leave a gap or overlap at the far edge.
            DoubleVector2D point = P0 + ((n - 1) * step);
            DoubleParallelogram lastPara = new DoubleParallelogram(point, P1, point + E2);
            parallelograms.Add(lastPara);

            return parallelograms;
        }

        /**
         * Determine whether another parallelogram, placed on the right side of this one, overlaps sufficiently in the vertical direction 
         * (determined by the parameter "ratio") to be merged into this parallelogram.
         */
        public bool OverlapsParallelRectangleInHorizontalDirection(DoubleParallelogram other, double ratio)
        {
            // alpha is ratio times the smaller of the two E1 lengths. Example: widths 4 and 6 with
            // ratio 0.5 give alpha = 2.
            double thisWidth = GetWidth();
            double otherWidth = other.GetWidth();
            double minWidth = (thisWidth < otherWidth ? thisWidth : otherWidth);
            double alpha = ratio * minWidth;

            // other.P0 is measured against the line through this P1 along E2, and other.P1 against
            // the line through this P0 along E2.
            double lowestPoint = other.P0.GetAbsoluteDistanceFromLine(P1, E2);
            double highestPoint = other.P1.GetAbsoluteDistanceFromLine(P0, E2); // upper edge

            // Both margins must hold: the first value at or below −alpha and the second at or
            // above alpha. With alpha = 2, values −3 and 5 pass, while −1 and 5 fail.
            if (lowestPoint <= -alpha && highestPoint >= alpha)
            {
                return true;
            }
            
        	return false;
        }

        /**
         * Get cardinal direction of this parallelogram.
         * Default value is east.
         */
        public Compass GetDirection()
        {
            // The initial East is always overwritten by one of the branches below.
            Compass direction = Compass.East;
            // The direction comes from E1 alone. A tie within tolerance, where |x| equals |y|,
            // counts as horizontal, and positive y maps to South. Example: E1=(3,−5) is vertical
            // with negative y and gives North; E1=(−4,4) is a tie and gives West.
            double E1x = P1.X - P0.X;
            double E1y = P1.Y - P0.Y;

            // the preferred direction is calculated by first vector E1
            if (Constants.IsGreaterEqualWithTolerance(Math.Abs(E1x), Math.Abs(E1y)))
            {
                // horizontal
                if (Constants.IsGreaterWithTolerance(E1x, 0))
                    direction = Compass.East;
                else
                    direction = Compass.West;
            }
            else
            {
                // vertical
                if (Constants.IsGreaterWithTolerance(E1y, 0))
                    direction = Compass.South;
                else
                    direction = Compass.North;
            }

            return direction;
        }

        /**
	     * Update info about position in terms of contained corners. 
	     */
        private void UpdatePositionInfo(DoubleParallelogram other, PositionInformation info)
        {
            //define the corner of the second block
            if (other.Encloses(P0, out info.ThisCornerOnBoundaryOfOther[(int)Corners.TopLeft]))
                info.OtherEnclosesThisCorner[(int)Corners.TopLeft] = true;
            // Each Encloses call writes its boundary flag straight into the array slot through
            // out, while the enclose flag is set only on a true return. Corners map by role, P0 to
            // TopLeft through P3 to BottomRight, whatever the real orientation.
            if (other.Encloses(P1, out info.ThisCornerOnBoundaryOfOther[(int)Corners.TopRight]))
                info.OtherEnclosesThisCorner[(int)Corners.TopRight] = true;
            if (other.Encloses(P2, out info.ThisCornerOnBoundaryOfOther[(int)Corners.BottomLeft]))
                info.OtherEnclosesThisCorner[(int)Corners.BottomLeft] = true;
            if (other.Encloses(P3, out info.ThisCornerOnBoundaryOfOther[(int)Corners.BottomRight]))
                info.OtherEnclosesThisCorner[(int)Corners.BottomRight] = true;

            //define the contained corners of the base block
            if (Encloses(other.P0, out info.OtherCornerOnBoundaryOfThis[(int)Corners.TopLeft]))
                info.ThisEnclosesOtherCorner[(int)Corners.TopLeft] = true;
            // The second half swaps roles: this shape tests the other's corners and fills the
            // ThisEncloses and OtherCornerOnBoundary arrays.
            if (Encloses(other.P1, out info.OtherCornerOnBoundaryOfThis[(int)Corners.TopRight]))
                info.ThisEnclosesOtherCorner[(int)Corners.TopRight] = true;
            if (Encloses(other.P2, out info.OtherCornerOnBoundaryOfThis[(int)Corners.BottomLeft]))
                info.ThisEnclosesOtherCorner[(int)Corners.BottomLeft] = true;
            if (Encloses(other.P3, out info.OtherCornerOnBoundaryOfThis[(int)Corners.BottomRight]))
                info.ThisEnclosesOtherCorner[(int)Corners.BottomRight] = true;
        }

        /**
         * Evaluate information about position. 
         */
        private void EvaluatePositionInfo(DoubleParallelogram other, PositionInformation info, ref RelativePosition relPos)
        {
            // The order of the checks matters: full containment first, then all corners on the
            // boundary, then all corners inside or on the boundary, then any overlap, then
            // touching, else disjoint.
            if (info.OtherEnclosesThisCorner[(int)Corners.TopLeft]
                && info.OtherEnclosesThisCorner[(int)Corners.TopRight]
                && info.OtherEnclosesThisCorner[(int)Corners.BottomLeft]
                && info.OtherEnclosesThisCorner[(int)Corners.BottomRight])
                relPos = RelativePosition.ThisInOther;
            else if (info.ThisEnclosesOtherCorner[(int)Corners.TopLeft]
                && info.ThisEnclosesOtherCorner[(int)Corners.TopRight]
                && info.ThisEnclosesOtherCorner[(int)Corners.BottomLeft]
                && info.ThisEnclosesOtherCorner[(int)Corners.BottomRight])
                relPos = RelativePosition.OtherInThis;
            else if (
                    info.ThisCornerOnBoundaryOfOther[(int)Corners.TopLeft]
                    && info.ThisCornerOnBoundaryOfOther[(int)Corners.TopRight]
                    && info.ThisCornerOnBoundaryOfOther[(int)Corners.BottomLeft]
                    && info.ThisCornerOnBoundaryOfOther[(int)Corners.BottomRight]
                )
                if (
                    info.OtherCornerOnBoundaryOfThis[(int)Corners.TopLeft]
                    && info.OtherCornerOnBoundaryOfThis[(int)Corners.TopRight]
                    && info.OtherCornerOnBoundaryOfThis[(int)Corners.BottomLeft]
                    && info.OtherCornerOnBoundaryOfThis[(int)Corners.BottomRight]
                    )
                    relPos = RelativePosition.Identical;
                else
                    relPos = RelativePosition.ThisInOther;
            else if (
                info.OtherCornerOnBoundaryOfThis[(int)Corners.TopLeft]
                && info.OtherCornerOnBoundaryOfThis[(int)Corners.TopRight]
                && info.OtherCornerOnBoundaryOfThis[(int)Corners.BottomLeft]
                && info.OtherCornerOnBoundaryOfThis[(int)Corners.BottomRight]
                )
                relPos = RelativePosition.OtherInThis;
            else if (
                (info.OtherEnclosesThisCorner[(int)Corners.TopLeft] || info.ThisCornerOnBoundaryOfOther[(int)Corners.TopLeft])
                && (info.OtherEnclosesThisCorner[(int)Corners.TopRight] || info.ThisCornerOnBoundaryOfOther[(int)Corners.TopRight])
                && (info.OtherEnclosesThisCorner[(int)Corners.BottomLeft] || info.ThisCornerOnBoundaryOfOther[(int)Corners.BottomLeft])
                && (info.OtherEnclosesThisCorner[(int)Corners.BottomRight] || info.ThisCornerOnBoundaryOfOther[(int)Corners.BottomRight])
                )
                relPos = RelativePosition.ThisInOther;
            else if (
                info.OtherEnclosesThisCorner[(int)Corners.TopLeft]
                || info.OtherEnclosesThisCorner[(int)Corners.TopRight]
                || info.OtherEnclosesThisCorner[(int)Corners.BottomLeft]
                || info.OtherEnclosesThisCorner[(int)Corners.BottomRight]
                || info.ThisEnclosesOtherCorner[(int)Corners.TopLeft]
                || info.ThisEnclosesOtherCorner[(int)Corners.TopRight]
                || info.ThisEnclosesOtherCorner[(int)Corners.BottomLeft]
                || info.ThisEnclosesOtherCorner[(int)Corners.BottomRight])
                relPos = RelativePosition.PartialOverlap;
            else if (
                info.OtherCornerOnBoundaryOfThis[(int)Corners.TopLeft]
                || info.OtherCornerOnBoundaryOfThis[(int)Corners.TopRight]
                || info.OtherCornerOnBoundaryOfThis[(int)Corners.BottomLeft]
                || info.OtherCornerOnBoundaryOfThis[(int)Corners.BottomRight]
                || info.ThisCornerOnBoundaryOfOther[(int)Corners.TopLeft]
                || info.ThisCornerOnBoundaryOfOther[(int)Corners.TopRight]
                || info.ThisCornerOnBoundaryOfOther[(int)Corners.BottomLeft]
                || info.ThisCornerOnBoundaryOfOther[(int)Corners.BottomRight])
                relPos = RelativePosition.Touching;
            else
                relPos = RelativePosition.Disjoint;

            // Distance is set after the classification and points from this center to the other's.
            // Example: centers (2,1) and (5,1) give (3,0).
            info.Distance = other.Center - this.Center;
        }
    }
}
