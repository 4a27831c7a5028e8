/*
 * Flattens premultiplied 16-bit pixels onto a background with InterpolateAdd. Values pass through
 * ushort, so stored shorts count as unsigned: a stored −1 is read as 65535. The result is
 * truncated back to 16 bits when written to the cached target.
 */
using ImageGear.Core;
using Pipelines;

namespace ColorTransforms
{
	internal class ShortCompositeOperation : BlendOperation
	{
		public ShortCompositeOperation(int stride, int channelCount, int bits, ImGearPixel background)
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
					// Casting through ushort then short keeps the low 16 bits unchanged.
					output[outIndex++] = (short)(ushort)interpolator.InterpolateAdd((ushort)input[inIndex++], weights[channel], alpha);
				}
				outIndex += gap;
				inIndex += gap;
			}
		}
	}
}
