/*
 * Chooses the strip writer from the conversion context's channel depths and passes the shared
 * scanline encoder to it.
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
    internal class JpegStripWriterFactory : ITiffExtension
    {
        public override WriteContext Write(ImGearDIB dib, TagWriter tags, BinaryStream stream, ConversionContext context, ScanlineEncoder encoder, ImGearSaveOptions saveOptions)
        {
            WriteContext writer = null;
            // Packing kind 0 goes to the raw writer, which packs integer pixel values. Every other
            // kind is split by the depth of the first channel.
            if (PixelRowUtil.GetPackingKind(context.Depths) == 0)
            {
                writer = new JpegRawStripWriter(dib, tags, encoder);
            }
            else
            {
                switch (context.Depths[0])
                {
                    // Depths 2, 4 and 8 share the byte writer, while 12 and 16 each have their own
                    // writer; any other depth raises not implemented.
                    case 2:
                    case 4:
                    case 8:
                        writer = new JpegByteStripWriter(dib, tags, encoder);
                        break;
                    case 12:
                        writer = new JpegTwelveBitStripWriter(dib, tags, encoder);
                        break;
                    case 16:
                        writer = new JpegShortStripWriter(dib, tags, encoder);
                        break;
                    default:
                        ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET);
                        break;
                }
            }
            return writer;
        }

        public override DecoderKind Output
        {
            get { return DecoderKind.Unknown; }
        }
    }
}
