/*
 * Median-cut settings: a color limit of 256 and a fast-remap flag.
 */
namespace ImageGear.Processing {

	public class ImGearMedianCutReductionOptions {
		public int MaxColors = 256;
		public bool FastRemap;
	}
}
