/*
 * Recolors a 24-bit RGB page as a duotone: each pixel's weighted luminance picks a point on a
 * straight ramp from the dark color to the light color. The static method A walks every row and
 * column. When the page has a ROI, only pixels inside it are rewritten. Every other pixel keeps
 * its bytes.
 */
namespace A {
using System;

using ImageGear.Core;

using ImageGear.Processing;


//////////////////////////////////////////////////////////////////////////////////////////
/// Internal process class.
//////////////////////////////////////////////////////////////////////////////////////////
internal class DuotoneFilter
{
	//////////////////////////////////////////////////
	// Constructor
	//////////////////////////////////////////////////
	public DuotoneFilter()
	{
	}

	//////////////////////////////////////////////////
	// Convert
	//////////////////////////////////////////////////
	public static void A(ImGearRasterPage raster, ImGearPixel darkColor, ImGearPixel lightColor)
	{		
		int width = raster.DIB.Width;
		int height = raster.DIB.Height;

		byte	darkRed = (byte)darkColor[0];
		byte	darkGreen = (byte)darkColor[1];
		byte	darkBlue = (byte)darkColor[2];
		// The ranges are signed, so a light color darker than the dark color gives a ramp that
		// falls as luminance rises.
		int	rangeRed = lightColor[0] - darkColor[0];
		int	rangeGreen = lightColor[1] - darkColor[1];
		int	rangeBlue = lightColor[2] - darkColor[2];

		for (int row = 0; row < height; row++)
		{
			ImGearArrayRef rasterRef = raster.DIB.GetRaster(row);
			
			byte[] bytes = (byte[])rasterRef.Content;
			int	index = rasterRef.Offset;

			for (int column = 0; column < width; column++)
			{
				double luminance;				
				// The weights 77, 151 and 28 add up to 256, so luminance runs from 0 to 256/255.
				// For white it is about 1.0039, slightly above 1.
				luminance = (double)((bytes[index] * 77 / 255f) + (bytes[index + 1] * 151 / 255f) + (bytes[index + 2] * 28 / 255f)) / 255d;
				
				bool inRegion = true;

				if (raster.ROI != null)
				{
					if (!raster.ROI.PointInRegion(column, row))
					{
						inRegion = false;
					}
				}

				if(inRegion)
				{					
					int red = (int)(darkRed + rangeRed * luminance);
					int green = (int)(darkGreen + rangeGreen * luminance);
					int blue = (int)(darkBlue + rangeBlue * luminance);

                    // Only the upper end is clamped. With dark 0 and light 255, white gives 0 +
                    // 255 × 1.0039 = 256, which becomes 255.
                    if (red > 255) red = 255;
					if (green > 255) green = 255;
                    if (blue > 255) blue = 255;

					bytes[index] = (byte)red;
					bytes[index + 1] = (byte)green;
					bytes[index + 2] = (byte)blue;
				}

				// The index moves three bytes for every pixel, inside the region or not, so it
				// stays in step with the column.
				index += 3;
			}
		}
	}
}
}
