/*
 * Bitonal reduction settings: a mode, threshold 128 and three weights of 255 by default.
 */
namespace ImageGear.Processing {
	
	public class ImGearBitonalReductionOptions {
		public ImGearBitonalReductionModes Mode;
		public int Threshold= 128;
		public int Weight1 = 255;
		public int Weight2 = 255;
		public int Weight3 = 255;
	}
}
