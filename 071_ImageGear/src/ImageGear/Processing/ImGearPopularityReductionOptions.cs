/*
 * Popularity reduction settings, holding only a color limit that defaults to 256.
 */
namespace ImageGear.Processing {
	
	public class ImGearPopularityReductionOptions {
		public int MaxColors = 256;
	}
}
