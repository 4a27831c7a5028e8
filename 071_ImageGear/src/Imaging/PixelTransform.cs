namespace Imaging {

	/// <summary>
	/// Sample conversion between two arbitrary sample sizes. This returns a class derived from PixelTransform.
	/// </summary>
	internal abstract class PixelTransform {
        public abstract uint Forward(uint value);
        public abstract uint Inverse(uint value);

		/// <param name="sourceDepth">
		/// Original sample size size 
		/// </param>
		/// <param name="targetDepth">
		/// Output sample size
		/// </param>
		public static PixelTransform CreateFor(int sourceDepth, int targetDepth) {
	        // Equal depths skip the arithmetic entirely.
	        if (sourceDepth == targetDepth) {
		        return new Conversion.IdentityTransform();
	        }
	        else if (32 > (sourceDepth + targetDepth)) {
		        return new Conversion.LinearTransform(sourceDepth, targetDepth);
	        }
	        else {
		        return new Conversion.LongLinearTransform(sourceDepth, targetDepth);
	        }
        }
    }
}
