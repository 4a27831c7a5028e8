/*
 * Implements XWD detection, header parsing, page construction, raster decoding and saving. JP
 * checks a stream's version and early fields, and RP runs XwdHeader.Read and can mirror all 25
 * header values into an XWD metadata tree. UP maps PixmapFormat and PixmapDepth to a color space
 * and picks the RasterReader that TP later runs. The readers decode 1-bit, packed, planar and
 * true-color rows, undoing byte and bit order with SwapBytes and ReverseBits and scaling channels
 * through MaskShift values. Saving goes through EQ: GQ obtains a conversion from GZ.U,
 * PrepareHeader fills and writes the header and chooses the writer, and WriteRaster runs it.
 */
namespace A {

	using System;
	using System.IO;
	using System.Collections;

	using ImageGear.Core;
	using ImageGear.Formats;

	internal partial class XwdFormat : LY {
		/// <summary>
		/// Fixed header size: HeaderLength, Version and the 23 XwdFields values. PrepareHeader
		/// writes it as HeaderLength, and Read skips HeaderLength minus this before the colormap.
		/// </summary>
		private const uint HeaderSize = 100;

		public XwdFormat() {
			InitializeFormatInfo();
			InitializeOptions();
		}

		public override XY GQ(ImGearRasterPage page, BY module, ImGearCompressions compressionType, ImGearSaveOptions options, bool isLoad) {
			// The four EZ entries are CS_MONO with 1, 4 and 8 and CS_RGB with 8; PrepareHeader and
			// GetWriter handle bit totals of 1, 4, 8 and 24.
			ArrayList supportedColorspaces = new ArrayList();

			supportedColorspaces.Add(new EZ(ImGearColorSpaceIDs.CS_MONO, 1, 0, null));
			supportedColorspaces.Add(new EZ(ImGearColorSpaceIDs.CS_MONO, 4, 0, null));
			supportedColorspaces.Add(new EZ(ImGearColorSpaceIDs.CS_MONO, 8, 0, null));
			supportedColorspaces.Add(new EZ(ImGearColorSpaceIDs.CS_RGB, 8, 0, null));

			XY newInfo = GZ.U(page, supportedColorspaces, options, isLoad);

			if (isLoad && (newInfo != null))
			{
				// When isLoad is true, a CS_MONO result whose B.B is null throws. A null newInfo
				// is returned as is, and EQ turns that into ERR_UNKNOWN_COMPRESSION.
				if (newInfo.A.Value == ImGearColorSpaceIDs.CS_MONO &&
					newInfo.B.B == null)
				{
					ImGearException.ThrowError(ImGearErrorCodes.ERR_MODIFY_ATTACHMENT, MOB.B(3987));
				}
			}

			return newInfo;
		}

		private static int GetRowBytes(int width, int bitsPerPixel) {
			// Bits per row rounded up to a multiple of 32, in bytes: width 10 at 1 bit gives (10 +
			// 31) & ~31 = 32 bits, 4 bytes; at 4 bits, 71 & ~31 = 64 bits, 8 bytes.
			return ((width * bitsPerPixel + 31) & (~31)) >> 3;
		}

		private void ReverseBits(byte[] buffer, int offset, int count) {
			byte value;
			for (int n = 0; n < count; ++n) {
				value = buffer[offset + n];
				// Mirrors each byte in place: bit 7 swaps with bit 0, 6 with 1, 5 with 2 and 4
				// with 3, e.g. 0x01 becomes 0x80 and 0x06 becomes 0x60. The byte cast drops bits
				// the left shifts push past bit 7.
				buffer[offset + n] = (byte) ((value >> 7) | (value << 7) | ((value >> 5) & 2) |
					((value << 5) & 64) | ((value >> 3) & 4) | ((value << 3) & 32) |
					((value >> 1) & 8) | ((value << 1) & 16));
			}
		}

		private void ReadBitmap(VDB stream, ImGearRasterPage page, XwdHeader header) {
			KBB dib = (KBB)page.DIB;
			int bytesPerLine = (int)header.Fields.BytesPerLine;
			// Takes the larger of BytesPerLine and GetRowBytes(Width, 1), so the buffer is at
			// least as long as the stream row and as a full aligned row of Width pixels.
			byte[] line = new byte[Math.Max(GetRowBytes(dib.Width, 1), bytesPerLine)];
			int[] bits = GDB.O(dib.Width);

			try {
				for (int row = 0; row < dib.Height; ++row) {
					stream.MB(line, 0, bytesPerLine);

					// Rows whose BitOrder is not 1 are bit-mirrored first, so the later steps see
					// one bit order whatever the file's.
					if (header.Fields.BitOrder != 1) {
						ReverseBits(line, 0, bytesPerLine);
					}

					GDB.R(line, 0, bits, dib.Width);
					dib.D[row] = GDB.P(bits);
				}
			} catch (EndOfStreamException) {
				ImGearWarning.D(ImGearErrorCodes.ERR_ZERO_BITS, MOB.B(12607));
			} finally {
				// Runs on every exit, the warning path included.
				stream.OB(0, RDB.Begin);
			}
		}

