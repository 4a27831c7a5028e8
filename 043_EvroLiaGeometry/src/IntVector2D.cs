using System;
using System.Collections.Generic;

using EvroLia.Messaging;
using EvroLia.Serialization;

namespace EvroLia.Geometry
{
	/// <summary>
	/// Descriptive Class for a 2D intVector
	/// </summary>
	[XmlSerializable("IntVector2D")]
	public struct IntVector2D
	{
		#region Member Variables
		/// <summary>
		/// Public fields, written as XML attributes. The struct is mutable and copied on
		/// assignment.
		/// </summary>
		[XmlAttribute]public int X;
		[XmlAttribute] public int Y;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="IntVector2D"/> class.
		/// </summary>
		/// <param name="x">The x coordinate</param>
		/// <param name="y">The y coordinate</param>
		public IntVector2D(int x, int y)
		{
			// Set structure member
			this.X = x;
			this.Y = y;
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="IntVector2D"/> class.
		/// </summary>
		/// <param name="other">The other IntVector2D</param>
		public IntVector2D(IntVector2D other)
			: this(other.X, other.Y)
		{
		}
		#endregion

		/// <summary>
		/// Converts the coordinate vector into a sound string
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return (string.Format("({0},{1})", this.X, this.Y));
		}
		/// <summary>
		/// Predicate if a given IntVector2D is the null vector.
		/// </summary>
		/// <returns></returns>
		public bool IsNullVector()
		{
			bool result = false;

			if ((this.X == 0) && (this.Y == 0)) { result = true; }

			return result;
		}

		/// <summary>
		/// Determines if the vector is the origin
		/// </summary>
		/// <returns>boolean: Is Origin?</returns>
		public bool IsOrigin()
		{
			return this.IsNullVector();
		}

		/// <summary>
		/// Is this intVector2D left of intVector2D other ?
		/// </summary>
		/// <param name="other">The other IntVector2D</param>
		/// <returns></returns>
		public bool IsLeftOf(IntVector2D other)
		{
			if (this.X < other.X) { return true; }
			return (false);
		}

		/// <summary>
		/// Is this IntVector2D right of intVector2D other ?
		/// </summary>
		/// <param name="other">The other IntVector2D</param>
		/// <returns></returns>
		public bool IsRightOf(IntVector2D other)
		{
			if (this.X > other.X) { return true; }
			return (false);
		}

		/// <summary>
		/// Is this IntVector2D above intVector2D other ?
		/// </summary>
		/// <param name="other">The other IntVector2D</param>
		/// <returns>boolean. above or not</returns>
		public bool IsAbove(IntVector2D other)
		{
			// Smaller Y counts as above, so Y grows downwards.
			if (this.Y < other.Y) { return true; }
			return (false);
		}

		/// <summary>
		/// Is this IntVector2D below intVector2D other ?
		/// </summary>
		/// <param name="other">The other IntVector2D</param>
		/// <returns>boolean. below or not</returns>
		public bool IsBelow(IntVector2D other)
		{
			if (this.Y > other.Y) { return true; }
			return (false);
		}

		#region Arithmethic Methods
		/// <summary>
		/// Adding 2 IntVectors
		/// </summary>
		/// <param name="v1">IntVector2D</param>
		/// <param name="v2">IntVector2D</param>
		/// <returns>IntVector2D sum</returns>
		public static IntVector2D Add(IntVector2D v1, IntVector2D v2)
		{
			IntVector2D result;
			// Arithmetic is unchecked unless the build enables checking, so sums beyond the int
			// range wrap.
			result.X = v1.X + v2.X;
			result.Y = v1.Y + v2.Y;
			return (result);
		}

		/// <summary>
		/// Adding a DoubleVector to a IntVector
		/// </summary>
		/// <param name="v1">IntVector2D</param>
		/// <param name="v2">DoubleVector2D</param>
		/// <returns>DoubleVector2D sum</returns>
		public static DoubleVector2D Add(IntVector2D v1, DoubleVector2D v2)
		{
			return DoubleVector2D.Add(v1, v2);
		}

		/// <summary>
		/// Adding an IntVector to a DoubleVector
		/// </summary>
		/// <param name="v1">DoubleVector2D</param>
		/// <param name="v2">IntVector2D</param>
		/// <returns>DoubleVector2D sum</returns>
		public static DoubleVector2D Add(DoubleVector2D v1, IntVector2D v2)
		{
			DoubleVector2D dv2 = v2;
			return DoubleVector2D.Add(v1, dv2);
		}

