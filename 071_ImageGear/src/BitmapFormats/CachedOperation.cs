/*
 * Gives an operation its own interleaved output row, sized from Stride and the pixel count, and
 * exposes it through Buffer and Count. A new array is created only when none exists yet or the
 * count changes. Rows of equal length therefore reuse one array, and its element kind follows the
 * incoming row's content.
 */
using ImageGear.Core;
using BitmapCodec;
using Palettes;

namespace BitmapFormats
{
	internal abstract class CachedOperation : PixelOperation
	{
		protected ImGearArrayRef target;
		protected int rowCount;

		protected CachedOperation(int stride, int channelCount, int step, int startOffset)
			: base(stride, channelCount, step, startOffset)
		{
		}

		public override ImGearArrayRef Buffer
		{
			get { return target; }
		}

		public override int Count
		{
			get { return rowCount; }
		}

		public override void Assign(ImGearArrayRef pixels, int count)
		{
			EnsureTarget(pixels, count);
		}

		private void EnsureTarget(ImGearArrayRef pixels, int count)
		{
			// Content is null before the first Assign, which forces the first allocation.
			if (target.Content == null || count != rowCount)
			{
				// rowCount is updated inside the call, so Count always matches the array just
				// made.
				target = PixelFormats.CreateArray(PixelFormats.StorageMode.Interleaved,
					PixelFormats.GetElementKind(pixels.Content), Stride, rowCount = count);
			}
		}
	}
}
