/*
 * Record of three 16-bit values, a 16-bit length and text of that length.
 */
using AnnotationCollections;
using App.ByteConversion;
using Palettes;

namespace Annotations;

internal class ShortHeaderRecord : RecordBase {
	public ShortHeaderRecord() {
		Text = null;
	}

	public static ShortHeaderRecord Read(BinaryStream input, uint length) {
		ShortHeaderRecord record = new ShortHeaderRecord();
		record.FirstShort = input.ReadInt16();
		record.SecondShort = input.ReadInt16();
		record.ThirdShort = input.ReadInt16();
		record.DataLength = input.ReadInt16();
		byte[] data = input.ReadBytes((int)record.DataLength);
		// The whole buffer is decoded, zero bytes included, with no search for a terminator.
		record.Text = ByteStringCodec.GetString(data.GetLength(0), data, 0);
		return record;
	}

	public static void Write(ShortHeaderRecord record, BinaryStream output) {
	}

	public override void WriteTo(BinaryStream output) {
		Write(this, output);
	}

	public short FirstShort;

	public short SecondShort;

	public short ThirdShort;

	public short DataLength;

	public string Text;
}
