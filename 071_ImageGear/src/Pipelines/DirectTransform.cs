/*
 * Copies pixel values from one color space to another without any color conversion. The
 * constructor verifies the pairing, stores both ends, picks a buffer element kind from the largest
 * depth on either side, and builds transfers into buffers shaped by the destination depths. It
 * also prepares an output palette when the destination color is I. TransformRow fetches, copies
 * and commits each row; PrepareDib gives the new DIB a copy of that palette, and FinishPage clears
 * the old page's palette afterwards. Extra stages are rejected.
 */
using App.ByteConversion;
using BitmapCodec;
using Conversion;
using ImageGear.Core;
using Imaging;
using Palettes;
using Resources;
using ColorTransform = Conversion.ColorTransform;
namespace  Pipelines {
	internal sealed class DirectTransform : ColorTransform {
		private DirectEndpoint sourceEndpoint;
		private DirectEndpoint destinationEndpoint;
		private TransformLayout layout;
		
		public DirectTransform(ImGearColorSpace source, object palette, int[] sourceDepths, ImGearColorSpace destination, int[] destinationDepths, TransformContext context) {
			ConversionDispatcher.Verify(DirectConversionStrategy.Instance, source, palette, sourceDepths, destination, destinationDepths);
			Store(source, palette, sourceDepths, destination, destinationDepths);
			ChooseLayout();
			CreateTransfers();
			CreateOutputPalette();
		}

		private void Store(ImGearColorSpace source, object palette, int[] sourceDepths, ImGearColorSpace destination, int[] destinationDepths) {
			this.sourceEndpoint.ColorSpace = source;
			this.sourceEndpoint.Palette = palette;
			this.sourceEndpoint.Depths = sourceDepths;
			this.destinationEndpoint.ColorSpace = destination;
			this.destinationEndpoint.Depths = destinationDepths;
		}

		private void ChooseLayout() {
			layout.Depth = ArrayHelpers.KindForBits(System.Math.Max(LutDepthChecks.MaxDepth(sourceEndpoint.Depths), LutDepthChecks.MaxDepth(destinationEndpoint.Depths)));
			// Bits stays -1 here; only Depth is used by the transfers below.
			layout.Bits = -1;
		}

		private void CreateTransfers() {
			// Both transfers target the destination depths, so the two buffers have the same
			// layout and a plain array copy moves the row.
			sourceEndpoint.Remapper = BufferTransfer.CreateTransferWithDims(sourceEndpoint.Depths, layout.Depth, destinationEndpoint.Depths);
			destinationEndpoint.Remapper = BufferTransfer.CreateTransferWithDims(destinationEndpoint.Depths, layout.Depth, destinationEndpoint.Depths);
		}

		private void CreateOutputPalette() {
			if (ImGearColorSpaceIDs.I == destinationEndpoint.ColorSpace.Color) {
				int depth = destinationEndpoint.Depths[0];
				if (ImGearColorSpaceIDs.I != sourceEndpoint.ColorSpace.Color) {
					destinationEndpoint.Palette = PaletteHelper.CreateAscendingRamp(depth);
					return;
				}
				destinationEndpoint.Palette = PaletteHelper.ResizePalette((ImGearRGBQuad[])sourceEndpoint.Palette, depth);
			}
		}

		public override TransformLayout GetLayout() {
			return layout;
		}

		public override object GetOutputPalette() {
			return destinationEndpoint.Palette;
		}

		public override void SetFirstStage(PixelOperation stage) {
			// Each setter passes null to the not-null guard with the unsupported-operation
			// message, rejecting every extra stage.
			Guard.RequireNotNull(null, ResourceStrings.OperationNotSupported());
		}

		public override void SetSecondStage(ChannelConverter stage) {
			Guard.RequireNotNull(null, ResourceStrings.OperationNotSupported());
		}
		public override void SetRemapper(ChannelRemapper remapper) {
			Guard.RequireNotNull(null, ResourceStrings.OperationNotSupported());
		}

		public override void TransformRow(ImGearArrayRef sourceRow, ImGearArrayRef destinationRow, int count) {
			sourceEndpoint.Remapper.Bind(sourceRow, count);
			destinationEndpoint.Remapper.Bind(destinationRow, count);
			sourceEndpoint.Remapper.Fetch();
			// count times the destination channel count; Verify's equal-length check makes the
			// source count the same.
			System.Array.Copy(sourceEndpoint.Remapper.Buffer.Content, sourceEndpoint.Remapper.Buffer.Offset, destinationEndpoint.Remapper.Buffer.Content, destinationEndpoint.Remapper.Buffer.Offset, count * destinationEndpoint.Depths.Length);
			destinationEndpoint.Remapper.Commit();
		}

		protected override ImGearDIB PrepareDib(ImGearDIB dib) {
			ImGearDIB result = ImGearDIB.Create(dib.Width, dib.Height, destinationEndpoint.ColorSpace, destinationEndpoint.Depths, true);
			ImGearDIB.CopyAttributes(result, dib);
			// Each prepared DIB gets its own copy of the transform's palette.
			ConversionDispatcher.SetPalette(result, ConversionDispatcher.ClonePalette(destinationEndpoint.Palette));
			return result;
		}

		protected override void FinishPage(ImGearRasterPage page) {
			ConversionDispatcher.ClearPalette(page);
		}

		/// <summary>
		/// Holds no disposable stages, so nothing is released.
		/// </summary>
		protected override void Release() {
		}

		private struct DirectEndpoint {
			public ImGearColorSpace ColorSpace;
			public object Palette;
			public int[] Depths;
			public BufferTransfer Remapper;
		}
	}
}
