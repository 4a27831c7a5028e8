/*
 * Premultiplies 16-bit rows with Scale. Shorts are read through ushort, so a stored −1 counts as
 * 65535. Each color value is multiplied by the alpha following the color channels and truncated
 * back into the cached target.
 */
namespace ColorTransforms
{
	internal sealed class ShortRowFilter : ShortFilterBase
	{
		public ShortRowFilter(int stride, int channelCount, int step, int startOffset, int bits)
			: base(stride, channelCount, step, startOffset, bits)
		{
		}

		protected override void ProcessRows()
		{
			short[] input = (short[])source.Content;
			short[] output = (short[])target.Content;
			int gap = Stride - ChannelCount;
			int inIndex = source.Offset;
			int outIndex = target.Offset;
			int rows = rowCount;
			while (rows-- != 0)
			{
				uint alpha = (ushort)input[inIndex + ChannelCount];
				int channel = ChannelCount;
				while (channel-- != 0)
				{
					output[outIndex++] = (short)(ushort)interpolator.Scale((ushort)input[inIndex++], alpha);
				}
				outIndex += gap;
				inIndex += gap;
			}
		}
	}
}
