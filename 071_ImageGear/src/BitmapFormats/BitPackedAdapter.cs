/*
 * Serves as the base for sample streams that hold one sample per channel and cap written values
 * with a per-channel mask, and hosts the factory that picks such a stream from channel depths.
 * Create returns BilevelAdapter when PixelFormats classifies the depths as 0. Otherwise it picks
 * the byte, short or int adapter that matches the storage bits derived from the bits per pixel.
 */
using System;
using App.ByteConversion;
using BitmapCodec;
using ImageGear.Core;
using Palettes;
using Pipelines;
using Resources;

namespace BitmapFormats
{
	internal abstract class BitPackedAdapter : SampleStream
	{
		public UInt32[] BitMasks;
		public int[] BitDepths;

		protected BitPackedAdapter( int[] channelDepths )
			: base( channelDepths.Length )
		{
			this.BitMasks = new UInt32[ channelDepths.Length ];
			for( int i = 0; i < this.BitMasks.Length; i++ )
			{
				// Each channel's mask is looked up by its depth in MathUtil.BitMasks, and the
				// subclasses' write methods clamp to it.
				this.BitMasks[ i ] = MathUtil.BitMasks[ channelDepths[ i ] ];
			}
		}

		public static SampleStream Create( int[] channelDepths )
		{
			if( PixelFormats.Classify( channelDepths ) == 0 )
			{
				return new BilevelAdapter();
			}

			int storageBits = LutDepthChecks.GetStorageBits( LutDepthChecks.GetBitsPerPixel( channelDepths ) );

			if( 8 == storageBits )
			{
				return new BytePackedAdapter( channelDepths );
			}

			if( 16 == storageBits )
			{
				return new ShortPackedAdapter( channelDepths );
			}

			if( 32 == storageBits )
			{
				return new IntPackedAdapter( channelDepths );
			}

			// Storage sizes other than 8, 16 and 32 bits are reported as invalid channel depths.
			ImGearException.ThrowError( ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.ChannelDepthsParameter(), LutDepthChecks.GetBitsPerPixel( channelDepths ) );
			return null;
		}
	}
}
