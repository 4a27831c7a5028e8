using System;

using EvroLia.Messaging;
using EvroLia.Serialization;

namespace EvroLia.Geometry
{
	/// <summary>
	/// Descriptive class for a Rectangle
	/// </summary>
	public class IntRectangle
	{
		/// <summary>
		/// The rectangle is kept as two corners plus one coordinate of the third. P2 rebuilds the
		/// other coordinate from the right angle at P0.
		/// </summary>
		IntVector2D _p0;
		IntVector2D _p1;
		int _p2_coordinate; //either the x or the y coordinate of _p2, depending whether _p1 starts from an orthogonal axis

		/// <summary>
		/// Constructor: value constructor
		/// </summary>
		/// <param name="p0">First Vertex causing a counterclockwise order</param>
		/// <param name="p1">Second Vertex causing a counterclockwise order</param>
		/// <param name="p2">Third Vertex causing a counterclockwise order</param>
		public IntRectangle(IntVector2D p0, IntVector2D p1, IntVector2D p2)
		{
			// A P1 or P2 that coincides with P0 would collapse an edge at P0, so it throws.
			if (((p1.X == p0.X) && (p1.Y == p0.Y)) || ((p2.X == p0.X) && (p2.Y == p0.Y))) { throw new Hint(HintType.RECTANGLE_POINTS_OVERLAP); }

			// Set the corners and members of the Rectangle
			_p0 = p0;
			_p1 = p1;
			// When P0 to P1 is not horizontal, the X of p2 is stored. When it is horizontal, only
			// the Y of p2 is kept.
			if (p1.Y - p0.Y != 0)
			{
				_p2_coordinate = p2.X;
			}
			else
			{
				_p2_coordinate = p2.Y;
			}
		}

		/// <summary>
		/// Copy Constructor
		/// </summary>
		/// <param name="other">Rectangle from which the properties are copied</param>
		public IntRectangle(IntRectangle other)
		{
			// Set the corners and members of the Rectangle
			_p0 = other._p0;
			_p1 = other._p1;
			_p2_coordinate = other._p2_coordinate;
		}

		public override string ToString()
		{
			// Five integers: P0.X, P0.Y, P1.X, P1.Y and the stored coordinate. FromString reads
			// them in the same order.
			return String.Format("{0} {1} {2} {3} {4}", _p0.X, _p0.Y, _p1.X, _p1.Y, _p2_coordinate);
		}

		public void FromString(string xmlString)
		{
			StringParser parser = new StringParser();
			parser.Open(xmlString);

			Parse(parser, out _p0);
			Parse(parser, out _p1);

			parser.SkipWhiteSpace();
			_p2_coordinate = parser.ReadInt();
		}

		private void Parse(StringParser parser, out IntVector2D point)
		{
			parser.SkipWhiteSpace();
			int x = parser.ReadInt();
			parser.SkipWhiteSpace();
			int y = parser.ReadInt();

			point = new IntVector2D(x, y);
		}

		#region Public Properties

		public IntVector2D P0
		{
			get
			{
				return _p0;
			}
		}

		public IntVector2D P1
		{
			get
			{
				return _p1;
			}
		}

		public IntVector2D P2
		{
			get
			{
				IntVector2D p2;
				IntVector2D edge1 = this.E1;
				// From (P2 - P0) · E1 = 0: Y = P0.Y - E1.X * (x - P0.X) / E1.Y, using integer
				// division. P0 (0,0), P1 (2,2) and stored -3 give (-3,3).
				if (edge1.Y != 0)
				{
					int x = 0;

					x = _p0.Y - (edge1.X * (_p2_coordinate - _p0.X) / edge1.Y);
					p2 = new IntVector2D(_p2_coordinate, x);
				}
				else
				{
					int x;
					x = _p0.X;
					p2 = new IntVector2D(x, _p2_coordinate);
				}
				return p2;
			}
		}

		/// <summary>
		/// The corner opposite P0.
		/// </summary>
		public IntVector2D P3
		{
			get
			{
				return (this.P2 + this.E1);
			}
		}

		public IntVector2D E1
		{
			get
			{
				return _p1 - _p0;
			}
		}

		public IntVector2D E2
		{
			get
			{
				return (this.P2 - this._p0);
			}
		}
		#endregion
	}
}
