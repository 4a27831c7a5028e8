/*
 * Encodes each strip or tile as a self-contained JPEG stream. Encode copies the source rows into
 * an aligned tile buffer, and WriteTile wraps that buffer in a raster page with its own conversion
 * context. WriteJpeg then emits the markers, headers and scan. The encoder state that WriteJpeg
 * creates is afterwards handed to the tag writer, together with the byte range just written, so
 * WriteTile must run before WriteJpegTables. The stream's byte order is switched while the JPEG
 * data is written and restored afterwards.
 */
using System;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.TIF;
using App.Core;
using App.ByteConversion;
using Palettes;
using Annotations.Model;
using AnnotationModels;
using Resources;
using TagWriter = PngCodec.TiffFormat.TagWriter;
using WriteContext = PngCodec.TiffFormat.WriteContext;
using JpegOptions = PngCodec.JpegFormat.JpegOptions;
using JpegDecoderState = App.Core.JpegScanDecoder.JpegDecoderState;
using JpegEncoderSettings = App.Core.JpegScanDecoder.JpegEncoderSettings;

namespace JpegEncoding
{
    internal class JpegPageEncoder : WriteContext
    {
        private ImGearDIB dib;
        private TagWriter tags;
        private AlignedDib tileBuffer;
        private JpegEncoderSettings settings;
        private int rowsPerStrip;
        private int width;
        private JpegDecoderState state;

        public JpegPageEncoder(ImGearDIB dib, TagWriter tags, ConversionContext context, ImGearSaveOptions saveOptions)
        {
            this.dib = dib;
            this.tags = tags;
            // Tiled output uses the tile width; otherwise the full image width sets the width of
            // the tile buffer.
            width = tags.IsTiled ? tags.TileWidth : tags.ImageWidth;

            // The registered JPG filter is the default. A JPG filter in the save options replaces
            // it only when that filter is a FormatBase.
            FormatBase format = (FormatBase)ImGearFileFormats.Filters.Get(ImGearFormats.JPG);
            if (saveOptions != null && saveOptions.Filters != null)
            {
                FormatBase customFormat = saveOptions.Filters.Get(ImGearFormats.JPG) as FormatBase;
                if (customFormat != null)
                {
                    format = customFormat;
                }
            }

            JpegOptions options = (JpegOptions)format.CreateLoadState();
            settings = new JpegEncoderSettings(options);
            // JFIF and Adobe markers are turned off for each embedded JPEG stream.
            settings.WriteJfifMarker = false;
            settings.WriteAdobeMarker = false;
            rowsPerStrip = tags.RowsPerStrip;
            tileBuffer = new AlignedDib(width, tags.RowsPerStrip, context.Space, context.Depths, true);
        }

        private void WriteJpeg(ImGearRasterPage page, BinaryStream stream, ConversionContext context)
        {
            if (context == null)
            {
                // A null context raises the cannot-save error before any bytes are written.
                ImGearException.ThrowError(ImGearErrorCodes.CANT_SAVE_FORMAT, ResourceStrings.GetSaveErrorTitle(), 46, 0);
            }

            DrawMode savedOrder = stream.ByteOrder();
            stream.ByteOrder(DrawMode.DrawAlt);
            state = new JpegDecoderState();
            state.Initialize(page, context, settings);
            stream.WriteUInt16(0xFFD8);
            JpegScanDecoder.WriteHeaders(state, stream, null);
            // For JPEG compression, the first strip offset is set to the position just after the
            // headers, which is where the scan data begins.
            if (tags.Compression3 == ImGearTIFFCompression.JPEG)
            {
                tags.StripOffsets[0] = (int)stream.Position();
            }
            JpegScanDecoder.WriteScan(state, stream, tileBuffer);
            stream.WriteUInt16(0xFFD9);
            stream.ByteOrder(savedOrder);
        }

        private void WriteTile(BinaryStream stream)
        {
            ImGearRasterPage page = new ImGearRasterPage();
            page.SetDIB(tileBuffer);
            using (ConversionContext context = JpegScanDecoder.CreateContext(page, settings, true, null))
            {
                WriteJpeg(page, stream, context);
            }
        }

        public override void Flush()
        {
        }

        public override int Encode(BinaryStream stream, int row, int x, int width, int plane)
        {
            int current = row;
            DrawMode savedOrder = stream.ByteOrder();
            long start = stream.Position();

            // Rows below the image bottom are skipped, so those tile buffer lines keep the
            // contents of the previous strip.
            for (int line = 0; line < rowsPerStrip; line++, current++)
            {
                if (current < dib.Height)
                {
                    ImGearArrayRef target = tileBuffer.GetRaster(line);
                    ImGearArrayRef source = tags.SourceData.Layout(dib, row + line, tags.SourceData);
                    // Copies width pixels of interleaved samples starting at column x. The offset
                    // is counted in samples, so x = 4 with 3 samples per pixel starts 12 elements
                    // in.
                    int offset = source.Offset + x * tags.SamplesPerPixel;
                    Array.Copy(source.Content, offset, target.Content, target.Offset, width * tags.SamplesPerPixel);
                }
            }

            WriteTile(stream);
            if (tags.Compression3 == ImGearTIFFCompression.JPEG)
            {
                tags.WriteJpegTables(state, start, stream.Position() - start);
            }
            stream.ByteOrder(savedOrder);
            return current;
        }
    }
}
