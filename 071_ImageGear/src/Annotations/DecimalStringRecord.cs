/*
 * Stores an integer as zero-terminated decimal text.
 */
using System;
using AnnotationCollections;
using App.ByteConversion;
using Palettes;

namespace Annotations;

internal class DecimalStringRecord : RecordBase {
	public const int Radix = 10;

	public DecimalStringRecord() {
	}

	public DecimalStringRecord(int value) {
		Value = value;
	}

	/// <summary>
	/// Reads at most ten bytes and parses up to the first zero, so "123\0" with length 4 gives 123.
	/// Empty text gives 0, and non-digit text makes Convert.ToInt32 throw FormatException.
	/// </summary>
	public static DecimalStringRecord Read(BinaryStream input, uint length) {
		DecimalStringRecord record = new DecimalStringRecord();
		int count = Math.Min(Radix, (int)length);
		byte[] buffer = input.ReadBytes(count);
		int end = 0;
		while (end < count && buffer[end] != 0) {
			end++;
		}
		string digits = ByteStringCodec.GetString(end, buffer, 0);
		if (digits.Length > 0) {
			record.Value = Convert.ToInt32(digits, Radix);
		} else {
			record.Value = 0;
		}
		return record;
	}

	public override void WriteTo(BinaryStream output) {
		byte[] bytes = ToBytes();
		output.WriteBytes(bytes);
	}

	public override byte[] ToBytes() {
		// The default Value of -1 is written as "-1\0".
		return ByteStringCodec.GetBytes(Value.ToString() + "\0");
	}

	public int Value = -1;
}
