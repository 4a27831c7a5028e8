/*
 * Moves TIFF-style metadata between a stream and ImageGear metadata trees: a main directory with
 * EXIF, interoperability and GPS sub-directories, plus an optional thumbnail directory. On load,
 * SaveTiffPages records the header position in baseOffset, reads directory 0 into ExifTree and
 * directory 1 into ThumbnailTree, and WriteMetadataBlocks swaps each sub-directory pointer leaf
 * for the tree read at that offset. On save, WriteFileWithOffsets writes a header, turns the
 * subtrees of a clone of ExifTree back into pointer leaves with computed offsets, and serializes
 * the directories in that same order. Static helpers prepare tags and locate, replace or remove
 * the TIFF tree under TIF, JPG and NATIVE_TIF heads.
 */
using System;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;
using Palettes;
using PngCodec;
using Accessors;
using ColorTransforms;
using App.ByteConversion;

#pragma warning disable 1591

namespace App.Core
{
	/// <summary>
	/// Reads and writes the TIFF, EXIF and GPS metadata directories.
	/// </summary>
	internal class TiffMetadataWriter
	{
		/// <summary>
		/// Main directory tree. SaveTiffPages fills it with its sub-directory pointers already
		/// expanded into subtrees, and WriteFileWithOffsets reads it only through a clone.
		/// </summary>
		public ImGearMetadataTree ExifTree;
		/// <summary>
		/// Tree of the second directory, present only when the stream has more than one.
		/// WriteFileWithOffsets writes it only when RasterPage is null, and CreateThumbnailWriter
		/// decodes it.
		/// </summary>
		public ImGearMetadataTree ThumbnailTree;
		/// <summary>
		/// When set, WriteFileWithOffsets encodes this page with Compression after the metadata
		/// directories and skips ThumbnailTree.
		/// </summary>
		public ImGearRasterPage RasterPage;
		public ImGearCompressions Compression;
		/// <summary>
		/// Stream position of the TIFF header. Every directory offset read or written is relative
		/// to it, so ReadTree seeks to offset + baseOffset.
		/// </summary>
		private int baseOffset = 0;
		/// <summary>
		/// MakerNote (37500) entry value captured by ReadTree while this is still 0, and later
		/// passed to ExifMakerNoteReader.
		/// </summary>
		private int makerNoteOffset = 0;

		/// <summary>
		/// SaveTiffPages and WriteFileWithOffsets replace this value with the current stream
		/// position.
		/// </summary>
		public TiffMetadataWriter(int UnitOfs)
		{
			baseOffset = UnitOfs;
		}

		public TiffMetadataWriter()
		{
		}

		/// <summary>
		/// Expands the EXIF (34665) and GPS (34853) pointer leaves of ExifTree, and the
		/// interoperability pointer (40965) inside the EXIF tree, into subtrees. An IOException in
		/// one directory becomes a warning and the others still run. The interoperability step
		/// needs the EXIF subtree, so it is skipped when that subtree was absent or failed to read.
		/// </summary>
		public void WriteMetadataBlocks(BinaryStream Stream)
		{
			ImGearMetadataTree exifTree = null;
			
			try
			{
				exifTree = IdentifyTree(Stream, ExifTree, 34665, ImGearMetadataFormats.EXIF);
			}
			catch (IOException)
			{
				ImGearWarning.Raise(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.exifBadEXIFIFD());
			}
			
			if (exifTree != null)
			{
				try
				{
					IdentifyTree(Stream, exifTree, 40965, ImGearMetadataFormats.EXIF_InterOp);
				}
				catch (IOException)
				{
					ImGearWarning.Raise(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.exifBadInterOpIFD());
				}
			}
			
			try
			{
				// The GPS pointer lives in the main directory, not in the EXIF one, so it is
				// looked up on ExifTree.
				IdentifyTree(Stream, ExifTree, 34853, ImGearMetadataFormats.EXIF_GPS);
			}
			catch (IOException)
			{
				ImGearWarning.Raise(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, Resources.ResourceStrings.exifBadGPSIFD());
			}

		}

		/// <summary>
		/// Reads the header at the current position, loads directory 0 into ExifTree and expands
		/// its sub-directories, then loads directory 1 into ThumbnailTree. Returns the byte order
		/// the reader found.
		/// </summary>
		public DrawMode SaveTiffPages(BinaryStream Stream)
		{
			// Must be set before any ReadTree call, which adds it to every directory offset.
			baseOffset = (int)Stream.Position();
			TiffFormat.TiffDirectoryReader reader = new TiffFormat.TiffDirectoryReader(baseOffset);
			reader.Read(Stream, false, true);
			if (((PageIndex)reader).GetPageCount() > 0)
			{
				ExifTree = ReadTree(Stream, reader.GetPageOffset(0), ImGearMetadataFormats.TIF);
				// Runs after ExifTree is assigned, because WriteMetadataBlocks reads that field.
				WriteMetadataBlocks(Stream);
			}
			if (((PageIndex)reader).GetPageCount() > 1)
			{
				ThumbnailTree = ReadTree(Stream, reader.GetPageOffset(1), ImGearMetadataFormats.TIF);
			}
			return reader.GetByteOrder();
		}

