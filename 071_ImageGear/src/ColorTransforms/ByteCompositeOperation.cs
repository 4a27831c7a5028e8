/*
 * Flattens premultiplied byte pixels onto a background. Each color channel becomes its stored
 * value plus the background weight scaled by (max − alpha)/max, computed with InterpolateAdd.
 * Alpha sits just after the color channels. Results go to the cached target, and elements past
 * ChannelCount are left unwritten.
 */
using ImageGear.Core;
using Pipelines;

namespace ColorTransforms
{
	internal class ByteCompositeOperation : BlendOperation
	{
		public ByteCompositeOperation(int stride, int channelCount, int bits, ImGearPixel background)
			: base(stride, channelCount, bits, background)
		{
		}

		protected override void BlendRow(ImGearArrayRef pixels)
		{
			byte[] output = (byte[])target.Content;
			byte[] input = (byte[])pixels.Content;
			int gap = Stride - ChannelCount;
			int outIndex = target.Offset;
			int inIndex = pixels.Offset;
			int rows = rowCount;
			while (rows-- != 0)
			{
				// Read before the channel loop advances inIndex.
				uint alpha = input[inIndex + ChannelCount];
				for (int channel = 0; channel < ChannelCount; channel++)
				{
					output[outIndex++] = (byte)interpolator.InterpolateAdd(input[inIndex++], weights[channel], alpha);
				}
				outIndex += gap;
				inIndex += gap;
			}
		}
	}
}
