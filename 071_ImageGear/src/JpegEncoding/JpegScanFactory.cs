using ImageGear.Core;
using App.ByteConversion;
using Palettes;
using Annotations.Model;
using TagWriter = PngCodec.CodecFormat.TagWriter;
using ITiffDecoder = PngCodec.CodecFormat.ITiffDecoder;
using RowProcessor = PngCodec.CodecFormat.RowProcessor;
using DecoderKind = PngCodec.CodecFormat.DecoderKind;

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
