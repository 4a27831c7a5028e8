/*
 * Blends straight-alpha 32-bit pixels onto a background. Each channel becomes (value × alpha +
 * weight × (max − alpha) + rounding) / max. Elements are read as int, treated as unsigned, and
 * stored back as int. Alpha is read just after the color channels.
 */
using ImageGear.Core;
using Pipelines;

namespace ColorTransforms
{
	internal class IntBlendOperation : BlendOperation
	{
		public IntBlendOperation(int stride, int channelCount, int bits, ImGearPixel background)
			: base(stride, channelCount, bits, background)
		{
		}

		protected override void BlendRow(ImGearArrayRef pixels)
		{
			int[] output = (int[])target.Content;
			int[] input = (int[])pixels.Content;
			int gap = Stride - ChannelCount;
			int outIndex = target.Offset;
			int inIndex = pixels.Offset;
			int rows = rowCount;
			while (rows-- != 0)
			{
				uint alpha = (uint)input[inIndex + ChannelCount];
				for (int channel = 0; channel < ChannelCount; channel++)
				{
					// Alpha equal to max keeps the pixel's value; alpha 0 gives the background
					// weight.
					output[outIndex++] = (int)interpolator.Interpolate((uint)input[inIndex++], weights[channel], alpha);
				}
				outIndex += gap;
				inIndex += gap;
			}
		}
	}
}
