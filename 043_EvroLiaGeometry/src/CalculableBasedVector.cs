/*
 * Holds a 2D vector whose components are generic values wrapped in NumberTypeWrapper, so
 * arithmetic runs through the wrapper's operators and each result is cast back to T. The
 * comparison methods use IComparable on a single coordinate. The static methods and their operator
 * aliases (+, -, * for the dot product, % for the 2D cross product) each build a new immutable
 * value.
 */
using System;
using EvroLia.Calculable;

namespace EvroLia.Geometry
{
	public struct CalculableBasedVector<T> where T : IComparable
	{
		private readonly NumberTypeWrapper<T> _x;
		private readonly NumberTypeWrapper<T> _y;

		public CalculableBasedVector(T x, T y)
		{
			_x = (NumberTypeWrapper<T>) x;
			_y = (NumberTypeWrapper<T>) y;
		}

		public CalculableBasedVector(CalculableBasedVector<T> other) : this(other.X, other.Y)
		{
			//Do nothing
		}

		public T X => (T) _x;

		public T Y => (T) _y;

		/// <summary>
		/// True only when both coordinates equal default(T), which is zero for numeric types; each
		/// test uses Equals, so no tolerance applies.
		/// </summary>
		public bool IsOrigin()
		{
			var result = false;

			if (X.Equals(default(T)))
			{
				if (Y.Equals(default(T)))
				{
					result = true;
				}
			}

			return result;
		}

		/// <summary>
		/// Compares X alone, so points with equal X are neither left nor right of each other, and Y
		/// plays no part.
		/// </summary>
		public bool IsLeftOf(CalculableBasedVector<T> other)
		{
			if (X.CompareTo(other.X) < 0)
			{
				return true;
			}

			return false;
		}

		public bool IsRightOf(CalculableBasedVector<T> other)
		{
			if (X.CompareTo(other.X) > 0)
			{
				return true;
			}

			return false;
		}

		public bool IsAbove(CalculableBasedVector<T> other)
		{
			if (Y.CompareTo(other.Y) > 0)
			{
				return true;
			}

			return false;
		}

		public bool IsBelow(CalculableBasedVector<T> other)
		{
			if (Y.CompareTo(other.Y) < 0)
			{
				return true;
			}

			return false;
		}

		public static CalculableBasedVector<T> Add(CalculableBasedVector<T> v1, CalculableBasedVector<T> v2)
		{
			return new CalculableBasedVector<T>((T) (v1._x + v2._x), (T) (v1._y + v2._y));
		}

		public static CalculableBasedVector<T> Subtract(CalculableBasedVector<T> v1, CalculableBasedVector<T> v2)
		{
			return new CalculableBasedVector<T>((T) (v1._x - v2._x), (T) (v1._y - v2._y));
		}

		public static T ScalarMultiply(CalculableBasedVector<T> v1, CalculableBasedVector<T> v2)
		{
			return (T) (v1._x * v2._x + v1._y * v2._y);
		}

		/// <summary>
		/// Returns the z component of the 3D cross product: for (1,0) and (0,1) it gives 1*1 - 0*0
		/// = 1, and swapping the arguments gives -1, so the sign shows the turn direction.
		/// </summary>
		public static T CrossMultiply(CalculableBasedVector<T> v1, CalculableBasedVector<T> v2)
		{
			return (T) (v1._x * v2._y - v1._y * v2._x);
		}

		public static CalculableBasedVector<T> operator +(CalculableBasedVector<T> v1, CalculableBasedVector<T> v2)
		{
			return Add(v1, v2);
		}

		public static CalculableBasedVector<T> operator -(CalculableBasedVector<T> v1, CalculableBasedVector<T> v2)
		{
			return Subtract(v1, v2);
		}

		public static T operator *(CalculableBasedVector<T> v1, CalculableBasedVector<T> v2)
		{
			return ScalarMultiply(v1, v2);
		}

		public static T operator %(CalculableBasedVector<T> v1, CalculableBasedVector<T> v2)
		{
			return CrossMultiply(v1, v2);
		}
	}
}
