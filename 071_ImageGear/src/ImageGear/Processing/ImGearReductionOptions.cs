/*
 * Groups one settings object per reduction method, each created with its own defaults, so callers
 * can change any field without first allocating the nested object.
 */
namespace ImageGear.Processing {

	/// <summary>
	/// Field initializers run per instance, so every new instance gets its own nested objects.
	/// </summary>
	public class ImGearReductionOptions {
		public ImGearBayerReductionOptions Bayer = new ImGearBayerReductionOptions();
		public ImGearBitonalReductionOptions Bitonal = new ImGearBitonalReductionOptions();
		public ImGearDiffuseReductionOptions Diffuse = new ImGearDiffuseReductionOptions();
		public ImGearHalftoneReductionOptions Halftone = new ImGearHalftoneReductionOptions();
		public ImGearMedianCutReductionOptions Median = new ImGearMedianCutReductionOptions();
		public ImGearPopularityReductionOptions Popularity = new ImGearPopularityReductionOptions();
		public ImGearOctreeReductionOptions Octree = new ImGearOctreeReductionOptions();
		public ImGearScaleReductionOptions Scale = new ImGearScaleReductionOptions();
	}
}
