/*
 * Encodes one strip of byte-sized samples. For each line it fills a reusable buffer from the DIB,
 * one channel plane at a time when the layout is planar and interleaved otherwise. It then hands
 * the buffer to the scanline encoder, if one was supplied.
 */
using ImageGear.Core;
using App.ByteConversion;
using Palettes;
using PngCodec;
using TagWriter = PngCodec.TiffFormat.TagWriter;
using WriteContext = PngCodec.TiffFormat.WriteContext;
using PlanarConfigMode = PngCodec.TiffFormat.PlanarConfigMode;

namespace JpegEncoding
{
    internal class JpegByteStripWriter : WriteContext
    {
        private ImGearDIB dib;
        private TagWriter tags;
        private byte[] rowBuffer;
        private ScanlineEncoder encoder;
        private int rowsPerStrip;
        private bool planar;

        public JpegByteStripWriter(ImGearDIB dib, TagWriter tags, ScanlineEncoder encoder)
        {
            this.dib = dib;
            this.tags = tags;
            this.encoder = encoder;
            rowsPerStrip = tags.RowsPerStrip;
            planar = this.tags.PlanarConfig == PlanarConfigMode.Forward;
            rowBuffer = (byte[])TiffFormat.CreateSampleBuffer(this.tags.SourceData, this.dib, this.tags.TileWidth, this.tags.BitsPerSample[0], this.tags.SamplesPerPixel, planar);
        }

        public override int Encode(BinaryStream stream, int row, int x, int width, int plane)
        {
            int length = rowBuffer.Length;
            int current = row;
            // The loop always runs the full strip size, so lines past the image bottom are encoded
            // from whatever the buffer still holds from the last real row. The returned row can
            // therefore exceed the height: row 96 with 16 rows per strip returns 112 for a 100-row
            // image.
            for (int line = 0; line < rowsPerStrip; line++, current++)
            {
                if (current < dib.Height)
                {
                    if (planar)
                    {
                        TiffFormat.CopyChannelSamples(tags, dib, rowBuffer, current, stream.ByteOrder(), x, width, plane);
                    }
                    else
                    {
                        TiffFormat.ReadRasterSamples(tags, dib, rowBuffer, current, stream.ByteOrder(), x, width);
                    }
                }
                if (encoder != null)
                {
                    encoder.Encode(stream, rowBuffer, 0, length);
                }
            }
            return current;
        }

        public override void Flush()
        {
        }
    }
}
