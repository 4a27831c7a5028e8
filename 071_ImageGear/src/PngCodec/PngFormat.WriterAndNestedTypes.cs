using App.ByteConversion;
using App.Core;
using ColorTransforms;
using ImageGear.Core;
using ImageGear.Formats;
using Palettes;
using Resources;
using System;
using System.Collections;

namespace PngCodec
{
    internal partial class PngFormat : RasterCodecBase
    {
        /// <summary>
        /// Appends ancillary chunks to info.Chunks in the order of the calls below and returns 0;
        /// options and context reach only the chunk writers that take them.
        /// </summary>
        private static int WriteImage(EncodeInfo info, PngLoadOptions options, ImGearPage page, ConversionContext context)
        {
            int result = 0;
            WriteBackgroundChunk(info.Chunks, page.Metadata, info.ColorType);
            WriteTransparencyChunk(info.Chunks, context, page);
            WriteIccFromColorProfile(info.Chunks, context, options);
            WriteGamma(info.Chunks, page.Metadata);
            WriteSrgbIntent(info.Chunks, page.Metadata);
            WriteChromaticity(info.Chunks, page.Metadata);
            WriteTextChunks(info.Chunks, page.Metadata);
            WriteCompressedTextChunks(info.Chunks, page.Metadata, options);
            WriteInternationalTextChunks(info.Chunks, page, context, options);
            // Its result tells WriteApplicationExtensions whether XMP was already written, so this
            // call must stay ahead of that one.
            bool xmpWritten = TryWriteXmpChunk(info.Chunks, page, context, options);
            WriteSuggestedPalette(info.Chunks, page.Metadata);
            WriteTime(info.Chunks, page.Metadata);
            WriteCalibrationChunk(info.Chunks, page.Metadata);
            WritePhysicalScale(info.Chunks, page.Metadata);
            WriteApplicationExtensions(info.Chunks, page.Metadata, xmpWritten);
            WriteGraphicControlExtension(info.Chunks, page.Metadata);
            WriteOffsetChunk(info.Chunks, page.Metadata);
            WriteFractalParameters(info.Chunks, page.Metadata);
            WriteTextExtensions(info.Chunks, page.Metadata);

            return result;
        }

        private int ComputeRowBytes(ref EncodeInfo info, ImGearDIB dib, ImGearDIB mask)
        {
            // Row bytes are the bits per row rounded up to whole bytes, plus one leading byte for
            // the PNG filter type. Example: 8-bit Truecolor at width 10 gives (3*8*10+7)/8+1 = 31;
            // 1-bit Grayscale at width 10 gives (10+7)/8+1 = 3.
            int length = (info.ChannelsPerPixel() * info.BitDepth * info.Width + 7) / 8 + 1;
            return length;
        }


        public override ConversionContext CreateWriter(ImGearRasterPage page, LoadParameters settings, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool forceAdaptation)
        {
            // Candidate layouts in a fixed order. Each ChannelSpec gets total 0, so its total bits
            // are derived as the channel count times the depth, and a layout rejected by the
            // ChannelSpec checks throws here.
            ArrayList modeDescList = new ArrayList();

            modeDescList.Add(new ChannelSpec(ImGearColorSpaceIDs.Gy, 1, 0, null));
            modeDescList.Add(new ChannelSpec(ImGearColorSpaceIDs.Gy, 4, 0, null));
            modeDescList.Add(new ChannelSpec(ImGearColorSpaceIDs.Gy, 8, 0, null));
            modeDescList.Add(new ChannelSpec(ImGearColorSpaceIDs.Gy, 16, 0, null));
            modeDescList.Add(new ChannelSpec(ImGearColorSpaceIDs.RGB, 8, 0, null));
            modeDescList.Add(new ChannelSpec(ImGearColorSpaceIDs.RGB, 16, 0, null));
            modeDescList.Add(new ChannelSpec(ImGearColorSpaceIDs.I, 1, 0, null));
            modeDescList.Add(new ChannelSpec(ImGearColorSpaceIDs.I, 4, 0, null));
            modeDescList.Add(new ChannelSpec(ImGearColorSpaceIDs.I, 8, 0, null));
            modeDescList.Add(new ChannelSpec(ImGearColorSpaceIDs.GyA, 8, 0, null));
            modeDescList.Add(new ChannelSpec(ImGearColorSpaceIDs.GyA, 16, 0, null));
            modeDescList.Add(new ChannelSpec(ImGearColorSpaceIDs.RGBA, 8, 0, null));
            modeDescList.Add(new ChannelSpec(ImGearColorSpaceIDs.RGBA, 16, 0, null));

            // The constructor reads the profile, forced-space and conversion-mode settings from
            // saveOptions and clears UseColorMatch and Conversions, so those two are set after it.
            ConversionContext.SaveSettings args = new ConversionContext.SaveSettings(saveOptions);
            args.UseColorMatch = forceAdaptation;
            args.Conversions = modeDescList;
            ConversionContext context = ConversionMatcher.BuildSaveResult(page, args);

            if (forceAdaptation && context != null)
            {
                if (context.Space.Value == ImGearColorSpaceIDs.I)
                {
                    if (context.Profile.Palette == null)
                        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.MissingPalette());
                }
            }

