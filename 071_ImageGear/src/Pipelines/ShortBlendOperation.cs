/*
 * Blends straight-alpha 16-bit pixels onto a background with Interpolate. Values are read through
 * ushort, so a stored −1 counts as 65535, and results are truncated back to 16 bits. Alpha is read
 * just after the color channels.
 */
using ImageGear.Core;

namespace Pipelines
{
	internal class ShortBlendOperation : BlendOperation
	{
		public ShortBlendOperation(int stride, int channelCount, int bits, ImGearPixel background)
			: base(stride, channelCount, bits, background)
		{
		}

		protected override void BlendRow(ImGearArrayRef pixels)
		{
			short[] output = (short[])target.Content;
			short[] input = (short[])pixels.Content;
			int gap = Stride - ChannelCount;
			int outIndex = target.Offset;
			int inIndex = pixels.Offset;
			int rows = rowCount;
			while (rows-- != 0)
			{
				uint alpha = (ushort)input[inIndex + ChannelCount];
				for (int channel = 0; channel < ChannelCount; channel++)
				{
					// Alpha equal to max keeps the pixel's value; alpha 0 gives the background
					// weight.
					output[outIndex++] = (short)(ushort)interpolator.Interpolate((ushort)input[inIndex++], weights[channel], alpha);
				}
				outIndex += gap;
				inIndex += gap;
			}
		}
	}
}
