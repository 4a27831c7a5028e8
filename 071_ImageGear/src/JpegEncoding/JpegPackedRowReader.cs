/*
 * Reads LZW-compressed strips into a DibBitmap that is not aligned. The constructor peeks at the
 * first strip to set the LZW decoder's oldStyle flag. Each ProcessRow call decompresses one whole
 * strip, then post-processes, unpacks and repacks it row by row into the bitmap.
 */
using System;
using ImageGear.Core;
using App.Core;
using Palettes;
using Annotations.Model;
using PngCodec;
using TagWriter = PngCodec.TiffFormat.TagWriter;
using RowProcessor = PngCodec.TiffFormat.RowProcessor;

namespace JpegEncoding
{
    internal class JpegPackedRowReader : RowProcessor
    {
        private DibBitmap bitmap;
        private TagWriter tags;
        private LzwDecoder decoder;
        private int rowsPerStrip;
        private int[] rowValues;
        private int rowBytes;

        public JpegPackedRowReader(ImGearDIB dib, TagWriter tags, BinaryStream stream)
        {
            bitmap = (DibBitmap)dib;
            this.tags = tags;
            int codeSize = 8;
            bool oldStyle = false;
            // Reads the first two bytes of the first strip as a little-endian value and sets
            // oldStyle when its low nine bits equal 0x100. The two-byte step back leaves the
            // stream at the strip start, ready for decoding.
            stream.Seek(tags.StripOffsets[0], Compression.Begin);
            byte low = stream.ReadByte();
            if (((stream.ReadByte() << 8 | low) & 0x1FF) == 0x100)
            {
                oldStyle = true;
            }
            stream.Seek(-2L, Compression.Current);
            decoder = new LzwDecoder(codeSize, oldStyle);
            rowsPerStrip = tags.RowsPerStrip;
            rowValues = PixelRowUtil.CreateRow(dib.Width);
            rowBytes = TiffFormat.GetRowBytes(bitmap.BitsPerChannel, bitmap.Width, this.tags.BitsPerSample[0], this.tags.SamplesPerPixel, false);
        }

        public override int ProcessRow(BinaryStream stream, int row, int plane)
        {
            // Only the remaining rows are requested: height 100, row 96 and 16 rows per strip ask
            // the decoder for 4 rows of rowBytes each.
            int rows = Math.Min(rowsPerStrip, bitmap.Height - row);
            byte[] data = decoder.Decode(stream, (uint)(rowBytes * rows), tags.FillOrder);
            int length = data.Length;
            int offset = 0;
            int target = row;
            // A short decode result ends the loop early, but the returned row still advances by
            // the full requested count.
            for (int line = 0; line < rows && offset + rowBytes <= length; line++, target++)
            {
                TiffFormat.PostProcessStrip(tags, data, offset, rowBytes);
                PixelRowUtil.UnpackRow(data, offset, rowValues, bitmap.Width);
                bitmap.Rows[target] = PixelRowUtil.PackRow(rowValues);
                offset += rowBytes;
            }
            return row + rows;
        }
    }
}
