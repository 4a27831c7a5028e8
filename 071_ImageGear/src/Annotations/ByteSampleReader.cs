/*
 * Reads and writes one channel of an interleaved byte row. Reads and writes share Position and
 * step it by one pixel, so a ReadNext followed by a WriteNext writes the next pixel unless ReadAt
 * repositions.
 */
using System;
using Annotations.Attributes;

namespace Annotations
{
	internal class ByteSampleReader : SampleReaderBase
	{
		private byte[] data;

		protected int RowBase;

		protected int Stride;

		public ByteSampleReader(int[] channelDepths, int channel)
			: base(channelDepths, channel)
		{
			// One element per channel, so one pixel spans channelDepths.Length elements.
			this.Stride = channelDepths.Length;
		}

		public override void Attach(object buffer, int offset, int count)
		{
			this.data = (byte[])buffer;
			this.Position = (this.RowBase = offset) + this.BaseOffset;
		}

		public override void Reset()
		{
		}

		public override uint[] ReadNext()
		{
			this.Samples[0] = this.data[this.Position];
			this.Position += this.Stride;
			return this.Samples;
		}

		public override uint[] ReadAt(int index)
		{
			// With 3 channels, channel 1 and offset 30, index 4 lands at 30 + 12 + 1 = 43.
			this.Position = this.RowBase + index * this.Stride + this.BaseOffset;
			return this.ReadNext();
		}

		public override void WriteNext()
		{
			// Values above ClampLimit are stored as ClampLimit before the cast to byte.
			this.data[this.Position] = (byte)Math.Min(this.Samples[0], this.ClampLimit);
			this.Position += this.Stride;
		}

		public override void WriteSamples(uint[] samples)
		{
			this.data[this.Position] = (byte)Math.Min(samples[0], this.ClampLimit);
			this.Position += this.Stride;
		}
	}
}
