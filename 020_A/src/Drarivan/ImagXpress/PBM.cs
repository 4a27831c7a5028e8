/*
 * Reads and writes the netpbm family of single-page images: bilevel, grayscale and RGB, each in an
 * ASCII variant (magic digits 1, 2, 3) and a raw binary variant (4, 5, 6). On load, Detect checks
 * the two-byte signature, ReadInformation parses the header into an InternalInformation whose
 * HeaderInfo drives CreatePage's choice of color space and depth, and ReadRaster dispatches by
 * magic digit to the bilevel, gray or color reader, which rescale samples from the file's maximum
 * value to 8 or 16 bits. On save, WriteRasterPage picks ASCII or raw from the requested
 * compression, WriteHeader derives the magic digit from the summed plane bit counts and hands it
 * back by reference, and WriteRaster writes the rows for that digit. Bilevel bits are inverted in
 * both directions, so packed page bits are the opposite of the file's bits.
 */
using System;
using System.Collections;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;

namespace Drarivan.ImagXpress 
{
	internal class PBM : BaseFormatModule
	{
		const char P = 'P';
		/// <summary>
		/// Magic digits: the byte after 'P' selects bilevel (1, 4), gray (2, 5) or RGB (3, 6); the
		/// first of each pair is the ASCII variant.
		/// </summary>
		const char one = '1';
		const char four = '4';
		const char two = '2';
		const char five = '5';
		const char three = '3';
		const char six = '6';
		const char SPACE = ' ';
		const char TAB = '\t';
		const char CR = '\r';
		const char LF = '\n';
		const char ENDL = '\r';
		const char COMMENT = '#';

		/// <summary>
		/// Chosen in WriteRasterPage: Raw for Unknown, None or Raw compression, ASCII for any other
		/// compression.
		/// </summary>
		public enum SaveModifiers
		{
			ASCII = 1,
			Raw = 2
		}

		private class InternalInformation : ImageInformation
		{
			public HeaderInfo HInfo;
			/// <summary>
			/// Stream length measured in ReadInformation; the header token readers stop at this
			/// position.
			/// </summary>
			public long FileEnd;

			/// <summary>
			/// Reports Ascii for magic 1, 2 or 3 and Raw for 4, 5, 6 or any other value.
			/// </summary>
			public override ImGearCompressions Compression
			{
				get
				{
					if (HInfo.Magic == one || HInfo.Magic == two || HInfo.Magic == three)
						return ImGearCompressions.Ascii;
					else
						return ImGearCompressions.Raw;
				}
			}
		}

		private class Options : BaseSaveOptions
		{
			public Options()
				: base()
			{
			}
		}

		/// <summary>
		/// Digit reader for the ASCII rasters that keeps one byte of lookahead in mCurrent, so each
		/// call starts on the byte where the previous call stopped instead of re-reading it.
		/// </summary>
		internal class BitStreamReader
		{
			private FileHandler mFile;
			private long mEnd;
			private byte mCurrent;

			/// <summary>
			/// Leaves the file null; the raw readers create this form only to fill the variable and
			/// never call its read methods.
			/// </summary>
			public BitStreamReader()
			{
				mEnd = 0;
			}

			public BitStreamReader(FileHandler fileHandler)
			{
				// Measures the stream end without moving the caller's position, then primes
				// mCurrent with the first raster byte.
				long start = fileHandler.StreamPosition;
				fileHandler.Seek(0, SeekOffsTypes.End);
				mEnd = fileHandler.StreamPosition;
				fileHandler.Seek(start, SeekOffsTypes.Begin);
				mFile = fileHandler;
				mCurrent = mFile.ReadByte();
			}

            /// <summary>
            /// Skips any non-digit bytes, then accumulates digits while bytes remain; for "12 34
            /// 56" the first call returns 12 and leaves mCurrent on the space, the second returns
            /// 34.
            /// </summary>
            public int ReadDecimal()
            {
                int result = 0;
                while (mCurrent < '0' || (mCurrent > '9' && mFile.StreamPosition < mEnd))
                {
                    mCurrent = mFile.ReadByte();
                }
                while (mCurrent >= '0' && mCurrent <= '9' && mFile.StreamPosition < mEnd)
                {
                    result = (result * 10) + (mCurrent - '0');
                    mCurrent = mFile.ReadByte();
                }
                return result;
            }