		public void WriteBlankMetadata(BinaryStream Stream)
		{
			WriteFileWithOffsets(Stream, DrawMode.DrawNone);
		}

		/// <summary>
		/// Writes a header, then the main, EXIF, interoperability and GPS directories, then either
		/// RasterPage or ThumbnailTree. All offsets are relative to the position where the header
		/// starts.
		/// </summary>
		public void WriteFileWithOffsets(BinaryStream Stream, DrawMode mode)
		{
			baseOffset = (int)Stream.Position();
			TiffFormat.TiffDirectoryReader tiff = new TiffFormat.TiffDirectoryReader(baseOffset);
			tiff.WriteHeader(Stream, mode);

			// Seeking back four bytes and writing the header length puts the first-directory
			// offset into the last header field; an 8-byte header gives 8. The position then sits
			// at the header end again.
			int len = (int)(Stream.Position() - baseOffset);
			Stream.Seek(-4L, Palettes.Compression.Current);
			Stream.WriteInt32(len);
			// Running offset from baseOffset; AssignSubIfdOffsets advances it past each directory.
			int addlenlinked = len;

			int width = 0;
			if (ExifTree != null)
			{
				ImGearMetadataTree exifTree = null;
				ImGearMetadataTree interopTree = null;
				ImGearMetadataTree gpsTree = null;
				
				// Works on a deep clone, so detaching subtrees and setting pointer values leave
				// ExifTree unchanged.
				ImGearMetadataTree tiffTree = CloneTree(ExifTree, ImGearMetadataFormats.EXIF, 20);
               
				AssignSubIfdOffsets(tiffTree, ref addlenlinked, ref exifTree, ref interopTree, ref gpsTree);

				// When a page or thumbnail follows, the main directory gets the offset just past
				// all directories (228 in the AssignSubIfdOffsets example); otherwise it gets 0.
				width  = (RasterPage != null || ThumbnailTree != null)?addlenlinked:0;
             
				// Serialization order must match the order in which AssignSubIfdOffsets assigned
				// offsets (main, EXIF, interop, GPS), or the stored pointers would not point at
				// their directories.
				SaveFixUpTree(tiffTree, Stream, baseOffset, width);
				if (exifTree != null)
				{
					SaveFixUpTree(exifTree, Stream, baseOffset, 0);
					if (interopTree != null)
					{
						SaveFixUpTree(interopTree, Stream, baseOffset, 0);
					}
				}
				if (gpsTree != null)
				{
					SaveFixUpTree(gpsTree, Stream, baseOffset, 0);
				}
			}
			// A raster page takes precedence: once it is written the method returns, so
			// ThumbnailTree is not written.
			if (RasterPage != null)
			{
				TiffFormat format = (TiffFormat)ImGearFileFormats.Filters.Get(ImGearFormats.TIF);
				var state = format.CreateLoadState();
				format.WritePage(RasterPage, Stream, 0, 0, Compression, state, baseOffset, false, ImGearSaveOptions.defaultOptions);
				return;
			}
			if (ThumbnailTree != null)
			{
				SaveFixUpTree(ThumbnailTree, Stream, baseOffset, 0);
			}

		}

		/// <summary>
		/// Sums the directory sizes and, along the way, stores in each pointer leaf the offset
		/// where its directory starts: offset plus the size counted so far. Example: offset 8 with
		/// sizes main 100, EXIF 50, interop 30 and GPS 40 gives pointers 108, 158 and 188 and
		/// returns 220, which excludes offset itself. A null tiffTree returns 0.
		/// </summary>
		public static int ComputeMetadataSize(ImGearMetadataTree tiffTree, ImGearMetadataTree exifTree, ImGearMetadataTree interopTree, ImGearMetadataTree gpsTree, int offset)
		{
			int addlen = 0;
			if (tiffTree != null)
			{
				addlen = TiffFormat.Ifd.GetSize(tiffTree);
				if (exifTree != null)
				{
				   	SetOffsetValue(tiffTree,34665,offset+addlen);
				   	addlen +=TiffFormat.Ifd.GetSize(exifTree);
					if (interopTree != null)
					{
						SetOffsetValue(exifTree,40965,offset+addlen);
						addlen +=TiffFormat.Ifd.GetSize(interopTree);
					}
				}
				if (gpsTree!= null)
				{
				   	SetOffsetValue(tiffTree,34853,offset+addlen);
				   	addlen +=TiffFormat.Ifd.GetSize(gpsTree);
				}
			}
			return addlen;
		}