		/// <summary>
		/// Shifts right for a positive count and left for a negative one, so callers can pass a
		/// signed distance, e.g. ShiftBits(0x80, 7) is 1 and ShiftBits(0x01, -3) is 8.
		/// </summary>
		private int ShiftBits(int value, int shift) {
			int ret;

			if (shift < 0) {
				ret = value << -shift;
			} else {
				ret = value >> shift;
			}

			return ret;
		}

		private void ReadPlanar4(VDB stream, ImGearRasterPage page, XwdHeader header) {
			LBB dib = (LBB)page.DIB;
			int bytesPerLine = (int)header.Fields.BytesPerLine;
			int planes = (int)header.Fields.PixmapDepth;
			// Each plane gets stride bytes in lines, at least BytesPerLine and at least one bit
			// per pixel of width, e.g. width 20 with BytesPerLine 2 gives stride 3.
			int stride = Math.Max(bytesPerLine, (dib.Width + 7) / 8);
			byte[] lines = new byte[stride * planes];

			if (planes > 8) {
				ImGearException.ThrowError(ImGearErrorCodes.ERR_COLORSPACE_UNSUPPORTED, MOB.B(12672), (int)ImGearFormats.XWD,
					(int)header.Fields.PixmapDepth);
			}

			// Raster start, taken after Read has consumed the header and colormap; every plane row
			// is found by seeking relative to it.
			long dataStart = stream.GB;

			try {
				for (int row = 0; row < dib.Height; ++row) {
					for (int i = 0; i < planes; ++i) {
						// Planes are stored one after another, each Height rows of BytesPerLine
						// bytes. Plane i, row r starts at dataStart + r * BytesPerLine + i *
						// BytesPerLine * Height, e.g. BytesPerLine 4, Height 10, row 2, plane 1
						// gives dataStart + 48.
						stream.OB(dataStart + row * bytesPerLine + i * bytesPerLine * dib.Height, RDB.Begin);
						stream.MB(lines, i * stride, bytesPerLine);
					}

					// When ByteOrder is not 1, each plane row is swapped in 16- or 32-bit units as
					// BitsPerPixel says, before any bit mirroring.
					if (header.Fields.ByteOrder != 1) {
						for (int j = 0; j < planes; ++j) {
							SwapBytes(header.Fields.BitsPerPixel, lines, j * stride, bytesPerLine);
						}
					}

					if (header.Fields.BitOrder != 1) {
						for (int j = 0; j < planes; ++j) {
							ReverseBits(lines, j * stride, bytesPerLine);
						}
					}

					ImGearArrayRef raster = dib.GetRaster(row);
					byte[] target = (byte[]) raster.Content;
					int index = raster.Offset;
					int high, low, column = 0;

					// Each step decodes two pixels from bits bit and bit - 1 of every plane's
					// current byte. After bit 1 is used, column moves on, so four steps consume
					// one byte per plane.
					for (int x = 0, bit = 7; x < dib.Width; x += 2) {
						high = low = 0;

						for (int plane = 0; plane < planes; ++plane) {
							// Moves plane p's bit to position 7 - p, e.g. bit 5, plane 1: shift 5
							// - 7 + 1 = -1, so left by 1 to bit 6. The later high >> 4 puts plane
							// 0 at bit 3.
							high |= ShiftBits(lines[stride * plane + column] & (1 << bit), bit - 7 + plane);
							// The second pixel's bit lands at 3 - p, e.g. with bit 5 the mask
							// picks bit 4, and plane 0 shifts it right by 5 - 4 + 0 = 1 to bit 3.
							low |= ShiftBits(lines[stride * plane + column] & (1 << (bit - 1)), bit - 4 + plane);
						}

						// One 4-bit value per target byte, with plane 0 as its most significant
						// bit.
						target[index++] = (byte) (high >> 4);
						target[index++] = (byte) low;

						if (bit > 1) {
							bit -= 2;
						} else {
							bit = 7;
							++column;
						}
					}
				}
			} catch (EndOfStreamException) {
				ImGearWarning.D(ImGearErrorCodes.ERR_ZERO_BITS, MOB.B(12607));
			} finally {
				stream.OB(0, RDB.Begin);
			}
		}