		/// <summary>
		/// Adding a list (or any other ICollection) of IntVector2Ds and storing the sum in an IntVector2D.
		/// </summary>
		/// <param name="vectors">ICollection(IntVector2D)</param>
		/// <returns>IntVector2D sum</returns>
		public static IntVector2D Sum(ICollection<IntVector2D> vectors)
		{
			// An empty collection gives (0,0).
			IntVector2D result = new IntVector2D(0, 0);
			foreach (IntVector2D item in vectors)
			{
				result += item;
			}
			return (result);
		}

		/// <summary>
		/// Subtract 2 intvectors
		/// </summary>
		/// <param name="v1">IntVector2D</param>
		/// <param name="v2">IntVector2D</param>
		/// <returns>IntVector2D difference</returns>
		public static IntVector2D Subtract(IntVector2D v1, IntVector2D v2)
		{
			IntVector2D result;
			result.X = v1.X - v2.X;
			result.Y = v1.Y - v2.Y;
			return (result);
		}

		/// <summary>
		/// Subtract a doublevector from an intvector
		/// </summary>
		/// <param name="v1">IntVector2D</param>
		/// <param name="v2">DoubleVector2D</param>
		/// <returns>DoubleVector2D difference</returns>
		public static DoubleVector2D Subtract(IntVector2D v1, DoubleVector2D v2)
		{
			return DoubleVector2D.Subtract(v1, v2);
		}

		/// <summary>
		/// Subtract an intvector from a doublevector
		/// </summary>
		/// <param name="v1">DoubleVector2D</param>
		/// <param name="v2">IntVector2D</param>
		/// <returns>DoubleVector2D difference</returns>
		public static DoubleVector2D Subtract(DoubleVector2D v1, IntVector2D v2)
		{
			DoubleVector2D dv2 = v2;
			return DoubleVector2D.Subtract(v1, dv2);
		}

		/// <summary>
		/// Multiplies a scalar by a IntVector2D
		/// </summary>
		/// <param name="a">scalar</param>
		/// <param name="v">IntVector2D</param>
		/// <returns>IntVector2D product</returns>
		public static IntVector2D MultiplyWithScalar(int a, IntVector2D v)
		{
			return new IntVector2D(a * v.X, a * v.Y);
		}


		/// <summary>
		/// Multiplies a fraction by a IntVector2D
		/// </summary>
		/// <param name="nom">nominator</param>
		/// <param name="den">denominator</param>
		/// <param name="v">IntVector2D</param>
		/// <returns>IntVector2D product</returns>
		public static IntVector2D MultiplyWithScalar(int nom, int den, IntVector2D v)
		{
			// Multiplies before dividing to keep precision, then truncates toward zero: 1/3 of
			// (10,-10) is (3,-3). A den of 0 throws DivideByZeroException.
			return new IntVector2D((nom * v.X) / den, (nom * v.Y) / den);
		}

		/// <summary>
		/// Multiplies a scalar by an IntVector2D
		/// </summary>
		/// <param name="a">scalar</param>
		/// <param name="v">IntVector2D</param>
		/// <returns>DoubleVector2D product</returns>
		public static DoubleVector2D MultiplyWithScalar(double a, IntVector2D v)
		{
			double dx = a * v.X;
			double dy = a * v.Y;
			return new DoubleVector2D(dx, dy);
		}

		/// <summary>
		/// ScalarMultiplication of 2 IntVector (also called dot product)
		/// </summary>
		/// <param name="v1">IntVector2D</param>
		/// <param name="v2">IntVector2D</param>
		/// <returns>scalar product</returns>
		public static int ScalarMultiply(IntVector2D v1, IntVector2D v2)
		{
			return (v1.X * v2.X + v1.Y * v2.Y);
		}

		/// <summary>
		/// ScalarMultiplication of an intVector with a doubleVector (also called dot product)
		/// </summary>
		/// <param name="v1">IntVector2D</param>
		/// <param name="v2">DoubleVector2D</param>
		/// <returns>scalar product</returns>
		public static double ScalarMultiply(IntVector2D v1, DoubleVector2D v2)
		{
			return DoubleVector2D.ScalarMultiply(v1, v2);
		}

		/// <summary>
		/// ScalarMultiplication of a doubleVector with an intVector (also called dot product)
		/// </summary>
		/// <param name="v1">DoubleVector2D</param>
		/// <param name="v2">IntVector2D</param>
		/// <returns>scalar product</returns>
		public static double ScalarMultiply(DoubleVector2D v1, IntVector2D v2)
		{
			DoubleVector2D dv2 = v2;
			return DoubleVector2D.ScalarMultiply(v1, dv2);
		}

