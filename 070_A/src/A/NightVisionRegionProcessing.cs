namespace A {
using System;

using ImageGear.Core;

// Processing sub nameSpace
using ImageGear.Processing;


//////////////////////////////////////////////////////////////////////////////////////////
/// Internal class.
/// Used to create spotlights. Has defined main image, the region where to put spotlight,
/// pixel to which to conver original pixels, parameters for better tune
//////////////////////////////////////////////////////////////////////////////////////////
internal class NightVisionRegionProcessing : RegionProcessing
{
	//////////////////////////////////////////////////
	/// Contructor.
	/// Params:
	/// raster - Needed to blur the area.
	/// shading - Deviation, a ImGearRegionShading object.
	/// pixel - Target desired color. An ImGearPixel object.
	/// channelWeights - Weights of the channels. An ImGearPixel object.
	/// noise - Amount of noise to be added in some areas.
	/// rate - How light the spot should be.
	/// halftoneSize - Size of half-tone line.
	/// halftoneFactor - Factor of half-tone line
	//////////////////////////////////////////////////
	public NightVisionRegionProcessing(ImGearRasterPage raster, RegionShading shading, ImGearPixel pixel, ImGearPixel channelWeights, double noise, double rate, int halftoneSize, double halftoneFactor)
	{		
		this.A = shading;		
		this.red = (byte)pixel[0];
		this.green = (byte)pixel[1];
		this.blue = (byte)pixel[2];

		this.halftoneSize = halftoneSize;
		this.halftoneFactor = halftoneFactor;

		this.noise = noise;		
		this.rate = rate;		
		// The weights are scaled from 16-bit pixel values to fractions. Weights totalling 65535
		// keep the intensity within 0..255.
		weights = new double[3]{channelWeights[0]/65535.0f,channelWeights[1]/65535.0f,channelWeights[2]/65535.0f};
		
		random = new System.Random();
		
		blurredPage = (ImGearRasterPage)raster.Clone();
		// The blur strength is fixed at 8 for this effect.
		ImGearRasterProcessing.Smooth(blurredPage, 8);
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
		double inverseShade;

		for(int x = 0; x < width; x++)
		{	
			double shade;
			
			shade = 1-this.A.Z(x, y);
			
			
			if (shade < 0)
			{
				shade = 0;
			}	
			int index = offset + x*3;
			inverseShade = 1-shade;
			
			// Near the spot edge, each channel is blended toward the blurred copy first. Intensity
			// is then taken from the blended result.
			bytes[index] = (byte)(bytes[index] * shade + blurredBytes[index]*inverseShade); 
			
			index ++;
			
			bytes[index] = (byte)(bytes[index] * shade + blurredBytes[index]*inverseShade);
			
			index ++;
			
			bytes[index] = (byte)(bytes[index] * shade + blurredBytes[index]*inverseShade);

	        // This maps the shade from 0..1 onto rate..1. For example, rate 0.4 with shade 0.5
	        // gives 0.7.
	        shade = rate + (shade)*(1-rate);

			shade = shade + (random.NextDouble()-0.5)*noise;

			if (halftoneSize > 0)
			{
				// Every other band of halftoneSize rows is darkened by halftoneFactor, which draws
				// horizontal stripes.
				if ((y/halftoneSize)%2 > 0) shade-=halftoneFactor;
			}
			if (shade < 0) shade = 0;
			if (shade > 1) shade = 1;

			index = offset + x*3;

			// Intensity is a weighted 0..255 sum. It is scaled to 0..1 when multiplied by a channel
			// value, so the result stays within 0..255.
			double intensity = bytes[index] * weights[0] + bytes[index+1] * weights[1] + bytes[index+2]*weights[2];

			intensity*=shade;

			bytes[offset + x*3] = (byte)(this.red * intensity / 255.0);
			bytes[offset + x*3 + 1] = (byte)(this.green * intensity / 255.0);
			bytes[offset + x*3 + 2] = (byte)(this.blue * intensity / 255.0);
		}
	}
	
	//////////////////////////////////////////////////
	/// Amount of noise.
	//////////////////////////////////////////////////
	private double noise = 0;
	
	//////////////////////////////////////////////////
	/// How light the spot is going to be.
	//////////////////////////////////////////////////
	private double rate;

	//////////////////////////////////////////////////
	/// Weights of the channels.
	//////////////////////////////////////////////////
	private double[] weights;

	//////////////////////////////////////////////////
	/// Target color (r). This is calculated from the pixel.
	//////////////////////////////////////////////////
	private byte red;

	//////////////////////////////////////////////////
	/// Target color (g). This is calculated from the pixel.
	//////////////////////////////////////////////////
	private byte green;

	//////////////////////////////////////////////////
	/// Target color (b). This is calculated from the pixel.
	//////////////////////////////////////////////////
	private byte blue;

	//////////////////////////////////////////////////
	/// Random number generator.
	//////////////////////////////////////////////////
	private System.Random random;

	//////////////////////////////////////////////////
	/// Blurred source raster.
	//////////////////////////////////////////////////
	private ImGearRasterPage blurredPage = null;
	
	//////////////////////////////////////////////////
	/// Blurred raster bytes.
	//////////////////////////////////////////////////
	private byte[] blurredBytes;

	//////////////////////////////////////////////////
	/// Half-tone line factor.
	//////////////////////////////////////////////////
	private double halftoneFactor;

	//////////////////////////////////////////////////
	/// Half-tone line size.
	//////////////////////////////////////////////////
	private int halftoneSize;
}
}
