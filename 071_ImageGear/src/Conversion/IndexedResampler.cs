/*
 * Nearest-index resampler that keeps, per axis, a map from output positions to source positions
 * and rebuilds it only when the clip or output size changes.
 */
using ImageGear.Core;
using ImageGear.Processing;

namespace Conversion
{
	internal class IndexedResampler : Imaging.ResampleBase
	{
		public int[] HorizontalMap;

		public int[] VerticalMap;

		public IndexedResampler(ImGearDIB image)
			: base(image, ImGearInterpolations.NONE)
		{
		}

		protected IndexedResampler(ImGearDIB image, ImGearInterpolations interpolation, Imaging.ResizeMode resizeMode, Imaging.AlignMode alignMode)
			: base(image, interpolation, resizeMode, alignMode)
		{
		}

		public override void ApplyResample(IImGearRectangle clipRect, IImGearRectangle outputRect, IImGearRectangle targetRect, ImGearInterpolationOptions options)
		{
			// Sizes are compared before the CopyFrom calls below overwrite the stored rectangles.
			if (ClipRect.Width != clipRect.Width || OutputRect.Width != outputRect.Width)
			{
				HorizontalMap = BuildIndexMap(outputRect.Width, clipRect.Width);
			}
			if (ClipRect.Height != clipRect.Height || OutputRect.Height != outputRect.Height)
			{
				VerticalMap = BuildIndexMap(outputRect.Height, clipRect.Height);
			}
			ClipRect.CopyFrom(clipRect);
			OutputRect.CopyFrom(outputRect);
			TargetRect.CopyFrom(targetRect);
		}

		internal static int[] BuildIndexMap(int destinationSize, int sourceSize)
		{
			// map[i] = floor(i * sourceSize / destinationSize) for i from 0 to destinationSize,
			// and the long accumulator keeps the product from overflowing. Destination 4, source
			// 10 gives 0, 2, 5, 7, 10.
			int[] map = new int[destinationSize + 1];
			long index = 0L;
			long accumulated = 0L;
			while (index <= destinationSize)
			{
				map[index] = (int)(accumulated / destinationSize);
				index++;
				accumulated += sourceSize;
			}
			return map;
		}
	}
}
