using System;
using System.Collections.Generic;

using Constants = EvroLia.Geometry.Constants;

namespace EvroLia.Geometry
{
  /// <summary>
  /// A mutable value type. Assignment and argument passing copy both fields, and equality is
  /// decided within the tolerance from Constants rather than exactly.
  /// </summary>
  [EvroLia.Serialization.XmlSerializable("DoubleVector2D")]
  public struct DoubleVector2D
  {
    public double _x;
    public double _y;

    /// <summary>
    /// Construct a vector using two floating point numbers as coordinates.
    /// </summary>
    /// <param name="x">x-coordinate</param>
    /// <param name="y">y-coordinate</param>
    public DoubleVector2D(double x, double y)
    {
      _x = x;
      _y = y;
    }
    public DoubleVector2D(DoubleVector2D other)
      : this(other._x, other._y)
    {
    }

    /// <summary>
    /// Read accessor, simply provides access to _x .
    /// </summary>
    public double X
    {
      get
      {
        return _x;
      }
    }

    /// <summary>
    /// Read accessor, simply provides access to _y .
    /// </summary>
    public double Y
    {
      get
      {
        return _y;
      }
    }

    /// <summary>
    /// This method checks if a vector is a "null-vector".
    /// This means it checks, if both the x- and the y-coordinate are zero.
    /// </summary>
    /// <returns>True, if the vector is a null-vector, false otherwise.</returns>
    public bool IsNullVector()
    {
      bool result = false;
      if (Constants.IsEqualWithTolerance(_x, 0)
          && Constants.IsEqualWithTolerance(_y, 0))
      {
        result = true;
      }
      return result;
    }

    /// <summary>
    /// This methods just calls IsNullVector().
    /// </summary>
    /// <returns>True, if the vector is a null-vector, false otherwise.</returns>
    public bool IsOrigin()
    {
      return IsNullVector();
    }

    public bool IsLeftOf(DoubleVector2D other)
    {
      // This is a strict comparison with tolerance, so points whose x values are equal within
      // tolerance are neither left nor right of each other.
      if (Constants.IsLessWithTolerance(_x, other._x))
      {
        return true;
      }
      return false;
    }

    public bool IsRightOf(DoubleVector2D other)
    {
      if (Constants.IsGreaterWithTolerance(_x, other._x))
      {
        return true;
      }
      return false;
    }

    public bool IsAbove(DoubleVector2D other)
    {
      // "Above" means a smaller y value, so y is taken to grow downward. Values equal within
      // tolerance are neither above nor below.
      if (Constants.IsLessWithTolerance(_y, other._y))
      {
        return true;
      }
      return false;
    }

