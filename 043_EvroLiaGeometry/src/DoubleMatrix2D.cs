/*
 * Implements an immutable 2x2 matrix of doubles stored row by row, with _a00 and _a01 forming the
 * first row. It offers factory constructors for rotation, shear and uniform scaling, plus
 * arithmetic, inversion, eigenvalues, several norms and condition numbers. Operators delegate to
 * the named static methods and ~ means inverse, so every condition-number method throws the Hint
 * from Inverse when the determinant is exactly zero. Eigenvalues come from the characteristic
 * polynomial via QuadraticEquation, and SpectralNorm builds on them through the product of the
 * transpose with the matrix.
 */
using System;
using EvroLia.Messaging;

namespace EvroLia.Geometry
{
	public struct DoubleMatrix2D
	{
		private readonly double _a00;
		private readonly double _a01;
		private readonly double _a10;
		private readonly double _a11;

		public DoubleMatrix2D(double a00, double a01, double a10, double a11)
		{
			_a00 = a00;
			_a01 = a01;
			_a10 = a10;
			_a11 = a11;
		}

		public DoubleMatrix2D(DoubleMatrix2D other) : this(other._a00, other._a01, other._a10, other._a11)
		{
			//Do nothing
		}

		/// <summary>
		/// The angle a is in radians, as Math.Cos and Math.Sin expect, and for Scale it is the
		/// factor. Rotation turns counterclockwise, so a = π/2 maps (1,0) to (0,1), and Shear_x
		/// adds tan(a)·y to x. Any other MatrixType value leaves the zero matrix.
		/// </summary>
		public DoubleMatrix2D(MatrixType Type, double a)
		{
			switch (Type)
			{
				case MatrixType.Rotation:
				{
					_a00 = Math.Cos(a);
					_a01 = -1 * Math.Sin(a);
					_a10 = Math.Sin(a);
					_a11 = Math.Cos(a);
					break;
				}
				case MatrixType.Shear_x:
				{
					_a00 = 1;
					_a01 = Math.Tan(a);
					_a10 = 0;
					_a11 = 1;
					break;
				}
				case MatrixType.Shear_y:
				{
					_a00 = 1;
					_a01 = 0;
					_a10 = Math.Tan(a);
					_a11 = 1;
					break;
				}
				case MatrixType.Scale:
				{
					_a00 = a;
					_a01 = 0;
					_a10 = 0;
					_a11 = a;
					break;
				}
				default:
				{
					_a00 = 0;
					_a01 = 0;
					_a10 = 0;
					_a11 = 0;
					break;
				}
			}
		}

		public double A00
		{
			get { return _a00; }
		}

		public double A01
		{
			get { return _a01; }
		}

		public double A10
		{
			get { return _a10; }
		}

		public double A11
		{
			get { return _a11; }
		}

		public static DoubleMatrix2D Add(DoubleMatrix2D m1, DoubleMatrix2D m2)
		{
			return new DoubleMatrix2D(m1._a00 + m2._a00, m1._a01 + m2._a01, m1._a10 + m2._a10, m1._a11 + m2._a11);
		}

		public static DoubleMatrix2D Subtract(DoubleMatrix2D m1, DoubleMatrix2D m2)
		{
			return new DoubleMatrix2D(m1._a00 - m2._a00, m1._a01 - m2._a01, m1._a10 - m2._a10, m1._a11 - m2._a11);
		}

		/// <summary>
		/// Row-by-column product, so when m1 * m2 is applied to a vector, m2 acts first.
		/// </summary>
		public static DoubleMatrix2D Multiply(DoubleMatrix2D m1, DoubleMatrix2D m2)
		{
			return new DoubleMatrix2D(m1._a00 * m2._a00 + m1._a01 * m2._a10, m1._a00 * m2._a01 + m1._a01 * m2._a11,
				m1._a10 * m2._a00 + m1._a11 * m2._a10, m1._a10 * m2._a01 + m1._a11 * m2._a11);
		}

		public static DoubleVector2D Multiply(DoubleMatrix2D m, DoubleVector2D v)
		{
			var x1 = m._a00 * v.X + m._a01 * v.Y;
			var y1 = m._a10 * v.X + m._a11 * v.Y;

			return new DoubleVector2D(x1, y1);
		}

