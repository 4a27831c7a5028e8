/*
 * Parses the bodies of individual PNG ancillary chunks into metadata leaves and trees added under
 * state.Metadata, each reader taking the chunk bytes plus the count of bytes that belong to the
 * chunk. Most readers add nodes only when state.HasResolution is set, and several switch on
 * state.Header.ColorType to decide how many values to read. On short or malformed bodies the
 * readers raise ImGearWarning and then stop or store a zero. Several cursor helpers share one
 * convention: they advance a ref offset past what they read, or set it to -1 when bytes run out,
 * so callers can chain reads and test offset > 0 before the next step.
 */
using System;

namespace PngCodec {

	internal partial class PngFormat : ColorTransforms.RasterCodecBase {

		/// <summary>
		/// Stores the transparency values whose shape depends on the colour type: one 16-bit value
		/// for Grayscale, three 16-bit values for Truecolor, and the raw bytes for every other
		/// type.
		/// </summary>
		private void ReadTransparencyChunk(PngFormat.FilterState state, byte[] data, int length) {
			byte[] chunk;
			// The buffer can be longer than the chunk, so it is trimmed to length first; otherwise
			// the raw-data case would store trailing bytes that are not part of this chunk.
			if (data.Length > length) {
				chunk = new byte[length];
				Array.Copy(data, 0, chunk, 0, length);
			} else {
				chunk = data;
			}
			// Replaced by the unpacked array in the Truecolor case; the other cases leave it
			// unused.
			short[] rgb = new short[3];
			switch (state.Header.ColorType) {
				case PngFormat.ColorType.Grayscale:
					{
						// Reads the first two bytes through EndianConverter with DrawAlt, the same
						// order used for every multi-byte field in these readers.
						short gray = App.ByteConversion.EndianConverter.ReadInt16(chunk, 0, App.ByteConversion.DrawMode.DrawAlt);
						if (state.HasResolution) { state.Metadata.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 0x74524E53, gray, ImageGear.Formats.ImGearNativeDataTypes.UINT16, true)); }
						break;
					}
				case PngFormat.ColorType.Truecolor:
					// Reads three consecutive 16-bit values from offset 0, so the chunk is
					// expected to hold at least 6 bytes.
					rgb = App.ByteConversion.ArrayCodec.UnpackShorts(3, chunk, 0, App.ByteConversion.DrawMode.DrawAlt);
					if (state.HasResolution) { state.Metadata.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 0x74524E53, rgb, ImageGear.Formats.ImGearNativeDataTypes.RAW_DATA, true)); }
					break;
				default:
					if (state.HasResolution) { state.Metadata.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 0x74524E53, chunk, ImageGear.Formats.ImGearNativeDataTypes.RAW_DATA, true)); }
					break;
			}
		}

		/// <summary>
		/// Reads one 4-byte integer from the start of the buffer and records it as UINT32, so
		/// values above int.MaxValue keep their bits but read as negative in the int local.
		/// </summary>
		private void ReadGammaChunk(Palettes.BinaryStream stream, ref PngFormat.FilterState state, byte[] data, int length) {
			int gamma = 0;
			gamma = App.ByteConversion.EndianConverter.ReadInt32(data, 0, App.ByteConversion.DrawMode.DrawAlt);
			if (state.HasResolution) { state.Metadata.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 0x67414D41, gamma, ImageGear.Formats.ImGearNativeDataTypes.UINT32, false)); }
		}

		/// <summary>
		/// Reads one pair of 4-byte values at offset, adds them as two UINT32 leaves under node,
		/// and moves offset forward by 8 so repeated calls walk through consecutive pairs.
		/// </summary>
		private void ReadChromaticityPoint(ref byte[] data, ref int offset, ImageGear.Core.ImGearMetadataTree node) {
			App.ByteConversion.DrawMode order = App.ByteConversion.DrawMode.DrawAlt;
			int value = App.ByteConversion.EndianConverter.ReadInt32(data, offset, order);
			node.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789700, value, ImageGear.Formats.ImGearNativeDataTypes.UINT32, false));
			offset += 4;
			value = App.ByteConversion.EndianConverter.ReadInt32(data, offset, order);
			node.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789701, value, ImageGear.Formats.ImGearNativeDataTypes.UINT32, false));
			offset += 4;
		}

		/// <summary>
		/// Builds a tree with up to four child point trees, each holding one pair read by
		/// ReadChromaticityPoint. A null buffer adds nothing.
		/// </summary>
		private void ReadChromaticityChunk(PngFormat.FilterState state, byte[] data, int length) {
			ImageGear.Core.ImGearMetadataTree chunkTree = null;
			if (data != null) {
				chunkTree = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 0x6348524D);
				ImageGear.Core.ImGearMetadataTree pointTree = null;
				int offset = 0;
				// Each point is read only when offset + 8 is strictly less than data.Length; with
				// a 20-byte buffer, the first two points are read (0 + 8 < 20 and 8 + 8 < 20) and
				// the third is skipped because 24 < 20 fails.
				if (offset + 8 < data.Length) {
					pointTree = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789696);
					this.ReadChromaticityPoint(ref data, ref offset, pointTree);
					chunkTree.Children.Add(pointTree);
				}
				if (offset + 8 < data.Length) {
					pointTree = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789697);
					this.ReadChromaticityPoint(ref data, ref offset, pointTree);
					chunkTree.Children.Add(pointTree);
				}
				if (offset + 8 < data.Length) {
					pointTree = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789698);
					this.ReadChromaticityPoint(ref data, ref offset, pointTree);
					chunkTree.Children.Add(pointTree);
				}
				if (offset + 8 < data.Length) {
					pointTree = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789699);
					this.ReadChromaticityPoint(ref data, ref offset, pointTree);
					chunkTree.Children.Add(pointTree);
				}
				// The chunk tree is attached even when none of the point checks passed, leaving an
				// empty tree.
				if (state.HasResolution) { state.Metadata.Children.Add(chunkTree); }
			}
		}

		/// <summary>
		/// Stores only the first byte, so the buffer must hold at least one byte.
		/// </summary>
		private void ReadSrgbChunk(PngFormat.FilterState state, byte[] data, int length) {
			if (state.HasResolution) { state.Metadata.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 0x73524742, data[0], ImageGear.Formats.ImGearNativeDataTypes.INT8, false)); }
		}

		/// <summary>
		/// Splits the body into a zero-terminated name, one further byte and a compressed tail,
		/// then stores the name and the inflated profile under a new tree.
		/// </summary>
		private void ReadIccpChunk(Palettes.BinaryStream stream, int position, ref PngFormat.FilterState state, byte[] data, int length) {
			ImageGear.Core.ImGearMetadataTree profileTree = null;
			if (length > 0) {
				int nameLength = 0;
				nameLength = 0;
				while (nameLength < length && data[nameLength] != 0) nameLength++;
				// The name, its terminator and one more byte must all fit; with length 10 and
				// nameLength 9 the check 11 > 10 warns and returns before any tree is added.
				if (nameLength + 2 > length) {
					ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.ws());
					return;
				}
				profileTree = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 0x69434350);
				string profileName = App.ByteConversion.ByteStringCodec.A(nameLength, data, 0);
				profileTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789694, profileName, ImageGear.Formats.ImGearNativeDataTypes.STRING, false));
				byte[] profile = null;
				int profileLength = 0;
				// The tail starts two bytes past the name. For length 20 and nameLength 5, the
				// stream starts at index 7 and the inflate call is given 20 - 5 - 2 = 13 bytes.
				Palettes.BinaryStream compressed = Palettes.BinaryStream.FromBuffer(data, nameLength + 2, length - nameLength, Palettes.Interpolation.A);
				this.InflateChunkData(compressed, 0, length - nameLength - 2, ref profile, ref profileLength);
				if (profile != null) {
					// Drops the last two bytes of the inflated buffer before storing it as raw
					// data.
					profile = (byte[])App.ByteConversion.ArrayCodec.ResizeArray(profile, profile.Length - 2);
					profileTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789695, profile, ImageGear.Formats.ImGearNativeDataTypes.RAW_DATA, false));
				}
			}
			// With length 0 the tree is still null at this point, and that null is what gets
			// added.
			if (state.HasResolution) { state.Metadata.Children.Add(profileTree); }
		}

		/// <summary>
		/// Reads the background values by colour type and, besides recording metadata, copies them
		/// into fields of state.PhysicalDimensions.
		/// </summary>
		private void ReadBackgroundChunk(PngFormat.FilterState state, byte[] data, int length) {
			switch (state.Header.ColorType) {
				case (PngFormat.ColorType.Grayscale):
				case (PngFormat.ColorType.GrayscaleAlpha):
					{
						// Grayscale types carry a single 16-bit value, cast to ushort so it is
						// stored unsigned.
						ushort gray = (ushort)App.ByteConversion.EndianConverter.ReadInt16(data, 0, App.ByteConversion.DrawMode.DrawAlt);
						state.PhysicalDimensions.PixelsPerUnitX = gray;
						if (state.HasResolution) { state.Metadata.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 0x624B4744, gray, ImageGear.Formats.ImGearNativeDataTypes.UINT16, false)); }
						break;
					}
				case (PngFormat.ColorType.Truecolor):
				case (PngFormat.ColorType.TruecolorAlpha):
					{
						// Truecolor types carry three 16-bit values, which go to PixelsPerUnitX,
						// PixelsPerUnitY and UnitSpecifier in that order.
						short[] rgb = App.ByteConversion.ArrayCodec.UnpackShorts(3, data, 0, App.ByteConversion.DrawMode.DrawAlt);
						state.PhysicalDimensions.PixelsPerUnitX = rgb[0];
						state.PhysicalDimensions.PixelsPerUnitY = rgb[1];
						state.PhysicalDimensions.UnitSpecifier = rgb[2];
						if (state.HasResolution) {
							// Copies the signed shorts into a ushort array so the leaf's UINT16
							// type matches its contents; for example, 0xFFFF is -1 in rgb and
							// 65535 here.
							ushort[] values = new ushort[rgb.Length];
							values[0] = (ushort)rgb[0];
							values[1] = (ushort)rgb[1];
							values[2] = (ushort)rgb[2];
							state.Metadata.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 0x624B4744, values, ImageGear.Formats.ImGearNativeDataTypes.UINT16, false));
						}
						break;
					}
				default:
					// Every other colour type uses a single byte, taken from the start of the
					// buffer.
					state.PhysicalDimensions.Units = data[0];
					if (state.HasResolution) { state.Metadata.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 0x624B4744, data[0], ImageGear.Formats.ImGearNativeDataTypes.UINT8, false)); }
					break;
			}
		}

		/// <summary>
		/// Copies count bytes at offset and advances offset. When too few remain it warns, returns
		/// a zero-filled array and leaves offset unchanged rather than setting it to -1.
		/// </summary>
		private byte[] ReadFixedBytes(byte[] data, int length, ref int offset, int count, string fieldName) {
			byte[] result = new byte[count];
			if (offset + count <= length) {
				Array.Copy(data, offset, result, 0, count);
				offset += count;
			} else {
				ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.wn() + fieldName + Resources.ResourceStrings.wO());
			}
			return result;
		}

		/// <summary>
		/// Reads one significant-bits value per channel of the colour type: 1 for Grayscale, 3 for
		/// Truecolor and IndexedColor, 2 for GrayscaleAlpha, 4 for TruecolorAlpha. Other types add
		/// nothing.
		/// </summary>
		private void ReadSignificantBitsChunk(PngFormat.FilterState state, byte[] data, int length) {
			if (state.HasResolution) {
				int offset = 0;
				switch (state.Header.ColorType) {
					case (PngFormat.ColorType.Grayscale):
						{
							byte bits = ReadUInt8At(data, length, ref offset, Resources.ResourceStrings.wo());
							// ReadUInt8At sets offset to -1 on a short buffer, so offset > 0 means
							// the byte was really read.
							if (offset > 0) {
								state.Metadata.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 0x73424954, bits, ImageGear.Formats.ImGearNativeDataTypes.UINT8, true));
							}
							break;
						}
					case (PngFormat.ColorType.Truecolor):
					case (PngFormat.ColorType.IndexedColor):
						{
							byte[] bits = this.ReadFixedBytes(data, length, ref offset, 3, Resources.ResourceStrings.wo());
							// Offset starts at 0 and ReadFixedBytes does not move it on failure,
							// so offset > 0 is the test that separates a real read from the
							// zero-filled fallback.
							if (offset > 0 && bits != null) {
								state.Metadata.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 0x73424954, bits, ImageGear.Formats.ImGearNativeDataTypes.UINT8, true));
							}
							break;
						}
					case (PngFormat.ColorType.GrayscaleAlpha):
						{
							byte[] bits = this.ReadFixedBytes(data, length, ref offset, 2, Resources.ResourceStrings.wo());
							if (offset > 0 && bits != null) {
								state.Metadata.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 0x73424954, bits, ImageGear.Formats.ImGearNativeDataTypes.UINT8, true));
							}
							break;
						}
					case (PngFormat.ColorType.TruecolorAlpha):
						{
							byte[] bits = this.ReadFixedBytes(data, length, ref offset, 4, Resources.ResourceStrings.wo());
							if (offset > 0 && bits != null) {
								state.Metadata.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 0x73424954, bits, ImageGear.Formats.ImGearNativeDataTypes.UINT8, true));
							}
							break;
						}
				}
			}
		}

		/**********************
			Routines for SPLT chunk parsing
		**********************/
		private bool IsPrintable(byte value) {
			// Accepts bytes 32 to 126 and 161 to 255; control bytes 0 to 31 and the range 127 to
			// 160 are rejected.
			return (value >= 32 && value <= 126) || (value >= 161 && value <= 255);
		}

		/// <summary>
		/// Stops at the first rejected byte; a count of 0 gives true.
		/// </summary>
		private bool AreAllPrintable(byte[] data, int offset, int count) {
			bool printable = true;
			for (int i = 0; i < count; i++) {
				if (!IsPrintable(data[offset++])) {
					printable = false;
					break;
				}
			}
			return printable;
		}

		/// <summary>
		/// Finds the terminator of the palette name within the first 79 bytes (or fewer if length
		/// is smaller), adds the name as a leaf, and returns the index just past the terminator, or
		/// -1 when none was found in range.
		/// </summary>
		private int ReadPaletteName(byte[] data, int length, int offset, ImageGear.Core.ImGearMetadataTree node) {
			// With length 50 the scan stops at index 50, and with length 200 it stops at 79, so a
			// name of 79 or more bytes is rejected.
			int limit = Math.Min(79, length);
			while (offset < limit) {
				if (data[offset] == 0) break;
				offset++;
			}
			if (offset < limit) {
				// Checks the name bytes from index 0; this matches the caller, which always passes
				// offset 0. A non-printable name only warns and is still stored.
				if (!AreAllPrintable(data, 0, offset)) {
					ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.wP());
				}
				string name = App.ByteConversion.ByteStringCodec.A(offset, data, 0);
				ImageGear.Core.ImGearMetadataLeaf leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789713, name, ImageGear.Formats.ImGearNativeDataTypes.STRING, false);
				node.Children.Add(leaf);
				// Steps past the terminator, so an empty name returns 1 and still passes the
				// caller's offset > 0 test.
				offset++;
			} else {
				ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.wp());
				offset = -1;
			}
			return offset;
		}

		/// <summary>
		/// Reads the one-byte sample depth, sets isEightBit for depths up to 8, and warns when the
		/// depth is neither 8 nor 16. The leaf is still added for any depth value.
		/// </summary>
		private int ReadSampleDepth(byte[] data, int length, int offset, ImageGear.Core.ImGearMetadataTree node, ref bool isEightBit) {
			if (offset < length) {
				byte depth = data[offset++];
				isEightBit = (depth <= 8);
				if (isEightBit) {
					if (depth != 8) {
						ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.wQ());
					}
				} else {
					if (depth != 16) {
						ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.wQ());
					}
				}
				ImageGear.Core.ImGearMetadataLeaf leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789714, depth, ImageGear.Formats.ImGearNativeDataTypes.UINT8, false);
				node.Children.Add(leaf);
			} else {
				// With no byte left, it warns but returns offset unchanged (still positive), and
				// isEightBit keeps the caller's value.
				ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.wq());
			}
			return offset;
		}

		/// <summary>
		/// Adds one byte at offset as a UINT8 leaf with the given tag and returns the next offset.
		/// There is no bounds check here, so callers must size the reads.
		/// </summary>
		private int AddUInt8Entry(byte[] data, int offset, ImageGear.Core.ImGearMetadataTree node, ImageGear.Formats.ImGearPNGTagIDs tag) {
			ImageGear.Core.ImGearMetadataLeaf leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, (int)tag, data[offset], ImageGear.Formats.ImGearNativeDataTypes.UINT8, false);
			node.Children.Add(leaf);
			return offset + 1;
		}

		/// <summary>
		/// Adds one 16-bit value at offset as a UINT16 leaf and returns offset + 2. Like the byte
		/// version, it does not check bounds.
		/// </summary>
		private int AddUInt16Entry(byte[] data, int offset, ImageGear.Core.ImGearMetadataTree node, ImageGear.Formats.ImGearPNGTagIDs tag) {
			ushort value = (ushort)App.ByteConversion.EndianConverter.ReadInt16(data, offset, App.ByteConversion.DrawMode.DrawAlt);
			ImageGear.Core.ImGearMetadataLeaf leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, (int)tag, value, ImageGear.Formats.ImGearNativeDataTypes.UINT16, false);
			node.Children.Add(leaf);
			return offset + 2;
		}

		/// <summary>
		/// One 8-bit entry spans 6 bytes: four one-byte colour and alpha values followed by a
		/// two-byte frequency, each added to a fresh entry tree.
		/// </summary>
		private int ReadPaletteEntry8(byte[] data, int offset, ImageGear.Core.ImGearMetadataTree parent) {
			ImageGear.Core.ImGearMetadataTree entry = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789716);
			parent.Children.Add(entry);
			offset = this.AddUInt8Entry(data, offset, entry, ImageGear.Formats.ImGearPNGTagIDs.SPLT_RED);
			offset = this.AddUInt8Entry(data, offset, entry, ImageGear.Formats.ImGearPNGTagIDs.SPLT_GREEN);
			offset = this.AddUInt8Entry(data, offset, entry, ImageGear.Formats.ImGearPNGTagIDs.SPLT_BLUE);
			offset = this.AddUInt8Entry(data, offset, entry, ImageGear.Formats.ImGearPNGTagIDs.SPLT_ALPHA);
			offset = this.AddUInt16Entry(data, offset, entry, ImageGear.Formats.ImGearPNGTagIDs.SPLT_FREQUENCY);
			return offset;
		}

		/// <summary>
		/// One 16-bit entry spans 10 bytes: five two-byte values, with frequency last.
		/// </summary>
		private int ReadPaletteEntry16(byte[] data, int offset, ImageGear.Core.ImGearMetadataTree parent) {
			ImageGear.Core.ImGearMetadataTree entry = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789716);
			parent.Children.Add(entry);
			offset = this.AddUInt16Entry(data, offset, entry, ImageGear.Formats.ImGearPNGTagIDs.SPLT_RED);
			offset = this.AddUInt16Entry(data, offset, entry, ImageGear.Formats.ImGearPNGTagIDs.SPLT_GREEN);
			offset = this.AddUInt16Entry(data, offset, entry, ImageGear.Formats.ImGearPNGTagIDs.SPLT_BLUE);
			offset = this.AddUInt16Entry(data, offset, entry, ImageGear.Formats.ImGearPNGTagIDs.SPLT_ALPHA);
			offset = this.AddUInt16Entry(data, offset, entry, ImageGear.Formats.ImGearPNGTagIDs.SPLT_FREQUENCY);
			return offset;
		}

		/// <summary>
		/// Derives the entry count from the bytes left after the header, so the entry readers never
		/// run past length.
		/// </summary>
		private void ReadPaletteEntryList(byte[] data, int length, int offset, ImageGear.Core.ImGearMetadataTree node, bool isEightBit) {
			int entrySize = isEightBit ? 6 : 10;
			// For length 16 with offset 4 and 8-bit samples, (16 - 4) / 6 gives 2 entries and
			// remainder 0. For length 27 with 16-bit samples, 23 / 10 gives 2 entries and
			// remainder 3, which triggers the warning below.
			int entryCount = (length - offset) / entrySize;
			int remainder = (length - offset) % entrySize;
			// The count leaf is added before the entries, so it precedes them in node.Children.
			ImageGear.Core.ImGearMetadataLeaf countLeaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789715, entryCount, ImageGear.Formats.ImGearNativeDataTypes.UINT32, true);
			node.Children.Add(countLeaf);
			if (isEightBit) {
				for (int i = 0; i < entryCount; i++) offset = this.ReadPaletteEntry8(data, offset, node);
			} else {
				for (int i = 0; i < entryCount; i++) offset = this.ReadPaletteEntry16(data, offset, node);
			}
			if (remainder != 0) {
				ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.wR());
			}
		}

		/// <summary>
		/// Chains name, depth and entries, with each step feeding the next its offset; unlike the
		/// other readers here, it attaches the tree without checking state.HasResolution.
		/// </summary>
		private void ReadSuggestedPaletteChunk(PngFormat.FilterState state, byte[] data, int length) {
			int offset = 0;
			/**
				parse keyword
			*/
			ImageGear.Core.ImGearMetadataTree paletteTree = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 0x73504C54);
			// The tree is attached before parsing, so a failure partway leaves a partly filled
			// tree in the metadata.
			state.Metadata.Children.Add(paletteTree);

			offset = ReadPaletteName(data, length, offset, paletteTree);

			// ReadPaletteName returns -1 on a missing terminator, which skips all later steps.
			if (offset > 0) {
				bool isEightBit = false;

				offset = ReadSampleDepth(data, length, offset, paletteTree, ref isEightBit);

				if (offset > 0) {
					this.ReadPaletteEntryList(data, length, offset, paletteTree, isEightBit);
				}
			}
		}

		private void ReadHistogramChunk(PngFormat.FilterState state, byte[] data, int length) {
			if (state.HasResolution) {
				if (state.Header.ColorType != PngFormat.ColorType.IndexedColor) {
					ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.wr());
				}
				// The expected entry count is 2 to the power of the bit depth; for BitDepth 4 that
				// is 16 entries, or 32 bytes.
				int entryCount = 1 << (int)state.Header.BitDepth;
				if (length != entryCount * 2) {
					ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.wS());
				}
				// After the warning, the count is taken from the actual length anyway, so a
				// 30-byte chunk yields 15 values and an odd trailing byte is ignored.
				entryCount = length / 2;
				ushort[] frequencies = new ushort[entryCount];
				for (int i = 0; i < entryCount; i++) {
					frequencies[i] = (ushort)App.ByteConversion.EndianConverter.ReadInt16(data, i * 2, App.ByteConversion.DrawMode.DrawAlt);
				}
				ImageGear.Core.ImGearMetadataLeaf leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 0x68495354, frequencies, ImageGear.Formats.ImGearNativeDataTypes.UINT16, true);
				state.Metadata.Children.Add(leaf);
			}
		}

		private void ReadTimeChunk(PngFormat.FilterState state, byte[] data, int length) {
			ImageGear.Core.ImGearMetadataTree timeTree = null;
			// Needs 7 bytes: a two-byte value at index 0, then five single bytes at indices 2 to
			// 6. Shorter chunks are ignored without a warning.
			if (length >= 7) {
				timeTree = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 0x74494D45);
				ushort year = (ushort)App.ByteConversion.EndianConverter.ReadInt16(data, 0, App.ByteConversion.DrawMode.DrawAlt);
				timeTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789722, year, ImageGear.Formats.ImGearNativeDataTypes.UINT16, false));
				timeTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789723, data[2], ImageGear.Formats.ImGearNativeDataTypes.UINT8, false));
				timeTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789724, data[3], ImageGear.Formats.ImGearNativeDataTypes.UINT8, false));
				timeTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789725, data[4], ImageGear.Formats.ImGearNativeDataTypes.UINT8, false));
				timeTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789726, data[5], ImageGear.Formats.ImGearNativeDataTypes.UINT8, false));
				timeTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789727, data[6], ImageGear.Formats.ImGearNativeDataTypes.UINT8, false));
				if (state.HasResolution) { state.Metadata.Children.Add(timeTree); }
			}
		}

		private void ReadPlainTextChunk(PngFormat.FilterState state, byte[] data, int length) {
			// Holds at most 79 keyword bytes; longer keywords are truncated when copied here,
			// while keywordLength still counts all of them.
			byte[] keyword = new byte[80];
			int index = 0;
			/**
				find end of keyword
			*/

			index = 0;
			while (index < length && data[index] != 0) {
				if (index < 79) {
					keyword[index] = data[index];
				}
				index++;
			}
			// With no terminator in the chunk there is no text part, so the reader warns and adds
			// nothing.
			if (index >= length) {
				ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.ws());
				return;
			}

			int keywordLength = index;

			ImageGear.Core.ImGearMetadataTree textTree = null;

			/**
				add to tree
			*/
			if (state.HasResolution) {
				textTree = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 0x74455874);
				state.Metadata.Children.Add(textTree);
			}
			if (state.HasResolution) { textTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789702, App.ByteConversion.ByteStringCodec.A(Math.Min(keywordLength, 79), keyword, 0), ImageGear.Formats.ImGearNativeDataTypes.STRING, false)); }
			// The text runs from just past the terminator to the end of the chunk; for length 12
			// and a 4-byte keyword, it covers 12 - 4 - 1 = 7 bytes starting at index 5.
			if (state.HasResolution) { textTree.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789703, App.ByteConversion.ByteStringCodec.A(length - keywordLength - 1, data, keywordLength + 1), ImageGear.Formats.ImGearNativeDataTypes.STRING, false)); }
		}

		/// <summary>
		/// Returns the keyword that starts at offset and leaves offset just past its terminator.
		/// The terminator must appear within 80 bytes of start, which allows keywords of up to 79
		/// bytes.
		/// </summary>
		private static string ReadLimitedKeyword(byte[] data, int length, ref int offset) {
			string keyword = null;
			int start = offset;
			int limit = Math.Min(start + 79 + 1, length);
			while (offset < limit) {
				if (data[offset] == 0) {
					break;
				}
				offset++;
			}
			if (offset < limit) {
				keyword = App.ByteConversion.ByteStringCodec.A(offset - start, data, start);
				offset++;
			} else {
				// On failure it returns null and leaves offset at the scan limit instead of -1, so
				// callers must test the returned string.
				ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.ws());
			}
			return keyword;
		}

		/// <summary>
		/// Reads a 4-byte value in the given order and advances offset. When fewer than 4 bytes
		/// remain, it warns, returns 0 and sets offset to -1.
		/// </summary>
		private static int ReadInt32At(byte[] data, int length, ref int offset, string fieldName, App.ByteConversion.DrawMode order) {
			int value = 0;
			if (offset + 4 <= length) {
				value = App.ByteConversion.EndianConverter.ReadInt32(data, offset, order);
				offset += 4;
			} else {
				ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.wT() + fieldName + Resources.ResourceStrings.wt());
				offset = -1;
			}
			return value;
		}

		/// <summary>
		/// Reads up to the next zero byte or the end of length and steps past the terminator when
		/// there is one. It never sets offset to -1, so a missing terminator just consumes the rest
		/// of the chunk.
		/// </summary>
		private static string ReadNullTerminatedString(byte[] data, int length, ref int offset, string fieldName) {
			int start = offset;
			while (offset < length) {
				if (data[offset] == 0) {
					break;
				}
				offset++;
			}
			string text = App.ByteConversion.ByteStringCodec.A(offset - start, data, start);
			if (offset < length) {
				offset++;
			}
			return text;
		}

		/// <summary>
		/// Uses the invariant culture, so a period is always the decimal separator, whatever the
		/// machine's locale.
		/// </summary>
		private static bool TryParseDouble(string text, out double value) {
			return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
		}

		/// <summary>
		/// Same contract as ReadInt32At for a single byte: it returns 0 and sets offset to -1 when
		/// no byte remains.
		/// </summary>
		private static byte ReadUInt8At(byte[] data, int length, ref int offset, string fieldName) {
			byte value = 0;
			if (offset + 1 <= length) {
				value = data[offset++];
			} else {
				ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.wT() + fieldName + Resources.ResourceStrings.wt());
				offset = -1;
			}
			return value;
		}

		/// <summary>
		/// Reads a fixed sequence of fields in order: keyword, two 4-byte integers, two single
		/// bytes, a string, then zero-terminated numeric parameters. Each step runs only if every
		/// earlier one kept offset positive.
		/// </summary>
		private void ReadPhysicalCalibrationChunk(PngFormat.FilterState state, byte[] data, int length) {
			if (state.HasResolution) {
				int offset = 0;
				string text = ReadLimitedKeyword(data, length, ref offset);
				// The keyword must be followed by at least one more byte; otherwise the single
				// warning in the else branch below is raised.
				if (text != null && offset > 0 && offset < length) {
					ImageGear.Core.ImGearMetadataTree calibrationTree = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 0x7043414C);
					state.Metadata.Children.Add(calibrationTree);
					ImageGear.Core.ImGearMetadataLeaf leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789731, text, ImageGear.Formats.ImGearNativeDataTypes.STRING, false);
					calibrationTree.Children.Add(leaf);
					int intValue = ReadInt32At(data, length, ref offset, Resources.ResourceStrings.wU(), App.ByteConversion.DrawMode.DrawAlt);
					if (offset > 0) {
						leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789732, intValue, ImageGear.Formats.ImGearNativeDataTypes.INT32, false);
						calibrationTree.Children.Add(leaf);
						intValue = ReadInt32At(data, length, ref offset, Resources.ResourceStrings.wu(), App.ByteConversion.DrawMode.DrawAlt);
						if (offset > 0) {
							leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789733, intValue, ImageGear.Formats.ImGearNativeDataTypes.INT32, false);
							calibrationTree.Children.Add(leaf);
							byte byteValue = ReadUInt8At(data, length, ref offset, Resources.ResourceStrings.wV());
							if (offset > 0) {
								leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789734, byteValue, ImageGear.Formats.ImGearNativeDataTypes.UINT8, false);
								calibrationTree.Children.Add(leaf);
								// This second byte overwrites byteValue and later bounds the
								// parameter loop, so it is the number of parameters expected.
								byteValue = ReadUInt8At(data, length, ref offset, Resources.ResourceStrings.wv());
								if (offset > 0) {
									leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789735, byteValue, ImageGear.Formats.ImGearNativeDataTypes.UINT8, false);
									calibrationTree.Children.Add(leaf);
									text = ReadNullTerminatedString(data, length, ref offset, Resources.ResourceStrings.wW());
									if (text != null && offset > 0) {
										ImageGear.Core.ImGearMetadataTree parameterTree = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789736);
										calibrationTree.Children.Add(parameterTree);
										leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789737, text, ImageGear.Formats.ImGearNativeDataTypes.STRING, false);
										parameterTree.Children.Add(leaf);
										// The loop also stops once offset reaches length, so a
										// chunk with fewer parameters than announced stores only
										// the ones present.
										for (int i = 0; i < byteValue && offset > 0 && offset < length; i++) {
											double parameter;
											if (!TryParseDouble(ReadNullTerminatedString(data, length, ref offset, Resources.ResourceStrings.ww()), out parameter)) {
												ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.wX());
												// An unparsable parameter is stored as 0 after a
												// warning, which keeps the count of parameter leaves
												// in step with the parameters read.
												parameter = 0;
											}
											leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789738, parameter, ImageGear.Formats.ImGearNativeDataTypes.DOUBLE, false);
											parameterTree.Children.Add(leaf);
										}
									}
									// Any bytes left after the last parameter raise a warning but
									// are otherwise ignored.
									if (offset < length) {
										ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.wx());
									}
								}
							}
						}
					}
				} else {
					ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.wY());
				}
			}
		}

		/// <summary>
		/// Reads a unit byte, a zero-terminated first value and an unterminated second value that
		/// runs to the end of the chunk, storing both values as doubles.
		/// </summary>
		private void ReadPhysicalScaleChunk(PngFormat.FilterState state, byte[] data, int length) {
			if (state.HasResolution) {
				ImageGear.Core.ImGearMetadataTree scaleTree = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.PNG, 0x7343414C);
				state.Metadata.Children.Add(scaleTree);
				int offset = 0;
				byte unit = ReadUInt8At(data, length, ref offset, Resources.ResourceStrings.wN());
				if (offset > 0) {
					ImageGear.Core.ImGearMetadataLeaf leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789693, unit, ImageGear.Formats.ImGearNativeDataTypes.UINT8, false);
					scaleTree.Children.Add(leaf);
					string text = ReadNullTerminatedString(data, length, ref offset, Resources.ResourceStrings.wy());
					if (text != null && offset > 0) {
						double value;
						if (!TryParseDouble(text, out value)) {
							ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.wX());
							value = 0;
						}
						leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789691, value, ImageGear.Formats.ImGearNativeDataTypes.DOUBLE, false);
						scaleTree.Children.Add(leaf);
						if (offset < length) {
							// The second value has no terminator and takes every remaining byte;
							// for a body holding a unit byte, "2.5", a zero and "3.0" (length 8),
							// the first value ends at index 4 and the second covers indices 5 to
							// 7.
							text = App.ByteConversion.ByteStringCodec.A(length - offset, data, offset);
							if (!TryParseDouble(text, out value)) {
								ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.wX());
								value = 0;
							}
							leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.PNG, 1883789692, value, ImageGear.Formats.ImGearNativeDataTypes.DOUBLE, false);
							scaleTree.Children.Add(leaf);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads exactly 8 bytes at offset; on a short buffer it returns null, sets offset to -1
		/// and warns.
		/// </summary>
		private string ReadEightCharString(byte[] data, int length, ref int offset) {
			string text = null;
			if (offset + 8 <= length) {
				text = App.ByteConversion.ByteStringCodec.A(8, data, offset);
				offset += 8;
			} else {
				offset = -1;
				ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.wZ());
			}
			return text;
		}

		/// <summary>
		/// Copies 3 bytes at offset; on a short buffer it returns a zero-filled array, sets offset
		/// to -1 and warns.
		/// </summary>
		private byte[] ReadThreeBytes(byte[] data, int length, ref int offset) {
			byte[] result = new byte[3];
			if (offset + 3 <= length) {
				Array.Copy(data, offset, result, 0, 3);
				offset += 3;
			} else {
				offset = -1;
				ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.wz());
			}
			return result;
		}

		/// <summary>
		/// Copies everything from offset to length and leaves offset equal to length. When nothing
		/// remains, it returns null, sets offset to -1 and warns, so an empty tail counts as an
		/// error.
		/// </summary>
		private byte[] ReadRemainingBytes(byte[] data, int length, ref int offset) {
			byte[] result = null;
			if (offset < length) {
				int count = length - offset;
				result = new byte[count];
				Array.Copy(data, offset, result, 0, count);
				offset += count;
			} else {
				offset = -1;
				ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.XA());
			}
			return result;
		}
	}
}
