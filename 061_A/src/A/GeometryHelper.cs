/*
 * Converts the imaging library's point, rectangle and color types to WPF points and colors, and
 * computes the shapes and hit tests used for drawing annotations. Static methods place an arrow or
 * a six-point outline on a rectangle, build rotated segments about a point, and map pen styles to
 * dash arrays. CardinalSpline turns spline points into a cubic Bezier control-point sequence.
 * PolylineHitTester passes each segment to SegmentHitTester, which widens it into a four-corner
 * box with VectorMath and asks a reused PolygonHitTester for an even-odd test. CurveHitTester
 * solves each axis separately for parameter ranges near a target and reports a hit when an x range
 * and a y range overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using ImageGear.Core;
using System.Windows.Threading;
using ImageGear.ART;
using System.Collections;

namespace A
{
	/// <summary>
	/// Holds no state of its own; each nested hit tester keeps its inputs in its own fields, so
	/// those inputs must be set before Contains is called.
	/// </summary>
	class GeometryHelper
	{
		/// <summary>
		/// Generic delegate shapes that take zero, one or two arguments and return a result.
		/// </summary>
		public delegate TResult Operation<TResult>();
		public delegate TResult Operation<TArg, TResult>(TArg arg);
		public delegate TResult Operation<TArg1, TArg2, TResult>(TArg1 arg1, TArg2 arg2);

		/// <summary>
		/// A null quad yields fully transparent black. The alpha is cast straight to byte, so it
		/// only keeps its meaning for values from 0 to 255.
		/// </summary>
		public static Color ToColor(int alpha, IImGearRGBQuad quad)
		{
			if (quad == null)
			{
				return Colors.Transparent;
			}

			return Color.FromArgb((byte)alpha, quad.Red, quad.Green, quad.Blue);
		}

		/// <summary>
		/// Picks the rectangle side nearest to the point, as judged by the two diagonals, and
		/// returns an anchor at one quarter or three quarters along that side, plus two points
		/// shifted from it along the side by an eighth of the side's length.
		/// </summary>
		public static Point[] GetArrowPoints(Point point, IImGearRectangle rect)
		{
			int offsetX = 0;
			int offsetY = 0;

			// Find closest direction from center
			Point tip = new Point(point.X - rect.Left, point.Y - rect.Top);

			// Measured from the top-left corner, a positive value means the point lies on the
			// upper-right side of the top-left to bottom-right diagonal, which leaves only the top
			// or right side as candidates.
			if ((tip.X - tip.Y * rect.Width / rect.Height) > 0)
			{
				tip = new Point(point.X - rect.Right, point.Y - rect.Top);
				// Measured from the top-right corner, a positive value means the point lies right
				// of the other diagonal, so the right side wins; otherwise the top side does.
				if ((tip.X + tip.Y * rect.Width / rect.Height) > 0)
				{
					// Right side. For example, with a rect at (0,0) of size 80x40 and the point
					// (100,10), both tests are positive, offsetY is 5, and 10 < 20 puts the anchor
					// at (80,10), giving (80,10), (80,5) and (80,15).
					offsetY = rect.Height/8;
					if (point.Y < (rect.Top + rect.Height/2))
					{
						tip=new Point(rect.Right, (rect.Top + rect.Height/4));
					}
					else
						tip=new Point(rect.Right, (rect.Top + rect.Height*3/4));
				}
				else
				{
					// Top side: the offsets run horizontally, and the anchor sits over whichever
					// half of the width holds the point.
					offsetX = rect.Width / 8;
					if (point.X < (rect.Left + rect.Width/2))
					{
						tip=new Point((rect.Left + rect.Width/4), rect.Top);

					}
					else 
						tip=new Point((rect.Left + rect.Width*3/4), rect.Top);
				}
			}
			else
			{
				tip = new Point(point.X - rect.Right, point.Y - rect.Top);
				// Below the first diagonal and right of the second means the bottom side.
				if ((tip.X + tip.Y * rect.Width / rect.Height) > 0)
				{
					offsetX = rect.Width / 8;
					if (point.X < (rect.Left + rect.Width/2))
					{
						tip=new Point((rect.Left + rect.Width/4), rect.Bottom);
					}
					else 
						tip=new Point((rect.Left + rect.Width*3/4), rect.Bottom);
				}
				else
				{
					// Below both diagonals means the left side; here the anchor sits at a quarter
					// or three quarters of the height.
					offsetY = rect.Height/8;
					if (point.Y < (rect.Top + rect.Height/2))
					{
						tip=new Point(rect.Left, (rect.Top + rect.Height/4));
					}
					else
						tip = new Point(rect.Left,(rect.Top + rect.Height*3/4));
				}
			}

			// Create arrow shape
			return new Point[] { tip, new Point(tip.X - offsetX, tip.Y - offsetY), new Point(tip.X + offsetX, tip.Y + offsetY) };
		}

		/// <summary>
		/// Builds a six-point path that starts at start, walks the four corners in an order that
		/// depends on the side start lies on, and ends at end. The start point must lie exactly on
		/// a side, because the tests below use exact equality.
		/// </summary>
		public static Point[] GetOutlinePoints(Point start, Point end, IImGearRectangle rect)
		{
			Point[] points = new Point[6];

			points[0] = start;
			points[5] = end;

			// Sides are checked in the order left, right, top, bottom, so a start point on a
			// corner is treated as lying on the left or right side.
			if (start.X == rect.Left)
			{
				points[1] = new Point(rect.Left, rect.Top);
				points[2] = new Point(rect.Right, rect.Top);
				points[3] = new Point(rect.Right, rect.Bottom);
				points[4] = new Point(rect.Left, rect.Bottom);
			}
			else if (start.X == rect.Right)
			{
				points[1] = new Point(rect.Right, rect.Top);
				points[2] = new Point(rect.Left, rect.Top);
				points[3] = new Point(rect.Left, rect.Bottom);
				points[4] = new Point(rect.Right, rect.Bottom);
			}
			else if (start.Y == rect.Top)
			{
				points[1] = new Point(rect.Left, rect.Top);
				points[2] = new Point(rect.Left, rect.Bottom);
				points[3] = new Point(rect.Right, rect.Bottom);
				points[4] = new Point(rect.Right, rect.Top);
			}
			else if (start.Y == rect.Bottom)
			{
				points[1] = new Point(rect.Left, rect.Bottom);
				points[2] = new Point(rect.Left, rect.Top);
				points[3] = new Point(rect.Right, rect.Top);
				points[4] = new Point(rect.Right, rect.Bottom);
			}
			else
			{
				// Any start point not on a side raises a wrong-parameter error, so no partially
				// filled array is returned.
				ImGearException.ThrowError(ImGearErrorCodes.IG_ERROR_WRONGPARAM, RXD.B(959));
			}

			return points;
		}

		public static Point ToPoint(ImGearPoint point)
		{
			return new Point(point.X, point.Y);
		}
		
		public static Point ToPoint(IImGearDoublePoint point)
		{
			return new Point(point.X, point.Y);
		}
		
		/// <summary>
		/// Copies element by element into a new array of the same length, so the result does not
		/// share storage with the input.
		/// </summary>
		public static Point[] ToPoints(ImGearPoint[] points)
		{
			Point[] result = new Point[points.Length];
			for (int i = 0; i < points.Length; i++)
			{
				result[i] = ToPoint(points[i]);
			}
			return result;
		}
		
		public static Point[] ToPoints(IList<ImGearPoint> points)
		{
			Point[] result = new Point[points.Count];
			for (int i = 0; i < points.Count; i++)
			{
				result[i] = ToPoint(points[i]);
			}
			return result;
		}

		/// <summary>
		/// Returns a two-point segment centred on points[index]: its direction is that of points[0]
		/// to points[1] turned by angleOffset radians, and each end lies distance away from the
		/// centre.
		/// </summary>
		public static ImGearPoint[] GetPerpendicularSegment(ImGearPoint[] points, double angleOffset, int index, int distance)
		{
			ImGearPoint[] poins = new ImGearPoint[2];
			double s, c, x, y;

			x = points[1].X - points[0].X;
			y = points[1].Y - points[0].Y;
			int xx = points[index].X;
			int yy = points[index].Y;


			/* Find sine and cosine */
			if ((x == 0) && (y == 0))
			{
				// Coincident first and second points give no direction, so both ends collapse onto
				// the chosen point.
				poins[0].X = poins[1].X = xx;
				poins[0].Y = poins[1].Y = yy;
				return poins;
			}
			else
			{
				// Atan2 returns the direction angle in radians; the caller's offset is added to it
				// before the unit cosine and sine are taken.
				double angle = Math.Atan2(y, x) + angleOffset;
				c = Math.Cos(angle);
				s = Math.Sin(angle);
			}

			/* Use sine and cosine to find end points */
			poins[0].X = xx + (int)(distance * c + 0.5);
			// Each offset is rounded by adding 0.5 and then truncating to int. For example,
			// distance 5 at angle 0 gives ends (xx+5,yy) and (xx-5,yy).
			poins[0].Y = yy + (int)(distance * s + 0.5);
			poins[1].X = xx - (int)(distance * c + 0.5);
			poins[1].Y = yy - (int)(distance * s + 0.5);

			return poins;
		}

		/// <summary>
		/// The same construction as the integer overload, but the offsets are kept as unrounded
		/// doubles.
		/// </summary>
		public static ImGearDoublePoint[] GetPerpendicularSegment(ImGearDoublePoint[] points, double angleOffset, int index, int distance)
		{
			ImGearDoublePoint[] poins = new ImGearDoublePoint[2];
			double s, c, x, y;

			x = points[1].X - points[0].X;
			y = points[1].Y - points[0].Y;
			double xx = points[index].X;
			double yy = points[index].Y;


			/* Find sine and cosine */
			if ((x == 0) && (y == 0))
			{
				poins[0].X = poins[1].X = xx;
				poins[0].Y = poins[1].Y = yy;
				return poins;
			}
			else
			{
				double angle = Math.Atan2(y, x) + angleOffset;
				c = Math.Cos(angle);
				s = Math.Sin(angle);
			}

			/* Use sine and cosine to find end points */
			poins[0].X = xx + distance * c;
			poins[0].Y = yy + distance * s;
			poins[1].X = xx - distance * c;
			poins[1].Y = yy - distance * s;

			return poins;
		}

		/// <summary>
		/// Holds the spline's points, its tension and a closed flag. GetBezierPoints turns them
		/// into a sequence in which every third point is a spline point and the two points between
		/// each pair are cubic Bezier control points.
		/// </summary>
		public class CardinalSpline
		{
			ImGearDoublePoint[] cardinalPoints;
			double tension;
			bool isClosed;

			/// <summary>
			/// The defaults are tension 0.5 and an open curve; change both properties before
			/// calling GetBezierPoints if others are needed.
			/// </summary>
			public CardinalSpline(ImGearDoublePoint[] points)
			{

				this.CardinalPoints = points;
				this.Tension = 0.5;
				this.IsClosed = false;
			}

			public ImGearDoublePoint[] CardinalPoints
			{
				get
				{
					return this.cardinalPoints;
				}
				set
				{
					this.cardinalPoints = value;
				}
			}

			public double Tension
			{
				get
				{
					return tension;
				}
				set
				{
					tension = value;
				}
			}

			public bool IsClosed
			{
				get
				{
					return isClosed;
				}
				set
				{
					isClosed = value;
				}
			}

			/// <summary>
			/// For an open curve of n points it returns 3n-2 points, and for a closed curve 3n+1
			/// points. With n = 3 open, the layout is P0, c, c1a, P1, c1b, c, P2, which makes 7
			/// points and 2 Bezier segments. At least 2 points are needed.
			/// </summary>
			public ImGearDoublePoint[] GetBezierPoints()
			{
				int count;
				// Control points are offset by tension/3 times the neighbour difference. This is
				// the standard Bezier form of a cardinal spline tangent.
				double factor = this.Tension * (1.0 / 3.0);

				if (this.IsClosed)
				{
					// Closed curves add the segment from the last point back to the first, which
					// needs one more spline point's worth of slots.
					count = (this.CardinalPoints.Length + 1) * 3 - 2;
				}
				else
				{
					count = this.CardinalPoints.Length * 3 - 2;
				}

				ImGearDoublePoint[] cubicPoints = new ImGearDoublePoint[count];


				if (!this.IsClosed)
				{
					// An open curve has no point before P0, so its first control point lies a
					// factor of the way from P0 toward P1.
					cubicPoints[0] = this.CardinalPoints[0];
					cubicPoints[1] = Interpolate(this.CardinalPoints[0], this.CardinalPoints[1], factor);
				}

				// Each pass handles the interior point i+1 and writes its left control, the point
				// itself and its right control at 3i+2 to 3i+4. The modulo lets a closed curve use
				// P0 as the neighbour of the last point.
				for (int i = 0; i < this.CardinalPoints.Length - (this.IsClosed ? 1 : 2); i++)
				{
					ImGearDoublePoint[] controls = GetControlPoints(new ImGearDoublePoint[] 
	                { 
	                    this.CardinalPoints[i], 
	                    this.CardinalPoints[i + 1], 
	                    this.CardinalPoints[(i + 2) % this.CardinalPoints.Length] 
	                }, factor);

					cubicPoints[3 * i + 2] = controls[0];
					cubicPoints[3 * i + 3] = this.CardinalPoints[i + 1];
					cubicPoints[3 * i + 4] = controls[1];
				}

				if (this.IsClosed)
				{
					// The control points around P0 use the last point and P1 as neighbours; they
					// fill the last slots and slot 1.
					ImGearDoublePoint[] closingControls = GetControlPoints(new ImGearDoublePoint[] 
	                { 
	                    this.CardinalPoints[this.CardinalPoints.Length - 1],
	                    this.CardinalPoints[0], 
	                    this.CardinalPoints[1] 
	                }, factor);

					cubicPoints[count - 2] = closingControls[0];
					cubicPoints[0] = this.CardinalPoints[0];
					cubicPoints[1] = closingControls[1];

					// The final point repeats P0 so that the path closes.
					cubicPoints[count - 1] = cubicPoints[0];
				}
				else
				{
					// This mirrors the start case: the last control point lies a factor of the way
					// from the last point toward the one before it.
					cubicPoints[count - 2] = Interpolate(this.CardinalPoints[this.CardinalPoints.Length - 1], this.CardinalPoints[this.CardinalPoints.Length - 2], factor);
					cubicPoints[count - 1] = this.CardinalPoints[this.CardinalPoints.Length - 1];
				}

				return cubicPoints;
			}

			private static ImGearDoublePoint Interpolate(ImGearDoublePoint start, ImGearDoublePoint end, double factor)
			{
				// Linear interpolation: factor 0 returns start and factor 1 returns end.
				return new ImGearDoublePoint(factor * (end.X - start.X) + start.X, factor * (end.Y - start.Y) + start.Y);
			}

			/// <summary>
			/// Uses the chord from points[0] to points[2] as the tangent at points[1] and returns
			/// the control points before and after points[1], each offset by factor times that
			/// chord.
			/// </summary>
			private static ImGearDoublePoint[] GetControlPoints(ImGearDoublePoint[] points, double factor)
			{
				double dx = points[2].X - points[0].X;
				double dy = points[2].Y - points[0].Y;

				return new ImGearDoublePoint[] 
				{
					new ImGearDoublePoint(points[1].X - factor*dx, points[1].Y - factor*dy),
					new ImGearDoublePoint(points[1].X + factor*dx, points[1].Y + factor*dy)
				};
			}
		}

		/// <summary>
		/// Maps a pen style to a dash/gap length array. Any style not listed, including a solid
		/// style if one exists, returns null, so callers must handle null.
		/// </summary>
		public static double[] GetDashPattern(ImGearARTPenStyle style)
		{
			switch (style)
			{
				case ImGearARTPenStyle.DASH:
					return new double[] { 3, 1 };
				case ImGearARTPenStyle.DOT:
					return new double[] { 1, 1 };
				case ImGearARTPenStyle.DASHDOT:
					return new double[] { 3, 1, 1, 1 };
				case ImGearARTPenStyle.DASHDOTDOT:
					return new double[] { 3, 1, 1, 1, 1, 1 };
				case ImGearARTPenStyle.PDFDASH1:
					return new double[] { 2, 2 };
				case ImGearARTPenStyle.PDFDASH2:
					return new double[] { 3, 3 };
				case ImGearARTPenStyle.PDFDASH3:
					return new double[] { 4, 4 };
				case ImGearARTPenStyle.PDFDASH4:
					return new double[] { 4, 3, 2, 3 };
				case ImGearARTPenStyle.PDFDASH5:
					return new double[] { 4, 3, 16, 3 };
				case ImGearARTPenStyle.PDFDASH6:
					return new double[] { 8, 4, 4, 4 };
				default :
					return null;
			}
		}

		/// <summary>
		/// Even-odd point-in-polygon test. The polygon is implicitly closed from its last point
		/// back to the first.
		/// </summary>
		public class PolygonHitTester
		{
			Point pointToTest;
			Point[] points;

			public PolygonHitTester()
			{
			}

			public PolygonHitTester(Point pointToTest, Point[] points)
			{
				this.PointToTest = pointToTest;
				this.Points = points;
			}

			public Point PointToTest
			{
				get
				{
					return this.pointToTest;
				}
				set
				{
					this.pointToTest = value;
				}
			}

			public Point[] Points
			{
				get
				{
					return points;
				}
				set
				{
					points = value;
				}
			}

			/// <summary>
			/// The closing edge sets the starting parity, and each other edge that crosses toggles
			/// it. An odd count of crossings means the point is inside. Points needs at least one
			/// element.
			/// </summary>
			public bool Contains()
			{
				bool inside = this.Crosses(this.Points[this.Points.Length - 1], this.Points[0]);

				for (int i = 0; i < this.Points.Length - 1; i++)
				{
					if (this.Crosses(this.Points[i], this.Points[i + 1]))
					{
						inside = !inside;
					}
				}

				return inside;
			}

			/// <summary>
			/// Reports whether the edge straddles the point's Y and meets the horizontal line
			/// through the point strictly to its right.
			/// </summary>
			private Boolean Crosses(Point start, Point end)
			{
				Point point = this.PointToTest;
				Boolean aboveStart = point.Y > start.Y;
				Boolean belowEnd = point.Y <= end.Y;

				// This holds when exactly one end lies above the point's Y. Using > for start and
				// <= for end counts a vertex shared by two edges only once, and it excludes
				// horizontal edges, so the division below never divides by zero.
				if (aboveStart == belowEnd)
				{
					// The right side is the X offset at which the edge crosses the point's Y,
					// relative to start. The point must be left of it.
					if ((point.X - start.X) < (point.Y - start.Y) * (end.X - start.X) / (end.Y - start.Y))
					{
						return true;
					}
				}

				return false;
			}
		}

		public class VectorMath
		{
			/// <summary>
			/// Returns a unit vector perpendicular to the input. For example, (3,4) gives (1,-0.75)
			/// before scaling and (0.8,-0.6) after it. A zero vector returns (0,0).
			/// </summary>
			public static double[] Normal(double[] vector) // Unit Vector (Normal)
			{
				if (VectorMath.AreEqual(vector[0], 0) && VectorMath.AreEqual(vector[1], 0)) // Check if vector is a zero vector
				{
					return new double[2];
				}

				// For vertical and horizontal inputs the perpendicular is written directly, which
				// avoids dividing by a zero y.
				if (VectorMath.AreEqual(vector[0], 0))
				{
					return new double[] { 1, 0 };
				}

				if (VectorMath.AreEqual(vector[1], 0))
				{
					return new double[] { 0, 1 };
				}

				double x = 1;
				double y = -1 * vector[0] / vector[1];
				double[] result = new double[] { x / Math.Sqrt(x * x + y * y), y / Math.Sqrt(x * x + y * y) };

				return result;
			}

			public static bool AreEqual(double first, double second)
			{
				// Absolute tolerance of 1e-6, used for every zero test in this file.
				return Math.Abs(first - second) <= 0.000001;
			}

			public static double LengthSquared(double[] vector)
			{
				return (vector[0]) * (vector[0]) + (vector[1]) * (vector[1]);
			}

			public static double Length(double[] vector)
			{
				return Math.Sqrt((vector[0]) * (vector[0]) + (vector[1]) * (vector[1]));
			}

			public static double[] Add(double[] first, double[] second)
			{
				return new double[] { first[0] + second[0], first[1] + second[1] };
			}

			public static double[] Subtract(double[] first, double[] second)
			{
				return new double[] { first[0] - second[0], first[1] - second[1] };
			}

			public static double[] Multiply(double[] vector, double factor)
			{
				return new double[] { vector[0] * factor, vector[1] * factor };
			}

			public static double[] ToVector(Point point)
			{
				return new double[] { point.X, point.Y };
			}

			public static double[] ToVector(IImGearPoint point)
			{
				return new double[] { point.X, point.Y };
			}

			public static double[] ToVector(IImGearDoublePoint point)
			{
				return new double[] { point.X, point.Y };
			}
			
			/// <summary>
			/// Coordinates are truncated toward zero to whole values, so (2.9,-1.7) becomes (2,-1).
			/// </summary>
			public static Point ToPoint(double[] vector)
			{
				return new Point((int)vector[0], (int)vector[1]);
			}

			public static Point ToPoint(IImGearPoint point)
			{
				return new Point(point.X, point.Y);
			}

			public static Point ToPoint(IImGearDoublePoint point)
			{
				return new Point(point.X, point.Y);
			}

			public static IImGearPoint ToGearPointInterface(double[] vector)
			{
				return new ImGearPoint((int)vector[0], (int)vector[1]);
			}

			public static ImGearPoint ToGearPoint(double[] vector)
			{
				return new ImGearPoint((int)vector[0], (int)vector[1]);
			}

			public static ImGearDoublePoint ToGearDoublePoint(double[] vector)
			{
				return new ImGearDoublePoint(vector[0], vector[1]);
			}
		}

		/// <summary>
		/// Tests whether a point lies within a padded rectangle drawn around a two-point segment.
		/// The padding is BaseGap plus half of ExtraGap, both along the segment and across it.
		/// </summary>
		public class SegmentHitTester
		{
			Point pointToTest;
			Point[] lineSegment;
			int extraGap;

			private const double BaseGap = 2;

			/// <summary>
			/// One polygon tester is reused for every call, so instances are not meant to be shared
			/// across threads.
			/// </summary>
			PolygonHitTester hitTester = new PolygonHitTester();

			public SegmentHitTester()
			{
				this.ExtraGap = 0;
			}

			public SegmentHitTester(Point pointToTest, Point[] lineSegment, int extraGap)
			{
				this.PointToTest = pointToTest;
				this.LineSegment = lineSegment;
				this.ExtraGap = extraGap;
			}

			public Point PointToTest
			{
				get
				{
					return this.pointToTest;
				}
				set
				{
					this.pointToTest = value;
				}
			}

			public Point[] LineSegment
			{
				get
				{
					return lineSegment;
				}
				set
				{
					lineSegment = value;
				}
			}

			public int ExtraGap
			{
				get
				{
					return extraGap;
				}
				set
				{
					extraGap = value;
				}
			}

			/// <summary>
			/// LineSegment must hold two points before this is called.
			/// </summary>
			public bool Contains()
			{
				Point[] outline = this.GetOutline();
				
				hitTester.PointToTest = this.PointToTest;
				hitTester.Points = outline;
				return hitTester.Contains();
			}

			/// <summary>
			/// For example, segment (0,0)-(10,0) with ExtraGap 0 gives direction (10,0) and
			/// extension (-2,0). The ends become (-2,0) and (12,0), the normal becomes (0,2), and
			/// the corners are (-2,2), (-2,-2), (12,-2) and (12,2).
			/// </summary>
			private Point[] GetOutline()
			{
				double[] start = VectorMath.ToVector(this.LineSegment[0]);
				double[] end = VectorMath.ToVector(this.LineSegment[1]);

				double[] direction = VectorMath.Subtract(end, start);
				// ExtraGap / 2 is integer division, so an ExtraGap of 5 adds 2 and the half-width
				// is 4.
				double[] extension = VectorMath.Multiply(direction, (-(BaseGap + this.ExtraGap / 2) / VectorMath.Length(direction)));
				double[] backExtension = VectorMath.Multiply(extension, -1);
				
				double[] extendedStart = VectorMath.Add(start, extension);
				double[] extendedEnd = VectorMath.Add(end, backExtension);

				double[] normal = VectorMath.Multiply(VectorMath.Normal(direction), BaseGap + this.ExtraGap / 2);
				double[] backNormal = VectorMath.Multiply(normal, -1);

				double[] corner1 = VectorMath.Add(extendedStart, normal);
				double[] corner2 = VectorMath.Add(extendedStart, backNormal);
				double[] corner3 = VectorMath.Add(extendedEnd, backNormal);
				double[] corner4 = VectorMath.Add(extendedEnd, normal);

				// The corners go in order around the box, so the polygon test sees a proper
				// quadrilateral. Truncating them to whole values can shrink the box by up to one
				// unit.
				return new Point[] { VectorMath.ToPoint(corner1), VectorMath.ToPoint(corner2), VectorMath.ToPoint(corner3), VectorMath.ToPoint(corner4) };
			}
		}

		/// <summary>
		/// Hits when the point falls within any segment's padded box. MarginThickness is passed on
		/// as the segment tester's ExtraGap. IsClosed adds the segment from the last point to the
		/// first.
		/// </summary>
		public class PolylineHitTester
		{
			Point pointToTest;
			Point[] points;
			int marginThickness;
			bool isClosed;

			public PolylineHitTester()
			{
			}

			public PolylineHitTester(Point pointToTest, Point[] points, int marginThickness)
			{
				this.PointToTest = pointToTest;
				this.Points = points;
				this.MarginThickness = marginThickness;
			}

			public Point PointToTest
			{
				get
				{
					return this.pointToTest;
				}
				set
				{
					this.pointToTest = value;
				}
			}

			public Point[] Points
			{
				get
				{
					return points;
				}
				set
				{
					points = value;
				}
			}

			public int MarginThickness
			{
				get
				{
					return marginThickness;
				}
				set
				{
					marginThickness = value;
				}
			}

			public bool IsClosed
			{
				get
				{
					return isClosed;
				}
				set
				{
					isClosed = value;
				}
			}

			public bool Contains()
			{
				// The segment starts as null and is replaced before each test, so one tester
				// serves all segments.
				SegmentHitTester segmentTester = new SegmentHitTester(this.PointToTest, null, this.MarginThickness);

				int i;

				for (i = 1; i < this.Points.Length; i++)
				{
					Point[] segment = new Point[] { this.Points[i - 1], this.Points[i] };

					segmentTester.LineSegment = segment;

					if (segmentTester.Contains())
					{
						return true;
					}
				}

				// Two points already form the only segment, so closing is only tested when there
				// are three or more points.
				if (this.isClosed && Points.Length > 2)
				{
					Point[] closingSegment = new Point[]{this.Points[this.Points.Length-1], this.Points[0]};
					segmentTester.LineSegment = closingSegment;

					if (segmentTester.Contains())
					{
						return true;
					}
				}

				return false;
			}
		}

		public class CircleHitTester
		{
			Point center;
			double radius;

			public CircleHitTester(Point center, double radius)
			{
				this.center = center;
				this.radius = radius;
			}

			/// <summary>
			/// Divides each offset by the radius and squares it. A sum of at most 1 means the point
			/// is on or inside the circle, so the boundary counts as a hit.
			/// </summary>
			public bool Contains(Point point)
			{
				double dx = Math.Pow((point.X - this.center.X) / this.radius, 2);
				double dy = Math.Pow((point.Y - this.center.Y) / this.radius, 2);

				return (dx + dy) <= 1;
			}
		}

		/// <summary>
		/// Tests whether a target lies within tolerance of one Hermite segment of a cardinal
		/// spline. Each axis is handled on its own: it finds the t intervals in [0,1] where that
		/// coordinate is within tolerance, and a hit needs an x interval and a y interval to
		/// overlap.
		/// </summary>
		public class CurveHitTester
		{
			private double[] xCoefficients;
			private double[] yCoefficients;
			private double tolerance;
			private double[] target;

			private const int MaxIterations = 40;
			private const double Epsilon = 0.0001;

			public CurveHitTester(ImGearDoublePoint[] points, ImGearDoublePoint target, double tension, double tolerance)
			{
				this.xCoefficients = new double[4];
				this.yCoefficients = new double[4];

				this.tolerance = tolerance;
				this.target = new double[] { target.X, target.Y };

				this.SetCoefficients(points, tension);
			}

			/// <summary>
			/// Builds cubic coefficients in the order t^3, t^2, t, 1 for the segment that runs from
			/// points[1] at t=0 to points[2] at t=1. The tangents come from the neighbours
			/// points[0] and points[3], scaled by tension, so exactly four points are read.
			/// </summary>
			private void SetCoefficients(ImGearDoublePoint[] points, double tension)
			{
				// Characteristic matrix for Hermite Curve
				double startTangentX = tension * (points[2].X - points[0].X);
				double startTangentY = tension * (points[2].Y - points[0].Y);
				double endTangentX = tension * (points[3].X - points[1].X);
				double endTangentY = tension * (points[3].Y - points[1].Y);

				this.xCoefficients[0] = startTangentX + endTangentX + (2.0 * points[1].X) - (2.0 * points[2].X);
				this.yCoefficients[0] = startTangentY + endTangentY + (2.0 * points[1].Y) - (2.0 * points[2].Y);
				this.xCoefficients[1] = (-2.0) * startTangentX - endTangentX - (3.0 * points[1].X) + (3.0 * points[2].X);
				this.yCoefficients[1] = (-2.0) * startTangentY - endTangentY - (3.0 * points[1].Y) + (3.0 * points[2].Y);
				this.xCoefficients[2] = startTangentX;
				this.yCoefficients[2] = startTangentY;
				this.xCoefficients[3] = points[1].X;
				this.yCoefficients[3] = points[1].Y;
			}

			/// <summary>
			/// When no x interval exists, the y axis is skipped.
			/// </summary>
			public bool Contains()
			{
				List<double[]> xRanges = this.GetRanges(this.xCoefficients, this.target[0]);

				if (xRanges == null || xRanges.Count == 0)
				{
					return false;
				}

				List<double[]> yRanges = this.GetRanges(this.yCoefficients, this.target[1]);
				
				return !this.AreDisjoint(xRanges, yRanges);
			}

			/// <summary>
			/// Both lists are in increasing t order, so a single forward pass works. For each x
			/// interval, j skips the y intervals that end before it starts, and an overlap with the
			/// first remaining one is returned as a hit. Otherwise the scan moves to the next x
			/// interval and keeps j where it is.
			/// </summary>
			private bool AreDisjoint(List<double[]> xRanges, List<double[]> yRanges)
			{
				if (xRanges == null || xRanges.Count == 0 || yRanges == null || yRanges.Count == 0)
				{
					return true;
				}

				int j = 0;

				for (int i = 0; i < xRanges.Count && j < yRanges.Count; i++)
				{
					for (; j < yRanges.Count; j++)
					{
						// This interval of x can only overlap y intervals that do not end before
						// it starts.
						if (xRanges[i][0] <= yRanges[j][1])
						{
							if (xRanges[i][1] >= yRanges[j][0])
							{
								return false;
							}

							break;
						}
					}
				}

				return true;
			}

			/// <summary>
			/// The ends may arrive in either order, so they are put in ascending order first.
			/// Pieces with no qualifying t add nothing.
			/// </summary>
			private void AddRange(List<double[]> ranges, double[] coefficients, double start, double end, double value)
			{
				double min = Math.Min(start, end);
				double max = Math.Max(start, end);

				double[] range = this.FindRange(coefficients, min, max, this.tolerance, value);

				if (range != null)
				{
					ranges.Add(range);
				}
			}

			/// <summary>
			/// The sorted bounds split [0,1] into consecutive pieces. Adding them in order keeps
			/// the range list sorted by t, which AreDisjoint relies on.
			/// </summary>
			private void AddRange(List<double[]> ranges, double[] coefficients, double first, double second, double third, double value)
			{
				double[] bounds = new double[] { first, second, third };

				Array.Sort<double>(bounds);

				this.AddRange(ranges, coefficients, bounds[0], bounds[1], value);
				this.AddRange(ranges, coefficients, bounds[1], bounds[2], value);
			}

			private void AddRange(List<double[]> ranges, double[] coefficients, double first, double second, double third, double fourth, double value)
			{
				double[] bounds = new double[] { first, second, third, fourth };

				Array.Sort<double>(bounds);

				this.AddRange(ranges, coefficients, bounds[0], bounds[1], value);
				this.AddRange(ranges, coefficients, bounds[1], bounds[2], value);
				this.AddRange(ranges, coefficients, bounds[2], bounds[3], value);
			}

			/// <summary>
			/// Splits [0,1] at the roots of the derivative that lie strictly inside it, so each
			/// piece is monotonic and can be searched by bisection. It then collects the t
			/// intervals from those pieces.
			/// </summary>
			private List<double[]> GetRanges(double[] coefficients, double value)
			{
				List<double[]> ranges = new List<double[]>();
				double[] roots = null;

				// A cubic term uses the quadratic derivative roots. A zero cubic term with a
				// nonzero quadratic term has a single linear derivative root. Otherwise the axis
				// is linear or constant and no split is needed.
				if (!VectorMath.AreEqual(coefficients[0], 0))
				{
					roots = GetDerivativeRoots(coefficients);
				}
				else if (!VectorMath.AreEqual(coefficients[1], 0))
				{
					roots = GetLinearRoot(coefficients);
				}

				int count = 0;
				
				if (roots != null)
				{
					// Two roots closer than Epsilon are merged into one at their midpoint. It is
					// kept only when strictly between 0 and 1.
					if (Math.Abs(roots[0] - roots[1]) <= Epsilon)
					{
						double root = (roots[0] + roots[1]) / 2.0;

						if (root > 0 && root < 1)
						{
							count = 1;
							roots[0] = root;
						}
					}
					else
					{
						if (roots[0] > 0 && roots[0] < 1)
						{
							count++;
						}

						if (roots[1] > 0 && roots[1] < 1)
						{
							// If only the second root is inside (0,1), it moves into slot 0, so
							// the count-1 case below always reads roots[0].
							if (++count == 1)
							{
								roots[0] = roots[1];
							}
						}
					}
				}

				if (count == 0)
				{
					this.AddRange(ranges, coefficients, 0, 1, value);
				}
				else if (count == 1)
				{
					this.AddRange(ranges, coefficients, 0, 1, roots[0], value);
				}
				else if (count == 2)
				{
					this.AddRange(ranges, coefficients, 0, 1, roots[0], roots[1], value);
				}

				return ranges;
			}

			/// <summary>
			/// Returns the t interval within [start,end] where the coordinate stays within
			/// tolerance of value, or null. The piece is expected to be monotonic.
			/// </summary>
			private double[] FindRange(double[] coefficients, double start, double end, double tolerance, double value)
			{
				double startValue = Evaluate(coefficients, start);
				double endValue = Evaluate(coefficients, end);

				// A flat piece is wholly inside or wholly outside the band, so the whole interval
				// is returned when it is close enough.
				if (startValue == endValue)
				{
					if (Math.Abs(startValue - value) < tolerance)
					{
						return new double[] { start, end };
					}
				}

				double min = Math.Min(startValue, endValue);
				double max = Math.Max(startValue, endValue);

				// Clips the band value±tolerance to the range the piece actually covers; an empty
				// overlap means no hit on this piece. For example, a piece running from 3 to 10
				// with value 12 and tolerance 1 gives max 10 against 11, so it returns null.
				startValue = Math.Max(min, value - tolerance);
				endValue = Math.Min(max, value + tolerance);

				if (startValue > endValue)
				{
					return null;
				}

				// Each clipped band edge is mapped back to a t by bisection. The two t values are
				// then ordered, because a decreasing piece reverses them.
				double? first = this.Solve(coefficients, start, end, startValue);

				if (!first.HasValue)
				{
					return null;
				}

				double? second = this.Solve(coefficients, start, end, endValue);

				if (!second.HasValue)
				{
					return null;
				}

				return new double[] { Math.Min(first.Value, second.Value), Math.Max(first.Value, second.Value) };
			}

			private static double Evaluate(double[] coefficients, double t)
			{
				return coefficients[0] * t * t * t + coefficients[1] * t * t + coefficients[2] * t + coefficients[3];
			}

			/// <summary>
			/// Bisection for the t where the cubic equals value. The lower half is kept whenever
			/// its ends straddle the value. The width halves each step, so a piece of width at most
			/// 1 shrinks to Epsilon within 14 of the 40 allowed iterations.
			/// </summary>
			private double? Solve(double[] coefficients, double start, double end, double value)
			{
				double low = start;
				double high = end;

				int i = 0;
				for (; i < MaxIterations && Math.Abs(high - low) > Epsilon; ++i)
				{
					double middle = (low + high) / 2;
					
					// A product of zero or less means the value is reached between low and middle,
					// counting an exact hit at either end.
					if ((Evaluate(coefficients, low) - value) * (Evaluate(coefficients, middle) - value) <= 0)
					{
						high = middle;
					}
					else
					{
						low = middle;
					}
				}

				// Null is returned only if 40 halvings still leave the interval wider than
				// Epsilon. It then returns the midpoint of the final interval.
				if (Math.Abs(high - low) > Epsilon)
				{
					return null;
				}

				return (high + low) / 2.0;
			}

			/// <summary>
			/// Roots of the derivative 3at^2 + 2bt + c from the quadratic formula. They come in no
			/// set order, and null is returned when there are no real roots, which means the axis
			/// is monotonic on [0,1].
			/// </summary>
			private static double[] GetDerivativeRoots(double[] coefficients)
			{
				double a = 3.0 * coefficients[0];
				double b = 2.0 * coefficients[1];
				double c = coefficients[2];
				double discriminant = b * b - 4.0 * a * c;

				if (discriminant < 0)
				{
					return null;
				}

				return new double[] { (-b + Math.Sqrt(discriminant)) / (2.0 * a), (-b - Math.Sqrt(discriminant)) / (2.0 * a) };
			}

			/// <summary>
			/// With no cubic term, the derivative is 2bt + c, so its single root -c/(2b) is
			/// returned twice so that it fits the two-root handling.
			/// </summary>
			private static double[] GetLinearRoot(double[] coefficients)
			{
				double root = -coefficients[2] / (2.0 * coefficients[1]);
				return new double[] { root, root };
			}
		}
	}
}
