/*
 * Reads and writes interleaved per-pixel samples in a byte array, starting at the offset given to
 * Attach. Reads copy the next channel bytes into the shared Samples array, and writes store each
 * value capped by its channel mask. Position advances by the channel count for each pixel, and
 * Reset does nothing.
 */
using System;
using BitmapFormats;

namespace Pipelines
{
	internal class BytePackedAdapter : BitPackedAdapter
	{
		private byte[] buffer;
		protected int baseOffset;

		public BytePackedAdapter( int[] channelDepths )
			: base( channelDepths )
		{
		}

		#region SampleStream Members

		public override void Attach( Object obj, int _iPixel, int _iWidth )
		{
			this.buffer = (byte[]) obj;
			this.Position = this.baseOffset = _iPixel;
		}

		public override void Reset()
		{
		}

		public override UInt32[] ReadNext()
		{
			for( int i = 0; i < this.Samples.Length; i++ )
			{
				this.Samples[ i ] = this.buffer[ this.Position++ ];
			}
			return this.Samples;
		}

		public override UInt32[] ReadAt( Int32 _iPixel )
		{
			// Seeks by pixel; offset 8, pixel 2 and 3 channels start reading at 14.
			this.Position = this.baseOffset + _iPixel * this.Samples.Length;

			for( int i = 0; i < this.Samples.Length; i++ )
			{
				this.Samples[ i ] = this.buffer[ this.Position++ ];
			}

			return this.Samples;
		}


		public override void WriteNext()
		{
			for( int i = 0; i < this.Samples.Length; i++ )
			{
				// The sample is cut to its low 8 bits before the mask comparison, so 260 becomes
				// 4.
				this.buffer[ this.Position++ ] = (byte) Math.Min( (byte) this.Samples[ i ], this.BitMasks[ i ] );
			}
		}

		public override void WriteSamples( UInt32[] _npPixel )
		{
			for( int i = 0; i < this.Samples.Length; i++ )
			{
				this.buffer[ this.Position++ ] = (byte) Math.Min( (byte) _npPixel[ i ], this.BitMasks[ i ] );
			}
		}

		#endregion

	}
}
