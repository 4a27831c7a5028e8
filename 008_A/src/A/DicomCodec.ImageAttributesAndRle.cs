/*
 * Reads DICOM image attributes from a parsed metadata tree, picks a pixel decoder for the transfer
 * syntax, decodes RLE frames, computes per-frame byte offsets, and checks and parses the first
 * data elements of a stream. EL drives UFC: ZO builds a ZFC over the stream EH and calls V; HR
 * copies tag values into the SFC held in AK; FR derives AK.A from bits stored; GR stores a TFC
 * delegate in VD; and JR builds the 256-entry palette CL. BR is the RLE routine. It uses AR to
 * place the stream at frame CR.S, reads a segment offset header, and sends each segment to ZQ, WQ
 * or XQ by channel count and depth. In ZFC, J checks a run of elements, K uses J to probe without
 * moving the stream, and L reads the elements whose VC is 2 into a new metadata tree.
 */
using System;

namespace A
{
    internal partial class DicomCodec : LY
    {
        public partial class UFC : IY
        {
            /// <summary>
            /// Decodes one run-length segment into the page rows. When the decoder's MB flag is
            /// set, one NB call fills raster 0 after a warning is added. Otherwise there is one DB
            /// call per row h, from 0 to CR.C minus 1, each given CR.Z as its length. An
            /// EndOfStreamException becomes a warning and an optional log line instead of
            /// propagating, and the method then returns normally, so BR goes on to its next
            /// segment.
            /// </summary>
            private void ZQ(ImageGear.Core.ImGearRasterPage A, VDB B, DicomFormat.DicomParameters C)
            {
                RunLengthDecoder dDTDecompressorClass = new RunLengthDecoder(C.FD, B, CR.C, CR.Z);

                try
                {
                    if (dDTDecompressorClass.MB)
                    {
                        ImageGear.Core.ImGearWarning.AddWarning(new ImageGear.Core.ImGearWarning(
                            (ImageGear.Core.ImGearErrorCodes)DicomCodec.FO, QHC.B(245780)));

						ImageGear.Core.ImGearArrayRef rasterData = A.DIB.GetRaster(0);
						byte[] data = (byte[])rasterData.Content;

						// Passes the full array length as the count, together with
						// rasterData.Offset, so this single call is given the whole raster 0
						// buffer rather than one row.
						dDTDecompressorClass.NB(B, data, rasterData.Offset, data.Length);
                    }
                    else
                    {
                        // CR.C is the Rows value that HR reads, so a 512-row page makes 512 DB
                        // calls. Raster h is fetched on each pass so that each call gets that
                        // row's own array reference and offset.
                        for (int h = 0; h < CR.C; h++)
                        {
							ImageGear.Core.ImGearArrayRef rasterData = A.DIB.GetRaster(h);
							byte[] data = (byte[])rasterData.Content;

							dDTDecompressorClass.DB(B, data, rasterData.Offset, CR.Z);
                        }
                    }
                }
                catch (System.IO.EndOfStreamException ex1)
                {
                    // The WJ field serves as the warning code here. Logging through MOB happens
                    // only when DicomCodec.EO is set.
                    ImageGear.Core.ImGearWarning.D(
                        (ImageGear.Core.ImGearErrorCodes)WJ, QHC.B(245424));

                    if (DicomCodec.EO)
                    {
                        DicomCodec.MOB(ex1.Message, QHC.B(245511));
                    }
                }
                finally
                {
                    // Runs on every exit path, success or end of stream. BR moves to each
                    // segment's absolute position before the next ZQ call, so this OB(0, 0) call
                    // does not disturb later segments.
                    long y = B.OB(0, 0);
                }
            }

            /// <summary>
            /// Places EH at the data of frame CR.S. It uses the offset table when that table is
            /// non-empty; otherwise it skips whole items one at a time. When CR.L is 0, frameIndex
            /// is -1, which selects the first table entry and runs the skipping loop zero times.
            /// </summary>
            public void AR()
            {
                int H = DicomCodec.POB(EH);

                int frameIndex;

                if (CR.L == 0)
                {
                    frameIndex = -1;
                }
                else
                {
                    frameIndex = CR.S;
                }

                // The first POB result must be -73728. Otherwise the method fails with
                // NoValidData, and the return stops it here if ThrowError comes back instead of
                // throwing.
                if (H != -73728)
                {
                    ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NoValidData, QHC.B(245582));

                    return;
                }

                // tableStart is the stream position just after the table length. Both the table
                // entries and the frame offsets are counted from it.
                uint offsetTableLength = (uint)EH.FC();
                long tableStart = EH.GB;
                long pointer;
                uint item, itemLength;

                if (offsetTableLength != 0)
                {
                    if (frameIndex < 0)
                    {
                        pointer = tableStart;
                    }
                    else
                    {
                        // The table is stepped 4 positions per frame. With offsetTableLength 12,
                        // frameIndex 2 gives pointer tableStart + 8, which passes the check;
                        // frameIndex 3 gives 12, which is rejected.
                        pointer = tableStart + frameIndex * 4;
                    }

                    if ((pointer - tableStart) >= offsetTableLength)
                    {
                        ImageGear.Core.ImGearException.ThrowError(
                            ImageGear.Core.ImGearErrorCodes.NoValidData, QHC.B(245928));

                        return;
                    }

                    // Mode 0 is used with positions built from GB, so the next FC call returns the
                    // table entry for this frame.
                    long z = EH.OB(pointer, (RDB)0);

                    uint frameOffset = (uint)EH.FC();

                    // Frame offsets are counted from the end of the table. With tableStart 1000,
                    // length 12 and entry 5000, the target is 6012.
                    long position = EH.OB((long)(tableStart + offsetTableLength + frameOffset), 0);
                }

