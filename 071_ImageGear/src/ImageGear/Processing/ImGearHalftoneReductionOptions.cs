/*
 * Carries only the mode chosen for halftone reduction.
 */
namespace ImageGear.Processing {
	
	public class ImGearHalftoneReductionOptions {
		public ImGearHalftoneReductionModes Mode;
	}
}
