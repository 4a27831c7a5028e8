/*
 * Turns the payloads of PNG ancillary chunks into metadata nodes tagged with the PNG format. Each
 * Process method takes the chunk bytes and the count of valid bytes, which may be smaller than the
 * array. Every handler except ProcesssPLT appends to context.I.Children only when context.E is
 * true, and ProcessbKGD also writes the background values into context.G. Length shortfalls go
 * through ImGearWarning.D with one warning code, and the chunk is then skipped or only partly
 * read. The small readers advance a ref offset past what they consume and, on a short read, either
 * set it to -1 or leave it unchanged, so callers test offset > 0 before reading on.
 */
using System;

using ImageGear.Formats;
using ImageGear.Core;

namespace A
{
	internal partial class GZB : LY
	{
		#region Constants
		/// <summary>
		/// Every tree and leaf built in this file is tagged with this format.
		/// </summary>
		private const ImGearMetadataFormats PngMetadataFormat = ImGearMetadataFormats.PNG;
		/// <summary>
		/// Every warning raised here uses this one code, whether for short data, a missing
		/// terminator or a bad value.
		/// </summary>
		private const ImGearErrorCodes FormatWarningCode = ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT;

		private const ImGearNativeDataTypes Int8DataType   = ImGearNativeDataTypes.INT8;
		private const ImGearNativeDataTypes UInt8DataType  = ImGearNativeDataTypes.UINT8;
		private const ImGearNativeDataTypes UInt16DataType = ImGearNativeDataTypes.UINT16;
		private const ImGearNativeDataTypes Int32DataType  = ImGearNativeDataTypes.INT32;
		private const ImGearNativeDataTypes UInt32DataType = ImGearNativeDataTypes.UINT32;
		private const ImGearNativeDataTypes StringDataType = ImGearNativeDataTypes.STRING;
		private const ImGearNativeDataTypes DoubleDataType = ImGearNativeDataTypes.DOUBLE;
		/// <summary>
		/// Type given to leaves that hold arrays: the tRNS sample array, the tRNS alpha bytes and
		/// the iCCP profile bytes.
		/// </summary>
		private const ImGearNativeDataTypes RawArrayDataType = (ImGearNativeDataTypes)UM;

		/// <summary>
		/// Byte order passed to every multi-byte read in this file, so all 16- and 32-bit fields
		/// are decoded the same way.
		/// </summary>
		private const DBB PngByteOrder = (DBB)1;
		private const WDB ProfileStreamMode = (WDB)1;
		#endregion

		#region chunk : tRNS
		/* //
		+++ Function: ProcesstRNS
		+++ Desc    : Processes the tRNS chunk.
		+++ Return  : void
		+++ Remarks : Holds a single gray sample, three RGB samples, or the
		 *    raw alpha values of an indexed image.
		// */
		private void ProcesstRNS(VYB context, byte[] data, int dataLength)
		{
			byte[] realData;
			// When the buffer is larger than the chunk, only the first dataLength bytes are kept,
			// so the default case stores exactly the chunk's bytes; for example, a 12-byte buffer
			// holding a 5-byte chunk yields a 5-byte array.
			if (data.Length > dataLength)
			{
				realData = new byte[dataLength];
				Array.Copy(data, 0, realData, 0, dataLength);
			}
			else
			{
				realData = data;
			}

			short[] samples = new short[3];
			switch (context.A.D)
			{
				// For BZB.A a single 16-bit value is read from the first two bytes; a chunk
				// shorter than two bytes only raises the warning from HasChunkBytes.
				case BZB.A:
					if (!HasChunkBytes(dataLength, 2, "tRNS"))
					{
						break;
					}
					short gray = FBB.C(realData, 0, PngByteOrder);
					if (context.E)
					{
						context.I.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1951551059, gray, UInt16DataType, true));
					}
					break;