		private void ReadPacked4(VDB stream, ImGearRasterPage page, XwdHeader header) {
			LBB dib = (LBB)page.DIB;
			int bytesPerLine = (int)header.Fields.BytesPerLine;
			// At least (Width + 1) / 2 bytes, two 4-bit pixels each, e.g. width 7 needs 4;
			// BytesPerLine may be larger and sets how much each row consumes.
			byte[] line = new byte[Math.Max(bytesPerLine, (dib.Width + 1) / 2)];

			for (int row = 0; row < dib.Height; ++row) {
				stream.MB(line, 0, bytesPerLine);

				if (header.Fields.BitOrder != 1) {
					ReverseBits(line, 0, bytesPerLine);
				}

				ImGearArrayRef raster = dib.GetRaster(row);
				GDB.EB(line, 0, (byte[]) raster.Content, raster.Offset, dib.Width);
			}
		}

		private void ReadPlanar8(VDB stream, ImGearRasterPage page, XwdHeader header) {
			LBB dib = (LBB)page.DIB;
			int bytesPerLine = (int)header.Fields.BytesPerLine;
			int planes = (int)header.Fields.PixmapDepth;
			int stride = Math.Max(bytesPerLine, (dib.Width + 7) / 8);
			byte[] lines = new byte[stride * planes];

			if (planes > 8) {
				ImGearException.ThrowError(ImGearErrorCodes.ERR_COLORSPACE_UNSUPPORTED, MOB.B(12672), (int)ImGearFormats.XWD,
					(int)header.Fields.PixmapDepth);
			}

			long dataStart = stream.GB;

			try {
				for (int row = 0; row < dib.Height; ++row) {
					for (int i = 0; i < planes; ++i) {
						// Same plane-major seek as in ReadPlanar4.
						stream.OB(dataStart + row * bytesPerLine + i * bytesPerLine * dib.Height, RDB.Begin);
						stream.MB(lines, i * stride, bytesPerLine);
					}

					if (header.Fields.ByteOrder != 1) {
						for (int i = 0; i < planes; ++i) {
							SwapBytes(header.Fields.BitsPerPixel, lines, i * stride, bytesPerLine);
						}
					}

					if (header.Fields.BitOrder != 1) {
						for (int i = 0; i < planes; ++i) {
							ReverseBits(lines, i * stride, bytesPerLine);
						}
					}

					ImGearArrayRef raster = dib.GetRaster(row);
					byte[] target = (byte[]) raster.Content;
					int index = raster.Offset;
					int value, column = 0;

					// One pixel per step, taking bit bit of each plane's byte and moving to the
					// next byte after bit 0.
					for (int x = 0, bit = 7; x < dib.Width; x++) {
						value = 0;

						for (int plane = 0; plane < planes; ++plane) {
							// Places plane p's bit at planes - 1 - p, so plane 0 is most
							// significant. With 8 planes, plane 0 stays at bit 7 and plane 7 moves
							// to bit 0; with 4 planes, plane 0 lands at bit 3.
							value |= ShiftBits(lines[stride * plane + column] & (1 << bit), bit - (planes - 1 - plane));
						}

						target[index++] = (byte) value;

						if (bit > 0) {
							bit--;
						} else {
							bit = 7;
							++column;
						}
					}
				}
			} catch (EndOfStreamException) {
				ImGearWarning.D(ImGearErrorCodes.ERR_ZERO_BITS, MOB.B(12607));
			} finally {
				stream.OB(0, RDB.Begin);
			}
		}

		/// <summary>
		/// Requires a nonzero mask, which GetMaskShifts ensures; otherwise the first loop would
		/// never end. RightShift becomes the lowest set bit, and LeftShift first the position just
		/// past the highest, then 8 minus the field width. E.g. 0xF800 gives 11, 16, then 8 - 5 =
		/// 3; 0xFF0000 gives 16, 24, then 0.
		/// </summary>
		private void ComputeMaskShift(ref MaskShift shift, uint mask) {
			shift.RightShift = 0;

			while (0 == ((mask >> shift.RightShift) & 1)) {
				shift.RightShift++;
			}

			shift.LeftShift = shift.RightShift;

			while ((mask >> shift.LeftShift != 0) && (shift.LeftShift < 32)) {
				shift.LeftShift++;
			}

			shift.LeftShift = 8 - (shift.LeftShift - shift.RightShift);
		}

