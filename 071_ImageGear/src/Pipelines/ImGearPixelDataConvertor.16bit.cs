/*
 * Reads and writes interleaved per-pixel samples in a short array, starting at the offset given to
 * Attach. Reads fill the shared Samples array with the next channel values, read as unsigned.
 * Writes store each value capped by its channel mask.
 */
using System;
using BitmapFormats;

namespace Pipelines
{
	internal class ShortPackedAdapter : BitPackedAdapter
	{
		private short[] buffer;
		protected int baseOffset;

		public ShortPackedAdapter( int[] channelDepths )
			: base( channelDepths )
		{
		}

		public override void Attach( Object obj, int _iPixel, int _iWidth )
		{
			this.buffer = (short[]) obj;
			this.Position = this.baseOffset = _iPixel;
		}

		public override void Reset()
		{
		}

		public override UInt32[] ReadNext()
		{
			for( int i = 0; i < this.Samples.Length; i++ )
			{
				this.Samples[ i ] = (ushort) this.buffer[ this.Position++ ];
			}
			return this.Samples;
		}

		public override UInt32[] ReadAt( Int32 _iPixel )
		{
			// Seeks by pixel; offset 10, pixel 4 and 3 channels start reading at 22.
			this.Position = this.baseOffset + _iPixel * this.Samples.Length;

			for( int i = 0; i < this.Samples.Length; i++ )
			{
				this.Samples[ i ] = (ushort) this.buffer[ this.Position++ ];
			}

			return this.Samples;
		}

		public override void WriteNext()
		{
			for( int i = 0; i < this.Samples.Length; i++ )
			{
				// The sample is narrowed to short before the mask comparison, and then the smaller
				// of the two values is stored.
				this.buffer[ this.Position++ ] = (short) Math.Min( (long) (short) this.Samples[ i ], this.BitMasks[ i ] );
			}
		}

		public override void WriteSamples( UInt32[] _npPixel )
		{
			for( int i = 0; i < this.Samples.Length; i++ )
			{
				this.buffer[ this.Position++ ] = (short) Math.Min( (long) (short) _npPixel[ i ], (long) this.BitMasks[ i ] );
			}
		}

	}
}