            return context;
        }

        /// <summary>
        /// The eight-byte PNG file signature.
        /// </summary>
        public static byte[] PngSignature = new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 };

        private struct PngChunk
        {
            private int Length;
            private byte[] Type;
            private byte[] Data;
            private int Crc;

            /// <summary>
            /// Copies the first four type bytes and the first length data bytes into new arrays, so
            /// later changes to the caller's arrays don't reach the chunk; Data stays null when
            /// length is 0 or less.
            /// </summary>
            public void Initialize(byte[] type, byte[] data, int length)
            {
                Length = length;
                Type = new byte[4];
                Array.Copy(type, 0, Type, 0, 4);
                if (length > 0)
                {
                    Data = new byte[length];
                    Array.Copy(data, 0, Data, 0, length);
                }
                // PNG CRC-32 over type then data, excluding the length field: start from -1 (all
                // bits set), update, then invert the result.
                Crc = Inflater.UpdateCrc(-1, Type, 0, 4);
                if (length > 0)
                {
                    Crc = Inflater.UpdateCrc(Crc, Data, 0, length);
                }
                Crc = ~Crc;
            }

            public int Write(BinaryStream stream)
            {
                // Passes the stored fields with offset 0 to WriteChunk and returns its result
                // unchanged.
                return PngFormat.WriteChunk(stream, Type, Data, 0, Length, Crc);
            }
        }

        /// <summary>
        /// Ordered list of chunks.
        /// </summary>
        private class ChunkList : ArrayList
        {
            public ChunkList()
            {
            }
        }

        private struct EncodeInfo
        {
            public int Width;
            public int Height;
            public int BitDepth;
            public int Pass;
            public int Depth;
            public bool HasAlpha;
            public ColorType ColorType;
            public ChunkList Chunks;

            /// <summary>
            /// Example: TruecolorAlpha at 16 bits gives 4 * 16 = 64 bits per pixel.
            /// </summary>
            public int BitsPerPixel()
            {
                return ChannelsPerPixel() * BitDepth;
            }

            public int ChannelsPerPixel()
            {
                // The value -1 stays for any ColorType value outside the five cases below.
                int channels = -1;
                switch (ColorType)
                {
                    case ColorType.Truecolor:
                        channels = 3;
                        break;
                    case ColorType.TruecolorAlpha:
                        channels = 4;
                        break;
                    case ColorType.Grayscale:
                        channels = 1;
                        break;
                    case ColorType.GrayscaleAlpha:
                        channels = 2;
                        break;
                    case ColorType.IndexedColor:
                        channels = 1;
                        break;
                }
                return channels;
            }
        }

        private struct StripSettings
        {
            public ImGearPNGStrip Strip;
            public int FirstRow;
            public int FirstColumn;
            public int RowStep;
            public bool IsFixed;

            public StripSettings(ImGearPNGStrip strip, int firstRow, int firstColumn, int rowStep, bool isFixed)
            {
                Strip = strip;
                FirstRow = firstRow;
                FirstColumn = firstColumn;
                RowStep = rowStep;
                IsFixed = isFixed;
            }
        }

        private struct ImageRowPumpState
        {
            public BinaryStream Stream;
            public EncodeInfo Settings;
            public ImGearDIB Dib;
            public int Count;
            public ConversionContext Page;

            /// <summary>
            /// Stores the arguments and returns true. settings arrives by ref but is copied into
            /// Settings, so later changes to the caller's EncodeInfo fields are not seen, though
            /// its Chunks list is the same object.
            /// </summary>
            public bool Begin(BinaryStream stream, ref EncodeInfo settings, ImGearDIB dib, int count, ConversionContext page)
            {
                Stream = stream;
                Settings = settings;
                Dib = dib;
                Count = count;
                Page = page;
                return true;
            }

            public void End()
            {
            }
        }

        /// <summary>
        /// Image-data handler that reports DEFLATE as its compression and keeps a FilterState in
        /// Info.
        /// </summary>
        private class DeflateCompression : ImageDataBase
        {
            public FilterState Info;

            public override ImGearCompressions Compression
            {
                get
                {
                    return ImGearCompressions.DEFLATE;
                }
            }

            public DeflateCompression()
            {
            }
        }

        private class PngLoadOptions : LoadParameters
        {
            /// <summary>
            /// Arguments map in order to Strip, FirstRow, FirstColumn, RowStep and IsFixed.
            /// </summary>
            public StripSettings StripLayout = new StripSettings(ImGearPNGStrip.STRIP_FIXED_COUNT, 0, 0, 6, true);

            public PngLoadOptions()
            {
            }
        }

        /// <summary>
        /// Read window handed to Inflater, buffering payload bytes from consecutive chunks of the
        /// data chunk type. Buffer from Offset up to Position holds unread bytes. BytesRead against
        /// ChunkLength tracks progress through the current chunk, and both are 0 between chunks.
        /// </summary>
        private struct ChunkDataStream : Inflater.InflateWindow
        {
            public long Remaining;
            public long ChunkLength;
            public long BytesRead;
            public long Available;
            public long Position;
            public long Offset;
            public byte[] Buffer;
            public BinaryStream Source;

            public ChunkDataStream(ref ChunkDataStream other)
            {
                // Copies every field, so the copy shares Buffer and Source with the original.
                this = other;
            }

            public void Reset()
            {
                Remaining = 0L;
                ChunkLength = 0L;
                BytesRead = 0L;
                Available = 0L;
                Position = 0L;
                Offset = 0L;
                Buffer = null;
            }

            public bool Open(BinaryStream source, long size)
            {
                Reset();
                // Remaining records the source position at open time.
                Remaining = source.Position();
                // size is the buffer capacity, kept in Available, and caps how many chunk bytes
                // one fill reads.
                Buffer = new byte[size];
                ChunkLength = 0L;
                BytesRead = 0L;
                Available = size;
                Position = 0L;
                Offset = 0L;
                Source = source;
                return true;
            }

            public void Close()
            {
                Reset();
            }

            public bool FillBuffer()
            {
                string dataType = ResourceStrings.DataChunkType();
                byte[] typeBytes = new byte[4];
                string type = ResourceStrings.EmptyText();
                DrawMode savedOrder = DrawMode.DrawAlt;
                long chunkStart = 0L;
                long chunkLength = 0L;
                long count = 0L;
                long start = 0L;
                long read = 0L;

                // Kept so the source can be rewound to this header when the chunk is not a data
                // chunk.
                chunkStart = Source.Position();
                savedOrder = Source.ByteOrder();
                // Chunk lengths and CRCs are read in this byte order; the caller's order is
                // restored before the normal return.
                Source.ByteOrder(DrawMode.DrawAlt);
                // Equal counters, 0 and 0 after Open or after a chunk ends, mean the next bytes
                // are a chunk header.
                if (BytesRead == ChunkLength)
                {
                    chunkLength = Source.ReadInt32();
                    typeBytes = Source.ReadBytes(4);
                    type = typeBytes != null ? ByteStringCodec.GetString(4, typeBytes, 0) : ResourceStrings.EmptyText();
                    // Zero-length data chunks are passed over: the four-byte CRC is read, then the
                    // next header, with chunkStart moved to it.
                    while (type == dataType && chunkLength == 0L)
                    {
                        Source.ReadInt32();
                        chunkStart = Source.Position();
                        chunkLength = Source.ReadInt32();
                        typeBytes = Source.ReadBytes(4);
                        type = typeBytes != null ? ByteStringCodec.GetString(4, typeBytes, 0) : ResourceStrings.EmptyText();
                    }
                    // Any other chunk type ends the data: the source is seeked back to that
                    // chunk's length field for whatever reads chunks next, and false is returned.
                    if (type != dataType)
                    {
                        Source.Seek(chunkStart, Palettes.Compression.Begin);
                        return false;
                    }
                    BytesRead = 0L;
                    ChunkLength = chunkLength;
                }
                if (BytesRead != ChunkLength)
                {
                    // Fills at Offset while it lies inside the buffer, otherwise from the start,
                    // taking no more than the free space or the chunk's unread bytes. Example: an
                    // 8192-byte buffer and a 20000-byte chunk fill 8192, 8192, then 3616 bytes
                    // across three calls.
                    start = Offset < Available ? Offset : 0L;
                    count = Math.Min(Available - start, ChunkLength - BytesRead);
                    read = count;
                    Source.ReadFully(Buffer, (int)start, (int)count);
                    Position = start + read;
                    Offset = start;
                    BytesRead += read;
                    if (BytesRead >= ChunkLength)
                    {
                        // The chunk's payload is done: its CRC is read and discarded, and both
                        // counters reset so the next fill reads a header.
                        Source.ReadInt32();
                        ChunkLength = 0L;
                        BytesRead = 0L;
                    }
                }
                Source.ByteOrder(savedOrder);
                // Reports whether any bytes were added to the buffer.
                return read != 0L;
            }

            /// <summary>
            /// Reads a single byte through Read; returns false when no more data-chunk bytes can be
            /// buffered.
            /// </summary>
            public bool ReadByte(ref byte value)
            {
                byte[] single = new byte[1];
                if (Read(single, 0, 1L) == 1L)
                {
                    value = single[0];
                    return true;
                }
                return false;
            }

            public long Read(byte[] buffer, int offset, long count)
            {
                long total = 0L;
                int length = 0;
                // Refills only when the buffered bytes from Offset to Position are used up; a
                // failed refill returns 0.
                if (Offset >= Position && !FillBuffer())
                {
                    return total;
                }
                // Returns at most what is buffered, so fewer than count bytes is normal. Example:
                // Offset 100, Position 8192 and count 16384 copy 8092 bytes and leave Offset at
                // 8192.
                length = (int)Math.Min(Position - Offset, (long)(int)count);
                Array.Copy(Buffer, (int)Offset, buffer, offset, length);
                Offset += length;
                total += length;
                return total;
            }
        }

        private struct Gamma
        {
            public int Value;
            public int Scale;
            public byte Format;
        }

        private struct PhysicalSize
        {
            public int PixelsPerUnitX;
            public int PixelsPerUnitY;
            public int UnitSpecifier;
            public byte Units;
        }

        /// <summary>
        /// Fields follow the order of the PNG image header chunk: width, height, bit depth, colour
        /// type, compression, filter and interlace method.
        /// </summary>
        private struct HeaderInfo
        {
            public int Width;
            public int Height;

            /// <summary>
            /// bit depth: 1, 2, 4, 8, or 16
            /// </summary>
            public byte BitDepth;

            public ColorType ColorType;

            /// <summary>
            /// compression method: 0
            /// </summary>
            public byte CompressionMethod;

            /// <summary>
            ///  filter method: 0
            /// </summary>
            public byte FilterMethod;

            /// <summary>
            /// interlace method: 0 (none) or 1 (Adam7)
            /// </summary>
            public byte InterlaceMethod;
        }

        private struct FilterState
        {
            public HeaderInfo Header;
            public Gamma Gamma;
            public int RenderingIntent;
            public ImGearResolution Resolution;
            public bool HasResolution;
            public bool HasPhysical;
            public PhysicalSize PhysicalDimensions;
            public bool HasTime;
            public ImGearMetadataTree Metadata;
        }

        private struct InterlacePass
        {
            public short Red;
            public short Green;
            public short Blue;
        }

        /// <summary>
        /// Values are the PNG colour type codes; PNG defines no types 1 or 5.
        /// </summary>
        private enum ColorType : int
        {
            Grayscale = 0,
            Truecolor = 2,
            IndexedColor = 3,
            GrayscaleAlpha = 4,
            TruecolorAlpha = 6,
        }
    }
}
