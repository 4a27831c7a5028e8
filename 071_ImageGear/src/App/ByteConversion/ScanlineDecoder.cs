/*
 * Base for decoders that fill a byte range from a BinaryStream: subclasses must supply Decode,
 * while DecodeWords and DecodeInts raise NOT_IMPLEMENTED_YET unless overridden.
 */
using ImageGear.Core;

namespace App.ByteConversion
{
	internal abstract class ScanlineDecoder
	{
		public ScanlineDecoder()
		{
		}

		public abstract void Decode(Palettes.BinaryStream input, byte[] output, int offset, int count);

		public virtual void DecodeWords(Palettes.BinaryStream input, short[] s, int offset, int count)
		{
			ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, Resources.ResourceStrings.Bw());
		}

		public virtual void DecodeInts(Palettes.BinaryStream input, int[] b, int offset, int count)
		{
			ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, Resources.ResourceStrings.Bw());
		}
	}
}
