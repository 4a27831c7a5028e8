/*
 * Stages a row of samples as bytes and moves it to or from a short array set by Bind. Commit
 * widens each byte into a short and Fetch narrows each short back to a byte, either one for one
 * or, with a ChannelMapper, through its byte-to-short mapping and its inverse. Bind has to run
 * first so the target and width are set.
 */
using BitmapCodec;
using ImageGear.Core;
using Imaging;

namespace Annotations.Attributes
{
	internal sealed class ShortByteAdapter : BufferTransfer
	{
		private ImGearArrayRef arrayRef;
		private byte[] m_npPixelBuffer;
		private int m_iPixelDataSize;
		private ChannelMapper m_npConvToInt;
		private int m_iWidth;

		public ShortByteAdapter( int pixelDataSize )
		{
			this.m_iPixelDataSize = pixelDataSize;
		}

		public ShortByteAdapter( ChannelMapper mapper )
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
			// Grows only when samples times width exceeds the current length; a narrower row
			// reuses the larger array.
			if( ( this.m_npPixelBuffer == null ) || ( ( this.m_iPixelDataSize * width ) > ( this.m_npPixelBuffer.Length ) ) )
				this.m_npPixelBuffer = new byte[ this.m_iPixelDataSize * width ];

			this.arrayRef = buffer;
			this.m_iWidth = width;
		}

		public override void Commit()
		{
			short[] array = (short[]) arrayRef.Content;
			int index = arrayRef.Offset;
			int pixel = 0;

			if( this.m_npConvToInt == null )
			{
				int length = this.m_iPixelDataSize * this.m_iWidth;
				while( length-- != 0 )
				{
					// A byte widens without sign, so the written values stay in 0 to 255.
					array[ index++ ] = this.m_npPixelBuffer[ pixel++ ];
				}
			}
			else
			{
				this.m_npConvToInt.MapBytesToShorts( this.m_npPixelBuffer, pixel, array, index, this.m_iWidth );
			}
		}

		public override void Fetch()
		{
			short[] array = (short[]) arrayRef.Content;
			int index = arrayRef.Offset;
			int pixel = 0;
			int length = this.m_iPixelDataSize * this.m_iWidth;

			if( this.m_npConvToInt == null )
			{
				while( length-- != 0 )
				{
					// The cast keeps the low 8 bits, so 291 becomes 35 and -1 becomes 255.
					this.m_npPixelBuffer[ pixel++ ] = (byte) array[ index++ ];
				}
			}
			else
			{
				this.m_npConvToInt.InverseMapBytesToShorts( this.m_npPixelBuffer, pixel, array, index, this.m_iWidth );
			}
		}

		#endregion
	}
}
