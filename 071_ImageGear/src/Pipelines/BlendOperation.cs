/*
 * Base for operations that drop alpha by mixing each pixel with a background. The constructor
 * turns the background pixel into one weight per channel and takes the interpolator for the bit
 * depth. Assign caches the row and blends it into the target at once, so Process does nothing and
 * results are read through Buffer. CreateBlend builds straight-alpha forms and CreateComposite
 * builds premultiplied forms, both chosen by element depth.
 */
using ImageGear.Core;
using BitmapCodec;
using BitmapFormats;
using Imaging;
using ColorTransforms;
using ColorModelKind = Palettes.PixelFormats.ColorModelKind;
using TransformLayout = Conversion.ColorTransform.TransformLayout;

namespace Pipelines
{
	internal abstract class BlendOperation : CachedOperation
	{
		protected readonly uint[] weights;
		protected Interpolator interpolator;

		protected abstract void BlendRow(ImGearArrayRef pixels);

		protected BlendOperation(int stride, int channelCount, int bits, ImGearPixel background)
			: base(stride, channelCount, 0, PixelOperation.Unused)
		{
			// One weight per color channel; they stay 0 when no background is given, which amounts
			// to a black background.
			weights = new uint[ChannelCount];
			if (background != null)
			{
				for (int index = 0; index < weights.Length; index++)
					weights[index] = (uint)background[index];
			}
			interpolator = Interpolator.Get(bits);
		}

		public override void Assign(ImGearArrayRef pixels, int count)
		{
			// The cached target must exist and be sized to count before BlendRow writes into it.
			base.Assign(pixels, count);
			BlendRow(pixels);
		}

		/// <summary>
		/// Intentionally empty: Assign has already produced the output.
		/// </summary>
		public override void Process(ImGearArrayRef pixels, int count)
		{
		}

		public static BlendOperation CreateBlend(TransformLayout layout, int stride, int channelCount, ImGearPixel background)
		{
			PlanValidator.AssertKnownDepth(layout);
			switch (layout.Depth)
			{
				case ColorModelKind.Byte:
					return new ByteBlendOperation(stride, channelCount, layout.Bits, background);
				case ColorModelKind.Int16:
					return new ShortBlendOperation(stride, channelCount, layout.Bits, background);
				case ColorModelKind.Int32:
					return new IntBlendOperation(stride, channelCount, layout.Bits, background);
				default:
					// Unknown depths yield null.
					return null;
			}
		}

		public static BlendOperation CreateComposite(TransformLayout layout, int stride, int channelCount, ImGearPixel background)
		{
			PlanValidator.AssertKnownDepth(layout);
			switch (layout.Depth)
			{
				case ColorModelKind.Byte:
					return new ByteCompositeOperation(stride, channelCount, layout.Bits, background);
				case ColorModelKind.Int16:
					return new ShortCompositeOperation(stride, channelCount, layout.Bits, background);
				case ColorModelKind.Int32:
					return new IntCompositeOperation(stride, channelCount, layout.Bits, background);
				default:
					return null;
			}
		}
	}
}
