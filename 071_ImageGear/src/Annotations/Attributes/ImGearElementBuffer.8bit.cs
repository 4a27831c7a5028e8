using BitmapCodec;
using ImageGear.Core;
using Imaging;

namespace Annotations.Attributes
{
	/// <summary>
	/// Copies pixel rows between a caller's byte array and a working int buffer, through the
	/// channel mapper when one is given.
	/// </summary>
	internal sealed class IntByteAdapter : BufferTransfer
	{
		private ImGearArrayRef arrayRef;
		private int[] m_npPixelBuffer;
		private int m_iPixelDataSize;
		private ChannelMapper m_npConvToInt;

		public IntByteAdapter( int pixelDataSize )
		{
			this.m_iPixelDataSize = pixelDataSize;
		}

		public IntByteAdapter( ChannelMapper mapper )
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
			// The buffer only grows, so after a narrower row its length still reflects the widest
			// width bound so far. Commit and Fetch move that whole length.
			if( ( this.m_npPixelBuffer == null ) || ( ( this.m_iPixelDataSize * width ) > ( this.m_npPixelBuffer.Length ) ) )
				this.m_npPixelBuffer = new int[ this.m_iPixelDataSize * width ];

			this.arrayRef = buffer;
		}

		public override void Commit()
		{
			byte[] array = (byte[]) arrayRef.Content;
			int index = arrayRef.Offset;
			int pixel = 0;

			if( this.m_npConvToInt == null )
			{
				int length = this.m_npPixelBuffer.Length;
				while( length-- != 0 )
				{
					// Each int is narrowed to its low 8 bits, so values above 255 wrap.
					array[ index++ ] = (byte) this.m_npPixelBuffer[ pixel++ ];
				}
			}
			else
			{
				// Pixel count is buffer length divided by channels, e.g. 30 ints with 3 channels
				// gives 10 pixels.
				this.m_npConvToInt.MapIntsToBytes( this.m_npPixelBuffer, pixel, array, index, this.m_npPixelBuffer.Length / this.m_iPixelDataSize );
			}
		}

		public override void Fetch()
		{
			byte[] array = (byte[]) arrayRef.Content;
			int index = arrayRef.Offset;
			int pixel = 0;
			int length = this.m_npPixelBuffer.Length;

			if( this.m_npConvToInt != null )
			{
				int width = this.m_npPixelBuffer.Length / this.m_iPixelDataSize;
				this.m_npConvToInt.InverseMapIntsToBytes( this.m_npPixelBuffer, pixel, array, index, width );
			}
			else
			{
				while( length-- != 0 )
				{
					this.m_npPixelBuffer[ pixel++ ] = array[ index++ ];
				}
			}
		}

		#endregion
	}
}
