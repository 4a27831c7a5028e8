/*
 * Blends straight-alpha byte pixels onto a background with Interpolate. Each channel becomes
 * (value × alpha + weight × (max − alpha) + half) / max. Alpha is read just after the color
 * channels, and results are written to the cached target, leaving padding untouched.
 */
using ImageGear.Core;

namespace Pipelines
{
	internal class ByteBlendOperation : BlendOperation
	{
		public ByteBlendOperation(int stride, int channelCount, int bits, ImGearPixel background)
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
				// Taken before the channel loop advances inIndex.
				uint alpha = input[inIndex + ChannelCount];
				for (int channel = 0; channel < ChannelCount; channel++)
				{
					output[outIndex++] = (byte)interpolator.Interpolate(input[inIndex++], weights[channel], alpha);
				}
				outIndex += gap;
				inIndex += gap;
			}
		}
	}
}
