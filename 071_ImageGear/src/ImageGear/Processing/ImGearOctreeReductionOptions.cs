/*
 * Octree settings: color and palette limits of 256, an optional palette, and error diffusion on by
 * default.
 */
using ImageGear.Core;

namespace ImageGear.Processing {

	public class ImGearOctreeReductionOptions {
		public bool FastRemap;
		public int MaxColors = 256;
		public int PaletteSize = 256;
		public ImGearRGBQuad[] Palette;
		public bool ErrorDiffusion = true;
	}
}