		/// <summary>
		/// Writes offset only into an existing leaf whose Data is an int. A null tree, a missing
		/// tag or a subtree node is left alone.
		/// </summary>
		private static void SetOffsetValue(ImGearMetadataTree tree, int tag, int offset)
		{
			if (tree != null)
			{
				ImGearMetadataNode node = tree.Children.LookUp(tag);
				if (node != null && node is ImGearMetadataLeaf)
				{
					ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)node;
					if (leaf.Data is int)
					{
						leaf.Data = offset;
					}
				}
			}
		}

		/// <summary>
		/// Detaches the EXIF (1100) and GPS (1101) subtrees, leaving zero pointer leaves 34665 and
		/// 34853 in their places, and does the same for interop (1102 → 40965) in the EXIF tree.
		/// offset enters as the main directory start and leaves as the end of the last directory.
		/// Example: 8 in, with sizes 100/50/30/40, puts EXIF at 108, interop at 158 and GPS at 188,
		/// and returns 228. interopTree is assigned only when an EXIF subtree exists.
		/// </summary>
		public static void AssignSubIfdOffsets(ImGearMetadataTree tiffTree, ref int offset, ref ImGearMetadataTree exifTree, ref ImGearMetadataTree interopTree, ref ImGearMetadataTree gpsTree)
		{
			int addlen = 0;
			exifTree = ReplaceSubTree(tiffTree, 1100, ImGearMetadataFormats.TIF, 34665);
			gpsTree = ReplaceSubTree(tiffTree, 1101, ImGearMetadataFormats.TIF, 34853);

			// Runs after ReplaceSubTree has already taken out the EXIF and GPS subtrees; it then
			// drops any other nested trees, so GetSize counts only this directory's own entries.
			UpdateTiffExifTag(tiffTree);
			addlen = TiffFormat.Ifd.GetSize(tiffTree);
			offset = offset + addlen;
			if (exifTree!= null)
			{
				SetMySingleValue(tiffTree,34665,offset);
				interopTree = ReplaceSubTree(exifTree, 1102, ImGearMetadataFormats.EXIF, 40965);
				UpdateTiffExifTag(exifTree);
				addlen = TiffFormat.Ifd.GetSize(exifTree);
				offset = offset + addlen;
				if (interopTree!= null)
				{
					SetMySingleValue(exifTree,40965,offset);
					UpdateTiffExifTag(interopTree);
					addlen = TiffFormat.Ifd.GetSize(interopTree);
					offset = offset + addlen;
				}
			}
			if (gpsTree!= null)
			{
				SetMySingleValue(tiffTree,34853,offset);
				UpdateTiffExifTag(gpsTree);
				addlen = TiffFormat.Ifd.GetSize(gpsTree);
				offset = offset + addlen;
			}
		}

		/// <summary>
		/// Returns null when there is no thumbnail. Otherwise it decodes a clone of ThumbnailTree
		/// relative to baseOffset, so the saver shares no nodes with the field.
		/// </summary>
		public SharedImageData CreateThumbnailWriter(BinaryStream Stream)
		{
			if (ThumbnailTree==null)
				return null;
			TiffPageSaver saver = new TiffPageSaver();
			saver.OpenFromTree(Stream, (ImGearMetadataTree)ThumbnailTree.Clone(), baseOffset);
			return saver;
		}

		public static ImGearRasterPage GetRasterPage(TiffPageSaver saver)
		{
			return saver.GetMetadata();
		}

		public static void SavePage(ImGearRasterPage raspag, BinaryStream Stream, TiffPageSaver saver)
		{
			saver.WritePage(raspag, Stream);
		}

		/// <summary>
		/// Replaces a MakerNote leaf whose Data is an array with the tree ExifMakerNoteReader
		/// parses from it, using the makerNoteOffset that ReadTree captured. Non-array maker notes
		/// stay as they are.
		/// </summary>
		private void ReadMakerNote(BinaryStream Stream, ImGearMetadataTree tree, ImGearMetadataFormats format)
		{
			ImGearMetadataLeaf makerNote = (ImGearMetadataLeaf)tree.Children.LookUp(ImGearEXIFTagIDs.MAKERNOTE);
			if (makerNote != null && makerNote.Data is Array)
			{
				ExifMakerNoteReader reader = new ExifMakerNoteReader(makerNote.Data, Stream, makerNoteOffset, baseOffset);
				tree.Children.Remove(makerNote);
				tree.Children.Add(reader.MetadataTree);
			}
		}