		/// <summary>
		/// Cross multiplication of 2 intVectors2D
		/// </summary>
		/// <param name="v1">intVector2D</param>
		/// <param name="v2">intVector2D</param>
		/// <returns>int cross product</returns>
		public static int CrossMultiply(IntVector2D v1, IntVector2D v2)
		{
			// Signed area: (1,0) % (0,1) is 1, the reversed order gives -1, and parallel vectors
			// give 0.
			return v1.X * v2.Y - v1.Y * v2.X;
		}

		/// <summary>
		/// Cross multiplication of an intvector with a doublevector
		/// </summary>
		/// <param name="v1">IntVector2D</param>
		/// <param name="v2">DoubleVector2D</param>
		/// <returns>double product</returns>
		public static double CrossMultiply(IntVector2D v1, DoubleVector2D v2)
		{
			return DoubleVector2D.CrossMultiply(v1, v2);
		}

		/// <summary>
		/// Cross multiplication of a doublevector with an intvector
		/// </summary>
		/// <param name="v1">DoubleVector2D</param>
		/// <param name="v2">IntVector2D</param>
		/// <returns>double product</returns>
		public static double CrossMultiply(DoubleVector2D v1, IntVector2D v2)
		{
			DoubleVector2D dv2 = v2;
			return DoubleVector2D.CrossMultiply(v1, dv2);
		}

		/// <summary>
		/// Negate a IntVector to return a new vector of the opposite direction
		/// </summary>
		/// <param name="v">IntVector</param>
		/// <returns>Negated vector</returns>
		public static IntVector2D Negate(IntVector2D v)
		{
			IntVector2D result;
			result.X = -v.X;
			result.Y = -v.Y;
			return (result);
		}

		/// <summary>
		/// Negate this IntVector to return a new vector of the opposite direction
		/// </summary>
		/// <returns>Negated vector</returns>
		public IntVector2D Negate()
		{
			IntVector2D result;
			result.X = (-this.X);
			result.Y = (-this.Y);
			return (result);
		}

		/// <summary>
		/// Perpendicular of an IntVector
		/// </summary>
		/// <param name="v">IntVector2D</param>
		/// <returns>IntVector2D perpendicular</returns>
		public static IntVector2D Perpendicular(IntVector2D v)
		{
			// Turns by a quarter: (1,0) becomes (0,1), and (0,1) becomes (-1,0).
			IntVector2D result;
			result.X = -v.Y;
			result.Y = v.X;
			return (result);
		}

		/// <summary>
		/// Perpendicular of this IntVector2D
		/// </summary>
		/// <returns>IntVector2D. perpendicular</returns>
		public IntVector2D Perpendicular()
		{
			IntVector2D result;
			result.X = -this.Y;
			result.Y = this.X;
			return (result);
		}

		/// <summary>
		/// Checks if two IntVector2Ds are perpendicular
		/// </summary>
		/// <param name="v">IntVector2D</param>
		/// <param name="w">IntVector2D</param>
		/// <returns>boolean. true, if the IntVector2Ds are perpendicular</returns>
		public static bool ArePerpendicular(IntVector2D v, IntVector2D w)
		{
			bool result = false;
			// A null vector has dot product 0 with any vector, so it counts as perpendicular to
			// all of them.
			if (ScalarMultiply(v, w) == 0) { result = true; };
			return (result);
		}

		/// <summary>
		/// Checks if two IntVector2Ds are parallel
		/// </summary>
		/// <param name="v">IntVector2D</param>
		/// <param name="w">IntVector2D</param>
		/// <returns>boolean. true, if the IntVector2Ds are parallel</returns>
		public static bool AreParallel(IntVector2D v, IntVector2D w)
		{
			bool result = false;
			// Likewise, a null vector counts as parallel to every vector.
			if (CrossMultiply(v, w) == 0) { result = true; };
			return (result);
		}
		#endregion

		#region Logical Methods
		/// <summary>
		/// Predicate for two IntVector2Ds to be equal.
		/// </summary>
		/// <param name="v">IntVector2D</param>
		/// <param name="w">IntVector2D</param>
		/// <returns></returns>
		public static bool Equals(IntVector2D v, IntVector2D w)
		{
			bool result = false;
			if ((v.X == w.X) && (v.Y == w.Y)) { result = true; }
			return (result);
		}
		public static bool Equals(IntVector2D v, DoubleVector2D w)
		{
			// Exact comparison without tolerance: (1,2) equals (1.0,2.0) but not (1.0000001,2.0).
			bool result = false;
			if ((v.X == w.X) && (v.Y == w.Y)) { result = true; }
			return (result);
		}
		public static bool Equals(DoubleVector2D v, IntVector2D w)
		{
			bool result = false;
			if ((v.X == w.X) && (v.Y == w.Y)) { result = true; }
			return (result);
		}

