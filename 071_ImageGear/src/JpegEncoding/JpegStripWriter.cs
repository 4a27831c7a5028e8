/*
 * Decodes JPEG strips into an aligned DIB using a decoder state built from TIFF tags rather than
 * from markers inside the strip. The constructor builds the frame, quantization, Huffman, restart
 * and scan settings once, and each ProcessRow call decodes one strip. The first strip decodes
 * straight into the DIB. Later strips decode into a strip-sized buffer whose bytes are then copied
 * into place, and the constructor creates that buffer only when there is more than one strip
 * offset.
 */
using System;
using ImageGear.Core;
using ImageGear.Formats;
using App.Core;
using Palettes;
using Annotations.Model;
using PngCodec;
using TagWriter = PngCodec.TiffFormat.TagWriter;
using JpegDecoderState = App.Core.JpegScanDecoder.JpegDecoderState;
using JpegFrameHeader = App.Core.JpegScanDecoder.JpegFrameHeader;
using JpegHuffmanTables = App.Core.JpegScanDecoder.JpegHuffmanTables;
using JpegQuantTables = App.Core.JpegScanDecoder.JpegQuantTables;
using JpegScanHeader = App.Core.JpegScanDecoder.JpegScanHeader;
using JpegRestartInterval = App.Core.JpegScanDecoder.JpegRestartInterval;

namespace JpegEncoding
{
    internal class JpegStripWriter : TifJpegReaderBase
    {
        private AlignedDib dib;
        private TagWriter tags;
        private AlignedDib stripBuffer;
        private JpegDecoderState decoderState;

        public JpegStripWriter(ImGearDIB dib, TagWriter tags, BinaryStream stream)
        {
            this.dib = (AlignedDib)dib;
            this.tags = tags;
            // Building the state seeks the stream to each table offset, so afterwards the stream
            // sits past the last table read and must be repositioned before decoding.
            decoderState = CreateFrameInfo(stream, tags);
            if (this.tags.StripOffsets.Length > 1)
            {
                stripBuffer = new AlignedDib(tags.ImageWidth, tags.RowsPerStrip, dib.ColorSpace, dib.ChannelDepths, true);
            }
        }

        public override int ProcessRow(BinaryStream stream, int row, int plane)
        {
            // The row count for this strip is capped by the image bottom: 8 rows per strip, height
            // 20 and row 16 give 4 rows. A count of 0 returns the row unchanged without touching
            // the stream.
            int rows = Math.Min(tags.RowsPerStrip, dib.Height - row);
            if (rows == 0)
            {
                return row;
            }

            if (row > 0)
            {
                JpegScanDecoder.DecodeScan(stripBuffer, stream, decoderState);
                byte[] source = (byte[])stripBuffer.GetRaster(0).Content;
                ImGearArrayRef target = dib.GetRaster(row);
                byte[] targetData = (byte[])target.Content;
                // Copies stride × rows bytes from the top of the strip buffer into the DIB at the
                // target row, so both must share the same stride.
                int count = dib.GetStride() * rows;
                Array.Copy(source, 0, targetData, target.Offset, count);
            }
            else
            {
                // The first strip may begin with a fixed 8-byte sequence. When the bytes read
                // match it they are skipped; otherwise the stream steps back so they are decoded
                // as scan data.
                byte[] signature = new byte[] { 228, 157, 7, 0, 228, 157, 7, 0 };
                byte[] header = stream.ReadBytes(signature.Length);
                bool matches = true;
                for (int i = 0; i < signature.Length; i++)
                {
                    matches &= signature[i] == header[i];
                }
                if (!matches)
                {
                    stream.Seek(-signature.Length, Compression.Current);
                }
                JpegScanDecoder.DecodeScan(dib, stream, decoderState);
            }
            return row + rows;
        }

