using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Shapes;

using ImageGear.ART;
using ImageGear.Core;

namespace ImageGear.ART.Windows.Controls
{
    /// <summary>
    ///  It takes in an array of points and calculates Bezier Points according to the given
    ///  tensions.
    /// </summary>
    internal class CardinalSplineHelper
    {
        #region Constructors
        /// <summary>
        /// Set the cardinalPoints from the array
        /// </summary>
        /// <param name="cardinalPoints">a list of points</param>
        public CardinalSplineHelper(ImGearDoublePoint[] cardinalPoints)
        {
            this.CardinalPoints = cardinalPoints;
            this.Tension = 0.5;
            this.IsClosed = false;
        }

        #endregion Constructors

        #region Public properties

        /// <summary>
        /// keep a list of points from mouse events
        /// </summary>
        public ImGearDoublePoint[] CardinalPoints { get; set; }

        /// <summary>
        /// the tension of the curve
        /// </summary>
        public double Tension { get; set; }

        /// <summary>
        /// is the curve closed or not
        /// </summary>
        public bool IsClosed { get; set; }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// computes the Bezier points for the given set of cardinal points (points given by mouse events)
        /// </summary>
        /// <returns>an array of ImGearDoublePoint</returns>
        public ImGearDoublePoint[] BezierPoints()
        {
            int nItems;
            // A tension of 0.5 gives control points one sixth of the way along the neighbour
            // chord.
            double coef = Tension * (1.0 / 3.0);
            if (IsClosed)
            {
                // Open curves need 3n-2 points: n anchors plus two control points per segment;
                // closed curves add a segment back to the start, e.g. 4 points give 10 open or 13
                // closed.
                nItems = (CardinalPoints.Length + 1) * 3 - 2;
            }
            else
            {
                nItems = (CardinalPoints.Length) * 3 - 2;
            }

            ImGearDoublePoint[] beziers = new ImGearDoublePoint[nItems];

            if (!IsClosed)
            {
                beziers[0] = CardinalPoints[0];
                beziers[1] = EndPoint(CardinalPoints[0], CardinalPoints[1], coef);
            }

            // Open curves skip the last segment here because its end control points are set
            // afterwards; fewer than two points leaves the array too short and indexes fail.
            for (int n = 0; n < CardinalPoints.Length - ((IsClosed) ? 1 : 2); n++)
            {
                ImGearDoublePoint[] tmp = BezierControlPoints(new ImGearDoublePoint[]{
                    CardinalPoints[n], 
                    CardinalPoints[n + 1], 
                    CardinalPoints[(n+2) %CardinalPoints.Length]}, coef);

                beziers[3 * n + 2] = tmp[0];
                beziers[3 * n + 3] = CardinalPoints[n + 1];
                beziers[3 * n + 4] = tmp[1];
            }

            if (IsClosed)
            {
                ImGearDoublePoint[] tmp = BezierControlPoints(new ImGearDoublePoint[]{
                    CardinalPoints[CardinalPoints.Length - 1], CardinalPoints[0], CardinalPoints[1]}, coef);

                beziers[nItems - 2] = tmp[0];
                // On a closed curve the first two entries are set after the loop, which leaves
                // them unset until now.
                beziers[0] = CardinalPoints[0];
                beziers[1] = tmp[1];
                beziers[nItems - 1] = beziers[0];
            }
            else
            {
                beziers[nItems - 2] = EndPoint(CardinalPoints[CardinalPoints.Length - 1], CardinalPoints[CardinalPoints.Length - 2], coef);
                beziers[nItems - 1] = CardinalPoints[CardinalPoints.Length - 1];
            }

            return beziers;
        }

