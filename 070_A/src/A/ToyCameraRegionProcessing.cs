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
internal class ToyCameraRegionProcessing : RegionProcessing
{
	//////////////////////////////////////////////////
	/// Contructor.
	/// Params:
	/// raster - Needed to blur the area if needed.
	/// shading - Deviation, a shading object.
	/// boldness - How bold the spot should be.
	/// blurAmount - If greater than 0, the area is blurred by this amount.
	/// noise - Amount of noise to be added in some areas.
	/// rate - Portion of the original color to keep.
	//////////////////////////////////////////////////
	public ToyCameraRegionProcessing(ImGearRasterPage raster, RegionShading shading, double boldness, int blurAmount, double noise, double rate)
	{
		this.A = shading;
		this.boldness = boldness;
		this.noise = noise;
		this.rate = rate;
		// The rate is expected to lie between 0 and 1. The complement weights the pixel's grey
		// average.
		rateComplement = 1-rate;

		random = new System.Random();

		this.blurAmount = blurAmount;

		// Without blur, no clone is made, and S must not read blurredBytes. It checks blurAmount
		// first.
		if (this.blurAmount <= 0)
		{
			return;
		}
		
		blurredPage = (ImGearRasterPage)raster.Clone();
		
		ImGearRasterProcessing.Smooth(blurredPage, this.blurAmount);
		blurredBytes = (byte[])blurredPage.DIB.GetRaster(0).Content;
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
		
		double shade = 0;
		double inverseShade = 0;
		double darkening = 0;

		int average = 0;
		int index = offset;

		// The loop walks byte by byte. The per-pixel values (average, shade) are recomputed only
		// on the first channel of each pixel.
		for (int i = 0; i < width*3; i++)
		{
			if (i % 3 == 0)
			{
				// The integer division truncates. For example, (10+11+12)/3 gives 11.
				average = (bytes[index] + bytes[index + 1] + bytes[index + 2])/3;

				// The shade here is 1 inside and 0 at the outer edge. Z values above 1 are clamped
				// to 0.
				shade = 1-this.A.Z(i/3, y);

				if (shade < 0)
				{
					shade = 0;
				}

				inverseShade = 1-shade;

				darkening = inverseShade * boldness;
			}
			
			double value = bytes[index];

			if (blurAmount > 0)
			{
				// blurredBytes is indexed with the same index as the line, so it assumes the line
				// buffer and the clone share their layout and offset.
				value = value * shade + blurredBytes[index] * inverseShade;
			}

			value = value * rate + average * rateComplement;

			// Darkening applies only where shade is below 1, so the fully internal part is not
			// darkened.
			if (shade < 1)
			{
				value = value * (1-darkening);
			}

			// The noise is uniform in ±noise/2 and drawn separately for each channel, so it also
			// adds colour noise.
			value = value + (random.NextDouble()-0.5) * noise;

			if (value > 255)
			{
				value = 255;
			}
			if (value < 0)
			{
				value = 0;
			}

			bytes[index] = (byte)value;
			
			index ++;
		}
	}	
	//////////////////////////////////////////////////
	/// Amount of noise.
	//////////////////////////////////////////////////
	private double noise;

	//////////////////////////////////////////////////
	/// How bold is the spot.
	//////////////////////////////////////////////////
	private double boldness;

	//////////////////////////////////////////////////
	/// Portion of the original color to keep.
	//////////////////////////////////////////////////
	private double rate;

	//////////////////////////////////////////////////
	/// Portion of the average color to use.
	//////////////////////////////////////////////////
	private double rateComplement;

	//////////////////////////////////////////////////
	/// Amount of blur.
	//////////////////////////////////////////////////
	private int blurAmount;

	//////////////////////////////////////////////////
	/// Random number generator, needed for the algorithm.
	//////////////////////////////////////////////////
	private System.Random random;

	//////////////////////////////////////////////////
	/// Blurred source.
	//////////////////////////////////////////////////
	private ImGearRasterPage blurredPage;

	//////////////////////////////////////////////////
	/// Blurred bitmap bytes.
	//////////////////////////////////////////////////
	private byte[] blurredBytes;
}
}