		/// <summary>
		/// A channel whose header mask is 0 keeps Mask and both shifts at 0, so ExtractRgb writes 0
		/// for it.
		/// </summary>
		private ColorMasks GetMaskShifts(XwdHeader header) {
			ColorMasks masks = new ColorMasks();

			masks.Red.LeftShift = masks.Green.LeftShift = masks.Blue.LeftShift = 0;
			masks.Red.RightShift = masks.Green.RightShift = masks.Blue.RightShift = 0;
			masks.Red.Mask = masks.Green.Mask = masks.Blue.Mask = 0;

			if (header.Fields.RedMask != 0) {
				masks.Red.Mask = (int)header.Fields.RedMask;
				ComputeMaskShift(ref masks.Red, header.Fields.RedMask);
			}

			if (header.Fields.GreenMask != 0) {
				masks.Green.Mask = (int)header.Fields.GreenMask;
				ComputeMaskShift(ref masks.Green, header.Fields.GreenMask);
			}

			if (header.Fields.BlueMask != 0) {
				masks.Blue.Mask = (int)header.Fields.BlueMask;
				ComputeMaskShift(ref masks.Blue, header.Fields.BlueMask);
			}

			return masks;
		}

		private void ReadPacked8(VDB stream, ImGearRasterPage page, XwdHeader header) {
			LBB dib = (LBB)page.DIB;
			int bytesPerLine = (int)header.Fields.BytesPerLine;
			// Each row consumes BytesPerLine bytes but copies Width bytes, so the buffer covers
			// the larger of the two.
			byte[] line = new byte[Math.Max(bytesPerLine, dib.Width)];

			for (int row = 0; row < dib.Height; ++row) {
				ImGearArrayRef raster = dib.GetRaster(row);
				stream.MB(line, 0, bytesPerLine);

				// Mirroring applies only when BitsPerPixel is under 8; at 8 or more, the bytes are
				// copied as read.
				if (header.Fields.BitOrder != 1 && header.Fields.BitsPerPixel < 8) {
					ReverseBits(line, 0, bytesPerLine);
				}

				Array.Copy(line, 0, (byte[]) raster.Content, raster.Offset, dib.Width);
			}
		}

		private void ExtractRgb(ColorMasks masks, uint bitsPerPixel, byte[] source, int sourceOffset, int count, byte[] target, int targetOffset) {
			// Builds each pixel with the first byte most significant, then masks, shifts down and
			// scales each channel into a byte, writing three bytes per pixel; count is in source
			// bytes. E.g. 16-bit 0xF800 with red mask 0xF800 (RightShift 11, LeftShift 3) gives
			// 0x1F << 3 = 0xF8.
			if (bitsPerPixel == 16) {
				UInt16 pixel;
				for (int i = 0; i < count / 2; ++i) {
					pixel = (UInt16)((source[sourceOffset + 2 * i] << 8) + source[sourceOffset + 2 * i + 1]);
					target[targetOffset++] = (byte)(((pixel & masks.Red.Mask) >> masks.Red.RightShift) << masks.Red.LeftShift);
					target[targetOffset++] = (byte)(((pixel & masks.Green.Mask) >> masks.Green.RightShift) << masks.Green.LeftShift);
					target[targetOffset++] = (byte)(((pixel & masks.Blue.Mask) >> masks.Blue.RightShift) << masks.Blue.LeftShift);
				}
			} else if (bitsPerPixel == 24 || bitsPerPixel == 32) {
				UInt32 pixel;
				for (int i = 0; i < count / 4; ++i) {
					pixel = (UInt32)((source[sourceOffset + 4 * i] << 24) + (source[sourceOffset + 4 * i + 1] << 16) +
						(source[sourceOffset + 4 * i + 2] << 8) + source[sourceOffset + 4 * i + 3]);
					target[targetOffset++] = (byte)(((pixel & masks.Red.Mask) >> masks.Red.RightShift) << masks.Red.LeftShift);
					target[targetOffset++] = (byte)(((pixel & masks.Green.Mask) >> masks.Green.RightShift) << masks.Green.LeftShift);
					target[targetOffset++] = (byte)(((pixel & masks.Blue.Mask) >> masks.Blue.RightShift) << masks.Blue.LeftShift);
				}
			}
		}

		/// <summary>
		/// Reverses each 2-byte unit for 16 bits and each 4-byte unit for 32 bits, in place, e.g.
		/// 01 02 03 04 becomes 04 03 02 01. Other sizes are left unchanged, and a trailing partial
		/// unit is skipped.
		/// </summary>
		private void SwapBytes(uint bitsPerPixel, byte[] buffer, int offset, int count) {
			int i;
			byte value;

			if (bitsPerPixel == 16) {
				for (i = 0; i < count / 2; ++i) {
					value = buffer[offset + i * 2];
					buffer[offset + i * 2] = buffer[offset + i * 2 + 1];
					buffer[offset + i * 2 + 1] = value;
				}
			} else if (bitsPerPixel == 32) {
				for (i = 0; i + 4 <= count; i += 4) {
					value = buffer[offset + i];
					buffer[offset + i] = buffer[offset + i + 3];
					buffer[offset + i + 3] = value;
					value = buffer[offset + i + 1];
					buffer[offset + i + 1] = buffer[offset + i + 2];
					buffer[offset + i + 2] = value;
				}
			}
		}

