/*
 * Models a parallelogram on the integer grid. It stores three corners and derives the fourth
 * corner and both edge vectors on demand. It can be built from points, from a
 * width/fontSize/direction box, or from the six-number string that ToString writes back. Point
 * constructors throw Hint when E1 % E2 is not positive. Encloses tests a point against both pairs
 * of opposite edge lines; UpdatePositionInfo runs it on all eight corners of two shapes, and
 * EvaluatePositionInfo turns the flags into a RelativePosition. Local/global mappings share one
 * matrix from the unit edges, the static merge spans nearly parallel rectangles, and conversions
 * round corners without collapsing edges.
 */
using System.Collections.Generic;
using EvroLia.Calculable;
using EvroLia.Messaging;
using EvroLia.Serialization;
using System;


namespace EvroLia.Geometry
{

    /// <summary>
    /// A parallelogram held as three corners: Point0 is the origin, Point1 closes edge E1 and
    /// Point2 closes edge E2, so the fourth corner is Point0 + E1 + E2. Every query, containment
    /// test, local-frame mapping and conversion below derives from these three points.
    /// </summary>
    [XmlStringizable]
    public class IntParallelogram : IGeometry<int, IntVector2D>, IGeometry
    {
        /// <summary>
        /// Origin corner; E1 and E2 are measured from it. The point fields are public and writable,
        /// so assigning them directly skips the orientation check that the point constructors run.
        /// </summary>
        public IntVector2D Point0;
        /// <summary>
        /// End of edge E1; GetDirection reads the compass direction from Point1 - Point0.
        /// </summary>
        public IntVector2D Point1;
        /// <summary>
        /// End of edge E2. Point1 and Point2 are opposite corners, which is why Center averages
        /// them.
        /// </summary>
        public IntVector2D Point2;

        #region constructors

        /// <summary>
        /// Reads six whitespace-separated integers in the order ToString writes them; no
        /// orientation check runs here, unlike in the point constructors.
        /// </summary>
        public IntParallelogram(string xmlString)
        {
            StringParser parser = new StringParser();
            parser.Open(xmlString);
            // The points are fields rather than properties, which is what allows them to be passed
            // as out arguments to Parse.
            Parse(parser, out Point0);
            Parse(parser, out Point1);
            Parse(parser, out Point2);
        }

        /// <summary>
        /// Rejects corner orders whose E1 % E2, the same value GetArea reports, is zero or
        /// negative, by throwing Hint with InvalidPgram.
        /// </summary>
        public IntParallelogram(IntVector2D p0, IntVector2D p1, IntVector2D p2)
        {
            Point0 = p0;
            Point1 = p1;
            Point2 = p2;

            IntVector2D e1 = p1 - p0;
            IntVector2D e2 = p2 - p0;
            if (e1 % e2 <= 0)
            {
                throw new Hint(HintType.InvalidPgram);
            }
        }

        #endregion
        /// <summary>
        /// All six coordinates go through the validating three-point constructor.
        /// </summary>
        public IntParallelogram(int p0_x, int p0_y, int p1_x, int p1_y, int p2_x, int p2_y) : this(new IntVector2D(p0_x, p0_y), new IntVector2D(p1_x, p1_y), new IntVector2D(p2_x, p2_y))
        {
        }

        /// <summary>
        /// Copies the three corners of other through the validating constructor; a null other
        /// throws when its fields are read.
        /// </summary>
        public IntParallelogram(IntParallelogram other) : this(other.Point0, other.Point1, other.Point2)
        {
        }

        /// <summary>
        /// Builds a width by fontSize box, rotates it by direction degrees about its Point2 corner
        /// and places that corner at (x, y). Before rotation Point0 is (0, -fontSize), Point1 is
        /// (width, -fontSize) and Point2 is the origin, so E1 runs along the far edge and E2 leads
        /// from Point0 to Point2. Example: x = 10, y = 50, width = 40, fontSize = 12, direction = 0
        /// gives Point0 (10, 38), Point1 (50, 38), Point2 (10, 50).
        /// </summary>
        public IntParallelogram(int x, int y, int width, int fontSize, double direction)
        {
            IntVector2D zeroPointAboveText = new IntVector2D(0, -fontSize);
            IntVector2D zeroPointAboveEndOfText = new IntVector2D(width, -fontSize);
            IntVector2D zeroPoint = new IntVector2D(0, 0);
            // Degrees are converted to radians for the rotation matrix; multiplying the matrix
            // with an IntVector2D yields integer corners, so rounding happens per corner.
            DoubleMatrix2D rotationMatrix = new DoubleMatrix2D(MatrixType.Rotation, Math.PI / 180.0 * direction);
            IntVector2D pointZero = rotationMatrix * zeroPointAboveText;
            IntVector2D pointOne = rotationMatrix * zeroPointAboveEndOfText;
            IntVector2D pointTwo = rotationMatrix * zeroPoint;

            // this is a correction for vertical writing, which does not properly work when calling the algorithm above
            if (width > 0 && pointZero == pointOne)
            {
                // When rounding has collapsed Point0 and Point1 onto one grid point although width
                // is positive, the edge is recomputed in doubles and its rounded difference is
                // added to Point1, so E1 does not end up as a zero vector.
                DoubleVector2D rotatedZeroPointAboveText = rotationMatrix * (DoubleVector2D)zeroPointAboveText;
                DoubleVector2D rotatedZeroPointAboveEndOfText = rotationMatrix * (DoubleVector2D)zeroPointAboveEndOfText;

                pointOne = pointOne + (IntVector2D)(rotatedZeroPointAboveEndOfText - rotatedZeroPointAboveText);
            }


            // The offset is added after rotation, so the rotation pivot, Point2, lands exactly on
            // (x, y).
            IntVector2D offset = new IntVector2D(x, y);
            Point0 = offset + pointZero;
            Point1 = offset + pointOne;
            Point2 = offset + pointTwo;

            // Validation uses the unrotated edges (width, 0) and (0, fontSize), so whether Hint is
            // thrown depends only on width and fontSize, never on direction or on the rounded
            // corners.
            IntVector2D e1 = zeroPointAboveEndOfText - zeroPointAboveText;
            IntVector2D e2 = zeroPoint - zeroPointAboveText;
            if (e1 % e2 <= 0)
            {
                throw new Hint(HintType.InvalidPgram);
            }
        }

        #region XML sting - conversions

