namespace Conversion {

	/// <summary>
	/// This class returns its inputs unconverted.
	/// </summary>
	internal sealed class IdentityTransform : Imaging.PixelTransform {
        public IdentityTransform() {
        }

        /// <summary>
        /// Both directions return the input unchanged.
        /// </summary>
        public override uint Forward(uint value) {
	        return value;
        }
        public override uint Inverse(uint value) {
	        return value;
        }
    }
}
