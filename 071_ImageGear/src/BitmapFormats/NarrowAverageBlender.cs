using ImageGear.Core;
using BitmapCodec;

namespace BitmapFormats
{
  /// <summary>
  /// Plain uint average; valid while the sum of three samples fits 32 bits.
  /// </summary>
  sealed class NarrowAverageBlender	: AverageBlender
  {
	public NarrowAverageBlender()
	{
	}

    #region Intensity From Combining Specific Color

		/// <summary>
		/// returns the average of the red, green and blue
		/// </summary>
		/// <param name="red">Red value.</param>
		/// <param name="green">Green value.</param>
		/// <param name="blue">Blue value.</param>
		/// <returns>Normalized intensity value.</returns>
		public override uint Average(uint red, uint green, uint blue)
		{
		    // Example with 8-bit samples: (255 + 0 + 128) / 3 = 127, truncating.
		    return (red + green + blue) / 3;
		}

		#endregion
	}
}