		/// <summary>
		/// Checks if the derived IntVector2D instance is equal to a given IntVector2D
		/// </summary>
		/// <param name="obj">IntVector2D</param>
		/// <returns>boolean. true if equal</returns>
		public override bool Equals(object obj)
		{
			bool result = true;
			// The type check makes a boxed DoubleVector2D with the same values compare unequal
			// here, unlike Equals(DoubleVector2D).
			if ((obj == null) || (this.GetType() != obj.GetType()))
			{
				result = false;
			}
			else
			{
				IntVector2D v = (IntVector2D)obj;
				result = (this.X == v.X && this.Y == v.Y);
			}
			return (result);
		}

		/// <summary>
		/// Predicate for this IntVector2D and IntVector2D other to be equal.
		/// </summary>
		/// <param name="w">IntVector2D</param>
		/// <returns>boolean. true, if the IntVector2D instances are equal</returns>
		public bool Equals(IntVector2D w)
		{
			bool result = false;
			if ((this.X == w.X) && (this.Y == w.Y)) { result = true; }
			return (result);
		}
		public bool Equals(DoubleVector2D w)
		{
			bool result = false;
			if ((this.X == w.X) && (this.Y == w.Y)) { result = true; }
			return (result);
		}


		/// <summary>
		/// Predicate for 2 IntVector2Ds to be different.
		/// </summary>
		/// <param name="v">IntVector2D</param>
		/// <param name="w">IntVector2D</param>
		/// <returns>boolean. true, if the IntVector2D instances are not equal</returns>
		public static bool DoesNotEqual(IntVector2D v, IntVector2D w)
		{
			bool result = false;
			if ((v.X != w.X) || (v.Y != w.Y)) { result = true; }
			return (result);
		}
		public static bool DoesNotEqual(IntVector2D v, DoubleVector2D w)
		{
			bool result = false;
			if ((v.X != w.X) || (v.Y != w.Y)) { result = true; }
			return (result);
		}
		public static bool DoesNotEqual(DoubleVector2D v, IntVector2D w)
		{
			bool result = false;
			if ((v.X != w.X) || (v.Y != w.Y)) { result = true; }
			return (result);
		}

		/// <summary>
		/// Predicate for this IntVector2D and IntVector2D other to be different.
		/// </summary>
		/// <param name="w">IntVector2D</param>
		/// <returns>boolean. true, if the IntVector2D instances are not equal</returns>
		public bool DoesNotEqual(IntVector2D w)
		{
			bool result = false;
			if ((this.X != w.X) || (this.Y != w.Y)) { result = true; }
			return (result);
		}
		public bool DoesNotEqual(DoubleVector2D w)
		{
			bool result = false;
			if ((this.X != w.X) || (this.Y != w.Y)) { result = true; }
			return (result);
		}

		/// <summary>
		/// Gets a hashcode for the IntVector2D object.
		/// </summary>
		/// <returns>int</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Apparatus to calculate the l1_norm of the IntVector2D object.
		/// </summary>
		/// <returns>int</returns>
		public static int l1_Norm(IntVector2D v)
		{
			// (3,-4) gives 7.
			int abs_X = (v.X > 0) ? (v.X) : (-v.X);
			int abs_Y = (v.Y > 0) ? (v.Y) : (-v.Y);
			return (abs_X + abs_Y);
		}

		public int l1_Norm()
		{
			int abs_X = (this.X > 0) ? (this.X) : (-this.X);
			int abs_Y = (this.Y > 0) ? (this.Y) : (-this.Y);
			return (abs_X + abs_Y);
		}

		/// <summary>
		/// Apparatus to calculate the l2_norm of the IntVector2D object.
		/// </summary>
		/// <returns>double</returns>
		public static double l2_Norm(IntVector2D v)
		{
			// (3,-4) gives 5.0.
			return (Math.Sqrt(v.X * v.X + v.Y * v.Y));
		}
		public double l2_Norm()
		{
			return (Math.Sqrt(this.X * this.X + this.Y * this.Y));
		}

		public static double Norm(IntVector2D v)
		{
			return ((IntVector2D.l2_Norm(v)));
		}
		public double Norm()
		{
			return (this.l2_Norm());
		}