		public static IntVector2D Multiply(DoubleMatrix2D m, IntVector2D v)
		{
			var d = (DoubleVector2D) v;
			return (IntVector2D) (m * d);
		}

		public static double Determinant(DoubleMatrix2D m)
		{
			return m._a00 * m._a11 - m._a10 * m._a01;
		}

		public double Determinant()
		{
			return _a00 * _a11 - _a10 * _a01;
		}

		/// <summary>
		/// Divides the adjugate by the determinant: [[2,0],[0,4]] has det 8 and becomes
		/// [[0.5,0],[0,0.25]]. Only an exactly zero determinant throws, so tiny determinants yield
		/// huge entries.
		/// </summary>
		public static DoubleMatrix2D Inverse(DoubleMatrix2D m)
		{
			DoubleMatrix2D temp;

			var det = Determinant(m);

			if (det == 0)
			{
				throw new Hint(HintType.TrafoMatrixNotInvertible);
			}

			temp = new DoubleMatrix2D(m._a11 / det, -m._a01 / det, -m._a10 / det, m._a00 / det);

			return temp;
		}

		public double Trace()
		{
			return _a00 + _a11;
		}

		public DoubleMatrix2D Transpose()
		{
			return new DoubleMatrix2D(_a00, _a10, _a01, _a11);
		}

		/// <summary>
		/// Solves λ² - trace·λ + det = 0, the characteristic polynomial; complex pairs come back as
		/// real and imaginary parts.
		/// </summary>
		public void GetEigenvalues(out double Re_e1, out double Im_e1, out double Re_e2, out double Im_e2)
		{
			var eigenvalueSolver = new QuadraticEquation(1, -_a00 - _a11, _a00 * _a11 - _a10 * _a01);
			eigenvalueSolver.Solve(out Re_e1, out Im_e1, out Re_e2, out Im_e2);
		}

		public double GetMaximalAbsoluteEigenvalue()
		{
			GetEigenvalues(out var reE1, out var imE1, out var reE2, out var imE2);
			var absE1 = Math.Sqrt(reE1 * reE1 + imE1 * imE1);
			var absE2 = Math.Sqrt(reE2 * reE2 + imE2 * imE2);

			return absE1 > absE2 ? absE1 : absE2;
		}

		public DoubleMatrix2D Absolute()
		{
			return new DoubleMatrix2D(_a00 > 0 ? _a00 : -_a00, _a01 > 0 ? _a01 : -_a01, _a10 > 0 ? _a10 : -_a10,
				_a11 > 0 ? _a11 : -_a11);
		}

		/// <summary>
		/// Takes the largest absolute column sum: for [[1,-2],[3,4]] the columns give 4 and 6, so
		/// the result is 6. RowSumNorm gives max(3, 7) = 7 and TotalNorm gives the largest entry,
		/// 4.
		/// </summary>
		public double ColumnSumNorm()
		{
			var abs = Absolute();
			var tempSum1 = abs._a00 + abs._a10;
			var tempSum2 = abs._a01 + abs._a11;

			return tempSum1 > tempSum2 ? tempSum1 : tempSum2;
		}

		public double RowSumNorm()
		{
			var abs = Absolute();
			var tempSum1 = abs._a00 + abs._a01;
			var tempSum2 = abs._a10 + abs._a11;

			return tempSum1 > tempSum2 ? tempSum1 : tempSum2;
		}

		public double TotalNorm()
		{
			var abs = Absolute();
			var tempMax = abs._a00;

			if (abs._a01 > tempMax)
			{
				tempMax = abs._a01;
			}
			if (abs._a10 > tempMax)
			{
				tempMax = abs._a10;
			}
			if (abs._a11 > tempMax)
			{
				tempMax = abs._a11;
			}

			return tempMax;
		}

		/// <summary>
		/// Square root of the largest eigenvalue of Aᵀ·A; for [[3,0],[0,4]] that product is
		/// diag(9,16), giving 4.
		/// </summary>
		public double SpectralNorm()
		{
			return Math.Sqrt((Transpose() * this).GetMaximalAbsoluteEigenvalue());
		}

