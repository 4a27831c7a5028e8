/*
 * Reads and writes a bilevel row stored as run ends, one sample at a time, with the sample value
 * given by the parity of the current run index. Attach binds a row and resets to the first run.
 * Reads walk forward through the run ends, writes record a run end wherever the value changes, and
 * Reset then writes the terminator and the entry count.
 */
using System;
using Annotations.Model;
using BitmapCodec;
using Palettes;

namespace BitmapFormats
{
	internal class BilevelAdapter : SampleStream
	{
		private int[] m_npEmptyRow;

		private int m_iWidth;

		private int[] m_npIntBuffer;

		/// <summary>
		/// Index of the current run end; starting at 1 makes the first run's sample 1.
		/// </summary>
		private int m_iRow = 1;

		public BilevelAdapter()
			: base( DibBitmap.BilevelChannelDepths.Length )
		{
			this.m_npEmptyRow = PixelFormats.CreateRunRow( 1 );
		}

		#region SampleStream Members

		public override void Attach( Object obj, int line, int width )
		{
			this.m_npIntBuffer = (int[]) obj;
			this.m_iWidth = width;

			if( PixelFormats.IsEmptyRow( this.m_npIntBuffer ) )
			{
				// An empty row is replaced by one run that covers the whole width.
				this.m_npEmptyRow[ 1 ] = this.m_npEmptyRow[ 2 ] = this.m_npEmptyRow[ 3 ] = this.m_iWidth;
				this.m_npIntBuffer = this.m_npEmptyRow;
			}

			this.Position = 0;
			this.Samples[ 0 ] = (UInt32) ( ( this.m_iRow = 1 ) & 1 );
		}

		public override void Reset()
		{
			// renew terminator
			this.m_npIntBuffer[ this.m_iRow++ ] = this.m_iWidth;
			this.m_npIntBuffer[ this.m_iRow++ ] = this.m_iWidth;
			this.m_npIntBuffer[ this.m_iRow++ ] = this.m_iWidth;
			this.m_npIntBuffer[ 0 ] = this.m_iRow;
		}

		public override UInt32[] ReadNext()
		{
			// Skips every run that ends at or before Position and flips the sample each time.
			while( this.Position >= this.m_npIntBuffer[ this.m_iRow ] )
			{
				this.Samples[ 0 ] = (UInt32) ( ( ++this.m_iRow ) & 1 );
			}

			++this.Position;

			return this.Samples;
		}

		public override UInt32[] ReadAt( int _iPixel )
		{
			this.Position = _iPixel;
			return this.ReadNext();
		}

		public override void WriteNext()
		{
			// Trace for width 5 and samples 1,1,0,0,0: the change at position 2 stores 2 in slot
			// 1. Reset then writes 5 three times and stores a count of 5 in slot 0.
			if( this.Samples[ 0 ] != ( this.m_iRow & 1 ) )
				this.m_npIntBuffer[ this.m_iRow++ ] = this.Position;

			++this.Position;
		}

		public override void WriteSamples( UInt32[] _npPixel )
		{
			if( _npPixel[ 0 ] != ( this.m_iRow & 1 ) )
				this.m_npIntBuffer[ this.m_iRow++ ] = this.Position;

			++this.Position;
		}

		#endregion

	}
}
