/*
 * Reads and writes one channel of interleaved int rows, stepping Position by one pixel per access.
 */
using Annotations.Attributes;

namespace Pipelines
{
	internal class IntSampleReader : SampleReaderBase
	{
		private int[] data;

		protected int RowBase;

		protected int Stride;

		public IntSampleReader(int[] channelDepths, int channel)
			: base(channelDepths, channel)
		{
			// Pixel step in elements: one int per channel.
			this.Stride = channelDepths.Length;
		}

		public override void Attach(object buffer, int offset, int count)
		{
			this.data = (int[])buffer;
			this.Position = (this.RowBase = offset) + this.BaseOffset;
		}

		public override void Reset()
		{
		}

		public override uint[] ReadNext()
		{
			// The int's bits are reinterpreted, so -1 reads as 0xFFFFFFFF.
			this.Samples[0] = (uint)this.data[this.Position];
			this.Position += this.Stride;
			return this.Samples;
		}

		public override uint[] ReadAt(int index)
		{
			// For 4 channels, channel 2 and row offset 0, index 3 lands at 12 + 2 = 14.
			this.Position = this.RowBase + index * this.Stride + this.BaseOffset;
			return this.ReadNext();
		}

		public override void WriteNext()
		{
			// Clamping happens on the uint, before the cast back to int.
			this.data[this.Position] = (int)global::System.Math.Min(this.Samples[0], this.ClampLimit);
			this.Position += this.Stride;
		}

		public override void WriteSamples(uint[] samples)
		{
			this.data[this.Position] = (int)global::System.Math.Min(samples[0], this.ClampLimit);
			this.Position += this.Stride;
		}
	}
}
