using ImageGear.Core;
using ImageGear.Formats;
using App.Core;
using App.ByteConversion;
using Palettes;
using TagWriter = PngCodec.CodecFormat.TagWriter;
using ITiffExtension = PngCodec.CodecFormat.ITiffExtension;
using WriteContext = PngCodec.CodecFormat.WriteContext;
using DecoderKind = PngCodec.CodecFormat.DecoderKind;

namespace JpegEncoding
{
    internal class JpegPageWriterFactory : ITiffExtension
    {
        public override WriteContext Write(ImGearDIB dib, TagWriter tags, BinaryStream stream, ConversionContext context, ScanlineEncoder encoder, ImGearSaveOptions saveOptions)
        {
            return new JpegStripBufferWriter(dib, tags, context);
        }

        public override DecoderKind Output
        {
            get { return DecoderKind.Streamed; }
        }
    }
}
