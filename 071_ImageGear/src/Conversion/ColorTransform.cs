/*
 * Defines the abstract row transform that the conversion strategies return. Callers read its
 * layout and output palette, and may replace its first stage, second stage and extra-channel
 * remapper. They dispose it when done, since Dispose and the finalizer both call the subclass's
 * Release.
 */
using BitmapCodec;
using ImageGear.Core;
using Imaging;
using Palettes;
namespace  Conversion {
	internal abstract class ColorTransform : RasterFilter, System.IDisposable {
		
		[System.Runtime.CompilerServices.SpecialName]
		public abstract TransformLayout GetLayout();
		
		[System.Runtime.CompilerServices.SpecialName]
		public abstract object GetOutputPalette();
		
		[System.Runtime.CompilerServices.SpecialName]
		public abstract void SetFirstStage(PixelOperation stage);
		
		[System.Runtime.CompilerServices.SpecialName]
		public abstract void SetSecondStage(ChannelConverter stage);
		
		[System.Runtime.CompilerServices.SpecialName]
		public abstract void SetRemapper(ChannelRemapper remapper);
		protected abstract void Release();

		~ColorTransform() {
			Release();
		}

		public void Dispose() {
			Release();
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Per-build options passed by value; Default leaves every field at zero or false, and the
		/// Used flags mark stages that ConversionDispatcher.BuildTransform installs after creation.
		/// </summary>
		public struct TransformContext {
			public static readonly TransformContext Default;
			public ImGearPixel Pixel;
			public int ForcedDepth;
			public bool ApplyExtras;
			public bool UsedLutTransform;
			public bool UsedProfileTransform;
			public bool NeutralRemap;

			static TransformContext() {
			}
		}

		public struct TransformLayout {
			public PixelFormats.ColorModelKind Depth;
			public int Bits;
		}
	}
}
