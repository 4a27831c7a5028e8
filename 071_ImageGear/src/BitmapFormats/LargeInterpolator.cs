/*
 * Fixed-point interpolation helpers for deeper channels. Products are taken in ulong so that first
 * times fraction, or first times max, cannot overflow 32 bits before the division. half is added
 * before dividing by max so results round instead of truncating. The result is cast back to uint.
 */
using ImageGear.Core;
using BitmapCodec;
using App.ByteConversion;

namespace BitmapFormats
{
	sealed class LargeInterpolator : Interpolator
	{
		readonly ulong half;
		readonly ulong max;

		public LargeInterpolator(int bits)
		{
			half = MathUtil.halfValues[bits];
			max = MathUtil.maxValues[bits];
		}

		public override uint Interpolate(uint first, uint second, uint fraction)
		{
			// With fraction equal to max, first gets all the weight; with fraction 0, second gets
			// all of it.
			return (uint)((half + (ulong)first * (ulong)fraction + second * (max - fraction)) / max);
		}

		public override uint InterpolateAdd(uint first, uint second, uint fraction)
		{
			// Adds second weighted by (max − fraction)/max to first unchanged; the composite
			// operations use this for premultiplied pixels.
			return (uint)(first + (second * (max - fraction) + half) / max);
		}

		public override uint Scale(uint first, uint second)
		{
			return (uint)(((ulong)first * (ulong)second + half) / max);
    }

		public override uint Unscale(uint first, uint second)
		{
			ulong halfSecond = second >> 1;	//half
			// A zero divisor returns 0 instead of dividing by zero, so fully transparent pixels
			// un-premultiply to black.
			if (0u >= second)
				return 0u;
			return (uint)((first * max + halfSecond) / second);
		}
  }
}
