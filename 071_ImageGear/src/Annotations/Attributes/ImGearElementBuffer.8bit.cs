/*
 * Stages a row of samples as ints and moves it to or from a byte array, narrowing on Commit and
 * widening on Fetch. Bind must come first, since it sets the target and width that both methods
 * read. Without a ChannelMapper each sample is copied one for one; with one, the mapper's
 * int-to-byte mapping and its inverse handle the bound pixel count.
 */
using BitmapCodec;
using ImageGear.Core;
using Imaging;

namespace Annotations.Attributes
{
	internal sealed class IntByteAdapter : BufferTransfer
	{
		private ImGearArrayRef arrayRef;
		private int[] m_npPixelBuffer;
		private int m_iPixelDataSize;
		private ChannelMapper m_npConvToInt;
		private int m_iWidth;

		public IntByteAdapter( int pixelDataSize )
		{
			this.m_iPixelDataSize = pixelDataSize;
		}

		public IntByteAdapter( ChannelMapper mapper )
		{
			// The number of samples per pixel comes from the mapper's channel count.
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
			// The buffer only grows, so after a narrower row its length still reflects the widest
			// width bound so far. Commit and Fetch move only the last bound width.
			if( ( this.m_npPixelBuffer == null ) || ( ( this.m_iPixelDataSize * width ) > ( this.m_npPixelBuffer.Length ) ) )
				this.m_npPixelBuffer = new int[ this.m_iPixelDataSize * width ];

			this.m_iWidth = width;

			this.arrayRef = buffer;
		}

		public override void Commit()
		{
			// The target content must be a byte array; any other array type makes this cast throw.
			byte[] array = (byte[]) arrayRef.Content;
			int index = arrayRef.Offset;
			int pixel = 0;

			if( this.m_npConvToInt == null )
			{
				int length = this.m_iPixelDataSize * this.m_iWidth;
				while( length-- != 0 )
				{
					// The cast keeps only the low 8 bits, so a staged 300 is written as 44.
					array[ index++ ] = (byte) this.m_npPixelBuffer[ pixel++ ];
				}
			}
			else
			{
				// Pixel count is the bound width, e.g. 10 pixels with 3 channels
				// moves 30 ints.
				this.m_npConvToInt.MapIntsToBytes( this.m_npPixelBuffer, pixel, array, index, this.m_iWidth );
			}
		}

		public override void Fetch()
		{
			byte[] array = (byte[]) arrayRef.Content;
			int index = arrayRef.Offset;
			int pixel = 0;
			int length = this.m_iPixelDataSize * this.m_iWidth;

			if( this.m_npConvToInt != null )
			{
				int width = this.m_iWidth;
				this.m_npConvToInt.InverseMapIntsToBytes( this.m_npPixelBuffer, pixel, array, index, width );
			}
			else
			{
				while( length-- != 0 )
				{
					// Bytes are unsigned, so every staged value lands in 0 to 255.
					this.m_npPixelBuffer[ pixel++ ] = array[ index++ ];
				}
			}
		}

		#endregion
	}
}
