/*
 * Converts between a row stored as run ends in an int array and a SampleArray of full samples.
 * Fetch expands the runs into values and Commit rebuilds the runs from the values. runs[k] is the
 * end of run k, odd runs are at maxValue and even runs are at zero.
 */
using Annotations.Model;
using App.ByteConversion;
using BitmapCodec;
using ImageGear.Core;
using Palettes;

namespace Annotations.Attributes
{
	internal sealed class RunLengthRowStream : BufferTransfer
	{
		public RunLengthRowStream(SampleArray values, int depth)
		{
			this.values = values;
			this.roundingOffset = MathUtil.roundingOffsets[depth];
			this.maxValue = MathUtil.maxValues[depth];
		}

		public override ImGearArrayRef Buffer
		{
			get
			{
				return this.values.Buffer;
			}
		}

		public override void Bind(ImGearArrayRef array, int count)
		{
			this.runs = (int[])array.Content;
			// Resizing the sample array here keeps Fetch and Commit working on exactly count
			// pixels.
			this.values.Length = count;
		}

		public override void Fetch()
		{
			if (PixelFormats.a(this.runs))
			{
				// For a run array PixelFormats.a accepts, the runs are not walked and the whole
				// row gets one level.
				this.values.FillRange(0, this.values.Length, this.LevelFor(DibBitmap.cut));
				return;
			}
			int position = 0;
			int runIndex = 1;
			while (position < this.values.Length)
			{
				// Each pass fills up to the end of the current run, so an empty run (end equal to
				// position) fills nothing.
				this.values.FillRange(position, this.runs[runIndex] - position, this.LevelFor(runIndex));
				position = this.runs[runIndex++];
			}
		}

		public override void Commit()
		{
			int position = 0;
			int runIndex = 1;
			while (position < this.values.Length)
			{
				// For quantized values 0, 0, 1, 1 the runs become 0, 2, 4, 4, 4 at indexes 1 to 5,
				// with runs[0] = 6. The empty first run keeps odd runs at the high level.
				if (RunLengthRowStream.Parity(runIndex) != this.Quantize(this.values[position]))
				{
					this.runs[runIndex++] = position;
				}
				position++;
			}
			// Three copies of Length close the row, so runs must hold Length + 4 entries when
			// every pixel changes level.
			this.runs[runIndex++] = this.values.Length;
			this.runs[runIndex++] = this.values.Length;
			this.runs[runIndex++] = this.values.Length;
			this.runs[0] = runIndex;
		}

		private static uint Parity(int runIndex)
		{
			return (uint)(runIndex & 1);
		}

		private uint LevelFor(int runIndex)
		{
			return this.maxValue * RunLengthRowStream.Parity(runIndex);
		}

		private uint Quantize(uint value)
		{
			// Rounds a sample to a level index: with maxValue 255 and offset 128, 127 gives 1 and
			// 126 gives 0.
			return (value + this.roundingOffset) / this.maxValue;
		}

		private SampleArray values;

		private int[] runs;

		private readonly uint roundingOffset;

		private readonly uint maxValue;
	}
}
