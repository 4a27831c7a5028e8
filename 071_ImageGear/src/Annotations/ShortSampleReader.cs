/*
 * Reads and writes one channel of an interleaved short row, stepping a Position that reads and
 * writes share. ReadAt moves it to a given column.
 */
using System;
using Annotations.Attributes;

namespace Annotations
{
	internal class ShortSampleReader : SampleReaderBase
	{
		private short[] data;

		protected int RowBase;

		/// <summary>
		/// The constructor always replaces this default with its signed argument.
		/// </summary>
		private bool isSigned = true;

		protected int Stride;

		public ShortSampleReader(int[] channelDepths, int channel, bool signed)
			: base(channelDepths, channel)
		{
			this.Stride = channelDepths.Length;
			this.isSigned = signed;
		}

		public override void Attach(object buffer, int offset, int count)
		{
			this.data = (short[])buffer;
			this.Position = (this.RowBase = offset) + this.BaseOffset;
		}

		public override void Reset()
		{
		}

		public override uint[] ReadNext()
		{
			int value;
			if (!this.isSigned)
			{
				// Unsigned reads give 0 through 65535.
				value = (ushort)this.data[this.Position];
			}
			else
			{
				// Signed reads sign-extend, so -1 becomes 0xFFFFFFFF in Samples.
				value = this.data[this.Position];
			}
			this.Samples[0] = (uint)value;
			this.Position += this.Stride;
			return this.Samples;
		}

		public override uint[] ReadAt(int index)
		{
			this.Position = this.RowBase + index * this.Stride + this.BaseOffset;
			return this.ReadNext();
		}

		public override void WriteNext()
		{
			// After clamping, the cast keeps the low 16 bits, so a clamped 65535 is stored as -1.
			this.data[this.Position] = (short)Math.Min(this.Samples[0], this.ClampLimit);
			this.Position += this.Stride;
		}

		public override void WriteSamples(uint[] samples)
		{
			this.data[this.Position] = (short)Math.Min(samples[0], this.ClampLimit);
			this.Position += this.Stride;
		}
	}
}
