/*
 * LZW-compresses each strip in memory before writing it. The constructor sizes a row buffer and a
 * strip buffer and picks a row filler from the first channel depth. Encode runs that filler to
 * gather up to one strip of rows, compresses the whole strip buffer with a fresh LZW encoder and
 * copies the compressed bytes to the output stream. The 8-bit, 12-bit, 16-bit and Lab fillers
 * apply horizontal differencing when the predictor mode asks for it. Every filler reads the byte
 * order from a shared field, which Encode sets from the target stream.
 */
using System;
using System.IO;
using ImageGear.Core;
using App.Core;
using App.ByteConversion;
using Palettes;
using PngCodec;
using TagWriter = PngCodec.TiffFormat.TagWriter;
using WriteContext = PngCodec.TiffFormat.WriteContext;
using PlanarConfigMode = PngCodec.TiffFormat.PlanarConfigMode;
using Alignment = PngCodec.TiffFormat.Alignment;

namespace JpegEncoding
{
    internal class JpegStripBufferWriter : WriteContext
    {
        private ImGearDIB dib;
        private TagWriter tags;
        private LzwEncoder encoder;
        private int rowsPerStrip;
        private bool planar;
        private byte[] rowBuffer;
        private byte[] stripBuffer;
        /// <summary>
        /// Set from the target stream at the start of each Encode; the fillers and the predictor
        /// use it to lay out multi-byte samples.
        /// </summary>
        private DrawMode byteOrder;
        private BinaryStream output;
        /// <summary>
        /// Chosen once in the constructor, by depth, and called from Encode.
        /// </summary>
        private RowFiller fillRows;

        /// <summary>
        /// Leaves every field unset; Encode relies on the setup done by the other constructor.
        /// </summary>
        public JpegStripBufferWriter()
        {
        }

        public JpegStripBufferWriter(ImGearDIB dib, TagWriter tags, ConversionContext context)
        {
            this.dib = dib;
            this.tags = tags;
            rowsPerStrip = tags.RowsPerStrip;
            planar = this.tags.PlanarConfig == PlanarConfigMode.Forward;
            Array samples = TiffFormat.CreateSampleBuffer(this.tags.SourceData, this.dib, this.tags.TileWidth, this.tags.BitsPerSample[0], this.tags.SamplesPerPixel, planar);
            // Short sample buffers are repacked into a byte row twice as long, so the rest of the
            // class handles only bytes.
            if (samples is byte[])
            {
                rowBuffer = (byte[])samples;
            }
            else if (samples is short[])
            {
                rowBuffer = ArrayCodec.PackShorts(samples.Length * 2, (short[])samples, 0, byteOrder);
            }
            // Holds rowsPerStrip consecutive rows. It is not cleared between strips, so lines past
            // the image bottom keep the bytes of the previous strip.
            stripBuffer = new byte[rowBuffer.Length * rowsPerStrip];

            // Depths 8 and 12 share the byte filler, and 16-bit Lab gets its own filler; any depth
            // not listed raises not implemented.
            switch (context.Depths[0])
            {
                case 1:
                    fillRows = new RowFiller(FillBitRows);
                    return;
                case 4:
                    fillRows = new RowFiller(FillNibbleRows);
                    return;
                case 8:
                case 12:
                    fillRows = new RowFiller(FillByteRows);
                    return;
                case 16:
                    if (context.Space.Value == ImGearColorSpaceIDs.LAB)
                    {
                        fillRows = new RowFiller(FillLabRows);
                        return;
                    }
                    fillRows = new RowFiller(FillWordRows);
                    return;
                default:
                    ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET);
                    return;
            }
        }

        /// <summary>
        /// Replaces each sample with its difference from the same channel of the previous pixel. It
        /// works backwards from the row end, so every subtraction still sees the original left
        /// neighbour. With 3 samples per pixel and 9 bytes, bytes 8, 7 and 6 subtract bytes 5, 4
        /// and 3; then bytes 5, 4 and 3 subtract bytes 2, 1 and 0. The first pixel stays unchanged.
        /// </summary>
        private void ApplyPredictor()
        {
            byte[] buffer = rowBuffer;
            int bits = tags.BitsPerSample[0];
            int samples = tags.SamplesPerPixel;
            int length = rowBuffer.Length;
            switch (bits)
            {
                case 8:
                    for (int i = length - 1; i >= samples * 2 - 1; i -= samples)
                    {
                        for (int j = 0; j < samples; j++)
                        {
                            // Byte arithmetic wraps, so 10 minus 20 stores 246.
                            buffer[i - j] = (byte)(buffer[i - j] - buffer[i - j - samples]);
                        }
                    }
                    return;
                case 16:
                    // 16-bit rows are unpacked to words in the stream byte order, differenced with
                    // unsigned wraparound and packed back into a new rowBuffer array.
                    short[] words = ArrayCodec.UnpackShorts(buffer.Length / 2, buffer, 0, EndianConverter.DefaultOrder != byteOrder ? byteOrder : EndianConverter.DefaultOrder);
                    for (int i = length / 2 - 1; i >= samples * 2 - 1; i -= samples)
                    {
                        for (int j = 0; j < samples; j++)
                        {
                            words[i - j] = (short)((ushort)words[i - j] - (ushort)words[i - j - samples]);
                        }
                    }
                    rowBuffer = ArrayCodec.PackShorts(words.Length * 2, words, 0, byteOrder);
                    return;
            }
        }

