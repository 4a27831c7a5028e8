/*
 * Picks the filter that multiplies each pixel's color channels by its alpha through
 * Interpolator.Scale. The choice follows the layout's element depth: byte, 16-bit or 32-bit.
 * PlanValidator checks the depth first, and any other depth yields null.
 */
using ColorTransforms;
using Imaging;
using ColorModelKind = Palettes.PixelFormats.ColorModelKind;
using TransformLayout = Conversion.ColorTransform.TransformLayout;

namespace BitmapCodec
{
	internal sealed class RowFilterFactory
	{
		private RowFilterFactory()
		{
		}

		public static PixelOperation Create(TransformLayout layout, int stride, int channelCount, int step, int startOffset)
		{
			PlanValidator.AssertKnownDepth(layout);
			switch (layout.Depth)
			{
				case ColorModelKind.Byte:
					return new ByteRowFilter(stride, channelCount, step, startOffset, layout.Bits);
				case ColorModelKind.Int16:
					return new ShortRowFilter(stride, channelCount, step, startOffset, layout.Bits);
				case ColorModelKind.Int32:
					return new IntRowFilter(stride, channelCount, step, startOffset, layout.Bits);
				default:
					return null;
			}
		}
	}
}
