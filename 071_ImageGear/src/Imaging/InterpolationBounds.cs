/*
 * Reports whether a target size is allowed for the given options, using the same limits
 * DibResampler.ValidateDimensions enforces with errors. Average and bilinear may keep or enlarge
 * the size, the three halftone types may keep or shrink it, and bicubic is never in range.
 */
using Annotations.Model;
using ImageGear.Processing;

namespace Imaging
{
	internal sealed class InterpolationBounds
	{
		private InterpolationBounds()
		{
		}

		public static bool IsInsideInterpolationRange(DibBitmap image, int newWidth, int newHeight, ImGearInterpolationOptions options)
		{
			if (options is ImGearAverageInterpolationOptions || options is ImGearBilinearInterpolationOptions)
			{
				return newWidth >= image.Width && newHeight >= image.Height;
			}
			if (options is ImGearBicubicInterpolationOptions)
			{
				return false;
			}
			if (options is ImGearGrayScaleInterpolationOptions || options is ImGearPreserveBlackInterpolationOptions || options is ImGearPreserveWhiteInterpolationOptions)
			{
				return newWidth <= image.Width && newHeight <= image.Height;
			}
			// Option types not tested above accept any size.
			return true;
		}
	}
}
