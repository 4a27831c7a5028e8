/*
 * Copies one int per pixel from the buffered row into the destination. CopyInts advances the
 * source by sourceStep from Offset plus sourceStart, and the destination by destinationStep from
 * Offset plus destinationStart. Process passes Stride and ChannelCount for the source and Step and
 * StartOffset for the destination.
 */
using System;
using ImageGear.Core;

namespace Pipelines
{
	internal class CopyIntOperation : CopyOperation
	{
		public CopyIntOperation(int stride, int channelCount, int step, int startOffset)
			: base(stride, channelCount, step, startOffset)
		{
		}

		public override void Process(ImGearArrayRef pixels, int count)
		{
			CopyInts(buffer, Stride, ChannelCount, pixels, Step, StartOffset, Math.Min(bufferCount, count));
		}

		public static void CopyInts(ImGearArrayRef source, int sourceStep, int sourceStart,
			ImGearArrayRef destination, int destinationStep, int destinationStart, int count)
		{
			int[] input = (int[])source.Content;
			int[] output = (int[])destination.Content;
			int inIndex = source.Offset + sourceStart;
			int outIndex = destination.Offset + destinationStart;
			// Runs exactly count times; the Min taken in Process keeps it within the buffered row.
			while (count-- != 0)
			{
				output[outIndex] = input[inIndex];
				outIndex += destinationStep;
				inIndex += sourceStep;
			}
		}
	}
}
