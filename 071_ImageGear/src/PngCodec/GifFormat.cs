/*
 * Reads and writes GIF images for the imaging framework: it detects the format, counts pages,
 * parses headers and palettes, decodes and encodes LZW pixel data, and maps GIF extension blocks
 * to and from the framework's metadata tree. Loading runs in two steps. ReadHeaderWithState walks
 * the blocks from offset 0 to the requested image, collects the extensions just before it and
 * builds the palette. ApplyHeader then reads the LZW data from where that walk stopped and picks
 * up the extensions that follow the image. Saving calls CreateWriter to choose a depth and palette
 * and collect_page_blocks to turn metadata into extension structs, then writes the header, blocks,
 * descriptor, data and trailer in that order. Extension structs travel boxed in ArrayLists, so any
 * edit to one must be stored back into its list.
 */
using System;
using System.Collections;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;
using Annotations.Model;
using App.ByteConversion;
using App.Core;
using ColorTransforms;
using Palettes;
using Resources;

namespace PngCodec
{
	/// <summary>
	/// GIF format implementation.
	/// </summary>
	internal class GifFormat : RasterCodecBase
	{
		/// <summary>
		/// Field lengths and packed-field masks of the GIF layout. Most readers and writers below
		/// use equal literals instead, such as 0x80 for ColorTableFlag and 0x40 for InterlacedFlag,
		/// so changing a value here does not reach them.
		/// </summary>
		private const byte SignatureLength = 3;
		private const byte VersionLength = 3;
		private const byte AppIdentifierLength = 8;
		private const byte AppAuthCodeLength = 3;
		private const byte ColorTableSizeMask = 7;
		private const byte InterlacedFlag = 64;
		private const byte ColorTableFlag = 128;
		private const byte TransparentFlag = 1;
		private const byte UserInputFlag = 2;
		private const byte ScreenSortFlag = 8;
		private const byte ImageSortFlag = 32;
		/// <summary>
		/// Block introducers. The parsing loops compare bytes with 0x3B, 0x2C and 0x21, which equal
		/// Trailer, ImageSeparator and ExtensionIntroducer.
		/// </summary>
		private const byte Trailer = 59;
		private const byte ImageSeparator = 44;
		private const byte ExtensionIntroducer = 33;
		/// <summary>
		/// Extension labels accepted after an introducer; every block walk raises
		/// INVALID_HEADER_FOR_FORMAT for any other label. In hex they are 0xF9, 0x01, 0xFE and
		/// 0xFF, the same bytes write_extension emits.
		/// </summary>
		private const byte enumGraphicControlExt = 249;
		private const byte enumPlainTextExtension = 1;
		private const byte enumCommentXt = 254;
		private const byte enumApplicationXt = 255;
		/// <summary>
		/// Fixed data sizes of the graphic control, plain text and application blocks. They match
		/// the 0x04, 0x0C and 0x0B size bytes that write_extension writes.
		/// </summary>
		private const byte GraphicControlBlockSize = 4;
		private const byte PlainTextBlockSize = 12;
		private const byte ApplicationBlockSize = 11;
		private const byte BlockTerminator = 0;
		private const string XmpDataName = "XMP Data";

		/// <summary>
		/// Sets the format identity and registers the two save parameters on the instance.
		/// CreateLoadState later looks these parameters up by name, so both calls must run before
		/// it.
		/// </summary>
		public GifFormat()
		{
			InitializeFormatInfo();
			InitializeParameters();
		}

		/// <summary>
		/// Matches the six signature and version bytes, accepting either of two values at the fifth
		/// byte. With fewer than six bytes available it returns false without reading anything.
		/// Unlike GetPageCount, it neither saves nor restores the stream position.
		/// </summary>
		public override bool IsFormat(BinaryStream stream)
		{
			bool bResult = false;
			stream.ByteOrder(DrawMode.DrawNone);

			// Signature and Version
			if (stream.HasAtLeast(6))
			{
				byte[] abHeader = stream.ReadBytes(6);
				if (abHeader[0] == 0x47 &&
					abHeader[1] == 0x49 &&
					abHeader[2] == 0x46 &&
					abHeader[3] == 0x38 &&
					(abHeader[4] == 0x37 || abHeader[4] == 0x39) &&
					abHeader[5] == 0x61)
				{
					bResult = true;
				}
			}
			return bResult;
		}

		/// <summary>
		/// Parses the whole block chain from the current position with a throwaway GifFrameReader,
		/// then seeks back so the caller's position is unchanged.
		/// </summary>
		public override int GetPageCount(BinaryStream stream, LoadParameters parameters)
		{
			stream.ByteOrder(DrawMode.DrawNone);

			long saveStreamPosition = stream.Position();                  // save start position
			GifFrameReader stub = new GifFrameReader();

			// We'll skip header and parse blocks...
			stub.ReadFrameData(stream);
			// The cast matters: GifFrameReader declares its own void GetPageCount with new, so
			// only the PageIndex method reached through the cast returns an int.
			int pageCounter = ((PageIndex)stub).GetPageCount();

			stream.Seek(saveStreamPosition, Compression.Start);                      // restore position

			return pageCounter;
		}

		/// <summary>
		/// This function returns number of bytes for one row of bitmap.
		/// </summary>
		/// <param name="iWidth">Number of pixels</param>
		/// <param name="iBitDepth">Number of bits per pixel</param>
		/// <returns>Row width rounded up to whole bytes</returns>
		static private int BitsToBytes(int iWidth, int iBitDepth)
		{
			// Addition binds before &, so this is ((width * depth + 7) & ~7) >> 3. Example: width
			// 10 at depth 1 gives 17, masked to 16, shifted to 2 bytes. Every caller here passes a
			// depth of 1.
			return (iWidth * iBitDepth + 7 & ~7) >> 3;
		}
		private void InitializeFormatInfo()
		{
			formatId = ImGearFormats.GIF;
			formatName = ResourceStrings.Or();
			fullFormatName = ResourceStrings.Wj();
			defaultExtension = ResourceStrings.WK();
			mimeType = ResourceStrings.Wk();
		}
		/// <summary>
		/// Registers version 89 and interlacing off as defaults. SavePage treats 87 as the only
		/// value that selects the other version bytes, and writes extension blocks only for 89.
		/// </summary>
		private void InitializeParameters()
		{
			parameters.Add(new ImGearControlParameter(ResourceStrings.fr(), (object)89));
			parameters.Add(new ImGearControlParameter(ResourceStrings.WL(), (object)false));
		}

		/// <summary>
		/// Builds load options from the registered parameters. The unboxing casts assume the stored
		/// values keep the int and bool types set in InitializeParameters.
		/// </summary>
		public override LoadParameters CreateLoadState()
		{
			GifLoadOptions param = new GifLoadOptions();
			param.Version = (int)parameters.GetByName(ResourceStrings.fr()).Value;
			param.Interlaced = (bool)parameters.GetByName(ResourceStrings.WL()).Value;
			return param;
		}

		/// <summary>
		/// Creates an indexed raster sized by the image descriptor, not the logical screen, with
		/// one channel of BitCount bits. Resolution is set to 0/1 in meters.
		/// </summary>
		public override ImGearRasterPage CreatePage(ImageDataBase pageParameters)
		{
			GifPage pageParams = (GifPage)pageParameters;
			ImGearColorSpace cs = new ImGearColorSpace(ImGearColorSpaceIDs.I);
			ImGearResolution res = default(ImGearResolution);
			ImGearRasterPage result = new ImGearRasterPage((int)pageParams.ImageDescriptor.Width, (int)pageParams.ImageDescriptor.Height, cs, new int[1] { pageParams.BitCount }, true);

			res.Units = ImGearResolutionUnits.METERS;
			res.XNumerator = res.YNumerator = 0;
			res.XDenominator = res.YDenominator = 1;

			// GifPage hides the inherited GetMetadata with a bool version that reports the graphic
			// control transparency bit. This test therefore checks the palette, that bit and the
			// index bound. Example: TransparentColorIndex 5 with a 4-entry palette sets no
			// transparency.
			if (pageParams.GetPalette() != null && pageParams.GetMetadata() && pageParams.GraphicControl.TransparentColorIndex < pageParams.GetPalette().Length)
			{
				result.Transparency = new ImGearTransparency(
					pageParams.GetPalette()[pageParams.GraphicControl.TransparentColorIndex].Red,
					pageParams.GetPalette()[pageParams.GraphicControl.TransparentColorIndex].Green,
					pageParams.GetPalette()[pageParams.GraphicControl.TransparentColorIndex].Blue);
			}
			result.DIB.ImageResolution = res;

			// The cast reaches the inherited metadata getter; without it, GifPage's bool-returning
			// GetMetadata would be called.
			result.Metadata.Child = ((ImageDataBase)pageParams).GetMetadata();

			return result;
		}

		public override ImageDataBase ReadHeaderWithState(BinaryStream stream, int pageIndex, bool keepMetadata, LoadParameters packageParameters, MetadataHeadHolder pageCallbackInfo, ImGearLoadOptions loadOptions)
		{
			stream.ByteOrder(DrawMode.DrawNone);
			// Always parses from offset 0, whatever the caller's position, because the page is
			// selected by counting image separators from the top of the file.
			stream.Seek(0, Compression.Start);

			// read_head consumes the header and any global table, leaving the stream at the first
			// block.
			GifPage headRec = read_head(stream);
			headRec.ParseXmp = loadOptions.ParseXMP;
			GifLoadOptions getPageParameters = (GifLoadOptions)packageParameters;

			// The cast selects the inherited SetMetadata, which attaches the tree to the page.
			// GifPage's own SetMetadata would instead add signature and version leaves to the tree
			// passed in.
			if (keepMetadata)
			{
				((ImageDataBase)headRec).SetMetadata(new ImGearMetadataTree(ImGearMetadataFormats.GIF, 5));
			}

			headRec.HasGraphicControl = false;

			// Receives the struct of every extension read for the target page, in stream order. It
			// is later searched for the first graphic control block.
			ArrayList ApplicationTree = new ArrayList();

			bool bFound = false;
			uint nCurPage = 0;

			// Walks blocks until the target image separator or the trailer. nCurPage counts the
			// images already passed, so extensions are read only while it equals pageIndex, that
			// is, between image pageIndex-1 and image pageIndex. Example with pageIndex 1: the
			// first separator tests 0 == 1, makes nCurPage 1 and is skipped, then the extensions
			// after it are read, and the next separator tests 1 == 1 and stops the walk.
			while (!bFound)
			{
				byte bBlockType = stream.ReadByte();
				//end of gif signature 
				if (bBlockType == 0x3B)
				{
					break;
				}

				//image block found signature
				if (bBlockType == 0x2C)
				{
					if (nCurPage++ == pageIndex)
					{
						bFound = true;
					}
					else
					{
						// Skips the descriptor and local table, then the one-byte LZW code size,
						// then the data sub-blocks.
						skip_local_screen_descriptor(stream);
						stream.Seek(1, Compression.Current);
						skip_data(stream);
					}
				}
				else if (bBlockType == 0x21)//Extension blocks
				{
					//looking for what we need
					byte bLabelType = stream.ReadByte();
					// Labels are checked on every page, not only the target, so an unknown label
					// anywhere before the target image ends the load with an exception.
					switch (bLabelType)
					{
						case enumPlainTextExtension:
						case enumGraphicControlExt:
						case enumCommentXt:
						case enumApplicationXt:
							break;
						default:
							{
								ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.Wl(), (int)bLabelType);
							}
							break;
					}
					if (nCurPage == pageIndex)
					{
						// With keepMetadata false this method attaches no tree. The read_* methods
						// touch the tree only when readMeta is true, so passing it is harmless in
						// that case.
						read_extension(stream, ((ImageDataBase)headRec).GetMetadata(), ApplicationTree, bLabelType, keepMetadata, loadOptions.ParseXMP);
					}
					else
					{
						skip_extension(stream, bLabelType);
					}
				}
				else
				{
					// Any byte other than the trailer, a separator or an introducer aborts the
					// walk.
					ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.WM(), (int)bBlockType);
				}
			}


