/*
 * Converts interleaved pixel samples between bit depths, one PixelTransform per channel, across
 * every pairing of byte, short and int arrays. The constructor fixes the channel count and each
 * channel's transform; every Map method then walks pixelCount pixels, passing each channel's
 * sample through Forward, and every InverseMap method does the same through Inverse. Both offsets
 * advance one element per sample, so a call consumes and produces pixelCount times the channel
 * count elements.
 */
namespace Imaging {
	/// <summary>
	/// Pixel conversion between (channel) arrays with different channel sizes.
	/// The depth arrays hold the number of bits that each channel transforms[y] has as an effective color depth
	/// arrays accessed by column are the number of elements in the depth arrays supplied in the constructor.
	/// </summary>
	internal sealed class ChannelMapper {
        /// <summary>
        /// Index matches channel position within a pixel; its length is the channel count used by
        /// every method.
        /// </summary>
        private PixelTransform[] transforms;

        /// <summary>
        /// Only sourceDepths.Length decides the channel count; targetDepths must have at least as
        /// many entries. PixelTransform.CreateFor picks an identity transform when a channel's
        /// depths match, 32-bit math when the two depths sum below 32, and 64-bit math otherwise.
        /// </summary>
        public ChannelMapper(int[] sourceDepths, int[] targetDepths) {
	        this.transforms = new PixelTransform[sourceDepths.Length];
	        for (int channel = 0; channel < sourceDepths.Length; ++channel) {
		        this.transforms[channel] = PixelTransform.CreateFor(sourceDepths[channel], targetDepths[channel]);
	        }
        }

        /// <summary>
        /// Equals sourceDepths.Length from construction.
        /// </summary>
        public int GetChannelCount() {
	        return transforms.Length;
        }

        /// <summary>
        /// Samples are interleaved per pixel: channels 0 to n-1 of pixel 0, then of pixel 1. With 3
        /// channels and pixelCount 2, six samples are read from sourceOffset and six written from
        /// targetOffset. A pixelCount of 0 does nothing; it must not be negative, since the
        /// countdown only stops at zero.
        /// </summary>
        public void MapBytesToBytes(byte[] source, int sourceOffset, byte[] target, int targetOffset, int pixelCount) {
	        while (pixelCount-- != 0) {
		        for (int channel = 0; channel < this.transforms.Length; ++channel) {
			        // The byte cast keeps only the low 8 bits of the transformed value, so the
			        // target depths must fit the element type.
			        target[targetOffset++] = (byte) this.transforms[channel].Forward(source[sourceOffset++]);
		        }
	        }
        }

        public void MapBytesToShorts(byte[] source, int sourceOffset, short[] target, int targetOffset, int pixelCount) {
	        while (pixelCount-- != 0) {
		        for (int channel = 0; channel < this.transforms.Length; ++channel) {
			        target[targetOffset++] = (short) this.transforms[channel].Forward(source[sourceOffset++]);
		        }
	        }
        }

        public void MapBytesToInts(byte[] source, int sourceOffset, int[] target, int targetOffset, int pixelCount) {
	        while (pixelCount-- != 0) {
		        for (int channel = 0; channel < this.transforms.Length; ++channel) {
			        target[targetOffset++] = (int) this.transforms[channel].Forward(source[sourceOffset++]);
		        }
	        }
        }

        /// <summary>
        /// Casting through ushort reads a short sample as 0 to 65535, so a stored -1 converts as
        /// 65535 rather than a sign-extended value.
        /// </summary>
        public void MapShortsToBytes(short[] source, int sourceOffset, byte[] target, int targetOffset, int pixelCount) {
	        while (pixelCount-- != 0) {
		        for (int channel = 0; channel < this.transforms.Length; ++channel) {
			        target[targetOffset++] = (byte) this.transforms[channel].Forward((ushort) source[sourceOffset++]);
		        }
	        }
        }

        public void MapShortsToShorts(short[] source, int sourceOffset, short[] target, int targetOffset, int pixelCount) {
	        while (pixelCount-- != 0) {
		        for (int channel = 0; channel < this.transforms.Length; ++channel) {
			        target[targetOffset++] = (short) this.transforms[channel].Forward((ushort) source[sourceOffset++]);
		        }
	        }
        }

        public void MapShortsToInts(short[] source, int sourceOffset, int[] target, int targetOffset, int pixelCount) {
	        while (pixelCount-- != 0) {
		        for (int channel = 0; channel < this.transforms.Length; ++channel) {
			        target[targetOffset++] = (int) this.transforms[channel].Forward((ushort) source[sourceOffset++]);
		        }
	        }
        }

        /// <summary>
        /// The uint cast reinterprets the int's bits, so negative ints convert as values of 2^31
        /// and above.
        /// </summary>
        public void MapIntsToBytes(int[] source, int sourceOffset, byte[] target, int targetOffset, int pixelCount) {
	        while (pixelCount-- != 0) {
		        for (int channel = 0; channel < this.transforms.Length; ++channel) {
			        target[targetOffset++] = (byte) this.transforms[channel].Forward((uint) source[sourceOffset++]);
		        }
	        }
        }

