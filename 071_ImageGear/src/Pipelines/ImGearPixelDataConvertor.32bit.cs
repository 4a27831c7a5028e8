/*
 * Reads and writes interleaved per-pixel samples in an int array, starting at the offset given to
 * Attach. Reads reinterpret each int as unsigned into the shared Samples array, which the next
 * read overwrites. Writes store each value capped by its channel mask.
 */
using System;
using BitmapFormats;

namespace Pipelines
{
	internal class IntPackedAdapter : BitPackedAdapter
	{
		private int[] buffer;
		private int baseOffset;

		public IntPackedAdapter( int[] channelDepths )
			: base( channelDepths )
		{
		}

		#region SampleStream Members

		public override void Attach( Object obj, int _iPixel, int _iWidth )
		{
			this.buffer = (int[]) obj;
			this.Position = this.baseOffset = _iPixel;
		}

		public override void Reset()
		{
		}

		public override UInt32[] ReadNext()
		{
			for( int i = 0; i < this.Samples.Length; i++ )
			{
				this.Samples[ i ] = (uint) this.buffer[ this.Position++ ];
			}
			return this.Samples;
		}

		public override UInt32[] ReadAt( Int32 _iPixel )
		{
			// Seeks by pixel; offset 0, pixel 5 and 4 channels start reading at 20.
			this.Position = this.baseOffset + _iPixel * this.Samples.Length;

			for( int i = 0; i < this.Samples.Length; i++ )
			{
				this.Samples[ i ] = (uint) this.buffer[ this.Position++ ];
			}

			return this.Samples;
		}


		public override void WriteNext()
		{
			for( int i = 0; i < this.Samples.Length; i++ )
			{
				// The comparison runs in long, so the uint mask and the signed sample compare
				// without wrapping.
				this.buffer[ this.Position++ ] = (int) Math.Min( (long) (int) this.Samples[ i ], (long) this.BitMasks[ i ] );
			}
		}

		public override void WriteSamples( UInt32[] _npPixel )
		{
			for( int i = 0; i < this.Samples.Length; i++ )
			{
				this.buffer[ this.Position++ ] = (int) Math.Min( (long) (int) _npPixel[ i ], (long) this.BitMasks[ i ] );
			}
		}

		#endregion

	}
}