				// For BZB.B three consecutive 16-bit values need six bytes, and they are stored as
				// one array leaf rather than as three leaves.
				case BZB.B:
					if (!HasChunkBytes(dataLength, 6, "tRNS"))
					{
						break;
					}
					samples = UAB.C(3, realData, 0, PngByteOrder);
					if (context.E)
					{
						context.I.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1951551059, samples, RawArrayDataType, true));
					}
					break;

				// Any other value of context.A.D stores the trimmed bytes unchanged, so a chunk
				// with a dataLength of 0 yields an empty array.
				default:
					if (context.E)
					{
						context.I.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1951551059, realData, RawArrayDataType, true));
					}
					break;
			}
		}
		#endregion

		#region chunk : gAMA
		/// <summary>
		/// Reads the first four bytes of the chunk as one 32-bit value and stores it as an unsigned
		/// leaf; a chunk under four bytes only raises a warning.
		/// </summary>
		private void ProcessgAMA(YDB stream, ref VYB context, byte[] data, int dataLength)
		{
			int gamma = 0;
			if (!HasChunkBytes(dataLength, 4, "gAMA"))
			{
				return;
			}
			gamma = FBB.G(data, 0, PngByteOrder);
			if (context.E)
			{
				context.I.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1732332865, gamma, UInt32DataType, false));
			}
		}
		#endregion

		#region chunk : cHRM
		/* //
		+++ Function: ReadcHRMPoint
		+++ Desc    : Reads one x/y chromaticity pair and advances the offset.
		+++ Return  : void
		// */
		private void ReadcHRMPoint(ref byte[] data, ref int offset, ImGearMetadataTree pointTree)
		{
			DBB byteOrder = PngByteOrder;
			int value = FBB.G(data, offset, byteOrder);
			pointTree.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1883789700, value, UInt32DataType, false));
			// offset is shared with the caller through ref, so four successive points are read
			// from 0, 8, 16 and 24.
			offset = offset + 4;
			value = FBB.G(data, offset, byteOrder);
			pointTree.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1883789701, value, UInt32DataType, false));
			offset = offset + 4;
		}

		/* //
		+++ Function: ProcesscHRM
		+++ Desc    : Processes the cHRM chunk.
		+++ Return  : void
		+++ Remarks : White point followed by the red, green and blue points.
		// */
		private void ProcesscHRM(VYB context, byte[] data, int dataLength)
		{
			ImGearMetadataTree chromaticityTree = null;
			if (data != null)
			{
				// The tree is created whenever data is non-null, so it is appended when context.E
				// is true even if no point was read.
				chromaticityTree = new ImGearMetadataTree(PngMetadataFormat, 1665684045);
				ImGearMetadataTree pointTree = null;
				int offset = 0;
				// Points are read in order, each only when its guard passes; a failed guard leaves
				// offset unchanged, so every later guard fails too.
				if (offset + 8 < data.Length)
				{
					pointTree = new ImGearMetadataTree(PngMetadataFormat, 1883789696);
					ReadcHRMPoint(ref data, ref offset, pointTree);
					chromaticityTree.Children.Add(pointTree);
				}
				if (offset + 8 < data.Length)
				{
					pointTree = new ImGearMetadataTree(PngMetadataFormat, 1883789697);
					ReadcHRMPoint(ref data, ref offset, pointTree);
					chromaticityTree.Children.Add(pointTree);
				}
				if (offset + 8 < data.Length)
				{
					pointTree = new ImGearMetadataTree(PngMetadataFormat, 1883789698);
					ReadcHRMPoint(ref data, ref offset, pointTree);
					chromaticityTree.Children.Add(pointTree);
				}
				if (offset + 8 < data.Length)
				{
					pointTree = new ImGearMetadataTree(PngMetadataFormat, 1883789699);
					ReadcHRMPoint(ref data, ref offset, pointTree);
					chromaticityTree.Children.Add(pointTree);
				}
				if (context.E)
				{
					context.I.Children.Add(chromaticityTree);
				}
			}
		}
		#endregion

		#region chunk : sRGB
		/// <summary>
		/// Stores the first byte of the chunk as a single leaf; an empty chunk only raises a
		/// warning.
		/// </summary>
		private void ProcesssRGB(VYB context, byte[] data, int dataLength)
		{
			if (!HasChunkBytes(dataLength, 1, "sRGB"))
			{
				return;
			}
			if (context.E)
			{
				context.I.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1934772034, data[0], Int8DataType, false));
			}
		}
		#endregion

		#region chunk : iCCP
		/* //
		+++ Function: ProcessiCCP
		+++ Desc    : Processes the iCCP chunk.
		+++ Return  : void
		+++ Remarks : Stores the profile name and the decompressed profile.
		// */
		private void ProcessiCCP(YDB stream, int position, ref VYB context, byte[] data, int dataLength)
		{
			ImGearMetadataTree iccpTree = null;
			if (dataLength > 0)
			{
				int nameLength = 0;
				// Scans for the zero byte that ends the profile name; nameLength stops at
				// dataLength if there is none.
				while (nameLength < dataLength && data[nameLength] != 0)
				{
					nameLength++;
				}
				// The terminator and at least one more byte must follow the name: with a 3-byte
				// name, dataLength must be at least 5, otherwise a warning is raised and no tree
				// is built.
				if (nameLength + 2 > dataLength)
				{
					ImGearWarning.D(FormatWarningCode, JFC.B(8302));
					return;
				}

				iccpTree = new ImGearMetadataTree(PngMetadataFormat, 1766015824);
				string profileName = LBB.E(nameLength, data, 0);
				iccpTree.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1883789694, profileName, StringDataType, false));

				byte[] profile = null;
				int profileLength = 0;
				//  Skip the name terminator and the compression method byte.
				YDB compressedStream = YDB.YB(data, nameLength + 2, dataLength - nameLength - 2, ProfileStreamMode);
				// KHB reads from a sub-stream that starts at nameLength + 2 and spans the rest of
				// the chunk, filling profile and profileLength through ref; for a 3-byte name in a
				// 100-byte chunk this is offset 5 and length 95.
				KHB(compressedStream, 0, dataLength - nameLength - 2, ref profile, ref profileLength);
				// If KHB leaves profile null, the tree keeps only the name leaf.
				if (profile != null)
				{
					profile = (byte[])UAB.K(profile, profile.Length - 2);
					iccpTree.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1883789695, profile, RawArrayDataType, false));
				}
			}

			if (context.E)
			{
				context.I.Children.Add(iccpTree);
			}
		}
		#endregion

		#region chunk : bKGD
		/* //
		+++ Function: ProcessbKGD
		+++ Desc    : Processes the bKGD chunk.
		+++ Return  : void
		+++ Remarks : Can be stored as a gray level, an RGB triple of red,
		 *    green, blue, or a palette index.
		// */
		private void ProcessbKGD(VYB context, byte[] data, int dataLength)
		{
			// The value of context.A.D picks one of three layouts. Each layout writes context.G
			// whether or not context.E is true, and a chunk that is too short skips both writes.
			BZB colorType = context.A.D;
			switch (colorType)
			{
				case BZB.A:
				case BZB.D:
					if (!HasChunkBytes(dataLength, 2, "bKGD"))
					{
						break;
					}
					// The 16-bit read yields a short, and casting it to ushort keeps its bits, so
					// -1 becomes 65535.
					ushort grayValue = (ushort)FBB.C(data, 0, PngByteOrder);
					context.G.A = grayValue;
					if (context.E)
					{
						context.I.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1649100612, grayValue, UInt16DataType, false));
					}
					break;

				case BZB.B:
				case BZB.E:
					if (!HasChunkBytes(dataLength, 6, "bKGD"))
					{
						break;
					}
					// The three values go into context.G.A, B and C as read. The metadata copy is
					// converted to ushort, so, as in the gray case, negative shorts become values
					// above 32767.
					short[] rgb = UAB.C(3, data, 0, PngByteOrder);
					context.G.A = rgb[0];
					context.G.B = rgb[1];
					context.G.C = rgb[2];
					if (context.E)
					{
						ushort[] rgbValue = new ushort[rgb.Length];
						rgbValue[0] = (ushort)rgb[0];
						rgbValue[1] = (ushort)rgb[1];
						rgbValue[2] = (ushort)rgb[2];
						context.I.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1649100612, rgbValue, UInt16DataType, false));
					}
					break;

				// Other values of context.A.D read one byte into context.G.D and store it as an
				// 8-bit leaf.
				default:
					if (!HasChunkBytes(dataLength, 1, "bKGD"))
					{
						break;
					}
					context.G.D = data[0];
					if (context.E)
					{
						context.I.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1649100612, data[0], UInt8DataType, false));
					}
					break;
			}
		}
		#endregion

		#region chunk : sBIT
		/// <summary>
		/// Returns true when at least count bytes are available; otherwise it raises a warning
		/// naming the chunk and returns false, so the caller skips its reads.
		/// </summary>
		private bool HasChunkBytes(int dataLength, int count, string chunkName)
		{
			if (dataLength >= count)
			{
				return true;
			}
			ImGearWarning.D(FormatWarningCode, JFC.B(7123) + chunkName + JFC.B(7180));
			return false;
		}

		/// <summary>
		/// Copies count bytes starting at offset and advances offset; on a short read it warns and
		/// returns a zero-filled array with offset unchanged, so a caller that started at 0 still
		/// sees 0.
		/// </summary>
		private byte[] ReadChunkBytes(byte[] data, int dataLength, ref int offset, int count, string chunkName)
		{
			byte[] bytes = new byte[count];

			if ((offset + count) <= dataLength)
			{
				Array.Copy(data, offset, bytes, 0, count);
				offset += count;
			}
			else
			{
				ImGearWarning.D(FormatWarningCode, JFC.B(7123) + chunkName + JFC.B(7180));
			}

			return bytes;
		}

		/* //
		+++ Function: ProcesssBIT
		+++ Desc    : Processes the sBIT chunk.
		+++ Return  : void
		+++ Remarks : The number of significant bit values depends on the
		 *    color type.
		// */
		private void ProcesssBIT(VYB context, byte[] data, int dataLength)
		{
			if (!context.E)
			{
				return;
			}

			int offset = 0;
			byte[] bits;
			// The value of context.A.D sets how many one-byte values are read: 1, 3 (for two
			// cases), 2 or 4; any other value reads nothing.
			switch (context.A.D)
			{
				case BZB.A:
					// ReadChunkByte sets offset to -1 on a short read, so offset > 0 marks a
					// successful read.
					byte grayBits = ReadChunkByte(data, dataLength, ref offset, JFC.B(7211));
					if (offset > 0)
					{
						context.I.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1933723988, grayBits, UInt8DataType, true));
					}
					break;

				case BZB.B:
				case BZB.C:
					// On a short read ReadChunkBytes leaves offset at 0, which fails the offset >
					// 0 test and skips the leaf.
					bits = ReadChunkBytes(data, dataLength, ref offset, 3, JFC.B(7211));
					if (offset > 0 && bits != null)
					{
						context.I.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1933723988, bits, UInt8DataType, true));
					}
					break;

				case BZB.D:
					bits = ReadChunkBytes(data, dataLength, ref offset, 2, JFC.B(7211));
					if (offset > 0 && bits != null)
					{
						context.I.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1933723988, bits, UInt8DataType, true));
					}
					break;

				case BZB.E:
					bits = ReadChunkBytes(data, dataLength, ref offset, 4, JFC.B(7211));
					if (offset > 0 && bits != null)
					{
						context.I.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1933723988, bits, UInt8DataType, true));
					}
					break;

				default:
					break;
			}
		}
		#endregion

		#region Character classification
		/// <summary>
		/// Bytes 0 to 31, 127 and 128 to 160 are rejected; every other byte passes.
		/// </summary>
		private bool IsPrintableCharacter(byte c)
		{
			return (((32 <= c) && (c <= 126)) || ((161 <= c) && (c <= 255)));
			//These two ranges are the printable characters in the ISO-8859-1 character set.
		}

		/// <summary>
		/// Checks length bytes from start and stops at the first failure; a length of 0 returns
		/// true.
		/// </summary>
		private bool IsPrintableCharString(byte[] s, int start, int length)
		{
			bool allPrintable =true;
			for(int i =0; i < length; i++)
			{
				if (!this.IsPrintableCharacter(s[start++]))
				{
					allPrintable =false;
					break;
				}
			}

			return allPrintable;
		}
		#endregion

		#region chunk : sPLT
		/* Reading the palette name */
		private int ReadsPLTName(byte[] data, int bytesRemaining, int offset, ImGearMetadataTree paletteNode)
		{
			// The terminator is searched for only within the first QM bytes, or fewer if the chunk
			// is shorter; the loop stops on the terminator or at fileScan.
			int fileScan =Math.Min(QM, bytesRemaining);
			for (; offset < fileScan; offset++)
			{
				if (data[offset] == 0)
				{
					break;
				}
			}

			// Finding a terminator before fileScan means a name was read; a name with unprintable
			// bytes is still kept, after a warning.
			if (offset < fileScan)
			{
				if (!this.IsPrintableCharString(data, 0, offset))
				{
					ImGearWarning.D(FormatWarningCode, JFC.B(7244));
				}

				string paletteName = LBB.E(offset, data, 0);
				ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(PngMetadataFormat, 1883789713, paletteName, StringDataType, false);
				paletteNode.Children.Add(leaf);

				// Steps past the terminator, so an empty name returns 1 and a 4-byte name returns
				// 5; the caller treats any value above 0 as success.
				offset++;
			}
			else
			{
				ImGearWarning.D(FormatWarningCode, JFC.B(7353));
				// -1 makes ProcesssPLT stop before reading the sample depth or the entries.
				offset = -1;
			}

			return offset;
		}

		/* Reading the sample depth that follows the palette name */
		private int ReadsPLTSampleDepth(byte[] data, int bytesRemaining, int offset, ImGearMetadataTree paletteNode, ref bool eightBitEntries)
		{
			// On a short chunk a warning is raised and offset comes back unchanged, so the
			// caller's offset > 0 test still passes and ReadsPLTEntries then finds zero entries.
			if (offset < bytesRemaining)
			{
				byte sampleDepth = data[offset++];

				// eightBitEntries is set to true when the samples are 8-bit, and set to false
				//  when they are 16-bit.  This decides the size of each palette entry.
				eightBitEntries = (sampleDepth <= 8);
				// Depths other than 8 or 16 still choose an entry size through the <= 8 test,
				// after a warning: a depth of 4 gives 8-bit entries and 12 gives 16-bit entries.
				if (eightBitEntries)
				{
					if (sampleDepth != 8)
					{
						ImGearWarning.D(FormatWarningCode, JFC.B(7571));
					}
				}
				else
				{
					if (sampleDepth != 16)
					{
						ImGearWarning.D(FormatWarningCode, JFC.B(7571));
					}
				}

				ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(PngMetadataFormat, 1883789714, sampleDepth, UInt8DataType, false);
				paletteNode.Children.Add(leaf);
			}
			else
			{
				ImGearWarning.D(FormatWarningCode, JFC.B(7765));
			}

			return offset;
		}

		/// <summary>
		/// Stores data[offset] as a leaf under entryNode and returns the next offset; the entry
		/// count from ReadsPLTEntries keeps these reads within dataLength.
		/// </summary>
		private int ReadByteEntry(byte[] data, int offset, ImGearMetadataTree entryNode, int tagId)
		{
			ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(PngMetadataFormat, tagId, data[offset], UInt8DataType, false);
			entryNode.Children.Add(leaf);
			return offset + 1;
		}

		/// <summary>
		/// Works like ReadByteEntry for one 16-bit value, so the offset advances by two.
		/// </summary>
		private int ReadUInt16Entry(byte[] data, int offset, ImGearMetadataTree entryNode, int tagId)
		{
			ushort value = (ushort)FBB.C(data, offset, PngByteOrder);
			ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(PngMetadataFormat, tagId, value, UInt16DataType, false);
			entryNode.Children.Add(leaf);
			return offset + 2;
		}

		/* Palette entry with 8-bit samples and a 16-bit frequency */
		private int ReadsPLTEntry8(byte[] data, int offset, ImGearMetadataTree paletteNode)
		{
			// Each entry is its own subtree, added to paletteNode before its leaves are filled:
			// four one-byte samples, then the two-byte frequency, six bytes in all.
			ImGearMetadataTree entryNode = new ImGearMetadataTree(PngMetadataFormat, 1883789716);
			paletteNode.Children.Add(entryNode);
			offset = ReadByteEntry(data, offset, entryNode, 1883789717);
			offset = ReadByteEntry(data, offset, entryNode, 1883789718);
			offset = ReadByteEntry(data, offset, entryNode, 1883789719);
			offset = ReadByteEntry(data, offset, entryNode, 1883789720);
			offset = ReadUInt16Entry(data, offset, entryNode, 1883789721);
			return offset;
		}

		/* Palette entry with 16-bit samples and a 16-bit frequency */
		private int ReadsPLTEntry16(byte[] data, int offset, ImGearMetadataTree paletteNode)
		{
			// Five 16-bit fields make a ten-byte entry, which matches entrySize in
			// ReadsPLTEntries.
			ImGearMetadataTree entryNode = new ImGearMetadataTree(PngMetadataFormat, 1883789716);
			paletteNode.Children.Add(entryNode);
			offset = ReadUInt16Entry(data, offset, entryNode, 1883789717);
			offset = ReadUInt16Entry(data, offset, entryNode, 1883789718);
			offset = ReadUInt16Entry(data, offset, entryNode, 1883789719);
			offset = ReadUInt16Entry(data, offset, entryNode, 1883789720);
			offset = ReadUInt16Entry(data, offset, entryNode, 1883789721);
			return offset;
		}

		private void ReadsPLTEntries(byte[] data, int bytesRemaining, int offset, ImGearMetadataTree paletteNode, bool eightBitEntries)
		{
			// Only whole entries are read: with 8-bit entries, offset 10 and bytesRemaining 30,
			// entryCount is 20 / 6 = 3 and leftover is 2, which raises the warning after the three
			// entries are stored.
			int entrySize = eightBitEntries ? 6 : 10;
			int entryCount = (bytesRemaining - offset) / entrySize;
			int leftover = (bytesRemaining - offset) % entrySize;
			// The count leaf is added to paletteNode before the entry subtrees.
			ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(PngMetadataFormat, 1883789715, entryCount, UInt32DataType, true);
			paletteNode.Children.Add(leaf);
			if (eightBitEntries)
			{
				for (int i = 0; i < entryCount; i++)
				{
					offset = ReadsPLTEntry8(data, offset, paletteNode);
				}
			}
			else
			{
				for (int i = 0; i < entryCount; i++)
				{
					offset = ReadsPLTEntry16(data, offset, paletteNode);
				}
			}
			if (leftover != 0)
			{
				ImGearWarning.D(FormatWarningCode, JFC.B(7917));
			}
		}

		/* //
		+++ Function: ProcesssPLT
		+++ Desc    : Processes the sPLT chunk (suggested palette).
		+++ Return  : void
		// */
		private void ProcesssPLT(VYB context, byte[] data, int dataLength)
		{
			int offset = 0;
			ImGearMetadataTree paletteNode = new ImGearMetadataTree(PngMetadataFormat, 1934642260);
			// The palette node is attached before any field is read and without testing context.E,
			// so a chunk that fails early still leaves a partly filled node.
			context.I.Children.Add(paletteNode);
			offset = ReadsPLTName(data, dataLength, offset, paletteNode);
			// Each step returns the next offset, and reading stops at the first step that returns
			// 0 or less.
			if (offset > 0)
			{
				bool eightBitEntries = false;
				offset = ReadsPLTSampleDepth(data, dataLength, offset, paletteNode, ref eightBitEntries);
				if (offset > 0)
				{
					ReadsPLTEntries(data, dataLength, offset, paletteNode, eightBitEntries);
				}
			}
		}
		#endregion

		#region chunk : hIST
		/* //
		+++ Function: ProcesshIST
		+++ Desc    : Processes the hIST chunk.
		+++ Return  : void
		+++ Remarks : One 16-bit frequency per palette entry.
		// */
		private void ProcesshIST(VYB context, byte[] data, int dataLength)
		{
			if (context.E)
			{
				// A warning is raised when context.A.D is not BZB.C, but the frequencies are still
				// read.
				if (context.A.D != BZB.C)
				{
					ImGearWarning.D(FormatWarningCode, JFC.B(8071));
				}
				// The expected count is 2 raised to context.A.C, at two bytes per entry: a
				// context.A.C of 4 means the chunk should hold 32 bytes.
				int entryCount = 1 << context.A.C;
				if (dataLength != entryCount * 2)
				{
					ImGearWarning.D(FormatWarningCode, JFC.B(8227));
				}
				// The array is sized from the actual length rather than the expected count, so 33
				// bytes give 16 values and the odd byte is ignored.
				entryCount = dataLength / 2;
				ushort[] frequencies = new ushort[entryCount];
				for (int i = 0; i < entryCount; i++)
				{
					frequencies[i] = (ushort)FBB.C(data, i * 2, PngByteOrder);
				}
				ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(PngMetadataFormat, 1749635924, frequencies, UInt16DataType, true);
				context.I.Children.Add(leaf);
			}
		}
		#endregion

		#region chunk : tIME
		private void ProcesstIME(VYB context, byte[] data, int dataLength)
		{
			ImGearMetadataTree timeTree = null;
			// A chunk under seven bytes is dropped without a warning. The layout is one 16-bit
			// value, then single bytes at indices 2 to 6.
			if (dataLength >= 7)
			{
				timeTree = new ImGearMetadataTree(PngMetadataFormat, 1950960965);
				ushort year = (ushort)FBB.C(data, 0, PngByteOrder);
				timeTree.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1883789722, year, UInt16DataType, false));
				timeTree.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1883789723, data[2], UInt8DataType, false));
				timeTree.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1883789724, data[3], UInt8DataType, false));
				timeTree.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1883789725, data[4], UInt8DataType, false));
				timeTree.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1883789726, data[5], UInt8DataType, false));
				timeTree.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1883789727, data[6], UInt8DataType, false));
				// The tree is built before context.E is tested, so it is discarded when context.E
				// is false.
				if (context.E)
				{
					context.I.Children.Add(timeTree);
				}
			}
		}
		#endregion

		#region chunk : tEXt
		/* //
		+++ Function: ProcesstEXt
		+++ Desc    : Processes the tEXt chunk.
		+++ Return  : void
		+++ Remarks : A null terminated keyword followed by the text.
		// */
		private void ProcesstEXt(VYB context, byte[] data, int dataLength)
		{
			// Keyword bytes are copied into a fixed 80-byte buffer only while the index is below
			// both QM and 80, but the loop keeps counting up to the terminator.
			byte[] keyword = new byte[80];
			int keywordLength = 0;
			for (; keywordLength < dataLength && data[keywordLength] != 0; keywordLength++)
			{
				if (keywordLength < QM && keywordLength < keyword.Length)
				{
					keyword[keywordLength] = data[keywordLength];
				}
			}
			// When no zero byte occurs within dataLength, there is no text part, so the chunk is
			// dropped after a warning.
			if (keywordLength >= dataLength)
			{
				ImGearWarning.D(FormatWarningCode, JFC.B(8302));
				return;
			}
			// textStart is the index of the terminator, and the text begins one byte later.
			int textStart = keywordLength;
			ImGearMetadataTree textTree = null;
			if (context.E)
			{
				textTree = new ImGearMetadataTree(PngMetadataFormat, 1950701684);
				context.I.Children.Add(textTree);
			}
			if (context.E)
			{
				// The keyword string is capped at the buffer size, so a keyword longer than 80
				// bytes is truncated.
				textTree.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1883789702, LBB.E(Math.Min(textStart, keyword.Length), keyword, 0), StringDataType, false));
			}
			if (context.E)
			{
				// The text runs from just after the terminator to the end of the chunk: for a
				// 5-byte keyword in an 8-byte chunk it starts at 6 and is 2 bytes long.
				textTree.Children.Add(new ImGearMetadataLeaf(PngMetadataFormat, 1883789703, LBB.E(dataLength - textStart - 1, data, textStart + 1), StringDataType, false));
			}
		}
		#endregion

		#region Convenience overloads for reading values
		/// <summary>
		/// Reads a zero-terminated string at offset and returns it with offset moved past the
		/// terminator. The terminator must fall within QM + 1 bytes of the start and before
		/// dataLength; otherwise the method warns and returns null, with offset left at scanEnd.
		/// </summary>
		private static string ReadKeyword(byte[] data, int dataLength, ref int offset)
		{
			string keyword = null;
			int start = offset;
			int scanEnd = Math.Min(start + QM + 1, dataLength);
			while (offset < scanEnd)
			{
				if (data[offset] == 0)
				{
					break;
				}
				offset = offset + 1;
			}
			if (offset < scanEnd)
			{
				keyword = LBB.E(offset - start, data, start);
				offset = offset + 1;
			}
			else
			{
				ImGearWarning.D(FormatWarningCode, JFC.B(8302));
			}
			return keyword;
		}

		/// <summary>
		/// Reads four bytes and advances offset. A short read warns with fieldName in the message,
		/// returns 0 and sets offset to -1, so the callers' offset &gt; 0 tests fail.
		/// </summary>
		private static int ReadChunkInt32(byte[] data, int dataLength, ref int offset, string fieldName, DBB byteOrder)
		{
			int retval =0;

			if ((offset + 4) <= dataLength)
			{
				retval = FBB.G(data, offset, byteOrder);
				offset += 4;
			}
			else
			{
				ImGearWarning.D(FormatWarningCode, JFC.B(8403) + fieldName + JFC.B(8484));
				offset =-1;
			}
			return retval;
		}

		/// <summary>
		/// Works like ReadKeyword but with no length cap; without a terminator it warns and returns
		/// null, leaving offset at dataLength rather than -1.
		/// </summary>
		private static string ReadChunkString(byte[] data, int dataLength, ref int offset, string fieldName)
		{
			string value = null;
			int start = offset;
			while (offset < dataLength)
			{
				if (data[offset] == 0)
				{
					break;
				}
				offset = offset + 1;
			}
			if (offset < dataLength)
			{
				value = LBB.E(offset - start, data, start);
				offset = offset + 1;
			}
			else
			{
				ImGearWarning.D(FormatWarningCode, fieldName + JFC.B(8497));
			}
			return value;
		}

		/// <summary>
		/// NumberStyles.Float accepts a sign, a decimal point and an exponent but not thousands
		/// separators, and a null text returns false.
		/// </summary>
		private static bool TryParseDouble(string text, out double value)
		{
			// The values are ASCII with a period decimal point, so the invariant culture is used.
			return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
		}

		/// <summary>
		/// Reads one byte and advances offset; when offset is already at dataLength it warns,
		/// returns 0 and sets offset to -1.
		/// </summary>
		private static byte ReadChunkByte(byte[] data, int dataLength, ref int offset, string fieldName)
		{
			byte value = 0;
			if ((offset + 1) <= dataLength)
			{
				value = data[offset++];
			}
			else
			{
				ImGearWarning.D(FormatWarningCode, JFC.B(8403) + fieldName + JFC.B(8484));
				offset = -1;
			}
			return value;
		}
		#endregion

		#region chunk : pCAL
		/* //
		+++ Function: ProcesspCAL
		+++ Desc    : Processes the pCAL chunk.
		+++ Return  : void
		+++ Remarks : Calibration name, two 32-bit limits, equation type and
		 *    parameter count, then pairs of null terminated strings.
		// */
		private void ProcesspCAL(VYB context, byte[] data, int dataLength)
		{
			if (context.E)
			{
				int offset = 0;
				string name = ReadKeyword(data, dataLength, ref offset);
				// The calibration name must be followed by at least one more byte; otherwise the
				// final else raises a warning and no tree is added.
				if (name != null && offset > 0 && offset < dataLength)
				{
					ImGearMetadataTree calibrationTree = new ImGearMetadataTree(PngMetadataFormat, 1883455820);
					context.I.Children.Add(calibrationTree);
					ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(PngMetadataFormat, 1883789731, name, StringDataType, false);
					calibrationTree.Children.Add(leaf);
					// Each later field is read only if the previous read left offset above 0, and
					// a failure stops parsing while keeping the leaves already added.
					int limit = ReadChunkInt32(data, dataLength, ref offset, JFC.B(8622), PngByteOrder);
					if (offset > 0)
					{
						leaf = new ImGearMetadataLeaf(PngMetadataFormat, 1883789732, limit, Int32DataType, false);
						calibrationTree.Children.Add(leaf);
						limit = ReadChunkInt32(data, dataLength, ref offset, JFC.B(8649), PngByteOrder);
						if (offset > 0)
						{
							leaf = new ImGearMetadataLeaf(PngMetadataFormat, 1883789733, limit, Int32DataType, false);
							calibrationTree.Children.Add(leaf);
							byte value = ReadChunkByte(data, dataLength, ref offset, JFC.B(8674));
							if (offset > 0)
							{
								leaf = new ImGearMetadataLeaf(PngMetadataFormat, 1883789734, value, UInt8DataType, false);
								calibrationTree.Children.Add(leaf);
								value = ReadChunkByte(data, dataLength, ref offset, JFC.B(8701));
								if (offset > 0)
								{
									leaf = new ImGearMetadataLeaf(PngMetadataFormat, 1883789735, value, UInt8DataType, false);
									calibrationTree.Children.Add(leaf);
									// The remaining bytes are read as name and value string pairs
									// until offset reaches dataLength or a read sets it to -1.
									while (offset > 0 && offset < dataLength)
									{
										// A missing terminator makes ReadChunkString return null
										// and leave offset at dataLength, which ends the loop
										// after this pass.
										name = ReadChunkString(data, dataLength, ref offset, JFC.B(8742));
										if (name != null && offset > 0)
										{
											string parameterText = ReadChunkString(data, dataLength, ref offset, JFC.B(8761));
											if (name != null && offset > 0)
											{
												double parameter;
												// A value text that is null or not a number is
												// stored as 0 after a warning, so each pair still
												// gets its subtree.
												if (!TryParseDouble(parameterText, out parameter))
												{
													ImGearWarning.D(FormatWarningCode, JFC.B(8780));
													parameter = 0d;
												}
												ImGearMetadataTree parameterTree = new ImGearMetadataTree(PngMetadataFormat, 1883789736);
												calibrationTree.Children.Add(parameterTree);
												leaf = new ImGearMetadataLeaf(PngMetadataFormat, 1883789737, name, StringDataType, false);
												parameterTree.Children.Add(leaf);
												leaf = new ImGearMetadataLeaf(PngMetadataFormat, 1883789738, parameter, DoubleDataType, false);
												parameterTree.Children.Add(leaf);
											}
										}
									}
								}
							}
						}
					}
				}
				else
				{
					ImGearWarning.D(FormatWarningCode, JFC.B(8912));
				}
			}
		}
		#endregion

		#region chunk : sCAL
		/* //
		+++ Function: ProcesssCAL
		+++ Desc    : Processes the sCAL chunk.
		+++ Return  : void
		+++ Remarks : Unit specifier followed by the pixel width and height as
		 *    ASCII floating point strings.
		// */
		private void ProcesssCAL(VYB context, byte[] data, int dataLength)
		{
			if (context.E)
			{
				ImGearMetadataTree scaleTree = new ImGearMetadataTree(PngMetadataFormat, 1933787468);
				// The scale tree is attached before any field is read, so a chunk that fails on
				// its first byte leaves an empty tree.
				context.I.Children.Add(scaleTree);
				int offset = 0;
				// Layout: one unit byte, then a zero-terminated number string, then the rest of
				// the chunk as a second number string that needs no terminator.
				byte unit = ReadChunkByte(data, dataLength, ref offset, JFC.B(7094));
				if (offset > 0)
				{
					ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(PngMetadataFormat, 1883789693, unit, UInt8DataType, false);
					scaleTree.Children.Add(leaf);
					string text = ReadChunkString(data, dataLength, ref offset, JFC.B(8985));
					if (text != null && offset > 0)
					{
						double scale;
						// Unparsable numbers become 0 without a warning, unlike in ProcesspCAL.
						if (!TryParseDouble(text, out scale))
						{
							scale = 0d;
						}
						leaf = new ImGearMetadataLeaf(PngMetadataFormat, 1883789691, scale, DoubleDataType, false);
						scaleTree.Children.Add(leaf);
						// The second value is added only when bytes remain after the first
						// string's terminator; with a unit byte followed by "2.5", it starts at
						// offset 5.
						if (offset < dataLength)
						{
							text = LBB.E(dataLength - offset, data, offset);
							if (!TryParseDouble(text, out scale))
							{
								scale = 0d;
							}
							leaf = new ImGearMetadataLeaf(PngMetadataFormat, 1883789692, scale, DoubleDataType, false);
							scaleTree.Children.Add(leaf);
						}
					}
				}
			}
		}
		#endregion

		#region Raw field readers
		/// <summary>
		/// Reads exactly eight bytes as a string with no terminator search; a short read returns
		/// null, sets offset to -1 and raises a warning.
		/// </summary>
		private string ReadEightCharString(byte[] data, int dataLength, ref int offset)
		{
			string obj = null;

			if ((offset + 8) <= dataLength)
			{
				obj = LBB.E(8, data, offset);
				offset += 8;
			}
			else
			{
				offset = -1;
				ImGearWarning.D(FormatWarningCode, JFC.B(9008));
			}

			return obj;
		}

		/// <summary>
		/// Copies three bytes and advances offset; a short read returns a zero-filled array, sets
		/// offset to -1 and raises a warning.
		/// </summary>
		private byte[] ReadThreeBytes(byte[] data, int dataLength, ref int offset)
		{
			byte[] obj = new byte[3];

			if ((offset + 3) <= dataLength)
			{
				Array.Copy(data, offset, obj, 0, 3);
				offset += 3;
			}
			else
			{
				offset = -1;
				ImGearWarning.D(FormatWarningCode, JFC.B(9192));
			}

			return obj;
		}

		/// <summary>
		/// Returns the bytes from offset to dataLength and leaves offset at dataLength; when no
		/// bytes remain it returns null, sets offset to -1 and raises a warning.
		/// </summary>
		private byte[] ReadRemainingBytes(byte[] data, int dataLength, ref int offset)
		{
			byte[] obj = null;

			if (offset < dataLength)
			{
				//  Includes any bytes past the current offset to the end of
				//  the chunk.
				int num = dataLength - offset;
				obj = new byte[num];

				Array.Copy(data, offset, obj, 0, num);
				offset += num;
			}
			else
			{
				offset = -1;
				ImGearWarning.D(FormatWarningCode, JFC.B(9372));
			}

			return obj;
		}
		#endregion
	}
}
