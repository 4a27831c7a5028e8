/*
 * Defines the XWD header layout and how it and its colormap are parsed and emitted. XwdHeader.Read
 * sets BC to ABB.BigEndian and reads HeaderLength and Version. For version 7 it reads the 23
 * XwdFields values in declaration order, skips any bytes up to HeaderLength and fills CL from
 * ColorCount colormap records, keeping the high byte of each channel; other versions throw. Write
 * emits the same values in the same order and pads with zero bytes while GB is below HeaderLength.
 * For monochrome conversions it then appends the palette in the record layout Read consumes. The
 * header also carries the RasterReader and RasterWriter callbacks that the format class fills in
 * and invokes later.
 */
namespace A {

	using System;

	using ImageGear.Core;
	using ImageGear.Formats;

	internal partial class XwdFormat {

		/// <summary>
		/// The 23 version-7 values that follow HeaderLength and Version. Read and Write both walk
		/// them in this declaration order, and JP repeats the first eight, so a field moved here
		/// must be moved in all three.
		/// </summary>
		public struct XwdFields {
			public UInt32 PixmapFormat;
			public UInt32 PixmapDepth;
			public UInt32 PixmapWidth;
			public UInt32 PixmapHeight;
			public UInt32 XOffset;
			public UInt32 ByteOrder;
			public UInt32 BitmapUnit;
			public UInt32 BitOrder;
			public UInt32 BitmapPad;
			public UInt32 BitsPerPixel;
			public UInt32 BytesPerLine;
			public UInt32 VisualClass;
			public UInt32 RedMask;
			public UInt32 GreenMask;
			public UInt32 BlueMask;
			public UInt32 BitsPerRgb;
			public UInt32 ColormapEntries;
			public UInt32 ColorCount;
			public UInt32 WindowWidth;
			public UInt32 WindowHeight;
			public UInt32 WindowX;
			public UInt32 WindowY;
			public UInt32 WindowBorderWidth;
		}

		/// <summary>
		/// One image's header plus the raster callback chosen for it. When loading, the same
		/// instance flows from RP through UP to TP; when saving, it flows through PrepareHeader to
		/// WriteRaster.
		/// </summary>
		private class XwdHeader : IY {
			public UInt32 HeaderLength;
			public UInt32 Version;
			public XwdFields Fields;
			public ImGearResolution Resolution;
			public RasterReader Reader;
			public RasterWriter Writer;

			/// <summary>
			/// Starts with NO_ABS units and 0/1 ratios; UP copies this resolution onto the page
			/// because nothing in Read sets it from the stream.
			/// </summary>
			public XwdHeader() {
				Resolution = new ImGearResolution();
				Resolution.Units = ImGearResolutionUnits.NO_ABS;
				Resolution.XNumerator = Resolution.YNumerator = 0;
				Resolution.XDenominator = Resolution.YDenominator = 1;
			}

			/// <summary>
			/// Writes one record per color in the order Read consumes: a uint index, three ushort
			/// channels, then two single bytes.
			/// </summary>
			private void WriteColormap(VDB stream, XY conversion, ImGearRasterPage page) {
				ImGearRGBQuad[] palette = conversion.B.B;

				if (palette.Length != 0) {
					ColormapEntry entry;

					entry.Flags = 7;
					entry.Pad = 0;

					// Iterates Fields.ColorCount, not palette.Length; PrepareHeader sets 2, 16 or
					// 256 for 1, 4 and 8 bits, so the palette must hold at least that many
					// entries.
					for (int i = 0; i < Fields.ColorCount; ++i) {
						entry.Pixel = (uint)i;
						// Each 8-bit channel goes into the high byte, e.g. 0xAB becomes 0xAB00,
						// which Read's >> 8 turns back into 0xAB.
						entry.Red = (ushort)(palette[i].Red << 8);
						entry.Green = (ushort)(palette[i].Green << 8);
						entry.Blue = (ushort)(palette[i].Blue << 8);

						stream.IB(entry.Pixel);
						stream.IB(entry.Red);
						stream.IB(entry.Green);
						stream.IB(entry.Blue);
						stream.IB(entry.Flags);
						stream.IB(entry.Pad);
					}
				}
			}

			public void Write(VDB stream, XY conversion, ImGearRasterPage page) {
				stream.IB(HeaderLength);
				stream.IB(Version);

				stream.IB(Fields.PixmapFormat);
				stream.IB(Fields.PixmapDepth);
				stream.IB(Fields.PixmapWidth);
				stream.IB(Fields.PixmapHeight);
				stream.IB(Fields.XOffset);
				stream.IB(Fields.ByteOrder);
				stream.IB(Fields.BitmapUnit);
				stream.IB(Fields.BitOrder);

				stream.IB(Fields.BitmapPad);
				stream.IB(Fields.BitsPerPixel);
				stream.IB(Fields.BytesPerLine);
				stream.IB(Fields.VisualClass);
				stream.IB(Fields.RedMask);
				stream.IB(Fields.GreenMask);
				stream.IB(Fields.BlueMask);
				stream.IB(Fields.BitsPerRgb);
				stream.IB(Fields.ColormapEntries);
				stream.IB(Fields.ColorCount);

				stream.IB(Fields.WindowWidth);
				stream.IB(Fields.WindowHeight);
				stream.IB(Fields.WindowX);
				stream.IB(Fields.WindowY);
				stream.IB(Fields.WindowBorderWidth);

				Byte pad = 0;

				// Repeats a zero byte while GB is below HeaderLength, so the colormap follows the
				// padded header as Read's skip expects.
				while (stream.GB < HeaderLength) {
					stream.IB(pad);
				}

				// Only monochrome conversions get a colormap; for RGB, PrepareHeader sets
				// ColorCount to 0, so Read reads no entries.
				if (conversion.A.Value == ImGearColorSpaceIDs.CS_MONO) {
					WriteColormap(stream, conversion, page);
				}
			}

