/*
 * Models an axis-aligned integer rectangle by its four edge coordinates, where Top has the smaller
 * Y and Left the smaller X. It can be built from raw bounds, from another rectangle, or from a
 * parallelogram that reports itself paraxial. Conversions to DoubleParaxialRectangle and
 * IntParallelogram let most GetRelativePosition overloads hand the work to those types. For two
 * int rectangles, UpdatePositionInfo first fills a fresh PositionInformation with per-corner
 * flags, and EvaluatePositionInfo then classifies those flags, so the two must run in that order
 * on the same info object. ToString and FromString share a space-separated "left right top bottom"
 * text form.
 */
using System;
using System.Collections.Generic;

using EvroLia.Messaging;
using EvroLia.Serialization;

namespace EvroLia.Geometry
{
	/// <summary>
	/// Descriptive class for an axis-parallel rectangle
	/// </summary>
	public class IntParaxialRectangle : IGeometry<int, IntVector2D>, IGeometry
	{
		/// <summary>
		/// Edge coordinates. The value constructor requires left &lt; right and top &lt; bottom,
		/// and the corner properties assume that ordering.
		/// </summary>
		private int _left, _right, _top, _bottom;

		/// <summary>
		/// Constructor: value constructor
		/// </summary>
		/// <param name="left">left</param>
		/// <param name="right">right</param>
		/// <param name="top">top</param>
		/// <param name="bottom">bottom</param>
		public IntParaxialRectangle(int left, int right, int top, int bottom)
		{
			// Set the corners and members of the Parallelogram
			this._left = left;
			this._right = right;
			this._top = top;
			this._bottom = bottom;

			// The check runs after the fields are set, but the object is never returned when it
			// throws. Zero width or height is rejected too, so (5, 5, 0, 3) throws because right -
			// left is 0.
			if ((right - left <= 0) || (bottom - top <= 0)) { throw new Hint(HintType.PARALLELOGRAM_NOT_ORDERED_COUNTERCLOCKWISE); }
		}

		/// <summary>
		/// Copy Constructor
		/// </summary>
		/// <param name="other">Rectangle from which the properties are copied</param>
		public IntParaxialRectangle(IntParaxialRectangle other)
			: this(other._left,
		 other._right,
		 other._top,
		 other._bottom)
		{
		}

		/// <summary>
		/// Takes the extremes of the corners, so every paraxial orientation gives Left below Right
		/// and Top below Bottom. Only parallelograms for which IsParaxial returns true are
		/// accepted; any other throws a Hint.
		/// </summary>
		public IntParaxialRectangle(IntParallelogram other)
		{
			// Left, Right, Top and Bottom of the parallelogram supply the bounds directly. A
			// non-paraxial parallelogram throws before any field is set.
			if (!other.IsParaxial(out Orientation orientation))
			{
				throw new Hint(HintType.PARALLELOGRAM_NOT_ORDERED_COUNTERCLOCKWISE);
			}
			_left = other.Left;
			_right = other.Right;
			_top = other.Top;
			_bottom = other.Bottom;
		}

		public IntParaxialRectangle(IntVector2D p0, IntVector2D p1, IntVector2D p2)
		{
			// The three points are first turned into a parallelogram, which supplies the fourth
			// corner and the extreme coordinates. It then passes the same paraxial check as the
			// parallelogram constructor.
			var parallelogram = new IntParallelogram(p0, p1, p2);
			if (!parallelogram.IsParaxial(out Orientation orientation))
			{
				throw new Hint(HintType.PARALLELOGRAM_NOT_ORDERED_COUNTERCLOCKWISE);
			}

			_left = parallelogram.Left;
			_right = parallelogram.Right;
			_top = parallelogram.Top;
			_bottom = parallelogram.Bottom;
		}

		public override string ToString()
		{
			// The field order here must match the read order in FromString, so that the text
			// round-trips.
			return String.Format("{0} {1} {2} {3}", _left, _right, _top, _bottom);
		}

