/*
 * Provides TIFF strip codecs as pairs of factories, one building a row processor for reading and
 * one building a write context for writing. There are pairs for Deflate, for the CompressionGroup
 * modes served by FaxDecoder and the Group3K, Group4 and T6 encoders, and for JPEG. Readers get
 * ProcessRow calls with the next row offset and return the row after the strip they filled.
 * Writers get one Encode call per strip or tile and return the next row to encode. The Deflate
 * reader inflates each strip a row at a time into one reused buffer and stores the row through a
 * writer chosen by bit depth. The Deflate writer hands zlib a static callback that finds the
 * writer in the deflate user state, and it keeps currentRow across calls until Flush resets it.
 */
namespace TifCodecs
{
    internal class TifDeflateReaderFactory : PngCodec.TiffFormat.ITiffDecoder
    {
        public override PngCodec.TiffFormat.RowProcessor Read(ImageGear.Core.ImGearDIB imGearDib, PngCodec.TiffFormat.TagWriter imageInfo, Palettes.BinaryStream stream, App.ByteConversion.ScanlineDecoder stripData)
        {
            return new TifDeflateReader(imGearDib, imageInfo, stream);
        }
        public override PngCodec.TiffFormat.DecoderKind Output
        {
            get
            {
                return PngCodec.TiffFormat.DecoderKind.Random;
            }
        }
    }
    internal class TifDeflateWriterFactory : PngCodec.TiffFormat.ITiffExtension
    {
        public override PngCodec.TiffFormat.WriteContext Write(ImageGear.Core.ImGearDIB imGearDib, PngCodec.TiffFormat.TagWriter imageInfo, Palettes.BinaryStream stream, App.Core.ConversionContext stripLimits, App.ByteConversion.ScanlineEncoder stripData, ImageGear.Formats.ImGearSaveOptions saveOptions)
        {
            // The writer is given a new BufferWriter in its stripData slot, and the strip limits
            // that decide its depth handling. Encode receives the output stream on each call.
            return new TifDeflateWriter(imGearDib, imageInfo, new PngCodec.TiffFormat.BufferWriter(), stripLimits);
        }
        public override PngCodec.TiffFormat.DecoderKind Output
        {
            get
            {
                return PngCodec.TiffFormat.DecoderKind.Random;
            }
        }
    }
    /// <summary>
    /// Reads Deflate-compressed strips. Each ProcessRow call handles one strip, taking entries from
    /// StripByteCounts in order.
    /// </summary>
    internal class TifDeflateReader : PngCodec.TiffFormat.RowProcessor
    {
        /// <summary>
        /// Inflate state for the strip in progress. BeginStrip replaces it, and ProcessRow ends it
        /// after the strip's rows.
        /// </summary>
        private App.Core.ZlibEngine.ZStream inflateState;
        /// <summary>
        /// Holds one decoded row. InflateRow fills it and writeRow reads it, so the same array
        /// serves every row.
        /// </summary>
        private byte[] rowBuffer;
        /// <summary>
        /// Either rowBuffer itself, or a smaller buffer when the engine's output size is below one
        /// row; in that case InflateRow builds the row in chunks.
        /// </summary>
        private byte[] inflateBuffer;
        private PngCodec.TiffFormat.TagWriter imageInfo;
        private ImageGear.Core.ImGearDIB dib;
        private int rowsPerStrip;
        private long stripOffset;
        private Palettes.BinaryStream stream;
        /// <summary>
        /// Advanced once per ProcessRow call, so strips must be requested in order.
        /// </summary>
        private int stripIndex;
        private int rowBytes;
        private bool isContiguous;
        /// <summary>
        /// Row store chosen once in the constructor from the first channel depth.
        /// </summary>
        private TifDeflateReader.RowWriteCallback writeRow;
        private PngCodec.TiffFormat.Alignment alignment;
        private App.Core.ZlibEngine zlib;
        /// <summary>
        /// Unpacks the 1-bit row into one int per pixel and packs it again into a new entry of the
        /// DibBitmap's Rows array. The cast means only a DibBitmap target works here.
        /// </summary>
        private void WriteBilevelRow(ImageGear.Core.ImGearDIB imGearDib, int row, byte[] data, int y)
        {
            Annotations.Model.DibBitmap bitmap = (Annotations.Model.DibBitmap)imGearDib;
            int[] pixels = Palettes.BitPacker.AllocateRow(imGearDib.Width);
            Palettes.BitPacker.UnpackBits(data, 0, pixels, imGearDib.Width);
            bitmap.Rows[row] = Palettes.BitPacker.PackRow(pixels);
        }
        /// <summary>
        /// Used for 4-bit and 8-bit samples. The discarded cast throws if the row's raster content
        /// is not a byte array. Contiguous rows go through WriteByteRowsFull; otherwise
        /// UnpredictBytes processes the whole data array into the row.
        /// </summary>
        private void WriteByteRow(ImageGear.Core.ImGearDIB imGearDib, int row, byte[] data, int y)
        {
            Annotations.Model.AlignedDib alignedDib = (Annotations.Model.AlignedDib)imGearDib;
            _ = (byte[])alignedDib.GetRaster(row).Content;
            if (isContiguous)
            {
                PngCodec.TiffFormat.WriteByteRowsFull(imageInfo, alignedDib, data, row, stream.ByteOrder(), y);
                return;
            }
            PngCodec.TiffFormat.UnpredictBytes(imageInfo, alignedDib, data, 0, data.Length, row, stream.ByteOrder());
        }
        /// <summary>
        /// Same split as WriteByteRow, but the discarded cast requires a short[] raster while the
        /// incoming bytes still go through the byte routines.
        /// </summary>
        private void WriteTwelveBitRow(ImageGear.Core.ImGearDIB imGearDib, int row, byte[] data, int y)
        {
            Annotations.Model.AlignedDib alignedDib = (Annotations.Model.AlignedDib)imGearDib;
            _ = (short[])alignedDib.GetRaster(row).Content;
            if (isContiguous)
            {
                PngCodec.TiffFormat.WriteByteRowsFull(imageInfo, alignedDib, data, row, stream.ByteOrder(), y);
                return;
            }
            PngCodec.TiffFormat.UnpredictBytes(imageInfo, alignedDib, data, 0, data.Length, row, stream.ByteOrder());
        }
        /// <summary>
        /// The data is read as data.Length / 2 shorts in the stream's byte order, so a 200-byte row
        /// gives 100 samples. They are stored contiguously or passed to UnpredictShorts.
        /// </summary>
        private void WriteWordRow(ImageGear.Core.ImGearDIB imGearDib, int row, byte[] data, int y)
        {
            Annotations.Model.AlignedDib alignedDib = (Annotations.Model.AlignedDib)imGearDib;
            alignedDib.GetRaster(row);
            short[] words;
            if (isContiguous)
            {
                words = App.ByteConversion.ArrayCodec.UnpackShorts(data.Length / 2, data, 0, stream.ByteOrder());
                PngCodec.TiffFormat.WriteShortRows(imageInfo, alignedDib, words, 0, data.Length / 2, row, stream.ByteOrder(), y);
                return;
            }
            short[] values = App.ByteConversion.ArrayCodec.UnpackShorts(data.Length / 2, data, 0, stream.ByteOrder());
            PngCodec.TiffFormat.UnpredictShorts(imageInfo, alignedDib, values, 0, data.Length / 2, row, stream.ByteOrder());
        }
        public TifDeflateReader(ImageGear.Core.ImGearDIB imGearDib, PngCodec.TiffFormat.TagWriter imageInfo, Palettes.BinaryStream stream)
        {
            this.alignment = PngCodec.TiffFormat.Alignment.Start;
            this.zlib = new App.Core.ZlibEngine();
            this.imageInfo = imageInfo;
            isContiguous = this.imageInfo.PlanarConfig == PngCodec.TiffFormat.PlanarConfigMode.Forward;
            dib = imGearDib;
            // Only depths 1, 4, 8, 12 and 16 get a row writer. Any other first-channel depth
            // throws NOT_IMPLEMENTED_YET.
            switch (dib.ChannelDepths[0])
            {
                case 1:
                    writeRow = new TifDeflateReader.RowWriteCallback(this.WriteBilevelRow);
                    break;
                case 4:
                case 8:
                    writeRow = new TifDeflateReader.RowWriteCallback(this.WriteByteRow);
                    break;
                case 12:
                    writeRow = new TifDeflateReader.RowWriteCallback(this.WriteTwelveBitRow);
                    break;
                case 16:
                    writeRow = new TifDeflateReader.RowWriteCallback(this.WriteWordRow);
                    break;
                default:
                    ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_IMPLEMENTED_YET, Resources.ResourceStrings.UnsupportedBitDepth());
                    break;
            }
            // Copied once, then used as the per-strip row limit in ProcessRow.
            rowsPerStrip = imageInfo.RowsPerStrip;
            this.stream = stream;
            alignment = imageInfo.PredictorMode;
            // Example: width 10 with 3 samples of 8 bits gives DivideRoundUp(240, 8) = 30 bytes.
            rowBytes = App.ByteConversion.MathUtil.DivideRoundUp(imGearDib.Width * imageInfo.SamplesPerPixel * imageInfo.BitsPerSample[0], 8);
            // Bytes per decoded row, rounded up. Because + binds before >>, this is (bits + 7) >>
            // 3. With PlanarConfig Forward the bit count is divided by the channel count. Width
            // 100 at 24 bits over 3 channels gives 800 bits and 100 bytes; otherwise it is 2400
            // bits and 300 bytes.
            rowBuffer = new byte[this.imageInfo.ImageWidth * dib.BitDepth / (imageInfo.PlanarConfig == PngCodec.TiffFormat.PlanarConfigMode.Forward ? dib.ChannelCount : 1) + 7 >> 3];
        }
        /// <summary>
        /// Reads the two zlib header bytes at the current position and starts a new inflate state.
        /// The low four bits of the first byte must be 8, the deflate method, or
        /// INVALID_COMPRESSION is raised. Its high four bits plus 8 give the window size, so 0x78
        /// gives 7 + 8 = 15. Both bytes are consumed before Init is called.
        /// </summary>
        private void BeginStrip(Palettes.BinaryStream stream, long offset)
        {
            byte header = stream.ReadByte();
            byte flags = stream.ReadByte();
            int windowBits = 0;
            inflateState = new App.Core.ZlibEngine.ZStream();
            inflateState.Status = App.Core.ZlibEngine.ZlibCode.Uninitialized;
            if ((header & 15) != 8)
            {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_COMPRESSION, Resources.ResourceStrings.InvalidDeflateHeader());
            }
            else
            {
                windowBits = (header >> 4) + 8;
                inflateState.StartOffset = offset;
            }
            App.Core.ZlibEngine.Init(ref inflateState, stream, App.Core.ZlibEngine.ZlibCode.Inflate, 0, (App.Core.ZlibEngine.WindowSize)windowBits, 16384, 0);
            // If the engine's output size is smaller than a row, a separate buffer of that size is
            // used and InflateRow fills the row in chunks. Otherwise inflate writes straight into
            // rowBuffer.
            if (inflateState.OutputSize < rowBuffer.Length)
            {
                inflateBuffer = new byte[inflateState.OutputSize];
            }
            else
            {
                inflateBuffer = rowBuffer;
            }
        }
        /// <summary>
        /// Fills rowBuffer with exactly one decoded row. A status other than Ok, before the row or
        /// between reads, throws INVALID_COMPRESSION.
        /// </summary>
        private void InflateRow()
        {
            if (inflateState.Status != App.Core.ZlibEngine.ZlibCode.Ok)
            {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_COMPRESSION, Resources.ResourceStrings.DeflateStreamError());
            }
            long length = inflateBuffer.Length;
            long available = 0;
            long position;
            byte[] buffer = inflateBuffer;
            int chunks = 1;
            // Example: a 10000-byte row with a 4096-byte inflate buffer needs ceil(10000 / 4096) =
            // 3 chunks, and the last asks for 10000 - 2 * 4096 = 1808 bytes.
            if (inflateBuffer != rowBuffer && inflateBuffer.Length != 0)
            {
                chunks = (int)System.Math.Ceiling((double)rowBuffer.Length / (double)inflateBuffer.Length);
            }
            for (int chunk = 0; chunk < chunks; chunk++)
            {
                if (chunks > 1 && chunk == chunks - 1)
                {
                    length = rowBuffer.Length - chunk * inflateBuffer.Length;
                }
                App.Core.ZlibEngine.Process(ref inflateState, length, ref available);
                // When fewer bytes than requested are ready, reads repeat, advancing position by
                // what was available each time, until the chunk is complete. The final Read takes
                // the remainder.
                if (available < length)
                {
                    position = 0;
                    while (position + available < length)
                    {
                        App.Core.ZlibEngine.Read(ref inflateState, buffer, position, length);
                        position = position + available;
                        if (inflateState.Status != App.Core.ZlibEngine.ZlibCode.Ok)
                        {
                            ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_COMPRESSION, Resources.ResourceStrings.DeflateStreamError());
                        }
                        App.Core.ZlibEngine.Process(ref inflateState, length, ref available);
                    }
                    App.Core.ZlibEngine.Read(ref inflateState, buffer, position, length);
                }
                else
                {
                    App.Core.ZlibEngine.Read(ref inflateState, buffer, (long)0, length);
                }
                // Each chunk is copied into place in rowBuffer: at 0, 4096 and 8192 in the example
                // above, with 1808 bytes for the last.
                if (chunks > 1)
                {
                    int destination = chunk * inflateBuffer.Length;
                    int count = chunk == chunks - 1 ? rowBuffer.Length - destination : inflateBuffer.Length;
                    System.Array.Copy(inflateBuffer, (long)0, rowBuffer, (long)destination, (long)count);
                }
            }
        }
        /// <summary>
        /// Decodes one strip starting at row offset and returns the row after the last one written.
        /// It stops after rowsPerStrip rows or at the image bottom. In a 100-row image with 16 rows
        /// per strip, the final call writes rows 96 to 99 and returns 100.
        /// </summary>
        public override int ProcessRow(Palettes.BinaryStream stream, int offset, int y)
        {
            // Each call takes the next StripByteCounts entry, and that value is what BeginStrip
            // records as the strip's start offset.
            stripOffset = imageInfo.StripByteCounts[stripIndex++];
            BeginStrip(stream, stripOffset);
            int row = offset;
            for (int line = 0; line < rowsPerStrip && row < dib.Height; line++, row++)
            {
                InflateRow();
                // PostProcessStrip runs on the whole row before the depth-specific writer stores
                // it.
                PngCodec.TiffFormat.PostProcessStrip(imageInfo, rowBuffer, 0, rowBuffer.Length);
                writeRow(dib, row, rowBuffer, y);
            }
            // The inflate state is ended once per strip, and the next call starts a new one in
            // BeginStrip.
            App.Core.ZlibEngine.End(ref inflateState);
            return row;
        }
        private delegate void RowWriteCallback(ImageGear.Core.ImGearDIB dib, int row, byte[] data, int y);
    }
    /// <summary>
    /// Writes Deflate-compressed strips or tiles. Its row encoders pull pixels through
    /// SourceData.Mapper while zlib compresses.
    /// </summary>
    internal class TifDeflateWriter : PngCodec.TiffFormat.WriteContext
    {
        private ImageGear.Core.ImGearDIB dib;
        private PngCodec.TiffFormat.TagWriter imageInfo;
        private int rowsPerStrip;
        private bool isContiguous;
        /// <summary>
        /// Byte length of one row buffer. stripLength is this times RowsPerStrip and is the amount
        /// Process is asked to compress per strip.
        /// </summary>
        private int rowLength;
        private int stripLength;
        private int blockSize;
        private TifDeflateWriter.RowEncodeCallback encodeRow;
        private byte[] rowBuffer;
        private App.ByteConversion.DrawMode byteOrder;
        /// <summary>
        /// startColumn, width and channel are set by each Encode call and read by the row encoders
        /// during compression.
        /// </summary>
        private int startColumn;
        private int width;
        private int channel;
        /// <summary>
        /// Next image row to encode. It persists across Encode calls, and only Flush sets it back
        /// to 0.
        /// </summary>
        private int currentRow;
        public TifDeflateWriter(ImageGear.Core.ImGearDIB imGearDib, PngCodec.TiffFormat.TagWriter imageInfo, App.ByteConversion.ScanlineEncoder stripData, App.Core.ConversionContext stripLimits)
        {
            dib = imGearDib;
            this.imageInfo = imageInfo;
            rowsPerStrip = imageInfo.RowsPerStrip;
            isContiguous = this.imageInfo.PlanarConfig == PngCodec.TiffFormat.PlanarConfigMode.Forward;
            // The encoder is chosen from the first depth in stripLimits. Depths other than 1, 4,
            // 8, 12 and 16 throw NOT_IMPLEMENTED_YET.
            switch (stripLimits.Depths[0])
            {
                case 1:
                    encodeRow = new TifDeflateWriter.RowEncodeCallback(this.EncodeBilevelRow);
                    break;
                case 4:
                    encodeRow = new TifDeflateWriter.RowEncodeCallback(this.EncodeNibbleRow);
                    break;
                case 8:
                    encodeRow = new TifDeflateWriter.RowEncodeCallback(this.EncodeByteRow);
                    break;
                case 12:
                    encodeRow = new TifDeflateWriter.RowEncodeCallback(this.EncodeTwelveBitRow);
                    break;
                case 16:
                    encodeRow = new TifDeflateWriter.RowEncodeCallback(this.EncodeWordRow);
                    break;
                default:
                    ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_IMPLEMENTED_YET);
                    break;
            }
            // CreateSampleBuffer sizes one row. A short[] result is packed to bytes at two per
            // sample, so rowBuffer's length is counted in bytes either way.
            System.Array samples = PngCodec.TiffFormat.CreateSampleBuffer(this.imageInfo.SourceData, dib, this.imageInfo.TileWidth, this.imageInfo.BitsPerSample[0], this.imageInfo.SamplesPerPixel, isContiguous);
            if (samples is byte[])
            {
                rowBuffer = (byte[])samples;
            }
            else if (samples is short[])
            {
                rowBuffer = App.ByteConversion.ArrayCodec.PackShorts(samples.Length * 2, (short[])samples, 0, byteOrder);
            }
            rowLength = rowBuffer.Length;
            // Example: a 300-byte row with 16 rows per strip gives 4800 bytes per strip.
            stripLength = rowLength * imageInfo.RowsPerStrip;
        }
        /// <summary>
        /// Moves currentRow on only when the segment reaches the right edge, that is when
        /// startColumn + width &gt;= dib.Width. With Width 1000 and width 256, startColumn 768
        /// reaches 1024 and advances. startColumn 512 stops at 768, so the next column segment
        /// encodes the same rows again. Tiled images jump to the row just encoded on the tile's
        /// last index; strips step by one row.
        /// </summary>
        private void AdvanceRow(int row, int index)
        {
            if (startColumn + width >= dib.Width)
            {
                if (imageInfo.IsTiled)
                {
                    if (index == rowsPerStrip - 1)
                    {
                        currentRow = row;
                    }
                }
                else
                {
                    currentRow++;
                }
            }
        }
        private int EncodeBilevelRow(byte[] output, int offset, int sizeBuffer, int index)
        {
            int row = currentRow;
            // Every row encoder follows this pattern. Tiled rows are currentRow plus the index
            // within the tile, and stripped rows are currentRow itself. A row at or past
            // dib.Height is skipped, leaving that part of output untouched and currentRow
            // unchanged.
            if (imageInfo.IsTiled)
            {
                row = row + index;
            }
            if (row < dib.Height)
            {
                // The mapped pixels arrive as one int per pixel and are packed into rowBuffer
                // before post-processing and copying to output at offset.
                Palettes.BitPacker.PackBits((int[])imageInfo.SourceData.Mapper(dib, row, startColumn, width, imageInfo.SourceData).Content, rowBuffer, 0, rowBuffer.Length);
                PngCodec.TiffFormat.PostProcessBytes(imageInfo, dib, rowBuffer, row, byteOrder);
                System.Array.Copy(rowBuffer, (long)0, output, (long)offset, (long)rowBuffer.Length);
                AdvanceRow(row, index);
            }
            return currentRow;
        }
        private int EncodeNibbleRow(byte[] output, int offset, int sizeBuffer, int index)
        {
            int row;
            ImageGear.Core.ImGearArrayRef source;
            row = currentRow;
            if (imageInfo.IsTiled)
            {
                row = row + index;
            }
            if (row < dib.Height)
            {
                source = imageInfo.SourceData.Mapper(dib, row, startColumn, width, imageInfo.SourceData);
                // 4-bit samples are copied width pixels at a time from the mapped source offset,
                // then ReadRasterSamples fills the row for the current segment.
                Palettes.BitPacker.CopyPixels((byte[])source.Content, source.Offset, rowBuffer, rowBuffer.Length, width);
                PngCodec.TiffFormat.ReadRasterSamples(imageInfo, dib, rowBuffer, row, byteOrder, startColumn, width);
                System.Array.Copy(rowBuffer, (long)0, output, (long)offset, (long)rowBuffer.Length);
                AdvanceRow(row, index);
            }
            return currentRow;
        }
        private int EncodeTwelveBitRow(byte[] output, int offset, int sizeBuffer, int index)
        {
            int row;
            ImageGear.Core.ImGearArrayRef source;
            short[] words;
            byte[] packed;
            row = currentRow;
            if (imageInfo.IsTiled)
            {
                row = row + index;
            }
            if (row < dib.Height)
            {
                source = imageInfo.SourceData.Mapper(dib, row, startColumn, width, imageInfo.SourceData);
                words = (short[])source.Content;
                // A new sample buffer is created for each row. width * SamplesPerPixel words are
                // packed into it, and rowBuffer.Length bytes are copied out. Example: width 8 with
                // 3 samples packs 24 words.
                packed = (byte[])PngCodec.TiffFormat.CreateSampleBuffer(imageInfo.SourceData, dib, imageInfo.TileWidth, imageInfo.BitsPerSample[0], imageInfo.SamplesPerPixel, isContiguous);
                Palettes.BitPacker.PackWords(words, source.Offset, packed, packed.Length, width * imageInfo.SamplesPerPixel);
                System.Array.Copy(packed, (long)0, output, (long)offset, (long)rowBuffer.Length);
                AdvanceRow(row, index);
            }
            return currentRow;
        }
        private int EncodeWordRow(byte[] output, int offset, int sizeBuffer, int index)
        {
            int row;
            ImageGear.Core.ImGearArrayRef source;
            short[] words;
            row = currentRow;
            if (imageInfo.IsTiled)
            {
                row = row + index;
            }
            if (row < dib.Height)
            {
                source = imageInfo.SourceData.Mapper(dib, row, startColumn, width, imageInfo.SourceData);
                words = (short[])source.Content;
                // Samples go straight into output at two bytes each, without passing through
                // rowBuffer. Writing stops at width times the number of source depths, or at
                // rowBuffer.Length bytes. Example: width 4 with 3 depths writes 12 samples, 24
                // bytes.
                for (int idx = 0, outIdx = 0; idx < width * imageInfo.SourceData.Depths.Length && outIdx < rowBuffer.Length; idx++)
                {
                    App.ByteConversion.EndianConverter.WriteInt16(words[source.Offset + idx], output, offset + outIdx, byteOrder);
                    outIdx += 2;
                }
                AdvanceRow(row, index);
            }
            return currentRow;
        }
        private int EncodeByteRow(byte[] output, int offset, int sizeBuffer, int index)
        {
            int row = currentRow;
            if (imageInfo.IsTiled)
            {
                row = row + index;
            }
            if (row < dib.Height)
            {
                // Contiguous rows copy only the channel given to Encode; other layouts read all
                // samples of the segment.
                if (isContiguous)
                {
                    PngCodec.TiffFormat.CopyChannelSamples(imageInfo, dib, rowBuffer, row, byteOrder, startColumn, width, channel);
                }
                else
                {
                    PngCodec.TiffFormat.ReadRasterSamples(imageInfo, dib, rowBuffer, row, byteOrder, startColumn, width);
                }
                System.Array.Copy(rowBuffer, (long)0, output, (long)offset, (long)rowBuffer.Length);
                AdvanceRow(row, index);
            }
            return currentRow;
        }
        /// <summary>
        /// Static callback handed to the zlib engine. It finds the writer through the
        /// RowEncodeState stored as the deflate user state and asks it to encode the row for index
        /// into output at offset. It always returns 0.
        /// </summary>
        private static int OnRowRequested(ref App.Core.ZlibEngine.DeflateState state, int index, byte[] output, int offset, int count)
        {
            TifDeflateWriter writer;
            writer = ((TifDeflateWriter.RowEncodeState)state.UserState).owner;
            if (state != null)
            {
                writer.encodeRow(output, offset, count, index);
            }
            return 0;
        }
        private void CompressStrip(Palettes.BinaryStream outStream, int offset, ref int checksum)
        {
            Palettes.BinaryStream target = outStream;
            int written = 0;
            ushort header = 0;
            App.Core.ZlibEngine.ZStream zStream = new App.Core.ZlibEngine.ZStream();
            // Deflate at level 6 with the maximum window size; the remaining arguments are passed
            // as they stand.
            App.Core.ZlibEngine.Init(ref zStream, target, App.Core.ZlibEngine.ZlibCode.Deflate, 6, App.Core.ZlibEngine.WindowSize.Maximum, 65536, 5);
            TifDeflateWriter.RowEncodeState state;
            state = default(TifDeflateWriter.RowEncodeState);
            App.Core.ZlibEngine.DeflateState deflater = new App.Core.ZlibEngine.DeflateState();
            // The row state carries this writer, so the static callback can reach the instance
            // fields that Encode set.
            state.Initialize(outStream, this, stripLength, imageInfo.SourceData);
            zStream.Deflater = deflater;
            zStream.BeginDeflate(rowLength, blockSize, rowsPerStrip, width, state, new App.Core.ZlibEngine.OutputCallback(TifDeflateWriter.OnRowRequested), (byte[])null, 0);
            checksum = (int)zStream.Checksum.Compute();
            // The 16-bit zlib header is made a multiple of 31. 30912 % 31 is 5, so 26 is added,
            // giving 30938, which is 998 * 31. It is written high byte first as 0x78 then 0xDA.
            // The low nibble 8 of the first byte marks deflate.
            header = 30912;
            header += (ushort)(31 - header % 31);
            zStream.WriteByte((byte)(header >> 8));
            zStream.WriteByte((byte)(header & 255));
            // Process is asked for stripLength bytes. Pending output is then flushed, the checksum
            // computed again, and the stream ended.
            App.Core.ZlibEngine.Process(ref zStream, stripLength, ref written);
            zStream.Flush(zStream.Deflater.Pending);
            zStream.Checksum.Compute();
            App.Core.ZlibEngine.End(ref zStream);
            // Afterwards the progress handler and the deflater are detached from zStream.
            state.Release();
            zStream.SetHandler((App.Core.ZlibEngine.ProgressHandler)null, (object)null);
            zStream.Deflater = null;
        }
        /// <summary>
        /// Compresses one strip or tile segment. The third argument becomes startColumn, the fourth
        /// the segment width, and the last the channel. The stream's byte order is captured for the
        /// row encoders, and the result is currentRow after the strip.
        /// </summary>
        public override int Encode(Palettes.BinaryStream stream, int offset, int startStrip, int index, int y)
        {
            int checksum = 0;
            startColumn = startStrip;
            width = index;
            channel = y;
            byteOrder = stream.ByteOrder();
            blockSize = 1000;
            CompressStrip(stream, 0, ref checksum);
            return currentRow;
        }
        /// <summary>
        /// Resets currentRow so that the next Encode starts again at row 0.
        /// </summary>
        public override void Flush()
        {
            currentRow = 0;
        }
        /// <summary>
        /// Carries the writer, output stream, strip length and source data into the zlib callback.
        /// Initialize only stores them and always returns true, and Release does nothing.
        /// </summary>
        private struct RowEncodeState
        {
            public Palettes.BinaryStream source;
            public TifDeflateWriter owner;
            public int length;
            public App.Core.ConversionContext header;
            public bool Initialize(Palettes.BinaryStream stream, TifDeflateWriter writer, int stripLength, App.Core.ConversionContext stripLimits)
            {
                source = stream;
                owner = writer;
                length = stripLength;
                header = stripLimits;
                return true;
            }
            public void Release() { }
        }
        private delegate int RowEncodeCallback(byte[] output, int offset, int count, int index);
    }
    internal class TifUncompressedReaderFactory : PngCodec.TiffFormat.ITiffDecoder
    {
        public override PngCodec.TiffFormat.RowProcessor Read(ImageGear.Core.ImGearDIB imGearDib, PngCodec.TiffFormat.TagWriter imageInfo, Palettes.BinaryStream stream, App.ByteConversion.ScanlineDecoder stripData)
        {
            return new TifUncompressedReader(imGearDib, imageInfo);
        }
        public override PngCodec.TiffFormat.DecoderKind Output
        {
            get
            {
                return PngCodec.TiffFormat.DecoderKind.Sequential;
            }
        }
    }
    internal class TifUncompressedWriterFactory : PngCodec.TiffFormat.ITiffExtension
    {
        public override PngCodec.TiffFormat.WriteContext Write(ImageGear.Core.ImGearDIB imGearDib, PngCodec.TiffFormat.TagWriter imageInfo, Palettes.BinaryStream stream, App.Core.ConversionContext stripLimits, App.ByteConversion.ScanlineEncoder stripData, ImageGear.Formats.ImGearSaveOptions saveOptions)
        {
            return new TifUncompressedWriter(imGearDib, imageInfo, stream);
        }
        public override PngCodec.TiffFormat.DecoderKind Output
        {
            get
            {
                return PngCodec.TiffFormat.DecoderKind.Sequential;
            }
        }
    }
    /// <summary>
    /// Renders strips into the DIB through a FaxDecoder built from two tag-derived flags.
    /// </summary>
    internal class TifUncompressedReader : PngCodec.TiffFormat.RowProcessor
    {
        private ImageGear.Core.ImGearDIB dib;
        private PngCodec.TiffFormat.TileMode mode;
        private App.ByteConversion.IPageRenderer renderer;
        private int rowsPerStrip;
        /// <summary>
        /// Both flags are set false in the constructor and passed unchanged to every render call.
        /// </summary>
        private bool reverseBits;
        private bool invertPixels;
        public TifUncompressedReader(ImageGear.Core.ImGearDIB imGearDib, PngCodec.TiffFormat.TagWriter imageInfo)
        {
            dib = imGearDib;
            mode = imageInfo.CompressionGroup;
            rowsPerStrip = imageInfo.RowsPerStrip;
            reverseBits = false;
            invertPixels = false;
            // The decoder is built from two flags: FillOrder other than Interleaved, and a
            // PhotoInterpretation other than 0.
            bool supportsAlphaChannel = (imageInfo.FillOrder == PngCodec.TiffFormat.ChannelLayout.Interleaved ? 0 : 1) != 0;
            bool photoInterpretGray = (imageInfo.PhotoInterpretation == 0 ? 0 : 1) != 0;
            renderer = CreateFaxDecoder(supportsAlphaChannel, photoInterpretGray);
        }
        /// <summary>
        /// Renders up to rowsPerStrip rows starting at offset, choosing the call by
        /// CompressionGroup. Tile16 renders with true, Tile32 and Tile64 with false, Tile128 and
        /// Tile256 redraw, and Tile512 renders a region. Any other mode draws nothing but still
        /// returns offset + rows, so offset 96 in a 100-row image with 16 rows per strip returns
        /// 100.
        /// </summary>
        public override int ProcessRow(Palettes.BinaryStream outputStream, int offset, int height)
        {
            int rows = System.Math.Min(rowsPerStrip, dib.Height - offset);
            switch (mode)
            {
                case PngCodec.TiffFormat.TileMode.Tile16:
                    renderer.Render(outputStream, 0, dib, rows, offset, true, reverseBits, invertPixels);
                    break;
                case PngCodec.TiffFormat.TileMode.Tile32:
                    renderer.Render(outputStream, 0, dib, rows, offset, false, reverseBits, invertPixels);
                    break;
                case PngCodec.TiffFormat.TileMode.Tile64:
                    renderer.Render(outputStream, 0, dib, rows, offset, false, reverseBits, invertPixels);
                    break;
                case PngCodec.TiffFormat.TileMode.Tile128:
                case PngCodec.TiffFormat.TileMode.Tile256:
                    renderer.Redraw(outputStream, 0, dib, rows, offset);
                    break;
                case PngCodec.TiffFormat.TileMode.Tile512:
                    renderer.RenderRegion(outputStream, 0, dib, rows, offset);
                    break;
            }
            return offset + rows;
        }
        private App.ByteConversion.IPageRenderer CreateFaxDecoder(bool supportsAlphaChannel, bool photoInterpretGray)
        {
            return new Accessors.FaxDecoder(supportsAlphaChannel, photoInterpretGray);
        }
    }
    /// <summary>
    /// Writes strips or tiles through one page encoder chosen from CompressionGroup at
    /// construction.
    /// </summary>
    internal class TifUncompressedWriter : PngCodec.TiffFormat.WriteContext
    {
        private PngCodec.TiffFormat.TagWriter imageInfo;
        private ImageGear.Core.ImGearDIB dib;
        private App.ByteConversion.IPageState encoder;
        private int rows;
        private int tileWidth;
        private bool isTiled;
        private Palettes.BinaryStream stream;
        public TifUncompressedWriter(ImageGear.Core.ImGearDIB imGearDib, PngCodec.TiffFormat.TagWriter imageInfo, Palettes.BinaryStream stream)
        {
            this.imageInfo = imageInfo;
            this.stream = stream;
            bool flag1;
            bool flag2;
            // For Tile32 and Tile64 the first flag is true and the second is the inverse of
            // UseEolPadding. Every other mode leaves both false. They reach CreateT6Encoder as
            // dontSetQuickFlag and is8Bit.
            switch (imageInfo.CompressionGroup)
            {
                case PngCodec.TiffFormat.TileMode.Tile32:
                case PngCodec.TiffFormat.TileMode.Tile64:
                    flag1 = true;
                    if (imageInfo.UseEolPadding)
                    {
                        flag2 = false;
                    }
                    else
                    {
                        flag2 = true;
                    }
                    break;
                case PngCodec.TiffFormat.TileMode.Tile16:
                case PngCodec.TiffFormat.TileMode.Tile128:
                case PngCodec.TiffFormat.TileMode.Tile256:
                case PngCodec.TiffFormat.TileMode.Tile512:
                default:
                    flag1 = false;
                    flag2 = false;
                    break;
            }
            bool supportsAlphaChannel = (imageInfo.FillOrder == PngCodec.TiffFormat.ChannelLayout.Interleaved ? 0 : 1) != 0;
            // photoInterpretGray is true unless PhotoInterpChanged is set.
            bool photoInterpretGray = !imageInfo.PhotoInterpChanged;
            // Tile16, Tile32 and Tile64 get a T6Encoder with default, alternate or left alignment.
            // Tile512 gets a Group4Encoder, and Tile128 and Tile256 get a Group3KEncoder.
            switch (imageInfo.CompressionGroup)
            {
                case PngCodec.TiffFormat.TileMode.Tile16:
                    encoder = CreateT6Encoder(this.stream, supportsAlphaChannel, photoInterpretGray, imGearDib.Width, App.ByteConversion.ViewAlignment.DefaultAlignment, flag1, flag2);
                    break;
                case PngCodec.TiffFormat.TileMode.Tile32:
                    encoder = CreateT6Encoder(this.stream, supportsAlphaChannel, photoInterpretGray, imGearDib.Width, App.ByteConversion.ViewAlignment.AlternateAlignment, flag1, flag2);
                    break;
                case PngCodec.TiffFormat.TileMode.Tile64:
                    encoder = CreateT6Encoder(this.stream, supportsAlphaChannel, photoInterpretGray, imGearDib.Width, App.ByteConversion.ViewAlignment.LeftAlignment, flag1, flag2);
                    break;
                case PngCodec.TiffFormat.TileMode.Tile512:
                    // Tiled images encode lines TileWidth pixels wide; strips use the full image
                    // width.
                    int lineWidth = imageInfo.IsTiled ? imageInfo.TileWidth : imGearDib.Width;
                    encoder = CreateGroup4Encoder(this.stream, supportsAlphaChannel, photoInterpretGray, lineWidth);
                    break;
                case PngCodec.TiffFormat.TileMode.Tile128:
                case PngCodec.TiffFormat.TileMode.Tile256:
                    int dataLength;
                    // With IgnoreStrips set, the Group3K encoder gets -1 instead of the number of
                    // strip offsets.
                    dataLength = -1;
                    if (!this.imageInfo.Options.IgnoreStrips)
                    {
                        dataLength = imageInfo.StripOffsets.Length;
                    }
                    encoder = CreateGroup3KEncoder(this.stream, App.ByteConversion.ViewAlignment.CenterAlignment, supportsAlphaChannel, photoInterpretGray, imGearDib.Width, dataLength);
                    break;
            }
            dib = imGearDib;
            isTiled = imageInfo.IsTiled;
            // Each call encodes TileHeight lines when tiled and RowsPerStrip lines otherwise.
            if (isTiled)
            {
                rows = imageInfo.TileHeight;
            }
            else
            {
                rows = imageInfo.RowsPerStrip;
            }
            tileWidth = imageInfo.TileWidth;
        }
        /// <summary>
        /// Encodes exactly rows lines for one strip or tile starting at offset, and returns offset
        /// plus the number of real image rows covered.
        /// </summary>
        public override int Encode(Palettes.BinaryStream outputStream, int offset, int index, int startStrip, int height)
        {
            int row = offset;
            int[] pixels;
            ImageGear.Core.ImGearArrayRef source;
            int count = System.Math.Min(rows, dib.Height - offset);
            // flag1 is true for tiles, and for strips only when fewer than rows lines remain.
            // Example: Height 100, 16 rows per strip and offset 96 leave 4, so flag1 is true,
            // count is 4 and 100 is returned.
            bool flag1 = (!isTiled ? dib.Height - offset >= rows ? 0 : 1 : 1) != 0;
            encoder.Open();
            // Lines past the image bottom repeat the last image row, so every strip or tile is
            // filled to rows lines.
            for (int lineOffset = 0; lineOffset < rows; lineOffset++)
            {
                if (row < dib.Height)
                {
                    source = imageInfo.SourceData.Mapper(dib, row, index, startStrip, imageInfo.SourceData);
                }
                else
                {
                    source = imageInfo.SourceData.Mapper(dib, dib.Height - 1, index, startStrip, imageInfo.SourceData);
                }
                pixels = (int[])source.Content;
                // A mapped row with no content is replaced by a blank row of image width.
                if (pixels == null)
                {
                    pixels = Palettes.BitPacker.CreateBlankRow(dib.Width);
                }
                if (!isTiled)
                {
                    // The last line of the batch is flagged to the encoder.
                    encoder.Apply(outputStream, pixels, dib.Width, lineOffset == rows - 1);
                }
                else
                {
                    // When startStrip is below tileWidth, the row is padded out to tileWidth
                    // before encoding, so every tile line has the same length.
                    if (startStrip < tileWidth)
                    {
                        Palettes.BitPacker.PadRow(pixels, tileWidth);
                    }
                    encoder.Apply(outputStream, pixels, tileWidth, lineOffset == rows - 1);
                }
                row++;
            }
            // Tile16 closes with false, Tile32 and Tile64 close with flag1, and the remaining
            // modes flush.
            switch (imageInfo.CompressionGroup)
            {
                case PngCodec.TiffFormat.TileMode.Tile16:
                    encoder.Close(false);
                    break;
                case PngCodec.TiffFormat.TileMode.Tile32:
                case PngCodec.TiffFormat.TileMode.Tile64:
                    encoder.Close(flag1);
                    break;
                case PngCodec.TiffFormat.TileMode.Tile128:
                case PngCodec.TiffFormat.TileMode.Tile256:
                    encoder.Flush();
                    break;
                case PngCodec.TiffFormat.TileMode.Tile512:
                    encoder.Flush();
                    break;
            }
            return offset + count;
        }
        public override void Flush() { }
        private App.ByteConversion.IPageState CreateGroup4Encoder(Palettes.BinaryStream outputStream, bool supportsAlphaChannel, bool photoInterpretGray, int width)
        {
            return new AnnotationModels.Group4Encoder(outputStream, supportsAlphaChannel, photoInterpretGray, width);
        }
        private App.ByteConversion.IPageState CreateGroup3KEncoder(Palettes.BinaryStream outputStream, App.ByteConversion.ViewAlignment separationType, bool supportsAlphaChannel, bool photoInterpretGray, int width, int dataLength)
        {
            return new AnnotationModels.Group3KEncoder(outputStream, separationType, supportsAlphaChannel, photoInterpretGray, width, dataLength);
        }
        private App.ByteConversion.IPageState CreateT6Encoder(Palettes.BinaryStream outputStream, bool supportsAlphaChannel, bool photoInterpretGray, int width, App.ByteConversion.ViewAlignment stripType, bool dontSetQuickFlag, bool is8Bit)
        {
            return new AnnotationModels.T6Encoder(outputStream, supportsAlphaChannel, photoInterpretGray, width, stripType, dontSetQuickFlag, is8Bit);
        }
    }
    internal class TifJpegReaderFactory : PngCodec.TiffFormat.ITiffDecoder
    {
        public override PngCodec.TiffFormat.RowProcessor Read(ImageGear.Core.ImGearDIB imGearDib, PngCodec.TiffFormat.TagWriter imageInfo, Palettes.BinaryStream stream, App.ByteConversion.ScanlineDecoder stripData)
        {
            PngCodec.TiffFormat.RowProcessor processor = null;
            // The stream is set to DrawAlt byte order before any JPEG reader parses markers.
            stream.ByteOrder(App.ByteConversion.DrawMode.DrawAlt);
            // JPEG lets CreateDecoder pick the reader, JPEG_2 always uses TifJpegStripReader, and
            // any other compression throws PARAMETER_HAS_INVALID_VALUE.
            switch (imageInfo.Compression3)
            {
                case ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG:
                    processor = JpegEncoding.TifJpegReaderBase.CreateDecoder(imGearDib, imageInfo, stream);
                    break;
                case ImageGear.Formats.TIF.ImGearTIFFCompression.JPEG_2:
                    processor = new JpegEncoding.TifJpegStripReader(imGearDib, imageInfo, stream);
                    break;
                default:
                    ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
                    break;
            }
            return processor;
        }
        public override PngCodec.TiffFormat.DecoderKind Output
        {
            get
            {
                return PngCodec.TiffFormat.DecoderKind.Indexed;
            }
        }
    }
    internal class TifJpegWriterFactory : PngCodec.TiffFormat.ITiffExtension
    {
        public override PngCodec.TiffFormat.WriteContext Write(ImageGear.Core.ImGearDIB imGearDib, PngCodec.TiffFormat.TagWriter imageInfo, Palettes.BinaryStream stream, App.Core.ConversionContext stripLimits, App.ByteConversion.ScanlineEncoder stripData, ImageGear.Formats.ImGearSaveOptions saveOptions)
        {
            // Writing passes the DIB, tags, strip limits and save options to JpegPageEncoder.
            return new JpegEncoding.JpegPageEncoder(imGearDib, imageInfo, stripLimits, saveOptions);
        }
        public override PngCodec.TiffFormat.DecoderKind Output
        {
            get
            {
                return PngCodec.TiffFormat.DecoderKind.Indexed;
            }
        }
    }
}
