/*
 * Keeps 16-bit unsigned samples in a short array, storing each value's bit pattern.
 */
using App.ByteConversion;
using BitmapCodec;
using ImageGear.Core;

namespace Annotations.Attributes
{
	internal sealed class UShortSampleArray : SampleArray
	{
		private short[] values = new short[0];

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
					this.values = new short[value];
				}
			}
		}

		public override uint this[int index]
		{
			get
			{
				// Reading through ushort gives 0 to 65535, so a stored -1 reads as 65535.
				return (ushort)this.values[index];
			}
			set
			{
				// Only the low 16 bits survive: 70000 is stored as 4464.
				this.values[index] = (short)((ushort)value);
			}
		}

		public override void FillRange(int start, int count, uint value)
		{
			ArrayCodec.FillShortRange(this.values, start, count, (short)((ushort)value));
		}
	}
}