    public bool IsBelow(DoubleVector2D other)
    {
      if (Constants.IsGreaterWithTolerance(_y, other._y))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Add two vectors, return their sum.
    /// The result is a new vector.
    /// </summary>
    /// <param name="v1">First vector.</param>
    /// <param name="v2">Second vector.</param>
    /// <returns>v1 + v2</returns>
    public static DoubleVector2D Add(DoubleVector2D v1, DoubleVector2D v2)
    {
      DoubleVector2D result = new DoubleVector2D();
      result._x = v1._x + v2._x;
      result._y = v1._y + v2._y;
      return result;
    }

    /// <summary>
    /// Sum up all vector components.
    /// </summary>
    /// <param name="vectors">Vector collection to sum up.</param>
    /// <returns>Sum of all vectors.</returns>
    public static DoubleVector2D Sum(ICollection<DoubleVector2D> vectors)
    {
      // An empty collection gives (0,0).
      DoubleVector2D result = new DoubleVector2D(0, 0);
      foreach (DoubleVector2D v in vectors)
      {
        result += v;
      }
      return result;
    }

    /// <summary>
    /// Subtract v2 from v1, return the result.
    /// The result is a new vector.
    /// </summary>
    /// <param name="v1">First vector.</param>
    /// <param name="v2">Second vector.</param>
    /// <returns>v1 - v2</returns>
    public static DoubleVector2D Subtract(DoubleVector2D v1, DoubleVector2D v2)
    {
      DoubleVector2D result = new DoubleVector2D();
      result._x = v1._x - v2._x;
      result._y = v1._y - v2._y;
      return result;
    }

    /// <summary>
    /// Multiplies a vector with a scalar, returns the result.
    /// The result is a new vector.
    /// </summary>
    /// <param name="a">Scalar.</param>
    /// <param name="v">Vector.</param>
    /// <returns>a · v</returns>
    public static DoubleVector2D MultiplyWithScalar(double a, DoubleVector2D v)
    {
      DoubleVector2D result = new DoubleVector2D();
      result._x = a * v._x;
      result._y = a * v._y;
      return result;
    }

    /// <summary>
    /// Multiply two vectors as scalars, return the result.
    /// </summary>
    /// <param name="v1">First vector.</param>
    /// <param name="v2">Second vector.</param>
    /// <returns>v1 · v2</returns>
    public static double ScalarMultiply(DoubleVector2D v1, DoubleVector2D v2)
    {
      return v1._x * v2._x + v1._y * v2._y;
    }

    /// <summary>
    /// The cross product of two vectors is defined as v1_x · v2_y - v1_y · v2_x.
    /// This method returns the cross product of the two vectors.
    /// </summary>
    /// <param name="v1">First vector.</param>
    /// <param name="v2">Second vector.</param>
    /// <returns>v1 × v2</returns>
    public static double CrossMultiply(DoubleVector2D v1, DoubleVector2D v2)
    {
      // The sign is positive when v2 lies counterclockwise from v1 with y up. For example, (1,0) ×
      // (0,1) = 1.
      return v1._x * v2._y - v1._y * v2._x;
    }

    /// <summary>
    /// Negates a vector (simply multiplies -1).
    /// The result is a new vector.
    /// </summary>
    /// <param name="v">Vector.</param>
    /// <returns>-1 · v</returns>
    public static DoubleVector2D Negate(DoubleVector2D v)
    {
      DoubleVector2D result = new DoubleVector2D();
      result._x = -v._x;
      result._y = -v._y;
      return result;
    }

    /// <summary>
    /// Negates a vector (simply multiplies -1).
    /// The result is a new vector.
    /// </summary>
    /// <returns>-1 * this</returns>
    public DoubleVector2D Negate()
    {
      var result = new DoubleVector2D();
      result._x = -_x;
      result._y = -_y;
      return result;
    }

    /// <summary>
    /// Construct a new vector that is perpendicular to v.
    /// The result is a new vector.
    /// </summary>
    /// <param name="v">Input vector.</param>
    /// <returns>perpendicular vector of v</returns>
    public static DoubleVector2D Perpendicular(DoubleVector2D v)
    {
      DoubleVector2D result = new DoubleVector2D();
      // This turns (x, y) into (-y, x), a quarter turn counterclockwise when y points up. For
      // example, (1,0) becomes (0,1).
      result._x = -v._y;
      result._y = v._x;
      return result;
    }

    /// <summary>
    /// Construct a new vector that is perpendicular to this.
    /// The result is a new vector.
    /// </summary>
    /// <returns>perpendicular vector</returns>
    public DoubleVector2D Perpendicular()
    {
      DoubleVector2D result = new DoubleVector2D();
      result._x = -_y;
      result._y = _x;
      return result;
    }

    /// <summary>
    /// Check if two vectors are perpendicular.
    /// </summary>
    /// <param name="v">First vector.</param>
    /// <param name="w">Second vector.</param>
    /// <returns>True if the vectors are perpendicular within tolerance, false otherwise.</returns>
    public static bool ArePerpendicular(DoubleVector2D v, DoubleVector2D w)
    {
      bool result = false;
      // The tolerance applies to the raw dot product, which grows with both lengths. Long vectors
      // therefore need a closer angle to pass, and a null vector is perpendicular to everything.
      if (Constants.IsEqualWithTolerance(ScalarMultiply(v, w), 0))
      {
        result = true;
      }
      return result;
    }

    /// <summary>
    /// Check if two vectors are parallel.
    /// </summary>
    /// <param name="v">First vector.</param>
    /// <param name="w">Second vector.</param>
    /// <returns>True if the vectors are parallel within tolerance, false otherwise.</returns>
    public static bool AreParallel(DoubleVector2D v, DoubleVector2D w)
    {
      bool result = false;
      // The cross product equals |v|·|w|·sin of the angle between them, so the test is stricter
      // for long vectors. A null vector is parallel to every vector.
      if (Constants.IsEqualWithTolerance(CrossMultiply(v, w), 0))
      {
        result = true;
      }
      return result;
    }

    /// <summary>
    /// Tests if two vectos are equal within tolerance.
    /// </summary>
    /// <param name="v">First vector.</param>
    /// <param name="w">Second vector.</param>
    /// <returns>True if the vectors are equal within tolerance, false otherwise.</returns>
    public static bool Equals(DoubleVector2D v, DoubleVector2D w)
    {
      bool result = false;
      if (Constants.IsEqualWithTolerance(v._x, w._x)
        && Constants.IsEqualWithTolerance(v._y, w._y))
      {
        result = true;
      }
      return result;
    }
    public override bool Equals(Object obj)
    {
      bool result = true;
      // The exact type check means a boxed IntVector2D compares as unequal here, even though
      // Equals(IntVector2D) would accept it.
      if ((obj == null) || this.GetType() != obj.GetType())
      {
        result = false;
      }
      else
      {
        DoubleVector2D vector = (DoubleVector2D)obj;
        result = this.Equals(vector);
      }
      return result;
    }

    /// <summary>
    /// Check if two DoubleVectors are equal.
    /// </summary>
    /// <param name="w">DoubleVector to be compared to.</param>
    /// <returns>TRUE if both DoubleVectors are equal within tolerance, FALSE if not</returns>
    public bool Equals(DoubleVector2D w)
    {
      return Equals(this, w);
    }

    /// <summary>
    /// Check if a DoubleVector and an IntVector are equal.
    /// </summary>
    /// <param name="w">IntVector to be compared to.</param>
    /// <returns>TRUE if both vectors are equal within tolerance, FALSE if not</returns>
    public bool Equals(IntVector2D w)
    {
      // This uses an implicit conversion from IntVector2D to DoubleVector2D.
      DoubleVector2D vector = w;
      return Equals(this, vector);
    }

    /// <summary>
    /// Tests, if two vectors are not equal.
    /// </summary>
    /// <param name="v">First vector.</param>
    /// <param name="w">Second vector.</param>
    /// <returns>True if the vectors are not equal within tolerance, false otherwise.</returns>
    public static bool DoesNotEqual(DoubleVector2D v, DoubleVector2D w)
    {
      bool result = false;
      // This is the exact negation of Equals, so == and != never both return true for the same
      // pair.
      if (!Constants.IsEqualWithTolerance(v._x, w._x)
        || !Constants.IsEqualWithTolerance(v._y, w._y))
      {
        result = true;
      }
      return result;
    }

    /// <summary>
    /// Tests, if two DoubleVectors are not equal.
    /// </summary>
    /// <param name="w">DoubleVector to be compared to.</param>
    /// <returns>TRUE if both DoubleVectors are not equal within tolerance, FALSE if they are.</returns>
    public bool DoesNotEqual(DoubleVector2D w)
    {
      return DoesNotEqual(this, w);
    }

    /// <summary>
    /// Tests, if a DoubleVector and an IntVector are not equal.
    /// </summary>
    /// <param name="w">IntVector to be compared to.</param>
    /// <returns>TRUE if both vectors are not equal within tolerance, FALSE if they are.</returns>
    public bool DoesNotEqual(IntVector2D w)
    {
      DoubleVector2D vector = w;
      return DoesNotEqual(this, vector);
    }

    public override int GetHashCode()
    {
      // Equality is decided within tolerance, so only a constant hash agrees with Equals.
      return 0;
    }

    /// <summary>
    /// Calculates the L1 norm of a vector.
    /// </summary>
    /// <param name="v">Vector.</param>
    /// <returns>|x|+|y|</returns>
    public static double l1_Norm(DoubleVector2D v)
    {
      double xabs = (v._x > 0.0) ? v._x : (-v._x);
      double yabs = (v._y > 0.0) ? v._y : (-v._y);
      return xabs + yabs;
    }

    /// <summary>
    /// Calculates the L1 norm of this vector.
    /// </summary>
    /// <returns>|x|+|y|</returns>
    public double l1_Norm()
    {
      double xabs = (_x > 0.0) ? _x : (-_x);
      double yabs = (_y > 0.0) ? _y : (-_y);
      return xabs + yabs;
    }

    /// <summary>
    /// Calculates the standard Euclidean length ("L2 norm") of this vector.
    /// This method implements the square root of the scalar product.
    /// </summary>
    /// <returns>(x² + y²)^(1/2)</returns>
    public double CalcLength()
    {
      return Math.Sqrt(this._x * this._x + this._y * this._y);
    }

    /// <summary>
    /// Calculates the standard Euclidean length ("L2 norm") of a vector.
    /// This method implements the square root of the scalar product.
    /// </summary>
    /// <param name="v">Vector.</param>
    /// <returns>(x² + y²)^(1/2)</returns>
    public static double l2_Norm(DoubleVector2D v)
    {
      return v.CalcLength();
    }

    /// <summary>
    /// Calculates the standard Euclidean length ("L2 norm") of this vector.
    /// This method implements the square root of the scalar product.
    /// </summary>
    /// <returns>(x² + y²)^(1/2)</returns>
    public double l2_Norm()
    {
      return CalcLength();
    }

    /// <summary>
    /// Calculates the L2 norm of a vector.
    /// </summary>
    /// <param name="v">Vector.</param>
    /// <returns>(x² + y²)^(1/2)</returns>
    public static double Norm(DoubleVector2D v)
    {
      return v.CalcLength();
    }

    /// <summary>
    /// Calculates the L2 norm of this vector.
    /// </summary>
    /// <returns>(x² + y²)^(1/2)</returns>
    public double Norm()
    {
      return CalcLength();
    }

    /// <summary>
    /// Normalizes a vector, i.e. it ensures the magnitude of that vector will be 1.
    /// </summary>
    public void Normalize()
    {
      // For a null vector l is 0, and both components become NaN (0/0), or infinite if only one
      // component is zero.
      double l = this.CalcLength();

      // This changes the instance in place. Because the type is a struct, calling it on a copy,
      // such as an element read through a List indexer, leaves the stored value unchanged.
      this._x /= l;
      this._y /= l;
    }

    /// <summary>
    /// Calculates the length of a vector by taking the maximum of the absolute values of its components.
    /// </summary>
    /// <param name="v">Vector.</param>
    /// <returns>max(|x|,|y|)</returns>
    public static double lInfinity_Norm(DoubleVector2D v)
    {
      double xabs = (v._x > 0.0) ? v._x : (-v._x);
      double yabs = (v._y > 0.0) ? v._y : (-v._y);
      return (xabs > yabs) ? xabs : yabs;
    }

    /// <summary>
    /// Calculates the length of this vector by taking the maximum of the absolute values of its components.
    /// </summary>
    /// <returns>max(|x|,|y|)</returns>
    public double lInfinity_Norm()
    {
      double xabs = (_x > 0.0) ? _x : (-_x);
      double yabs = (_y > 0.0) ? _y : (-_y);
      return (xabs > yabs) ? xabs : yabs;
    }

    /// <summary>
    /// Overloaded "+" operator to add two vectors.
    /// </summary>
    /// <param name="v1">v1 + v2</param>
    /// <param name="v2">v1 + v2</param>
    public static DoubleVector2D operator +(DoubleVector2D v1, DoubleVector2D v2)
    {
      return Add(v1, v2);
    }

    /// <summary>
    /// Overloaded "-" operator to subtract two vectors.
    /// </summary>
    /// <param name="v1">v1 - v2</param>
    /// <param name="v2">v1 - v2</param>
    public static DoubleVector2D operator -(DoubleVector2D v1, DoubleVector2D v2)
    {
      return Subtract(v1, v2);
    }

    /// <summary>
    /// Multiplies a vector with a scalar.
    /// </summary>
    /// <param name="a">a · v</param>
    /// <param name="v">a · v</param>
    public static DoubleVector2D operator *(double a, DoubleVector2D v)
    {
      return MultiplyWithScalar(a, v);
    }

    /// <summary>
    /// Multiplies two vectors as scalars.
    /// </summary>
    /// <param name="v1">v1 · v2</param>
    /// <param name="v2">v1 · v2</param>
    public static double operator *(DoubleVector2D v1, DoubleVector2D v2)
    {
      return ScalarMultiply(v1, v2);
    }

    /// <summary>
    /// Performs a cross multiply of two vectors.
    /// </summary>
    /// <param name="v1">v1 × v2</param>
    /// <param name="v2">v1 × v2</param>
    public static double operator %(DoubleVector2D v1, DoubleVector2D v2)
    {
      return CrossMultiply(v1, v2);
    }

    /// <summary>
    /// Overloaded "-" operator to negate a vector.
    /// </summary>
    /// <param name="v">-v</param>
    public static DoubleVector2D operator -(DoubleVector2D v)
    {
      return Negate(v);
    }

    /// <summary>
    /// Overloaded "~" operator to generate a vector perpendicular to the input one.
    /// </summary>
    /// <param name="v">~v</param>
    public static DoubleVector2D operator ~(DoubleVector2D v)
    {
      return Perpendicular(v);
    }

    /// <summary>
    /// Overloaded "==" operator to check if two vectors are equal.
    /// </summary>
    /// <param name="v">v == w</param>
    /// <param name="w">v == w</param>
    public static bool operator ==(DoubleVector2D v, DoubleVector2D w)
    {
      return Equals(v, w);
    }

    /// <summary>
    /// Overloaded "!=" operator to check if two vectors are not equal.
    /// </summary>
    /// <param name="v">v != w</param>
    /// <param name="w">v != w</param>
    public static bool operator !=(DoubleVector2D v, DoubleVector2D w)
    {
      return DoesNotEqual(v, w);
    }

    /// <summary>
    /// Calculates the relative distance of a point from a line.
    /// """Instead of trying to compute the actual distance between pixel positions and the regression line,
    /// the performance can be improved simply by computing the "interclass distance",
    /// i.e. the normalized distance from the Meanshift to the regression line."""
    /// [Cryptology ePrint Archive, Report 2008/293, http://eprint.iacr.org/2008/293]
    /// </summary>
    /// <param name="a">Point coordinates, a_x and a_y are set relative to the target point _x, _y (which is then set to 0.0, 0.0).</param>
    /// <param name="u">Direction vector of the line.</param>
    /// <returns>Relative distance of the point from the line.</returns>
    /// <exception cref="EvroLia.Messaging.Hint">When one tries to calculate the normalized distance from a line, where the direction vector is a null vector.</exception>
    public double GetRelativeDistanceFromLine(DoubleVector2D a, DoubleVector2D u)
    {
      double beta = 0;
      // A direction counts as null only when both components are zero within tolerance; then a
      // Hint is thrown instead of dividing by |u|², so beta is never NaN or infinite from this
      // path.
      if (!Constants.IsEqualWithTolerance(u._x, 0)
          || !Constants.IsEqualWithTolerance(u._y, 0))
      {
        // Beta is ((this - a) × u) / |u|², the signed distance from the line through a measured in
        // units of |u|. For example, with a = (0,0), u = (2,0) and this = (0,2), beta = 2·(0 - 2)
        // / 4 = -1. Points with larger y than the line give a negative value when u points along
        // +x.
        beta = ((double)(u._x * (a._y - this._y) + u._y * (this._x - a._x))
          / (double)(u._y * u._y + u._x * u._x));
      }
      else
      {
        throw new Messaging.Hint(EvroLia.Messaging.HintType.DivisionByZero);
      }
      return beta;
    }

    /// <summary>
    /// Calculates the distance of a point from a line.
    /// </summary>
    /// <param name="a">Point coordinates, a_x and a_y are set relative to the target point _x, _y (which is then set to 0.0, 0.0).</param>
    /// <param name="u">Direction vector of the line.</param>
    /// <returns>Distance of the point from the line.</returns>
    public double GetAbsoluteDistanceFromLine(DoubleVector2D a, DoubleVector2D u)
    {
      // Multiplying by |u| cancels one factor of |u|² and gives the signed perpendicular distance
      // in coordinate units. In the example above it is -1 · 2 = -2, so the sign is kept.
      return ((this.GetRelativeDistanceFromLine(a, u)) * u.Norm());
    }

    /// <summary>
    /// Determines the starting point of a sweep line in direction d.
    /// </summary>
    /// <param name="P">Set of points from which to find the extreme one</param>
    /// <param name="d">Sweep line direction</param>
    /// <param name="left">If true, return leftmost point, otherwise return rightmost one</param>
    /// <returns>The starting point of the sweep line.</returns>
    static public DoubleVector2D GetSweepLineStart(List<DoubleVector2D> P, DoubleVector2D d, bool left)
    {
      // A null list throws before this check, because Count is read on it.
      if (P.Count < 1)
      {
        throw new System.ArgumentOutOfRangeException("Point set empty");
      }
      // The candidate starts at the first point, which compares to itself with beta 0. A point
      // replaces the candidate only if it lies strictly beyond the line through the current
      // candidate along d, so the first of several equally extreme points is kept.
      DoubleVector2D pr = P[0];
      foreach (DoubleVector2D p in P)
      {
        // A null direction d makes this throw a Hint for any non-empty point set.
        double beta = p.GetRelativeDistanceFromLine(pr, d);
        if (left)
        {
          if (Constants.IsLessWithTolerance(beta, 0.0))
          {
            pr = p;
          }
        }
        else
        {
          if (Constants.IsGreaterWithTolerance(beta, 0.0))
          {
            pr = p;
          }
        }
      }
      return pr;
    }

    /// <summary>
    /// Calculates the intersection point of two segments.
    /// it returns false, when the segments are parallel
    /// </summary>
    /// <param name="a">start point of the first segment</param>
    /// <param name="b">end point of the first segment</param>
    /// <param name="c">start point of the second segment</param>
    /// <param name="d">end point of the second segment</param>
    /// <param name="lambda">parameter of first segment when intersection point = point_a + lambda (point_b - point_a)</param>
    /// <param name="mu">parameter of second segment when intersection point = point_c + mu (point_d - point_c)</param>
    /// <returns>True if intersection point exists, false otherwise.</returns>
    static public bool FindSegmentIntersectionPoint(DoubleVector2D a, DoubleVector2D b
                          , DoubleVector2D c, DoubleVector2D d
                          , out double lambda, out double mu)
    {
      bool result = false;
      // The outputs are written on every path. When the result is false they may hold -100000, a
      // computed mu with lambda still -100000, or two out-of-range values, so only the return
      // value says whether they are meaningful.
      lambda = mu = -100000.0;
      DoubleVector2D v_a = b - a;
      DoubleVector2D v_b = d - c;
      // This is the determinant v_b × v_a. If it is zero within tolerance, the segments are
      // treated as parallel, or one of them has zero length, and both outputs keep the sentinel
      // value.
      if (!Constants.IsEqualWithTolerance(v_b._x * v_a._y - v_b._y * v_a._x, 0.0))
      {
        // check if first vector has a non-zero x component
        if (!Constants.IsEqualWithTolerance(v_a._x, 0.0))
        {
          // This solves a + lambda·v_a = c + mu·v_b for mu using top = v_a × (c - a) and bottom =
          // v_b × v_a. For example, with a=(0,0), b=(2,0), c=(1,-1) and d=(1,1), top = -2 and
          // bottom = -4, so mu = 0.5 and then lambda = 0.5, giving the point (1,0).
          double top = c._y * v_a._x - a._y * v_a._x - c._x * v_a._y + a._x * v_a._y;
          double bottom = v_b._x * v_a._y - v_b._y * v_a._x;
          mu = top / bottom;

          // check if mu and lambda is between 0 and 1
          if (Constants.IsGreaterEqualWithTolerance(mu, 0.0) && Constants.IsLessEqualWithTolerance(mu, 1.0))
          {
            lambda = (c._x + mu * v_b._x - a._x) / v_a._x;
            if (Constants.IsGreaterEqualWithTolerance(lambda, 0.0) && Constants.IsLessEqualWithTolerance(lambda, 1.0))
            {
              result = true;
            }
          }
        }
        else
        {
          // In this branch the first segment is treated as vertical: mu comes from the x equation
          // alone, and lambda comes from the y equation.
          mu = (a._x - c._x) / v_b._x;

          // check if mu and lamda is between 0 and 1
          if (Constants.IsGreaterEqualWithTolerance(mu, 0.0) && Constants.IsLessEqualWithTolerance(mu, 1.0))
          {
            lambda = (c._y + mu * v_b._y - a._y) / v_a._y;
            if (Constants.IsGreaterEqualWithTolerance(lambda, 0.0) && Constants.IsLessEqualWithTolerance(lambda, 1.0))
            {
              result = true;
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Calculates the intersection point of two lines.
    /// It returns false, when the lines are parallel.
    /// </summary>
    /// <param name="a">start point of the first line</param>
    /// <param name="v_a">direction of the first line</param>
    /// <param name="b">start point of the second line</param>
    /// <param name="v_b">direction of the second line</param>
    /// <param name="lambda">parameter of first line when intersection point = a + lambda v_a</param>
    /// <returns>True if the lines intersect, false otherwise.</returns>
    public static bool FindLineIntersectionPoint(DoubleVector2D a, DoubleVector2D v_a, DoubleVector2D b, DoubleVector2D v_b, out double lambda)
    {
      bool result = false;
      double mu = lambda = -100000.0;
      if (!Constants.IsEqualWithTolerance(v_b._x * v_a._y - v_b._y * v_a._x, 0.0))
      {
        // The result is true as soon as the lines are not parallel; lambda is not limited to [0,1]
        // and can take any real value. Mu is local and is not returned.
        result = true;
        // check if first vector has a non-zero x component
        if (!Constants.IsEqualWithTolerance(v_a._x, 0.0))
        {
          double top = b._y * v_a._x - a._y * v_a._x - b._x * v_a._y + a._x * v_a._y;
          double bottom = v_b._x * v_a._y - v_b._y * v_a._x;
          mu = top / bottom;
          lambda = (b._x + mu * v_b._x - a._x) / v_a._x;
        }
        else
        {
          mu = (a._x - b._x) / v_b._x;
          lambda = (b._y + mu * v_b._y - a._y) / v_a._y;

        }
      }
      return result;
    }

    /// <summary>
    /// This method provides a fast way to calculate the linear regression of a given set of two-dimensional points.
    /// A regression line is defined by an x-offset (the start point) and a slope.
    /// </summary>
    /// <param name="points">Point set for linear regression.</param>
    /// <param name="start">Resulting start of the regression line.</param>
    /// <param name="slope">Resulting slope of the regression line.</param>
    public static void LinearRegression(List<DoubleVector2D> points, out double start, out double slope)
    {
      // Fits y as a function of x.
      LinearRegression(points, out start, out slope, true);
    }

    /// <summary>
    /// This method provides a fast way to calculate the linear regression of a given set of two-dimensional points.
    /// A regression line is defined by its orientation (horizontal vs. vertical) for avoiding numerical problems,
    /// an x-offset (or y-offset) which is called "start" here and a slope.
    /// </summary>
    /// <param name="points">Point set for linear regression.</param>
    /// <param name="start">Resulting start of the regression line.</param>
    /// <param name="slope">Resulting slope of the regression line.</param>
    /// <param name="horizontally">Determines if the regression line is horizontal or vertical.</param>
    public static void LinearRegression(List<DoubleVector2D> points, out double start, out double slope, bool horizontally)
    {
      start = 0;
      slope = 0;
      // An empty list leaves start and slope at 0.
      int n = points.Count;
      if (n > 0)
      {
        double Sx = 0, Sy = 0, Sxy = 0;
        foreach (DoubleVector2D p in points)
        {
          Sx += p.X;
          Sy += p.Y;
          Sxy += p.X * p.Y;
        }
        double avX = Sx / (double)n, avY = Sy / (double)n;
        // Sxy - n·avX·avY is n times the covariance. It is divided by n times the variance of the
        // independent coordinate to get the least-squares slope.
        double SxySubN = Sxy - n * avX * avY;
        if (horizontally)
        {
          // calculate regression line : y = start + slope*x
          double Sxx = 0;
          foreach (DoubleVector2D p in points)
          {
            Sxx += p.X * p.X;
          }
          double SxxSubN = Sxx - n * avX * avX;
          // If all x values are equal within tolerance, which includes a single point, start and
          // slope stay 0. A vertical point set needs horizontally = false.
          if (!Constants.IsEqualWithTolerance(SxxSubN, 0.0))
          {
            // For example, the points (0,1), (1,3), (2,5) give SxySubN = 13 - 9 = 4 and SxxSubN =
            // 5 - 3 = 2, so slope = 2 and start = 3 - 2·1 = 1, i.e. y = 1 + 2x.
            slope = SxySubN / SxxSubN;
            start = avY - slope * avX;
          }
        }
        else
        {
          // calculate regression line : x = start + slope*y
          double Syy = 0;
          foreach (DoubleVector2D p in points)
          {
            Syy += p.Y * p.Y;
          }
          double SyySubN = Syy - n * avY * avY;
          if (!Constants.IsEqualWithTolerance(SyySubN, 0.0))
          {
            slope = SxySubN / SyySubN;
            start = avX - slope * avY;
          }
        }
      }
    }
  }

}