        public JpegDecoderState CreateFrameInfo(BinaryStream stream, TagWriter tagWriter)
        {
            JpegDecoderState state = new JpegDecoderState();
            // One frame component per sample, with ids counting from 1 and quantization table i
            // for component i.
            JpegFrameHeader.Component[] components = new JpegFrameHeader.Component[tags.SamplesPerPixel];
            int horizontalSampling = 1;
            int verticalSampling = 1;

            // The subsampling tag sets the sampling factors of the first component only; the other
            // components stay 1 by 1. A missing or short tag leaves all components at 1 by 1.
            ImGearMetadataLeaf leaf = tags.FindTag(ImGearTIFTagIDs.YCBCR_SUBSAMPLING);
            if (leaf != null)
            {
                int[] sampling = TiffFormat.ToIntArray(leaf.Data, null);
                if (sampling != null && sampling.Length >= 2)
                {
                    horizontalSampling = sampling[0];
                    verticalSampling = sampling[1];
                }
            }

            for (int i = 0; i < tags.SamplesPerPixel; i++)
            {
                components[i].Id = (byte)(i + 1);
                if (i == 0)
                {
                    components[i].Sampling = JpegFrameHeader.Component.PackSampling(horizontalSampling, verticalSampling);
                }
                else
                {
                    components[i].Sampling = JpegFrameHeader.Component.PackSampling(1, 1);
                }
                components[i].QuantTableIndex = (byte)i;
            }
            // Builds a baseline start-of-frame with the first sample's bit depth; the image height
            // and width are cast to 16 bits.
            state.Frame = new JpegFrameHeader(KeyCode.StartOfFrame0, 0, (byte)tags.BitsPerSample[0], (ushort)tags.ImageHeight, (ushort)tags.ImageWidth, components);

            leaf = tags.FindTag(ImGearTIFTagIDs.JPEG_Q_TABLES);
            if (leaf != null)
            {
                int[] offsets = TiffFormat.ToIntArray(leaf.Data, null);
                if (offsets != null)
                {
                    // Each quantization table is 64 bytes, read one at a time from its tag offset,
                    // in tag order.
                    int[][] tables = new int[offsets.Length][];
                    for (int i = 0; i < offsets.Length; i++)
                    {
                        tables[i] = new int[64];
                        stream.Seek(offsets[i], Compression.Begin);
                        for (int j = 0; j < 64; j++)
                        {
                            tables[i][j] = stream.ReadByte();
                        }
                    }
                    state.QuantTables = new JpegQuantTables(tables);
                }
            }

            JpegHuffmanTables.Table[] dcTables = null;
            JpegHuffmanTables.Table[] acTables = null;

            leaf = tags.FindTag(ImGearTIFTagIDs.JPEG_DC_TABLES);
            if (leaf != null)
            {
                int[] dcOffsets = TiffFormat.ToIntArray(leaf.Data, null);
                if (dcOffsets != null)
                {
                    dcTables = ReadHuffmanTables(stream, dcOffsets, 0);
                }
            }

            leaf = tags.FindTag(ImGearTIFTagIDs.JPEG_AC_TABLES);
            if (leaf != null)
            {
                int[] acOffsets = TiffFormat.ToIntArray(leaf.Data, null);
                if (acOffsets != null)
                {
                    acTables = ReadHuffmanTables(stream, acOffsets, 1);
                }
            }
            // A Huffman array stays null when its tag is missing and is passed on as null.
            state.HuffmanTables = new JpegHuffmanTables(dcTables, acTables);

            leaf = tags.FindTag(ImGearTIFTagIDs.JPEG_RESTART_INTERVAL);
            if (leaf != null)
            {
                int interval = TiffFormat.ReadInt(leaf.Data);
                state.RestartInterval = new JpegRestartInterval(KeyCode.DefineRestartInterval, 0, (ushort)interval);
            }

            int componentCount = tags.SamplesPerPixel;
            JpegScanHeader.Component[] scanComponents = new JpegScanHeader.Component[componentCount];
            for (int i = 0; i < componentCount; i++)
            {
                scanComponents[i] = new JpegScanHeader.Component();
                scanComponents[i].Selector = (byte)(i + 1);
                // Scan component i uses DC and AC Huffman tables i, matching the order of the tag
                // offsets.
                scanComponents[i].TableSelectors = JpegScanHeader.Component.PackTableSelectors(i, i);
            }
            // The arguments 0, 63 and 0 describe a single scan over all 64 coefficients with no
            // successive approximation.
            state.Scan = new JpegScanHeader(scanComponents, 0, 63, 0);
            return state;
        }

        private JpegHuffmanTables.Table[] ReadHuffmanTables(BinaryStream stream, int[] offsets, byte tableClass)
        {
            // Table i is read from offset i with the given class (0 for DC, 1 for AC) and gets
            // index i.
            JpegHuffmanTables.Table[] tables = new JpegHuffmanTables.Table[offsets.Length];
            for (int i = 0; i < offsets.Length; i++)
            {
                stream.Seek(offsets[i], Compression.Begin);
                tables[i] = JpegHuffmanTables.ReadTable(stream, tableClass, i);
            }
            return tables;
        }
    }
}
