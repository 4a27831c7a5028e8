/*
 * Turns the payload bytes of individual PNG chunks into nodes of a metadata tree, and decodes the
 * compressed, filtered image rows into the page's DIB. Each chunk parser works with the shared SYB
 * state: it adds its nodes under state.I, builds nodes only when state.E is set, and parses XMP
 * only when state.F is set. Field readers advance a ref or returned offset and set it to -1 after
 * logging a warning. Callers stop at the first offset that is not positive, so any fields already
 * added stay in the tree. KHB inflates zlib streams for the text chunks; TP and LHB use the same
 * inflater to rebuild rows, including seven-pass interlaced images.
 */
using A;
using System;
using System.IO;
using System.Resources;

namespace A
{
	internal partial class DZB : LY
	{
		/// <summary>
		/// Returns every remaining byte from offset up to end, and moves offset to end. For
		/// example, offset 12 and end 20 give 8 bytes and leave offset at 20. If nothing is left,
		/// it warns, returns null and sets offset to -1, so callers can test offset alone.
		/// </summary>
		private byte[] SGB(byte[] data, int end, ref int offset)
		{
			byte[] array = null;
			if (offset >= end)
			{
				offset = -1;
				ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.InvalidFormatVersion, GFC.B(9615));
				return array;
			}
			int count = end - offset;
			array = new byte[count];
			Array.Copy(data, offset, array, 0, count);
			offset += count;
			return array;
		}