            /// <summary>
            /// Reads one digit only, so a run such as "0110" yields four separate values; returns 0
            /// if no digit is found, and sets mCurrent to 0 once the stream end is reached.
            /// </summary>
            public int ReadDigit()
            {
                int result = 0;
                while (mCurrent < '0' || (mCurrent > '9' && mFile.StreamPosition < mEnd))
                {
                    mCurrent = mFile.ReadByte();
                }
                if (mCurrent >= '0' && mCurrent <= '9')
                {
                    result = mCurrent - '0';
                    mCurrent = mFile.StreamPosition < mEnd ? mFile.ReadByte() : (byte)0;
                }
                return result;
            }
		}

		/// <summary>
		/// Parsed header values; Magic holds only the digit after 'P', and BitsPerChannel is 16
		/// when MaxVal exceeds 255, otherwise 8.
		/// </summary>
		private struct HeaderInfo
		{
			public char Magic;
			public int Width;
			public int Height;
			public int MaxVal;
			public uint BitsPerChannel;
			/// <summary>
			/// Comment text without the leading '#' and line end; filled only for the ASCII
			/// variants, otherwise left null.
			/// </summary>
			public byte[] CommentData;
		}

		public PBM()
		{
			InitializeFormat();
			CreateParameters();
		}

		/// <summary>
		/// Lists the layouts this writer accepts (1, 8 or 16-bit gray and 8 or 16-bit-per-channel
		/// RGB) and lets SaveParameterUtils match or convert the page against them.
		/// </summary>
		public override SaveOptions RetrieveParameters(ImGearRasterPage page, BaseSaveOptions options, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool allowConversion)
		{
			ArrayList supported = new ArrayList();
			supported.Add(new SupportedImageType(ImGearColorSpaceIDs.I, 1, 0, null));
			supported.Add(new SupportedImageType(ImGearColorSpaceIDs.I, 8, 0, null));
			supported.Add(new SupportedImageType(ImGearColorSpaceIDs.I, 16, 0, null));
			supported.Add(new SupportedImageType(ImGearColorSpaceIDs.RGB, 8, 0, null));
			supported.Add(new SupportedImageType(ImGearColorSpaceIDs.RGB, 16, 0, null));
			return SaveParameterUtils.Retrieve(page, supported, saveOptions, allowConversion);
		}

		public override ImGearRasterPage CreatePage(ImageInformation info)
		{
			InternalInformation stdinfo = (InternalInformation)info;
			ImGearRasterPage page = null;
			int[] brick;

            ImGearResolution theResn = new ImGearResolution();

            // NoAbs with 0/1 ratios records that the format carries no physical resolution.
            theResn.Units = ImGearResolutionUnits.NoAbs;
            theResn.XNumerator = theResn.YNumerator = 0;
            theResn.XDenominator = theResn.YDenominator = 1;

			switch(stdinfo.HInfo.Magic)
			{
				case one:
				case four:
					brick = new int[1] { 1 };
					page = new ImGearRasterPage(stdinfo.HInfo.Width,
						stdinfo.HInfo.Height,
						new ImGearColorSpace(ImGearColorSpaceIDs.I),
						brick,
						false);
					break;
				case two:
				case five:
					brick = new int[1];
					if(stdinfo.HInfo.BitsPerChannel== 16)
					{
						brick[0] = 16;
					}
					else
					{
						brick[0] = 8;
					}
					page = new ImGearRasterPage(stdinfo.HInfo.Width,
						stdinfo.HInfo.Height,
						new ImGearColorSpace(ImGearColorSpaceIDs.I),
						brick,
						false);
					break;
				case three:
				case six:
					brick = new int[3];
					if(stdinfo.HInfo.BitsPerChannel == 16)
					{
						brick[0] = brick[1] = brick[2] = 16;
					}
					else
					{
						brick[0] = brick[1] = brick[2] = 8;
					}
					page = new ImGearRasterPage(stdinfo.HInfo.Width,
						stdinfo.HInfo.Height,
						new ImGearColorSpace(ImGearColorSpaceIDs.RGB),
						brick,
						false);
					break;
			}

            page.DIB.ImageResolution = theResn;

			// Attaches the metadata tree built by ReadInformation; it is null when the header was
			// read without extended set.
			page.Metadata.Child = stdinfo.Metadata;
			return page;
		}

