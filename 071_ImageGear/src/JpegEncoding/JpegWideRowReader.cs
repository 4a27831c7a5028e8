/*
 * Reads LZW-compressed strips into an aligned DIB. Each ProcessRow call peeks at the strip's first
 * two bytes to build a new LZW decoder, decompresses the whole strip in one call and hands each
 * row to a planar or interleaved writer. Depths above 8 other than 12 are read as 16-bit samples;
 * all other depths are read as bytes.
 */
using System;
using ImageGear.Core;
using App.Core;
using App.ByteConversion;
using Palettes;
using PngCodec;
using TagWriter = PngCodec.TiffFormat.TagWriter;
using RowProcessor = PngCodec.TiffFormat.RowProcessor;
using PlanarConfigMode = PngCodec.TiffFormat.PlanarConfigMode;

namespace JpegEncoding
{
    internal class JpegWideRowReader : RowProcessor
    {
        private ImGearDIB dib;
        private TagWriter tags;
        private LzwDecoder decoder;
        private int rowsPerStrip;
        private int rowBytes;
        private bool planar;

        public JpegWideRowReader(ImGearDIB dib, TagWriter tags, BinaryStream stream)
        {
            this.dib = dib;
            this.tags = tags;
            planar = this.tags.PlanarConfig == PlanarConfigMode.Forward;
            rowsPerStrip = tags.RowsPerStrip;
            // Three 4-bit samples make 12 bits per pixel, rounded up to whole bytes per row: 5
            // pixels need (60 + 7) / 8 = 8 bytes.
            if (this.tags.BitsPerSample.Length == 3 && this.tags.BitsPerSample[0] == 4 && this.tags.BitsPerSample[1] == 4 && this.tags.BitsPerSample[2] == 4)
            {
                rowBytes = (12 * this.dib.Width + 7) / 8;
                return;
            }
            rowBytes = TiffFormat.GetRowBytes(this.dib.BitsPerChannel, this.dib.Width, this.tags.BitsPerSample[0], this.tags.SamplesPerPixel, planar);
        }

        private void CreateDecoder(BinaryStream stream)
        {
            int codeSize = 8;
            bool oldStyle = false;
            byte low = stream.ReadByte();
            // Reads two bytes as a little-endian value and sets oldStyle when its low nine bits
            // equal 0x100. It then steps back two bytes so the decoder also reads them.
            if (((stream.ReadByte() << 8 | low) & 0x1FF) == 0x100)
            {
                oldStyle = true;
            }
            stream.Seek(-2L, Compression.Current);
            decoder = new LzwDecoder(codeSize, oldStyle);
        }

        public override int ProcessRow(BinaryStream stream, int row, int plane)
        {
            // A fresh decoder on every call decodes each strip independently, so the stream must
            // already sit at the strip start.
            CreateDecoder(stream);
            // 12-bit data counts as narrow. At depth 16 each unit of rowBytes takes two decoded
            // bytes; at depths 8 and 12 it takes one.
            bool wide = dib.ChannelDepths[0] > 8 && !(dib.ChannelDepths[0] == 12);
            int rows = Math.Min(rowsPerStrip, dib.Height - row);
            byte[] data = decoder.Decode(stream, (uint)(rowBytes * rows * (wide ? 2 : 1)), tags.FillOrder);
            int length = data.Length;
            int offset = 0;
            int target = row;
            if (wide)
            {
                // Each wide row consumes rowBytes × 2 bytes and is unpacked into rowBytes shorts
                // in the stream byte order. A short decode result ends the loop early.
                for (int line = 0; line < rows && offset + rowBytes * 2 <= length; line++, target++)
                {
                    short[] samples = ArrayCodec.UnpackShorts(rowBytes, data, offset, stream.ByteOrder());
                    if (planar)
                    {
                        TiffFormat.WriteShortRows(tags, dib, samples, 0, rowBytes, target, stream.ByteOrder(), plane);
                    }
                    else
                    {
                        TiffFormat.UnpredictShorts(tags, dib, samples, 0, rowBytes, target, stream.ByteOrder());
                    }
                    offset += rowBytes * 2;
                }
            }
            else
            {
                for (int line = 0; line < rows && offset + rowBytes <= length; line++, target++)
                {
                    if (planar)
                    {
                        TiffFormat.WriteByteRows(tags, dib, data, offset, rowBytes, target, stream.ByteOrder(), plane);
                    }
                    else
                    {
                        TiffFormat.UnpredictBytes(tags, dib, data, offset, rowBytes, target, stream.ByteOrder());
                    }
                    offset += rowBytes;
                }
            }
            // Returns row plus the requested row count, even when the decoded data ran short.
            return row + rows;
        }
    }
}