		/// <summary>
		/// Parses three consecutive fields: a string read by QGB, a byte field read by RGB, and the
		/// trailing payload. Each field becomes a leaf as soon as it is read, and parsing stops at
		/// the first field that leaves offset at zero or below.
		/// </summary>
		private void TGB(SYB state, byte[] data, int length)
		{
			if (!state.E)
			{
				return;
			}
			ImageGear.Core.ImGearMetadataTree imGearMetadataTree = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 1732855416);
			state.I.Children.Add(imGearMetadataTree);
			int offset = 0;
			string text = QGB(data, length, ref offset);
			if (text == null || offset <= 0)
			{
				return;
			}
			ImageGear.Core.ImGearMetadataLeaf item = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789745, text, ImageGear.Formats.ImGearNativeDataTypes.Ascii, false);
			imGearMetadataTree.Children.Add(item);
			byte[] authCode = RGB(data, length, ref offset);
			if (offset <= 0)
			{
				return;
			}
			item = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789746, authCode, ImageGear.Formats.ImGearNativeDataTypes.Char, false);
			imGearMetadataTree.Children.Add(item);
			byte[] payload = SGB(data, length, ref offset);
			if (offset <= 0)
			{
				return;
			}
			// The payload is parsed as XMP only when state.F allows it, the string equals the
			// expected keyword, and the first three bytes of the second field match the fixed
			// values. In every other case the payload is stored unchanged as a raw leaf.
			if (state.F && text == GFC.B(3127) && authCode[0] == 88 && authCode[1] == 77 && authCode[2] == 80)
			{
				MemoryStream stream = new MemoryStream(payload);
				ImageGear.Core.ImGearMetadataTree xmpTree = App.ByteConversion.XmpCodec.ReadMetadata(stream);
				imGearMetadataTree.Children.Add(xmpTree);
			}
			else
			{
				item = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789747, payload, ImageGear.Formats.ImGearNativeDataTypes.MetaData, false);
				imGearMetadataTree.Children.Add(item);
			}
		}

		/// <summary>
		/// Reads a 2-byte value in LoHi order and advances offset by 2. For example, offset 5 with
		/// end 6 needs bytes 5 and 6, so the call warns with the field name, returns 0 and sets
		/// offset to -1.
		/// </summary>
		private ushort UGB(byte[] data, int end, ref int offset, string fieldName)
		{
			ushort value = 0;
			if (offset + 2 > end)
			{
				ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.InvalidFormatVersion, GFC.B(8664) + fieldName + GFC.B(8745));
				offset = -1;
			}
			else
			{
				value = (ushort)CBB.C(data, offset, ABB.LoHi);
				offset += 2;
			}
			return value;
		}

		/// <summary>
		/// Reads a byte, a second byte and then a ushort, in that order. Each value becomes a leaf
		/// as soon as it is read, and a failed read stops the remaining fields.
		/// </summary>
		private void VGB(SYB state, byte[] data, int length)
		{
			if (!state.E)
			{
				return;
			}
			ImageGear.Core.ImGearMetadataTree imGearMetadataTree = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 1732855399);
			state.I.Children.Add(imGearMetadataTree);
			int offset = 0;
			byte value = NGB(data, length, ref offset, GFC.B(9779));
			if (offset <= 0)
			{
				return;
			}
			ImageGear.Core.ImGearMetadataLeaf item = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789742, value, ImageGear.Formats.ImGearNativeDataTypes.Char, false);
			imGearMetadataTree.Children.Add(item);
			value = NGB(data, length, ref offset, GFC.B(9810));
			if (offset <= 0)
			{
				return;
			}
			// The second byte is stored as a Bool leaf, so any nonzero value counts as true.
			item = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789743, value != 0, ImageGear.Formats.ImGearNativeDataTypes.Bool, false);
			imGearMetadataTree.Children.Add(item);
			ushort delay = UGB(data, length, ref offset, GFC.B(9831));
			if (offset > 0)
			{
				item = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789744, delay, ImageGear.Formats.ImGearNativeDataTypes.UShort, false);
				imGearMetadataTree.Children.Add(item);
			}
		}

		/// <summary>
		/// Needs at least 9 bytes in both the given length and the array. If either is short,
		/// nothing is added, not even an empty tree.
		/// </summary>
		private void WGB(SYB state, byte[] data, int length)
		{
			int iValue = 0;
			if (length < 9 || data.Length < 9)
			{
				return;
			}
			ImageGear.Core.ImGearMetadataTree imGearMetadataTree = null;
			if (state.E)
			{
				imGearMetadataTree = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 1866876531);
				state.I.Children.Add(imGearMetadataTree);
			}
			// Two 4-byte HiLo integers are read at offsets 0 and 4, and the single byte at offset
			// 8 follows. The reads happen even when state.E is false, but the leaves are added
			// only when it is true.
			iValue = CBB.G(data, 0, ABB.HiLo);
			if (state.E)
			{
				imGearMetadataTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789728, iValue, ImageGear.Formats.ImGearNativeDataTypes.Int, false));
			}
			iValue = CBB.G(data, 4, ABB.HiLo);
			if (state.E)
			{
				imGearMetadataTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789729, iValue, ImageGear.Formats.ImGearNativeDataTypes.Int, false));
			}
			if (state.E)
			{
				imGearMetadataTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789730, data[8], ImageGear.Formats.ImGearNativeDataTypes.Char, false));
			}
		}

		/// <summary>
		/// Copies the first length bytes into a new array and adds them as one raw leaf directly
		/// under state.I, with no subtree. The array must hold at least length bytes.
		/// </summary>
		private void XGB(SYB state, byte[] data, int length)
		{
			if (state.E)
			{
				byte[] array = new byte[length];
				Array.Copy(data, array, length);
				ImageGear.Core.ImGearMetadataLeaf item = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1716666723, array, ImageGear.Formats.ImGearNativeDataTypes.MetaData, false);
				state.I.Children.Add(item);
			}
		}

		/// <summary>
		/// Same bounds rule as UGB but for 4 bytes in the caller's byte order. Because it is
		/// static, it does not depend on instance state.
		/// </summary>
		private static uint YGB(byte[] data, int end, ref int offset, string fieldName, ABB byteOrder)
		{
			uint value = 0u;
			if (offset + 4 > end)
			{
				ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.InvalidFormatVersion, GFC.B(8664) + fieldName + GFC.B(8745));
				offset = -1;
			}
			else
			{
				value = CBB.J(data, offset, byteOrder);
				offset += 4;
			}
			return value;
		}

		/// <summary>
		/// Converts all bytes from offset to end into a string and moves offset to end. When
		/// nothing is left it returns an empty string and leaves offset unchanged.
		/// </summary>
		private string ZGB(byte[] data, int end, ref int offset)
		{
			string text = string.Empty;
			if (offset < end)
			{
				text = IBB.E(end - offset, data, offset);
				offset = end;
			}
			return text;
		}

		/// <summary>
		/// Reads a fixed sequence of fields: two ints, two uints, two bytes, two 3-byte arrays, and
		/// a trailing string. Every field is read in LoHi order where byte order applies. Each
		/// field is added before the next is read, so a truncated chunk keeps the leading fields.
		/// </summary>
		private void AHB(SYB state, byte[] data, int length)
		{
			if (!state.E)
			{
				return;
			}
			ImageGear.Core.ImGearMetadataTree imGearMetadataTree = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 1732855412);
			state.I.Children.Add(imGearMetadataTree);
			int offset = 0;
			int position = KGB(data, length, ref offset, GFC.B(9852), ABB.LoHi);
			if (offset <= 0)
			{
				return;
			}
			ImageGear.Core.ImGearMetadataLeaf item = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789748, position, ImageGear.Formats.ImGearNativeDataTypes.Int, false);
			imGearMetadataTree.Children.Add(item);
			position = KGB(data, length, ref offset, GFC.B(9879), ABB.LoHi);
			if (offset <= 0)
			{
				return;
			}
			item = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789749, position, ImageGear.Formats.ImGearNativeDataTypes.Int, false);
			imGearMetadataTree.Children.Add(item);
			uint size = YGB(data, length, ref offset, GFC.B(9904), ABB.LoHi);
			if (offset <= 0)
			{
				return;
			}
			item = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789750, size, ImageGear.Formats.ImGearNativeDataTypes.UInt, false);
			imGearMetadataTree.Children.Add(item);
			size = YGB(data, length, ref offset, GFC.B(9925), ABB.LoHi);
			if (offset <= 0)
			{
				return;
			}
			item = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789751, size, ImageGear.Formats.ImGearNativeDataTypes.UInt, false);
			imGearMetadataTree.Children.Add(item);
			byte cellSize = NGB(data, length, ref offset, GFC.B(9948));
			if (offset <= 0)
			{
				return;
			}
			item = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789752, cellSize, ImageGear.Formats.ImGearNativeDataTypes.Char, false);
			imGearMetadataTree.Children.Add(item);
			cellSize = NGB(data, length, ref offset, GFC.B(9969));
			if (offset <= 0)
			{
				return;
			}
			item = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789753, cellSize, ImageGear.Formats.ImGearNativeDataTypes.Char, false);
			imGearMetadataTree.Children.Add(item);
			byte[] color = UFB(data, length, ref offset, 3, GFC.B(9992));
			if (offset <= 0)
			{
				return;
			}
			item = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789754, color, ImageGear.Formats.ImGearNativeDataTypes.Char, false);
			imGearMetadataTree.Children.Add(item);
			color = UFB(data, length, ref offset, 3, GFC.B(10025));
			if (offset <= 0)
			{
				return;
			}
			item = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789755, color, ImageGear.Formats.ImGearNativeDataTypes.Char, false);
			imGearMetadataTree.Children.Add(item);
			string text = ZGB(data, length, ref offset);
			if (offset <= 0)
			{
				return;
			}
			item = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789756, text, ImageGear.Formats.ImGearNativeDataTypes.Ascii, false);
			imGearMetadataTree.Children.Add(item);
		}

		/// <summary>
		/// Stores an unrecognised chunk as one raw leaf whose tag is the chunk type packed into an
		/// int.
		/// </summary>
		private void BHB(VDB stream, ref SYB state, byte[] chunkType, byte[] data, int length)
		{
			// The four type bytes are packed big-endian. For example, bytes 0x61 0x62 0x63 0x64
			// give the tag 0x61626364.
			int iValue = ((chunkType[0] << 24) | (chunkType[1] << 16) | (chunkType[2] << 8) | chunkType[3]);
			IBB.E(4, chunkType, 0);
			if (state.E)
			{
				state.I.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, iValue, data, ImageGear.Formats.ImGearNativeDataTypes.MetaData, false));
			}
		}

		/// <summary>
		/// Parses a keyword terminated by NUL, then a compression method byte, then zlib text. The
		/// text is inflated straight from the stream, starting at the chunk data position given by
		/// offset.
		/// </summary>
		private void CHB(VDB stream, int offset, ref SYB state, byte[] data, int length)
		{
			byte[] keyword = new byte[80];
			RAB.O(keyword, 0);
			int count = 0;
			int position = 0;
			int end = Math.Min(length, data.Length);
			// The keyword is copied into an 80-byte buffer, stopping at NUL, at the end of the
			// data, or after QM bytes. Reaching the end without a terminator makes the check below
			// reject the chunk.
			while (position < end && data[position] != 0 && count < QM)
			{
				keyword[count++] = data[position++];
			}
			if (position >= end)
			{
				ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.InvalidFormatVersion, GFC.B(10237));
				return;
			}
			int iLength = count;
			position++;
			ImageGear.Core.ImGearMetadataTree imGearMetadataTree = null;
			if (state.E)
			{
				imGearMetadataTree = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 2052348020);
				state.I.Children.Add(imGearMetadataTree);
			}
			if (state.E)
			{
				imGearMetadataTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789704, IBB.E(iLength, keyword, 0), ImageGear.Formats.ImGearNativeDataTypes.Ascii, false));
			}
			if (position >= end)
			{
				ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.InvalidFormatVersion, GFC.B(10695));
				return;
			}
			byte compressionMethod = data[position++];
			if (state.E)
			{
				imGearMetadataTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789705, compressionMethod, ImageGear.Formats.ImGearNativeDataTypes.Char, false));
			}
			byte[] text = null;
			int textLength = 0;
			// The compressed text starts after the keyword, its NUL and the method byte, which is
			// why 2 is added to iLength. The same 2 bytes are subtracted from the remaining
			// length, and empty output adds no text leaf.
			if (KHB(stream, offset + iLength + 2, length - iLength - 2, ref text, ref textLength) != 0 || text == null || text.GetLength(0) == 0)
			{
				return;
			}
			string iString = IBB.E(textLength, text, 0);
			if (state.E)
			{
				imGearMetadataTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789706, iString, ImageGear.Formats.ImGearNativeDataTypes.Ascii, false));
			}
		}

		/// <summary>
		/// Scans from offset for the NUL that ends the keyword, limited by QM and the array length.
		/// It returns the index just past the NUL, or -1 if no NUL is found. The keyword is taken
		/// from index 0, so offset is expected to start at 0.
		/// </summary>
		private int DHB(byte[] data, int offset, ref string keyword, ImageGear.Core.ImGearMetadataTree tree, bool parseXmp)
		{
			keyword = string.Empty;
			for (; offset < QM && offset < data.Length; offset++)
			{
				if (data[offset] == 0)
				{
					break;
				}
			}
			int item;
			if (offset >= data.Length)
			{
				ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.InvalidFormatVersion, GFC.B(10237));
				item = (offset = -1);
			}
			else
			{
				keyword = IBB.E(offset, data, 0);
				// The leaf's last argument is true only when the keyword equals the fixed XMP
				// keyword and XMP parsing is enabled.
				item = tree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789707, keyword, ImageGear.Formats.ImGearNativeDataTypes.Ascii, keyword == GFC.B(10058) && parseXmp));
				if (data[offset++] != 0)
				{
					ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.InvalidFormatVersion, GFC.B(10093));
					offset = -1;
				}
			}
			return offset;
		}

		/// <summary>
		/// Reads the compression flag byte and stores it as a leaf. A value above 1 only logs a
		/// warning; parsing continues, and IHB treats any nonzero flag as compressed.
		/// </summary>
		private int EHB(byte[] data, int offset, ref byte compressionFlag, ImageGear.Core.ImGearMetadataTree tree)
		{
			if (offset >= data.Length)
			{
				ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.InvalidFormatVersion, GFC.B(10695));
				offset = -1;
			}
			else
			{
				compressionFlag = data[offset++];
				// Only 0 and 1 are expected here.
				if (compressionFlag > 1)
				{
					ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.InvalidFormatVersion, GFC.B(10449));
				}
				tree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789708, compressionFlag, ImageGear.Formats.ImGearNativeDataTypes.Char, false));
			}
			return offset;
		}

		/// <summary>
		/// Reads the compression method byte. A nonzero value logs a warning but is still stored,
		/// and parsing goes on.
		/// </summary>
		private int FHB(byte[] data, int offset, ImageGear.Core.ImGearMetadataTree tree)
		{
			if (offset >= data.Length)
			{
				ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.InvalidFormatVersion, GFC.B(11051));
				offset = -1;
			}
			else
			{
				byte bValue = data[offset++];
				if (bValue != 0)
				{
					ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.InvalidFormatVersion, GFC.B(10901));
				}
				tree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789709, bValue, ImageGear.Formats.ImGearNativeDataTypes.Char, false));
			}
			return offset;
		}

		/// <summary>
		/// Reads a NUL-terminated string starting at offset, decodes it with IBB.E and returns the
		/// index past the NUL. It returns -1 when offset is already at the end or no NUL follows.
		/// </summary>
		private int GHB(byte[] data, int offset, ImageGear.Core.ImGearMetadataTree tree)
		{
			if (offset >= data.Length)
			{
				ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.InvalidFormatVersion, GFC.B(11667));
				offset = -1;
				return offset;
			}
			int start = offset;
			for (; offset < data.Length && data[offset] != 0; offset++)
			{
			}
			if (offset >= data.Length)
			{
				ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.InvalidFormatVersion, GFC.B(11459));
				offset = -1;
				return offset;
			}
			string rStr = IBB.E(offset - start, data, start);
			ImageGear.Core.ImGearMetadataLeaf item = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789710, rStr, ImageGear.Formats.ImGearNativeDataTypes.Ascii, false);
			tree.Children.Add(item);
			if (data[offset++] != 0)
			{
				ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.InvalidFormatVersion, GFC.B(11261));
				offset = -1;
			}
			return offset;
		}

		/// <summary>
		/// Works like GHB, but decodes the bytes as UTF-8. It fails the same way when offset is at
		/// the end or no terminator is found.
		/// </summary>
		private int HHB(byte[] data, int offset, ImageGear.Core.ImGearMetadataTree tree)
		{
			if (offset >= data.Length)
			{
				ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.InvalidFormatVersion, GFC.B(12295));
				offset = -1;
				return offset;
			}
			int start = offset;
			for (; offset < data.Length && data[offset] != 0; offset++)
			{
			}
			if (offset >= data.Length)
			{
				ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.InvalidFormatVersion, GFC.B(12075));
				offset = -1;
				return offset;
			}
			string rStr = System.Text.Encoding.UTF8.GetString(data, start, offset - start);
			ImageGear.Core.ImGearMetadataLeaf item = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789711, rStr, ImageGear.Formats.ImGearNativeDataTypes.Ascii, false);
			tree.Children.Add(item);
			if (data[offset++] != 0)
			{
				ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.InvalidFormatVersion, GFC.B(11865));
				offset = -1;
			}
			return offset;
		}

		/// <summary>
		/// Handles the final text field, which takes up every byte after offset. A nonzero flag
		/// inflates those bytes from an in-memory VDB and then reads the result from index 0.
		/// Otherwise it reads the original array in place, so no copy is made. The text becomes
		/// either an XMP subtree renamed and retagged as PNG, or a UTF-8 leaf.
		/// </summary>
		private void IHB(byte[] data, int offset, byte compressionFlag, bool isMetadataXMP, ImageGear.Core.ImGearMetadataTree tree)
		{
			int rCount = 0;
			byte[] rBuffer = null;
			if (offset < data.Length)
			{
				// When decompression fails or returns null, the text field is dropped, but the
				// earlier leaves remain.
				if (compressionFlag > 0)
				{
					VDB uncompressFrom = VDB.YB(data, offset, data.Length - offset, TDB.Read);
					if (KHB(uncompressFrom, 0, data.Length - offset, ref rBuffer, ref rCount) != 0 || rBuffer == null)
					{
						return;
					}
					offset = 0;
				}
				else
				{
					rCount = data.Length - offset;
					rBuffer = data;
				}
			}
			else
			{
				rBuffer = new byte[0];
			}
			if (isMetadataXMP)
			{
				MemoryStream stream = new MemoryStream(rBuffer, offset, rCount, false);
				ImageGear.Core.ImGearMetadataTree item = App.ByteConversion.XmpCodec.ReadMetadata(stream);
				item.Format = ImageGear.Formats.ImGearMetadataFormats.PNG;
				item.Tag = 1883789757;
				item.Name = GFC.B(3047);
				tree.Children.Add(item);
			}
			else
			{
				string rStr = System.Text.Encoding.UTF8.GetString(rBuffer, offset, rCount);
				ImageGear.Core.ImGearMetadataLeaf item2 = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789712, rStr, ImageGear.Formats.ImGearNativeDataTypes.Ascii, false);
				tree.Children.Add(item2);
			}
		}

		/// <summary>
		/// Parses the chunk in this order: keyword, compression flag, compression method, a
		/// NUL-terminated string, a NUL-terminated UTF-8 string, and then the text. Each step takes
		/// the offset returned by the previous one, so reordering the calls would misread the
		/// fields. An empty payload, or disabled metadata collection, only logs a warning.
		/// </summary>
		private void JHB(SYB state, byte[] data)
		{
			if (state.E)
			{
				if (data.Length == 0)
				{
					ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.InvalidFormatVersion, GFC.B(10237));
					return;
				}
				ImageGear.Core.ImGearMetadataTree imGearMetadataTree = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 1767135348, GFC.B(6837));
				state.I.Children.Add(imGearMetadataTree);
				int offset = 0;
				string keyword = string.Empty;
				offset = DHB(data, offset, ref keyword, imGearMetadataTree, state.F);
				if (offset <= 0)
				{
					return;
				}
				byte compressionFlag = 0;
				offset = EHB(data, offset, ref compressionFlag, imGearMetadataTree);
				if (offset <= 0)
				{
					return;
				}
				offset = FHB(data, offset, imGearMetadataTree);
				if (offset <= 0)
				{
					return;
				}
				offset = GHB(data, offset, imGearMetadataTree);
				if (offset <= 0)
				{
					return;
				}
				offset = HHB(data, offset, imGearMetadataTree);
				if (offset <= 0)
				{
					return;
				}
				bool isMetadataXMP = keyword == GFC.B(10058) && state.F;
				IHB(data, offset, compressionFlag, isMetadataXMP, imGearMetadataTree);
			}
			else
			{
				ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.InvalidFormatVersion, GFC.B(12503));
			}
		}

		/// <summary>
		/// Inflates the zlib stream at offset and returns the number of errors, with 0 meaning
		/// success. Output and outputLength are filled only on success and stay null and 0
		/// otherwise. The stream's position and byte order are saved first and restored at the end,
		/// so the caller can keep reading.
		/// </summary>
		private int KHB(VDB stream, int offset, int length, ref byte[] output, ref int outputLength)
		{
			int result = 0;
			bool invalid = false;
			int headerBytes = 0;
			byte[] buffer = null;
			int written = 0;
			output = null;
			outputLength = 0;
			// The position is saved before the seek so that the restore at the end puts the reader
			// back where it was.
			long iFileOffset = stream.GB;
			stream.OB(offset, RDB.Begin);
			ABB eByteOrder = stream.BC;
			byte cmf = stream.LB();
			byte flags = stream.LB();
			headerBytes += 2;
			// The preset-dictionary bit is not supported.
			if ((flags & 0x20) != 0)
			{
				invalid = true;
			}
			// The zlib header rule requires CMF*256+FLG to be divisible by 31. For example, 0x78
			// 0x9C gives 30876, which is 31*996.
			if (headerBytes != 2 || (cmf * 256 + flags) % 31 != 0)
			{
				invalid = true;
			}
			if ((cmf & 0xF) != 8)
			{
				invalid = true;
			}
			// The window size comes from the upper nibble of CMF. For example, 0x78 gives 7+8,
			// which is 15 bits.
			SVB.FVB iWindowBits = (SVB.FVB)((cmf >> 4) + 8);
			SVB.RVB inflater = new SVB.RVB();
			inflater.EC();
			// The inflater's input is limited to the chunk length minus the two header bytes that
			// were already consumed.
			inflater.OB = length - 2;
			if (!invalid)
			{
				result += SVB.Z(ref inflater, stream, SVB.EVB.B, 0, iWindowBits, 16384, 0);
			}
			long rCount = 0L;
			if (result == 0 && !invalid)
			{
				result += SVB.KB(ref inflater, 32768L, ref rCount);
				// Output is gathered in rounds. Each round grows the buffer by rCount plus 2 spare
				// bytes, zero-fills the new part, writes rCount bytes at the current end, and asks
				// for the next count. The loop ends when the count is zero or an error occurs.
				while (result == 0 && rCount != 0)
				{
					if (buffer == null)
					{
						buffer = new byte[rCount + 2];
					}
					else
					{
						buffer = (byte[])RAB.K(buffer, written + (int)rCount + 2);
					}
					if (buffer == null)
					{
						result++;
					}
					else
					{
						RAB.O(buffer, written, (int)rCount + 2, 0);
						result += SVB.LB(ref inflater, buffer, written, rCount);
						written += (int)rCount;
					}
					result += SVB.KB(ref inflater, 32768L, ref rCount);
				}
			}
			if (result == 0 && !invalid)
			{
				output = buffer;
				outputLength = written;
			}
			// The inflater is released and the stream is restored even on failure, so an invalid
			// header does not leave the stream moved.
			SVB.AB(ref inflater);
			stream.OB(iFileOffset, RDB.Begin);
			stream.BC = eByteOrder;
			return result;
		}

		/// <summary>
		/// Decodes the image rows only when state.SI.C holds a nonzero start position. It seeks
		/// there first, because LHB reads the compressed rows from the current stream position.
		/// </summary>
		public override void TP(ImageGear.Core.ImGearRasterPage page, VDB stream, IY info)
		{
			AZB state = (AZB)info;
			ImageGear.Core.ImGearDIB dib = page.DIB;
			if (state.SI.C != 0)
			{
				stream.OB(state.SI.C, RDB.Begin);
				LHB(stream, ref state.SI.A, ref state.SI, ref dib);
			}
		}

		/// <summary>
		/// Inflates the rows one at a time, undoes the per-row filter with RHB, and writes the
		/// pixels into dib through MHB, placing colour and alpha in separate rows. The inflater
		/// stays open across all rows and passes, and is released at the end. It always returns 0;
		/// a premature end in a non-interlaced image logs a warning and stops early.
		/// </summary>
		private int LHB(VDB stream, ref QYB header, ref SYB state, ref ImageGear.Core.ImGearDIB dib)
		{
			WYB[] passes = new WYB[8];
			// These tables follow the seven-pass interlace layout, indexed by pass number 1 to 7;
			// entry 0 is unused. The row start and row step are half the usual values, because
			// only even image rows are buffered; pass 7 supplies the odd rows directly.
			byte[] passFirstRow = new byte[8] { 15, 0, 0, 2, 0, 1, 0, 1 };
			byte[] passFirstColumn = new byte[8] { 15, 0, 4, 0, 2, 0, 1, 0 };
			byte[] passRowStep = new byte[8] { 15, 4, 4, 4, 2, 2, 1, 1 };
			byte[] passColumnStep = new byte[8] { 15, 8, 8, 4, 4, 2, 2, 1 };
			short column = 0;
			short bufferRow = 0;
			short pass = 0;
			short index = 0;
			short imageRow = 0;
			Array[] evenRows = null;
			Array[] evenAlphaRows = null;
			int errors = 0;
			int rowLength = NIB(ref header);
			int clearLength = rowLength;
			byte[] currentRow = new byte[rowLength];
			byte[] previousRow = new byte[rowLength];
			RAB.O(previousRow, 0, rowLength, 0);
			bool hasAlpha;
			int alphaLength;
			byte[] alphaRow;
			// A separate alpha row is used only for luminance or RGB images when state.H is set.
			// Its size comes from the depth of the last channel.
			if ((dib.ColorSpace.Value == ImageGear.Core.ImGearColorSpaces.Luminance || dib.ColorSpace.Value == ImageGear.Core.ImGearColorSpaces.RGB) && state.H)
			{
				alphaLength = XHB(dib.Width, dib.ChannelDepths[dib.ChannelCount - 1]);
				alphaRow = new byte[alphaLength];
				hasAlpha = true;
			}
			else
			{
				alphaLength = 0;
				alphaRow = null;
				hasAlpha = false;
			}
			// When alpha is split off, the colour row leaves out the alpha bits. For example,
			// 8-bit RGBA that is 10 pixels wide gives an output row of 30 bytes, assuming XHB
			// converts width and bits into bytes.
			int outputLength = XHB(dib.Width, dib.BitDepth);
			if (alphaLength != 0)
			{
				outputLength = XHB(dib.Width, dib.BitDepth - dib.ChannelDepths[dib.ChannelCount - 1]);
			}
			byte[] outputRow = new byte[outputLength];
			int rowsLeft = (short)dib.Height;
			SVB.RVB inflater = new SVB.RVB();
			inflater.EC();
			inflater.A = SVB.EVB.C;
			// The interlaced path works in two steps. Passes 1 to 6 scatter their pixels into
			// buffered even rows. Pass 7 carries every odd image row, so each of its rows emits
			// the next finished even row and then itself.
			if (header.G == 1)
			{
				// Four buffer rows are allocated per eight image rows, rounded up. For example, a
				// height of 10 gives (17/8)*4 = 8 buffers, which is enough for the 5 even rows.
				int bufferRows = (rowsLeft + 7) / 8 * 4;
				evenRows = new Array[bufferRows];
				for (index = 0; index < bufferRows; index++)
				{
					evenRows[index] = new byte[outputLength];
					RAB.O((byte[])evenRows[index], 255);
				}
				evenAlphaRows = new Array[bufferRows];
				for (index = 0; index < bufferRows; index++)
				{
					if (hasAlpha)
					{
						evenAlphaRows[index] = new byte[alphaLength];
						RAB.O((byte[])evenAlphaRows[index], 255);
					}
					else
					{
						evenAlphaRows[index] = null;
					}
				}
				KIB(ref passes, ref header);
				for (pass = 1; pass <= 7; pass++)
				{
					if (passes[pass].C == 0)
					{
						continue;
					}
					// Each pass starts with a zeroed previous row, because filtering treats the
					// row above a pass's first row as zeros. The whole original length is cleared,
					// which covers the shorter rows of each pass.
					for (int i = 0; i < clearLength; i++)
					{
						previousRow[i] = 0;
					}
					rowLength = passes[pass].A;
					rowsLeft = passes[pass].B;
					bufferRow = passFirstRow[pass];
					index = 0;
					imageRow = 0;
					for (; rowsLeft > 0; rowsLeft--)
					{
						errors += PHB(stream, ref inflater, ref currentRow, rowLength);
						// Bytes per pixel are worked out from the row length minus its filter
						// byte, divided by the pixel count, with a minimum of 1. For example, 10
						// RGB pixels at 8 bits give (31-1)/10 = 3. A 1-bit row of 10 pixels gives
						// 2/10 = 0, which is raised to 1.
						byte bytesPerPixel = (byte)((rowLength - 1) / passes[pass].C);
						if (bytesPerPixel == 0)
						{
							bytesPerPixel = 1;
						}
						RHB(currentRow, previousRow, outputRow, alphaRow, rowLength, bytesPerPixel, ref state, ref state.A, hasAlpha);
						// For two channels or fewer, each sample is moved with LIB and MIB at the
						// channel depth. For more channels, whole 3-channel pixels are copied byte
						// by byte; 16-bit RGB, for example, moves 6 bytes per column.
						if (pass < 7)
						{
							column = passFirstColumn[pass];
							for (index = 0; index < passes[pass].C; index++)
							{
								if (dib.ChannelCount <= 2)
								{
									short sample = LIB(outputRow, (byte)dib.ChannelDepths[0], index);
									MIB((byte[])evenRows[bufferRow], (byte)dib.ChannelDepths[0], column, sample);
								}
								else
								{
									int pixelBytes = dib.ChannelDepths[0] * 3 / 8;
									int channelBytes = dib.ChannelDepths[0] / 8;
									for (int j = 0; j < pixelBytes; j++)
									{
										((byte[])evenRows[bufferRow])[column * channelBytes * 3 + j] = outputRow[index * channelBytes * 3 + j];
									}
								}
								if (hasAlpha)
								{
									if (dib.ChannelDepths[0] <= 8)
									{
										((byte[])evenAlphaRows[bufferRow])[column] = alphaRow[index];
									}
									else
									{
										((byte[])evenAlphaRows[bufferRow])[column * 2] = alphaRow[index * 2];
										((byte[])evenAlphaRows[bufferRow])[column * 2 + 1] = alphaRow[index * 2 + 1];
									}
								}
								column += passColumnStep[pass];
							}
							bufferRow += passRowStep[pass];
						}
						else
						{
							// Each row of pass 7 is an odd image row. The buffered even row above
							// it is written first, and then the decoded row, with both checks
							// keeping the output within header.B rows.
							if (imageRow < (short)header.B)
							{
								MHB(dib, imageRow, (byte[])evenRows[index], (byte[])evenAlphaRows[index]);
								index++;
								imageRow++;
							}
							if (imageRow < (short)header.B)
							{
								MHB(dib, imageRow, outputRow, alphaRow);
								imageRow++;
							}
						}
						byte[] swap = currentRow;
						currentRow = previousRow;
						previousRow = swap;
					}
				}
				// When the image has an odd number of rows, pass 7 ends one row short and the last
				// even row is still in the buffer. For example, with 5 rows, pass 7 emits rows 0
				// to 3 and row 4 is written here.
				if (pass >= 7 && imageRow == header.B - 1)
				{
					MHB(dib, imageRow, (byte[])evenRows[index], (byte[])evenAlphaRows[index]);
				}
				for (index = 0; index < (short)bufferRows; index++)
				{
					evenRows[index] = null;
				}
			}
			else
			{
				// Non-interlaced images are decoded row by row, and the first failed read ends
				// decoding with a warning.
				for (int row = 0; row < header.B && errors == 0; row++)
				{
					errors += PHB(stream, ref inflater, ref currentRow, rowLength);
					if (errors != 0)
					{
						ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.SourcePremature, GFC.B(12633));
						return 0;
					}
					byte bytesPerPixel = (byte)((rowLength - 1) / header.A);
					if (bytesPerPixel == 0)
					{
						bytesPerPixel = 1;
					}
					RHB(currentRow, previousRow, outputRow, alphaRow, rowLength, bytesPerPixel, ref state, ref state.A, hasAlpha);
					// After the swap, the row just unfiltered becomes the previous row for the
					// next one, and PHB refills the other buffer.
					byte[] swap = currentRow;
					currentRow = previousRow;
					previousRow = swap;
					MHB(dib, row, outputRow, alphaRow);
				}
			}
			if (inflater.QB != null)
			{
				QHB(inflater.QB);
			}
			SVB.AB(ref inflater);
			// The stream's byte order is reset to HiLo after decoding.
			stream.BC = ABB.HiLo;
			return 0;
		}
	}
}