		/// <summary>
		/// Reads four integers in the order left, right, top, bottom and overwrites the fields with
		/// them as read, without the constructor's ordering check.
		/// </summary>
		public void FromString(string xmlString)
		{
			StringParser parser = new StringParser();
			parser.Open(xmlString);

			parser.SkipWhiteSpace();
			_left = parser.ReadInt();

			parser.SkipWhiteSpace();
			_right = parser.ReadInt();

			parser.SkipWhiteSpace();
			_top = parser.ReadInt();

			parser.SkipWhiteSpace();
			_bottom = parser.ReadInt();
		}

		#region Public Properties

		public int Left
		{
			get
			{
				return _left;
			}
		}

		public int Right
		{
			get
			{
				return _right;
			}
		}

		public int Top
		{
			get
			{
				return _top;
			}
		}

		public int Bottom
		{
			get
			{
				return _bottom;
			}
		}

		public IntVector2D TopLeft
		{
			get
			{
				return new IntVector2D(Left, Top);
			}
		}

		public IntVector2D Origin
		{
			get
			{
				return TopLeft;
			}
		}

		public IntVector2D TopRight
		{
			get
			{
				return new IntVector2D(Right, Top);
			}
		}

		public IntVector2D BottomLeft
		{
			get
			{
				return new IntVector2D(Left, Bottom);
			}
		}

		public IntVector2D BottomRight
		{
			get
			{
				return new IntVector2D(Right, Bottom);
			}
		}

		public DoubleVector2D Center
		{
			get
			{
				// The midpoint is computed in doubles, so half units survive. For example, left 1,
				// right 4, top 2, bottom 6 gives (2.5, 4.0).
				return new DoubleVector2D(_left + (_right - _left) / 2.0, _top + (_bottom - _top) / 2.0);
			}
		} //('current' parallelogram is taken to be a rectangle for determination of center)


		public int NumberOfCorners
		{
			get
			{
				return 4;
			}
		}

		#endregion

