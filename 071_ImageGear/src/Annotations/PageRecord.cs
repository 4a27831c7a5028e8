/*
 * Holds an ImageGear page stored as a BMP file without its 14-byte file header. Read rebuilds that
 * header so ImGearFileFormats can load the page. Write saves the page as uncompressed BMP and
 * drops the first 14 bytes.
 */
using System;
using System.IO;
using AnnotationCollections;
using ImageGear.Core;
using ImageGear.Formats;
using Palettes;

namespace Annotations;

internal class PageRecord : RecordBase {
	public PageRecord() {
	}

	public static PageRecord Read(BinaryStream input, uint length) {
		byte[] dib = input.ReadBytes((int)length);
		return new PageRecord {
			Page = ImGearFileFormats.LoadPageFromStream(new MemoryStream(WithFileHeader(dib)), 0)
		};
	}

	/// <summary>
	/// Pixel data starts at 14 + DIB header size + 4 bytes per palette entry. The entry count comes
	/// from the colours-used field when the header is long enough, otherwise 2^bitCount up to 8
	/// bits. A 40-byte header gives 14+40+1024 = 1078 at 8 bits and 54 at 24 bits. Compression 3
	/// adds 12 bytes for the three masks.
	/// </summary>
	private static byte[] WithFileHeader(byte[] dib) {
		int headerSize = BitConverter.ToInt32(dib, 0);
		int bitCount = BitConverter.ToUInt16(dib, 14);
		int colorsUsed = headerSize >= 36 ? BitConverter.ToInt32(dib, 32) : 0;
		int colors = colorsUsed != 0 ? colorsUsed : (bitCount <= 8 ? 1 << bitCount : 0);
		int offset = 14 + headerSize + colors * 4;
		if (headerSize == 40 && BitConverter.ToInt32(dib, 16) == 3) {
			offset += 12;
		}
		// Bytes 6 to 9, the reserved fields, stay zero.
		byte[] file = new byte[14 + dib.Length];
		file[0] = (byte)'B';
		file[1] = (byte)'M';
		BitConverter.GetBytes(file.Length).CopyTo(file, 2);
		BitConverter.GetBytes(offset).CopyTo(file, 10);
		dib.CopyTo(file, 14);
		return file;
	}

	public static void Write(PageRecord record, BinaryStream output) {
		if (record.Page != null) {
			BinaryStream buffer = BinaryStream.CreateInMemory();
			ImGearFileFormats.SavePageToStream(record.Page, buffer.BaseStream, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.BMP_UNCOMP);
			// The data length is the stream position after saving, minus the 14 header bytes.
			long length = buffer.Position() - 14L;
			buffer.Position(14L);
			byte[] data = buffer.ReadBytes((int)length);
			output.WriteBytes(data);
		}
	}

	public override void WriteTo(BinaryStream output) {
		Write(this, output);
	}

	public ImGearPage Page;
}
