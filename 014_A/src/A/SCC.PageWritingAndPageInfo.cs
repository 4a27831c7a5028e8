/*
 * Writes one raster page to a TIFF stream as an image file directory plus its strip or tile data,
 * and keeps the chain of directories consistent across pages. AOB first gets a pixel
 * representation, either through JPEG options or through GQ, which offers an ordered list of
 * candidates for the compression. It then fills an HCC directory from the page and the KCC
 * settings and merges EXIF and XMP metadata into it. WQ and HOB write the pixel blocks through a
 * writer that FOB finds among the factories registered by GOB, and COB writes the directory and
 * its sub-directories. DOB, EOB and FCC work on the header and the next-directory pointers that
 * link the pages.
 */
using System;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.TIF;

namespace A
{
	internal partial class SCC : LY
	{
		/// <summary>
		/// Returns the even stream offset at which the page's directory starts. C and D reach UP
		/// only when H is set, and G is the base offset handed to YP and to the directory writer.
		/// </summary>
		public int AOB(ImGearRasterPage A, VDB B, int C, int D, ImGearCompressions E, BY F, int G, bool H, ImGearSaveOptions I)
		{
			// F must really be a KCC; any other BY subtype makes this cast throw.
			SCC.KCC settings = (SCC.KCC)F;
			XY representation;
			// For JPEG, a JPEG filter in the save options overrides the globally registered one,
			// and ImGearCommonFormats.B() is used when none is registered.
			if (E == ImGearCompressions.IG_COMPRESSION_JPEG)
			{
				IImGearFormat jpegFormat = ImGearFileFormats.Filters.Get(ImGearFormats.IG_JPEG);
				if (jpegFormat == null)
				{
					jpegFormat = ImGearCommonFormats.B();
				}
				HY jpegFilter = (HY)jpegFormat;
				if (I != null && I.Filters != null)
				{
					HY customFilter = I.Filters.Get(ImGearFormats.IG_JPEG) as HY;
					if (customFilter != null)
					{
						jpegFilter = customFilter;
					}
				}
				MBC.YZB jpegOptions = new MBC.YZB((WZB.UZB)jpegFilter.PP());
				jpegOptions.G = false;
				representation = MBC.KD(A, jpegOptions, true, I);
			}
			else
			{
				representation = base.GQ(A, F, E, I);
			}
			// No usable representation for this page and compression raises an error that carries
			// the compression value.
			if (representation == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.IDS_R_TIFF_RepresentationNotSupported, GFC.B(1434), 20, (int)E);
			}
			// Captured before the try so that the finally block disposes the representation even
			// when writing throws.
			IDisposable disposable = representation;
			SCC.HCC directory;
			int result;
			try
			{
				directory = new SCC.HCC();
				directory.PF = settings;
				directory.KP(A, E, settings, representation);
				directory.PP();
				bool writeExif = this.BOB(settings, A.Metadata);
				if (H)
				{
					directory.UP(A, C, D, settings);
					directory.WP(A.Metadata, settings);
				}
				directory.VP((A.Metadata != null) ? (ImGearMetadataTree)A.Metadata.Child : null);
				directory.SP(representation);
				directory.TP(A, representation);
				ImGearMetadataTree exifDirectory = null;
				ImGearMetadataTree interoperabilityDirectory = null;
				ImGearMetadataTree gpsDirectory = null;
				int directoryCount = 0;
				// HJ marks a tiled directory, as in HOB. A strip directory must not keep tile
				// width or length tags that may have come from the page metadata.
				if (!directory.HJ)
				{
					ImGearMetadataNode tileNode = directory.AL.Children.LookUp(ImGearTIFTagIDs.IG_TIF_TILE_WIDTH);
					if (tileNode != null)
					{
						directory.AL.Children.Remove(tileNode);
					}
					tileNode = directory.AL.Children.LookUp(ImGearTIFTagIDs.IG_TIF_TILE_LENGTH);
					if (tileNode != null)
					{
						directory.AL.Children.Remove(tileNode);
					}
				}
				if (writeExif)
				{
					ImGearMetadataTree child = (A.Metadata != null) ? (ImGearMetadataTree)A.Metadata.Child : null;
					ImGearMetadataTree sourceDirectory = null;
					// Only with NB set is the page's existing TIFF directory reused. The branch
					// follows the root format: a TIFF root is used as is, an EXIF root through its
					// TIF_DIR child, and a JPEG root through APP1 and then TIF_DIR. The tree is
					// cloned so that UpdateExifTags works on a copy and not on the page's own
					// metadata.
					if (A.Metadata != null && A.Metadata.Child != null && settings.NB)
					{
						ImGearMetadataTree tiffDirectory = null;
						if (child.Format == ImGearMetadataFormats.IG_SELECT_TIFF_COMPATIBLE)
						{
							tiffDirectory = child;
						}
						else if (child.Format == ImGearMetadataFormats.IG_META_EXIF_IFD)
						{
							tiffDirectory = child.Children.M(ImGearTIFTagIDs.IG_TIF_DIR);
						}
						else if (child.Format == ImGearMetadataFormats.IG_SELECT_JPEG_COMPATIBLE)
						{
							tiffDirectory = child.Children.M(new Enum[] { ImGearJPEGTagIDs.IG_JPEG_APP1, ImGearTIFTagIDs.IG_TIF_DIR });
						}
						if (tiffDirectory != null)
						{
							sourceDirectory = (ImGearMetadataTree)tiffDirectory.Clone();
						}
					}
					// Reached when MB forces EXIF but no source directory was found, so a fresh
					// root with default content is used.
					if (sourceDirectory == null)
					{
						sourceDirectory = ExifReaderWriter.CreateRootTree();
					}
					ImGearMetadataTree exifTree = sourceDirectory.Children.M(ImGearEXIFTagIDs.IG_EXIF_IFD);
					if (exifTree == null)
					{
						exifTree = ExifReaderWriter.CreateExifTree();
						sourceDirectory.Children.Add(exifTree);
					}
					ExifReaderWriter.UpdateExifTags(exifTree, A.DIB, E, representation);
					// The EXIF, interoperability and GPS trees split off here, and their count,
					// drive both the offset layout and COB below.
					ExifReaderWriter.SplitSubDirectories(sourceDirectory, ref directoryCount, ref exifDirectory, ref interoperabilityDirectory, ref gpsDirectory);
				}
				if (A.Metadata != null)
				{
					// The XMP packet is copied, then updated with the TIFF tags and, when present,
					// the EXIF tags being written. It replaces any tag 700 entry. If ToXmlBytes
					// returns null, the old entry is still removed and nothing is added.
					ImGearMetadataTree xmpTree = App.ByteConversion.XmpCodec.FindXmpNode(A.Metadata);
					if (xmpTree != null)
					{
						ImGearMetadataTree xmpCopy = xmpTree.Clone() as ImGearMetadataTree;
						App.ByteConversion.XmpCodec.SetMimeType(xmpCopy, ImGearFormats.IG_META_TIF_DIR);
						App.ByteConversion.XmpCodec.SetTiffProperties(xmpCopy, directory.AL);
						if (exifDirectory != null)
						{
							App.ByteConversion.XmpCodec.SetExifProperties(xmpCopy, exifDirectory);
						}
						byte[] xmpData = App.ByteConversion.XmpCodec.ToXmlBytes(xmpCopy);
						directory.AL.Children.Remove(700);
						if (xmpData != null)
						{
							ImGearMetadataLeaf xmpLeaf = new ImGearMetadataLeaf(ImGearMetadataFormats.IG_SELECT_XMP_COMPATIBLE, 700, xmpData, ImGearNativeDataTypes.inNativeUInt8, false);
							directory.AL.Children.AddOrdered(xmpLeaf);
						}
					}
				}
				// The TIFF format requires directory entries in ascending tag order, and entries
				// added above may be out of order.
				directory.AL.Children.Sort();
				if (!settings.DC)
				{
					// Directory before data. The offset is rounded up to even: position 1001 gives
					// 1001 - 1000 = 1 and so 1002, while 1000 stays 1000.
					long position = B.GB;
					long directoryOffset = position + (position - (position >> 1 << 1));
					B.OB(directoryOffset, RDB.Begin);
					result = (int)directoryOffset;
					int directorySize = ExifReaderWriter.UpdateSubDirectoryOffsets(directory.AL, exifDirectory, interoperabilityDirectory, gpsDirectory, (int)directoryOffset);
					// Skips the space the directory and sub-directories will take, so the image
					// data lands after it.
					B.OB((long)directorySize, RDB.Current);
					this.WQ(A, B, directory, representation, I);
					long endPosition = B.GB;
					// YP runs only after WQ, once HOB has filled XG and DJ with the real block
					// offsets and lengths.
					directory.YP(G);
					B.OB(directoryOffset, RDB.Begin);
					this.COB(B, directory.AL, exifDirectory, interoperabilityDirectory, gpsDirectory, G);
					// Returns to the end of the image data so that the next write appends instead
					// of overwriting it.
					B.OB(endPosition, RDB.Begin);
				}
				else
				{
					// Data before directory: the image is written first and the directory follows
					// at the next even offset, leaving the stream at the directory's end.
					this.WQ(A, B, directory, representation, I);
					uint position = (uint)B.GB;
					uint directoryOffset = position + (position - (position >> 1 << 1));
					B.OB((long)directoryOffset, RDB.Begin);
					ExifReaderWriter.UpdateSubDirectoryOffsets(directory.AL, exifDirectory, interoperabilityDirectory, gpsDirectory, (int)directoryOffset);
					directory.YP(G);
					result = (int)directoryOffset;
					this.COB(B, directory.AL, exifDirectory, interoperabilityDirectory, gpsDirectory, G);
				}
			}
			finally
			{
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// EXIF is written when MB is set, or when NB is set and the page metadata passes ExifReaderWriter.HasExifFolder.
		/// </summary>
		private bool BOB(SCC.KCC settings, ImGearMetadataHead metadata)
		{
			return settings.MB || (settings.NB && ExifReaderWriter.HasExifFolder(metadata));
		}

		/// <summary>
		/// Writes the main directory, then EXIF, then interoperability (only when EXIF exists),
		/// then GPS, each at the stream position the previous call leaves. Nothing is written when
		/// directory is null.
		/// </summary>
		private void COB(VDB stream, ImGearMetadataTree directory, ImGearMetadataTree exifDirectory, ImGearMetadataTree interoperabilityDirectory, ImGearMetadataTree gpsDirectory, int baseOffset)
		{
			if (directory != null)
			{
				SCC.JCC.Z(directory, stream, baseOffset, 0);
				if (exifDirectory != null)
				{
					SCC.JCC.Z(exifDirectory, stream, baseOffset, 0);
					if (interoperabilityDirectory != null)
					{
						SCC.JCC.Z(interoperabilityDirectory, stream, baseOffset, 0);
					}
				}
				if (gpsDirectory != null)
				{
					SCC.JCC.Z(gpsDirectory, stream, baseOffset, 0);
				}
			}
		}

		/// <summary>
		/// Links the directory at newDirectoryOffset into the chain. Each write through the -4 seek
		/// relies on JCC.N leaving the stream just past the 4-byte next pointer it read.
		/// </summary>
		private void DOB(VDB stream, int pageIndex, int pageCount, int newDirectoryOffset, ImGearSavingModes mode, int previousDirectoryOffset)
		{
			// Taken before insert mode decrements pageIndex.
			bool isFirst = pageIndex == 0;
			stream.OB(4L, RDB.Begin);
			// Reads the first-directory pointer at file offset 4. If no walk follows, the later -4
			// seek rewrites this header pointer.
			int offset = stream.FC();
			if (mode == ImGearSavingModes.IGSAVE_MULTI_INSERT)
			{
				pageIndex--;
			}
			// A known previous directory skips the walk and reads its next pointer directly.
			if (previousDirectoryOffset >= 0)
			{
				stream.OB((long)previousDirectoryOffset, RDB.Begin);
				offset = SCC.JCC.N(stream);
			}
			else
			{
				// Follows pageIndex next pointers, capped at pageCount. With pageIndex 1 and the
				// chain header→D0→0, it seeks to D0 and reads 0, so the new offset is written into
				// D0's pointer.
				int i = 0;
				while (i < pageIndex && i < pageCount)
				{
					stream.OB((long)offset, RDB.Begin);
					offset = SCC.JCC.N(stream);
					i++;
				}
			}
			// Insert mode reads one or two more pointers ahead. It then moves back to the pointer
			// that must receive the new offset (the header for the first page), and keeps the
			// successor in offset.
			if (mode == ImGearSavingModes.IGSAVE_MULTI_INSERT)
			{
				long position = stream.GB;
				stream.OB((long)offset, RDB.Begin);
				int nextOffset = SCC.JCC.N(stream);
				if (!isFirst && nextOffset > 0)
				{
					stream.OB((long)nextOffset, RDB.Begin);
					nextOffset = SCC.JCC.N(stream);
				}
				if (isFirst)
				{
					stream.OB(position, RDB.Begin);
				}
				else
				{
					stream.OB((long)offset, RDB.Begin);
					SCC.JCC.N(stream);
				}
				offset = nextOffset;
			}
			stream.OB(-4L, RDB.Current);
			stream.IB(newDirectoryOffset);
			// Overwrite skips the directory being replaced, so the new directory points past it.
			if (mode == ImGearSavingModes.IGSAVE_MULTI_OVERWRITE && offset != 0)
			{
				stream.OB((long)offset, RDB.Begin);
				offset = SCC.JCC.N(stream);
			}
			// The new directory's own next pointer gets the successor, or 0 at the end of the
			// chain.
			stream.OB((long)newDirectoryOffset, RDB.Begin);
			SCC.JCC.N(stream);
			stream.OB(-4L, RDB.Current);
			stream.IB(offset);
		}

		/// <summary>
		/// Rewrites NewSubfileType and PageNumber in each directory along the chain. The count
		/// includes the new page unless in insert mode: with pageCount 2 in a non-insert mode,
		/// pages get (0,3), (1,3) and (2,3).
		/// </summary>
		private void EOB(VDB stream, int pageIndex, int pageCount, ImGearSavingModes mode)
		{
			int count;
			if (mode == ImGearSavingModes.IGSAVE_MULTI_INSERT)
			{
				count = pageCount;
			}
			else
			{
				count = pageCount + 1;
			}
			ushort[] pageNumber = new ushort[2];
			pageNumber[0] = 0;
			pageNumber[1] = (ushort)count;
			stream.OB(4L, RDB.Begin);
			int offset = stream.FC();
			for (int i = 0; i < count; i++)
			{
				stream.OB((long)offset, RDB.Begin);
				SCC.JCC.O(stream, ImGearTIFTagIDs.IG_TIF_NEW_SUBFILE_TYPE, SCC.XBC.D, 1, 2u);
				// Seeks back to the same directory so that both tags are patched there; O's second
				// return value is the next directory to visit.
				stream.OB((long)offset, RDB.Begin);
				pageNumber[0] = (ushort)i;
				offset = SCC.JCC.O(stream, ImGearTIFTagIDs.IG_TIF_PAGE_NUMBER, SCC.XBC.C, 2, pageNumber);
			}
		}

		/// <summary>
		/// Builds an ordered list of representations the compression C can store and lets GZ.U
		/// choose one for the page.
		/// </summary>
		public override XY GQ(ImGearRasterPage A, BY B, ImGearCompressions C, ImGearSaveOptions D, bool E)
		{
			SCC.KCC settings = (SCC.KCC)B;
			System.Collections.ArrayList representations = new System.Collections.ArrayList();
			bool addOneBit = false;
			bool addLowDepth = false;
			bool addHighDepth = false;
			bool minIsBlack = false;
			bool separated = false;
			bool addSixteenBit = true;
			// Compressions not listed here set no flag, so an empty list reaches GZ.U.
			switch (C)
			{
			case ImGearCompressions.IG_COMPRESSION_PACKED_BITS:
			case ImGearCompressions.IG_COMPRESSION_LZW:
			case ImGearCompressions.IG_COMPRESSION_DEFLATE:
				addOneBit = true;
				addLowDepth = true;
				addHighDepth = true;
				break;
			case ImGearCompressions.IG_COMPRESSION_HUFFMAN:
			case ImGearCompressions.IG_COMPRESSION_CCITT_G3:
			case ImGearCompressions.IG_COMPRESSION_CCITT_G4:
			case ImGearCompressions.IG_COMPRESSION_CCITT_G3_2D:
				addOneBit = true;
				break;
			case ImGearCompressions.IG_COMPRESSION_JPEG:
			{
				addHighDepth = true;
				IImGearFormat jpegFormat = ImGearFileFormats.Filters.Get(ImGearFormats.IG_JPEG);
				if (jpegFormat == null)
				{
					jpegFormat = ImGearCommonFormats.B();
				}
				HY jpegFilter = (HY)jpegFormat;
				if (D != null && D.Filters != null)
				{
					HY customFilter = D.Filters.Get(ImGearFormats.IG_JPEG) as HY;
					if (customFilter != null)
					{
						jpegFilter = customFilter;
					}
				}
				// With JPEG, 16-bit candidates are dropped unless the chosen filter's OB option
				// equals 1.
				if (((WZB.UZB)jpegFilter.PP()).OB != 1)
				{
					addSixteenBit = false;
				}
				break;
			}
			case ImGearCompressions.IG_COMPRESSION_ABIC:
				addOneBit = true;
				addLowDepth = true;
				addHighDepth = true;
				break;
			}
			// MinIsBlack removes the index, embed-auto and 12-bit auto/palette candidates.
			// Separations removes the binary and 12-bit auto/palette candidates.
			if (settings.WB == ImGearPhotoInterpretations.PhotoInterpretation_MinIsBlack)
			{
				minIsBlack = true;
			}
			else if (settings.WB == ImGearPhotoInterpretations.PhotoInterpretation_Separations)
			{
				separated = true;
			}
			if (addOneBit)
			{
				representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_RGB, 1, 0, null));
			}
			if (addLowDepth)
			{
				representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_RGB, 4, 0, null));
				representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_RGB, 8, 0, null));
			}
			if (addHighDepth)
			{
				representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_GRAY, 8, 0, null));
				representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_EmbedMask, 8, 0, null));
				representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_GRAY_ALPHA, 8, 0, null));
				representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_RGB_AUTO_PALETTE, 8, 0, null));
				representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_GRAY, 12, 0, null));
				representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_EmbedMask, 12, 0, null));
				representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_GRAY_ALPHA, 12, 0, null));
				representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_RGB_AUTO_PALETTE, 12, 0, null));
				if (addSixteenBit)
				{
					representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_GRAY, 16, 0, null));
					representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_EmbedMask, 16, 0, null));
					representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_GRAY_ALPHA, 16, 0, null));
					representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_RGB_AUTO_PALETTE, 16, 0, null));
				}
				if (!separated)
				{
					representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_BINARY, 8, 0, null));
					representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_INVERT_BINARY, 8, 0, null));
					representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_BINARY_MASK, 8, 0, null));
					representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_INVERT_BINARY_MASK, 8, 0, null));
					representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_BINARY, 12, 0, null));
					representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_INVERT_BINARY, 12, 0, null));
					representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_BINARY_MASK, 12, 0, null));
					representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_INVERT_BINARY_MASK, 12, 0, null));
					if (addSixteenBit)
					{
						representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_BINARY, 16, 0, null));
						representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_INVERT_BINARY, 16, 0, null));
						representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_BINARY_MASK, 16, 0, null));
						representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_INVERT_BINARY_MASK, 16, 0, null));
					}
				}
				if (!minIsBlack && C != ImGearCompressions.IG_COMPRESSION_JPEG)
				{
					representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_INDEX, 8, 0, null));
					representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_EmbedAuto, 8, 0, null));
					representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_INDEX, 12, 0, null));
					representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_EmbedAuto, 12, 0, null));
					if (addSixteenBit)
					{
						representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_INDEX, 16, 0, null));
						representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_EmbedAuto, 16, 0, null));
					}
				}
				if (C != ImGearCompressions.IG_COMPRESSION_JPEG)
				{
					representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_AUTO, 8, 0, null));
					representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_PALETTE, 8, 0, null));
					if (!separated && !minIsBlack)
					{
						representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_AUTO, 12, 0, null));
						representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_PALETTE, 12, 0, null));
					}
					if (addSixteenBit)
					{
						representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_AUTO, 16, 0, null));
						representations.Add(new EZ(ImGearColorSpaceIDs.IG_CS_PALETTE, 16, 0, null));
					}
				}
			}
			int blockRows;
			int blockSize;
			// ZLB derives the rows per block from the settings and the page size, and GZ.U
			// receives that value as request.F.
			ZLB(settings, A.DIB.Width, A.DIB.Height, out blockRows, out blockSize);
			XY.WY request = new XY.WY(D);
			request.A = E;
			request.C = representations;
			request.F = blockRows;
			XY representation = GZ.U(A, request);
			// When E is set, an RGB result whose B.B is null is rejected as an incorrect argument.
			if (E && representation != null && representation.A.Value == ImGearColorSpaceIDs.IG_CS_RGB && representation.B.B == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.IGRERR_INCORRECT_ARGUMENT, GFC.B(3274));
			}
			return representation;
		}

		/// <summary>
		/// Returns the writer from the first registered PCC whose B equals kind, so an earlier GOB
		/// registration takes precedence. The enumerator is disposed by hand in the finally block,
		/// as a foreach would do. If no factory matches, the error is thrown.
		/// </summary>
		private SCC.QCC FOB(SCC.LCC kind, ImGearDIB dib, SCC.HCC directory, VDB stream, XY representation, WZ compressor, ImGearSaveOptions saveOptions)
		{
			System.Collections.IEnumerator enumerator = this.SN.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					SCC.PCC writerFactory = enumerator.Current as SCC.PCC;
					if (writerFactory != null && writerFactory.B == kind)
					{
						return writerFactory.A(dib, directory, stream, representation, compressor, saveOptions);
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			ImGearException.ThrowError(ImGearErrorCodes.IGRERR_NO_BITMAP_IO_FOUND, GFC.B(28669) + kind.ToString() + GFC.B(28666));
			return null;
		}

		internal void GOB(SCC.PCC writerFactory)
		{
			// Duplicates are kept; FOB uses whichever of them was registered first.
			this.SN.Add(writerFactory);
		}

		/// <summary>
		/// Writes the blocks of one plane and records, for each block, its start position in XG and
		/// its byte length in DJ.
		/// </summary>
		private void HOB(ImGearDIB dib, VDB stream, SCC.HCC directory, SCC.QCC writer, int plane)
		{
			// XG covers every block of every plane. For example, 30 entries with 3 channels give
			// 10 blocks per plane.
			int blocksPerPlane = directory.XG.Length / directory.RJ.C.Length;
			// In the per-plane mode WQ calls this method once for each plane, so each call covers
			// only its own share. Otherwise a single call writes all entries.
			int blockCount = (directory.FJ == SCC.VBC.A) ? blocksPerPlane : directory.XG.Length;
			int row = 0;
			if (!directory.HJ)
			{
				int width = dib.Width;
				int i = 0;
				while (i < blockCount)
				{
					int index = plane * blocksPerPlane + i;
					directory.XG[index] = (int)stream.GB;
					// AB returns the row at which the next strip starts.
					row = writer.AB(stream, row, 0, width, plane);
					directory.DJ[index] = (int)stream.GB - directory.XG[index];
					i++;
				}
			}
			else
			{
				int tileWidth = 0;
				int tilesPerPlane = 0;
				// Counts the tiles by stepping KJ rows and JJ columns. A 100×70 page with 32×32
				// tiles has 3 rows of tiles times 4 columns, which is 12 tiles.
				for (int i = 0; i < dib.Height; i += directory.KJ)
				{
					for (int j = 0; j < dib.Width; j += directory.JJ)
					{
						tilesPerPlane++;
					}
				}
				int tile = 0;
				while (row < dib.Height)
				{
					int column = 0;
					while (column < dib.Width)
					{
						int index = plane * tilesPerPlane + tile;
						// The last tile in a row is clipped: Math.Min(32, 100 - 96) gives 4
						// columns.
						tileWidth = Math.Min(directory.JJ, dib.Width - column);
						directory.XG[index] = (int)stream.GB;
						writer.AB(stream, row, column, tileWidth, plane);
						directory.DJ[index] = (int)stream.GB - directory.XG[index];
						column += directory.JJ;
						tile++;
					}
					row += directory.KJ;
				}
			}
			// Called once, after all blocks of this plane.
			writer.BB();
		}

		private void WQ(ImGearRasterPage page, VDB stream, SCC.HCC directory, XY representation, ImGearSaveOptions saveOptions)
		{
			SCC.QCC writer = null;
			ImGearDIB dib = page.DIB;
			// Uncompressed and PackBits share writer kind A and differ only in the compressor
			// passed. Only JPEG writers receive the save options.
			switch (directory.RG)
			{
			case ImGearTIFFCompression.Uncompressed:
				writer = this.FOB(SCC.LCC.A, dib, directory, stream, representation, new SCC.RCC(), null);
				break;
			case ImGearTIFFCompression.LZW:
				writer = this.FOB(SCC.LCC.D, dib, directory, stream, representation, null, null);
				break;
			case ImGearTIFFCompression.CCITT_1D:
			case ImGearTIFFCompression.GROUP_3:
			case ImGearTIFFCompression.GROUP_4:
				writer = this.FOB(SCC.LCC.B, dib, directory, stream, representation, null, null);
				break;
			case ImGearTIFFCompression.Packbits:
				writer = this.FOB(SCC.LCC.A, dib, directory, stream, representation, new SZ(), null);
				break;
			case ImGearTIFFCompression.DeflateObsolete:
			case ImGearTIFFCompression.Deflate:
				writer = this.FOB(SCC.LCC.C, dib, directory, stream, representation, null, null);
				break;
			case ImGearTIFFCompression.JPEG:
			case ImGearTIFFCompression.JPEG_2:
				writer = this.FOB(SCC.LCC.E, dib, directory, stream, representation, null, saveOptions);
				break;
			}
			// Per-plane mode makes one HOB pass for each entry of representation.C.
			if (directory.FJ == SCC.VBC.A)
			{
				for (int i = 0; i < representation.C.Length; i++)
				{
					this.HOB(dib, stream, directory, writer, i);
				}
				return;
			}
			this.HOB(dib, stream, directory, writer, 0);
		}

		/// <summary>
		/// Finds the thumbnail that follows the first directory. It needs header.L of at least 2,
		/// and tag 1100 must be present in the directory at header.M(0); otherwise it returns null.
		/// The processor is then initialized at header.M(1).
		/// </summary>
		public override JY ZP(VDB A, int B, bool C, BY D)
		{
			SCC.FCC header = new SCC.FCC();
			A.OB(0L, RDB.Begin);
			header.P(A, true, true);
			if (header.L < 2)
			{
				return null;
			}
			SCC.HCC directory = new SCC.HCC();
			A.OB((long)header.M(0), RDB.Begin);
			directory.EL(A, (SCC.KCC)D, new ImGearLoadOptions());
			directory.PF = (SCC.KCC)D;
			if (directory.AL.Children.LookUp(1100) == null)
			{
				return null;
			}
			A.OB((long)header.M(1), RDB.Begin);
			ExifReaderWriter.ThumbnailProcessor thumbnail = new ExifReaderWriter.ThumbnailProcessor();
			thumbnail.Initialize(A);
			return thumbnail;
		}

		public override ImGearRasterPage BQ(JY A)
		{
			// Only thumbnail processors created by ZP are handled; any other handle gives null.
			if (A is ExifReaderWriter.ThumbnailProcessor)
			{
				return ExifReaderWriter.LoadThumbnail((ExifReaderWriter.ThumbnailProcessor)A);
			}
			return null;
		}

		public override void AQ(ImGearRasterPage A, VDB B, JY C)
		{
			if (C is ExifReaderWriter.ThumbnailProcessor)
			{
				ExifReaderWriter.SaveThumbnail(A, B, (ExifReaderWriter.ThumbnailProcessor)C);
			}
		}

		/// <summary>
		/// Converts tenth-inch units to inches, and meter or tenth-centimeter units to centimeters.
		/// Other units are left unchanged.
		/// </summary>
		public static void IOB(ref ImGearResolution A)
		{
			ImGearResolutionUnits units = A.Units;
			if (units == ImGearResolutionUnits.IG_UNITS_10_INCHES)
			{
				A.ConvertUnits(ImGearResolutionUnits.IG_UNITS_INCH);
				return;
			}
			if (units != ImGearResolutionUnits.IG_UNITS_METER && units != ImGearResolutionUnits.IG_UNITS_10_CENTIMETERS)
			{
				return;
			}
			A.ConvertUnits(ImGearResolutionUnits.IG_UNITS_CENTIMETER);
		}

		/// <summary>
		/// Only centimeters and inches map to absolute TIFF units, so calling IOB first keeps meter
		/// values absolute instead of NoAbsoluteUnit.
		/// </summary>
		public static ImGearTIFFResolutionUnit JOB(ImGearResolutionUnits A)
		{
			if (A == ImGearResolutionUnits.IG_UNITS_CENTIMETER)
			{
				return ImGearTIFFResolutionUnit.Centimeter;
			}
			if (A != ImGearResolutionUnits.IG_UNITS_INCH)
			{
				return ImGearTIFFResolutionUnit.NoAbsoluteUnit;
			}
			return ImGearTIFFResolutionUnit.Inch;
		}

		private class UBC
		{
			public UBC(SCC.XBC A, ImGearNativeDataTypes B, int C)
			{
				this.A = A;
				this.B = B;
				this.C = C;
			}

			public SCC.XBC A;

			public ImGearNativeDataTypes B;

			public int C;

			/// <summary>
			/// D orders by A taken as ushort, and E orders by B. The ushort difference always fits
			/// in an int.
			/// </summary>
			public static readonly System.Collections.Generic.IComparer<SCC.UBC> D = new SCC.UBC.SBC();

			public static readonly System.Collections.Generic.IComparer<SCC.UBC> E = new SCC.UBC.TBC();

			private class SBC : System.Collections.Generic.IComparer<SCC.UBC>
			{
				public SBC()
				{
				}

				public int Compare(SCC.UBC x, SCC.UBC y)
				{
					return (ushort)x.A - (ushort)y.A;
				}
			}

			private class TBC : System.Collections.Generic.IComparer<SCC.UBC>
			{
				public TBC()
				{
				}

				public int Compare(SCC.UBC x, SCC.UBC y)
				{
					return (int)(x.B - y.B);
				}
			}
		}

		/// <summary>
		/// Reads and writes the file header: the order marker, the Magic value and the
		/// first-directory pointer. It also walks the directory chain from that pointer. Offsets
		/// are read relative to baseOffset.
		/// </summary>
		public class FCC : KY
		{
			private const short Magic = 42;

			private short version;

			private int baseOffset;

			/// <summary>
			/// Defaults to the little-endian marker, as V reports.
			/// </summary>
			private short byteOrder = 18761;

			public FCC()
			{
				this.baseOffset = 0;
			}

			/// <summary>
			/// Version stays 0 in this constructor and the default one until O reads a header.
			/// </summary>
			public FCC(int A)
			{
				this.baseOffset = A;
			}

			public FCC(ABB A)
			{
				this.baseOffset = 0;
				this.byteOrder = (A == ABB.IG_LITTLE_ENDIAN) ? (short)18761 : (short)19789;
				this.version = Magic;
			}

			public short T
			{
				get
				{
					return this.version;
				}
			}

			public short U
			{
				get
				{
					return this.byteOrder;
				}
			}

			public ABB V
			{
				get
				{
					if (this.byteOrder == 18761)
					{
						return ABB.IG_LITTLE_ENDIAN;
					}
					return ABB.IG_BIG_ENDIAN;
				}
			}

			public int W
			{
				get
				{
					return this.baseOffset;
				}
			}

			public void P(VDB A, bool B, bool C)
			{
				// int.MaxValue means the directory walk has no count limit.
				this.P(A, B, 2147483647, C);
			}

			public void O(VDB A)
			{
				// The marker is read as little-endian. Only 19789 switches the stream to
				// big-endian before the version is read, and any other marker besides 18761
				// throws.
				A.BC = ABB.IG_LITTLE_ENDIAN;
				this.byteOrder = A.DC();
				if (this.byteOrder != 18761)
				{
					if (this.byteOrder != 19789)
					{
						ImGearException.ThrowError(ImGearErrorCodes.IGRERR_NOT_TIFF_FILE);
					}
					else
					{
						A.BC = ABB.IG_BIG_ENDIAN;
					}
				}
				this.version = A.DC();
			}

			public void P(VDB A, bool B, int C, bool D)
			{
				this.O(A);
				// The position of the first-directory pointer is saved so that a retry can read it
				// again.
				long position = A.GB;
				this.B = this.R(A, B, D, true, C);
				A.OB(position, RDB.Begin);
				// If the first walk finds no directory, it is repeated with checkFlag forced to
				// true.
				if (this.B.Length == 0)
				{
					this.B = this.R(A, B, true, true, C);
				}
			}

			private int[] R(VDB stream, bool filter, bool checkFlag, bool extraFlag, int maxCount)
			{
				uint offset = (uint)stream.FC();
				System.Collections.ArrayList offsets = new System.Collections.ArrayList();
				System.Collections.Generic.HashSet<uint> visited = new System.Collections.Generic.HashSet<uint>();
				SCC.JCC entry = new SCC.JCC(this.baseOffset);
				// The walk stops on a zero pointer, an offset KB rejects, maxCount entries, or an
				// offset already visited, which breaks cycles.
				while (offset != 0u && stream.KB(offset + this.baseOffset) && offsets.Count < maxCount && !visited.Contains(offset))
				{
					visited.Add(offset);
					stream.OB(offset + this.baseOffset, RDB.Begin);
					try
					{
						// One JCC is reused for every directory; after an IOException it is
						// replaced by a fresh one.
						entry.M(stream);
					}
					catch (System.IO.IOException)
					{
						entry = new SCC.JCC(this.baseOffset);
					}
					// An entry is kept when it has B and either passes W or filtering is off. Its
					// next pointer is followed either way.
					if (entry.B != null && (SCC.JCC.W(entry, checkFlag, extraFlag) || !filter))
					{
						offsets.Add(offset);
					}
					if (offset == entry.I)
					{
						offset = 0u;
					}
					else
					{
						offset = entry.I;
					}
				}
				int index = 0;
				int[] result = new int[offsets.Count];
				while (index < offsets.Count)
				{
					result[index] = (int)((uint)offsets[index]);
					index++;
				}
				return result;
			}

			public void Q()
			{
				// Exposes the byte order and the version as leaves 59937 and 59938 of a new
				// TIFF-compatible tree.
				base.N = new ImGearMetadataTree(ImGearMetadataFormats.IG_SELECT_TIFF_COMPATIBLE, 20);
				base.N.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IG_SELECT_TIFF_COMPATIBLE, 59937, this.byteOrder, ImGearNativeDataTypes.inNativeUInt16, true));
				base.N.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.IG_SELECT_TIFF_COMPATIBLE, 59938, this.version, ImGearNativeDataTypes.inNativeUInt16, true));
			}

			public void S(VDB A)
			{
				ABB order = (this.byteOrder == 18761) ? ABB.IG_LITTLE_ENDIAN : ABB.IG_BIG_ENDIAN;
				A.BC = order;
				A.IB(this.byteOrder);
				A.IB(Magic);
				// Placeholder for the first-directory pointer at offset 4, which DOB later reads
				// and patches.
				int firstDirectoryOffset = 0;
				A.IB(firstDirectoryOffset);
			}

			public void S(VDB A, ABB B)
			{
				// Also stores the marker for B, so that later reads of U and V match what was
				// written.
				this.byteOrder = (B == ABB.IG_LITTLE_ENDIAN) ? (short)18761 : (short)19789;
				A.BC = B;
				A.IB(this.byteOrder);
				A.IB(Magic);
				int firstDirectoryOffset = 0;
				A.IB(firstDirectoryOffset);
			}
		}

		public partial class HCC : IY
		{
			public int E;

			public int F;

			public int AJ;

			public int[] JE;

			public ImGearPhotoInterpretations BJ;

			public int CJ;

			/// <summary>
			/// XG and DJ hold each block's stream offset and byte length, filled by HOB.
			/// </summary>
			public int[] XG;

			public int[] DJ;

			public int EJ;

			public ImGearTIFFCompression RG;

			public SCC.VBC FJ;

			public SCC.YBC VI;

			public bool GJ;

			/// <summary>
			/// HJ selects tiles of JJ×KJ pixels over strips.
			/// </summary>
			public bool HJ;

			public short[] IJ;

			public ImGearOrientationModes XE;

			public ImGearResolution OD;

			public int JJ;

			public int KJ;

			public int LJ;

			public bool MJ;

			public SCC.CCC NJ;

			public SCC.BCC OJ;

			public byte[] PJ;

			public string[] QJ;

			public XY RJ;

			public SCC.KCC PF;

			public bool VJ;

			private static string SJ = GFC.B(35650);

			private static string TJ = GFC.B(35701);

			private static string UJ = GFC.B(35752);

			public HCC()
			{
				// Top-left orientation is the default until other code sets it.
				this.XE = ImGearOrientationModes.IGORIENT_TOPLEFT;
			}

			public ImGearMetadataLeaf SO(ImGearTIFTagIDs A)
			{
				// A missing tag gives null; a tag that holds a tree instead of a leaf makes the
				// cast throw.
				return (ImGearMetadataLeaf)base.AL.Children.LookUp((int)A);
			}

			public ImGearMetadataNode TO(ImGearTIFTagIDs A)
			{
				return base.AL.Children.LookUp((int)A);
			}

			private void UO(VDB stream, int offset)
			{
				// Sub-directories are loaded only when tag 34665 is a leaf. The stream position
				// and byte order are restored afterwards, so the caller's reading continues where
				// it left off.
				ImGearMetadataNode exifNode = base.AL.Children.LookUp(34665);
				if (exifNode != null && exifNode is ImGearMetadataLeaf)
				{
					long position = stream.GB;
					ABB byteOrder = stream.BC;
					new ExifReaderWriter(offset)
					{
						MainMetadata = base.AL
					}.LoadSubDirectories(stream);
					stream.OB(position, RDB.Begin);
					stream.BC = byteOrder;
				}
			}
		}
	}
}
