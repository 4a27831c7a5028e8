/*
 * Un-premultiplies 32-bit rows. Each color value, reinterpreted as uint, is divided by the alpha
 * that follows the color channels, using Unscale with rounding. A zero alpha gives 0. Results go
 * to the cached target, and padding up to Stride is skipped.
 */
using ColorTransforms;

namespace PngCodec
{
	internal sealed class IntAlphaRowFilter : IntFilterBase
	{
		public IntAlphaRowFilter(int stride, int channelCount, int step, int startOffset, int bits)
			: base(stride, channelCount, step, startOffset, bits)
		{
		}

		protected override void ProcessRows()
		{
			int[] input = (int[])source.Content;
			int[] output = (int[])target.Content;
			int gap = Stride - ChannelCount;
			int inIndex = source.Offset;
			int outIndex = target.Offset;
			int rows = rowCount;
			while (rows-- != 0)
			{
				uint alpha = (uint)input[inIndex + ChannelCount];
				int channel = ChannelCount;
				while (channel-- != 0)
				{
					output[outIndex++] = (int)interpolator.Unscale((uint)input[inIndex++], alpha);
				}
				outIndex += gap;
				inIndex += gap;
			}
		}
	}
}