		public override bool Detect(FileHandler fileHandler)
		{
			// Needs at least two bytes: 'P' followed by a digit from 1 to 6; both bytes are
			// consumed by the check.
			if (!fileHandler.HasBytes(2))
				return false;
			fileHandler.ByteOrder = ByteOrders.BigEndian;
			if (fileHandler.ReadByte() == P)
			{
				byte magic = fileHandler.ReadByte();
				switch ((char)magic)
				{
					case one:
					case two:
					case three:
					case four:
					case five:
					case six:
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Skips whitespace (any byte up to 0x20) and '#' comments that follow whitespace, then
		/// steps back one byte so the first non-blank byte is read next. If the very first byte is
		/// not whitespace it is simply put back, so a comment starting immediately is not skipped
		/// here.
		/// </summary>
		private void SkipWhitespaces(FileHandler fileHandler, long fileEnd)
		{
			byte b = fileHandler.ReadByte();
			if (b <= SPACE && fileHandler.StreamPosition < fileEnd)
			{
				do
				{
					b = fileHandler.ReadByte();
					if (b == COMMENT)
					{
						do
						{
							b = fileHandler.ReadByte();
						}
						while (b != LF && b != CR && fileHandler.StreamPosition < fileEnd);
					}
				}
				while (fileHandler.StreamPosition < fileEnd && b <= SPACE && b != COMMENT);
			}
			fileHandler.Seek(-1, SeekOffsTypes.Current);
		}

		/// <summary>
		/// Returns the first comment line after the magic without '#' and the line end, or a single
		/// space byte when there is none or it is empty. For "# hi\n" the scan counts four bytes up
		/// to the newline and re-reads the three bytes " hi".
		/// </summary>
		private byte[] readComment(FileHandler fileHandler, long fileEnd)
		{
			long start;
			byte[] result = {(byte)SPACE};
			int count = 0;
			byte b;
			
			SkipWhitespaces(fileHandler, fileEnd);
			b = fileHandler.ReadByte();
			if(b == COMMENT)
			{
				start = fileHandler.StreamPosition;

				do
				{
					b = fileHandler.ReadByte();
					count++;
				}
				while(b != LF && b != CR && (fileHandler.StreamPosition < fileEnd));
				
				if(count > 1)
				{
					// Seeks back to just after '#' to read the text in one call; the whitespace
					// skip that follows then consumes the line end.
					fileHandler.Seek(start, SeekOffsTypes.Begin);
					result = fileHandler.ReadBytes((count - 1));
				}

				SkipWhitespaces(fileHandler, fileEnd);
			}
			else
				fileHandler.Seek(-1, SeekOffsTypes.Current);
			return result;
		}

		/// <summary>
		/// Reads an unsigned decimal after skipping whitespace; the byte that ends the token is
		/// consumed too. A non-digit first byte gives 0.
		/// </summary>
		private int ReadDecimalToken(FileHandler fileHandler, long fileEnd)
		{
			int result = 0;
			byte b;
			SkipWhitespaces(fileHandler, fileEnd);

			do
			{
				b = fileHandler.ReadByte();
				if(b >= '0' && b <= '9')
				{
					// Overflow test done before multiplying: once result exceeds (MaxValue -
					// digit) / 10, result*10+digit would not fit, so the value is pinned at
					// int.MaxValue and stays pinned for any later digits.
					if (result > (int.MaxValue - (b - '0')) / 10)
					{
						result = int.MaxValue;
					}
					else
					{
						result *= 10;
						result += b - '0';
					}

				}
			}
			while(b >= '0' && b <= '9' && (fileHandler.StreamPosition < fileEnd));
			return result;
		}
		
		/// <summary>
		/// Measures the stream, then reads the header from offset 1 (the byte after 'P') in order:
		/// comment for ASCII variants, width, height and, except for bilevel, the maximum sample
		/// value.
		/// </summary>
		public override ImageInformation ReadInformation(FileHandler fileHandler, int pagenumber, bool extended, BaseSaveOptions options)
		{
			InternalInformation info = new InternalInformation();
            fileHandler.Seek(0, SeekOffsTypes.End);
            info.FileEnd = fileHandler.StreamPosition;
            fileHandler.Seek(1, SeekOffsTypes.Begin);
            info.HInfo.Magic = (char)fileHandler.ReadByte();
            
			// Only the ASCII variants have their comment captured; in raw variants a comment that
			// follows whitespace is passed over by the whitespace skip before the width.
			if (info.HInfo.Magic == one || info.HInfo.Magic == two || info.HInfo.Magic == three)
			{
				info.HInfo.CommentData = readComment(fileHandler, info.FileEnd);
			}

			info.HInfo.Width = ReadDecimalToken(fileHandler, info.FileEnd);
			info.HInfo.Height = ReadDecimalToken(fileHandler, info.FileEnd);

			// Bilevel files have no maximum-value field, so it is fixed at 1.
			if (info.HInfo.Magic == one || info.HInfo.Magic == four) {
				info.HInfo.MaxVal = 1;
			}
			else {
				info.HInfo.MaxVal = ReadDecimalToken(fileHandler, info.FileEnd);
			};

			// A zero maximum would divide by zero when ReadGray and ReadColor scale samples, so it
			// is rejected here.
			if (info.HInfo.MaxVal <= 0)
			{
				ImGearException.ThrowError(ImGearErrorCodes.ERR_INCOMPATIBLE_SUBFORMAT,
					ImGearStrings.RESOURCE_UNSPECIFIED,
					10,
					info.HInfo.MaxVal);
			}
			
			// Maximum values up to 255 mean one byte per sample; larger ones, such as 1023 or
			// 65535, mean two.
			if(info.HInfo.MaxVal > 255)
				info.HInfo.BitsPerChannel = 16;
			else
				info.HInfo.BitsPerChannel = 8;
			
			// Metadata is built only for extended reads; the comment leaf is added only for the
			// ASCII variants, where CommentData was read.
			if (extended) {
				info.Metadata = new ImGearMetadataTree(ImGearMetadataFormats.PBM, (int)ImGearMetadataFormats.PBM);

				info.Metadata.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PBM, (int) ImGearPBMTagIDs.Magic, info.HInfo.Magic, ImGearNativeDataTypes.Char, true));
				info.Metadata.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PBM, (int) ImGearPBMTagIDs.Width, info.HInfo.Width, ImGearNativeDataTypes.Int32, true));
				info.Metadata.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PBM, (int) ImGearPBMTagIDs.Height, info.HInfo.Height, ImGearNativeDataTypes.Int32, true));
				info.Metadata.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PBM, (int) ImGearPBMTagIDs.MaxVal, info.HInfo.MaxVal, ImGearNativeDataTypes.Int32, true));
				info.Metadata.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PBM, (int) ImGearPBMTagIDs.BitsPerChannel, info.HInfo.BitsPerChannel, ImGearNativeDataTypes.Int32, true));
				if (info.HInfo.Magic == one || info.HInfo.Magic == two || info.HInfo.Magic == three) {
					info.Metadata.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PBM, (int) ImGearPBMTagIDs.Comment, info.HInfo.CommentData, ImGearNativeDataTypes.Ascii, false));
				};
			};

			return info;
		}
		
		public override BaseSaveOptions CreateSaveOptions()
		{
			// No format-specific save options object exists for this module.
			return null;
		}

		public override int GetPageCount(FileHandler fileHandler, BaseSaveOptions parameters)
		{
			// Every file is treated as holding exactly one image, whatever the stream contents.
			return 1;
		}

		/// <summary>
		/// Writes the text header and returns through magic the digit WriteRaster needs. The
		/// comment comes from a leaf of a top-level PBM metadata tree when its data is a string;
		/// the scan stops at the first leaf of another format.
		/// </summary>
		private void WriteHeader(ImGearRasterPage page, FileHandler fileHandler, SaveModifiers mode, SaveOptions parameters, ref char magic)
		{
			char theMagic = '\0';
			HeaderInfo info = new HeaderInfo();
			ImGearMetadataNode t;
			ImGearMetadataTree tree;
			ImGearMetadataLeaf leaf;

			t = (page.Metadata != null ? page.Metadata.Child : null);
			if (t != null && (t is ImGearMetadataTree))
			{
				tree = (ImGearMetadataTree) t;
				if (tree.Format == ImGearMetadataFormats.PBM && tree.Tag == (int)ImGearMetadataFormats.PBM)
				{
					foreach (ImGearMetadataNode n in tree.Children)
					{
						if (n is ImGearMetadataLeaf)
						{
							leaf = (ImGearMetadataLeaf) n;
							if (leaf.Format != ImGearMetadataFormats.PBM)
							{
								break;
							}

							ImGearPBMTagIDs tag = (ImGearPBMTagIDs)leaf.Tag;

							if (ImGearPBMTagIDs.Comment == tag && leaf.Data is string)
							{
								info.CommentData = TextUtils.ToAscii((string) leaf.Data);
							}
						}
					};
				}
			};

			// The summed plane bits pick the variant: 1 gives bilevel, 8 or 16 gray, 24 or 48 RGB;
			// any other sum leaves theMagic as '\0', which WriteRaster ignores, so no raster rows
			// follow the header.
			switch(GetNumBitsPerPixel(parameters))
			{
				case 1:
					theMagic = (mode == SaveModifiers.ASCII ?
						one : four);
					break;
				case 8:
				case 16:
					theMagic = (mode == SaveModifiers.ASCII ?
						two : five);
					break;
				case 24:
				case 48:
					theMagic = (mode == SaveModifiers.ASCII ?
						three : six);
					break;
			}

			// Header lines end in CR LF for ASCII variants and LF alone for raw ones; an 8-bit
			// ASCII gray 640x480 page without comment yields "P2\r\n#\r\n640 480\r\n255\r\n".
			fileHandler.ByteOrder = ByteOrders.BigEndian;
			fileHandler.WriteByte((byte) 'P');
			fileHandler.WriteByte((byte) theMagic);
			if(theMagic == one || theMagic == two || theMagic == three)
				fileHandler.WriteByte((byte) CR);
			fileHandler.WriteByte((byte) LF);
			//write comment
			if(theMagic == one || theMagic == two || theMagic == three)
			{
				// ASCII variants always get a comment line, empty when no comment string was
				// found.
				fileHandler.WriteByte((byte) COMMENT);
				if(info.CommentData != null)
					fileHandler.Write(info.CommentData);
				fileHandler.WriteByte((byte) CR);
				fileHandler.WriteByte((byte) LF);
			}
			//write dimensions
			byte[] dataArray = TextUtils.ToDecimalAscii(page.DIB.Width);
			fileHandler.Write(dataArray);
			fileHandler.WriteByte((byte) SPACE);
			dataArray = TextUtils.ToDecimalAscii(page.DIB.Height);
			fileHandler.Write(dataArray);
			if(theMagic == one || theMagic == two || theMagic == three)
				fileHandler.WriteByte((byte) CR);
			fileHandler.WriteByte((byte) LF);
			// Bilevel variants have no maximum-value line; the others declare 255 or 65535 from
			// the page's bits per channel.
			if(theMagic != one && theMagic != four)
			{
				if(page.DIB.BitsPerChannel == 8)
					dataArray = TextUtils.ToDecimalAscii(255);
				else
					dataArray = TextUtils.ToDecimalAscii(65535);
				fileHandler.Write(dataArray);
				if(theMagic == one || theMagic == two || theMagic == three)
					fileHandler.WriteByte((byte) CR);
				fileHandler.WriteByte((byte) LF);
			}
			magic = theMagic;
		} // WriteHeader()

		/// <summary>
		/// Writes gray or RGB rows; width counts samples, so a 100-pixel RGB row has 300. ASCII
		/// variants print each sample as decimal followed by a space and end every row with CR LF;
		/// raw variants write the row array directly.
		/// </summary>
		private void WriteSamples(ImGearRasterPage page, FileHandler fileHandler, char magic, SaveOptions parameters)
		{
			ImGearArrayRef mem;
			byte[] trash = new byte[10];
			int width = page.DIB.Width * parameters.PlaneNumbers.Length;

			for (int y = 0; y < page.DIB.Height; y++)
            {
				mem = parameters.FUNC_GetRaster(page.DIB, y, parameters);
				if (magic == two || magic == three ) {
					for (int x = 0; x < width; x++)
					{
						// The first plane's depth decides whether the row holds 16-bit shorts or
						// bytes.
						if (parameters.PlaneNumbers[0] == 16)
						{
							// Going through ushort keeps values above 32767 positive, so a stored
							// -1 prints as 65535.
							trash = TextUtils.ToDecimalAscii((int)((ushort)((short[])mem.Content)[mem.Offset + x]));
						}
						else
						{
							trash = TextUtils.ToDecimalAscii((int)((byte[])mem.Content)[mem.Offset + x]);
						}
						fileHandler.Write(trash);
						fileHandler.WriteByte((byte) SPACE);
					}
				}
				else if (parameters.PlaneNumbers[0] == 16) {
					// Raw 16-bit samples are written as shorts in the handler's byte order, which
					// WriteHeader set to big-endian.
					fileHandler.Write((short[]) mem.Content, mem.Offset, width);
				}
				else {
					fileHandler.Write((byte[]) mem.Content, mem.Offset, width);
				}

				if (magic == three || magic == two ) {
					fileHandler.WriteByte((byte) CR);
					fileHandler.WriteByte((byte) LF);
				}
            }
		} // WriteSamples()

        /// <summary>
        /// Adds up the bit counts of all planes; three 8-bit planes give 24.
        /// </summary>
        private int GetNumBitsPerPixel(SaveOptions parameters)
        {
            int resVal = 0;
				foreach(byte b in parameters.PlaneNumbers) 
					resVal += b;
            return resVal;
        }

		/// <summary>
		/// Packs each row to bytes, most significant bit first, and writes the inverse of every
		/// bit, matching how ReadBitedP and ReadBitedG invert on load.
		/// </summary>
		private void WriteBilevel(ImGearRasterPage page, FileHandler fileHandler, char magic, SaveOptions parameters)
		{
			// Rounds the row's bits up to whole bytes: a 10-pixel row gives (10 + 7) & ~7 = 16
			// bits, so 2 bytes.
			int rowLen = ((int)page.DIB.Width * GetNumBitsPerPixel(parameters) + 7 & ~(8 - 1)) >> 3;
			byte[] r = new byte[rowLen];
			ImGearArrayRef mem;

			for (int y = 0; y < page.DIB.Height; y++)
			{
				mem = parameters.FUNC_GetRaster(page.DIB, y, parameters);
				JBIGAlgs.PackToBytes((int[])mem.Content, r, mem.Offset, rowLen);
				if (magic == one)
				{
					int x = 0;
					// Walks only Width bits, so padding bits of the last byte are not printed; a 0
					// bit prints as '1' and a 1 bit as '0'.
					for (int p = 0; x < page.DIB.Width && p < r.Length; p++)
					{
						byte bits = r[p];
						for (int bit = 0; bit < 8 && x < page.DIB.Width; bit++, x++)
						{
							fileHandler.WriteByte((byte)((bits & 0x80) == 0 ? one : '0'));
							bits <<= 1;
							fileHandler.WriteByte((byte) SPACE);
						}
					}
					fileHandler.WriteByte((byte) CR);
					fileHandler.WriteByte((byte) LF);
				}
				else
				{
					// Raw rows are inverted whole, padding bits included, and written at rowLen
					// bytes.
					for (int p = 0; p < r.Length; p++)
						r[p] = (byte)~(r[p]);
					fileHandler.Write(r);
				}
			}
		} // WriteBilevel()

		private void WriteRaster(ImGearRasterPage page, FileHandler fileHandler, char magic, SaveOptions parameters)
        {
			// Routes by the magic returned from WriteHeader; any other value writes no raster.
			switch(magic)
			{
				default:
					return;
				case one:
				case four:
					WriteBilevel(page, fileHandler, magic, parameters);
					break;
				case two:
				case three:
				case five:
				case six:
					WriteSamples(page, fileHandler, magic, parameters);
					break;
			}

        } // WriteRaster()

		/// <summary>
		/// The retrieved options are disposed after both header and raster are written; the header
		/// must come first because it chooses the magic the raster writer uses.
		/// </summary>
		public override void WriteRasterPage(ImGearRasterPage page, FileHandler fileHandler, int pageNumber, ImGearCompressions compression, ImGearSavingModes pm, ImGearSaveOptions saveOptions, BaseSaveOptions remainder)
		{
			char magic = ' ';
			SaveModifiers modeToUse;
            
			if(compression == ImGearCompressions.Unknown || compression == ImGearCompressions.None || compression == ImGearCompressions.Raw)
				modeToUse = SaveModifiers.Raw;
			else
				modeToUse = SaveModifiers.ASCII;
			
			using (SaveOptions realOpts = base.RetrieveParameters(page, remainder, compression, saveOptions))
			{
				if(realOpts == null)
				{					
					// No acceptable layout was found for the page, so an incompatible-subformat
					// error is raised before anything is written.
					ImGearException.ThrowError(ImGearErrorCodes.ERR_INCOMPATIBLE_SUBFORMAT,
						ImGearStrings.RESOURCE_UNSPECIFIED,
						10,
						(int)compression);
				}
				this.WriteHeader(page, fileHandler, modeToUse, realOpts, ref magic);
				this.WriteRaster(page, fileHandler, magic, realOpts);
			}
		}

		private void CreateParameters()
		{
			// Registers the saving modifier with ASCII as its default value.
			Parameters.Add(new ImGearControlParameter(ImGearStrings.PARAMETER_SAVING_MODIFIER, SaveModifiers.ASCII));
		}

		private void InitializeFormat()
		{
			this.Format = ImGearFormats.PBM;
			// The extension is the lower-cased format name, and PageCompressions joins the two
			// strings with '|'.
			this.DefaultExtension = ImGearFormats.PBM.ToString().ToLower();
			this.Description = ImGearStrings.PBM_TYPE_DESCRIP;
			this.PageCompressions = ImGearStrings.PBM_TYPE_IORP;
			this.PageCompressions += @"|" + ImGearStrings.PBM_TYPE_IWRP;
		}

		/// <summary>
		/// Fills a gray page row by row: ASCII samples come from a BitStreamReader, raw ones
		/// straight from the handler as bytes or 16-bit values. Each sample is clamped to MaxVal
		/// and rescaled to the full range; with MaxVal 15 a sample 7 becomes 7*255/15 = 119.
		/// </summary>
		private void ReadGray(InternalInformation info, ContinuousDIB dib, FileHandler f)
		{
			int c;
			BitStreamReader bsr;

			if (info.HInfo.Magic == two)
				bsr = new BitStreamReader(f);
			else
				bsr = new BitStreamReader();

			try
			{
				for (int y = 0; y < dib.Height; y++)
				{
					ImGearArrayRef mem = dib.GetRaster(y);
					for (int x = 0; x < dib.Width; x++)
					{
						if (info.HInfo.Magic == two)
						{
							c = bsr.ReadDecimal();
						}
						else if (info.HInfo.BitsPerChannel == 16)
						{
							c = f.ReadInt16();
						}
						else
						{
							c = f.ReadByte();
						}
						if (c > info.HInfo.MaxVal)
						{
							c = info.HInfo.MaxVal;
						}
						if (info.HInfo.BitsPerChannel == 16)
						{
							// Multiplying as long avoids int overflow, since 65535*65535 exceeds
							// int.MaxValue; MaxVal 1000 and sample 500 give 32767.
							c = (int)(c * 65535L / info.HInfo.MaxVal);
							((short[])mem.Content)[mem.Offset + x] = (short)c;
						}
						else
						{
							c = (c * 255) / info.HInfo.MaxVal;
							((byte[])mem.Content)[mem.Offset + x] = (byte)c;
						}
					}
				}
			}
			catch (System.IO.EndOfStreamException)
			{
				// A short file keeps the rows already filled and records a truncation warning
				// instead of failing.
				ImGearWarning.Add(ImGearErrorCodes.ERR_FILE_TRUNCATED, ImGearStrings.PBM_GRAY_DATA_TRUNCATED);
				return;
			}
			finally
			{
				// The stream is rewound whether the read ends normally or early.
				f.Seek(0, SeekOffsTypes.Begin);
			}
		}

		/// <summary>
		/// Fills an RGB page with samples interleaved R, G, B per pixel. ASCII samples are clamped
		/// and scaled one by one; raw 8-bit rows are read in one block and scaled in place without
		/// clamping, and raw 16-bit samples are scaled as read.
		/// </summary>
		private void ReadColor(InternalInformation info, ContinuousDIB dib, FileHandler f)
		{
			// Row length in bytes, used only by the raw 8-bit path; for 10 pixels at 24 bits, (240
			// + 7) & ~7 = 240 bits, so 30 bytes.
			int width = ((int)dib.Width * dib.BitDepth + 7 & ~(8 - 1)) >> 3;
			BitStreamReader bsr;
			
			if (info.HInfo.Magic == three)
				bsr = new BitStreamReader(f);
			else
				bsr = new BitStreamReader();
			
			try
            {

                for (int p = 0; p < dib.Height; p++)
                {
                    ImGearArrayRef r = dib.GetRaster(p);
                    if (info.HInfo.Magic == three)
                    {
                        int c;
                        for (int x = 0; x < dib.Width; x++)
                        {
                            for (int d = 0; d < 3; d++)
                            {
                                c = bsr.ReadDecimal();
                                if (c > info.HInfo.MaxVal)
                                {
                                    c = info.HInfo.MaxVal;
                                }
                                if (info.HInfo.BitsPerChannel == 16)
                                {
                                    c = (int)(c * 65535L / info.HInfo.MaxVal);
                                    ((short[])r.Content)[r.Offset + 3 * x + d] = (short)c;
                                }
                                else
                                {
                                    c = (c * 255) / info.HInfo.MaxVal;
                                    ((byte[])r.Content)[r.Offset + 3 * x + d] = (byte)c;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (info.HInfo.BitsPerChannel == 16)
                        {
                            for (int x = 0; x < dib.Width; x++)
                            {
                                for (int d = 0; d < 3; d++)
                                {
                                    ((short[])r.Content)[r.Offset + 3 * x + d] = (short)(f.ReadInt16() * 65535L / info.HInfo.MaxVal);
                                }
                            }
                        }
                        else
                        {
                            f.Read((byte[])r.Content, r.Offset, width);
                            for (int x = 0; x < width; x++)
                            {
                                ((byte[])r.Content)[r.Offset + x] = (byte)(((byte[])r.Content)[r.Offset + x] * 255 / info.HInfo.MaxVal);
                            }
                        }
                    }
                }
            }
            catch (System.IO.EndOfStreamException)
            {
                ImGearWarning.Add(ImGearErrorCodes.ERR_FILE_TRUNCATED, ImGearStrings.PBM_COLOR_DATA_TRUNCATED);
                return ;
            }
            finally
            {
                f.Seek(0, SeekOffsTypes.Begin);
            }
		}

		/// <summary>
		/// Reads a plain bilevel raster one digit per pixel and packs eight pixels per byte, most
		/// significant bit first; a 0 digit sets the bit, so bits are the inverse of the file's
		/// values.
		/// </summary>
		private void ReadBitedP(InternalInformation info, BitonalDIB dib, FileHandler f)
		{
			int width = ((int)dib.Width * dib.BitDepth + 7 & ~(8 - 1)) >> 3;
			byte[] r = new byte[width];
			PBM.BitStreamReader bsr = new BitStreamReader(f);
			int[] g = JBIGAlgs.Alloc(dib.Width);
			try
            {

                for (int p = 0; p < dib.Height; p++)
                {
                    int x = 0;
                    int pos = 0;
                    byte bits = 0;
                    while (x < dib.Width)
                    {
                        int c = bsr.ReadDigit();
                        bits <<= 1;
                        if (c == 0)
                        {
                            bits++;
                        }
                        // Stores a byte after each eighth pixel, at x = 7, 15, 23 and so on.
                        if (x > 0 && ((x + 1) % 8) == 0)
                        {
                            r[pos] = bits;
                            pos++;
                            bits = 0;
                        }
                        x++;
                    }
                    // Flushes a partial last byte, shifted so its pixels start at the high bit;
                    // with Width 10 one byte is stored at x = 7, two bits remain and shift by 8 -
                    // 10 % 8 = 6. When Width is a multiple of 8, pos equals width and nothing is
                    // left.
                    if (pos < width)
                    {
                        bits <<= 8 - x % 8;
                        r[pos] = bits;
                    }
                    JBIGAlgs.TypeConvertionI(r, 0, g, dib.Width);
                    dib.Rows[p] = JBIGAlgs.TypeConvertionII(g);
                }
            }
            catch (System.IO.EndOfStreamException)
            {
                // Running out of data ends the read without a warning, leaving later rows as they
                // were.
                return;
            }
            finally
            {
                f.Seek(0, SeekOffsTypes.Begin);
			}
		}

		/// <summary>
		/// Reads raw bilevel rows of whole bytes, inverting every byte so the bits follow the same
		/// convention ReadBitedP produces.
		/// </summary>
		private void ReadBitedG(InternalInformation info, BitonalDIB dib, FileHandler f)
		{
			int width = ((int)dib.Width * dib.BitDepth + 7 & ~(8 - 1)) >> 3;
			byte[] r = new byte[width];
			int[] g = JBIGAlgs.Alloc(dib.Width);
			try
            {

                for (int p = 0; p < dib.Height; p++)
                {
                    f.Read(r, 0, width);
                    for (int x = 0; x < width; x++)
                    {
                        r[x] = (byte)~r[x];
                    }
                    JBIGAlgs.TypeConvertionI(r, 0, g, dib.Width);
                    dib.Rows[p] = JBIGAlgs.TypeConvertionII(g);
                }
            }
            catch (System.IO.EndOfStreamException)
            {
                return ;
            }
            finally
            {
                f.Seek(0, SeekOffsTypes.Begin);
			}
		}

		private void ReadBited(InternalInformation info, BitonalDIB dib, FileHandler f)
		{
			// Magic 1 uses the digit reader; any other value handed here reads raw packed rows.
			if(info.HInfo.Magic == one)
				ReadBitedP(info, dib, f);
			else
				ReadBitedG(info, dib, f);
		}

		/// <summary>
		/// Each reader rewinds the handler to offset 0 when done; magic values outside 1 to 6 read
		/// nothing.
		/// </summary>
		public override void ReadRaster(ImGearRasterPage page, FileHandler fileHandler, ImageInformation info)
		{
			InternalInformation theInfo = (InternalInformation)info;
			switch (theInfo.HInfo.Magic)
			{
				default:
					return;
				case one:
				case four:
					ReadBited(theInfo, (BitonalDIB)page.DIB, fileHandler);
					return;
				case three:
				case six:
					ReadColor(theInfo, (ContinuousDIB)page.DIB, fileHandler);
					return;
				case two:
				case five:
					ReadGray(theInfo, (ContinuousDIB)page.DIB, fileHandler);
					return;
			}
		} // ReadRaster()

	}
}
