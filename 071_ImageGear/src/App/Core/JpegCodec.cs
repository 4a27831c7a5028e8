using System;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;
using Palettes;

namespace App.Core
{
    /// <summary>
    /// The JPEG format's reader and writer on top of the JpegScanDecoder core: the frame with its
    /// metadata (JFIF, EXIF, XMP, ICC profile chunks, Photoshop data and comments as trees under a
    /// JPG tree), decoding into a page, encoding a page, and carrying metadata over to another
    /// stream.
    /// </summary>
    internal class JpegCodec
    {
        private const int JpegTreeTag = 46;

        internal enum JpegColorMode
        {
            Grayscale,
            Rgb,
            RgbTransformed,
            YCbCr,
            Cmyk,
        }

        /// <summary>
        /// The JPEG format's save options, as JpegFormat fills them from its parameters.
        /// </summary>
        internal class JpegEncodeOptions
        {
            public int Quality = 75;
            public ImageGear.Formats.JPG.ImGearDecimationTypes DecimationType = ImageGear.Formats.JPG.ImGearDecimationTypes.Decim_2x2_1x1_1x1;
            public bool OptimizeHuffman;
            public bool UseProgressive;
            public int RestartInterval;
            public int Smoothing;
            public bool ColorTransform = true;
            public bool UseQuantTables;
            public bool WriteJfif = true;
            public ImageGear.Formats.JPG.ImGearQuadComponentColorSpace QuadColorSpace;
            /// <summary>Restart markers even without a restart interval (the TIFF writer clears it).</summary>
            public bool ForceRSTMarkers;

            public JpegEncodeOptions()
            {
            }

            public JpegEncodeOptions(PngCodec.JpegFormat.JpegOptions options)
            {
                if (options == null)
                {
                    return;
                }
                Quality = options.Quality;
                DecimationType = options.DecimationType;
                OptimizeHuffman = options.OptimizeHuffman;
                UseProgressive = options.UseProgressive;
                RestartInterval = options.RestartInterval;
                Smoothing = options.Smoothing;
                ColorTransform = options.ColorTransform;
                UseQuantTables = options.UseQuantTables;
                WriteJfif = options.WriteJfif;
                QuadColorSpace = options.QuadColorSpace;
            }
        }

        /// <summary>
        /// The JFIF (APP0) values: density and its units, and the thumbnail (RGB triplets).
        /// </summary>
        internal class JfifInfo
        {
            public int DensityUnits;
            public int XDensity;
            public int YDensity;
            public int ThumbnailWidth;
            public int ThumbnailHeight;
            public byte[] Thumbnail;
        }

        /// <summary>
        /// The EXIF (APP1) block, read by the TIFF metadata reader.
        /// </summary>
        internal class ExifInfo
        {
            public TiffMetadataWriter TiffWriter;
        }

        /// <summary>Quantisation table of each component.</summary>
        internal class QuantTableInfo
        {
            public uint[] TableSelector;

            internal QuantTableInfo(JpegScanDecoder.JpegFrameHeader.Component[] components)
            {
                TableSelector = new uint[components.Length];
                for (int i = 0; i < components.Length; i++)
                {
                    TableSelector[i] = components[i].QuantTableIndex;
                }
            }
        }

        /// <summary>Huffman tables (DC, AC) of each component of the scan.</summary>
        internal class HuffmanTableInfo
        {
            public uint[] DCTableSelector;
            public uint[] ACTableSelector;

            internal HuffmanTableInfo(JpegScanDecoder.JpegScanHeader.Component[] components)
            {
                DCTableSelector = new uint[components.Length];
                ACTableSelector = new uint[components.Length];
                for (int i = 0; i < components.Length; i++)
                {
                    DCTableSelector[i] = (uint)(components[i].TableSelectors >> 4);
                    ACTableSelector[i] = (uint)(components[i].TableSelectors & 15);
                }
            }
        }

        /// <summary>The largest sampling factors, i.e. the MCU's size in blocks.</summary>
        internal class SamplingInfo
        {
            public int Horizontal;
            public int Vertical;

