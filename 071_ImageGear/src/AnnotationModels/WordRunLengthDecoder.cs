/*
 * Decodes run-length data into 16-bit words through PackBitsDecoderBase's loop: ShouldContinue
 * never stops early, a header with the high bit clear covers code+1 bytes, and one with it set
 * covers -code+1 bytes, so code -3 gives 4.
 */
using System;
using App.ByteConversion;

namespace AnnotationModels
{
	internal class WordRunLengthDecoder : Annotations.Model.PackBitsDecoderBase
	{
		public override bool ShouldContinue(sbyte code, long currentInPosition)
		{
			return true;
		}

		public override int GetLiteralLength(sbyte code)
		{
			return -code + 1;
		}

		public override void Reset()
		{
		}

		public override int GetRunLength(sbyte code)
		{
			return code + 1;
		}

		public WordRunLengthDecoder(bool monoChrome) : base(monoChrome)
		{
		}

		public WordRunLengthDecoder(DrawMode byteOrder, bool bitReversed, bool usesTable)
		{
			this.byteOrder = byteOrder;
			this.bitReversed = bitReversed;
			this.usesTable = usesTable;
		}

		public override void DecodeWords(Palettes.BinaryStream input, short[] s, int offset, int count)
		{
			// Shorts become two bytes each in byteOrder, so count 3 gives a 6-byte buffer for
			// Decode to fill before UnpackShorts regroups it.
			byte[] buffer = ArrayCodec.PackShorts(count * 2, s, offset, this.byteOrder);
			this.Decode(input, buffer, 0, count * 2);
			Array.Copy(ArrayCodec.UnpackShorts(count, buffer, 0, this.byteOrder), 0, s, offset, count);
		}

		protected DrawMode byteOrder;
	}
}
