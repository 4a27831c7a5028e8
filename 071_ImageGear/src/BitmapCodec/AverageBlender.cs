using BitmapFormats;

namespace BitmapCodec
{
  /// <summary>
  /// Averages three colour samples, choosing an implementation by sample bit width.
  /// </summary>
  internal abstract class AverageBlender
  {  
 	#region Abstract Methods

		/// <summary>
		/// Averages the red, green and blue values.
		/// </summary>
		/// <param name="red">Red value.</param>
		/// <param name="green">Green value.</param>
		/// <param name="blue">Blue value.</param>
		/// <returns>Normalized intensity value.</returns>
		public abstract uint Average(uint red, uint green, uint blue);

		#endregion

    /// <summary>
    /// From 30 bits up, three summed samples can exceed the range of uint.
    /// </summary>
    static readonly int wideThreshold = 30;

    static AverageBlender narrow = new NarrowAverageBlender();
    static AverageBlender wide = new WideAverageBlender();

    /// <summary>
    /// Returns one shared instance per width class; instances keep no state.
    /// </summary>
    public static AverageBlender ForSize(int bits)
    {
      if (bits >= wideThreshold)
	return wide;
      return narrow;
    }
  }

}
