/*
 * Averages three channel values as ulong, so red + green + blue cannot overflow 32 bits. The
 * result is truncated toward zero.
 */
using ImageGear.Core;
using BitmapCodec;

namespace BitmapFormats
{
	sealed class WideAverageBlender : AverageBlender
	{
		public WideAverageBlender()
		{
		}

		public override uint Average(uint red, uint green, uint blue)
		{
			return (uint)(((ulong)red + (ulong)green + blue)/3);
    }
  }
}
