/*
 * Answers every TIFF write request with a new JpegStripBufferWriter, built only from the DIB, tags
 * and conversion context, and reports streamed output.
 */
using ImageGear.Core;
using ImageGear.Formats;
using App.Core;
using App.ByteConversion;
using Palettes;
using TagWriter = PngCodec.TiffFormat.TagWriter;
using ITiffExtension = PngCodec.TiffFormat.ITiffExtension;
using WriteContext = PngCodec.TiffFormat.WriteContext;
using DecoderKind = PngCodec.TiffFormat.DecoderKind;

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
