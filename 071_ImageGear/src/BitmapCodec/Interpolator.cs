using App.ByteConversion;
using BitmapFormats;

namespace BitmapCodec
{
  /// <summary>
  /// Integer fixed-point helpers where MaxValue for the bit depth stands for 1.0.
  /// </summary>
  internal abstract class Interpolator
  {
		#region abstract methods

		/// <summary>
		/// Gets normalized value.
		/// </summary>
		/// <param name="first">First input value.</param>
		/// <param name="second">Second input value.</param>
		/// <param name="fraction">Fraction <c>[0;MaxValue]</c></param>
		/// <returns>Normalized value.</returns>
		public abstract uint Interpolate(uint first, uint second, uint fraction);

		/// <summary>
		/// Gets normalized value.
		/// </summary>
		public abstract uint InterpolateAdd(uint first, uint second, uint fraction);

		/// <summary>
		/// Gets normalized value.
		/// </summary>
		/// <param name="first">First input value.</param>
		/// <param name="second">Second input value.</param>
		/// <returns>Normalized value.</returns>
		public abstract uint Scale(uint first, uint second);

		/// <summary>
		/// Gets normalized value.
		/// </summary>
		/// <param name="first">First input value.</param>
		/// <param name="second">Second input value.</param>
		/// <returns>Normalized value.</returns>
		public abstract uint Unscale(uint first, uint second);

		#endregion

		#region Static Public Methods

		/// <summary>
		/// From 16 bits up, products of two samples can exceed 32 bits, so 64-bit arithmetic is
		/// used.
		/// </summary>
		static int largeThreshold;

		static Interpolator[] instances;

		static Interpolator()
		{
			// bit depths from this threshold on use the version that calculates in 64 bits
			largeThreshold = 16;
			// One instance per bit depth from 1 to tableSize, indexed by bits - 1.
			instances = new Interpolator[LutDepthChecks.tableSize];
			for (int bits = LutDepthChecks.tableSize; 0 < bits; bits--)
			{
              instances[bits - 1] = bits >= largeThreshold ? (Interpolator)new LargeInterpolator(bits) : new SmallInterpolator(bits);
            }
		}

		/// <summary>
		/// Bits must lie in 1..tableSize; 0 or larger values go out of the array.
		/// </summary>
		public static Interpolator Get(int bits)
		{
			return instances[bits - 1];
		}
    #endregion
  }
}
