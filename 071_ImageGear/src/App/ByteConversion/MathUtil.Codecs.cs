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

		/// <summary>A product that throws on overflow instead of wrapping.</summary>
		public static int CheckedMultiply(int a, int b)
		{
			return checked(a * b);
		}
	}
}
