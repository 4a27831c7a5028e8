/*
 * Per-pixel red-eye adjustment for RGB DIBs; pixels in other color spaces are returned unchanged.
 * The constructor casts dib to AlignedDib and sets min and max from the bits per channel.
 */
namespace ImageGear.Processing {
  using ImageGear.Core;
  using Annotations.Model;

  public class ImGearPixelProcessorRedEyeRGB : IImGearPixelProcessor {
    private AlignedDib dib;
    private int min;
    private int max;
    private bool isRGB;
    private double threshold;
    private double brightness;
	
    public ImGearPixelProcessorRedEyeRGB( ImGearDIB dib, double threshold, double brightness) {
      this.threshold     = threshold;
      this.brightness   = brightness;
	  this.dib		 = (AlignedDib)dib;

      // 8-bit unsigned gives 0..255, 8-bit signed −127..128; any depth other than 8, 16 or 32
      // leaves both 0.
      switch (dib.BitsPerChannel) {
        case  8 : min = dib.Signed ? - ((int)0x00000000000000FF) / 2 :  ( 0 ); max = dib.Signed ? ( ((int)0x00000000000000FF) / 2 + 1 ) :  ( ((int)0x00000000000000FF)); break;
        case 16 : min = dib.Signed ? - ((int)0x000000000000FFFF) / 2 :  ( 0 ); max = dib.Signed ? ( ((int)0x000000000000FFFF) / 2 + 1 ) :  ( ((int)0x000000000000FFFF)); break;
        case 32 : min = -0x7FFFFFFF; max = 0x7FFFFFFF; break;
      }
	  
	  isRGB = (this.dib.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask) == ImGearColorSpaceIDs.RGB;
      return;
    }

    public ImGearPixel ProcessPixel(ImGearPixel pixel) {
	  
	if(isRGB)
	{
      // Example, threshold 1 and brightness 3: channels 200, 60, 40 give g 100, then 88 after
      // losing an eighth, apply 112, and output 144, 228, 152; a pixel[0] below the first g is
      // returned untouched.
      int r = pixel[0];
      int g;
      int b = pixel[1];
	  int t = pixel[2];
      
      g = (int)((b + t) * threshold);

      if (r < g)
        return pixel;

      g -= g/8;

      int apply = (int)((r - g) * brightness / 3);

      g += apply/2;
      b += apply + apply / 2;
      t += apply;

      if (apply > 0) {
        if (g > max)
          g = max;
        if (b > max)
          b = max;
        if (t > max)
          t = max;
      } else if (apply < 0) {
        if (g < min)
          g = min;
        if (b < min)
          b = min;
        if (t < min)
          t = min;
      }
	  
	  pixel[0] = g;
	  pixel[1] = b;
	  pixel[2] = t;
	}
		
      return pixel;
    }
  }
}
