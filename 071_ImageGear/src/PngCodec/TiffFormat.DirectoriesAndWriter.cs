/*
 * Reads and writes the directory chain of a TIFF stream and prepares page data for saving.
 * TiffDirectoryReader parses the header's byte-order mark and version, then walks the linked
 * directories to collect page offsets. LinkIfd and UpdatePageNumbers patch the next-directory
 * links and the page-number entries of a file that is already written. CreateWriter builds the
 * list of color space and bit-depth pairs the chosen compression can store and lets
 * ConversionMatcher pick one. WriteImageData picks a registered ITiffExtension by decoder kind and
 * streams each channel strip by strip or tile by tile, while TagWriter.ReadDirectory loads one
 * directory into a metadata tree and expands embedded blocks into subtrees.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Accessors;
using AnnotationModels;
using Annotations.Model;
using App.ByteConversion;
using App.Core;
using ColorTransforms;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.TIF;
using Palettes;
using Resources;

namespace PngCodec
{
    internal partial class TiffFormat : RasterCodecBase
    {
        /// <summary>
        /// Color space ID with no named enum member, cast from its raw value; CreateWriter offers
        /// it next to the named gray spaces at 8, 12 and 16 bits.
        /// </summary>
        private const ImGearColorSpaceIDs GrayExtendedSpace = (ImGearColorSpaceIDs)1026;

        /// <summary>
        /// Color space ID cast from a raw value in the same way; CreateWriter offers it next to LAB
        /// whenever Lab entries are allowed.
        /// </summary>
        private const ImGearColorSpaceIDs LabExtendedSpace = (ImGearColorSpaceIDs)1030;

        /// <summary>
        /// Pairs a TIFF entry type code with a native data type and a size; the two shared
        /// comparers let one set of these be sorted or searched by either key.
        /// </summary>
        private class DataTypeInfo
        {
            public EntryTypeCode Kind;

            public ImGearNativeDataTypes DataType;

            public int Size;

            public static readonly IComparer<DataTypeInfo> ByKind = new DataTypeInfo.KindComparer();

            public static readonly IComparer<DataTypeInfo> ByDataType = new DataTypeInfo.DataTypeComparer();

            public DataTypeInfo(EntryTypeCode kind, ImGearNativeDataTypes dataType, int size)
            {
                this.Kind = kind;
                this.DataType = dataType;
                this.Size = size;
            }

            private class KindComparer : IComparer<DataTypeInfo>
            {
                public int Compare(DataTypeInfo x, DataTypeInfo y)
                {
                    // Subtracts the enum values, so only the sign matters for ordering, and equal
                    // kinds compare as 0.
                    return (int)x.Kind - (int)y.Kind;
                }
            }

            private class DataTypeComparer : IComparer<DataTypeInfo>
            {
                public int Compare(DataTypeInfo x, DataTypeInfo y)
                {
                    return (int)x.DataType - (int)y.DataType;
                }
            }
        }

        /// <summary>
        /// Holds the header fields of one TIFF stream and the list of accepted directory offsets.
        /// baseOffset is added to every directory offset before seeking, so a TIFF that starts at a
        /// nonzero position inside a larger stream can be walked with offsets relative to its own
        /// start.
        /// </summary>
        public class TiffDirectoryReader : PageIndex
        {
            private const short TiffMagic = 42;

            /// <summary>
            /// Second header field as read by ReadHeader; the hiding GetPageCount returns it.
            /// </summary>
            private short version;

            private int baseOffset;

            /// <summary>
            /// Starts as the first of the two accepted marks, which GetByteOrder and the
            /// parameterless WriteHeader map to DrawMode.DrawNone.
            /// </summary>
            private short byteOrderMark = 18761;

            public TiffDirectoryReader()
            {
                this.baseOffset = 0;
            }

            public TiffDirectoryReader(int baseOffset)
            {
                this.baseOffset = baseOffset;
            }

            /// <summary>
            /// Sets up a reader for writing: DrawNone selects the first mark and any other order
            /// selects the second, and version is set to the magic number.
            /// </summary>
            public TiffDirectoryReader(DrawMode byteOrder)
            {
                this.baseOffset = 0;
                this.byteOrderMark = (short)((byteOrder == DrawMode.DrawNone) ? 18761 : 19789);
                this.version = TiffMagic;
            }

            /// <summary>
            /// Declared with new, so it runs only when called through a TiffDirectoryReader
            /// reference; through a PageIndex reference the base method runs instead. It returns
            /// the header's version field, not a page count.
            /// </summary>
            public new short GetPageCount()
            {
                return this.version;
            }

            /// <summary>
            /// Also hides the base method, and returns the raw byte-order mark rather than the
            /// metadata tree.
            /// </summary>
            public new short GetPageMetadata()
            {
                return this.byteOrderMark;
            }

            /// <summary>
            /// Any mark other than the first maps to DrawAlt.
            /// </summary>
            public DrawMode GetByteOrder()
            {
                if (this.byteOrderMark != 18761)
                {
                    return DrawMode.DrawAlt;
                }
                return DrawMode.DrawNone;
            }

            public int GetBaseOffset()
            {
                return this.baseOffset;
            }

            public void Read(BinaryStream stream, bool requireImage, bool allowOther)
            {
                // Same as the four-argument Read with no limit on the number of pages kept.
                this.Read(stream, requireImage, int.MaxValue, allowOther);
            }

            public void ReadHeader(BinaryStream stream)
            {
                // The mark is read in DrawNone order and compared against both accepted values;
                // the stream's order is switched only for the second one, and any other value
                // throws INVALID_HEADER_FOR_FORMAT.
                stream.ByteOrder(DrawMode.DrawNone);
                this.byteOrderMark = stream.ReadInt16();
                if (this.byteOrderMark != 18761)
                {
                    if (this.byteOrderMark == 19789)
                    {
                        stream.ByteOrder(DrawMode.DrawAlt);
                    }
                    else
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT);
                    }
                }
                // Read in the order just selected; the value is stored without being checked
                // against TiffMagic.
                this.version = stream.ReadInt16();
            }

            public void Read(BinaryStream stream, bool requireImage, int maxPages, bool allowOther)
            {
                this.ReadHeader(stream);
                // The position just past the header is saved so a second pass can reread the first
                // directory offset.
                long num = stream.Position();
                this.pageOffsets = this.ReadPageOffsets(stream, requireImage, allowOther, true, maxPages);
                stream.Seek(num, Palettes.Compression.Begin);
                // If the first pass kept no directory, the walk is repeated with allowOther forced
                // on, so a file whose directories only pass the looser check still yields pages.
                if (this.pageOffsets.Length == 0)
                {
                    this.pageOffsets = this.ReadPageOffsets(stream, requireImage, true, true, maxPages);
                }
            }

            /// <summary>
            /// Walks the chain from the first offset and keeps each directory that passes
            /// Ifd.CanEmitImage, or every readable one when requireImage is false. The loop stops
            /// at a zero offset, an offset beyond the stream end, once maxPages offsets are kept,
            /// or at an offset already visited, so a cyclic chain cannot loop forever.
            /// </summary>
            private int[] ReadPageOffsets(BinaryStream stream, bool requireImage, bool allowOther, bool allowReduced, int maxPages)
            {
                uint num = (uint)stream.ReadInt32();
                ArrayList arrayList = new ArrayList();
                System.Collections.Generic.HashSet<uint> visited = new System.Collections.Generic.HashSet<uint>();
                Ifd ifd = new Ifd(this.baseOffset);
                // uint plus int is computed as long, so a large offset cannot wrap. maxPages
                // counts kept directories, not visited ones, so rejected directories do not use up
                // the limit.
                while (num != 0u && stream.HasAtLeast(num + this.baseOffset) && arrayList.Count < maxPages && visited.Add(num))
                {
                    stream.Seek(num + this.baseOffset, Palettes.Compression.Begin);
                    try
                    {
                        ifd.Read(stream);
                    }
                    catch (IOException)
                    {
                        // A directory that fails to read gets a fresh Ifd, so entries left over
                        // from the previous directory are not judged again for this offset.
                        ifd = new Ifd(this.baseOffset);
                    }
                    if (ifd.Entries != null && (Ifd.CanEmitImage(ifd, allowOther, allowReduced) || !requireImage))
                    {
                        // Stores the offset relative to baseOffset, as read from the chain, not
                        // the absolute seek position.
                        arrayList.Add(num);
                    }
                    // A directory whose next offset points back at itself ends the walk here; the
                    // visited check would only catch this on the next pass.
                    if (num == ifd.NextIfdOffset)
                    {
                        num = 0u;
                    }
                    else
                    {
                        num = ifd.NextIfdOffset;
                    }
                }
                int[] array = new int[arrayList.Count];
                for (int i = 0; i < arrayList.Count; i++)
                {
                    // Each element is unboxed to uint before narrowing; casting the boxed object
                    // straight to int would throw InvalidCastException.
                    array[i] = (int)((uint)arrayList[i]);
                }
                return array;
            }

            /// <summary>
            /// Builds a TIF metadata tree holding the mark and version as UINT16 leaves under fixed
            /// tag IDs; ReadHeader or a constructor must have set those fields first.
            /// </summary>
            public void CreateHeaderMetadata()
            {
                this.SetPageMetadata(new ImGearMetadataTree(ImGearMetadataFormats.TIF, 20));
                base.GetPageMetadata().Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TIF, 59937, this.byteOrderMark, ImGearNativeDataTypes.UINT16, true));
                base.GetPageMetadata().Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TIF, 59938, this.version, ImGearNativeDataTypes.UINT16, true));
            }

            /// <summary>
            /// Writes the stored mark, the magic number and a zero first-directory offset. The zero
            /// is a placeholder at position 4, which LinkIfd overwrites once a directory has been
            /// written.
            /// </summary>
            public void WriteHeader(BinaryStream stream)
            {
                DrawMode byteOrder = (this.byteOrderMark == 18761) ? DrawMode.DrawNone : DrawMode.DrawAlt;
                stream.ByteOrder(byteOrder);
                stream.WriteInt16(this.byteOrderMark);
                stream.WriteInt16(TiffMagic);
                int value = 0;
                stream.WriteInt32(value);
            }

            /// <summary>
            /// Same layout, but the mark matching byteOrder is stored first, so a later
            /// GetByteOrder or parameterless WriteHeader agrees with what was written.
            /// </summary>
            public void WriteHeader(BinaryStream stream, DrawMode byteOrder)
            {
                short value = (short)((byteOrder != DrawMode.DrawNone) ? 19789 : 18761);
                this.byteOrderMark = value;
                stream.ByteOrder(byteOrder);
                stream.WriteInt16(value);
                stream.WriteInt16(TiffMagic);
                int value2 = 0;
                stream.WriteInt32(value2);
            }
        }

        /// <summary>
        /// Splices the directory written at ifdOffset into the chain. It reads the header link at
        /// position 4, then follows Ifd.ReadNextOffset once from previousOffset or pageIndex times
        /// from the first directory. Each call leaves the stream just past the link it returned, so
        /// the later Seek(-4) lands on that link, which is overwritten with ifdOffset. The new
        /// directory's own link is then set to the successor chosen for the mode.
        /// </summary>
        private void LinkIfd(BinaryStream stream, int pageIndex, int pageCount, int ifdOffset, ImGearSavingModes mode, int previousOffset)
        {
            // Captured before REPLACE decrements pageIndex, so the first-page case is still known
            // afterwards.
            bool flag = pageIndex == 0;
            stream.Seek(4L, Palettes.Compression.Begin);
            int num = stream.ReadInt32();
            if (mode == ImGearSavingModes.REPLACE)
            {
                // In REPLACE the walk stops one link earlier, on the directory before the one
                // being replaced; for page 0 the index becomes -1 and no step is taken.
                pageIndex--;
            }
            if (previousOffset >= 0)
            {
                stream.Seek((long)previousOffset, Palettes.Compression.Begin);
                num = Ifd.ReadNextOffset(stream);
            }
            else
            {
                // Also bounded by pageCount, so an index past the end stops at the last link
                // reached.
                for (int i = 0; i < pageIndex && i < pageCount; i++)
                {
                    stream.Seek((long)num, Palettes.Compression.Begin);
                    num = Ifd.ReadNextOffset(stream);
                }
            }
            // Replacing page 2 of dir0→dir1→dir2→dir3: the walk leaves num at dir1, and num3
            // advances to dir2 and then dir3. The stream is moved back just past dir1's link, so
            // dir1 is relinked to ifdOffset and the new directory to dir3. For page 0, num3 is
            // dir1, the header field at 4 gets ifdOffset and the new directory links to dir1.
            if (mode == ImGearSavingModes.REPLACE)
            {
                // Saved so the first-page case can return to just past the header field at 4.
                long num2 = stream.Position();
                int num3 = 0;
                stream.Seek((long)num, Palettes.Compression.Begin);
                num3 = Ifd.ReadNextOffset(stream);
                if (!flag && num3 > 0)
                {
                    stream.Seek((long)num3, Palettes.Compression.Begin);
                    num3 = Ifd.ReadNextOffset(stream);
                }
                // For page 0 the link to patch is the header field itself, not a link inside a
                // directory.
                if (flag)
                {
                    stream.Seek(num2, Palettes.Compression.Begin);
                }
                else
                {
                    stream.Seek((long)num, Palettes.Compression.Begin);
                    Ifd.ReadNextOffset(stream);
                }
                num = num3;
            }
            // Steps back onto the four-byte link the stream was left just past.
            stream.Seek(-4L, Palettes.Compression.Current);
            stream.WriteInt32(ifdOffset);
            // In the default mode the new directory's link gets the successor of num rather than
            // num itself; a zero num stays zero and ends the chain.
            if (mode == default(ImGearSavingModes) && num != 0)
            {
                stream.Seek((long)num, Palettes.Compression.Begin);
                num = Ifd.ReadNextOffset(stream);
            }
            stream.Seek((long)ifdOffset, Palettes.Compression.Begin);
            // Read only to move the stream past the new directory's link field so it can be
            // overwritten with num.
            Ifd.ReadNextOffset(stream);
            stream.Seek(-4L, Palettes.Compression.Current);
            stream.WriteInt32(num);
        }

        /// <summary>
        /// Rewrites NEW_SUBFILE_TYPE and PAGE_NUMBER in each directory from the first, giving every
        /// page its index and the new total. REPLACE keeps the total, and any other mode adds one
        /// page, so pageCount 3 in a non-replace mode stamps four directories with 0/4 through 3/4.
        /// The value returned by each PAGE_NUMBER update is used as the offset of the next
        /// directory, which drives the walk.
        /// </summary>
        private void UpdatePageNumbers(BinaryStream stream, int pageIndex, int pageCount, ImGearSavingModes mode)
        {
            int num;
            if (mode == ImGearSavingModes.REPLACE)
            {
                num = pageCount;
            }
            else
            {
                num = pageCount + 1;
            }
            // One array is reused for every directory: element 1 stays the total and element 0 is
            // overwritten with each index.
            ushort[] array = new ushort[]
            {
                0,
                (ushort)num
            };
            stream.Seek(4L, Palettes.Compression.Begin);
            int num2 = stream.ReadInt32();
            for (int i = 0; i < num; i++)
            {
                stream.Seek((long)num2, Palettes.Compression.Begin);
                // Both updates search from the directory start, which is why the stream is moved
                // back to num2 before each of them.
                Ifd.UpdateEntry(stream, ImGearTIFTagIDs.NEW_SUBFILE_TYPE, EntryTypeCode.Long, 1, 2u);
                stream.Seek((long)num2, Palettes.Compression.Begin);
                array[0] = (ushort)i;
                num2 = Ifd.UpdateEntry(stream, ImGearTIFTagIDs.PAGE_NUMBER, EntryTypeCode.Short, 2, array);
            }
        }

        public override ConversionContext CreateWriter(ImGearRasterPage page, LoadParameters options, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool forSave)
        {
            FormatOptions h = (FormatOptions)options;
            ArrayList arrayList = new ArrayList();
            bool flag = false;
            bool flag2 = false;
            bool flag3 = false;
            bool flag4 = false;
            bool flag5 = false;
            bool flag6 = true;
            // A compression not listed here leaves flag, flag2 and flag3 false, so no entries are
            // offered to the matcher.
            switch (compression)
            {
                case ImGearCompressions.NONE:
                case ImGearCompressions.PACKED_BITS:
                case ImGearCompressions.LZW:
                    flag = true;
                    flag2 = true;
                    flag3 = true;
                    break;
                case ImGearCompressions.HUFFMAN:
                case ImGearCompressions.CCITT_G3:
                case ImGearCompressions.CCITT_G4:
                case ImGearCompressions.CCITT_G32D:
                    flag = true;
                    break;
                // JPEG enables only the multi-channel families, and 16-bit entries are withheld
                // when the JPG filter's load state has a RestartInterval other than 1.
                case ImGearCompressions.JPEG:
                    {
                        flag3 = true;
                        FormatBase h2 = (FormatBase)ImGearFileFormats.Filters.Get(ImGearFormats.JPG);
                        // A JPG filter supplied in saveOptions.Filters takes the place of the
                        // global one.
                        if (saveOptions != null && saveOptions.Filters != null)
                        {
                            FormatBase h3 = saveOptions.Filters.Get(ImGearFormats.JPG) as FormatBase;
                            if (h3 != null)
                            {
                                h2 = h3;
                            }
                        }
                        if (((JpegFormat.JpegOptions)h2.CreateLoadState()).RestartInterval != 1)
                        {
                            flag6 = false;
                        }
                        break;
                    }
                case ImGearCompressions.DEFLATE:
                    flag = true;
                    flag2 = true;
                    flag3 = true;
                    break;
            }
            // Only RGB and CMYK requests are checked; any other interpretation leaves both flags
            // false and allows every family below.
            if (h.PhotometricInterpretation == ImGearPhotoInterpretations.RGB)
            {
                flag4 = true;
            }
            else
            {
                if (h.PhotometricInterpretation == ImGearPhotoInterpretations.CMYK)
                {
                    flag5 = true;
                }
            }
            if (flag)
            {
                arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.I, 1, 0, null));
            }
            if (flag2)
            {
                arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.I, 4, 0, null));
                arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.I, 8, 0, null));
            }
            if (flag3)
            {
                arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.Gy, 8, 0, null));
                arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.GyPA, 8, 0, null));
                arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.GyPAEx, 8, 0, null));
                arrayList.Add(new ChannelSpec(GrayExtendedSpace, 8, 0, null));
                arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.Gy, 12, 0, null));
                arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.GyPA, 12, 0, null));
                arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.GyPAEx, 12, 0, null));
                arrayList.Add(new ChannelSpec(GrayExtendedSpace, 12, 0, null));
                if (flag6)
                {
                    arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.Gy, 16, 0, null));
                    arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.GyPA, 16, 0, null));
                    arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.GyPAEx, 16, 0, null));
                    arrayList.Add(new ChannelSpec(GrayExtendedSpace, 16, 0, null));
                }
                // A CMYK request drops the RGB entries.
                if (!flag5)
                {
                    arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.RGB, 8, 0, null));
                    arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.RGBPA, 8, 0, null));
                    arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.RGBPAEx, 8, 0, null));
                    arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.RGBEx, 8, 0, null));
                    arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.RGB, 12, 0, null));
                    arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.RGBPA, 12, 0, null));
                    arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.RGBPAEx, 12, 0, null));
                    arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.RGBEx, 12, 0, null));
                    if (flag6)
                    {
                        arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.RGB, 16, 0, null));
                        arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.RGBPA, 16, 0, null));
                        arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.RGBPAEx, 16, 0, null));
                        arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.RGBEx, 16, 0, null));
                    }
                }
                // An RGB request or JPEG compression drops the CMYK entries.
                if (!flag4 && compression != ImGearCompressions.JPEG)
                {
                    arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.CMYK, 8, 0, null));
                    arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.CMYKEx, 8, 0, null));
                    arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.CMYK, 12, 0, null));
                    arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.CMYKEx, 12, 0, null));
                    if (flag6)
                    {
                        arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.CMYK, 16, 0, null));
                        arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.CMYKEx, 16, 0, null));
                    }
                }
                // Lab is never offered with JPEG, and its 12-bit entries are offered only when
                // neither RGB nor CMYK was requested.
                if (compression != ImGearCompressions.JPEG)
                {
                    arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.LAB, 8, 0, null));
                    arrayList.Add(new ChannelSpec(LabExtendedSpace, 8, 0, null));
                    if (!flag5 && !flag4)
                    {
                        arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.LAB, 12, 0, null));
                        arrayList.Add(new ChannelSpec(LabExtendedSpace, 12, 0, null));
                    }
                    if (flag6)
                    {
                        arrayList.Add(new ChannelSpec(ImGearColorSpaceIDs.LAB, 16, 0, null));
                        arrayList.Add(new ChannelSpec(LabExtendedSpace, 16, 0, null));
                    }
                }
            }
            int dimension;
            int num;
            // The first layout value computed here is passed to the matcher as Index.
            ComputeTileLayout(h, page.DIB.Width, page.DIB.Height, out dimension, out num);
            ConversionContext.SaveSettings option = new ConversionContext.SaveSettings(saveOptions);
            // Color matching is requested only when the result is for an actual save.
            option.UseColorMatch = forSave;
            option.Conversions = arrayList;
            option.Index = dimension;
            ConversionContext v = ConversionMatcher.BuildSaveResult(page, option);
            if (forSave && v != null && v.Space.Value == ImGearColorSpaceIDs.I && v.Profile.Palette == null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.PaletteRequired());
            }
            return v;
        }

        /// <summary>
        /// Returns the Write result of the first ITiffExtension in ReservedList whose Output equals
        /// kind, searching in registration order and skipping entries of other types. With no match
        /// it throws CANT_FIND_FORMAT, and the trailing return is reached only if ThrowError
        /// returns.
        /// </summary>
        private WriteContext CreateWriteContext(DecoderKind kind, ImGearDIB dib, TagWriter tags, BinaryStream stream, ConversionContext context, ScanlineEncoder encoder, ImGearSaveOptions options)
        {
            foreach (object item in this.ReservedList)
            {
                ITiffExtension extension = item as ITiffExtension;
                if (extension != null && extension.Output == kind)
                {
                    return extension.Write(dib, tags, stream, context, encoder, options);
                }
            }
            ImGearException.ThrowError(ImGearErrorCodes.CANT_FIND_FORMAT, ResourceStrings.WriterNotFoundPrefix() + kind.ToString() + ResourceStrings.WriterNotFoundSuffix());
            return null;
        }

        /// <summary>
        /// CreateWriteContext searches what is registered here and takes the first match, so a
        /// later extension for the same kind is not chosen while an earlier one remains.
        /// </summary>
        internal void RegisterHandler(ITiffExtension extension)
        {
            this.ReservedList.Add(extension);
        }

        /// <summary>
        /// Encodes one channel and records where each piece starts and how many bytes it took. The
        /// offset arrays hold every channel's entries back to back, num per channel: 12 offsets
        /// with 3 depths give 4 per channel, and channel 2 fills indices 8 to 11. Outside planar
        /// Forward, all entries are written in a single call with channel 0.
        /// </summary>
        private void WriteChannel(ImGearDIB dib, BinaryStream stream, TagWriter tags, WriteContext writer, int channel)
        {
            int num = tags.StripOffsets.Length / tags.SourceData.Depths.Length;
            int num2 = (tags.PlanarConfig == PlanarConfigMode.Forward) ? num : tags.StripOffsets.Length;
            int num3 = 0;
            if (!tags.IsTiled)
            {
                int width = dib.Width;
                for (int i = 0; i < num2; i++)
                {
                    int num4 = channel * num + i;
                    tags.StripOffsets[num4] = (int)stream.Position();
                    // Encode returns the row to resume from, so each strip continues where the
                    // previous one stopped; each strip spans the full row width.
                    num3 = writer.Encode(stream, num3, 0, width, channel);
                    tags.StripByteCounts[num4] = (int)stream.Position() - tags.StripOffsets[num4];
                }
            }
            else
            {
                // Counts tiles per channel by stepping both axes: a 100×70 image with 32×32 tiles
                // gives 4 columns times 3 rows, 12 tiles.
                int num5 = 0;
                int num6 = 0;
                for (int j = 0; j < dib.Height; j += tags.TileHeight)
                {
                    for (int k = 0; k < dib.Width; k += tags.TileWidth)
                    {
                        num6++;
                    }
                }
                int num7 = 0;
                // Each pass writes one row of tiles from left to right, so num7 numbers the tiles
                // in row-major order, offset by channel * num6.
                while (num3 < dib.Height)
                {
                    for (int l = 0; l < dib.Width; l += tags.TileWidth)
                    {
                        int num8 = channel * num6 + num7;
                        // The last column is narrower: with width 100 and tile width 32, the
                        // fourth tile gets 4 pixels.
                        num5 = Math.Min(tags.TileWidth, dib.Width - l);
                        tags.StripOffsets[num8] = (int)stream.Position();
                        // Unlike the strip path, the return value is not used; num3 advances by
                        // TileHeight after each row of tiles.
                        writer.Encode(stream, num3, l, num5, channel);
                        tags.StripByteCounts[num8] = (int)stream.Position() - tags.StripOffsets[num8];
                        num7++;
                    }
                    num3 += tags.TileHeight;
                }
            }
            // Flush runs once per channel, after all of its pieces are written.
            writer.Flush();
        }

        /// <summary>
        /// Picks a writer from the TIFF compression stored in tags. Uncompressed and Packbits share
        /// the Unknown kind and differ only in the scanline encoder passed in, and only JPEG
        /// receives the save options. A compression not listed leaves the writer null.
        /// </summary>
        private void WriteImageData(ImGearRasterPage page, BinaryStream stream, TagWriter tags, ConversionContext context, ImGearSaveOptions options)
        {
            WriteContext k = null;
            ImGearDIB dIB = page.DIB;
            switch (tags.Compression3)
            {
                case ImGearTIFFCompression.Uncompressed:
                    k = this.CreateWriteContext(DecoderKind.Unknown, dIB, tags, stream, context, new BufferWriter(), null);
                    break;
                case ImGearTIFFCompression.LZW:
                    k = this.CreateWriteContext(DecoderKind.Streamed, dIB, tags, stream, context, null, null);
                    break;
                case ImGearTIFFCompression.CCITT_1D:
                case ImGearTIFFCompression.GROUP_3:
                case ImGearTIFFCompression.GROUP_4:
                    k = this.CreateWriteContext(DecoderKind.Sequential, dIB, tags, stream, context, null, null);
                    break;
                case ImGearTIFFCompression.Packbits:
                    k = this.CreateWriteContext(DecoderKind.Unknown, dIB, tags, stream, context, new PackBitsEncoder(), null);
                    break;
                case ImGearTIFFCompression.Deflate:
                case ImGearTIFFCompression.DeflateObsolete:
                    k = this.CreateWriteContext(DecoderKind.Random, dIB, tags, stream, context, null, null);
                    break;
                case ImGearTIFFCompression.JPEG:
                case ImGearTIFFCompression.JPEG_2:
                    k = this.CreateWriteContext(DecoderKind.Indexed, dIB, tags, stream, context, null, options);
                    break;
            }
            // Planar Forward writes each channel separately, one WriteChannel call per depth;
            // otherwise a single call with channel 0 writes the interleaved data.
            if (tags.PlanarConfig == PlanarConfigMode.Forward)
            {
                for (int i = 0; i < context.Depths.Length; i++)
                {
                    this.WriteChannel(dIB, stream, tags, k, i);
                }
                return;
            }
            this.WriteChannel(dIB, stream, tags, k, 0);
        }

        /// <summary>
        /// Treats the second directory as a thumbnail only when there are at least two image
        /// directories and the first page's metadata contains tag 1100; otherwise it returns null.
        /// It then opens a TiffPageSaver at the second directory and returns it as the shared data.
        /// </summary>
        public override SharedImageData ReadThumbnailHeader(BinaryStream stream, int pageIndex, bool flag, LoadParameters options)
        {
            TiffDirectoryReader reader = new TiffDirectoryReader();
            stream.Seek(0L, Palettes.Compression.Begin);
            reader.Read(stream, true, true);
            // The cast calls PageIndex.GetPageCount, not the hiding method that returns the header
            // version.
            if (((PageIndex)reader).GetPageCount() < 2)
            {
                return null;
            }
            TagWriter tags = new TagWriter();
            stream.Seek((long)reader.GetPageOffset(0), Palettes.Compression.Begin);
            tags.LoadPage(stream, (FormatOptions)options, new ImGearLoadOptions());
            tags.Options = (FormatOptions)options;
            // The first page is loaded only to inspect its metadata for this tag.
            if (tags.GetMetadata().Children.LookUp(1100) == null)
            {
                return null;
            }
            stream.Seek((long)reader.GetPageOffset(1), Palettes.Compression.Begin);
            TiffMetadataWriter.TiffPageSaver saver = new TiffMetadataWriter.TiffPageSaver();
            saver.OpenFromStream(stream);
            return saver;
        }

        /// <summary>
        /// Returns null for data that ReadThumbnailHeader did not produce.
        /// </summary>
        public override ImGearRasterPage CreateThumbnailPage(SharedImageData data)
        {
            if (data is TiffMetadataWriter.TiffPageSaver)
            {
                return TiffMetadataWriter.GetRasterPage((TiffMetadataWriter.TiffPageSaver)data);
            }
            return null;
        }

        /// <summary>
        /// Data of any other type makes this call write nothing.
        /// </summary>
        public override void WriteThumbnail(ImGearRasterPage page, BinaryStream stream, SharedImageData data)
        {
            if (data is TiffMetadataWriter.TiffPageSaver)
            {
                TiffMetadataWriter.SavePage(page, stream, (TiffMetadataWriter.TiffPageSaver)data);
                return;
            }
        }

        /// <summary>
        /// Reduces units to the two that ToTiffResolutionUnit can name: ten-inch units become
        /// inches, and meters and ten-centimeter units become centimeters. Inches, centimeters and
        /// any other unit are left unchanged.
        /// </summary>
        public static void NormalizeResolutionUnits(ref ImGearResolution resolution)
        {
            ImGearResolutionUnits units = resolution.Units;
            if (units == ImGearResolutionUnits.TEN_INCHES)
            {
                resolution.ConvertUnits(ImGearResolutionUnits.INCHES);
                return;
            }
            switch (units)
            {
                case ImGearResolutionUnits.METERS:
                case ImGearResolutionUnits.TEN_CENTIMETERS:
                    resolution.ConvertUnits(ImGearResolutionUnits.CENTIMETERS);
                    return;

                case ImGearResolutionUnits.INCHES:
                case ImGearResolutionUnits.CENTIMETERS:
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Any unit other than centimeters or inches, including meters that were not normalized,
        /// maps to NoAbsoluteUnit; calling NormalizeResolutionUnits first turns meters into
        /// centimeters so they keep an absolute unit.
        /// </summary>
        public static ImGearTIFFResolutionUnit ToTiffResolutionUnit(ImGearResolutionUnits units)
        {
            if (units == ImGearResolutionUnits.CENTIMETERS)
            {
                return ImGearTIFFResolutionUnit.Centimeter;
            }
            if (units != ImGearResolutionUnits.INCHES)
            {
                return ImGearTIFFResolutionUnit.NoAbsoluteUnit;
            }
            return ImGearTIFFResolutionUnit.Inch;
        }

        public partial class TagWriter : ImageDataBase
        {
            public int ImageWidth;
            public int ImageHeight;
            public int SamplesPerPixel;
            public int[] BitsPerSample;
            public ImGearPhotoInterpretations PhotoInterpretation;
            public int RowsPerStrip;
            /// <summary>
            /// Stream position of each strip or tile, all channels back to back; WriteChannel fills
            /// it while writing, and GetStripOffsets builds it from the tag when reading.
            /// </summary>
            public int[] StripOffsets;
            /// <summary>
            /// Byte length of the piece at the same index in StripOffsets.
            /// </summary>
            public int[] StripByteCounts;
            /// <summary>
            /// Set by ReadJpegInterchange from the JPEG_INTERCHANGE tag.
            /// </summary>
            public int JpegInterchangeOffset;
            /// <summary>
            /// ReadJpegInterchange also overwrites this from the COMPRESSION tag, and
            /// WriteImageData dispatches on it.
            /// </summary>
            public ImGearTIFFCompression Compression3;
            /// <summary>
            /// Forward makes WriteImageData write each channel in its own pass.
            /// </summary>
            public PlanarConfigMode PlanarConfig;
            public ChannelLayout FillOrder;
            public bool IsKnownSoftware;
            public bool IsTiled;
            public short[] ExtraSamples;
            public ImGearResolution Resolution;
            /// <summary>
            /// Used only when IsTiled; WriteChannel's tile loops advance by these values, so they
            /// must be positive.
            /// </summary>
            public int TileWidth;
            public int TileHeight;
            /// <summary>
            /// Set by ReadDirectory to the end position of the directory just read.
            /// </summary>
            public int DataOffset;
            public bool UseEolPadding;
            public TileMode CompressionGroup;
            public Alignment PredictorMode;
            public byte[] DisplayInfoData;
            public string[] AlphaChannelNames;
            public ConversionContext SourceData;
            public FormatOptions Options;
            public bool PhotoInterpChanged;

            /// <summary>
            /// Direct cast: a missing tag gives null, but a tag stored as a subtree, such as an
            /// expanded block, throws InvalidCastException.
            /// </summary>
            public ImGearMetadataLeaf GetTagLeaf(ImGearTIFTagIDs tagId)
            {
                return (ImGearMetadataLeaf)base.GetMetadata().Children.LookUp((int)tagId);
            }

            /// <summary>GetTagLeaf under the name most callers use.</summary>
            public ImGearMetadataLeaf FindTag(ImGearTIFTagIDs tagId)
            {
                return GetTagLeaf(tagId);
            }

            /// <summary>
            /// Returns leaves and subtrees alike, for tags that ExpandTag may have replaced with a
            /// tree.
            /// </summary>
            public ImGearMetadataNode GetTagNode(ImGearTIFTagIDs tagId)
            {
                return base.GetMetadata().Children.LookUp((int)tagId);
            }

            /// <summary>
            /// Runs only when tag 34665 is present as a leaf. It hands the whole metadata tree to a
            /// TiffMetadataWriter built on ifdOffset, then restores the stream position and byte
            /// order so the caller's parsing continues unaffected.
            /// </summary>
            private void ReadExifIfd(BinaryStream input, int ifdOffset)
            {
                ImGearMetadataNode imGearMetadataNode = base.GetMetadata().Children.LookUp(34665);
                if (imGearMetadataNode != null && imGearMetadataNode is ImGearMetadataLeaf)
                {
                    long num = input.Position();
                    DrawMode r = input.ByteOrder();
                    TiffMetadataWriter k = new TiffMetadataWriter(ifdOffset);
                    k.ExifTree = base.GetMetadata();
                    k.WriteMetadataBlocks(input);
                    input.Seek(num, Palettes.Compression.Begin);
                    input.ByteOrder(r);
                }
            }

            /// <summary>
            /// Replaces a raw leaf with a parsed subtree for four tag kinds; a parser returning
            /// null leaves the leaf in place. Parsing may seek or change the byte order, so both
            /// are saved first and restored at the end.
            /// </summary>
            private void ExpandTag(BinaryStream input, ImGearTIFTagIDs tagId)
            {
                ImGearMetadataNode imGearMetadataNode = base.GetMetadata().Children.LookUp((int)tagId);
                if (imGearMetadataNode != null && imGearMetadataNode is ImGearMetadataLeaf)
                {
                    ImGearMetadataLeaf imGearMetadataLeaf = (ImGearMetadataLeaf)imGearMetadataNode;
                    long num = input.Position();
                    DrawMode r = input.ByteOrder();
                    switch (tagId)
                    {
                        case ImGearTIFTagIDs.PHOTOSHOP_RESOURCES:
                            if (imGearMetadataLeaf.Data is Array)
                            {
                                byte[] array = (byte[])imGearMetadataLeaf.Data;
                                ImGearMetadataTree imGearMetadataTree = PhotoshopResourceCodec.ReadImageResourceBlocks(BinaryStream.FromBuffer(array, 0, array.Length, Palettes.Interpolation.None), ImGearMetadataFormats.TIF, 34377, array.Length);
                                if (imGearMetadataTree != null)
                                {
                                    base.GetMetadata().Children.Remove(imGearMetadataLeaf);
                                    base.GetMetadata().Children.Add(imGearMetadataTree);
                                }
                            }
                            break;

                        case ImGearTIFTagIDs.IPTC_NAA:
                            if (imGearMetadataLeaf.Data is byte[])
                            {
                                byte[] array2 = (byte[])imGearMetadataLeaf.Data;
                                ImGearMetadataTree imGearMetadataTree2 = IptcSerializer.ReadIptc(BinaryStream.FromBuffer(array2, 0, array2.Length, Palettes.Interpolation.None), ImGearMetadataFormats.TIF, 33723);
                                if (imGearMetadataTree2 != null)
                                {
                                    base.GetMetadata().Children.Remove(imGearMetadataLeaf);
                                    base.GetMetadata().Children.Add(imGearMetadataTree2);
                                }
                            }
                            break;
                        case ImGearTIFTagIDs.SUB_IFDS:
                            {
                                // Each offset that lies within the stream is read as a directory
                                // and added as its own subtree with tag 330, which FindSubIfdTree
                                // looks for; offsets beyond the stream end are skipped.
                                int[] array3;
                                if (imGearMetadataLeaf.Data is Array)
                                {
                                    array3 = TiffFormat.ToIntArray(imGearMetadataLeaf.Data, null);
                                }
                                else
                                {
                                    array3 = new int[]
                                    {
                                        TiffFormat.ReadInt(imGearMetadataLeaf.Data)
                                    };
                                }
                                bool flag = false;
                                for (int i = 0; i < array3.Length; i++)
                                {
                                    if (input.HasAtLeast((long)array3[i]))
                                    {
                                        input.Seek((long)array3[i], Palettes.Compression.Begin);
                                        Ifd h = new Ifd();
                                        h.Read(input);
                                        ImGearMetadataTree imGearMetadataTree3 = h.ToMetadataTree(input);
                                        if (imGearMetadataTree3 != null && imGearMetadataTree3.Children.Count > 0)
                                        {
                                            imGearMetadataTree3.Tag = 330;
                                            base.GetMetadata().Children.Add(imGearMetadataTree3);
                                            if (!flag)
                                            {
                                                flag = true;
                                            }
                                        }
                                    }
                                }
                                // The leaf is removed only if at least one sub-directory produced
                                // children; otherwise it stays, and a default native type is
                                // changed to UINT8.
                                if (flag)
                                {
                                    base.GetMetadata().Children.Remove(imGearMetadataLeaf);
                                }
                                else
                                {
                                    if (object.Equals(imGearMetadataLeaf.NativeType, default(ImGearNativeDataTypes)))
                                    {
                                        imGearMetadataLeaf.NativeType = ImGearNativeDataTypes.UINT8;
                                    }
                                }
                                break;
                            }
                        case ImGearTIFTagIDs.XMP:
                            if (imGearMetadataLeaf.Data is byte[])
                            {
                                byte[] buffer = (byte[])imGearMetadataLeaf.Data;
                                // Read-only view of the tag bytes; the finally block disposes it
                                // even if XmpCodec throws.
                                Stream xmpStream = new MemoryStream(buffer, false);
                                try
                                {
                                    ImGearMetadataTree imGearMetadataTree4 = XmpCodec.ReadMetadata(xmpStream);
                                    if (imGearMetadataTree4 != null)
                                    {
                                        imGearMetadataTree4.Format = ImGearMetadataFormats.TIF;
                                        imGearMetadataTree4.Tag = 700;
                                        base.GetMetadata().Children.Remove(imGearMetadataLeaf);
                                        base.GetMetadata().Children.AddOrdered(imGearMetadataTree4);
                                    }
                                }
                                finally
                                {
                                    if (xmpStream != null)
                                    {
                                        ((IDisposable)xmpStream).Dispose();
                                    }
                                }
                            }
                            break;
                    }
                    input.Seek(num, Palettes.Compression.Begin);
                    input.ByteOrder(r);
                }
            }

            /// <summary>
            /// Also refreshes Compression3 from the COMPRESSION tag as a side effect. Returns true
            /// when the interchange tag exists and either holds a nonzero value under JPEG
            /// compression or compression is JPEG_2, in which case any value, even 0, is accepted.
            /// </summary>
            private bool ReadJpegInterchange()
            {
                bool result = false;
                ImGearMetadataLeaf imGearMetadataLeaf = this.GetTagLeaf(ImGearTIFTagIDs.COMPRESSION);
                if (imGearMetadataLeaf != null)
                {
                    this.Compression3 = (ImGearTIFFCompression)((int)TiffFormat.ReadUInt(imGearMetadataLeaf.Data));
                }
                imGearMetadataLeaf = this.GetTagLeaf(ImGearTIFTagIDs.JPEG_INTERCHANGE);
                if (imGearMetadataLeaf != null && ((TiffFormat.ReadUInt(imGearMetadataLeaf.Data) > 0u && this.Compression3 == ImGearTIFFCompression.JPEG) || this.Compression3 == ImGearTIFFCompression.JPEG_2))
                {
                    this.JpegInterchangeOffset = (int)TiffFormat.ReadUInt(imGearMetadataLeaf.Data);
                    result = true;
                }
                return result;
            }

            /// <summary>
            /// Reads the directory at the current position, adds the sub-IFD named by
            /// options.Annotation when one is given, and makes the resulting tree this object's
            /// metadata. Expansion runs in a fixed order: SUB_IFDS, then the EXIF pass against the
            /// directory start, then Photoshop resources, IPTC and, if ParseXMP is set, XMP.
            /// Returns the next directory offset from the chain.
            /// </summary>
            private uint ReadDirectory(BinaryStream input, FormatOptions options, ImGearLoadOptions loadOptions, Ifd ifd)
            {
                int num = -1;
                ifd.Read(input);
                if (options.Annotation != null && options.Annotation.Length > 0)
                {
                    // The annotation text is parsed as a base-10 integer; text that is not numeric
                    // makes Convert.ToInt32 throw FormatException.
                    num = System.Convert.ToInt32(options.Annotation, 10);
                    ifd.ReadSubIfd(input, num);
                }
                base.SetMetadata(ifd.ToMetadataTree(input));
                this.ExpandTag(input, ImGearTIFTagIDs.SUB_IFDS);
                this.ReadExifIfd(input, (int)ifd.StartOffset);
                this.ExpandTag(input, ImGearTIFTagIDs.PHOTOSHOP_RESOURCES);
                this.ExpandTag(input, ImGearTIFTagIDs.IPTC_NAA);
                if (loadOptions.ParseXMP)
                {
                    this.ExpandTag(input, ImGearTIFTagIDs.XMP);
                }
                // If there is still no top-level IPTC tree, an IPTC tree found inside the
                // Photoshop resources is cloned and tagged as a TIF IPTC entry, so readers find
                // IPTC data in one place.
                if (base.GetMetadata().Children.FindTree(new Enum[]
                {
                    ImGearTIFTagIDs.IPTC_NAA
                }) == null)
                {
                    ImGearMetadataTree tree = base.GetMetadata().Children.FindTree(new Enum[]
                    {
                        ImGearTIFTagIDs.PHOTOSHOP_RESOURCES,
                        ImGearPHOTOSHOPTagIDs.IPTC,
                        ImGearPHOTOSHOPTagIDs.IPTC
                    });
                    if (tree != null)
                    {
                        ImGearMetadataTree imGearMetadataTree = tree.Clone() as ImGearMetadataTree;
                        imGearMetadataTree.Format = ImGearMetadataFormats.TIF;
                        imGearMetadataTree.Tag = 33723;
                        base.GetMetadata().Children.Add(imGearMetadataTree);
                    }
                }
                // Records where the directory ended before its next offset is returned.
                this.DataOffset = ifd.EndPosition;
                return ifd.NextIfdOffset;
            }

            /// <summary>
            /// Returns the first direct child tagged 330 that is a tree, that is, a sub-directory
            /// ExpandTag produced; leaves with that tag that were not expanded are skipped.
            /// </summary>
            private static ImGearMetadataTree FindSubIfdTree(ImGearMetadataTree tree)
            {
                foreach (ImGearMetadataNode node in tree.Children)
                {
                    if (node.Tag == 330 && node is ImGearMetadataTree)
                    {
                        return (ImGearMetadataTree)node;
                    }
                }
                return null;
            }

            /// <summary>
            /// Variant for a TIFF that starts at baseOffset inside the stream; returns the next
            /// directory offset.
            /// </summary>
            public uint ReadDirectory(BinaryStream input, FormatOptions options, ImGearLoadOptions loadOptions, int baseOffset)
            {
                return this.ReadDirectory(input, options, loadOptions, new Ifd(baseOffset));
            }

            /// <summary>
            /// Variant with a default Ifd that discards the next directory offset.
            /// </summary>
            public void ReadDirectory(BinaryStream input, FormatOptions options, ImGearLoadOptions loadOptions)
            {
                this.ReadDirectory(input, options, loadOptions, new Ifd());
            }

            /// <summary>
            /// A missing tag, a non-array value or a null conversion result falls back to a
            /// one-element array holding defaultOffset.
            /// </summary>
            private int[] GetStripOffsets(int defaultOffset)
            {
                int[] array = null;
                ImGearMetadataLeaf imGearMetadataLeaf = this.GetTagLeaf(ImGearTIFTagIDs.STRIP_OFFSETS);
                if (imGearMetadataLeaf != null && imGearMetadataLeaf.Data is Array)
                {
                    array = TiffFormat.ToIntArray(imGearMetadataLeaf.Data, null);
                }
                if (array == null)
                {
                    array = new int[]
                    {
                        defaultOffset
                    };
                }
                return array;
            }
        }
    }
}