                else
                {
                    // item is uint and frameIndex is int, so the comparison is done in long, and
                    // frameIndex -1 gives no passes instead of a huge count. Each pass checks the
                    // marker, takes the item length from FC and skips that length with mode 1, so
                    // BR's following POB check reads the item for frameIndex.
                    for (item = 0; item < frameIndex; item++)
                    {
                        if (DicomCodec.POB(EH) != -73728)
                        {
                            ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NoValidData, QHC.B(245928));

                            return;
                        }

                        itemLength = (uint)EH.FC();

                        long skipped = EH.OB((long)itemLength, (RDB)1);
                    }
                }
            }

            /// <summary>
            /// The RLE decoder that GR stores in VD. After AR places the stream, it checks the
            /// marker and reads the item length. It then reads a header made of a segment count
            /// followed by DicomCodec.FO offset values, each measured from headerStart. End of
            /// stream anywhere in this header gives a warning, an OB(0, 0) call and a return with
            /// nothing decoded.
            /// </summary>
            private void BR(ImageGear.Core.ImGearRasterPage A, DicomFormat.DicomParameters B)
            {
                VDB eH = EH;

                // Sized by WJ. The header loop writes DicomCodec.FO entries, and the decode loop
                // reads segmentCount of them.
                uint[] segmentOffsets = new uint[WJ];

                long headerStart = 0;

                uint segmentCount = 0;

                try
                {
                    AR();

                    // The same -73728 check that AR applies, made again before the segment header
                    // is read.
                    if (DicomCodec.POB(eH) != -73728)
                    {
                        ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NoValidData, QHC.B(245582));
                    }

                    // The item length is read only to get past it. headerStart, taken right after,
                    // is the base for every segment offset.
                    int itemLength = eH.FC();

                    headerStart = eH.GB;
                    segmentCount = (uint)eH.FC();

                    for (int i = 0; i < DicomCodec.FO; i++)
                    {
                        segmentOffsets[i] = (uint)eH.FC();
                    }
                }
                catch (System.IO.EndOfStreamException ex6)
                {
                    ImageGear.Core.ImGearWarning.D((ImageGear.Core.ImGearErrorCodes)WJ, QHC.B(245424));

                    if (DicomCodec.EO)
                    {
                        DicomCodec.MOB(ex6.Message, QHC.B(245511));
                    }

                    long Xa = eH.OB(0, (RDB)0);

                    return;
                }

                for (int segmentIndex = 0; segmentIndex < (int)segmentCount; segmentIndex++)
                {
                    int segment = segmentIndex;
                    // Each segment is reached by an absolute move to headerStart plus its offset.
                    // With headerStart 2000 and offset 64, the segment starts at 2064.
                    long Ya = eH.OB(headerStart + segmentOffsets[segmentIndex], (RDB)0);

                    // A page with one channel of depth below 9 goes to ZQ, which gets no segment
                    // index. Deeper channels go to XQ, and multi-channel pages of depth 8 or less
                    // go to WQ, both with the index.
                    if (A.DIB.ChannelCount == 1)
                    {
                        if (A.DIB.ChannelDepths[0] < 9)
                        {
                            ZQ(A, eH, B);
                        }
                        else
                        {
                            XQ(A, eH, segment, B);
                        }
                    }
                    else
                    {
                        if (A.DIB.ChannelDepths[0] < 9)
                        {
                            WQ(A, eH, segment, B);
                        }
                        else
                        {
                            XQ(A, eH, segment, B);
                        }
                    }
                }