		/// <summary>
		/// Apparatus to calculate the lInfinity_norm of the IntVector2D object.
		/// </summary>
		/// <returns>int</returns>
		public static int lInfinity_Norm(IntVector2D v)
		{
			// (3,-4) gives 4. On a tie |Y| is returned, which has the same value.
			int abs_X = (v.X > 0) ? (v.X) : (-v.X);
			int abs_Y = (v.Y > 0) ? (v.Y) : (-v.Y);
			if (abs_X <= abs_Y)
			{
				return abs_Y;
			}
			return (abs_X);
		}
		public int lInfinity_Norm()
		{
			int abs_X = (this.X > 0) ? (this.X) : (-this.X);
			int abs_Y = (this.Y > 0) ? (this.Y) : (-this.Y);
			if (abs_X <= abs_Y)
			{
				return abs_Y;
			}
			return (abs_X);
		}
		#endregion

		#region Operator Overloads
		/// <summary>
		///  + operator overload for (IntVector2D + IntVector2D)
		/// </summary>
		/// <param name="v1">IntVector2D</param>
		/// <param name="v2">IntVector2D</param>
		/// <returns>IntVector2D sum</returns>
		public static IntVector2D operator +(IntVector2D v1, IntVector2D v2) { return Add(v1, v2); }

		/// <summary>
		///  + operator overload for (DoubleVector2D + IntVector2D)
		/// </summary>
		/// <param name="v1">DoubleVector2D</param>
		/// <param name="v2">IntVector2D</param>
		/// <returns>DoubleVector2D sum</returns>
		public static DoubleVector2D operator +(DoubleVector2D v1, IntVector2D v2) { return Add(v1, v2); }

		/// <summary>
		///  + operator overload for (IntVector2D + DoubleVector2D)
		/// </summary>
		/// <param name="v1">IntVector2D</param>
		/// <param name="v2">DoubleVector2D</param>
		/// <returns>DoubleVector2D sum</returns>
		public static DoubleVector2D operator +(IntVector2D v1, DoubleVector2D v2) { return Add(v1, v2); }

		/// <summary>
		///  - operator overload for (IntVector2D - IntVector2D)
		/// </summary>
		/// <param name="v1">IntVector2D</param>
		/// <param name="v2">IntVector2D</param>
		/// <returns>IntVector2D difference</returns>
		public static IntVector2D operator -(IntVector2D v1, IntVector2D v2) { return Subtract(v1, v2); }

		/// <summary>
		///  - operator overload for (DoubleVector2D - IntVector2D)
		/// </summary>
		/// <param name="v1">DoubleVector2D</param>
		/// <param name="v2">IntVector2D</param>
		/// <returns>DoubleVector2D difference</returns>
		public static DoubleVector2D operator -(DoubleVector2D v1, IntVector2D v2) { return Subtract(v1, v2); }

		/// <summary>
		///  - operator overload for (IntVector2D - DoubleVector2D)
		/// </summary>
		/// <param name="v1">IntVector2D</param>
		/// <param name="v2">DoubleVector2D</param>
		/// <returns>DoubleVector2D difference</returns>
		public static DoubleVector2D operator -(IntVector2D v1, DoubleVector2D v2) { return Subtract(v1, v2); }


		/// <summary>
		///  * operator overload for an int scalar times an IntVector2D.
		/// </summary>
		/// <param name="a">scalar</param>
		/// <param name="v">IntVector2D</param>
		/// <returns>IntVector2D</returns>
		public static IntVector2D operator *(int a, IntVector2D v) { return MultiplyWithScalar(a, v); }

		/// <summary>
		///  * operator overload for a double scalar times an intvector.
		/// </summary>
		/// <param name="a">double</param>
		/// <param name="v">IntVector2D</param>
		/// <returns>DoubleVector2D</returns>
		public static DoubleVector2D operator *(double a, IntVector2D v) { return MultiplyWithScalar(a, v); }



		/// <summary>
		///  * operator overload for (IntVector2D * IntVector2D)
		/// </summary>
		/// <param name="v1">IntVector2D</param>
		/// <param name="v2">IntVector2D</param>
		/// <returns>int dot product</returns>
		public static int operator *(IntVector2D v1, IntVector2D v2) { return ScalarMultiply(v1, v2); }

		/// <summary>
		///  * operator overload for (DoubleVector2D * IntVector2D)
		/// </summary>
		/// <param name="v1">DoubleVector2D</param>
		/// <param name="v2">IntVector2D</param>
		/// <returns>double dot product</returns>
		public static double operator *(DoubleVector2D v1, IntVector2D v2) { return ScalarMultiply(v1, v2); }

		/// <summary>
		///  * operator overload for (IntVector2D * DoubleVector2D)
		/// </summary>
		/// <param name="v1">IntVector2D</param>
		/// <param name="v2">DoubleVector2D</param>
		/// <returns>double dot product</returns>
		public static double operator *(IntVector2D v1, DoubleVector2D v2) { return ScalarMultiply(v1, v2); }


