/*
 * Zero-terminated text record.
 */
using System.Text;
using AnnotationCollections;
using App.ByteConversion;
using Palettes;

namespace Annotations;

internal class StringRecord : RecordBase {
	public StringRecord() {
	}

	public StringRecord(string text) {
		this.text = text;
	}

	/// <summary>
	/// Reads length bytes and keeps the text up to the first zero.
	/// </summary>
	public static StringRecord Read(BinaryStream input, uint length) {
		StringRecord record = new StringRecord();
		int count = (int)length;
		byte[] buffer = input.ReadBytes(count);
		int end = 0;
		while (end < count && buffer[end] != 0) {
			end++;
		}
		record.text = ByteStringCodec.GetString(end, buffer, 0);
		return record;
	}

	public override void WriteTo(BinaryStream output) {
		byte[] bytes = ToBytes();
		output.WriteBytes(bytes);
	}

	/// <summary>
	/// Appends a terminator, so reading the output gives back the same text as long as the text
	/// holds no zero character.
	/// </summary>
	public override byte[] ToBytes() {
		return ByteStringCodec.GetBytes(text + "\0");
	}

	public string text = "";
}
