/*
 * Encodes strips whose samples arrive as integer pixel values. Each line is mapped from the DIB,
 * packed into a byte row, post-processed and handed to the scanline encoder.
 */
using ImageGear.Core;
using App.ByteConversion;
using Palettes;
using PngCodec;
using TagWriter = PngCodec.TiffFormat.TagWriter;
using WriteContext = PngCodec.TiffFormat.WriteContext;

namespace JpegEncoding
{
    internal class JpegRawStripWriter : WriteContext
    {
        private ImGearDIB dib;
        private TagWriter tags;
        private int rowBytes;
        private byte[] rowBuffer;
        private int rowsPerStrip;
        private ScanlineEncoder encoder;

        public JpegRawStripWriter(ImGearDIB dib, TagWriter tags, ScanlineEncoder encoder)
        {
            this.dib = dib;
            this.tags = tags;
            this.encoder = encoder;
            rowsPerStrip = tags.RowsPerStrip;
            // Row size is the bit count of one line rounded up to whole bytes, using the tile
            // width when tiled. For example, 10 pixels of 3 one-bit samples are 30 bits, which
            // gives 4 bytes.
            if (!tags.IsTiled)
            {
                rowBytes = MathUtil.CeilingDivide(dib.Width * tags.SamplesPerPixel * tags.BitsPerSample[0], 8);
            }
            else
            {
                rowBytes = MathUtil.CeilingDivide(tags.TileWidth * tags.SamplesPerPixel * tags.BitsPerSample[0], 8);
            }
            rowBuffer = new byte[rowBytes];
        }

        public override int Encode(BinaryStream stream, int row, int x, int width, int plane)
        {
            int length = rowBuffer.Length;
            int current = row;
            // Runs the full strip size on every call. Lines past the image bottom re-encode the
            // last packed row, and the returned row can pass the image height.
            for (int line = 0; line < rowsPerStrip; line++, current++)
            {
                if (current < dib.Height)
                {
                    PixelRowUtil.PackToBytes((int[])tags.SourceData.Mapper(dib, current, x, width, tags.SourceData).Content, rowBuffer, 0, length);
                    TiffFormat.PostProcessBytes(tags, dib, rowBuffer, current, stream.ByteOrder());
                }
                encoder.Encode(stream, rowBuffer, 0, length);
            }
            return current;
        }

        public override void Flush()
        {
        }
    }
}
