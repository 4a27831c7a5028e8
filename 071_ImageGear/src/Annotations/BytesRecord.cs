/*
 * Record whose payload is raw bytes, stored and written as they are.
 */
using AnnotationCollections;
using App.ByteConversion;
using Palettes;

namespace Annotations;

internal class BytesRecord : RecordBase {
	public BytesRecord() {
	}

	public BytesRecord(string text) {
		data = ByteStringCodec.GetBytes(text);
	}

	public static BytesRecord Read(BinaryStream input, uint length) {
		return new BytesRecord {
			data = input.ReadBytes((int)length)
		};
	}

	/// <summary>
	/// Decodes up to the first zero byte or the end of the array, and gives null when there is no
	/// data.
	/// </summary>
	public string Text {
		get {
			string result = null;
			if (data != null) {
				int i = 0;
				int count = data.Length;
				while (i < count && data[i] != 0) {
					i++;
				}
				result = ByteStringCodec.GetString(i, data, 0);
			}
			return result;
		}
		// A null value leaves the existing bytes unchanged.
		set {
			if (value != null) {
				data = ByteStringCodec.GetBytes(value);
			}
		}
	}

	public override void WriteTo(BinaryStream output) {
		byte[] bytes = ToBytes();
		output.WriteBytes(bytes);
	}

	/// <summary>
	/// Returns the stored array itself. Overriding the base keeps WriteTo from looping back through
	/// it.
	/// </summary>
	public override byte[] ToBytes() {
		return data;
	}

	public byte[] data;
}
