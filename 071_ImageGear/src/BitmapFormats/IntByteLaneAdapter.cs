/*
 * Stages a row of samples as bytes and moves it to or from an int array, widening on Commit and
 * narrowing on Fetch. Bind must run first, since it sets the target and width. Without a
 * ChannelMapper samples move one for one; with one, its byte-to-int mapping and its inverse handle
 * the bound pixel count.
 */
using BitmapCodec;
using ImageGear.Core;
using Imaging;

namespace BitmapFormats
{
	internal sealed class IntByteLaneAdapter : BufferTransfer
	{
		private ImGearArrayRef arrayRef;
		private byte[] m_npPixelBuffer;
		private int m_iPixelDataSize;
		private ChannelMapper m_npConvToInt;
		private int m_iWidth;

		public IntByteLaneAdapter( int pixelDataSize )
		{
			this.m_iPixelDataSize = pixelDataSize;
		}

		public IntByteLaneAdapter( ChannelMapper mapper )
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
			// The buffer only grows; Commit and Fetch touch only the entries the current width needs.
			if( ( this.m_npPixelBuffer == null ) || ( ( this.m_iPixelDataSize * width ) > ( this.m_npPixelBuffer.Length ) ) )
				this.m_npPixelBuffer = new byte[ this.m_iPixelDataSize * width ];

			this.m_iWidth = width;
			this.arrayRef = buffer;
		}

		public override void Commit()
		{
			// The target content must be an int array, or this cast throws.
			int[] array = (int[]) arrayRef.Content;
			int index = arrayRef.Offset;
			int pixel = 0;

			if( this.m_npConvToInt == null )
			{
				int length = this.m_iPixelDataSize * this.m_iWidth;
				while( length-- != 0 )
				{
					// Bytes widen without sign, so the stored ints fall in 0 to 255.
					array[ index++ ] = this.m_npPixelBuffer[ pixel++ ];
				}
			}
			else
			{
				this.m_npConvToInt.MapBytesToInts( this.m_npPixelBuffer, pixel, array, index, this.m_iWidth );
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
					// The cast keeps the low 8 bits, so 511 becomes 255 and 256 becomes 0.
					this.m_npPixelBuffer[ pixel++ ] = (byte) array[ index++ ];
				}
			}
			else
			{
				this.m_npConvToInt.InverseMapBytesToInts( this.m_npPixelBuffer, pixel, array, index, this.m_iWidth );
			}
		}

		#endregion
	}
}