		/// <summary>
		/// Method to check whether a point lies strictly within the rectangle or on its boundary.
		/// </summary>
		/// <param name="P">Point to test</param>
		/// <param name="boundary">true, if the point lies on the boundary of the rectangle</param>
		/// <returns>true, if the point lies strictly inside the rectangle; false otherwise.</returns>
		public bool Encloses(IntVector2D P, out bool boundary)
		{
			// Three outcomes. A point strictly inside returns true with boundary false. A point on
			// an edge returns false with boundary true. A point outside returns false with
			// boundary false. For a rectangle spanning 0..10, (5,5) returns true, while (0,5)
			// returns false with boundary set.
			bool result = false;
			boundary = false;
			//Check if the point P is on the boundary of the rectangle
			if ((P.X >= this.Left) && (P.X <= this.Right) && (P.Y >= this.Top) && (P.Y <= this.Bottom))
			{
				if ((P.X == this.Left) || (P.X == this.Right) || (P.Y == this.Top) || (P.Y == this.Bottom))
				{
					boundary = true;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Overlaps the x-intervals and y-intervals by taking the larger start and the smaller end
		/// of each. The dimension is 2 when both overlaps have positive length, 1 when one of them
		/// shrinks to a single value (a shared edge), 0 when both do (a shared corner), and -1 when
		/// there is no contact. For example, x-ranges [0,4] and [4,8] with overlapping y-ranges
		/// give maxLeft == minRight == 4, so the result is dimension 1.
		/// </summary>
		public bool Intersects(IntParaxialRectangle other, out short intersectionDimension)
		{
			bool result = true;
			int maxLeft = (_left > other.Left) ? _left : other.Left;
			int minRight = (_right < other.Right) ? _right : other.Right;
			if (maxLeft < minRight)
			{
				int maxTop = (_top > other.Top) ? _top : other.Top;
				int minBottom = (_bottom < other.Bottom) ? _bottom : other.Bottom;
				if (maxTop < minBottom)
				{
					intersectionDimension = 2;
					result = true;
				}
				else if (maxTop == minBottom)
				{
					intersectionDimension = 1;
					result = true;
				}
				else
				{
					intersectionDimension = -1;
					result = false;
				}
			}
			else if (maxLeft == minRight)
			{
				int maxTop = (_top > other.Top) ? _top : other.Top;
				int minBottom = (_bottom < other.Bottom) ? _bottom : other.Bottom;
				if (maxTop < minBottom)
				{
					intersectionDimension = 1;
					result = true;
				}
				else if (maxTop == minBottom)
				{
					intersectionDimension = 0;
					result = true;
				}
				else
				{
					intersectionDimension = -1;
					result = false;
				}
			}
			else
			{
				intersectionDimension = -1;
				result = false;
			}
			return result;
		}

		public RelativePosition GetRelativePosition(DoubleParaxialRectangle other, out PositionInformation info)
		{
			// The implicit conversion turns this into a DoubleParaxialRectangle, and the double
			// version does the comparison.
			return ((DoubleParaxialRectangle)this).GetRelativePosition(other, out info);
		}

		public RelativePosition GetRelativePosition(IntParaxialRectangle other, out PositionInformation info)
		{
			RelativePosition relPos = RelativePosition.Unknown;

			// Initialization
			info = new PositionInformation(NumberOfCorners, other.NumberOfCorners); //Just to avoid the use of any null pointer

			// Do the eight test points processing.
			UpdatePositionInfo((IntParallelogram)other, info);

			// Determine the status of position of 'this' and 'other' w.r.t. each other.
			EvaluatePositionInfo(other, info, ref relPos);

			return relPos;
		}

		public RelativePosition GetRelativePosition(DoubleParallelogram other, out PositionInformation info)
		{
			return ((DoubleParallelogram)(DoubleParaxialRectangle)this).GetRelativePosition(other, out info);
		}

		public RelativePosition GetRelativePosition(IntParallelogram other, out PositionInformation info)
		{
			return ((IntParallelogram)this).GetRelativePosition(other, out info);
		}

		/// <summary>
		/// Builds the bounding box by tracking the extreme edges. For example, rectangles (0,2,0,2)
		/// and (5,7,1,3) give (0,7,0,3). The sentinels start at opposite extremes, so the first
		/// rectangle replaces all four values.
		/// </summary>
		public static IntParaxialRectangle GetSurroundingRectangle(ICollection<IntParaxialRectangle> rectangles)
		{
			int minLeft = Int32.MaxValue;
			int maxRight = Int32.MinValue;
			int minTop = Int32.MaxValue;
			int maxBottom = Int32.MinValue;

			foreach (IntParaxialRectangle rect in rectangles)
			{
				if (rect.Left < minLeft) minLeft = rect.Left;
				if (rect.Right > maxRight) maxRight = rect.Right;
				if (rect.Top < minTop) minTop = rect.Top;
				if (rect.Bottom > maxBottom) maxBottom = rect.Bottom;
			}
			return new IntParaxialRectangle(minLeft, maxRight, minTop, maxBottom);
		}

		public static implicit operator DoubleParaxialRectangle(IntParaxialRectangle iRect)
		{

			// Each int widens to a double exactly.
			double dLeft = iRect.Left;
			double dRight = iRect.Right;
			double dTop = iRect.Top;
			double dBottom = iRect.Bottom;
			return new DoubleParaxialRectangle(dLeft, dRight, dTop, dBottom);
		}
		public static explicit operator IntParaxialRectangle(DoubleParaxialRectangle dRect)
		{
			// ConvertDoubleToInt rounds halves away from zero, so 2.5 becomes 3, 2.4 becomes 2,
			// and -2.5 becomes -3. The result goes through the value constructor, so bounds that
			// round to the same integer throw.
			return new IntParaxialRectangle(IntVector2D.ConvertDoubleToInt(dRect.Left),
											IntVector2D.ConvertDoubleToInt(dRect.Right),
											IntVector2D.ConvertDoubleToInt(dRect.Top),
											IntVector2D.ConvertDoubleToInt(dRect.Bottom));
		}


		#region Private Methods

		/// <summary>
		/// Corner index 0..3 means TL, TR, BL, BR for this rectangle, and P0..P3 for other. Each
		/// Encloses call writes its boundary flag straight into the info arrays through the out
		/// parameter. The enclosed flags are only ever set to true here, so the caller must pass in
		/// a freshly constructed info.
		/// </summary>
		private void UpdatePositionInfo(IntParallelogram other, PositionInformation info)
		{
			IntVector2D TL = new IntVector2D(_left, _top);
			IntVector2D TR = new IntVector2D(_right, _top);
			IntVector2D BL = new IntVector2D(_left, _bottom);
			IntVector2D BR = new IntVector2D(_right, _bottom);
			if (other.Encloses(TL, out info.ThisCornerOnBoundaryOfOther[0])) info.OtherEnclosesThisCorner[0] = true;
			if (other.Encloses(TR, out info.ThisCornerOnBoundaryOfOther[1])) info.OtherEnclosesThisCorner[1] = true;
			if (other.Encloses(BL, out info.ThisCornerOnBoundaryOfOther[2])) info.OtherEnclosesThisCorner[2] = true;
			if (other.Encloses(BR, out info.ThisCornerOnBoundaryOfOther[3])) info.OtherEnclosesThisCorner[3] = true;
			if (Encloses(other.P0, out info.OtherCornerOnBoundaryOfThis[0])) info.ThisEnclosesOtherCorner[0] = true;
			if (Encloses(other.P1, out info.OtherCornerOnBoundaryOfThis[1])) info.ThisEnclosesOtherCorner[1] = true;
			if (Encloses(other.P2, out info.OtherCornerOnBoundaryOfThis[2])) info.ThisEnclosesOtherCorner[2] = true;
			if (Encloses(other.P3, out info.OtherCornerOnBoundaryOfThis[3])) info.ThisEnclosesOtherCorner[3] = true;
		}

		/// <summary>
		/// The tests run in priority order. If other strictly encloses all four corners of this,
		/// the result is ThisInOther; the reverse gives OtherInThis. If every corner of this lies
		/// on other's boundary, the result is Identical when the reverse also holds, and
		/// ThisInOther otherwise. Next, all of other's corners on this's boundary gives
		/// OtherInThis, and each corner of this inside or on other gives ThisInOther. Any strictly
		/// enclosed corner gives PartialOverlap, boundary-only contact gives Touching, and the
		/// remaining case is Disjoint. Two equal rectangles reach Identical because Encloses
		/// returns false with boundary true for every corner.
		/// </summary>
		private void EvaluatePositionInfo(IntParaxialRectangle other, PositionInformation info, ref RelativePosition relPos)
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
			else if ((info.OtherEnclosesThisCorner[0] || info.ThisCornerOnBoundaryOfOther[0]) && (info.OtherEnclosesThisCorner[1] || info.ThisCornerOnBoundaryOfOther[1]) && (info.OtherEnclosesThisCorner[2] || info.ThisCornerOnBoundaryOfOther[2]) && (info.OtherEnclosesThisCorner[3] || info.ThisCornerOnBoundaryOfOther[3]))
			{
				relPos = RelativePosition.ThisInOther;
			}
			else if (info.OtherEnclosesThisCorner[0] || info.OtherEnclosesThisCorner[1] || info.OtherEnclosesThisCorner[2] || info.OtherEnclosesThisCorner[3] || info.ThisEnclosesOtherCorner[0] || info.ThisEnclosesOtherCorner[1] || info.ThisEnclosesOtherCorner[2] || info.ThisEnclosesOtherCorner[3])
			{
				relPos = RelativePosition.PartialOverlap;
			}
			else
			{
				if (info.OtherCornerOnBoundaryOfThis[0] || info.OtherCornerOnBoundaryOfThis[1] || info.OtherCornerOnBoundaryOfThis[2] || info.OtherCornerOnBoundaryOfThis[3] || info.ThisCornerOnBoundaryOfOther[0] || info.ThisCornerOnBoundaryOfOther[1] || info.ThisCornerOnBoundaryOfOther[2] || info.ThisCornerOnBoundaryOfOther[3])
				{
					relPos = RelativePosition.Touching;
				}
				else
				{
					relPos = RelativePosition.Disjoint;
				}
			}
			// Set whatever the classification. For example, centers (2,2) for this and (5,2) for
			// other give a distance of (3,0).
			info.Distance = other.Center - this.Center;
		}

		#endregion
	}
}
