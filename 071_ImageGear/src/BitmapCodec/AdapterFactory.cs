/*
 * Picks the row adapter for a color model kind. The 8-bit kind gets ShortByteAdapter with byte
 * staging, 16-bit gets ShortAdapter with short staging, and 32-bit gets IntShortAdapter with int
 * staging. The count overload gives an adapter that copies samples directly, and the ChannelMapper
 * overload gives one that maps channels as it moves data.
 */
using Annotations.Attributes;
using BitmapFormats;
using ImageGear.Core;
using Imaging;
using Palettes;
using Resources;

namespace BitmapCodec
{
	internal sealed class AdapterFactory
	{
		private AdapterFactory()
		{
		}

		public static BufferTransfer Create( PixelFormats.ColorModelKind _eBitorder, int _iPixelDataSize )
		{
			switch( _eBitorder )
			{
				case PixelFormats.ColorModelKind.Bits8:
					return new ShortByteAdapter( _iPixelDataSize );
				case PixelFormats.ColorModelKind.Bits16:
					return new ShortAdapter( _iPixelDataSize );
				case PixelFormats.ColorModelKind.Bits32:
					return new IntShortAdapter( _iPixelDataSize );
				default:
					// Any other kind is reported as an invalid bit-order parameter; the null
					// return is reached only if ThrowError returns.
					ImGearException.ThrowError( ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.BitOrderParameter(), (int) _eBitorder );
					return null;
			}
		}

		public static BufferTransfer Create( PixelFormats.ColorModelKind _eBitorder, ChannelMapper _cChannelMapper )
		{
			switch( _eBitorder )
			{
				case PixelFormats.ColorModelKind.Bits8:
					return new ShortByteAdapter( _cChannelMapper );
				case PixelFormats.ColorModelKind.Bits16:
					return new ShortAdapter( _cChannelMapper );
				case PixelFormats.ColorModelKind.Bits32:
					return new IntShortAdapter( _cChannelMapper );
				default:
					ImGearException.ThrowError( ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.BitOrderParameter(), (int) _eBitorder );
					return null;
			}
		}

	}
}
