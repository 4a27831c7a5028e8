/*
 * Plugs JPEG into the raster codec framework: it detects the format by its first two bytes, reads
 * a frame header through JpegFrameReader, builds a page from the header's component info,
 * resolution segments and ICC profile, then rewinds the stream to decode pixels into that page.
 * Saving and writer creation copy a JpegOptions, itself filled from the named control parameters
 * registered at construction, into encoder options. Only one page is reported, and EXIF or JFIF
 * thumbnails are read and written through the helper type that produced them. ICC profiles split
 * across several metadata chunks are put in chunk-number order and joined.
 */
using System;
using Accessors;
using Annotations.Model;
using App.ByteConversion;
using App.Core;
using ColorTransforms;
using Palettes;
using Resources;

namespace PngCodec {
	internal partial class JpegFormat : RasterCodecBase {
		/// <summary>
		/// Builds the writer from the codec options; options must be a JpegOptions, or the cast
		/// throws. Like SavePage, this path forwards QuadColorSpace.
		/// </summary>
		public override ConversionContext CreateWriter(ImageGear.Core.ImGearRasterPage page, LoadParameters options, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSaveOptions saveOptions, bool flag) {
			JpegOptions jpegOptions = (JpegOptions)(object)options;
			JpegCodec.JpegEncodeOptions encodeOptions = new JpegCodec.JpegEncodeOptions();
			encodeOptions.Quality = jpegOptions.Quality;
			encodeOptions.DecimationType = jpegOptions.DecimationType;
			encodeOptions.OptimizeHuffman = jpegOptions.OptimizeHuffman;
			encodeOptions.UseProgressive = jpegOptions.UseProgressive;
			encodeOptions.RestartInterval = jpegOptions.RestartInterval;
			encodeOptions.Smoothing = jpegOptions.Smoothing;
			encodeOptions.ColorTransform = jpegOptions.ColorTransform;
			encodeOptions.UseQuantTables = jpegOptions.UseQuantTables;
			encodeOptions.WriteJfif = jpegOptions.WriteJfif;
			encodeOptions.QuadColorSpace = jpegOptions.QuadColorSpace;
			return JpegCodec.CreateWriter(page, encodeOptions, flag, saveOptions);
		}

		/// <summary>
		/// Sets the format identity first, then registers the default control parameters that
		/// CreateLoadState later reads back by name.
		/// </summary>
		public JpegFormat() {
			InitializeFormat();
			InitializeParameters();
		}
		
		private void InitializeFormat() {
			formatId = ImageGear.Formats.ImGearFormats.JPG;
			formatName = ResourceStrings.JpegFormatName();
			fullFormatName = ResourceStrings.JpegFullFormatName();
			defaultExtension = ResourceStrings.JpegExtension();
			mimeType = ResourceStrings.JpegMimeType();
		}
		
		private void InitializeParameters() {
			// Defaults: quality 70, decimation Decim_2x2_1x1_1x1, progressive on, restart interval
			// 0, smoothing 1, color transform and JFIF on, Huffman optimization and quant tables
			// off, quad color space Auto. Each boxed value's type must match the cast in
			// CreateLoadState, e.g. quality must stay an int, or the unboxing there throws.
			parameters.Add(new ImageGear.Formats.ImGearControlParameter(ResourceStrings.QualityParameter(), 70));
			parameters.Add(new ImageGear.Formats.ImGearControlParameter(ResourceStrings.DecimationTypeParameter(), (object)ImageGear.Formats.JPG.ImGearDecimationTypes.Decim_2x2_1x1_1x1));
			parameters.Add(new ImageGear.Formats.ImGearControlParameter(ResourceStrings.OptimizeHuffmanParameter(), (object)false));
			parameters.Add(new ImageGear.Formats.ImGearControlParameter(ResourceStrings.ProgressiveParameter(), (object)true));
			parameters.Add(new ImageGear.Formats.ImGearControlParameter(ResourceStrings.RestartIntervalParameter(), 0));
			parameters.Add(new ImageGear.Formats.ImGearControlParameter(ResourceStrings.SmoothingParameter(), 1));
			parameters.Add(new ImageGear.Formats.ImGearControlParameter(ResourceStrings.ColorTransformParameter(), (object)true));
			parameters.Add(new ImageGear.Formats.ImGearControlParameter(ResourceStrings.QuantTablesParameter(), (object)false));
			parameters.Add(new ImageGear.Formats.ImGearControlParameter(ResourceStrings.WriteJfifParameter(), (object)true));
			parameters.Add(new ImageGear.Formats.ImGearControlParameter(ResourceStrings.QuadColorSpaceParameter(), (object)ImageGear.Formats.JPG.ImGearQuadComponentColorSpace.Auto));
		}
		
