/*
 * Reads and writes whole pixels of an int row, one int per channel, using Packer to move channels
 * between the row and Samples.
 */
using Annotations.Attributes;

namespace Pipelines
{
	internal class PackedIntStream : PackedSampleBase
	{
		private int[] data;

		private int rowBase;

		public PackedIntStream(int[] channelDepths, int[] channelOrder)
			: base(channelDepths, channelOrder)
		{
		}

		public override void Attach(object buffer, int offset, int count)
		{
			this.data = (int[])buffer;
			// Starting one pixel back means the first read or write lands on offset itself.
			this.Position = (this.rowBase = offset) - this.Samples.Length;
		}

		public override void Reset()
		{
		}

		public override uint[] ReadNext()
		{
			this.Position += this.Samples.Length;
			this.Packer.MapIntsToUInts(this.data, this.Position, this.Samples);
			return this.Samples;
		}

		public override uint[] ReadAt(int index)
		{
			this.Position = this.rowBase + (index - 1) * this.Samples.Length;
			return this.ReadNext();
		}

		public override void WriteNext()
		{
			// Reads and writes share Position, so after ReadAt(5), WriteNext stores pixel 6.
			this.WriteSamples(this.Samples);
		}

		public override void WriteSamples(uint[] samples)
		{
			this.Position += this.Samples.Length;
			this.Packer.InverseMapUIntsToInts(samples, this.data, this.Position);
		}
	}
}