		private void ReadTrueColor(VDB stream, ImGearRasterPage page, XwdHeader header) {
			LBB dib = (LBB)page.DIB;
			ColorMasks masks = GetMaskShifts(header);
			int bytesPerLine = (int)header.Fields.BytesPerLine;
			// Source bytes per pixel: 2 at 16 bits, 4 otherwise, matching how ExtractRgb groups
			// bytes.
			int pixelBytes = header.Fields.BitsPerPixel == 16 ? 2 : 4;
			byte[] line = new byte[Math.Max(bytesPerLine, dib.Width * 4)];

			try {
				for (int row = 0; row < dib.Height; ++row) {
					ImGearArrayRef raster = dib.GetRaster(row);

					stream.MB(line, 0, bytesPerLine);

					// ExtractRgb reads the first byte as most significant, so rows not marked
					// ByteOrder 1 are swapped into that layout first.
					if (header.Fields.ByteOrder != 1) {
						SwapBytes(header.Fields.BitsPerPixel, line, 0, bytesPerLine);
					}

					if (header.Fields.BitOrder != 1 && header.Fields.BitsPerPixel < 8) {
						ReverseBits(line, 0, bytesPerLine);
					}

					// VisualClass above 3 decodes through the channel masks; otherwise the row is
					// copied as three bytes per pixel, limited to BytesPerLine.
					if (header.Fields.VisualClass > 3) {
						ExtractRgb(masks, header.Fields.BitsPerPixel, line, 0, Math.Min(bytesPerLine, dib.Width * pixelBytes), (byte[]) raster.Content, raster.Offset);
					} else {
						Array.Copy(line, 0, (byte[]) raster.Content, raster.Offset, Math.Min(bytesPerLine, dib.Width * 3));
					}
				}
			} catch (EndOfStreamException) {
				ImGearWarning.D(ImGearErrorCodes.ERR_ZERO_BITS, MOB.B(12607));
			} finally {
				stream.OB(0, RDB.Begin);
			}
		}

		/// <summary>
		/// Depth 1 gives ReadBitmap, 4 and 8 give the planar reader when pixmapFormat is 1 and the
		/// packed one otherwise, and 24 and 32 give ReadTrueColor. Any other depth returns null,
		/// which UP turns into ERR_COLORSPACE_UNSUPPORTED for formats 1 and 2.
		/// </summary>
		private RasterReader GetReader(uint pixmapFormat, uint depth) {
			RasterReader ret = null;

			switch (depth) {
			case 1:
				ret = new RasterReader(ReadBitmap);
				break;
			case 4:
				if (pixmapFormat == 1) {
					ret = new RasterReader(ReadPlanar4);
				} else {
					ret = new RasterReader(ReadPacked4);
				}
				break;
			case 8:
				if (pixmapFormat == 1) {
					ret = new RasterReader(ReadPlanar8);
				} else {
					ret = new RasterReader(ReadPacked8);
				}
				break;
			case 24:
			case 32:
				ret = new RasterReader(ReadTrueColor);
				break;
			}

			return ret;
		}

		public override ImGearRasterPage UP(IY info) {
			XwdHeader header = (XwdHeader) info;
			int[] depths = new int[1];
			// These defaults stay for a version other than 7 or a PixmapFormat other than 0, 1 or
			// 2: CS_INDEXED at depth 1, with no Reader set.
			ImGearColorSpace colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.CS_INDEXED);

			depths[0] = 1;