            internal SamplingInfo(int horizontal, int vertical)
            {
                Horizontal = horizontal;
                Vertical = vertical;
            }
        }

        /// <summary>
        /// A page's size and colour layout as a frame gives it.
        /// </summary>
        internal class JpegComponentInfo
        {
            public int Width;
            public int Height;
            public int ChannelCount;
            public int BitsPerChannel;
            public JpegColorMode ColorMode;

            public int ComponentCount
            {
                get { return ChannelCount; }
            }

            public int BitsPerComponent
            {
                get { return BitsPerChannel; }
            }

            public void Initialize(JpegFrame frame)
            {
                JpegScanDecoder.JpegDecoderState state = frame as JpegScanDecoder.JpegDecoderState;
                if (state == null || state.Frame == null)
                {
                    return;
                }
                Width = state.Frame.Width;
                Height = state.Frame.Height;
                ChannelCount = state.Frame.Components.Length;
                BitsPerChannel = state.Frame.Precision;
                switch (state.Frame.Transform)
                {
                    case JpegScanDecoder.ColorTransform.YCbCr:
                        ColorMode = JpegColorMode.YCbCr;
                        break;
                    case JpegScanDecoder.ColorTransform.Rgb:
                        ColorMode = state.ColorSpace == JpegScanDecoder.JpegColorSpace.Unknown ? JpegColorMode.Rgb : JpegColorMode.RgbTransformed;
                        break;
                    case JpegScanDecoder.ColorTransform.Cmyk:
                        ColorMode = JpegColorMode.Cmyk;
                        break;
                    default:
                        ColorMode = ChannelCount == 1 ? JpegColorMode.Grayscale : ChannelCount == 4 ? JpegColorMode.Cmyk : JpegColorMode.Rgb;
                        break;
                }
            }

            public void Apply(JpegFrame frame)
            {
                Initialize(frame);
            }

            /// <summary>
            /// The page's colour space: grey for one component, CMYK for four, else RGB (the
            /// decoder converts YCbCr).
            /// </summary>
            public ImGearColorSpace GetColorSpace()
            {
                switch (ChannelCount)
                {
                    case 1:
                        return new ImGearColorSpace(ImGearColorSpaceIDs.Gy);
                    case 4:
                        return new ImGearColorSpace(ImGearColorSpaceIDs.CMYK);
                    default:
                        return new ImGearColorSpace(ImGearColorSpaceIDs.RGB);
                }
            }
        }

        /// <summary>
        /// What reading a JPEG stream's header gives (the decoder state derives from it).
        /// </summary>
        internal class JpegFrame
        {
            public ImGearMetadataTree Metadata;
            public JpegComponentInfo Header;
            public ExifInfo ExifSegment;
            public JfifInfo JfifSegment;
            public QuantTableInfo qtables;
            public HuffmanTableInfo htables;
            public SamplingInfo samples;

            public JpegComponentInfo ComponentInfo
            {
                get { return Header; }
            }
        }

        /// <summary>
        /// The JFIF thumbnail of a JPEG file.
        /// </summary>
        internal static class JpegSourceContainer
        {
            internal class JpegBlockSource : Accessors.SharedImageData
            {
                public JpegFrame Frame;

                public override ImGearCompressions Compression
                {
                    get { return ImGearCompressions.NONE; }
                }
            }

            /// <summary>
            /// The thumbnail as an RGB page, or null when there is none.
            /// </summary>
            public static ImGearRasterPage GetRasterPage(JpegBlockSource source)
            {
                JfifInfo jfif = source != null && source.Frame != null ? source.Frame.JfifSegment : null;
                if (jfif == null || jfif.ThumbnailWidth == 0 || jfif.ThumbnailHeight == 0 || jfif.Thumbnail == null)
                {
                    return null;
                }
                ImGearRasterPage page = new ImGearRasterPage(jfif.ThumbnailWidth, jfif.ThumbnailHeight, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new int[] { 8, 8, 8 }, false);
                page.DIB.AllocateImage();
                global::Annotations.Model.AlignedDib dib = (global::Annotations.Model.AlignedDib)(object)page.DIB;
                int rowBytes = jfif.ThumbnailWidth * 3;
                for (int row = 0; row < jfif.ThumbnailHeight; row++)
                {
                    ImGearArrayRef raster = dib.GetRaster(row);
                    Array.Copy(jfif.Thumbnail, row * rowBytes, (byte[])raster.Content, raster.Offset, Math.Min(rowBytes, jfif.Thumbnail.Length - row * rowBytes));
                }
                return page;
            }