		/// <summary>
		/// Follows the pointer leaf with the given tag. A missing leaf, a zero offset or a failed
		/// read leaves the parent untouched and returns null. Otherwise the maker note is parsed
		/// and the pointer leaf is swapped for the directory read at that offset.
		/// </summary>
		private ImGearMetadataTree IdentifyTree(BinaryStream Stream, ImGearMetadataTree tree, int tag, ImGearMetadataFormats format)
		{
			ImGearMetadataTree subTree = null;
			ImGearMetadataLeaf offsetLeaf = (ImGearMetadataLeaf)tree.Children.LookUp(tag);
			if (offsetLeaf != null)
			{
				int offset = (int)offsetLeaf.Data;
				if (offset != 0)
				{
					subTree = ReadTree(Stream, offset, format);
					if (subTree != null)
					{
						ReadMakerNote(Stream, subTree, format);
						tree.Children.Remove(offsetLeaf);
						tree.Children.Add(subTree);
					}
				}
			}
			return subTree;
		}

		/// <summary>
		/// Returns null when the seek does not land on offset + baseOffset, for example an offset
		/// past the end of the stream.
		/// </summary>
		private ImGearMetadataTree ReadTree(BinaryStream Stream, int offset, ImGearMetadataFormats format)
		{
			ImGearMetadataTree tree = null;
			int position = offset + baseOffset;
			if (Stream.Seek(position, Palettes.Compression.Begin) == position)
			{
				TiffFormat.Ifd ifd = new TiffFormat.Ifd(baseOffset, format);
				ifd.Read(Stream);
				// Captured only while still 0, so the first directory that yields a non-zero
				// MakerNote value fixes it for all later reads.
				if (makerNoteOffset == 0)
				{
					TiffFormat.IfdEntry entry = ifd.GetEntry((ushort)37500);
					makerNoteOffset = entry.ValueOrOffset;
				}
				tree = ifd.ToMetadataTree(Stream);
			}
			return tree;
		}

		/// <summary>
		/// Removes every subtree child and keeps the leaves. The i-- re-checks an index after a
		/// removal shifts the next child into it: [leaf, tree, tree] ends as [leaf].
		/// </summary>
		private static void UpdateTiffExifTag(ImGearMetadataTree tree)
		{
			if (tree == null)
				return;

			for (int i = 0; i < tree.Children.Count; i++)
			{
				ImGearMetadataNode node = tree.Children[i];
				if (node is ImGearMetadataTree)
				{
					tree.Children.Remove(node);
					i--;
				}
			}
		}

		private static void SaveFixUpTree(ImGearMetadataTree tree, BinaryStream Stream, int offset, int width)
		{
			TiffFormat.Ifd.Serialize(tree, Stream, offset, width);
		}

		/// <summary>
		/// Like SetOffsetValue, but needs a non-null tree and casts the found node straight to a
		/// leaf; only int Data is replaced.
		/// </summary>
		private static void SetMySingleValue(ImGearMetadataTree tree, int tag, int offset)
		{
			ImGearMetadataLeaf newLeaf = (ImGearMetadataLeaf)tree.Children.LookUp(tag);
			if (newLeaf != null && newLeaf.Data is int)
			{
				newLeaf.Data = offset;
			}
		}

		/// <summary>
		/// Swaps the subtree with the given tag for a new UINT32 leaf offsetTag holding 0, at the
		/// same index so child order is kept; SetMySingleValue stores the real offset later.
		/// Returns the detached subtree, or null when it is absent or not a tree.
		/// </summary>
		private static ImGearMetadataTree ReplaceSubTree(ImGearMetadataTree tree, int tag, ImGearMetadataFormats format, int offsetTag)
		{
			if (tree == null)
				return null;

			ImGearMetadataTree subTree = null;
			ImGearMetadataNode node = tree.Children.LookUp(tag);
			if (node != null && node is ImGearMetadataTree)
			{
				subTree = (ImGearMetadataTree)node;
				int index = tree.Children.IndexOf(subTree);
				ImGearMetadataLeaf offsetLeaf = new ImGearMetadataLeaf(format, offsetTag, 0, ImGearNativeDataTypes.UINT32, false);
				tree.Children[index] = offsetLeaf;
			}
			return subTree;
		}