        public void MapIntsToShorts(int[] source, int sourceOffset, short[] target, int targetOffset, int pixelCount) {
	        while (pixelCount-- != 0) {
		        for (int channel = 0; channel < this.transforms.Length; ++channel) {
			        target[targetOffset++] = (short) this.transforms[channel].Forward((uint) source[sourceOffset++]);
		        }
	        }
        }

        public void MapIntsToInts(int[] source, int sourceOffset, int[] target, int targetOffset, int pixelCount) {
	        while (pixelCount-- != 0) {
		        for (int channel = 0; channel < this.transforms.Length; ++channel) {
			        target[targetOffset++] = (int) (this.transforms[channel].Forward(((uint) source[sourceOffset++])));
		        }
	        }
        }

        /// <summary>
        /// In the inverse methods the first array is written and the second read: the type before
        /// To is the target element type and the one after it the source type. Each sample goes
        /// through Inverse, the opposite depth direction of Forward.
        /// </summary>
        public void InverseMapBytesToBytes(byte[] target, int targetOffset, byte[] source, int sourceOffset, int pixelCount) {
	        while (pixelCount-- != 0) {
		        for (int channel = 0; channel < this.transforms.Length; ++channel) {
			        target[targetOffset++] = (byte) this.transforms[channel].Inverse(source[sourceOffset++]);
		        }
	        }
        }

        public void InverseMapShortsToBytes(short[] target, int targetOffset, byte[] source, int sourceOffset, int pixelCount) {
	        while (pixelCount-- != 0) {
		        for (int channel = 0; channel < this.transforms.Length; ++channel) {
			        target[targetOffset++] = (short) this.transforms[channel].Inverse(source[sourceOffset++]);
		        }
	        }
        }

        public void InverseMapIntsToBytes(int[] target, int targetOffset, byte[] source, int sourceOffset, int pixelCount) {
	        while (pixelCount-- != 0) {
		        for (int channel = 0; channel < this.transforms.Length; ++channel) {
			        target[targetOffset++] = (int) this.transforms[channel].Inverse(source[sourceOffset++]);
		        }
	        }
        }

        /// <summary>
        /// Here the short source sample is read as unsigned before Inverse and the result is
        /// truncated to a byte.
        /// </summary>
        public void InverseMapBytesToShorts(byte[] target, int targetOffset, short[] source, int sourceOffset, int pixelCount) {
	        while (pixelCount-- != 0) {
		        for (int channel = 0; channel < this.transforms.Length; ++channel) {
			        target[targetOffset++] = (byte) this.transforms[channel].Inverse((ushort) source[sourceOffset++]);
		        }
	        }
        }

        public void InverseMapShortsToShorts(short[] target, int targetOffset, short[] source, int sourceOffset, int pixelCount) {
	        while (pixelCount-- != 0) {
		        for (int channel = 0; channel < this.transforms.Length; ++channel) {
			        target[targetOffset++] = (short) this.transforms[channel].Inverse((ushort) source[sourceOffset++]);
		        }
	        }
        }

        public void InverseMapIntsToShorts(int[] target, int targetOffset, short[] source, int sourceOffset, int pixelCount) {
	        while (pixelCount-- != 0) {
		        for (int channel = 0; channel < this.transforms.Length; ++channel) {
			        target[targetOffset++] = (int) this.transforms[channel].Inverse((ushort) source[sourceOffset++]);
		        }
	        }
        }

        /// <summary>
        /// Int sources are reinterpreted as uint before Inverse, as in MapIntsToBytes.
        /// </summary>
        public void InverseMapBytesToInts(byte[] target, int targetOffset, int[] source, int sourceOffset, int pixelCount) {
	        while (pixelCount-- != 0) {
		        for (int channel = 0; channel < this.transforms.Length; ++channel) {
			        target[targetOffset++] = (byte) this.transforms[channel].Inverse((uint) source[sourceOffset++]);
		        }
	        }
        }

        public void InverseMapShortsToInts(short[] target, int targetOffset, int[] source, int sourceOffset, int pixelCount) {
	        while (pixelCount-- != 0) {
		        for (int channel = 0; channel < this.transforms.Length; ++channel) {
			        target[targetOffset++] = (short) this.transforms[channel].Inverse((uint) source[sourceOffset++]);
		        }
	        }
        }

        public void InverseMapIntsToInts(int[] target, int targetOffset, int[] source, int sourceOffset, int pixelCount) {
	        while (pixelCount-- != 0) {
		        for (int channel = 0; channel < this.transforms.Length; ++channel) {
			        target[targetOffset++] = (int) this.transforms[channel].Inverse((uint) source[sourceOffset++]);
		        }
	        }
        }
    }
}
