/*
 * Reads and writes SGI images with 8-bit channels through the format base LY. JP checks for a
 * big-endian magic of 474 and rewinds. RP parses the 512-byte header into an SgiHeader with a
 * metadata tree, and UP turns its dimension and channel count into a page and color space. TP then
 * reads the RLE offset and length tables, if any, and fills rows through ReadPlanarRows for
 * palette pages or ReadInterleavedRows otherwise. Saving runs EQ, which fixes UseRle, then
 * WriteHeader, which stores the built header in SgiSaveOptions, then WriteImageData, which reads
 * that header back, so the two writers must run in that order. Pixel data is stored one channel
 * plane at a time, last raster row first.
 */
using System;
using System.IO;
using System.Collections;
using ImageGear.Core;
using ImageGear;
using ImageGear.Formats;

namespace A
{
	internal class SgiFormat : LY
	{
		/// <summary> SGI format magic number</summary>
		private const ushort SgiMagic = 474;
		/// <summary> Size of the SGI file header</summary>
		private const int HeaderSize = 512;
		/// <summary>
		/// Sizes of the header's fixed byte blocks; with the 2- and 4-byte fields they fill exactly
		/// HeaderSize: 12 bytes of short fields, 8 of pixel range, 4 dummy, 80 name, 4 colormap and
		/// 404 unused make 512.
		/// </summary>
		private const int DummySize = 4;
		private const int NameSize = 80;
		private const int UnusedSize = 404;
		/// <summary>
		/// Written as PixelMax on save, matching the single byte per channel that WriteHeader sets.
		/// </summary>
		private const uint MaxPixelValue = 255;
		/// <summary>
		/// ColorMap values: 0 gives palette pages a gray ramp in TP, 1 loads with no palette, 3 is
		/// rejected by RP, and any other value is rejected by TP.
		/// </summary>
		private const uint ColorMapNormal = 0;
		private const uint ColorMapDithered = 1;
		private const uint ColorMapObsolete = 3;
		private const int PaletteSize = 256;
		/// <summary>
		/// RLE packet header byte: the low seven bits (RunCountMask) hold a count of at most 127;
		/// LiteralFlag set means that many literal bytes follow, clear means one byte to repeat.
		/// </summary>
		private const int MaxRunLength = 127;
		private const int LiteralFlag = 128;
		private const int RunCountMask = 127;

		public SgiFormat() : base()
		{
			SetFormatInfo();
			InitializeDefaults();
		}

		/// <summary>
		/// Header fields in file order, plus the RLE row tables that TP fills; UP may overwrite
		/// Rows, Channels and ExtraChannels to match the page it builds.
		/// </summary>
		private class SgiHeader : IY
		{
			/// <summary> SGI format magic number</summary>
			public ushort Magic;
			/// <summary> Storage format</summary>
			public byte Storage;
			/// <summary> Counts number of bytes per data item</summary>
			public byte BytesPerChannel;
			/// <summary> Number of dimensions of the image</summary>
			public ushort Dimension;
			/// <summary> Number of columns in image</summary>
			public ushort Columns;
			/// <summary> Number of rows in image </summary>
			public ushort Rows;
			/// <summary> Number of channels </summary>
			public ushort Channels;
			/// <summary> Minimum pixel value</summary>
			public uint PixelMin;
			/// <summary> Maximum pixel value</summary>
			public uint PixelMax;
			/// <summary> Dummy header bytes</summary>
			public byte[] Dummy;
			/// <summary> Image name ASCII string, must end with '\0' and padded with '\0'</summary>
			public byte[] ImageName;
			/// <summary> Optional colormap specifier</summary>
			public uint ColorMap;
			/// <summary> For 512 byte header alignment, User assigned unused space</summary>
			public byte[] Unused;
			/// <summary> Number of extra channels</summary>
			public ushort ExtraChannels;
			/// <summary> RLE offset table</summary>
			public uint[] RowStarts;
			/// <summary> RLE length table</summary>
			public uint[] RowSizes;

			/// <summary>
			/// Storage 1 reports RLE; every other storage value, including unrecognised ones,
			/// reports no compression.
			/// </summary>
			public override ImGearCompressions ZK
			{
				get
				{
					if (Storage == 1)
						return ImGearCompressions.RLE;
					else
						return ImGearCompressions.None;
				}
			}
		}

		/// <summary>
		/// Carries the RLE choice into WriteHeader and the header built there on to WriteImageData.
		/// </summary>
		private class SgiSaveOptions : BY
		{
			public SgiFormat.SgiHeader Header = null;
			public bool UseRle = false;

			public SgiSaveOptions()
			{
			}
		}

