namespace A {
using System;

using ImageGear.Core;

// Processing sub nameSpace
using ImageGear.Processing;

//////////////////////////////////////////////////////////////////////////////////////////
/// This class is used for 24-bit color image bitamps in rect and elliptic regions. 
/// It provides the implementation of abstract methods declared 
/// in our internal RegionProcessing class.
//////////////////////////////////////////////////////////////////////////////////////////
internal class Rgb8RegionFill : RegionFillProcessing
{
	//////////////////////////////////////////////////
	/// Contructor.
	/// Params:
	/// shade - Pointer to the shade.
	/// pixel - Target color. An ImGearPixel object.
	/// inverse - True if inverse mode.
	//////////////////////////////////////////////////
	public Rgb8RegionFill(RegionShading shade, ImGearPixel pixel, bool inverse): base(shade, pixel, inverse)
	{
		// Each channel is cast to byte, so values above 255 wrap.
		this.red = (byte)pixel[0];
		this.green = (byte)pixel[1];
		this.blue = (byte)pixel[2];
	}

	//////////////////////////////////////////////////
	/// Applyes shade to the specified line.
	/// Params:
	/// line - Pointer to the line of the image.
	/// y - Y of the line.
	/// offset - Offset of the first pixel in the line.
	/// width - Number of pixels.
	//////////////////////////////////////////////////
    public override void S(System.Array line, int y, int offset, int width)
	{		
		byte[] bytes = (byte[])line;

		for(int x = 0; x < width; x++)
		{
			double inverseShade;

			// The shade is sampled at column x from 0, not at offset, so the shading coordinates
			// are relative to the start of the span.
			double shade = this.A.Z(x, y);            
			
			if (shade > 1.0)
			{
				shade = 1.0;
			}

			// Unless inverse is set, the inside (shade 0) becomes 1-0, which keeps none of the
			// original and takes the full target colour.
			if (!this.B)
			{
				shade = 1-shade;
			}

			inverseShade = 1-shade;
			
			// Three bytes per pixel, in channel order 0,1,2 as the pixel is indexed.
			bytes[offset + x*3] = (byte)(bytes[offset + x*3] * shade + this.red * inverseShade);
			bytes[offset + x*3 + 1] = (byte)(bytes[offset + x*3 + 1] * shade + this.green * inverseShade);
			bytes[offset + x*3 + 2] = (byte)(bytes[offset + x*3 + 2] * shade + this.blue * inverseShade);
		}
	}
	private byte red;
	private byte green;
	private byte blue;
}
}
