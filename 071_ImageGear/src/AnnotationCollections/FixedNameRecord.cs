/*
 * Serializes a fixed 60-byte block (the value of FileHeader.ExtraLength): five integers, eight
 * single bytes and a 32-byte zero-padded name. Write and Read share one field order, and the
 * StructLayout and MarshalAs attributes take no part in either method.
 */
using System;
using System.Runtime.InteropServices;
using App.ByteConversion;
using Palettes;

namespace AnnotationCollections;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
internal class FixedNameRecord {
	public FixedNameRecord() {
	}

	public static int NameLength {
		get {
			return 32;
		}
	}

	public static void Write(BinaryStream output, FixedNameRecord record) {
		output.WriteInt32(record.FirstInt);
		output.WriteInt32(record.SecondInt);
		output.WriteInt32(record.ThirdInt);
		output.WriteInt32(record.FourthInt);
		output.WriteInt32(record.FifthInt);
		output.WriteByte(record.FirstByte);
		output.WriteByte(record.SecondByte);
		output.WriteByte(record.ThirdByte);
		output.WriteByte(record.FourthByte);
		output.WriteByte(record.FifthByte);
		output.WriteByte(record.SixthByte);
		output.WriteByte(record.SeventhByte);
		output.WriteByte(record.EighthByte);
		// Encoded names longer than 32 bytes are cut to 32 with no terminator. Shorter ones are
		// padded with zeros, so a 5-byte name is followed by 27 zeros.
		byte[] bytes = ByteStringCodec.GetBytes(record.Name);
		if (bytes.Length > NameLength) {
			Array.Resize(ref bytes, NameLength);
		}
		int count = bytes.Length;
		output.WriteBytes(bytes);
		while (count < NameLength) {
			output.WriteByte(0);
			count++;
		}
	}

	public static FixedNameRecord Read(BinaryStream input) {
		FixedNameRecord record = new FixedNameRecord();
		record.FirstInt = input.ReadInt32();
		record.SecondInt = input.ReadInt32();
		record.ThirdInt = input.ReadInt32();
		record.FourthInt = input.ReadInt32();
		record.FifthInt = input.ReadInt32();
		record.FirstByte = input.ReadByte();
		record.SecondByte = input.ReadByte();
		record.ThirdByte = input.ReadByte();
		record.FourthByte = input.ReadByte();
		record.FifthByte = input.ReadByte();
		record.SixthByte = input.ReadByte();
		record.SeventhByte = input.ReadByte();
		record.EighthByte = input.ReadByte();
		// Always consumes all 32 bytes, but the name ends at the first zero. A name that filled
		// the field reads back whole.
		byte[] buffer = input.ReadBytes(NameLength);
		int end = 0;
		while (end < NameLength && buffer[end] != 0) {
			end++;
		}
		record.Name = ByteStringCodec.GetString(end, buffer, 0);
		return record;
	}

	public int FirstInt;

	public int SecondInt;

	public int ThirdInt;

	public int FourthInt;

	public int FifthInt;

	public byte FirstByte;

	public byte SecondByte;

	public byte ThirdByte;

	public byte FourthByte;

	public byte FifthByte;

	public byte SixthByte;

	public byte SeventhByte;

	public byte EighthByte;

	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string Name = "";
}
