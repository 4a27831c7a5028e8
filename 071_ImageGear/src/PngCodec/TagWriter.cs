/*
 * Builds the TIFF tag set for one raster page that is being written. Configure reads the page's
 * DIB and the conversion context and stores derived values in this object: compression, predictor,
 * fill order, photometric interpretation, extra samples, strip or tile layout, resolution and
 * orientation. WriteImageTags, WritePaletteTags and WritePageTags then turn those fields into
 * metadata leaves through SetTag, which replaces any leaf with the same tag. SetExtraMetadata
 * packs extra-channel display data and names, IPTC data and resolution into a Photoshop resources
 * block. Configure must run first, because every writer reads the fields it sets.
 */
using ColorTransforms;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.TIF;
using System;
using System.Globalization;
using System.Reflection;
using App.Core;
using Palettes;
using App.ByteConversion;
using Annotations.Model;
using Resources;

namespace PngCodec {
	internal partial class TiffFormat : RasterCodecBase {
		public partial class TagWriter : ImageDataBase {
			/// <summary>
			/// Prepares parameters for a given raster page.
			/// </summary>
			/// <param name="rasterPage">An <see cref="ImGearRasterPage"/> to create parameters for.</param>
			/// <param name="srcCompression">ImGearFileCompression value specifying the page compression.</param>
			/// <param name="tifHeaderInfo">A <see cref="FormatOptions"/> instance providing TIF header info.</param>
			/// <param name="bitmapInfo">A <see cref="ConversionContext"/> instance providing bitmap info.</param>
			public void Configure(ImGearRasterPage rasterPage, ImGearCompressions srcCompression, FormatOptions tifHeaderInfo, ConversionContext bitmapInfo)
			{
				// Accumulates the sum of all channel depths, for example 8+8+8+8 = 32 for RGBA;
				// the LZW predictor choice below depends on it.
				int totalBits = 0;
				ImGearDIB dib = rasterPage.DIB;
				ImageWidth = dib.Width;
				ImageHeight = dib.Height;
				IsTiled = false;
				SourceData = bitmapInfo;
				// Compression3 has to be known here because the switch, the planar config, the
				// strip layout and the tag writers all branch on it.
				Compression3 = MapCompression(srcCompression, tifHeaderInfo);
				SamplesPerPixel = bitmapInfo.Depths.Length;
				BitsPerSample = bitmapInfo.Depths;
				Array.ForEach(bitmapInfo.Depths, depth => totalBits += depth);
				ImGearColorSpace colorSpace = bitmapInfo.Space;
				ImGearRGBQuad[] palette = bitmapInfo.Profile.Palette;
				switch (Compression3)
				{
					case ImGearTIFFCompression.LZW:
						// The predictor becomes Center only when IncludeExif is set and the pixels
						// are 8-bit ascending gray or at least 16 bits in total; otherwise it is
						// Start. WriteImageTags writes this value as the PREDICTOR tag.
						if (tifHeaderInfo.IncludeExif && ((totalBits == 8 && PaletteHelper.IsAscendingGray(palette)) ||
							totalBits >= 16))
							PredictorMode = Alignment.Center;
						else
							PredictorMode = Alignment.Start;

						// For LZW and for the default case the caller's FillOrder is overwritten
						// with MSB, and the FillOrder field is derived from it just below.
						tifHeaderInfo.FillOrder = ImGearFillOrder.MSB;
						break;

					case ImGearTIFFCompression.CCITT_1D:
						CompressionGroup = TileMode.Tile16;
						break;

					case ImGearTIFFCompression.GROUP_3:
						// Group 3 output picks one of four groups from two inputs: a CCITT_G32D
						// source gives Tile128 or Tile256, anything else gives Tile32 or Tile64,
						// and Strict selects the second of each pair. WriteImageTags later turns
						// Tile128 and Tile256 into the 2-D T4 option bit.
						if (srcCompression == ImGearCompressions.CCITT_G32D)
						{
							if (!tifHeaderInfo.Strict)
								CompressionGroup = TileMode.Tile128;
							else
								CompressionGroup = TileMode.Tile256;
						}
						else
						{
							if (!tifHeaderInfo.Strict)
								CompressionGroup = TileMode.Tile32;
							else
								CompressionGroup = TileMode.Tile64;
						}
						break;

					case ImGearTIFFCompression.GROUP_4:
						CompressionGroup = TileMode.Tile512;
						break;
					case ImGearTIFFCompression.Uncompressed:
						break;
					default:
						tifHeaderInfo.FillOrder = ImGearFillOrder.MSB;
						break;
				}

				// MSB maps to Interleaved and any other fill order to Separated; the result is
				// written as FILL_ORDER.
				FillOrder = tifHeaderInfo.FillOrder == ImGearFillOrder.MSB ? ChannelLayout.Interleaved :
						ChannelLayout.Separated;

				// PhotoInterpChanged is passed by reference so that GetPhotoInterpretation can
				// report whether it altered the interpretation.
				PhotoInterpretation = GetPhotoInterpretation(bitmapInfo, tifHeaderInfo, srcCompression, ref PhotoInterpChanged);

				// Channels beyond the colour space's colour channels count as extra samples. For
				// example, 4 depths in a 3-channel RGB space give one extra sample.
				var extraChannelCount = bitmapInfo.Depths.Length - colorSpace.ColorChannelCount;
				if (extraChannelCount > 0)
				{
					ExtraSamples = new short[extraChannelCount];
					// A premultiplied space marks the first extra sample as 1 (associated alpha in
					// TIFF), and the rest stay 0. When the space is not premultiplied, entry 0
					// stays 0 from array initialisation.
					if (colorSpace.IsPremultiplied)
						ExtraSamples[0] = 1;
					for (int i = 1; i < extraChannelCount; i++)
						ExtraSamples[i] = 0;
				}
				// Both of these are built before any metadata is written; SetExtraMetadata reads
				// DisplayInfoData and AlphaChannelNames and depends on neither being null.
				DisplayInfoData = BuildExtraChannelData(dib.ExtraChannelInfo, colorSpace.IsPremultiplied);
				AlphaChannelNames = BuildExtraChannelNames(dib.ExtraChannelInfo, colorSpace.IsPremultiplied);
				PlanarConfig = GetPlanarConfig(SamplesPerPixel, Compression3, tifHeaderInfo);

				// Zero width or height throws at this point, after the format fields are set but
				// before any strip arrays are sized.
				if (ImageWidth == 0 || ImageHeight == 0)
					ImGearException.ThrowError(ImGearErrorCodes.INVALID_IMAGE_DIMENSIONS, ResourceStrings.dW(), ImageWidth, ImageHeight);


				int lastStripRowCount = 1;
				// JPEG compression always gets a single strip covering the whole image height.
				if (Compression3 == ImGearTIFFCompression.JPEG)
				{
					this.RowsPerStrip = ImageHeight;
					lastStripRowCount = 1;
				}
				else
				{
					switch (tifHeaderInfo.StripMode)
					{
						// Both tiled modes fill TileWidth and TileHeight through
						// ComputeTileLayout. They size the offset arrays as tifHeaderInfo.Height ×
						// tifHeaderInfo.Width and set RowsPerStrip from
						// tifHeaderInfo.SamplesPerPixel.
						case ImGearStripModes.TILED_FIXED_COUNT:
							ComputeTileLayout(tifHeaderInfo, ImageWidth, ImageHeight, out this.TileWidth, out this.TileHeight);
							this.IsTiled = true;
							lastStripRowCount = tifHeaderInfo.Height * tifHeaderInfo.Width;
							this.RowsPerStrip = tifHeaderInfo.SamplesPerPixel;
							break;

						case ImGearStripModes.TILED_FIXED_SIZE:
							ComputeTileLayout(tifHeaderInfo, ImageWidth, ImageHeight, out this.TileWidth, out this.TileHeight);
							this.IsTiled = true;
							lastStripRowCount = tifHeaderInfo.Height * tifHeaderInfo.Width;
							this.RowsPerStrip = tifHeaderInfo.SamplesPerPixel;
							break;

						case ImGearStripModes.FIXED_COUNT:
							// The strip count is Predictor capped at the image height; for
							// example, Predictor 10 on a 4-row image gives 4.
							lastStripRowCount = Math.Min(tifHeaderInfo.Predictor, ImageHeight);
							this.RowsPerStrip = MathUtil.A(ImageHeight, lastStripRowCount);
							// For JPEG_2 the count is recomputed from RowsPerStrip, rounding up.
							// For example, 10 rows at 3 rows per strip gives 3 strips plus 1 for
							// the remainder, so 4.
							if (Compression3 == ImGearTIFFCompression.JPEG_2)
							{
								lastStripRowCount = ImageHeight / this.RowsPerStrip;
								if ((ImageHeight % this.RowsPerStrip) != 0)
									lastStripRowCount++;
							}
							break;

						// Here tifHeaderInfo.RowsPerStrip is treated as a byte budget per strip,
						// and the row length comes from the stride when the DIB is an AlignedDib.
						default:
							int lineSize;
							if (dib is AlignedDib)
								lineSize = ((AlignedDib)dib).GetStride();
							else
								lineSize = MathUtil.A(dib.Width, 8);
							// The rows per strip are clamped to the range 1..ImageHeight. For
							// example, 8192 / 1024-byte rows = 8, but a 5-row image gets 5; a row
							// longer than the budget still gets 1.
							this.RowsPerStrip = Math.Max(tifHeaderInfo.RowsPerStrip / lineSize, 1);
							this.RowsPerStrip = Math.Min(this.RowsPerStrip, ImageHeight);
							lastStripRowCount = MathUtil.A(ImageHeight, this.RowsPerStrip);
							break;
					}

					// Planar data in Forward mode stores each sample plane in its own strips, so
					// the count is multiplied. For example, 4 strips × 3 samples = 12 entries.
					if (PlanarConfig == PlanarConfigMode.Forward)
						lastStripRowCount *= SamplesPerPixel;
				}

				// The offset and byte-count arrays are created zeroed with one entry per strip or
				// tile. WriteImageTags writes them as either STRIP_ or TILE_ tags.
				StripOffsets = new int[lastStripRowCount];
				StripByteCounts = new int[lastStripRowCount];
				Resolution = (ImGearResolution)(dib.ImageResolution);
				// Resolution is passed by reference so its units are normalised in place before
				// WriteImageTags converts them to a TIFF unit.
				TiffFormat.NormalizeResolutionUnits(ref this.Resolution);
				Orientation = rasterPage.Orientation.Value;
				// UseEolPadding is assigned only at the end, so the compression-group choice above
				// reads tifHeaderInfo.Strict itself.
				UseEolPadding = tifHeaderInfo.Strict;
				// Validation needs PhotoInterpretation, Compression3 and SamplesPerPixel, so it
				// has to come after all of them are assigned.
				if (UseEolPadding)
					ValidateDimensions(dib, this);
			}

