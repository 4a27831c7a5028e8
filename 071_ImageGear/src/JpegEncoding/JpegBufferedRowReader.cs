/*
 * Decodes one strip of scanlines at a time into a DibBitmap that is not aligned. Each line is
 * decoded into a reusable byte buffer, post-processed and unpacked into integer pixel values.
 * Those values are then packed into a new row object that replaces the bitmap's row.
 */
using ImageGear.Core;
using App.ByteConversion;
using Palettes;
using Annotations.Model;
using PngCodec;
using TagWriter = PngCodec.TiffFormat.TagWriter;
using RowProcessor = PngCodec.TiffFormat.RowProcessor;

namespace JpegEncoding
{
    internal class JpegBufferedRowReader : RowProcessor
    {
        private DibBitmap bitmap;
        private TagWriter tags;
        private byte[] rowBuffer;
        private ScanlineDecoder decoder;
        private int rowsPerStrip;
        private int[] rowValues;

        public JpegBufferedRowReader(ImGearDIB dib, TagWriter tags, ScanlineDecoder decoder)
        {
            // The cast throws InvalidCastException unless the DIB is a DibBitmap; the reader
            // factory sends only DIBs that are not AlignedDib here.
            bitmap = (DibBitmap)dib;
            this.tags = tags;
            this.decoder = decoder;
            rowsPerStrip = tags.RowsPerStrip;
            rowValues = PixelRowUtil.CreateRow(dib.Width);
            rowBuffer = (byte[])TiffFormat.CreateDibBuffer(bitmap, this.tags.TileWidth, this.tags.BitsPerSample[0], this.tags.SamplesPerPixel, false);
        }

        public override int ProcessRow(BinaryStream stream, int row, int plane)
        {
            int length = rowBuffer.Length;
            int current = row;
            // Stops at the strip size or the image bottom. With 16 rows per strip, height 100 and
            // row 96, four lines are decoded and 100 is returned as the next row.
            for (int line = 0; line < rowsPerStrip && current < bitmap.Height; line++, current++)
            {
                decoder.Decode(stream, rowBuffer, 0, length);
                TiffFormat.PostProcessStrip(tags, rowBuffer, 0, length);
                PixelRowUtil.UnpackRow(rowBuffer, 0, rowValues, bitmap.Width);
                bitmap.Rows[current] = PixelRowUtil.PackRow(rowValues);
            }
            return current;
        }
    }
}
