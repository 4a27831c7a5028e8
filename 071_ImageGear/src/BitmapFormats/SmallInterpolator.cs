using ImageGear.Core;
using BitmapCodec;
using App.ByteConversion;

namespace BitmapFormats
{
	/// <summary>
	/// 32-bit arithmetic for depths below 16 bits, where max squared fits in uint.
	/// </summary>
	sealed class SmallInterpolator : Interpolator
	{
		private readonly uint half;
		private readonly uint max;

		public SmallInterpolator(int bits)
		{
			half = MathUtil.halfValues[bits];
			max = MathUtil.maxValues[bits];
		}

		/// <summary>
		/// Normalized value.
		/// </summary>
		/// <param name="first">Background value.</param>
		/// <param name="second">Target background value.</param>
		/// <param name="fraction">Target foreground value.</param>
		/// <returns>Normalized value.</returns>
		public override uint Interpolate(uint first, uint second, uint fraction)
		{
			// Rounded blend of first by fraction over second. 8 bits: (200*255 + 100*0 + 127)/255
			// = 200 at full fraction; (200*0 + 100*255 + 127)/255 = 100 at zero.
			return (first * fraction + second * (max - fraction) + half) / max;
		}

		/// <summary>
		/// Normalized value.
		/// </summary>
		/// <param name="first">Background value.</param>
		/// <param name="second">Target background value.</param>
		/// <param name="fraction">Target foreground value.</param>
		/// <returns>Normalized value.</returns>
		public override uint InterpolateAdd(uint first, uint second, uint fraction)
		{
			// Adds second's remaining share to first, which already holds its weighted part.
			return first + (second * (max - fraction) + half) / max;
		}

		/// <summary>
		/// Rounded product in the unit range: 8 bits, (128*255 + 127)/255 = 128.
		/// </summary>
		public override uint Scale(uint first, uint second)
		{
      return (first * second + half) / max;
		}

		/// <summary>
		/// Inverse of Scale with rounding by half the divisor: 8 bits, (64*255 + 64)/128 = 127.
		/// </summary>
		public override uint Unscale(uint first, uint second)
		{
			uint halfSecond = second >> 1;	//half
			// Zero alpha gives zero rather than a division by zero.
			if (0u >= second)
				return 0u;
			return (first * max + halfSecond) / second;
    }
  }
}