            /// <summary>
            /// Writes page's pixels (RGB) as the thumbnail triplets.
            /// </summary>
            public static void SavePage(ImGearRasterPage page, BinaryStream stream, JpegBlockSource source)
            {
                global::Annotations.Model.AlignedDib dib = (global::Annotations.Model.AlignedDib)(object)page.DIB;
                int width = page.DIB.Width;
                for (int row = 0; row < page.DIB.Height; row++)
                {
                    ImGearArrayRef raster = dib.GetRaster(row);
                    stream.Write((byte[])raster.Content, raster.Offset, width * 3);
                }
            }
        }

        /// <summary>
        /// Reads markers from the start of image up to the first scan; the stream is left at the
        /// scan data.
        /// </summary>
        public JpegFrame ReadFrame(BinaryStream stream, JpegEncodeOptions options)
        {
            JpegScanDecoder.JpegDecoderState state = ReadHeaders(stream);
            return state;
        }

        private static JpegScanDecoder.JpegDecoderState ReadHeaders(BinaryStream stream)
        {
            JpegScanDecoder.JpegDecoderState state = new JpegScanDecoder.JpegDecoderState();
            state.Metadata = new ImGearMetadataTree(ImGearMetadataFormats.JPG, JpegTreeTag);
            stream.ByteOrder(App.ByteConversion.DrawMode.DrawAlt);
            state.ReadStart(stream);
            JpegScanDecoder.JpegMarker marker;
            do
            {
                marker = state.ReadMarker(stream);
            } while (marker.Code != KeyCode.SOS && marker.Code != KeyCode.EOI);
            if (state.Frame == null || state.Scan == null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT);
            }
            state.Header = new JpegComponentInfo();
            state.Header.Initialize(state);
            state.qtables = new QuantTableInfo(state.Frame.Components);
            state.htables = new HuffmanTableInfo(state.Scan.Components);
            state.samples = new SamplingInfo(state.Frame.MaxH, state.Frame.MaxV);
            return state;
        }

        /// <summary>
        /// Decodes the image that starts at the stream position (its start-of-image marker) into
        /// dib, every scan of it.
        /// </summary>
        public static void ReadImage(global::Annotations.Model.AlignedDib dib, BinaryStream stream, JpegFrame frame)
        {
            JpegScanDecoder.JpegDecoderState state = ReadHeaders(stream);
            JpegScanDecoder.Decode(dib, stream, state);
            if (frame != null && frame.Metadata == null)
            {
                frame.Metadata = state.Metadata;
            }
        }

        /// <summary>
        /// The conversion a page needs before it is encoded (grey, RGB or CMYK, 8 bits).
        /// </summary>
        public static ConversionContext CreateWriter(ImGearPage page, JpegEncodeOptions options, bool useColorMatch, ImGearSaveOptions saveOptions)
        {
            System.Collections.ArrayList candidates = new System.Collections.ArrayList(3);
            candidates.Add(new ChannelSpec(ImGearColorSpaceIDs.Gy, 8, 0, null));
            candidates.Add(new ChannelSpec(ImGearColorSpaceIDs.RGB, 8, 0, null));
            candidates.Add(new ChannelSpec(ImGearColorSpaceIDs.CMYK, 8, 0, null));
            return ConversionMatcher.PrepareSave(page, candidates, saveOptions, useColorMatch);
        }