		public double FrobeniusNorm()
		{
			return Math.Sqrt(_a00 * _a00 + _a01 * _a01 + _a10 * _a10 + _a11 * _a11);
		}

		/// <summary>
		/// Multiplies the norm of the matrix by the norm of its inverse; for this induced norm the
		/// result is at least 1 and grows as the matrix nears singularity.
		/// </summary>
		public double ColumnSumNormConditionNumber()
		{
			var invertedMatrix = ~this;
			return ColumnSumNorm() * invertedMatrix.ColumnSumNorm();
		}

		public double RowSumNormConditionNumber()
		{
			var invertedMatrix = ~this;
			return RowSumNorm() * invertedMatrix.RowSumNorm();
		}

		public double TotalNormConditionNumber()
		{
			var invertedMatrix = ~this;
			return TotalNorm() * invertedMatrix.TotalNorm();
		}

		public double SpectralNormConditionNumber()
		{
			var invertedMatrix = ~this;
			return SpectralNorm() * invertedMatrix.SpectralNorm();
		}

		public double ConditionNumber()
		{
			return SpectralNormConditionNumber();
		}

		public double FrobeniusNormConditionNumber()
		{
			var invertedMatrix = ~this;
			return FrobeniusNorm() * invertedMatrix.FrobeniusNorm();
		}

		/// <summary>
		/// Checks each entry with the 1e-11 tolerance, unlike IsSingular and IsSymmetric, which
		/// compare exactly.
		/// </summary>
		public bool IsIdentity()
		{
			if (Constants.IsEqualWithTolerance(_a00, 1))
			{
				if (Constants.IsEqualWithTolerance(_a01, 0))
				{
					if (Constants.IsEqualWithTolerance(_a10, 0))
					{
						if (Constants.IsEqualWithTolerance(_a11, 1))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		public bool IsZero()
		{
			if (Constants.IsEqualWithTolerance(_a00, 0))
			{
				if (Constants.IsEqualWithTolerance(_a01, 0))
				{
					if (Constants.IsEqualWithTolerance(_a10, 0))
					{
						if (Constants.IsEqualWithTolerance(_a11, 0))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		public bool IsSingular()
		{
			if (Determinant() != 0)
			{
				return false;
			}
			return true;
		}

		public bool IsSymmetric()
		{
			if (_a01 == _a10)
			{
				return true;
			}
			return false;
		}

		public static DoubleMatrix2D operator +(DoubleMatrix2D m1, DoubleMatrix2D m2)
		{
			return Add(m1, m2);
		}

		public static DoubleMatrix2D operator -(DoubleMatrix2D m1, DoubleMatrix2D m2)
		{
			return Subtract(m1, m2);
		}

		public static DoubleMatrix2D operator *(DoubleMatrix2D m1, DoubleMatrix2D m2)
		{
			return Multiply(m1, m2);
		}

		public static DoubleVector2D operator *(DoubleMatrix2D m, DoubleVector2D v)
		{
			return Multiply(m, v);
		}

		public static IntVector2D operator *(DoubleMatrix2D m, IntVector2D v)
		{
			return Multiply(m, v);
		}

		public static DoubleMatrix2D operator ~(DoubleMatrix2D m)
		{
			return Inverse(m);
		}

		/// <summary>
		/// Returns the inverse of the matrix whose columns are b1 and b2, which maps a point to its
		/// coordinates in that basis. With b1 = (2,0) and b2 = (0,1) the result is [[0.5,0],[0,1]],
		/// which sends (4,3) to (2,3) = 2·b1 + 3·b2. Collinear basis vectors give determinant zero
		/// and throw.
		/// </summary>
		public static DoubleMatrix2D CoordinateTransform(DoubleVector2D coord_b1, DoubleVector2D coord_b2)
		{
			var transform = new DoubleMatrix2D(coord_b1.X, coord_b1.Y, coord_b2.X, coord_b2.Y);
			var det = Determinant(transform);

			if (det == 0)
			{
				throw new Hint(HintType.TrafoMatrixNotInvertible);
			}

			var returnMatrix = new DoubleMatrix2D(transform._a11 / det, -transform._a10 / det, -transform._a01 / det,
				transform._a00 / det);
			return returnMatrix;
		}
	}
}
