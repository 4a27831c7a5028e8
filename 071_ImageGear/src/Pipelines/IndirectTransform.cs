/*
 * Converts colors in stages, with working buffers at one common bit count. The constructor's steps
 * run in a fixed order because each uses the previous one: layout first, then expanded depths from
 * its bit count, then transfers over those depths and the element kind, then the stages, the
 * extra-channel remapper and the output palette. Per row, the source is fetched, passed through
 * the first stage, converted by the second stage into the destination buffer, processed again by
 * the first stage, given the source's extra channels and committed. The transform owns its three
 * stages and disposes each when it is replaced or released.
 */
using App.ByteConversion;
using BitmapCodec;
using BitmapFormats;
using Conversion;
using ImageGear.Core;
using Imaging;
using Palettes;
using ColorTransform = Conversion.ColorTransform;
namespace  Pipelines {
	internal sealed class IndirectTransform : ColorTransform {
		private IndirectEndpoint sourceEndpoint;
		private IndirectEndpoint destinationEndpoint;
		private ColorTransform.TransformLayout layout;
		private PixelOperation firstStage;
		private ChannelConverter secondStage;
		private ChannelRemapper remapper;
		
		public IndirectTransform(ImGearColorSpace source, object palette, int[] sourceDepths, ImGearColorSpace destination, int[] destinationDepths, ColorTransform.TransformContext context) {
			ConversionDispatcher.Verify(IndirectConversionStrategy.Instance, source, palette, sourceDepths, destination, destinationDepths);
			Store(source, palette, sourceDepths, destination, destinationDepths);
			ChooseLayout(context);
			ExpandDepths(context);
			CreateTransfers();
			CreateFirstStage(context);
			CreateSecondStage(context);
			CreateRemapper(context);
			CreateOutputPalette();
		}

		private void Store(ImGearColorSpace source, object palette, int[] sourceDepths, ImGearColorSpace destination, int[] destinationDepths) {
			this.sourceEndpoint.ColorSpace = source;
			this.sourceEndpoint.Palette = palette;
			this.sourceEndpoint.Depths = sourceDepths;
			this.destinationEndpoint.ColorSpace = destination;
			this.destinationEndpoint.Depths = destinationDepths;
		}

		private void ChooseLayout(ColorTransform.TransformContext context) {
			int sourceColorBits = LutDepthChecks.MaxLeadingDepth(this.sourceEndpoint.Depths, this.sourceEndpoint.ColorSpace.GetColorChannelCount());
			int sourceExtraBits = LutDepthChecks.MaxRangeDepth(this.sourceEndpoint.Depths, this.sourceEndpoint.ColorSpace.ExtraStartIndex, this.sourceEndpoint.ColorSpace.GetExtraChannelCount(this.sourceEndpoint.Depths.Length));
			int destinationColorBits = LutDepthChecks.MaxLeadingDepth(this.destinationEndpoint.Depths, this.destinationEndpoint.ColorSpace.GetColorChannelCount());
			int destinationExtraBits = LutDepthChecks.MaxRangeDepth(this.destinationEndpoint.Depths, this.destinationEndpoint.ColorSpace.ExtraStartIndex, this.destinationEndpoint.ColorSpace.GetExtraChannelCount(this.destinationEndpoint.Depths.Length));
			if (ImGearColorSpaceIDs.I == this.sourceEndpoint.ColorSpace.Color) {
				this.layout.Bits = (this.sourceEndpoint.ColorSpace.Color == this.destinationEndpoint.ColorSpace.Color) ? sourceColorBits : 8;
			} else if (ImGearColorSpaceIDs.I == this.destinationEndpoint.ColorSpace.Color) {
				this.layout.Bits = destinationColorBits;
			} else if (this.UsesProfileDepth(context)) {
				this.layout.Bits = ProfileTransformHelper.DefaultAlignment;
			} else if (0 < context.ForcedDepth) {
				this.layout.Bits = context.ForcedDepth;
			} else {
				this.layout.Bits = System.Math.Max(sourceColorBits, destinationColorBits);
			}
			// With ApplyExtras the extras share the bit count; otherwise the widest extra depth
			// counts, and the element kind must hold the larger of the two.
			int extraBits = context.ApplyExtras ? this.layout.Bits : System.Math.Max(sourceExtraBits, destinationExtraBits);
			this.layout.Depth = ArrayHelpers.KindForBits(System.Math.Max(this.layout.Bits, extraBits));
		}

