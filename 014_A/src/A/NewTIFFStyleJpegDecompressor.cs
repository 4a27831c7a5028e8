/*
 * Decodes TIFF JPEG image data whose frame, quantization, Huffman, restart and scan information
 * are rebuilt from TIFF tags instead of being read from in-stream markers. The constructor builds
 * one PBC.HBC decoder state from the tags. X is then called once per strip with an advancing row.
 * The first call decodes straight into the output image. Later calls decode into a one-strip
 * buffer and copy that block into the output at the current row.
 */
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.TIF;

namespace A
{
    /// <summary>
    /// Decodes jpeg whose tables are stored in the TIFF tags.
    /// </summary>
    internal class NewTIFFStyleJpegDecompressor : DEC
    {
        /// <summary>
        /// Image buffer.
        /// </summary>
        private OBB m_output_image;

        /// <summary>
        /// Decompression descriptor.
        /// </summary>
        private VCC.KCC m_ddesc;

        /// <summary>
        /// Jpeg buffer.
        /// </summary>
        private OBB m_jpeg_image;

        /// <summary>
        /// Jpeg decoder to read one strip of data.
        /// </summary>
        private PBC.HBC m_jpeg_decoder;

        public NewTIFFStyleJpegDecompressor(ImGearDIB output, VCC.KCC ddesc, YDB ms)
        {
            // These fields must be set before FindTables runs, because FindTables reads m_ddesc
            // rather than its own ddesc parameter.
            m_output_image = (OBB)output;
            m_ddesc = ddesc;

            // Find the tables.
            m_jpeg_decoder = FindTables(ms, ddesc);

            // The strip buffer is built only when XG holds more than one entry. With a single
            // entry m_jpeg_image stays null, so only the first-call path of X can run.
            if (m_ddesc.XG.Length > 1)
            {
                // Prepare the JPEG image for one strip from the output image.
                m_jpeg_image = new OBB(ddesc.E, ddesc.CJ, output.ColorSpace, output.ChannelDepths, true);
            }
        }

        /// <summary>
        /// Decompress the next strip.
        /// </summary>
        public override int X(YDB ms, int current_row, int rows_to_read)
        {
            // Clamps the last strip to the rows left. With CJ = 16 and Height = 40, current_row 32
            // gives 8 rows. At current_row 40 it gives 0, and the method returns the row
            // unchanged.
            int rows_in_raster = System.Math.Min(m_ddesc.CJ, m_output_image.Height - current_row);
            if (rows_in_raster == 0)
            {
                return current_row;
            }

            // Calls after the first reuse the decoder state. Each one decodes one strip into the
            // buffer's rows, starting at raster 0.
            if (current_row > 0)
            {
                // Now we have the correct marker for JPEG and also we have created JPEG image. Lets decode and put in our output image.
                PBC.BB(m_jpeg_image, ms, m_jpeg_decoder);

                // copy - what was decoded.
                byte[] tmp = m_jpeg_image.GetRaster(0).Content as byte[];

                ImGearArrayRef raster_to = m_output_image.GetRaster(current_row);
                byte[] raster_dest = raster_to.Content as byte[];
                // The copy assumes the decoded rows lie back to back from raster 0, and the output
                // rows back to back from current_row. X() times the row count is the element count
                // moved.
                int width = m_output_image.X() * rows_in_raster;

                System.Array.Copy(tmp, 0, raster_dest, raster_to.Offset, width);
            }
            else
            // Fallback
            {
                // Overcome buggy library writers.
                byte[] soi_marker = new byte[] { 0xE4, 0x9D, 0x07, 0x00, 0xE4, 0x9D, 0x07, 0x00 };
                // Reads eight bytes and compares them to a fixed pattern. On any mismatch it seeks
                // back eight bytes, so the decoder starts at the original position.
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

                // The first call decodes into the whole output image, not into the strip buffer.
                PBC.BB(m_output_image, ms, m_jpeg_decoder);
            }

            // Both paths advance by the clamped strip height, whatever the decoder actually
            // filled.
            return current_row + rows_in_raster;
        }

