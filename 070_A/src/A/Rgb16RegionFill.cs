/*
 * Blends a row of 16-bit RGB samples toward a fill color, weighted by the shading value, with
 * inverse mode B choosing whether the inside or the outside takes the fill.
 */
using System;
using ImageGear.Core;
using ImageGear.Processing;

namespace A {
internal class Rgb16RegionFill : RegionFillProcessing
{
	public Rgb16RegionFill(RegionShading shade, ImGearPixel pixel, bool inverse): base(shade, pixel, inverse)
	{
		this.red = (ushort)pixel[0];
		this.green = (ushort)pixel[1];
		this.blue = (ushort)pixel[2];
	}

    public override void S(System.Array line, int y, int offset, int width)
	{		
		ushort[] values = (ushort[])line;

		for(int x = 0; x < width; x++)
		{
			double inverseShade;

			double shade = this.A.Z(x, y);            
			
			// Shade is clamped only above 1. Nothing here clamps it below 0.
			if (shade > 1.0)
			{
				shade = 1.0;
			}

			// With B false, shade becomes 1 - Z. For example, Z=0.25 gives 0.75 × old + 0.25 ×
			// fill, and a fully inside point with Z=0 keeps its original value.
			if (!this.B)
			{
				shade = 1-shade;
			}

			inverseShade = 1-shade;
			
			// This is the 16-bit counterpart of Rgb8RegionFill, with three ushort samples per pixel.
			values[offset + x*3] = (ushort)(values[offset + x*3] * shade + this.red * inverseShade);
			values[offset + x*3 + 1] = (ushort)(values[offset + x*3 + 1] * shade + this.green * inverseShade);
			values[offset + x*3 + 2] = (ushort)(values[offset + x*3 + 2] * shade + this.blue * inverseShade);
		}
	}
	private ushort red;
	private ushort green;
	private ushort blue;
}
}
