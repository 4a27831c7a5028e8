/*
 * Reports whether an image can be resampled with the given options, judged by interpolation type
 * and the image's palette; the requested size is never consulted. Null options, NONE and
 * NEAREST_NEIGHBOR are always accepted. Average, bilinear and bicubic require either no palette or
 * an ascending or descending gray palette.
 */
using ImageGear.Core;
using ImageGear.Processing;
using Palettes;

namespace Imaging
{
	internal class InterpolationSupport
	{
		private InterpolationSupport()
		{
		}

		public static bool IsInterpolationSupported(ImGearDIB image, int newWidth, int newHeight, ImGearInterpolationOptions options)
		{
			if (options == null)
			{
				return true;
			}
			switch (options.interpolationType)
			{
			case ImGearInterpolations.NONE:
				return true;
			case ImGearInterpolations.AVERAGE:
				if (image.Palette == null)
				{
					return true;
				}
				if (PaletteHelper.IsAscendingGray(image.Palette))
				{
					return true;
				}
				if (PaletteHelper.IsDescendingGray(image.Palette))
				{
					return true;
				}
				// Any other palette falls through to false, as do types the switch does not list,
				// including the three halftone types.
				break;
			case ImGearInterpolations.BILINEAR:
				if (image.Palette == null)
				{
					return true;
				}
				if (PaletteHelper.IsAscendingGray(image.Palette))
				{
					return true;
				}
				if (PaletteHelper.IsDescendingGray(image.Palette))
				{
					return true;
				}
				break;
			case ImGearInterpolations.BICUBIC:
				if (image.Palette == null)
				{
					return true;
				}
				if (PaletteHelper.IsAscendingGray(image.Palette))
				{
					return true;
				}
				if (PaletteHelper.IsDescendingGray(image.Palette))
				{
					return true;
				}
				break;
			case ImGearInterpolations.NEAREST_NEIGHBOR:
				return true;
			}
			return false;
		}
	}
}
