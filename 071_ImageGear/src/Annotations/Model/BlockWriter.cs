/*
 * Copies scanline data from the stream into the caller's buffer with no decompression: each
 * override reads count bytes, 16-bit words or 32-bit integers starting at offset.
 */
using Palettes;
using App.ByteConversion;

namespace Annotations.Model
{
	internal class BlockWriter : ScanlineDecoder
	{
		public BlockWriter() : base()
		{
		}

		public override void Decode(BinaryStream stream, byte[] buffer, int offset, int count)
		{
			stream.ReadFully(buffer, offset, count);
		}

		public override void DecodeWords(BinaryStream stream, short[] buffer, int offset, int count)
		{
			stream.ReadInt16Array(buffer, offset, count);
		}

		public override void DecodeInts(BinaryStream stream, int[] buffer, int offset, int count)
		{
			stream.ReadInt32Array(buffer, offset, count);
		}
	}
}
