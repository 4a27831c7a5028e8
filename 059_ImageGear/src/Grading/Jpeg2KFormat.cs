/*
 * Reads, probes and writes one image format registered as ImGearFormats.JPEG2K, handing most of
 * the work to Jpeg2kNative. Every native call follows the same pattern: a PageContext is filled
 * with the stream and, where needed, a raster page and metadata head. It is pinned with
 * GCHandle.Alloc and passed as an IntPtr, and the handle is freed and the context disposed in a
 * finally block. Loading runs ReadHeader, then CreatePage, then ApplyHeader. ReadHeader stores the
 * options and native options on the Jpeg2KPage it returns, and ApplyHeader reuses them. Saving has
 * CreateWriter pick a channel layout, and SavePage then writes through Jpeg2KPage.WriteTileData.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.JPEG2K;
using A;

namespace Grading
{
    internal class Jpeg2KFormat : LY
    {
        /// <summary>
        /// Wraps a ComponentType so it can travel as the tag object of each ChannelSpec candidate;
        /// CreateWriter reads it back from the matched region's Tag.
        /// </summary>
        private class TagHolder
        {
            public ComponentType Kind;

            public TagHolder(ComponentType kind)
            {
                this.Kind = kind;
            }
        }

        /// <summary>
        /// Each member is attached to exactly one candidate in CreateWriter, and the switch there
        /// accepts all seven and rejects any other value.
        /// </summary>
        private enum ComponentType
        {
            Indexed1 = 1,
            Indexed4 = 2,
            Indexed8 = 3,
            Rgb8 = 4,
            Rgb16 = 5,
            Gray8 = 6,
            Cmyk8 = 7,
        }

        /// <summary>
        /// The constructor fills the format identity and seeds the inherited parameters with
        /// ApplyDefaults before calling Jpeg2kNative.InitializeNative.
        /// </summary>
        public Jpeg2KFormat() : base()
        {
            InitializeFormatInfo();
            InitializeDefaults();
            Jpeg2kNative.InitializeNative();
        }

        /// <summary>
        /// Each call builds a new instance, so each gets its own parameters seeded with defaults by
        /// the constructor.
        /// </summary>
        public static IImGearFormat Create()
        {
            return new Jpeg2KFormat();
        }

        private void InitializeFormatInfo()
        {
            formatId = ImGearFormats.JPEG2K;
            // Names, extension and MIME type come from StringTable by index; the indices are used
            // as they stand.
            formatName = StringTable.ReadString(781);
            fullFormatName = StringTable.ReadString(788);
            defaultExtension = StringTable.ReadString(829);
            mimeType = StringTable.ReadString(840);
        }

        private void InitializeDefaults()
        {
            ImGearJPEG2K.ApplyDefaults(parameters);
        }

        /// <summary>
        /// Built from the instance's parameters; CopyPageMetadata casts the result to
        /// Jpeg2KOptions, so it must stay of that type.
        /// </summary>
        public override App.Core.LoadParameters CreateLoadState()
        {
            return ImGearJPEG2K.ReadParameters(parameters);
        }

        /// <summary>
        /// Returns true only when JB is at least 23 and fixed byte values match at offsets 4 to 7
        /// and 20 to 22 of the array LC(23) returns; a shorter stream or any exception yields
        /// false.
        /// </summary>
        public override bool IsFormat(Palettes.BinaryStream binaryStream)
        {
            VDB stream = BinaryStreamReader.Of(binaryStream);
            bool isMatch = false;
            try
            {
                if (stream.JB >= 23)
                {
                    byte[] header = stream.LC(23);
                    // Offset 4 is tested alone first; the other six offsets are compared only when
                    // it matches.
                    if (header[4] == 106)
                    {
                        if (header[5] == 80 && header[6] == 32 && header[7] == 32 && header[20] == 106 && header[21] == 112 && header[22] == 120)
                        {
                            isMatch = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return isMatch;
        }

        /// <summary>
        /// Counts pages by passing the stream in a pinned PageContext to IgNetJpxCountPages, with
        /// native options built for page index 0 and LOSSY compression.
        /// </summary>
        public override int GetPageCount(Palettes.BinaryStream binaryStream, App.Core.LoadParameters parameters)
        {
            VDB stream = BinaryStreamReader.Of(binaryStream);
            ImGearJPEG2K.Jpeg2KOptions options = (ImGearJPEG2K.Jpeg2KOptions)parameters;
            ImGearJPEG2K.NativeOptions nativeOptions = new ImGearJPEG2K.NativeOptions(options, ImGearJPEG2KCompressions.LOSSY, 0);
            Jpeg2kNative.PageContext context = new Jpeg2kNative.PageContext();
            IntPtr contextHandle = IntPtr.Zero;
            int pageCount = 0;
            try
            {
                context.Reader = stream;
                // The GCHandle keeps the context reachable and gives native code an IntPtr it can
                // turn back into the object; without the Free in finally the context would stay
                // pinned alive.
                contextHandle = GCHandle.ToIntPtr(GCHandle.Alloc(context));
                pageCount = Jpeg2kNative.IgNetJpxCountPages(contextHandle, ref nativeOptions);
            }
            finally
            {
                // contextHandle is still Zero if the allocation was never reached, so only a real
                // handle is freed; the context is disposed in either case.
                if (contextHandle != IntPtr.Zero)
                {
                    GCHandle.FromIntPtr(contextHandle).Free();
                }
                context.Dispose();
            }
            return pageCount;
        }

        /// <summary>
        /// Asks the native reader for the header of pageIndex, then copies size, channel count,
        /// depth, color space, palette and metadata tree into a new Jpeg2KPage. The options and
        /// native options are also kept on the page for ApplyHeader.
        /// </summary>
        public override App.Core.ImageDataBase ReadHeader(Palettes.BinaryStream binaryStream, int pageIndex, bool headerOnly, App.Core.LoadParameters parameters)
        {
            VDB stream = BinaryStreamReader.Of(binaryStream);
            ImGearJPEG2K.Jpeg2KOptions options = (ImGearJPEG2K.Jpeg2KOptions)parameters;
            Jpeg2KPage page = new Jpeg2KPage();
            Jpeg2kNative.PageContext context = new Jpeg2kNative.PageContext();
            IntPtr contextHandle = IntPtr.Zero;
            IntPtr dibHandle = IntPtr.Zero;
            // ApplyHeader later reads LayerRates from this field, and encodeParams, set below,
            // carries the pageIndex for that read.
            page.nativeStream = options;
            try
            {
                context.Reader = stream;
                context.MetadataHead = new ImGearMetadataHead(ImGearMetadataFormats.JPEG2K);
                ImGearJPEG2K.NativeOptions nativeOptions = new ImGearJPEG2K.NativeOptions(options, ImGearJPEG2KCompressions.LOSSY, pageIndex);
                page.encodeParams = nativeOptions;
                // With firstChannel at 0, ComponentCount equals the channel count reported by the
                // header; inverted stays 0, so IsInverted ends false.
                int firstChannel = 0;
                int channelCount = 1;
                int inverted = 0;
                GCHandle handle = GCHandle.Alloc(context);
                contextHandle = GCHandle.ToIntPtr(handle);
                // The native call returns through dibHandle a GCHandle pointer whose target is
                // cast to DibHandle; if the target is some other type, dib is null.
                Jpeg2kNative.GetIgJpxNetHeader(contextHandle, ref nativeOptions, options.LayerRates, out dibHandle);
                handle = GCHandle.FromIntPtr(dibHandle);
                Jpeg2kNative.DibHandle dib = handle.Target as Jpeg2kNative.DibHandle;
                // The tree built under the temporary MetadataHead is detached with ClearParent so
                // CreatePage can hang it under the raster page's metadata.
                page.AL = context.MetadataHead.Child as ImGearMetadataTree;
                page.AL.ClearParent();
                channelCount = dib.ChannelCount;
                // Only the first channel's depth is kept; for depths {8, 8, 8}, SampleValue
                // becomes 8, and CreatePage gives every channel that depth.
                page.SampleValue = dib.ChannelDepths[0];
                page.ComponentCount = channelCount - firstChannel;
                page.Width = dib.Width;
                page.Height = dib.Height;
                page.ColorSpace = dib.ColorSpace;
                if (inverted != 0)
                {
                    page.IsInverted = true;
                }
                else
                {
                    page.IsInverted = false;
                }
                // Palette bytes come four per entry in blue, green, red, reserved order. For 1024
                // bytes this gives 256 entries, and entry 1 takes Blue from byte 4, Green from 5,
                // Red from 6 and Reserved from 7. Any trailing partial group is dropped by the
                // integer division.
                if (dib.Bytes != null)
                {
                    page.CL = new ImGearRGBQuad[dib.Bytes.Length / 4];
                    for (int entry = 0; entry < page.CL.Length; entry++)
                    {
                        page.CL[entry].Red = dib.Bytes[entry * 4 + 2];
                        page.CL[entry].Green = dib.Bytes[entry * 4 + 1];
                        page.CL[entry].Blue = dib.Bytes[entry * 4];
                        page.CL[entry].Reserved = dib.Bytes[entry * 4 + 3];
                    }
                }
            }
            catch (ImGearException error)
            {
                // An ImGearException is raised again through ThrowError with the same code and
                // message; other exception types pass through unchanged.
                ImGearException.ThrowError(error.ErrorCode, error.Message);
            }
            finally
            {
                // The header result is released through FreeDibHandle and the context handle
                // through GCHandle, each only if it was obtained.
                if (dibHandle != IntPtr.Zero)
                {
                    Jpeg2kNative.FreeDibHandle(dibHandle);
                }
                if (contextHandle != IntPtr.Zero)
                {
                    GCHandle.FromIntPtr(contextHandle).Free();
                }
                context.Dispose();
            }
            return page;
        }

        /// <summary>
        /// Reads the header as usual, then passes the page's metadata tree and the load options to
        /// ReplaceXmpTree, with the numeric arguments taken as they stand.
        /// </summary>
        public override App.Core.ImageDataBase ReadHeaderWithState(Palettes.BinaryStream stream, int pageIndex, bool headerOnly, App.Core.LoadParameters parameters, App.Core.MetadataHeadHolder context, ImGearLoadOptions loadOptions)
        {
            IY page = (IY)ReadHeader(stream, pageIndex, headerOnly, parameters);
            ImGearJPEG2K.ReplaceXmpTree(page.AL, loadOptions, 28, 29, 30, ImGearMetadataFormats.JPEG2K, 31);
            return page;
        }

        /// <summary>
        /// Builds the raster page from header fields alone, with no pixel decoding. For
        /// ComponentCount 3 and SampleValue 8, the channel depths are {8, 8, 8}.
        /// </summary>
        public override ImGearRasterPage CreatePage(App.Core.ImageDataBase pageInfo)
        {
            Jpeg2KPage page = (Jpeg2KPage)pageInfo;
            int[] channelDepths;
            channelDepths = new int[page.ComponentCount];
            for (int channel = 0; channel < page.ComponentCount; channel++)
            {
                channelDepths[channel] = page.SampleValue;
            }
            ImGearRasterPage rasterPage = new ImGearRasterPage(page.Width, page.Height, new ImGearColorSpace(page.ColorSpace), channelDepths, false);
            rasterPage.DIB.ImageResolution = new ImGearResolution(page.ResolutionX, 1, page.ResolutionY, 1, ImGearResolutionUnits.METERS);
            // The palette is null when ReadHeader found no palette bytes.
            rasterPage.DIB.Palette = page.CL;
            rasterPage.Metadata.Child = page.AL;
            return rasterPage;
        }

        /// <summary>
        /// Decodes pixels into rasterPage with IgNetJpxRead, using encodeParams and nativeStream
        /// stored by ReadHeader. pageInfo must therefore come from ReadHeader: a bare Jpeg2KPage
        /// has a null nativeStream, and reading LayerRates from it throws NullReferenceException.
        /// </summary>
        public override void ApplyHeader(ImGearRasterPage rasterPage, Palettes.BinaryStream binaryStream, App.Core.ImageDataBase pageInfo)
        {
            VDB stream = BinaryStreamReader.Of(binaryStream);
            stream.GB = 0;
            Jpeg2KPage page = (Jpeg2KPage)pageInfo;
            Jpeg2kNative.PageContext context = new Jpeg2kNative.PageContext();
            IntPtr contextHandle = IntPtr.Zero;
            context.Reader = stream;
            context.RasterPage = rasterPage;
            // A new metadata head is given to the native read rather than the one the raster page
            // received in CreatePage.
            context.MetadataHead = new ImGearMetadataHead(ImGearMetadataFormats.JPEG2K);
            try
            {
                contextHandle = GCHandle.ToIntPtr(GCHandle.Alloc(context));
                Jpeg2kNative.IgNetJpxRead(contextHandle, ref page.encodeParams, page.nativeStream.LayerRates, 1);
            }
            finally
            {
                if (contextHandle != IntPtr.Zero)
                {
                    GCHandle.FromIntPtr(contextHandle).Free();
                }
                context.Dispose();
            }
        }

        /// <summary>
        /// Collects labels only from a root tree whose Format and Tag both equal JPEG2K. String
        /// data of a JAVA_CLASS leaf becomes Title, and string data of a JAVA_TEXT leaf becomes
        /// Comment. Non-string data and other tags are skipped, and a later matching leaf
        /// overwrites an earlier one. With no matching tree, both labels stay null.
        /// </summary>
        private MetadataLabels ReadMetadataLabels(ImGearRasterPage rasterPage)
        {
            MetadataLabels labels = new MetadataLabels();
            ImGearMetadataNode root = rasterPage.Metadata.Child;
            if (root != null)
            {
                if (root is ImGearMetadataTree)
                {
                    ImGearMetadataTree tree = (ImGearMetadataTree)root;
                    if (tree.Format == ImGearMetadataFormats.JPEG2K && tree.Tag == (int)ImGearMetadataFormats.JPEG2K)
                    {
                        foreach (object item in tree.Children)
                        {
                            // A child that is not an ImGearMetadataNode throws
                            // InvalidCastException here.
                            ImGearMetadataNode node = (ImGearMetadataNode)item;
                            if (node is ImGearMetadataLeaf)
                            {
                                ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)node;
                                if (leaf.Format != ImGearMetadataFormats.JPEG2K)
                                {
                                    // This break sits outside the switch, so it ends the whole
                                    // scan at the first leaf of another format.
                                    break;
                                }
                                switch ((ImGearJPXTagIDs)leaf.Tag)
                                {
                                    case ImGearJPXTagIDs.JAVA_CLASS:
                                        if (!(leaf.Data is string))
                                        {
                                            continue;
                                        }
                                        labels.Title = leaf.Data;
                                        continue;
                                    case ImGearJPXTagIDs.JAVA_TEXT:
                                        if (leaf.Data is string)
                                        {
                                            labels.Comment = leaf.Data;
                                            continue;
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                }
                            }
                        }
                    }
                }
            }
            return labels;
        }

        /// <summary>
        /// Offers the layouts the encoder accepts and lets PrepareSave choose one for the page. The three
        /// palette layouts are offered only when the options request the full file format.
        /// </summary>
        public override App.Core.ConversionContext CreateWriter(ImGearRasterPage rasterPage, App.Core.LoadParameters parameters, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool strict)
        {
            // Candidates are handed to PrepareSave in the order they are added here.
            ArrayList candidates = new ArrayList();
            if (((ImGearJPEG2K.Jpeg2KOptions)parameters).FileFormat == ImGearJPEG2KType.FILE_FORMAT)
            {
                candidates.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.RGB, 1, 0, new TagHolder(ComponentType.Indexed1)));
                candidates.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.RGB, 4, 0, new TagHolder(ComponentType.Indexed4)));
                candidates.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.RGB, 8, 0, new TagHolder(ComponentType.Indexed8)));
            }
            candidates.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.GRAY, 8, 0, new TagHolder(ComponentType.Rgb8)));
            candidates.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.GRAY, 16, 0, new TagHolder(ComponentType.Rgb16)));
            candidates.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.CMYK, 8, 0, new TagHolder(ComponentType.Gray8)));
            candidates.Add(new App.Core.ChannelSpec(ImGearColorSpaceIDs.YCC, 8, 0, new TagHolder(ComponentType.Cmyk8)));
            // A null result means no candidate fits the page and options, and null is returned to
            // the caller.
            App.Core.ConversionContext region = App.Core.ConversionMatcher.PrepareSave(rasterPage, candidates, saveOptions, strict);
            if (region == null)
            {
                return null;
            }
            // Every known Kind passes through unchanged; a tag of any other value raises
            // INVALID_FILE_FORMAT, and a Tag that is not a TagHolder throws InvalidCastException.
            switch (((TagHolder)region.Tag).Kind)
            {
                case ComponentType.Indexed1:
                    break;
                case ComponentType.Indexed4:
                    break;
                case ComponentType.Indexed8:
                    break;
                case ComponentType.Rgb8:
                    break;
                case ComponentType.Rgb16:
                    break;
                case ComponentType.Gray8:
                    break;
                case ComponentType.Cmyk8:
                    break;
                default:
                    ImGearException.ThrowError(ImGearErrorCodes.INVALID_FILE_FORMAT, StringTable.ReadString(859));
                    break;
            }
            return region;
        }

        /// <summary>
        /// Obtains a layout from base.CreateWriter, which is disposed by the using block, and
        /// raises INVALID_FILE_FORMAT with the format and compression ids when none fits. It then
        /// collects labels, injects metadata, writes the page through WriteTileData and hands the
        /// saved metadata node back.
        /// </summary>
        public override void SavePage(ImGearRasterPage rasterPage, Palettes.BinaryStream binaryStream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, App.Core.LoadParameters parameters)
        {
            VDB stream = BinaryStreamReader.Of(binaryStream);
            using (App.Core.ConversionContext region = base.CreateWriter(rasterPage, parameters, compression, saveOptions))
            {
                if (region == null)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.INVALID_FILE_FORMAT, StringTable.ReadString(93), (int)ImGearFormats.JPEG2K, (int)compression);
                }
                ImGearJPEG2K.Jpeg2KOptions options = (ImGearJPEG2K.Jpeg2KOptions)parameters;
                Jpeg2KPage page = new Jpeg2KPage();
                MetadataLabels labels = ReadMetadataLabels(rasterPage);
                page.IsCompleted = true;
                int lastRow = 0;
                // RowCount is 1, so RowLengths has one slot; SequenceNumber starts at -1, so the
                // increment yields 0 and RowLengths[0] is set to 0.
                page.RowCount = lastRow + 1;
                page.RowLengths = new ushort[page.RowCount];
                int sequence = page.SequenceNumber + 1;
                page.SequenceNumber = sequence;
                page.RowLengths[0] = (ushort)sequence;
                // The node returned here is passed back to RestoreMetadataChild once WriteTileData
                // returns.
                ImGearMetadataNode savedNode = ImGearJPEG2K.InjectMetadataNode(rasterPage, region, 28, 29, 30, ImGearMetadataFormats.JPEG2K, ImGearFormats.JPEG2K, 31);
                page.WriteTileData(rasterPage, labels, options, stream, region);
                ImGearJPEG2K.RestoreMetadataChild(rasterPage, savedNode);
                page.IsCompleted = true;
            }
        }

        /// <summary>
        /// Pins two contexts and lets IgNetJpxUpdatePageMetadata work on both. The target context
        /// carries the given metadata head, its child as the current tree, and a raster page
        /// holding only that head.
        /// </summary>
        public override void CopyPageMetadata(Palettes.BinaryStream sourceStream, Palettes.BinaryStream targetStream, ImGearMetadataHead metadata, int pageIndex)
        {
            VDB source = BinaryStreamReader.Of(sourceStream);
            VDB target = BinaryStreamReader.Of(targetStream);
            Jpeg2kNative.PageContext sourceContext = new Jpeg2kNative.PageContext();
            Jpeg2kNative.PageContext targetContext = new Jpeg2kNative.PageContext();
            IntPtr sourceHandle = IntPtr.Zero;
            IntPtr targetHandle = IntPtr.Zero;
            try
            {
                sourceContext.Reader = source;
                targetContext.Reader = target;
                targetContext.MetadataHead = metadata;
                // metadata.Child must be an ImGearMetadataTree, or this cast throws
                // InvalidCastException before any handle is allocated.
                targetContext.CurrentTree = (ImGearMetadataTree)metadata.Child;
                targetContext.RasterPage = new ImGearRasterPage((ImGearDIB)null, (ImGearROI)null, targetContext.MetadataHead, (IImGearOrientation)null, (IImGearDICOMDisplaySettings)null, (ImGearColorProfile)null);
                sourceHandle = GCHandle.ToIntPtr(GCHandle.Alloc(sourceContext));
                targetHandle = GCHandle.ToIntPtr(GCHandle.Alloc(targetContext));
                // Native options come from the default load state with page index 0, and
                // FileFormat is then forced to 0 for this call.
                ImGearJPEG2K.NativeOptions nativeOptions = new ImGearJPEG2K.NativeOptions((ImGearJPEG2K.Jpeg2KOptions)CreateLoadState(), ImGearJPEG2KCompressions.LOSSY, 0);
                nativeOptions.FileFormat = 0;
                Jpeg2kNative.IgNetJpxUpdatePageMetadata(sourceHandle, targetHandle, ref nativeOptions, 0);
            }
            finally
            {
                // Each handle is freed and its context disposed separately, so a missing source
                // handle does not skip the target cleanup.
                if (sourceHandle != IntPtr.Zero)
                {
                    GCHandle.FromIntPtr(sourceHandle).Free();
                }
                sourceContext.Dispose();
                if (targetHandle != IntPtr.Zero)
                {
                    GCHandle.FromIntPtr(targetHandle).Free();
                }
                targetContext.Dispose();
            }
        }

        /// <summary>
        /// Carries header fields from ReadHeader to CreatePage and ApplyHeader, and row and
        /// sequence values during SavePage.
        /// </summary>
        private class Jpeg2KPage : IY
        {
            private int width;
            private int height;
            private int componentCount;
            private int sampleValue;
            private int tileCount;
            private int resolutionX;
            private int resolutionY;
            private ImGearColorSpaceIDs colorSpace;
            private bool isInverted;
            private bool isSubsampled;
            private bool isCompleted;
            private int rowCount;
            private ushort[] rowLengths;
            /// <summary>
            /// Starts at -1 so the first increment in SavePage gives 0.
            /// </summary>
            private int sequenceNumber = -1;
            /// <summary>
            /// A public field so ApplyHeader can pass it by ref to IgNetJpxRead.
            /// </summary>
            public ImGearJPEG2K.NativeOptions encodeParams;
            public ImGearJPEG2K.Jpeg2KOptions nativeStream;
            public byte[] rawBuffer;

            public Jpeg2KPage() : base()
            {
            }

            public bool IsInverted
            {
                get { return isInverted; }
                set { isInverted = value; }
            }

            public int SequenceNumber
            {
                get { return sequenceNumber; }
                set { sequenceNumber = value; }
            }

            public int SampleValue
            {
                get { return sampleValue; }
                set { sampleValue = value; }
            }

            public int ComponentCount
            {
                get { return componentCount; }
                set { componentCount = value; }
            }

            public int ResolutionX
            {
                get { return resolutionX; }
                set { resolutionX = value; }
            }

            public int ResolutionY
            {
                get { return resolutionY; }
                set { resolutionY = value; }
            }

            public int Width
            {
                get { return width; }
                set { width = value; }
            }

            public int Height
            {
                get { return height; }
                set { height = value; }
            }

            public int TileCount
            {
                get { return tileCount; }
            }

            public bool IsSubsampled
            {
                get { return isSubsampled; }
                set { isSubsampled = value; }
            }

            public bool IsCompleted
            {
                get { return isCompleted; }
                set { isCompleted = value; }
            }

            public int RowCount
            {
                get { return rowCount; }
                set { rowCount = value; }
            }

            public ushort[] RowLengths
            {
                get { return rowLengths; }
                set { rowLengths = value; }
            }

            public ImGearColorSpaceIDs ColorSpace
            {
                get { return colorSpace; }
                set { colorSpace = value; }
            }

            /// <summary>
            /// Writes the raster page with IgNetJpxWrite. The pinned context holds the page, the
            /// output stream and the page's metadata, and the native options are built for LOSSY
            /// compression and page 0.
            /// </summary>
            public void WriteTileData(ImGearRasterPage rasterPage, Jpeg2KFormat.MetadataLabels labels, ImGearJPEG2K.Jpeg2KOptions options, VDB stream, App.Core.ConversionContext region)
            {
                ImGearJPEG2K.NativeOptions nativeOptions = new ImGearJPEG2K.NativeOptions(options, ImGearJPEG2KCompressions.LOSSY, 0);
                Jpeg2kNative.PageContext context = new Jpeg2kNative.PageContext();
                IntPtr contextHandle = IntPtr.Zero;
                try
                {
                    context.RasterPage = rasterPage;
                    context.Reader = stream;
                    context.MetadataHead = rasterPage.Metadata;
                    contextHandle = GCHandle.ToIntPtr(GCHandle.Alloc(context));
                    Jpeg2kNative.IgNetJpxWrite(contextHandle, ImGearJPEG2KCompressions.LOSSY, ref nativeOptions, options.LayerRates, 0, 0);
                }
                finally
                {
                    context.Dispose();
                    if (contextHandle != IntPtr.Zero)
                    {
                        GCHandle.FromIntPtr(contextHandle).Free();
                    }
                }
            }

            /// <summary>
            /// Reports JPEG2K for every instance.
            /// </summary>
            public override ImGearCompressions Compression
            {
                get { return ImGearCompressions.JPEG2K; }
            }
        }

        /// <summary>
        /// Both fields are object-typed, but ReadMetadataLabels stores only strings in them; each
        /// is null when no matching leaf was found.
        /// </summary>
        private class MetadataLabels
        {
            public object Title;
            public object Comment;

            public MetadataLabels()
            {
            }
        }
    }
}
