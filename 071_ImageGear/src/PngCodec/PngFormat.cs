/*
 * Reads PNG streams into a raster page and turns PNG metadata back into chunk bytes. ReadHeader or
 * ReadHeaderWithState walks every chunk with ReadChunks, filling a DeflateCompression with the
 * parsed header, resolution, a 256-entry palette and a metadata tree. CreatePage is called
 * afterwards to turn that state into a page with a matching color space, transparency color and
 * ICC profile. The palette array created in ReadHeaderWithState is shared by BuildPalette,
 * LoadPalette and ReadPaletteEntries during the walk, and only afterwards is it trimmed to the bit
 * depth. On the writing side, WritePhysicalDimensions builds a 9-byte resolution payload and
 * AppendChunk queues it, while WriteChunk emits the length, type, data and CRC framing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.IO;

using App.Core;

using App.ByteConversion;

using Palettes;

using ColorTransforms;

using Resources;

using ImageGear.Core;
using ImageGear.Formats;

namespace PngCodec
{
    ///<summary>
    /// Class keeps PNG codec functionality.
    ///</summary>
    ///http://www.w3.org/TR/PNG/
    internal partial class PngFormat
        : RasterCodecBase
    {
        #region Constants
        private const String PhysChunkName = "pHYs"; // Physical pixel dimensions
        private const String PaletteChunkName = "PLTE"; // Palette table
        private const String DataChunkName = "IDAT"; // Image data block
        private const String EndChunkName = "IEND"; // Image trailer
        private const String HeaderChunkName = "IHDR"; // Image header block
        private const String TransparencyChunkName = "tRNS"; // Transparency data

        // Ancillary chunks
        private const String GammaChunkName = "gAMA"; // Image gamma
        private const String ChromaChunkName = "cHRM"; // Primary chromaticities
        private const String SrgbChunkName = "sRGB"; // Standard RGB color space
        private const String IccChunkName = "iCCP"; // Embedded ICC profile
        private const String BackgroundChunkName = "bKGD"; // Background color
        private const string SignificantBitsChunkName = "sBIT"; // Significant bits
        private const String SuggestedPaletteChunkName = "sPLT"; // Suggested palette
        private const String HistogramChunkName = "hIST"; // Palette histogram
        private const String TimeChunkName = "tIME"; // Image last-modification time
        private const String TextChunkName = "tEXt"; // Textual data
        private const String TextChunkType = "zTXt"; // Compressed textual data
        private const String InternationalTextChunkName = "iTXt"; // International textual data
        private const String PcalChunkName = "pCAL"; // Pixel calibration data
        private const String ScaleChunkName = "sCAL"; // Physical scale of image subject
        private const String GifExtensionChunkName = "gIFx"; // Extended GIF Graphic Control Extension
        private const String GifGraphicChunkName = "gIFg"; // GIF Graphic Control Extension
        private const String OffsChunkName = "oFFs"; // Image offset
        private const String FractionChunkName = "fRAc"; // Fractal image parameters
        private const String GifTextChunkName = "gIFt"; // GIF Plain Text Extension

        private const int ChunkLimit = 79; // Length of the header
        private const int MaxBlockSize = 32768; // Maximum buffer size for dynamically allocated memory
        private const int ZeroValue = 0; // Version for compression mode - as integer
        private const int OneValue = 1; // Version for compression mode - as integer
        private const int FourBytes = 4; // Length of PNG tag
        private const int IhdrLength = 13; // Length of PNG header chunk data
        /// <summary>
        /// Used by SetBackgroundDefaults for images at depths below 16 bits; 16-bit images get
        /// 60160 instead, which is 235 × 256.
        /// </summary>
        private const Byte DefaultFillValue = 235;   // Default value for image white

        private const String StripConfigKey = "StripConfig";// String for strip config 
        private const String BufferSizeKey = "BufferSize"; // String for buffer size 
        private const String StripCountKey = "StripCount"; // String for strip count 
        private const String CompLevelKey = "CompLevel"; // String for compression level 
        private const String KeepAlphaKey = "KeepAlpha"; // String for alpha
        internal const string XmpKeyword = "XML:com.adobe.xmp";
        #endregion

        #region Padding member variables
        private const int MinusOne = -1; // padding for memory allocation
        #endregion

        private const int StartOffset = 0;
        private const int ZeroCount = 0;

        /// <summary>
        /// Wraps the name, payload and length in a fresh PngChunk and appends it to the list; the
        /// return value is 0 on every path, so callers learn nothing from it.
        /// </summary>
        private static int AppendChunk(ChunkList chunks, byte[] name, byte[] data, int length)
        {
            PngChunk chunk = default(PngChunk);
            chunk.Initialize(name, data, length);
            chunks.Add(chunk);
            return 0;
        }

        /// <summary>
        /// Emits one chunk in PNG order: the length, the first four bytes of the name, the payload
        /// and the CRC. The integers follow the stream's current byte order, and a null payload
        /// writes only the framing.
        /// </summary>
        private static int WriteChunk(BinaryStream stream, byte[] name, byte[] data, int offset, int length, int crc)
        {
            stream.WriteInt32(length);
            stream.Write(name, 0, 4);
            if (data != null)
            {
                stream.Write(data, offset, length);
            }
            stream.WriteInt32(crc);
            return 0;
        }

        /// <summary>
        /// XOR with -1 flips all 32 bits, the same as ~value; for example, 0 becomes -1 and
        /// 0x0000FFFF becomes 0xFFFF0000.
        /// </summary>
        private int BitwiseNot(int value)
        {
            return value ^ -1;
        }

        /// <summary>
        /// Constructor for PNG codec type
        /// </summary>
        public PngFormat()
        {
            // Identity fields are set first; the five control parameters that CreateLoadState
            // reads back by name are then registered.
            this.InitializeDefaults();
            this.AddControlParameters();
        }

        private void InitializeDefaults()
        {
            formatId = ImGearFormats.PNG;
            formatName = ResourceStrings.ol();
            fullFormatName = ResourceStrings.wD();
            defaultExtension = ResourceStrings.wd();
            mimeType = ResourceStrings.wE();
        }

        /// <summary>
        /// Registers five parameters, in this order: three zeros, 6 and true. CreateLoadState
        /// unboxes them as strip kind, first row, first column, row step and the fixed flag. Each
        /// stored value's runtime type must match the cast used there.
        /// </summary>
        private void AddControlParameters()
        {
            parameters.Add(new ImGearControlParameter(ResourceStrings.we(), 0));
            parameters.Add(new ImGearControlParameter(ResourceStrings.wF(), 0));
            parameters.Add(new ImGearControlParameter(ResourceStrings.wf(), 0));
            parameters.Add(new ImGearControlParameter(ResourceStrings.wG(), 6));
            parameters.Add(new ImGearControlParameter(ResourceStrings.wg(), true));
        }

        ///<summary>
        ///The method creates an "empty" ImGearPNGLoadOptions object filled with default values.
        ///<returns>ImGearPNGLoadOptions - PNG options structure</returns>
        /// </summary>
        public override LoadParameters CreateLoadState()
        {
            PngLoadOptions options = new PngLoadOptions();

            // Each value is unboxed with the type it was registered with. Registering 6L instead
            // of 6, for instance, would make the (int) unbox throw InvalidCastException.
            options.StripLayout.Strip = (ImGearPNGStrip)parameters.GetByName(ResourceStrings.we()).Value;
            options.StripLayout.FirstRow = (int)parameters.GetByName(ResourceStrings.wF()).Value;
            options.StripLayout.FirstColumn = (int)parameters.GetByName(ResourceStrings.wf()).Value;
            options.StripLayout.RowStep = (int)parameters.GetByName(ResourceStrings.wG()).Value;
            options.StripLayout.IsFixed = (bool)parameters.GetByName(ResourceStrings.wg()).Value;
            return options;
        }

        /// <summary>
        /// Compares a given buffer with PNG signature
        /// </summary>
        /// <param name="stream">Buffer compared.</param>
        /// <returns>true if given buffer is PNG else false.</returns>
        public override bool IsFormat(BinaryStream stream)
        {
            // Reads as many bytes as the signature holds and compares them one by one. A short
            // read returns false, and the stream is left wherever the read stopped.
            int length = PngSignature.GetLength(0);
            byte[] buffer = new byte[length];
            if (stream.Read(buffer, 0, length) == length)
            {
                for (int index = 0; index < length; index++)
                {
                    if (buffer[index] != PngSignature[index])
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The page count is fixed at one; the stream and options are not inspected.
        /// </summary>
        public override int GetPageCount(BinaryStream stream, LoadParameters options) {
           return 1; 
        }

        /// <summary>
        /// Maps a sample of the given bit width onto 0..255 using value × 255 / (2^bits − 1). The
        /// short is read as unsigned 16-bit, so at 16 bits 0x8000 gives 32768 × 255 / 65535 = 127,
        /// and at 4 bits 15 gives 255.
        /// </summary>
        static byte ScaleToByte(short value, int bits)
        {
            uint maximum = ((uint)(1 << bits) - 1);
            return (byte)((ushort)value * 0xFF / maximum);
        }
        /// <summary>
        /// Reverse of ScaleToByte, computing value × (2^bits − 1) / 255 and truncating; at 4 bits,
        /// 255 gives 15 and 128 gives 1920 / 255 = 7.
        /// </summary>
        static short ScaleToShort(byte value, int bits)
        {
            uint maximum = ((uint)(1 << bits) - 1);
            return (short)(value * maximum / 0xFF);
        }
        /// <summary>
        /// Expects the DeflateCompression returned by ReadHeaderWithState. It chooses channel
        /// layout and color space from the header's color type and bit depth, creates the page, and
        /// then copies resolution, a transparency color, the metadata tree and any ICC profile onto
        /// it.
        /// </summary>
        public override ImGearRasterPage CreatePage(ImageDataBase data)
        {
            DeflateCompression compression = (DeflateCompression)data;
            
            var page = (ImGearRasterPage)null;
            int[] bitsPerChannel = null;
            ImGearColorSpace colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.Ex);
            int depth = 0;

            var bitDepth = compression.Info.Header.BitDepth;
            // Info.HasTime is the value ReadHeaderWithState copied from the load options'
            // StripLayout.IsFixed. When it is false, the alpha channel is left out of the layouts
            // below.
            var keepAlpha = compression.Info.HasTime;

            // Setup a raster page
            int channels = 0;
            ImGearColorSpaceIDs colorSpaceId = ImGearColorSpaceIDs.Ex;
            var colorType = compression.Info.Header.ColorType;
            // Any color type not listed here leaves bitsPerChannel null, so no page is built and
            // null is returned.
            switch (colorType)
            {
                case ColorType.Truecolor:
                    bitsPerChannel = new int[3];
                    bitsPerChannel[0] = bitsPerChannel[1] = bitsPerChannel[2] = bitDepth;
                    colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.RGB);
                    break;
                // With alpha kept, a 16-bit image gets {16, 16, 16, 16} in RGBA; without it, the
                // page gets {16, 16, 16} in RGB.
                case ColorType.TruecolorAlpha:
                    if (keepAlpha)
                    {
                        channels = 4; colorSpaceId = ImGearColorSpaceIDs.RGBA;
                    }
                    else
                    {
                        channels = 3; colorSpaceId = ImGearColorSpaceIDs.RGB;
                    }
                    bitsPerChannel = new int[channels];
                    for (var channel = 0; channel < channels; channel++)
                    {
                        bitsPerChannel[channel] = bitDepth;
                    }
                    colorSpace = new ImGearColorSpace(colorSpaceId);
                    break;
                case ColorType.Grayscale:
                case ColorType.IndexedColor:
                    // Source bit depth maps to page channel depth as 1→1, 2→4, 4→4, 8→8 and 16→16.
                    // Any other value leaves depth at 0.
                    switch (bitDepth)
                    {
                        case 1:
                            depth = 1;
                            break;
                        case 2:
                            depth = 4;
                            break;
                        case 4:
                            depth = 4;
                            break;
                        case 8:
                            depth = 8;
                            break;
                        case 16:
                            depth = 16;
                            break;
                    }
                    // A depth of 0 matches no case, which keeps bitsPerChannel null and makes
                    // CreatePage return null.
                    switch (depth)
                    {
                        case 1: bitsPerChannel = new int[1]; bitsPerChannel[0] = depth; break;
                        case 4: bitsPerChannel = new int[1]; bitsPerChannel[0] = depth; break;
                        case 8: bitsPerChannel = new int[1]; bitsPerChannel[0] = depth; break;
                        case 16: bitsPerChannel = new int[1]; bitsPerChannel[0] = depth; break;
                    }
                    // Grayscale and indexed images share the single-channel layout and differ only
                    // in color space.
                    if (compression.Info.Header.ColorType == ColorType.Grayscale)
                        colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.Gy);
                    else
                        colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.I);
                    break;
                // With alpha kept, the page has two channels (gray and alpha) at the source depth;
                // otherwise it has a single gray channel.
                case ColorType.GrayscaleAlpha:
                    if (keepAlpha)
                    {
                        channels = 2; colorSpaceId = ImGearColorSpaceIDs.GyA;
                    }
                    else
                    {
                        channels = 1; colorSpaceId = ImGearColorSpaceIDs.Gy;
                    }
                    bitsPerChannel = new int[channels];
                    for (var channel = 0; channel < channels; channel++)
                    {
                        bitsPerChannel[channel] = bitDepth;
                    }
                    colorSpace = new ImGearColorSpace(colorSpaceId);
                    break;
            }
            // A null layout means the color type or depth was not recognised; callers must be
            // ready for a null page.
            if (bitsPerChannel != null)
            {
                // Width and height come straight from the header parsed by CreateHeaderMetadata.
                page = new ImGearRasterPage(compression.Info.Header.Width, compression.Info.Header.Height, colorSpace, bitsPerChannel, false);
                
                // Set resolution in RasterPage
                page.DIB.ImageResolution = compression.Info.Resolution;

                Byte[] profile;
                if (compression.Info.Header.ColorType == ColorType.IndexedColor)
                {
                    // For indexed images the transparent color is the palette entry picked by
                    // FindTransparentIndex. The index is used only when a palette exists and the
                    // index falls inside it, so -1 or an out-of-range index leaves Transparency
                    // unset.
                    int transparentIndex = FindTransparentIndex(compression.GetMetadata());
                    if (compression.GetPalette() != null && (transparentIndex >= 0) && (transparentIndex < compression.GetPalette().Length))
                    {
                        page.Transparency = new ImGearTransparency(
                            compression.GetPalette()[transparentIndex].Red, compression.GetPalette()[transparentIndex].Green, compression.GetPalette()[transparentIndex].Blue);
                    }
                }
                else if (compression.Info.Header.ColorType == ColorType.Grayscale)
                {
                    // A grayscale transparency leaf must hold a boxed short. It is scaled with the
                    // page channel depth, so at 16 bits 0xFFFF (stored as -1) becomes 255.
                    var grayLeaf = compression.GetMetadata().Children.LookUp(ImGearPNGTagIDs.TRANSPARENCY) as ImGearMetadataLeaf;
                    if ((grayLeaf != null) && (grayLeaf.Data is short))
                    {
                        var gray = ScaleToByte((short)(grayLeaf.Data), bitsPerChannel[0]);
                        page.Transparency = new ImGearTransparency(gray, gray, gray);
                    }
                }
                else if (compression.Info.Header.ColorType == ColorType.Truecolor)
                {
                    // Truecolor transparency is accepted only as a three-element array of shorts.
                    // Each element is scaled with its own channel's bit depth; any other shape is
                    // ignored.
                    var colorLeaf = compression.GetMetadata().Children.LookUp(ImGearPNGTagIDs.TRANSPARENCY) as ImGearMetadataLeaf;
                    if (colorLeaf != null)
                    {
                        var values = (Array)colorLeaf.Data;
                        if ((values.Length == 3) && (values.GetValue(0).GetType() == typeof(short)))
                        {
                            var red = ScaleToByte((short)values.GetValue(0), bitsPerChannel[0]);
                            var green = ScaleToByte((short)values.GetValue(1), bitsPerChannel[1]);
                            var blue = ScaleToByte((short)values.GetValue(2), bitsPerChannel[2]);
                            page.Transparency = new ImGearTransparency(red, green, blue);
                        }
                    }
                }
                // Set metadata in RasterPage
                page.Metadata.Child = compression.GetMetadata();

                // A profile that cannot be parsed raises CANT_READ_PROFILE as a warning, and the
                // page keeps no color profile.
                profile = ReadIccProfile(compression.GetMetadata());
                if (profile != null)
                {
                    try 
                    { 
                        page.ColorProfile = new ImGearColorProfile(profile); 
                    }
                    catch (Exception ex) 
                    { 
                        ImGearWarning.Raise(ImGearErrorCodes.CANT_READ_PROFILE, ex.Message); 
                    }
                }
            }
            return page;
        }

        /// <summary>
        /// Looks up the ICC subtree and then its data leaf. It returns a clone of the bytes so the
        /// page's profile does not share the array held in metadata. It returns null when either
        /// node is missing or the data is not an array.
        /// </summary>
        private Byte[] ReadIccProfile(ImGearMetadataTree metadata)
        {
            Byte[] profile = null;
            var profileTree = metadata.Children.a(ImGearPNGTagIDs.ICC_PROFILE);
            if (profileTree != null)
            {
                var profileLeaf = profileTree.Children.A(ImGearPNGTagIDs.ICCP_DATA);
                if ((profileLeaf != null) && (profileLeaf.Data is System.Array))
                {
                    profile = (Byte[])((Byte[])profileLeaf.Data).Clone();
                }
            }
            return profile;
        }

        /// <summary>
        /// Unboxes a short or an int to int; null or any other type yields 0.
        /// </summary>
        private static int ReadIntValue(Object value)
        {
            if (value is short) { return (short)value; }
            if (value is int) { return (int)value; }
            return 0;
        }
        /// <summary>
        /// Picks the transparent palette index from the transparency leaf. For a byte array it
        /// returns the position of the smallest alpha, taking the first one on ties, so [255, 0,
        /// 128, 0] gives 1. A scalar is read through ReadIntValue. A missing leaf, or an array of
        /// another element type, gives -1.
        /// </summary>
        private int FindTransparentIndex(ImGearMetadataTree metadata)
        {
            int index = -1;
            var node = metadata.Children.LookUp(ImGearPNGTagIDs.TRANSPARENCY);
            if (node is ImGearMetadataLeaf)
            {
                var leaf = ((ImGearMetadataLeaf)node);
                if (leaf.Data is System.Array)
                {
                    Array values;
                    Type elementType;
                    short minimum;
                    values = (Array)leaf.Data;
                    elementType = leaf.Data.GetType().GetElementType();
                    // Starting above any byte value guarantees that the first byte element always
                    // sets index, even when every alpha is 255.
                    minimum = 256;
                    for (int position = 0; position < values.Length; position++)
                    {
                        if (elementType == typeof(Byte))
                        {
                            Byte alpha;
                            alpha = (Byte)values.GetValue(position);
                            if (minimum > alpha)
                            {
                                minimum = alpha;
                                index = position;
                            }
                        }
                    }
                }
                else 
                {
                    index = ReadIntValue(leaf.Data);
                }
            }
            return index;
        }
        /// <summary>
        /// Creates the parse state, sets the option flags that ReadChunks and CreatePage read, runs
        /// the chunk walk, and for indexed images trims the shared palette. The holder parameter is
        /// not read here.
        /// </summary>
        public override ImageDataBase ReadHeaderWithState(BinaryStream stream, int pageNumber, bool readMetadata, LoadParameters options, MetadataHeadHolder holder, ImGearLoadOptions loadOptions) 
        {
            // This scratch table must hold 256 entries, because ClearPalette and FillGrayRamp
            // index up to 255.
            var palette = new ImGearRGBQuad[256];
            var pngOptions = (PngLoadOptions)options;

            DeflateCompression compression;
            compression = new DeflateCompression();
            
            // The defaults (denominators of 1, no absolute unit) stay in place unless a resolution
            // chunk overwrites them during ReadChunks.
            SetDefaultResolution(ref compression.Info);

            compression.Info.HasTime = pngOptions.StripLayout.IsFixed;

            // This flag decides whether ReadChunks attaches the header and resolution subtrees to
            // the metadata tree.
            compression.Info.HasResolution = readMetadata;

            if (loadOptions != null)
            {
                // Without load options, as when called through ReadHeader, the flag defaults to
                // true.
                compression.Info.HasPhysical = loadOptions.ParseXMP;
            }
            else
            {
                compression.Info.HasPhysical = true;
            }

            // Load PNG header chunk
            ReadChunks(stream, ref compression, ref compression.Info, palette);

            if (compression.Info.Header.ColorType == ColorType.IndexedColor)
            {
                var bitDepth = compression.Info.Header.BitDepth;
                // Depths from 1 to 8 keep 2^bitDepth entries, so a 4-bit image keeps 16. Other
                // depths keep all 256. Entries beyond what the palette chunk supplied remain
                // zeroed from ClearPalette.
                var count = (bitDepth >= 1 && bitDepth <= 8) ? 1 << bitDepth : palette.Length;
                var pagePalette = new ImGearRGBQuad[count];
                Array.Copy(palette, 0, pagePalette, 0, count);
                compression.SetPalette(pagePalette);
            }

            return compression;
        }

        public override ImageDataBase ReadHeader(BinaryStream stream, int pageNumber, bool readMetadata, LoadParameters options)
        {
            // Passes no holder and no load options, so ReadHeaderWithState sets HasPhysical to
            // true.
            return ReadHeaderWithState(stream, pageNumber, readMetadata, options, null, null);
        }

        /// <summary>
        /// Denominators of 1 keep the resolution ratios defined before any resolution chunk is
        /// read.
        /// </summary>
        private void SetDefaultResolution(ref FilterState state)
        {
            state.Resolution.XDenominator = 1;
            state.Resolution.YDenominator = 1;
            state.Resolution.Units = ImGearResolutionUnits.NO_ABS;
        }

        // PNG chunk processing
        private void ReadChunks(BinaryStream stream, ref DeflateCompression compression, ref FilterState state, ImGearRGBQuad[] palette)
        {
            DrawMode byteOrder;
            int length;
            byteOrder = stream.ByteOrder();
            // Chunk lengths and CRCs are read with DrawAlt order for the whole walk, and the
            // previous order is restored after the loop.
            stream.ByteOrder(DrawMode.DrawAlt);
            stream.Seek(8, global::Palettes.Compression.a); // skip signature
            // RenderingIntent is reused as a position marker: 0 means no data chunk has been seen
            // yet.
            state.RenderingIntent = 0;
            Byte[] type = new Byte[FourBytes + 1];
            int crc;
            bool done, dataFound;
            done = false;
            dataFound = false;
            Byte[] data = (Byte[])(null);
            long position; int dataOffset;
            string chunkName = ResourceStrings.j();
            // The same tree object is stored in both compression and state, so subtrees added
            // through state.Metadata appear in compression.GetMetadata().
            compression.SetMetadata(new ImGearMetadataTree(ImGearMetadataFormats.PNG, 14));
            state.Metadata = compression.GetMetadata();
            try
            {
                do
                {
                    position = stream.Position();
                    length = stream.ReadInt32();
                    // A length read with the high bit set comes out negative and ends the walk.
                    // The upper bound keeps length + 2 within int when the buffer is allocated:
                    // int.MaxValue − 2 + 2 = int.MaxValue.
                    if (length < 0 || length > int.MaxValue - 2)
                    {
                        done = true;
                        break;
                    }
                    // If fewer than four type bytes come back, the chunk is not dispatched and the
                    // loop reads again; an EndOfStreamException from that read ends the walk in
                    // the catch below.
                    type = stream.ReadBytes(FourBytes);
                    if (type.GetLength(0) == FourBytes)
                    {
                        chunkName = ByteStringCodec.A(FourBytes, type, 0);
                        // Payloads of this chunk are skipped by seeking past them rather than read
                        // into memory. Only the first one's start position is kept.
                        if (chunkName == ResourceStrings.wH())
                        {
                            data = null;
                            stream.Seek(length, global::Palettes.Compression.a);
                            crc = stream.ReadInt32();
                            if (state.RenderingIntent == 0) { state.RenderingIntent = (int)position; }
                            dataFound = true;
                        }
                        else if (chunkName == ResourceStrings.wh())
                        {
                            // The terminating chunk stops the loop at once; its CRC is not
                            // consumed.
                            done = true;
                        }
                        else
                        {
                            try
                            {
                                // Two spare bytes follow the payload. An allocation failure is
                                // rethrown with the chunk name in the message, keeping the
                                // original exception as the inner one.
                                data = new Byte[length + 2];
                            }
                            catch (OutOfMemoryException ex)
                            {
                                throw new OutOfMemoryException(ResourceStrings.wI() + chunkName + ResourceStrings.wi(), ex);
                            }
                            // Absolute start of the payload, passed to the ICC and compressed-text
                            // readers.
                            dataOffset = (int)stream.Position();
                            stream.ReadFully(data, 0, length);
                            crc = stream.ReadInt32();

                            // A header chunk shorter than 13 bytes is ignored, leaving the header
                            // at its default values.
                            if (chunkName == ResourceStrings.oM())
                            {
                                if (length >= IhdrLength)
                                {
                                    // The header is parsed even when no metadata is wanted,
                                    // because BuildPalette and SetBackgroundDefaults need its bit
                                    // depth and color type. A palette chunk read later overwrites
                                    // the gray ramp built here.
                                    ImGearMetadataTree header = CreateHeaderMetadata(ref state.Header, data, length, state.HasResolution);
                                    if (state.HasResolution) { state.Metadata.Children.Add(header); }
                                    BuildPalette(ref state.Header, ref palette);
                                    SetBackgroundDefaults(ref state.Header, ref state.PhysicalDimensions);
                                }
                            }
                            else if (chunkName == ResourceStrings.ow())
                            {
                                // The resolution chunk always updates state.Resolution; its
                                // metadata subtree is attached only when metadata was requested.
                                ImGearMetadataTree physical = CreatePhysMetadata(stream, ref state.Gamma, ref state.Resolution, data, length);
                                if (state.HasResolution) { state.Metadata.Children.Add(physical); }
                            }
                            else if (chunkName == ResourceStrings.wJ()) { LoadPalette(ref state.Header, palette, data, length, crc); }
                            else if (chunkName == ResourceStrings.wH()) { state.RenderingIntent = state.RenderingIntent == 0 ? (int)position : state.RenderingIntent; dataFound = true; }
                            else if (chunkName == ResourceStrings.wh()) { done = true; }
                            else if (chunkName == ResourceStrings.om()) { ReadTransparencyChunk(state, data, length); }
                            else if (chunkName == ResourceStrings.oN()) { ReadGammaChunk(stream, ref state, data, length); }
                            else if (chunkName == ResourceStrings.on()) { ReadChromaticityChunk(state, data, length); }
                            else if (chunkName == ResourceStrings.oO()) { ReadSrgbChunk(state, data, length); }
                            else if (chunkName == ResourceStrings.oo()) { ReadIccpChunk(stream, dataOffset, ref state, data, length); }
                            else if (chunkName == ResourceStrings.oP()) { ReadBackgroundChunk(state, data, length); }
                            else if (chunkName == ResourceStrings.op()) { ReadSignificantBitsChunk(state, data, length); }
                            else if (chunkName == ResourceStrings.oQ()) { ReadSuggestedPaletteChunk(state, data, length); }
                            else if (chunkName == ResourceStrings.oq()) { ReadHistogramChunk(state, data, length); }
                            else if (chunkName == ResourceStrings.oR()) { ReadTimeChunk(state, data, length); }
                            else if (chunkName == ResourceStrings.@or()) { ReadPlainTextChunk(state, data, length); }
                            else if (chunkName == ResourceStrings.oS()) { ReadCompressedText(stream, dataOffset, ref state, data, length); }
                            else if (chunkName == ResourceStrings.os()) { ReadTextChunk(state, data); }
                            else if (chunkName == ResourceStrings.oT()) { if (dataFound) { ImGearWarning.Raise(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.wj()); } ReadPhysicalCalibrationChunk(state, data, length); }
                            else if (chunkName == ResourceStrings.ot()) { if (dataFound) { ImGearWarning.Raise(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.wK()); } ReadPhysicalScaleChunk(state, data, length); }
                            else if (chunkName == ResourceStrings.oU()) { ReadInternationalText(state, data, length); }
                            else if (chunkName == ResourceStrings.ou()) { ReadFlagsChunk(state, data, length); }
                            else if (chunkName == ResourceStrings.oV()) { ReadPhysicalDimensions(state, data, length); }
                            else if (chunkName == ResourceStrings.ov()) { ReadRawChunk(state, data, length); }
                            else if (chunkName == ResourceStrings.oW()) { ReadCalibrationChunk(state, data, length); }
                            else { AddUnknownChunk(stream, ref state, type, data, length); }
                        }
                    }
                } 
                while (!done);
            }
            catch (EndOfStreamException) { }
            // Restores the byte order saved at entry after the loop or after an end-of-stream
            // exit.
            stream.ByteOrder(byteOrder);
        }
        /// <summary>
        /// Parses the fixed 13-byte header layout: width at bytes 0..3 and height at 4..7 in
        /// DrawAlt order, then one byte each for depth, color type, compression, filter and
        /// interlace. The header is always filled; a metadata tree is returned only when
        /// createMetadata is true, otherwise null.
        /// </summary>
        private ImGearMetadataTree CreateHeaderMetadata(ref HeaderInfo header, byte[] data, int length, bool createMetadata)
        {
            ImGearMetadataTree tree = null;
            header.Width = EndianConverter.ReadInt32(data, 0, DrawMode.DrawAlt);       // width
            header.Height = EndianConverter.ReadInt32(data, 4, DrawMode.DrawAlt);      // height
            header.BitDepth = data[8];                                                 // bit depth
            header.ColorType = (ColorType)data[9];                                     // color type
            header.CompressionMethod = data[10];                                       // compression method
            header.FilterMethod = data[11];                                            // filter method
            header.InterlaceMethod = data[12];                                         // interlace

            if (createMetadata)
            {
                tree = new ImGearMetadataTree(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.IHDR);
                tree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.HEADER_WIDTH, header.Width, ImGearNativeDataTypes.UINT32, true)); // width
                tree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.HEADER_HIGHT, header.Height, ImGearNativeDataTypes.UINT32, true)); // height
                tree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.HEADER_BIT_DEPTH, header.BitDepth, ImGearNativeDataTypes.UINT8, true)); // bit depth
                tree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.HEADER_COLOR_TYPE, (byte)header.ColorType, ImGearNativeDataTypes.UINT8, true)); // color type
                tree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.HEADER_COMPRESSION_METHOD, header.CompressionMethod, ImGearNativeDataTypes.UINT8, true)); // compression method
                tree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.HEADER_FILTER_METHOD, header.FilterMethod, ImGearNativeDataTypes.UINT8, true)); // filter method
                tree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.HEADER_INTERLACE_METHOD, header.InterlaceMethod, ImGearNativeDataTypes.UINT8, true)); // interlace method
            }
            return tree;
        }

        /// <summary>
        /// For grayscale types, fills the shared palette with an even ramp. A 16-bit depth is
        /// ramped as 8 bits, because the table has only 256 entries. All other types are left
        /// cleared.
        /// </summary>
        private void BuildPalette(ref HeaderInfo header, ref ImGearRGBQuad[] palette)
        {
            int bits;
            if (header.BitDepth == 16)
            {
                bits = 8;
            }
            else
            {
                bits = header.BitDepth;
            }
            ClearPalette(palette);
            switch (header.ColorType)
            {
                case ColorType.Truecolor: /* truecolour; do nothing */ break;
                case ColorType.Grayscale: FillGrayRamp(ref palette, bits); break; // greyscale
                case ColorType.IndexedColor: /* palette based */ break;
                case ColorType.GrayscaleAlpha: FillGrayRamp(ref palette, bits); break; // greyscale with alpha
                case ColorType.TruecolorAlpha: /* truecolour with alpha; don't do anything */ break;
            }
        }

        /// <summary>
        /// Initializes given color table
        /// </summary>
        /// <param name="palette">Color table to be initialized.</param>
        private void ClearPalette(ImGearRGBQuad[] palette)
        {
            // Assumes at least 256 entries, which the table from ReadHeaderWithState provides.
            for (var index = 0; index <= 255; index++)
            {
                palette[index].Blue = 0;
                palette[index].Green = 0;
                palette[index].Red = 0;
                palette[index].Reserved = 0;
            }
        }

        /// <summary>
        /// Writes 2^bits evenly spaced gray levels using 255 × index / (count − 1). For 2 bits this
        /// gives 0, 85, 170 and 255, and for 1 bit it gives 0 and 255. Bit widths outside 1..8
        /// leave the table as it was.
        /// </summary>
        private void FillGrayRamp(ref ImGearRGBQuad[] palette, int bits)
        {
            if (bits < 1 || bits > 8)
            {
                return;
            }
            var count = (int)1;
            count <<= bits; // = 2^bits
            {
                Byte level;
                for (var index = 0; index < count; index++)
                {
                    level = (Byte)((255 * index) / (count - 1));
                    palette[index].Blue = level;
                    palette[index].Green = level;
                    palette[index].Red = level;
                    palette[index].Reserved = 0;
                }
            }
        }

        #region Processing for PNG ancillary chunks

        // bKGD chunk
        private void SetBackgroundDefaults(ref HeaderInfo header, ref PhysicalSize background)
        {
            // Sets every field of the given PhysicalSize to 235. For 16-bit images, the first
            // three fields are set to 60160 instead, which is 235 scaled by 256.
            if (header.BitDepth == 16)
            {
                background.PixelsPerUnitX = background.PixelsPerUnitY = background.UnitSpecifier = 60160;
            }
            else
            {
                background.PixelsPerUnitX = background.PixelsPerUnitY = background.UnitSpecifier = DefaultFillValue;
            }
            background.Units = DefaultFillValue;
        }

        /// <summary>
        /// Converts an "int" to array of four bytes. "int" is supposed to be unsigned.
        /// </summary>
        /// <param name="leaf">Input int metadata</param>
        /// <param name="name">Concatenation used for generating an error message.</param>
        /// <returns>Byte array containing unsigned int.</returns>
        private Byte[] ReadUInt32Bytes(ImGearMetadataLeaf leaf, string name)
        {
            // Returns four bytes in DrawAlt order when the leaf is a UINT32 holding a UInt32. A
            // missing or mistyped leaf raises WRONG_METADATA_FORMAT with the name in the message,
            // and the array stays all zero.
            Byte[] bytes = new Byte[4];
            if (leaf != null)
            {
                if ((leaf.NativeType is ImGearNativeDataTypes) && ((ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.UINT32) && 
                    ((leaf.Data != null) && (leaf.Data is UInt32)))
                {
                    EndianConverter.WriteUInt32((UInt32)leaf.Data, bytes, 0, DrawMode.DrawAlt);
                }
                else
                {
                    ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.wk() + name);
                }
            }
            else
            {
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.wL() + name + ResourceStrings.wl());
            }
            return bytes;
        }

        /// <summary>
        /// Converts a "byte" to a byte.
        /// </summary>
        /// <param name="leaf">Input byte metadata</param>
        /// <param name="name">Concatenation used for generating an error message.</param>
        /// <returns>Byte containing unsigned Byte.</returns>
        private Byte ReadByteData(ImGearMetadataLeaf leaf, string name)
        {
            // Same checks as ReadUInt32Bytes, for a single UINT8 value. Failures raise the same
            // warning and leave 0.
            Byte value = 0;
            if (leaf != null)
            {
                if ((leaf.NativeType is ImGearNativeDataTypes) && ((ImGearNativeDataTypes)leaf.NativeType == ImGearNativeDataTypes.UINT8) && 
                    ((leaf.Data != null) && (leaf.Data is byte)))
                {
                    value = (Byte)leaf.Data;
                }
                else
                {
                    ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.wk() + name);
                }
            }
            else
            {
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.wL() + name + ResourceStrings.wl());
            }
            return value;
        }

        // pHYs chunk
        private void WritePhysicalDimensions(ChunkList chunks, ImGearMetadataHead head)
        {
            // Writes nothing unless the head and its child tree are both in PNG format and the
            // tree contains a resolution subtree. The payload is 9 bytes: X, Y, then the unit
            // byte. An X of 2835, for example, becomes 00 00 0B 13.
            if ((head != null) && (head.Format == ImGearMetadataFormats.PNG) && 
                (head.Child != null) && (head.Child is ImGearMetadataTree) && (head.Child.Format == ImGearMetadataFormats.PNG))
            {
                var resolution = ((ImGearMetadataTree)(head.Child)).Children.a(ImGearPNGTagIDs.RESOLUTION);
                if (resolution != null)
                {
                    var bytes = new List<Byte>();
                    bytes.AddRange(ReadUInt32Bytes(resolution.Children.A(ImGearPNGTagIDs.PHYS_X_AXIS), ResourceStrings.wM()));
                    bytes.AddRange(ReadUInt32Bytes(resolution.Children.A(ImGearPNGTagIDs.PHYS_Y_AXIS), ResourceStrings.wm()));
                    bytes.Add(ReadByteData(resolution.Children.A(ImGearPNGTagIDs.PHYS_UNIT), ResourceStrings.wN()));
                    // Uses the same resource name that ReadChunks matches when routing to
                    // CreatePhysMetadata, so a written chunk reads back through that path.
                    var chunkType = ByteStringCodec.A(ResourceStrings.ow());
                    AppendChunk(chunks, chunkType, bytes.ToArray(), bytes.Count);
                }
            }
        }

        /// <summary>
        /// Reads X pixels per unit, Y pixels per unit and the unit byte into the Gamma-typed state,
        /// then copies them into the resolution with denominators of 1. A unit byte of 1 maps to
        /// units value 1, and any other byte maps to 0. Returns the matching subtree; the caller
        /// decides whether to attach it.
        /// </summary>
        private ImGearMetadataTree CreatePhysMetadata(BinaryStream stream, ref Gamma physical, ref ImGearResolution resolution, byte[] data, int length)
        {
            physical.Value = EndianConverter.ReadInt32(data, 0, DrawMode.DrawAlt);
            physical.Scale = EndianConverter.ReadInt32(data, 4, DrawMode.DrawAlt);
            physical.Format = data[8];

            resolution.XNumerator = physical.Value;
            resolution.XDenominator = 1;
            resolution.YNumerator = physical.Scale;
            resolution.YDenominator = 1;
            resolution.Units = (ImGearResolutionUnits)(physical.Format == 1 ? 1 : 0);
			return new ImGearMetadataTree(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.RESOLUTION) 
						{ Children = {
							new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.PHYS_X_AXIS, (uint)physical.Value, ImGearNativeDataTypes.UINT32, false),
							new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.PHYS_Y_AXIS, (uint)physical.Scale, ImGearNativeDataTypes.UINT32, false),
							new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int)ImGearPNGTagIDs.PHYS_UNIT, physical.Format, ImGearNativeDataTypes.UINT8, false)
						}};
        }
        #endregion

        #region "PLTE" chunk

        /// <summary>
        /// Clears the shared table before ReadPaletteEntries fills it from the chunk payload.
        /// </summary>
        private void LoadPalette(ref HeaderInfo header, ImGearRGBQuad[] palette, Byte[] data, int length, int crc)
        {
            ClearPalette(palette);
            ReadPaletteEntries(palette, header.BitDepth, length, data, crc);
        }

        // PLTE PNG chunk
        private void ReadPaletteEntries(ImGearRGBQuad[] palette, int bitDepth, int length, byte[] data, int crc)
        {
            int value;
            var table = new int[256];
            BuildCrcTable(table);
            value = UpdateCrc(-1, ByteStringCodec.A(ResourceStrings.wJ()), FourBytes, table);
            value = UpdateCrc(value, data, length, table);
            BitwiseNot(value);
            ClearPalette(palette);
            // Each entry takes three bytes, in red, green, blue order, and at most 256 entries are
            // read. A 48-byte payload gives 16 entries, while a 50-byte payload also gives 16 and
            // its last two bytes are ignored.
            Int16 index, offset; Int16 count = (Int16)(length / 3);
            index = offset = 0;
			for (; index < count && index < 256; index++)
			{
				palette[index].Red  = data[offset++];
				palette[index].Green= data[offset++];
				palette[index].Blue = data[offset++];
			}
		}

        // CRC-32 calculation
        private void BuildCrcTable(int[] table)
        {
            {
                Int64 value;
                short index = 0;
                for (; index < 256; index++)
                {
                    value = index;
                    for (short bit = 0; bit < 8; bit++)
                    {
                        // Eight shift steps per index: whenever the low bit is set, the shifted
                        // value is XORed with the polynomial.
                        value = ((value & 1) != 0) ? (0xEDB88320L ^ (value >> 1)) : (value >> 1);
                    }
                    table[index] = (int)value;
                }
            }
        }

        // CRC-32 calculation
        private int UpdateCrc(int crc, byte[] data, int length, int[] table)
        {
            long value = crc;
            for (int index = 0; index < length; index++)
            {
                // Only the low 8 bits of (value XOR byte) select the table entry, so the index
                // always stays within 0..255.
                value = table[((value ^ data[index]) & 0xFF)] ^ (value >> 8);
            }
            return (int)value;
        }
        #endregion
    }
}
