/*
 * Record of three integers, a length and zero-terminated text of that length.
 */
using AnnotationCollections;
using App.ByteConversion;
using Palettes;

namespace Annotations;

internal class NameRecord : RecordBase {
	public NameRecord() {
		Text = null;
	}

	public static NameRecord Read(BinaryStream input, uint length) {
		NameRecord record = new NameRecord();
		record.FirstValue = input.ReadInt32();
		record.SecondValue = input.ReadInt32();
		record.ThirdValue = input.ReadInt32();
		record.Length = input.ReadInt32();
		// Reads Length bytes and decodes up to the first zero, dropping anything after the
		// terminator.
		byte[] data = input.ReadBytes(record.Length);
		int end = 0;
		while (end < data.GetLength(0) && data[end] != 0) {
			end++;
		}
		record.Text = ByteStringCodec.GetString(end, data, 0);
		return record;
	}

	public static void Write(NameRecord record, BinaryStream output) {
		output.WriteInt32(record.FirstValue);
		output.WriteInt32(record.SecondValue);
		output.WriteInt32(record.ThirdValue);
		byte[] data = ByteStringCodec.GetBytes(record.Text);
		// The length is computed from the text, not taken from the Length field, and counts the
		// terminator: text encoding to 5 bytes is written as length 6, the 5 bytes and a zero.
		int length = data.Length + 1;
		output.WriteInt32(length);
		output.WriteBytes(data);
		output.WriteByte(0);
	}

	public override void WriteTo(BinaryStream output) {
		Write(this, output);
	}

	public int FirstValue;

	public int SecondValue;

	public int ThirdValue;

	public int Length;

	public string Text;
}
