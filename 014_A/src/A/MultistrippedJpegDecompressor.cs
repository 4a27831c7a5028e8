using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.TIF;

namespace A
{
    /// <summary>
    /// Decodes multistripped jpeg (3rd edition TIFF).
    /// </summary>
    internal class MultistrippedJpegDecompressor : DEC
    {
        private OBB m_output_image;
        private VCC.KCC m_ddesc;
        private OBB m_jpeg_image;
        private PBC.HBC m_jpeg_decoder;

        /// <summary>
        /// Initializes the decoder.
        /// </summary>
        /// <param name="output">Image buffer.</param>
        /// <param name="ddesc">Decompression descriptor.</param>
        /// <param name="ms">Stream.</param>
        public MultistrippedJpegDecompressor(ImGearDIB output, VCC.KCC ddesc, YDB ms)
        {
            m_output_image = (OBB)output;
            m_ddesc = ddesc;

            // Find the tables.
            m_jpeg_decoder = FindTables(ms, ddesc);

            // Check to make sure its legal - has a frame and a scan specified.
            if (m_jpeg_decoder.A == null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_DATA, "JPEG: Missing Quantization Table.");
            }

            // Dereferences A, so it must stay after the null check above; SOF2 (progressive)
            // frames are rejected here.
            if (m_jpeg_decoder.A.A == JpegMarker.SOF2)
            {
                ImGearException.ThrowError(ImGearErrorCodes.UNSUPPORTED_FT_COMPRESSION, "JPEG (DQT) is not supported.");
            }

            if (m_jpeg_decoder.E == null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_DATA, "JPEG: Missing Huffman Table.");
            }

            // Without the tag, CJ keeps the value the descriptor already held.
            ImGearMetadataLeaf rows_in_strip = m_ddesc.SO(ImGearTIFTagIDs.RowsPerStrip);
            if (rows_in_strip != null)
            {
                m_ddesc.CJ = VCC.WEB(rows_in_strip.Data);
                // Zero and negative values are clamped too, e.g. 0 or 5000 rows on a 1000-row
                // image both become 1000.
                if (m_ddesc.CJ <= 0 || m_ddesc.CJ > output.Height)
                {
                    // A strip never holds more rows than the image itself.
                    m_ddesc.CJ = output.Height;
                }
            }

            // Prepare the image for one strip from the output image.
            m_jpeg_image = new OBB(ddesc.E, ddesc.CJ, output.ColorSpace, output.ChannelDepths, true);
        }

        public override int X(YDB ms, int current_row, int rows_to_read)
        {
            // The last strip may be shorter, e.g. CJ 16 and height 100 gives 4 rows at row 96;
            // zero means the image is done.
            int rows_in_raster = System.Math.Min(m_ddesc.CJ, m_output_image.Height - current_row);
            if (rows_in_raster == 0)
            {
                return current_row;
            }

            // Only the first strip checks the 8-byte prefix and seeks; later strips decode from
            // the current stream position.
            if (current_row == 0)
            {
                // Overcome buggy library writers.
                byte[] soi_marker = new byte[] { 0xE4, 0x9D, 0x07, 0x00, 0xE4, 0x9D, 0x07, 0x00 };
                byte[] buf = ms.LC(soi_marker.Length);
                // step back if the markers are not found.
                bool flag = true;
                for (int i = 0; i < soi_marker.Length; ++i)
                {
                    flag &= (soi_marker[i] == buf[i]);
                }

                if (!flag)
                {
                    ms.OB(-soi_marker.Length, UDB.Current);
                }

                // Absolute seek from the stream start to E.CB of the decoder built by FindTables.
                ms.OB(m_jpeg_decoder.E.CB, UDB.Begin);
            }

            // Now we have the correct marker for JPEG and also we have created JPEG image. Lets decode and put in our output image.
            PBC.BB(m_jpeg_image, ms, m_jpeg_decoder);

            // copy - what was decoded.
            ImGearArrayRef raster_src = m_jpeg_image.GetRaster(0);
            byte[] dest = (byte[])raster_src.Content;

            ImGearArrayRef raster_to = m_output_image.GetRaster(current_row);
            byte[] raster_dest = (byte[])raster_to.Content;
            // One block copy for all rows of the strip, so output rows must lie contiguously after
            // current_row's offset.
            int width = m_output_image.X() * rows_in_raster;

            System.Array.Copy(dest, 0, raster_dest, raster_to.Offset, width);

            return current_row + rows_in_raster;
        }

        public PBC.HBC FindTables(YDB ms, VCC.KCC ddesc)
        {
            // best effort to seek.
            long pos = ms.OB(ddesc.EJ, UDB.Begin);

            PBC decode_tables = new PBC();
            // XG[0] is only used as the restart point if the marker scan finds no E.
            return ReadTables(ms, ddesc.XG[0]);
        }

        private PBC.HBC ReadTables(YDB ms, int tables_start)
        {
            // Jpeg data is read as big endian.
            ms.BC = DBB.BigEndian;

            PBC.HBC curpos = new PBC.HBC();
            curpos.M = new ImGearMetadataTree(ImGearMetadataFormats.RAW, (int)ImGearMetadataFormats.RAW);

            curpos.Z(ms);

            // check for the tables.
            PBC.EAC type;
            // Reads markers until SOS; EOI ends the search early.
            do
            {
                type = curpos.CB(ms);
                if (type.A == JpegMarker.EOI) break;

            } while (type.A != JpegMarker.SOS);

            if (curpos.E == null)
            {
                // possibly corrupted image - mismatching of strip_byte_count.
                // Try again from the start of the tables.
                long pos = ms.OB(tables_start, UDB.Begin);
                // The retry reads only one marker; if E is still null, the constructor raises the
                // missing Huffman table error.
                type = curpos.CB(ms);
            }

            return curpos;
        }
    }
}
