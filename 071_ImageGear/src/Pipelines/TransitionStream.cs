/*
 * Reads and writes a two-level row kept as run ends in an int array, one pixel at a time. runs[k]
 * ends run k; odd runs are level 1 and even runs level 0. Packer turns the level into Samples and
 * back.
 */
using Annotations.Attributes;
using Palettes;

namespace Pipelines
{
	internal class TransitionStream : PackedSampleBase
	{
		private int[] emptyRuns;

		private int width;

		private int[] runs;

		private int runIndex = 1;

		private byte[] pixel = new byte[1];

		public TransitionStream(int[] channelDepths, int[] channelOrder)
			: base(channelDepths, channelOrder)
		{
			this.emptyRuns = PixelFormats.a(1);
		}

		public override void Attach(object buffer, int offset, int count)
		{
			this.runs = (int[])buffer;
			this.width = count;
			// For a run array PixelFormats.a accepts, reads and writes go to emptyRuns instead,
			// set up as one level-1 run over the whole width.
			if (PixelFormats.a(this.runs))
			{
				this.emptyRuns[1] = this.emptyRuns[2] = this.emptyRuns[3] = this.width;
				this.runs = this.emptyRuns;
			}
			this.Position = 0;
			this.pixel[0] = (byte)((this.runIndex = 1) & 1);
		}

		public override void Reset()
		{
			// Closes a written row with three width entries and the used length in runs[0], so it
			// belongs after the last write.
			this.runs[this.runIndex++] = this.width;
			this.runs[this.runIndex++] = this.width;
			this.runs[this.runIndex++] = this.width;
			this.runs[0] = this.runIndex;
		}

		public override uint[] ReadNext()
		{
			while (this.Position >= this.runs[this.runIndex])
			{
				this.pixel[0] = (byte)(++this.runIndex & 1);
			}
			this.Packer.MapBytesToUInts(this.pixel, 0, this.Samples);
			this.Position++;
			return this.Samples;
		}

		/// <summary>
		/// runIndex only moves forward, so ReadAt gives the right level only for columns at or
		/// after the run last reached; Attach starts over at run 1.
		/// </summary>
		public override uint[] ReadAt(int index)
		{
			this.Position = index;
			return this.ReadNext();
		}

		public override void WriteNext()
		{
			this.WriteSamples(this.Samples);
		}

		public override void WriteSamples(uint[] samples)
		{
			this.Packer.InverseMapUIntsToBytes(samples, this.pixel, 0);
			// A change of level records Position as the end of the current run. This parity check
			// assumes Packer yields 0 or 1.
			if (this.pixel[0] != (byte)(this.runIndex & 1))
			{
				this.runs[this.runIndex++] = this.Position;
			}
			this.Position++;
		}
	}
}