        /// <summary>
        /// Writes P0.X P0.Y P1.X P1.Y P2.X P2.Y separated by single spaces; FromString and the
        /// string constructor read exactly this order, and the derived fourth corner is not
        /// written.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1} {2} {3} {4} {5}",
                Point0.X, Point0.Y, Point1.X, Point1.Y, Point2.X, Point2.Y);
        }

        /// <summary>
        /// Overwrites the three corners of this instance in place from the ToString format, without
        /// an orientation check.
        /// </summary>
        public void FromString(string xmlString)
        {
            StringParser parser = new StringParser();
            parser.Open(xmlString);
            Parse(parser, out Point0);
            Parse(parser, out Point1);
            Parse(parser, out Point2);
        }


        /// <summary>
        /// Consumes one X Y pair, skipping whitespace before each number; the three calls must run
        /// in Point0, Point1, Point2 order to match ToString.
        /// </summary>
        private void Parse(StringParser parser, out IntVector2D point)
        {
            parser.SkipWhiteSpace();
            int x = parser.ReadInt();
            parser.SkipWhiteSpace();
            int y = parser.ReadInt();
            point = new IntVector2D(x, y);

        }

        #endregion

        #region IGeometry implementation

        /// <summary>
        /// Each of these bound properties builds a fresh surrounding rectangle over all four
        /// corners on every call, so reading several of them repeats that work.
        /// </summary>
        public int Left
        {
            get { return GetSurroundingRectangle().Left; }
        }
        public int Right
        {
            get { return GetSurroundingRectangle().Right; }
        }
        public int Top
        {
            get { return GetSurroundingRectangle().Top; }
        }
        public int Bottom
        {
            get { return GetSurroundingRectangle().Bottom; }
        }

        public IntVector2D TopLeft
        {
            get { return GetSurroundingRectangle().TopLeft; }
        }
        public IntVector2D TopRight
        {
            get { return GetSurroundingRectangle().TopRight; }
        }
        public IntVector2D BottomLeft
        {
            get { return GetSurroundingRectangle().BottomLeft; }
        }
        public IntVector2D BottomRight
        {
            get { return GetSurroundingRectangle().BottomRight; }
        }

        /// <summary>
        /// P1 and P2 are opposite corners, so their midpoint is where both diagonals meet. Example:
        /// P0 (0, 0), P1 (4, 0), P2 (0, 2) gives Center (2, 1).
        /// </summary>
        public DoubleVector2D Center
        {
            get
            {
                double x = (P1.X + P2.X) / 2.0;
                double y = (P1.Y + P2.Y) / 2.0;
                return new DoubleVector2D(x, y);
            }
        }

        /// <summary>
        /// P0 and Origin both return Point0.
        /// </summary>
        public IntVector2D P0
        {
            get { return Point0; }
        }
        public IntVector2D Origin
        {
            get { return Point0; }
        }
        public IntVector2D P1
        {
            get { return Point1; }
        }
        public IntVector2D P2
        {
            get { return Point2; }
        }
        /// <summary>
        /// The derived fourth corner, opposite Point0; it equals Point3 at the end of the class.
        /// </summary>
        public IntVector2D P3
        {
            get { return Point0 + E1 + E2; }
        }

        /// <summary>
        /// E1 and E2 are recomputed from the fields on every access, so they follow any direct
        /// change to the points.
        /// </summary>
        public IntVector2D E1
        {
            get { return Point1 - Point0; }
        }
        public IntVector2D E2
        {
            get { return Point2 - Point0; }
        }


        /// <summary>
        /// Fixed at four; GetRelativePosition uses it to size the per-corner flag arrays of
        /// PositionInformation.
        /// </summary>
        public int NumberOfCorners
        {
            get { return 4; }
        }


        /// <summary>
        /// The same E1 % E2 value the point constructors require to be positive.
        /// </summary>
        public int GetArea()
        {
            return E1 % E2; // see IntVector2D for description of operator%
        }

        /// <summary>
        /// GetWidth and GetHeight are the lengths of E1 and E2, not the extents of the surrounding
        /// rectangle, so a rotated shape keeps its width.
        /// </summary>
        public double GetWidth()
        {
            return E1.Norm();
        }

        public double GetHeight()
        {
            return E2.Norm();
        }

        /// <summary>
        /// True only when E1 is parallel to other.E1 and E2 to other.E2 with a positive product in
        /// each pair, so edges pointing the opposite way are rejected even though they are
        /// parallel.
        /// </summary>
        public bool IsParallelAndEquallyOrientedTo(IntParallelogram other)
        {
            bool isParallel = false;

            if (IntVector2D.AreParallel(E1, other.E1) && E1 * other.E1 > 0 && IntVector2D.AreParallel(E2, other.E2) && E2 * other.E2 > 0)
            {
                isParallel = true;
            }

            return isParallel;

        }

        /// <summary>
        /// Only the angle between E1 and E2 is checked; a rotated rectangle still counts.
        /// </summary>
        public bool IsRectangle()
        {
            return IntVector2D.ArePerpendicular(E1, E2);
        }

        /// <summary>
        /// Reports whether both edges lie on the axes and, if so, which of four quarter-turns they
        /// form; any other shape gives NonParaxial and false. Example: E1 (10, 0), E2 (0, 5) gives
        /// Orientation_0; E1 (0, 10), E2 (-5, 0) gives Orientation_90.
        /// </summary>
        public bool IsParaxial(out Orientation o)
        {
            bool isParaxial = false;
            o = Orientation.Unknown;

            // E1 horizontal and E2 vertical. Signs that disagree, or a zero component where a sign
            // is required, throw Hint with InvalidPgram instead of returning.
            if (E1.Y == 0 && E2.X == 0)
            {
                isParaxial = true;
                if (E1.X > 0 && E2.Y > 0)
                {
                    o = Orientation.Orientation_0;
                }
                else if (E1.X < 0 && E2.Y < 0)
                {
                    o = Orientation.Orientation_180;
                }
                else
                {
                    throw new Hint(HintType.InvalidPgram);
                }
            }
            else if (E1.X == 0 && E2.Y == 0)
            {
                // E1 vertical and E2 horizontal: E1 toward positive Y with E2 toward negative X is
                // Orientation_90, the mirrored signs are Orientation_270, anything else throws.
                isParaxial = true;
                if (E1.Y > 0 && E2.X < 0)
                {
                    o = Orientation.Orientation_90;
                }
                else if (E1.Y < 0 && E2.X > 0)
                {
                    o = Orientation.Orientation_270;
                }
                else
                {
                    throw new Hint(HintType.InvalidPgram);
                }
            }
            else
            {
                o = Orientation.NonParaxial;
            }


            return isParaxial;
        }

        /// <summary>
        /// Min and max over the four corners, with bottom taking the smallest Y and top the
        /// largest. The else-if pairs are sound because left never exceeds right, so one coordinate
        /// cannot lie below one bound and above the other.
        /// </summary>
        public IntParaxialRectangle GetSurroundingRectangle()
        {

            int left, right;
            left = right = this.P0.X;
            int bottom, top;
            bottom = top = this.P0.Y;

            if (this.Point1.X < left)
            {
                left = this.Point1.X;
            }
            else if (this.Point1.X > right)
            {
                right = this.Point1.X;
            }
            if (this.Point1.Y < bottom)
            {
                bottom = this.Point1.Y;
            }
            else if (this.Point1.Y > top)
            {
                top = this.Point1.Y;
            }

            if (this.Point2.X < left)
            {
                left = this.Point2.X;
            }
            else if (this.Point2.X > right)
            {
                right = this.Point2.X;
            }
            if (this.Point2.Y < bottom)
            {
                bottom = this.Point2.Y;
            }
            else if (this.Point2.Y > top)
            {
                top = this.Point2.Y;
            }

            if (this.P3.X < left)
            {
                left = this.P3.X;
            }
            else if (this.P3.X > right)
            {
                right = this.P3.X;
            }
            if (this.P3.Y < bottom)
            {
                bottom = this.P3.Y;
            }
            else if (this.P3.Y > top)
            {
                top = this.P3.Y;
            }

            return new IntParaxialRectangle(left, right, bottom, top);
        }

        /// <summary>
        /// Returns true only when P lies strictly inside: between the two lines along E1 through
        /// Point0 and Point2, and between the two lines along E2 through Point0 and Point1. The
        /// local named outside carries that result, and inside turns false once P is found between
        /// both pairs. A point between both pairs with one distance zero within tolerance sets
        /// boundary and returns false; a point outside either pair returns false with boundary
        /// false.
        /// </summary>
        public bool Encloses(IntVector2D P, out bool boundary)
        {
            bool outside = false;
            bool inside = true;
            boundary = false;

            double valueP0 = 0.0;
            double valueP2 = 0.0;
            double valueP0P2 = 0.0;
            double valueP1 = 0.0;

            // A zero or opposite-signed pair of distances to two parallel edge lines means P is
            // between or on them; this first test is exact, the second one uses tolerance.
            valueP0 = P.GetRelativeDistanceFromLine(this.Point0, this.E1);
            valueP2 = P.GetRelativeDistanceFromLine(this.Point2, this.E1);

            if (valueP0 * valueP2 <= 0.0)
            {
                // These two are only computed once P is within the E1 pair; otherwise they stay
                // 0.0 but are never read, because inside stays true.
                valueP1 = P.GetRelativeDistanceFromLine(this.Point1, this.E2);
                valueP0P2 = P.GetRelativeDistanceFromLine(this.Point0, this.E2);

                if (Constants.IsLessEqualWithTolerance(valueP0P2 * valueP1, 0.0))
                {
                    inside = false;
                }
            }


            if (!inside)
            {

                // Any of the four distances being zero within tolerance makes P a boundary point.
                // Example: square P0 (0, 0), P1 (10, 0), P2 (0, 10): (5, 5) returns true, (0, 5)
                // sets boundary and returns false, (15, 5) returns false with boundary false.
                if (Constants.IsEqualWithTolerance(valueP0, 0.0) || Constants.IsEqualWithTolerance(valueP2, 0.0) ||
                    Constants.IsEqualWithTolerance(valueP0P2, 0.0) || Constants.IsEqualWithTolerance(valueP1, 0.0))
                {
                    boundary = true;
                }
                else
                {
                    outside = true;
                }
            }
                return outside;
        }
        /// <summary>
        /// Converts both shapes to DoubleParallelogram and lets that class classify them, so the
        /// result follows its rules rather than the integer logic below.
        /// </summary>
        public RelativePosition GetRelativePosition(DoubleParaxialRectangle other, out PositionInformation info)
        {
            DoubleParallelogram myParallelogram = (DoubleParallelogram)this;
            DoubleParallelogram otherParallelogram = (DoubleParallelogram)other;
            return myParallelogram.GetRelativePosition(otherParallelogram, out info);

        }
        /// <summary>
        /// The rectangle becomes an IntParallelogram through the implicit conversion near the end
        /// of this class, which throws Hint when its corners do not give a positive E1 % E2.
        /// </summary>
        public RelativePosition GetRelativePosition(IntParaxialRectangle other, out PositionInformation info)
        {
            IntParallelogram otherParallelogram = (IntParallelogram)other;
            return this.GetRelativePosition(otherParallelogram, out info);
        }

        public RelativePosition GetRelativePosition(DoubleParallelogram other, out PositionInformation info)
        {
            return ((DoubleParallelogram)this).GetRelativePosition(other, out info);
        }

        /// <summary>
        /// The per-corner flags are filled first and only then classified; EvaluatePositionInfo
        /// reads every flag UpdatePositionInfo writes, so the two calls cannot be swapped.
        /// </summary>
        public RelativePosition GetRelativePosition(IntParallelogram other, out PositionInformation info)
        {
            RelativePosition relPos = RelativePosition.Unknown;
            // A new PositionInformation is created on every call and returned through info,
            // including the center distance set during evaluation.
            info = new PositionInformation(NumberOfCorners, NumberOfCorners);

            UpdatePositionInfo(other, info);
            EvaluatePositionInfo(other, info, ref relPos);

            return relPos;
        }

        /// <summary>
        /// Maps a global point into the frame at P0 spanned by the unit vectors of E1 and E2, so
        /// local coordinates are lengths along those edges, not fractions of them. The merge below
        /// treats local (x, y) as P0 + x·e1 + y·e2, and GetCoordinatesInGlobalReferenceSystem
        /// applies the inverse matrix. Example: P0 (10, 10), E1 (20, 0), E2 (0, 5) maps (15, 12) to
        /// (5, 2). A zero-length edge makes a norm zero and the divisions produce non-finite
        /// values.
        /// </summary>
        public DoubleVector2D GetCoordinatesInLocalReferenceSystem(IntVector2D inputPoint)
        {
            double norm1 = this.E1.Norm();
            double norm2 = this.E2.Norm();
            DoubleVector2D e1 = new DoubleVector2D(this.E1.X / norm1, this.E1.Y / norm1);
            DoubleVector2D e2 = new DoubleVector2D(this.E2.X / norm2, this.E2.Y / norm2);
            DoubleMatrix2D mat = DoubleMatrix2D.CoordinateTransform(e1, e2);

            DoubleVector2D outputPoint = mat * (DoubleVector2D)(inputPoint - this.P0);
            return outputPoint;

        }

        /// <summary>
        /// Inverse of the local mapping: the same matrix is rebuilt and inverted on each call, then
        /// P0 is added back, so a round trip returns the input up to rounding.
        /// </summary>
        public DoubleVector2D GetCoordinatesInGlobalReferenceSystem(DoubleVector2D inputPoint)
        {
            double norm1 = this.E1.Norm();
            double norm2 = this.E2.Norm();
            DoubleVector2D e1 = new DoubleVector2D(this.E1.X / norm1, this.E1.Y / norm1);
            DoubleVector2D e2 = new DoubleVector2D(this.E2.X / norm2, this.E2.Y / norm2);
            DoubleMatrix2D mat = DoubleMatrix2D.CoordinateTransform(e1, e2);
            DoubleVector2D outputPoint = DoubleMatrix2D.Inverse(mat) * inputPoint + this.P0;
            return outputPoint;
        }

        /// <summary>
        /// All four corners of the input, including the derived P3, are transformed and taken into
        /// the bounds.
        /// </summary>
        public DoubleParaxialRectangle GetSurroundingRectangleInLocalReferenceSystem(IntParallelogram inputParallelogram)
        {
            DoubleVector2D P0coordInLocalSystem = this.GetCoordinatesInLocalReferenceSystem(inputParallelogram.P0);
            DoubleVector2D P1coordInLocalSystem = this.GetCoordinatesInLocalReferenceSystem(inputParallelogram.P1);
            DoubleVector2D P2coordInLocalSystem = this.GetCoordinatesInLocalReferenceSystem(inputParallelogram.P2);
            DoubleVector2D P3coordInLocalSystem = this.GetCoordinatesInLocalReferenceSystem(inputParallelogram.P3);

            double left, right, bottom, top;
            left = right = P0coordInLocalSystem.X;
            bottom = top = P0coordInLocalSystem.Y;

            // A coordinate replaces a bound only when it passes it by more than the tolerance;
            // bottom ends as the smallest local Y and top as the largest.
            left = Constants.IsLessWithTolerance(P1coordInLocalSystem.X, left) ? P1coordInLocalSystem.X : left;
            right = Constants.IsGreaterWithTolerance(P1coordInLocalSystem.X, right) ? P1coordInLocalSystem.X : right;
            bottom = Constants.IsLessWithTolerance(P1coordInLocalSystem.Y, bottom) ? P1coordInLocalSystem.Y : bottom;
            top = Constants.IsGreaterWithTolerance(P1coordInLocalSystem.Y, top) ? P1coordInLocalSystem.Y : top;

            left = Constants.IsLessWithTolerance(P2coordInLocalSystem.X, left) ? P2coordInLocalSystem.X : left;
            right = Constants.IsGreaterWithTolerance(P2coordInLocalSystem.X, right) ? P2coordInLocalSystem.X : right;
            bottom = Constants.IsLessWithTolerance(P2coordInLocalSystem.Y, bottom) ? P2coordInLocalSystem.Y : bottom;
            top = Constants.IsGreaterWithTolerance(P2coordInLocalSystem.Y, top) ? P2coordInLocalSystem.Y : top;

            left = Constants.IsLessWithTolerance(P3coordInLocalSystem.X, left) ? P3coordInLocalSystem.X : left;
            right = Constants.IsGreaterWithTolerance(P3coordInLocalSystem.X, right) ? P3coordInLocalSystem.X : right;
            bottom = Constants.IsLessWithTolerance(P3coordInLocalSystem.Y, bottom) ? P3coordInLocalSystem.Y : bottom;
            top = Constants.IsGreaterWithTolerance(P3coordInLocalSystem.Y, top) ? P3coordInLocalSystem.Y : top;

            return new DoubleParaxialRectangle(left, right, bottom, top);
        }
        /// <summary>
        /// Maps the rectangle's (Left, Top), (Right, Top) and (Left, Bottom) corners back to global
        /// space as the new Point0, Point1 and Point2. The explicit DoubleParallelogram conversion
        /// then rounds them and keeps the edges from collapsing; its validating constructor can
        /// still throw Hint.
        /// </summary>
        public IntParallelogram GetCoordinatesInGlobalReferenceSystem(DoubleParaxialRectangle inputRectangle)
        {
            DoubleVector2D left_top = new DoubleVector2D(inputRectangle.Left, inputRectangle.Top);
            DoubleVector2D right_top = new DoubleVector2D(inputRectangle.Right, inputRectangle.Top);
            DoubleVector2D left_bottom = new DoubleVector2D(inputRectangle.Left, inputRectangle.Bottom);
            DoubleVector2D pointZero = this.GetCoordinatesInGlobalReferenceSystem(left_top);
            DoubleVector2D pointOne = this.GetCoordinatesInGlobalReferenceSystem(right_top);
            DoubleVector2D pointTwo = this.GetCoordinatesInGlobalReferenceSystem(left_bottom);
            DoubleParallelogram outputParallelogram = new DoubleParallelogram(pointZero, pointOne, pointTwo);
            return (IntParallelogram)outputParallelogram;

        }

        /// <summary>
        /// Merges several parallelograms into one that covers them. A null or empty list gives
        /// null, and a single entry is returned as the same instance. With more entries the code
        /// either takes an axis-aligned union of their bounds or aligns all entries to one average
        /// direction and spans them in that frame.
        /// </summary>
        public static IntParallelogram GetSurroundingParallelogramOfNearlyParallelRectangularInputObjects(List<IntParallelogram> inputGeos)
        {

            IntParallelogram surroundingParallelogram = null;
            if (inputGeos != null)
            {
                if (inputGeos.Count > 1)
                {
                    // similarAngles starts true, so when the first entry is null or has E1.X equal
                    // to zero the slope scan is skipped and the aligned branch is taken.
                    bool similarAngles = true;
                    bool stillNotEvaluated = false;

                    if (inputGeos[0] != null)
                    {
                        if (inputGeos[0].E1.X != 0)
                        {
                            double tanOfFirstEntry = (double)inputGeos[0].E1.Y / (double)inputGeos[0].E1.X;
                            double tanOfOtherEntry = 0.0;

                            foreach (IntParallelogram item in inputGeos)
                            {
                                if (item != null)
                                {
                                    if (item.E1.X != 0)
                                    {
                                        tanOfOtherEntry = (double)item.E1.Y / (double)item.E1.X;
                                        // stillNotEvaluated turns true when any item has an
                                        // exactly horizontal E1 pointing toward positive X.
                                        if (tanOfOtherEntry == 0 && item.E1.X > 0)
                                        {
                                            stillNotEvaluated = true;
                                        }
                                    }
                                }
                                // Items that are null or have E1.X equal to zero are still
                                // compared here, using the slope left from the previous item (0.0
                                // at the start). A slope difference above 0.05 clears
                                // similarAngles; for example first slope 0.0 against E1 (100, 10),
                                // slope 0.1.
                                if (Math.Abs(tanOfOtherEntry - tanOfFirstEntry) > 0.05)
                                {
                                    similarAngles = false;
                                }
                            }
                        }
                    }

                    // not all normal vectors of given rectangles are in a reasonable angle range to the rectangle of the first entry
                    if (!similarAngles && stillNotEvaluated != false)
                    {
                        // The union branch runs only when slopes differ and at least one item is
                        // horizontal and rightward. The first entry is non-null here, because a
                        // null first entry keeps similarAngles true. It collects the smallest
                        // Left, largest Right, largest Bottom and smallest Top over the non-null
                        // items.
                        int left, right, bottom, top;
                        left = inputGeos[0].Left;
                        right = inputGeos[0].Right;
                        bottom = inputGeos[0].Bottom;
                        top = inputGeos[0].Top;

                        foreach (var item in inputGeos)
                        {
                            if (item != null)
                            {
                                if (item.Left < left)
                                {
                                    left = item.Left;
                                }
                                if (item.Right > right)
                                {
                                    right = item.Right;
                                }
                                if (item.Bottom > bottom)
                                {
                                    bottom = item.Bottom;
                                }
                                if (item.Top < top)
                                {
                                    top = item.Top;
                                }
                            }
                        }

                           
                        // Corners go top-left, top-right, bottom-left through the validating
                        // constructor, which throws Hint when they do not give a positive E1 % E2.
                        IntVector2D pos0 = new IntVector2D(left, top);
                        IntVector2D pos1 = new IntVector2D(right, top);
                        IntVector2D pos2 = new IntVector2D(left, bottom);

                        surroundingParallelogram = new IntParallelogram(pos0, pos1, pos2);
                    }
                    else
                    {
                        // Aligned branch: SmoothRectangleList returns rectangles sharing one
                        // averaged direction, so every non-null entry has the same edge directions
                        // as the first.
                        List<DoubleParallelogram> outputGeos = null;

                        //alle Winkel zur X-Achse werden angeglichen
                        SmoothRectangleList(inputGeos, out outputGeos);

                        // create surrounding pgram out of smoothed rectangles of class doubleParallelogram
                        DoubleParallelogram firstEntry = outputGeos[0];
                        // A null first entry leaves the result null even when later entries exist.
                        if (firstEntry != null)
                        {
                            double norm1 = firstEntry.E1.Norm();
                            double norm2 = firstEntry.E2.Norm();
                            DoubleVector2D direction1 = new DoubleVector2D(firstEntry.E1.X / norm1, firstEntry.E1.Y / norm1);
                            DoubleVector2D direction2 = new DoubleVector2D(firstEntry.E2.X / norm2, firstEntry.E2.Y / norm2);
                            // Directions within 0.01 per component of an exact axis pair are
                            // replaced by that pair before the frame is built.
                            CorrectSlightlyDistortedStandardardDirections(ref direction1, ref direction2);
                            DoubleMatrix2D coordTrafo = DoubleMatrix2D.CoordinateTransform(direction1, direction2);

                            // The extents start as the first entry's own box in its frame, [0,
                            // norm1] by [0, norm2], since its P1 and P2 map to (norm1, 0) and (0,
                            // norm2).
                            DoubleVector2D testPoint0 = new DoubleVector2D(0.0, 0.0);
                            DoubleVector2D testPoint1 = new DoubleVector2D(norm1, 0.0);
                            DoubleVector2D testPoint2 = new DoubleVector2D(0.0, norm2);
                            double minX = testPoint0.X;
                            double maxX = testPoint1.X;
                            double minY = testPoint0.Y;
                            double maxY = testPoint2.Y;


                            // Because every smoothed entry shares this frame, apart from the
                            // snapping, its P0 is its smallest local corner while P1 and P2 give
                            // its largest local X and Y, so only those three corners are read.
                            // Example: first entry E1 length 10, another entry whose P0 lies 20
                            // along direction1 with E1 length 5 gives maxX 25 and a span of 25.
                            foreach (DoubleParallelogram item in outputGeos)
                            {
                                if (item != null)
                                {
                                    DoubleVector2D temporary0 = item.P0 - firstEntry.P0;
                                    DoubleVector2D coordinate0 = coordTrafo * temporary0;

                                    if (Constants.IsLessWithTolerance(coordinate0.X, minX))
                                    {
                                        minX = coordinate0.X;
                                    }
                                    if (Constants.IsLessWithTolerance(coordinate0.Y, minY))
                                    {
                                        minY = coordinate0.Y;
                                    }

                                    DoubleVector2D temporary1 = (item.P1 - firstEntry.P0);
                                    DoubleVector2D coordinate1 = (coordTrafo * temporary1);

                                    if (Constants.IsGreaterWithTolerance(coordinate1.X, maxX))
                                    {
                                        maxX = coordinate1.X;
                                    }

                                    DoubleVector2D temporary2 = (item.P2 - firstEntry.P0);
                                    DoubleVector2D coordinate2 = (coordTrafo * temporary2);

                                    if (Constants.IsGreaterWithTolerance(coordinate2.Y, maxY))
                                    {
                                        maxY = coordinate2.Y;
                                    }

                                }
                            }
                            // The local extents become global corners measured from firstEntry.P0,
                            // rounded by the IntVector2D casts; the constructor validates them and
                            // can throw Hint.
                            DoubleVector2D surPoint0 = firstEntry.P0 + minX * direction1 + minY * direction2;
                            DoubleVector2D surPoint1 = surPoint0 + (-minX + maxX) * direction1;
                            DoubleVector2D surPoint2 = surPoint0 + (-minY + maxY) * direction2;

                            surroundingParallelogram = new IntParallelogram((IntVector2D)surPoint0, (IntVector2D)surPoint1, (IntVector2D)surPoint2);

                        }


                    }
                }
                else if (inputGeos.Count == 1)
                {
                    // The single entry itself is returned, not a copy, and it may be null.
                    surroundingParallelogram = inputGeos[0];
                }

            }
            return surroundingParallelogram;

        }

        /// <summary>
        /// Snaps an almost axis-aligned shape onto the axes. GetDirection picks the compass axis
        /// for E1, and when E1 is within about one degree of it (cosine above 0.999848) but not
        /// exactly on it, P1 and P2 are rebuilt from P0. They keep the original edge lengths but
        /// lie along that axis and its perpendicular, so any shear is dropped too. In all other
        /// cases this same instance is returned.
        /// </summary>
        public IntParallelogram CorrectSmallDistortions()
        {
            Compass thisDirection = this.GetDirection();

            IntParallelogram outputGeoCorrected = this;
            switch (thisDirection)
            {
                case Compass.East:
                    {
                        // In each case the variable named e2 is the axis E1 snaps to and e1 the
                        // axis for E2; East uses positive X and positive Y. Example: P0 (0, 0), P1
                        // (1000, 10), P2 (-10, 500) gives cosine about 0.99995, so P1 becomes
                        // (1000, 0) and P2 (0, 500).
                        IntVector2D e2 = new IntVector2D(1, 0);
                        IntVector2D e1 = new IntVector2D(0, 1);

                        double norm1 = this.E1.Norm();
                        double scalarP1 = (this.E1) * e2 / norm1;
                        if (scalarP1 != 1.0 && scalarP1 > 0.999848) // < ~1°
                        {
                            // The rebuilt corners are rounded by the IntVector2D casts and
                            // validated by the constructor, which can throw Hint.
                            IntVector2D P1new = this.P0 + (IntVector2D)(norm1 * e2);
                            double norm2 = this.E2.Norm();
                            IntVector2D P2new = this.P0 + (IntVector2D)(norm2 * e1);

                            outputGeoCorrected = new IntParallelogram(this.P0, P1new, P2new);
                        }
                    }
                    break;
                case Compass.North:
                    {
                        // North: E1 snaps to negative Y and E2 to positive X.
                        IntVector2D e2 = new IntVector2D(0, -1);
                        IntVector2D e1 = new IntVector2D(1, 0);

                        double norm1 = this.E1.Norm();
                        double scalarP1 = (this.E1) * e2 / norm1;
                        if (scalarP1 != 1.0 && scalarP1 > 0.999848) // < ~1°
                        {
                            IntVector2D P1new = this.P0 + (IntVector2D)(norm1 * e2);
                            double norm2 = this.E2.Norm();
                            IntVector2D P2new = this.P0 + (IntVector2D)(norm2 * e1);

                            outputGeoCorrected = new IntParallelogram(this.P0, P1new, P2new);
                        }
                    }
                    break;
                case Compass.West:
                    {
                        // West: E1 snaps to negative X and E2 to negative Y.
                        IntVector2D e2 = new IntVector2D(-1, 0);
                        IntVector2D e1 = new IntVector2D(0, -1);

                        double norm1 = this.E1.Norm();
                        double scalarP1 = (this.E1) * e2 / norm1;
                        if (scalarP1 != 1.0 && scalarP1 > 0.999848) // < ~1°
                        {
                            IntVector2D P1new = this.P0 + (IntVector2D)(norm1 * e2);
                            double norm2 = this.E2.Norm();
                            IntVector2D P2new = this.P0 + (IntVector2D)(norm2 * e1);

                            outputGeoCorrected = new IntParallelogram(this.P0, P1new, P2new);
                        }
                    }
                    break;
                case Compass.South:
                    {
                        // South: E1 snaps to positive Y and E2 to negative X.
                        IntVector2D e2 = new IntVector2D(0, 1);
                        IntVector2D e1 = new IntVector2D(-1, 0);

                        double norm1 = this.E1.Norm();
                        double scalarP1 = this.E1 * e2 / norm1;
                        if (scalarP1 != 1.0 && scalarP1 > 0.999848) // < ~1°
                        {
                            IntVector2D P1new = this.P0 + (IntVector2D)(norm1 * e2);
                            double norm2 = this.E2.Norm();
                            IntVector2D P2new = this.P0 + (IntVector2D)(norm2 * e1);

                            outputGeoCorrected = new IntParallelogram(this.P0, P1new, P2new);
                        }
                    }
                    break;

                default:
                    break;
            }



            return outputGeoCorrected;
        }

        /// <summary>
        /// Cuts the shape into n pieces of equal length along E1, each keeping the full E2. It
        /// requires norm1 / 2 to exceed n beyond tolerance, so every piece is longer than two
        /// units; otherwise it throws Hint with MaxRecursionDepth. Example: E1 (100, 0) and n = 3
        /// gives piece length 33.33, with pieces starting at offsets 0, 33.33 and 66.67 before
        /// rounding.
        /// </summary>
        public List<IntParallelogram> nSplitHorizontally(int n)
        {
            List<IntParallelogram> output = new List<IntParallelogram>();
            IntVector2D originalHorizontalVector = this.E1;
            double norm1 = originalHorizontalVector.l2_Norm();
            DoubleVector2D e1 = (1.0 / norm1) * originalHorizontalVector;

            if (Constants.IsGreaterWithTolerance(norm1 / 2.0, (double)n))
            {
                DoubleVector2D newE1 = (norm1 / n) * e1;
                IntVector2D point0New, point1New, point2New;
                IntParallelogram newPgram;

                // The first n - 1 pieces are built from rounded points. The last one is built
                // separately so that it ends exactly at the original P1 and rounding cannot
                // shorten the total.
                for (int index = 0; index < n - 1; index++)
                {
                    point0New = (IntVector2D)(this.Point0 + index * newE1);
                    point1New = (IntVector2D)(point0New + newE1);
                    point2New = point0New + this.E2;

                    newPgram = new IntParallelogram(point0New, point1New, point2New);
                    output.Add(newPgram);
                }
                point0New = (IntVector2D)(this.Point0 + (n - 1) * newE1);
                point1New = this.P1;
                point2New = point0New + this.E2;

                newPgram = new IntParallelogram(point0New, point1New, point2New);
                output.Add(newPgram);

                return output;

            }
            else
            {
                throw new Hint(HintType.MaxRecursionDepth);
            }
        }

        /// <summary>
        /// Tests whether other spans this shape's width by a margin of ratio times the smaller of
        /// the two widths. other.P0 is measured from the line along E2 through this.P1, and
        /// other.P1 from the line along E2 through this.P0. The distances are compared with a
        /// negative bound, so they carry a sign. True needs other.P0 at least the margin on the
        /// negative side of the first line and other.P1 at least the margin on the positive side of
        /// the second.
        /// </summary>
        public bool OverlapsParallelRectangleInHorizontalDirection(IntParallelogram other, double ratio)
        {
            double thisWidth = this.GetWidth();
            double otherWidth = other.GetWidth();
            double minWidth = thisWidth < otherWidth ? thisWidth : otherWidth;
            double distanceLimit = ratio * minWidth;
            IntVector2D otherP0 = (IntVector2D)other.P0;
            IntVector2D otherP1 = (IntVector2D)other.P1;
            double distX0 = otherP0.GetAbsoluteDistanceFromLine((IntVector2D)this.P1, (IntVector2D)this.E2);
            double distX1 = otherP1.GetAbsoluteDistanceFromLine((IntVector2D)this.P0, (IntVector2D)this.E2);
            if (distX0 <= (-distanceLimit) && distX1 >= distanceLimit)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Classifies P1 - P0 by its larger component, with horizontal winning ties; positive X is
        /// East and positive Y is South. Examples: (3, -5) is North, (4, 4) is East, (-4, 4) is
        /// West, and a zero E1 gives West because deltaX is not positive.
        /// </summary>
        public Compass GetDirection()
        {
            Compass direction = Compass.East; //default value 

            int deltaX = this.P1.X - this.P0.X;
            int deltaY = this.P1.Y - this.P0.Y;

            if (Math.Abs(deltaX) >= Math.Abs(deltaY))
            {
                if (deltaX > 0)
                {
                    direction = Compass.East;
                }
                else
                {
                    direction = Compass.West;
                }
            }
            else
            {
                if (deltaY > 0)
                {
                    direction = Compass.South;
                }
                else
                {
                    direction = Compass.North;
                }
            }
            return direction;
        }


        #endregion

        #region explicit type conversions
        /// <summary>
        /// Widens each stored corner to doubles; the GetRelativePosition overloads taking double
        /// shapes rely on this conversion.
        /// </summary>
        public static implicit operator DoubleParallelogram(IntParallelogram iPgram)
        {
            DoubleVector2D dP0 = (DoubleVector2D)iPgram.Point0;
            DoubleVector2D dP1 = (DoubleVector2D)iPgram.Point1;
            DoubleVector2D dP2 = (DoubleVector2D)iPgram.Point2;
            return new DoubleParallelogram(dP0, dP1, dP2);
        }

        /// <summary>
        /// Rounds the three corners, then uses the double shape's direction to push P1 and P2 at
        /// least one unit away from P0 along the axes checked below. This keeps thin shapes from
        /// rounding to a zero edge that the validating constructor would reject. Example: an East
        /// shape whose corners all round to (0, 0) gets P1 (1, 0) and P2 (0, 1).
        /// </summary>
        public static explicit operator IntParallelogram(DoubleParallelogram dPgram)
        {
            IntVector2D iP0 = (IntVector2D)dPgram.P0;
            IntVector2D iP1 = (IntVector2D)dPgram.P1;
            IntVector2D iP2 = (IntVector2D)dPgram.P2;

            int P1X, P1Y, P2X, P2Y;
            Compass dPgramDirection = dPgram.GetDirection();
            switch (dPgramDirection)
            {
                case Compass.NorthEast:
                case Compass.SouthEast:
                case Compass.East:
                    // Eastward: P1.X at least P0.X + 1 and P2.Y at least P0.Y + 1.
                    P1X = Math.Max(iP0.X + 1, iP1.X);
                    P1Y = iP1.Y;
                    P2X = iP2.X;
                    P2Y = Math.Max(iP0.Y + 1, iP2.Y);
                    break;
                case Compass.NorthWest:
                case Compass.SouthWest:
                case Compass.West:
                    // Westward: P1.X at most P0.X - 1 and P2.Y at most P0.Y - 1.
                    P1X = Math.Min(iP0.X - 1, iP1.X);
                    P1Y = iP1.Y;
                    P2X = iP2.X;
                    P2Y = Math.Min(iP0.Y - 1, iP2.Y);
                    break;
                // North: P1.Y at most P0.Y - 1 and P2.X at least P0.X + 1, matching the North axes
                // of CorrectSmallDistortions.
                case Compass.North:
                    P1X = iP1.X;
                    P1Y = Math.Min(iP0.Y - 1, iP1.Y);
                    P2X = Math.Max(iP0.X + 1, iP2.X);
                    P2Y = iP2.Y;
                    break;
                // South and any other direction: P1.Y at least P0.Y + 1 and P2.X at most P0.X - 1.
                case Compass.South:
                default:
                    P1X = iP1.X;
                    P1Y = Math.Max(iP0.Y + 1, iP1.Y);
                    P2X = Math.Min(iP0.X - 1, iP2.X);
                    P2Y = iP2.Y;
                    break;
            }
            IntVector2D iP1New = new IntVector2D(P1X, P1Y);
            IntVector2D iP2New = new IntVector2D(P2X, P2Y);

            return new IntParallelogram(iP0, iP1New, iP2New);
        }

        /// <summary>
        /// A paraxial rectangle becomes its top-left, top-right and bottom-left corners; the
        /// validating constructor throws Hint when these do not give a positive E1 % E2.
        /// </summary>
        public static implicit operator IntParallelogram(IntParaxialRectangle rectangle)
        {
            IntVector2D topLeft = new IntVector2D(rectangle.Left, rectangle.Top);
            IntVector2D topRight = new IntVector2D(rectangle.Right, rectangle.Top);
            IntVector2D bottomLeft = new IntVector2D(rectangle.Left, rectangle.Bottom);

            return new IntParallelogram(topLeft, topRight, bottomLeft);
        }
        #endregion
        #region private functions

        /// <summary>
        /// Tests each of this shape's four corners against other and each of other's corners
        /// against this, with indices 0 to 3 standing for P0 to P3. Boundary flags are written
        /// through out on every call, while enclosure flags are only ever set to true, never
        /// cleared.
        /// </summary>
        private void UpdatePositionInfo(IntParallelogram other, PositionInformation info)
        {
            if (other.Encloses(this.P0, out info.ThisCornerOnBoundaryOfOther[0]))
            {
                info.OtherEnclosesThisCorner[0] = true;
            }

            if (other.Encloses(this.P1, out info.ThisCornerOnBoundaryOfOther[1]))
            {
                info.OtherEnclosesThisCorner[1] = true;
            }

            if (other.Encloses(this.P2, out info.ThisCornerOnBoundaryOfOther[2]))
            {
                info.OtherEnclosesThisCorner[2] = true;
            }

            if (other.Encloses(this.P3, out info.ThisCornerOnBoundaryOfOther[3]))
            {
                info.OtherEnclosesThisCorner[3] = true;
            }

            if (this.Encloses(other.P0, out info.OtherCornerOnBoundaryOfThis[0]))
            {
                info.ThisEnclosesOtherCorner[0] = true;
            }

            if (this.Encloses(other.P1, out info.OtherCornerOnBoundaryOfThis[1]))
            {
                info.ThisEnclosesOtherCorner[1] = true;
            }

            if (this.Encloses(other.P2, out info.OtherCornerOnBoundaryOfThis[2]))
            {
                info.ThisEnclosesOtherCorner[2] = true;
            }

            if (this.Encloses(other.P3, out info.OtherCornerOnBoundaryOfThis[3]))
            {
                info.ThisEnclosesOtherCorner[3] = true;
            }
        }

        /// <summary>
        /// Classifies in a fixed priority. First come all of this shape's corners strictly inside
        /// other, then all of other's inside this, then all corners on boundaries, then every
        /// corner of this inside or on other. After that, any strict enclosure is PartialOverlap,
        /// any boundary contact is Touching, and everything else is Disjoint. Two identical shapes
        /// have every corner on the other's boundary and none strictly inside, so they reach
        /// Identical.
        /// </summary>
        private void EvaluatePositionInfo(IntParallelogram other, PositionInformation info, ref RelativePosition relPos)
        {
            if (info.OtherEnclosesThisCorner[0] && info.OtherEnclosesThisCorner[1] && info.OtherEnclosesThisCorner[2] && info.OtherEnclosesThisCorner[3])
            {
                relPos = RelativePosition.ThisInOther;
            }
            else if (info.ThisEnclosesOtherCorner[0] && info.ThisEnclosesOtherCorner[1] && info.ThisEnclosesOtherCorner[2] && info.ThisEnclosesOtherCorner[3])
            {
                relPos = RelativePosition.OtherInThis;
            }
            else if (info.ThisCornerOnBoundaryOfOther[0] && info.ThisCornerOnBoundaryOfOther[1] && info.ThisCornerOnBoundaryOfOther[2] && info.ThisCornerOnBoundaryOfOther[3])
            {
                // When all of this shape's corners sit on other's boundary but not all of other's
                // sit on this, this is treated as lying in other.
                if (info.OtherCornerOnBoundaryOfThis[0] && info.OtherCornerOnBoundaryOfThis[1] && info.OtherCornerOnBoundaryOfThis[2] && info.OtherCornerOnBoundaryOfThis[3])
                {
                    relPos = RelativePosition.Identical;
                }
                else
                {
                    relPos = RelativePosition.ThisInOther;
                }
            }
            else if (info.OtherCornerOnBoundaryOfThis[0] && info.OtherCornerOnBoundaryOfThis[1] && info.OtherCornerOnBoundaryOfThis[2] && info.OtherCornerOnBoundaryOfThis[3])
            {
                relPos = RelativePosition.OtherInThis;
            }
            else if ((info.OtherEnclosesThisCorner[0] || info.ThisCornerOnBoundaryOfOther[0]) && (info.OtherEnclosesThisCorner[1] || info.ThisCornerOnBoundaryOfOther[1]) &&
                     (info.OtherEnclosesThisCorner[2] || info.ThisCornerOnBoundaryOfOther[2]) && (info.OtherEnclosesThisCorner[3] || info.ThisCornerOnBoundaryOfOther[3]))
            {
                relPos = RelativePosition.ThisInOther;
            }
            else if (info.OtherEnclosesThisCorner[0] || info.OtherEnclosesThisCorner[1] || info.OtherEnclosesThisCorner[2] || info.OtherEnclosesThisCorner[3] ||
                     info.ThisEnclosesOtherCorner[0] || info.ThisEnclosesOtherCorner[1] || info.ThisEnclosesOtherCorner[2] || info.ThisEnclosesOtherCorner[3])
            {
                // Reached when a corner lies strictly inside either shape and no earlier test
                // held.
                relPos = RelativePosition.PartialOverlap;
            }
            else if (info.OtherCornerOnBoundaryOfThis[0] || info.OtherCornerOnBoundaryOfThis[1] || info.OtherCornerOnBoundaryOfThis[2] || info.OtherCornerOnBoundaryOfThis[3] ||
                     info.ThisCornerOnBoundaryOfOther[0] || info.ThisCornerOnBoundaryOfOther[1] || info.ThisCornerOnBoundaryOfOther[2] || info.ThisCornerOnBoundaryOfOther[3])
            {
                relPos = RelativePosition.Touching;
            }
            else
            {
                relPos = RelativePosition.Disjoint;
            }

            // Distance is the vector from this center to other's center, set whatever the
            // classification.
            info.Distance = other.Center - this.Center;
        }

        /// <summary>
        /// Rebuilds each entry as a rectangle in one shared direction: the unit E1 vectors of the
        /// non-null entries are averaged. Each entry keeps its P0 and edge lengths, with E1 laid
        /// along that average and E2 along its perpendicular. Null entries stay null at the same
        /// index so positions match the input. A single entry is converted unchanged, and an empty
        /// list yields an empty output.
        /// </summary>
        private static void SmoothRectangleList(List<IntParallelogram> inputGeos, out List<DoubleParallelogram> outputGeos)
        {
            outputGeos = new List<DoubleParallelogram>();
            // durchschnitt der gegebenen Winkel wird bestimmt
            double resultCosr = 0.0;
            double resultSinr = 0.0;
            // Divisor for the average; decremented once per null entry.
            int nOfResult = inputGeos.Count;
            if (inputGeos.Count > 1)
            {
                //cos kommt aus dem Skalarprodukt, sin kommt aus der Grundlinie Y+ für p0+p1
                foreach (var item in inputGeos)
                {
                    if (item != null)
                    {

                        double norm1 = item.E1.Norm();
                        resultCosr += item.E1.X / norm1;
                        resultSinr += item.E1.Y / norm1;
                    }
                    else
                    {
                        nOfResult--;
                    }
                }

                if (nOfResult > 0)
                {
                    // If the unit vectors cancel out, as with E1 (10, 0) and (-10, 0), the
                    // direction falls back to positive X. Otherwise, for example, E1 (10, 0) and
                    // (0, 10) sum to (1, 1), average (0.5, 0.5) and normalize to about (0.7071,
                    // 0.7071).
                    if ((!Constants.IsEqualWithTolerance(resultCosr, 0.0)) || (!Constants.IsEqualWithTolerance(resultSinr, 0.0)))
                    {
                        resultCosr /= nOfResult;
                        resultSinr /= nOfResult;
                    }
                    else
                    {
                        resultCosr = 1.0;
                        resultSinr = 0.0;
                    }

                    // standardisierte direction aus den kosr/sinr werten
                    DoubleVector2D direction = new DoubleVector2D(resultCosr, resultSinr);
                    // Normalizing makes the division by nOfResult irrelevant to the direction;
                    // what matters is only that the sum was not near zero.
                    direction = (1.0 / direction.Norm()) * direction;
                    DoubleVector2D directionOrthogonal = direction.Perpendicular();

                    // erstellen neues PGramms

                    foreach (var item in inputGeos)
                    {
                        if (item != null)
                        {
                            double norm1 = item.E1.Norm();
                            double norm2 = item.E2.Norm();
                            DoubleVector2D lwin = new DoubleVector2D((double)item.P0.X, (double)item.P0.Y);
                            DoubleVector2D orin = lwin + norm1 * direction;

                            // Both rebuilt edges keep the entry's original lengths, so any shear
                            // of the input is removed while its P0 stays in place.
                            DoubleVector2D ulin = lwin + norm2 * directionOrthogonal;
                            DoubleParallelogram pgram = new DoubleParallelogram(lwin, orin, ulin);
                            outputGeos.Add(pgram);
                        }
                        else
                        {
                            outputGeos.Add((DoubleParallelogram)null);
                        }
                    }
                }
                else
                {
                    // Every entry was null: the output holds the same number of nulls, which the
                    // merge then reads as a null first entry.
                    for (int index = 0; index < inputGeos.Count; index++)
                    {
                        outputGeos.Add((DoubleParallelogram)null);
                    }
                    return;
                }
            }
            else if (inputGeos.Count == 1)
            {
                // A single entry is only widened to doubles, not realigned.
                outputGeos.Add((DoubleParallelogram)inputGeos[0]);
            }

        }

        /// <summary>
        /// If the two unit directions lie within 0.01 per component of one of four exact axis
        /// pairs, they are replaced by that pair; any other input is left as is. The pairs (1,
        /// 0)/(0, 1), (0, -1)/(1, 0), (-1, 0)/(0, -1) and (0, 1)/(-1, 0) are the E1/E2 axes
        /// CorrectSmallDistortions uses for East, North, West and South. Example: (0.99995,
        /// 0.00999) with (-0.00999, 0.99995) becomes (1, 0) with (0, 1).
        /// </summary>
        private static void CorrectSlightlyDistortedStandardardDirections(ref DoubleVector2D direction1, ref DoubleVector2D direction2)
        {

            if (direction1.X > 0.99 && direction1.X < 1.01 && direction1.Y > -0.01 && direction1.Y < 0.01 &&
                direction2.X > -0.01 && direction2.X < 0.01 && direction2.Y > 0.99 && direction2.Y < 1.01)
            {
                direction1 = new DoubleVector2D(1.0, 0.0);
                direction2 = new DoubleVector2D(0.0, 1.0);
            }
            else if (direction1.X > -0.01 && direction1.X < 0.01 && direction1.Y > -1.01 && direction1.Y < -0.99 &&
                direction2.X > 0.99 && direction2.X < 1.01 && direction2.Y > -0.01 && direction2.Y < 0.01)
            {
                direction1 = new DoubleVector2D(0.0, -1.0);
                direction2 = new DoubleVector2D(1.0, 0.0);

            }
            else if (direction1.X > -1.01 && direction1.X < -0.99 && direction1.Y > -0.01 && direction1.Y < 0.01 &&
                direction2.X > -0.01 && direction2.X < 0.01 && direction2.Y > -1.01 && direction2.Y < -0.99)
            {
                direction1 = new DoubleVector2D(-1.0, 0.0);
                direction2 = new DoubleVector2D(0.0, -1.0);

            }
            else if (direction1.X > -0.01 && direction1.X < 0.01 && direction1.Y > 0.99 && direction1.Y < 1.01 &&
                direction2.X > -1.01 && direction2.X < -0.99 && direction2.Y > -0.01 && direction2.Y < 0.01)
            {
                direction1 = new DoubleVector2D(0.0, 1.0);
                direction2 = new DoubleVector2D(-1.0, 0.0);

            }
        }
        #endregion

        /// <summary>
        /// Same corner as P3, computed as Point1 + Point2 - Point0.
        /// </summary>
        public IntVector2D Point3
        {
            get { return Point1 + Point2 - Point0; }
        }
    }
}
