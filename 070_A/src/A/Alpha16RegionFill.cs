using System;

using ImageGear.Core;

// Processing sub nameSpace
using ImageGear.Processing;

namespace A {
internal class Alpha16RegionFill : RegionFillProcessing
{
	//////////////////////////////////////////////////
	/// Contructor.
	/// Params:
	/// shading - Deviation, a RegionShading object.
	/// pixel - Target desired color. An ImGearPixel object.
	/// inverse - True if inverse mode.
	//////////////////////////////////////////////////
	public Alpha16RegionFill(RegionShading shading, ImGearPixel pixel, bool inverse): base(shading, pixel, inverse)
	{
	}

	//////////////////////////////////////////////////
	/// Applies shade to the specified line.
	/// Params:
	/// line - Pointer to the line of the image.
	/// y - Y of the line.
	/// offset - Offset of the first pixel in the line.
	/// width - Number of pixels.
	//////////////////////////////////////////////////
    public override void S(System.Array line, int y, int offset, int width)
	{		
		ushort[] values = (ushort[])line;

		// The fourth ushort of each four-sample pixel is overwritten outright, with no blend
		// against its old value.
		offset += 3;

		for(int x = 0; x < width; x++)
		{
			double shade = this.A.Z(x, y);            
			
			if (shade > 1.0)
			{
				shade = 1.0;
			}

			if (!this.B)
			{
				shade = 1-shade;
			}

			// With the shade clamped to at most 1, this ranges from 0 to 65535. For example, a
			// shade of 0.5 gives 32767.
			values[offset] = (ushort)(65535 * shade);
			offset += 4;
		}
	}
}
}
