/*
 * Keeps a page's region of interest in step with geometric changes to the page, and each method
 * returns at once when there is no ROI. Flipping mirrors the ROI offset against the page size and,
 * for a mask, flips the mask bitmap as well. Translation shifts the offset. Scaling rescales the
 * offset and size, resampling a mask without interpolation. Both Rotate overloads leave the ROI
 * unchanged.
 */
namespace Imaging
{
	using Annotations.Model;
	using ImageGear.Core;
	using ImageGear.Processing;
	
	internal class RoiTransforms
	{
		public static void Flip(ImGearRasterPage page, ImGearFlipModes mode)
		{
			if (page.ROI is null)
			{
				return;
			}

			if (page.ROI is ImGearROIRectangle)
			{
				ImGearROIRectangle rectangleRoi = (ImGearROIRectangle)page.ROI;
				switch (mode)
				{
					case ImGearFlipModes.HORIZONTAL:
						// Mirrors the left edge: on a page 100 wide, a ROI at left 10 that is 20
						// wide moves to left 70.
						rectangleRoi.Left = page.DIB.Width - rectangleRoi.Left - rectangleRoi.Width;
						break;
					case ImGearFlipModes.VERTICAL:
						rectangleRoi.Top = page.DIB.Height - rectangleRoi.Top - rectangleRoi.Height;
						break;
					default:
						break;
				}
				return;
			}

			if (page.ROI is ImGearROIMask)
			{
				ImGearROIMask maskROI = (ImGearROIMask)page.ROI;
				switch (mode)
				{
					case ImGearFlipModes.HORIZONTAL:
						// The offset is mirrored using the mask's width, and then the mask pixels
						// themselves are mirrored so the shape follows.
						maskROI.Left = page.DIB.Width - maskROI.Left - maskROI.Mask.Width;
						RunLengthFlipper.MirrorRows((DibBitmap)maskROI.Mask);
						break;
					case ImGearFlipModes.VERTICAL:
						maskROI.Top = page.DIB.Height - maskROI.Top - maskROI.Mask.Height;
						RunLengthFlipper.FlipVertical((DibBitmap)maskROI.Mask);
						break;
					default:
						break;
				}
			}
		}

		public static void Rotate(ImGearRasterPage page, double angle, ImGearRotationModes mode)
		{
		}

		public static void Rotate(ImGearRasterPage page, ImGearRotationValues rotation)
		{
		}

		public static void Translate(ImGearRasterPage page, int newWidth, int newHeight, int offsetX, int offsetY)
		{
			if (page.ROI is null)
			{
				return;
			}

			page.ROI.Left += offsetX;
			page.ROI.Top += offsetY;
		}

		public static void Scale(ImGearRasterPage page, int newWidth, int newHeight)
		{
			if (page.ROI is null)
			{
				return;
			}

			// page.DIB is read as the old size, so this must run before the page gets its scaled
			// image. Integer math truncates: left 15 scaled from 100 to 50 becomes 7.
			page.ROI.Left = page.ROI.Left * newWidth / page.DIB.Width;
			page.ROI.Top = page.ROI.Top * newHeight / page.DIB.Height;
			if (page.ROI is ImGearROIRectangle)
			{
				ImGearROIRectangle rectangleRoi = (ImGearROIRectangle)page.ROI;
				rectangleRoi.Width = rectangleRoi.Width * newWidth / page.DIB.Width;
				rectangleRoi.Height = rectangleRoi.Height * newHeight / page.DIB.Height;
			}
			else if (page.ROI is ImGearROIMask)
			{
				ImGearROIMask maskROI = (ImGearROIMask)page.ROI;
				int maskWidth = maskROI.Mask.Width * newWidth / page.DIB.Width;
				int maskHeight = maskROI.Mask.Height * newHeight / page.DIB.Height;
				// The mask is replaced with a copy resized to the scaled dimensions, using no
				// interpolation so it stays 1-bit.
				maskROI.SetMask((DibBitmap)DibResampler.Interpolate((DibBitmap)maskROI.Mask, maskWidth, maskHeight, ImGearInterpolationOptions.GetDefault(ImGearInterpolations.NONE)));
			}
		}
	}
}
