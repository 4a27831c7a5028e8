/*
 * Pairs a name with a record and writes the encoded name bytes, a 32-bit record length and the
 * record bytes.
 */
using App.ByteConversion;
using Palettes;

namespace AnnotationCollections;

internal class NamedRecord {
	public NamedRecord(string name, RecordBase record) {
		Name = name;
		Record = record;
	}

	public void Write(BinaryStream output) {
		byte[] nameBytes = ByteStringCodec.GetBytes(Name);
		byte[] recordBytes = Record.ToBytes();
		int recordLength = 0;
		// A record whose ToBytes returns null is written with length 0 and no data.
		if (recordBytes != null) {
			recordLength = recordBytes.Length;
		}
		output.WriteBytes(nameBytes);
		output.WriteInt32(recordLength);
		if (recordBytes != null) {
			output.WriteBytes(recordBytes);
		}
	}

	public string Name;

	public RecordBase Record;
}
