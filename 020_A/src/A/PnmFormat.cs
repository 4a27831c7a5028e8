/*
 * Reads and writes the six PNM image variants: ASCII and binary bitmaps (P1, P4), graymaps (P2,
 * P5) and pixmaps (P3, P6). JP accepts a stream by its first two bytes. RP parses the text header
 * into a PnmImageInfo. UP builds a page of matching size and depth from that header, and TP fills
 * its rows through the bitmap, graymap or pixmap readers, each of which seeks the stream back to
 * offset 0 when it finishes. EQ writes a page by choosing ASCII or binary from the compression,
 * then writing the header, which settles the magic digit, and then the rows in that digit's
 * layout.
 */
using System;
using System.Collections;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
	internal class PnmFormat: LY
	{
		/// <summary>
		/// WriteHeader picks the ASCII magic digits for A and the binary ones otherwise, and EQ
		/// maps the None, Unknown and RAW compressions to B.
		/// </summary>
		public enum LKB { A = 1, B = 2 }

		/// <summary>
		/// Holds the parsed or to-be-written header; MagicNumber is the digit after 'P', not the
		/// 'P' itself.
		/// </summary>
		private struct PnmHeader {
			public char MagicNumber;
			public int Width, Height, MaxValue;
			public uint BitsPerSample;
			/// <summary>
			/// Set only for the ASCII types ('1' to '3'); stays null for binary files read by RP.
			/// </summary>
			public byte[] Comment;
		}

		private class PnmImageInfo: IY
		{
			public PnmHeader Header;
			public long StreamLength;

			public PnmImageInfo()
			{
			}

			/// <summary>
			/// Reports ASCII for the plain-text types '1', '2' and '3' and RAW for every other
			/// digit.
			/// </summary>
			public override ImGearCompressions ZK
			{
				get
				{
					if (Header.MagicNumber == '1' || Header.MagicNumber == '2' || Header.MagicNumber == '3')
					{
						return ImGearCompressions.ASCII;
					}
					return ImGearCompressions.RAW;
				}
			}
		}

		private class PnmSaveOptions : BY
		{
			public PnmSaveOptions()
			{
			}
		}

		/// <summary>
		/// Keeps a one-byte lookahead in current, so each ReadValue starts on the byte left over by
		/// the previous call.
		/// </summary>
		internal class AsciiValueReader
		{
			private VDB stream;
			private long length;
			private byte current;

			public AsciiValueReader()
			{
				length = 0L;
			}

			/// <summary>
			/// Captures the end offset as length and restores the caller's GB, then primes current
			/// with the first byte so ReadValue has something to test.
			/// </summary>
			public AsciiValueReader(VDB stream)
			{
				long position = stream.GB;
				stream.OB(0L, RDB.End);
				length = stream.GB;
				stream.OB(position, RDB.SEEK_SET);
				this.stream = stream;
				current = stream.LB();
			}

			/// <summary>
			/// Skips non-digits, then accumulates decimal digits until a non-digit or until GB
			/// reaches length. With singleDigit set, it stops after one digit, so the P1 text
			/// "0110" yields the four values 0, 1, 1, 0.
			/// </summary>
			public int ReadValue(bool singleDigit = false)
			{
				int value = 0;
				while (current < '0' || (current > '9' && this.stream.GB < length))
				{
					current = this.stream.LB();
				}
				while (current >= '0' && current <= '9' && this.stream.GB < length)
				{
					value = value * 10 + (current - '0');
					current = this.stream.LB();
					if (singleDigit)
						break;
				}
				return value;
			}
		}

		private const char MagicPrefix = 'P';
		private const char AsciiBitmap = '1';
		private const char BinaryBitmap = '4';
		private const char AsciiGraymap = '2';
		private const char BinaryGraymap = '5';
		private const char AsciiPixmap = '3';
		private const char BinaryPixmap = '6';
		private const char Space = ' ';
		private const char Tab = (char)0x09;
		private const char Return = (char)0x0D;
		private const char LineFeed = (char)0x0A;
		private const char CarriageReturn = (char)0x0D;
		private const char CommentMarker = '#';

		/// <summary>
		/// Both initialisers must run before the instance is used, since they set the format
		/// identity and its control parameter.
		/// </summary>
		public PnmFormat() {
			this.InitFormatInfo();
			this.InitControlParameters();
		}

		/// <summary>
		/// Lists the five colour-space and depth pairs the writers below can emit: 1, 8 and 16 bits
		/// on I, and 8 and 16 bits per channel on RGB. The page is passed to GZ.U together with
		/// this list.
		/// </summary>
		public override XY GQ(ImGearRasterPage page, BY saveOptions, ImGearCompressions compression, ImGearSaveOptions options, bool convert)
		{
			ArrayList supported = new ArrayList();
			supported.Add(new EZ(ImGearColorSpaceIDs.I, 1, 0, null));
			supported.Add(new EZ(ImGearColorSpaceIDs.I, 8, 0, null));
			supported.Add(new EZ(ImGearColorSpaceIDs.I, 16, 0, null));
			supported.Add(new EZ(ImGearColorSpaceIDs.RGB, 8, 0, null));
			supported.Add(new EZ(ImGearColorSpaceIDs.RGB, 16, 0, null));
			return GZ.U(page, supported, options, convert);
		}

		public override ImGearRasterPage UP(IY imageInfo)
		{
			PnmImageInfo info = (PnmImageInfo)imageInfo;
			ImGearRasterPage page = null;
			int[] depths;
			// PNM carries no resolution, so numerators are zero and denominators are 1, which
			// avoids a zero denominator.
			ImGearResolution resolution = default(ImGearResolution);
			resolution.Units = 0;
			resolution.XNumerator = resolution.YNumerator = 0;
			resolution.XDenominator = resolution.YDenominator = 1;
			// '1' and '4' give one 1-bit channel, '2' and '5' one 8- or 16-bit channel, and '3'
			// and '6' three channels. For example, a P6 file with MaxValue 1023 has BitsPerSample
			// 16 and gets depths {16, 16, 16}.
			switch (info.Header.MagicNumber)
			{
				case '4':
				case '1':
					depths = new int[1];
					depths[0] = 1;
					page = new ImGearRasterPage(info.Header.Width, info.Header.Height, new ImGearColorSpace(ImGearColorSpaceIDs.I), depths, false);
					break;
				case '5':
				case '2':
					depths = new int[1];
					if (info.Header.BitsPerSample == 16)
					{
						depths[0] = 16;
					}
					else
					{
						depths[0] = 8;
					}
					page = new ImGearRasterPage(info.Header.Width, info.Header.Height, new ImGearColorSpace(ImGearColorSpaceIDs.I), depths, false);
					break;
				case '6':
				case '3':
					depths = new int[3];
					if (info.Header.BitsPerSample == 16)
						depths[0] = depths[1] = depths[2] = 16;
					else
						depths[0] = depths[1] = depths[2] = 8;
					page = new ImGearRasterPage(info.Header.Width, info.Header.Height, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), depths, false);
					break;
			}
			page.DIB.ImageResolution = resolution;
			page.Metadata.Child = info.AL;
			return page;
		}

		/// <summary>
		/// Accepts the stream only when two successive LB results are 'P' and one of the six type
		/// digits '1' to '6'.
		/// </summary>
		public override bool JP(VDB stream)
		{
			if (!stream.KB(2))
			{
				return false;
			}
			stream.BC = ABB.LittleEndian;
			if (stream.LB() != MagicPrefix)
			{
				return false;
			}
			switch (stream.LB())
			{
				case (byte)'1':
				case (byte)'4':
				case (byte)'2':
				case (byte)'5':
				case (byte)'3':
				case (byte)'6':
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Consumes bytes of value 32 or less, and any '#' comment through its line end, then steps
		/// back one byte so the first significant byte is read next. A stream that starts on a
		/// non-whitespace byte is therefore left where it was.
		/// </summary>
		private void SkipWhitespace(VDB stream, long length) {
			byte value;
			if ((value = stream.LB()) >= 0)
			{
				if (value <= 32 && stream.GB < length)
				{
					do
					{
						value = stream.LB();
						if (value == '#')
						{
							while ((value = stream.LB()) != '\n' && value != '\r' && stream.GB < length)
							{
								;
							}
						}
					} while (stream.GB < length && value >= 0 && value <= 32 && value != '#');
				}
			}
			stream.OB(-1, RDB.SEEK_CUR);
		}

		/// <summary>
		/// Returns a single space byte when no comment is present or when the comment is empty.
		/// </summary>
		private byte[] ReadComment(VDB stream, long length)
		{
			byte[] comment = { (byte)' ' };
			long start;
			byte value;
			int count = 0;
			this.SkipWhitespace(stream, length);
			value = stream.LB();
			// count includes the terminating line-end byte, so for "# hi\n" count is 4 and the
			// three bytes " hi" from start form the comment.
			if (value == '#')
			{
				start = stream.GB;
				do
				{
					value = stream.LB();
					count++;
					if (value == '\n' || value == '\r')
					{
						break;
					}
				} while ((stream.GB < length));
				if (count > 1)
				{
					stream.OB(start, RDB.SEEK_SET);
					comment = stream.LC(count - 1);
				}
				this.SkipWhitespace(stream, length);
			}
			else
			{
				// Steps back over the byte that was not '#', so ReadNumber sees it.
				stream.OB(-1, RDB.SEEK_CUR);
			}
			return comment;
		}
		/// <summary>
		/// Parses one unsigned decimal value and consumes the first non-digit after it. If no
		/// digits are found it returns 0, which RP rejects as a width or height. Digits beyond the
		/// int range raise OverflowException through the checked block.
		/// </summary>
		private int ReadNumber(VDB stream, long length)
		{
			int number = 0;
			this.SkipWhitespace(stream, length);
			byte value;
			do
			{
				value = stream.LB();
				if (value >= '0' && value <= '9')
				{
					number = checked(number * 10 + (value - '0'));
				}
				if (value < '0' || value > '9')
				{
					break;
				}
			} while (stream.GB < length);
			return number;
		}

		public override IY RP(VDB stream, int pageIndex, bool loadMetadata, BY options)
		{
			PnmImageInfo info = new PnmImageInfo();
			stream.BC = ABB.BigEndian;
			stream.OB(0, RDB.End);
			info.StreamLength = stream.GB;
			// Offset 1 skips the 'P' that JP already verified, so the next byte is the type digit.
			stream.OB(1, RDB.SEEK_SET);
			info.Header.MagicNumber = (char)stream.LB();
			if (info.Header.MagicNumber == '1' || info.Header.MagicNumber == '2' || info.Header.MagicNumber == '3')
				info.Header.Comment = this.ReadComment(stream, info.StreamLength);
			info.Header.Width = this.ReadNumber(stream, info.StreamLength);
			info.Header.Height = this.ReadNumber(stream, info.StreamLength);
			// Bitmap headers have no max-value field, so MaxValue is fixed at 1 and the next token
			// is image data.
			if (info.Header.MagicNumber == '1' || info.Header.MagicNumber == '4')
				info.Header.MaxValue = 1;
			else
				info.Header.MaxValue = this.ReadNumber(stream, info.StreamLength);
			if (info.Header.Width <= 0 || info.Header.Height <= 0)
				throw new InvalidDataException("Invalid PNM image dimensions.");
			if (info.Header.MaxValue < 1 || info.Header.MaxValue > 65535)
				throw new InvalidDataException("Invalid PNM maximum sample value.");
			// A max value above 255 means two bytes per sample; for example 1023 gives 16 and 255
			// gives 8.
			if (info.Header.MaxValue > 255)
				info.Header.BitsPerSample = 16;
			else
				info.Header.BitsPerSample = 8;
			// The tree built here is what UP attaches to the page and what WriteHeader later
			// searches for a COMMENTS leaf.
			if (loadMetadata)
			{
				info.AL = new ImGearMetadataTree(ImGearMetadataFormats.PBM, (int)ImGearPBMTagIDs.FORMAT);
				info.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PBM, (int)ImGearPBMTagIDs.TYPE, info.Header.MagicNumber, ImGearNativeDataTypes.BYTE, true));
				info.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PBM, (int)ImGearPBMTagIDs.WIDTH, info.Header.Width, ImGearNativeDataTypes.INT, true));
				info.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PBM, (int)ImGearPBMTagIDs.HEIGHT, info.Header.Height, ImGearNativeDataTypes.INT, true));
				info.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PBM, (int)ImGearPBMTagIDs.MAXCOLOR, info.Header.MaxValue, ImGearNativeDataTypes.INT, true));
				info.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PBM, (int)ImGearPBMTagIDs.BITCOUNT, info.Header.BitsPerSample, ImGearNativeDataTypes.INT, true));
				if (info.Header.MagicNumber == '1' || info.Header.MagicNumber == '2' || info.Header.MagicNumber == '3')
					info.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PBM, (int)ImGearPBMTagIDs.COMMENTS, info.Header.Comment, ImGearNativeDataTypes.ASCII, false));
			}
			return info;
		}

		public override BY PP()
		{
			return null;
		}

		public override int WO(VDB stream, BY options)
		{
			return 1;
		}

		private void WriteHeader(ImGearRasterPage page, VDB stream, LKB encoding, XY converter, ref char magic)
		{
			// Only a comment is carried over from metadata. Width, height and the magic digit
			// always come from the page and the converter.
			ImGearMetadataNode metadata = page.Metadata != null ? page.Metadata.Child : null;
			PnmImageInfo info = new PnmImageInfo();
			if (metadata != null && metadata is ImGearMetadataTree)
			{
				ImGearMetadataTree tree = (ImGearMetadataTree)metadata;
				if (tree.Format == ImGearMetadataFormats.PBM && tree.Tag == (int)ImGearPBMTagIDs.FORMAT)
				{
					IEnumerator children = tree.Children.GetEnumerator();
					while (children.MoveNext())
					{
						ImGearMetadataNode child = (ImGearMetadataNode)children.Current;
						if (child is ImGearMetadataLeaf)
						{
							ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)child;
							// The scan ends at the first leaf not in the PBM metadata format, so
							// later children are ignored.
							if (leaf.Format != ImGearMetadataFormats.PBM)
								break;
							ImGearPBMTagIDs tag = (ImGearPBMTagIDs)leaf.Tag;
							if (tag == ImGearPBMTagIDs.COMMENTS && leaf.Data is String)
							{
								info.Header.Comment = IBB.A((String)leaf.Data);
								continue;
							}
						}
					}
				}
			}
			// The magic digit follows the summed bits per pixel, for example 8-bit RGB gives 24
			// and so '3' or '6'. A total outside 1, 8, 16, 24 and 48 leaves MagicNumber unset.
			switch (this.GetTotalBits(converter))
			{
				case 1:
					info.Header.MagicNumber = encoding == LKB.A ? AsciiBitmap : BinaryBitmap;
					break;
				case 8:
				case 16:
					info.Header.MagicNumber = encoding == LKB.A ? AsciiGraymap : BinaryGraymap;
					break;
				case 24:
				case 48:
					info.Header.MagicNumber = encoding == LKB.A ? AsciiPixmap : BinaryPixmap;
					break;
			}
			// Handed back through the ref parameter because WriteRows chooses its row layout from
			// the digit written here.
			magic = info.Header.MagicNumber;
			info.Header.Width = page.DIB.Width;
			info.Header.Height = page.DIB.Height;
			stream.BC = ABB.BigEndian;
			stream.IB((byte)MagicPrefix);
			stream.IB((byte)info.Header.MagicNumber);
			// ASCII variants end header lines with CR LF, while binary ones use a bare LF.
			if (info.Header.MagicNumber == AsciiBitmap || info.Header.MagicNumber == AsciiGraymap || info.Header.MagicNumber == AsciiPixmap)
				stream.IB((byte)CarriageReturn);
			stream.IB((byte)LineFeed);
			// ASCII variants always get a comment line, which holds just '#' when no comment was
			// found.
			if (info.Header.MagicNumber == AsciiBitmap || info.Header.MagicNumber == AsciiGraymap || info.Header.MagicNumber == AsciiPixmap)
			{
				stream.IB((byte)CommentMarker);
				if (info.Header.Comment != null)
					stream.IB(info.Header.Comment);
				stream.IB((byte)CarriageReturn);
				stream.IB((byte)LineFeed);
			}
			stream.IB(IBB.A(info.Header.Width.ToString()));
			stream.IB((byte)Space);
			stream.IB(IBB.A(info.Header.Height.ToString()));
			if (info.Header.MagicNumber == AsciiBitmap || info.Header.MagicNumber == AsciiGraymap || info.Header.MagicNumber == AsciiPixmap)
				stream.IB((byte)CarriageReturn);
			stream.IB((byte)LineFeed);
			// Bitmaps carry no max value. Other types declare 255 for 8-bit channels and 65535
			// otherwise, matching the full-range samples written below.
			if (info.Header.MagicNumber != AsciiBitmap && info.Header.MagicNumber != BinaryBitmap)
			{
				if (page.DIB.BitsPerChannel == 8)
				{
					stream.IB(IBB.A("255"));
				}
				else
				{
					stream.IB(IBB.A("65535"));
				}
				if (info.Header.MagicNumber == AsciiBitmap || info.Header.MagicNumber == AsciiGraymap || info.Header.MagicNumber == AsciiPixmap)
					stream.IB((byte)CarriageReturn);
				stream.IB((byte)LineFeed);
			}
		}

		private void WriteSampleRows(ImGearRasterPage page, VDB stream, char magic, XY converter)
		{
			// Counts samples and not pixels; for example width 4 with three channels gives 12
			// values per row.
			int samplesPerRow = page.DIB.Width * converter.C.Length;
			byte[] digits = new byte[10];
			ImGearArrayRef row;
			for (int y = 0; y < page.DIB.Height; y++)
			{
				row = converter.K(page.DIB, y, converter);
				if ((magic == AsciiGraymap) || (magic == AsciiPixmap))
				{
					for (int i = 0; i < samplesPerRow; i++)
					{
						// Masking with 0xFFFF prints 16-bit samples as unsigned, so a stored short
						// of -1 is written as 65535.
						if (converter.C[0] == 16)
						{
							digits = IBB.A((((short[])row.Content)[row.Offset + i] & 0xFFFF).ToString());
						}
						else
						{
							digits = IBB.A(((byte[])row.Content)[row.Offset + i].ToString());
						}

						stream.IB(digits);
						stream.IB((byte)Space);
					}
				}
				else
				{
					// Binary rows are written as raw sample arrays, with BC already set to
					// ABB.BigEndian by WriteHeader.
					if (converter.C[0] == 16)
					{
						stream.IB((short[])row.Content, row.Offset, samplesPerRow);
					}
					else
					{
						stream.IB((byte[])row.Content, row.Offset, samplesPerRow);
					}
				}
				if (magic == AsciiPixmap || magic == AsciiGraymap)
				{
					stream.IB((byte)CarriageReturn);
					stream.IB((byte)LineFeed);
				}
			}
		}

		private int GetTotalBits(XY converter)
		{
			int total = 0;
			for (int i = 0; i < converter.C.Length; i++)
			{
				total += converter.C[i];
			}
			return total;
		}

		private void WriteBitmapRows(ImGearRasterPage page, VDB stream, char magic, XY converter)
		{
			// Rounds the row up to whole bytes: width 10 at 1 bit gives 17, masked to 16 bits,
			// giving 2 bytes. The shift pair after it leaves the value unchanged.
			int rowBytes = ((page.DIB.Width * GetTotalBits(converter)) + 7) & ~7;
			rowBytes = ((rowBytes >> 3) << 3);
			rowBytes = rowBytes >> 3;
			byte[] buffer = new byte[rowBytes];
			ImGearArrayRef row;
			int bit;
			int x;
			for (int y = 0; y < page.DIB.Height; y++)
			{
				row = converter.K(page.DIB, y, converter);
				GDB.S((int[])row.Content, buffer, row.Offset, rowBytes);
				byte bits;
				bit = 0;
				x = 0;
				// Bits are taken from the most significant one down, and the loop stops at the
				// image width so padding bits are never printed.
				if (magic == AsciiBitmap)
				{
					for (int i = 0; i < buffer.Length && x < page.DIB.Width; i++)
					{
						bits = buffer[i];
						bit = 0;
						for (; bit < 8 && x < page.DIB.Width; )
						{
							// A clear bit is written as PBM '1' and a set bit as '0', the inverse
							// of how ReadAsciiBitmap stores them.
							if ((bits & 0x80) == 0)
							{
								stream.IB((byte)'1');
							}
							else
							{
								stream.IB((byte)'0');
							}
							bits <<= 1;
							bit++;
							x++;
							stream.IB((byte)Space);
						}
					}
					stream.IB((byte)CarriageReturn);
					stream.IB((byte)LineFeed);
				}
				else
				{
					// Binary rows are inverted byte for byte, padding included, to keep the same
					// polarity as the ASCII path.
					for (int i = 0; i < buffer.Length; i++)
					{
						buffer[i] = (byte)~buffer[i];
					}
					stream.IB(buffer);
				}
			}
		}

		private void WriteRows(ImGearRasterPage page, VDB stream, char magic, XY converter)
		{
			switch (magic)
			{
				case AsciiBitmap:
				case BinaryBitmap:
					WriteBitmapRows(page, stream, magic, converter);
					break;
				case AsciiGraymap:
				case AsciiPixmap:
				case BinaryGraymap:
				case BinaryPixmap:
					WriteSampleRows(page, stream, magic, converter);
					break;
			}
		}

		/// <summary>
		/// Any compression other than None, Unknown or RAW produces the ASCII variant.
		/// </summary>
		public override void EQ(ImGearRasterPage page, VDB stream, int pageNumber, ImGearCompressions compression, ImGearSavingModes mode, ImGearSaveOptions options, BY saveOptions)
		{
			char magic = (char)Space;
			PnmSaveOptions pnmOptions = (PnmSaveOptions)saveOptions;
			LKB encoding = PnmFormat.LKB.A;
			switch (compression)
			{
				case ImGearCompressions.None:
				case ImGearCompressions.Unknown:
				case ImGearCompressions.RAW:
					encoding = LKB.B;
					break;
				default:
					encoding = LKB.A;
					break;
			}
			using (XY converter = this.GQ(page, pnmOptions, compression, options))
			{
				if (converter == null)
					ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAMETER, MOB.B(31), (int)ImGearFormats.PBM, (int)compression);
				// The header must be written first, because it both opens the file and decides the
				// magic digit that WriteRows dispatches on.
				this.WriteHeader(page, stream, encoding, converter, ref magic);
				this.WriteRows(page, stream, magic, converter);
			}
		}

		private void InitControlParameters()
		{
			G.B(new ImGearControlParameter(MOB.B(6237), LKB.A));
		}

		private void InitFormatInfo()
		{
			this.A = ImGearFormats.PBM;
			B = MOB.B(6246);
			C = MOB.B(6253);
			D = MOB.B(6308);
		}

		/// <summary>
		/// For binary graymaps the reader is built without a stream and is never called; samples
		/// come from DC for 16-bit data and from LB otherwise.
		/// </summary>
		private void ReadGraymap(PnmImageInfo info, LBB dib, VDB stream)
		{
			byte sample;
			int value;
			AsciiValueReader reader;
			if (info.Header.MagicNumber == AsciiGraymap)
				reader = new AsciiValueReader(stream);
			else
				reader = new AsciiValueReader();
			try
			{
				for (int y = 0; y < dib.Height; y++)
				{
					ImGearArrayRef row = dib.GetRaster(y);
					sample = 0;
					int x;
					for (x = 0; x < dib.Width; x++)
					{
						if (info.Header.MagicNumber == AsciiGraymap)
						{
							value = reader.ReadValue();
						}
						else
						{
							if (info.Header.BitsPerSample == 16)
								value = stream.DC();
							else
								value = (int)stream.LB();
						}

						// Samples above MaxValue are clamped before scaling, so the result never
						// exceeds the target range.
						if (value > info.Header.MaxValue)
						{
							value = info.Header.MaxValue;
						}
						if (info.Header.BitsPerSample == 16)
						{
							// Rescales to the full 16-bit range, using long because 65535 times
							// 65535 overflows int; for example 512 with MaxValue 1023 becomes
							// 32799.
							value = (int)(value * 65535L / info.Header.MaxValue);
							((short[])row.Content)[row.Offset + x] = (short)value;
						}
						else
						{
							// For example, value 7 with MaxValue 15 becomes 7 * 255 / 15 = 119,
							// and 15 becomes 255.
							value = value * 255 / info.Header.MaxValue;
							sample = (byte)value;
							((byte[])row.Content)[row.Offset + x] = sample;
						}
					}
				}
			}
			catch (EndOfStreamException)
			{
				// A short file only raises a warning, so rows already filled are kept and later
				// ones are left as they were.
				ImGearWarning.D(ImGearErrorCodes.END_OF_BUFFER, MOB.B(6343));
			}
			finally { ;
				stream.OB(0L, RDB.SEEK_SET); }
		}

		private void ReadPixmap(PnmImageInfo info, LBB dib, VDB stream)
		{
			int value;
			// Bytes per row from the page depth; with dib.BitDepth 24 and width 5 this gives 120
			// bits, or 15 bytes.
			int rowBytes = ((dib.Width * dib.BitDepth) + 7) & ~7;
			rowBytes = ((rowBytes >> 3) << 3);
			rowBytes = rowBytes >> 3;
			AsciiValueReader reader;
			if (info.Header.MagicNumber == AsciiPixmap)
				reader = new AsciiValueReader(stream);
			else
				reader = new AsciiValueReader();
			try
			{
				for (int y = 0; y < dib.Height; y++)
				{
					ImGearArrayRef row = dib.GetRaster(y);
					if (info.Header.MagicNumber == AsciiPixmap)
					{
						// ASCII pixmaps take three values per pixel, stored interleaved at 3 * x +
						// channel.
						for (int x = 0; x < dib.Width; x++)
						{
							for (int channel = 0; channel < 3; channel++)
							{
								value = reader.ReadValue();
								if (value > info.Header.MaxValue)
								{
									value = info.Header.MaxValue;
								}
								if (info.Header.BitsPerSample == 16)
								{
									value = (int)(value * 65535L / info.Header.MaxValue);
									((short[])row.Content)[row.Offset + (3 * x + channel)] = (short)value;
								}
								else
								{
									value = value * 255 / info.Header.MaxValue;
									((byte[])row.Content)[row.Offset + (3 * x + channel)] = (byte)value;
								}
							}
						}
					}
					else
					{
						if (info.Header.BitsPerSample == 16)
						{
							for (int x = 0; x < dib.Width; x++)
							{
								for (int channel = 0; channel < 3; channel++)
								{
									((short[])row.Content)[row.Offset + (3 * x + channel)] = (short)(stream.DC() * 65535L / info.Header.MaxValue);
								}
							}
						}
						else
						{
							// The 8-bit binary row is read in one block and then rescaled in place
							// from MaxValue to 255.
							stream.MB((byte[])row.Content, row.Offset, rowBytes);
							for (int i = 0; i < rowBytes; i++)
							{
								((byte[])row.Content)[row.Offset + i] = (byte)(((byte[])row.Content)[row.Offset + i] * 255 / info.Header.MaxValue);
							}
						}
					}
				}
			}
			catch (EndOfStreamException)
			{
				ImGearWarning.D(ImGearErrorCodes.END_OF_BUFFER, MOB.B(6408));
			}
			finally
			{
				stream.OB(0L, RDB.SEEK_SET);
			}
		}

		/// <summary>
		/// Packs one bit per pixel, most significant first, setting a bit when the PBM value is 0.
		/// </summary>
		private void ReadAsciiBitmap(PnmImageInfo info, KBB dib, VDB stream)
		{
			int rowBytes = ((dib.Width * dib.BitDepth) + 7) & ~7;
			rowBytes = ((rowBytes >> 3) << 3);
			rowBytes = rowBytes >> 3;
			byte[] buffer = new byte[rowBytes];
			AsciiValueReader reader = new AsciiValueReader(stream);
			int[] packed = GDB.O(dib.Width);
			try
			{
				for (int y = 0; y < dib.Height; y++)
				{
					int x = 0;
					int byteIndex = 0;
					byte bits = 0;
					x = 0;
					for (; x < dib.Width; x++)
					{
						int value = reader.ReadValue(true);
						bits = (byte)(bits << 1);
						if (value == 0)
						{
							bits++;
						}
						// A byte is flushed after every eighth pixel, at x = 7, 15 and so on.
						if (x > 0 && (x + 1) % 8 == 0)
						{
							buffer[byteIndex] = bits;
							byteIndex++;
							bits = 0;
						}
					}
					// When the width is not a multiple of 8, the leftover bits are shifted to the
					// top of the last byte. For width 10, two bits remain and are shifted left by
					// 8 - 10 % 8 = 6.
					if (byteIndex < rowBytes)
					{
						bits = (byte)(bits << (8 - (x % 8)));
						buffer[byteIndex] = bits;
					}
					GDB.R(buffer, 0, packed, dib.Width);
					dib.D[y] = GDB.P(packed);
				}
			}
			catch (EndOfStreamException)
			{
				return;
			}
			finally { ;
				stream.OB(0L, RDB.SEEK_SET); }
		}

		private void ReadBinaryBitmap(PnmImageInfo info, KBB dib, VDB stream)
		{
			int rowBytes = ((dib.Width * dib.BitDepth) + 7) & ~7;
			rowBytes = ((rowBytes >> 3) << 3);
			rowBytes = rowBytes >> 3;
			byte[] buffer = new byte[rowBytes];
			int[] packed = GDB.O(dib.Width);
			try
			{
				for (int y = 0; y < dib.Height; y++)
				{
					// Each row is read as whole padded bytes and then inverted, so PBM 1 becomes a
					// clear bit, as in ReadAsciiBitmap.
					stream.MB(buffer, 0, rowBytes);
					for (int i = 0; i < rowBytes; i++)
					{
						buffer[i] = (byte)~buffer[i];
					}
					GDB.R(buffer, 0, packed, dib.Width);
					dib.D[y] = GDB.P(packed);
				}
			}
			catch (EndOfStreamException)
			{
				return;
			}
			finally { ;
				stream.OB(0L, RDB.SEEK_SET); }
		}

		private void ReadBitmap(PnmImageInfo info, KBB dib, VDB stream)
		{
			if ((info.Header.MagicNumber) == AsciiBitmap)
			{
				this.ReadAsciiBitmap(info, dib, stream);
			}
			else
			{
				this.ReadBinaryBitmap(info, dib, stream);
			}
		}

		/// <summary>
		/// The magic digit from RP picks both the reader and the cast of page.DIB: KBB for bitmaps
		/// and LBB for graymaps and pixmaps.
		/// </summary>
		public override void TP(ImGearRasterPage page, VDB stream, IY imageInfo)
		{
			PnmImageInfo info = (PnmImageInfo)imageInfo;
			switch (info.Header.MagicNumber)
			{
				case AsciiBitmap:
				case BinaryBitmap:
					this.ReadBitmap(info, (KBB)page.DIB, stream);
					break;
				case AsciiPixmap:
				case BinaryPixmap:
					this.ReadPixmap(info, (LBB)page.DIB, stream);
					break;
				case AsciiGraymap:
				case BinaryGraymap:
					this.ReadGraymap(info, (LBB)page.DIB, stream);
					break;
			}
		}
	}
}
