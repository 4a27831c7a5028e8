namespace A {
using System;

using ImageGear.Core;

// Processing sub nameSpace
using ImageGear.Processing;

//////////////////////////////////////////////////////////////////////////////////////////
/// This class is used for 24-bit color or grayscale image bitamps in rect and elliptic regions. 
/// It provides the implementation of abstract methods declared 
/// in our internal RegionProcessing class.
//////////////////////////////////////////////////////////////////////////////////////////
internal class SmearRegionProcessing : RegionFillProcessing
{
	//////////////////////////////////////////////////
	/// Contructor.
	/// Params:
	/// shade - mask of deviation, a RegionShading object.
	/// pixel - Target color. ImGearPixel.
	/// inverse - true if inverse mode.
	//////////////////////////////////////////////////
	public SmearRegionProcessing(RegionShading shade, ImGearPixel pixel, bool inverse): base(shade, pixel, inverse)
	{
		// This random generator is never read in S.
		random = new System.Random();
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

		// The loop stops three pixels short because each pixel reads the next pixel's bytes
		// (+3..+5). Its last pixels are never changed.
		for(int x = 0; x < width - 3; x++)
		{
			double shade;
			
			shade = 1-this.A.Z(x,y);
			
			if (shade < 0){shade = 0;}
			
			if (shade > 1) {shade = 1;}

			double inverseShade = 1-shade;

			// Each pixel blends toward its right neighbour, and that neighbour is blended only
			// after being read. This smears the image horizontally within the shaded area.
			bytes[offset + x*3] = (byte)(bytes[offset + x*3] * shade + bytes[offset + x*3 + 3]*inverseShade); 
			bytes[offset + x*3 + 1] = (byte)(bytes[offset + 3*x + 1] * shade + bytes[offset + x*3 + 4]*inverseShade);
			bytes[offset + x*3 + 2] = (byte)(bytes[offset + x*3 + 2] * shade + bytes[offset + x*3 + 5]*inverseShade);
        }
	}

	private System.Random random;
}
}
