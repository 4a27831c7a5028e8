/*
 * Builds the transfers that BufferTransfer uses for source kind a. The requested kind picks
 * ByteRowStream, ShortRowStream or IntByteAdapter.
 */
using Annotations.Attributes;
using ImageGear.Core;
using Imaging;
using Palettes;
using Resources;

namespace BitmapCodec
{
	internal sealed class PackedTransferFactory
	{
		/// <summary>
		/// Private, so only the static factories are used.
		/// </summary>
		private PackedTransferFactory()
		{
		}

		public static BufferTransfer Create(PixelFormats.ColorModelKind kind, int channelCount)
		{
			switch (kind)
			{
			case PixelFormats.ColorModelKind.a:
				return new ByteRowStream(channelCount);
			case PixelFormats.ColorModelKind.B:
				return new ShortRowStream(channelCount);
			case PixelFormats.ColorModelKind.b:
				return new IntByteAdapter(channelCount);
			default:
				// Kinds outside a, B and b raise PARAMETER_HAS_INVALID_VALUE.
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.c(), (int)kind);
				return null;
			}
		}

		public static BufferTransfer CreateFromPlan(PixelFormats.ColorModelKind kind, ChannelMapper mapper)
		{
			switch (kind)
			{
			case PixelFormats.ColorModelKind.a:
				// The mapper supplies the channel count and reorders channels during Commit and
				// Fetch.
				return new ByteRowStream(mapper);
			case PixelFormats.ColorModelKind.B:
				return new ShortRowStream(mapper);
			case PixelFormats.ColorModelKind.b:
				return new IntByteAdapter(mapper);
			default:
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.c(), (int)kind);
				return null;
			}
		}
	}
}
