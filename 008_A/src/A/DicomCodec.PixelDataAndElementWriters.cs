/*
 * Serializes DICOM data elements, Pixel Data included, and loads palette lookup tables from a
 * metadata tree. PaletteLookupTable reads a descriptor leaf and a data leaf, checks the entry
 * count against the size of the data and copies the entries into a ushort array. PFC prepares one
 * element in its constructor: it splits the tag into group and element, sets the value
 * representation, and converts the value to a byte or numeric array with its length. Z or AB then
 * emit the tag, VR, length field and value. For Pixel Data, PFC hands the value to a
 * PixelDataWriter, whose H delegate either copies chunks from a PixelDataChunkReader or encodes a
 * raster page as raw rows, RLE, JPEG or JPEG 2000 items. The writers share the VDB passed in and
 * the imageInfo object, whose photometric interpretation the colour row writers may rewrite.
 */
namespace A
{
    internal partial class DicomCodec : LY
    {
        /// <summary>
        /// Lookup table read from its descriptor and data elements.
        /// </summary>
        internal partial class PaletteLookupTable
        {
            /// <summary>
            /// The two lookups are independent. A missing or non-leaf descriptor leaves A, B and C
            /// as they were, and a missing data leaf leaves D unset. Example: descriptor {256, 0,
            /// 16} with ushort[256] data keeps A at 256 and copies all 256 entries.
            /// </summary>
            public PaletteLookupTable(ImageGear.Core.ImGearMetadataTree metadata, ImageGear.Formats.DICOM.ImGearDICOMTagsIDs descriptorTag, ImageGear.Formats.DICOM.ImGearDICOMTagsIDs dataTag, ABB byteOrder)
            {
                // descriptor: number of entries, first mapped value, bits per entry
                ImageGear.Core.ImGearMetadataNode node = metadata.Children.LookUp((int)descriptorTag);

                if (node is ImageGear.Core.ImGearMetadataLeaf)
                {
                    ImageGear.Core.ImGearMetadataLeaf leaf = (ImageGear.Core.ImGearMetadataLeaf)node;
                    if (leaf.Data is System.Array)
                    {
                        System.Array descriptor = (System.Array)leaf.Data;
                        // A descriptor with fewer than three values is ignored entirely rather
                        // than partly applied.
                        if (descriptor.Length > 2)
                        {
                            this.A = System.Convert.ToInt32(descriptor.GetValue(0));
                            this.B = System.Convert.ToInt32(descriptor.GetValue(1));
                            this.C = System.Convert.ToInt32(descriptor.GetValue(2));
                        }
                    }
                }

                // table data
                node = metadata.Children.LookUp((int)dataTag);

                if (node is ImageGear.Core.ImGearMetadataLeaf)
                {
                    ImageGear.Core.ImGearMetadataLeaf leaf = (ImageGear.Core.ImGearMetadataLeaf)node;
                    if (leaf.Data is System.Array)
                    {
                        System.Array data = (System.Array)leaf.Data;
                        ushort[] words = data as ushort[];
                        // byteCount starts as the element count and is doubled below for 16-bit
                        // arrays, so ushort[128] gives 256 while byte[256] stays at 256.
                        int byteCount = data.Length;

                        if (byteCount > 0)
                        {
                            // Only ushort[] and short[] count as two bytes per element; every
                            // other array type keeps its element count.
                            if (words != null || data is short[])
                            {
                                byteCount <<= 1;
                            }
                        }

                        // Each case compares A with what the data actually holds, so a descriptor
                        // count that disagrees with the data is adjusted before D is allocated.
                        switch (this.C)
                        {
                            case 8:
                            case 255:
                                // An 8-bit table whose count equals the byte size has C replaced
                                // by DO. When its data came as 16-bit words, the words are passed
                                // through RAB.A with byteOrder, and that result becomes data for
                                // the copy below. Example: A=256, C=8 and ushort[128] give
                                // byteCount 256, which matches, and 256 equals 128 shifted left
                                // once, so the words are converted.
                                if (this.A == byteCount)
                                {
                                    this.C = DO;
                                    // This check holds only for 16-bit arrays, because for byte
                                    // data byteCount equals data.Length. So byte[256] with A=256
                                    // changes C but keeps the data as it is.
                                    if (byteCount == data.Length << 1)
                                    {
                                        if (words != null)
                                        {
                                            data = RAB.A(byteCount, words, 0, byteOrder);
                                        }
                                        else
                                        {
                                            data = RAB.A(byteCount, (short[])data, 0, byteOrder);
                                        }
                                    }
                                }
                                else if (this.A > data.Length)
                                {
                                    // A count larger than the element count is lowered so that D
                                    // is sized to what data holds; byte[100] with A=256 and C=8
                                    // gives A=100.
                                    this.A = data.Length;
                                }
                                break;

                            case 16:
                                // For 16-bit tables a zero count, as one larger than the data,
                                // becomes the data length.
                                if (this.A > data.Length
                                    || this.A == 0)
                                {
                                    this.A = data.Length;
                                }
                                break;

                            // Other bit depths keep A as read, and D is still sized from it, so
                            // entries beyond the end of data stay zero.
                            default:

                                break;
                        }

                        // An A of zero or less leaves D unset, so the table then has no entries.
                        if (this.A > 0)
                        {
                            this.D = new ushort[this.A];

                            // The loop stops at the shorter of data and D. Each element goes
                            // through Convert.ToUInt16, so byte values widen to their own numeric
                            // value.
                            for (int index = 0; index < data.Length && index < this.D.Length; index++)
                            {
                                this.D[index] = System.Convert.ToUInt16(data.GetValue(index));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the value of the pixel data element.
        /// </summary>
        internal class PixelDataWriter
        {
            /// <summary>
            /// Parameterless action that GB uses to pick one row or frame writer and then call it
            /// once.
            /// </summary>
            private delegate void WriteAction();

            /// <summary>
            /// Signature of H. The flag tells GB whether the frame is appended to a multipage
            /// element; FB ignores it.
            /// </summary>
            public delegate void NFC(bool AppendingInMultipage);

            // destination
            private VDB writer;

            /// <summary>
            /// The same SFC object the caller passes in. WritePlanarRows and WriteInterleavedRows
            /// can rewrite its B value through K, and every holder of the object sees that change.
            /// </summary>
            private DicomCodec.SFC imageInfo;

            // source
            private XY rowReader;

            private TransferSyntaxEncoding parameters;

            private ImageGear.Core.ImGearRasterPage page;

            private DicomFormat.DicomParameters options;

            private DicomCodec.PixelDataChunkReader source;

            /// <summary>
            /// Writes the value of the element.
            /// </summary>
            public DicomCodec.PixelDataWriter.NFC H;

            /// <summary>
            /// Chunk-based writer: page, rowReader and options stay null and H is bound to FB, so
            /// only FB can run on this instance.
            /// </summary>
            public PixelDataWriter(VDB writer, DicomCodec.PixelDataChunkReader source, DicomCodec.SFC imageInfo)
            {
                this.writer = writer;
                this.page = null;
                this.rowReader = null;
                this.imageInfo = imageInfo;
                this.options = null;
                this.H = this.FB;
                this.source = source;
            }

            /// <summary>
            /// Page-based writer: H is bound to GB, which reads Page, RowReader, Parameters and
            /// options; source stays null here.
            /// </summary>
            public PixelDataWriter(VDB writer, ImageGear.Core.ImGearRasterPage page, XY rowReader, TransferSyntaxEncoding parameters, DicomCodec.SFC imageInfo, DicomFormat.DicomParameters options)
            {
                this.writer = writer;
                this.page = page;
                this.rowReader = rowReader;
                this.imageInfo = imageInfo;
                this.parameters = parameters;
                this.options = options;
                this.H = this.GB;
            }

            /// <summary>
            /// Gets the value length.
            /// </summary>
            public uint I
            {
                // With no chunk reader, the length is imageInfo.AB unless DicomCodec.QOB accepts
                // Parameters, in which case CO is returned. With a chunk reader, imageInfo.X
                // selects CO; otherwise imageInfo.K is returned.
                get
                {
                    if (this.source == null)
                    {
                        if (!DicomCodec.QOB(this.Parameters))
                        {
                            return (uint)this.imageInfo.AB;
                        }

                        return CO;
                    }

                    if (this.imageInfo.X)
                    {
                        return CO;
                    }

                    return this.imageInfo.K;
                }
            }

            private VDB Writer
            {
                get { return this.writer; }
            }

            public DicomCodec.SFC K
            {
                get { return this.imageInfo; }
            }

            private XY RowReader
            {
                get { return this.rowReader; }
            }

            private TransferSyntaxEncoding Parameters
            {
                get { return this.parameters; }
            }

            private ImageGear.Core.ImGearRasterPage Page
            {
                get { return this.page; }
            }

            /// <summary>
            /// Writes Width bytes per row, taking each row from RowReader.K at its offset, so any
            /// bytes in the row array beyond Width are not written.
            /// </summary>
            private void WriteByteRows()
            {
                int row = 0;

                while (row < this.Page.DIB.Height)
                {
                    ImageGear.Core.ImGearArrayRef line = this.RowReader.K(this.Page.DIB, row, this.RowReader);
                    this.Writer.IB((byte[])line.Content, line.Offset, this.Page.DIB.Width);
                    row++;
                }

                // DICOM values must have even length. A 3 by 5 page gives 15 bytes, so one zero
                // byte is appended.
                if ((this.Page.DIB.Height * this.Page.DIB.Width & 1) > 0)
                {
                    this.Writer.IB((byte)0);
                }
            }

            /// <summary>
            /// Example: tag 0x7FE00010 splits into group 0x7FE0 and element 0x0010, and the group
            /// goes out before the element.
            /// </summary>
            private void WriteTag(ImageGear.Formats.DICOM.ImGearDICOMTagsIDs tag)
            {
                // convert tag value to group and element
                ushort group = (ushort)((int)tag >> 16);
                ushort element = (ushort)((int)tag & 0xffff);

                // write the tag
                this.writer.IB(group);
                this.writer.IB(element);
            }

            /// <summary>
            /// Emits an Item tag followed by a zero length. GB places it before the first
            /// encapsulated frame, where DICOM expects an item for the offset table; here that
            /// table is left empty.
            /// </summary>
            private void WriteEmptyItem()
            {
                this.WriteTag(ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.Item);

                // write the length field
                uint length = 0u;
                this.writer.IB(length);
                this.writer.OB(length, (RDB)1);
            }

            /// <summary>
            /// Copies one channel out of interleaved samples, stepping by the length of
            /// rowReader.C. Example: with a stride of 3, channel 1 at x=2 reads source[offset + 7].
            /// </summary>
            private void ExtractChannel(byte[] source, int offset, byte[] destination, int channel)
            {
                int channels = this.rowReader.C.Length;
                for (int x = 0; x < this.page.DIB.Width; x++)
                {
                    destination[x] = source[offset + x * channels + channel];
                }
            }

            /// <summary>
            /// For 16-bit samples, channel 0 takes the high byte and any other channel takes the
            /// low byte, with no stride. So 0x1234 gives 0x12 for channel 0 and 0x34 for channel 1.
            /// </summary>
            private void ExtractChannel(short[] source, int offset, byte[] destination, int channel)
            {
                // High bits
                if (channel == 0)
                {
                    for (int x = 0; x < this.page.DIB.Width; x++)
                    {
                        destination[x] = (byte)(source[offset + x] >> 8);
                    }

                    return;
                }

                for (int x = 0; x < this.page.DIB.Width; x++)
                {
                    destination[x] = (byte)(source[offset + x] & 0xFF);
                }
            }

            /// <summary>
            /// Produces one RLE segment by PackBits-encoding every row of the page for the given
            /// channel. A new encoder and stream wrapper are made for each segment, and line is
            /// reused across rows as a Width-byte extraction buffer.
            /// </summary>
            private void WriteRleSegment(int channel)
            {
                App.ByteConversion.ScanlineEncoder encoder = new Annotations.Model.PackBitsEncoder();
                VDBStream output = new VDBStream(this.writer);
                byte[] line = new byte[this.Page.DIB.Width];

                int row = 0;

                while (row < this.page.DIB.Height)
                {
                    ImageGear.Core.ImGearArrayRef data = this.RowReader.K(this.Page.DIB, row, this.RowReader);
                    // row data is contiguous and can be immediately compressed
                    if (data.Content is byte[])
                    {
                        byte[] bytes = data.Content as byte[];
                        // A single entry in rowReader.C means the row already holds just this
                        // channel, so it is encoded straight from the source array without a copy.
                        if (this.rowReader.C.Length == 1)
                        {
                            encoder.Encode(output, bytes, data.Offset, line.Length);
                        }
                        else
                        {
                            this.ExtractChannel(bytes, data.Offset, line, channel);
                            encoder.Encode(output, line, 0, line.Length);
                        }
                    }
                    else if (data.Content is short[])
                    {
                        // 16-bit rows are split so that segment 0 gets the high bytes and segment
                        // 1 the low bytes. Rows whose content is neither byte[] nor short[] add
                        // nothing to the segment.
                        this.ExtractChannel(data.Content as short[], data.Offset, line, channel);
                        encoder.Encode(output, line, 0, line.Length);
                    }

                    row++;
                }
            }

            /// <summary>
            /// Dispatches on Parameters.Syntax. After JPEG and JPEG 2000 frames, writer.BC is set
            /// to 0, while the RLE path leaves it unchanged; any other syntax raises an error with
            /// code FO.
            /// </summary>
            private void WriteCompressedFrame()
            {
                switch (this.Parameters.Syntax)
                {
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_BASELINE_PR_1:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_2_4:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_PR_14:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_FIRSTORDER_PR_14:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSY:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS:
                        this.WriteJpegFrame();
                        this.writer.BC = 0;
                        break;

                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_2K_LOSSLESS_ONLY:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_2K:
                        this.WriteJpeg2000Frame();
                        this.writer.BC = 0;
                        break;

                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.RLE:
                        this.WriteRleFrame();
                        break;

                    default:
                        ImageGear.Core.ImGearException.ThrowError((ImageGear.Core.ImGearErrorCodes)FO, QHC.B(244680));
                        break;
                }
            }

            /// <summary>
            /// Encodes the page through the JP2 filter registered in ImGearFileFormats, passing
            /// codec parameters built from options.ZC.
            /// </summary>
            private void WriteJpeg2000Frame()
            {
                ImageGear.Formats.ImGearSaveOptions saveOptions = new ImageGear.Formats.ImGearSaveOptions();
                LY filter = (LY)ImageGear.Formats.ImGearFileFormats.Filters.Get(ImageGear.Formats.ImGearFormats.JP2);
                BY codecParameters = DicomCodec.OOB(this.options.ZC);
                filter.EQ(this.page, this.writer, 0, ImageGear.Formats.ImGearCompressions.JPEG2K, 0, saveOptions, codecParameters);
            }

            /// <summary>
            /// Lossy, baseline and extended syntaxes in options.ZC select DicomCodec.CR(0); every
            /// other syntax, the lossless ones included, selects CR(1). The choice reads
            /// options.ZC, while the caller switches on Parameters.Syntax.
            /// </summary>
            private void WriteJpegFrame()
            {
                ImageGear.Formats.ImGearSaveOptions saveOptions = new ImageGear.Formats.ImGearSaveOptions();
                App.Core.JpegCodec.JpegEncodeOptions jpegParameters;
                if (this.options.ZC == ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSY
                    || this.options.ZC == ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_BASELINE_PR_1
                    || this.options.ZC == ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_2_4)
                {
                    jpegParameters = DicomCodec.CR(0);
                }
                else
                {
                    jpegParameters = DicomCodec.CR(1);
                }

                App.Core.JpegCodec.SavePage(this.page, new VDBStream(this.writer), saveOptions, jpegParameters);
            }

            /// <summary>
            /// Lays out the RLE frame in three steps: a header holding the segment count and FO
            /// offset slots, then the segments, then a second pass that writes the real offsets
            /// into the slots.
            /// </summary>
            private void WriteRleFrame()
            {
                // Example: three entries in rowReader.C at 8 bits per channel give 3 segments; one
                // entry at 16 bits gives 2, one per byte plane.
                int segmentCount = this.rowReader.C.Length * this.page.DIB.BitsPerChannel / 8;
                if (this.rowReader.A.Color == ImageGear.Core.ImGearColorSpaceIDs.RGB)
                {
                    // RGB with more than 8 bits per channel but three 8-bit entries in rowReader.C
                    // is cut back to one segment per channel: 3 * 16 / 8 = 6, divided by 2, gives
                    // 3.
                    if (this.page.DIB.BitsPerChannel > 8 && this.rowReader.C.Length == 3 && this.rowReader.C[0] == 8)
                    {
                        segmentCount /= this.page.DIB.BitsPerChannel / 8;
                    }
                }

                // RLE header: number of segments followed by the segment offsets
                uint headerStart = (uint)this.writer.GB;
                this.writer.IB(segmentCount);
                // The slots start as zeros, so offsets for unused segments stay zero. The
                // placeholder values written here are replaced after the segments.
                uint[] offsets = new uint[FO];
                RAB.O(offsets, 0u);

                for (int index = 0; index < FO; index++)
                {
                    this.writer.IB(offsets[index]);
                }

                for (int segment = 0; segment < segmentCount; segment++)
                {
                    uint position = (uint)this.writer.GB;
                    // Offsets are measured from headerStart. The first segment follows the 4-byte
                    // count and the FO four-byte slots, so it lands at 4 + 4 * FO, as the return
                    // to headerStart + 4 below assumes.
                    offsets[segment] = position - headerStart;
                    this.WriteRleSegment(segment);
                }

                long end = this.writer.GB;
                // headerStart + 4 skips the segment count, so only the offset slots are rewritten.
                // end is recorded first so that writing resumes after the last segment.
                this.writer.OB((long)(headerStart + 4u), 0);

                for (int index = 0; index < FO; index++)
                {
                    this.writer.IB(offsets[index]);
                }

                this.writer.OB(end, 0);
            }

            /// <summary>
            /// Wraps one compressed frame in an Item whose length is unknown until encoding ends. A
            /// zero placeholder is written and its position kept in lengthPosition; the measured
            /// size is written there afterwards, and writing then returns to end.
            /// </summary>
            private void WriteEncapsulatedFrame()
            {
                this.WriteTag(ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.Item);
                long lengthPosition = this.writer.GB;
                uint length = 0u;
                this.writer.IB(length);
                uint start = (uint)this.writer.GB;

                // Runs between the placeholder and the measurement, so everything the encoder
                // emits counts toward size.
                this.WriteCompressedFrame();

                uint end = (uint)this.writer.GB;
                uint size = end - start;

                // item length must be even
                if ((size & 1u) > 0u)
                {
                    // Example: a 1001-byte frame gets one zero byte, the stored length becomes
                    // 1002, and end moves with it so writing resumes after the pad.
                    this.writer.IB((byte)0);
                    size++;
                    end++;
                }

                this.writer.OB(lengthPosition, 0);
                this.writer.IB(size);
                this.writer.OB((long)end, 0);

                // A zero-length Sequence Delimitation Item closes the encapsulated Pixel Data
                // after this frame.
                this.WriteTag(ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.SequenceDelimitationItem);
                length = 0u;
                this.writer.IB(length);
            }

            /// <summary>
            /// 16-bit samples take two bytes each, so every row has even length and no padding step
            /// is needed; the same holds for the 32-bit rows in WriteIntRows.
            /// </summary>
            private void WriteShortRows()
            {
                for (int row = 0; row < this.Page.DIB.Height; row++)
                {
                    ImageGear.Core.ImGearArrayRef line = this.RowReader.K(this.Page.DIB, row, this.RowReader);
                    this.Writer.IB((short[])line.Content, line.Offset, this.Page.DIB.Width);
                }
            }

            private void WriteIntRows()
            {
                for (int row = 0; row < this.Page.DIB.Height; row++)
                {
                    ImageGear.Core.ImGearArrayRef line = this.RowReader.K(this.Page.DIB, row, this.RowReader);
                    this.Writer.IB((int[])line.Content, line.Offset, this.Page.DIB.Width);
                }
            }

            private byte[] CreateRowBuffer(ImageGear.Core.ImGearArrayRef line, int size)
            {
                return new byte[size];
            }

            /// <summary>
            /// Writes count samples of one channel from an interleaved row, reading every stride-th
            /// byte starting at index channel.
            /// </summary>
            private void WriteChannelSamples(byte[] source, int offset, int channel, int stride, int count)
            {
                for (int index = 0; index < count; index++)
                {
                    this.Writer.IB(source[offset + index * stride + channel]);
                }
            }

            /// <summary>
            /// Planar layout: the page is read once per channel, so all samples of channel 0 for
            /// the whole page come before those of channel 1, and so on.
            /// </summary>
            private void WritePlanarRows()
            {
                int rowBytes = this.Page.DIB.Width * this.RowReader.C.Length;
                // YBR 4:2:2 interpretations are changed to YBR_FULL on the shared imageInfo,
                // because the rows below carry Width samples of every channel.
                if (this.K.B == ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.YBR_FULL_422
                    || this.K.B == ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.YBR_PARTIAL_422)
                {
                    this.K.B = ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.YBR_FULL;
                }

                for (int channel = 0; channel < this.RowReader.C.Length; channel++)
                {
                    int row = 0;
                    while (row < this.Page.DIB.Height)
                    {
                        ImageGear.Core.ImGearArrayRef line = this.RowReader.K(this.Page.DIB, row, this.RowReader);
                        this.WriteChannelSamples((byte[])line.Content, line.Offset, channel, this.RowReader.C.Length, this.Page.DIB.Width);
                        row++;
                    }
                }

                // Example: a 3 by 3 page with three entries in rowReader.C gives 27 bytes, so one
                // zero byte is added.
                if ((rowBytes * this.Page.DIB.Height & 1) > 0)
                {
                    this.Writer.IB((byte)0);
                }
            }

            /// <summary>
            /// Interleaved layout with a fixed three bytes per pixel: rowBytes is Width * 3
            /// whatever the length of rowReader.C.
            /// </summary>
            private void WriteInterleavedRows()
            {
                int rowBytes = this.Page.DIB.Width * 3;
                if (this.K.B == ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.YBR_FULL_422
                    || this.K.B == ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.YBR_PARTIAL_422)
                {
                    this.K.B = ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.YBR_FULL;
                }

                int row = 0;
                while (row < this.Page.DIB.Height)
                {
                    ImageGear.Core.ImGearArrayRef line = this.RowReader.K(this.Page.DIB, row, this.RowReader);
                    // After the change above, YBR 4:2:2 pages also take this branch. Each row then
                    // goes out through a new rowBytes-long buffer from CreateRowBuffer instead of
                    // the row data.
                    if (this.K.B == ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.YBR_FULL)
                    {
                        this.Writer.IB(this.CreateRowBuffer(line, rowBytes));
                    }
                    else
                    {
                        this.Writer.IB((byte[])line.Content, line.Offset, rowBytes);
                    }

                    row++;
                }

                if ((rowBytes * this.Page.DIB.Height & 1) > 0)
                {
                    this.Writer.IB((byte)0);
                }
            }

            /// <summary>
            /// The fallback writer in GB. It runs when Parameters.Compression is none of the
            /// handled kinds and raises NOT_IMPLEMENTED_YET.
            /// </summary>
            private void WriteUnsupported()
            {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_IMPLEMENTED_YET, QHC.B(244739));
            }

            /// <summary>
            /// Copies the chunk reader's data in pieces of at most source.G. Each pass calls
            /// source.I with the piece size and then writes that many bytes from source.F; the flag
            /// is not used.
            /// </summary>
            public void FB(bool AppendingInMultipage)
            {
                // Ceiling division: H=10 and G=4 give 2 + 1 = 3 chunks, and H=0 gives none.
                int chunkCount = this.source.H / this.source.G + (this.source.H % this.source.G > 0 ? 1 : 0);
                for (int chunk = 0; chunk < chunkCount; chunk++)
                {
                    // The last chunk takes only the remainder: for the third chunk above, 10 - 2 *
                    // 4 = 2.
                    int count = System.Math.Min(this.source.G, this.source.H - chunk * this.source.G);
                    this.source.I(count);
                    this.writer.IB(this.source.F, 0, count);
                }
            }

            /// <summary>
            /// Picks one writer from Parameters.Compression and the value DicomCodec.AW returns for
            /// RowReader.C, then runs it once. write starts as WriteUnsupported, so it is never
            /// null at the call.
            /// </summary>
            public void GB(bool AppendingInMultipage)
            {
                WriteAction write = this.WriteUnsupported;

                switch (this.Parameters.Compression)
                {
                    case ImageGear.Formats.ImGearCompressions.None:
                        switch (DicomCodec.AW(this.RowReader.C))
                        {
                            // 8 selects WriteByteRows, 9 to 16 select WriteShortRows, 32 selects
                            // WriteIntRows and 24 selects one of the colour layouts; any other
                            // value raises DICOM_TOO_BIG_BITS_ALLOCATED.
                            case 8:
                                write = this.WriteByteRows;
                                break;

                            case 9:
                            case 10:
                            case 11:
                            case 12:
                            case 13:
                            case 14:
                            case 15:
                            case 16:
                                write = this.WriteShortRows;
                                break;

                            case 32:
                                write = this.WriteIntRows;
                                break;

                            case 24:
                                // An options.CD of 0 selects interleaved rows; any other value
                                // selects planar rows.
                                if (this.options.CD == 0)
                                {
                                    write = this.WriteInterleavedRows;
                                }
                                else
                                {
                                    write = this.WritePlanarRows;
                                }
                                break;

                            default:
                                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.DICOM_TOO_BIG_BITS_ALLOCATED, QHC.B(244856));
                                break;
                        }
                        break;

                    case ImageGear.Formats.ImGearCompressions.RLE:
                    case ImageGear.Formats.ImGearCompressions.JPEG:
                    case ImageGear.Formats.ImGearCompressions.JPEG2K:
                        // The empty item is written only when AppendingInMultipage is false; an
                        // appended frame goes out as its own Item with nothing before it.
                        if (!AppendingInMultipage)
                        {
                            this.WriteEmptyItem();
                        }

                        write = this.WriteEncapsulatedFrame;
                        break;

                    default:

                        break;
                }

                write();
            }
        }

        /// <summary>
        /// Writes one data element: tag, value representation, value length and value.
        /// </summary>
        internal partial class PFC
        {
            private const byte A = 0x20;
            /// <summary>
            /// Output for every write in this class; PixelDataWriter instances created here write
            /// to it too.
            /// </summary>
            private VDB C;
            /// <summary>
            /// Group and element numbers of the tag, set by BB; T writes them in that order.
            /// </summary>
            private ushort D;
            private ushort E;
            /// <summary>
            /// Value length. U may overwrite it with -1 or 0 for sequences, items and delimiters,
            /// and it keeps that value afterwards.
            /// </summary>
            private int G;
            private int H;
            /// <summary>
            /// Prepared value for Y: a byte array, a numeric array or a single boxed value.
            /// </summary>
            private object I;
            /// <summary>
            /// True when the VR is written explicitly; U lays out the length field differently for
            /// each mode.
            /// </summary>
            private bool J;
            private bool K;
            private bool L;
            private int M;
            private DicomCodec.PixelDataChunkReader N;
            private DicomCodec.PixelDataWriter O;
            private bool P;
            /// <summary>
            /// Character set that EB uses to encode strings; the leaf constructors replace the
            /// default with their encoder argument.
            /// </summary>
            private readonly SpecificCharacterSet B = SpecificCharacterSet.Default;
            /// <summary>
            /// VR of the element. None until set, and None skips value conversion in the leaf
            /// constructors.
            /// </summary>
            private ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations F = ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.None;

            /// <summary>
            /// Prepares an element from a raw tag, VR and value. CB fills the tag parts, the
            /// converted value and the length, so Z or AB can run next.
            /// </summary>
            public PFC(VDB writer, int tag, ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations valueRepresentation, object value, bool explicitVr)
            {
                this.C = writer;
                this.J = explicitVr;
                this.CB(tag, valueRepresentation, value);
            }

            /// <summary>
            /// A null source raises DICOM_RLE_INTERNAL_ERROR before anything else is set. O is
            /// always created here with the chunk reader, while the element itself is prepared only
            /// when the leaf format is DICOM.
            /// </summary>
            public PFC(VDB writer, ImageGear.Core.ImGearMetadataLeaf leaf, bool explicitVr, TransferSyntaxEncoding parameters, DicomCodec.PixelDataChunkReader source, DicomCodec.SFC imageInfo, DicomFormat.DicomParameters options, int pageIndex, SpecificCharacterSet encoder)
            {
                this.B = encoder;
                if (source == null)
                {
                    ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.DICOM_RLE_INTERNAL_ERROR, QHC.B(245118));
                }

                this.N = source;
                this.UB(writer, leaf.Tag, explicitVr, pageIndex);

                this.P = options.GD;
                this.O = new DicomCodec.PixelDataWriter(this.C, source, imageInfo);
                if (leaf.Format == ImageGear.Formats.ImGearMetadataFormats.DICOM)
                {
                    // if value contains Native Type, we should use this type
                    // native type is stored inside of value representation
                    if (leaf.NativeType is ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations)
                    {
                        this.F = (ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations)leaf.NativeType;
                    }
                    else
                    {
                        // When the leaf has no native VR, OB(leaf.Tag) supplies it.
                        this.F = this.OB(leaf.Tag);
                    }

                    int length = 0;

                    if (leaf.Tag != 0x7FE00010) // Pixel Data
                    {
                        this.BB(leaf.Tag);

                        if (this.E != 0 && this.F != ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.None)
                        {
                            this.I = this.NB(leaf.Data, out length);
                        }
                    }
                    else if (this.P && pageIndex == 0)
                    {
                        // For Pixel Data, -1, which is 0xFFFFFFFF and the DICOM undefined length,
                        // is stored only when P is set, pageIndex is 0 and DicomCodec.QOB accepts
                        // parameters. Otherwise the length stays 0.
                        if (DicomCodec.QOB(parameters))
                        {
                            length = -1;
                        }
                    }

                    this.TB(length);
                }
            }

            /// <summary>
            /// Page-based variant: O is created with the raster page only for Pixel Data when P is
            /// false. Unlike the chunk constructor, the value conversion also runs for Pixel Data,
            /// and -1 replaces the length when P, Pixel Data and QOB all hold, whatever pageIndex
            /// is.
            /// </summary>
            public PFC(VDB writer, ImageGear.Core.ImGearMetadataLeaf leaf, bool explicitVr, ImageGear.Core.ImGearRasterPage page, XY rowReader, TransferSyntaxEncoding parameters, DicomCodec.SFC imageInfo, DicomFormat.DicomParameters options, int pageIndex, SpecificCharacterSet encoder)
            {
                this.B = encoder;
                this.UB(writer, leaf.Tag, explicitVr, pageIndex);

                this.P = options.GD;
                bool isPixelData = false;

                if (this.PB())
                {
                    isPixelData = true;
                    if (!this.P)
                    {
                        this.O = new DicomCodec.PixelDataWriter(this.C, page, rowReader, parameters, imageInfo, options);
                    }
                }

                if (leaf.Format == ImageGear.Formats.ImGearMetadataFormats.DICOM)
                {
                    // if value contains Native Type, we should use this type
                    // native type is stored inside of value representation
                    if (leaf.NativeType is ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations)
                    {
                        this.F = (ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations)leaf.NativeType;
                    }
                    else
                    {
                        this.F = this.OB(leaf.Tag);
                    }

                    int length = 0;

                    this.BB(leaf.Tag);

                    if (this.E != 0 && this.F != ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.None)
                    {
                        this.I = this.NB(leaf.Data, out length);
                    }

                    if (this.P && isPixelData && DicomCodec.QOB(parameters))
                    {
                        length = -1;
                    }

                    this.TB(length);
                }
            }

            public ushort Q
            {
                get { return this.D; }
            }

            public bool R
            {
                get { return this.K; }
            }

            public int S
            {
                get { return this.M; }
            }

            /// <summary>
            /// Writes the group and then the element, each as a ushort.
            /// </summary>
            private void T()
            {
                this.C.IB(this.D);
                this.C.IB(this.E);
            }

            /// <summary>
            /// Writes the value length field in the layout that the VR and the explicit flag call
            /// for, storing in G the value it writes for item tags and sequences.
            /// </summary>
            private void U()
            {
                int tag = this.RB;
                if (this.J)
                {
                    // -73728 is 0xFFFEE000 read as a signed int; -73715 and -73507 are 0xFFFEE00D
                    // and 0xFFFEE0DD. Writing -1 puts 0xFFFFFFFF in the field.
                    if (-73728 == tag)
                    {
                        // (FFFE,E000) Item is written with 0xFFFFFFFF length
                        this.G = -1;
                        this.C.IB(this.G);
                        return;
                    }

                    if (-73715 == tag || -73507 == tag)
                    {
                        // (FFFE,E00D) Item and (FFFE,E0DD) Sequence delimitation must be 0 length
                        this.G = 0;
                        this.C.IB(this.G);
                        return;
                    }

                    // In explicit VR these six VRs use the long form: two zero bytes after the VR
                    // code, then a 32-bit length. Sequences always get -1 here.
                    if (this.F == ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.OtherByteString ||
                        this.F == ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.OtherFloatString ||
                        this.F == ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.OtherWordString ||
                        this.F == ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.SequenceOfItems ||
                        this.F == ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.UnlimitedText ||
                        this.F == ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.Unknown)
                    {
                        // reserved bytes followed by a 32-bit length
                        byte[] reserved = new byte[2];
                        this.C.IB(reserved);

                        // for SQ
                        if (this.F == ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.SequenceOfItems)
                        {
                            this.G = -1;
                        }

                        this.C.IB(this.G);
                        return;
                    }

                    // Every other VR gets a 16-bit length field, and the cast keeps the low 16
                    // bits of G.
                    ushort shortLength = (ushort)this.G;
                    this.C.IB(shortLength);
                    return;
                }

                // Implicit VR always uses a 32-bit length with no VR code. Sequences and Items get
                // -1 and the two delimiters get 0, while other elements keep G.
                if (this.F == ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.SequenceOfItems)
                {
                    this.G = -1;
                }
                else if (-73728 == tag)
                {
                    this.G = -1;
                }
                else if (-73715 == tag || -73507 == tag)
                {
                    this.G = 0;
                }

                this.C.IB(this.G);
            }

            /// <summary>
            /// Looks up the VR code for F and writes it through IBB.A. When DicomCodec.EO is set,
            /// the code is also passed to NOB between two marker strings.
            /// </summary>
            private void V()
            {
                ValueRepresentationInfo vrInfo = ValueRepresentationTable.Find(this.F);

                if (DicomCodec.EO)
                {
                    DicomCodec.NOB(QHC.B(244927));
                    DicomCodec.NOB(vrInfo.Code);
                    DicomCodec.NOB(QHC.B(244927));
                }

                this.C.IB(IBB.A(vrInfo.Code));
            }

            /// <summary>
            /// Writes one boxed value by its runtime type; a type not listed, such as long, string
            /// or null, writes nothing.
            /// </summary>
            private void W(object value)
            {
                if (value is byte)
                {
                    this.C.IB((byte)value);
                }
                else if (value is ushort)
                {
                    this.C.IB((ushort)value);
                }
                else if (value is short) // SS
                {
                    this.C.IB((short)value);
                }
                else if (value is uint)
                {
                    this.C.IB((uint)value);
                }
                else if (value is int) // SL
                {
                    this.C.IB((int)value);
                }
                else if (value is float) // FL
                {
                    this.C.IB((float)value);
                }
                else if (value is double) // FD
                {
                    this.C.IB((double)value);
                }
            }

            /// <summary>
            /// Writes an array value. An empty array writes nothing, and the element type is judged
            /// from the first element only.
            /// </summary>
            private void X(System.Array values)
            {
                if (values.Length < 1)
                {
                    return;
                }

                int position = 0;
                int count;
                byte[] bytes = null;
                object first = values.GetValue(0);

                // When the first element is a byte, the value must be a byte[] to be written, all
                // at once; other array types starting with a byte, such as object[], write
                // nothing. String values reach this point as the byte[] produced by EB.
                if (first is byte)
                {
                    bytes = values as byte[];
                    if (bytes != null)
                    {
                        this.C.IB(bytes);
                    }

                    return;
                }

                while (position < values.Length)
                {
                    // Converts at most 262144 elements per pass with the writer's BC byte order.
                    // Example: 600000 ushorts go out as 262144, 262144 and 75712 elements, that is
                    // 524288, 524288 and 151424 bytes.
                    count = System.Math.Min(256 * 1024, values.Length - position);

                    if (first is ushort)
                    {
                        bytes = RAB.A(count * 2, values as ushort[], position, this.C.BC);
                    }
                    else if (first is short)
                    {
                        bytes = RAB.A(count * 2, values as short[], position, this.C.BC);
                    }
                    else if (first is uint)
                    {
                        bytes = RAB.A(count * 4, values as uint[], position, this.C.BC);
                    }
                    else if (first is int)
                    {
                        bytes = RAB.A(count * 4, values as int[], position, this.C.BC);
                    }
                    else if (first is float)
                    {
                        bytes = RAB.A(count * 4, values as float[], position, this.C.BC);
                    }
                    else if (first is double)
                    {
                        bytes = RAB.A(count * 8, values as double[], position, this.C.BC);
                    }

                    // If the first element has none of the listed types, bytes stays null and the
                    // loop runs to the end without writing.
                    if (bytes != null)
                    {
                        this.C.IB(bytes);
                    }

                    position += count;
                }
            }

            private void Y()
            {
                if (this.PB())
                {
                    if (!this.P)
                    {
                        this.O.H(false);
                        return;
                    }
                }

                if (this.I is System.Array) // is array
                {
                    this.X((System.Array)this.I);
                    return;
                }

                // single
                this.W(this.I);
            }

            /// <summary>
            /// Writes the whole element: the tag, then the VR, then the length field, then the
            /// value. The value is skipped for items, delimiters and sequences, so a sequence's
            /// contents are not written by this call.
            /// </summary>
            public void Z()
            {
                if (DicomCodec.EO)
                {
                    DicomCodec.NOB(QHC.B(244930));
                    DicomCodec.NOB(System.Convert.ToString(this.RB, 16));
                    DicomCodec.NOB(System.Convert.ToString(this.C.GB), QHC.B(244939));
                }

                int tag = this.RB;

                // write tag
                this.T();

                // In explicit mode the VR is written for every tag except the three item tags;
                // -73507 is tested separately but has the same effect.
                if (this.J && -73728 != tag && -73715 != tag) // Item, ItemDelimitationItem
                {
                    if (-73507 != tag) // SequenceDelimitationItem
                    {
                        this.V();
                    }
                }

                if (DicomCodec.EO)
                {
                    DicomCodec.MOB(System.Convert.ToString(this.G), QHC.B(244950));
                }

                // write value length field
                this.U();

                if (-73728 != tag && // Item
                    -73715 != tag && // ItemDelimitationItem
                    -73507 != tag && // SequenceDelimitationItem
                    this.F != ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.SequenceOfItems)
                {
                    this.Y();
                }

                // When L is set, SB is written after the value.
                if (this.L)
                {
                    this.C.IB(this.SB);
                }
            }

            /// <summary>
            /// Follows the same order as Z, but writes the VR for item tags too and always writes
            /// the value. It returns writer.GB as read just after the length field, that is, where
            /// the value begins.
            /// </summary>
            public long AB()
            {
                if (DicomCodec.EO)
                {
                    DicomCodec.NOB(QHC.B(244959));
                    DicomCodec.NOB(System.Convert.ToString(this.RB, 16));
                    DicomCodec.NOB(QHC.B(244980) + this.C.GB.ToString());
                    DicomCodec.MOB(QHC.B(244995) + this.G.ToString());
                }

                // write tag
                this.T();

                // write VR in case of Explicit file only
                if (this.J)
                {
                    this.V();
                }

                // write value length field
                this.U();

                // Offset is saved. 'this.G' value was updated in case of Item/Seq.
                long offset = this.C.GB;

                // write value
                this.Y();

                return offset;
            }

            /// <summary>
            /// Example: 0x00280008 gives D = 0x0028 and E = 0x0008.
            /// </summary>
            private void BB(int tag)
            {
                this.D = (ushort)(tag >> 16);
                this.E = (ushort)(tag & 0xffff);
            }

            /// <summary>
            /// Sets the tag parts, then F, then converts the value through NB and passes the
            /// resulting length to TB.
            /// </summary>
            private void CB(int tag, ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations valueRepresentation, object value)
            {
                this.BB(tag);

                this.F = valueRepresentation;
                int length;
                this.I = this.NB(value, out length);
                this.TB(length);
            }

            /// <summary>
            /// Fits one string to the VR's MaxLength. A longer string is cut: a 20-character value
            /// with a MaxLength of 16 keeps its first 16 characters.
            /// </summary>
            private string DB(string value, ValueRepresentationInfo vrInfo)
            {
                if (vrInfo.MaxLength < value.Length)
                {
                    value = value.Remove(vrInfo.MaxLength, value.Length - vrInfo.MaxLength);
                }
                else if (vrInfo.MaxLength > value.Length)
                {
                    // When called from EB, this branch only sees PAD_9_20, so a short string with
                    // a nonzero pad mode only raises a warning and stays as it is.
                    Padding padding = vrInfo.PadMode;
                    if (padding != 0)
                    {
                        // Padding of kind Padding.PAD_9_20 raises a warning rather than padding the string.
                        if (padding == Padding.PAD_9_20)
                        {
                            ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.DICOM_ILLEGAL_VALUE, QHC.B(244930) +
                                System.Convert.ToString(this.RB) + QHC.B(245008));
                        }
                    }
                    else if (this.RB == 0x00280008) // Number of Frames
                    {
                        // add blanks to the end of string
                        string blanks = new string(' ', vrInfo.MaxLength - value.Length);
                        // With pad mode 0, only Number of Frames is space-filled: "5" with a
                        // MaxLength of 12 becomes "5" followed by eleven spaces. Other tags keep
                        // the short string.
                        value += blanks;
                    }
                }

                return value;
            }

            /// <summary>
            /// Builds the string list for a text VR and encodes it with B for F; length is the
            /// encoded byte count. Non-string entries are dropped, and a null or non-string single
            /// value gives an empty list.
            /// </summary>
            private byte[] EB(object value, out int length)
            {
                bool fitLength = false;

                // Strings are fitted only for PAD_9_20 or no padding; under any other pad mode
                // they pass through unchanged.
                ValueRepresentationInfo vrInfo = ValueRepresentationTable.Find(this.F);
                // Fixed-length fitting applies only when the VR's padding kind is Padding.PAD_9_20 or zero.
                if (vrInfo.PadMode == Padding.PAD_9_20 || vrInfo.PadMode == 0)
                {
                    fitLength = true;
                }

                System.Collections.Generic.List<string> strings;
                System.Array values = value as System.Array;
                if (values != null)
                {
                    strings = new System.Collections.Generic.List<string>(values.Length);
                    foreach (object item in values)
                    {
                        string text = item as string;
                        if (text != null)
                        {
                            if (fitLength)
                            {
                                text = this.DB(text, vrInfo);
                            }

                            strings.Add(text);
                        }
                    }
                }
                else
                {
                    strings = new System.Collections.Generic.List<string>(1);
                    string text = value as string;
                    if (text != null)
                    {
                        if (fitLength)
                        {
                            text = this.DB(text, vrInfo);
                        }

                        strings.Add(text);
                    }
                }

                byte[] result = this.B.Encode(strings, this.F);
                length = result.Length;
                return result;
            }

            private object FB(object value, out int length)
            {
                object result = null;
                double[] numbers = null;

                length = 0;
                if (value is System.Array)
                {
                    System.Array values = (System.Array)value;
                    try
                    {
                        numbers = new double[values.Length];
                        RAB.O(numbers, 0D);

                        for (int index = 0; index < values.Length; index++)
                        {
                            numbers[index] = System.Convert.ToDouble(values.GetValue(index));
                        }
                    }
                    catch (System.FormatException)
                    {
                    }
                    catch (System.InvalidCastException)
                    {
                    }
                }
                else
                {
                    // A single value that fails conversion leaves numbers as {0}.
                    try
                    {
                        numbers = new double[1];
                        numbers[0] = System.Convert.ToDouble(value);
                    }
                    catch (System.FormatException)
                    {
                    }
                    catch (System.InvalidCastException)
                    {
                    }
                }

                if (numbers != null)
                {
                    // DS becomes invariant-culture text encoded through HB, so 2.5 becomes "2.5"
                    // in any current culture. FL narrows to float at 4 bytes each; FD and every
                    // other VR keep doubles at 8 bytes each, so three values give 12 or 24 bytes.
                    switch (this.F)
                    {
                        case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.DecimalString:
                            string[] texts = new string[numbers.Length];
                            for (int index = 0; index < numbers.Length; index++)
                            {
                                texts[index] = numbers[index].ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                            }

                            result = this.HB(texts, out length);
                            break;

                        case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.FloatingPointSingle:
                            float[] singles = new float[numbers.Length];
                            for (int index = 0; index < numbers.Length; index++)
                            {
                                singles[index] = System.Convert.ToSingle(numbers[index]);
                            }

                            result = singles;
                            length = singles == null ? 0 : singles.Length * 4;
                            break;

                        case ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.FloatingPointDouble:
                        default:
                            result = numbers;
                            length = numbers == null ? 0 : numbers.Length * 8;
                            break;
                    }
                }

                return result;
            }

            /// <summary>
            /// True only for a single boxed integral value of the listed types; arrays, sbyte,
            /// char, floating types and strings give false.
            /// </summary>
            private bool GB(object value)
            {
                bool isInteger = false;

                if (!(value is System.Array))
                {
                    if (value is byte || value is ushort || value is short || value is uint || value is int || value is ulong || value is long)
                    {
                        isInteger = true;
                    }
                }

                return isInteger;
            }

            /// <summary>
            /// Collects strings, and integral values as text, then encodes them through EB; floats,
            /// bools and other objects are dropped. With nothing collected, the result is null and
            /// length stays 0.
            /// </summary>
            private object HB(object value, out int length)
            {
                object result = null;

                // might be string or numeric
                length = 0;
                System.Collections.ArrayList strings = new System.Collections.ArrayList();
                if (value is System.Array)
                {
                    foreach (object item in (System.Array)value)
                    {
                        if (item is string)
                        { // ok simple string
                            strings.Add(item as string);
                        } // ok need to "stringize"
                        else if (this.GB(item))
                        {
                            try
                            {
                                strings.Add(System.Convert.ToString(item));
                            }
                            catch (System.FormatException)
                            { }
                            catch (System.InvalidCastException)
                            { }
                        }
                    }
                }
                else if (value is string)
                { // ok simple string
                    strings.Add(System.Convert.ToString(value as string));
                } // ok need to "stringize"
                else if (this.GB(value))
                {
                    try
                    {
                        strings.Add(System.Convert.ToString(value));
                    }
                    catch (System.FormatException)
                    { }
                    catch (System.InvalidCastException)
                    { }
                }

                if (strings.Count > 0)
                {
                    // EB receives the object[] from ArrayList.ToArray, so its array path runs, and
                    // F still selects how the text is encoded.
                    result = this.EB(strings.ToArray(), out length);
                }

                return result;
            }
        }
    }
}
