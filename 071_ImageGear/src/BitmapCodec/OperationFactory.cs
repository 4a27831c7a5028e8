/*
 * Decides whether a DIB's extra channels must be composited onto its colors, and builds the
 * operation that does it. A shared default layout is set once in the static constructor: 8 bits in
 * byte elements. Create accepts only that layout. ExtraChannelCompositor reuses the same layout
 * for its converters, interpolator and maximum value.
 */
using ImageGear.Core;
using Palettes;
using Pipelines;
using ColorModelKind = Palettes.PixelFormats.ColorModelKind;
using TransformLayout = Conversion.ColorTransform.TransformLayout;

namespace BitmapCodec
{
  internal sealed class OperationFactory
  {
	private static readonly TransformLayout defaultLayout = new TransformLayout();

	static OperationFactory()
		{
			defaultLayout.Bits = 8;
			defaultLayout.Depth = ColorModelKind.Byte;
		}

		#region Constructor

		private OperationFactory()
		{
		}

		#endregion

		#region Static properties

		public static TransformLayout DefaultLayout
		{
			// Every caller gets the same instance, so setting its Bits or Depth would change the
			// layout that later checks and compositors see.
			get { return defaultLayout; }
		}
		#endregion


		public static bool RequiresCompositing(ImGearRasterPage page, ImGearColorSpace syncColorSpace)
		{
			return RequiresCompositing(page.DIB, syncColorSpace);
		}

		public static bool RequiresCompositing(ImGearDIB dib, ImGearColorSpace syncColorSpace)
		{
			// Compositing is needed only when the DIB's color space has extra channels, the target
			// space has none, and channel descriptions exist. For example, a DIB with spot
			// channels converted to plain RGB qualifies.
			return ((!syncColorSpace.ContainsExtra && dib.ColorSpace.ContainsExtra) && (dib.ExtraChannelInfo != null));
		}

		public static PixelOperation Create(TransformLayout layout, ImGearRasterPage pg)
		{
			return Create(layout, pg.DIB);
		}

		public static PixelOperation Create(TransformLayout layout, ImGearDIB dib)
		{
			return Create(layout, dib.ColorSpace, dib.ChannelCount, dib.ExtraChannelInfo);
		}

		public static PixelOperation Create(TransformLayout layout, ImGearColorSpace colorSpace, int channelCount, ImGearExtraChannelInfo[] channels)
		{
			// Only the 8-bit byte layout is accepted, because the compositor handles rows as byte
			// arrays.
			Guard.RequireTrue(layout.Depth == defaultLayout.Depth && layout.Bits == defaultLayout.Bits, Resources.ResourceStrings.InvalidLayout());
			Guard.RequireNotNull((object)channels);

			return new ExtraChannelCompositor(colorSpace, channelCount, channels);
		}
  }
}
