/*
 * Encodes image rows as JPEG, one strip per call. AB copies up to CJ rows, starting at a given row
 * and column, from the source image into a reusable strip image. It then hands that strip to the
 * JFIF encoder through a temporary raster page and writes SOI, the headers, the coded data and EOI
 * to the stream. When the descriptor's compression is JPEG, the stream position after the headers
 * and the strip's offset and length are passed back to the descriptor.
 */
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.TIF;

namespace A
{
    // Encodes the strips of an image as plain jpeg.
    internal class PlainJpegFunnelCompressor : VCC.TCC
    {
        // Source image.
        private ImGearDIB m_ddd;

        // Compression descriptor.
        private VCC.KCC m_ddesc;

        // Strip image.
        private OBB m_out_anyd_image;

        // YC buffer
        private PBC.BAC m_yc_buffer;

        // Max rows per strip.
        private int m_rows_per_strip;

        // strip - width
        private int m_bytes_required_for_strip;

        // jpeg coder.
        private PBC.HBC m_decoder;

        public PlainJpegFunnelCompressor(ImGearDIB ddib, VCC.KCC ddesc, XY xybits, ImGearSaveOptions options)
        {
            m_ddd = ddib;
            m_ddesc = ddesc;
            // HJ chooses whether the strip width comes from JJ or from E.
            m_bytes_required_for_strip = m_ddesc.HJ ? m_ddesc.JJ : m_ddesc.E;

            // Encoder options come from the registered JFIF filter, or from
            // ImGearCommonFormats.B() when none is registered. A JFIF filter in the save options
            // overrides either.
            IImGearFormat registry = ImGearFileFormats.Filters.Get(ImGearFormats.JFIF) ?? ImGearCommonFormats.B();
            HY plugin_options = (HY)registry;
            if ((options != null) && (options.Filters != null))
            {
                // use user specified filter instead.
                HY jpeg_filter = options.Filters.Get(ImGearFormats.JFIF) as HY;
                if (jpeg_filter != null)
                {
                    plugin_options = jpeg_filter;
                }
            }

            ZZB.XZB jpeg_plugin_options = (ZZB.XZB)plugin_options.PP();
            m_yc_buffer = new PBC.BAC(jpeg_plugin_options);
            m_yc_buffer.E = false;
            m_yc_buffer.F = false;

            m_rows_per_strip = m_ddesc.CJ;

            // The strip image holds CJ rows, using the color space and channel depths from xybits.
            m_out_anyd_image = new OBB(m_bytes_required_for_strip, m_ddesc.CJ, xybits.A, xybits.C, true);
        }

        private void decompress(ImGearRasterPage image, YDB src, XY yc_image_description)
        {
            // A null description is turned into a decompression-failure error before any bytes are
            // written.
            if (yc_image_description == null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.FORMAT_DECOMPRESSION_FAILED, "JPEG: Decompression failed.", 46, 0);
            }

            DBB endian_state = src.BC;

            // Backup state - since Jpeg coder will change it.
            src.BC = DBB.BigEndian;
            m_decoder = new PBC.HBC();
            m_decoder.GB(image, yc_image_description, m_yc_buffer);

            src.IB((ushort)JpegMarker.SOI);

            // LD writes the headers first. The position reached afterwards is stored in XG[0], and
            // only then does OD write the coded strip.
            PBC.LD(m_decoder, src, null);

            if (m_ddesc.RG == ImGearTIFFCompression.JPEG)
            {
                m_ddesc.XG[0] = (int)src.GB;
            }

            PBC.OD(m_decoder, src, m_out_anyd_image);
            src.IB((ushort)JpegMarker.EOI);
            src.BC = endian_state; // Restore State.
        }

        // Finish up.
        private void dump_buffer(YDB src)
        {
            // Create image.
            ImGearRasterPage image = new ImGearRasterPage();

            // attach it.
            ((ImGearPage)image).VC = (ImGearDIB)m_out_anyd_image;

            // The description is disposed in the finally block even when encoding throws.
            XY yc_image_description = PBC.KD(image, m_yc_buffer, true, null);
            try
            {
                // run the compressor - on that image.
                decompress(image, src, yc_image_description);
            }
            finally
            {
                if (yc_image_description != null)
                {
                    ((System.IDisposable)yc_image_description).Dispose();
                }
            }
        }

        public override void BB()
        {
        }

        public override int AB(YDB src, int startRow, int startCol, int cols, int actualRows)
        {
            // startrow - rows actually to be read - irrespective of dest DIB.
            int rows = startRow;

            // copy from destdib -- only a part - n lines at a time.
            ImGearArrayRef arr = m_out_anyd_image.GetRaster(0);

            DBB endian_state = src.BC;
            // Saved so the written byte count (src.GB - startpos) can be reported to the
            // descriptor after encoding.
            long startpos = src.GB;
            int x;

            // just copy a part of DIB - may be smaller.
            for (int i = 0; i < m_rows_per_strip; ++i)
            {
                // Rows past the source height are skipped but still counted. The strip image keeps
                // its earlier content for those rows, and the return value is always startRow +
                // m_rows_per_strip. For example, startRow 96, 16 rows per strip and height 100
                // copies rows 96 to 99 and returns 112.
                if (rows < m_ddd.Height)
                {
                    arr = m_out_anyd_image.GetRaster(i);
                    ImGearArrayRef source = m_ddesc.RJ.K(m_ddd, startRow + i, m_ddesc.RJ);

                    // Column and length are scaled by AJ. Copying cols = 10 from startCol = 4 with
                    // AJ = 3 starts 12 elements in and moves 30.
                    x = source.Offset + startCol * m_ddesc.AJ;

                    System.Array.Copy(source.Content, x, arr.Content, arr.Offset, cols * m_ddesc.AJ);
                }
                rows++;
            }

            dump_buffer(src);

            if (m_ddesc.RG == ImGearTIFFCompression.JPEG)
            {
                m_ddesc.AQ(m_decoder, startpos, src.GB - startpos);
            }

            // The byte order is restored here as well, after the whole strip has been written.
            src.BC = endian_state;                       // Restore state.

            return rows;
        }
    }
}
