/*
 * Fixed 56-byte record: six integers followed by eight more in Values. Read and Write use the same
 * order, and Read ignores the length argument.
 */
using AnnotationCollections;
using Palettes;

namespace Annotations;

internal class ExtraHeaderRecord : RecordBase {
	public const int ValueCount = 8;

	/// <summary>
	/// Values must keep ValueCount entries, because Read and Write index it up to that count.
	/// </summary>
	public ExtraHeaderRecord() {
		Values = new int[ValueCount];
	}

	public static ExtraHeaderRecord Read(BinaryStream input, uint length) {
		ExtraHeaderRecord record = new ExtraHeaderRecord();
		record.FirstValue = input.ReadInt32();
		record.SecondValue = input.ReadInt32();
		record.ThirdValue = input.ReadInt32();
		record.FourthValue = input.ReadInt32();
		record.FifthValue = input.ReadInt32();
		record.SixthValue = input.ReadInt32();
		for (int i = 0; i < ValueCount; i++) {
			record.Values[i] = input.ReadInt32();
		}
		return record;
	}

	public static void Write(ExtraHeaderRecord record, BinaryStream output) {
		output.WriteInt32(record.FirstValue);
		output.WriteInt32(record.SecondValue);
		output.WriteInt32(record.ThirdValue);
		output.WriteInt32(record.FourthValue);
		output.WriteInt32(record.FifthValue);
		output.WriteInt32(record.SixthValue);
		for (int index = 0; index < ValueCount; index++) {
			output.WriteInt32(record.Values[index]);
		}
	}

	/// <summary>
	/// ToBytes is not overridden, so the base class collects this output through an in-memory
	/// stream.
	/// </summary>
	public override void WriteTo(BinaryStream output) {
		Write(this, output);
	}

	public int FirstValue;

	public int SecondValue;

	public int ThirdValue;

	public int FourthValue;

	public int FifthValue;

	public int SixthValue;

	public int[] Values;
}
