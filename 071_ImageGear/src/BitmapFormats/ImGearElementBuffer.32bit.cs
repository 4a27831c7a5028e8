/*
 * Stages a row of 32-bit samples in a private int array and moves it to or from the array given to
 * Bind. Bind has to run first so the target and width are known. Commit and Fetch either copy
 * samples one for one with Array.Copy or, given a ChannelMapper, apply its int-to-int mapping and
 * its inverse.
 */
using System;
using BitmapCodec;
using ImageGear.Core;
using Imaging;

namespace BitmapFormats
{
	internal sealed class IntAdapter : BufferTransfer
	{
		private ImGearArrayRef arrayRef;
		private int[] m_npPixelBuffer;
		private int m_iPixelDataSize;
		private int m_iWidth;
		private ChannelMapper m_npConvToInt;

		public IntAdapter( int pixelDataSize )
		{
			this.m_iPixelDataSize = pixelDataSize;
		}

		public IntAdapter( ChannelMapper mapper )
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
			// Reallocates only when the row needs more room. For example, 4 samples by 200 pixels
			// needs 800 ints, and a later narrower row reuses them.
			if( ( this.m_npPixelBuffer == null ) || ( ( this.m_iPixelDataSize * width ) > ( this.m_npPixelBuffer.Length ) ) )
				this.m_npPixelBuffer = new int[ this.m_iPixelDataSize * width ];

			this.arrayRef = buffer;
			this.m_iWidth = width;
		}

		public override void Commit()
		{
			if( this.m_npConvToInt == null )
			{
				Array.Copy( this.m_npPixelBuffer, 0, arrayRef.Content, arrayRef.Offset, this.m_iPixelDataSize * this.m_iWidth );
			}
			else
			{
				// Pixel count is the width given to the last Bind.
				this.m_npConvToInt.MapIntsToInts( this.m_npPixelBuffer, 0, ( int[] ) arrayRef.Content, arrayRef.Offset, this.m_iWidth );
			}
		}

		public override void Fetch()
		{
			if( this.m_npConvToInt == null )
			{
				// Copies samples per pixel times the bound width, starting at the reference's
				// Offset in the target.
				Array.Copy( arrayRef.Content, arrayRef.Offset, this.m_npPixelBuffer, 0, this.m_iPixelDataSize * this.m_iWidth );
			}
			else
			{
				this.m_npConvToInt.InverseMapIntsToInts( this.m_npPixelBuffer, 0, ( int[] ) arrayRef.Content, arrayRef.Offset, this.m_iWidth );
			}
		}

		#endregion

	}
}