		/// <summary>
		/// % operator overload for cross multiplication Vector1 * Vector2 
		/// </summary>
		/// <param name="v1">IntVector2D</param>
		/// <param name="v2">IntVector2D</param>
		/// <returns>int cross product</returns>
		public static int operator %(IntVector2D v1, IntVector2D v2) { return CrossMultiply(v1, v2); }


		/// <summary>
		/// % operator overload for cross multiplication Vector1 * Vector2 
		/// </summary>
		/// <param name="v1">DoubleVector2D</param>
		/// <param name="v2">IntVector2D</param>
		/// <returns>double cross product</returns>
		public static double operator %(DoubleVector2D v1, IntVector2D v2) { return CrossMultiply(v1, v2); }


		/// <summary>
		/// % operator overload for cross multiplication Vector1 * Vector2 
		/// </summary>
		/// <param name="v1">IntVector2D</param>
		/// <param name="v2">DoubleVector2D</param>
		/// <returns>double cross product</returns>
		public static double operator %(IntVector2D v1, DoubleVector2D v2) { return CrossMultiply(v1, v2); }

		/// <summary>
		/// - operator overload for the Negation of a Vector
		/// </summary>
		/// <param name="v">IntVector2D</param>
		/// <returns>IntVector2D</returns>
		public static IntVector2D operator -(IntVector2D v) { return Negate(v); }

		/// <summary>
		/// ~ operator overload for the Perpendicular of a Vector
		/// </summary>
		/// <param name="v">IntVector2D</param>
		/// <returns>IntVector2D</returns>
		public static IntVector2D operator ~(IntVector2D v) { return Perpendicular(v); }


		/// <summary>
		///  == operator overload for (IntVector2D == IntVector2D)
		/// </summary>
		/// <param name="v">IntVector2D</param>
		/// <param name="w">IntVector2D</param>
		/// <returns>boolean. equal or not</returns>
		public static bool operator ==(IntVector2D v, IntVector2D w) { return Equals(v, w); }

		/// <summary>
		///  == operator overload for (IntVector2D == DoubleVector2D)
		/// </summary>
		/// <param name="v">IntVector2D</param>
		/// <param name="w">DoubleVector2D</param>
		/// <returns>boolean. equal or not</returns>
		public static bool operator ==(IntVector2D v, DoubleVector2D w) { return Equals(v, w); }

		/// <summary>
		///  == operator overload for (DoubleVector2D == IntVector2D)
		/// </summary>
		/// <param name="v">DoubleVector2D</param>
		/// <param name="w">IntVector2D</param>
		/// <returns>boolean. equal or not</returns>
		public static bool operator ==(DoubleVector2D v, IntVector2D w) { return Equals(v, w); }


		/// <summary>
		///  != operator overload for (IntVector2D != IntVector2D)
		/// </summary>
		/// <param name="v">IntVector2D</param>
		/// <param name="w">IntVector2D</param>
		/// <returns>boolean. not equal or not</returns>
		public static bool operator !=(IntVector2D v, IntVector2D w) { return DoesNotEqual(v, w); }

		/// <summary>
		///  != operator overload for (DoubleVector2D != IntVector2D)
		/// </summary>
		/// <param name="v">DoubleVector2D</param>
		/// <param name="w">IntVector2D</param>
		/// <returns>boolean. not equal or not</returns>
		public static bool operator !=(DoubleVector2D v, IntVector2D w) { return DoesNotEqual(v, w); }

		/// <summary>
		///  != operator overload for (IntVector2D != DoubleVector2D)
		/// </summary>
		/// <param name="v">IntVector2D</param>
		/// <param name="w">DoubleVector2D</param>
		/// <returns>boolean. not equal or not</returns>
		public static bool operator !=(IntVector2D v, DoubleVector2D w) { return DoesNotEqual(v, w); }

		/// <summary>
		///  implicit cast from int to double
		/// </summary>
		/// <param name="v">IntVector2D</param>
		/// <returns>DoubleVector2D</returns>
		public static implicit operator DoubleVector2D(IntVector2D v) { return (new DoubleVector2D((double)v.X, (double)v.Y)); }

		/// <summary>
		///  explicit cast from double to int
		/// </summary>
		/// <param name="v">DoubleVector2D</param>
		/// <returns>IntVector2D</returns>
		public static explicit operator IntVector2D(DoubleVector2D v) { return (new IntVector2D(IntVector2D.ConvertDoubleToInt(v.X), IntVector2D.ConvertDoubleToInt(v.Y))); }
		#endregion

