/*
 * Represents an axis-aligned rectangle by four bounds, where Top is the smaller y and Bottom the
 * larger, with corners and center derived from them. The bounds constructor rejects a width or
 * height within tolerance of zero. The parallelogram-based constructors instead require an
 * axis-aligned parallelogram and take its corner extremes. Containment, intersection dimension and
 * the surrounding box of a collection are computed directly on the bounds. Relative position works
 * as in the parallelogram type: corner flags are gathered into a PositionInformation, with the
 * other shape viewed as a parallelogram, then classified, and comparisons against parallelograms
 * convert this rectangle and delegate.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using EvroLia.Messaging;

namespace EvroLia.Geometry
{
    /// <summary>
    /// Bounds are assigned only in constructors, and no member here changes them afterwards.
    /// </summary>
    public class DoubleParaxialRectangle
        : IGeometry<double, DoubleVector2D>
    {
        private double _left;
        private double _right;
        private double _top;
        private double _bottom;

        /// <summary>
        /// Arguments go in the order left, right, top, bottom, not left, top. Example: (0, 4, 0, 2)
        /// is 4 wide and 2 tall, while (0, 4, 2, 0) throws because bottom minus top is negative.
        /// </summary>
        public DoubleParaxialRectangle(double left, double right, double top, double bottom)
        {
            _left = left;
            _right = right;
            _top = top;
            _bottom = bottom;
            // Both checks compare against zero with tolerance, so a width or height of about the
            // tolerance also throws RectangleDimensionInconsistent.
            if (Constants.IsLessEqualWithTolerance(right - left, 0))
                throw new Hint(HintType.RectangleDimensionInconsistent);
            if (Constants.IsLessEqualWithTolerance(bottom - top, 0))
                throw new EvroLia.Messaging.Hint(HintType.RectangleDimensionInconsistent);
        }
        /// <summary>
        /// Copies the bounds of another rectangle and runs the size checks again.
        /// </summary>
        public DoubleParaxialRectangle(DoubleParaxialRectangle other)
            : this(other._left, other._right, other._top, other._bottom)
        {
        }

        public DoubleParaxialRectangle(DoubleParallelogram other)
        {
            Orientation temp;
            // A tilted shape throws RectangleDimensionInconsistent here. IsParaxial itself can
            // already throw OrientationMismatch for an axis-aligned shape with mixed edge signs.
            // The orientation it reports is discarded.
            if (!other.IsParaxial(out temp))
                throw new Hint(HintType.RectangleDimensionInconsistent);
            // Takes the extremes of the corners, so every paraxial orientation gives Left not above
            // Right and Top not above Bottom.
            _left = Math.Min(Math.Min(other.P0.X, other.P1.X), Math.Min(other.P2.X, other.P3.X));
            _right = Math.Max(Math.Max(other.P0.X, other.P1.X), Math.Max(other.P2.X, other.P3.X));
            _top = Math.Min(Math.Min(other.P0.Y, other.P1.Y), Math.Min(other.P2.Y, other.P3.Y));
            _bottom = Math.Max(Math.Max(other.P0.Y, other.P1.Y), Math.Max(other.P2.Y, other.P3.Y));
        }

        public DoubleParaxialRectangle(DoubleVector2D p0, DoubleVector2D p1, DoubleVector2D p2)
        {
            // Builds a temporary parallelogram, so the three points must first pass its
            // orientation check, then the same axis-alignment test and extreme-taking as the
            // constructor above.
            DoubleParallelogram paralellogram = new DoubleParallelogram(p0, p1, p2);
            Orientation temp;
            if (!paralellogram.IsParaxial(out temp))
                throw new Hint(HintType.RectangleDimensionInconsistent);
            _left = Math.Min(Math.Min(paralellogram.P0.X, paralellogram.P1.X), Math.Min(paralellogram.P2.X, paralellogram.P3.X));
            _right = Math.Max(Math.Max(paralellogram.P0.X, paralellogram.P1.X), Math.Max(paralellogram.P2.X, paralellogram.P3.X));
            _top = Math.Min(Math.Min(paralellogram.P0.Y, paralellogram.P1.Y), Math.Min(paralellogram.P2.Y, paralellogram.P3.Y));
            _bottom = Math.Max(Math.Max(paralellogram.P0.Y, paralellogram.P1.Y), Math.Max(paralellogram.P2.Y, paralellogram.P3.Y));
        }

        public void FromString(string xmlValue)
        {
            // Parsing is not supported: every call throws NotImplementedException.
            throw new NotImplementedException("DoubleParaxialRectangle.FromString");
        }

        public double Left
        {
            get
            {
                return _left;
            }
        }

        public double Right
        {
            get
            {
                return _right;
            }
        }

        public double Top
        {
            get
            {
                return _top;
            }
        }

        public double Bottom
        {
            get
            {
                return _bottom;
            }
        }

        /// <summary>
        /// Each corner property builds a new vector from the bounds on every read.
        /// </summary>
        public DoubleVector2D TopLeft
        {
            get
            {
                return new DoubleVector2D(Left, Top);
            }
        }

        /// <summary>
        /// Origin is TopLeft, the same point the implicit conversion uses as P0 of the
        /// parallelogram.
        /// </summary>
        public DoubleVector2D Origin
        {
            get
            {
                return TopLeft;
            }
        }

        public DoubleVector2D TopRight
        {
            get
            {
                return new DoubleVector2D(Right, Top);
            }
        }

        public DoubleVector2D BottomLeft
        {
            get
            {
                return new DoubleVector2D(Left, Bottom);
            }
        }

        public DoubleVector2D BottomRight
        {
            get
            {
                return new DoubleVector2D(Right, Bottom);
            }
        }

        public DoubleVector2D Center
        {
            get
            {
                // Takes the midpoint of each pair of bounds. Example: left 2, right 6, top 0 and
                // bottom 2 give (4, 1).
                double x_value = _left + (_right - _left) / 2;
                double y_value = _top + (_bottom - _top) / 2;
                return new DoubleVector2D(x_value, y_value);
            }
        }

        public int NumberOfCorners
        {
            get
            {
                return 4;
            }
        }

        /// <summary>
        /// Follows the same contract as the parallelogram version: true only strictly inside, and
        /// on an edge within tolerance it returns false with boundary set. Example with bounds
        /// (0,4,0,2): (2,1) is enclosed, (4,1) is boundary, and (5,1) is neither.
        /// </summary>
        public bool Encloses(DoubleVector2D P, out bool boundary)
        {
            bool encloses = false;
            boundary = false;
            // The inclusive range test runs first, so only points inside or on the edges reach the
            // boundary check.
            if (Constants.IsGreaterEqualWithTolerance(P.X, Left) && Constants.IsLessEqualWithTolerance(P.X, Right) && Constants.IsGreaterEqualWithTolerance(P.Y, Top) && Constants.IsLessEqualWithTolerance(P.Y, Bottom))
            {
                if (Constants.IsEqualWithTolerance(P.X, Left) || Constants.IsEqualWithTolerance(P.X, Right) || Constants.IsEqualWithTolerance(P.Y, Top) || Constants.IsEqualWithTolerance(P.Y, Bottom))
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

        /**
         * This function checks whether another rectangle intersects with this rectangle.
         * If they intersect it sets the output as well.
         */
        public bool Intersects(DoubleParaxialRectangle other, out short intersectionDimension)
        {
            // The initial true is overwritten on every path below.
            bool intersects = true;

            // xmin is the larger left bound and xmax the smaller right bound, which together give
            // the x overlap. When two bounds are within tolerance, the other rectangle's value is
            // taken. Example: (0,4,0,2) and (4,6,1,3) give xmin = xmax = 4 and a y overlap from 1
            // to 2, so the contact is 1D.
            double xmin =
                Constants.IsGreaterWithTolerance(_left, other.Left)
                ? _left : other.Left;
            double xmax =
                Constants.IsLessWithTolerance(_right, other.Right)
                ? _right : other.Right;

            // With a positive overlap width, the y overlap decides the result: an area (2D), a
            // shared horizontal edge segment (1D), or no contact.
            if (Constants.IsLessWithTolerance(xmin, xmax))
            {
                // intersection has a width
                double ymin =
                    Constants.IsGreaterWithTolerance(_top, other.Top)
                    ? _top : other.Top;
                double ymax =
                    Constants.IsLessWithTolerance(_bottom, other.Bottom)
                    ? _bottom : other.Bottom;

                if (Constants.IsLessWithTolerance(ymin, ymax))
                {
                    // two dimensional intersection
                    intersectionDimension = (short)Dimension._2D;
                    intersects = true;
                }
                else if (Constants.IsEqualWithTolerance(ymin, ymax))
                {
                    // intersection is one dimensional
                    intersectionDimension = (short)Dimension._1D;
                    intersects = true;
                }
                else
                {
                    // defective intersection
                    intersectionDimension = -1;
                    intersects = false;
                }
            }
            else if (Constants.IsEqualWithTolerance(xmin, xmax))
            {
                // intersection is a line
                double ymin =
                    Constants.IsGreaterWithTolerance(_top, other.Top)
                    ? _top : other.Top;
                // With an x overlap of zero width, the rectangles meet along a vertical line. The
                // y overlap then decides between a segment (1D) and a single corner point (0D).
                double ymax =
                    Constants.IsLessWithTolerance(_bottom, other.Bottom)
                    ? _bottom : other.Bottom;

                if (Constants.IsLessWithTolerance(ymin, ymax))
                {
                    // intersection is one dimensional
                    intersectionDimension = (short)Dimension._1D;
                    intersects = true;
                }
                else if (Constants.IsEqualWithTolerance(ymin, ymax))
                {
                    // intersection is a point
                    intersectionDimension = (short)Dimension._0D;
                    intersects = true;
                }
                else
                {
                    // defective intersection
                    intersectionDimension = -1;
                    intersects = false;
                }
            }
            else
            {
                // When the rectangles are separate in x, y is never examined and the dimension is
                // −1.
                intersectionDimension = -1;
                intersects = false;
            }

            return intersects;
        }

        public RelativePosition GetRelativePosition(DoubleParaxialRectangle other, out PositionInformation info)
        {
            RelativePosition relPos = RelativePosition.Unknown;

            // A fresh PositionInformation is needed on each call, since only true enclose flags
            // are ever written into it.
            info = new PositionInformation(4, 4);

            // other is passed where a DoubleParallelogram is expected, so it goes through the
            // implicit conversion. This rectangle's corners are tested with parallelogram
            // containment, and this rectangle's Encloses tests the other's corners in return.
            UpdatePositionInfo(other, info);
            EvaluatePositionInfo(other, info, ref relPos);
            
            return relPos;
        }

        public RelativePosition GetRelativePosition(IntParaxialRectangle other, out PositionInformation info)
        {
            DoubleParaxialRectangle otherPara = (DoubleParaxialRectangle)other;
            return GetRelativePosition(otherPara, out info);
        }

        public RelativePosition GetRelativePosition(DoubleParallelogram other, out PositionInformation info)
        {
            // This rectangle becomes the parallelogram side of the comparison, so the result still
            // describes this shape relative to other.
            return ((DoubleParallelogram)this).GetRelativePosition(other, out info);
        }

        public RelativePosition GetRelativePosition(IntParallelogram other, out PositionInformation info)
        {
            // Both shapes are converted to DoubleParallelogram and compared there.
            DoubleParallelogram thisPara = (DoubleParallelogram)this;
            DoubleParallelogram otherPara = (DoubleParallelogram)other;
            return thisPara.GetRelativePosition(otherPara, out info);
        }

        public static DoubleParaxialRectangle GetSurroundingRectangle(ICollection<DoubleParaxialRectangle> rectangles)
        {
            // The bounds start at the extreme double values, so the first rectangle replaces all
            // four. On an empty collection they reach the constructor unchanged with right below
            // left, and its width check rejects them. A value within tolerance of the current
            // bound does not replace it.
            double xmin = Double.MaxValue;
            double xmax = Double.MinValue;
            double ymin = Double.MaxValue;
            double ymax = Double.MinValue;
            foreach (DoubleParaxialRectangle rectangle in rectangles)
            {
                if (Constants.IsLessWithTolerance(rectangle.Left, xmin))
                    xmin = rectangle.Left;
                if (Constants.IsGreaterWithTolerance(rectangle.Right, xmax))
                    xmax = rectangle.Right;
                if (Constants.IsLessWithTolerance(rectangle.Top, ymin))
                    ymin = rectangle.Top;
                if (Constants.IsGreaterWithTolerance(rectangle.Bottom, ymax))
                    ymax = rectangle.Bottom;
            }
            // Example: (0,4,0,2) and (3,6,−1,1) give a surrounding rectangle of (0,6,−1,2).
            return new DoubleParaxialRectangle(xmin, xmax, ymin, ymax);
        }

        /**
	     * Update info about position in terms of contained corners. 
	     */
        private void UpdatePositionInfo(DoubleParallelogram other, PositionInformation info)
        {
            // Builds this rectangle's corners in the same role order as the parallelogram's P0 to
            // P3: TopLeft, TopRight, BottomLeft, BottomRight.
            DoubleVector2D p0 = new DoubleVector2D(_left, _top);
            DoubleVector2D p1 = new DoubleVector2D(_right, _top);
            DoubleVector2D p2 = new DoubleVector2D(_left, _bottom);
            DoubleVector2D p3 = new DoubleVector2D(_right, _bottom);
            //define the corner of the second block
            if (other.Encloses(p0, out info.ThisCornerOnBoundaryOfOther[(int)Corners.TopLeft]))
                info.OtherEnclosesThisCorner[(int)Corners.TopLeft] = true;
            // As in the parallelogram version, the boundary flag is written through out into the
            // array slot, and the enclose flag is set only on a true return.
            if (other.Encloses(p1, out info.ThisCornerOnBoundaryOfOther[(int)Corners.TopRight]))
                info.OtherEnclosesThisCorner[(int)Corners.TopRight] = true;
            if (other.Encloses(p2, out info.ThisCornerOnBoundaryOfOther[(int)Corners.BottomLeft]))
                info.OtherEnclosesThisCorner[(int)Corners.BottomLeft] = true;
            if (other.Encloses(p3, out info.ThisCornerOnBoundaryOfOther[(int)Corners.BottomRight]))
                info.OtherEnclosesThisCorner[(int)Corners.BottomRight] = true;

            //define the contained corners of the base block
            if (Encloses(other.P0, out info.OtherCornerOnBoundaryOfThis[(int)Corners.TopLeft]))
                info.ThisEnclosesOtherCorner[(int)Corners.TopLeft] = true;
            // other.P3 is the derived fourth corner of the other parallelogram.
            if (Encloses(other.P1, out info.OtherCornerOnBoundaryOfThis[(int)Corners.TopRight]))
                info.ThisEnclosesOtherCorner[(int)Corners.TopRight] = true;
            if (Encloses(other.P2, out info.OtherCornerOnBoundaryOfThis[(int)Corners.BottomLeft]))
                info.ThisEnclosesOtherCorner[(int)Corners.BottomLeft] = true;
            if (Encloses(other.P3, out info.OtherCornerOnBoundaryOfThis[(int)Corners.BottomRight]))
                info.ThisEnclosesOtherCorner[(int)Corners.BottomRight] = true;
        }

        /**
         * Update the relative position. 
         */
        private void EvaluatePositionInfo(DoubleParaxialRectangle other, PositionInformation info, ref RelativePosition relPos)
        {
            // Uses the same ladder as the parallelogram's EvaluatePositionInfo, in the same order.
            // Two equal rectangles put every corner on the other's boundary and none strictly
            // inside, so they skip the first two tests and reach Identical.
            if (info.OtherEnclosesThisCorner[(int)Corners.TopLeft]
                && info.OtherEnclosesThisCorner[(int)Corners.TopRight]
                && info.OtherEnclosesThisCorner[(int)Corners.BottomLeft]
                && info.OtherEnclosesThisCorner[(int)Corners.BottomRight])
                relPos = RelativePosition.ThisInOther;
            else if (info.ThisEnclosesOtherCorner[(int)Corners.TopLeft]
                && info.ThisEnclosesOtherCorner[(int)Corners.TopRight]
                && info.ThisEnclosesOtherCorner[(int)Corners.BottomLeft]
                && info.ThisEnclosesOtherCorner[(int)Corners.BottomRight])
            {
                relPos = RelativePosition.OtherInThis;
            }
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
            {
                // Reached when all of the other's corners lie on this rectangle's boundary but not
                // all of this rectangle's corners lie on the other's.
                relPos = RelativePosition.OtherInThis;
            }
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

            // Distance points from this center to the other's center.
            info.Distance = other.Center - Center;
        }
    }
}
