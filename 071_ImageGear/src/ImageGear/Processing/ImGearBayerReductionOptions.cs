/*
 * Holds a single palette of RGB quads for Bayer reduction.
 */
using ImageGear.Core;

namespace ImageGear.Processing {

	public class ImGearBayerReductionOptions {
		public ImGearRGBQuad[] Palette;
	}
}
