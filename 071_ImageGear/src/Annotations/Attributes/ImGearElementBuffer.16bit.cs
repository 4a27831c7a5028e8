/*
 * Stages one row of samples in a private short array and moves it to or from the array given to
 * Bind. Bind must run before Commit or Fetch, since it records the target reference and width they
 * use. Commit writes the staging array to the target and Fetch reads the target into it, either by
 * Array.Copy or, when built with a ChannelMapper, through that mapper's short-to-short mapping and
 * its inverse.
 */
using System;
using BitmapCodec;
using ImageGear.Core;
using Imaging;

namespace Annotations.Attributes
{
	internal sealed class ShortAdapter : BufferTransfer
	{
		private ImGearArrayRef arrayRef;
		private short[] m_npPixelBuffer;
		private int m_iPixelDataSize;
		private ChannelMapper m_npConvToInt;
		private int m_iWidth;

		public ShortAdapter( int pixelDataSize )
		{
			this.m_iPixelDataSize = pixelDataSize;
		}

		public ShortAdapter( ChannelMapper mapper )
		{
			// With a mapper, the number of samples per pixel comes from its channel count.
			this.m_iPixelDataSize = ( this.m_npConvToInt = mapper ).GetChannelCount();
		}

		#region BufferTransfer Members

		public override ImGearArrayRef Buffer
		{
			get
			{
				// Each read wraps the staging array in a new reference; before the first Bind the
				// wrapped array is null.
				return new ImGearArrayRef( this.m_npPixelBuffer );
			}
		}

		public override void Bind( ImGearArrayRef buffer, int width )
		{
			// The array grows only when the row needs more room. For example, 3 samples by 100
			// pixels needs 300 shorts, and a later 50-pixel row reuses those 300.
			if( ( this.m_npPixelBuffer == null ) || ( ( this.m_iPixelDataSize * width ) > ( this.m_npPixelBuffer.Length ) ) )
				this.m_npPixelBuffer = new short[ this.m_iPixelDataSize * width ];

			this.arrayRef = buffer;
			this.m_iWidth = width;
		}

		public override void Commit()
		{
			if( this.m_npConvToInt == null )
			{
				// The copy length is the bound width times the sample size, so the target
				// must hold that many shorts past Offset.
				Array.Copy( this.m_npPixelBuffer, 0, arrayRef.Content, arrayRef.Offset, this.m_iPixelDataSize * this.m_iWidth );
			}
			else
			{
				this.m_npConvToInt.MapShortsToShorts( this.m_npPixelBuffer, 0, (short[]) arrayRef.Content, arrayRef.Offset, this.m_iWidth );
			}
		}

		public override void Fetch()
		{
			if( this.m_npConvToInt == null )
			{
				Array.Copy( arrayRef.Content, arrayRef.Offset, this.m_npPixelBuffer, 0, this.m_iPixelDataSize * this.m_iWidth );
			}
			else
			{
				this.m_npConvToInt.InverseMapShortsToShorts( this.m_npPixelBuffer, 0, (short[]) arrayRef.Content, arrayRef.Offset, this.m_iWidth );
			}
		}

		#endregion

	}
}