			if (header.Version == 7) {
				switch (header.Fields.PixmapFormat) {
				case 0:
					// Format 0 is read as 1-bit monochrome whatever PixmapDepth holds.
					header.Reader = GetReader(header.Fields.PixmapFormat, 1);
					colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.CS_MONO);
					depths[0] = 1;
					break;
				case 1:
				case 2:
					header.Reader = GetReader(header.Fields.PixmapFormat, header.Fields.PixmapDepth);
					if (header.Reader == null) {
						ImGearException.ThrowError(ImGearErrorCodes.ERR_COLORSPACE_UNSUPPORTED, MOB.B(12672), (int)ImGearFormats.XWD,
							(int)header.Fields.PixmapDepth);
					}
					// Depth 1 maps to 1-bit mono, up to 4 to 4-bit, up to 8 to 8-bit and up to 32
					// to 8,8,8 RGB. GetReader accepts only 1, 4, 8, 24 and 32, so other depths
					// have already thrown.
					if (header.Fields.PixmapDepth == 1) {
						colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.CS_MONO);
						depths[0] = 1;
					} else if (header.Fields.PixmapDepth <= 4) {
						colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.CS_MONO);
						depths[0] = 4;
					} else if (header.Fields.PixmapDepth <= 8) {
						colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.CS_MONO);
						depths[0] = 8;
					} else if (header.Fields.PixmapDepth <= 32) {
						colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.CS_RGB);
						depths = new int[3] { 8, 8, 8 };
					}
					break;
				}
			}

			// Width and height come straight from the header, the resolution is the constructor's
			// default, and the metadata child is whatever RP placed in header.AL.
			return new ImGearRasterPage((int)header.Fields.PixmapWidth, (int)header.Fields.PixmapHeight, colorSpace, depths, false) {
				DIB = { ImageResolution = header.Resolution },
				Metadata = { Child = header.AL }
			};
		}

		public override bool JP(VDB stream) {
			bool result = false;

			// Returns false without reading anything when KB(8) is false.
			if (stream.KB(8)) {
				XwdHeader header = new XwdHeader();

				stream.BC = ABB.BigEndian;
				header.HeaderLength = (uint)stream.FC();
				header.Version = (uint)stream.FC();

				switch (header.Version) {
				// Version 6 is accepted with no further checks. Version 7 needs PixmapFormat 0-2,
				// ByteOrder 0 or 1, BitmapUnit 8, 16 or 32 and BitOrder 0 or 1; any other version
				// gives false.
				case 6:
					result = true;
					break;
				case 7:
					header.Fields.PixmapFormat = (uint)stream.FC();
					header.Fields.PixmapDepth = (uint)stream.FC();
					header.Fields.PixmapWidth = (uint)stream.FC();
					header.Fields.PixmapHeight = (uint)stream.FC();
					header.Fields.XOffset = (uint)stream.FC();
					header.Fields.ByteOrder = (uint)stream.FC();
					header.Fields.BitmapUnit = (uint)stream.FC();
					header.Fields.BitOrder = (uint)stream.FC();
					if (header.Fields.PixmapFormat == 0 || header.Fields.PixmapFormat == 1 || header.Fields.PixmapFormat == 2) {
						if (header.Fields.ByteOrder == 0 || header.Fields.ByteOrder == 1) {
							if (header.Fields.BitmapUnit == 8 || header.Fields.BitmapUnit == 16 || header.Fields.BitmapUnit == 32) {
								if (header.Fields.BitOrder == 0 || header.Fields.BitOrder == 1) {
									result = true;
								}
							}
						}
					}
					break;
				}
			}

			return result;
		}

		public override IY RP(VDB stream, int pageIndex, bool readMetadata, BY module) {
			XwdHeader header = new XwdHeader();
			header.Read(stream);

			// Each header value becomes a leaf tagged 1 to 25 in stream order. ApplyMetadata later
			// reads back only tags 7 and 21-25, the leaves built here with false as the last
			// argument.
			if (readMetadata) {
				header.AL = new ImGearMetadataTree(ImGearMetadataFormats.XWD, (int)ImGearMetadataFormats.XWD);

				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					1, header.HeaderLength, ImGearNativeDataTypes.UINT32, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					2, header.Version, ImGearNativeDataTypes.UINT32, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					3, header.Fields.PixmapFormat, ImGearNativeDataTypes.UINT32, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					4, header.Fields.PixmapDepth, ImGearNativeDataTypes.UINT32, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					5, header.Fields.PixmapWidth, ImGearNativeDataTypes.UINT32, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					6, header.Fields.PixmapHeight, ImGearNativeDataTypes.UINT32, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					7, header.Fields.XOffset, ImGearNativeDataTypes.UINT32, false));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					8, header.Fields.ByteOrder, ImGearNativeDataTypes.UINT32, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					9, header.Fields.BitmapUnit, ImGearNativeDataTypes.UINT32, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					10, header.Fields.BitOrder, ImGearNativeDataTypes.UINT32, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					11, header.Fields.BitmapPad, ImGearNativeDataTypes.UINT32, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					12, header.Fields.BitsPerPixel, ImGearNativeDataTypes.UINT32, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					13, header.Fields.BytesPerLine, ImGearNativeDataTypes.UINT32, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					14, header.Fields.VisualClass, ImGearNativeDataTypes.UINT32, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					15, header.Fields.RedMask, ImGearNativeDataTypes.UINT32, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					16, header.Fields.GreenMask, ImGearNativeDataTypes.UINT32, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					17, header.Fields.BlueMask, ImGearNativeDataTypes.UINT32, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					18, header.Fields.BitsPerRgb, ImGearNativeDataTypes.UINT32, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					19, header.Fields.ColormapEntries, ImGearNativeDataTypes.UINT32, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					20, header.Fields.ColorCount, ImGearNativeDataTypes.UINT32, true));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					21, header.Fields.WindowWidth, ImGearNativeDataTypes.UINT32, false));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					22, header.Fields.WindowHeight, ImGearNativeDataTypes.UINT32, false));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					23, header.Fields.WindowX, ImGearNativeDataTypes.UINT32, false));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					24, header.Fields.WindowY, ImGearNativeDataTypes.UINT32, false));
				header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XWD,
					25, header.Fields.WindowBorderWidth, ImGearNativeDataTypes.UINT32, false));
			}

			return header;
		}

		public override BY PP() {
			return null;
		}

		public override int WO(VDB stream, BY module) {
			return 1;
		}

		private void PrepareHeader(XwdHeader header, ImGearRasterPage page, VDB stream, XY conversion) {
			// BC is set before header.Write runs, in the same way Read sets it.
			stream.BC = ABB.BigEndian;
			header.HeaderLength = HeaderSize;
			header.Version = 7;

			int bits = 0;

			// bits is the sum of conversion.C; the switch below and GetWriter handle only 1, 4, 8
			// and 24.
			for (int i = 0; i < conversion.C.Length; ++i) {
				bits += conversion.C[i];
			}

			// 1 bit selects PixmapFormat 0. Fewer than 24 selects format 1 with (Width + 7) / 8
			// bytes per plane row, e.g. 2 for width 10. 24 or more selects format 2.
			if (bits == 1) {
				header.Fields.PixmapFormat = 0;
				header.Fields.BytesPerLine = (uint) ((page.DIB.Width + 7) / 8);
			} else if (bits < 24) {
				header.Fields.PixmapFormat = 1;
				header.Fields.BytesPerLine = (uint) ((page.DIB.Width + 7) / 8);
			} else {
				header.Fields.PixmapFormat = 2;
			}

			header.Fields.PixmapDepth = (uint) bits;
			header.Fields.PixmapWidth = (uint) page.DIB.Width;
			header.Fields.PixmapHeight = (uint) page.DIB.Height;
			header.Fields.XOffset = 0;
			header.Fields.ByteOrder = 1;
			header.Fields.BitOrder = 1;
			header.Fields.BitsPerPixel = (uint) bits;
			header.Fields.WindowWidth = (uint) page.DIB.Width;
			header.Fields.WindowHeight = (uint) page.DIB.Height;
			header.Fields.WindowX = 0;
			header.Fields.WindowY = 0;
			header.Fields.WindowBorderWidth = 0;

			// For 1 bit, BytesPerLine is recomputed with 32-bit alignment, ((10 + 31) & ~31) >> 3
			// = 4 for width 10, matching WriteBitmap's buffer.
			switch (bits) {
			case 1:
				header.Fields.BitmapUnit = 8;
				header.Fields.BitmapPad = 8;
				header.Fields.BytesPerLine = (uint) ((header.Fields.PixmapWidth + 31 & ~31) >> 3);
				header.Fields.VisualClass = 0;
				header.Fields.RedMask = 0;
				header.Fields.GreenMask = 0;
				header.Fields.BlueMask = 0;
				header.Fields.BitsPerRgb = 0;
				header.Fields.ColormapEntries = 2;
				header.Fields.ColorCount = 2;
				break;
			case 4:
				header.Fields.BitmapUnit = 8;
				header.Fields.BitmapPad = 8;
				if (header.Fields.PixmapFormat == 2) {
					header.Fields.BytesPerLine = (header.Fields.PixmapWidth + 1) / 2;
				}
				header.Fields.VisualClass = 2;
				header.Fields.RedMask = 0;
				header.Fields.GreenMask = 0;
				header.Fields.BlueMask = 0;
				header.Fields.BitsPerRgb = 0;
				header.Fields.ColormapEntries = 16;
				header.Fields.ColorCount = 16;
				break;
			case 8:
				header.Fields.BitmapUnit = 8;
				header.Fields.BitmapPad = 8;
				if (header.Fields.PixmapFormat == 2) {
					header.Fields.BytesPerLine = header.Fields.PixmapWidth;
				}
				header.Fields.VisualClass = 2;
				header.Fields.RedMask = 0;
				header.Fields.GreenMask = 0;
				header.Fields.BlueMask = 0;
				header.Fields.BitsPerRgb = 0;
				header.Fields.ColormapEntries = 256;
				header.Fields.ColorCount = 256;
				break;
			case 24:
				// 24-bit input is stored as 32-bit pixels of four bytes, as WriteTrueColor writes
				// them.
				header.Fields.BitsPerPixel = 32;
				header.Fields.BitmapUnit = 32;
				header.Fields.BitmapPad = 32;
				header.Fields.BytesPerLine = header.Fields.PixmapWidth * 4;
				header.Fields.VisualClass = 5;
				header.Fields.RedMask = 0xFF0000;
				header.Fields.GreenMask = 0x00FF00;
				header.Fields.BlueMask = 0x0000FF;
				header.Fields.BitsPerRgb = 24;
				header.Fields.ColormapEntries = 256;
				header.Fields.ColorCount = 0;
				break;
			}

			// Runs after the defaults, so XWD metadata from a loaded file can override XOffset and
			// the window values, and before Write emits them.
			ApplyMetadata(header, page);

			// The writer is chosen from the final PixmapFormat, and header.Write then puts the
			// header and colormap ahead of the raster.
			header.Writer = GetWriter(bits, header.Fields.PixmapFormat);

			header.Write(stream, conversion, page);
		}

		/// <summary>
		/// 1 bit gives WriteBitmap, 4 and 8 give the packed writer only for format 2 and the planar
		/// one otherwise, and 24 gives WriteTrueColor; other totals return null.
		/// </summary>
		private RasterWriter GetWriter(int bits, uint pixmapFormat) {
			RasterWriter ret = null;

			switch (bits) {
			case 1:
				ret = new RasterWriter(WriteBitmap);
				break;
			case 4:
				if (pixmapFormat == 2) {
					ret = new RasterWriter(WritePacked4);
				} else {
					ret = new RasterWriter(WritePlanar4);
				}
				break;
			case 8:
				if (pixmapFormat == 2) {
					ret = new RasterWriter(WritePacked8);
				} else {
					ret = new RasterWriter(WritePlanar8);
				}
				break;
			case 24:
				ret = new RasterWriter(WriteTrueColor);
				break;
			}

			return ret;
		}

		private void ApplyMetadata(XwdHeader header, ImGearRasterPage page) {
			// Only a tree whose format and tag are XWD is used. A non-XWD leaf, or a leaf whose
			// Data is not a uint, ends the scan and leaves later leaves unapplied; tags other than
			// 7 and 21-25 are ignored.
			ImGearMetadataNode node = page.Metadata != null ? page.Metadata.Child : null;

			if (node != null && node is ImGearMetadataTree) {
				ImGearMetadataTree tree = (ImGearMetadataTree)node;

				if (tree.Format == ImGearMetadataFormats.XWD && tree.Tag == (int)ImGearMetadataFormats.XWD) {
					foreach (ImGearMetadataNode child in tree.Children) {
						if (child is ImGearMetadataLeaf) {
							ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)child;

							if (leaf.Format != ImGearMetadataFormats.XWD) {
								return;
							}

							if (!(leaf.Data is uint)) {
								return;
							}

							switch (leaf.Tag) {
							case 7:
								header.Fields.XOffset = (uint) leaf.Data;
								break;
							case 21:
								header.Fields.WindowWidth = (uint) leaf.Data;
								break;
							case 22:
								header.Fields.WindowHeight = (uint) leaf.Data;
								break;
							case 23:
								header.Fields.WindowX = (uint) leaf.Data;
								break;
							case 24:
								header.Fields.WindowY = (uint) leaf.Data;
								break;
							case 25:
								header.Fields.WindowBorderWidth = (uint) leaf.Data;
								break;
							}
						}
					}
				}
			}
		}

		private void WriteRaster(XwdHeader header, ImGearRasterPage page, VDB stream, XY conversion) {
			header.Writer(header, page, stream, conversion);
		}

		public override void EQ(ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions options, BY module) {
			// The conversion lives for the whole save, so the header and raster are both written
			// before the using block disposes it.
			using (XY conversion = GQ(page, module, compression, options)) {
				if (conversion == null) {
					ImGearException.ThrowError(ImGearErrorCodes.ERR_UNKNOWN_COMPRESSION, MOB.B(31), (int)ImGearFormats.XWD,
						(int)compression);
				}

				XwdHeader header = new XwdHeader();

				// PrepareHeader must run first: it writes the header and sets header.Writer, which
				// WriteRaster calls.
				PrepareHeader(header, page, stream, conversion);
				WriteRaster(header, page, stream, conversion);
			}
		}

		private void InitializeOptions() {
		}
	}
}
