/*
 * Premultiplies 32-bit rows. Each color value is multiplied by the alpha that follows the color
 * channels, using Scale with rounding. Values are reinterpreted between int and uint, and each
 * result lands in the cached target. Padding up to Stride is skipped.
 */
namespace ColorTransforms
{
	internal sealed class IntRowFilter : IntFilterBase
	{
		public IntRowFilter(int stride, int channelCount, int step, int startOffset, int bits)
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
					output[outIndex++] = (int)interpolator.Scale((uint)input[inIndex++], alpha);
				}
				outIndex += gap;
				inIndex += gap;
			}
		}
	}
}
