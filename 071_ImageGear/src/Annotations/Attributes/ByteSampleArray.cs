/*
 * Holds samples in a byte array behind SampleArray's uint interface, so each value keeps only its
 * low 8 bits.
 */
using App.ByteConversion;
using BitmapCodec;
using ImageGear.Core;

namespace Annotations.Attributes
{
	internal sealed class ByteSampleArray : SampleArray
	{
		private byte[] values = new byte[0];

		public override ImGearArrayRef Buffer
		{
			get
			{
				return new ImGearArrayRef(this.values);
			}
		}

		public override int Length
		{
			get
			{
				return this.values.Length;
			}
			set
			{
				if (this.values.Length != value)
				{
					// A new size gives a fresh zeroed array and drops the old samples, while the
					// same size keeps them.
					this.values = new byte[value];
				}
			}
		}

		public override uint this[int index]
		{
			get
			{
				return this.values[index];
			}
			set
			{
				// The cast truncates: 0x1FF is stored as 0xFF.
				this.values[index] = (byte)value;
			}
		}

		public override void FillRange(int start, int count, uint value)
		{
			ArrayCodec.FillByteRange(this.values, start, count, (byte)value);
		}
	}
}