		/// <summary>
		/// Treats Unknown as None and answers only for None and RLE, leaving the result null
		/// otherwise; the four 8-bit layouts it offers (palette, gray, RGB, CMYK) are the spaces
		/// GetChannelLayout maps to channel counts when writing.
		/// </summary>
		public override XY GQ(ImGearRasterPage page, BY saveParams, ImGearCompressions compression, ImGearSaveOptions options, bool allowConversion)
		{
			XY result = null;
			if (compression == ImGearCompressions.Unknown)
				compression = ImGearCompressions.None;

			switch (compression)
			{
				case ImGearCompressions.None:
				case ImGearCompressions.RLE:
					// The cast needs saveParams to be the SgiSaveOptions that PP creates; any
					// other BY type throws here.
					SgiSaveOptions sgiOptions = (SgiSaveOptions)saveParams;
					sgiOptions.UseRle = (compression == ImGearCompressions.None) ? false : true;
					ArrayList layouts = new ArrayList();
					layouts.Add(new EZ(ImGearColorSpaceIDs.Palette, 8, 0, null));
					int grayIndex = layouts.Add(new EZ(ImGearColorSpaceIDs.Gray, 8, 0, null));
					int rgbIndex = layouts.Add(new EZ(ImGearColorSpaceIDs.RGB, 8, 0, null));
					layouts.Add(new EZ(ImGearColorSpaceIDs.CMYK, 8, 0, null));
					result = GZ.U(page, layouts, options, allowConversion);
					break;
			}
			return result;
		}

		/// <summary>
		/// Sets the format id and three MOB.B text entries on the base.
		/// </summary>
		private void SetFormatInfo()
		{
			A = ImGearFormats.SGI;
			B = MOB.B(7128);
			C = MOB.B(7135);
			D = MOB.B(7180);
		}

		private void InitializeDefaults()
		{
		}

		/// <summary>
		/// Reads the first two bytes as a big-endian short and matches them to SgiMagic only when
		/// KB(2) succeeds; the stream is sought back to offset 0 in both outcomes so loading later
		/// starts from the header.
		/// </summary>
		public override bool JP(VDB stream)
		{
			bool result = false;
			stream.BC = ABB.BigEndian;
			if (stream.KB(2))
			{
				if (stream.DC() == SgiMagic)
					result = true;
			}
			stream.OB(0, RDB.Begin);
			return result;
		}
		
		/// <summary>
		/// Chooses the color space from Dimension and Channels: dimension 1 is gray with Rows and
		/// Channels forced to 1; dimension 2 is palette for one channel or fewer, else gray with
		/// Channels-1 extras (4 gives 3); otherwise 2 channels is gray plus one extra, 3 is RGB,
		/// more than 3 is CMYK with Channels-3 extras (5 gives 2), and 0 or 1 is palette.
		/// </summary>
		public override ImGearRasterPage UP(IY pageInfo)
		{
			int channel;
			SgiHeader header = (SgiHeader)pageInfo;
			ImGearResolution resolution = new ImGearResolution();
			ImGearRasterPage page = null;
			int[] depths;
			ImGearColorSpace colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.Undefined);
			resolution.Units = ImGearResolutionUnits.NO_ABS;
			resolution.XNumerator = 0;
			resolution.XDenominator = 1;
			resolution.YNumerator = 0;
			resolution.YDenominator = 1;
			// Reset so that branches which do not set it leave zero.
			header.ExtraChannels = 0;
			switch (header.Dimension)
			{
				case 1:
					colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.Gray);
					header.Rows = 1;
					header.Channels = 1;
					break;

