/*
 * Decodes a strip of 12-bit scanlines into an aligned DIB. Each line is decoded into a reusable
 * byte buffer and then passed to the byte unpredict step.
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
    internal class JpegTwelveBitRowReader : RowProcessor
    {
        private ImGearDIB dib;
        private TagWriter tags;
        private byte[] rowBuffer;
        private ScanlineDecoder decoder;
        private int rowsPerStrip;
        private bool planar;

        public JpegTwelveBitRowReader(ImGearDIB dib, TagWriter tags, ScanlineDecoder decoder)
        {
            this.dib = dib;
            this.tags = tags;
            this.decoder = decoder;
            rowsPerStrip = tags.RowsPerStrip;
            // The planar flag affects only the buffer size. ProcessRow always takes the
            // interleaved path, and its plane argument has no effect.
            planar = this.tags.PlanarConfig == PlanarConfigMode.Forward;
            rowBuffer = (byte[])TiffFormat.CreateDibBuffer(this.dib, this.tags.TileWidth, this.tags.BitsPerSample[0], this.tags.SamplesPerPixel, planar);
        }

        public override int ProcessRow(BinaryStream stream, int row, int plane)
        {
            int length = rowBuffer.Length;
            int current = row;
            // Stops at the strip size or the image bottom and returns the first row not yet
            // filled.
            for (int line = 0; line < rowsPerStrip && current < dib.Height; line++, current++)
            {
                decoder.Decode(stream, rowBuffer, 0, length);
                TiffFormat.UnpredictBytes(tags, dib, rowBuffer, 0, length, current, stream.ByteOrder());
            }
            return current;
        }
    }
}
