/*
 * Stores samples as ints behind SampleArray's uint interface; the casts keep all 32 bits, so no
 * value is lost.
 */
using App.ByteConversion;
using BitmapCodec;
using ImageGear.Core;

namespace Annotations.Attributes
{
	internal sealed class IntSampleArray : SampleArray
	{
		private int[] values = new int[0];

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
                    // Resizing gives a fresh zeroed array, while setting the current length keeps
                    // the samples.
                    this.values = new int[value];
                }
            }
        }

        public override uint this[int index]
        {
            get
            {
                return (uint)this.values[index];
            }
            set
            {
                // The cast keeps the bit pattern: 0xFFFFFFFF is stored as -1 and read back as
                // 0xFFFFFFFF.
                this.values[index] = (int)value;
            }
        }

        public override void FillRange(int start, int count, uint value)
        {
            // The uint fill value goes through the same cast before the range is filled.
            ArrayCodec.FillIntRange(this.values, start, count, (int)value);
        }
	}
}
