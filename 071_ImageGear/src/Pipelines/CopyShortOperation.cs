/*
 * Copies one 16-bit element per pixel from the buffered row into the destination. CopyShorts
 * starts at each array's Offset plus its start and moves by each side's step. Process reads at
 * Stride intervals from ChannelCount and writes at Step intervals from StartOffset.
 */
using System;
using ImageGear.Core;

namespace Pipelines
{
	internal class CopyShortOperation : CopyOperation
	{
		public CopyShortOperation(int stride, int channelCount, int step, int startOffset)
			: base(stride, channelCount, step, startOffset)
		{
		}

		public override void Process(ImGearArrayRef pixels, int count)
		{
			CopyShorts(buffer, Stride, ChannelCount, pixels, Step, StartOffset, Math.Min(bufferCount, count));
		}

		public static void CopyShorts(ImGearArrayRef source, int sourceStep, int sourceStart,
			ImGearArrayRef destination, int destinationStep, int destinationStart, int count)
		{
			short[] input = (short[])source.Content;
			short[] output = (short[])destination.Content;
			int inIndex = source.Offset + sourceStart;
			int outIndex = destination.Offset + destinationStart;
			// The raw short bits are copied, so no sign handling is needed.
			while (count-- != 0)
			{
				output[outIndex] = input[inIndex];
				outIndex += destinationStep;
				inIndex += sourceStep;
			}
		}
	}
}
