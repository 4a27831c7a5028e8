using App.ByteConversion;

namespace Conversion {

	/// <summary>
	/// This class converts between any two sample sizes up to 32 total bits in size.
	/// </summary>
	internal sealed class LinearTransform : Imaging.PixelTransform {
        private readonly uint roundIn;
        private readonly uint roundOut;
        private readonly uint maxIn;
        private readonly uint maxOut;

        public LinearTransform(int sourceDepth, int targetDepth) {
	        // Both tables are indexed by bit depth. The depths must therefore lie within the table
	        // bounds.
	        roundIn = MathUtil.cxh[sourceDepth];
	        roundOut = MathUtil.cxh[targetDepth];
	        maxIn = MathUtil.cxg[sourceDepth];
	        maxOut = MathUtil.cxg[targetDepth];
        }

        public override uint Forward(uint value) {
	        // Forward and Inverse use the same formula with the roles of source and target
	        // swapped.
	        return (roundIn + (maxOut * value)) / maxIn;
        }

        public override uint Inverse(uint value) {
	        return (roundOut + (maxIn * value)) / maxOut;
        }
    }
}