        /// <summary>
        /// Used for 1-bit depth: packs the integer pixel values of the mapped source row into bytes
        /// and post-processes them before copying them into the strip buffer.
        /// </summary>
        private int FillBitRows(int row, int x, int width, int plane)
        {
            int current = row;
            for (int line = 0; line < rowsPerStrip; line++, current++)
            {
                if (current < dib.Height)
                {
                    PixelRowUtil.PackToBytes((int[])tags.SourceData.Mapper(dib, current, x, width, tags.SourceData).Content, rowBuffer, 0, rowBuffer.Length);
                    TiffFormat.PostProcessBytes(tags, dib, rowBuffer, current, byteOrder);
                    Array.Copy(rowBuffer, 0, stripBuffer, line * rowBuffer.Length, rowBuffer.Length);
                }
            }
            return current;
        }

        private int FillNibbleRows(int row, int x, int width, int plane)
        {
            int current = row;
            // Copies per channel plane when planar and interleaved otherwise, with no predictor
            // step.
            for (int line = 0; line < rowsPerStrip; line++, current++)
            {
                if (current < dib.Height)
                {
                    if (planar)
                    {
                        TiffFormat.CopyChannelSamples(tags, dib, rowBuffer, current, byteOrder, x, width, plane);
                    }
                    else
                    {
                        TiffFormat.ReadRasterSamples(tags, dib, rowBuffer, current, byteOrder, x, width);
                    }
                    Array.Copy(rowBuffer, 0, stripBuffer, line * rowBuffer.Length, rowBuffer.Length);
                }
            }
            return current;
        }

        private int FillByteRows(int row, int x, int width, int plane)
        {
            int current = row;
            for (int line = 0; line < rowsPerStrip; line++, current++)
            {
                if (current < dib.Height)
                {
                    if (planar)
                    {
                        TiffFormat.CopyChannelSamples(tags, dib, rowBuffer, current, byteOrder, x, width, plane);
                    }
                    else
                    {
                        TiffFormat.ReadRasterSamples(tags, dib, rowBuffer, current, byteOrder, x, width);
                    }
                    // Differencing runs on the row buffer after it has been filled and before it
                    // is copied into the strip.
                    if (tags.PredictorMode == Alignment.Center)
                    {
                        ApplyPredictor();
                    }
                    Array.Copy(rowBuffer, 0, stripBuffer, line * rowBuffer.Length, rowBuffer.Length);
                }
            }
            return current;
        }

        private int FillWordRows(int row, int x, int width, int plane)
        {
            int current = row;
            for (int line = 0; line < rowsPerStrip; line++, current++)
            {
                if (current < dib.Height)
                {
                    ImGearArrayRef source = tags.SourceData.Mapper(dib, current, x, width, tags.SourceData);
                    short[] words = (short[])source.Content;
                    // Writes each channel of each pixel as a 16-bit value in the stream byte
                    // order, so pixel i, channel c lands at byte (i × channels + c) × 2.
                    for (int i = 0, k = 0; i < width && k < stripBuffer.Length; i++)
                    {
                        for (int channels = tags.SourceData.Depths.Length, c = 0; c < channels; c++)
                        {
                            EndianConverter.WriteInt16(words[source.Offset + i * channels + c], rowBuffer, k, byteOrder);
                            k += 2;
                        }
                    }
                    if (tags.PredictorMode == Alignment.Center)
                    {
                        ApplyPredictor();
                    }
                    Array.Copy(rowBuffer, 0, stripBuffer, line * rowBuffer.Length, rowBuffer.Length);
                }
            }
            return current;
        }

        private int FillLabRows(int row, int x, int width, int plane)
        {
            int current = row;
            for (int line = 0; line < rowsPerStrip; line++, current++)
            {
                if (current < dib.Height)
                {
                    ImGearArrayRef source = tags.SourceData.Mapper(dib, current, x, width, tags.SourceData);
                    short[] words = (short[])source.Content;
                    for (int i = 0, k = 0; i < width && k < stripBuffer.Length; i++)
                    {
                        for (int channels = tags.SourceData.Depths.Length, c = 0; c < channels; c++)
                        {
                            short value = words[source.Offset + i * channels + c];
                            // Every channel after the first has 0x8000 added modulo 65536, which
                            // flips its top bit: a signed 0 is written as 0x8000 and -5 as 0x7FFB.
                            // The first channel is written unchanged.
                            if (c > 0)
                            {
                                value = (short)((ushort)value + 0x8000);
                            }
                            EndianConverter.WriteInt16(value, rowBuffer, k, byteOrder);
                            k += 2;
                        }
                    }
                    if (tags.PredictorMode == Alignment.Center)
                    {
                        ApplyPredictor();
                    }
                    Array.Copy(rowBuffer, 0, stripBuffer, line * rowBuffer.Length, rowBuffer.Length);
                }
            }
            return current;
        }

        public override int Encode(BinaryStream stream, int row, int x, int width, int plane)
        {
            byteOrder = stream.ByteOrder();
            // A new encoder and memory stream on every call make each strip an independent LZW
            // block.
            encoder = new LzwEncoder(8, false);
            output = BinaryStream.CreateInMemory();
            // The filler returns the first row after this strip, which becomes the result of
            // Encode.
            int next = fillRows(row, x, width, plane);
            // The whole strip buffer is compressed, including any lines below the image bottom.
            encoder.Encode(stripBuffer, output);
            // GetBuffer can return an array longer than the data written, so only the stream's
            // length is copied.
            byte[] data = ((MemoryStream)output.BaseStream()).GetBuffer();
            stream.Write(data, 0, (int)output.Length());
            return next;
        }

        public override void Flush()
        {
        }

        private delegate int RowFiller(int row, int x, int width, int plane);
    }
}
