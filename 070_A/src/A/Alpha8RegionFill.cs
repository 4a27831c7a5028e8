namespace A {
using System;

using ImageGear.Core;

// Processing sub nameSpace
using ImageGear.Processing;

//////////////////////////////////////////////////////////////////////////////////////////
/// This class is used for 4-channel color image bitamps in rect and elliptic regions. 
/// It provides the implementation of abstract methods declared 
/// in our internal RegionProcessing class.
//////////////////////////////////////////////////////////////////////////////////////////
internal class Alpha8RegionFill : RegionFillProcessing
{
	//////////////////////////////////////////////////
	/// Contructor.
	/// Params:
	/// shade - Mask of deviation, a RegionShading object.
	/// pixel - Target color. An ImGearPixel object.
	/// inverse - True if inverse mode.
	//////////////////////////////////////////////////
	public Alpha8RegionFill(RegionShading shade, ImGearPixel pixel, bool inverse): base(shade, pixel, inverse)
	{
		// Only channel 3 (alpha) is kept. The colour channels are left untouched.
		alpha = (byte)pixel[3];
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

		// The index starts at the fourth sample of the first pixel and steps 4 per pixel, so the
		// line must hold four bytes per pixel.
		offset += 3;

		for(int x = 0; x < width; x++)
		{
			double shade;

			shade = this.A.Z(x, y);            
			
			if (shade > 1.0)
			{
				shade = 1.0;
			}

			if (!this.B)
			{
				shade = 1-shade;
			}

			double inverseShade = 1-shade;
			
			// This blends the existing alpha toward the target alpha. A shade of 0 gives exactly
			// the target.
			bytes[offset] = (byte)(bytes[offset] * shade + alpha * inverseShade);
			offset += 4;
		}
	}
	
	private byte alpha;
}
}