			/// <summary>
			/// Returns one name per extra channel, with a resource-string name in front when
			/// included is true. A null attachments array gives either an empty array or just that
			/// one name.
			/// </summary>
			public static string[] BuildExtraChannelNames(ImGearExtraChannelInfo[] attachments, bool included)
			{
				var totalCount = attachments == null ? 0 : attachments.Length;
				var result = new string[totalCount + (included ? 1 : 0)];
				if (included)
					result[0] = ResourceStrings.yJ();
				for (int i = 0; i < totalCount; i++)
					result[i + (included ? 1 : 0)] = attachments[i].Name;
				return result;
			}

			/// <summary>
			/// Encodes the names as length-prefixed bytes: one length byte, then the low byte of
			/// each character. A null entry becomes a single 0. For example, {"A", null} gives {1,
			/// 'A', 0}.
			/// </summary>
			public static byte[] EncodeExtraChannelNames(string[] names)
			{
				if (names == null)
					return null;

				// The first pass only sizes the buffer, counting one prefix byte per entry plus
				// the name length.
				var byteCount = 0;
				var index = 0;
				foreach (var name in names)
				{
					byteCount++;
					if (name != null)
						byteCount += name.Length;
				}
				var result = new byte[byteCount];
				foreach (var name in names)
				{
					if (name != null)
					{
						result[index++] = (byte)name.Length;
						foreach (var ch in name)
							result[index++] = (byte)ch;
					}
					else
						result[index++] = 0;
				}
				return result;
			}