                // After all segments are decoded, three-channel pages deeper than 8 bits get one
                // more pass through YQ over the whole DIB.
                if (A.DIB.ChannelCount == 3)
                {
                    if (A.DIB.ChannelDepths[0] > 8)
                    {
                        YQ(A.DIB);
                    }
                }
            }

            /// <summary>
            /// The attribute set held in AK. AR, GR, JR and ZQ read it through this property once
            /// HR and FR have filled it.
            /// </summary>
            public SFC CR
            {
                get
                {
                    return AK;
                }
            }

            /// <summary>
            /// Returns ZJ, which ZO passes to ZFC.
            /// </summary>
            public RFC DR
            {
                get
                {
                    return ZJ;
                }
            }

            /// <summary>
            /// Replaces XJ, ZJ and AK with new instances, which drops every attribute read earlier.
            /// ZO builds its ZFC from whatever instances exist when it runs, so ZO must come after
            /// this call.
            /// </summary>
            private void ER()
            {
                XJ = new DicomCodec.QFC();
                ZJ = new DicomCodec.RFC();

                AK = new DicomCodec.SFC();
            }

            /// <summary>
            /// Overwrites AK.A from bits stored (AK.F) and the interpretation (AK.B), replacing the
            /// SamplesPerPixel value that HR read. F of 0 gives 0, and F from 9 to 16 gives 1
            /// whatever the interpretation. Any other F gives 1 for MONOCHROME1, MONOCHROME2 or
            /// PALETTE_COLOR and 3 otherwise, so F 8 with YBR_FULL_422 yields 3.
            /// </summary>
            private void FR()
            {
                switch (AK.F)
                {
                    case 0: AK.A = 0; break;

                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                    case 16: AK.A = 1; break;

                    default:
                        if (AK.B == ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.MONOCHROME1
                            || AK.B == ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.MONOCHROME2
                            || AK.B == ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.PALETTE_COLOR)
                        {
                            AK.A = 1;
                        }
                        else
                        {
                            AK.A = 3;
                        }
                        break;
                }
            }

            /// <summary>
            /// Stores in VD the decoder for the transfer syntax in XJ.C. Uncompressed syntaxes
            /// choose by CR.A, which is 0, 1 or 3 after FR. Every JPEG syntax listed uses RQ, both
            /// JPEG 2000 ones use UQ, and RLE uses BR. Any combination no case matches, including
            /// CR.A of 0, leaves VD as it was.
            /// </summary>
            private void GR()
            {
                ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes JBA = XJ.C;

                switch (JBA)
                {
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.IMPLICIT_VR_LE:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.EXPLICIT_VR_LE:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.EXPLICIT_VR_BE:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.DEFAULT:

                        switch (CR.A)
                        {
                            case 1:
                                // One stored bit selects CQ. Otherwise bits allocated (CR.I)
                                // selects DQ for 8, JQ for 9 to 16 and KQ for 32, and any other
                                // width leaves VD unchanged.
                                if (CR.F == 1)
                                {
                                    VD = new UFC.TFC(CQ);

                                }
                                else
                                {
                                    switch (CR.I)
                                    {
                                        case 8:
                                            VD = new UFC.TFC(DQ);
                                            break;

                                        case 9:
                                        case 10:
                                        case 11:
                                        case 12:
                                        case 13:
                                        case 14:
                                        case 15:
                                        case 16:
                                            VD = new UFC.TFC(JQ);
                                            break;

                                        case 32:
                                            VD = new UFC.TFC(KQ);
                                            break;

                                    }
                                }
                                break;

                            // Values 2 and 4 select nothing. FR never yields them, so they matter
                            // only if AK.A is set some other way before GR.
                            case 2:
                            case 4:
                                {
                                    break;
                                }
                            case 3:
                                // For PIXEL_BY_PIXEL, YBR_FULL_422 and YBR_PARTIAL_422 go to MQ
                                // and every other interpretation goes to NQ. Under any other
                                // planar configuration those two are rejected with an error, and
                                // the rest go to PQ.
                                if (CR.R == ImageGear.Formats.DICOM.ImGearDICOMPlanarConfigurations.PIXEL_BY_PIXEL)
                                {
                                    switch (CR.B)
                                    {
                                        case ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.YBR_FULL_422:
                                        case ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.YBR_PARTIAL_422:
                                            VD = new UFC.TFC(MQ);
                                            break;

                                        default:
                                            VD = new UFC.TFC(NQ);
                                            break;
                                    }
                                }
                                else
                                {
                                    switch (CR.B)
                                    {
                                        case ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.YBR_FULL_422:
                                        case ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.YBR_PARTIAL_422:
                                            {
                                                // The message is built with the invariant culture
                                                // from the looked-up format string and the
                                                // interpretation's name. The error code is
                                                // DicomCodec.FO cast to an error code.
                                                string errMsg = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                    QHC.B(246033), CR.B.ToString());
                                                ImageGear.Core.ImGearException.ThrowError((ImageGear.Core.ImGearErrorCodes)DicomCodec.FO, errMsg);
                                                break;
                                            }

                                        default:
                                            VD = new UFC.TFC(PQ);
                                            break;
                                    }
                                }
                                break;
                        }
                        break;

                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_BASELINE_PR_1:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_2_4:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_PR_3_5:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_NONH_PR_6_8:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_NONH_PR_7_9:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_NONH_PR_10_12:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_NONH_PR_11_13:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_PR_14:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_PR_15:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_HIER_PR_16_18:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_EXTENDED_HIER_PR_17_19:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_HIER_PR_20_22:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_SPECTRAL_HIER_PR_21_23:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_HIER_PR_24_26:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_FULL_PROG_HIER_PR_25_27:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_HIER_PR_28:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_HIER_PR_29:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_FIRSTORDER_PR_14:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSY:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS:

                        // Every JPEG transfer syntax in this list, lossy or lossless, shares the
                        // RQ decoder.
                        VD = new UFC.TFC(RQ);
                        break;

                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_2K_LOSSLESS_ONLY:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_2K:

                        VD = new UFC.TFC(UQ);
                        break;

                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.RLE:
                        VD = new UFC.TFC(BR);
                        break;
                }
            }

            /// <summary>
            /// Copies pixel attributes into AK from the subtree under key 7 of YJ.H. Nothing runs,
            /// not even IR, unless that node is a DICOM metadata tree. Each tag is optional: a
            /// missing tag or a non-leaf node leaves its AK field as it was, and an array value
            /// contributes only its first element. Rows, Columns and PhotometricInterpretation are
            /// ignored when stored as arrays.
            /// </summary>
            public void HR()
            {
                ImageGear.Core.ImGearMetadataNode metaTreeNode = YJ.H.Children.LookUp(7);
                if (metaTreeNode is ImageGear.Core.ImGearMetadataTree)
                {
                    if (metaTreeNode.Format == ImageGear.Formats.ImGearMetadataFormats.ImGearMetadataDICOM)
                    {
                        ImageGear.Core.ImGearMetadataTree dicomGrp0008 = (ImageGear.Core.ImGearMetadataTree)metaTreeNode;

                        //Key - (0028, 0002), Key2 - 0x00280002
                        metaTreeNode = dicomGrp0008.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.SamplesPerPixel);
                        if (metaTreeNode is ImageGear.Core.ImGearMetadataLeaf)
                        {
                            ImageGear.Core.ImGearMetadataLeaf dicomOffset = (ImageGear.Core.ImGearMetadataLeaf)metaTreeNode;

                            if (dicomOffset.Data is Array)
                            {
                                Array dicomGroupLength = (Array)dicomOffset.Data;
                                // Convert.ToInt32 accepts a boxed number or a numeric string and
                                // throws when the value cannot be converted, so a malformed value
                                // stops HR at this tag.
                                AK.A = System.Convert.ToInt32(dicomGroupLength.GetValue(0));
                            }
                            else
                            {
                                AK.A = System.Convert.ToInt32(dicomOffset.Data);
                            }
                        }

                        // Key - (0028, 0004), Key2 - 0x00280004
                        metaTreeNode = dicomGrp0008.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.PhotometricInterpretation);
                        if (metaTreeNode is ImageGear.Core.ImGearMetadataLeaf)
                        {
                            ImageGear.Core.ImGearMetadataLeaf dicomOffset = (ImageGear.Core.ImGearMetadataLeaf)metaTreeNode;

                            if (!(dicomOffset.Data is Array))
                            {
                                // The string is mapped through PhotoInterpretationTable. FR, GR
                                // and EL all branch on the result.
                                AK.B = PhotoInterpretationTable.GetInterpretation(
                               System.Convert.ToString(dicomOffset.Data));
                            }
                        }

                        // Key - (0028, 0006), Key2 - 0x00280006
                        metaTreeNode = dicomGrp0008.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.PlanarConfiguration);
                        if (metaTreeNode is ImageGear.Core.ImGearMetadataLeaf)
                        {
                            ImageGear.Core.ImGearMetadataLeaf dicomOffset = (ImageGear.Core.ImGearMetadataLeaf)metaTreeNode;

                            if (dicomOffset.Data is Array)
                            {
                                Array dicomPlanarConfiguration = (Array)dicomOffset.Data;
                                AK.R = (ImageGear.Formats.DICOM.ImGearDICOMPlanarConfigurations)System.Convert.ToInt32(dicomPlanarConfiguration.GetValue(0));
                            }
                            else
                            {
                                AK.R = (ImageGear.Formats.DICOM.ImGearDICOMPlanarConfigurations)System.Convert.ToInt32(dicomOffset.Data);
                            }
                        }

                        // Key - (0028, 0008), Key2 - 0x00280008
                        metaTreeNode = dicomGrp0008.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.NumberOfFrames);
                        if (metaTreeNode is ImageGear.Core.ImGearMetadataLeaf)
                        {
                            ImageGear.Core.ImGearMetadataLeaf dicomOffset = (ImageGear.Core.ImGearMetadataLeaf)metaTreeNode;

                            if (dicomOffset.Data is Array)
                            {
                                Array dicomFrameCount = (Array)dicomOffset.Data;
                                // The frame count. Zero makes AR use frameIndex -1 and makes EL
                                // skip its frame-range warning.
                                AK.L = System.Convert.ToUInt32(dicomFrameCount.GetValue(0));
                            }
                            else
                            {
                                AK.L = System.Convert.ToUInt32(dicomOffset.Data);
                            }
                        }

                        // Key - (0028, 0010), Key2 - 0x00280010
                        metaTreeNode = dicomGrp0008.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.Rows);
                        if (metaTreeNode is ImageGear.Core.ImGearMetadataLeaf)
                        {
                            ImageGear.Core.ImGearMetadataLeaf dicomOffset = (ImageGear.Core.ImGearMetadataLeaf)metaTreeNode;

                            if (dicomOffset.Data is Array)
                            {
                                //Do nothing, Rows should not be an Array
                            }
                            else
                            {
                                AK.C = System.Convert.ToInt32(dicomOffset.Data);
                            }
                        }

                        // Key - (0028, 0011), Key2 - 0x00280011
                        metaTreeNode = dicomGrp0008.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.Columns);
                        if (metaTreeNode is ImageGear.Core.ImGearMetadataLeaf)
                        {
                            ImageGear.Core.ImGearMetadataLeaf dicomOffset = (ImageGear.Core.ImGearMetadataLeaf)metaTreeNode;

                            if (dicomOffset.Data is Array)
                            {
                                //Do nothing, Columns should not be an array
                            }
                            else
                            {
                                AK.D = System.Convert.ToInt32(dicomOffset.Data);
                            }
                        }

                        // Key - (0028, 0100), Key2 - 0x00280100
                        metaTreeNode = dicomGrp0008.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.BitsAllocated);
                        if (metaTreeNode is ImageGear.Core.ImGearMetadataLeaf)
                        {
                            ImageGear.Core.ImGearMetadataLeaf dicomOffset = (ImageGear.Core.ImGearMetadataLeaf)metaTreeNode;

                            if (dicomOffset.Data is Array)
                            {
                                Array dicomBitsAlloc = (Array)dicomOffset.Data;
                                AK.E = AK.I = System.Convert.ToInt32(dicomBitsAlloc.GetValue(0));
                            }
                            else
                            {
                                AK.E = AK.I = System.Convert.ToInt32(dicomOffset.Data);
                            }
                        }

                        // Key - (0028, 0101), Key2 - 0x00280101
                        metaTreeNode = dicomGrp0008.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.BitsStored);
                        if (metaTreeNode is ImageGear.Core.ImGearMetadataLeaf)
                        {
                            ImageGear.Core.ImGearMetadataLeaf dicomOffset = (ImageGear.Core.ImGearMetadataLeaf)metaTreeNode;

                            if (dicomOffset.Data is Array)
                            {
                                Array dicomBitsStored = (Array)dicomOffset.Data;
                                // Bits stored drives FR's choice of AK.A and GR's single-bit case.
                                AK.F = System.Convert.ToInt32(dicomBitsStored.GetValue(0));
                            }
                            else
                            {
                                AK.F = System.Convert.ToInt32(dicomOffset.Data);
                            }
                        }

                        // Key - (0028, 0102), Key2 - 0x00280102
                        metaTreeNode = dicomGrp0008.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.HighBit);
                        if (metaTreeNode is ImageGear.Core.ImGearMetadataLeaf)
                        {
                            ImageGear.Core.ImGearMetadataLeaf dicomOffset = (ImageGear.Core.ImGearMetadataLeaf)metaTreeNode;

                            if (dicomOffset.Data is Array)
                            {
                                Array dicomHighBit = (Array)dicomOffset.Data;
                                AK.G = System.Convert.ToInt32(dicomHighBit.GetValue(0));
                            }
                            else
                            {
                                AK.G = System.Convert.ToInt32(dicomOffset.Data);
                            }
                        }

                        // Key - (0028, 0103), Key2 - 0x00280103
                        metaTreeNode = dicomGrp0008.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.PixelRepresentation);
                        if (metaTreeNode is ImageGear.Core.ImGearMetadataLeaf)
                        {
                            ImageGear.Core.ImGearMetadataLeaf dicomOffset = (ImageGear.Core.ImGearMetadataLeaf)metaTreeNode;

                            if (dicomOffset.Data is Array)
                            {
                                Array dicomPixelRepr = (Array)dicomOffset.Data;
                                AK.H = (ImageGear.Formats.DICOM.ImGearDICOMPixelRepresenations)System.Convert.ToInt32(dicomPixelRepr.GetValue(0));
                            }
                            else
                            {
                                AK.H = (ImageGear.Formats.DICOM.ImGearDICOMPixelRepresenations)System.Convert.ToInt32(dicomOffset.Data);
                            }
                        }

                        //Key - (0028, 0030), Key2 - 0x00280030
                        // Use image pelspacing from Tag (0028,0030).
                        metaTreeNode = dicomGrp0008.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.PixelSpacing);
                        if (metaTreeNode is ImageGear.Core.ImGearMetadataLeaf)
                        {
                            ImageGear.Core.ImGearMetadataLeaf dicomOffset = (ImageGear.Core.ImGearMetadataLeaf)metaTreeNode;

                            if (dicomOffset.Data is Array)
                            {
                                Array dicomImagePelSpacing = (Array)dicomOffset.Data;
                                // Only arrays with at least two values count, the first going into
                                // P and the second into O. For example, [0.5, 0.25] gives P 0.5, O
                                // 0.25 and CENTIMETERS, and the aspect-ratio tag below is then not
                                // read.
                                if (dicomImagePelSpacing.Length > 1)
                                {
                                    AK.P = System.Convert.ToDouble(dicomImagePelSpacing.GetValue(0));
                                    AK.O = System.Convert.ToDouble(dicomImagePelSpacing.GetValue(1));

                                    // When both values are zero, Q is left untouched and the
                                    // fallback below runs.
                                    if ((AK.O != 0) || (AK.P != 0))
                                    {
                                        // A negative value in either slot gives a warning, if a
                                        // handler is attached to AddWarning, and zeroes both
                                        // values, which also lets the fallback below run.
                                        if ((AK.O < 0) || (AK.P < 0))
                                        {
                                            if (ImageGear.Core.ImGearWarning.AddWarning != null)
                                            {
                                                ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.InvalidMetadataParameter,
                                        QHC.B(246195));
                                            }

                                            AK.O = AK.P = 0.0;
                                        }
                                        else
                                        {
                                            AK.Q = ImageGear.Core.ImGearResolutionUnits.CENTIMETERS;
                                        }

                                    }
                                }
                            }
                        }

                        // If Tag (0028,0030) is not present then use Tag (0028,0034).
                        if ((AK.O == 0) && (AK.P == 0))
                        {
                            //Key - (0028, 0034), Key2 - 0x00280034
                            metaTreeNode = dicomGrp0008.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.PixelAspectRatio);
                            // Reached when spacing was absent, had fewer than two values, was zero
                            // or was reset. Negative values are warned about and zeroed the same
                            // way, but unlike the spacing branch, zero values here still set Q to
                            // INCHES.
                            if (metaTreeNode is ImageGear.Core.ImGearMetadataLeaf)
                            {
                                ImageGear.Core.ImGearMetadataLeaf dicomOffset = (ImageGear.Core.ImGearMetadataLeaf)metaTreeNode;

                                if (dicomOffset.Data is Array)
                                {
                                    Array dicomImagerPelSpacing = (Array)dicomOffset.Data;
                                    if (dicomImagerPelSpacing.Length > 1)
                                    {
                                        AK.P = System.Convert.ToDouble(dicomImagerPelSpacing.GetValue(0));
                                        AK.O = System.Convert.ToDouble(dicomImagerPelSpacing.GetValue(1));
                                        if ((AK.O < 0) || (AK.P < 0))
                                        {
                                            if (ImageGear.Core.ImGearWarning.AddWarning != null)
                                            {
                                                ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.InvalidMetadataParameter,
                                    QHC.B(246304));
                                            }

                                            AK.O = AK.P = 0.0;
                                        }
                                        else
                                        {
                                            AK.Q = ImageGear.Core.ImGearResolutionUnits.INCHES;
                                        }
                                    }
                                }
                            }
                        }
                        // Reached only inside the DICOM branch, after all attributes are read, so
                        // palette tables are built only when the subtree exists.
                        IR();
                    }
                }
            }

            /// <summary>
            /// Builds the red, green and blue PaletteLookupTable objects from descriptor and data
            /// tag pairs of the key-7 subtree, passes EH.BC to each, and stores them in AK.T, AK.U
            /// and AK.V. If that node is not a DICOM tree, the three fields keep their earlier
            /// values.
            /// </summary>
            private void IR()
            {
                ImageGear.Core.ImGearMetadataNode metaTreeNode = YJ.H.Children.LookUp(7);

                if (metaTreeNode is ImageGear.Core.ImGearMetadataTree
                    && metaTreeNode.Format == ImageGear.Formats.ImGearMetadataFormats.ImGearMetadataDICOM)
                {
                    AK.T = new PaletteLookupTable((ImageGear.Core.ImGearMetadataTree)metaTreeNode,
                        ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.RedPaletteColorLookupTableDescriptor,
                        ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.RedPaletteColorLookupTableData,
                        EH.BC);
                    AK.U = new PaletteLookupTable((ImageGear.Core.ImGearMetadataTree)metaTreeNode,
                        ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.GreenPaletteColorLookupTableDescriptor,
                        ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.GreenPaletteColorLookupTableData,
                        EH.BC);
                    AK.V = new PaletteLookupTable((ImageGear.Core.ImGearMetadataTree)metaTreeNode,
                        ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.BluePaletteColorLookupTableDescriptor,
                        ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.BluePaletteColorLookupTableData,
                        EH.BC);
                }
            }

            /// <summary>
            /// Fills CL with 256 colours from the three palette tables. This happens only when all
            /// three tables exist, AK.A is 1 and bits allocated (AK.E) is 8. The red table's C
            /// alone selects the conversion for all three channels, entries past a table's D length
            /// become 0, and Reserved is set to 0 in both loops.
            /// </summary>
            private void JR()
            {
                if (AK.T != null)
                {
                    if ((AK.U != null) && (AK.V != null) && (AK.A == 1) && (AK.E == 8))
                    {
                        CL = new ImageGear.Core.ImGearRGBQuad[256];

                        switch (CR.T.C)
                        {
                            // For C of 8, 255 or 4104, each entry is cast to byte without
                            // shifting.
                            case 8:
                            case 255:
                            case 4104:
                                // case 0xFF
                                // case 0x1008

                                for (int k = 0; k < 256; k++)
                                {
                                    CL[k].Red = (byte)(CR.T.D.Length > k ? (byte)CR.T.D[k] : 0);
                                    CL[k].Green = (byte)(CR.U.D.Length > k ? (byte)CR.U.D[k] : 0);
                                    CL[k].Blue = (byte)(CR.V.D.Length > k ? (byte)CR.V.D[k] : 0);
                                    CL[k].Reserved = ((byte)0);
                                }
                                break;

                            // For C of 16, each entry is shifted right by 8 before the cast,
                            // keeping its high byte, so 0xABCD becomes 0xAB.
                            case 16:
                                for (int k = 0; k < 256; k++)
                                {
                                    CL[k].Red = (byte)(CR.T.D.Length > k ? (byte)(CR.T.D[k] >> 8) : 0);
                                    CL[k].Green = (byte)(CR.U.D.Length > k ? (byte)(CR.U.D[k] >> 8) : 0);
                                    CL[k].Blue = (byte)(CR.V.D.Length > k ? (byte)(CR.V.D[k] >> 8) : 0);
                                    CL[k].Reserved = ((byte)0);
                                }
                                break;

                            // Any other C fails with NoValidData after CL has been allocated,
                            // leaving all its entries zero.
                            default:
                                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NoValidData,
                                    QHC.B(246421));
                                break;
                        }
                    }
                }
            }

            /// <summary>
            /// Builds a new ZFC from EH, XJ, DR and CR and calls V with the options in DK. HR reads
            /// YJ.H, so this must run before HR.
            /// </summary>
            public void ZO()
            {
                YJ = new ZFC(EH, XJ, DR, CR);
				YJ.V(DK);
            }

            /// <summary>
            /// Runs ZO, then, unless DK.GD is set, runs HR, FR and GR in that order. The order
            /// matters because FR overwrites the samples value that HR read and GR branches on FR's
            /// result. JR runs only for PALETTE_COLOR.
            /// </summary>
            public void EL()
            {
                ZO();

				if (!DK.GD)
				{
					HR();
					FR();
					GR();

					if (AK.B == ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.PALETTE_COLOR)
					{
						JR();
					}
					// Runs for every image, palette or not, so CR.T, CR.U and CR.V must be
					// non-null here. CL, when JR has built it, keeps the converted colours.
					CR.T.D = null;
					CR.U.D = null;
					CR.V.D = null;

					// Warns when the frame index CR.S that AR uses is not below the frame count.
					// With CR.L 3, an index of 3 or more warns, and a count of 0 skips the test.
					if (CR.L != 0)
					{
						if ((CR.L) <= (CR.S))
						{
							ImageGear.Core.ImGearWarning.D((ImageGear.Core.ImGearErrorCodes)WJ, QHC.B(246514));
						}
					}
				}
            }

            public override ImageGear.Formats.ImGearCompressions ZK
            {
                get
                {
                    return XJ.K;
                }
            }

            /// <summary>
            /// Signature shared by every decoder that GR can store in VD, including BR.
            /// </summary>
            public delegate void TFC(ImageGear.Core.ImGearRasterPage page, DicomFormat.DicomParameters opts);
        }

        private class VFC : KY
        {
            private VDB K;

            public VFC(VDB A)
            {
                K = A;
            }

            public void Q()
            {
                pageMetadata = new ImageGear.Core.ImGearMetadataTree(
                    ImageGear.Formats.ImGearMetadataFormats.ImGearMetadataDICOM, 48);
            }

            /// <summary>
            /// Fills pageOffsets with one start position per frame. It builds its own UFC on K and
            /// runs only ZO and HR, so CR.A here is the SamplesPerPixel value, not FR's derived
            /// one. The length check fails with NoValidData unless KB accepts J plus the frame
            /// count.
            /// </summary>
            public void X(DicomFormat.DicomParameters A)
            {
                int[] array = new int[1];

                UFC dDTOpenClass = new UFC(K);

                dDTOpenClass.DK = A;

                //load misc info;
                dDTOpenClass.ZO();

                //get photometric info;
                dDTOpenClass.HR();

                // every frame holds at least one byte of pixel data after the pixel data offset
                if (!K.KB((long)dDTOpenClass.CR.J + dDTOpenClass.CR.L))
                {
                    ImageGear.Core.ImGearException.ThrowError(
                        ImageGear.Core.ImGearErrorCodes.NoValidData, QHC.B(245928));

                    return;
                }

                // Offset i is J + i * rows * columns * samples * bits allocated / 8, computed in
                // long because the first factor is long and then cast to int. With J 1000, a 512
                // by 512 image, one sample and 16 bits, each frame is 524288 bytes and frame 1
                // starts at 525288. A frame count of 0 gives an empty array.
                array = new int[dDTOpenClass.CR.L];
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = (int)((long)dDTOpenClass.CR.J + (long)i * dDTOpenClass.CR.C * dDTOpenClass.CR.D *
                    dDTOpenClass.CR.A * dDTOpenClass.CR.I / 8);
                }

                pageOffsets = array;
            }
        }

        internal partial class ZFC
        {
            /// <summary>
            /// Warning code that J reports when reading an element hits end of stream.
            /// </summary>
            private const int EndOfStreamWarning = 16;

            private ImageGear.Core.ImGearMetadataTree A;

            /// <summary>
            /// The stream used for every element read in J and L and handed to PFC in I.
            /// </summary>
            private VDB B;

            private QFC C;

            private RFC D;

            private SFC E;

            /// <summary>
            /// Parameters are shifted one letter from the fields they fill: A goes to B, B to C, C
            /// to D and D to E.
            /// </summary>
            public ZFC(VDB A, QFC B, RFC C, SFC D)
            {
                this.A = null;
                this.B = A;
                this.C = B;
                this.D = C;
                this.E = D;
            }

            public SFC F
            {
                get
                {
                    return E;
                }
            }

            public RFC G
            {
                get
                {
                    return D;
                }
            }

            public ImageGear.Core.ImGearMetadataTree H
            {
                get
                {
                    return this.A;
                }
            }

            /// <summary>
            /// Hands the uint A, the stream, the NumberOfFrames tag, the leaf's native value
            /// representation and C.J to a PFC, then calls its Z. Inside this method A is the
            /// parameter and this.A is the tree, and the local E hides the SFC field. Nothing
            /// happens unless key 7 holds a tree with a NumberOfFrames leaf whose NativeType is a
            /// DICOM value representation.
            /// </summary>
            public void I(uint A)
            {
                ImageGear.Core.ImGearMetadataNode dictTreeNode;

                //Get metadata tree
                dictTreeNode = this.A.Children.LookUp(7);

                if (dictTreeNode != null && dictTreeNode is ImageGear.Core.ImGearMetadataTree)
                {
                    //Update the tree
                    dictTreeNode = ((ImageGear.Core.ImGearMetadataTree)dictTreeNode).Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.NumberOfFrames);
                    if (dictTreeNode != null && dictTreeNode is ImageGear.Core.ImGearMetadataLeaf)
                    {
                        ImageGear.Core.ImGearMetadataLeaf dictLeafNode = (ImageGear.Core.ImGearMetadataLeaf)dictTreeNode;

                        if (dictLeafNode.NativeType is ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations)
                        {
                            PFC E = new PFC(B, (int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.NumberOfFrames,
                            (ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations)dictLeafNode.NativeType,
                                       A, C.J);
                            E.Z();
                        }
                    }
                }
            }

            /// <summary>
            /// Reads B elements in a row and returns true only if each passes. A and C are flags
            /// passed to every DD read and also steer the checks; the stream is this.B. Every
            /// element needs a group VC no lower than the previous one and at most 0x7FFF, and an
            /// even RC. With C false, VC must also be at least 1, and with A true, NC must equal
            /// PC. A count of 0 returns false.
            /// </summary>
            public bool J(bool A, int B, bool C)
            {
                bool result = false;
                ushort firstGroup = 0;
                ushort firstElement = 0;
                bool duplicate = false;
                bool zeroLength = false;
                ushort lastGroup = 0;

                YFC element = new YFC(this.B, D);

                for (int index = 0; index < B; index++)
                {
                    element.DD(A, C);

                    // The first element's group and WC are kept for the duplicate test on the
                    // second element.
                    if (index == 0)
                    { // if the first component
                        firstGroup = element.VC;
                        firstElement = element.WC;
                    }

                    else if (index == 1)
                    { // else if second component
                        // Applies only when C is set and the first group is 0. A second element in
                        // that same group whose WC is not above the first's, such as 0x10 followed
                        // by 0x10, marks a duplicate.
                        if (C && (firstGroup == 0))
                        {
                            if (firstGroup == element.VC)
                            {
                                if (firstElement >= element.WC)
                                {
                                    duplicate = true;
                                }
                            }
                        }

                        // With C set, a second element whose UC is 0 marks zeroLength. Both flags
                        // take effect only after the loop, where they turn a passing result into
                        // false.
                        if (C && (element.UC == 0))
                        {
                            zeroLength = true;
                        }
                    }

                    if (!C && (element.VC < 1))
                    {
                        if (DicomCodec.EO)
                        {
                            DicomCodec.MOB(QHC.B(246545), System.Convert.ToString(element.VC, 10));
                        }
                        result = false;
                        break;
                    }//if not first component to start with group 0

                    // Groups must not decrease: the sequence 2, 2, 8 passes, while 8 followed by 2
                    // fails on the second element.
                    if (lastGroup > element.VC)
                    {
                        if (DicomCodec.EO)
                        {
                            DicomCodec.MOB(QHC.B(246650));
                        }
                        result = false;
                        break;
                    }//if not ascending order

                    lastGroup = element.VC;

                    try
                    {
                        if ((element.VC > 0x7FFF) || (element.RC & 1) > 0)
                        {
                            if (DicomCodec.EO)
                            {
                                DicomCodec.MOB(QHC.B(246743));
                            }

                            result = false;
                            break;
                        }//if

                        else if (A)
                        {
                            if ((element.NC == element.PC))
                            {
                                result = true;
                            }
                            else
                            {
                                if (DicomCodec.EO)
                                {
                                    DicomCodec.MOB(QHC.B(246810));
                                }

                                result = false;
                                break;
                            }//else
                        }//else
                        else
                        {
                            result = true;
                        }//else

                        // A passing element is skipped by RC with mode 1, but only after KB
                        // accepts GB + RC. An element whose end KB rejects ends the check with
                        // false.
                        if (result)
                        {
                            if (!this.B.KB(this.B.GB + element.RC))
                            {
                                result = false;
                                break;
                            }

                            this.B.OB((long)element.RC, (RDB)1);
                        }//if()
                    }//try
                    catch (System.IO.EndOfStreamException ex)
                    {
                        // End of stream is reported with code 16, and the loop continues with the
                        // next index. result keeps whatever value it held when the exception was
                        // thrown.
                        ImageGear.Core.ImGearWarning.D((ImageGear.Core.ImGearErrorCodes)EndOfStreamWarning, QHC.B(246897));

                        if (DicomCodec.EO)
                        {
                            DicomCodec.MOB(ex.Message, QHC.B(246990));
                        }
                    }//catch
                }

                if ((result && duplicate))
                {
                    if (DicomCodec.EO)
                    {
                        DicomCodec.MOB(QHC.B(247067));
                    }

                    result = false;
                }

                if (result && zeroLength)
                {
                    if (DicomCodec.EO)
                    {
                        DicomCodec.MOB(QHC.B(247164));
                    }
                    result = false;
                }
                return (result);
            }

            /// <summary>
            /// Runs J on three elements with A true and C false, then moves back to the saved GB
            /// with mode 0, so the caller's position is unchanged. L uses the result as its
            /// explicitVr flag.
            /// </summary>
            private bool K()
            {
                long offset = B.GB;
                bool rt = J(true, 3, false);
                long restored = B.OB(offset, (RDB)0);
                return (rt);
            }

            /// <summary>
            /// Reads up to 10 elements with CD into a new DICOM metadata tree through O. It stops
            /// early at a StatusKind of First or Third, at the first element whose VC is not 2,
            /// when WC goes down, or once the bytes read after the group length element equal that
            /// element's value. The TransferSyntaxUID string is handed to C.H along the way.
            /// </summary>
            private ImageGear.Core.ImGearMetadataTree L()
            {
                bool explicitVr = K();
                bool hasGroupLength = false;
                int groupLength = 0;
                long groupStart = 0;
                bool done = false;
                ushort lastElement = 0;
                long elementStart = 0;

                YFC element = new YFC(B, D);

                ImageGear.Core.ImGearMetadataTree dDTMetaDataTree = new ImageGear.Core.ImGearMetadataTree(
                   ImageGear.Formats.ImGearMetadataFormats.ImGearMetadataDICOM, 6);

                for (int index = 0; (index < 10) && !done; index++)
                {
                    elementStart = B.GB;

                    element.CD(explicitVr);
                    done = (element.MC == StatusKind.Third) || (element.MC == StatusKind.First);

                    if (!done)
                    {
                        // An element with another VC ends the loop, and the stream moves back by
                        // the distance read since elementStart, with mode 1, leaving that element
                        // unread. A drop in WC below ends the loop without moving back.
                        if (element.VC != 2)
                        {
                            done = true;
                            B.OB(-(B.GB - elementStart), (RDB)1);
                        }

                        // groupStart is the position after the group length element. With
                        // groupLength 190, the loop breaks once 190 more bytes have been read.
                        if (element.SC == ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.FileMetaInformationGroupLength)
                        {
                            hasGroupLength = true;
                            groupLength = System.Convert.ToInt32(element.OC);
                            groupStart = B.GB;
                        }
                        else if (element.SC == ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.TransferSyntaxUID)
                        {
                            // The cast requires OC to hold a string for this tag; any other type
                            // throws InvalidCastException.
                            string transferSyntax = (string)element.OC;
                            C.H(transferSyntax);
                        }

                        if (lastElement > element.WC)
                        {
                            done = true;
                        }
                    }

                    // Every element that reaches this point is added, including the group length
                    // element itself.
                    if (!done)
                    {
                        O(dDTMetaDataTree, element);

                        if (hasGroupLength && ((B.GB - groupStart) == groupLength))
                        {
                            break;
                        }
                    }

                    // Updated even on the stopping pass. The first comparison is against 0, which
                    // no ushort WC is below, so the first element never ends the loop this way.
                    lastElement = element.WC;
                }
                return dDTMetaDataTree;
            }
        }
    }
}
