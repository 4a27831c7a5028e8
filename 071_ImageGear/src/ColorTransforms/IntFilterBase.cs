/*
 * Process copies one int per pixel: the element at ChannelCount in each source pixel, which the
 * subclasses treat as alpha. It goes to the destination at StartOffset with Step spacing, bounded
 * by the cached row count.
 */
using System;
using ImageGear.Core;
using Pipelines;

namespace ColorTransforms
{
	internal abstract class IntFilterBase : FilterOperation
	{
		public IntFilterBase(int stride, int channelCount, int step, int startOffset, int bits)
			: base(stride, channelCount, step, startOffset, bits)
		{
		}

		public override void Process(ImGearArrayRef pixels, int count)
		{
			CopyIntOperation.CopyInts(source, Stride, ChannelCount, pixels, Step, StartOffset, Math.Min(rowCount, count));
		}
	}
}
