/*
 * Copies one byte per pixel from the buffered row into a destination row. CopyBytes starts each
 * side at Offset plus its start and advances by its own step. Process uses Stride and ChannelCount
 * for the source and Step and StartOffset for the destination, and copies no more than the smaller
 * of the buffered and requested counts.
 */
using System;
using ImageGear.Core;

namespace Pipelines
{
	internal class CopyByteOperation : CopyOperation
	{
		public CopyByteOperation(int stride, int channelCount, int step, int startOffset)
			: base(stride, channelCount, step, startOffset)
		{
		}

		public override void Process(ImGearArrayRef pixels, int count)
		{
			CopyBytes(buffer, Stride, ChannelCount, pixels, Step, StartOffset, Math.Min(bufferCount, count));
		}

		public static void CopyBytes(ImGearArrayRef source, int sourceStep, int sourceStart,
			ImGearArrayRef destination, int destinationStep, int destinationStart, int count)
		{
			byte[] input = (byte[])source.Content;
			byte[] output = (byte[])destination.Content;
			int inIndex = source.Offset + sourceStart;
			int outIndex = destination.Offset + destinationStart;
			// A count of 0 copies nothing. With sourceStep 4 and sourceStart 3, the loop reads
			// indices Offset+3, Offset+7, and so on.
			while (count-- != 0)
			{
				output[outIndex] = input[inIndex];
				outIndex += destinationStep;
				inIndex += sourceStep;
			}
		}
	}
}
