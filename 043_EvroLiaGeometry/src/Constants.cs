/*
 * Gathers shared geometry constants, tolerance-based double comparisons, unit conversions between
 * pixels, inches, millimetres and points, and a rounding helper. Each two-argument comparison
 * overload forwards to its three-argument form with MinimalRelevantSize as the tolerance.
 */
namespace EvroLia.Geometry
{
	public static class Constants
	{
		// Constants Definition
		public const int ValidDigits = 10;
		public const double NoIntersection = -100000.0;
		public const double UnknownDistance = -10000.0;
		public const double MinimalRelevantSize = 0.00000000001;
		public const double Sqrt2 = 1.4142135623730951;
		public const double Cos45 = 0.7071067811865476;
		private const double PointToInch = 1.0 / 72.0;
		private const double InchToPoint = 72.0;
		private const double mmPerInch = 25.4;
		public const double SmallAngleCosinus = 0.999848;

		// Epsilon tests
		public static bool IsEqualWithTolerance(double a, double b)
		{
			return IsEqualWithTolerance(a, b, MinimalRelevantSize);
		}

		/// <summary>
		/// Uses strict bounds: true when a lies inside the open interval (b - tolerance, b +
		/// tolerance). With the default 1e-11, 1.0 and 1.0 + 1e-12 count as equal, while a
		/// difference of exactly the tolerance does not.
		/// </summary>
		public static bool IsEqualWithTolerance(double a, double b, double tolerance)
		{
			var result = false;

			if (a > b - tolerance && a < b + tolerance)
			{
				result = true;
			}

			return result;
		}

		public static bool IsGreaterWithTolerance(double a, double b)
		{
			return IsGreaterWithTolerance(a, b, MinimalRelevantSize);
		}

		public static bool IsGreaterWithTolerance(double a, double b, double tolerance)
		{
			var result = false;

			if (a > b + tolerance)
			{
				result = true;
			}

			return result;
		}

		public static bool IsGreaterEqualWithTolerance(double a, double b)
		{
			return IsGreaterEqualWithTolerance(a, b, MinimalRelevantSize);
		}

		/// <summary>
		/// Also true when a is slightly below b, up to the tolerance, so any pair that
		/// IsEqualWithTolerance accepts passes here too.
		/// </summary>
		public static bool IsGreaterEqualWithTolerance(double a, double b, double tolerance)
		{
			var result = false;

			if (a > b - tolerance)
			{
				result = true;
			}

			return result;
		}

		public static bool IsLessWithTolerance(double a, double b)
		{
			return IsLessWithTolerance(a, b, MinimalRelevantSize);
		}

		public static bool IsLessWithTolerance(double a, double b, double tolerance)
		{
			var result = false;

			if (a < b - tolerance)
			{
				result = true;
			}

			return result;
		}

		public static bool IsLessEqualWithTolerance(double a, double b)
		{
			return IsLessEqualWithTolerance(a, b, MinimalRelevantSize);
		}

		public static bool IsLessEqualWithTolerance(double a, double b, double tolerance)
		{
			var result = false;

			if (a < b + tolerance)
			{
				result = true;
			}

			return result;
		}

		public static double TransformInchToMm(double inchSize)
		{
			return mmPerInch * inchSize;
		}

		/// <summary>
		/// Resolution is in pixels per inch: 300 pixels at 150 gives 2 inches, 50.8 mm or 144
		/// points. Because the division is done in double, a resolution of 0 yields infinity or NaN
		/// rather than an exception.
		/// </summary>
		public static double TransformPixelToInch(double pixelSize, int resolution)
		{
			return pixelSize / resolution;
		}

		public static double TransformPixelToMm(double pixelSize, int resolution)
		{
			return TransformInchToMm(pixelSize / resolution);
		}

		public static double TransformPixelToPoint(double pixelSize, int resolution)
		{
			return TransformPixelToInch(pixelSize, resolution) * InchToPoint;
		}

		/// <summary>
		/// Rounds half away from zero, since the cast truncates toward zero: 2.5 becomes 3, -2.5
		/// becomes -3, and -2.4 becomes (int)(-2.9) = -2.
		/// </summary>
		public static int DoubleToInt(double x)
		{
			if (x < 0D)
			{
				return (int) (x - 0.5);
			}
			else
			{
				return (int) (x + 0.5);
			}
		}
	}
}
