/*
 * Process copies one byte per pixel: the element at ChannelCount in each Stride-wide source pixel,
 * which the subclasses read as alpha. It lands in the destination at StartOffset, every Step
 * elements, for no more pixels than the cached row holds.
 */
using System;
using ImageGear.Core;
using Pipelines;

namespace ColorTransforms
{
	internal abstract class ByteFilterBase : FilterOperation
	{
		public ByteFilterBase(int stride, int channelCount, int step, int startOffset, int bits)
			: base(stride, channelCount, step, startOffset, bits)
		{
		}

		public override void Process(ImGearArrayRef pixels, int count)
		{
			CopyByteOperation.CopyBytes(source, Stride, ChannelCount, pixels, Step, StartOffset, Math.Min(rowCount, count));
		}
	}
}
