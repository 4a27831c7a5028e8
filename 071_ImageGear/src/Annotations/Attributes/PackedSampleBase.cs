/*
 * Base for streams that read and write whole pixels, with one uint per channel in Samples. Its
 * factory picks such a stream from a channel depth list and a channel order.
 */
using App.ByteConversion;
using BitmapCodec;
using BitmapFormats;
using ImageGear.Core;
using Imaging;
using Palettes;
using Pipelines;
using Resources;

namespace Annotations.Attributes
{
	internal abstract class PackedSampleBase : SampleStream
	{
		protected WordChannelMapper Packer;

		protected PackedSampleBase(int[] channelDepths, int[] channelOrder)
			: base(channelDepths.Length)
		{
			// Packer converts between a pixel's packed elements and Samples in the given channel
			// order.
			this.Packer = new WordChannelMapper(channelDepths, channelOrder);
		}

		public static SampleStream CreateStream(int[] channelDepths, int[] channelOrder)
		{
			// When depths and order compare equal, BitPackedAdapter handles the row. Otherwise the
			// cuB kind gets a TransitionStream and the rest go by the element size LutDepthChecks
			// reports.
			if (ArrayCodec.CompareArrays(channelDepths, channelOrder) == 0)
			{
				return BitPackedAdapter.Create(channelDepths);
			}
			if (PixelFormats.A(channelDepths) == PixelFormats.ColorModelKind.cuB)
			{
				return new TransitionStream(channelDepths, channelOrder);
			}
			int bitsPerSample = LutDepthChecks.A(LutDepthChecks.B(channelDepths));
			if (bitsPerSample == 8)
			{
				return new PackedByteStream(channelDepths, channelOrder);
			}
			if (bitsPerSample == 16)
			{
				return new PackedShortStream(channelDepths, channelOrder);
			}
			if (bitsPerSample == 32)
			{
				return new PackedIntStream(channelDepths, channelOrder);
			}
			// Any size other than 8, 16 or 32 raises PARAMETER_HAS_INVALID_VALUE.
			ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.Rh(), LutDepthChecks.B(channelDepths));
			return null;
		}
	}
}
