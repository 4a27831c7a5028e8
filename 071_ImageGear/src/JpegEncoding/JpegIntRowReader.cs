/*
 * Decodes a strip of integer samples from a stream into rows of an ImGearDIB on each ProcessRow
 * call. The constructor sizes one reusable row buffer from the tags. Each decoded row is then
 * either scattered into one channel of the raster or handed to TiffFormat.UnpredictInts.
 */
using ImageGear.Core;
using App.ByteConversion;
using Palettes;
using PngCodec;
using TagWriter = PngCodec.TiffFormat.TagWriter;
using RowProcessor = PngCodec.TiffFormat.RowProcessor;
using PlanarConfigMode = PngCodec.TiffFormat.PlanarConfigMode;

namespace JpegEncoding
{
    internal class JpegIntRowReader : RowProcessor
    {
        private ImGearDIB dib;
        private TagWriter tags;
        private int[] rowBuffer;
        private ScanlineDecoder decoder;
        private int rowsPerStrip;
        private bool planar;

        public JpegIntRowReader(ImGearDIB dib, TagWriter tags, ScanlineDecoder decoder)
        {
            this.dib = dib;
            this.tags = tags;
            this.decoder = decoder;
            rowsPerStrip = tags.RowsPerStrip;
            planar = this.tags.PlanarConfig == PlanarConfigMode.Forward;
            // One decoded row is held here and reused for every row, so each row is written out
            // before the next decode overwrites it.
            rowBuffer = (int[])TiffFormat.CreateDibBuffer(this.dib, this.tags.TileWidth, this.tags.BitsPerSample[0], this.tags.SamplesPerPixel, planar);
        }

        public override int ProcessRow(BinaryStream stream, int row, int plane)
        {
            int length = rowBuffer.Length;
            bool planarLayout = tags.PlanarConfig == PlanarConfigMode.Forward;
            int current = row;
            // Stops after rowsPerStrip rows or at the image's last row; e.g. row 10, eight rows
            // per strip and height 14 decode rows 10 to 13.
            for (int line = 0; line < rowsPerStrip && current < dib.Height; line++, current++)
            {
                decoder.DecodeInts(stream, rowBuffer, 0, length);
                if (planarLayout)
                {
                    // One plane's row: its samples go to that channel of each pixel.
                    ImGearArrayRef raster = dib.GetRaster(current);
                    // Also bounded by the image width, so buffer entries past it are not written.
                    for (int x = 0; x < length && x < dib.Width; x++)
                    {
                        ((int[])raster.Content)[raster.Offset + x * tags.SamplesPerPixel + plane] = rowBuffer[x];
                    }
                }
                else
                {
                    TiffFormat.UnpredictInts(tags, dib, rowBuffer, 0, length, current, stream.ByteOrder());
                }
            }
            // The row after the last one decoded, 14 in the example above.
            return current;
        }
    }
}