        // build the jpeg tables from the TIFF tags.
        public PBC.HBC FindTables(YDB ms, VCC.KCC ddesc)
        {
            PBC.HBC tables = new PBC.HBC();
            // One frame component is built per channel, using the AJ count.
            PBC.HAC.GAC[] frame_components = new PBC.HAC.GAC[m_ddesc.AJ];
            int horizontal_sampling = 1;
            int vertical_sampling = 1;

            // subsampling of the first component.
            ImGearMetadataLeaf leaf = m_ddesc.SO(ImGearTIFTagIDs.YCbCrSubSampling);
            if (leaf != null)
            {
                int[] sampling = VCC.FMB(leaf.Data);
                // Only the first two values are used. With fewer than two, both factors stay 1.
                if (sampling != null && sampling.Length >= 2)
                {
                    horizontal_sampling = sampling[0];
                    vertical_sampling = sampling[1];
                }
            }

            for (int i = 0; i < m_ddesc.AJ; i++)
            {
                // Component ids start at 1. Only component 0 gets the tag's subsampling factors;
                // every other component is 1x1.
                frame_components[i].A = (byte)(i + 1);
                if (i == 0)
                {
                    frame_components[i].B = PBC.HAC.GAC.H(horizontal_sampling, vertical_sampling);
                }
                else
                {
                    frame_components[i].B = PBC.HAC.GAC.H(1, 1);
                }
                frame_components[i].C = (byte)i;
            }

            // Always builds a baseline SOF0 header. The precision comes from JE[0], followed by F
            // and E as the two dimensions.
            tables.A = new PBC.HAC(JpegMarker.SOF0, 0, (byte)m_ddesc.JE[0], (ushort)m_ddesc.F, (ushort)m_ddesc.E, frame_components);

            // quantization tables.
            leaf = m_ddesc.SO(ImGearTIFTagIDs.JPEGQTables);
            if (leaf != null)
            {
                int[] offsets = VCC.FMB(leaf.Data);
                if (offsets != null)
                {
                    int[][] quant_tables = new int[offsets.Length][];
                    // Each entry is an absolute stream offset. Exactly 64 values are read from it,
                    // one LB call each, leaving the stream just past the last table.
                    for (int t = 0; t < offsets.Length; t++)
                    {
                        quant_tables[t] = new int[64];
                        ms.OB(offsets[t], UDB.Begin);
                        for (int k = 0; k < 64; k++)
                        {
                            quant_tables[t][k] = ms.LB();
                        }
                    }
                    tables.B = new PBC.MAC(quant_tables);
                }
            }

            // huffman tables.
            int[] dc_offsets = null;
            int[] ac_offsets = null;
            PBC.KAC.JAC[] dc_tables = null;
            PBC.KAC.JAC[] ac_tables = null;

            leaf = m_ddesc.SO(ImGearTIFTagIDs.JPEGDCTables);
            if (leaf != null)
            {
                dc_offsets = VCC.FMB(leaf.Data);
                if (dc_offsets != null)
                {
                    // Table class 0 is passed for DC tables and 1 for AC tables. The array index
                    // becomes each table's id.
                    dc_tables = ReadHuffmanTables(ms, dc_offsets, 0);
                }
            }

            leaf = m_ddesc.SO(ImGearTIFTagIDs.JPEGACTables);
            if (leaf != null)
            {
                ac_offsets = VCC.FMB(leaf.Data);
                if (ac_offsets != null)
                {
                    ac_tables = ReadHuffmanTables(ms, ac_offsets, 1);
                }
            }

            // Either array is null when its tag is missing or unparsable.
            tables.C = new PBC.KAC(dc_tables, ac_tables);

            // restart interval.
            leaf = m_ddesc.SO(ImGearTIFTagIDs.JPEGRestartInterval);
            if (leaf != null)
            {
                int interval = VCC.WEB(leaf);
                // A restart header is created only when the tag exists. Without it, tables.D is
                // left unset.
                tables.D = new PBC.PAC(JpegMarker.DRI, 0, (ushort)interval);
            }

            // scan header.
            int component_count = m_ddesc.AJ;
            PBC.OAC.NAC[] scan_components = new PBC.OAC.NAC[component_count];
            for (int s = 0; s < component_count; s++)
            {
                scan_components[s] = new PBC.OAC.NAC();
                scan_components[s].A = (byte)(s + 1);
                // Component s selects DC and AC table number s, matching the ids given to the
                // Huffman tables above.
                scan_components[s].B = PBC.OAC.NAC.K(s, s);
            }

            // Spectral range 0 to 63 with approximation 0 gives a single full-spectrum sequential
            // scan over all components.
            tables.E = new PBC.OAC(scan_components, 0, 63, 0);
            return tables;
        }

        /// <summary>
        /// Reads the huffman tables at the given offsets.
        /// </summary>
        private PBC.KAC.JAC[] ReadHuffmanTables(YDB ms, int[] offsets, byte table_class)
        {
            PBC.KAC.JAC[] tables = new PBC.KAC.JAC[offsets.Length];
            for (int i = 0; i < offsets.Length; i++)
            {
                ms.OB(offsets[i], UDB.Begin);
                tables[i] = PBC.KAC.AD(ms, table_class, i);
            }
            return tables;
        }
    }
}
