/*
 * Base for encoders that write to a BinaryStream: Encode must be supplied, while EncodeWords and
 * EncodeRows do nothing unless overridden.
 */
namespace App.ByteConversion
{
	internal abstract class ScanlineEncoder
	{
		public ScanlineEncoder()
		{
		}

		public abstract void Encode(Palettes.BinaryStream output, byte[] b, int offset, int count);

		public virtual void EncodeWords(Palettes.BinaryStream input, short[] s, int offset, int count)
		{
		}

		public virtual void EncodeRows(Palettes.BinaryStream input, byte[] b, int offset, int count, int rowStride)
		{
		}
	}
}
