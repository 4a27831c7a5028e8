/*
 * Premultiplies byte rows. Each of the ChannelCount color values is multiplied by the pixel's
 * alpha, which is read just after them, through Scale: (value × alpha + half) / max. The result
 * goes to the cached target. Elements up to Stride are skipped.
 */
namespace ColorTransforms
{
	internal sealed class ByteRowFilter : ByteFilterBase
	{
		public ByteRowFilter(int stride, int channelCount, int step, int startOffset, int bits)
			: base(stride, channelCount, step, startOffset, bits)
		{
		}

		protected override void ProcessRows()
		{
			byte[] input = (byte[])source.Content;
			byte[] output = (byte[])target.Content;
			int gap = Stride - ChannelCount;
			int inIndex = source.Offset;
			int outIndex = target.Offset;
			int rows = rowCount;
			while (rows-- != 0)
			{
				// Taken before the channel loop moves inIndex past the colors.
				uint alpha = input[inIndex + ChannelCount];
				int channel = ChannelCount;
				while (channel-- != 0)
				{
					output[outIndex++] = (byte)interpolator.Scale(input[inIndex++], alpha);
				}
				outIndex += gap;
				inIndex += gap;
			}
		}
	}
}