				case 2:
					if (header.Channels > 1)
					{
						header.ExtraChannels = (ushort)(header.Channels - 1);
						colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.Gray);
					}
					else
						colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.Palette);
					break;

				default:
					switch (header.Channels)
					{
						case 2:
							header.ExtraChannels = (ushort)(header.Channels - 1);
							colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.Gray);
							break;

						case 3:
							colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.RGB);
							break;

						default:
							if (header.Channels > 3)
							{
								header.ExtraChannels = (ushort)(header.Channels - 3);
								colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.CMYK);
							}
							else
							{
								header.ExtraChannels = 0;
								colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.Palette);
							}
							break;
					}
					break;
			}
			// One depth per header channel, each 8 bits; BytesPerChannel is not consulted here.
			depths = new int[header.Channels];
			for (channel = 0; channel < header.Channels; channel++)
			{
				depths[channel] = 8;
			}
			if (colorSpace.Value != ImGearColorSpaceIDs.Undefined)
			{
				page = new ImGearRasterPage(header.Columns, header.Rows, colorSpace, depths, false);
				// Attaches the tree RP creates, which holds leaves only when metadata was
				// requested.
				page.Metadata.Child = header.AL;
			}
			return page;
		}

		/// <summary>
		/// Returns 1 without touching the stream or loadParams.
		/// </summary>
		public override int WO(VDB stream, BY loadParams)
		{
			return 1;
		}

		private static int Sum(int[] values) /// sums array
		{
			int total = 0;
			for (int i = 0; i < values.Length; i++)
			{
				total += values[i];
			}
			return total;
		}

		/// <summary>
		/// Maps the save color space to the channels WriteImageData emits: palette 1 (gray, no
		/// alpha), RGB 3, gray 2 (gray plus alpha), CMYK 4 (with alpha); any other space leaves
		/// channelCount 0, so no pixel data would be written.
		/// </summary>
		private static void GetChannelLayout(ImGearRasterPage page, XY info, out int channelCount, out bool isGray, out bool hasAlpha)
		{
			isGray = false;
			hasAlpha = false;
			channelCount = 0;
			switch (info.A.Value)
			{
				case ImGearColorSpaceIDs.Palette:
					isGray = true;
					hasAlpha = false;
					channelCount = 1;
					break;

				case ImGearColorSpaceIDs.RGB:
					isGray = false;
					hasAlpha = false;
					channelCount = 3;
					break;

				case ImGearColorSpaceIDs.Gray:
					isGray = true;
					hasAlpha = true;
					channelCount = 2;
					break;

				case ImGearColorSpaceIDs.CMYK:
					isGray = false;
					hasAlpha = true;
					channelCount = 4;
					break;
			}
		}

		/// <summary>
		/// Overlays SGI leaves from the page metadata onto the header defaults, only when the
		/// metadata child is a tree in IGCore format tagged SGI. Storage, BytesPerChannel, the
		/// pixel range and the three byte blocks are copied; other tags are ignored, so size and
		/// channel fields come from the page. A leaf in another format ends the walk, leaving later
		/// leaves unapplied.
		/// </summary>
		private void ApplyMetadata(ImGearRasterPage page, SgiHeader header)
		{
			ImGearMetadataNode node;
			if (page.Metadata != null)
				node = page.Metadata.Child;
			else
				node = null;
			if (node != null)
			{
				if (node is ImGearMetadataTree)
				{
					ImGearMetadataTree tree = (ImGearMetadataTree)node;
					if (tree.Format == ImGearMetadataFormats.IGCore &&
						tree.Tag == (int)ImGearFormats.SGI)
					{
						foreach (ImGearMetadataNode child in tree.Children)
						{
							if (child is ImGearMetadataLeaf)
							{
								ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)child;
								if (leaf.Format != ImGearMetadataFormats.IGCore)
									return;
								switch ((ImGearSGITagIDs)leaf.Tag)
								{
									case ImGearSGITagIDs.Storage:
										header.Storage = (byte)leaf.Data;
										break;

									case ImGearSGITagIDs.BytesPerChannel:
										header.BytesPerChannel = (byte)leaf.Data;
										break;

									case ImGearSGITagIDs.PixelMin:
										header.PixelMin = (uint)leaf.Data;
										break;

									case ImGearSGITagIDs.PixelMax:
										header.PixelMax = (uint)leaf.Data;
										break;

									case ImGearSGITagIDs.Dummy:
										header.Dummy = (byte[])leaf.Data;
										break;

									case ImGearSGITagIDs.ImageName:
										header.ImageName = (byte[])leaf.Data;
										break;

									case ImGearSGITagIDs.Unused:
										header.Unused = (byte[])leaf.Data;
										break;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the header from the page and layout, overlays metadata, writes the 512 bytes
		/// big-endian at the current position and keeps the header in options for WriteImageData.
		/// Because ApplyMetadata runs after Storage is set from UseRle, a Storage leaf in the page
		/// metadata decides whether the data is written RLE.
		/// </summary>
		private void WriteHeader(ImGearRasterPage page, VDB stream, int pageIndex, SgiSaveOptions options, XY info)
		{
			stream.BC = ABB.BigEndian;
			int channelCount;
			bool isGray, hasAlpha;
			SgiHeader header = new SgiHeader();
			header.Magic = SgiMagic;
			if (options.UseRle)
				header.Storage = 1;
			else
				header.Storage = 0;
			header.BytesPerChannel = 1;
			header.Columns = (ushort)page.DIB.Width;
			header.Rows = (ushort)page.DIB.Height;
			GetChannelLayout(page, info, out channelCount, out isGray, out hasAlpha);
			header.Channels = (ushort)channelCount;
			// A single channel is saved as dimension 2, which UP reads back as a palette page;
			// more channels use dimension 3.
			if (header.Channels == 1)
				header.Dimension = 2;
			else
				header.Dimension = 3;
			header.PixelMin = 0;
			header.PixelMax = MaxPixelValue;
			header.ColorMap = ColorMapNormal;
			ApplyMetadata(page, header);
			// Only a FileStream has a name to take; otherwise ImageName stays as metadata left it,
			// or null.
			if (stream.FB is FileStream)
			{
				string fileName = ((FileStream)stream.FB).Name;
				// Keeps the text after the last MOB.B(7102) separator, or the whole name when none
				// is found.
				int separator = fileName.LastIndexOf(MOB.B(7102));
				if (separator >= 0)
				{
					header.ImageName = XLB.K(fileName.Remove(0, separator + 1));
				}
				else
				{
					header.ImageName = XLB.K(fileName);
				}
			}

			// Field order and widths here must mirror RP: magic, storage, bytes per channel, then
			// four shorts and two ints before the byte blocks.
			stream.IB((short)header.Magic);
			stream.IB(header.Storage);
			stream.IB(header.BytesPerChannel);
			stream.IB((short)header.Dimension);
			stream.IB((short)header.Columns);
			stream.IB((short)header.Rows);
			stream.IB((short)header.Channels);
			stream.IB((int)header.PixelMin);
			stream.IB((int)header.PixelMax);
			CMB.N(stream, header.Dummy, DummySize);
			CMB.N(stream, header.ImageName, NameSize);
			stream.IB((int)header.ColorMap);
			CMB.N(stream, header.Unused, UnusedSize);
			// WriteImageData reads Storage and Rows from this header, so WriteHeader must run
			// first.
			options.Header = header;
		}

		/// <summary>
		/// Packs one row: it scans for runs of equal bytes from start, counted from position, the
		/// first unwritten byte. A run of three or more flushes the bytes before it as literal
		/// packets, then writes run packets, and scanning restarts after the run; bytes left at the
		/// end become literals. Example: 5,5,5,5,1,2 gives 04 05 82 01 02. No packet covers more
		/// than 127 bytes.
		/// </summary>
		private static void WriteRleRow(VDB stream, byte[] row)
		{
			int start, count, end, i;
			int remaining = row.Length;
			int position = 0;
			start = 0;
			for (; start < remaining; start++)
			{
				/// scan repeat
				for (end = start; end < remaining - 1; end++)
				{
					// end stops on the last byte of the run, and the increment below makes it
					// exclusive, so end - start is the run length.
					if (row[position + end] != row[position + end + 1])
						break;
				}
				end++;
				// Pairs stay in the literal span, since a two-byte run packet saves nothing; start
				// then advances by one and rescans.
				if (end - start > 2)
				{
					// Bytes from position up to the run go out as literal packets with the top bit
					// set, at most 127 each; 130 bytes become 0xFF plus 127 bytes, then 0x83 plus
					// 3.
					for (count = start; count > 0; count -= MaxRunLength)
					{
						byte length = (byte)((count > MaxRunLength) ? MaxRunLength : count);
						stream.IB((byte)(length | LiteralFlag));
						for (i = 0; i < length; i++)
						{
							stream.IB(row[position++]);
						}
					}
					count = end - start;
					// Run packets are a count byte and the repeated byte; a run of 300 becomes
					// counts 127, 127 and 46, each with the same value.
					for (; count > 0; count -= MaxRunLength)
					{
						byte length = (byte)((count > MaxRunLength) ? MaxRunLength : count);
						stream.IB(length);
						stream.IB(row[position]);
						position += length;
					}
					/// adjust for unpacked part
					remaining -= end;
					// remaining now counts only bytes from the new position; -1 turns into 0 at
					// the loop increment, so the scan restarts right after the run.
					start = -1;
				}
			}
			// After the scan, start equals the bytes not yet written since the last run; they are
			// flushed as literals.
			for (; start > 0; start -= MaxRunLength)
			{
				byte length = (byte)((start > MaxRunLength) ? MaxRunLength : start);
				stream.IB((byte)(length | LiteralFlag));
				for (i = 0; i < length; i++)
				{
					stream.IB(row[position++]);
				}
			}
		}
		
		/// <summary>
		/// Writes channel planes in order, each from the bottom raster row up. Uncompressed rows
		/// are sought to their planar spot after the header; with RLE the two tables are first
		/// skipped, rows are packed one after another, and the tables are filled and written back
		/// at tablePosition once all rows are done.
		/// </summary>
		private static void WriteImageData(ImGearRasterPage page, VDB stream, SgiSaveOptions options, XY info)
		{
			int i;
			byte[] row = null;
			SgiHeader header = options.Header;
			int width, height, channel, tablePosition;
			uint offsetCount = 0, lengthCount = 0;
			uint[] offsets = null;
			uint[] lengths = null;
			int channelCount;
			bool isGray, hasAlpha;
			GetChannelLayout(page, info, out channelCount, out isGray, out hasAlpha);
			width = page.DIB.Width;
			height = page.DIB.Height;
			tablePosition = (int)stream.GB;
			row = new byte[width];
			if (header.Storage == 1)
			{
				offsetCount = (uint)(height * channelCount);
				lengthCount = (uint)(height * channelCount);
				offsets = new uint[offsetCount];
				lengths = new uint[lengthCount];
				// Reserves 4 bytes per offset and per length entry: 10 rows of 3 channels skip 240
				// bytes.
				stream.OB((height * channelCount * 4 * 2), RDB.Current);
			}
			int y;
			int tableIndex = 0;
			// channelOffsets[c] is the byte index of channel c inside an interleaved pixel; both
			// branches give c.
			int[] channelOffsets = new int[channelCount];
			Sum(info.C);
			i = 0;
			if (isGray)
				channelOffsets[i++] = 0;
			for (; i < info.C.Length; i++)
			{
				channelOffsets[i] = i;
			}
			// Start of pixel data, right after the header or after the reserved tables;
			// uncompressed rows are placed relative to it.
			int rowStart = (int)stream.GB;
			for (channel = 0; channel < channelCount; channel++)
			{
				for (y = 0; y < height; y++)
				{
					// y 0 reads the last raster row, so the file holds rows bottom-up.
					ImGearArrayRef raster = info.K(page.DIB, height - y - 1, info);
					byte[] content = (byte[])raster.Content;
					// Gathers one channel from interleaved pixels, stepping by the number of
					// channel depths in info.C, one byte per channel.
					int position = raster.Offset + channelOffsets[channel];
					for (i = 0; i < width; i++)
					{
						row[i] = content[position];
						position += info.C.Length;
					}
					if (header.Storage == 1)
					{
						rowStart = (int)stream.GB;
						WriteRleRow(stream, row);
						// RLE rows are contiguous, so each offset is the previous offset plus its
						// length; the first follows the header and both tables: 512 + 30*4 + 30*4
						// = 752 for 10 rows of 3 channels. Entries run in plane order, index
						// channel*height + y, which TP and the row readers expect.
						if (tableIndex == 0)
							offsets[tableIndex] = (uint)HeaderSize + offsetCount * 4 + lengthCount * 4;
						else
							offsets[tableIndex] = offsets[tableIndex - 1] + lengths[tableIndex - 1];
						lengths[tableIndex] = (uint)(stream.GB - rowStart);
						rowStart = (int)stream.GB;
						tableIndex++;
					}
					else
					{
						// Planar placement: channel c, row y starts at rowStart + width*(Rows*c +
						// y); width 100, 50 rows, channel 1, row 2 gives rowStart + 5200.
						stream.OB(width * header.Rows * channel + width * y + rowStart, RDB.Begin);
						stream.IB(row);
					}
				}
			}
			if (header.Storage == 1)
			{
				/// go back and save offset and length tables
				stream.OB(tablePosition, RDB.Begin);
				// Offsets first, then lengths, as 4-byte values in the big-endian order
				// WriteHeader set, filling exactly the space reserved earlier.
				for (i = 0; i < offsetCount; i++)
					stream.IB((int)offsets[i]);
				for (i = 0; i < lengthCount; i++)
					stream.IB((int)lengths[i]);
			}
		}
		
		/// <summary>
		/// Asks the base for the output layout (disposed when done) and fails with
		/// COMPRESSION_NOT_SUPPORTED when it gives none; UseRle is true only for RLE, then header
		/// and data are written in that order.
		/// </summary>
		public override void EQ(ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes mode, ImGearSaveOptions options, BY saveParams)
		{
			using (XY info = base.GQ(page, saveParams, compression, options))
			{
				if (info == null)
					ImGearException.ThrowError(ImGearErrorCodes.COMPRESSION_NOT_SUPPORTED, MOB.B(31), (int)ImGearFormats.SGI, (int)compression);
				SgiSaveOptions sgiOptions = (SgiSaveOptions)saveParams;
				if (compression == ImGearCompressions.RLE)
					sgiOptions.UseRle = true;
				else
					sgiOptions.UseRle = false;
				WriteHeader(page, stream, pageIndex, sgiOptions, info);
				WriteImageData(page, stream, sgiOptions, info);
			}
		}

		/// <summary>
		/// Creates the options object that GQ and EQ cast saveParams to.
		/// </summary>
		public override BY PP()
		{
			SgiSaveOptions options = new SgiSaveOptions();
			return options;
		}

		/// <summary>
		/// Reads the 512-byte header in file order with big-endian values. The position check
		/// assumes the header starts at stream offset 0; any position other than 512 afterwards
		/// raises INVALID_FILE_FORMAT. A wrong magic or ColorMap 3 is rejected; otherwise an SGI
		/// metadata tree is attached, with one leaf per field only when readMetadata is set.
		/// </summary>
		public override IY RP(VDB stream, int pageIndex, bool readMetadata, BY loadParams) /// ReadPageHeader
		{
			SgiHeader header = new SgiHeader();
			stream.BC = ABB.BigEndian; // normal endianness for all values
			header.Magic = (ushort)stream.DC(); // IMG_MAGIC
			header.Storage = stream.LB(); // IMG_STORAGE
			header.BytesPerChannel = stream.LB(); // IMG_BPC
			header.Dimension = (ushort)stream.DC(); // IMG_DIM
			header.Columns = (ushort)stream.DC(); // IMG_COLS
			header.Rows = (ushort)stream.DC(); // IMG_ROWS
			header.Channels = (ushort)stream.DC(); // IMG_CHANS
			header.PixelMin = (uint)stream.FC(); // IMG_PIXMIN
			header.PixelMax = (uint)stream.FC(); // IMG_PIXMAX
			header.Dummy = stream.LC(DummySize); // IMG_DUMMYID
			header.ImageName = stream.LC(NameSize); // IMG_NAME
			header.ColorMap = (uint)stream.FC(); // IMG_COLORMAP
			header.Unused = stream.LC(UnusedSize); // IMG_UNUSED
			if (stream.GB != HeaderSize)
				ImGearException.ThrowError(ImGearErrorCodes.INVALID_FILE_FORMAT, MOB.B(7191), (int)stream.GB);
			if (header.Magic != SgiMagic)
				ImGearException.ThrowError(ImGearErrorCodes.FORMAT_NOT_SUPPORTED, MOB.B(7240), (int)header.Magic);
			if (header.ColorMap == ColorMapObsolete)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FORMAT_NOT_SUPPORTED, MOB.B(7277), (int)header.ColorMap);
			}
			else
			{
				header.AL = new ImGearMetadataTree(ImGearMetadataFormats.IGCore, (int)ImGearFormats.SGI);
				if (readMetadata)
				{
					/// add metadata information
					header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IGCore, (int)ImGearSGITagIDs.Magic, header.Magic, ImGearNativeDataTypes.INT16, false));
					header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IGCore, (int)ImGearSGITagIDs.Storage, header.Storage, ImGearNativeDataTypes.UINT8, false));
					header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IGCore, (int)ImGearSGITagIDs.BytesPerChannel, header.BytesPerChannel, ImGearNativeDataTypes.UINT8, false));
					header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IGCore, (int)ImGearSGITagIDs.Dimension, header.Dimension, ImGearNativeDataTypes.INT16, false));
					header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IGCore, (int)ImGearSGITagIDs.XSize, header.Columns, ImGearNativeDataTypes.INT16, false));
					header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IGCore, (int)ImGearSGITagIDs.YSize, header.Rows, ImGearNativeDataTypes.INT16, false));
					header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IGCore, (int)ImGearSGITagIDs.ZSize, header.Channels, ImGearNativeDataTypes.INT16, false));
					header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IGCore, (int)ImGearSGITagIDs.PixelMin, header.PixelMin, ImGearNativeDataTypes.UINT32, false));
					header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IGCore, (int)ImGearSGITagIDs.PixelMax, header.PixelMax, ImGearNativeDataTypes.UINT32, false));
					header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IGCore, (int)ImGearSGITagIDs.Dummy, header.Dummy, ImGearNativeDataTypes.UINT8_ARRAY, false));
					header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IGCore, (int)ImGearSGITagIDs.ImageName, header.ImageName, ImGearNativeDataTypes.UINT8_ARRAY, false));
					header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IGCore, (int)ImGearSGITagIDs.ColorMap, header.ColorMap, ImGearNativeDataTypes.UINT32, false));
					header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IGCore, (int)ImGearSGITagIDs.Unused, header.Unused, ImGearNativeDataTypes.UINT8_ARRAY, false));
				}
			}
			return header;
		}

		private static void DecodeRleRow(TZ decoder, VDB stream, byte[] buffer, int packedSize, int unpackedSize)
		{
		}

		/// <summary>
		/// Gives the packed byte count for one table entry; values above int.MaxValue are rejected
		/// before the cast, since 0x80000000 would otherwise turn negative, and so is a size for
		/// which KB returns false.
		/// </summary>
		private static int GetPackedRowSize(VDB stream, SgiHeader header, int tableIndex)
		{
			uint size = header.RowSizes[tableIndex];
			if (size > int.MaxValue || !stream.KB((int)size))
				ImGearException.ThrowError(ImGearErrorCodes.INVALID_FILE_FORMAT, MOB.B(7191), (int)stream.GB);
			return (int)size;
		}

		/// <summary>
		/// Decodes packets until the row is full, the packed count is spent, or fewer than two
		/// source bytes remain. A literal packet of count 0, or one longer than what is left of the
		/// row, stops decoding, as does a run longer than that; a run of 0 writes nothing and moves
		/// on. Example: 04 05 82 01 02 with unpackedSize 6 gives 5,5,5,5,1,2.
		/// </summary>
		private static void DecodeRleRow(byte[] source, byte[] destination, int packedSize, int unpackedSize)
		{
			/// 
			/// Used for RLE sgi decompression.
			/// source = packed buffer
			/// destination = unpacked buffer
			/// packedSize = number of packed bytes to expand at most
			/// unpackedSize = number of bytes to produce for this plane row.
			/// 
			int i;
			byte count;
			int sourceIndex = 0;
			int destinationIndex = 0;
			int sourceLength = source.Length;
			if (packedSize > 0)
			{
				while ((unpackedSize > 0) && (packedSize > 0) && (sourceIndex < sourceLength - 1))
				{
					count = (byte)(source[sourceIndex] & RunCountMask);
					if ((source[sourceIndex] & LiteralFlag) != 0) /// top bit on means copy literal bytes
					{
						if ((count == 0) || (unpackedSize < count))
							break;
						for (i = 0; i < count; i++)
						{
							// A literal cut short by the end of source copies what exists; the
							// index still advances by the full count, which ends the outer loop.
							if (sourceIndex + i + 1 >= sourceLength)
								break;
							destination[destinationIndex + i] = source[sourceIndex + i + 1];
						}
						sourceIndex += count + 1;
						destinationIndex += count;
						packedSize -= (count + 1);
						unpackedSize -= count;
					}
					else
					{
						if (unpackedSize < count)
							break;
						for (i = 0; i < count; i++)
						{
							destination[destinationIndex + i] = source[sourceIndex + 1];
						}
						sourceIndex += 2;
						destinationIndex += count;
						packedSize -= 2;
						unpackedSize -= count;
					}
				}
			}
		}

		/// <summary>
		/// Loads palette pages. Each file row of every channel is read, by table entry with RLE or
		/// by plane offset otherwise, and the channel rows are copied one after another into the
		/// raster row, last raster row first.
		/// </summary>
		private static void ReadPlanarRows(ImGearRasterPage page, VDB stream, IY pageInfo)
		{
			int channel;
			bool isRle;
			SgiHeader header = (SgiHeader)pageInfo;
			if (header.Storage == 1)
				isRle = true;
			else
				isRle = false;
			int width = header.Columns;
			int pageWidth = page.DIB.Width;
			int channelCount = page.DIB.ChannelCount;
			int height = header.Rows;
			byte[][] rows = new byte[header.Channels][];
			byte[][] packed = new byte[header.Channels][];

			if (isRle)
			{
				for (channel = 0; channel < header.Channels; channel++)
				{
					// DecodeRleRow writes at most width bytes into these, since it stops before
					// any packet would pass the remaining count.
					rows[channel] = new byte[width * 2 + 1];
				}
			}

			for (int y = 0; y < height; y++)
			{
				if (isRle)
				{
					for (channel = 0; channel < header.Channels; channel++) //each channel
					{
						// With RLE each row is sought through its table entry channel*Rows + y, so
						// the order of packed rows in the file does not matter.
						stream.OB(header.RowStarts[channel * header.Rows + y], RDB.Begin);
						packed[channel] = stream.LC(GetPackedRowSize(stream, header, channel * header.Rows + y));
						DecodeRleRow(packed[channel], rows[channel], packed[channel].Length, width);
					}
				}
				else
				{
					/// load channels
					int start = (int)stream.GB;
					for (channel = 0; channel < header.Channels; channel++)
					{
						// Uncompressed: channel c of this row lies width*Rows*c past the row's
						// place in plane 0.
						stream.OB(start + (channel * width * header.Rows), RDB.Begin);
						rows[channel] = stream.LC(width);
					}
					// Moves to the next row of plane 0, which becomes start on the next pass.
					stream.OB(start + width, RDB.Begin);
				}
				/// get raster
				ImGearArrayRef raster = page.DIB.GetRaster(height - y - 1);
				for (channel = 0; channel < header.Channels; channel++)
				{
					// Channel rows are laid end to end; with one channel this is just the row.
					Array.Copy(rows[channel], 0, raster.Content, raster.Offset, width);
					raster.Offset += width;
				}
			}
		}

		/// <summary>
		/// Loads gray, RGB and CMYK pages, interleaving planes into pixels: plane p of column x
		/// lands at offset + p + x*Channels, so with 3 channels x=2 of plane 1 is offset + 7.
		/// Uncompressed planes are read through one reader per plane instead of seeking per row.
		/// </summary>
		private static void ReadInterleavedRows(ImGearRasterPage page, VDB stream, IY pageInfo)
		{
			int channel, plane, x;
			bool isRle;
			SgiHeader header = (SgiHeader)pageInfo;
			if (header.Storage == 1)
			{
				isRle = true;
				new GMB();
			}
			else
				isRle = false;
			int width = header.Columns;
			int pageWidth = page.DIB.Width;
			int channelCount = page.DIB.ChannelCount;
			int height = header.Rows;
			byte[][] rows = new byte[header.Channels][];
			byte[][] packed = new byte[header.Channels][];
			ALB.QKB[] readers = null;

			if (isRle)
			{
				for (channel = 0; channel < header.Channels; channel++)
				{
					rows[channel] = new byte[width * 2 + 1];
				}
			}
			else
			{
				readers = new ALB.QKB[header.Channels];
				for (channel = 0; channel < header.Channels; channel++)
				{
					// Each reader is created at the current position, then the stream skips a
					// whole plane, so reader c starts at channel c's plane.
					readers[channel] = new ALB.QKB(stream);
					stream.OB(width * header.Rows, RDB.Current);
				}
			}

			for (int y = 0; y < height; y++)
			{
				if (isRle)
				{
					for (channel = 0; channel < header.Channels; channel++) //each channel
					{
						stream.OB(header.RowStarts[channel * header.Rows + y], RDB.Begin);
						packed[channel] = stream.LC(GetPackedRowSize(stream, header, channel * header.Rows + y));
						DecodeRleRow(packed[channel], rows[channel], packed[channel].Length, width);
					}
				}
				else
				{
					for (channel = 0; channel < header.Channels; channel++) //each channel
					{
						readers[channel].D();
						rows[channel] = readers[channel].F.LC(width);
						readers[channel].E();
					}
				}
				/// get raster pair
				ImGearArrayRef raster = page.DIB.GetRaster(height - y - 1);
				byte[] content = (byte[])raster.Content;
				for (plane = 0; plane < header.Channels; plane++)
				{
					int position = raster.Offset + plane;
					int source = 0; /// pair scanline enum
					byte[] row = rows[plane];
					for (x = 0; x < header.Columns; x++)
					{
						content[position] = row[source]; /// raster scanline enum
						position += header.Channels;
						source++;
					}
				}
			}
		}

		/// <summary>
		/// Sets the palette from ColorMap, then for RLE reads the row start and size tables from
		/// the current position, which must be right after the header, and hands off to the planar
		/// reader for palette pages or the interleaved reader for the rest. It relies on UP having
		/// built the page from the same header.
		/// </summary>
		public override void TP(ImGearRasterPage page, VDB stream, IY pageInfo) /// LoadPageData
		{
			int channel, index;
			ImGearRGBQuad[] palette = null;
			SgiHeader header = (SgiHeader)pageInfo;
			switch (header.ColorMap)
			{
				case ColorMapNormal:
					// Only palette pages, after masking with UserIDMask, get the 256-entry gray
					// ramp in which entry i is (i, i, i); other pages keep a null palette.
					if ((page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.UserIDMask) == ImGearColorSpaceIDs.Palette)
					{
						/// create a gray palette
						palette = new ImGearRGBQuad[PaletteSize];
						for (index = 0; index < PaletteSize; index++)
						{
							palette[index].Red = palette[index].Green = palette[index].Blue = (byte)index;
						}
					}
					break;

				case ColorMapDithered:
					break;

				default:
					// Any ColorMap other than 0 or 1 is rejected here; 3 was already refused by
					// RP.
					ImGearException.ThrowError(ImGearErrorCodes.INVALID_FILE_FORMAT, MOB.B(7277), (int)header.ColorMap);
					break;
			}
			page.DIB.Palette = palette;
			if (header.Storage == 1)
			{
				// Both tables have Rows*Channels 4-byte entries, starts first, then sizes.
				int offsetCount = header.Rows * header.Channels;
				int lengthCount = header.Rows * header.Channels;
				header.RowStarts = new uint[offsetCount];
				header.RowSizes = new uint[lengthCount];
				int tableIndex = 0;
				// The nested loops only count entries; the row readers index the flat order as
				// channel*Rows + y, the plane order WriteImageData writes.
				for (index = 0; index < header.Rows; index++) /// read tables
				{
					for (channel = 0; channel < header.Channels; channel++) /// for each channel
					{
						header.RowStarts[tableIndex++] = (uint)stream.FC();
					}
				}
				tableIndex = 0;
				for (index = 0; index < header.Rows; index++) /// read tables
				{
					for (channel = 0; channel < header.Channels; channel++) /// for each channel
					{
						header.RowSizes[tableIndex++] = (uint)stream.FC();
					}
				}
			}
			long dataPosition = stream.GB;
			// Palette pages are read planar, all others interleaved.
			if ((page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.UserIDMask) == ImGearColorSpaceIDs.Palette)
				ReadPlanarRows(page, stream, pageInfo);
			else
				ReadInterleavedRows(page, stream, pageInfo);
		}
	}
}