			/// <summary>
			/// Builds one 14-byte record per extra channel. Bytes 0–1 hold the big-endian
			/// colour-space code, bytes 2–9 the colour, bytes 10–11 the opacity, byte 12 the mode,
			/// and byte 13 stays 0.
			/// </summary>
			public static byte[] BuildExtraChannelData(ImGearExtraChannelInfo[] attachments, bool included)
			{
				var totalCount = attachments == null ? 0 : attachments.Length;
				var result = new byte[(totalCount + (included ? 1 : 0)) * 14];
				// The leading record written for included channels is all zero except byte 11 =
				// 100 (opacity) and byte 12 = 1 (mode).
				if (included)
				{
					for (int i = 0; i < 14; i++)
						result[i] = 0;
					result[11] = 100;
					result [12] = 1;
				}
				for (int i = 0; i < totalCount; i++)
				{
					var index = included ? i + 1 : i;
					short color = 0;
					short opacity = 0;
					// Mode 0xFF and colour 0 are kept only for attachments that are neither colour
					// nor spot channels.
					var mode = (byte)0xFF;

					var attachment = attachments[i];
					if (attachment is ImGearColorChannelInfo)
					{
						// Colour-space codes are RGB 0, CMYK 2 and LAB 7. Any other space keeps 0.
						switch ((attachment as ImGearColorChannelInfo).ColorSpace.Value)
						{
							case ImGearColorSpaceIDs.RGB:
								color = 0;
								break;
							case ImGearColorSpaceIDs.CMYK:
								color = 2;
								break;
							case ImGearColorSpaceIDs.LAB:
								color = 7;
								break;
							default:
								break;
						}
						// Masked channels get mode 0 when the colour marks the masked area and 1
						// otherwise; unmasked colour channels get 2.
						if (attachment is ImGearMaskColorChannelInfo)
							mode = (byte)((attachment as ImGearMaskColorChannelInfo).Mode == ImGearMaskChannelModes.ColorIndicatesMaskedArea
								? 0 : 1);
						else
							mode = 2;
						var colorValue = (attachment as ImGearColorChannelInfo).GetColorValueCopy();
						if (color == 7)
						{
							// L is rescaled from 0..65535 to 0..10000, so 65535 becomes 10000 and
							// 32768 becomes 5000.
							colorValue[0] = (short)((ushort)colorValue[0] * 10000 / 65535);
							for (int j = 1; j <= 2; j++)
							{
								// For a and b the value is shifted down by 32767, clamped to 0
								// when not positive, and then scaled by 100/255. For example,
								// 33022 becomes 255 and then 100.
								colorValue[j] = (short)((ushort)colorValue[j] - 32767);
								if (colorValue[j] <= 0)
									colorValue[j] = 0;
								else
									colorValue[j] = (short)((ushort)colorValue[j] * 100 / 255);
							}
						}
						// Each component is written big-endian in two bytes starting at offset 2.
						// Four channels fill bytes 2–9.
						for (int j = 0; j < colorValue.ChannelCount; j++)
						{
							result[index * 14 + j * 2 + 2] = (byte)(colorValue[j] >> 8);
							result[index * 14 + j * 2 + 3] = (byte)colorValue[j];
						}
						opacity = (short)(attachment as ImGearColorChannelInfo).Opacity;
					}
					else if (attachment is ImGearSpotChannelInfo)
					{
						// For spot channels the vendor ID becomes the colour code, and the six low
						// bytes of ColorID are written big-endian into bytes 2–7.
						color = (short)(int)(attachment as ImGearSpotChannelInfo).VendorID;
						if (attachment is ImGearMaskSpotChannelInfo)
							mode = (byte)((attachment as ImGearMaskSpotChannelInfo).Mode == ImGearMaskChannelModes.ColorIndicatesMaskedArea
								? 0 : 1);
						else
							mode = 2;
						var colorID = (attachment as ImGearSpotChannelInfo).ColorID;
						for (byte j = 0; j < 6; j++)
							result[index * 14 + j + 2] = (byte)(colorID >> (8 * (5 - j)));
						opacity = (short)(attachment as ImGearSpotChannelInfo).Opacity;
					}
					else
					{
						// For other attachment types, bytes 2–8 are zeroed explicitly before the
						// shared trailer is written.
						for (int j = 0; j < 7; j++)
							result[index * 14 + j + 2] = 0;
					}
					
					// Every record ends the same way: colour code, opacity and mode are written at
					// fixed offsets no matter which branch ran.
					result[index * 14] = (byte)(color >> 8);
					result[index * 14 + 1] = (byte)color;
					result[index * 14 + 10] = (byte)(opacity >> 8);
					result[index * 14 + 11] = (byte)opacity;
					result[index * 14 + 12] = mode;
				}
				return result;
			}
			/// <summary>
			/// Used only in Strict mode. The width, photometric, compression, depth and sample
			/// checks form one else-if chain, so only the first failing one throws, and its third
			/// error argument (0–4) identifies it.
			/// </summary>
			void ValidateDimensions(ImGearDIB dib, TagWriter bitmapInfo)
			{
				var channelDepth = dib.B();
				var height = dib.b();
				// The accepted widths are exactly 1728, 2048 and 2432 pixels.
				if (dib.Width != 1728 && dib.Width != 2048 && dib.Width != 2432)
					ImGearException.ThrowError(ImGearErrorCodes.INVALID_IMAGE_DIMENSIONS,
						ResourceStrings.yj(), 0, 0);

				else if ((bitmapInfo.PhotoInterpretation != ImGearPhotoInterpretations.BLACKZERO) &&
						(short)bitmapInfo.PhotoInterpretation != 0)
					ImGearException.ThrowError(ImGearErrorCodes.INVALID_IMAGE_DIMENSIONS, ResourceStrings.yK(), 1, 0);

				else if ((bitmapInfo.Compression3 != ImGearTIFFCompression.GROUP_3))
					ImGearException.ThrowError(ImGearErrorCodes.INVALID_COMPRESSION,
						ResourceStrings.yk(), 2, 0);

				else if (dib.ChannelDepths[0] != 1)
					ImGearException.ThrowError(ImGearErrorCodes.INVALID_IMAGE_DIMENSIONS, ResourceStrings.yL(), 3, 0);
				else if (bitmapInfo.SamplesPerPixel != 1)
					ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.yl(), 4, 0);
				// This check stands outside the else-if chain above and is reached whenever none
				// of those checks has thrown.
				if (channelDepth != 204)
					if (height != 98 || height != 196)
						ImGearException.ThrowError(ImGearErrorCodes.INVALID_IMAGE_DIMENSIONS,
							ResourceStrings.yM(), 5, 0);

			}
			/// <summary>
			/// Replaces this object's metadata with a new, empty TIF tree tagged 20.
			/// </summary>
			public void GetExtraMetadata()
			{
				SetMetadata(new ImGearMetadataTree(ImGearMetadataFormats.TIF, 20));
			}

