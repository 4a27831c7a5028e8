/*
 * Fixed 132-byte header of five integers, one being the magic number, followed by 28 slot integers
 * (33 × 4 = HeaderSize). The constructor sets defaults, ReadHeader overwrites them in
 * WriteHeader's order, and IsValid checks the magic value alone.
 */
using System;
using Palettes;

namespace AnnotationCollections;

internal class MagicHeader {
	public const int SlotCount = 28;

	public const int HeaderSize = 132;

	public const uint MagicNumber = 3533987740u;

	public int Length;

	public uint Magic;

	public int Flags;

	public int Reserved;

	public int Extra;

	public int[] Slots;

	public MagicHeader() {
		Slots = new int[SlotCount];
		Length = HeaderSize;
		Magic = MagicNumber;
		Flags = 131770;
		Reserved = 0;
	}

	public static void WriteHeader(MagicHeader header, BinaryStream output) {
		output.WriteInt32(header.Length);
		output.WriteUInt32(header.Magic);
		output.WriteInt32(header.Flags);
		output.WriteInt32(header.Reserved);
		output.WriteInt32(header.Extra);
		for (int index = 0; index < SlotCount; index++) {
			output.WriteInt32(header.Slots[index]);
		}
	}

	public static MagicHeader ReadHeader(BinaryStream input) {
		MagicHeader header = new MagicHeader();
		header.Length = input.ReadInt32();
		// In an unchecked context the cast keeps the bit pattern, so a magic value above
		// int.MaxValue survives the signed read.
		header.Magic = (uint)input.ReadInt32();
		header.Flags = input.ReadInt32();
		header.Reserved = input.ReadInt32();
		header.Extra = input.ReadInt32();
		for (int index = 0; index < SlotCount; index++) {
			header.Slots[index] = input.ReadInt32();
		}
		return header;
	}

	/// <summary>
	/// Returns false for null. Length, Flags and the slots are not examined.
	/// </summary>
	public static bool IsValid(MagicHeader header) {
		bool result = false;
		if (header != null && header.Magic == MagicNumber) {
			result = true;
		}
		return result;
	}
}