		private void ExpandDepths(ColorTransform.TransformContext context) {
			this.sourceEndpoint.ExpandedDepths = (int[])this.sourceEndpoint.Depths.Clone();
			if (ImGearColorSpaceIDs.I != this.sourceEndpoint.ColorSpace.Color) {
				ArrayCodec.FillIntRange(this.sourceEndpoint.ExpandedDepths, 0, this.sourceEndpoint.ColorSpace.GetColorChannelCount(), this.layout.Bits);
			}
			this.destinationEndpoint.ExpandedDepths = (int[])this.destinationEndpoint.Depths.Clone();
			// Destination color channels always use the working bit count.
			ArrayCodec.FillIntRange(this.destinationEndpoint.ExpandedDepths, 0, this.destinationEndpoint.ColorSpace.GetColorChannelCount(), this.layout.Bits);
			if (context.ApplyExtras) {
				if (this.sourceEndpoint.ColorSpace.ContainsExtra) {
					ArrayCodec.FillIntRange(this.sourceEndpoint.ExpandedDepths, this.sourceEndpoint.ColorSpace.ExtraStartIndex, this.sourceEndpoint.ColorSpace.GetExtraChannelCount(this.sourceEndpoint.Depths.Length), this.layout.Bits);
				}
				if (this.destinationEndpoint.ColorSpace.ContainsExtra) {
					ArrayCodec.FillIntRange(this.destinationEndpoint.ExpandedDepths, this.destinationEndpoint.ColorSpace.ExtraStartIndex, this.destinationEndpoint.ColorSpace.GetExtraChannelCount(this.destinationEndpoint.Depths.Length), this.layout.Bits);
				}
			}
		}

		private void CreateTransfers() {
			// Built after ExpandDepths, whose arrays they read.
			this.sourceEndpoint.Remapper = BufferTransfer.CreateTransferWithDims(this.sourceEndpoint.Depths, this.layout.Depth, this.sourceEndpoint.ExpandedDepths);
			this.destinationEndpoint.Remapper = BufferTransfer.CreateTransferWithDims(this.destinationEndpoint.Depths, this.layout.Depth, this.destinationEndpoint.ExpandedDepths);
		}

		private bool UsesProfileDepth(ColorTransform.TransformContext context) {
			// Requires a color change, no profile stage already reserved by the builder, and
			// profiles for both spaces.
			return !context.UsedProfileTransform && this.sourceEndpoint.ColorSpace.Color != this.destinationEndpoint.ColorSpace.Color && ProfileTransformHelper.ProfilesAvailable(this.sourceEndpoint.ColorSpace, this.destinationEndpoint.ColorSpace);
		}

		private void CreateFirstStage(ColorTransform.TransformContext context) {
			// When the builder installs a compositing stage, an EmptyOperation holds the slot
			// until SetFirstStage replaces it, and stays in the one case the builder skips.
			if (context.UsedLutTransform) {
				this.firstStage = new EmptyOperation();
				return;
			}
			this.firstStage = PixelOperation.CreateOperation(this.layout, this.sourceEndpoint.ColorSpace, this.sourceEndpoint.Depths.Length, this.destinationEndpoint.ColorSpace, this.destinationEndpoint.Depths.Length, context.Pixel);
		}

		private void CreateSecondStage(ColorTransform.TransformContext context) {
			// NoOpTransform holds the slot for the builder's profile stage; otherwise profiles for
			// both spaces are used if available, else the channel converter, which receives the
			// source palette.
			if (context.UsedProfileTransform) {
				this.secondStage = NoOpTransform.Create();
				return;
			}
			if (ProfileTransformHelper.ProfilesAvailable(this.sourceEndpoint.ColorSpace, this.destinationEndpoint.ColorSpace)) {
				this.secondStage = ProfileTransformHelper.CreateTransform(this.layout, this.sourceEndpoint.ColorSpace, this.destinationEndpoint.ColorSpace);
				return;
			}
			this.secondStage = ChannelConverter.Create(this.layout, this.sourceEndpoint.ColorSpace, this.sourceEndpoint.Palette, this.destinationEndpoint.ColorSpace);
		}

