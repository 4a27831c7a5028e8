/*
 * Rewrites a page's channel depths without changing its color space. The constructor checks that
 * the source and destination depth arrays have the same length, stores them, and builds two buffer
 * transfers over one element kind wide enough for the largest depth on either side. For each row,
 * TransformRow fetches the source into its transfer's buffer, copies the values straight into the
 * destination transfer's buffer and commits them. PrepareDib makes the new DIB with the
 * destination depths and carries the palette over, resized or resampled as ExpandPalette says.
 */
using App.ByteConversion;
using BitmapCodec;
using ImageGear.Core;
using Imaging;
using Palettes;
using Resources;
namespace  Conversion {
	internal sealed class PaletteTransform : RasterFilter {
		/// <summary>
		/// Used by the two-argument constructor; ExpandPalette is false, so palettes are resampled
		/// rather than resized.
		/// </summary>
		private static readonly PaletteOptions defaultOptions;
		private PaletteEndpoint sourceEndpoint;
		private PaletteEndpoint destinationEndpoint;
		private PaletteOptions options;

		static PaletteTransform() {
			defaultOptions.ExpandPalette = false;
		}

		public PaletteTransform(int[] sourceDepths, int[] destinationDepths) : this(sourceDepths, destinationDepths, defaultOptions) {
		}

		public PaletteTransform(int[] sourceDepths, int[] destinationDepths, PaletteOptions options) {
			ValidateDepths(sourceDepths, destinationDepths);
			Store(sourceDepths, destinationDepths, options);
			CreateTransfers(options);
		}

		private void ValidateDepths(int[] sourceDepths, int[] destinationDepths) {
			Guard.RequireNotNull(sourceDepths);
			Guard.RequireNotNull(destinationDepths);
			Guard.RequireTrue(sourceDepths.Length == destinationDepths.Length, ResourceStrings.DepthCountMismatch());
		}

		private void Store(int[] sourceDepths, int[] destinationDepths, PaletteOptions options) {
			this.sourceEndpoint.Depths = sourceDepths;
			this.destinationEndpoint.Depths = destinationDepths;
			this.options = options;
		}

		private void CreateTransfers(PaletteOptions options) {
			PixelFormats.ColorModelKind kind = ArrayHelpers.KindForBits(System.Math.Max(LutDepthChecks.MaxDepth(sourceEndpoint.Depths), LutDepthChecks.MaxDepth(destinationEndpoint.Depths)));
			// With ExpandPalette the source transfer keeps the source depths as its target
			// dimensions; otherwise it targets the destination depths, matching the destination
			// transfer's dimensions.
			sourceEndpoint.Remapper = BufferTransfer.CreateTransferWithDims(sourceEndpoint.Depths, kind, options.ExpandPalette ? sourceEndpoint.Depths : destinationEndpoint.Depths);
			destinationEndpoint.Remapper = BufferTransfer.CreateTransferWithDims(destinationEndpoint.Depths, kind, destinationEndpoint.Depths);
		}

		private void CopyPalette(ImGearDIB target, ImGearDIB original) {
			if (3 == (int)target.ColorSpace.Color) {
				ImGearRGBQuad[] palette = original.Palette;
				int depth = target.ChannelDepths[0];
				target.Palette = options.ExpandPalette ? PaletteHelper.ResizePalette(palette, depth) : PaletteHelper.ResamplePalette(palette, depth);
			}
		}

		public override void TransformRow(ImGearArrayRef sourceRow, ImGearArrayRef destinationRow, int count) {
			this.sourceEndpoint.Remapper.Bind(sourceRow, count);
			this.destinationEndpoint.Remapper.Bind(destinationRow, count);
			this.sourceEndpoint.Remapper.Fetch();
			// Copies count times the channel count; the constructor's length check makes the
			// source and destination channel counts equal.
			System.Array.Copy(this.sourceEndpoint.Remapper.Buffer.Content, this.sourceEndpoint.Remapper.Buffer.Offset, this.destinationEndpoint.Remapper.Buffer.Content, this.destinationEndpoint.Remapper.Buffer.Offset, count * this.sourceEndpoint.Depths.Length);
			this.destinationEndpoint.Remapper.Commit();
		}

		protected override ImGearDIB PrepareDib(ImGearDIB dib) {
			// The destination depths must suit the page's own color space, which the new DIB
			// keeps.
			Guard.RequireTrue(ImGearColorSpace.AreDepthsValid(dib.ColorSpace, this.destinationEndpoint.Depths), ResourceStrings.InvalidDepths());
			ImGearDIB result = ImGearDIB.Create(dib.Width, dib.Height, dib.ColorSpace, this.destinationEndpoint.Depths, true);
			ImGearDIB.CopyAttributes(result, dib);
			CopyPalette(result, dib);
			return result;
		}

		protected override void FinishPage(ImGearRasterPage page) {
		}

		public struct PaletteOptions {
			public bool ExpandPalette;
		}

		private struct PaletteEndpoint {
			public int[] Depths;
			public BufferTransfer Remapper;
		}
	}
}
