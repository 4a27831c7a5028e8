/*
 * Turns each row of a page into XWD raster data for saving, with one method per depth and layout,
 * plus the load hook that runs the reader chosen earlier. Each writer calls conversion.K once per
 * row, or once per row and plane for planar output. It reshapes the row with GDB helpers or bit
 * packing and writes BytesPerLine bytes as set by PrepareHeader. Planar writers emit every row of
 * plane 0, then every row of plane 1 and so on, which is the layout the planar readers seek
 * through.
 */
namespace A {
	using ImageGear.Core;
	using ImageGear.Formats;
	using ImageGear.Formats.Common;

	internal partial class XwdFormat : LY {
		private void InitializeFormatInfo() {
			A = ImGearFormats.XWD;
			B = MOB.B(12769);
			C = MOB.B(12776);
			D = MOB.B(12803);
			F = MOB.B(12814);
		}

		/// <summary>
		/// Relies on UP having set Reader on this same header instance; a fresh XwdHeader has no
		/// reader.
		/// </summary>
		public override void TP(ImGearRasterPage page, VDB stream, IY info) {
			XwdHeader header = (XwdHeader) info;

			header.Reader(stream, page, header);
		}

		private void WriteBitmap(XwdHeader header, ImGearRasterPage page, VDB stream, XY conversion) {
			ImGearArrayRef raster;
			int bytesPerLine = (int)header.Fields.BytesPerLine;
			// Sized as a 32-bit-aligned 1-bit row, e.g. width 10 gives ((10 + 31) & ~31) >> 3 = 4
			// bytes, the same BytesPerLine that PrepareHeader sets for 1 bit.
			int rowBytes = GetRowBytes(page.DIB.Width, 1);
			byte[] line = new byte[rowBytes];

			for (int row = 0; row < page.DIB.Height; ++row) {
				raster = conversion.K(page.DIB, row, conversion);
				GDB.S((int[])raster.Content, line, raster.Offset, rowBytes);

				stream.IB(line, 0, bytesPerLine);
			}
		}

		private void WritePacked4(XwdHeader header, ImGearRasterPage page, VDB stream, XY conversion) {
			ImGearArrayRef raster;
			int bytesPerLine = (int)header.Fields.BytesPerLine;
			// Holds a row at 4 bits per pixel padded to 32 bits, e.g. width 10 gives 8 bytes,
			// while only BytesPerLine bytes are written.
			int rowBytes = GetRowBytes(page.DIB.Width, 4);
			byte[] line = new byte[rowBytes];

			for (int row = 0; row < page.DIB.Height; ++row) {
				raster = conversion.K(page.DIB, row, conversion);
				GDB.FB((byte[])raster.Content, raster.Offset, line, rowBytes, page.DIB.Width);
				stream.IB(line, 0, bytesPerLine);
			}
		}

		private void WritePacked8(XwdHeader header, ImGearRasterPage page, VDB stream, XY conversion) {
			ImGearArrayRef raster;
			int bytesPerLine = (int)header.Fields.BytesPerLine;

			for (int row = 0; row < page.DIB.Height; ++row) {
				raster = conversion.K(page.DIB, row, conversion);
				stream.IB((byte[])raster.Content, raster.Offset, bytesPerLine);
			}
		}

		private void WritePlanar4(XwdHeader header, ImGearRasterPage page, VDB stream, XY conversion) {
			ImGearArrayRef raster;
			int bytesPerLine = (int)header.Fields.BytesPerLine;
			byte[] pixels;
			byte[] line = new byte[bytesPerLine];

			// Plane-major order: all rows of one plane are written before the next plane starts.
			for (int plane = 0; plane < header.Fields.PixmapDepth; ++plane) {
				for (int row = 0; row < page.DIB.Height; ++row) {
					int bit, value, index;

					raster = conversion.K(page.DIB, row, conversion);
					pixels = (byte[])raster.Content;
					index = value = 0;
					bit = 7;

					for (int x = 0; x < page.DIB.Width; x += 2) {
						// Both pixels of the pair contribute bit (3 - plane). Shifting left 4 and
						// then right (7 - plane) lands that bit at 0, so plane 0 carries bit 3 of
						// each 4-bit value.
						int shifted = pixels[raster.Offset + x] << 4;
						value |= ((shifted >> (7 - plane)) & 1) << bit;
						value |= ((pixels[raster.Offset + x + 1] >> (3 - plane)) & 1) << (bit - 1);
						// Each step fills two bits, so a byte is complete after four steps, when
						// bit reaches 1.
						if (bit == 1) {
							line[index++] = (byte)value;
							value = 0;
							bit = 7;
						} else {
							bit -= 2;
						}
					}

					// Stores a partly filled last byte when the width is not a multiple of the
					// pixels per byte.
					if (bit != 7) {
						line[index] = (byte)value;
					}

					stream.IB(line, 0, bytesPerLine);
				}
			}
		}

		private void WritePlanar8(XwdHeader header, ImGearRasterPage page, VDB stream, XY conversion) {
			ImGearArrayRef raster;
			int bytesPerLine = (int)header.Fields.BytesPerLine;
			byte[] pixels;
			byte[] line = new byte[bytesPerLine];

			for (int plane = 0; plane < header.Fields.PixmapDepth; ++plane) {
				for (int row = 0; row < page.DIB.Height; ++row) {
					int bit, value, index;

					raster = conversion.K(page.DIB, row, conversion);
					pixels = (byte[])raster.Content;
					index = value = 0;
					bit = 7;
					for (int x = 0; x < page.DIB.Width; ++x) {
						// Takes bit (7 - plane) of each pixel, most significant first, eight
						// pixels per output byte; e.g. plane 0 collects every pixel's top bit.
						value |= ((pixels[raster.Offset + x] >> (7 - plane)) & 1) << bit;
						if (bit == 0) {
							line[index++] = (byte)value;
							value = 0;
							bit = 7;
						} else {
							bit--;
						}
					}

					if (bit != 7) {
						line[index] = (byte)value;
					}

					stream.IB(line, 0, bytesPerLine);
				}
			}
		}

		private void WriteTrueColor(XwdHeader header, ImGearRasterPage page, VDB stream, XY conversion) {
			ImGearArrayRef raster;
			byte[] pixels;

			for (int row = 0; row < page.DIB.Height; ++row) {
				raster = conversion.K(page.DIB, row, conversion);

				pixels = (byte[])raster.Content;

				for (int x = 0; x < page.DIB.Width; ++x) {
					// Writes four bytes per pixel: a zero, then the three raster bytes in order.
					// This matches BitsPerPixel 32, BytesPerLine of Width * 4 and the
					// 0xFF0000/0x00FF00/0x0000FF masks set in PrepareHeader.
					stream.IB((byte) 0);
					stream.IB(pixels[raster.Offset + 3 * x]);
					stream.IB(pixels[raster.Offset + 3 * x + 1]);
					stream.IB(pixels[raster.Offset + 3 * x + 2]);
				}
			}
		}
	}
}
