namespace App.ByteConversion
{
	/// <summary>
	/// The names the codecs call MathUtil's members by.
	/// </summary>
	internal sealed partial class MathUtil
	{
		/// <summary>The largest value of n bits (BITMASK).</summary>
		public static uint[] MaxValues
		{
			get { return BITMASK; }
		}

		/// <summary>Half of 2^n, the rounding term when scaling n-bit values (BITROUND).</summary>
		public static uint[] HalfValues
		{
			get { return BITROUND; }
		}

		/// <summary>Ceiling division (BitsToBytes).</summary>
		public static int CeilingDivide(int value, int divisor)
		{
			return BitsToBytes(value, divisor);
		}

		/// <summary>Ceiling division (BitsToBytes).</summary>
		public static int DivideRoundUp(int value, int divisor)
		{
			return BitsToBytes(value, divisor);
		}

		/// <summary>Ceiling division (BitsToBytes).</summary>
		public static int A(int value, int divisor)
		{
			return BitsToBytes(value, divisor);
		}

		/// <summary>The largest value of n bits (BITMASK), under the names the colour and layer code uses.</summary>
		public static uint[] maxValues
		{
			get { return BITMASK; }
		}

		public static uint[] cxg
		{
			get { return BITMASK; }
		}

		public static uint[] BitMasks
		{
			get { return BITMASK; }
		}

		/// <summary>The rounding term when scaling n-bit values (BITROUND), under the names the colour code uses.</summary>
		public static uint[] halfValues
		{
			get { return BITROUND; }
		}

		public static uint[] roundingOffsets
		{
			get { return BITROUND; }
		}

		public static uint[] cxh
		{
			get { return BITROUND; }
		}

		/// <summary>Degrees to radians (DegreesToRadians).</summary>
		public static double ToRadians(double value)
		{
			return DegreesToRadians(value);
		}

		/// <summary>Degrees to radians (DegreesToRadians), the name the IHS converter uses.</summary>
		public static double A(double value)
		{
			return DegreesToRadians(value);
		}

		/// <summary>Radians to degrees (RadiansToDegrees).</summary>
		public static double ToDegrees(double value)
		{
			return RadiansToDegrees(value);
		}

		/// <summary>A product that throws on overflow instead of wrapping.</summary>
		public static int CheckedMultiply(int a, int b)
		{
			return checked(a * b);
		}
	}
}
