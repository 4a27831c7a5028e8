/*
 * Reads a TIFF page's tags into the TagWriter's layout fields: compression, dimensions, tiles or
 * strips, samples and bit depths, photometric interpretation, palette, fill order and planar
 * configuration. It also maps save-side settings back to TIFF values. LoadTags (reached through
 * LoadPage) and ReadIfd both go through ParseCompressionAndLayout, which looks each tag up with
 * FindTag in the metadata held by the base class and fills in defaults where tags are absent or
 * out of range. JPEG pages may leave width and height at zero there, so LoadTags and ReadIfd then
 * call ReadJpegHeader to take them from the embedded JPEG frame, and it throws if they are still
 * zero. The static helpers decode string lists from byte data and choose the photometric
 * interpretation and planar configuration for writing.
 */
using System;

namespace PngCodec
{
	internal partial class TiffFormat : ColorTransforms.RasterCodecBase
	{
		public partial class TagWriter : App.Core.ImageDataBase
		{
			/// <summary>
			/// Switches a JPEG page to JPEG_2 when the page has no Q, AC or DC table tags and
			/// IsJpegStream accepts the data at the first strip offset. It does nothing for other
			/// compressions, for a null stream, or when there is no STRIP_OFFSETS tag. The stream's
			/// byte order is changed only for the probe and is restored afterwards.
			/// </summary>
			private void ApplyJpegTables(Palettes.BinaryStream stream)
			{
				if (this.Compression3 == ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG)
				{
					if (stream != null)
					{
						// The caller's byte order is kept here and put back after the check, so
						// later reads on the shared stream use the order they expect.
						App.ByteConversion.DrawMode savedOrder = stream.ByteOrder();
						ImageGear.Core.ImGearMetadataLeaf leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.STRIP_OFFSETS);
						if (leaf != null)
						{
							int[] offsets = TiffFormat.ToIntArray(leaf.Data, null);
							stream.ByteOrder(App.ByteConversion.DrawMode.DrawAlt);
							// The table tags are tested first, so IsJpegStream only probes the
							// stream when none of the three tags is present.
							if (this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.JPEG_Q_TABLES) == null && this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.JPEG_AC_TABLES) == null && this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.JPEG_DC_TABLES) == null && TiffFormat.IsJpegStream(stream, offsets[0]))
							{
								this.Compression3 = ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG_2;
							}
							stream.ByteOrder(savedOrder);
						}
					}
				}
			}

			/// <summary>
			/// When ReadJpegInterchange is true, the header comes from the JPEG data at base offset
			/// 0 and the strips from GetStripOffsets, and ParseCompressionAndLayout is skipped.
			/// Otherwise the tags are parsed in full.
			/// </summary>
			public void LoadTags(Palettes.BinaryStream stream, TiffFormat.FormatOptions options)
			{
				if (this.ReadJpegInterchange())
				{
					this.ReadJpegHeader(stream, 0);
					this.StripOffsets = this.GetStripOffsets(this.JpegInterchangeOffset);
					this.Resolution = TiffFormat.GetResolution(base.GetMetadata());
				}
				else
				{
					this.ParseCompressionAndLayout(options, stream);
				}
				// ParseCompressionAndLayout lets a zero width or height pass only for the two JPEG
				// compressions. Here the JPEG header supplies them, and ReadJpegHeader throws if
				// they are still zero.
				if (this.ImageWidth == 0 || this.ImageHeight == 0)
				{
					if (this.Compression3 == ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG || this.Compression3 == ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG_2)
					{
						this.ReadJpegHeader(stream, 0);
					}
				}
			}

			/// <summary>
			/// The directory is read first, and LoadTags then derives the layout fields from the
			/// tags it holds.
			/// </summary>
			public void LoadPage(Palettes.BinaryStream stream, TiffFormat.FormatOptions options, ImageGear.Formats.ImGearLoadOptions loadOptions)
			{
				this.ReadDirectory(stream, options, loadOptions);
				this.LoadTags(stream, options);
			}

			/// <summary>
			/// Parses a directory from a given metadata tree, using this.Options rather than a
			/// passed FormatOptions. baseOffset is added to the JPEG interchange offset when the
			/// header has to supply the dimensions.
			/// </summary>
			public void ReadIfd(Palettes.BinaryStream stream, App.Core.LoadParameters codecOptions, ImageGear.Core.ImGearMetadataTree tree, int baseOffset)
			{
				base.SetMetadata(tree);
				// The tree must be set before this call, because every FindTag in the parse reads
				// the base metadata.
				this.ParseCompressionAndLayout(this.Options, stream);
				if (this.ImageWidth == 0 || this.ImageHeight == 0)
				{
					if (this.Compression3 == ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG || this.Compression3 == ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG_2)
					{
						this.ReadJpegHeader(stream, baseOffset);
					}
				}
			}

			/// <summary>
			/// Fills the page's layout fields from tags in a fixed order. Later steps depend on
			/// earlier results: compression drives the CCITT group and the photometric fallback,
			/// SamplesPerPixel sizes BitsPerSample and ExtraSamples, and the offsets found here
			/// size RowsPerStrip.
			/// </summary>
			public void ParseCompressionAndLayout(TiffFormat.FormatOptions options, Palettes.BinaryStream stream)
			{
				ImageGear.Core.ImGearMetadataLeaf leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.COMPRESSION);
				// With no COMPRESSION tag, the code is taken from the load options. Each listed
				// option maps to a fixed code, and any other option's numeric value is used
				// directly.
				if (leaf == null)
				{
					int compressionCode;
					if (options.Compression == ImageGear.Formats.ImGearCompressions.NONE)
					{
						compressionCode = 1;
					}
					else if (options.Compression == ImageGear.Formats.ImGearCompressions.HUFFMAN)
					{
						compressionCode = 2;
					}
					else if (options.Compression == ImageGear.Formats.ImGearCompressions.CCITT_G3)
					{
						compressionCode = 3;
					}
					else if (options.Compression == ImageGear.Formats.ImGearCompressions.CCITT_G4)
					{
						compressionCode = 4;
					}
					else if (options.Compression == ImageGear.Formats.ImGearCompressions.LZW)
					{
						compressionCode = 5;
					}
					else if (options.Compression == ImageGear.Formats.ImGearCompressions.JPEG)
					{
						compressionCode = 6;
					}
					else if (options.Compression == ImageGear.Formats.ImGearCompressions.PACKED_BITS)
					{
						compressionCode = 32773;
					}
					else if (options.Compression == ImageGear.Formats.ImGearCompressions.DEFLATE)
					{
						compressionCode = 8;
					}
					else
					{
						// The value goes through short and then ushort, so only its low 16 bits
						// survive, read as unsigned.
						compressionCode = (ushort)(short)options.Compression;
					}
					this.Compression3 = (ImageGear.Formats.TIF.ImGearTIFFCompression)compressionCode;
				}
				else
				{
					this.Compression3 = (ImageGear.Formats.TIF.ImGearTIFFCompression)TiffFormat.ReadUInt(leaf.Data);
				}
				// The JPEG tables check runs right after compression is known. It may turn JPEG
				// into JPEG_2, which changes the defaults chosen below.
				if (this.Compression3 == ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG)
				{
					this.ApplyJpegTables(stream);
				}
				// T4_OPTIONS defaults to 0, so a GROUP_3 page without the tag gets Tile32.
				int t4Options = 0;
				leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.T4_OPTIONS);
				if (leaf != null)
				{
					t4Options = TiffFormat.ReadInt(leaf.Data);
				}
				switch (this.Compression3)
				{
				case ImageGear.Formats.TIF.ImGearTIFFCompression.CCITT_1D:
					this.CompressionGroup = TiffFormat.TileMode.Tile16;
					break;
				case ImageGear.Formats.TIF.ImGearTIFFCompression.GROUP_3:
					// Only the values 1, 4 and 5 change the group. Any other value, such as 2,
					// falls back to Tile32 like 0.
					switch (t4Options)
					{
					case 0:
						this.CompressionGroup = TiffFormat.TileMode.Tile32;
						break;
					case 1:
						this.CompressionGroup = TiffFormat.TileMode.Tile128;
						break;
					case 4:
						this.CompressionGroup = TiffFormat.TileMode.Tile64;
						break;
					case 5:
						this.CompressionGroup = TiffFormat.TileMode.Tile256;
						break;
					default:
						this.CompressionGroup = TiffFormat.TileMode.Tile32;
						break;
					}
					break;
				case ImageGear.Formats.TIF.ImGearTIFFCompression.GROUP_4:
					this.CompressionGroup = TiffFormat.TileMode.Tile512;
					break;
				}
				// The dimensions are reset before the tags are read, so a page with missing tags
				// does not keep the previous page's width or height.
				this.ImageWidth = 0;
				this.ImageHeight = 0;
				leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.IMAGE_WIDTH);
				if (leaf != null)
				{
					this.ImageWidth = (int)TiffFormat.ReadUInt(leaf.Data);
				}
				leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.IMAGE_HEIGHT);
				if (leaf != null)
				{
					this.ImageHeight = (int)TiffFormat.ReadUInt(leaf.Data);
				}
				// Zero dimensions are an error here except for JPEG and JPEG_2, whose header is
				// read later to supply them.
				if (this.ImageWidth == 0 || this.ImageHeight == 0)
				{
					if (this.Compression3 != ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG)
					{
						if (this.Compression3 != ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG_2)
						{
							ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_IMAGE_DIMENSIONS, Resources.ResourceStrings.InvalidImageDimensions(), this.ImageWidth, this.ImageHeight);
						}
					}
				}
				// The page counts as tiled only when both tile tags are present. A zero tile size
				// is rejected, but the error reports the image dimensions, not the tile size.
				if (this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.TILE_WIDTH) != null && this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.TILE_HEIGHT) != null)
				{
					this.IsTiled = true;
					leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.TILE_WIDTH);
					this.TileWidth = (int)TiffFormat.ReadUInt(leaf.Data);
					leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.TILE_HEIGHT);
					this.TileHeight = (int)TiffFormat.ReadUInt(leaf.Data);
					if (this.TileWidth == 0 || this.TileHeight == 0)
					{
						ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_IMAGE_TILE_DIMENSIONS, Resources.ResourceStrings.InvalidImageDimensions(), this.ImageWidth, this.ImageHeight);
					}
				}
				leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.SAMPLES_PER_PIXEL);
				if (leaf != null)
				{
					this.SamplesPerPixel = TiffFormat.ReadInt(leaf.Data);
				}
				// A missing or zero SamplesPerPixel becomes 1. After that, only a negative value
				// or one above 65535 is rejected.
				if (this.SamplesPerPixel == 0)
				{
					this.SamplesPerPixel = 1;
				}
				if (this.SamplesPerPixel < 0 || this.SamplesPerPixel > ushort.MaxValue)
				{
					ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.InvalidSampleCount(), this.SamplesPerPixel, (int)this.PhotoInterpretation);
				}
				leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.BITS_PER_SAMPLE);
				if (leaf != null)
				{
					this.BitsPerSample = TiffFormat.ToIntArray(leaf.Data, null);
				}
				// Without a BITS_PER_SAMPLE tag, the first sample gets 8 bits for JPEG and 1 bit
				// otherwise. The other entries start at zero and are filled from sample 0 below.
				if (this.BitsPerSample == null)
				{
					this.BitsPerSample = new int[this.SamplesPerPixel];
					if (this.Compression3 == ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG)
					{
						this.BitsPerSample[0] = 8;
					}
					else
					{
						this.BitsPerSample[0] = 1;
					}
				}
				// The array is made to match SamplesPerPixel. For example, a tag of [8] with 3
				// samples becomes [8,0,0], and the loop below turns it into [8,8,8]. Extra tag
				// values beyond the sample count are dropped.
				if (this.BitsPerSample.GetLength(0) != this.SamplesPerPixel)
				{
					int[] resized = new int[this.SamplesPerPixel];
					int copyCount = Math.Min(this.BitsPerSample.GetLength(0), resized.GetLength(0));
					for (int i = 0; i < copyCount; i++)
					{
						resized[i] = this.BitsPerSample[i];
					}
					for (int j = copyCount; j < resized.GetLength(0); j++)
					{
						resized[j] = 0;
					}
					this.BitsPerSample = resized;
				}
				if (this.BitsPerSample[0] == 0)
				{
					this.BitsPerSample[0] = 1;
				}
				for (int k = 1; k < this.SamplesPerPixel; k++)
				{
					// A zero or out-of-range depth (above 256) on any later sample is replaced
					// with the first sample's depth.
					if (this.BitsPerSample[k] == 0 || this.BitsPerSample[k] > 256)
					{
						this.BitsPerSample[k] = this.BitsPerSample[0];
					}
				}
				// The predictor is read only for Deflate and LZW. A tag value of 2 gives Center
				// and any other value gives Start, and without the tag the field is left as it
				// was.
				if (this.Compression3 == ImageGear.Formats.TIF.ImGearTIFFCompression.Deflate || this.Compression3 == ImageGear.Formats.TIF.ImGearTIFFCompression.DeflateObsolete || this.Compression3 == ImageGear.Formats.TIF.ImGearTIFFCompression.LZW)
				{
					leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.PREDICTOR);
					if (leaf != null)
					{
						if (TiffFormat.ReadInt(leaf.Data) == 2)
						{
							this.PredictorMode = TiffFormat.Alignment.Center;
						}
						else
						{
							this.PredictorMode = TiffFormat.Alignment.Start;
						}
					}
				}
				leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.PHOTO_INTERP);
				if (leaf != null)
				{
					this.PhotoInterpretation = (ImageGear.Formats.TIF.ImGearPhotoInterpretations)(short)TiffFormat.ReadInt(leaf.Data);
				}
				// An absent tag or an unknown value is inferred from the compression. Compressions
				// not listed, such as JPEG_2, keep the undefined value.
				if (!Enum.IsDefined(typeof(ImageGear.Formats.TIF.ImGearPhotoInterpretations), this.PhotoInterpretation))
				{
					switch (this.Compression3)
					{
					case ImageGear.Formats.TIF.ImGearTIFFCompression.Uncompressed:
					case ImageGear.Formats.TIF.ImGearTIFFCompression.LZW:
					case ImageGear.Formats.TIF.ImGearTIFFCompression.Packbits:
						if (this.SamplesPerPixel > 1)
						{
							this.PhotoInterpretation = ImageGear.Formats.TIF.ImGearPhotoInterpretations.RGB;
						}
						else
						{
							this.PhotoInterpretation = ImageGear.Formats.TIF.ImGearPhotoInterpretations.PALETTE;
						}
						break;
					case ImageGear.Formats.TIF.ImGearTIFFCompression.CCITT_1D:
					case ImageGear.Formats.TIF.ImGearTIFFCompression.GROUP_3:
					case ImageGear.Formats.TIF.ImGearTIFFCompression.GROUP_4:
						this.PhotoInterpretation = ImageGear.Formats.TIF.ImGearPhotoInterpretations.WHITEZERO;
						break;
					case ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG:
						if (this.SamplesPerPixel > 1)
						{
							this.PhotoInterpretation = ImageGear.Formats.TIF.ImGearPhotoInterpretations.RGB;
						}
						else
						{
							this.PhotoInterpretation = ImageGear.Formats.TIF.ImGearPhotoInterpretations.BLACKZERO;
						}
						break;
					}
				}
				// A CMYK tag with only 3 samples is treated as RGB, which also keeps the
				// extra-sample count below from going negative.
				if (this.PhotoInterpretation == ImageGear.Formats.TIF.ImGearPhotoInterpretations.CMYK && this.SamplesPerPixel == 3)
				{
					this.PhotoInterpretation = ImageGear.Formats.TIF.ImGearPhotoInterpretations.RGB;
				}
				// The extra samples are the samples beyond the colour model's channels. For
				// example, RGB with 4 samples gives 1 and CMYK with 5 gives 1, while unlisted
				// interpretations count none.
				int extraSampleCount;
				switch (this.PhotoInterpretation)
				{
				case ImageGear.Formats.TIF.ImGearPhotoInterpretations.CMYK:
					extraSampleCount = this.SamplesPerPixel - 4;
					break;
				case ImageGear.Formats.TIF.ImGearPhotoInterpretations.WHITEZERO:
				case ImageGear.Formats.TIF.ImGearPhotoInterpretations.BLACKZERO:
				case ImageGear.Formats.TIF.ImGearPhotoInterpretations.PALETTE:
					extraSampleCount = this.SamplesPerPixel - 1;
					break;
				case ImageGear.Formats.TIF.ImGearPhotoInterpretations.RGB:
				case ImageGear.Formats.TIF.ImGearPhotoInterpretations.YCBCR:
				case ImageGear.Formats.TIF.ImGearPhotoInterpretations.CIELAB:
					extraSampleCount = this.SamplesPerPixel - 3;
					break;
				default:
					extraSampleCount = 0;
					break;
				}
				// Fewer samples than the model needs, such as RGB with 2 samples, is a header
				// error.
				if (extraSampleCount < 0)
				{
					ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.InvalidSampleCount(), this.SamplesPerPixel, (int)this.PhotoInterpretation);
				}
				if (extraSampleCount > 0)
				{
					this.ExtraSamples = new short[extraSampleCount];
					// The first extra sample defaults to 1 when EnableChecksum is set and 0
					// otherwise. The EXTRA_SAMPLES tag, when present, overwrites as many leading
					// entries as both arrays hold.
					this.ExtraSamples[0] = (short)((!options.EnableChecksum) ? 0 : 1);
					for (int k = 1; k < extraSampleCount; k++)
					{
						this.ExtraSamples[k] = 0;
					}
					leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.EXTRA_SAMPLES);
					if (leaf != null)
					{
						short[] extraSamples = TiffFormat.ToShortArray(leaf.Data);
						Array.Copy(extraSamples, 0, this.ExtraSamples, 0, Math.Min(extraSampleCount, extraSamples.Length));
					}
				}
				// From the PHOTOSHOP_RESOURCES tree, the DisplayInfo segment's raw bytes are kept,
				// and the AlphaNames segment is decoded into Pascal-style strings. A missing
				// segment or leaf leaves the field unchanged.
				ImageGear.Core.ImGearMetadataNode resourcesNode = this.GetTagNode(ImageGear.Formats.ImGearTIFTagIDs.PHOTOSHOP_RESOURCES);
				ImageGear.Core.ImGearMetadataTree resources = resourcesNode as ImageGear.Core.ImGearMetadataTree;
				if (resources != null)
				{
					ImageGear.Core.ImGearMetadataTree segment = (ImageGear.Core.ImGearMetadataTree)resources.Children.LookUp(ImageGear.Formats.ImGearPHOTOSHOPTagIDs.DisplayInfo);
					if (segment != null)
					{
						leaf = segment.Children.FindLeaf(ImageGear.Formats.ImGearPHOTOSHOPTagIDs.SEGMENTDATA);
						if (leaf != null)
						{
							this.DisplayInfoData = (byte[])leaf.Data;
						}
					}
					segment = (ImageGear.Core.ImGearMetadataTree)resources.Children.LookUp(ImageGear.Formats.ImGearPHOTOSHOPTagIDs.AlphaNames);
					if (segment != null)
					{
						leaf = segment.Children.FindLeaf(ImageGear.Formats.ImGearPHOTOSHOPTagIDs.SEGMENTDATA);
						if (leaf != null)
						{
							this.AlphaChannelNames = TagWriter.ReadPascalStrings((byte[])leaf.Data);
						}
					}
				}
				this.FillOrder = TiffFormat.ChannelLayout.Interleaved;
				leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.FILL_ORDER);
				// Only ushort or short tag data is read. Any other type keeps Interleaved.
				if (leaf != null && leaf.Data != null)
				{
					if (leaf.Data is ushort)
					{
						this.FillOrder = (TiffFormat.ChannelLayout)((ushort)leaf.Data);
					}
					else
					{
						if (leaf.Data is short)
						{
							this.FillOrder = (TiffFormat.ChannelLayout)((ushort)((short)leaf.Data));
						}
					}
				}
				// A value that is neither known layout is replaced: GROUP_3 pages get Separated
				// and all others get Interleaved.
				if (this.FillOrder != TiffFormat.ChannelLayout.Interleaved && this.FillOrder != TiffFormat.ChannelLayout.Separated)
				{
					if (this.Compression3 == ImageGear.Formats.TIF.ImGearTIFFCompression.GROUP_3)
					{
						this.FillOrder = TiffFormat.ChannelLayout.Separated;
					}
					else
					{
						this.FillOrder = TiffFormat.ChannelLayout.Interleaved;
					}
				}
				// The tag is read only for multi-sample pages, so single-sample pages always stay
				// Reverse.
				this.PlanarConfig = TiffFormat.PlanarConfigMode.Reverse;
				leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.PLANAR_CONFIG);
				if (this.SamplesPerPixel > 1 && leaf != null)
				{
					this.PlanarConfig = (TiffFormat.PlanarConfigMode)((ushort)TiffFormat.ReadInt(leaf.Data));
				}
				// Palettes are built only for depths up to 8. An interpretation value of 0 or
				// BLACKZERO gets an ascending ramp, and any other needs a COLOR_MAP tag.
				if (this.BitsPerSample[0] <= 8)
				{
					if ((int)this.PhotoInterpretation == 0 || this.PhotoInterpretation == ImageGear.Formats.TIF.ImGearPhotoInterpretations.BLACKZERO)
					{
						base.SetPalette(Palettes.PaletteHelper.CreateAscendingRamp(this.BitsPerSample[0]));
					}
					else
					{
						leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.COLOR_MAP);
						if (leaf != null)
						{
							// The palette is sized from the bit depth, not from the tag. It is
							// allocated even when the map data is not a short array, leaving its
							// entries at their default.
							int paletteSize = Palettes.PaletteHelper.LevelCount(this.BitsPerSample[0]);
							base.SetPalette(new ImageGear.Core.ImGearRGBQuad[paletteSize]);
							if (paletteSize > 0 && leaf.Data is short[])
							{
								short[] colorMap = (short[])leaf.Data;
								int valueCount = colorMap.GetLength(0);
								int entryCount = valueCount / 3;
								// A map holding more entries than the palette gives a warning and
								// is cut to the palette size. Only the first valueCount values are
								// scanned below.
								if (entryCount > paletteSize)
								{
									ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.ColorMapTooLarge());
									entryCount = paletteSize;
									valueCount = entryCount * 3;
								}
								// If any value read as unsigned exceeds 255, the map is treated as
								// 16-bit and each value is shifted right by 8. Otherwise the low
								// byte is used directly.
								bool isSixteenBit = false;
								for (int k = 0; k < valueCount; k++)
								{
									if ((ushort)colorMap[k] > 255)
									{
										isSixteenBit = true;
										break;
									}
								}
								if (isSixteenBit)
								{
									// The map is laid out as three planes (all reds, then all
									// greens, then all blues), each a third of the full array. For
									// example, 12 values give reds at 0-3, greens at 4-7 and blues
									// at 8-11.
									int redIndex = 0;
									int greenIndex = colorMap.GetLength(0) / 3;
									int blueIndex = colorMap.GetLength(0) / 3 * 2;
									int entry = 0;
									while (entry < entryCount)
									{
										this.GetPalette()[entry].Red = (byte)(colorMap[redIndex++] >> 8);
										this.GetPalette()[entry].Green = (byte)(colorMap[greenIndex++] >> 8);
										this.GetPalette()[entry].Blue = (byte)(colorMap[blueIndex++] >> 8);
										entry++;
									}
								}
								else
								{
									int redIndex = 0;
									int greenIndex = colorMap.GetLength(0) / 3;
									int blueIndex = colorMap.GetLength(0) / 3 * 2;
									int entry = 0;
									while (entry < entryCount)
									{
										this.GetPalette()[entry].Red = (byte)colorMap[redIndex++];
										this.GetPalette()[entry].Green = (byte)colorMap[greenIndex++];
										this.GetPalette()[entry].Blue = (byte)colorMap[blueIndex++];
										entry++;
									}
								}
							}
						}
					}
				}
				// For 1-bit palette pages, the bitonal mode decides the two entries. Each mode
				// only builds a palette when none exists, except FIX, which also normalises an
				// existing one.
				if (this.BitsPerSample[0] == 1 && this.PhotoInterpretation == ImageGear.Formats.TIF.ImGearPhotoInterpretations.PALETTE)
				{
					switch (options.BitonalPaletteMode)
					{
					case ImageGear.Formats.TIF.ImGearTIFFBitonalPaletteMode.LEGACY:
						if (this.GetPalette() == null)
						{
							base.SetPalette(Palettes.PaletteHelper.CreateAscendingRamp(this.BitsPerSample[0]));
						}
						break;
					case ImageGear.Formats.TIF.ImGearTIFFBitonalPaletteMode.KEEP_AS_IS:
						// A new palette is created and then every entry is set to black.
						if (this.GetPalette() == null)
						{
							base.SetPalette(Palettes.PaletteHelper.CreatePalette(this.BitsPerSample[0]));
							for (int k = 0; k < this.GetPalette().Length; k++)
							{
								this.GetPalette()[k].Blue = (this.GetPalette()[k].Green = (this.GetPalette()[k].Red = 0));
							}
						}
						break;
					case ImageGear.Formats.TIF.ImGearTIFFBitonalPaletteMode.FIX:
						if (this.GetPalette() == null)
						{
							base.SetPalette(Palettes.PaletteHelper.CreateDescendingRamp(this.BitsPerSample[0]));
						}
						else
						{
							// The darker entry is found by comparing channel sums, then pinned to
							// pure black and the other to pure white. For example, (10,10,10)
							// against (200,200,200) gives 30 < 600, so entry 0 becomes black and
							// entry 1 white.
							if (this.GetPalette()[0].Red + this.GetPalette()[0].Green + this.GetPalette()[0].Blue < this.GetPalette()[1].Red + this.GetPalette()[1].Green + this.GetPalette()[1].Blue)
							{
								this.GetPalette()[0].Blue = (this.GetPalette()[0].Green = (this.GetPalette()[0].Red = 0));
								this.GetPalette()[1].Blue = (this.GetPalette()[1].Green = (this.GetPalette()[1].Red = 255));
							}
							else
							{
								this.GetPalette()[0].Blue = (this.GetPalette()[0].Green = (this.GetPalette()[0].Red = 255));
								this.GetPalette()[1].Blue = (this.GetPalette()[1].Green = (this.GetPalette()[1].Red = 0));
							}
						}
						break;
					}
				}
				this.Resolution = TiffFormat.GetResolution(base.GetMetadata());
				// The interchange offset is read before the strip offsets because it serves as
				// their fallback when no offset tag exists.
				leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.JPEG_INTERCHANGE);
				if (leaf != null)
				{
					this.JpegInterchangeOffset = TiffFormat.ReadInt(leaf.Data);
				}
				// Tile offsets take precedence over strip offsets. With neither, a single offset
				// is used: the JPEG interchange offset if nonzero, else DataOffset.
				leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.TILE_OFFSETS);
				if (leaf == null)
				{
					leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.STRIP_OFFSETS);
				}
				if (leaf != null)
				{
					this.StripOffsets = TiffFormat.ToIntArray(leaf.Data, leaf.NativeType);
				}
				else
				{
					this.StripOffsets = new int[1];
					if (this.JpegInterchangeOffset != 0)
					{
						this.StripOffsets[0] = this.JpegInterchangeOffset;
					}
					else
					{
						this.StripOffsets[0] = this.DataOffset;
					}
				}
				leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.JPEG_INTERCHANGE_LEN);
				// A single-offset page with a JPEG_INTERCHANGE_LEN tag takes its only byte count
				// from that tag. Otherwise byte counts come from the strip or tile count tag.
				if (this.StripOffsets.Length == 1 && leaf != null)
				{
					this.StripByteCounts = new int[1];
					this.StripByteCounts[0] = TiffFormat.ReadInt(leaf.Data);
				}
				else
				{
					leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.STRIP_BYTE_COUNT);
					if (leaf == null)
					{
						leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.TILE_BYTE_COUNT);
					}
					if (leaf != null)
					{
						this.StripByteCounts = TiffFormat.ToIntArray(leaf.Data, null);
						// A count array whose length differs from the offsets is discarded as null
						// rather than paired wrongly.
						if (this.StripByteCounts.GetLength(0) != this.StripOffsets.GetLength(0))
						{
							this.StripByteCounts = null;
						}
					}
				}
				// Untiled pages take RowsPerStrip from the tag, with 0 treated as 1, and bound it
				// so the strips cover the image. For example, height 100 with 4 offsets and a tag
				// of 10 gives max(10, 25) = 25, then min(25, 100) = 25. Without the tag, the whole
				// image is one strip. Tiled pages use the tile height.
				if (!this.IsTiled)
				{
					leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.ROWS_PER_STRIP);
					if (leaf != null)
					{
						this.RowsPerStrip = TiffFormat.ReadInt(leaf.Data);
						if (this.RowsPerStrip == 0)
						{
							this.RowsPerStrip = 1;
						}
						this.RowsPerStrip = Math.Max(this.RowsPerStrip, this.ImageHeight / this.StripOffsets.GetLength(0));
						this.RowsPerStrip = Math.Min(this.RowsPerStrip, this.ImageHeight);
					}
					else
					{
						this.RowsPerStrip = this.ImageHeight;
					}
				}
				else
				{
					this.RowsPerStrip = this.TileHeight;
				}
				leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.ORIENTATION);
				if (leaf != null)
				{
					this.Orientation = (ImageGear.Core.ImGearOrientationModes)((int)TiffFormat.ReadUInt(leaf.Data));
				}
				leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.SOFTWARE);
				// IsKnownSoftware is set only when the SOFTWARE string begins with either of the
				// two class text constants. It is never cleared here.
				if (leaf != null && leaf.Data is string)
				{
					string software = leaf.Data as string;
					if (string.Compare(software, 0, TagWriter.ResourceTextOne, 0, TagWriter.ResourceTextOne.Length) == 0 || string.Compare(software, 0, TagWriter.ResourceTextTwo, 0, TagWriter.ResourceTextTwo.Length) == 0)
					{
						this.IsKnownSoftware = true;
					}
				}
				// A Forward planar configuration on a multi-sample page with only one strip or
				// tile offset is switched to Reverse.
				if (this.PlanarConfig == TiffFormat.PlanarConfigMode.Forward && this.SamplesPerPixel > 1 && this.StripOffsets.GetLength(0) == 1)
				{
					this.PlanarConfig = TiffFormat.PlanarConfigMode.Reverse;
				}
			}

			/// <summary>
			/// Decodes consecutive length-prefixed byte strings, where each one-byte length is
			/// followed by that many single-byte characters. Zero-length entries are skipped. An
			/// entry whose length runs past the end is dropped, and scanning resumes at the byte
			/// after its length.
			/// </summary>
			public static string[] ReadPascalStrings(byte[] data)
			{
				string[] result = new string[0];
				int position = 0;
				while (position < data.Length)
				{
					string text = string.Empty;
					int length = (int)data[position++];
					if (length != 0)
					{
						if (position + length <= data.Length)
						{
							for (int i = 0; i < length; i++)
							{
								text += ((char)data[position++]).ToString();
							}
							result = (string[])App.ByteConversion.ArrayCodec.ResizeArray(result, result.Length + 1);
							result[result.Length - 1] = text;
						}
					}
				}
				return result;
			}

			/// <summary>
			/// Decodes consecutive strings, each a four-byte count in DrawAlt order followed by
			/// that many two-byte characters. It stops when fewer than four bytes remain or a count
			/// exceeds the characters left. For example, with 10 bytes, a count of 3 after the
			/// prefix leaves 6 bytes, so 3 characters fit.
			/// </summary>
			public static string[] ReadLengthPrefixedStrings(byte[] data)
			{
				string[] result = new string[0];
				int position = 0;
				while (position <= data.Length - 4)
				{
					string text = string.Empty;
					int length = App.ByteConversion.EndianConverter.ReadInt32(data, position, App.ByteConversion.DrawMode.DrawAlt);
					position += 4;
					if (length > (data.Length - position) / 2)
					{
						break;
					}
					int i = 0;
					while (i < length)
					{
						text += ((char)App.ByteConversion.EndianConverter.ReadInt16(data, position, App.ByteConversion.DrawMode.DrawAlt)).ToString();
						i++;
						position += 2;
					}
					result = (string[])App.ByteConversion.ArrayCodec.ResizeArray(result, result.Length + 1);
					result[result.Length - 1] = text;
				}
				return result;
			}

			/// <summary>
			/// Takes width, height, samples, bit depths and photometric interpretation from the
			/// JPEG frame. It reads the frame at the interchange offset plus baseOffset, or else at
			/// the first strip offset. When JpegInterchangeOffset is 0, nothing is read and only
			/// the final dimension check runs.
			/// </summary>
			internal void ReadJpegHeader(Palettes.BinaryStream stream, int baseOffset)
			{
				if (this.JpegInterchangeOffset != 0)
				{
					App.Core.JpegCodec codec = new App.Core.JpegCodec();
					App.Core.JpegCodec.JpegFrame frame = null;
					stream.Seek((long)(this.JpegInterchangeOffset + baseOffset), Palettes.Compression.Begin);
					App.Core.JpegCodec.JpegEncodeOptions jpegOptions = new App.Core.JpegCodec.JpegEncodeOptions();
					stream.ByteOrder(App.ByteConversion.DrawMode.DrawAlt);
					// The stream is left in DrawAlt order. If the first two bytes read as 65496,
					// the stream steps back so ReadFrame starts on them. Otherwise the frame is
					// read from the STRIP_OFFSETS position, measured from the stream start with no
					// baseOffset added.
					if ((ushort)stream.ReadInt16() == 65496)
					{
						stream.Seek(-2L, Palettes.Compression.Current);
						frame = codec.ReadFrame(stream, jpegOptions);
					}
					else
					{
						int stripOffset = 0;
						ImageGear.Core.ImGearMetadataLeaf leaf = this.FindTag(ImageGear.Formats.ImGearTIFTagIDs.STRIP_OFFSETS);
						if (leaf != null)
						{
							// The tag may hold an array or a single value, and only the first
							// offset is used.
							if (leaf.Data is Array)
							{
								stripOffset = TiffFormat.ToIntArray(leaf.Data, null)[0];
							}
							else
							{
								stripOffset = TiffFormat.ReadInt(leaf.Data);
							}
							stream.Seek((long)stripOffset, Palettes.Compression.Begin);
							frame = codec.ReadFrame(stream, jpegOptions);
						}
						else
						{
							ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.MissingStripOffsets());
						}
					}
					if (frame != null)
					{
						if (frame.Header != null)
						{
							App.Core.JpegCodec.JpegComponentInfo info = frame.Header;
							this.ImageWidth = info.Width;
							this.ImageHeight = info.Height;
							// RowsPerStrip is set only if still zero, so a value already chosen is
							// kept.
							if (this.RowsPerStrip == 0)
							{
								this.RowsPerStrip = this.ImageHeight;
							}
							info.Apply(frame);
							// Colour modes not listed leave PhotoInterpretation unchanged.
							switch (info.ColorMode)
							{
							case App.Core.JpegCodec.JpegColorMode.Grayscale:
								this.PhotoInterpretation = ImageGear.Formats.TIF.ImGearPhotoInterpretations.BLACKZERO;
								break;
							case App.Core.JpegCodec.JpegColorMode.Rgb:
							case App.Core.JpegCodec.JpegColorMode.RgbTransformed:
								this.PhotoInterpretation = ImageGear.Formats.TIF.ImGearPhotoInterpretations.RGB;
								break;
							case App.Core.JpegCodec.JpegColorMode.Cmyk:
								this.PhotoInterpretation = ImageGear.Formats.TIF.ImGearPhotoInterpretations.CMYK;
								break;
							case App.Core.JpegCodec.JpegColorMode.YCbCr:
								this.PhotoInterpretation = ImageGear.Formats.TIF.ImGearPhotoInterpretations.YCBCR;
								break;
							}
							// Every sample gets the frame's single bits-per-component value,
							// replacing any depths from the tags.
							this.SamplesPerPixel = info.ComponentCount;
							this.BitsPerSample = new int[this.SamplesPerPixel];
							for (int i = 0; i < info.ComponentCount; i++)
							{
								this.BitsPerSample[i] = info.BitsPerComponent;
							}
						}
					}
				}
				// This check also runs when no JPEG data was read, so a JPEG page without both
				// dimensions and an interchange offset fails here.
				if (this.ImageWidth == 0 || this.ImageHeight == 0)
				{
					ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_IMAGE_DIMENSIONS, Resources.ResourceStrings.InvalidImageDimensions(), this.ImageWidth, this.ImageHeight);
				}
			}

			/// <summary>
			/// Converts a save compression choice to its TIFF compression. AUTO is saved
			/// uncompressed, and both CCITT G3 variants map to GROUP_3. Any unlisted choice raises
			/// INVALID_COMPRESSION.
			/// </summary>
			public ImageGear.Formats.TIF.ImGearTIFFCompression MapCompression(ImageGear.Formats.ImGearCompressions compression, TiffFormat.FormatOptions options)
			{
				ImageGear.Formats.TIF.ImGearTIFFCompression result = ImageGear.Formats.TIF.ImGearTIFFCompression.Uncompressed;
				switch (compression)
				{
				case ImageGear.Formats.ImGearCompressions.AUTO:
				case ImageGear.Formats.ImGearCompressions.NONE:
					result = ImageGear.Formats.TIF.ImGearTIFFCompression.Uncompressed;
					break;
				case ImageGear.Formats.ImGearCompressions.HUFFMAN:
					result = ImageGear.Formats.TIF.ImGearTIFFCompression.CCITT_1D;
					break;
				case ImageGear.Formats.ImGearCompressions.CCITT_G3:
				case ImageGear.Formats.ImGearCompressions.CCITT_G32D:
					result = ImageGear.Formats.TIF.ImGearTIFFCompression.GROUP_3;
					break;
				case ImageGear.Formats.ImGearCompressions.CCITT_G4:
					result = ImageGear.Formats.TIF.ImGearTIFFCompression.GROUP_4;
					break;
				case ImageGear.Formats.ImGearCompressions.LZW:
					result = ImageGear.Formats.TIF.ImGearTIFFCompression.LZW;
					break;
				case ImageGear.Formats.ImGearCompressions.JPEG:
					// JPEG becomes JPEG_2 when strips are enabled or a tiled strip mode is chosen,
					// and plain JPEG otherwise.
					if (options.EnableStrips || options.StripMode == ImageGear.Formats.TIF.ImGearStripModes.TILED_FIXED_SIZE || options.StripMode == ImageGear.Formats.TIF.ImGearStripModes.TILED_FIXED_COUNT)
					{
						result = ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG_2;
					}
					else
					{
						result = ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG;
					}
					break;
				case ImageGear.Formats.ImGearCompressions.PACKED_BITS:
					result = ImageGear.Formats.TIF.ImGearTIFFCompression.Packbits;
					break;
				case ImageGear.Formats.ImGearCompressions.DEFLATE:
					result = ImageGear.Formats.TIF.ImGearTIFFCompression.Deflate;
					break;
				default:
					ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_COMPRESSION);
					break;
				}
				return result;
			}

			/// <summary>
			/// Chooses the photometric interpretation to write from the source colour space and
			/// palette. invert is only ever set to true here, so the caller's initial value stands
			/// otherwise. Colour spaces not listed give WHITEZERO.
			/// </summary>
			public static ImageGear.Formats.TIF.ImGearPhotoInterpretations GetPhotoInterpretation(App.Core.ConversionContext context, TiffFormat.FormatOptions options, ImageGear.Formats.ImGearCompressions compression, ref bool invert)
			{
				ImageGear.Formats.TIF.ImGearPhotoInterpretations result = ImageGear.Formats.TIF.ImGearPhotoInterpretations.WHITEZERO;
				ImageGear.Core.ImGearRGBQuad[] palette = context.Profile.Palette;
				switch (context.Space.Value)
				{
				case ImageGear.Core.ImGearColorSpaceIDs.I:
					// An indexed image whose palette is a linear ramp is written as grey. It is
					// WHITEZERO only for 1-bit data without a BLACKZERO option, and BLACKZERO
					// otherwise. Any other palette is written as PALETTE.
					if (Palettes.PaletteHelper.IsLinearAscendingRamp(palette) || Palettes.PaletteHelper.IsLinearDescendingRamp(palette))
					{
						if (context.Depths[0] == 1 && options.PhotometricInterpretation != ImageGear.Formats.TIF.ImGearPhotoInterpretations.BLACKZERO)
						{
							result = ImageGear.Formats.TIF.ImGearPhotoInterpretations.WHITEZERO;
						}
						else
						{
							result = ImageGear.Formats.TIF.ImGearPhotoInterpretations.BLACKZERO;
						}
						// Inversion is requested when the ramp's direction disagrees with the
						// chosen interpretation: an ascending ramp under WHITEZERO, or a
						// descending one under BLACKZERO.
						if ((Palettes.PaletteHelper.IsLinearAscendingRamp(palette) && result == ImageGear.Formats.TIF.ImGearPhotoInterpretations.WHITEZERO) || (Palettes.PaletteHelper.IsLinearDescendingRamp(palette) && result == ImageGear.Formats.TIF.ImGearPhotoInterpretations.BLACKZERO))
						{
							invert = true;
						}
					}
					else
					{
						result = ImageGear.Formats.TIF.ImGearPhotoInterpretations.PALETTE;
					}
					break;
				case ImageGear.Core.ImGearColorSpaceIDs.Gy:
				case ImageGear.Core.ImGearColorSpaceIDs.GyPA:
				case (ImageGear.Core.ImGearColorSpaceIDs)1026:
				case ImageGear.Core.ImGearColorSpaceIDs.GyPAEx:
					result = ImageGear.Formats.TIF.ImGearPhotoInterpretations.BLACKZERO;
					break;
				case ImageGear.Core.ImGearColorSpaceIDs.RGB:
				case ImageGear.Core.ImGearColorSpaceIDs.RGBPA:
				case ImageGear.Core.ImGearColorSpaceIDs.RGBEx:
				case ImageGear.Core.ImGearColorSpaceIDs.RGBPAEx:
					// RGB sources saved as JPEG are tagged YCBCR unless the shared JPEG codec's
					// ColorTransform is true.
					if (compression == ImageGear.Formats.ImGearCompressions.JPEG && ImageGear.Formats.ImGearCommonFormats.GetJpegCodec().ColorTransform != true)
					{
						result = ImageGear.Formats.TIF.ImGearPhotoInterpretations.YCBCR;
					}
					else
					{
						result = ImageGear.Formats.TIF.ImGearPhotoInterpretations.RGB;
					}
					break;
				case ImageGear.Core.ImGearColorSpaceIDs.CMYK:
				case ImageGear.Core.ImGearColorSpaceIDs.CMYKEx:
					result = ImageGear.Formats.TIF.ImGearPhotoInterpretations.CMYK;
					break;
				case ImageGear.Core.ImGearColorSpaceIDs.LAB:
				case (ImageGear.Core.ImGearColorSpaceIDs)1030:
					result = ImageGear.Formats.TIF.ImGearPhotoInterpretations.CIELAB;
					break;
				}
				return result;
			}

			/// <summary>
			/// Returns Forward only for multi-sample, non-JPEG output with IncludeIcc set. All
			/// other cases give Reverse.
			/// </summary>
			public static TiffFormat.PlanarConfigMode GetPlanarConfig(int samplesPerPixel, ImageGear.Formats.TIF.ImGearTIFFCompression compression, TiffFormat.FormatOptions options)
			{
				TiffFormat.PlanarConfigMode result = TiffFormat.PlanarConfigMode.Reverse;
				if (samplesPerPixel > 1 && compression != ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG && options.IncludeIcc)
				{
					result = TiffFormat.PlanarConfigMode.Forward;
				}
				return result;
			}
		}
	}
}
