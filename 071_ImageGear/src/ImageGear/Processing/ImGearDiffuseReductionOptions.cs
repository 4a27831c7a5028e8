/*
 * Diffuse reduction settings: a threshold defaulting to 128 and an optional palette.
 */
using ImageGear.Core;

namespace ImageGear.Processing {
    
	public class ImGearDiffuseReductionOptions {
		public int Threshold = 128;
		public ImGearRGBQuad[] Palette;
	}
}