        /// <summary>
        /// creates a path with the given set of points in inputPoints using a CardinalSpline helper 
        /// by setting its path geometry to the bezier points calculated by the CardinalSpline helper.
        /// </summary>
        /// <param name="inputPoints">an array of ImGearPoint</param>
        /// <param name="tension">the tension of the curve</param>
        /// <param name="color">the color of the path</param>
        /// <returns>a Path</returns>
        public static Path CreatePath(ImGearPoint[] inputPoints, double tension, Color color)
        {
            // Consecutive duplicates are removed first; two equal neighbours would give a
            // zero-length segment with coincident control points.
            ImGearDoublePoint[] points = new CardinalSplineHelper(RemoveDuplicates(inputPoints))
                {
                    Tension = tension,
                    IsClosed = false
                }.BezierPoints();

            // create the path
            Path path = new Path();
            PathGeometry pathgeometry = new PathGeometry();
            PathFigure pathfigure = new PathFigure();

            // Every segment uses three entries after the start point, matching the 3n-2 layout.
            for (int i = 1; i < points.Length; i += 3)
            {
                BezierSegment seg = new BezierSegment();

                seg.Point1 = ToPoint(points[i]);
                seg.Point2 = ToPoint(points[i + 1]);
                seg.Point3 = ToPoint(points[i + 2]);
                pathfigure.Segments.Add(seg);
            }
            pathfigure.IsClosed = false;
            pathfigure.IsFilled = false;
            pathfigure.StartPoint = ToPoint(points[0]);
            pathgeometry.Figures.Add(pathfigure);
            path.Data = pathgeometry;
            path.Stroke = new SolidColorBrush(color);
            path.StrokeThickness = 1;

            return path;
        }
        #endregion Public methods

        #region Private methods

        /// <summary>
        /// calculates the end point given an end point and an adjacent point with respect to a tension
        /// </summary>
        /// <param name="end">the end point</param>
        /// <param name="adj">the adjacent point</param>
        /// <param name="tension">the tension</param>
        /// <returns>ImGearDoublePoint</returns>
        private static ImGearDoublePoint EndPoint(ImGearDoublePoint end, ImGearDoublePoint adj, double tension)
        {
            // Places the control point a fraction tension of the way from the end toward its
            // neighbour.
            return new ImGearDoublePoint(tension * (adj.X - end.X) + end.X, tension * (adj.Y - end.Y) + end.Y);
        }

        /// <summary>
        /// calculates additional Bezier points given an array of points and a tension 
        /// </summary>
        /// <param name="points">an array of points</param>
        /// <param name="tenstion">the tension of the curve</param>
        /// <returns>an array of ImGearDoublePoint</returns>
        private static ImGearDoublePoint[] BezierControlPoints(ImGearDoublePoint[] points, double tenstion)
        {
            double xdiff = points[2].X - points[0].X; double ydiff = points[2].Y - points[0].Y;

            // The two control points straddle the middle point along the chord from its
            // neighbours, keeping the curve smooth through it.
            return new ImGearDoublePoint[] { new ImGearDoublePoint(points[1].X - tenstion * xdiff, points[1].Y - tenstion * ydiff), 
                                            new ImGearDoublePoint(points[1].X + tenstion * xdiff, points[1].Y + tenstion * ydiff) };
        }

        /// <summary>
        /// converts a point to a Windows Point
        /// </summary>
        /// <param name="point">the point to convert</param>
        /// <returns>Point</returns>
        private static Point ToPoint(IImGearDoublePoint point)
        {
            return new Point(point.X, point.Y);
        }

        /// <summary>
        /// removes duplicated points from the given point array
        /// </summary>
        /// <param name="points">the point array</param>
        /// <returns>an double arry that has no duplicated points</returns>
        private static ImGearDoublePoint[] RemoveDuplicates(ImGearPoint[] points)
        {
            int nDups = 0;
            ImGearDoublePoint[] pts = null;

            // Only adjacent duplicates are counted; equal points that are not neighbours stay.
            for (int i = 1; i < points.Length; i++)
            {
                if (points[i].X == points[i - 1].X && points[i].Y == points[i - 1].Y)
                {
                    nDups++;
                }
            }

            if (nDups > 0)
            {
                pts = new ImGearDoublePoint[points.Length - nDups];
                Int32 last = 1;
                Int32 ptsIdx = 0;
                for (; last < points.Length; last++)
                {
                    // Each run of equal points keeps its last copy; the final point is added after
                    // the loop, e.g. A,A,B gives A,B.
                    if (points[last].X != points[last - 1].X || points[last].Y != points[last - 1].Y)
                    {
                        pts[ptsIdx++] = new ImGearDoublePoint((Double)points[last - 1].X, (Double)points[last - 1].Y);
                    }

                }
                pts[ptsIdx++] = new ImGearDoublePoint((Double)points[last - 1].X, (Double)points[last - 1].Y);
            }
            else
            {
                pts = new ImGearDoublePoint[points.Length];
                for (int i = 0; i < points.Length; i++)
                {
                    pts[i] = new ImGearDoublePoint((Double)points[i].X, (Double)points[i].Y);
                }
            }

            return pts;
        }
        #endregion Private methods
    }
}
