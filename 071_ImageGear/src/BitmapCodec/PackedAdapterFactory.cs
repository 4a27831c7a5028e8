/*
 * Pairs a color model kind with an adapter whose staging array has that sample width. The 8-bit
 * kind gets IntByteLaneAdapter with bytes, 16-bit gets IntShortLaneAdapter with shorts, and 32-bit
 * gets IntAdapter with ints. Unlike AdapterFactory, the 8- and 16-bit adapters here write into int
 * arrays.
 */
using BitmapFormats;
using ImageGear.Core;
using Imaging;
using Palettes;
using Resources;

namespace BitmapCodec
{
	internal sealed class PackedAdapterFactory
	{
		private PackedAdapterFactory()
		{
		}

		public static BufferTransfer Create( PixelFormats.ColorModelKind _eBitorder, int _iPixelDataSize )
		{
			switch( _eBitorder )
			{
				case PixelFormats.ColorModelKind.Bits8:
					return new IntByteLaneAdapter( _iPixelDataSize );
				case PixelFormats.ColorModelKind.Bits16:
					return new IntShortLaneAdapter( _iPixelDataSize );
				case PixelFormats.ColorModelKind.Bits32:
					return new IntAdapter( _iPixelDataSize );
				default:
					// Other kinds are reported as an invalid bit-order parameter; null is returned
					// only if ThrowError returns.
					ImGearException.ThrowError( ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.BitOrderParameter(), (int) _eBitorder );
					return null;
			}
		}

		public static BufferTransfer Create( PixelFormats.ColorModelKind _eBitorder, ChannelMapper _cChannelMapper )
		{
			switch( _eBitorder )
			{
				case PixelFormats.ColorModelKind.Bits8:
					return new IntByteLaneAdapter( _cChannelMapper );
				case PixelFormats.ColorModelKind.Bits16:
					return new IntShortLaneAdapter( _cChannelMapper );
				case PixelFormats.ColorModelKind.Bits32:
					return new IntAdapter( _cChannelMapper );
				default:
					ImGearException.ThrowError( ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.BitOrderParameter(), (int) _eBitorder );
					return null;
			}
		}
	}
}
