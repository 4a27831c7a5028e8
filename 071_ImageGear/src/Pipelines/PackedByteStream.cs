/*
 * Reads and writes whole pixels of a byte row, with Packer converting each pixel's channels to and
 * from Samples.
 */
using Annotations.Attributes;

namespace Pipelines
{
	internal class PackedByteStream : PackedSampleBase
	{
		private byte[] data;

		private int rowBase;

		public PackedByteStream(int[] channelDepths, int[] channelOrder)
			: base(channelDepths, channelOrder)
		{
		}

		public override void Attach(object buffer, int offset, int count)
		{
			this.data = (byte[])buffer;
			// Position starts one pixel before offset because ReadNext and WriteSamples advance
			// before they access.
			this.Position = (this.rowBase = offset) - this.Samples.Length;
		}

		public override void Reset()
		{
		}

		public override uint[] ReadNext()
		{
			this.Position += this.Samples.Length;
			this.Packer.MapBytesToUInts(this.data, this.Position, this.Samples);
			return this.Samples;
		}

		public override uint[] ReadAt(int index)
		{
			// With 3 channels and rowBase 0, index 4 sets Position to 9 and ReadNext reads at 12.
			this.Position = this.rowBase + (index - 1) * this.Samples.Length;
			return this.ReadNext();
		}

		public override void WriteNext()
		{
			this.WriteSamples(this.Samples);
		}

		public override void WriteSamples(uint[] samples)
		{
			this.Position += this.Samples.Length;
			this.Packer.InverseMapUIntsToBytes(samples, this.data, this.Position);
		}
	}
}