		private void CreateRemapper(ColorTransform.TransformContext context) {
			// A neutral remap uses NONE spaces with zero strides in place of the real channel
			// layouts.
			if (context.NeutralRemap) {
				ImGearColorSpace none = new ImGearColorSpace(ImGearColorSpaceIDs.NONE);
				this.remapper = RowCopyRemapper.Create(this.layout, none, 0, none, 0);
				return;
			}
			this.remapper = RowCopyRemapper.Create(this.layout, this.sourceEndpoint.ColorSpace, this.sourceEndpoint.Depths.Length, this.destinationEndpoint.ColorSpace, this.destinationEndpoint.Depths.Length);
		}

		private void CreateOutputPalette() {
			if (ImGearColorSpaceIDs.I == this.destinationEndpoint.ColorSpace.Color) {
				int depth = this.destinationEndpoint.Depths[0];
				if (ImGearColorSpaceIDs.I != this.sourceEndpoint.ColorSpace.Color) {
					this.destinationEndpoint.Palette = PaletteHelper.CreateAscendingRamp(depth);
					return;
				}
				this.destinationEndpoint.Palette = PaletteHelper.ResamplePalette((ImGearRGBQuad[])this.sourceEndpoint.Palette, depth);
			}
		}

		public override TransformLayout GetLayout() {
			return this.layout;
		}

		public override object GetOutputPalette() {
			return this.destinationEndpoint.Palette;
		}

		/// <summary>
		/// Each setter requires a stage, disposes the one it replaces if that is IDisposable, and
		/// takes ownership of the new one.
		/// </summary>
		public override void SetFirstStage(PixelOperation stage) {
			Guard.RequireNotNull(stage);
			DisposeStage(this.firstStage);
			this.firstStage = stage;
		}

		public override void SetSecondStage(ChannelConverter stage) {
			Guard.RequireNotNull(stage);
			DisposeStage(this.secondStage);
			this.secondStage = stage;
		}

		public override void SetRemapper(ChannelRemapper remapper) {
			Guard.RequireNotNull(remapper);
			DisposeStage(this.remapper);
			this.remapper = remapper;
		}

		public override void TransformRow(ImGearArrayRef sourceRow, ImGearArrayRef destinationRow, int count) {
			this.sourceEndpoint.Remapper.Bind(sourceRow, count);
			this.destinationEndpoint.Remapper.Bind(destinationRow, count);
			this.sourceEndpoint.Remapper.Fetch();
			// The first stage reads the fetched source buffer and exposes its own Buffer, which
			// the second stage converts; Process then runs on the converted destination buffer.
			this.firstStage.Assign(this.sourceEndpoint.Remapper.Buffer, count);
			this.secondStage.Convert(this.firstStage.Buffer, this.sourceEndpoint.Depths.Length, this.destinationEndpoint.Remapper.Buffer, this.destinationEndpoint.Depths.Length, count);
			this.firstStage.Process(this.destinationEndpoint.Remapper.Buffer, count);
			// Extra channels come from the fetched source buffer after both stages, so they are in
			// the destination buffer when Commit runs.
			this.remapper.Remap(this.sourceEndpoint.Remapper.Buffer, this.destinationEndpoint.Remapper.Buffer, count);
			this.destinationEndpoint.Remapper.Commit();
		}

		protected override ImGearDIB PrepareDib(ImGearDIB dib) {
			ImGearDIB result = ImGearDIB.Create(dib.Width, dib.Height, this.destinationEndpoint.ColorSpace, this.destinationEndpoint.Depths, true);
			ImGearDIB.CopyAttributes(result, dib);
			ConversionDispatcher.SetPalette(result, ConversionDispatcher.ClonePalette(this.destinationEndpoint.Palette));
			return result;
		}

		protected override void FinishPage(ImGearRasterPage page) {
			ConversionDispatcher.ClearPalette(page);
		}

		/// <summary>
		/// Called from Dispose and the finalizer; fields are nulled, so a second call finds nothing
		/// to dispose.
		/// </summary>
		protected override void Release() {
			DisposeStage(this.firstStage);
			this.firstStage = null;
			DisposeStage(this.secondStage);
			this.secondStage = null;
			DisposeStage(this.remapper);
			this.remapper = null;
		}

		private void DisposeStage(object stage) {
			if (null != stage && stage is System.IDisposable) {
				(stage as System.IDisposable).Dispose();
			}
		}

		private struct IndirectEndpoint {
			public ImGearColorSpace ColorSpace;
			public object Palette;
			public int[] Depths;
			public int[] ExpandedDepths;
			public BufferTransfer Remapper;
		}
	}
}
