/*
 * Reads and writes an EXIF block stored as TIFF-style directories whose offsets are relative to
 * the stream position where the TIFF header begins. Read records that position, parses the header
 * through SCC.FCC, reads directory 0 into MainMetadata and replaces its EXIF, interoperability and
 * GPS offset tags with the loaded subtrees, then reads directory 1 into ThumbnailMetadata. Write
 * reverses this. It copies the main tree, swaps each subtree back for an offset leaf while summing
 * directory sizes, writes the directories in that same order, and then writes the thumbnail. The
 * fields tiffHeaderOffset and makerNoteOffset are shared by every read and write step. The static
 * helpers edit metadata trees and ImGearMetadataHead roots of TIF, JPG or RAW form.
 */
using System;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
    /// <summary>
    /// EXIF Reader/Writer class
    /// </summary>
    internal class ExifReaderWriter
    {
        /// <summary>
        /// Tag numbers for the TIFF and EXIF fields this class reads or rewrites. JpegApp1Marker is
        /// 0xFFE1, the tag given to a JPEG APP1 segment tree.
        /// </summary>
        private const int ExifIfdPointerTag = 34665;
        private const int GpsIfdPointerTag = 34853;
        private const int InteroperabilityIfdPointerTag = 40965;
        private const int MakerNoteTag = 37500;
        private const int ExifVersionTag = 36864;
        private const int FlashpixVersionTag = 40960;
        private const int ColorSpaceTag = 40961;
        private const int PixelXDimensionTag = 40962;
        private const int PixelYDimensionTag = 40963;
        private const int ComponentsConfigurationTag = 37121;
        private const int OrientationTag = 274;
        private const int ResolutionUnitTag = 296;
        private const int XResolutionTag = 282;
        private const int YResolutionTag = 283;
        private const int YCbCrPositioningTag = 531;
        private const int JpegApp1Marker = 65505;
        private const int JpegAppIdentifierTag = 380;

        /// <summary>
        /// Metadata of the primary image directory.
        /// </summary>
        public ImGearMetadataTree MainMetadata;

        /// <summary>
        /// Metadata of the thumbnail directory.
        /// </summary>
        public ImGearMetadataTree ThumbnailMetadata;

        /// <summary>
        /// ImGearRasterPage object for thumbnail
        /// </summary>
        public ImGearRasterPage Thumbnail;

        /// <summary>
        /// EXIF Thumbnail compression format.
        /// </summary>
        public ImGearCompressions ThumbnailCompression;

        /// <summary>
        /// Position of the TIFF header in the stream.
        /// </summary>
        private int tiffHeaderOffset;

        /// <summary>
        /// Offset of the maker's notes.
        /// </summary>
        private int makerNoteOffset;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="tiffHeaderOffset">Sets the position of the TIFF header.</param>
        public ExifReaderWriter(int tiffHeaderOffset)
        {
            // Read and Write both replace this value with the current stream position. So a value
            // set here only matters for CreateThumbnailProcessor called before either of them.
            this.tiffHeaderOffset = tiffHeaderOffset;
        }

        public ExifReaderWriter()
        {
        }

        /// <summary>
        /// Needs MainMetadata to be set already, because it reads the offset tags from that tree.
        /// Read calls it right after filling MainMetadata.
        /// </summary>
        public void LoadSubDirectories(VDB stream)
        {
            // try to load the EXIF data
            ImGearMetadataTree exifTree = null;
            // Each subdirectory load has its own try block. An IOException in one only raises a
            // warning, and the loads after it still run.
            try
            {
                exifTree = LoadSubDirectory(stream, MainMetadata, ExifIfdPointerTag, ImGearMetadataFormats.EXIF);
            }
            catch (IOException)
            {
                ImGearWarning.D(ImGearErrorCodes.FILE_READ_ERROR, GFC.B(27227));
            }

            // try to load the EXIF interop data
            if (exifTree != null)
            {
                // The interoperability pointer lives inside the EXIF directory, so this load only
                // runs when an EXIF tree was found and attached.
                try
                {
                    LoadSubDirectory(stream, exifTree,
                       InteroperabilityIfdPointerTag, ImGearMetadataFormats.EXIF_INTEROPERABILITY);
                }
                catch (IOException)
                {
                    ImGearWarning.D(ImGearErrorCodes.FILE_READ_ERROR, GFC.B(27278));
                }
            }

            // try to load the GPS data
            try
            {
                // The GPS pointer sits in the main directory, so this load does not depend on the
                // EXIF load succeeding.
                LoadSubDirectory(stream, MainMetadata,
                        GpsIfdPointerTag, ImGearMetadataFormats.EXIF_GPS);
            }
            catch (IOException)
            {
                ImGearWarning.D(ImGearErrorCodes.FILE_READ_ERROR, GFC.B(27363));
            }
        }

        /// <summary>
        /// Call this function to read in all the meta-data from an EXIF file.
        /// After calling this function the main and thumbnail metadata objects are filled in.
        /// </summary>
        /// <param name="stream">Open file to read from.</param>
        /// <returns>The parsed segment.</returns>
        public ABB Read(VDB stream)
        {
            // The TIFF header offset is the number of bytes read before we see an EXIF header
            tiffHeaderOffset = (int)stream.GB;

            // The header parser is told where the header starts. Its directory offsets (segment.M)
            // are then relative to that point, the same base ReadDirectory adds back.
            SCC.FCC segment = new SCC.FCC(tiffHeaderOffset);
            segment.P(stream, false, true);

            // Only the first directory gets its subdirectories expanded. The second directory, if
            // present, is kept as flat thumbnail metadata.
            if (segment.L > 0)
            {
                MainMetadata = ReadDirectory(stream, segment.M(0), ImGearMetadataFormats.TIF);
                LoadSubDirectories(stream);
            }

            if (segment.L > 1)
            {
                ThumbnailMetadata = ReadDirectory(stream, segment.M(1), ImGearMetadataFormats.TIF);
            }

            // Returns the JPEG segment information the header parser collected. Write accepts the
            // same type for writing the segment header.
            return segment.V;
        }

        /// <summary>
        /// Saves all the metadata and the thumbnail to the stream.
        /// </summary>
        public void Write(VDB stream)
        {
            // Writes with no segment information, passing null for it.
            Write(stream, (ABB)null);
        }

        /// <summary>
        /// Saves all the metadata and the thumbnail to the stream.
        /// </summary>
        /// <param name="stream">The File to save to.</param>
        /// <param name="segmentInfo">The JPEG segment used to write the segment header.</param>
        public void Write(VDB stream, ABB segmentInfo)
        {
            // Every offset written below is relative to this position, so it must be taken before
            // the header is written.
            tiffHeaderOffset = (int)stream.GB;

            SCC.FCC segment = new SCC.FCC(tiffHeaderOffset);
            segment.S(stream, segmentInfo);

            // After the header is written, the stream sits just past it. This steps back four
            // bytes and stores the header length there. For TIFF that field is the first-directory
            // offset, so the main directory follows the header directly; for an 8-byte header the
            // value is 8.
            int headerLength = (int)(stream.GB - tiffHeaderOffset);
            stream.OB(-4L, RDB.Current);
            stream.IB(headerLength);

            int offset = headerLength;
            int nextOffset = 0;

            // write out the main metadata (only if it is not null).
            if (MainMetadata != null)
            {
                ImGearMetadataTree exifTree = null;
                ImGearMetadataTree interopTree = null;
                ImGearMetadataTree gpsTree = null;
                // The work is done on a copy so that detaching subtrees into offset leaves does
                // not change MainMetadata itself.
                ImGearMetadataTree mainTree = CopyTree(MainMetadata, ImGearMetadataFormats.EXIF, (int)ImGearMetadataFormats.TIF);

                // Advances offset past the main directory and every subdirectory in write order.
                // Example: header 8, main 100, EXIF 60, no interop, GPS 40 gives EXIF pointer 108,
                // GPS pointer 168 and a final offset of 208.
                SplitSubDirectories(mainTree, ref offset, ref exifTree, ref interopTree, ref gpsTree);
                // The final offset is where the thumbnail directory will start. It becomes the
                // main directory's next-directory link only when a thumbnail or thumbnail metadata
                // will be written; otherwise the link is 0.
                nextOffset = Thumbnail != null || ThumbnailMetadata != null ? offset : 0;

                // Write order must be main, EXIF, interop, GPS. That is the order
                // SplitSubDirectories used to compute the pointer values, so reordering these
                // calls would make the pointers aim at the wrong directories.
                WriteDirectory(mainTree, stream, tiffHeaderOffset, nextOffset);
                if (exifTree != null)
                {
                    WriteDirectory(exifTree, stream, tiffHeaderOffset, 0);
                    if (interopTree != null)
                    {
                        WriteDirectory(interopTree, stream, tiffHeaderOffset, 0);
                    }
                }
                if (gpsTree != null)
                {
                    WriteDirectory(gpsTree, stream, tiffHeaderOffset, 0);
                }
            }

            // Do we have a Thumbnail to save out?
            if (Thumbnail != null)
            {
                // The thumbnail page is written through the registered TIF filter at the current
                // position, relative to the same header offset.
                SCC filter = (SCC)ImGearFileFormats.Filters.Get(ImGearFormats.TIF);
                BY format = ((HY)filter).PP();

                filter.AOB(Thumbnail, stream, 0, 0, ThumbnailCompression, format, tiffHeaderOffset, false, ImGearSaveOptions.H);
                // When a thumbnail page is written, the method returns here, so ThumbnailMetadata
                // is not written as a separate directory.
                return;
            }

            if (ThumbnailMetadata != null)
            {
                // Without a page, the thumbnail directory is written from its metadata alone, with
                // a next link of 0 marking it as the last directory.
                WriteDirectory(ThumbnailMetadata, stream, tiffHeaderOffset, 0);
            }
        }

        /// <summary>
        /// Updates the offsets of the EXIF, interop and GPS directories.
        /// </summary>
        /// <returns>Total size of the directories.</returns>
        public static int UpdateSubDirectoryOffsets(ImGearMetadataTree mainTree, ImGearMetadataTree exifTree,
            ImGearMetadataTree interopTree, ImGearMetadataTree gpsTree, int baseOffset)
        {
            // Works like SplitSubDirectories but leaves the trees' structure alone and only
            // rewrites existing pointer values, starting at baseOffset. Example: base 8, main 100,
            // EXIF 60, interop 20, GPS 40 gives EXIF 108, interop 168, GPS 188, and returns 220.
            int size = 0;

            // With no main tree nothing is updated and the size is 0.
            if (mainTree != null)
            {
                size = SCC.JCC.Y(mainTree);

                if (exifTree != null)
                {
                    UpdateExifOffsetLeaf(mainTree, ExifIfdPointerTag, baseOffset + size);
                    size += SCC.JCC.Y(exifTree);

                    if (interopTree != null)
                    {
                        // update the EXIF Interop Metadata field
                        UpdateExifOffsetLeaf(exifTree, InteroperabilityIfdPointerTag, baseOffset + size);
                        size += SCC.JCC.Y(interopTree);
                    }
                }

                if (gpsTree != null)
                {
                    UpdateExifOffsetLeaf(mainTree, GpsIfdPointerTag, baseOffset + size);
                    size += SCC.JCC.Y(gpsTree);
                }
            }
            return size;
        }

        /// <summary>
        /// Overwrites the pointer only when the tag exists as a leaf holding a boxed int. A missing
        /// tag, a tree node or another data type leaves the tree unchanged without an error.
        /// </summary>
        private static void UpdateExifOffsetLeaf(ImGearMetadataTree tree,
            int tag, int offset)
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
        /// Replaces the sub directories by offset leaves and computes their offsets.
        /// </summary>
        public static void SplitSubDirectories(ImGearMetadataTree tree, ref int offset,
            ref ImGearMetadataTree exifTree, ref ImGearMetadataTree interopTree, ref ImGearMetadataTree gpsTree)
        {
            // Pointer values are measured from the incoming offset. On return, offset points just
            // past the last directory.
            int size = 0;

            // EXIF and GPS subtrees are looked up by their format value used as a tag. Each is
            // replaced in place by a zero UInt32 leaf carrying the matching pointer tag, so the
            // directory keeps its entry order.
            exifTree = DetachSubDirectory(tree, (int)ImGearMetadataFormats.EXIF, ImGearMetadataFormats.TIF, ExifIfdPointerTag);
            gpsTree = DetachSubDirectory(tree, (int)ImGearMetadataFormats.EXIF_GPS, ImGearMetadataFormats.TIF, GpsIfdPointerTag);
            // Any other nested trees are dropped before measuring, so the size covers only the
            // leaves that will be written, the new pointer leaves included.
            RemoveSubTrees(tree);
            size = SCC.JCC.Y(tree);
            offset = offset + size;

            // interopTree is assigned only inside this branch. When there is no EXIF subtree it
            // keeps whatever the caller passed in.
            if (exifTree != null)
            {
                SetOffsetLeaf(tree, ExifIfdPointerTag, offset);
                interopTree = DetachSubDirectory(exifTree, (int)ImGearMetadataFormats.EXIF_INTEROPERABILITY,
                    ImGearMetadataFormats.EXIF, InteroperabilityIfdPointerTag);
                RemoveSubTrees(exifTree);
                size = SCC.JCC.Y(exifTree);
                offset = offset + size;

                if (interopTree != null)
                {
                    // The interoperability pointer is stored in the EXIF directory, not in the
                    // main one, and points just past the EXIF directory.
                    SetOffsetLeaf(exifTree, InteroperabilityIfdPointerTag, offset);
                    RemoveSubTrees(interopTree);
                    size = SCC.JCC.Y(interopTree);
                    offset = offset + size;
                }
            }

            if (gpsTree != null)
            {
                // The GPS directory follows the EXIF and interop directories, so its pointer uses
                // the offset after them, or directly after the main directory when they are
                // absent.
                SetOffsetLeaf(tree, GpsIfdPointerTag, offset);
                RemoveSubTrees(gpsTree);
                size = SCC.JCC.Y(gpsTree);
                offset = offset + size;
            }
        }

        /// <summary>
        /// Returns null when no thumbnail directory was read. Otherwise the processor gets a clone
        /// of the thumbnail metadata plus the current header offset, so it should be called after
        /// Read.
        /// </summary>
        public JY CreateThumbnailProcessor(VDB stream)
        {
            if (ThumbnailMetadata == null)
            {
                return null;
            }

            ThumbnailProcessor processor = new ThumbnailProcessor();
            processor.Initialize(stream, (ImGearMetadataTree)ThumbnailMetadata.Clone(), tiffHeaderOffset);
            return processor;
        }

        /// <summary>
        /// Forwards to the processor, which must already be initialized.
        /// </summary>
        public static ImGearRasterPage LoadThumbnail(ThumbnailProcessor processor)
        {
            return processor.LoadPage();
        }

        /// <summary>
        /// Forwards to the processor, which writes the page using its own filter state.
        /// </summary>
        public static void SaveThumbnail(ImGearRasterPage page, VDB stream, ThumbnailProcessor processor)
        {
            processor.SavePage(page, stream);
        }

        private void LoadMakerNote(VDB stream, ImGearMetadataTree tree, ImGearMetadataFormats format)
        {
            // Only a maker note held as array data is expanded. Its leaf is removed and the parsed
            // maker note tree is appended to the end of the directory's children.
            ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)tree.Children.LookUp(ImGearEXIFTagIDs.MAKERNOTE);
            if (leaf != null && leaf.Data is Array)
            {
                // The maker note is parsed with the maker note offset recorded by ReadDirectory
                // and the TIFF header offset, not with a position taken from this leaf.
                MakerNoteReader makerNote = new MakerNoteReader(leaf.Data, stream, makerNoteOffset, tiffHeaderOffset);
                tree.Children.Remove(leaf);
                tree.Children.Add(makerNote.Tree);
            }
        }

        /// <summary>
        /// Loads a sub directory referenced by an offset tag and puts it in place of that tag.
        /// </summary>
        /// <param name="stream">Open file to read from.</param>
        /// <param name="parent">Metadata Tree holding the offset tag.</param>
        /// <param name="tag">Offset tag ID.</param>
        /// <param name="format">Metadata format of the sub directory.</param>
        /// <returns>The Metadata Tree for the loaded directory, or null.</returns>
        private ImGearMetadataTree LoadSubDirectory(VDB stream,
            ImGearMetadataTree parent, int tag,
            ImGearMetadataFormats format)
        {
            // Returns null and leaves the parent untouched when the tag is missing, its value is
            // 0, or the directory could not be read.
            ImGearMetadataTree subTree = null;
            ImGearMetadataLeaf offsetLeaf
                = (ImGearMetadataLeaf)parent.Children.LookUp(tag);
            if (offsetLeaf != null)
            {
                // The tag must be a leaf holding a boxed int for these casts to succeed.
                int offset = (int)offsetLeaf.Data;
                if (offset != 0)
                {
                    // The offset is relative to the TIFF header; ReadDirectory adds
                    // tiffHeaderOffset to it.
                    subTree = ReadDirectory(stream, offset, format);
                    if (subTree != null)
                    {
                        LoadMakerNote(stream, subTree, format);

                        // we have the metadata, add it to the passed in metadata and
                        // remove the old reference to the offset
                        parent.Children.Remove(offsetLeaf);
                        // The subtree is appended at the end of the parent's children rather than
                        // put at the offset leaf's old index. Split and detach find it again by
                        // its format value.
                        parent.Children.Add(subTree);
                    }
                }
            }

            return subTree;
        }

        /// <summary>
        /// Loads the directory located at the given offset.
        /// </summary>
        /// <param name="stream">Raw File to read from.</param>
        /// <param name="offset">The Offset that the directory is located at.</param>
        /// <param name="format">The MetadataFormat of the data we are loading.</param>
        /// <returns>The Metadata Tree for the directory, or null.</returns>
        private ImGearMetadataTree ReadDirectory(VDB stream, int offset,
            ImGearMetadataFormats format)
        {
            ImGearMetadataTree tree = null;

            // Example: a header at stream position 12 and a directory offset of 8 give an absolute
            // position of 20.
            int position = offset + tiffHeaderOffset;
            // Reads only if the seek lands exactly on the requested position. A position past the
            // end or otherwise unreachable gives null, not an exception.
            if (stream.OB(position, RDB.Begin) == position)
            {
                SCC.JCC reader = new SCC.JCC(tiffHeaderOffset, format);
                reader.M(stream);

                // The maker note offset is filled from the first directory that yields a nonzero
                // value. Read never resets it, so it keeps that value for the rest of this
                // object's life.
                if (makerNoteOffset == 0)
                {
                    SCC.ICC makerNote = reader.V(MakerNoteTag);
                    makerNoteOffset = makerNote.E;
                }

                tree = reader.S(stream);
            }
            return tree;
        }

        /// <summary>
        /// Removes the sub trees of a metadata tree.
        /// </summary>
        private static void RemoveSubTrees(ImGearMetadataTree tree)
        {
            // Uses an index loop instead of foreach because children are removed during the scan.
            if (tree == null)
            {
                return;
            }

            ImGearMetadataNode node;
            int index = 0;
            while (index < tree.Children.Count)
            {
                node = tree.Children[index];

                if (node is ImGearMetadataTree)
                {
                    // After a removal the next child shifts into this index, so the index is not
                    // advanced. Example: [leaf, tree, tree, leaf] removes both trees at index 1
                    // and ends as [leaf, leaf].
                    tree.Children.Remove(node);
                    continue;
                }
                index++;
            }
        }

        private static void WriteDirectory(ImGearMetadataTree tree, VDB stream,
            int headerOffset, int nextOffset)
        {
            // nextOffset is written as the directory's next-directory link, relative to
            // headerOffset; 0 marks the last directory.
            SCC.JCC.Z(tree, stream, headerOffset, nextOffset);
        }

        private static void SetOffsetLeaf(ImGearMetadataTree tree, int tag, int offset)
        {
            // The found node is cast to a leaf, so the tag must not name a subtree. Only a boxed
            // int value is replaced, which matches the 0 placed by DetachSubDirectory.
            ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)tree.Children.LookUp(tag);

            if (leaf != null)
            {
                if (leaf.Data is int)
                {
                    leaf.Data = offset;
                }
            }
        }

        private static ImGearMetadataTree DetachSubDirectory(ImGearMetadataTree tree, int tag,
            ImGearMetadataFormats leafFormat, int leafTag)
        {
            // Returns null when the tree is null, when the tag is absent, or when the tag names a
            // leaf. In the leaf case the tree is left unchanged.
            if (tree == null)
            {
                return null;
            }

            ImGearMetadataTree subTree = null;
            ImGearMetadataNode node = tree.Children.LookUp(tag);

            if (node != null)
            {
                if (node is ImGearMetadataTree)
                {
                    subTree = (ImGearMetadataTree)node;
                    int index = tree.Children.IndexOf(subTree);

                    // The placeholder value 0 is a boxed int, so SetOffsetLeaf and
                    // UpdateExifOffsetLeaf can later overwrite it.
                    ImGearMetadataLeaf offsetLeaf = new ImGearMetadataLeaf(leafFormat, leafTag, 0, ImGearNativeDataTypes.UInt32Type, false);
                    tree.Children[index] = offsetLeaf;
                }
            }

            return subTree;
        }

        /// <summary>
        /// Create a root tree root.
        /// </summary>
        public static ImGearMetadataTree CreateRootTree()
        {
            // Builds a TIF root whose only child is a new EXIF subtree from CreateExifTree.
            ImGearMetadataTree root = new ImGearMetadataTree(
                ImGearMetadataFormats.TIF, (int)ImGearMetadataFormats.TIF);
            ImGearMetadataTree exifTree = CreateExifTree();
            root.Children.Add(exifTree);
            return root;
        }

        /// <summary>
        /// Create an EXIF tree root.
        /// </summary>
        public static ImGearMetadataTree CreateExifTree()
        {
            ImGearMetadataTree tree = new ImGearMetadataTree(
                ImGearMetadataFormats.EXIF, (int)ImGearMetadataFormats.EXIF);

            // Four-byte version value stored with the text data type.
            byte[] exifVersion = new byte[] { 48, 50, 50, 48 };
            tree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.EXIF,
                ExifVersionTag, exifVersion, ImGearNativeDataTypes.TextType, true));

            byte[] flashpixVersion = new byte[] { 48, 49, 48, 48 };
            tree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.EXIF,
                FlashpixVersionTag, flashpixVersion, ImGearNativeDataTypes.TextType, true));

            return tree;
        }

        /// <summary>
        /// Updates the Orientation and X/Y Resolution values and removes the
        /// image layout tags. It will add fields, if needed.
        /// </summary>
        /// <param name="tree">Root TIFF Metadata tree.</param>
        /// <param name="page">Page that contains the desired resolution info.</param>
        /// <param name="compression">Compression format of the image.</param>
        /// <param name="exifData">EXIF data of the page.</param>
        public static void UpdateMainTags(ImGearMetadataTree tree, ImGearPage page,
            ImGearCompressions compression, XY exifData)
        {
            // The resolution is passed by ref to SCC.IOB, which may adjust it, before units and
            // ratios are read from it.
            ImGearResolution resolution = (ImGearResolution)page.DIB.ImageResolution;
            SCC.IOB(ref resolution);
            // Centimeters map to SCC.WBC.C and inches to SCC.WBC.B. Any other unit falls back to
            // SCC.WBC.A.
            SCC.WBC units =
                resolution.Units == ImGearResolutionUnits.CENTIMETERS ?
                    SCC.WBC.C :
                    resolution.Units == ImGearResolutionUnits.INCHES ?
                        SCC.WBC.B :
                        SCC.WBC.A;
            ImGearRationalInt xResolution = new ImGearRationalInt(resolution.XNumerator, resolution.XDenominator);
            ImGearRationalInt yResolution = new ImGearRationalInt(resolution.YNumerator, resolution.YDenominator);

            tree.Children.P(new ImGearMetadataLeaf(
                ImGearMetadataFormats.TIF, OrientationTag,
                (short)page.Orientation.Value, ImGearNativeDataTypes.UInt16Type, true));
            tree.Children.P(new ImGearMetadataLeaf(
                ImGearMetadataFormats.TIF, ResolutionUnitTag,
                (short)(ushort)units, ImGearNativeDataTypes.UInt16Type, true));
            tree.Children.P(new ImGearMetadataLeaf(
                ImGearMetadataFormats.TIF, XResolutionTag,
                xResolution, ImGearNativeDataTypes.Rational64sType, true));
            tree.Children.P(new ImGearMetadataLeaf(
                ImGearMetadataFormats.TIF, YResolutionTag,
                yResolution, ImGearNativeDataTypes.Rational64sType, true));

            // These tags describe the old image data layout and are removed from the tree. The
            // list includes YCBCRPOSITIONING, so the positioning leaf added for JPEG below follows
            // its removal.
            ImGearTIFTagIDs[] layoutTags = new ImGearTIFTagIDs[] {
                ImGearTIFTagIDs.IMAGEWIDTH,
                ImGearTIFTagIDs.IMAGELENGTH,
                ImGearTIFTagIDs.BITSPERSAMPLE,
                ImGearTIFTagIDs.COMPRESSION,
                ImGearTIFTagIDs.PHOTOMETRICINTERPRETATION,
                ImGearTIFTagIDs.SAMPLESPERPIXEL,
                ImGearTIFTagIDs.PLANARCONFIGURATION,
                ImGearTIFTagIDs.YCBCRSUBSAMPLING,
                ImGearTIFTagIDs.YCBCRPOSITIONING,
                ImGearTIFTagIDs.STRIPOFFSETS,
                ImGearTIFTagIDs.STRIPBYTECOUNTS,
                ImGearTIFTagIDs.ROWSPERSTRIP,
                ImGearTIFTagIDs.JPEGINTERCHANGEFORMAT,
                ImGearTIFTagIDs.JPEGINTERCHANGEFORMATLENGTH};
            foreach (ImGearTIFTagIDs tag in layoutTags)
            {
                tree.Children.Remove((int)tag);
            }

            // White point and primary chromaticities are kept only when exifData.B.A is set.
            if (exifData.B.A == null)
            {
                tree.Children.Remove((int)ImGearTIFTagIDs.WHITEPOINT);
                tree.Children.Remove((int)ImGearTIFTagIDs.PRIMARYCHROMATICITIES);
            }

            if (compression == ImGearCompressions.JPEG)
            {
                // This leaf is added with Add, not P, after the layout tag list above has removed
                // any existing positioning entry.
                int positioning = 2;
                tree.Children.Add(new ImGearMetadataLeaf(
                    ImGearMetadataFormats.TIF, YCbCrPositioningTag,
                    positioning, ImGearNativeDataTypes.UInt16Type, true));
            }

            // The EXIF subtree is found by its format. A default one with version leaves is
            // created if it is missing, so UpdateExifTags always gets a tree.
            ImGearMetadataTree exifTree = tree.Children.M(ImGearMetadataFormats.EXIF);
            if (exifTree == null)
            {
                exifTree = CreateExifTree();
                tree.Children.Add(exifTree);
            }

            UpdateExifTags(exifTree, page.DIB, compression, exifData);
        }

        /// <summary>
        /// Updates the color space, pixel dimensions and components configuration in the EXIF tags.
        /// </summary>
        /// <param name="tree">EXIF Metadata tree.</param>
        /// <param name="dib">The ImGearDIB that has the desired Width and Height.</param>
        /// <param name="compression">Compression of Primary Image.</param>
        /// <param name="exifData">EXIF data of the page.</param>
        public static void UpdateExifTags(ImGearMetadataTree tree, ImGearDIB dib,
            ImGearCompressions compression, XY exifData)
        {
            // Color space and both pixel dimensions are always written. The dimensions come from
            // the DIB's width and height.
            short colorSpace = 1;
            tree.Children.P(new ImGearMetadataLeaf(
                ImGearMetadataFormats.EXIF, ColorSpaceTag,
                colorSpace, ImGearNativeDataTypes.UInt16Type, true));

            tree.Children.P(new ImGearMetadataLeaf(
                ImGearMetadataFormats.EXIF, PixelXDimensionTag,
                dib.Width, ImGearNativeDataTypes.UInt32Type, true));

            tree.Children.P(new ImGearMetadataLeaf(
                ImGearMetadataFormats.EXIF, PixelYDimensionTag,
                dib.Height, ImGearNativeDataTypes.UInt32Type, true));

            if (compression == ImGearCompressions.JPEG)
            {
                // A four-byte components value is written only for JPEG primary images.
                byte[] configuration = new byte[] { 1, 2, 3, 0 };
                tree.Children.P(new ImGearMetadataLeaf(
                    ImGearMetadataFormats.EXIF, ComponentsConfigurationTag,
                    configuration, ImGearNativeDataTypes.TextType, true));
            }

            if (exifData.B.A == null)
            {
                // The interoperability subtree is removed by its format value when exifData.B.A is
                // null, the same condition that drops white point and chromaticities in
                // UpdateMainTags.
                tree.Children.Remove((int)ImGearMetadataFormats.EXIF_INTEROPERABILITY);
            }

            // The children are sorted only after all the changes above.
            tree.Children.Sort();
        }

        /// <summary>
        /// Create a new sorted header tree (without segments).
        /// </summary>
        /// <param name="tree">Metadata tree with any subtrees.</param>
        /// <returns>New Metadata tree including the descriptive tags and the EXIF and GPS subtrees.</returns>
        public static ImGearMetadataTree CopySummaryTags(ImGearMetadataTree tree)
        {
            ImGearMetadataTree result = new ImGearMetadataTree(
                ImGearMetadataFormats.TIF, (int)ImGearMetadataFormats.TIF);

            // Only these descriptive tags are copied. Any that the source lacks are skipped, and
            // each copied leaf is a clone, so the result does not share leaves with the source.
            Enum[] tags = new Enum[] {
                ImGearTIFTagIDs.DATETIME,
                ImGearTIFTagIDs.IMAGEDESCRIPTION,
                ImGearTIFTagIDs.MAKE,
                ImGearTIFTagIDs.MODEL,
                ImGearTIFTagIDs.SOFTWARE,
                ImGearTIFTagIDs.ARTIST,
                ImGearTIFTagIDs.COPYRIGHT};

            ImGearMetadataLeaf leaf = null;
            foreach (Enum tag in tags)
            {
                leaf = tree.Children.L(tag);
                if (leaf != null)
                {
                    result.Children.AddOrdered(leaf.Clone());
                }
            }

            ImGearMetadataTree subTree = null;

            // The EXIF and GPS subtrees are cloned whole. No other subtree, and no layout or
            // pointer tag, reaches the result.
            subTree = tree.Children.M(ImGearMetadataFormats.EXIF);
            if (subTree != null)
            {
                result.Children.AddOrdered(subTree.Clone());
            }

            subTree = tree.Children.M(ImGearMetadataFormats.EXIF_GPS);
            if (subTree != null)
            {
                result.Children.AddOrdered(subTree.Clone());
            }

            return result;
        }

        /// <summary>
        /// Copies all tags of the given metadata tree to a new tree.
        /// </summary>
        /// <param name="tree">The tree to copy out from</param>
        /// <param name="format">Format of the new tree</param>
        /// <param name="tag">Tag of the new tree</param>
        /// <returns>New metadata tree with the copied tags</returns>
        public static ImGearMetadataTree CopyTree(ImGearMetadataTree tree,
            ImGearMetadataFormats format, int tag)
        {
            if (tree == null)
            {
                return null;
            }

            // Only the root gets the given format and tag. Nested trees keep their own format and
            // tag as the recursion copies them.
            ImGearMetadataTree copy = new ImGearMetadataTree(format, tag);

            int index = 0;
            while (index < tree.Children.Count)
            {
                ImGearMetadataNode node = tree.Children[index];
                // Every non-leaf child is cast to a tree and copied recursively, while each leaf
                // is cloned. A null tree returns null.
                if (node is ImGearMetadataLeaf)
                {
                    copy.Children.Add(node.Clone());
                }
                else
                {
                    copy.Children.Add(CopyTree((ImGearMetadataTree)node, node.Format, node.Tag));
                }
                index++;
            }
            return copy;
        }

        /// <summary>
        /// Returns the metadata tree holding the EXIF tags.
        /// NOTE: This method is here only for backwards compatibility.
        /// </summary>
        internal static ImGearMetadataTree GetExifTree(ImGearMetadataHead head)
        {
            ImGearMetadataTree exifTree = null;
            // A TIF root is itself the EXIF tree. A JPG root yields the TIF child of the segment
            // MBC.T finds. A RAW root yields the TIF tree at that path. Any other format yields
            // null.
            if (head.Child.Format == ImGearMetadataFormats.TIF)
            {
                exifTree = head.Child as ImGearMetadataTree;
            }
            else if (head.Child.Format == ImGearMetadataFormats.JPG)
            {
                ImGearMetadataTree segment = MBC.T(head.Child as ImGearMetadataTree);
                if (segment != null)
                {
                    exifTree = segment.Children.M(ImGearMetadataFormats.TIF);
                }
            }
            else
            {
                Enum[] path = (head.Child.Format == ImGearMetadataFormats.RAW) ?
                    new Enum[] { ImGearMetadataFormats.TIF } :
                    null;
                if (path != null)
                {
                    exifTree = head.I(path) as ImGearMetadataTree;
                }
            }

            return exifTree;
        }

        /// <summary>
        /// Replaces the metadata tree holding the EXIF tags.
        /// NOTE: This method is here only for backwards compatibility.
        /// </summary>
        internal static void SetExifTree(ImGearMetadataHead head,
            ImGearMetadataTree exifTree)
        {
            // A head without a child raises an invalid-parameter error. The child is then cast to
            // a tree, so it must be one.
            if (head.Child == null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_PARAM, GFC.B(27422));
            }

            ImGearMetadataTree root = (ImGearMetadataTree)head.Child;

            switch (head.Child.Format)
            {
                case ImGearMetadataFormats.TIF:
                    // For a TIF root, the whole root is replaced, so passing null leaves the head
                    // without a child.
                    head.Child = exifTree;
                    break;
                case ImGearMetadataFormats.JPG:
                    {
                        // For a JPG root, the old segment is removed first. A new APP1 segment
                        // holding an identifier string leaf and the tree is added only for a
                        // non-null tree, so null simply removes the EXIF data.
                        ImGearMetadataTree oldSegment = MBC.T(root);
                        if (oldSegment != null)
                        {
                            root.Children.Remove(oldSegment);
                        }
                        if (exifTree != null)
                        {
                            ImGearMetadataTree segment = new ImGearMetadataTree(ImGearMetadataFormats.JPG, JpegApp1Marker);
                            root.Children.AddOrdered(segment);

                            ImGearMetadataLeaf identifier = new ImGearMetadataLeaf(
                                ImGearMetadataFormats.JPG, JpegAppIdentifierTag, GFC.B(4485),
                                ImGearNativeDataTypes.StringType,
                                true);
                            segment.Children.Add(identifier);
                            segment.Children.Add(exifTree);
                        }
                    }
                    break;
                case ImGearMetadataFormats.RAW:
                    // For a RAW root, the TIF child is replaced. Any other root format falls
                    // through the switch unchanged.
                    root.Children.Remove((int)ImGearMetadataFormats.TIF);
                    if (exifTree != null)
                    {
                        root.Children.Add(exifTree);
                    }
                    break;
            }
        }

        /// <summary>
        /// Checks whether the metadata has an EXIF or GPS folder.
        /// NOTE: This method is here only for backwards compatibility.
        /// </summary>
        internal static bool HasExifFolder(ImGearMetadataHead head)
        {
            // A null child means no folder.
            if (head.Child == null)
            {
                return false;
            }
            ImGearMetadataTree root = head.Child as ImGearMetadataTree;
            if (root.Format == ImGearMetadataFormats.TIF)
            {
                // For a TIF root, only direct EXIF or GPS subtrees count.
                return root.Children.M(ImGearMetadataFormats.EXIF) != null ||
                    root.Children.M(ImGearMetadataFormats.EXIF_GPS) != null;
            }
            else if (root.Format == ImGearMetadataFormats.RAW)
            {
                // For a RAW root, the check looks inside its TIF child. A RAW root without one
                // returns false below.
                ImGearMetadataTree tiffTree = root.Children.M(ImGearMetadataFormats.TIF);
                if (tiffTree != null)
                {
                    return (tiffTree.Children.M(ImGearMetadataFormats.EXIF) != null) ||
                        (tiffTree.Children.M(ImGearMetadataFormats.EXIF_GPS) != null);
                }
            }
            else
            {
                // For other roots, JPG included, this returns true when a TIF tree is found at
                // all, even if it has no EXIF or GPS subtree.
                return GetExifTree(head) != null;
            }
            return false;
        }

        /// <summary>
        /// Checks whether the metadata has a root EXIF folder.
        /// NOTE: This method is here only for backwards compatibility.
        /// </summary>
        internal static bool HasRootExifFolder(ImGearMetadataHead head)
        {
            if (head.Child == null)
            {
                return false;
            }
            ImGearMetadataTree root = head.Child as ImGearMetadataTree;
            if (root.Format == ImGearMetadataFormats.TIF)
            {
                // A TIF root always counts as the root EXIF folder.
                return true;
            }
            else if (root.Format == ImGearMetadataFormats.RAW)
            {
                return root.Children.M(ImGearMetadataFormats.TIF) != null;
            }
            else
            {
                return GetExifTree(head) != null;
            }
        }

        /// <summary>
        /// Removes the EXIF and GPS folders from the metadata.
        /// </summary>
        internal static void RemoveExifFolders(ImGearMetadataHead head)
        {
            // With no child there is nothing to remove.
            if (head.Child == null)
            {
                return;
            }

            ImGearMetadataTree root = head.Child as ImGearMetadataTree;
            if (root.Format == ImGearMetadataFormats.TIF)
            {
                // For a TIF root, only the EXIF and GPS subtrees go; interop is nested in EXIF and
                // goes with it.
                root.Children.Remove((int)ImGearMetadataFormats.EXIF);
                root.Children.Remove((int)ImGearMetadataFormats.EXIF_GPS);
                return;
            }

            // For a JPG root, every APP1 segment tree that holds a TIF child is removed, not just
            // the first. Roots of any other format, RAW included, are left unchanged.
            if (root.Format == ImGearMetadataFormats.JPG)
            {
                int index = 0;
                while (index < root.Children.Count)
                {
                    ImGearMetadataNode node = root.Children[index];
                    if (node.Tag == JpegApp1Marker && node is ImGearMetadataTree)
                    {
                        ImGearMetadataTree segment = node as ImGearMetadataTree;
                        if (segment.Children.M(ImGearMetadataFormats.TIF) != null)
                        {
                            // The index is not advanced after a removal, because the next child
                            // has moved into this slot.
                            root.Children.Remove(segment);
                            continue;
                        }
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Holds the TIF filter state for one thumbnail. One of the Initialize overloads must run
        /// before LoadPage, SavePage or ZK, all of which use filterData.
        /// </summary>
        public class ThumbnailProcessor : JY
        {
            private IY filterData;

            public ThumbnailProcessor()
            {
            }

            /// <summary>
            /// Builds filter state from existing thumbnail metadata and the header offset, so
            /// thumbnail data is located relative to the EXIF block.
            /// </summary>
            public void Initialize(VDB stream, ImGearMetadataTree metadata, int tiffHeaderOffset)
            {
                new CY();
                SCC filter = (SCC)ImGearFileFormats.Filters.Get(ImGearFormats.TIF);
                filterData = filter.VLB(stream, metadata, tiffHeaderOffset);
            }

            /// <summary>
            /// Builds filter state by reading from the stream with the filter's format and default
            /// load options.
            /// </summary>
            public void Initialize(VDB stream)
            {
                SCC filter = (SCC)ImGearFileFormats.Filters.Get(ImGearFormats.TIF);
                filterData = filter.MMB(stream, ((HY)filter).PP(), new ImGearLoadOptions());
            }

            /// <summary>
            /// Each call fetches the TIF filter from the registry again and decodes the page from
            /// the stored state.
            /// </summary>
            public ImGearRasterPage LoadPage()
            {
                return ((SCC)ImGearFileFormats.Filters.Get(ImGearFormats.TIF)).UP(filterData);
            }

            /// <summary>
            /// Writes the page through the same TIF filter, using the state set by Initialize.
            /// </summary>
            public void SavePage(ImGearRasterPage page, VDB stream)
            {
                ((SCC)ImGearFileFormats.Filters.Get(ImGearFormats.TIF)).TP(page, stream, filterData);
            }

            /// <summary>
            /// Reports the compression held in the filter state.
            /// </summary>
            public override ImGearCompressions ZK
            {
                get
                {
                    return filterData.ZK;
                }
            }
        }
    }
}
