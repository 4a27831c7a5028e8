/*
 * Base for filters that keep the incoming row as source, cache a target row, and fill it during
 * Assign by calling ProcessRows. The interpolator for the bit depth is fixed at construction.
 */
using ImageGear.Core;
using BitmapCodec;
using BitmapFormats;

namespace Pipelines
{
	internal abstract class FilterOperation : CachedOperation
	{
		protected ImGearArrayRef source;
		protected readonly Interpolator interpolator;

		protected abstract void ProcessRows();

		public FilterOperation(int stride, int channelCount, int step, int startOffset, int bits)
			: base(stride, channelCount, step, startOffset)
		{
			interpolator = Interpolator.Get(bits);
		}

		public override void Assign(ImGearArrayRef pixels, int count)
		{
			// Set before ProcessRows runs, because ProcessRows reads from source.
			source = pixels;
			base.Assign(pixels, count);
			ProcessRows();
		}
	}
}