		/// <summary>
		/// Signed distance from the line through a along u, in units of |u|. The numerator is -(u ×
		/// (this - a)), divided by |u|². For a (0,0), u (2,0) and this (0,4), that is -8 / 4 = -2.
		/// A null u throws a Hint.
		/// </summary>
		public double GetRelativeDistanceFromLine(IntVector2D a, IntVector2D u)
		{
			double dist = 0;
			if (u.X != 0 || u.Y != 0)
			{
				dist = (double)(u.X * (a.Y - this.Y) + u.Y * (this.X - a.X)) / (double)(u.Y * u.Y + u.X * u.X);
			}
			else
			{
				throw new Hint(HintType.VECTOR_MUST_NOT_BE_NULL);
			}
			return dist;
		}

		public double GetAbsoluteDistanceFromLine(IntVector2D a, IntVector2D u)
		{
			// Scaling by |u| gives the distance in coordinate units, still signed: -2 * 2 = -4 for
			// the case above.
			return GetRelativeDistanceFromLine(a, u) * u.Norm();
		}

		/// <summary>
		/// Each value is measured against the line through the current best point, which amounts to
		/// comparing one linear function, so a single pass finds the extreme. With d (1,0), left
		/// picks the largest Y and right the smallest: from (0,0), (5,3), (2,7), left gives (2,7).
		/// Values within tolerance of 0 keep the earlier point. An empty list throws, and a null d
		/// throws a Hint.
		/// </summary>
		public static IntVector2D GetSweepLineStart(List<IntVector2D> P, IntVector2D d, bool left)
		{
			// the best point is the one yielding the smallest value
			if (P.Count < 1)
			{
				throw new ArgumentOutOfRangeException("Point set empty");
			}
			IntVector2D bestPoint = P[0];
			foreach (IntVector2D p in P)
			{
				double value = p.GetRelativeDistanceFromLine(bestPoint, d);
				if (left)
				{
					if (Constants.IsLessWithTolerance(value, 0))
					{
						bestPoint = p;
					}
				}
				else
				{
					if (Constants.IsGreaterWithTolerance(value, 0))
					{
						bestPoint = p;
					}
				}

			}
			return bestPoint;
		}

