/*
 * Scale reduction settings, holding only the DontScalePixels flag.
 */
namespace ImageGear.Processing {
	
	public class ImGearScaleReductionOptions {
		public bool DontScalePixels;
	}
}