			// Reaching the trailer first leaves bFound false, which ends in PAGE_NOT_PRESENT
			// below.
			if (bFound)
			{
				// The separator byte is already consumed, so this reads the position and size
				// fields straight away. When a local table is present, it also replaces the
				// BitCount taken from the global header.
				read_local_screen_descriptor(stream, headRec);

				if (keepMetadata)
				{
					// Adds the image descriptor fields to the page tree. The raw local table is
					// added only when its flag is set and bytes were read.
					headRec.AddImageMetadata(((ImageDataBase)headRec).GetMetadata());
					if (((headRec.ImageDescriptor.PackedFields & (byte)128) == (byte)128) && (headRec.ImageDescriptor.LocalColorTable != null))
					{
						((ImageDataBase)headRec).GetMetadata().Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 64, headRec.ImageDescriptor.LocalColorTable, ImGearNativeDataTypes.RAW_DATA, true));
					}
				}
				// The palette comes from the local table first, then the global table, then a
				// built-in table chosen by BitCount. BitCount is always 1 to 8 here, because both
				// readers compute (size & 7) + 1, so the switch covers every case.
				byte[] ColorTable = null;
				if ((headRec.ImageDescriptor.PackedFields & 128) == 128)
				{
					ColorTable = headRec.ImageDescriptor.LocalColorTable;
				}
				else if ((headRec.ScreenDescriptor.PackedFields & 128) == 128)
				{
					ColorTable = headRec.ScreenDescriptor.GlobalColorTable;
				}
				else
				{
					switch (headRec.BitCount)
					{
						case 1:
							ColorTable = ColorTable2;
							break;

						case 2:
						case 3:
						case 4:
							ColorTable = ColorTable16;
							break;

						case 5:
						case 6:
						case 7:
						case 8:
							ColorTable = ColorTable256;
							break;
					}
				}

				// find Graphic Control Extension marker
				foreach (object o in ApplicationTree)
				{
					if (o is GraphicControlExtension)
					{
						headRec.HasGraphicControl = true;
						headRec.GraphicControl = (GraphicControlExtension)o;
						break;
					}
				}

				if (ColorTable != null)
				{
					// form palette
					int nColorsCount = PaletteHelper.LevelCount((int)headRec.BitCount);
					// The palette is sized by LevelCount of the bit depth, but only min(that size,
					// table bytes / 3) entries are filled; the rest stay at their default.
					// Example: a 48-byte table fills 16 entries when the palette holds at least
					// 16.
					headRec.SetPalette(new ImGearRGBQuad[nColorsCount]);

					int nTableColors = System.Math.Min(nColorsCount, ColorTable.Length / 3);
					for (int i = 0; i < nTableColors; i++)
					{
						int j = i * 3;
						headRec.GetPalette()[i].Red = ColorTable[j];
						headRec.GetPalette()[i].Green = ColorTable[j + 1];
						headRec.GetPalette()[i].Blue = ColorTable[j + 2];
					}
				}

			}
			else
			{
				// Also raised when the file reaches its trailer before enough image separators
				// have been seen.
				ImGearException.ThrowError(ImGearErrorCodes.PAGE_NOT_PRESENT);
			}

			return headRec;
		}

		public override ImageDataBase ReadHeader(BinaryStream stream, int pageIndex, bool keepMetadata, LoadParameters packageParameters)
		{
			// Delegates with no callback holder and freshly created load options, so ParseXMP
			// takes the ImGearLoadOptions default.
			return this.ReadHeaderWithState(stream, pageIndex, keepMetadata, packageParameters, null, new ImGearLoadOptions());
		}

		private void copy_data(BinaryStream stream, BinaryStream output)
		{
			byte bNumOfBytes = stream.ReadByte();
			output.WriteByte(bNumOfBytes);
			while (bNumOfBytes != 0)
			{
				byte[] buf = stream.ReadBytes((int)bNumOfBytes);
				ByteStringCodec.A(buf);
				output.WriteBytes(buf);
				bNumOfBytes = stream.ReadByte();
				output.WriteByte(bNumOfBytes);
			}
		}

		/// <summary>
		/// Copies one image after its separator: the eight position and size bytes, and the packed
		/// byte. If bit 7 of the packed byte is set, it then copies the local table of 3 *
		/// 2^(size+1) bytes (a size field of 7 gives 768). Last come the LZW code size byte and the
		/// data chain.
		/// </summary>
		private void copy_image(BinaryStream stream, BinaryStream output)
		{
			output.WriteBytes(stream.ReadBytes(8));
			byte tempByte = stream.ReadByte();
			output.WriteByte(tempByte);
			if ((tempByte & 128) == 128)
			{
				long Cur =
					3 * (1 << ((tempByte & 7) + 1));
				output.WriteBytes(stream.ReadBytes((int)Cur));
			}
			output.WriteByte(stream.ReadByte());

			copy_data(stream, output);
		}
		/// <summary>
		/// Copies the label and the sub-block chain that follows it. For graphic control, plain
		/// text and application blocks, the fixed block begins with its own size byte (4, 12 or
		/// 11), so copy_data copies it as if it were the first sub-block.
		/// </summary>
		private void copy_extension(BinaryStream stream, BinaryStream output)
		{
			byte bLabelType = stream.ReadByte();
			output.WriteByte(bLabelType);
			switch (bLabelType)
			{
				case enumPlainTextExtension:
				case enumGraphicControlExt:
				case enumCommentXt:
				case enumApplicationXt:
					{
						copy_data(stream, output);
					}
					break;
				default:
					{
						ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.Wl(), (int)bLabelType);
					}
					break;
			}
		}

		public override void CopyPageMetadata(BinaryStream inStream, BinaryStream outStream, ImGearMetadataHead metadata, int pageIndex)
		{
			// Remembered so the output can be put back at its start position if the requested page
			// does not exist.
			long origOutStreamPosition = outStream.Position();

			inStream.ByteOrder(DrawMode.DrawNone);
			outStream.ByteOrder(DrawMode.DrawNone);

			try
			{
				GifPage headRec = read_head(inStream);
				write_head(outStream, headRec);
				int nCurPage = -1;
				byte bBlockType = inStream.ReadByte();
				outStream.WriteByte(bBlockType);
				// bTargetPage marks where extensions are dropped instead of copied. This happens
				// before the first image when page 0 is requested, and, once a separator matches
				// pageIndex, from that image up to the next separator.
				bool bTargetPage = pageIndex == 0;
				// Each byte read as a block type is echoed to the output before it is examined.
				// The branches that rewrite content step the output back one byte to take that
				// echo back.
				while (bBlockType != 0x3B)
				{
					if (bBlockType != 0x21)
					{
						if (bBlockType == 0x2C)
						{
							// nCurPage starts at -1, so the first separator makes it 0 and it then
							// equals the index of the image being handled.
							nCurPage++;
							bTargetPage = nCurPage == pageIndex || pageIndex == 0 && nCurPage == -1;
							if (bTargetPage)
							{
								ArrayList blocks = new ArrayList();
								ArrayList postBlocks = new ArrayList();
								// Rebuilds the page's extensions from metadata. Ordinary blocks go
								// in front of the image; after-image entries land in postBlocks
								// and are written behind it.
								collect_blocks(metadata, blocks, postBlocks);
								// Steps back over the echoed separator so the new blocks land in
								// front of it; the separator is then written again.
								outStream.Seek(-1, Compression.Current);
								write_blocks(outStream, blocks);
								outStream.WriteByte(bBlockType);
								copy_image(inStream, outStream);
								write_blocks(outStream, postBlocks);
							}
							else
							{
								// Images other than the target are copied unchanged.
								copy_image(inStream, outStream);
							}
						}
					}
					else if (!bTargetPage)
					{
						// Outside the dropped region, extensions are copied with their label and
						// sub-block chains.
						copy_extension(inStream, outStream);
					}
					else
					{
						// The target page's own extensions are replaced: skipped in the input, and
						// the 0x21 already echoed is taken back.
						skip_extension(inStream, inStream.ReadByte());
						outStream.Seek(-1, Compression.Current);
					}
					bBlockType = inStream.ReadByte();
					outStream.WriteByte(bBlockType);
				}
				// nCurPage ends as the index of the last image, so a larger pageIndex means the
				// page is missing. Example: three images leave nCurPage at 2, so pageIndex 3
				// fails.
				if (pageIndex > nCurPage)
				{
					outStream.Seek(origOutStreamPosition, Compression.Start);
					ImGearException.ThrowError(ImGearErrorCodes.PAGE_NOT_PRESENT);
				}
			}
			catch (EndOfStreamException)
			{
				// A truncated input ends the copy with a warning instead of an exception, and
				// whatever has already been written stays in the output.
				ImGearWarning.Raise(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.Wm());
			}
		}

		public override void SavePage(ImGearRasterPage source,
		 BinaryStream stream,
		 int pageIndex, ImGearCompressions compression,
		 ImGearSavingModes mode,
		 ImGearSaveOptions saveOptions,
		 LoadParameters packageParameters)
		{
			// CreateWriter picks a depth and palette for the page; a null result means the page
			// cannot be saved as GIF with this compression.
			using (ConversionContext formatProcessor = CreateWriter(source, packageParameters, compression, saveOptions, true))
			{
				if (formatProcessor == null)
				{
					ImGearException.ThrowError(ImGearErrorCodes.CANT_SAVE_FORMAT, ResourceStrings.BL(), 5, (int)compression);
				}

				GifLoadOptions param = (GifLoadOptions)packageParameters;

				stream.ByteOrder(DrawMode.DrawNone);

				GifPage headRec;
				bool replaceVersion = false;

				// A page index above zero means appending to a stream that should already hold a
				// GIF, so its header is read back to check the signature and version bytes.
				if (pageIndex > 0)
				{
					headRec = read_head(stream);
					if ((headRec.Signature[0] == 0x47) && (headRec.Signature[1] == 0x49) && (headRec.Signature[2] == 0x46) &&
						(headRec.VersionBytes[0] == 0x38) && ((headRec.VersionBytes[1] == 0x37) || (headRec.VersionBytes[1] == 0x39)) && (headRec.VersionBytes[2] == 0x61))
					{
						stream.Seek(0, Compression.Start);
						// CountFrames parses from the start up to the trailer. If there is at
						// least one frame, the existing header is kept and the stream steps back
						// one byte onto the trailer just read, so the new frame overwrites it.
						if (CountFrames(stream) > 0)
						{
							replaceVersion = true;

							stream.Seek(-1, Compression.Current);
						}
					}
				}
				else
				{
					headRec = new GifPage();
				}

				// Turns page metadata into extension structs. Blocks go before the image
				// descriptor and AppExtensions after the image data; a transparent color is merged
				// in as well.
				GifPageData head = collect_page_blocks(source, formatProcessor);

				// A new header is written only for a fresh file, or when an append found no valid
				// header or no frames.
				if (!replaceVersion)
				{
					headRec.Signature = ByteStringCodec.A(ResourceStrings.Or());
					if (param.Version == 87)
					{
						headRec.VersionBytes = ByteStringCodec.A(ResourceStrings.WN());
					}
					else
					{
						headRec.VersionBytes = ByteStringCodec.A(ResourceStrings.Wn());
					}

					// The logical screen takes the page size; values above 65535 wrap in the
					// ushort cast.
					headRec.ScreenDescriptor.Width = (ushort)source.DIB.Width;
					headRec.ScreenDescriptor.Height = (ushort)source.DIB.Height;

					headRec.ScreenDescriptor.BackgroundColorIndex = (byte)0;
					headRec.ScreenDescriptor.PixelAspectRatio = (byte)0;

					// Bit Count to PackedFields 
					headRec.ScreenDescriptor.PackedFields = (byte)((formatProcessor.Depths[0] - 1) | 0x80);
					ImGearRGBQuad[] pColorTable = formatProcessor.Profile.Palette;
					headRec.ScreenDescriptor.GlobalColorTable = new byte[pColorTable.Length * 3];
					for (int i = 0; i < pColorTable.Length; i++)
					{
						int j = i * 3;
						headRec.ScreenDescriptor.GlobalColorTable[j] = pColorTable[i].Red;
						headRec.ScreenDescriptor.GlobalColorTable[j + 1] = pColorTable[i].Green;
						headRec.ScreenDescriptor.GlobalColorTable[j + 2] = pColorTable[i].Blue;
					}
					write_head(stream, headRec);
				}

				// Extensions are written only for version 89; a version 87 file gets the image
				// alone.
				if (param.Version == 89)
				{
					write_blocks(stream, head.Blocks);
				}

				// The image always covers the whole page from the origin.
				headRec.ImageDescriptor.Left = (ushort)0;
				headRec.ImageDescriptor.Top = (ushort)0;
				headRec.ImageDescriptor.Width = (ushort)source.DIB.Width;
				headRec.ImageDescriptor.Height = (ushort)source.DIB.Height;

				// Only the interlace bit can be set here, never the local table flag, so the
				// pixels index the global table. When appending, that is the table already in the
				// file.
				if (param.Interlaced)
				{
					headRec.ImageDescriptor.PackedFields = (byte)0x40;
				}

				write_image_descriptor(stream, headRec.ImageDescriptor);

				// Must follow write_image_descriptor, because readers expect the LZW code size
				// byte straight after the descriptor.
				write_image_data(source, stream, headRec, formatProcessor);

				if (param.Version == 89)
				{
					write_blocks(stream, head.AppExtensions);
				}

				// The trailer; a later append steps back over exactly this byte.
				stream.WriteByte(0x3B);
			}
		}

		private void write_image_data(ImGearRasterPage src, BinaryStream stream, GifPage headerParams, ConversionContext chosen_format)
		{
			ImGearDIB dib = src.DIB;

			int BitCount = chosen_format.Depths[0];
			// The encoder is built for the chosen depth, matching the LZW minimum code size
			// written below.
			LzwEncoder compressor = new LzwEncoder(BitCount, true);


			BinaryStream CompressedBuffer = BinaryStream.CreateInMemory();
			// Row order is taken from the descriptor just written, so the interlacing here always
			// matches the flag stored there.
			bool Interlaced = (headerParams.ImageDescriptor.PackedFields & (byte)0x40) == 0x40;
			int RowBytesOut = BitsToBytes(dib.Width, 1);

			byte[] BufferOut = new byte[RowBytesOut];

			// One byte per pixel for the whole image, filled in stream row order and encoded in a
			// single call.
			byte[] raw = new byte[dib.Width * dib.Height];

			// Interlaced order visits rows 0, 8, 16..., then 4, 12..., then 2, 6..., then 1, 3....
			// The while loop moves through as many passes as needed when a pass's start row is
			// already past the bottom. Example for height 5: slots 0 to 4 take rows 0, 4, 2, 1, 3.
			int nPassNumber = 0;
			int nCurRow = -8;
			int nIncRow = 8;

			for (int i = 0; i < dib.Height; i++)
			{
				int offset = dib.Width * i;

				if (Interlaced)
				{
					nCurRow += nIncRow;
					while (nCurRow >= dib.Height)
					{
						switch (++nPassNumber)
						{
							case 1:
								//Starting row = 4, increment = 8;
								nCurRow = 4;
								nIncRow = 8;
								break;

							case 2:
								//Starting row = 2, increment = 4;
								nCurRow = 2;
								nIncRow = 4;
								break;

							case 3:
								//Starting row = 1, increment = 2
								nCurRow = 1;
								nIncRow = 2;
								break;
						}
					}
				}
				else
				{
					nCurRow = i;
				}

				// Fetches source row nCurRow in the chosen format's layout. Slot i of raw receives
				// it, so the stream stores rows in pass order.
				ImGearArrayRef rowRef = chosen_format.Layout(dib, nCurRow, chosen_format);

				// 1-bit rows go through BufferOut, which is sized by BitsToBytes(width, 1). Other
				// depths copy width bytes straight from the row reference at its offset.
				if (dib.BitDepth == 1)
				{
					D.A((int[])rowRef.Content, BufferOut, 0, RowBytesOut);
					D.A(BufferOut, 0, raw, offset, dib.Width);
				}
				else
				{
					System.Array.Copy((byte[])rowRef.Content, rowRef.Offset, raw, offset, dib.Width);
				}
			}

			compressor.Encode(raw, CompressedBuffer);

			// The code size never goes below 2, so a 1-bit image writes 2 while deeper images
			// write their bit count.
			byte LZWMinimumCodeSize = (byte)((BitCount == 1) ? 2 : BitCount);
			stream.WriteByte(LZWMinimumCodeSize);

			// The encoded length is the buffer position after Encode; the buffer is rewound before
			// being read back.
			int nTotalRest = (int)CompressedBuffer.Position();
			byte iSectorSize = 0xFF;

			CompressedBuffer.Seek(0, Compression.Start);

			// Splits the data into sub-blocks of at most 255 bytes: 600 bytes become 255, 255 and
			// 90, then the zero terminator. The size shrinks only once, on the last chunk.
			while (nTotalRest != 0)
			{
				if (nTotalRest < 0xFF)
					iSectorSize = (byte)nTotalRest;

				stream.WriteByte(iSectorSize);
				byte[] buftmp = CompressedBuffer.ReadBytes((int)iSectorSize);
				stream.Write(buftmp, 0, (int)iSectorSize);
				nTotalRest -= iSectorSize;
			}

			stream.WriteByte(0);
		}

		public override void ApplyHeader(ImGearRasterPage source, BinaryStream stream, ImageDataBase nativePageParameters)
		{
			ImGearDIB dib = source.DIB;

			GifPage input = (GifPage)nativePageParameters;

			// The first byte at the current position is the LZW minimum code size. This therefore
			// has to start right after the image descriptor and local table, where
			// ReadHeaderWithState stops.
			LzwDecoder inflater = new LzwDecoder(stream.ReadByte(), true);

			// Joins all data sub-blocks into one memory stream. A truncated file raises a warning,
			// and decoding goes on with whatever was read.
			BinaryStream Src = BinaryStream.CreateInMemory();
			try
			{
				byte tmp = stream.ReadByte();
				while (tmp != 0)
				{
					Src.WriteBytes(stream.ReadBytes((int)tmp));
					tmp = stream.ReadByte();
				}
			}
			catch (EndOfStreamException)
			{
				ImGearWarning.Raise(ImGearErrorCodes.CANT_READ_PIXELS, ResourceStrings.WO());
			}

			Src.Seek(0, Compression.Start);

			byte[] RawDecoded = inflater.Decode(Src, 0u);

			bool Interlaced = (input.ImageDescriptor.PackedFields & (byte)0x40) == 0x40;

			int RowBytesOut = BitsToBytes(dib.Width, 1);
			byte[] BufferOut = new byte[RowBytesOut];
			int[] arr = D.b(dib.Width);
			int nPassNumber = 0;
			int nCurRow = -8;
			int nIncRow = 8;
			// Row i of the decoded buffer goes to row nCurRow, in the same pass order
			// write_image_data uses, which undoes interlacing.
			for (int i = 0; i < dib.Height; i++)
			{
				int offset = dib.Width * i;

				if (Interlaced)
				{
					nCurRow += nIncRow;
					while (nCurRow >= dib.Height)
					{
						switch (++nPassNumber)
						{
							case 1:
								//Starting row = 4, increment = 8;
								nCurRow = 4;
								nIncRow = 8;
								break;

							case 2:
								//Starting row = 2, increment = 4;
								nCurRow = 2;
								nIncRow = 4;
								break;

							case 3:
								//Starting row = 1, increment = 2
								nCurRow = 1;
								nIncRow = 2;
								break;
						}
					}
				}
				else
				{
					nCurRow = i;
				}



				// 1-bit pages set the DIB's stored row for nCurRow directly through the DibBitmap
				// cast, with BufferOut and arr as intermediates.
				if (dib.BitDepth == 1)
				{
					DibBitmap dibOrig = (DibBitmap)(object)source.DIB;

					D.a(RawDecoded, offset, BufferOut, RowBytesOut, dib.Width);
					D.A(BufferOut, 0, arr, dib.Width);
					dibOrig.cuv[nCurRow] = D.b(arr);
				}
				else
				{
					ImGearArrayRef rowRef = dib.GetRaster(nCurRow);

					// Short data is tolerated. A partial row copies what remains, and once the
					// decoded bytes run out, a warning is raised and the remaining rows stay as
					// they were.
					if (RawDecoded.Length - offset > 0)
					{
						System.Array.Copy(RawDecoded, offset, (byte[])rowRef.Content, rowRef.Offset, System.Math.Min(dib.Width, RawDecoded.Length - offset));
					}
					else
					{
						ImGearWarning.Raise(ImGearErrorCodes.DATA_STREAM_INCOMPLETE, ResourceStrings.Wo());
						break;
					}
				}
			}

			// Extensions that follow the image are read only when the page carries a metadata
			// tree. They are gathered under a separate subtree, which is attached only if it ends
			// up non-empty.
			if (((ImageDataBase)input).GetMetadata() != null)
			{
				ArrayList arrList = new ArrayList();
				ImGearMetadataTree Meta = new ImGearMetadataTree(ImGearMetadataFormats.GIF, 4095);

				try
				{
					// Stops at the trailer, at the next image separator or at any other
					// non-introducer byte. That byte has already been consumed when the loop ends.
					while (true)
					{
						byte bBlockType = stream.ReadByte();
						//end of gif signature 
						if (bBlockType == 0x3B)
						{
							break;
						}

						//image block found signature
						if (bBlockType == 0x2C)
						{
							break;
						}

						if (bBlockType == 0x21)//Extension blocks
						{
							//looking for what we need
							byte bLabelType = stream.ReadByte();
							switch (bLabelType)
							{
								case enumPlainTextExtension:
								case enumGraphicControlExt:
								case enumCommentXt:
								case enumApplicationXt:
									break;
								default:
									{
										ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.Wl(), (int)bLabelType);
									}
									break;
							}
							read_extension(stream, Meta, arrList, bLabelType, true, input.ParseXmp);
						}
						else
						{
							break;
						}
					}
				}
				catch (EndOfStreamException)
				{
					ImGearWarning.Raise(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.WP());
				}
				if (Meta.Children.Count > 0)
				{
					((ImageDataBase)input).GetMetadata().Children.Add(Meta);
				}
			}
		}

		/// <summary>
		/// Reads the 13-byte header (signature, version, screen size, packed byte, background
		/// index, aspect ratio) and the global table when bit 7 is set. BitCount is the size field
		/// + 1, so packed 0xF7 gives 8 and a 768-byte table. It is static, which lets
		/// GifFrameReader call it without a GifFormat instance.
		/// </summary>
		static private GifPage read_head(BinaryStream _Reader)
		{
			GifPage parameters = new GifPage();
			parameters.Signature = _Reader.ReadBytes(3);
			parameters.VersionBytes = _Reader.ReadBytes(3);
			parameters.ScreenDescriptor.Width = (ushort)_Reader.ReadInt16();
			parameters.ScreenDescriptor.Height = (ushort)_Reader.ReadInt16();
			parameters.ScreenDescriptor.PackedFields = _Reader.ReadByte();
			parameters.ScreenDescriptor.BackgroundColorIndex = _Reader.ReadByte();
			parameters.ScreenDescriptor.PixelAspectRatio = _Reader.ReadByte();
			parameters.BitCount = (byte)((parameters.ScreenDescriptor.PackedFields & (byte)0x7) + 1);
			if ((parameters.ScreenDescriptor.PackedFields & (byte)0x80) == 0x80)
			{
				//パレットが読み込めていないとダメなので、BitCount 必ずチェック
				if (parameters.BitCount == 0)
					ImGearException.ThrowError(ImGearErrorCodes.INVALID_BITCOUNT_FOR_FORMAT, ResourceStrings.Wp(), (int)parameters.BitCount);

				int tempint = 3 * (1 << parameters.BitCount);
				parameters.ScreenDescriptor.GlobalColorTable = _Reader.ReadBytes(tempint);//skip global map
			}
			return parameters;
		}
		/// <summary>
		/// Expects the separator already consumed. It skips left, top, width and height (8 bytes),
		/// then the local table of 3 * 2^(field + 1) bytes; for example, a field of 2 skips 24
		/// bytes.
		/// </summary>
		private static void skip_local_screen_descriptor(BinaryStream stream)
		{
			stream.Seek(8, Compression.Current);
			byte tempByte = stream.ReadByte();
			if ((tempByte & (byte)0x80) == 0x80)
			{
				long Cur = 3 * (1 << ((tempByte & 7) + 1));
				stream.Seek(Cur, Compression.Current);
			}
		}
		/// <summary>
		/// Skips a sub-block chain by seeking over each length in turn, and stops after the
		/// zero-length block.
		/// </summary>
		private static void skip_data(BinaryStream s)
		{
			for (byte itmp = s.ReadByte(); itmp != 0; itmp = s.ReadByte())
			{
				s.Seek((long)itmp, Compression.Current);
			}
		}

		/// <summary>
		/// Skips an extension body after its label has been read. An unknown label skips nothing,
		/// which is why every caller checks labels first.
		/// </summary>
		private static void skip_extension(BinaryStream s, byte bBlockType)
		{
			switch (bBlockType)
			{
				case enumGraphicControlExt:
					skip_graphic_control_extension(s);
					break;

				case enumPlainTextExtension:
					skip_plain_text_extension(s);
					break;

				case enumCommentXt:
					skip_comment_extension(s);
					break;

				case enumApplicationXt:
					skip_application_extension(s);
					break;
			}
		}
		/// <summary>
		/// The size byte, four data bytes and the terminator make up the six bytes skipped.
		/// </summary>
		private static void skip_graphic_control_extension(BinaryStream s)
		{
			s.Seek(6, Compression.Current);

			return;
		}
		/// <summary>
		/// Skips the size byte and the 12 fixed bytes, then the text chain. If that throws, it runs
		/// the chain skip again from wherever the stream stopped.
		/// </summary>
		private static void skip_plain_text_extension(BinaryStream s)
		{
			try
			{
				s.Seek(12 + 1, Compression.Current);
				skip_data(s);
			}
			catch
			{
				skip_data(s);
			}
			return;
		}
		private static void skip_comment_extension(BinaryStream s)
		{
			skip_data(s);
		}
		/// <summary>
		/// Reads the block size instead of assuming 11, then skips the data chain.
		/// </summary>
		private static void skip_application_extension(BinaryStream s)
		{
			byte bAppSize = s.ReadByte();
			s.Seek((long)bAppSize, Compression.Current);
			skip_data(s);
		}

		/// <summary>
		/// Dispatches on the label and always appends the returned struct to arrParam, even with
		/// readMeta false. That lets ReadHeaderWithState find the graphic control block when no
		/// metadata is kept.
		/// </summary>
		private void read_extension(BinaryStream _Reader, ImGearMetadataTree imGearMetadata, ArrayList arrParam, byte bBlockType, bool readMeta, bool parseXMP)
		{
			object tmp = null;
			switch (bBlockType)
			{
				case enumGraphicControlExt:
					tmp = read_graphic_control_extension(_Reader, imGearMetadata, readMeta);
					break;
				case enumPlainTextExtension:
					tmp = read_plain_text_extension(_Reader, imGearMetadata, readMeta);
					break;
				case enumCommentXt:
					tmp = read_comment_extension(_Reader, imGearMetadata, readMeta);
					break;
				case enumApplicationXt:
					tmp = read_application_extension(_Reader, imGearMetadata, readMeta, parseXMP);
					break;
			}
			arrParam.Add(tmp);
		}

		private object read_graphic_control_extension(BinaryStream sourceStream, ImGearMetadataTree imGearMetadata, bool readMeta)
		{
			GraphicControlExtension metadata = default(GraphicControlExtension);

			ImGearMetadataTree node = null;
			ImGearMetadataTree field = null;

			if (readMeta)
			{
				node = new ImGearMetadataTree(ImGearMetadataFormats.GIF, 249);
				field = new ImGearMetadataTree(ImGearMetadataFormats.GIF, 3985);
			}

			try
			{
				// Block size byte, read and not checked.
				sourceStream.ReadByte();
				metadata.PackedFields = sourceStream.ReadByte();

				if (readMeta)
				{
					// Packed fields: bits 2-4 are the disposal method, bit 1 user input, bit 0 the
					// transparency flag. Example: 0x09 gives disposal 2, user input false,
					// transparent true. build_graphic_control_extension rebuilds the same byte
					// from these leaves.
					byte disposalMethod = (byte)((metadata.PackedFields >> 2) & 0x7);
					field.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 3986, disposalMethod, ImGearNativeDataTypes.UINT8, false));

					bool ui = ((metadata.PackedFields & 0x2) == 0x2);
					field.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 3987, ui, ImGearNativeDataTypes.BOOL, false));

					ui = ((metadata.PackedFields & 0x1) == 0x1);
					field.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 3988, ui, ImGearNativeDataTypes.BOOL, false));
				}

				metadata.DelayTime = (ushort)sourceStream.ReadInt16();

				if (readMeta)
				{
					node.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 3989, metadata.DelayTime, ImGearNativeDataTypes.UINT16, false));
				}

				metadata.TransparentColorIndex = sourceStream.ReadByte();
				if (readMeta)
				{
					node.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 3990, metadata.TransparentColorIndex, ImGearNativeDataTypes.UINT8, false));
				}
				// The terminator must be zero; anything else throws. An early end of stream only
				// warns and returns the fields read so far.
				if (sourceStream.ReadByte() != 0)
				{
					ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT); //end of block
				}
			}
			catch (EndOfStreamException)
			{
				ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.WQ());
			}

			// The flag subtree and the node are attached only if they received children, so an
			// empty node never enters the tree.
			if (readMeta)
			{
				if (field.Children.Count > 0)
				{
					node.Children.Add(field);
				}
				if (node.Children.Count > 0)
				{
					imGearMetadata.Children.Add(node);
				}
			}

			return metadata;
		}

		private object read_plain_text_extension(BinaryStream sourceStream, ImGearMetadataTree imGearMetadata, bool readMeta)
		{
			PlainTextExtension metadata = default(PlainTextExtension);

			ImGearMetadataTree node = null;

			if (readMeta)
			{
				node = new ImGearMetadataTree(ImGearMetadataFormats.GIF, 1);
			}

			try
			{
				sourceStream.ReadByte(); // skip block size

				metadata.GridLeft = (ushort)sourceStream.ReadInt16();
				if (readMeta)
				{
					node.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 17, metadata.GridLeft, ImGearNativeDataTypes.UINT16, false));
				}

				metadata.GridTop = (ushort)sourceStream.ReadInt16();
				if (readMeta)
				{
					node.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 18, metadata.GridTop, ImGearNativeDataTypes.UINT16, false));
				}

				metadata.GridWidth = (ushort)sourceStream.ReadInt16();
				if (readMeta)
				{
					node.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 19, metadata.GridWidth, ImGearNativeDataTypes.UINT16, false));
				}

				metadata.GridHeight = (ushort)sourceStream.ReadInt16();
				if (readMeta)
				{
					node.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 20, metadata.GridHeight, ImGearNativeDataTypes.UINT16, false));
				}

				metadata.CellWidth = sourceStream.ReadByte();
				if (readMeta)
				{
					node.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 21, metadata.CellWidth, ImGearNativeDataTypes.UINT8, false));
				}

				metadata.CellHeight = sourceStream.ReadByte();
				if (readMeta)
				{
					node.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 22, metadata.CellHeight, ImGearNativeDataTypes.UINT8, false));
				}

				metadata.ForegroundColor = sourceStream.ReadByte();
				if (readMeta)
				{
					node.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 23, metadata.ForegroundColor, ImGearNativeDataTypes.UINT8, false));
				}

				metadata.BackgroundColor = sourceStream.ReadByte();
				if (readMeta)
				{
					node.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 24, metadata.BackgroundColor, ImGearNativeDataTypes.UINT8, false));
				}

				// Text sub-blocks are joined into one array; TextDataRead deals with a truncated
				// chain itself.
				metadata.Text = this.TextDataRead(sourceStream);
				if (readMeta)
				{
					node.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 25, ByteStringCodec.A(metadata.Text.Length, metadata.Text, 0), ImGearNativeDataTypes.STRING, false));
				}
			}
			catch (EndOfStreamException)
			{
				ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.WQ());
			}

			// node exists only when readMeta is true, and the && keeps it from being touched
			// otherwise.
			if (readMeta && node.Children.Count > 0)
			{
				imGearMetadata.Children.Add(node);
			}
			return metadata;
		}

		/// <summary>
		/// Comment text is one joined sub-block chain. The leaf's tag equals the comment label
		/// value, which collect_page_blocks matches when saving.
		/// </summary>
		private object read_comment_extension(BinaryStream sourceStream, ImGearMetadataTree imGearMetadata, bool readMeta)
		{
			CommentExtension metadata = default(CommentExtension);

			try
			{
				metadata.Text = this.TextDataRead(sourceStream);
				if (readMeta)
				{
					imGearMetadata.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 254, ByteStringCodec.A(metadata.Text.Length, metadata.Text, 0), ImGearNativeDataTypes.STRING, false));
				}
			}
			catch (EndOfStreamException)
			{
				ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.Wq());
			}

			return metadata;
		}
		/// <summary>
		/// Drops the last 257 bytes, the trailer that write_embedded_payload appends, and parses
		/// the rest as XMP. A buffer of 257 bytes or fewer gives a warning and an empty tree with
		/// the same tag and name, so the node still maps back to a payload on save.
		/// </summary>
		private ImGearMetadataTree parse_embedded_payload(byte[] buffer)
		{
			ImGearMetadataTree rawMetadata = null;
			int nBufferSize = buffer.Length - 257;
			if (nBufferSize > 0)
			{
				rawMetadata = XmpCodec.ReadMetadata(new MemoryStream(buffer, 0, nBufferSize, false));
				rawMetadata.Format = ImGearMetadataFormats.GIF;
				rawMetadata.Tag = 4084;
				rawMetadata.Name = ResourceStrings.bP();
			}
			else
			{
				ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.WR());
				rawMetadata = new ImGearMetadataTree(ImGearMetadataFormats.GIF, 4084, ResourceStrings.bP());
			}
			return rawMetadata;
		}
		private object read_application_extension(BinaryStream sourceStream, ImGearMetadataTree imGearMetadata, bool readMeta, bool parseXMP)
		{
			ApplicationExtension metadata = default(ApplicationExtension);

			ImGearMetadataTree application = null;
			if (readMeta)
			{
				application = new ImGearMetadataTree(ImGearMetadataFormats.GIF, 255);
			}

			try
			{
				byte bApplicationSize = sourceStream.ReadByte();
				// The size byte must cover the 8-byte identifier. Whatever follows it in the fixed
				// block is taken as the auth code, which is 3 bytes for a size of 11.
				if (bApplicationSize < AppIdentifierLength)
				{
					ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT);
				}
				// Filled only when readMeta is true, and the payload check below compares it only
				// in that case.
				string appIdentifier = string.Empty;

				metadata.Identifier = sourceStream.ReadBytes(8);
				if (readMeta)
				{
					appIdentifier = ByteStringCodec.A(metadata.Identifier);
					application.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 4081, appIdentifier, ImGearNativeDataTypes.STRING, false));
				}

				// bApplicationSize - 8 bytes, which is zero bytes when the size is exactly 8.
				metadata.AuthCode = sourceStream.ReadBytes(bApplicationSize - 8);
				if (readMeta)
				{
					application.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 4082, metadata.AuthCode, ImGearNativeDataTypes.UINT8, false));
				}

				metadata.Data = this.TextDataRead(sourceStream);
				if (readMeta)
				{
					// The data is parsed as a payload only when parsing is requested, the
					// identifier matches and the auth code is exactly 88, 77, 80. These are the
					// same bytes written as 0x58, 0x4D, 0x50 on save. In every other case the data
					// stays a raw leaf.
					if (parseXMP && appIdentifier == ResourceStrings.bO() && metadata.AuthCode.Length == 3 && metadata.AuthCode[0] == 88 && metadata.AuthCode[1] == 77 && metadata.AuthCode[2] == 80)
					{
						application.Children.A(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 4081, appIdentifier, ImGearNativeDataTypes.STRING, true));
						application.Children.A(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 4082, metadata.AuthCode, ImGearNativeDataTypes.UINT8, true));
						application.Children.Add(parse_embedded_payload(metadata.Data));
					}
					else
					{
						application.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 4083, metadata.Data, ImGearNativeDataTypes.RAW_DATA, false));
					}
				}
			}
			catch (EndOfStreamException)
			{
				ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.Wq());
			}

			if (readMeta && application.Children.Count > 0)
			{
				imGearMetadata.Children.Add(application);
			}

			return metadata;
		}

		/// <summary>
		/// Joins a sub-block chain into one array, stopping at the zero-length block. A truncated
		/// chain warns and returns the bytes read so far. Example: blocks of 3 and 2 bytes give a
		/// 5-byte array.
		/// </summary>
		private byte[] TextDataRead(BinaryStream _Reader)
		{
			BinaryStream TextData = BinaryStream.CreateInMemory();
			try
			{
				byte bNumOfBytes = 0;
				while ((bNumOfBytes = _Reader.ReadByte()) > 0)
				{
					byte[] buf = _Reader.ReadBytes((int)bNumOfBytes);
					TextData.WriteBytes(buf);
				}
			}
			catch (EndOfStreamException)
			{
				ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.Wr());
			}
			// The length is the memory stream position after writing; rewinding and reading that
			// many bytes yields the array.
			int textDataSize = (int)TextData.Position();
			TextData.Seek(0, Compression.Start);
			return TextData.ReadBytes(textDataSize);
		}

		/// <summary>
		/// Runs right after the separator byte. It reads left, top, width, height and the packed
		/// byte, then the local table sized from the new BitCount; a field of 3 gives BitCount 4
		/// and 48 bytes.
		/// </summary>
		private void read_local_screen_descriptor(BinaryStream _Reader, GifPage screenHeadRec)
		{
			screenHeadRec.ImageDescriptor.Left = (ushort)_Reader.ReadInt16();
			screenHeadRec.ImageDescriptor.Top = (ushort)_Reader.ReadInt16();
			screenHeadRec.ImageDescriptor.Width = (ushort)_Reader.ReadInt16();
			screenHeadRec.ImageDescriptor.Height = (ushort)_Reader.ReadInt16();
			screenHeadRec.ImageDescriptor.PackedFields = _Reader.ReadByte();

			if ((screenHeadRec.ImageDescriptor.PackedFields & (byte)0x80) == 0x80)
			{
				screenHeadRec.BitCount = (byte)((screenHeadRec.ImageDescriptor.PackedFields & 0x07) + 1);

				//パレットが読み込めていないとダメなので、BitCount 必ずチェック

				if (screenHeadRec.BitCount == 0)
					ImGearException.ThrowError(ImGearErrorCodes.INVALID_BITCOUNT_FOR_FORMAT, ResourceStrings.Wp(), (int)screenHeadRec.BitCount);

				int tempint = 3 * (1 << screenHeadRec.BitCount);
				screenHeadRec.ImageDescriptor.LocalColorTable = _Reader.ReadBytes(tempint);
			}
		}

		/// <summary>
		/// Parses the header and blocks from the current position, which must be the file start.
		/// The stream is left after the last byte read.
		/// </summary>
		public int CountFrames(BinaryStream stream)
		{
			GifFrameReader ss = new GifFrameReader();
			ss.ReadFrameData(stream);
			return ((PageIndex)ss).GetPageCount();
		}

		/// <summary>
		/// Unlike GetPageCount, this calls GifFrameReader's own void GetPageCount, which builds
		/// document metadata from the global header. The position is restored and the reader,
		/// holding offsets and metadata, is returned.
		/// </summary>
		public override PageIndex ReadDocumentHeader(BinaryStream stream, bool page, LoadParameters load)
		{
			stream.ByteOrder(DrawMode.DrawNone);

			long saveStreamPosition = stream.Position();              // save start position

			GifFrameReader stub = new GifFrameReader();

			// We'll skip header and parse blocks
			stub.ReadFrameData(stream);
			stub.GetPageCount();

			stream.Seek(saveStreamPosition, Compression.Start);
			return stub;
		}

		/// <summary>
		/// Acts only when the page's root metadata is not GIF. It looks for an XMP node and turns
		/// it into an application extension carrying the payload with its trailer and the
		/// three-byte auth code, placed in the list written after the image.
		/// </summary>
		private void add_xmp_extension(ImGearMetadataHead metadata, ArrayList memory, ImGearPage source, ConversionContext chosen_format)
		{
			if (metadata.Format != ImGearMetadataFormats.GIF)
			{
				ImGearMetadataTree XmpFiler = XmpCodec.FindXmpNode(metadata);
				if (XmpFiler != null)
				{
					ApplicationExtension AppExt;
					AppExt = default(ApplicationExtension);
					AppExt.Data = write_embedded_payload(XmpFiler, source, chosen_format);
					AppExt.Identifier = ByteStringCodec.A(ResourceStrings.bO());
					AppExt.AuthCode = new byte[] { 0x58, 0x4D, 0x50 };
					memory.Add(AppExt);
				}
			}
		}

		private GifPageData collect_page_blocks(ImGearRasterPage source, ConversionContext chosen_format)
		{
			GifPageData headRec = new GifPageData();
			ImGearMetadataNode Tree = source.Metadata != null ? source.Metadata.Child : null;

			if (Tree != null && Tree is ImGearMetadataTree)
			{
				ImGearMetadataTree RootNode = (ImGearMetadataTree)Tree;

				// Tag 5 on a GIF root is the tag ReadHeaderWithState gives the page tree, so only
				// trees of that shape are mapped back to extensions.
				if (RootNode.Format == ImGearMetadataFormats.GIF && RootNode.Tag == 5)
				{
					foreach (ImGearMetadataNode node in RootNode.Children)
					{
						// The walk stops at the first non-GIF child or leaf with null data, and
						// the children after it are ignored.
						if (node.Format != ImGearMetadataFormats.GIF)
							break;
						if (node is ImGearMetadataLeaf)
						{
							ImGearMetadataLeaf metaData = (ImGearMetadataLeaf)node;
							if (metaData.Data == null)
								break;

							// Only comment leaves become blocks here; other leaves are ignored.
							if (metaData.Tag == 254)
							{
								CommentExtension CommentExt;
								CommentExt = default(CommentExtension);
								CommentExt.Text = ByteStringCodec.A((string)metaData.Data);
								headRec.Blocks.Add(CommentExt);
							}
						}
						else if (node is ImGearMetadataTree)
						{
							ImGearMetadataTree metaData = (ImGearMetadataTree)node;

							switch ((ImGearGIFTagIDs)metaData.Tag)
							{
								// After-image entries go to AppExtensions, written after the pixel
								// data; everything else precedes the image descriptor.
								case ImGearGIFTagIDs.AFTER_IMAGE_EXT:
									collect_after_image_blocks(metaData, headRec.AppExtensions, source, chosen_format);
									break;

								case ImGearGIFTagIDs.GRAPHIC_CONTROL_EXT:
									build_graphic_control_extension(metaData, headRec.Blocks);
									break;

								case ImGearGIFTagIDs.PLAIN_TEXT_EXTENSION:
									build_plain_text_extension(metaData, headRec.Blocks);
									break;

								case ImGearGIFTagIDs.APP_EXTENSION:
									build_application_extension(metaData, headRec.Blocks, source, chosen_format);
									break;
							}
						}
					}
				}
				else
				{
					add_xmp_extension(source.Metadata, headRec.AppExtensions, source, chosen_format);
				}
			}
			// Runs for every page, with or without metadata, so a transparent color still produces
			// a graphic control block.
			apply_transparency(ref headRec, source, chosen_format);
			return headRec;
		}
		/// <summary>
		/// The same mapping as collect_page_blocks, used by CopyPageMetadata without a page or
		/// format. XMP payloads are therefore serialized without page properties, and no
		/// transparency is added. Here a non-GIF child or null-data leaf returns at once.
		/// </summary>
		private void collect_blocks(ImGearMetadataHead metadata, ArrayList memory, ArrayList preMemory)
		{
			ImGearMetadataNode Tree = metadata.Child;

			if (Tree != null && Tree is ImGearMetadataTree)
			{
				ImGearMetadataTree RootNode = (ImGearMetadataTree)Tree;

				if (RootNode.Format == ImGearMetadataFormats.GIF && RootNode.Tag == 5)
				{
					foreach (ImGearMetadataNode node in RootNode.Children)
					{
						if (node.Format != ImGearMetadataFormats.GIF)
							return;
						if (node is ImGearMetadataLeaf)
						{
							ImGearMetadataLeaf metaData = (ImGearMetadataLeaf)node;
							if (metaData.Data == null)
								return;

							if (metaData.Tag == 254)
							{
								CommentExtension CommentExt;
								CommentExt = default(CommentExtension);
								CommentExt.Text = ByteStringCodec.A((string)metaData.Data);
								memory.Add(CommentExt);
							}
						}
						else if (node is ImGearMetadataTree)
						{
							ImGearMetadataTree metaData = (ImGearMetadataTree)node;

							switch ((ImGearGIFTagIDs)metaData.Tag)
							{
								case ImGearGIFTagIDs.AFTER_IMAGE_EXT:
									collect_after_image_blocks(metaData, preMemory, (ImGearPage)null, (ConversionContext)null);
									break;

								case ImGearGIFTagIDs.GRAPHIC_CONTROL_EXT:
									build_graphic_control_extension(metaData, memory);
									break;

								case ImGearGIFTagIDs.PLAIN_TEXT_EXTENSION:
									build_plain_text_extension(metaData, memory);
									break;

								case ImGearGIFTagIDs.APP_EXTENSION:
									build_application_extension(metaData, memory, (ImGearPage)null, (ConversionContext)null);
									break;
							}
						}
					}
				}
			}
		}
		private void apply_transparency(ref GifPageData writeOut, ImGearRasterPage source, ConversionContext chosen_format)
		{
			if ((source.Transparency == null) ||
				 (source.Transparency.DisplayColor == null))
				return;

			// Prefers the chosen format's palette over the DIB's, because the saved indices refer
			// to the chosen one.
			ImGearRGBQuad[] targetPalette = chosen_format.Profile.Palette != null ? chosen_format.Profile.Palette : source.DIB.Palette;
			if (targetPalette == null)
				return;


			// is there Graphic Control Extensions remained ?
			int tempCEIndex = writeOut.Blocks.Count - 1;
			for (; tempCEIndex >= 0; tempCEIndex--)
			{
				if (writeOut.Blocks[tempCEIndex] is GraphicControlExtension)
					break;
			}
			// Scans from the end, so the highest index with an exact RGB match wins. Example: if
			// entries 3 and 9 both match, 9 is used.
			int paletteIndex = targetPalette.Length - 1;

			// scan the color table from end to find matching transparency color
			for (; paletteIndex >= 0; paletteIndex--)
			{
				if (targetPalette[paletteIndex].Red == source.Transparency.DisplayColor.Red &&
					 targetPalette[paletteIndex].Green == source.Transparency.DisplayColor.Green &&
					 targetPalette[paletteIndex].Blue == source.Transparency.DisplayColor.Blue)
				{
					break;
				}
			}
			// we've got a winner ?
			if (paletteIndex >= 0 && paletteIndex < targetPalette.Length)
			{
				if (tempCEIndex >= 0)
				{
					// The struct is boxed in the list, so the modified copy must be stored back or
					// the change is lost.
					GraphicControlExtension tempC = (GraphicControlExtension)writeOut.Blocks[tempCEIndex];
					tempC.TransparentColorIndex = (byte)paletteIndex;
					tempC.PackedFields |= 0x1;
					writeOut.Blocks[tempCEIndex] = tempC;
				}
				else
				{
					// With no block yet, a new one is added with zero delay and only the
					// transparency bit set.
					GraphicControlExtension tempC;
					tempC = default(GraphicControlExtension);
					tempC.DelayTime = 0;
					tempC.TransparentColorIndex = (byte)paletteIndex;
					tempC.PackedFields = 0x1;
					writeOut.Blocks.Add(tempC);
				}
			}
		}
		/// <summary>
		/// Only subtrees are mapped; leaves under this node, such as comments, are dropped.
		/// </summary>
		private void collect_after_image_blocks(ImGearMetadataTree tree, ArrayList output, ImGearPage source, ConversionContext chosen_format)
		{
			foreach (ImGearMetadataNode node in tree.Children)
			{
				if (node is ImGearMetadataTree)
				{
					ImGearMetadataTree metaData = (ImGearMetadataTree)node;

					switch ((ImGearGIFTagIDs)metaData.Tag)
					{
						case ImGearGIFTagIDs.GRAPHIC_CONTROL_EXT:
							build_graphic_control_extension(metaData, output);
							break;

						case ImGearGIFTagIDs.PLAIN_TEXT_EXTENSION:
							build_plain_text_extension(metaData, output);
							break;

						case ImGearGIFTagIDs.APP_EXTENSION:
							build_application_extension(metaData, output, source, chosen_format);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Starts from zeros and ORs in each flag, so a missing leaf leaves its bit clear. Example:
		/// disposal 2 and transparent true give (2 &lt;&lt; 2) | 1 = 0x09. A leaf with null data
		/// ends the scan at that level.
		/// </summary>
		private void build_graphic_control_extension(ImGearMetadataTree tree, ArrayList output)
		{
			GraphicControlExtension CE;
			CE = default(GraphicControlExtension);

			foreach (ImGearMetadataNode node in tree.Children)
			{
				if (node is ImGearMetadataLeaf)
				{
					ImGearMetadataLeaf metaData = (ImGearMetadataLeaf)node;
					if (metaData.Data == null)
					{
						break;
					}

					switch ((ImGearGIFTagIDs)metaData.Tag)
					{
						case ImGearGIFTagIDs.GCE_DELAY_TIME:
							// Unboxing needs the exact stored type: a ushort here and a byte
							// below, which is what read_graphic_control_extension stores. A leaf
							// boxed as another numeric type throws InvalidCastException.
							CE.DelayTime = (ushort)metaData.Data;
							break;

						case ImGearGIFTagIDs.GCE_TRANSPARENT_COLOR:
							CE.TransparentColorIndex = (byte)metaData.Data;
							break;
					}
				}
				else if (node is ImGearMetadataTree)
				{
					ImGearMetadataTree metaData = (ImGearMetadataTree)node;
					if (metaData.Tag == 3985)
					{
						foreach (ImGearMetadataNode field in metaData.Children)
						{
							if (field is ImGearMetadataLeaf)
							{
								ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)field;
								if (leaf.Data == null)
								{
									break;
								}

								switch ((ImGearGIFTagIDs)leaf.Tag)
								{
									case ImGearGIFTagIDs.GCE_FLD_DISPOSAL_METHOD:
										// Disposal is masked to 3 bits before the shift so it
										// cannot spill into the user input or transparency bits.
										CE.PackedFields |= (byte)(((byte)leaf.Data & 0x7) << 2);
										break;

									case ImGearGIFTagIDs.GCE_FLD_USER_INPUT:
										if ((bool)leaf.Data)
										{
											CE.PackedFields |= 0x2;
										}
										break;

									case ImGearGIFTagIDs.GCE_FLD_TRANSPARENT:
										if ((bool)leaf.Data)
										{
											CE.PackedFields |= 0x1;
										}
										break;
								}
							}
						}
					}
				}
			}

			output.Add(CE);
		}
		/// <summary>
		/// Fields with no leaf stay zero, and a null-data leaf ends the scan. The ushort and byte
		/// unboxing casts need the exact types that read_plain_text_extension stores.
		/// </summary>
		private void build_plain_text_extension(ImGearMetadataTree tree, ArrayList output)
		{
			PlainTextExtension PTE;
			PTE = default(PlainTextExtension);

			foreach (ImGearMetadataNode node in tree.Children)
			{
				if (node is ImGearMetadataLeaf)
				{
					ImGearMetadataLeaf metaData = (ImGearMetadataLeaf)node;
					if (metaData.Data == null)
					{
						break;
					}

					switch ((ImGearGIFTagIDs)metaData.Tag)
					{
						case ImGearGIFTagIDs.TXT_GRID_LEFT:
							PTE.GridLeft = (ushort)metaData.Data;
							break;

						case ImGearGIFTagIDs.TXT_GRID_TOP:
							PTE.GridTop = (ushort)metaData.Data;
							break;

						case ImGearGIFTagIDs.TXT_GRID_WIDTH:
							PTE.GridWidth = (ushort)metaData.Data;
							break;

						case ImGearGIFTagIDs.TXT_GRID_HEIGHT:
							PTE.GridHeight = (ushort)metaData.Data;
							break;

						case ImGearGIFTagIDs.TXT_CELL_WIDTH:
							PTE.CellWidth = (byte)metaData.Data;
							break;

						case ImGearGIFTagIDs.TXT_CELL_HEIGHT:
							PTE.CellHeight = (byte)metaData.Data;
							break;

						case ImGearGIFTagIDs.TXT_FOREGROUND_COLOR:
							PTE.ForegroundColor = (byte)metaData.Data;
							break;

						case ImGearGIFTagIDs.TXT_BACKGROUND_COLOR:
							PTE.BackgroundColor = (byte)metaData.Data;
							break;

						case ImGearGIFTagIDs.TXT_TEXT_DATA:
							PTE.Text = ByteStringCodec.A((string)metaData.Data);
							break;
					}
				}
			}

			output.Add(PTE);
		}

		private byte[] write_embedded_payload(ImGearMetadataTree tree, ImGearPage source, ConversionContext chosen_format)
		{
			// Works on a clone, so the caller's tree is not changed by the mime type and page
			// property updates.
			ImGearMetadataTree nTree = (ImGearMetadataTree)tree.Clone();
			if (source != null && chosen_format != null)
			{
				XmpCodec.SetMimeType(nTree, ImGearFormats.GIF);
				XmpCodec.ApplyPageProperties(nTree, source, chosen_format);
			}
			byte[] buffer = XmpCodec.ToXmlBytes(nTree);
			if (buffer == null)
				buffer = new byte[0];

			// Appends 257 bytes after the XML: 1, then 255 down to 0 (i = 1 gives 255, i = 256
			// gives 0). parse_embedded_payload strips exactly this many bytes.
			byte[] outBuffer = new byte[buffer.Length + 257];

			System.Array.Copy(buffer, outBuffer, buffer.Length);
			outBuffer[buffer.Length] = 1;
			for (int i = 1; i < 257; i++)
			{
				outBuffer[buffer.Length + i] = (byte)(256 - i);
			}
			return outBuffer;
		}

		/// <summary>
		/// Identifier, auth code and data come from leaves, with the arrays cloned so the saved
		/// struct does not share them with the tree.
		/// </summary>
		private void build_application_extension(ImGearMetadataTree tree, ArrayList output, ImGearPage source, ConversionContext chosen_format)
		{
			ApplicationExtension AE;
			AE = default(ApplicationExtension);

			bool foundEmbeddedPayload = false;
			foreach (ImGearMetadataNode node in tree.Children)
			{
				if (node is ImGearMetadataLeaf)
				{
					ImGearMetadataLeaf metaData = (ImGearMetadataLeaf)node;
					if (metaData.Data == null)
					{
						break;
					}

					switch ((ImGearGIFTagIDs)metaData.Tag)
					{
						case ImGearGIFTagIDs.APP_IDENTIFIER:
							AE.Identifier = ByteStringCodec.A((string)metaData.Data);
							break;

						case ImGearGIFTagIDs.APP_AUTH_CODE:
							AE.AuthCode = (byte[])((byte[])metaData.Data).Clone();
							break;

						case ImGearGIFTagIDs.APP_DATA:
							AE.Data = (byte[])((byte[])metaData.Data).Clone();
							break;
					}
				}
				else if (node is ImGearMetadataTree && node.Tag == 4084)
				{
					AE.Data = this.write_embedded_payload((ImGearMetadataTree)node, source, chosen_format);
					foundEmbeddedPayload = true;
				}
			}

			if (foundEmbeddedPayload)
			{
				// When a payload was rebuilt, the identifier and auth code are forced to the
				// values read_application_extension checks for, overriding any leaves.
				AE.Identifier = ByteStringCodec.A(ResourceStrings.bO());
				AE.AuthCode = new byte[] { 0x58, 0x4D, 0x50 };
			}

			output.Add(AE);
		}

		/// <summary>
		/// Mirrors read_head field by field. The global table is written only when bit 7 is set and
		/// a table exists.
		/// </summary>
		private void write_head(BinaryStream _Writer, GifPage HeadWriteParameters)
		{
			_Writer.WriteBytes(HeadWriteParameters.Signature);
			_Writer.WriteBytes(HeadWriteParameters.VersionBytes);
			_Writer.WriteUInt16(HeadWriteParameters.ScreenDescriptor.Width);
			_Writer.WriteUInt16(HeadWriteParameters.ScreenDescriptor.Height);
			_Writer.WriteByte(HeadWriteParameters.ScreenDescriptor.PackedFields);
			_Writer.WriteByte(HeadWriteParameters.ScreenDescriptor.BackgroundColorIndex);
			_Writer.WriteByte(HeadWriteParameters.ScreenDescriptor.PixelAspectRatio);
			if ((HeadWriteParameters.ScreenDescriptor.PackedFields & (byte)0x80) == 0x80)
			{
				if (HeadWriteParameters.ScreenDescriptor.GlobalColorTable != null)
				{
					_Writer.WriteBytes(HeadWriteParameters.ScreenDescriptor.GlobalColorTable);
				}
			}
		}
		/// <summary>
		/// Writes boxed extension structs in list order; any other object in the list is skipped.
		/// </summary>
		private void write_blocks(BinaryStream _Writer, ArrayList blocks)
		{
			foreach (object block in blocks)
			{
				if (block is GraphicControlExtension)
				{
					write_extension(_Writer, (GraphicControlExtension)block);
				}
				else if (block is PlainTextExtension)
				{
					write_extension(_Writer, (PlainTextExtension)block);
				}
				else if (block is CommentExtension)
				{
					write_extension(_Writer, (CommentExtension)block);
				}
				else if (block is ApplicationExtension)
				{
					write_extension(_Writer, (ApplicationExtension)block);
				}
			}
		}
		/// <summary>
		/// Writes the separator itself, unlike the readers, which expect it to be consumed already.
		/// </summary>
		private void write_image_descriptor(BinaryStream stream, ImageDescriptor screen)
		{
			stream.WriteByte(0x2C);
			stream.WriteUInt16(screen.Left);
			stream.WriteUInt16(screen.Top);
			stream.WriteUInt16(screen.Width);
			stream.WriteUInt16(screen.Height);

			stream.WriteByte(screen.PackedFields);
			if (((screen.PackedFields & 0x80) == 0x80) && (screen.LocalColorTable != null))
			{
				stream.WriteBytes(screen.LocalColorTable);
			}
		}

		/// <summary>
		/// Eight bytes: introducer, label, size 4, packed byte, 16-bit delay, index and terminator.
		/// </summary>
		private void write_extension(BinaryStream stream, GraphicControlExtension block)
		{
			stream.WriteByte(0x21);
			stream.WriteByte(0xF9);
			stream.WriteByte(0x04);
			stream.WriteByte(block.PackedFields);

			stream.WriteUInt16(block.DelayTime);
			stream.WriteByte(block.TransparentColorIndex);
			stream.WriteByte(0x00);
		}
		/// <summary>
		/// The size byte 12 covers the eight grid and cell fields, four of two bytes and four of
		/// one.
		/// </summary>
		private void write_extension(BinaryStream stream, PlainTextExtension block)
		{
			stream.WriteByte(0x21);
			stream.WriteByte(0x01);
			stream.WriteByte(0xC);
			stream.WriteUInt16(block.GridLeft);
			stream.WriteUInt16(block.GridTop);
			stream.WriteUInt16(block.GridWidth);
			stream.WriteUInt16(block.GridHeight);
			stream.WriteByte(block.CellWidth);
			stream.WriteByte(block.CellHeight);
			stream.WriteByte(block.ForegroundColor);
			stream.WriteByte(block.BackgroundColor);
			this.write_sub_blocks(stream, block.Text);
		}
		private void write_extension(BinaryStream stream, CommentExtension block)
		{
			stream.WriteByte(0x21);
			stream.WriteByte(0xFE);

			this.write_sub_blocks(stream, block.Text);
		}
		/// <summary>
		/// Identifier bytes are written at their own length. The auth code is cut or zero-padded to
		/// three bytes: two bytes get a trailing 0, and five bytes keep the first three.
		/// </summary>
		private void write_extension(BinaryStream stream, ApplicationExtension block)
		{
			stream.WriteByte(0x21);
			stream.WriteByte(0xFF);
			stream.WriteByte(0x0B);

			stream.WriteBytes(block.Identifier);
			byte[] tmp = new byte[3];
			System.Array.Copy(block.AuthCode, 0, tmp, 0, System.Math.Min(block.AuthCode.Length, tmp.Length));
			stream.WriteBytes(tmp);
			this.write_sub_blocks(stream, block.Data);
		}
		/// <summary>
		/// Splits the buffer into chunks of at most 255 bytes and ends with a zero byte. Example:
		/// 300 bytes give 255 and 45; an empty buffer gives only the zero.
		/// </summary>
		private void write_sub_blocks(BinaryStream stream, byte[] buffer)
		{
			int nTotalRest = buffer.Length;
			byte iSectorSize = 0xFF;
			int offset = 0;
			while (nTotalRest != 0)
			{
				if (nTotalRest < 0xFF)
					iSectorSize = (byte)nTotalRest;

				stream.WriteByte(iSectorSize);
				stream.Write(buffer, offset, (int)iSectorSize);
				nTotalRest -= iSectorSize;
				offset += iSectorSize;
			}

			stream.WriteByte(0);
		}

		/// <summary>
		/// Offers indexed layouts of 1 to 8 bits to PrepareSave. When a color table is required, a
		/// result without a palette throws, because SavePage writes that palette as the global
		/// table.
		/// </summary>
		public override ConversionContext CreateWriter(ImGearRasterPage source, LoadParameters packageParameters, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool writeColorTable)
		{
			System.Collections.ArrayList LZWColorTable = new System.Collections.ArrayList(8);
			for (int i = 1; i <= 8; i++)
			{
				LZWColorTable.Add(new ChannelSpec(ImGearColorSpaceIDs.I, i, 0, null));
			}

			ConversionContext res = ConversionMatcher.PrepareSave(source, LZWColorTable, saveOptions, writeColorTable);
			if ((writeColorTable == true) && (res != null) && (res.Profile.Palette == null))
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.g());
			}
			return res;
		}



		/// <summary>
		/// GIF Standard Color Table
		/// </summary>
		static private byte[] ColorTable256 = new byte[]{
		 0x00, 0x00, 0x00,  0x55, 0x00, 0x00,  0xAA, 0x00, 0x00,  0xFF, 0x00, 0x00,
		 0x00, 0x24, 0x00,  0x55, 0x24, 0x00,  0xAA, 0x24, 0x00,  0xFF, 0x24, 0x00,
		 0x00, 0x49, 0x00,  0x55, 0x49, 0x00,  0xAA, 0x49, 0x00,  0xFF, 0x49, 0x00,
		 0x00, 0x6D, 0x00,  0x55, 0x6D, 0x00,  0xAA, 0x6D, 0x00,  0xFF, 0x6D, 0x00,
		 0x00, 0x92, 0x00,  0x55, 0x92, 0x00,  0xAA, 0x92, 0x00,  0xFF, 0x92, 0x00,
		 0x00, 0xB6, 0x00,  0x55, 0xB6, 0x00,  0xAA, 0xB6, 0x00,  0xFF, 0xB6, 0x00,
		 0x00, 0xDB, 0x00,  0x55, 0xDB, 0x00,  0xAA, 0xDB, 0x00,  0xFF, 0xDB, 0x00,
		 0x00, 0xFF, 0x00,  0x55, 0xFF, 0x00,  0xAA, 0xFF, 0x00,  0xFF, 0xFF, 0x00,

		 0x00, 0x00, 0x24,  0x55, 0x00, 0x24,  0xAA, 0x00, 0x24,  0xFF, 0x00, 0x24,
		 0x00, 0x24, 0x24,  0x55, 0x24, 0x24,  0xAA, 0x24, 0x24,  0xFF, 0x24, 0x24,
		 0x00, 0x49, 0x24,  0x55, 0x49, 0x24,  0xAA, 0x49, 0x24,  0xFF, 0x49, 0x24,
		 0x00, 0x6D, 0x24,  0x55, 0x6D, 0x24,  0xAA, 0x6D, 0x24,  0xFF, 0x6D, 0x24,
		 0x00, 0x92, 0x24,  0x55, 0x92, 0x24,  0xAA, 0x92, 0x24,  0xFF, 0x92, 0x24,
		 0x00, 0xB6, 0x24,  0x55, 0xB6, 0x24,  0xAA, 0xB6, 0x24,  0xFF, 0xB6, 0x24,
		 0x00, 0xDB, 0x24,  0x55, 0xDB, 0x24,  0xAA, 0xDB, 0x24,  0xFF, 0xDB, 0x24,
		 0x00, 0xFF, 0x24,  0x55, 0xFF, 0x24,  0xAA, 0xFF, 0x24,  0xFF, 0xFF, 0x24,

		 0x00, 0x00, 0x49,  0x55, 0x00, 0x49,  0xAA, 0x00, 0x49,  0xFF, 0x00, 0x49,
		 0x00, 0x24, 0x49,  0x55, 0x24, 0x49,  0xAA, 0x24, 0x49,  0xFF, 0x24, 0x49,
		 0x00, 0x49, 0x49,  0x55, 0x49, 0x49,  0xAA, 0x49, 0x49,  0xFF, 0x49, 0x49,
		 0x00, 0x6D, 0x49,  0x55, 0x6D, 0x49,  0xAA, 0x6D, 0x49,  0xFF, 0x6D, 0x49,
		 0x00, 0x92, 0x49,  0x55, 0x92, 0x49,  0xAA, 0x92, 0x49,  0xFF, 0x92, 0x49,
		 0x00, 0xB6, 0x49,  0x55, 0xB6, 0x49,  0xAA, 0xB6, 0x49,  0xFF, 0xB6, 0x49,
		 0x00, 0xDB, 0x49,  0x55, 0xDB, 0x49,  0xAA, 0xDB, 0x49,  0xFF, 0xDB, 0x49,
		 0x00, 0xFF, 0x49,  0x55, 0xFF, 0x49,  0xAA, 0xFF, 0x49,  0xFF, 0xFF, 0x49,

		 0x00, 0x00, 0x6D,  0x55, 0x00, 0x6D,  0xAA, 0x00, 0x6D,  0xFF, 0x00, 0x6D,
		 0x00, 0x24, 0x6D,  0x55, 0x24, 0x6D,  0xAA, 0x24, 0x6D,  0xFF, 0x24, 0x6D,
		 0x00, 0x49, 0x6D,  0x55, 0x49, 0x6D,  0xAA, 0x49, 0x6D,  0xFF, 0x49, 0x6D,
		 0x00, 0x6D, 0x6D,  0x55, 0x6D, 0x6D,  0xAA, 0x6D, 0x6D,  0xFF, 0x6D, 0x6D,
		 0x00, 0x92, 0x6D,  0x55, 0x92, 0x6D,  0xAA, 0x92, 0x6D,  0xFF, 0x92, 0x6D,
		 0x00, 0xB6, 0x6D,  0x55, 0xB6, 0x6D,  0xAA, 0xB6, 0x6D,  0xFF, 0xB6, 0x6D,
		 0x00, 0xDB, 0x6D,  0x55, 0xDB, 0x6D,  0xAA, 0xDB, 0x6D,  0xFF, 0xDB, 0x6D,
		 0x00, 0xFF, 0x6D,  0x55, 0xFF, 0x6D,  0xAA, 0xFF, 0x6D,  0xFF, 0xFF, 0x6D,

		 0x00, 0x00, 0x92,  0x55, 0x00, 0x92,  0xAA, 0x00, 0x92,  0xFF, 0x00, 0x92,
		 0x00, 0x24, 0x92,  0x55, 0x24, 0x92,  0xAA, 0x24, 0x92,  0xFF, 0x24, 0x92,
		 0x00, 0x49, 0x92,  0x55, 0x49, 0x92,  0xAA, 0x49, 0x92,  0xFF, 0x49, 0x92,
		 0x00, 0x6D, 0x92,  0x55, 0x6D, 0x92,  0xAA, 0x6D, 0x92,  0xFF, 0x6D, 0x92,
		 0x00, 0x92, 0x92,  0x55, 0x92, 0x92,  0xAA, 0x92, 0x92,  0xFF, 0x92, 0x92,
		 0x00, 0xB6, 0x92,  0x55, 0xB6, 0x92,  0xAA, 0xB6, 0x92,  0xFF, 0xB6, 0x92,
		 0x00, 0xDB, 0x92,  0x55, 0xDB, 0x92,  0xAA, 0xDB, 0x92,  0xFF, 0xDB, 0x92,
		 0x00, 0xFF, 0x92,  0x55, 0xFF, 0x92,  0xAA, 0xFF, 0x92,  0xFF, 0xFF, 0x92,

		 0x00, 0x00, 0xB6,  0x55, 0x00, 0xB6,  0xAA, 0x00, 0xB6,  0xFF, 0x00, 0xB6,
		 0x00, 0x24, 0xB6,  0x55, 0x24, 0xB6,  0xAA, 0x24, 0xB6,  0xFF, 0x24, 0xB6,
		 0x00, 0x49, 0xB6,  0x55, 0x49, 0xB6,  0xAA, 0x49, 0xB6,  0xFF, 0x49, 0xB6,
		 0x00, 0x6D, 0xB6,  0x55, 0x6D, 0xB6,  0xAA, 0x6D, 0xB6,  0xFF, 0x6D, 0xB6,
		 0x00, 0x92, 0xB6,  0x55, 0x92, 0xB6,  0xAA, 0x92, 0xB6,  0xFF, 0x92, 0xB6,
		 0x00, 0xB6, 0xB6,  0x55, 0xB6, 0xB6,  0xAA, 0xB6, 0xB6,  0xFF, 0xB6, 0xB6,
		 0x00, 0xDB, 0xB6,  0x55, 0xDB, 0xB6,  0xAA, 0xDB, 0xB6,  0xFF, 0xDB, 0xB6,
		 0x00, 0xFF, 0xB6,  0x55, 0xFF, 0xB6,  0xAA, 0xFF, 0xB6,  0xFF, 0xFF, 0xB6,

		 0x00, 0x00, 0xDB,  0x55, 0x00, 0xDB,  0xAA, 0x00, 0xDB,  0xFF, 0x00, 0xDB,
		 0x00, 0x24, 0xDB,  0x55, 0x24, 0xDB,  0xAA, 0x24, 0xDB,  0xFF, 0x24, 0xDB,
		 0x00, 0x49, 0xDB,  0x55, 0x49, 0xDB,  0xAA, 0x49, 0xDB,  0xFF, 0x49, 0xDB,
		 0x00, 0x6D, 0xDB,  0x55, 0x6D, 0xDB,  0xAA, 0x6D, 0xDB,  0xFF, 0x6D, 0xDB,
		 0x00, 0x92, 0xDB,  0x55, 0x92, 0xDB,  0xAA, 0x92, 0xDB,  0xFF, 0x92, 0xDB,
		 0x00, 0xB6, 0xDB,  0x55, 0xB6, 0xDB,  0xAA, 0xB6, 0xDB,  0xFF, 0xB6, 0xDB,
		 0x00, 0xDB, 0xDB,  0x55, 0xDB, 0xDB,  0xAA, 0xDB, 0xDB,  0xFF, 0xDB, 0xDB,
		 0x00, 0xFF, 0xDB,  0x55, 0xFF, 0xDB,  0xAA, 0xFF, 0xDB,  0xFF, 0xFF, 0xDB,

		 0x00, 0x00, 0xFF,  0x55, 0x00, 0xFF,  0xAA, 0x00, 0xFF,  0xFF, 0x00, 0xFF,
		 0x00, 0x24, 0xFF,  0x55, 0x24, 0xFF,  0xAA, 0x24, 0xFF,  0xFF, 0x24, 0xFF,
		 0x00, 0x49, 0xFF,  0x55, 0x49, 0xFF,  0xAA, 0x49, 0xFF,  0xFF, 0x49, 0xFF,
		 0x00, 0x6D, 0xFF,  0x55, 0x6D, 0xFF,  0xAA, 0x6D, 0xFF,  0xFF, 0x6D, 0xFF,
		 0x00, 0x92, 0xFF,  0x55, 0x92, 0xFF,  0xAA, 0x92, 0xFF,  0xFF, 0x92, 0xFF,
		 0x00, 0xB6, 0xFF,  0x55, 0xB6, 0xFF,  0xAA, 0xB6, 0xFF,  0xFF, 0xB6, 0xFF,
		 0x00, 0xDB, 0xFF,  0x55, 0xDB, 0xFF,  0xAA, 0xDB, 0xFF,  0xFF, 0xDB, 0xFF,
		 0x00, 0xFF, 0xFF,  0x55, 0xFF, 0xFF,  0xAA, 0xFF, 0xFF,  0xFF, 0xFF, 0xFF};

		/// <summary>
		/// GIF Standard Color Table for 16-color
		/// </summary>
		static private byte[] ColorTable16 = new byte[]{
			  0x00, 0x00, 0x00,  0x80, 0x00, 0x00,  0x00, 0x80, 0x00,  0x80, 0x80, 0x00,
			  0x00, 0x00, 0x80,  0x80, 0x00, 0x80,  0x00, 0x80, 0x80,  0x80, 0x80, 0x80,

			  0x00, 0x00, 0x00,  0xFF, 0x00, 0x00,  0x00, 0xFF, 0x00,  0xFF, 0xFF, 0x00,
			  0x00, 0x00, 0xFF,  0xFF, 0x00, 0xFF,  0x00, 0xFF, 0xFF,  0xFF, 0xFF, 0xFF
		};

		/// <summary>
		/// Built-in tables used only when a file has neither a local nor a global table: this one
		/// for BitCount 1, the 16-entry one for 2 to 4, and the 256-entry one for 5 to 8.
		/// </summary>
		static private byte[] ColorTable2 = new byte[]{
			  0x00, 0x00, 0x00,  0xFF, 0xFF, 0xFF };

		/// <summary>
		/// Per-page parse state: the header bytes, both descriptors, the effective BitCount and the
		/// graphic control block. Several members hide ImageDataBase members with new, so the
		/// static type at each call decides which one runs.
		/// </summary>
		private class GifPage
				: ImageDataBase
		{
			public byte[] Signature;
			public byte[] VersionBytes;
			public LogicalScreenDescriptor ScreenDescriptor;
			public ImageDescriptor ImageDescriptor;
			public byte BitCount;
			public bool HasGraphicControl;
			public GraphicControlExtension GraphicControl;

			/// <summary>
			/// Reports the graphic control transparency bit; reaching the metadata tree needs a
			/// cast to ImageDataBase.
			/// </summary>
			public new bool GetMetadata()
			{
				return (GraphicControl.PackedFields & (byte)0x1) > 0;
			}
			/// <summary>
			/// Adds a subtree to pIn holding the signature and the version as string leaves.
			/// GifFrameReader calls it on its saved header when building document metadata.
			/// </summary>
			public new void SetMetadata(ImGearMetadataTree pIn)
			{
				GifPage rgm = this;

				ImGearMetadataTree tmp = new ImGearMetadataTree(ImGearMetadataFormats.GIF, 16);
				pIn.Children.Add(tmp);

				tmp.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF,
															  257,
															  ByteStringCodec.A(rgm.Signature.Length, rgm.Signature, 0),
															  ImGearNativeDataTypes.STRING,
															  true));
				tmp.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF,
															  258,
															  ByteStringCodec.A(rgm.VersionBytes.Length, rgm.VersionBytes, 0),
															  ImGearNativeDataTypes.STRING,
															  true));

			}
			/// <summary>
			/// Splits the screen packed byte: bit 7 global table, bits 4-6 color resolution, bit 3
			/// sort, bits 0-2 size. Example: 0xF7 gives true, 7, false, 7. The raw global table
			/// goes directly under pIn, beside this subtree.
			/// </summary>
			public new void SetExtraMetadata(ImGearMetadataTree pIn)
			{
				GifPage rgm = this;

				ImGearMetadataTree tmp = new ImGearMetadataTree(ImGearMetadataFormats.GIF, 32);
				pIn.Children.Add(tmp);
				tmp.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 513, rgm.ScreenDescriptor.Width, ImGearNativeDataTypes.UINT16, true));
				tmp.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 514, rgm.ScreenDescriptor.Height, ImGearNativeDataTypes.UINT16, true));
				ImGearMetadataTree PackedFields = new ImGearMetadataTree(ImGearMetadataFormats.GIF, 517);
				tmp.Children.Add(PackedFields);
				bool gct = (rgm.ScreenDescriptor.PackedFields & (byte)0x80) == 0x80;
				PackedFields.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF,
															  518,
															  gct,
															  ImGearNativeDataTypes.BOOL,
															  true));

				byte colorResolution = (byte)((rgm.ScreenDescriptor.PackedFields >> 4) & 0x7);
				PackedFields.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF,
															  519,
															  colorResolution,
															  ImGearNativeDataTypes.UINT8,
															  true));

				bool pf = (rgm.ScreenDescriptor.PackedFields & (byte)0x08) == (byte)0x08;
				PackedFields.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF,
															  520,
															  pf,
															  ImGearNativeDataTypes.BOOL,
															  true));
				byte size = (byte)(rgm.ScreenDescriptor.PackedFields & (byte)0x07);
				PackedFields.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF,
															  521,
															  size,
															  ImGearNativeDataTypes.UINT8,
															  true));

				tmp.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 515, rgm.ScreenDescriptor.BackgroundColorIndex, ImGearNativeDataTypes.UINT8, true));
				tmp.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 516, rgm.ScreenDescriptor.PixelAspectRatio, ImGearNativeDataTypes.UINT8, true));

				if ((rgm.ScreenDescriptor.PackedFields & (byte)0x80) == 0x80 && rgm.ScreenDescriptor.GlobalColorTable != null)
				{
					pIn.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF,                               //format type
														  48,                                                          //tag
														  rgm.ScreenDescriptor.GlobalColorTable,                       //data
														  ImGearNativeDataTypes.RAW_DATA, true));
				}
			}
			/// <summary>
			/// Adds the image descriptor fields, with the packed byte split into local table,
			/// interlace, sort and size, to the page's own tree reached through the cast.
			/// </summary>
			public void AddImageMetadata(ImGearMetadataTree pIn)
			{
				GifPage rgm = this;

				ImGearMetadataTree tmp = new ImGearMetadataTree(ImGearMetadataFormats.GIF, 44);
				((ImageDataBase)rgm).GetMetadata().Children.Add(tmp);

				tmp.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF,
				  705,
				  rgm.ImageDescriptor.Left,
				  ImGearNativeDataTypes.UINT16,
				  true));

				tmp.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF,
				  706,
				  rgm.ImageDescriptor.Top,
				  ImGearNativeDataTypes.UINT16,
				  true));

				tmp.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF,
				  707,
				  rgm.ImageDescriptor.Width,
				  ImGearNativeDataTypes.UINT16,
				  true));

				tmp.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF,
				  708,
				  rgm.ImageDescriptor.Height,
				  ImGearNativeDataTypes.UINT16,
				  true));

				ImGearMetadataTree PackedFields = new ImGearMetadataTree(ImGearMetadataFormats.GIF, 709);
				tmp.Children.Add(PackedFields);

				bool lct = (rgm.ImageDescriptor.PackedFields & (byte)0x80) == 0x80;
				PackedFields.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF,
				  710,
				  lct,
				  ImGearNativeDataTypes.BOOL,
				  true));

				bool interlaced = (rgm.ImageDescriptor.PackedFields & (byte)0x40) == 0x40;
				PackedFields.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF,
				  711,
				  interlaced,
				  ImGearNativeDataTypes.BOOL,
				  true));

				bool sort = (rgm.ImageDescriptor.PackedFields & (byte)0x20) == 0x20;
				PackedFields.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF,
				  712,
				  sort,
				  ImGearNativeDataTypes.BOOL,
				  true));

				byte size = (byte)(rgm.ImageDescriptor.PackedFields & (byte)0x07);
				PackedFields.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.GIF,
				  713,
				  size,
				  ImGearNativeDataTypes.UINT8,
				  true));
			}

			public override ImGearCompressions Compression
			{
				get
				{
					return ImGearCompressions.LZW;
				}
			}
			/// <summary>
			/// Set from the load options in ReadHeaderWithState; ApplyHeader passes it on when it
			/// reads the trailing extensions.
			/// </summary>
			public bool ParseXmp = true;
		}
		/// <summary>
		/// Document-level index holding, for each image, the offset just past its separator, plus
		/// metadata built from the logical screen header.
		/// </summary>
		private class GifFrameReader
				: PageIndex
		{
			/// <summary>
			/// Set by ReadFrameData and used by GetPageCount, so ReadFrameData must run first.
			/// </summary>
			private GifPage globalScreenHeader_;

			public void ReadFrameData(BinaryStream stream)
			{
				globalScreenHeader_ = GifFormat.read_head(stream);
				pageOffsets = this.GenerateStructure(stream);
			}
			private int[] GenerateStructure(BinaryStream p)
			{
				System.Collections.ArrayList blocksSize = new System.Collections.ArrayList();
				try
				{
					while (true)
					{
						byte bBlockType = p.ReadByte();
						//end of gif signature 
						if (bBlockType == 0x3B)
						{
							break;
						}

						//image block found signature
						if (bBlockType == 0x2C)
						{
							// Records the offset just past the separator byte.
							blocksSize.Add((int)p.Position());

							GifFormat.skip_local_screen_descriptor(p);
							p.Seek(1, Compression.Current);
							GifFormat.skip_data(p);
						}
						else if (bBlockType == 0x21)//Extension blocks
						{
							//looking for what we need
							byte bLabelType = p.ReadByte();
							switch (bLabelType)
							{
								case enumPlainTextExtension:
								case enumGraphicControlExt:
								case enumCommentXt:
								case enumApplicationXt:
									break;
								default:
									{
										ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.Wl(), (int)bLabelType);
									}
									break;
							}
							GifFormat.skip_extension(p, bLabelType);
						}
					}
				}
				catch (EndOfStreamException)
				{
					// A file without a trailer ends with a warning, and the offsets found so far
					// still form the page list.
					ImGearWarning.Raise(ImGearErrorCodes.CANT_READ_PIXELS, ResourceStrings.yH());
				}

				int[] referenceArray;
				referenceArray = new int[blocksSize.Count];
				for (int i = 0; i < blocksSize.Count; i++)
				{
					referenceArray[i] = (int)blocksSize[i];
				}
				return referenceArray;
			}

			/// <summary>
			/// Hides the base GetPageCount. It builds the document tree from the saved header and
			/// returns nothing, so callers that need the count cast to PageIndex.
			/// </summary>
			public new void GetPageCount()
			{
				pageMetadata = new ImGearMetadataTree(ImGearMetadataFormats.GIF, 5);
				globalScreenHeader_.SetMetadata(pageMetadata);
				globalScreenHeader_.SetExtraMetadata(pageMetadata);
			}
		}
		/// <summary>
		/// Filled from the codec's parameters in CreateLoadState, and read back in SavePage by
		/// casting the load parameters.
		/// </summary>
		private class GifLoadOptions
			: LoadParameters
		{
			public int Version;
			public bool Interlaced;
		}
		/// <summary>
		/// Extensions gathered for one save: Blocks precede the image descriptor, AppExtensions
		/// follow the image data.
		/// </summary>
		private class GifPageData
		{
			public LogicalScreenDescriptor ScreenDescriptor;
			public ImageDescriptor ImageDescriptor;
			public ArrayList Blocks = new ArrayList();
			public ArrayList AppExtensions = new ArrayList();
		}
		private struct LogicalScreenDescriptor
		{
			public ushort Width;
			public ushort Height;
			public byte PackedFields;
			public byte BackgroundColorIndex;
			public byte PixelAspectRatio;
			public byte[] GlobalColorTable;
		}
		/// <summary>
		/// A value type stored boxed in ArrayLists, so a change made to a copy must be written back
		/// into the list.
		/// </summary>
		private struct GraphicControlExtension
		{
			public byte PackedFields;
			public ushort DelayTime;
			public byte TransparentColorIndex;
		}
		private struct CommentExtension
		{
			public byte[] Text;
		}
		private struct ImageDescriptor
		{
			public ushort Left;
			public ushort Top;
			public ushort Width;
			public ushort Height;
			public byte PackedFields;
			public byte[] LocalColorTable;
		}
		private struct PlainTextExtension
		{
			public ushort GridLeft;
			public ushort GridTop;
			public ushort GridWidth;
			public ushort GridHeight;
			public byte CellWidth;
			public byte CellHeight;
			public byte ForegroundColor;
			public byte BackgroundColor;
			public byte[] Text;
		}
		private struct ApplicationExtension
		{
			public byte[] Identifier;
			public byte[] AuthCode;
			public byte[] Data;
		}
	}
}