		/// <summary>
		/// Solves a + lambda (b - a) = c + mu (d - c) and returns true only when both lie in [0,1]
		/// within tolerance. Segments (0,0)-(4,0) and (2,-2)-(2,2) give mu 0.5 and lambda 0.5, so
		/// true.
		/// </summary>
		public static bool FindSegmentIntersectionPoint(IntVector2D a, IntVector2D b, IntVector2D c, IntVector2D d, out double lambda, out double mu)
		{
			bool result = false;

			// The out values mean something only on true. Parallel, collinear or zero-length
			// segments leave both at -100000, and a mu out of range leaves lambda there.
			lambda = mu = -100000;



			IntVector2D v_a2b = b - a;
			IntVector2D v_c2d = d - c;

			if (!(v_c2d.X * v_a2b.Y - v_c2d.Y * v_a2b.X == 0)) // not parallel
			{
				// Dividing by v_a2b.X needs it nonzero. In the other branch ab is vertical and,
				// not being parallel, cd has a nonzero X and ab a nonzero Y, so both divisions are
				// defined.
				if (v_a2b.X != 0) // if the segment is not parallel to the y axis 
				{
					int zaehler = c.Y * v_a2b.X - a.Y * v_a2b.X - c.X * v_a2b.Y + a.X * v_a2b.Y,
						 nenner = (v_c2d.X * v_a2b.Y - v_c2d.Y * v_a2b.X);

					mu = (double)zaehler / (double)nenner;
					if (Constants.IsGreaterEqualWithTolerance(mu, 0) && Constants.IsLessEqualWithTolerance(mu, 1)) /* if mu is in the bounds for the segment cd ( [0,1] ) */
					{
						lambda = ((c.X + mu * v_c2d.X) - a.X) / (v_a2b.X);
						if (Constants.IsGreaterEqualWithTolerance(lambda, 0) && Constants.IsLessEqualWithTolerance(lambda, 1))
						{
							result = true;
						}
					}
				}
				else // if the segment is parallel to the y axis
				{
					mu = (double)(a.X - c.X) / (double)(v_c2d.X);
					if (Constants.IsGreaterEqualWithTolerance(mu, 0) && Constants.IsLessEqualWithTolerance(mu, 1)) /* if mu is in the bounds for the segment cd ( [0,1] ) */
					{
						lambda = ((c.Y + mu * v_c2d.Y) - a.Y) / (v_a2b.Y);
						if (Constants.IsGreaterEqualWithTolerance(lambda, 0) && Constants.IsLessEqualWithTolerance(lambda, 1))
						{
							result = true;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same equations for infinite lines: true for any non-parallel pair, and lambda is the
		/// unbounded position along v_a from a.
		/// </summary>
		public static bool FindLineIntersectionPoint(IntVector2D a, IntVector2D v_a, IntVector2D b, IntVector2D v_b, out double lambda)
		{
			bool result = false;

			double mu = lambda = -100000;


			if (!Constants.IsEqualWithTolerance(v_b.X * v_a.Y - v_b.Y * v_a.X, 0)) // not parallel
			{
				result = true;

				if (!Constants.IsEqualWithTolerance(v_a.X, 0)) // if the line is not parallel to the y axis 
				{
					int zaehler = b.Y * v_a.X - a.Y * v_a.X - b.X * v_a.Y + a.X * v_a.Y,
						 nenner = (v_b.X * v_a.Y - v_b.Y * v_a.X);

					mu = (double)zaehler / (double)nenner;

					lambda = ((b.X + mu * v_b.X) - a.X) / (v_a.X);
				}
				else // if the line is parallel to the y axis
				{
					mu = (double)(a.X - b.X) / (double)(v_b.X);

					lambda = ((b.Y + mu * v_b.Y) - a.Y) / (v_a.Y);
				}
			}
			return result;
		}

		/// <summary>
		/// Rounds half away from zero by truncating x + 0.5: 2.5 gives 3, -2.5 gives -3, 2.4 gives
		/// 2, and 0 gives 0.
		/// </summary>
		public static int ConvertDoubleToInt(double x)
		{
			if (x > 0)
			{
				return ((int)((2.0 * x + 1.0) / 2.0));
			}
			else
			{
				return (-(int)((-2.0 * x + 1.0) / 2.0));
			}

		}

		public static void LinearRegression(int slope0Count, List<IntVector2D> points, out double start, out double slope)
		{
			// Defaults to fitting Y over X.
			LinearRegression(slope0Count, points, out start, out slope, true);
		}

		/// <summary>
		/// Fits Y = start + slope X when horizontally is true, else X = start + slope Y. Empty
		/// points, or no spread in the independent coordinate, leave both at 0.
		/// </summary>
		public static void LinearRegression(int slope0Count, List<IntVector2D> points, out double start, out double slope, bool horizontally)
		{
			start = 0;
			slope = 0;

			long n = points.Count;
			// More slope-0 samples than 1.3 times the point count skips the fit. For example, 14
			// against 10 points gives slope 0 and start equal to the mean.
			bool vertical = slope0Count > 1.3 * n;
			if (n > 0)
			{
				long sumX = 0, sumY = 0, sumXY = 0;
				foreach (IntVector2D point in points)
				{
					sumX += point.X;
					sumY += point.Y;
					sumXY += point.X * point.Y;
				}
				double avgX = ((double)sumX) / n, avgY = ((double)sumY) / n;
				if (vertical)
				{
					slope = 0;
					if (horizontally)
						start = avgY;
					else
						start = avgX;
				}
				else
				{
					// Sum of (x - avgX)(y - avgY), the covariance numerator.
					double crossXY = sumXY - n * avgX * avgY;

					if (horizontally)
					{
						// slope for horizontal linear regression (X as independent variable and Y as dependent variable)
						long sumsqX = 0, startX = points[0].Y, sumX0 = 0;
						foreach (IntVector2D point in points)
						{
							sumsqX += point.X * point.X;
							sumX0 += Math.Abs(point.Y - startX);
						}

						// Spread of X. With (0,1), (1,3), (2,5), crossXY is 4 and sqrX is 2,
						// giving slope 2 and start 1.
						double sqrX = sumsqX - n * avgX * avgX;
						if (!Constants.IsEqualWithTolerance(sqrX, 0))
						{
							slope = crossXY / sqrX;
							if (slope != 0 && sumX0 == 0)
								slope = 0;
							start = avgY - slope * avgX;
						}
					}
					else
					{
						long sumsqY = 0, startY = points[0].X, sumY0 = 0;
						foreach (IntVector2D point in points)
						{
							sumsqY += point.Y * point.Y;
							sumY0 += Math.Abs(point.X - startY);
						}

						double sqrY = sumsqY - n * avgY * avgY;
						if (!Constants.IsEqualWithTolerance(sqrY, 0))
						{
							slope = crossXY / sqrY;
							if (sumY0 == 0)
								slope = 0;
							start = avgX - slope * avgY;
						}
					}

				}
			}
		}

	}

}
