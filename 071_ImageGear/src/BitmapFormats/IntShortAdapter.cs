/*
 * Stages a row of samples as ints and moves it to or from a short array. It keeps no width field,
 * so Commit and Fetch size their work from the staging array's length, which Bind sets to exactly
 * samples times width. Without a ChannelMapper samples move one for one; with one, its
 * int-to-short mapping and its inverse get their pixel count by division.
 */
using BitmapCodec;
using ImageGear.Core;
using Imaging;

namespace BitmapFormats
{
	internal sealed class IntShortAdapter : BufferTransfer
	{
		private ImGearArrayRef arrayRef;
		private int[] m_npPixelBuffer;
		private int m_iPixelDataSize;
		private ChannelMapper m_npConvToInt;

		public IntShortAdapter( int pixelDataSize )
		{
			this.m_iPixelDataSize = pixelDataSize;
		}

		public IntShortAdapter( ChannelMapper mapper )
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
			// Reallocates whenever the row size changes, and Commit writes the full buffer length.
			if( ( this.m_npPixelBuffer == null ) || ( ( this.m_iPixelDataSize * width ) != ( this.m_npPixelBuffer.Length ) ) )
				this.m_npPixelBuffer = new int[ this.m_iPixelDataSize * width ];

			this.arrayRef = buffer;
		}

		public override void Commit()
		{
			short[] array = (short[]) arrayRef.Content;
			int index = arrayRef.Offset;
			int pixel = 0;

			if( this.m_npConvToInt == null )
			{
				int length = this.m_npPixelBuffer.Length;
				while( length-- != 0 )
				{
					// The cast keeps the low 16 bits, so 70000 becomes 4464.
					array[ index++ ] = (short) this.m_npPixelBuffer[ pixel++ ];
				}
			}
			else
			{
				// The pixel count is the length divided by samples per pixel; 300 ints with 3
				// samples give 100 pixels.
				this.m_npConvToInt.MapIntsToShorts( this.m_npPixelBuffer, pixel, array, index, this.m_npPixelBuffer.Length / this.m_iPixelDataSize );
			}
		}

		public override void Fetch()
		{
			short[] array = (short[]) arrayRef.Content;
			int index = arrayRef.Offset;
			int pixel = 0;
			int length = this.m_npPixelBuffer.Length;

			if( this.m_npConvToInt == null )
			{
				while( length-- != 0 )
				{
					// Reading through ushort treats each short as unsigned, so -1 is staged as
					// 65535.
					this.m_npPixelBuffer[ pixel++ ] = (ushort) array[ index++ ];
				}
			}
			else
			{
				this.m_npConvToInt.InverseMapIntsToShorts( this.m_npPixelBuffer, pixel, array, index, this.m_npPixelBuffer.Length / this.m_iPixelDataSize );
			}
		}

		#endregion
	}
}