			public void Read(VDB stream) {
				// BC is set before anything is read; JP and PrepareHeader set it the same way.
				stream.BC = ABB.BigEndian;

				this.HeaderLength = (uint)stream.FC();
				this.Version = (uint)stream.FC();

				if (Version == 7) {
					Fields.PixmapFormat = (uint)stream.FC();
					Fields.PixmapDepth = (uint)stream.FC();
					Fields.PixmapWidth = (uint)stream.FC();
					Fields.PixmapHeight = (uint)stream.FC();
					Fields.XOffset = (uint)stream.FC();
					Fields.ByteOrder = (uint)stream.FC();
					Fields.BitmapUnit = (uint)stream.FC();
					Fields.BitOrder = (uint)stream.FC();

					Fields.BitmapPad = (uint)stream.FC();
					Fields.BitsPerPixel = (uint)stream.FC();
					Fields.BytesPerLine = (uint)stream.FC();
					Fields.VisualClass = (uint)stream.FC();
					Fields.RedMask = (uint)stream.FC();
					Fields.GreenMask = (uint)stream.FC();
					Fields.BlueMask = (uint)stream.FC();
					Fields.BitsPerRgb = (uint)stream.FC();
					Fields.ColormapEntries = (uint)stream.FC();
					Fields.ColorCount = (uint)stream.FC();

					Fields.WindowWidth = (uint)stream.FC();
					Fields.WindowHeight = (uint)stream.FC();
					Fields.WindowX = (uint)stream.FC();
					Fields.WindowY = (uint)stream.FC();
					Fields.WindowBorderWidth = (uint)stream.FC();

					// Caps the map at 256 entries before CL is sized from ColorCount.
					if (Fields.ColorCount > 256) {
						ImGearException.ThrowError(ImGearErrorCodes.ERR_COLORSPACE_UNSUPPORTED, MOB.B(13279),
							(int)ImGearFormats.XWD, (int)Fields.ColorCount
						);
					}

					// Skips whatever lies between the fixed fields (HeaderSize) and HeaderLength,
					// so the colormap read starts after it.
					stream.OB(this.HeaderLength - XwdFormat.HeaderSize, RDB.Current);

					CL = new ImGearRGBQuad[Fields.ColorCount];

					for (int i = 0; i < Fields.ColorCount; ++i) {
						ColormapEntry entry;

						entry.Pixel = (uint)stream.FC();
						entry.Red = (ushort)stream.DC();
						entry.Green = (ushort)stream.DC();
						entry.Blue = (ushort)stream.DC();
						entry.Flags = stream.LB();
						entry.Pad = stream.LB();

						// Keeps the high byte of each 16-bit channel, e.g. 0x8040 becomes 0x80.
						CL[i].Red = (byte)(entry.Red >> 8);
						CL[i].Green = (byte)(entry.Green >> 8);
						CL[i].Blue = (byte)(entry.Blue >> 8);
					}
				} else {
					ImGearException.ThrowError(ImGearErrorCodes.ERR_UNSUPPORTED_TYPE, MOB.B(13332),
						(int)ImGearFormats.XWD, (int)Version);
				}
			}

			public override ImGearCompressions ZK {
				get {
					return ImGearCompressions.NONE;
				}
			}
		}

		/// <summary>
		/// One colormap record; Read and WriteColormap handle its fields in this order.
		/// </summary>
		public struct ColormapEntry {
			public UInt32 Pixel;
			public UInt16 Red;
			public UInt16 Green;
			public UInt16 Blue;
			public byte Flags;
			public byte Pad;
		}

		private class XwdOptions : BY {
			public XwdOptions() {
			}
		}

		/// <summary>
		/// RightShift brings a channel's masked bits down to bit 0, and LeftShift then widens them
		/// to 8 bits; ComputeMaskShift fills both.
		/// </summary>
		public struct MaskShift {
			public int Mask;
			public int RightShift;
			public int LeftShift;
		}

		public struct ColorMasks {
			public MaskShift Red;
			public MaskShift Green;
			public MaskShift Blue;
		}

		// Read / write callbacks
		private delegate void RasterReader(VDB stream, ImGearRasterPage page, XwdHeader hdr);
		/// <summary>
		/// UP stores a RasterReader from GetReader and TP calls it; PrepareHeader stores a
		/// RasterWriter from GetWriter and WriteRaster calls it.
		/// </summary>
		private delegate void RasterWriter(XwdHeader hdr, ImGearRasterPage page, VDB stream, XY convInfo);
	}

}
