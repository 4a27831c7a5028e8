/*
 * Picks a row reader that builds its own LZW decoder from the stream: the wide reader for aligned
 * DIBs and the packed reader otherwise. Neither reader receives the scanline decoder passed in.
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
    internal class JpegScanFactory : ITiffDecoder
    {
        public override RowProcessor Read(ImGearDIB dib, TagWriter tags, BinaryStream stream, ScanlineDecoder decoder)
        {
            if (dib is AlignedDib)
            {
                return new JpegWideRowReader(dib, tags, stream);
            }
            return new JpegPackedRowReader(dib, tags, stream);
        }

        public override DecoderKind Output
        {
            get { return DecoderKind.Streamed; }
        }
    }
}
