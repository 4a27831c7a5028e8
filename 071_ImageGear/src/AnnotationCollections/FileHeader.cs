/*
 * Holds a fixed-layout header and a RecordList of named records. The fixed part is a kind code,
 * inclusive bounds, two colour quads, assorted integers, a FixedNameRecord, a mask, a revision and
 * eleven trailing integers. ReadHeader and WriteHeader move these fields in one identical order,
 * so a field added to one must be added to the other at the same position. Named entries are found
 * by name and written as a priority and a count, then the NamedRecord.Write output.
 */
using System;
using Annotations;
using ImageGear.Core;
using Palettes;

namespace AnnotationCollections;

internal class FileHeader {
	public FileHeader() {
		Values = new int[ValueCount];
		NameBlock = new FixedNameRecord();
	}

	/// <summary>
	/// Goes through RecordList.AddOrReplace, so a second entry with the same name replaces the
	/// first in place, and a null name adds nothing.
	/// </summary>
	public void AddEntry(string name, RecordBase record) {
		Entries.AddOrReplace(new NamedRecord(name, record));
	}

	/// <summary>
	/// Returns the text of the first IMG_FORMAT_INFORMATION entry, or null if there is none. The
	/// cast throws InvalidCastException if that entry holds anything but a StringRecord.
	/// </summary>
	public string GetStringEntry() {
		foreach (NamedRecord entry in Entries) {
			if (entry.Name == "IMG_FORMAT_INFORMATION") {
				return ((StringRecord)entry.Record).text;
			}
		}
		return null;
	}

	/// <summary>
	/// Same lookup for IMG_PALETTE_COUNT, giving -1 when it is absent. The entry must be a
	/// DecimalStringRecord or the cast throws.
	/// </summary>
	public int GetNumericEntry() {
		foreach (NamedRecord entry in Entries) {
			if (entry.Name == "IMG_PALETTE_COUNT") {
				return ((DecimalStringRecord)entry.Record).Value;
			}
		}
		return -1;
	}

	/// <summary>
	/// The count is four plus the record's byte length. An IntegerRecord, whose ToBytes is always
	/// ten bytes, gives 14. ToBytes runs here and again inside entry.Write.
	/// </summary>
	public static void WriteEntry(string name, RecordBase record, BinaryStream output) {
		NamedRecord entry = new NamedRecord(name, record);
		LevelInfo info = GetLevelInfo(entry.Name);
		info.Value = Priority.Low;
		info.Count = 4 + record.ToBytes().Length;
		output.WriteInt32((int)info.Value);
		output.WriteInt32(info.Count);
		entry.Write(output);
	}

	/// <summary>
	/// Every entry gets the fixed pair from GetLevelInfo, so the count written is EntrySize
	/// whatever the record's real length.
	/// </summary>
	public void WriteEntries(BinaryStream output) {
		foreach (NamedRecord entry in Entries) {
			LevelInfo info = GetLevelInfo(entry.Name);
			output.WriteInt32((int)info.Value);
			output.WriteInt32(info.Count);
			entry.Write(output);
		}
	}

	/// <summary>
	/// The result does not depend on name: it is always Priority.High with EntrySize.
	/// </summary>
	private static LevelInfo GetLevelInfo(string name) {
		return new LevelInfo {
			Value = Priority.High,
			Count = EntrySize
		};
	}

	/// <summary>
	/// The getter builds a new quad from the four bytes, so changing the returned quad has no
	/// effect until it is assigned back.
	/// </summary>
	public ImGearRGBQuad Palette {
		get {
			return new ImGearRGBQuad(Red, Green, Blue, Reserved);
		}
		set {
			Red = value.Red;
			Green = value.Green;
			Blue = value.Blue;
			Reserved = value.Reserved;
		}
	}

	public ImGearRGBQuad SecondPalette {
		get {
			return new ImGearRGBQuad(SecondRed, SecondGreen, SecondBlue, SecondReserved);
		}
		set {
			SecondRed = value.Red;
			SecondGreen = value.Green;
			SecondBlue = value.Blue;
			SecondReserved = value.Reserved;
		}
	}

