/*
 * Chooses the row reader for a DIB from its layout and sample depth, and passes the shared
 * scanline decoder to it.
 */
using ImageGear.Core;
using App.ByteConversion;
using Palettes;
using Annotations.Model;
using TagWriter = PngCodec.TiffFormat.TagWriter;
using ITiffDecoder = PngCodec.TiffFormat.ITiffDecoder;
using RowProcessor = PngCodec.TiffFormat.RowProcessor;
using DecoderKind = PngCodec.TiffFormat.DecoderKind;

namespace JpegEncoding
{
    internal class JpegRowReaderFactory : ITiffDecoder
    {
        public override RowProcessor Read(ImGearDIB dib, TagWriter tags, BinaryStream stream, ScanlineDecoder decoder)
        {
            RowProcessor reader = null;
            if (dib is AlignedDib)
            {
                // The 12-bit first-channel test runs before the bits-per-channel tests, so it wins
                // over them. An aligned DIB that fails all three tests falls through to the short
                // reader.
                if (dib.ChannelDepths[0] == 12)
                {
                    reader = new JpegTwelveBitRowReader(dib, tags, decoder);
                }
                else if (dib.BitsPerChannel == 8)
                {
                    reader = new JpegEightBitRowReader(dib, tags, decoder);
                }
                else if (dib.BitsPerChannel == 32)
                {
                    reader = new JpegIntRowReader(dib, tags, decoder);
                }
                else
                {
                    reader = new JpegShortRowReader(dib, tags, decoder);
                }
            }
            else
            {
                // Every DIB that is not an AlignedDib is read through the buffered reader.
                reader = new JpegBufferedRowReader(dib, tags, decoder);
            }
            return reader;
        }

        public override DecoderKind Output
        {
            get { return DecoderKind.Unknown; }
        }
    }
}
