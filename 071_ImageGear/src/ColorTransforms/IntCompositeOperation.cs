/*
 * Flattens premultiplied 32-bit pixels onto a background. Each channel keeps its stored value and
 * adds the background weight scaled by (max − alpha)/max. Elements are read as int, reinterpreted
 * as uint for the arithmetic, and written to the cached target.
 */
using ImageGear.Core;
using Pipelines;

namespace ColorTransforms
{
	internal class IntCompositeOperation : BlendOperation
	{
		public IntCompositeOperation(int stride, int channelCount, int bits, ImGearPixel background)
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
					output[outIndex++] = (int)interpolator.InterpolateAdd((uint)input[inIndex++], weights[channel], alpha);
				}
				outIndex += gap;
				inIndex += gap;
			}
		}
	}
}