		/// <summary>
		/// Builds a TIF tree with tag 20 whose only child is a new EXIF tree.
		/// </summary>
		public static ImGearMetadataTree CreateTiffHeaderTree()
		{
			ImGearMetadataTree tiffTree = new ImGearMetadataTree(ImGearMetadataFormats.TIF, 20);
			ImGearMetadataTree exifTree = CreateExifTree();
			tiffTree.Children.Add(exifTree);
			return tiffTree;
		}

		/// <summary>
		/// Builds an EXIF tree with tag 1100, the tag AssignSubIfdOffsets and RemoveTiffTags look
		/// for. It holds ExifVersion (36864) and FlashpixVersion (40960) as four-byte raw leaves.
		/// </summary>
		public static ImGearMetadataTree CreateExifTree()
		{
			ImGearMetadataTree exifTree = new ImGearMetadataTree(ImGearMetadataFormats.EXIF, 1100);
			byte[] exifVersion = new byte[] {48, 50, 50, 48};
			exifTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.EXIF, 36864, exifVersion, ImGearNativeDataTypes.RAW_DATA, true));
			byte[] flashPixVersion = new byte[] {48, 49, 48, 48};
			exifTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.EXIF, 40960, flashPixVersion, ImGearNativeDataTypes.RAW_DATA, true));
			return exifTree;
		}

		/// <summary>
		/// Prepares hmeta for saving page. It sets orientation and resolution, drops layout tags,
		/// and drops white point and primaries when the profile has no white point. It then creates
		/// the EXIF subtree if missing and fills it through WriteExifTags.
		/// </summary>
		public static void WriteTiffTags(ImGearMetadataTree hmeta, ImGearPage page, ImGearCompressions cmp, ConversionContext context)
		{
			ImGearResolution rs = (ImGearResolution)page.DIB.ImageResolution;
			TiffFormat.UpdateResolution(ref rs);
			// Resolution unit for tag 296: centimeters map to Planar, inches to Packed, and any
			// other unit to Raw.
			TiffFormat.SampleKind unitKind = (rs.Units==ImGearResolutionUnits.CENTIMETERS)?TiffFormat.SampleKind.Planar:((rs.Units==ImGearResolutionUnits.INCHES)?TiffFormat.SampleKind.Packed:TiffFormat.SampleKind.Raw);
			ImGearRationalInt xResolution = new ImGearRationalInt(rs.XNumerator,rs.XDenominator);
			ImGearRationalInt yResolution = new ImGearRationalInt(rs.YNumerator,rs.YDenominator);

			hmeta.Children.AddOrReplace(new ImGearMetadataLeaf(ImGearMetadataFormats.TIF, 274, (short)page.Orientation.Value, ImGearNativeDataTypes.UINT16, true));
			hmeta.Children.AddOrReplace(new ImGearMetadataLeaf(ImGearMetadataFormats.TIF, 296, (short)unitKind, ImGearNativeDataTypes.UINT16, true));
			hmeta.Children.AddOrReplace(new ImGearMetadataLeaf(ImGearMetadataFormats.TIF, 282, xResolution, ImGearNativeDataTypes.RATIONAL_UINT32, true));
			hmeta.Children.AddOrReplace(new ImGearMetadataLeaf(ImGearMetadataFormats.TIF, 283, yResolution, ImGearNativeDataTypes.RATIONAL_UINT32, true));

			// These entries describe pixel layout, strips and embedded JPEG data. Removing them
			// keeps values describing some other layout out of hmeta.
			foreach (Enum tag in new Enum[] {ImGearTIFTagIDs.IMAGE_WIDTH, ImGearTIFTagIDs.IMAGE_HEIGHT, ImGearTIFTagIDs.BITS_PER_SAMPLE,
											  ImGearTIFTagIDs.COMPRESSION, ImGearTIFTagIDs.PHOTO_INTERP, ImGearTIFTagIDs.SAMPLES_PER_PIXEL,
											  ImGearTIFTagIDs.PLANAR_CONFIG, ImGearTIFTagIDs.YCBCR_SUBSAMPLING,
											  ImGearTIFTagIDs.YCBCR_POS, ImGearTIFTagIDs.STRIP_OFFSETS, ImGearTIFTagIDs.STRIP_BYTE_COUNT,
											  ImGearTIFTagIDs.ROWS_PER_STRIP, ImGearTIFTagIDs.JPEG_INTERCHANGE, ImGearTIFTagIDs.JPEG_INTERCHANGE_LEN})
			{
				hmeta.Children.Remove(Convert.ToInt32(tag));
			}
			if (context.Profile.WhitePoint==null)
			{
				hmeta.Children.Remove(Convert.ToInt32(ImGearTIFTagIDs.WHITE_POINT));
				hmeta.Children.Remove(Convert.ToInt32(ImGearTIFTagIDs.PRIMARY_CHROMA));
			}
			// JPEG compression adds tag 531 (YCbCrPositioning) with value 2.
			if(cmp==ImGearCompressions.JPEG)
			{
				int overridetiff = 2;
				hmeta.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TIF, 531, overridetiff, ImGearNativeDataTypes.UINT16, true));
			}
			ImGearMetadataTree exifTree = hmeta.Children.LookUpTree(ImGearEXIFTagIDs.FORMAT);
			if (exifTree == null)
			{
				exifTree = CreateExifTree();
				hmeta.Children.Add(exifTree);
			}
			WriteExifTags(exifTree, page.DIB, cmp, context);
		}

		/// <summary>
		/// Stores ColorSpace (40961) as 1 and the DIB width and height as PixelXDimension and
		/// PixelYDimension (40962, 40963). JPEG compression also adds ComponentsConfiguration
		/// (37121).
		/// </summary>
		public static void WriteExifTags(ImGearMetadataTree hmeta, ImGearDIB rasbit, ImGearCompressions cmp, ConversionContext context)
		{
			short colorSpace=1;
			hmeta.Children.AddOrReplace(new ImGearMetadataLeaf(ImGearMetadataFormats.EXIF, 40961, colorSpace, ImGearNativeDataTypes.UINT16, true));
			hmeta.Children.AddOrReplace(new ImGearMetadataLeaf(ImGearMetadataFormats.EXIF, 40962, rasbit.Width, ImGearNativeDataTypes.UINT32, true));
			hmeta.Children.AddOrReplace(new ImGearMetadataLeaf(ImGearMetadataFormats.EXIF, 40963, rasbit.Height, ImGearNativeDataTypes.UINT32, true));
			if (cmp==ImGearCompressions.JPEG)
			{
				byte[] componentsConfiguration={1,2,3,0};
				hmeta.Children.AddOrReplace(new ImGearMetadataLeaf(ImGearMetadataFormats.EXIF, 37121, componentsConfiguration, ImGearNativeDataTypes.RAW_DATA, true));
			}

			if (context.Profile.WhitePoint==null)
			{
				hmeta.Children.Remove(Convert.ToInt32(ImGearMetadataFormats.EXIF_InterOp));
			}
			// Runs after every add and remove, so appended entries end up in the tree's sort
			// order.
			hmeta.Children.Sort();
		}

		/// <summary>
		/// Builds a new TIF tree (tag 20) from clones of whichever of the seven descriptive tags
		/// exist, plus clones of the EXIF and GPS subtrees. hmeta itself is not changed.
		/// </summary>
		public static ImGearMetadataTree ExtractExifTags(ImGearMetadataTree hmeta)
		{
			ImGearMetadataTree tiffTree = new ImGearMetadataTree(ImGearMetadataFormats.TIF,20);
			Enum[] tags = {ImGearTIFTagIDs.DATE_TIME, ImGearTIFTagIDs.DESCRIPTION, ImGearTIFTagIDs.MAKE, ImGearTIFTagIDs.MODEL, ImGearTIFTagIDs.SOFTWARE, ImGearTIFTagIDs.ARTIST, ImGearTIFTagIDs.COPYRIGHT};
			ImGearMetadataLeaf tNewLeaf = null;
			foreach (Enum t in tags)
			{
				tNewLeaf = hmeta.Children.LookUpLeaf(Convert.ToInt32(t));
				if (tNewLeaf != null)
				{
					tiffTree.Children.AddOrdered(tNewLeaf.Clone());
				}
			}

			ImGearMetadataTree subTree = null;
			subTree = hmeta.Children.LookUpTree(ImGearEXIFTagIDs.FORMAT); 
			if (subTree!=null)
			{
				tiffTree.Children.AddOrdered(subTree.Clone());
			}
			subTree = hmeta.Children.LookUpTree(ImGearEXIFGPSTagIDs.FORMAT); 
			if (subTree!=null)
			{
				tiffTree.Children.AddOrdered(subTree.Clone());
			}
			return tiffTree;
		}

		/// <summary>
		/// Deep copy: the root takes frmt and tag, nested trees keep their own format and tag, and
		/// leaves are cloned. A null input gives null.
		/// </summary>
		public static ImGearMetadataTree CloneTree(ImGearMetadataTree hmeta, ImGearMetadataFormats frmt, int tag)
		{
			if (hmeta == null)
				return null;

			ImGearMetadataTree result = new ImGearMetadataTree(frmt,tag);
			for (int i=0; i < hmeta.Children.Count; i++)
			{
				ImGearMetadataNode child = hmeta.Children[i];
				if (child is ImGearMetadataLeaf)
				{
					result.Children.Add(child.Clone());
				}
				else
				{
					result.Children.Add(CloneTree((ImGearMetadataTree)child, child.Format, child.Tag));
				}
			}
			return result;
		}

		/// <summary>
		/// For a TIF head, returns the root itself. For JPG, returns the TIF tree inside the APP
		/// segment that IdentifyAppMpTag finds. For NATIVE_TIF, returns the TIF tree found by path.
		/// Any other format gives null.
		/// </summary>
		internal static ImGearMetadataTree GetTiffTree(ImGearMetadataHead imgh)
		{
			ImGearMetadataTree tiffTree = null;
			if (imgh.Child.Format==ImGearMetadataFormats.TIF)
				tiffTree = imgh.Child as ImGearMetadataTree;
			else if (imgh.Child.Format==ImGearMetadataFormats.JPG)
			{
				ImGearMetadataTree at = JPEGSegmentFixups.IdentifyAppMpTag(imgh.Child as ImGearMetadataTree);
				if (at  != null)
				{
					tiffTree = at.Children.LookUpTree(ImGearTIFTagIDs.FORMAT);
				}
			}
			else
			{
				Enum[] path = (imgh.Child.Format==ImGearMetadataFormats.NATIVE_TIF)?new Enum[] {ImGearTIFTagIDs.FORMAT}:null;
				if (path  != null)
				{
					tiffTree = imgh.LookUpByPath(path) as ImGearMetadataTree;
				}
			}
			return tiffTree;
		}

		/// <summary>
		/// TIF replaces the root with imgt, even when imgt is null. JPG removes the existing APP
		/// tree and, when imgt is non-null, appends an APP1 (65505) segment holding a string leaf
		/// 380 followed by imgt. NATIVE_TIF swaps the child with tag 20 for imgt. Other formats are
		/// left unchanged.
		/// </summary>
		internal static void SetTiffTree(ImGearMetadataHead imgh, ImGearMetadataTree imgt)
		{
			if (imgh.Child==null)
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.inputValueIsInvalid());
			ImGearMetadataTree imt = (ImGearMetadataTree)imgh.Child;
			ImGearMetadataTree appTree;

			switch (imgh.Child.Format)
			{
			case ImGearMetadataFormats.TIF:
				imgh.Child = imgt;
				break;
			case ImGearMetadataFormats.JPG:
				appTree = JPEGSegmentFixups.IdentifyAppMpTag(imt);
				if (appTree!=null)
					imt.Children.Remove(appTree);
				if (imgt!=null)
				{
					ImGearMetadataTree segmentTree = new ImGearMetadataTree(ImGearMetadataFormats.JPG, 65505);
					imt.Children.AddOrdered(segmentTree);
					ImGearMetadataLeaf tNewLeaf = new ImGearMetadataLeaf(ImGearMetadataFormats.JPG, 380, Resources.ResourceStrings.tiffFormatTag(), ImGearNativeDataTypes.STRING, true);
					segmentTree.Children.Add(tNewLeaf);
					segmentTree.Children.Add(imgt);
				}
				break;
			case ImGearMetadataFormats.NATIVE_TIF:
				imt.Children.Remove(20);
				if (imgt!=null)
					imt.Children.Add(imgt);
				break;
			}
		}

		/// <summary>
		/// For TIF, and for NATIVE_TIF through its TIF subtree, checks for an EXIF or GPS subtree;
		/// NATIVE_TIF without a TIF subtree gives false. For any other format it only checks that
		/// GetTiffTree finds a TIFF tree.
		/// </summary>
		internal static bool HasExifOrGps(ImGearMetadataHead imgh)
		{
			if (imgh.Child==null)
				return false;
			ImGearMetadataTree rImGearMetadataTree = imgh.Child as ImGearMetadataTree;
			if (rImGearMetadataTree.Format==ImGearMetadataFormats.TIF)
				return (rImGearMetadataTree.Children.LookUpTree(ImGearEXIFTagIDs.FORMAT)!=null
					|| rImGearMetadataTree.Children.LookUpTree(ImGearEXIFGPSTagIDs.FORMAT) != null);
			else if (rImGearMetadataTree.Format==ImGearMetadataFormats.NATIVE_TIF)
			{
				ImGearMetadataTree tiffTree = rImGearMetadataTree.Children.LookUpTree(ImGearMetadataFormats.TIF);
				if (tiffTree!=null)
					return (tiffTree.Children.LookUpTree(ImGearEXIFTagIDs.FORMAT)!=null
						|| tiffTree.Children.LookUpTree(ImGearEXIFGPSTagIDs.FORMAT)!=null);
			}
			else
				return GetTiffTree(imgh)!=null;
			return false;
		}

		/// <summary>
		/// TIF heads always count; NATIVE_TIF needs a TIF subtree; other formats defer to
		/// GetTiffTree.
		/// </summary>
		internal static bool HasTiffTree(ImGearMetadataHead imgh)
		{
			if (imgh.Child==null)
				return false;
			bool result;
			ImGearMetadataTree imt = imgh.Child as ImGearMetadataTree;
			if (imt.Format==ImGearMetadataFormats.TIF)
			{
				result = true;
			}
			else if (imt.Format==ImGearMetadataFormats.NATIVE_TIF)
			{
				result = imt.Children.LookUpTree(ImGearMetadataFormats.TIF)!=null;
			}
			else
				result = GetTiffTree(imgh)!=null;
			return result;
		}

		/// <summary>
		/// TIF removes the EXIF (1100) and GPS (1101) subtrees. JPG removes every APP1 (65505)
		/// segment that contains a TIF tree. Other formats are left unchanged.
		/// </summary>
		internal static void RemoveTiffTags(ImGearMetadataHead imgh)
		{
			if (imgh.Child==null)
				return;
			ImGearMetadataTree imt = imgh.Child as ImGearMetadataTree;
			if (imt.Format==ImGearMetadataFormats.TIF)
			{
				imt.Children.Remove(1100);
				imt.Children.Remove(1101);
			}
			else if (imt.Format==ImGearMetadataFormats.JPG)
			{
				int index = 0;
				while (index < imt.Children.Count)
				{
					ImGearMetadataNode node = imt.Children[index];
					if (node.Tag==65505 && node is ImGearMetadataTree)
					{
						ImGearMetadataTree child = node as ImGearMetadataTree;
						if (child.Children.LookUpTree(ImGearMetadataFormats.TIF)!=null)
						{
							imt.Children.Remove(child);
							// Skips index++ because the removal moved the next child into this
							// index.
							continue;
						}
					}
					index++;
				}
			}
		}

		/// <summary>
		/// Loads and saves a preview page stored as a TIFF directory.
		/// </summary>
		public class TiffPageSaver : SharedImageData
		{
			/// <summary>
			/// Decoded page data; null until OpenFromTree or OpenFromStream runs, and GetMetadata,
			/// WritePage and Compression all read it.
			/// </summary>
			private ImageDataBase data;

			public void OpenFromTree(BinaryStream Stream, ImGearMetadataTree tree, int ofs)
			{
				TiffFormat filter = (TiffFormat)ImGearFileFormats.Filters.Get(ImGearFormats.TIF);
				this.data = filter.CreatePageFromMetadata(Stream, tree, ofs);
			}

			public void OpenFromStream(BinaryStream Stream)
			{
				TiffFormat filter = (TiffFormat)ImGearFileFormats.Filters.Get(ImGearFormats.TIF);

				this.data = filter.CreatePageFromOptions(Stream, filter.CreateLoadState(), new ImGearLoadOptions());
			}

			public ImGearRasterPage GetMetadata()
			{
				TiffFormat filter = (TiffFormat)ImGearFileFormats.Filters.Get(ImGearFormats.TIF);
				return ((RasterCodecBase)filter).CreatePage(this.data);
			}

			public void WritePage(ImGearRasterPage raspag, BinaryStream Stream)
			{
				TiffFormat filter = (TiffFormat)ImGearFileFormats.Filters.Get(ImGearFormats.TIF);
				filter.ApplyHeader(raspag, Stream, this.data);
			}

			public override ImGearCompressions Compression
			{
				get
				{
					return this.data.Compression;
				}
			}

			public TiffPageSaver()
			{
			}
		}
	}

	/// <summary>
	/// Holds a pair of metadata heads.
	/// </summary>
	internal class MetadataHeadHolder
	{
		/// <summary>
		/// Set by the second constructor; neither constructor sets SecondaryHead to anything but
		/// null.
		/// </summary>
		public ImGearMetadataHead PrimaryHead;
		public ImGearMetadataHead SecondaryHead;

		public MetadataHeadHolder()
		{
			this.PrimaryHead = null;
			this.SecondaryHead = null;
		}

		/// <summary>
		/// Wraps a clone of a_meta in a new head of a_format, so later edits to the head leave
		/// a_meta alone.
		/// </summary>
		public MetadataHeadHolder(ImGearMetadataTree a_meta, ImGearMetadataFormats a_format)
		{
			ImGearMetadataHead mh = new ImGearMetadataHead(a_format);
			mh.Child = a_meta.Clone();
			this.PrimaryHead = mh;
		}

	}
}
