namespace A {
using System;

using ImageGear.Core;

using ImageGear.Processing;


//////////////////////////////////////////////////////////////////////////////////////////
/// Internal process class.
//////////////////////////////////////////////////////////////////////////////////////////
internal class SepiaFilter
{
	//////////////////////////////////////////////////
	// Constructor
	//////////////////////////////////////////////////
	public SepiaFilter(ImGearRasterPage raster, ImGearPixel pixel)
	{
		// Convert the target color to Lab.

		IO color = new IO();
 
		color.A = pixel[0];
		color.B = pixel[1];
		color.C = pixel[2];

		IO lab = new IO();

		D(color, lab);
     
		// Only the target's chroma (a, b) is kept. Each luminance level is paired with it below to
		// build a 256-entry lookup table.
		double chromaA = lab.B, chromaB = lab.C;
       
		// For all luminance levels calculate the colors with the target chroma.

		for (int level = 0; level < 256; level++)
		{
			IO rgb = new IO();
			// The level is in 0..255 units, because G scales it back to 0..100 through K.
			lab.A = level;
			lab.B = chromaA;
			lab.C = chromaB;
					
			G(lab, rgb);
        
			colorTable[level,0] = (byte)rgb.A;
			colorTable[level,1] = (byte)rgb.B;
			colorTable[level,2] = (byte)rgb.C;
		}
       
		// To modify in the 24-bit image.

		int	width = raster.DIB.Width;
		int height = raster.DIB.Height;

		// Calculate the luminance index from the RGB picture.
		for (int row = 0; row < height; row++)
		{
			ImGearArrayRef rasterRef = raster.DIB.GetRaster(row);

			byte[] bytes = (byte[])rasterRef.Content;
			int	index = rasterRef.Offset;

			for (int column = 0; column < width; column++)
			{
				color.A = bytes[index];
				color.B = bytes[index + 1];
				color.C = bytes[index + 2];

				double luminance = E(color);
				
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
					// E returns about 0..255. The cast to byte keeps the table index in range, but
					// a value of 255.x wraps.
					int tableIndex = (byte)luminance;
					bytes[index]			= colorTable[tableIndex, 0];
					bytes[index + 1] = colorTable[tableIndex, 1];
					bytes[index + 2] = colorTable[tableIndex, 2];
				}

				index += 3;
			}
		}
    }
	
	//////////////////////////////////////////////////
	// Convert from RGB to Lab 
	//////////////////////////////////////////////////
    public void D(IO rgb, IO lab)
    {
		const double XR = 0.431, XG = 0.342, XB = 0.178,           // = M*Xw, which is dot product

		YR = 0.222, YG = 0.707, YB = 0.071,           // = M*Yw

		ZR = 0.020, ZG = 0.130, ZB = 0.939;           // = M*Zw

       	const double WhiteX = 0.951;   // Xn, Yn, and Zn are the white point

		const double WhiteZ = 1.089;   //   coords, always D65 for us.

		

		// F is assumed to normalise channels to 0..1 by maxValue. The constants expect that range.
		rgb.F(maxValue);

		double x = XR * rgb.A + XG * rgb.B + XB * rgb.C;
		double y = YR * rgb.A + YG * rgb.B + YB * rgb.C;
		double z = ZR * rgb.A + ZG * rgb.B + ZB * rgb.C;

		x /= WhiteX;
		z /= WhiteZ;

		lab.A = 116*LabCurve(y) - 16;
		lab.B = 500*(LabCurve(x) - LabCurve(y));
		lab.C = 200*(LabCurve(y) - LabCurve(z));

		// The Lab ranges (100, 256, 256) are rescaled into channel units, then the chroma is
		// shifted by 128 so that a and b become non-negative.
		lab.L(100, 256, 256);
		
		lab.G(maxValue);
		lab.I(0, chromaOffset, chromaOffset);
		
		lab.H(0, maxValue);
    }
	
	//////////////////////////////////////////////////
	// Converts only luminance levels
	//////////////////////////////////////////////////
	public double E(IO rgb)
	{
		const double YR = 0.222, YG = 0.707, YB = 0.071;

		

		rgb.F(maxValue);
		double y = YR * rgb.A + YG * rgb.B + YB * rgb.C;
		  
		// L ranges over 0..100. Dividing by 100 and multiplying by 255 maps it to a table index;
		// for example, L=50 gives 127.5.
		return (116 * LabCurve(y) - 16) / 100 * 255;
	}

	// Convert from Lab to RGB.

	public void G(IO lab, IO rgb)
	{
		const double RX = 3.063, RY = 1.393, RZ = 0.476,           // M inverse * Xn with foot-lamberts

		GX = -0.969, GY = 1.876, GZ = 0.042,          // M inverse * Yn with foot-lamberts

		BX = 0.068, BY = 0.229, BZ = 1.069;           // M inverse * Zn with foot-lamberts

		// Converting back undoes D's steps in reverse order: remove the chroma offset, normalise,
		// then restore the Lab ranges.
		lab.J(0, chromaOffset, chromaOffset);

		lab.F(maxValue);
		lab.K(100, 256, 256);

		

		double fy = (lab.A + 16) / 116;

		double y = InverseLabCurve(fy);

		double x = InverseLabCurve(lab.B / 500 + fy) * 0.951;

		double z = InverseLabCurve(fy - lab.C / 200) * 1.089;


		rgb.A = RX * x - RY * y - RZ * z;

		rgb.B = GX * x + GY * y + GZ * z;

		rgb.C = BX * x - BY * y + BZ * z;
		rgb.G(maxValue);
		// Adding 0.5 before clamping makes the later byte truncation round to the nearest value.
		rgb.I(0.5, 0.5, 0.5);
		rgb.H(0, maxValue);
    }

	private static double InverseLabCurve(double value)
	{
		// 0.2069 is the cube root of 0.008856, so this branch meets LabCurve's linear segment.
		if (value <= 0.206893034423)
		{
			return (value - 16.0 / 116.0) / 7.787;
		}
		else
		{
			return value * value * value;
		}
	}

	//////////////////////////////////////////////////
	// Lab conversion function.
	//////////////////////////////////////////////////
	private static double LabCurve(double value)
	{
		// Below the threshold a linear segment is used, so the cube root does not become steep
		// near zero.
		if (value > 0.008856)
		{
			return System.Math.Pow(value, 1.0/3.0);
		}
		else
		{
			return 7.787*value + 16.0/116.0;
		}
	}
	
	// Maximum channel value.
	private int maxValue = 255;

	// Offset of the chroma channels.
	private int chromaOffset = 128;

	// Color for each luminance level.
	private byte[,]	colorTable = new byte[256, 3];
}
}