	/// <summary>
	/// The getter treats Right and Bottom as inclusive edges: Left 10 and Right 19 give a width of
	/// 10. The setter copies the edges as they are.
	/// </summary>
	public ImGearRectangle Bounds {
		get {
			return new ImGearRectangle(Left, Top, Right - Left + 1, Bottom - Top + 1);
		}
		set {
			Left = value.Left;
			Top = value.Top;
			Right = value.Right;
			Bottom = value.Bottom;
		}
	}

	/// <summary>
	/// Colour bytes go out blue first. With four bytes per integer, the header totals 164 bytes,
	/// the value of EntrySize: 20 for kind and bounds, 8 colour bytes, 20 for ValueA to ValueE, 60
	/// for the name block, 12 for Mask, ValueF and Revision, and 44 for Values.
	/// </summary>
	public static void WriteHeader(BinaryStream output, FileHeader header) {
		output.WriteInt32(header.Kind);
		output.WriteInt32(header.Left);
		output.WriteInt32(header.Top);
		output.WriteInt32(header.Right);
		output.WriteInt32(header.Bottom);
		output.WriteByte(header.Blue);
		output.WriteByte(header.Green);
		output.WriteByte(header.Red);
		output.WriteByte(header.Reserved);
		output.WriteByte(header.SecondBlue);
		output.WriteByte(header.SecondGreen);
		output.WriteByte(header.SecondRed);
		output.WriteByte(header.SecondReserved);
		output.WriteInt32(header.ValueA);
		output.WriteInt32(header.ValueB);
		output.WriteInt32(header.ValueC);
		output.WriteInt32(header.ValueD);
		output.WriteInt32(header.ValueE);
		FixedNameRecord.Write(output, header.NameBlock);
		output.WriteInt32(header.Mask);
		output.WriteInt32(header.ValueF);
		output.WriteInt32(header.Revision);
		for (int index = 0; index < ValueCount; index++) {
			output.WriteInt32(header.Values[index]);
		}
	}

	/// <summary>
	/// Reads in exactly WriteHeader's order. The constructor's name block and the default Mask and
	/// Revision are all overwritten.
	/// </summary>
	public static FileHeader ReadHeader(BinaryStream input) {
		FileHeader header = new FileHeader();
		header.Kind = input.ReadInt32();
		header.Left = input.ReadInt32();
		header.Top = input.ReadInt32();
		header.Right = input.ReadInt32();
		header.Bottom = input.ReadInt32();
		header.Blue = input.ReadByte();
		header.Green = input.ReadByte();
		header.Red = input.ReadByte();
		header.Reserved = input.ReadByte();
		header.SecondBlue = input.ReadByte();
		header.SecondGreen = input.ReadByte();
		header.SecondRed = input.ReadByte();
		header.SecondReserved = input.ReadByte();
		header.ValueA = input.ReadInt32();
		header.ValueB = input.ReadInt32();
		header.ValueC = input.ReadInt32();
		header.ValueD = input.ReadInt32();
		header.ValueE = input.ReadInt32();
		header.NameBlock = FixedNameRecord.Read(input);
		header.Mask = input.ReadInt32();
		header.ValueF = input.ReadInt32();
		header.Revision = input.ReadInt32();
		for (int i = 0; i < ValueCount; i++) {
			header.Values[i] = input.ReadInt32();
		}
		return header;
	}

	public static int MaxEntries {
		get {
			return 127;
		}
	}

	public const int MaxByteValue = 255;

	public int Kind;

	public int Left;

	public int Top;

	public int Right;

	public int Bottom;

	public byte Red;

	public byte Green;

	public byte Blue;

	public byte Reserved;

	public byte SecondRed;

	public byte SecondGreen;

	public byte SecondBlue;

	public byte SecondReserved;

	public int ValueA;

	public int ValueB;

	public int ValueC;

	public int ValueD;

	public int ValueE;

	public FixedNameRecord NameBlock;

	public int Mask = 1046591;

	public int ValueF;

	public int Revision = 1;

	public int[] Values;

	public const int ValueCount = 11;

	public const int ExtraLength = 60;

	public const int EntrySize = 164;

	public const int DefaultMask = 1046591;

	public RecordList Entries = new RecordList();

	public ImGearRasterPage RasterPage;
}
