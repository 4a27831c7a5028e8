/*
 * Base for streams that read and write one channel of interleaved pixels, one sample at a time.
 * Its factory picks a reader by element size.
 */
using Annotations;
using App.ByteConversion;
using BitmapCodec;
using BitmapFormats;
using ImageGear.Core;
using Palettes;
using Pipelines;
using Resources;

namespace Annotations.Attributes
{
	internal abstract class SampleReaderBase : SampleStream
	{
		/// <summary>
		/// Highest value for the channel's depth; subclasses clamp every write to it.
		/// </summary>
		public uint ClampLimit;

		/// <summary>
		/// Element offset of the channel within each pixel, equal to the channel index.
		/// </summary>
		public int BaseOffset;

		protected SampleReaderBase(int[] channelDepths, int channel)
			: base(1)
		{
			this.ClampLimit = MathUtil.maxValues[channelDepths[this.BaseOffset = channel]];
		}

		public static SampleStream CreateReader(int[] channelDepths, int channel, int width, bool signed)
		{
			// The cuB kind gets a BilevelAdapter instead of a per-channel reader.
			if (PixelFormats.A(channelDepths) == PixelFormats.ColorModelKind.cuB)
			{
				return new BilevelAdapter();
			}
			switch (LutDepthChecks.A(LutDepthChecks.B(channelDepths)))
			{
			case 8:
				return new ByteSampleReader(channelDepths, channel);
			case 16:
				return new ShortSampleReader(channelDepths, channel, signed);
			case 32:
				return new IntSampleReader(channelDepths, channel);
			default:
				// Element sizes other than 8, 16 or 32 raise PARAMETER_HAS_INVALID_VALUE.
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.Rh(), LutDepthChecks.B(channelDepths));
				return null;
			}
		}
	}
}
