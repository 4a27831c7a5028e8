/*
 * Reads and writes TGA images as raster pages. RP parses the 18-byte header, the image ID and the
 * colour map through ReadPalette. It then reads the 26 bytes at the end of the file as a footer,
 * and only when its signature matches does it follow the footer and extension offsets to the other
 * blocks. The resulting TgaPageInfo is the state shared by the later calls, so RP must run before
 * UP, which builds an empty page of the matching colour space and depths, and before TP, which
 * fills that page row by row from DataOffset. ZP, BQ and AQ repeat this path for the postage
 * stamp. On the save side EQ runs WriteHeader, then WritePixels, then writes the trailing
 * extension blocks and the footer.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
	internal partial class TgaFormat : LY
	{
		/// <summary>
		/// Parsed fixed header of 18 bytes: three single bytes, two 16-bit colour-map values, the
		/// entry-size byte, four 16-bit geometry values, then depth and descriptor. JP's byte
		/// indices match this layout: byte 1 is the map type, byte 2 the image type, byte 7 the
		/// entry size and byte 16 the depth.
		/// </summary>
		public struct TgaHeader
		{
			public byte IdLength;

			public byte ColorMapType;

			public byte ImageType;

			public int ColorMapStart;

			public int ColorMapLength;

			public byte ColorMapEntrySize;

			public int XOrigin;

			public int YOrigin;

			public int Width;

			public int Height;

			public byte PixelDepth;

			/// <summary>
			/// Bits 4 and 5 give the pixel origin that WritePixels and TP use for row and column
			/// order. UP treats any nonzero value in the low four bits as an alpha or extra bit for
			/// 15- and 16-bit images.
			/// </summary>
			public byte Descriptor;
		}

		public struct TgaImageId
		{
			/// <summary>
			/// Holds IdLength bytes when IdLength is above zero, and stays null otherwise.
			/// </summary>
			public byte[] Data;
		}

		/// <summary>
		/// One developer-directory entry. ReadDeveloperDirectory reads Size bytes at Offset into
		/// Data only after it checks that both values lie inside the file.
		/// </summary>
		public struct TgaTag
		{
			public int Id;

			public long Offset;

			public long Size;

			public byte[] Data;
		}

		public struct TgaDeveloperDirectory
		{
			public int Count;

			public TgaFormat.TgaTag[] Tags;
		}

		/// <summary>
		/// Filled in on-disk order by ReadExtension, starting at the footer's ExtensionOffset. The
		/// text fields are fixed byte arrays of 41, 324, 41 and 41 bytes. A zero offset for the
		/// colour-correction, postage-stamp or scan-line block means RP skips reading that block.
		/// </summary>
		public struct TgaExtension
		{
			public int Size;

			public byte[] AuthorName;

			public byte[] AuthorComment;

			public int StampMonth;

			public int StampDay;

			public int StampYear;

			public int StampHour;

			public int StampMinute;

			public int StampSecond;

			public byte[] JobName;

			public int JobHour;

			public int JobMinute;

			public int JobSecond;

			public byte[] SoftwareId;

			public int SoftwareVersion;

			public byte SoftwareVersionLetter;

			public long KeyColor;

			public int AspectNumerator;

			public int AspectDenominator;

			public int GammaNumerator;

			public int GammaDenominator;

			public long ColorCorrectionOffset;

			public long PostageStampOffset;

			public long ScanLineOffset;

			public byte AttributesType;

			public byte PostageStampWidth;

			public byte PostageStampHeight;

			/// <summary>
			/// Holds 1024 values when ReadColorCorrectionTable completes, and stays null otherwise.
			/// </summary>
			public int[] ColorCorrectionTable;
		}

		/// <summary>
		/// Read from the last 26 bytes of the file: two 4-byte offsets, then the signature bytes
		/// that RP compares to decide HasFooter.
		/// </summary>
		public struct TgaFooter
		{
			public long ExtensionOffset;

			public long DeveloperDirectoryOffset;

			public byte[] Signature;
		}

		public struct TgaFileData
		{
			public TgaFormat.TgaHeader Header;

			public TgaFormat.TgaImageId ImageId;

			public TgaFormat.TgaDeveloperDirectory DeveloperDirectory;

			public TgaFormat.TgaExtension Extension;

			public TgaFormat.TgaFooter Footer;
		}

		/// <summary>
		/// Carries the parsed data from RP to UP, TP and ZP. DataOffset marks where pixel data
		/// starts, just after the image ID and colour map. FileSize is the bound for the
		/// developer-directory checks.
		/// </summary>
		public class TgaPageInfo : IY
		{
			public TgaFileData Tga;

			public long DataOffset;

			public bool HasFooter;

			public long FileSize;

			public override ImGearCompressions ZK
			{
				get
				{
					// The AUTO starting value never survives, because every image type leads to
					// either RLE or NONE.
					ImGearCompressions result = ImGearCompressions.AUTO;
					switch (Tga.Header.ImageType)
					{
					// Types 9, 10 and 11 are the run-length encoded variants of types 1, 2 and 3.
					// Every other value, including unknown ones, reports NONE.
					case 9:
					case 10:
					case 11:
						result = ImGearCompressions.RLE;
						break;
					default:
						result = ImGearCompressions.NONE;
						break;
					}
					return result;
				}
			}
		}

		/// <summary>
		/// When ImageId is null, WriteHeader writes a single space byte and stores it back into
		/// this object. EQ always overwrites UseRle from its compression argument.
		/// </summary>
		public class TgaSaveParameters : BY
		{
			public byte[] ImageId;

			public bool UseRle;
		}

		/// <summary>
		/// Wraps a page info that ZP has redirected to the postage stamp. Its compression follows
		/// from that page's image type, which ZP has already turned into an uncompressed type.
		/// </summary>
		public class TgaThumbnailInfo : JY
		{
			public TgaFormat.TgaPageInfo Page;

			public override ImGearCompressions ZK => Page.ZK;
		}

		private string footerSignature = MOB.B(7669);

		private string softwareId = MOB.B(7706);

		/// <summary>
		/// JP inspects the header bytes only when stream.JB is larger than this value.
		/// </summary>
		private int headerSize = 18;

		public TgaFormat()
		{
			InitializeFormatInfo();
			RegisterControlParameters();
		}

		private void RegisterControlParameters()
		{
			G.B(new ImGearControlParameter(MOB.B(7314), IBB.A(MOB.B(7329))));
		}

		private void InitializeFormatInfo()
		{
			this.A = ImGearFormats.TGA;
			B = MOB.B(7332);
			C = MOB.B(7339);
			D = MOB.B(7372);
		}

		public override BY PP()
		{
			return new TgaSaveParameters();
		}

		public override int WO(VDB stream, BY parameters)
		{
			return 1;
		}

		/// <summary>
		/// Lists the accepted layouts in this order: 8-bit indexed, 5-bit RGB, 5-5-5-1 RGBA and
		/// RGBEx, then 8-bit RGB, RGBA and RGBEx. The switch in WriteHeader handles summed depths
		/// of 1, 8, 15, 16, 24 and 32.
		/// </summary>
		public override XY GQ(ImGearRasterPage page, BY parameters, ImGearCompressions compression, ImGearSaveOptions options, bool convert)
		{
			ArrayList formats = new ArrayList();
			formats.Add(new EZ(ImGearColorSpaceIDs.I, 8, 0, null));
			formats.Add(new EZ(ImGearColorSpaceIDs.RGB, 5, 0, null));
			formats.Add(new EZ(ImGearColorSpaceIDs.RGBA, new int[4] { 5, 5, 5, 1 }, null, EZ.Identity));
			formats.Add(new EZ(ImGearColorSpaceIDs.RGBEx, new int[4] { 5, 5, 5, 1 }, null, EZ.Identity));
			formats.Add(new EZ(ImGearColorSpaceIDs.RGB, 8, 0, null));
			formats.Add(new EZ(ImGearColorSpaceIDs.RGBA, 8, 0, null));
			formats.Add(new EZ(ImGearColorSpaceIDs.RGBEx, 8, 0, null));
			return GZ.U((ImGearPage)page, formats, options, convert);
		}

		/// <summary>
		/// Adds up every entry of format.C. For example, entries {5,5,5,1} give 16 and three
		/// entries of 8 give 24.
		/// </summary>
		private int GetBitDepth(XY format)
		{
			int bitDepth = 0;
			for (int i = 0; i < format.C.Length; i++)
			{
				bitDepth += format.C[i];
			}
			return bitDepth;
		}

		/// <summary>
		/// Fills info.Tga.Header from the page and the format, then passes the header fields, the
		/// image ID and the colour map to the stream. WritePixels depends on the Descriptor set
		/// here for its row and column order, so this method must run first.
		/// </summary>
		private void WriteHeader(ImGearRasterPage page, VDB stream, TgaSaveParameters parameters, XY format, TgaPageInfo info)
		{
			stream.BC = (ABB)0;
			if (parameters.ImageId == null)
			{
				// A missing ID becomes one space byte with IdLength 1, so the ID field written
				// below is never empty.
				info.Tga.Header.IdLength = 1;
				parameters.ImageId = new byte[1] { 32 };
			}
			else
			{
				// The length stored is one more than the ID array, capped at 255 to fit the byte.
				// For example, a 10-byte ID gives 11, and the loop below writes a zero for the
				// eleventh byte.
				info.Tga.Header.IdLength = (byte)((parameters.ImageId.Length + 1 < 255) ? (parameters.ImageId.Length + 1) : 255);
			}
			int bitDepth = GetBitDepth(format);
			info.Tga.Header.XOrigin = 0;
			info.Tga.Header.YOrigin = 0;
			info.Tga.Header.Width = ((ImGearPage)page).DIB.Width;
			info.Tga.Header.Height = ((ImGearPage)page).DIB.Height;
			// Bit 0x20 is always set, so WritePixels computes bottomUp as false and emits rows
			// from the top. The attribute bits are 8 for a 32-bit format with alpha or extra, 1
			// for other such formats such as 5-5-5-1, and 0 when there is no alpha or extra
			// channel.
			info.Tga.Header.Descriptor = (byte)(0x20u | ((!format.A.ContainsAlpha && !format.A.ContainsExtra) ? 0u : ((bitDepth == 32) ? 8u : 1u)));
			// The entry size is always 24, which matches the three bytes (blue, green, red)
			// written per palette entry below, even for formats without a colour map.
			info.Tga.Header.ColorMapEntrySize = 24;
			switch (bitDepth)
			{
			// A 1-bit image is declared as 8-bit colour-mapped data with a two-entry map, because
			// WritePixels widens each bit to a byte.
			case 1:
				info.Tga.Header.ImageType = (byte)(parameters.UseRle ? 9u : 1u);
				info.Tga.Header.ColorMapType = 1;
				info.Tga.Header.PixelDepth = 8;
				info.Tga.Header.ColorMapStart = 0;
				info.Tga.Header.ColorMapLength = 2;
				break;
			case 8:
				info.Tga.Header.PixelDepth = 8;
				info.Tga.Header.ImageType = (byte)(parameters.UseRle ? 9u : 1u);
				info.Tga.Header.ColorMapType = 1;
				info.Tga.Header.ColorMapStart = 0;
				info.Tga.Header.ColorMapLength = 256;
				break;
			// Direct-colour depths get type 10 with RLE or 2 without, no colour map, and a
			// PixelDepth equal to the summed channel depth.
			case 15:
			case 16:
			case 24:
			case 32:
				info.Tga.Header.ImageType = (byte)(parameters.UseRle ? 10u : 2u);
				info.Tga.Header.ColorMapType = 0;
				info.Tga.Header.PixelDepth = (byte)bitDepth;
				break;
			}
			stream.IB(info.Tga.Header.IdLength);
			stream.IB(info.Tga.Header.ColorMapType);
			stream.IB(info.Tga.Header.ImageType);
			stream.IB((short)info.Tga.Header.ColorMapStart);
			stream.IB((short)info.Tga.Header.ColorMapLength);
			stream.IB(info.Tga.Header.ColorMapEntrySize);
			stream.IB((short)info.Tga.Header.XOrigin);
			stream.IB((short)info.Tga.Header.YOrigin);
			stream.IB((short)info.Tga.Header.Width);
			stream.IB((short)info.Tga.Header.Height);
			stream.IB(info.Tga.Header.PixelDepth);
			stream.IB(info.Tga.Header.Descriptor);
			// Writes exactly IdLength bytes: the ID bytes first, then zeros for any position past
			// the end of the array.
			if (info.Tga.Header.IdLength > 0 && parameters.ImageId != null)
			{
				for (int i = 0; i < info.Tga.Header.IdLength; i++)
				{
					stream.IB(i < parameters.ImageId.Length ? parameters.ImageId[i] : (byte)0);
				}
			}
			ImGearRGBQuad[] palette = format.B.B;
			// Only colour-mapped output writes a palette. A null palette ends the save with
			// CANT_SAVE_FORMAT.
			if (info.Tga.Header.ColorMapType > 0)
			{
				if (palette == null)
				{
					ImGearException.ThrowError(ImGearErrorCodes.CANT_SAVE_FORMAT, MOB.B(7397));
				}
				// A palette whose size differs from ColorMapLength minus ColorMapStart (2 or 256)
				// goes to ImGearWarning.D rather than ThrowError, and the loop still writes
				// palette.Length entries.
				if (info.Tga.Header.ColorMapLength - info.Tga.Header.ColorMapStart != palette.Length)
				{
					ImGearWarning.D(ImGearErrorCodes.CANT_READ_PIXELS, MOB.B(7446));
				}
				for (int j = 0; j < palette.Length; j++)
				{
					stream.IB(palette[j].Blue);
					stream.IB(palette[j].Green);
					stream.IB(palette[j].Red);
				}
			}
		}

		/// <summary>
		/// Mirrors the count*itemSize bytes from offset one byte at a time. Items come out in
		/// reverse order and the bytes inside each item are reversed too, so [a0 a1 a2 b0 b1 b2]
		/// becomes [b2 b1 b0 a2 a1 a0]. With an odd count the middle item is left as it was. With
		/// itemSize 1 this is a plain reversal.
		/// </summary>
		private void ReverseRow(byte[] buffer, int count, int itemSize, int offset)
		{
			byte[] item = new byte[itemSize];
			int half = count / 2;
			int total = count * itemSize;
			for (int i = 0; i < half; i++)
			{
				for (int j = 0; j < item.Length; j++)
				{
					item[j] = buffer[offset + itemSize * i + j];
					buffer[offset + itemSize * i + j] = buffer[offset + total - 1 - (itemSize * i + j)];
					buffer[offset + total - 1 - (itemSize * i + j)] = item[j];
				}
			}
		}

		/// <summary>
		/// Packs count pixels of `channels` bytes each, read from source at offset, into two bytes
		/// per pixel written to target from index 0. Channel 0 lands in bits 10 to 14, channel 1 in
		/// bits 5 to 9, channel 2 in bits 0 to 4, and for four channels any nonzero fourth value
		/// sets bit 15. For example, 5-bit values 31, 31, 31 give a low byte of 0xFF and a high
		/// byte of 0x7F.
		/// </summary>
		private void PackRgb555(byte[] target, byte[] source, int offset, int channels, int count)
		{
			int position = 0;
			int pixel = 0;
			for (int i = 0; i < count; i++)
			{
				pixel = offset + channels * i;
				target[position] = (byte)((source[pixel + 1] << 5) | source[pixel + 2]);
				position++;
				target[position] = 0;
				if (channels == 4)
				{
					target[position] = ((source[pixel + 3] > 0) ? ((byte)128) : ((byte)0));
				}
				target[position] |= (byte)((source[pixel] << 2) | (source[pixel + 1] >> 3));
				position++;
			}
		}

		/// <summary>
		/// Converts each raster row from format.K into TGA byte order and then writes it, either
		/// through PackBitsEncoder.EncodeRows or directly as `length` bytes. The conversion widens
		/// 1-bit rows to one byte per pixel, packs 15- and 16-bit rows into words, and swaps the
		/// first and third bytes of each 24- or 32-bit pixel. Rows are mirrored when the descriptor
		/// asks for right-to-left order.
		/// </summary>
		private void WritePixels(ImGearRasterPage page, VDB stream, TgaSaveParameters parameters, XY format, TgaPageInfo info)
		{
			int bitDepth = GetBitDepth(format);
			// These are the same origin bits TP decodes. A clear bit 5 means the file's first row
			// is the bottom of the image.
			int origin = info.Tga.Header.Descriptor >> 4 & 3;
			bool bottomUp = (origin & 2) <= 0;
			bool rightToLeft = (origin & 1) != 0;
			ImGearDIB dib = ((ImGearPage)page).DIB;
			// Converts width times depth in bits to whole bytes. For example, width 10 at 24 bits
			// gives (240+7)&-8 = 240 bits, which is 30 bytes, and width 10 at 1 bit gives 2 bytes.
			int rowSize = (dib.Width * bitDepth + 7 & -8) >> 3;
			int packedSize = 0;
			byte[] packed;
			byte[] row = new byte[1];
			Annotations.Model.PackBitsEncoder encoder = new Annotations.Model.PackBitsEncoder();
			byte swap;
			int wordRowSize = 0;
			int wordOffset = 0;
			byte[] wordRow = new byte[1];
			// 15- and 16-bit rows are built in their own buffer of two bytes per pixel, always
			// starting at index 0.
			if (bitDepth == 15 || bitDepth == 16)
			{
				wordRowSize = dib.Width * 2;
				wordRow = new byte[wordRowSize];
			}
			else if (bitDepth == 1)
			{
				// For 1-bit images, packedSize keeps the packed byte count, and rowSize becomes
				// one byte per pixel rounded up to a multiple of 4. For example, width 10 gives
				// (80+31)&-32 = 96 bits, which is 12 bytes.
				packedSize = rowSize;
				rowSize = (dib.Width * 8 + 31 & -32) >> 3;
				row = new byte[(dib.Width * 8 + 7 & -8) >> 3];
			}
			packed = new byte[rowSize];
			for (int y = 0; y < dib.Height; y++)
			{
				// With bottomUp set, the loop starts at the last raster row so that the bottom of
				// the image is written first.
				ImGearArrayRef raster = format.K(dib, bottomUp ? (dib.Height - y - 1) : y, format);
				if (bitDepth == 1)
				{
					GDB.S((int[])(object)raster.Content, packed, raster.Offset, packedSize);
				}
				else if (bitDepth != 15 && bitDepth != 16)
				{
					// Cloning the raster content lets the channel swap and the mirroring below
					// change a copy instead of the page's own raster.
					row = (byte[])raster.Content.Clone();
				}
				int bytesPerPixel = 0;
				switch (bitDepth)
				{
				case 1:
				{
					// Reads the bits from the most significant bit down. Each output byte is the
					// top bit of `bits`, which is 0 or 1, and after every eighth pixel the next
					// packed byte is loaded.
					int next = 1;
					byte bits = packed[raster.Offset];
					for (int x = 0; x < dib.Width; x++)
					{
						row[x] = (byte)(bits >> 7);
						if ((x & 7) == 7)
						{
							bits = packed[next++];
						}
						else
						{
							bits <<= 1;
						}
					}
					bytesPerPixel = 1;
					if (rightToLeft)
					{
						ReverseRow(row, dib.Width, bytesPerPixel, raster.Offset);
					}
					break;
				}
				case 15:
				case 16:
					// The channel count passed in is the number of entries in format.C, so 3 for
					// 5-5-5 and 4 for 5-5-5-1. The fourth channel only contributes bit 15.
					PackRgb555(wordRow, (byte[])(object)raster.Content, raster.Offset, format.C.Length, dib.Width);
					bytesPerPixel = 2;
					if (rightToLeft)
					{
						ReverseRow(wordRow, dib.Width, bytesPerPixel, 0);
					}
					break;
				case 8:
					bytesPerPixel = 1;
					if (rightToLeft)
					{
						ReverseRow(row, dib.Width, bytesPerPixel, raster.Offset);
					}
					break;
				case 24:
					// Swaps the first and third byte of each pixel so that RGB becomes the BGR
					// order used in TGA files. The 32-bit case below does the same and leaves the
					// fourth byte in place.
					for (int x = 0; x < dib.Width; x++)
					{
						swap = row[raster.Offset + 3 * x];
						row[raster.Offset + 3 * x] = row[raster.Offset + 3 * x + 2];
						row[raster.Offset + 3 * x + 2] = swap;
					}
					bytesPerPixel = 3;
					if (rightToLeft)
					{
						ReverseRow(row, dib.Width, bytesPerPixel, raster.Offset);
					}
					break;
				case 32:
					for (int x = 0; x < dib.Width; x++)
					{
						swap = row[raster.Offset + 4 * x];
						row[raster.Offset + 4 * x] = row[raster.Offset + 4 * x + 2];
						row[raster.Offset + 4 * x + 2] = swap;
					}
					bytesPerPixel = 4;
					if (rightToLeft)
					{
						ReverseRow(row, dib.Width, bytesPerPixel, raster.Offset);
					}
					break;
				}
				int offset;
				int length;
				byte[] data;
				// Word rows are sent from index 0 with width*2 bytes. All other rows are sent from
				// raster.Offset with rowSize bytes.
				if (bitDepth == 15 || bitDepth == 16)
				{
					offset = wordOffset;
					length = wordRowSize;
					data = wordRow;
				}
				else
				{
					offset = raster.Offset;
					length = rowSize;
					data = row;
				}
				if (parameters.UseRle)
				{
					// The RLE path passes the width and bytesPerPixel rather than a byte length,
					// so pixel runs are formed in whole pixels.
					encoder.EncodeRows(Palettes.BinaryStream.OpenStream(stream.FB), data, offset, dib.Width, bytesPerPixel);
				}
				else
				{
					stream.IB(data, offset, length);
				}
			}
		}

		/// <summary>
		/// Fills all of target: bytes from source first, then spaces (32) for the rest. A null
		/// source gives a target of spaces only, and a longer source is cut to the target length.
		/// </summary>
		private void CopyPadded(byte[] target, byte[] source)
		{
			for (int i = 0; i < target.Length; i++)
			{
				if (source != null)
				{
					if (i < source.Length)
					{
						target[i] = source[i];
					}
					else
					{
						target[i] = 32;
					}
				}
				else
				{
					target[i] = 32;
				}
			}
		}

		/// <summary>
		/// Only the three listed colour-space values set AttributesType. Any other value leaves the
		/// field as it was, which is 0 in a fresh TgaPageInfo. When reading, UP maps attribute
		/// types 1 and 2 to RGBEx and 4 to RGBPA.
		/// </summary>
		private void SetAttributesType(ref TgaExtension extension, ImGearColorSpaceIDs colorSpace)
		{
			switch ((int)colorSpace)
			{
			case 257:
				extension.AttributesType = 3;
				return;
			case 513:
				extension.AttributesType = 4;
				return;
			case 1025:
				extension.AttributesType = 2;
				return;
			}
		}

		public override void EQ(ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes mode, ImGearSaveOptions options, BY parameters)
		{
			TgaSaveParameters saveParameters = (TgaSaveParameters)parameters;
			// UseRle is set before the compression check, so a rejected compression value still
			// changes the parameters object before ThrowError runs.
			if (compression == ImGearCompressions.RLE)
			{
				saveParameters.UseRle = true;
			}
			else
			{
				saveParameters.UseRle = false;
			}
			if (compression != ImGearCompressions.NONE && compression != ImGearCompressions.RLE)
			{
				ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, MOB.B(7503));
			}
			// The format object is disposed when this block ends, so every step that reads it must
			// stay inside.
			using (XY format = base.GQ(page, parameters, compression, options))
			{
				if (format == null)
				{
					ImGearException.ThrowError(ImGearErrorCodes.CANT_SAVE_FORMAT, MOB.B(31), 19, (int)compression);
				}
				TgaPageInfo info = new TgaPageInfo();
				// SetAttributesType must run after the new info is created, because WriteExtension
				// later writes the AttributesType it sets.
				KW(page, saveParameters, info);
				SetAttributesType(ref info.Tga.Extension, format.A.Value);
				// The order header, then pixels, then trailing blocks is required because
				// extensionOffset below is taken from the stream position after everything written
				// before it.
				WriteHeader(page, stream, saveParameters, format, info);
				WritePixels(page, stream, saveParameters, format, info);
				int firstExtensionOffset = 0;
				ushort softwareVersion;
				ushort extensionSize = 495;
				byte keyBlue = 0;
				byte versionLetter = 32;
				byte keyGreen = 0;
				byte keyRed = 0;
				byte keyAlpha = 0;
				byte[] zeros = new byte[424];
				ImGearResolution resolution = (ImGearResolution)(object)((ImGearPage)page).DIB.ImageResolution;
				// The resolution is converted to inches first, and its X and Y numerators are then
				// narrowed to ushort as the aspect values.
				resolution.ConvertUnits(ImGearResolutionUnits.INCHES);
				ushort aspectX = (ushort)resolution.XNumerator;
				ushort aspectY = (ushort)resolution.YNumerator;
				softwareVersion = 0;
				// These writes follow the field widths ReadExtension reads. First comes the size
				// 495, then 424 zero bytes covering the author name (41), the comment (324), six
				// timestamp values, the job name (41) and three job-time values. Next is the
				// software ID padded to 41 bytes, the version and its letter, four key-colour
				// bytes, the two aspect values, and 17 zero bytes covering gamma, the three block
				// offsets and the attribute byte.
				stream.IB(extensionSize);
				for (int i = 0; i < zeros.Length; i++)
				{
					zeros[i] = 0;
				}
				stream.IB(zeros);
				stream.IB(IBB.A(softwareId));
				stream.IB(zeros, 0, 41 - softwareId.Length);
				stream.IB(softwareVersion);
				stream.IB(versionLetter);
				stream.IB(keyBlue);
				stream.IB(keyGreen);
				stream.IB(keyRed);
				stream.IB(keyAlpha);
				stream.IB(aspectX);
				stream.IB(aspectY);
				stream.IB(zeros, 0, 17);
				// A zero extension offset, four zero bytes and the signature come next, giving a
				// 26-byte footer shape with both offsets zero.
				stream.IB(firstExtensionOffset);
				stream.IB(zeros, 0, 4);
				stream.IB(IBB.A(footerSignature));
				int developerDirectoryOffset = 0;
				// extensionOffset records the stream position before WriteExtension. The final
				// footer stores it with a zero developer-directory offset, and RP reads only the
				// last 26 bytes of a file.
				int extensionOffset = (int)stream.GB;
				WriteExtension(stream, info);
				stream.IB(extensionOffset);
				stream.IB(developerDirectoryOffset);
				stream.IB(IBB.A(footerSignature));
			}
		}

		/// <summary>
		/// Writes info.Tga.Extension in the same order ReadExtension reads it, with numeric fields
		/// narrowed to short or int. The byte-array fields are passed as they are.
		/// </summary>
		private void WriteExtension(VDB stream, TgaPageInfo info)
		{
			stream.IB((short)info.Tga.Extension.Size);
			stream.IB(info.Tga.Extension.AuthorName);
			stream.IB(info.Tga.Extension.AuthorComment);
			stream.IB((short)info.Tga.Extension.StampMonth);
			stream.IB((short)info.Tga.Extension.StampDay);
			stream.IB((short)info.Tga.Extension.StampYear);
			stream.IB((short)info.Tga.Extension.StampHour);
			stream.IB((short)info.Tga.Extension.StampMinute);
			stream.IB((short)info.Tga.Extension.StampSecond);
			stream.IB(info.Tga.Extension.JobName);
			stream.IB((short)info.Tga.Extension.JobHour);
			stream.IB((short)info.Tga.Extension.JobMinute);
			stream.IB((short)info.Tga.Extension.JobSecond);
			stream.IB(info.Tga.Extension.SoftwareId);
			stream.IB((short)info.Tga.Extension.SoftwareVersion);
			stream.IB(info.Tga.Extension.SoftwareVersionLetter);
			stream.IB((int)info.Tga.Extension.KeyColor);
			stream.IB((short)info.Tga.Extension.AspectNumerator);
			stream.IB((short)info.Tga.Extension.AspectDenominator);
			stream.IB((short)info.Tga.Extension.GammaNumerator);
			stream.IB((short)info.Tga.Extension.GammaDenominator);
			stream.IB((int)info.Tga.Extension.ColorCorrectionOffset);
			stream.IB((int)info.Tga.Extension.PostageStampOffset);
			stream.IB((int)info.Tga.Extension.ScanLineOffset);
			stream.IB(info.Tga.Extension.AttributesType);
		}

		/// <summary>
		/// Chooses the colour space and channel depths from PixelDepth and ImageType, then creates
		/// an empty page of the header's width and height for TP to fill. Depth 1 gives 1-bit grey.
		/// Depths 0 to 8 give indexed. Depths 9 to 14, or 15 and 16 with type 3, give
		/// single-channel grey. Other 15- and 16-bit images give 5-5-5 or 5-5-5-1. Depths 17 to 31
		/// give 8-8-8 RGB, and 32 gives RGBA.
		/// </summary>
		public override ImGearRasterPage UP(IY info)
		{
			TgaPageInfo pageInfo = (TgaPageInfo)info;
			ImGearResolution resolution = default(ImGearResolution);
			resolution.YDenominator = (resolution.XDenominator = 1);
			int[] depths = new int[1] { 8 };
			ImGearColorSpaceIDs colorSpace = ImGearColorSpaceIDs.NONE;
			resolution.Units = ImGearResolutionUnits.NO_ABS;
			resolution.XNumerator = (resolution.YNumerator = 0);
			// An aspect value counts only when a valid footer has a nonzero extension offset. Both
			// numerators then take AspectNumerator in inches over a denominator of 1. Otherwise
			// the resolution stays at zero with NO_ABS units.
			if (pageInfo.HasFooter && pageInfo.Tga.Footer.ExtensionOffset > 0 && pageInfo.Tga.Extension.AspectNumerator > 0)
			{
				resolution.Units = ImGearResolutionUnits.INCHES;
				resolution.YNumerator = (resolution.XNumerator = pageInfo.Tga.Extension.AspectNumerator);
			}
			if (pageInfo.Tga.Header.PixelDepth == 1)
			{
				depths = new int[1] { 1 };
				colorSpace = ImGearColorSpaceIDs.Gy;
			}
			else if (pageInfo.Tga.Header.PixelDepth <= 8)
			{
				depths = new int[1] { pageInfo.Tga.Header.PixelDepth };
				colorSpace = ImGearColorSpaceIDs.I;
			}
			else if (pageInfo.Tga.Header.PixelDepth < 15 || (pageInfo.Tga.Header.PixelDepth == 16 && 3 == pageInfo.Tga.Header.ImageType) || (pageInfo.Tga.Header.PixelDepth == 15 && 3 == pageInfo.Tga.Header.ImageType))
			{
				depths = new int[1] { pageInfo.Tga.Header.PixelDepth };
				colorSpace = ImGearColorSpaceIDs.Gy;
			}
			else if (16 == pageInfo.Tga.Header.PixelDepth || 15 == pageInfo.Tga.Header.PixelDepth)
			{
				// Any nonzero value in the descriptor's low four bits adds a one-bit fourth
				// channel.
				if ((pageInfo.Tga.Header.Descriptor & 0xF) > 0)
				{
					depths = new int[4] { 5, 5, 5, 1 };
					switch (pageInfo.Tga.Extension.AttributesType)
					{
					case 1:
					case 2:
						colorSpace = ImGearColorSpaceIDs.RGBEx;
						break;
					case 4:
						colorSpace = ImGearColorSpaceIDs.RGBPA;
						break;
					default:
						colorSpace = ImGearColorSpaceIDs.RGBA;
						break;
					}
				}
				else
				{
					depths = new int[3] { 5, 5, 5 };
					colorSpace = ImGearColorSpaceIDs.RGB;
				}
			}
			else if (pageInfo.Tga.Header.PixelDepth < 32)
			{
				depths = new int[3] { 8, 8, 8 };
				colorSpace = ImGearColorSpaceIDs.RGB;
			}
			else if (32 == pageInfo.Tga.Header.PixelDepth)
			{
				depths = new int[4] { 8, 8, 8, 8 };
				colorSpace = ImGearColorSpaceIDs.RGBA;
			}
			ImGearRasterPage rasterPage = new ImGearRasterPage(pageInfo.Tga.Header.Width, pageInfo.Tga.Header.Height, new ImGearColorSpace(colorSpace), depths, false);
			rasterPage.DIB.ImageResolution = (IImGearResolution)resolution;
			((ImGearPage)rasterPage).Metadata.Child = pageInfo.AL;
			return rasterPage;
		}

		/// <summary>
		/// Returns true when the final 18 bytes equal the footer signature. Otherwise it checks the
		/// header bytes. Types 1 and 9 need a colour map and depth 8. Types 2 and 10 need no map,
		/// or a map whose entry size equals the depth, plus a depth of 8, 15, 16, 24 or 32. Types 3
		/// and 11 need no map and a depth of 1 or 8 to 16. Any other type returns false.
		/// </summary>
		public override bool JP(VDB stream)
		{
			if (!stream.KB(18L))
			{
				return false;
			}
			byte[] buffer = new byte[18];
			stream.BC = (ABB)0;
			stream.OB(-18L, (RDB)2);
			stream.MB(buffer, 0, buffer.Length);
			byte[] signature = IBB.A(footerSignature);
			bool result = false;
			if (signature != null && signature.SequenceEqual(buffer))
			{
				result = true;
			}
			else if (stream.JB > headerSize)
			{
				buffer = new byte[headerSize];
				stream.OB(0L, (RDB)0);
				stream.MB(buffer, 0, buffer.Length);
				switch (buffer[2])
				{
				case 1:
				case 9:
					result = buffer[1] == 1 && buffer[16] == 8;
					break;
				case 2:
				case 10:
					result = (buffer[1] == 0 || (buffer[1] == 1 && buffer[7] == buffer[16])) && (buffer[16] == 8 || buffer[16] == 15 || buffer[16] == 16 || buffer[16] == 24 || buffer[16] == 32);
					break;
				case 3:
				case 11:
					// For example, a header with map type 0, type 3 and depth 12 passes this
					// check, while depth 17 does not.
					result = buffer[1] == 0 && (buffer[16] == 1 || (buffer[16] > 7 && buffer[16] < 17));
					break;
				}
			}
			return result;
		}

		private static void AddLeaf(ImGearMetadataTree tree, int id, object value, ImGearNativeDataTypes type, bool flag)
		{
			// Every leaf and tree built here uses the same metadata format value, 19.
			tree.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)19, id, value, type, flag));
		}

		/// <summary>
		/// The header subtree has id 1 and holds leaves 2 to 13 in field order. Only the Descriptor
		/// leaf passes false as the final flag.
		/// </summary>
		private ImGearMetadataTree CreateMetadata(TgaHeader header)
		{
			ImGearMetadataTree tree = new ImGearMetadataTree((ImGearMetadataFormats)19, 1);
			AddLeaf(tree, 2, header.IdLength, ImGearNativeDataTypes.UINT8, true);
			AddLeaf(tree, 3, header.ColorMapType, ImGearNativeDataTypes.UINT8, true);
			AddLeaf(tree, 4, header.ImageType, ImGearNativeDataTypes.UINT8, true);
			AddLeaf(tree, 5, (ushort)header.ColorMapStart, ImGearNativeDataTypes.UINT16, true);
			AddLeaf(tree, 6, (ushort)header.ColorMapLength, ImGearNativeDataTypes.UINT16, true);
			AddLeaf(tree, 7, header.ColorMapEntrySize, ImGearNativeDataTypes.UINT8, true);
			AddLeaf(tree, 8, header.XOrigin, ImGearNativeDataTypes.UINT16, true);
			AddLeaf(tree, 9, header.YOrigin, ImGearNativeDataTypes.UINT16, true);
			AddLeaf(tree, 10, header.Width, ImGearNativeDataTypes.UINT16, true);
			AddLeaf(tree, 11, header.Height, ImGearNativeDataTypes.UINT16, true);
			AddLeaf(tree, 12, header.PixelDepth, ImGearNativeDataTypes.UINT8, true);
			AddLeaf(tree, 13, header.Descriptor, ImGearNativeDataTypes.UINT8, false);
			return tree;
		}

		private ImGearMetadataTree CreateMetadata(TgaFooter footer)
		{
			// The footer subtree has id 14, with leaves 15 to 17.
			ImGearMetadataTree tree = new ImGearMetadataTree((ImGearMetadataFormats)19, 14);
			AddLeaf(tree, 15, footer.ExtensionOffset, ImGearNativeDataTypes.UINT32, true);
			AddLeaf(tree, 16, footer.DeveloperDirectoryOffset, ImGearNativeDataTypes.UINT32, true);
			AddLeaf(tree, 17, footer.Signature, ImGearNativeDataTypes.STRING, true);
			return tree;
		}

		private ImGearMetadataTree CreateMetadata(TgaExtension extension)
		{
			// The extension subtree has id 18. The Size leaf uses id 119, and the remaining leaves
			// run from 20 to 43 in ReadExtension's order.
			ImGearMetadataTree tree = new ImGearMetadataTree((ImGearMetadataFormats)19, 18);
			AddLeaf(tree, 119, extension.Size, ImGearNativeDataTypes.UINT16, true);
			AddLeaf(tree, 20, extension.AuthorName, ImGearNativeDataTypes.STRING, true);
			AddLeaf(tree, 21, extension.AuthorComment, ImGearNativeDataTypes.STRING, true);
			AddLeaf(tree, 22, extension.StampMonth, ImGearNativeDataTypes.UINT16, true);
			AddLeaf(tree, 23, extension.StampDay, ImGearNativeDataTypes.UINT16, true);
			AddLeaf(tree, 24, extension.StampYear, ImGearNativeDataTypes.UINT16, true);
			AddLeaf(tree, 25, extension.StampHour, ImGearNativeDataTypes.UINT16, true);
			AddLeaf(tree, 26, extension.StampMinute, ImGearNativeDataTypes.UINT16, true);
			AddLeaf(tree, 27, extension.StampSecond, ImGearNativeDataTypes.UINT16, true);
			AddLeaf(tree, 28, extension.JobName, ImGearNativeDataTypes.STRING, true);
			AddLeaf(tree, 29, extension.JobHour, ImGearNativeDataTypes.UINT16, true);
			AddLeaf(tree, 30, extension.JobMinute, ImGearNativeDataTypes.UINT16, true);
			AddLeaf(tree, 31, extension.JobSecond, ImGearNativeDataTypes.UINT16, true);
			AddLeaf(tree, 32, extension.SoftwareId, ImGearNativeDataTypes.STRING, true);
			AddLeaf(tree, 33, extension.SoftwareVersion, ImGearNativeDataTypes.UINT16, true);
			AddLeaf(tree, 34, extension.SoftwareVersionLetter, ImGearNativeDataTypes.UINT8, true);
			AddLeaf(tree, 35, extension.KeyColor, ImGearNativeDataTypes.UINT32, true);
			AddLeaf(tree, 36, extension.AspectNumerator, ImGearNativeDataTypes.UINT16, true);
			AddLeaf(tree, 37, extension.AspectDenominator, ImGearNativeDataTypes.UINT16, true);
			AddLeaf(tree, 38, extension.GammaNumerator, ImGearNativeDataTypes.UINT16, true);
			AddLeaf(tree, 39, extension.GammaDenominator, ImGearNativeDataTypes.UINT16, true);
			AddLeaf(tree, 40, extension.ColorCorrectionOffset, ImGearNativeDataTypes.UINT32, true);
			AddLeaf(tree, 41, extension.PostageStampOffset, ImGearNativeDataTypes.UINT32, true);
			AddLeaf(tree, 42, extension.ScanLineOffset, ImGearNativeDataTypes.UINT32, true);
			AddLeaf(tree, 43, extension.AttributesType, ImGearNativeDataTypes.UINT8, true);
			return tree;
		}

		/// <summary>
		/// Reads 1024 values from ColorCorrectionOffset. The table is stored only if every read
		/// completes, so a truncated file leaves it null without raising an error.
		/// </summary>
		private void ReadColorCorrectionTable(TgaPageInfo info, VDB stream)
		{
			try
			{
				stream.OB(info.Tga.Extension.ColorCorrectionOffset, (RDB)0);
				int[] table = new int[1024];
				for (int i = 0; i < table.Length; i++)
				{
					table[i] = stream.DC();
				}
				info.Tga.Extension.ColorCorrectionTable = table;
			}
			catch (EndOfStreamException)
			{
			}
		}

		private void ReadPostageStamp(TgaPageInfo info, VDB stream)
		{
			try
			{
				// The stamp's width and height bytes are stored before its pixels. Its pixel byte
				// count uses (PixelDepth + 7) >> 3 bytes per pixel, so depths 15 and 16 both give
				// 2.
				stream.OB(info.Tga.Extension.PostageStampOffset, (RDB)0);
				info.Tga.Extension.PostageStampWidth = stream.LB();
				info.Tga.Extension.PostageStampHeight = stream.LB();
				// If this read runs out of data, the width and height already assigned remain in
				// place.
				stream.LC(info.Tga.Extension.PostageStampWidth * info.Tga.Extension.PostageStampHeight * (info.Tga.Header.PixelDepth + 7 >> 3));
			}
			catch (EndOfStreamException)
			{
			}
		}

		/// <summary>
		/// Reads one value per header row, starting at ScanLineOffset. Running out of data ends the
		/// method without an error.
		/// </summary>
		private void ReadScanLineTable(TgaPageInfo info, VDB stream)
		{
			try
			{
				stream.OB(info.Tga.Extension.ScanLineOffset, (RDB)0);
				long[] offsets = new long[info.Tga.Header.Height];
				for (int i = 0; i < offsets.Length; i++)
				{
					offsets[i] = stream.FC();
				}
			}
			catch (EndOfStreamException)
			{
			}
		}

		/// <summary>
		/// Reads the extension area at ExtensionOffset. If the file is cut short, the fields read
		/// before that point are kept and no metadata subtree is added.
		/// </summary>
		private void ReadExtension(TgaPageInfo info, VDB stream, bool loadMetadata)
		{
			try
			{
				stream.OB(info.Tga.Footer.ExtensionOffset, (RDB)0);
				info.Tga.Extension.Size = stream.DC();
				info.Tga.Extension.AuthorName = stream.LC(41);
				info.Tga.Extension.AuthorComment = stream.LC(324);
				info.Tga.Extension.StampMonth = (ushort)stream.DC();
				info.Tga.Extension.StampDay = (ushort)stream.DC();
				info.Tga.Extension.StampYear = (ushort)stream.DC();
				info.Tga.Extension.StampHour = (ushort)stream.DC();
				info.Tga.Extension.StampMinute = (ushort)stream.DC();
				info.Tga.Extension.StampSecond = (ushort)stream.DC();
				info.Tga.Extension.JobName = stream.LC(41);
				info.Tga.Extension.JobHour = (ushort)stream.DC();
				info.Tga.Extension.JobMinute = (ushort)stream.DC();
				info.Tga.Extension.JobSecond = (ushort)stream.DC();
				info.Tga.Extension.SoftwareId = stream.LC(41);
				info.Tga.Extension.SoftwareVersion = stream.DC();
				info.Tga.Extension.SoftwareVersionLetter = stream.LB();
				info.Tga.Extension.KeyColor = stream.FC();
				info.Tga.Extension.AspectNumerator = (ushort)stream.DC();
				info.Tga.Extension.AspectDenominator = (ushort)stream.DC();
				info.Tga.Extension.GammaNumerator = (ushort)stream.DC();
				info.Tga.Extension.GammaDenominator = (ushort)stream.DC();
				// The casts through uint keep these offsets non-negative, so RP's tests for values
				// above zero skip only blocks whose offset is zero.
				info.Tga.Extension.ColorCorrectionOffset = (uint)stream.FC();
				info.Tga.Extension.PostageStampOffset = (uint)stream.FC();
				info.Tga.Extension.ScanLineOffset = (uint)stream.FC();
				info.Tga.Extension.AttributesType = stream.LB();
				if (loadMetadata)
				{
					info.AL.Children.Add(CreateMetadata(info.Tga.Extension));
				}
			}
			catch (EndOfStreamException)
			{
			}
		}

		/// <summary>
		/// Reads a count followed by 10-byte entries (2 + 4 + 4). The tags are stored only if every
		/// entry passes its checks. Any failure, or running out of data, leaves Tags null without
		/// raising an error.
		/// </summary>
		private void ReadDeveloperDirectory(TgaPageInfo info, VDB stream)
		{
			try
			{
				stream.OB(info.Tga.Footer.DeveloperDirectoryOffset, (RDB)0);
				info.Tga.DeveloperDirectory.Count = stream.DC();
				// A count whose entries could not fit in the file is treated like end of stream.
				// For example, a FileSize of 1000 allows at most 100 entries.
				if (info.Tga.DeveloperDirectory.Count < 0 || (long)info.Tga.DeveloperDirectory.Count * 10L > info.FileSize)
				{
					throw new EndOfStreamException();
				}
				TgaTag[] tags = new TgaTag[info.Tga.DeveloperDirectory.Count];
				for (int i = 0; i < info.Tga.DeveloperDirectory.Count; i++)
				{
					tags[i].Id = stream.DC();
					tags[i].Offset = stream.FC();
					tags[i].Size = stream.FC();
					if (tags[i].Offset < 0L || tags[i].Size < 0L || tags[i].Offset > info.FileSize || tags[i].Size > info.FileSize - tags[i].Offset)
					{
						throw new EndOfStreamException();
					}
					// The directory position is saved and restored around each tag's data read, so
					// the next entry is read from right after the current one.
					long position = stream.GB;
					stream.OB(tags[i].Offset, (RDB)0);
					byte[] data = new byte[tags[i].Size];
					tags[i].Data = stream.LC(data.Length);
					stream.OB(position, (RDB)0);
				}
				info.Tga.DeveloperDirectory.Tags = tags;
			}
			catch (EndOfStreamException)
			{
			}
		}

		/// <summary>
		/// Starts from a 256-entry grey ramp, which is kept when there is no colour map. Otherwise
		/// it consumes the whole colour map, whose size is bytes per entry times ColorMapLength,
		/// and builds min(ColorMapLength + ColorMapStart, 256) entries. Entries below ColorMapStart
		/// stay zero. An entry size outside 8, 15, 16, 24 and 32 still consumes the map bytes but
		/// leaves every entry zero.
		/// </summary>
		private ImGearRGBQuad[] ReadPalette(TgaPageInfo info, VDB stream)
		{
			ImGearRGBQuad[] palette = new ImGearRGBQuad[256];
			for (int i = 0; i < 256; i++)
			{
				palette[i].Red = palette[i].Green = palette[i].Blue = (byte)i;
			}
			if (info.Tga.Header.ColorMapType > 0)
			{
				int size = (info.Tga.Header.ColorMapEntrySize + 7 >> 3) * info.Tga.Header.ColorMapLength;
				byte[] data = stream.LC(size);
				int count = ((info.Tga.Header.ColorMapLength + info.Tga.Header.ColorMapStart < 256) ? (info.Tga.Header.ColorMapLength + info.Tga.Header.ColorMapStart) : 256);
				palette = new ImGearRGBQuad[count];
				int position = 0;
				switch (info.Tga.Header.ColorMapEntrySize)
				{
				case 8:
					palette = new ImGearRGBQuad[count];
					for (int k = info.Tga.Header.ColorMapStart; k < count; k++)
					{
						palette[k].Red = palette[k].Green = palette[k].Blue = data[position];
						position++;
					}
					break;
				case 15:
				case 16:
					for (int j = info.Tga.Header.ColorMapStart; j < count; j++)
					{
						// This decodes two bytes per entry. For example, bytes 0xFF and 0xFF give
						// 0xF8 for blue, green and red.
						palette[j].Blue = (byte)((data[position + 1] & 0x3E) << 2);
						palette[j].Green = (byte)(((data[position] & 7) << 5) | ((data[position + 1] & 0xC0) >> 3));
						palette[j].Red = (byte)(data[position] & 0xF8u);
						position += 2;
					}
					break;
				case 24:
					for (int l = info.Tga.Header.ColorMapStart; l < count; l++)
					{
						palette[l].Blue = data[position++];
						palette[l].Green = data[position++];
						palette[l].Red = data[position++];
					}
					break;
				case 32:
					for (int m = info.Tga.Header.ColorMapStart; m < count; m++)
					{
						palette[m].Blue = data[position++];
						palette[m].Green = data[position++];
						palette[m].Red = data[position++];
						palette[m].Reserved = data[position++];
					}
					break;
				}
			}
			// Grey images without a colour map, and every type 11 image, get a fresh 256-entry
			// grey ramp that replaces any map read above.
			if ((info.Tga.Header.ColorMapType == 0 && 3 == info.Tga.Header.ImageType) || 11 == info.Tga.Header.ImageType)
			{
				palette = new ImGearRGBQuad[256];
				for (int i = 0; i < 256; i++)
				{
					palette[i].Red = palette[i].Green = palette[i].Blue = (byte)i;
				}
			}
			return palette;
		}

		/// <summary>
		/// The steps must run in this order. The header, ID and colour map are read in sequence so
		/// that DataOffset lands on the first pixel byte. The footer comes from the last 26 bytes.
		/// The scan-line, postage-stamp and colour-correction offsets exist only after
		/// ReadExtension has run, so a missing extension leaves them zero and those blocks are
		/// skipped.
		/// </summary>
		public override IY RP(VDB stream, int pageIndex, bool loadMetadata, BY parameters)
		{
			TgaPageInfo info = new TgaPageInfo();
			stream.OB(0L, (RDB)2);
			// FileSize is taken from the stream position at the end of the stream and later bounds
			// the developer-directory checks.
			info.FileSize = stream.GB;
			stream.OB(0L, (RDB)0);
			info.Tga.Header.IdLength = stream.LB();
			info.Tga.Header.ColorMapType = stream.LB();
			info.Tga.Header.ImageType = stream.LB();
			info.Tga.Header.ColorMapStart = stream.DC();
			info.Tga.Header.ColorMapLength = stream.DC();
			info.Tga.Header.ColorMapEntrySize = stream.LB();
			info.Tga.Header.XOrigin = stream.DC();
			info.Tga.Header.YOrigin = stream.DC();
			info.Tga.Header.Width = stream.DC();
			info.Tga.Header.Height = stream.DC();
			info.Tga.Header.PixelDepth = stream.LB();
			info.Tga.Header.Descriptor = stream.LB();
			// info.AL is created only when metadata is requested, and ReadExtension adds its
			// subtree only under the same flag.
			if (loadMetadata)
			{
				info.AL = new ImGearMetadataTree((ImGearMetadataFormats)19, 19);
				info.AL.Children.Add(CreateMetadata(info.Tga.Header));
			}
			if (info.Tga.Header.IdLength > 0)
			{
				info.Tga.ImageId.Data = stream.LC(info.Tga.Header.IdLength);
			}
			info.CL = ReadPalette(info, stream);
			info.DataOffset = stream.GB;
			stream.OB(-26L, (RDB)2);
			info.Tga.Footer.ExtensionOffset = (uint)stream.FC();
			info.Tga.Footer.DeveloperDirectoryOffset = (uint)stream.FC();
			// Trailing NUL characters are trimmed, so the comparison covers only the text part of
			// the signature.
			string signature = footerSignature.TrimEnd('\0');
			byte[] signatureBytes = stream.LC(signature.Length);
			info.Tga.Footer.Signature = signatureBytes;
			if (string.CompareOrdinal(IBB.E(signatureBytes.Length, signatureBytes, 0), signature) == 0)
			{
				info.HasFooter = true;
			}
			else
			{
				info.HasFooter = false;
			}
			if (loadMetadata)
			{
				info.AL.Children.Add(CreateMetadata(info.Tga.Footer));
			}
			if (info.HasFooter)
			{
				if (info.Tga.Footer.DeveloperDirectoryOffset > 0L)
				{
					ReadDeveloperDirectory(info, stream);
				}
				if (info.Tga.Footer.ExtensionOffset > 0L)
				{
					ReadExtension(info, stream, loadMetadata);
				}
				if (info.Tga.Extension.ScanLineOffset > 0L)
				{
					ReadScanLineTable(info, stream);
				}
				if (info.Tga.Extension.PostageStampOffset > 0L)
				{
					ReadPostageStamp(info, stream);
				}
				if (info.Tga.Extension.ColorCorrectionOffset > 0L)
				{
					ReadColorCorrectionTable(info, stream);
				}
			}
			return info;
		}

		/// <summary>
		/// Fills the page created by UP, starting at DataOffset. Types 9 to 11 are decoded with
		/// PackBitsDecoder, and other types are read raw. Each row is then converted into the
		/// page's layout according to PixelDepth.
		/// </summary>
		public override void TP(ImGearRasterPage page, VDB stream, IY info)
		{
			TgaPageInfo pageInfo = (TgaPageInfo)info;
			stream.OB(pageInfo.DataOffset, (RDB)0);
			ImGearDIB dib = ((ImGearPage)page).DIB;
			bool compressed = false;
			if (pageInfo.Tga.Header.ImageType > 8 && pageInfo.Tga.Header.ImageType < 12)
			{
				compressed = true;
			}
			int origin = pageInfo.Tga.Header.Descriptor >> 4 & 3;
			bool bottomUp = (origin & 2) <= 0;
			bool rightToLeft = (origin & 1) > 0;
			// For example, depth 16 at width 10 gives 2 bytes per pixel and a 20-byte row, while
			// depth 1 at width 10 gives (10+7)>>3 = 2 bytes.
			int bytesPerPixel = pageInfo.Tga.Header.PixelDepth + 7 >> 3;
			int rowSize = ((pageInfo.Tga.Header.PixelDepth == 1) ? (dib.Width + 7 >> 3) : (dib.Width * bytesPerPixel));
			byte[] row = new byte[rowSize];
			App.ByteConversion.ScanlineDecoder decoder = new Annotations.Model.PackBitsDecoder(ImGearFormats.TGA, bytesPerPixel);
			for (int y = 0; y < dib.Height; y++)
			{
				// When bit 5 of the descriptor is clear, the file's first row goes to the last
				// raster row.
				int rasterRow = bottomUp ? (dib.Height - 1 - y) : y;
				byte[] bytes = null;
				short[] words = null;
				ImGearArrayRef raster = dib.GetRaster(rasterRow);
				if (dib.BitsPerChannel > 8)
				{
					words = (short[])(object)raster.Content;
				}
				else
				{
					bytes = (byte[])(object)raster.Content;
				}
				try
				{
					if (compressed)
					{
						decoder.Decode(Palettes.BinaryStream.OpenStream(stream.FB), row, 0, rowSize);
					}
					else
					{
						row = stream.LC(rowSize);
					}
				}
				catch (EndOfStreamException)
				{
					// A short read only raises a warning, and the conversion below still runs on
					// whatever the row buffer holds.
					ImGearWarning.D(ImGearErrorCodes.CANT_READ_PIXELS, MOB.B(7624));
				}
				switch (pageInfo.Tga.Header.PixelDepth)
				{
				case 8:
				{
					for (int x = 0; x < dib.Width; x++)
					{
						if (rightToLeft)
						{
							bytes[raster.Offset + x] = row[dib.Width - x - 1];
						}
						else
						{
							bytes[raster.Offset + x] = row[x];
						}
					}
					break;
				}
				case 9:
				case 10:
				case 11:
				case 12:
				case 13:
				case 14:
				case 15:
				case 16:
				{
					short[] values = RAB.C(row.Length / 2, row, 0, (ABB)0);
					if (rightToLeft)
					{
						for (int x = 0; x < pageInfo.Tga.Header.Width / 2; x++)
						{
							short swap = values[pageInfo.Tga.Header.Width - x - 1];
							values[pageInfo.Tga.Header.Width - x - 1] = values[x];
							values[x] = swap;
						}
					}
					// Grey pages take the 16-bit values as they are. Colour pages split each value
					// into three 5-bit channels taken from bits 10 to 14, 5 to 9 and 0 to 4.
					if (dib.ColorSpace.Value == ImGearColorSpaceIDs.Gy)
					{
						Array.Copy(values, 0, words, raster.Offset, pageInfo.Tga.Header.Width);
					}
					else
					{
						int position = 0;
						for (int x = 0; x < pageInfo.Tga.Header.Width; x++)
						{
							short value = values[x];
							bytes[raster.Offset + position++] = (byte)((value >> 10) & 0x1F);
							bytes[raster.Offset + position++] = (byte)((value >> 5) & 0x1F);
							bytes[raster.Offset + position++] = (byte)(value & 0x1F);
							if (dib.ColorSpace.ContainsAlpha || dib.ColorSpace.ContainsExtra)
							{
								// The shift keeps the sign, so a value with the top bit set gives
								// (byte)-1, which is 255, and any other value gives 0.
								bytes[raster.Offset + position++] = (byte)(value >> 15);
							}
						}
					}
					break;
				}
				case 24:
				{
					int length = dib.Width * 3;
					int position = 0;
					while (position < length)
					{
						// Both branches produce RGB. The mirrored branch reads the row backwards
						// from its last byte, which reverses the pixel order and also turns each
						// BGR pixel into RGB.
						if (rightToLeft)
						{
							for (int channel = 0; channel < 3; channel++)
							{
								bytes[raster.Offset + position] = row[length - 1 - position];
								position++;
							}
						}
						else
						{
							bytes[raster.Offset + position] = row[position + 2];
							bytes[raster.Offset + position + 1] = row[position + 1];
							bytes[raster.Offset + position + 2] = row[position];
							position += 3;
						}
					}
					break;
				}
				case 32:
				{
					// source starts on the last pixel's fourth byte, and the mirrored branch reads
					// bytes 2, 1 and 0 of that pixel before byte 3. Both branches therefore give
					// RGBA, taking pixels from the end in the mirrored case.
					int source = pageInfo.Tga.Header.Width * 4 - 1;
					int position = 0;
					int target = 0;
					for (int x = 0; x < pageInfo.Tga.Header.Width; x++)
					{
						if (rightToLeft)
						{
							bytes[raster.Offset + target] = row[source - 1];
							bytes[raster.Offset + target + 1] = row[source - 2];
							bytes[raster.Offset + target + 2] = row[source - 3];
							bytes[raster.Offset + target + 3] = row[source];
							source -= 4;
						}
						else
						{
							bytes[raster.Offset + target] = row[position + 2];
							bytes[raster.Offset + target + 1] = row[position + 1];
							bytes[raster.Offset + target + 2] = row[position];
							bytes[raster.Offset + target + 3] = row[position + 3];
							position += 4;
						}
						target += 4;
					}
					break;
				}
				default:
				{
					// 1-bit data and any depth without its own case are copied one byte per pixel,
					// with no mirroring.
					for (int x = 0; x < dib.Width; x++)
					{
						bytes[raster.Offset + x] = row[x];
					}
					break;
				}
				}
			}
		}

		/// <summary>
		/// Parses the page without metadata, then redirects it to the postage stamp. The stamp's
		/// two size bytes replace the width and height, DataOffset is moved past them, and RLE
		/// types 9 to 11 become 1 to 3 so that TP reads the stamp pixels raw. When there is no
		/// stamp the result is null.
		/// </summary>
		public override JY ZP(VDB stream, int pageIndex, bool loadMetadata, BY parameters)
		{
			TgaThumbnailInfo thumbnail = new TgaThumbnailInfo();
			thumbnail.Page = (TgaPageInfo)RP(stream, pageIndex, false, parameters);
			if (thumbnail.Page.Tga.Extension.PostageStampOffset > 0L)
			{
				stream.OB(thumbnail.Page.Tga.Extension.PostageStampOffset, (RDB)0);
				thumbnail.Page.Tga.Header.Width = stream.LB();
				thumbnail.Page.Tga.Header.Height = stream.LB();
				thumbnail.Page.DataOffset = stream.GB;
				if (thumbnail.Page.Tga.Header.ImageType > 8 && thumbnail.Page.Tga.Header.ImageType < 12)
				{
					thumbnail.Page.Tga.Header.ImageType -= 8;
				}
				thumbnail.Page.AL = new ImGearMetadataTree((ImGearMetadataFormats)19, 19);
				thumbnail.SetPalette(thumbnail.Page.CL);
			}
			else
			{
				thumbnail = null;
			}
			return thumbnail;
		}

		/// <summary>
		/// For a null info the result is null. Otherwise UP builds a page with the stamp's width
		/// and height.
		/// </summary>
		public override ImGearRasterPage BQ(JY info)
		{
			ImGearRasterPage result = null;
			if (info != null)
			{
				TgaThumbnailInfo thumbnail = (TgaThumbnailInfo)info;
				result = UP(thumbnail.Page);
			}
			return result;
		}

		/// <summary>
		/// Does nothing for a null info. Otherwise TP fills the page from the stamp's DataOffset
		/// with the redirected header.
		/// </summary>
		public override void AQ(ImGearRasterPage page, VDB stream, JY info)
		{
			if (info != null)
			{
				TgaThumbnailInfo thumbnail = (TgaThumbnailInfo)info;
				TP(page, stream, thumbnail.Page);
			}
		}
	}
}
