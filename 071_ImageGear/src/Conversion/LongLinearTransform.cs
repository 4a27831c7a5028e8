using App.ByteConversion;

namespace Conversion {

	/// <summary>
	/// This class is similar to the class <b>LinearTransform</b>, but it takes evrolia to use 64-bit math to convert between two sample sizes
	/// whose total is 32 bits or more.
	/// </summary>
	internal sealed class LongLinearTransform : Imaging.PixelTransform {
        private readonly ulong roundIn;
        private readonly ulong roundOut;
        private readonly ulong maxIn;
        private readonly ulong maxOut;

        public LongLinearTransform(int sourceDepth, int targetDepth) {
	        // These are the same tables as LinearTransform uses, held as ulong so that the
	        // products below are computed in 64 bits.
	        roundIn = MathUtil.cxh[sourceDepth];
	        roundOut = MathUtil.cxh[targetDepth];
	        maxIn = MathUtil.cxg[sourceDepth];
	        maxOut = MathUtil.cxg[targetDepth];
        }

        public override uint Forward(uint value) {
	        // The product is formed in 64 bits, and only the quotient is narrowed back to uint.
	        return (uint) ((roundIn + (maxOut * value)) / maxIn);
        }

        public override uint Inverse(uint value) {
	        return (uint) ((roundOut + (maxIn * value)) / maxOut);
        }
    }
}
