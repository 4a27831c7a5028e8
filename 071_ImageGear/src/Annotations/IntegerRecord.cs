/*
 * Holds a 32-bit integer in a ten-byte field.
 */
using System;
using AnnotationCollections;
using Palettes;

namespace Annotations;

internal class IntegerRecord : RecordBase {
	public const int MaxLength = 10;

	public IntegerRecord() {
	}

	public IntegerRecord(int value) {
		Value = value;
	}

	public static IntegerRecord Read(BinaryStream input, uint length) {
		IntegerRecord record = new IntegerRecord();
		// With fewer than four bytes available, Value becomes 0 and nothing is read.
		if (Math.Min(MaxLength, (int)length) >= 4) {
			record.Value = input.ReadInt32();
		} else {
			record.Value = 0;
		}
		return record;
	}

	public override void WriteTo(BinaryStream output) {
		byte[] bytes = ToBytes();
		output.WriteBytes(bytes);
	}

	/// <summary>
	/// The first four bytes hold Value and the other six stay zero.
	/// </summary>
	public override byte[] ToBytes() {
		byte[] buffer = new byte[MaxLength];
		BinaryStream.FromBytes(buffer).WriteInt32(Value);
		return buffer;
	}

	public int Value = -1;
}