		public override void CopyPageMetadata(BinaryStream source, BinaryStream destination, ImageGear.Core.ImGearMetadataHead metadata, int pageIndex) {
			// Only page 0 exists, matching GetPageCount; the metadata and its child must both be
			// JPEG format, the child must be a tree with tag 46, or WRONG_METADATA_FORMAT is
			// thrown.
			if (pageIndex > 0) {
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.PAGE_NOT_PRESENT);
			}
			if (metadata.Format != ImageGear.Formats.ImGearMetadataFormats.JPG) {
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.NotJpegMetadata());
			}
			if (metadata.Child == null || !(metadata.Child is ImageGear.Core.ImGearMetadataTree)) {
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.MetadataNotTree());
			}
			if (metadata.Child.Format != ImageGear.Formats.ImGearMetadataFormats.JPG || metadata.Child.Tag != 46) {
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.NotJpegMetadata());
			}
			// Both stream positions are saved so that, after JpegCodec.CopyMetadata moves them,
			// each stream is put back where the caller left it.
			long position = source.Position();
			long position2 = destination.Position();
			source.Position(position);
			JpegCodec.CopyMetadata(source, destination, metadata);
			source.Position(position);
			destination.Position(position2);
		}
		
		public override ImageGear.Core.ImGearRasterPage CreatePage(ImageDataBase imageData) {
			// imageData must be the JpegFrameReader produced by ReadHeader; the cast throws
			// otherwise.
			JpegFrameReader reader = (JpegFrameReader)(object)imageData;
			JpegCodec.JpegFrame frame = reader.Header;
			ImageGear.Core.ImGearRasterPage imGearRasterPage = null;
			ImageGear.Core.ImGearColorSpace imGearColorSpace;
			int[] array = null;
			JpegCodec.JpegComponentInfo componentInfo = frame.ComponentInfo;
			if (componentInfo == null) {
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.MissingComponentInfo());
			}
			// Initialize must run before the color space, channel count, bit depth and size are
			// read. Every channel gets the same depth, e.g. 3 channels of 8 bits give {8, 8, 8}.
			componentInfo.Initialize(frame);
			imGearColorSpace = componentInfo.GetColorSpace();
			array = new int[(int)componentInfo.ChannelCount];
			for (int i = 0; i < componentInfo.ChannelCount; i++) {
				array[i] = componentInfo.BitsPerChannel;
			}
			imGearRasterPage = new ImageGear.Core.ImGearRasterPage((int)componentInfo.Width, (int)componentInfo.Height, imGearColorSpace, array, false);
			if (reader.GetMetadata() != null) {
				imGearRasterPage.Metadata.Child = reader.GetMetadata();
			}
			// Resolution starts as 0/1 by 0/1 with NO_ABS; an EXIF segment, when present, replaces
			// it outright.
			imGearRasterPage.DIB.ImageResolution = new ImageGear.Core.ImGearResolution(0, 1, 0, 1, ImageGear.Core.ImGearResolutionUnits.NO_ABS);
			if (frame.ExifSegment != null) {
				imGearRasterPage.DIB.ImageResolution = TiffFormat.BuildResolution(frame.ExifSegment.TiffWriter.ExifTree, ImageGear.Core.ImGearResolutionUnits.NO_ABS);
			}
			// JFIF density is used only while the resolution is still empty (both numerators 0 and
			// units value 0), so an EXIF value wins. JFIF units 1 map to 2, units 2 to 3, anything
			// else to 0; e.g. units 1 with density 300x300 gives 300/1 by 300/1 in units 2. A zero
			// or negative density on either axis resets to the empty default.
			if (imGearRasterPage.DIB.ImageResolution.XNumerator == 0 && imGearRasterPage.DIB.ImageResolution.YNumerator == 0 && (int)imGearRasterPage.DIB.ImageResolution.Units == 0 && frame.JfifSegment != null) {
				ImageGear.Core.ImGearResolutionUnits imGearResolutionUnits = (ImageGear.Core.ImGearResolutionUnits)((frame.JfifSegment.DensityUnits != 1) ? ((frame.JfifSegment.DensityUnits == 2) ? 3 : 0) : 2);
				if (frame.JfifSegment.XDensity <= 0 || frame.JfifSegment.YDensity <= 0) {
					imGearRasterPage.DIB.ImageResolution = new ImageGear.Core.ImGearResolution(0, 1, 0, 1, ImageGear.Core.ImGearResolutionUnits.NO_ABS);
				} else {
					imGearRasterPage.DIB.ImageResolution = new ImageGear.Core.ImGearResolution((int)frame.JfifSegment.XDensity, 1, (int)frame.JfifSegment.YDensity, 1, imGearResolutionUnits);
				}
			}
			// A profile that fails to parse only raises a CANT_READ_PROFILE warning, so the page
			// still loads without a color profile.
			byte[] data = (reader.GetMetadata() != null) ? ReadIccProfile(reader.GetMetadata()) : null;
			if (data != null) {
				try {
					imGearRasterPage.ColorProfile = new ImageGear.Core.ImGearColorProfile(data);
				} catch (Exception e) {
					ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.CANT_READ_PROFILE, e.Message);
				}
			}
			return imGearRasterPage;
		}

		/// <summary>
		/// Returns the child index of the unconsumed entry with the smallest Sequence and marks
		/// that entry consumed by setting its Index to -1; returns -1 once all are consumed.
		/// Because the test is &gt;=, a tie picks the later entry. Example: sequences {2, 1} at
		/// indices {5, 7} give 7 on the first call and 5 on the second.
		/// </summary>
		private int TakeNextChunk(ref JpegChunkEntry[] chunks) {
			int result = -1;
			int num = int.MaxValue;
			int found = -1;
			for (int i = 0; i < chunks.Length; i++) {
				if (chunks[i].Index > -1 && num >= chunks[i].Sequence) {
					num = chunks[i].Sequence;
					result = chunks[i].Index;
					found = i;
				}
			}
			if (found > -1) {
				chunks[found].Index = -1;
			}
			return result;
		}
		
		/// <summary>
		/// Looks only at the first two chunks in sequence order, comparing the data of their leaf
		/// 393 over at most 20 bytes. They count as duplicates when both hold at least 20 bytes, or
		/// have equal lengths, and those leading bytes match. Example: lengths 10 and 12 give count
		/// 10, neither 20 nor equal lengths, so false without comparing; a single chunk also gives
		/// false.
		/// </summary>
		private bool HasDuplicateChunks(ImageGear.Core.ImGearMetadataTree tree, int[] order) {
			int num = 20;
			bool result = false;
			if (order.Length > 1) {
				byte[] array = (byte[])((ImageGear.Core.ImGearMetadataTree)tree.Children[order[0]]).Children.LookUpLeaf(393).Data;
				byte[] array2 = (byte[])((ImageGear.Core.ImGearMetadataTree)tree.Children[order[1]]).Children.LookUpLeaf(393).Data;
				int count = Math.Min(num, Math.Min(array.Length, array2.Length));
				result = count == num || array.Length == array2.Length;
				for (int i = 0; result && i < count; i++) {
					if (array[i] != array2[i]) {
						result = false;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Gathers every child tree tagged 65506 (the JPEG APP2 marker, which carries ICC profile
		/// chunks), records its chunk number and child index, orders them through repeated
		/// TakeNextChunk calls, then appends each one's leaf 393 data. Returns null when no such
		/// chunk exists, or when HasDuplicateChunks reports a repeat, which raises a warning
		/// instead.
		/// </summary>
		private byte[] ReadIccProfile(ImageGear.Core.ImGearMetadataTree tree) {
			JpegChunkEntry[] array = null;
			byte[] array2 = null;
			foreach (ImageGear.Core.ImGearMetadataNode Child in tree.Children) {
				if (Child is ImageGear.Core.ImGearMetadataTree && Child.Tag == 65506) {
					// Data is unboxed straight to byte, so it must be a boxed byte or the cast
					// throws.
					byte sequence = (byte)((ImageGear.Core.ImGearMetadataTree)Child).Children.LookUpLeafByTag(ImageGear.Formats.ImGearJPEGTagIDs.CHUNKNUMBER).Data;
					AddChunk(ref array, sequence, tree.Children.IndexOf(Child));
				}
			}
			if (array != null) {
				int[] array3 = new int[array.Length];
				for (int i = 0; i < array3.Length; i++) {
					// Each call removes the lowest remaining sequence, so array3 lists child
					// indices in ascending chunk-number order.
					array3[i] = TakeNextChunk(ref array);
				}
				if (!HasDuplicateChunks(tree, array3)) {
					for (int j = 0; j < array3.Length; j++) {
						byte[] array4 = (byte[])((ImageGear.Core.ImGearMetadataTree)tree.Children[array3[j]]).Children.LookUpLeaf(393).Data;
						int num = array4.Length;
						if (array2 != null) {
							// The buffer grows by each chunk's length and the new bytes land at
							// its end; e.g. chunks of 100 and 40 bytes give 140 bytes, the second
							// starting at offset 100.
							array2 = (byte[])ArrayCodec.ResizeArray(array2, array2.Length + num);
						} else {
							array2 = new byte[num];
						}
						Array.Copy(array4, 0, array2, array2.Length - num, num);
					}
				} else {
					ImageGear.Core.ImGearWarning.Raise(ImageGear.Core.ImGearErrorCodes.CANT_READ_PROFILE, ResourceStrings.DuplicateProfileChunks());
				}
			}
			return array2;
		}

		/// <summary>
		/// Grows the array by one entry per call after copying the existing entries; a null array
		/// becomes a one-entry array. Entries keep discovery order, not sequence order, which is
		/// why TakeNextChunk sorts them later.
		/// </summary>
		private void AddChunk(ref JpegChunkEntry[] chunks, byte sequence, int index) {
			if (chunks == null) {
				chunks = new JpegChunkEntry[1];
				chunks[0].Sequence = sequence;
				chunks[0].Index = index;
			} else {
				JpegChunkEntry[] array = new JpegChunkEntry[chunks.Length + 1];
				for (int i = 0; i < chunks.Length; i++) {
					array[i].Index = chunks[i].Index;
					array[i].Sequence = chunks[i].Sequence;
				}
				chunks = (JpegChunkEntry[])array.Clone();
				chunks[chunks.Length - 1].Sequence = sequence;
				chunks[chunks.Length - 1].Index = index;
			}
		}
		
		/// <summary>
		/// Needs two bytes, sets the stream to the byte order named DrawAlt, and accepts only a
		/// first 16-bit value of 0xFFD8, the JPEG start-of-image marker.
		/// </summary>
		public override bool IsFormat(BinaryStream stream) {
			if (!stream.HasAtLeast(2L)) {
				return false;
			}
			stream.ByteOrder(DrawMode.DrawAlt);
			if ((ushort)stream.ReadInt16() == 65496) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// pageIndex and headerOnly are not used; the reader always parses the frame header from
		/// the current stream position.
		/// </summary>
		public override ImageDataBase ReadHeader(BinaryStream stream, int pageIndex, bool headerOnly, LoadParameters options) {
			JpegFrameReader reader = new JpegFrameReader();
			reader.ReadHeader(stream, (JpegOptions)(object)options);
			return reader;
		}
		
		/// <summary>
		/// Same as ReadHeader but with a freshly constructed JpegOptions, so the values registered
		/// in parameters play no part.
		/// </summary>
		public ImageDataBase CreateFrameReaderWithDefaults(BinaryStream stream, int pageIndex) {
			JpegFrameReader reader = new JpegFrameReader();
			LoadParameters options = new JpegOptions();
			reader.ReadHeader(stream, (JpegOptions)(object)options);
			return reader;
		}
		
		/// <summary>
		/// Each lookup uses the same resource name as InitializeParameters and each cast must match
		/// the boxed type stored there; e.g. Quality reads back the int 70 unless that parameter
		/// was changed.
		/// </summary>
		public override LoadParameters CreateLoadState() {
			JpegOptions options = new JpegOptions();
			options.Quality = (int)parameters.GetByName(ResourceStrings.QualityParameter()).Value;
			options.DecimationType = (ImageGear.Formats.JPG.ImGearDecimationTypes)parameters.GetByName(ResourceStrings.DecimationTypeParameter()).Value;
			options.OptimizeHuffman = (bool)parameters.GetByName(ResourceStrings.OptimizeHuffmanParameter()).Value;
			options.UseProgressive = (bool)parameters.GetByName(ResourceStrings.ProgressiveParameter()).Value;
			options.RestartInterval = (int)parameters.GetByName(ResourceStrings.RestartIntervalParameter()).Value;
			options.Smoothing = (int)parameters.GetByName(ResourceStrings.SmoothingParameter()).Value;
			options.ColorTransform = (bool)parameters.GetByName(ResourceStrings.ColorTransformParameter()).Value;
			options.UseQuantTables = (bool)parameters.GetByName(ResourceStrings.QuantTablesParameter()).Value;
			options.WriteJfif = (bool)parameters.GetByName(ResourceStrings.WriteJfifParameter()).Value;
			options.QuadColorSpace = (ImageGear.Formats.JPG.ImGearQuadComponentColorSpace)parameters.GetByName(ResourceStrings.QuadColorSpaceParameter()).Value;
			return options;
		}
		
		public override int GetPageCount(BinaryStream stream, LoadParameters options) {
			return 1;
		}
		
		public override void SavePage(ImageGear.Core.ImGearRasterPage page, BinaryStream stream, int pageIndex, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSavingModes savingMode, ImageGear.Formats.ImGearSaveOptions saveOptions, LoadParameters options) {
			JpegOptions jpegOptions = (JpegOptions)(object)options;
			JpegCodec.JpegEncodeOptions encodeOptions = new JpegCodec.JpegEncodeOptions();
			encodeOptions.Quality = jpegOptions.Quality;
			encodeOptions.DecimationType = jpegOptions.DecimationType;
			encodeOptions.OptimizeHuffman = jpegOptions.OptimizeHuffman;
			encodeOptions.UseProgressive = jpegOptions.UseProgressive;
			encodeOptions.RestartInterval = jpegOptions.RestartInterval;
			encodeOptions.Smoothing = jpegOptions.Smoothing;
			encodeOptions.ColorTransform = jpegOptions.ColorTransform;
			encodeOptions.UseQuantTables = jpegOptions.UseQuantTables;
			encodeOptions.WriteJfif = jpegOptions.WriteJfif;
			encodeOptions.QuadColorSpace = jpegOptions.QuadColorSpace;
			JpegCodec.SavePage(page, stream, saveOptions, encodeOptions);
		}
		
		/// <summary>
		/// With LoadImage set, the page is sized from the header, given its palette and allocated
		/// before ApplyHeader decodes into its DIB. Metadata is copied from the header again only
		/// when LoadMetadata is also set. Without LoadImage, only the header-based page from
		/// CreatePage is returned.
		/// </summary>
		public override ImageGear.Core.ImGearPage LoadPage(BinaryStream stream, int pageIndex, PageMode mode, LoadParameters options) {
			if ((mode & PageMode.LoadImage) != 0) {
				ImageDataBase header = this.ReadHeader(stream, pageIndex, false, options);
				ImageGear.Core.ImGearRasterPage imGearRasterPage = this.CreatePage(header);
				imGearRasterPage.DIB.Palette = header.GetPalette();
				imGearRasterPage.DIB.AllocateImage();
				this.ApplyHeader(imGearRasterPage, stream, header);
				if ((mode & PageMode.LoadMetadata) != 0 && imGearRasterPage.Metadata != null) {
					imGearRasterPage.Metadata.Child = header.GetMetadata();
				}
				return imGearRasterPage;
			}
			ImageDataBase header2 = this.ReadHeader(stream, pageIndex, true, options);
			ImageGear.Core.ImGearRasterPage result = this.CreatePage(header2);
			return result;
		}

		public override void ApplyHeader(ImageGear.Core.ImGearRasterPage page, BinaryStream stream, ImageDataBase imageData) {
			JpegFrameReader reader = (JpegFrameReader)(object)imageData;
			AlignedDib dib = (AlignedDib)(object)page.DIB;
			// Decoding restarts at StartOffset, the position recorded before the header was
			// parsed, wherever the stream is now.
			stream.Seek(reader.StartOffset, Compression.Begin);
			JpegCodec.ReadImage(dib, stream, reader.Header);
			reader.SetMetadata(reader.Header.Metadata);
		}
		
		/// <summary>
		/// An EXIF thumbnail is preferred; if the EXIF writer yields none, a JFIF thumbnail with
		/// nonzero width is used; otherwise null is returned. A missing header, or an EXIF segment
		/// without a TiffWriter, throws INTERNAL_FAILURE.
		/// </summary>
		public override SharedImageData ReadThumbnailHeader(BinaryStream stream, int pageIndex, bool headerOnly, LoadParameters options) {
			SharedImageData thumbnail = null;
			JpegFrameReader reader = new JpegFrameReader();
			reader.ReadHeader(stream, (JpegOptions)(object)options);
			if (reader.Header == null) {
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INTERNAL_FAILURE);
			}
			JpegCodec.JpegFrame frame = reader.Header;
			if (frame.ExifSegment != null) {
				if (frame.ExifSegment.TiffWriter == null) {
					ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INTERNAL_FAILURE);
				}
				thumbnail = frame.ExifSegment.TiffWriter.CreateThumbnailWriter(stream);
				if (thumbnail != null) {
					return thumbnail;
				}
			}
			if (frame.JfifSegment != null && frame.JfifSegment.ThumbnailWidth != 0) {
				JpegCodec.JpegSourceContainer.JpegBlockSource blockSource = new JpegCodec.JpegSourceContainer.JpegBlockSource();
				blockSource.Frame = reader.Header;
				return blockSource;
			}
			return null;
		}
		
		/// <summary>
		/// Dispatches on the runtime type returned by ReadThumbnailHeader; any other type gives
		/// null.
		/// </summary>
		public override ImageGear.Core.ImGearRasterPage CreateThumbnailPage(SharedImageData thumbnail) {
			if (thumbnail is TiffMetadataWriter.TiffPageSaver) {
				return TiffMetadataWriter.GetRasterPage((TiffMetadataWriter.TiffPageSaver)(object)thumbnail);
			}
			if (thumbnail is JpegCodec.JpegSourceContainer.JpegBlockSource) {
				return JpegCodec.JpegSourceContainer.GetRasterPage((JpegCodec.JpegSourceContainer.JpegBlockSource)(object)thumbnail);
			}
			return null;
		}
		
		/// <summary>
		/// Same dispatch as CreateThumbnailPage; an unrecognized thumbnail type writes nothing.
		/// </summary>
		public override void WriteThumbnail(ImageGear.Core.ImGearRasterPage page, BinaryStream stream, SharedImageData thumbnail) {
			if (thumbnail is TiffMetadataWriter.TiffPageSaver) {
				TiffMetadataWriter.SavePage(page, stream, (TiffMetadataWriter.TiffPageSaver)(object)thumbnail);
			} else if (thumbnail is JpegCodec.JpegSourceContainer.JpegBlockSource) {
				JpegCodec.JpegSourceContainer.SavePage(page, stream, (JpegCodec.JpegSourceContainer.JpegBlockSource)(object)thumbnail);
			}
		}
		
		/// <summary>
		/// Holds the parsed frame and the offset where it began; ApplyHeader needs both to decode
		/// pixels after the page is created.
		/// </summary>
		public class JpegFrameReader : ImageDataBase {

			public JpegCodec.JpegFrame Header;
			
			public long StartOffset;
			
			public void ReadHeader(BinaryStream stream, JpegOptions options) {
				// Recorded before parsing so ApplyHeader can seek back to the start of the JPEG
				// data.
				StartOffset = stream.Position();
				JpegCodec codec = new JpegCodec();
				JpegCodec.JpegEncodeOptions encodeOptions = new JpegCodec.JpegEncodeOptions(options);
				Header = codec.ReadFrame(stream, encodeOptions);
				SetMetadata(Header.Metadata);
			}
			
			public override ImageGear.Formats.ImGearCompressions Compression {
				get {
					return ImageGear.Formats.ImGearCompressions.JPEG;
				}
			}
		}
		
		/// <summary>
		/// Carries the same ten settings as the control parameters; CreateWriter and SavePage copy
		/// every field into JpegEncodeOptions.
		/// </summary>
		public class JpegOptions : LoadParameters {
			public int Quality;
			
			public ImageGear.Formats.JPG.ImGearDecimationTypes DecimationType;
			
			public bool OptimizeHuffman;
			
			public bool UseProgressive;
			
			public int RestartInterval;
			
			public int Smoothing;
			
			public bool ColorTransform;
			
			public bool UseQuantTables;
			
			public bool WriteJfif;
			
			public ImageGear.Formats.JPG.ImGearQuadComponentColorSpace QuadColorSpace;
		}
		
		public enum JpegScanState {
			Idle,
			Reading,
			Finished
		}
		
		/// <summary>
		/// One ICC chunk: Index is its position among the metadata tree's children, set to -1 once
		/// TakeNextChunk takes it; Sequence is its chunk number.
		/// </summary>
		public struct JpegChunkEntry {
			
			public int Index;
			
			public int Sequence;
		}
	}
}