			/// <summary>
			/// Does nothing when the tag is absent, so it can be called without checking first.
			/// </summary>
			public void RemoveTag(ImGearTIFTagIDs tag)
			{
				var node = GetTagNode(tag);
				if (node == null)
					return;

				GetMetadata().Children.Remove(node);
			}

			/// <summary>
			/// Any existing node with the same tag is removed before the new leaf is added, so each
			/// tag appears at most once.
			/// </summary>
			void SetTag(ImGearTIFTagIDs tag, object value, ImGearNativeDataTypes nativeType)
			{
				var node = GetTagNode(tag);
				if (node != null)
					GetMetadata().Children.Remove(node);

				GetMetadata().Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TIF, (int)tag, value, nativeType, true));
			}

			/// <summary>
			/// Throws for any leaf whose NativeType is not an ImGearNativeDataTypes value before it
			/// forwards the leaf to SetTag.
			/// </summary>
			void AddLeaf(ImGearMetadataLeaf leaf)
			{
				if (!(leaf.NativeType is ImGearNativeDataTypes))
					ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE,
						ResourceStrings.ym() + leaf.NativeType.GetType().ToString() + ResourceStrings.m());
				SetTag((ImGearTIFTagIDs)leaf.Tag, leaf.Data, (ImGearNativeDataTypes)leaf.NativeType);
			}
			/// <summary>
			/// Creates TIF header with specified bitmap info.
			/// </summary>
			/// <param name="bitmapInfo">A ConversionContext instance providing bitmap parameters.</param>
			public void WriteImageTags(ConversionContext bitmapInfo)
			{
				SetTag(ImGearTIFTagIDs.IMAGE_WIDTH, ImageWidth, ImGearNativeDataTypes.UINT32);
				SetTag(ImGearTIFTagIDs.IMAGE_HEIGHT, ImageHeight, ImGearNativeDataTypes.UINT32);
				SetTag(ImGearTIFTagIDs.SAMPLES_PER_PIXEL, (short)SamplesPerPixel, ImGearNativeDataTypes.UINT16);

				var sbits = new short[BitsPerSample.Length];
				for (int i = 0; i < BitsPerSample.Length; i++)
					sbits[i] = (short)BitsPerSample[i];
				SetTag(ImGearTIFTagIDs.BITS_PER_SAMPLE, sbits, ImGearNativeDataTypes.UINT16);

				if (ExtraSamples != null)
					SetTag(ImGearTIFTagIDs.EXTRA_SAMPLES, ExtraSamples, ImGearNativeDataTypes.UINT16);

				SetTag(ImGearTIFTagIDs.PHOTO_INTERP, (short)PhotoInterpretation, ImGearNativeDataTypes.UINT16);

				SetTag(ImGearTIFTagIDs.FILL_ORDER, (short)FillOrder, ImGearNativeDataTypes.UINT16);

				// PLANAR_CONFIG is written only for multi-sample pixels; single-sample images
				// leave it out.
				if (SamplesPerPixel > 1)
					SetTag(ImGearTIFTagIDs.PLANAR_CONFIG, (short)PlanarConfig, ImGearNativeDataTypes.UINT16);

				SetTag(ImGearTIFTagIDs.COMPRESSION, (short)Compression3, ImGearNativeDataTypes.UINT16);

				// Strip and tile layouts share the StripOffsets and StripByteCounts arrays and
				// differ only in the tag IDs used.
				if (!IsTiled)
				{
					SetTag(ImGearTIFTagIDs.STRIP_OFFSETS, StripOffsets, ImGearNativeDataTypes.UINT32);

					SetTag(ImGearTIFTagIDs.STRIP_BYTE_COUNT, StripByteCounts, ImGearNativeDataTypes.UINT32);

					// A value up to 65535 is written as UINT16. The short cast keeps its 16-bit
					// pattern, so 40000 is stored as -25536 but read back as 40000. Larger values
					// use UINT32.
					if (this.RowsPerStrip <= 65535)
						SetTag(ImGearTIFTagIDs.ROWS_PER_STRIP, (short)this.RowsPerStrip, ImGearNativeDataTypes.UINT16);
					else
						SetTag(ImGearTIFTagIDs.ROWS_PER_STRIP, this.RowsPerStrip, ImGearNativeDataTypes.UINT32);
				}
				else
				{
					SetTag(ImGearTIFTagIDs.TILE_OFFSETS, StripOffsets, ImGearNativeDataTypes.UINT32);
					SetTag(ImGearTIFTagIDs.TILE_BYTE_COUNT, StripByteCounts, ImGearNativeDataTypes.UINT32);
					if (this.TileWidth <= 65535)
						SetTag(ImGearTIFTagIDs.TILE_WIDTH, (short)this.TileWidth, ImGearNativeDataTypes.UINT16);
					else
						SetTag(ImGearTIFTagIDs.TILE_WIDTH, this.TileWidth, ImGearNativeDataTypes.UINT32);

					if (this.TileHeight <= 65535)
						SetTag(ImGearTIFTagIDs.TILE_HEIGHT, (short)this.TileHeight, ImGearNativeDataTypes.UINT16);
					else
						SetTag(ImGearTIFTagIDs.TILE_HEIGHT, this.TileHeight, ImGearNativeDataTypes.UINT32);
				}

				SetTag(ImGearTIFTagIDs.ORIENTATION, (short)Orientation, ImGearNativeDataTypes.UINT16);

				ImGearTIFFResolutionUnit unit = TiffFormat.ToTiffResolutionUnit(Resolution.Units);
				ImGearRationalInt xResolution = new ImGearRationalInt(Resolution.XNumerator, Resolution.XDenominator);
				ImGearRationalInt yResolution = new ImGearRationalInt(Resolution.YNumerator, Resolution.YDenominator);
				SetTag(ImGearTIFTagIDs.RES_UNIT, (short)unit, ImGearNativeDataTypes.UINT16);
				SetTag(ImGearTIFTagIDs.X_RES, xResolution, ImGearNativeDataTypes.RATIONAL_UINT32);
				SetTag(ImGearTIFTagIDs.Y_RES, yResolution, ImGearNativeDataTypes.RATIONAL_UINT32);

				// A PREDICTOR tag left over from the source metadata is dropped for anything but
				// LZW, and the LZW branch below writes it again.
				if (Compression3 != ImGearTIFFCompression.LZW)
				{
					var predictor = GetTagNode(ImGearTIFTagIDs.PREDICTOR);
					if (predictor != null)
						GetMetadata().Children.Remove(predictor);
				}

				if (Compression3 == ImGearTIFFCompression.GROUP_3)
				{
					// T4 options add 1 for the 2-D groups and 4 when UseEolPadding is set. For
					// example, strict Group 3 from a CCITT_G32D source gives 1 + 4 = 5.
					var t4Option = 0;
					if (CompressionGroup == TileMode.Tile128 || CompressionGroup == TileMode.Tile256)
						t4Option = 1;
					if (UseEolPadding)
						t4Option += 4;

					SetTag(ImGearTIFTagIDs.T4_OPTIONS, t4Option, ImGearNativeDataTypes.UINT32);
				}
				else if (Compression3 == ImGearTIFFCompression.JPEG)
				{
					// One table entry is created per sample, each set to 0.
					int[] tables = new int[SamplesPerPixel];
					ArrayCodec.FillInts(tables, 0);

					short[] subSamples = new short[] { 2, 1 };
					ArrayCodec.FillShorts(subSamples, (short)0);

					SetTag(ImGearTIFTagIDs.JPEG_PROC, 1, ImGearNativeDataTypes.INT16);
					SetTag(ImGearTIFTagIDs.JPEG_Q_TABLES, tables, ImGearNativeDataTypes.UINT32);
					SetTag(ImGearTIFTagIDs.JPEG_DC_TABLES, tables, ImGearNativeDataTypes.UINT32);
					SetTag(ImGearTIFTagIDs.JPEG_AC_TABLES, tables, ImGearNativeDataTypes.UINT32);
					SetTag(ImGearTIFTagIDs.YCBCR_SUBSAMPLING, subSamples, ImGearNativeDataTypes.INT16);
					SetTag(ImGearTIFTagIDs.JPEG_INTERCHANGE, 0, ImGearNativeDataTypes.UINT32);
					SetTag(ImGearTIFTagIDs.JPEG_INTERCHANGE_LEN, 0, ImGearNativeDataTypes.UINT32);
				}
				else if (Compression3 == ImGearTIFFCompression.JPEG_2)
				{
					// For JPEG_2, old-style JPEG tags that may have come from the source metadata
					// are removed so they are not written alongside the new scheme.
					RemoveTag(ImGearTIFTagIDs.JPEG_PROC);
					RemoveTag(ImGearTIFTagIDs.JPEG_Q_TABLES);
					RemoveTag(ImGearTIFTagIDs.JPEG_DC_TABLES);
					RemoveTag(ImGearTIFTagIDs.JPEG_AC_TABLES);
					RemoveTag(ImGearTIFTagIDs.YCBCR_SUBSAMPLING);
					RemoveTag(ImGearTIFTagIDs.JPEG_INTERCHANGE);
					RemoveTag(ImGearTIFTagIDs.JPEG_INTERCHANGE_LEN);
				}
				else if (Compression3 == ImGearTIFFCompression.LZW)
				{
					SetTag(ImGearTIFTagIDs.PREDICTOR, (ushort)PredictorMode, ImGearNativeDataTypes.UINT16);
				}

				// White point and primary chromaticities are removed in every case.
				RemoveTag(ImGearTIFTagIDs.WHITE_POINT);
				RemoveTag(ImGearTIFTagIDs.PRIMARY_CHROMA);
			}

			public void WritePaletteTags(ImGearRasterPage page, ConversionContext bitmapInfo)
			{
				if (this.PhotoInterpretation == ImGearPhotoInterpretations.PALETTE)
				{
					ImGearRGBQuad[] pal = bitmapInfo.Profile.Palette;
					var size = pal.Length;
					// The colour map holds all reds, then all greens, then all blues, each 3 ×
					// palette-size entries in total.
					short[] colorMap = new short[3 * size];
					for (int i = 0; i < size; i++)
					{
						// Each 8-bit value moves into the high byte of a 16-bit entry, so 0xFF
						// becomes 0xFF00.
						colorMap[i] = (short)((ushort)pal[i].Red << 8);
						colorMap[i + size] = (short)((ushort)pal[i].Green << 8);
						colorMap[i + 2 * size] = (short)((ushort)pal[i].Blue << 8);
					}

					SetTag(ImGearTIFTagIDs.COLOR_MAP, colorMap, ImGearNativeDataTypes.UINT16);
				}

				// Any existing ICC profile tag is removed first, so the output carries a profile
				// only when the conversion context has one.
				RemoveTag(ImGearTIFTagIDs.ICC_PROFILE);
				//DIB ICC
				if (bitmapInfo.Profile.ColorProfile != null)
				{
					SetTag(ImGearTIFTagIDs.ICC_PROFILE, bitmapInfo.Profile.ColorProfile.ProfileData, ImGearNativeDataTypes.RAW_DATA);
				}
			}

			public void WritePageTags(ImGearRasterPage page, int pageNumber, int tiffPageCount, FormatOptions tifHeaderInfo)
			{
				uint subFileType = 0;

				// Value 2 is set whenever more than one page is written.
				if ((tiffPageCount) > 1)
					subFileType |= 2u;

				SetTag(ImGearTIFTagIDs.NEW_SUBFILE_TYPE, (int)subFileType, ImGearNativeDataTypes.UINT32);

				// PAGE_NUMBER is written only when EnableTiling is set, as the pair (pageNumber,
				// tiffPageCount).
				if (tifHeaderInfo.EnableTiling)
				{
					short[] pageNumbers = new short[2];
					pageNumbers[0] = (short)pageNumber;
					pageNumbers[1] = (short)tiffPageCount;

					SetTag(ImGearTIFTagIDs.PAGE_NUMBER, pageNumbers, ImGearNativeDataTypes.UINT16);
				}

				string software = ResourceStrings.yN();

				SetTag(ImGearTIFTagIDs.SOFTWARE, software, ImGearNativeDataTypes.STRING);

				// The local current time is formatted with the invariant culture, so the date text
				// does not depend on the machine's locale.
				string date = DateTime.Now.ToString(ResourceStrings.yn(),
					CultureInfo.InvariantCulture);

				SetTag(ImGearTIFTagIDs.DATE_TIME, date, ImGearNativeDataTypes.STRING);

				if (!tifHeaderInfo.Strict)
				{
					string copyright;
					object[] attributes = Assembly.GetCallingAssembly().
						GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
					if (attributes.Length != 0)
						copyright = ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
					else
						copyright = DefaultCopyright;

					SetTag(ImGearTIFTagIDs.ARTIST, copyright, ImGearNativeDataTypes.STRING);
				}
			}

			/// <summary>
			/// A null tree leaves the metadata unchanged. Otherwise a Photoshop resources block is
			/// rebuilt from the source tree and this object's fields, serialised, and added as a
			/// single PHOTOSHOP_RESOURCES leaf.
			/// </summary>
			public void SetExtraMetadata(ImGearMetadataTree metaTree)
			{
				ImGearMetadataLeaf resolutionLeaf = null;

				if (metaTree == null)
					return;

				ImGearMetadataTree newPhotoShopResourcesTree = null;
				// The resources block is looked up directly under the TIF tag first, then under a
				// JPEG APP13 node. If neither is found, an empty tree is created.
				ImGearMetadataTree photoShopResourcesTree =
					metaTree.Children.LookUp(ImGearTIFTagIDs.PHOTOSHOP_RESOURCES)
						as ImGearMetadataTree;
				if (photoShopResourcesTree == null)
				{
					ImGearMetadataTree exifTree =
						metaTree.Children.LookUp(ImGearJPEGTagIDs.APP13) as ImGearMetadataTree;
					if (exifTree != null)
						photoShopResourcesTree =
							exifTree.Children.LookUp(ImGearJPEGTagIDs.PHOTOSHOP_RESOURCES) as ImGearMetadataTree;
				}
				if (photoShopResourcesTree == null)
				{
					newPhotoShopResourcesTree = new ImGearMetadataTree(ImGearMetadataFormats.TIF, (int)ImGearTIFTagIDs.PHOTOSHOP_RESOURCES);
				}
				else
				{
					newPhotoShopResourcesTree = (ImGearMetadataTree)photoShopResourcesTree.Clone();
				}

				// An existing display-info entry is taken out so that the newly built one below is
				// the only one.
				ImGearMetadataTree displayInfoTree = (ImGearMetadataTree)
					newPhotoShopResourcesTree.Children.LookUp(ImGearPHOTOSHOPTagIDs.DisplayInfo);
				if (displayInfoTree != null)
				{
					newPhotoShopResourcesTree.Children.Remove(displayInfoTree);
					displayInfoTree.SetParent(photoShopResourcesTree);
				}

				// attachments
				displayInfoTree = new ImGearMetadataTree(ImGearMetadataFormats.PhotoshopResources, 1007,
					ResourceStrings.lj());
				// Each resource is added as a length leaf followed by a raw-data leaf carrying the
				// bytes from BuildExtraChannelData.
				displayInfoTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PhotoshopResources,
					1007,
						this.DisplayInfoData.Length, ImGearNativeDataTypes.UINT16, false,
					ResourceStrings.BM()));
				displayInfoTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PhotoshopResources, 4,
						this.DisplayInfoData, ImGearNativeDataTypes.RAW_DATA, false));
				newPhotoShopResourcesTree.Children.Add(displayInfoTree);

				displayInfoTree = (ImGearMetadataTree)
					newPhotoShopResourcesTree.Children.LookUp(1006);
				if (displayInfoTree != null)
				{
					newPhotoShopResourcesTree.Children.Remove(displayInfoTree);
					displayInfoTree.SetParent(photoShopResourcesTree);
				}

				displayInfoTree = new ImGearMetadataTree(ImGearMetadataFormats.PhotoshopResources, 1006,
					ResourceStrings.BP());
				// AlphaChannelNames comes from Configure and is never null there, so the Length
				// read that follows has a value to work with.
				byte[] alphaChannelNames = EncodeExtraChannelNames(this.AlphaChannelNames);
				displayInfoTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PhotoshopResources,
					1006, alphaChannelNames.Length, ImGearNativeDataTypes.UINT16, false,
					ResourceStrings.BM()));
				displayInfoTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PhotoshopResources, 4,
						alphaChannelNames, ImGearNativeDataTypes.RAW_DATA, false));
				newPhotoShopResourcesTree.Children.Add(displayInfoTree);

				// IPTC data is found under IPTC_NAA for TIF sources or under FORMAT then IPTC_NAA
				// for JPEG sources. Other formats skip it.
				ImGearMetadataTree iptcTree = metaTree.Format == ImGearMetadataFormats.TIF ?
					metaTree.Children.a(ImGearTIFTagIDs.IPTC_NAA) :
					metaTree.Format == ImGearMetadataFormats.JPEG ?
					metaTree.Children.a(new Enum[] { ImGearTIFTagIDs.FORMAT, ImGearTIFTagIDs.IPTC_NAA }) : null;

				if (iptcTree != null)
				{
					// Any existing 1028 entry is replaced by a copy of the IPTC tree, re-tagged as
					// 1028 in the Photoshop resources format.
					newPhotoShopResourcesTree.Children.Remove(1028);
					ImGearMetadataTree iptcResourceTree = new ImGearMetadataTree(ImGearMetadataFormats.PhotoshopResources,
						1028);
					newPhotoShopResourcesTree.Children.AddOrdered(iptcResourceTree);
					var iptcTreeCopy = (iptcTree.Clone() as ImGearMetadataTree);
					iptcTreeCopy.Format = ImGearMetadataFormats.PhotoshopResources;
					iptcTreeCopy.Tag = 1028;
					iptcResourceTree.Children.Add(iptcTreeCopy);
				}
				// The resolution from Configure is written into the block before it is serialised.
				PhotoshopResourceCodec.UpdateResolutionInfo(newPhotoShopResourcesTree, this.Resolution);

				var tiffResource = PhotoshopResourceCodec.SerializeResourceTree(newPhotoShopResourcesTree);
				// An empty serialisation adds nothing, and the leaf is added only if IsValidLeaf
				// accepts it.
				if (tiffResource.Length != 0)
				{
					resolutionLeaf = new ImGearMetadataLeaf(ImGearMetadataFormats.TIF, (int)ImGearTIFTagIDs.PHOTOSHOP_RESOURCES,
						tiffResource, ImGearNativeDataTypes.UINT8, false);
					if (IsValidLeaf(resolutionLeaf))
						AddLeaf(resolutionLeaf);
				}

			}
		}
	}
}
