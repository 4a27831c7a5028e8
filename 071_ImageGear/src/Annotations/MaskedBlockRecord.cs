/*
 * Record of a header integer, four key integers and a 32-byte payload stored with every bit
 * inverted. Read inverts after reading, so Payload holds plain bytes. Write inverts a clone, so
 * the record's own Payload is unchanged.
 */
using System;
using AnnotationCollections;
using Palettes;

namespace Annotations;

internal class MaskedBlockRecord : RecordBase {
	public const int KeyCount = 4;
	public const int BlockLength = 32;

	public MaskedBlockRecord() {
		Keys = new int[KeyCount];
		Payload = new byte[BlockLength];
	}

	public static MaskedBlockRecord Read(BinaryStream input, uint length) {
		MaskedBlockRecord record = new MaskedBlockRecord();
		record.Header = input.ReadInt32();
		for (int i = 0; i < KeyCount; i++) {
			record.Keys[i] = input.ReadInt32();
		}
		input.ReadFully(record.Payload, 0, BlockLength);
		int index = 0;
		while (index < BlockLength) {
			record.Payload[index] ^= 0xFF;
			index++;
		}
		return record;
	}

	public static void Write(MaskedBlockRecord record, BinaryStream output) {
		output.WriteInt32(record.Header);
		for (int index = 0; index < KeyCount; index++) {
			output.WriteInt32(record.Keys[index]);
		}
		byte[] buffer = (byte[])record.Payload.Clone();
		int i = 0;
		// A payload shorter than 32 bytes is padded with 0xFF, which reads back as zero. A 20-byte
		// payload is written as 20 inverted bytes and 12 bytes of 0xFF.
		while (i < Math.Min(BlockLength, buffer.Length)) {
			buffer[i] ^= 0xFF;
			i++;
		}
		output.WriteBytes(buffer);
		for (; i < BlockLength; i++) {
			output.WriteByte(byte.MaxValue);
		}
	}

	public override void WriteTo(BinaryStream output) {
		Write(this, output);
	}

	public int Header;

	public int[] Keys;

	public byte[] Payload;
}
