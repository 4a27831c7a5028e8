using App.ByteConversion;

namespace Imaging {

	/// <summary>
	/// This class converts a sample array into it's respective color table indices,
	/// supporting different sample sizes.
	/// The depth arrays hold the number of bits that each sample transforms[y] has as an effective color depth
	/// The arrays accessed by column are the number of elements in the depth arrays supplied in the constructor.
	/// </summary>
	internal sealed class WordChannelMapper {

        private PixelTransform[] transforms;

		/// <param name="sourceDepths">
		/// Array of original sample sizes
		/// </param>
		/// <param name="targetDepths">
		/// Array of output sample sizes
		/// </param>
		public WordChannelMapper(int[] sourceDepths, int[] targetDepths) {
	        // There is one transform per channel. targetDepths must be at least as long as
	        // sourceDepths, or the constructor throws.
	        transforms = new PixelTransform[sourceDepths.Length];
	        for (int channel = 0; channel < sourceDepths.Length; ++channel) {
		        transforms[channel] = PixelTransform.CreateFor(sourceDepths[channel], targetDepths[channel]);
	        }
        }

		/// <summary>
		/// Converts an input scanline into a color table index.
		/// </summary>
		/// <param name="source">
		/// Input array
		/// </param>
		/// <param name="sourceOffset">
		/// Starting location in the input array. The next <b>transforms.Length</b> bytes will be converted.
		/// </param>
		/// <param name="indices">
		/// Array with the color table indices.
		/// </param>
		public void MapBytesToUInts(byte[] source, int sourceOffset, uint[] indices) {
	        // This converts exactly one pixel. indices must hold at least transforms.Length
	        // entries.
	        for (int channel = 0; channel < transforms.Length; channel++)	{
		        indices[channel] = ((uint) transforms[channel].Forward(source[sourceOffset++]));
	        }
        }

		/// <param name="source">
		/// Input array
		/// </param>
		/// <param name="sourceOffset">
		/// Starting location in the input array. The next transforms.Length elements will be converted.
		/// </param>
		/// <param name="indices">
		/// Array with the color table indices.
		/// </param>
		public void MapShortsToUInts(short[] source, int sourceOffset, uint[] indices) {
	        for (int channel = 0; channel < transforms.Length; channel++)	{
		        // Short samples are read as ushort, so -1 maps as 65535.
		        indices[channel] = (uint) transforms[channel].Forward((ushort) source[sourceOffset++]);
	        }
        }

		/// <param name="source">
		/// Input array
		/// </param>
		/// <param name="sourceOffset">
		/// Starting location in the input array. The next transforms.Length elements will be converted.
		/// </param>
		/// <param name="indices">
		/// Array with the color table indices.
		/// </param>
		public void MapIntsToUInts(int[] source, int sourceOffset, uint[] indices) {
	        for (int channel = 0; channel < transforms.Length; channel++)	{
		        indices[channel] = (uint) transforms[channel].Forward((uint) source[sourceOffset++]);
	        }
        }

		/// <param name="values">
		/// Array of values to be converted
		/// </param>
		/// <param name="target">
		/// Output array
		/// </param>
		/// <param name="targetOffset">
		/// Starting location in the output array.  The array will be filled with transforms.Length values starting at this index.
		/// </param>
		public void InverseMapUIntsToBytes(uint[] values, byte[] target, int targetOffset) {
	        for (int channel = 0; channel < transforms.Length; channel++) {
		        // Only the low 8 bits of each result are kept.
		        target[targetOffset++] = ((byte) transforms[channel].Inverse((uint) values[channel]));
	        }
        }

		/// <param name="values">
		/// Array of values to be converted.
		/// </param>
		/// <param name="target">
		/// Output array.
		/// </param>
		/// <param name="targetOffset">
		/// Starting location in the output array.  The array will be filled with transforms.Length values starting at this index.
		/// </param>
		public void InverseMapUIntsToShorts(uint[] values, short[] target, int targetOffset) {
	        for (int channel = 0; channel < transforms.Length; channel++)	{
		        target[targetOffset++] = ((short) transforms[channel].Inverse((uint) values[channel]));
	        }
        }

		/// <param name="values">
		/// Array of values to be converted.
		/// </param>
		/// <param name="target">
		/// Output array
		/// </param>
		/// <param name="targetOffset">
		/// Starting location in the output array. The array will be filled with transforms.Length values starting at this index.
		/// </param>
		public void InverseMapUIntsToInts(uint[] values, int[] target, int targetOffset) {
	        for (int channel = 0; channel < transforms.Length; channel++)	{
		        target[targetOffset++] = ((int) transforms[channel].Inverse((uint) values[channel]));
	        }
        }

		/// <summary>
		/// This builds a per-channel table from MathUtil.cxg, indexed by each channel's depth. Each
		/// depth must be a valid index into that table.
		/// </summary>
		public static uint[] LookupForwardTable(int[] depths) {
	        uint[] table = new uint[depths.Length];
	        for (int channel = 0; channel < depths.Length; channel++) {
		        table[channel] = MathUtil.cxg[depths[channel]];
	        }
	        return table;
        }

        /// <summary>
        /// This is the same as LookupForwardTable, but it reads MathUtil.cxh.
        /// </summary>
        public static uint[] LookupInverseTable(int[] depths) {
	        uint[] table = new uint[depths.Length];
	        for (int channel = 0; channel < depths.Length; channel++) {
		        table[channel] = MathUtil.cxh[depths[channel]];
	        }
	        return table;
        }
    }
}
