/*
 * Un-premultiplies byte rows. For each pixel, the element just after the ChannelCount color values
 * is read as alpha. Each color value is divided by that alpha with Unscale and written to the
 * cached target. Elements from ChannelCount to Stride are skipped, not copied.
 */
namespace ColorTransforms
{
	internal sealed class ByteAlphaRowFilter : ByteFilterBase
	{
		public ByteAlphaRowFilter(int stride, int channelCount, int step, int startOffset, int bits)
			: base(stride, channelCount, step, startOffset, bits)
		{
		}

		protected override void ProcessRows()
		{
			byte[] input = (byte[])source.Content;
			byte[] output = (byte[])target.Content;
			// With Stride 4 and ChannelCount 3, gap is 1, which steps over the alpha byte.
			int gap = Stride - ChannelCount;
			int inIndex = source.Offset;
			int outIndex = target.Offset;
			int rows = rowCount;
			while (rows-- != 0)
			{
				// Alpha is read before the inner loop moves inIndex past the color channels.
				uint alpha = input[inIndex + ChannelCount];
				int channel = ChannelCount;
				while (channel-- != 0)
				{
					output[outIndex++] = (byte)interpolator.Unscale(input[inIndex++], alpha);
				}
				outIndex += gap;
				inIndex += gap;
			}
		}
	}
}
