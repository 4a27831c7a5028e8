/*
 * Picks the filter that divides each pixel's color channels by its alpha through
 * Interpolator.Unscale. The choice follows the layout's element depth: byte, 16-bit or 32-bit.
 * PlanValidator checks the depth first. Any other depth gives null. The arguments pass straight to
 * the filter's constructor, where they become Stride, ChannelCount, Step and StartOffset.
 */
using ColorTransforms;
using Imaging;
using PngCodec;
using ColorModelKind = Palettes.PixelFormats.ColorModelKind;
using TransformLayout = Conversion.ColorTransform.TransformLayout;

namespace BitmapCodec
{
	internal sealed class AlphaRowFilterFactory
	{
		private AlphaRowFilterFactory()
		{
		}

		public static PixelOperation Create(TransformLayout layout, int stride, int channelCount, int step, int startOffset)
		{
			PlanValidator.AssertKnownDepth(layout);
			switch (layout.Depth)
			{
				case ColorModelKind.Byte:
					return new ByteAlphaRowFilter(stride, channelCount, step, startOffset, layout.Bits);
				case ColorModelKind.Int16:
					return new ShortAlphaRowFilter(stride, channelCount, step, startOffset, layout.Bits);
				case ColorModelKind.Int32:
					return new IntAlphaRowFilter(stride, channelCount, step, startOffset, layout.Bits);
				default:
					return null;
			}
		}
	}
}