        /// <summary>
        /// Writes page as a baseline JPEG file: SOI, JFIF, the page's JPEG metadata segments, the
        /// tables and headers, the scan and EOI.
        /// </summary>
        public static void SavePage(ImGearRasterPage page, BinaryStream stream, ImGearSaveOptions saveOptions, JpegEncodeOptions options)
        {
            options = options ?? new JpegEncodeOptions();
            using (ConversionContext context = CreateWriter(page, options, true, saveOptions))
            {
                if (context == null)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.CANT_SAVE_FORMAT);
                }
                JpegScanDecoder.JpegEncoderSettings settings = new JpegScanDecoder.JpegEncoderSettings(options);
                JpegScanDecoder.JpegDecoderState state = new JpegScanDecoder.JpegDecoderState();
                state.Initialize(page, context, settings);
                stream.ByteOrder(App.ByteConversion.DrawMode.DrawAlt);
                stream.WriteByte(0xFF);
                stream.WriteByte(0xD8);
                ImGearMetadataTree metadata = page.Metadata != null ? page.Metadata.Child as ImGearMetadataTree : null;
                if (metadata != null && metadata.Format != ImGearMetadataFormats.JPG)
                {
                    metadata = null;
                }
                JpegScanDecoder.WriteHeaders(state, stream, metadata);
                ImGearDIB dib = page.DIB;
                JpegScanDecoder.EncodeScan(state, stream, dib.Height, delegate (int row, out byte[] data, out int offset)
                {
                    ImGearArrayRef raster = context.Layout(dib, row, context);
                    data = (byte[])raster.Content;
                    offset = raster.Offset;
                });
                stream.WriteByte(0xFF);
                stream.WriteByte(0xD9);
            }
        }

        /// <summary>
        /// Copies the JPEG stream source to destination with the metadata segments (APPn and
        /// comments) of metadata in place of its own.
        /// </summary>
        public static void CopyMetadata(BinaryStream source, BinaryStream destination, ImGearMetadataHead metadata)
        {
            source.ByteOrder(App.ByteConversion.DrawMode.DrawAlt);
            long start = source.Position();
            int first = source.ReadByte();
            int second = source.ReadByte();
            if (first != 0xFF || second != 0xD8)
            {
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT);
            }
            // Skip the source's own metadata segments.
            long rest;
            while (true)
            {
                rest = source.Position();
                int ff = source.ReadByte();
                int code = source.ReadByte();
                if (ff != 0xFF || !((code >= 0xE0 && code <= 0xEF) || code == 0xFE))
                {
                    break;
                }
                int length = (source.ReadByte() << 8) | source.ReadByte();
                source.Seek(length - 2, Compression.Current);
            }
            MemoryStream output = new MemoryStream();
            output.WriteByte(0xFF);
            output.WriteByte(0xD8);
            WriteMetadataSegments(output, metadata != null ? metadata.Child as ImGearMetadataTree : null);
            destination.Write(output.GetBuffer(), 0, (int)output.Length);
            source.Seek(rest, Compression.Begin);
            byte[] buffer = new byte[65536];
            while (true)
            {
                int read = source.Read(buffer, 0, buffer.Length);
                if (read <= 0)
                {
                    break;
                }
                destination.Write(buffer, 0, read);
            }
            source.Seek(start, Compression.Begin);
        }

        private static readonly byte[] ExifIdentifier = { (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0 };
        private static readonly byte[] XmpIdentifier = System.Text.Encoding.ASCII.GetBytes("http://ns.adobe.com/xap/1.0/\0");
        private static readonly byte[] IccIdentifier = System.Text.Encoding.ASCII.GetBytes("ICC_PROFILE\0");
        private static readonly byte[] PhotoshopIdentifier = System.Text.Encoding.ASCII.GetBytes("Photoshop 3.0\0");

        private static bool StartsWith(byte[] data, byte[] prefix)
        {
            if (data.Length < prefix.Length)
            {
                return false;
            }
            for (int i = 0; i < prefix.Length; i++)
            {
                if (data[i] != prefix[i])
                {
                    return false;
                }
            }
            return true;
        }

        private static byte[] Slice(byte[] data, int start)
        {
            byte[] result = new byte[Math.Max(data.Length - start, 0)];
            Array.Copy(data, start, result, 0, result.Length);
            return result;
        }

        private static ImGearMetadataLeaf Leaf(ImGearJPEGTagIDs tag, object value, ImGearNativeDataTypes type)
        {
            return new ImGearMetadataLeaf(ImGearMetadataFormats.JPG, (int)tag, value, type, false);
        }

        /// <summary>
        /// Puts an application or comment segment into the state's metadata as a tree tagged with
        /// its marker, and keeps the JFIF and EXIF values the format reads.
        /// </summary>
        internal static void AddSegment(JpegScanDecoder.JpegDecoderState state, JpegScanDecoder.JpegMarker marker, byte[] data)
        {
            int code = (int)marker.Code & 0xFF;
            if (!((code >= 0xE0 && code <= 0xEF) || code == 0xFE))
            {
                return;
            }
            ImGearMetadataTree segment = new ImGearMetadataTree(ImGearMetadataFormats.JPG, (int)marker.Code);
            if (code == 0xE0 && data.Length >= 14 && data[0] == 'J' && data[1] == 'F' && data[2] == 'I' && data[3] == 'F' && data[4] == 0)
            {
                JfifInfo jfif = new JfifInfo();
                jfif.DensityUnits = data[7];
                jfif.XDensity = (data[8] << 8) | data[9];
                jfif.YDensity = (data[10] << 8) | data[11];
                jfif.ThumbnailWidth = data[12];
                jfif.ThumbnailHeight = data[13];
                jfif.Thumbnail = Slice(data, 14);
                state.JfifSegment = jfif;
                segment.Children.Add(Leaf(ImGearJPEGTagIDs.JFIF_ID, "JFIF", ImGearNativeDataTypes.STRING));
                segment.Children.Add(Leaf(ImGearJPEGTagIDs.JFIF_VERSION, (ushort)((data[5] << 8) | data[6]), ImGearNativeDataTypes.UINT16));
                segment.Children.Add(Leaf(ImGearJPEGTagIDs.JFIF_UNITS, data[7], ImGearNativeDataTypes.UINT8));
                segment.Children.Add(Leaf(ImGearJPEGTagIDs.JFIF_X_RES, (ushort)jfif.XDensity, ImGearNativeDataTypes.UINT16));
                segment.Children.Add(Leaf(ImGearJPEGTagIDs.JFIF_Y_RES, (ushort)jfif.YDensity, ImGearNativeDataTypes.UINT16));
                segment.Children.Add(Leaf(ImGearJPEGTagIDs.JFIF_THUMB_WIDTH, data[12], ImGearNativeDataTypes.UINT8));
                segment.Children.Add(Leaf(ImGearJPEGTagIDs.JFIF_THUMB_HEIGHT, data[13], ImGearNativeDataTypes.UINT8));
            }
            else if (code == 0xE1 && StartsWith(data, ExifIdentifier))
            {
                segment.Children.Add(Leaf(ImGearJPEGTagIDs.EXIF_ID, "Exif", ImGearNativeDataTypes.STRING));
                try
                {
                    TiffMetadataWriter reader = new TiffMetadataWriter();
                    BinaryStream exif = BinaryStream.FromBuffer(data, ExifIdentifier.Length, data.Length - ExifIdentifier.Length, Interpolation.A);
                    reader.SaveTiffPages(exif);
                    if (reader.ExifTree != null)
                    {
                        segment.Children.Add(reader.ExifTree);
                    }
                    ExifInfo info = new ExifInfo();
                    info.TiffWriter = reader;
                    state.ExifSegment = info;
                }
                catch (Exception e)
                {
                    ImGearWarning.Raise(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, e.Message);
                    segment.Children.Add(Leaf(ImGearJPEGTagIDs.BINARY_DATA, Slice(data, ExifIdentifier.Length), ImGearNativeDataTypes.RAW_DATA));
                }
            }
            else if (code == 0xE1 && StartsWith(data, XmpIdentifier))
            {
                segment.Children.Add(Leaf(ImGearJPEGTagIDs.XMP_IDENTIFIER, "http://ns.adobe.com/xap/1.0/", ImGearNativeDataTypes.STRING));
                try
                {
                    ImGearMetadataTree xmp = App.ByteConversion.XmpCodec.ReadMetadata(new MemoryStream(data, XmpIdentifier.Length, data.Length - XmpIdentifier.Length));
                    if (xmp != null)
                    {
                        xmp.Format = ImGearMetadataFormats.JPG;
                        xmp.Tag = (int)ImGearJPEGTagIDs.XMP;
                        segment.Children.Add(xmp);
                    }
                }
                catch (Exception e)
                {
                    ImGearWarning.Raise(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, e.Message);
                    segment.Children.Add(Leaf(ImGearJPEGTagIDs.BINARY_DATA, Slice(data, XmpIdentifier.Length), ImGearNativeDataTypes.RAW_DATA));
                }
            }
            else if (code == 0xE2 && StartsWith(data, IccIdentifier) && data.Length >= 14)
            {
                segment.Children.Add(Leaf(ImGearJPEGTagIDs.IDENTIFIER, "ICC_PROFILE", ImGearNativeDataTypes.STRING));
                segment.Children.Add(Leaf(ImGearJPEGTagIDs.CHUNKNUMBER, data[12], ImGearNativeDataTypes.UINT8));
                segment.Children.Add(Leaf(ImGearJPEGTagIDs.ICCPROFILEDATA, Slice(data, 14), ImGearNativeDataTypes.RAW_DATA));
            }
            else if (code == 0xED && StartsWith(data, PhotoshopIdentifier))
            {
                segment.Children.Add(Leaf(ImGearJPEGTagIDs.PHOTOSHOP_ID, "Photoshop 3.0", ImGearNativeDataTypes.STRING));
                segment.Children.Add(Leaf(ImGearJPEGTagIDs.PHOTOSHOP_RESOURCES, Slice(data, PhotoshopIdentifier.Length), ImGearNativeDataTypes.RAW_DATA));
            }
            else if (code == 0xFE)
            {
                segment.Children.Add(Leaf(ImGearJPEGTagIDs.COMMENT, System.Text.Encoding.Default.GetString(data).TrimEnd('\0'), ImGearNativeDataTypes.STRING));
            }
            else
            {
                segment.Children.Add(Leaf(ImGearJPEGTagIDs.BINARY_DATA, data, ImGearNativeDataTypes.RAW_DATA));
            }
            if (state.Metadata != null)
            {
                state.Metadata.Children.Add(segment);
            }
        }

        /// <summary>
        /// Writes the application and comment segments of a JPG metadata tree (JFIF and Adobe
        /// segments are the encoder's own and are left out).
        /// </summary>
        internal static void WriteMetadataSegments(Stream output, ImGearMetadataTree metadata)
        {
            if (metadata == null)
            {
                return;
            }
            int profileChunks = 0;
            foreach (ImGearMetadataNode node in metadata.Children)
            {
                if (node is ImGearMetadataTree && ((ImGearMetadataTree)node).Children.LookUpLeaf((int)ImGearJPEGTagIDs.ICCPROFILEDATA) != null)
                {
                    profileChunks++;
                }
            }
            foreach (ImGearMetadataNode node in metadata.Children)
            {
                ImGearMetadataTree segment = node as ImGearMetadataTree;
                int code = node.Tag & 0xFFFF;
                if (segment == null || !((code >= 0xFFE1 && code <= 0xFFED) || code == 0xFFEF || code == 0xFFFE))
                {
                    continue;
                }
                byte[] data = SegmentData(segment, code, profileChunks);
                // A segment holds at most 65533 bytes of data.
                if (data != null && data.Length <= 65533)
                {
                    JpegScanDecoder.WriteSegment(output, code & 0xFF, data);
                }
            }
        }

        private static byte[] SegmentData(ImGearMetadataTree segment, int code, int profileChunks)
        {
            MemoryStream data = new MemoryStream();
            ImGearMetadataLeaf raw = segment.Children.LookUpLeaf((int)ImGearJPEGTagIDs.BINARY_DATA);
            if (code == 0xFFFE)
            {
                ImGearMetadataLeaf comment = segment.Children.LookUpLeaf((int)ImGearJPEGTagIDs.COMMENT);
                return comment != null && comment.Data != null ? System.Text.Encoding.Default.GetBytes(comment.Data.ToString()) : null;
            }
            if (segment.Children.LookUpLeaf((int)ImGearJPEGTagIDs.EXIF_ID) != null)
            {
                data.Write(ExifIdentifier, 0, ExifIdentifier.Length);
                if (raw != null && raw.Data is byte[])
                {
                    byte[] bytes = (byte[])raw.Data;
                    data.Write(bytes, 0, bytes.Length);
                    return data.ToArray();
                }
                foreach (ImGearMetadataNode child in segment.Children)
                {
                    ImGearMetadataTree tiff = child as ImGearMetadataTree;
                    if (tiff == null)
                    {
                        continue;
                    }
                    try
                    {
                        TiffMetadataWriter writer = new TiffMetadataWriter();
                        writer.ExifTree = tiff;
                        BinaryStream block = BinaryStream.CreateInMemory();
                        writer.WriteFileWithOffsets(block, App.ByteConversion.DrawMode.DrawNone);
                        long length = block.Position();
                        block.Seek(0, Compression.Begin);
                        byte[] bytes = block.ReadBytes((int)length);
                        data.Write(bytes, 0, bytes.Length);
                        return data.ToArray();
                    }
                    catch (Exception e)
                    {
                        ImGearWarning.Raise(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, e.Message);
                        return null;
                    }
                }
                return null;
            }
            if (segment.Children.LookUpLeaf((int)ImGearJPEGTagIDs.XMP_IDENTIFIER) != null)
            {
                data.Write(XmpIdentifier, 0, XmpIdentifier.Length);
                foreach (ImGearMetadataNode child in segment.Children)
                {
                    if (child is ImGearMetadataTree && child.Tag == (int)ImGearJPEGTagIDs.XMP)
                    {
                        byte[] bytes = App.ByteConversion.XmpCodec.ToXmlBytes((ImGearMetadataTree)child);
                        data.Write(bytes, 0, bytes.Length);
                        return data.ToArray();
                    }
                }
                if (raw != null && raw.Data is byte[])
                {
                    byte[] bytes = (byte[])raw.Data;
                    data.Write(bytes, 0, bytes.Length);
                    return data.ToArray();
                }
                return null;
            }
            ImGearMetadataLeaf profile = segment.Children.LookUpLeaf((int)ImGearJPEGTagIDs.ICCPROFILEDATA);
            if (profile != null && profile.Data is byte[])
            {
                ImGearMetadataLeaf chunk = segment.Children.LookUpLeaf((int)ImGearJPEGTagIDs.CHUNKNUMBER);
                byte[] bytes = (byte[])profile.Data;
                data.Write(IccIdentifier, 0, IccIdentifier.Length);
                data.WriteByte(chunk != null ? Convert.ToByte(chunk.Data) : (byte)1);
                data.WriteByte((byte)Math.Max(profileChunks, 1));
                data.Write(bytes, 0, bytes.Length);
                return data.ToArray();
            }
            ImGearMetadataLeaf photoshop = segment.Children.LookUpLeaf((int)ImGearJPEGTagIDs.PHOTOSHOP_RESOURCES);
            if (photoshop != null && photoshop.Data is byte[])
            {
                byte[] bytes = (byte[])photoshop.Data;
                data.Write(PhotoshopIdentifier, 0, PhotoshopIdentifier.Length);
                data.Write(bytes, 0, bytes.Length);
                return data.ToArray();
            }
            return raw != null ? raw.Data as byte[] : null;
        }
    }
}
