/*
 * Stages a row of samples as shorts and moves it to or from an int array. Bind must run first,
 * since it sets the target and width and grows the staging array as needed. Without a
 * ChannelMapper each sample moves one for one; with one, its short-to-int mapping and its inverse
 * handle the bound pixel count.
 */
using BitmapCodec;
using ImageGear.Core;
using Imaging;

namespace BitmapFormats
{
	internal sealed class IntShortLaneAdapter : BufferTransfer
	{
		private ImGearArrayRef arrayRef;
		private short[] m_npPixelBuffer;
		private int m_iPixelDataSize;
		private ChannelMapper m_npConvToInt;
		private int m_iWidth;

		public IntShortLaneAdapter( int pixelDataSize )
		{
			this.m_iPixelDataSize = pixelDataSize;
		}

		public IntShortLaneAdapter( ChannelMapper mapper )
		{
			this.m_iPixelDataSize = ( this.m_npConvToInt = mapper ).GetChannelCount();
		}

		#region BufferTransfer Members

		public override ImGearArrayRef Buffer
		{
			get
			{
				return new ImGearArrayRef( this.m_npPixelBuffer );
			}
		}

		public override void Bind( ImGearArrayRef buffer, int width )
		{
			// Grows only when samples times width exceeds the current length; narrower rows reuse
			// the array.
			if( ( this.m_npPixelBuffer == null ) || ( ( this.m_iPixelDataSize * width ) > ( this.m_npPixelBuffer.Length ) ) )
				this.m_npPixelBuffer = new short[ this.m_iPixelDataSize * width ];

			this.m_iWidth = width;
			this.arrayRef = buffer;
		}

		public override void Commit()
		{
			int[] array = (int[]) arrayRef.Content;
			int index = arrayRef.Offset;
			int pixel = 0;

			if( this.m_npConvToInt == null )
			{
				int length = this.m_iPixelDataSize * this.m_iWidth;
				while( length-- != 0 )
				{
					// The ushort cast widens without sign, so a staged -1 becomes 65535.
					array[ index++ ] = (ushort) this.m_npPixelBuffer[ pixel++ ];
				}
			}
			else
			{
				this.m_npConvToInt.MapShortsToInts( this.m_npPixelBuffer, pixel, array, index, this.m_iWidth );
			}
		}

		public override void Fetch()
		{
			int[] array = (int[]) arrayRef.Content;
			int index = arrayRef.Offset;
			int pixel = 0;
			int length = this.m_iPixelDataSize * this.m_iWidth;

			if( this.m_npConvToInt == null )
			{
				while( length-- != 0 )
				{
					// The cast keeps the low 16 bits, so 65535 is staged as -1 and 70000 as 4464.
					this.m_npPixelBuffer[ pixel++ ] = (short) array[ index++ ];
				}
			}
			else
			{
				this.m_npConvToInt.InverseMapShortsToInts( this.m_npPixelBuffer, pixel, array, index, this.m_iWidth );
			}
		}

		#endregion
	}
}
