/*
 * Runs the DICOM read for XFC and derives the decoding setup from it. EL calls ZO, which builds a
 * CGC over EH that shares XJ, ZJ and AK. It then calls HR to copy image attributes from that
 * reader's tree into AK, and FR to derive the channel count. GR chooses the decoder VD from the
 * transfer syntax and that layout, and JR builds a 256-entry palette for palette-color images. BR
 * is the RLE decoder GR can choose: it reads segment offsets and sends each segment to a
 * depth-specific routine. YFC reuses ZO and HR on a fresh XFC to compute one byte offset per
 * frame.
 */
using System;
using System.Globalization;

namespace A
{
    internal partial class FGC : LY
    {
        public partial class XFC : IY
        {
            #region CODEC_DELEGATE
            /// <summary>
            /// BR has exactly this signature: a raster page plus the NFC.MFC options.
            /// </summary>
            public delegate void WFC(ImageGear.Core.ImGearRasterPage page, NFC.MFC opts);
            #endregion CODEC_DELEGATE

            #region PROPERTIES_PUBLIC

            /// <summary>
            /// The VFC held in AK. HR, FR and IR fill it, GR, JR and EL read it, and YFC uses it to
            /// compute frame offsets.
            /// </summary>
            public FGC.VFC CR
            {
                get { return AK; }
            }

            public FGC.UFC DR
            {
                get { return ZJ; }
            }

            #endregion

            #region PRIVATE_METHODS

            /// <summary>
            /// Reads a segment count, capped at WJ, the length of segmentOffsets, and then FGC.FO
            /// offsets. Each offset is added to headerStart, so an offset of 64 with headerStart
            /// 1000 positions at 1064. Single-channel data of up to 8 bits goes to ZQ, which gets
            /// no segment index. Deeper data of any channel count goes to XQ, and multichannel data
            /// of up to 8 bits goes to WQ. An end of stream while reading the header adds a
            /// warning, passes 0 with UDB.Begin to stream.OB and returns without decoding.
            /// </summary>
            private void BR(ImageGear.Core.ImGearRasterPage A, NFC.MFC B)
            {
                YDB stream = EH;
                uint[] segmentOffsets = new uint[WJ];
                long headerStart = 0;
                uint segmentCount = 0;

                try
                {
                    AR();
                    // Item tag (FFFE,E000) must precede the run-length header.
                    if (FGC.POB(stream) != -73728)
                    {
                        ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_METAINFO, THC.B(245582));
                    }
                    // The first FC value after the tag is not used. headerStart is taken after it,
                    // at the field read into segmentCount, and every segment offset is added to
                    // it.
                    stream.FC();
                    headerStart = stream.GB;
                    segmentCount = (uint)stream.FC();
                    // Capping keeps the decode loop inside segmentOffsets: a count larger than WJ
                    // decodes only WJ segments.
                    if (segmentCount > segmentOffsets.Length)
                    {
                        segmentCount = (uint)segmentOffsets.Length;
                    }
                    for (int i = 0; i < FGC.FO; i++)
                    {
                        segmentOffsets[i] = (uint)stream.FC();
                    }
                }
                catch (System.IO.EndOfStreamException Ex)
                {
                    ImageGear.Core.ImGearWarning.D((ImageGear.Core.ImGearErrorCodes)WJ, THC.B(245424));
                    if (FGC.EO)
                        FGC.MOB(Ex.Message, THC.B(245511));
                    stream.OB(0, UDB.Begin);
                    return;
                }

                ImageGear.Core.ImGearPage page = A;
                for (int segment = 0; segment < segmentCount; segment++)
                {
                    stream.OB(headerStart + segmentOffsets[segment], UDB.Begin);
                    if (page.DIB.ChannelCount == 1)
                    {
                        if (page.DIB.ChannelDepths[0] < 9)
                        {
                            ZQ(A, stream, B);
                        }
                        else
                        {
                            XQ(A, stream, segment, B);
                        }
                    }
                    else if (page.DIB.ChannelDepths[0] < 9)
                    {
                        WQ(A, stream, segment, B);
                    }
                    else
                    {
                        XQ(A, stream, segment, B);
                    }
                }

                // Only after all segments are decoded do three-channel images deeper than 8 bits
                // pass their DIB to YQ.
                if (page.DIB.ChannelCount == 3)
                {
                    if (page.DIB.ChannelDepths[0] > 8)
                    {
                        YQ(page.DIB);
                    }
                }
            }

            /// <summary>
            /// Creates fresh TFC, UFC and VFC objects in XJ, ZJ and AK, the three that ZO later
            /// hands to CGC and that CR and DR return.
            /// </summary>
            private void ER()
            {
                XJ = new FGC.TFC();
                ZJ = new FGC.UFC();
                AK = new FGC.VFC();
            }

            /// <summary>
            /// Sets AK.A from AK.F. A value of 0 gives 0, and 9 to 16 gives 1. Any other value,
            /// including 1 to 8, gives 1 for MONOCHROME1, MONOCHROME2 or PALETTE_COLOR and 3 for
            /// any other interpretation. This overwrites the SamplesPerPixel value HR stored in
            /// AK.A, so BitsStored 12 forces 1 even when the file says 3.
            /// </summary>
            private void FR()
            {
                switch (AK.F)
                {
                    case 0:
                        AK.A = 0;
                        break;
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                        AK.A = 1;
                        break;
                    default:
                        {
                            if ((AK.B == ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.MONOCHROME1) ||
                                 (AK.B == ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.MONOCHROME2) ||
                                 (AK.B == ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.PALETTE_COLOR))
                            {
                                AK.A = 1;
                            }
                            else
                            {
                                AK.A = 3;
                            }
                        }
                        break;
                }
            }

            /// <summary>
            /// Chooses VD from XJ.C. For the uncompressed syntaxes the choice depends on CR.A. With
            /// 1, a CR.F of 1 picks CQ; otherwise a CR.I of 8, 9 to 16 or 32 picks DQ, JQ or KQ.
            /// With 3, the planar configuration and the YBR 4:2:2 interpretations pick MQ, NQ or
            /// PQ. Every JPEG syntax uses RQ, both JPEG 2000 syntaxes use UQ, and RLE uses BR. Any
            /// other syntax, or a case with no branch such as CR.A of 1 with CR.I of 24, leaves VD
            /// as it was.
            /// </summary>
            private void GR()
            {
                switch (XJ.C)
                {
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.IMPLICIT_VR_LE:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.EXPLICIT_VR_LE:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.EXPLICIT_VR_BE:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.DEFAULT:
                        switch (CR.A)
                        {
                            case 1:
                                {
                                    if (CR.F == 1)
                                    {
                                        VD = CQ;
                                    }
                                    else if (CR.I == 8)
                                    {
                                        VD = DQ;
                                    }
                                    else if ((CR.I > 8) && (CR.I < 17))
                                    {
                                        VD = JQ;
                                    }
                                    else if (CR.I == 32)
                                    {
                                        VD = KQ;
                                    }
                                }
                                break;
                            case 3:
                                {
                                    // With planar configuration 0, the 4:2:2 YBR interpretations
                                    // go to MQ. With any other planar value those interpretations
                                    // throw, using FGC.FO cast as the error code, while other
                                    // interpretations go to PQ.
                                    if ((int)CR.R == 0)
                                    {
                                        if ((CR.B == ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.YBR_FULL_422) ||
                                            (CR.B == ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.YBR_PARTIAL_422))
                                        {
                                            VD = MQ;
                                        }
                                        else
                                        {
                                            VD = NQ;
                                        }
                                    }
                                    else
                                    {
                                        if ((CR.B == ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.YBR_FULL_422) ||
                                            (CR.B == ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.YBR_PARTIAL_422))
                                        {
                                            string tmpEx = String.Format(CultureInfo.InvariantCulture, THC.B(246033), CR.B.ToString());
                                            ImageGear.Core.ImGearException.ThrowError((ImageGear.Core.ImGearErrorCodes)FGC.FO, tmpEx);
                                        }
                                        else
                                        {
                                            VD = PQ;
                                        }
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
                        VD = RQ;
                        break;
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_2K:
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.JPEG_2K_LOSSLESS_ONLY:
                        VD = UQ;
                        break;
                    case ImageGear.Formats.DICOM.ImGearDICOMTransferSyntaxes.RLE:
                        VD = BR;
                        break;
                }
            }

            /// <summary>
            /// Copies image attributes from the DataSet subtree of YJ.H into AK, and does nothing
            /// if that node is missing or not DICOM. Each attribute is read only when its node is a
            /// leaf, and array data contributes its first entry. Rows and Columns are read only
            /// from non-array data, and Photometric Interpretation is passed to PGC.B only when it
            /// is not an array. A missing attribute leaves AK's earlier value in place, and IR runs
            /// last.
            /// </summary>
            public void HR()
            {
                ImageGear.Core.ImGearMetadataLeaf leaf = null;	// Holder leaf for including getting more information.

                // Get the image data.
                ImageGear.Core.ImGearMetadataNode node = YJ.H.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagGroups.DataSet);
                if (((node is ImageGear.Core.ImGearMetadataTree)) &&
                    (node.Format == ImageGear.Formats.ImGearMetadataFormats.DICOM))
                {
                    ImageGear.Core.ImGearMetadataTree ImageDataNode = (ImageGear.Core.ImGearMetadataTree)node;

                    // Samples per Pixel.
                    node = ImageDataNode.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.SamplesPerPixel);
                    if ((node is ImageGear.Core.ImGearMetadataLeaf))
                    {
                        leaf = (ImageGear.Core.ImGearMetadataLeaf)node;
                        if (leaf.Data is System.Array)
                        {
                            Array holderArray = (Array)leaf.Data;
                            AK.A = Convert.ToInt32(holderArray.GetValue(0));
                        }
                        else
                        {
                            AK.A = Convert.ToInt32(leaf.Data);
                        }
                    }

                    // Photometric Interpretation
                    node = ImageDataNode.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.PhotometricInterpretation);
                    if ((node is ImageGear.Core.ImGearMetadataLeaf))
                    {
                        leaf = (ImageGear.Core.ImGearMetadataLeaf)node;

                        System.Array photoArray = null;
                        if (leaf.Data is System.Array)
                        {
                            photoArray = (System.Array)leaf.Data;
                        }
                        if (photoArray == null)
                        {
                            AK.B = PGC.B(Convert.ToString(leaf.Data));
                        }
                    }

                    // Planar Configuration
                    node = ImageDataNode.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.PlanarConfiguration);
                    if ((node is ImageGear.Core.ImGearMetadataLeaf))
                    {
                        leaf = (ImageGear.Core.ImGearMetadataLeaf)node;
                        if (leaf.Data is System.Array)
                        {
                            Array holderArray = (Array)leaf.Data;
                            AK.R = (ImageGear.Formats.DICOM.ImGearDICOMPlanarConfigurations)(Convert.ToInt32(holderArray.GetValue(0)));
                        }
                        else
                        {
                            AK.R = (ImageGear.Formats.DICOM.ImGearDICOMPlanarConfigurations)(Convert.ToInt32(leaf.Data));
                        }
                    }

                    // Number of Frames
                    node = ImageDataNode.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.NumberOfFrames);
                    if ((node is ImageGear.Core.ImGearMetadataLeaf))
                    {
                        leaf = (ImageGear.Core.ImGearMetadataLeaf)node;
                        if (leaf.Data is System.Array)
                        {
                            Array holderArray = (Array)leaf.Data;
                            AK.L = Convert.ToUInt32(holderArray.GetValue(0));
                        }
                        else
                        {
                            AK.L = Convert.ToUInt32(leaf.Data);
                        }
                    }

                    // Rows
                    node = ImageDataNode.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.Rows);
                    if ((node is ImageGear.Core.ImGearMetadataLeaf))
                    {
                        leaf = (ImageGear.Core.ImGearMetadataLeaf)node;
                        if (!(leaf.Data is System.Array))
                        {
                            AK.C = Convert.ToInt32(leaf.Data);
                        }
                    }

                    // Columns
                    node = ImageDataNode.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.Columns);
                    if ((node is ImageGear.Core.ImGearMetadataLeaf))
                    {
                        leaf = (ImageGear.Core.ImGearMetadataLeaf)node;
                        if (!(leaf.Data is System.Array))
                        {
                            AK.D = Convert.ToInt32(leaf.Data);
                        }
                    }

                    // Bits Allocated
                    node = ImageDataNode.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.BitsAllocated);
                    if ((node is ImageGear.Core.ImGearMetadataLeaf))
                    {
                        leaf = (ImageGear.Core.ImGearMetadataLeaf)node;
                        if (leaf.Data is System.Array)
                        {
                            Array holderArray = (Array)leaf.Data;
                            AK.E = AK.I = Convert.ToInt32(holderArray.GetValue(0));
                        }
                        else
                        {
                            AK.E = AK.I = Convert.ToInt32(leaf.Data);
                        }
                    }

                    // Bits Stored
                    node = ImageDataNode.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.BitsStored);
                    if ((node is ImageGear.Core.ImGearMetadataLeaf))
                    {
                        leaf = (ImageGear.Core.ImGearMetadataLeaf)node;
                        if (leaf.Data is System.Array)
                        {
                            Array holderArray = (Array)leaf.Data;
                            AK.F = Convert.ToInt32(holderArray.GetValue(0));
                        }
                        else
                        {
                            AK.F = Convert.ToInt32(leaf.Data);
                        }
                    }

                    // High Bit this may not exist, but.
                    node = ImageDataNode.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.HighBit);
                    if ((node is ImageGear.Core.ImGearMetadataLeaf))
                    {
                        leaf = (ImageGear.Core.ImGearMetadataLeaf)node;
                        if (leaf.Data is System.Array)
                        {
                            Array holderArray = (Array)leaf.Data;
                            AK.G = Convert.ToInt32(holderArray.GetValue(0));
                        }
                        else
                        {
                            AK.G = Convert.ToInt32(leaf.Data);
                        }
                    }

                    // Pixel Representation
                    node = ImageDataNode.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.PixelRepresentation);
                    if ((node is ImageGear.Core.ImGearMetadataLeaf))
                    {
                        leaf = (ImageGear.Core.ImGearMetadataLeaf)node;
                        if (leaf.Data is System.Array)
                        {
                            Array holderArray = (Array)leaf.Data;
                            AK.H = (ImageGear.Formats.DICOM.ImGearDICOMPixelRepresenations)(Convert.ToInt32(holderArray.GetValue(0)));
                        }
                        else
                        {
                            AK.H = (ImageGear.Formats.DICOM.ImGearDICOMPixelRepresenations)(Convert.ToInt32(leaf.Data));
                        }
                    }

                    // Pixel Spacing
                    node = ImageDataNode.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.PixelSpacing);
                    if ((node is ImageGear.Core.ImGearMetadataLeaf))
                    {
                        leaf = (ImageGear.Core.ImGearMetadataLeaf)node;
                        if (leaf.Data is System.Array)
                        {
                            Array holderArray = (Array)leaf.Data;
                            // A single spacing value is ignored; only two or more entries are
                            // used. A pair with any negative entry is zeroed with a warning, and
                            // any other pair with a nonzero entry sets the units to meters. A 0\0
                            // pair sets no units and lets the aspect ratio below be tried.
                            if (holderArray.Length > 1)
                            {
                                // First is Row spacing, second is column spacing.
                                AK.P = Convert.ToDouble(holderArray.GetValue(0));
                                AK.O = Convert.ToDouble(holderArray.GetValue(1));

                                // Metric then we can change resolutions.
                                if ((AK.O != 0) || (AK.P != 0))
                                {
                                    if ((AK.O < 0) || (AK.P < 0))
                                    {
                                        if (ImageGear.Core.ImGearWarning.AddWarning != null)
                                        {
                                            ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.UNCOMMON_CODEC_DATA, THC.B(246195));
                                        }
                                        AK.O = 0.0; AK.P = 0.0;
                                    }
                                    else
                                    {
                                        AK.Q = ImageGear.Core.ImGearResolutionUnits.METERS;
                                    }
                                }
                            }
                        }
                    }

                    // Pixel Aspect Ratio
                    if ((AK.O == 0) && (AK.P == 0))
                    {
                        // Consulted only when spacing left both O and P at zero. A pair such as
                        // 4\3 stores P=4 and O=3 as a unitless NO_ABS ratio, and a negative entry
                        // zeroes both values with a warning.
                        node = ImageDataNode.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.PixelAspectRatio);
                        if ((node is ImageGear.Core.ImGearMetadataLeaf))
                        {
                            leaf = (ImageGear.Core.ImGearMetadataLeaf)node;
                            if (leaf.Data is System.Array)
                            {
                                Array holderArray = (Array)leaf.Data;
                                if (holderArray.Length > 1)
                                {
                                    AK.P = Convert.ToDouble(holderArray.GetValue(0));
                                    AK.O = Convert.ToDouble(holderArray.GetValue(1));

                                    if ((AK.O < 0) || (AK.P < 0))
                                    {
                                        if (ImageGear.Core.ImGearWarning.AddWarning != null)
                                        {
                                            ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.UNCOMMON_CODEC_DATA, THC.B(246304));
                                        }
                                        AK.O = 0.0; AK.P = 0.0;
                                    }
                                    else
                                    {
                                        AK.Q = ImageGear.Core.ImGearResolutionUnits.NO_ABS;
                                    }
                                }
                            }
                        }
                    }

                    IR();
                }
            }

            /// <summary>
            /// Builds AK.T, AK.U and AK.V as OFC objects from the red, green and blue descriptor
            /// and data tags, each also given EH.BC. It runs only when HR found a DICOM DataSet
            /// node, and EL later reads all three without a null check.
            /// </summary>
            private void IR()            // Detects color type here for real
            {
                ImageGear.Core.ImGearMetadataNode node = YJ.H.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagGroups.DataSet);
                if (((node is ImageGear.Core.ImGearMetadataTree)) &&
                     (node.Format == ImageGear.Formats.ImGearMetadataFormats.DICOM))
                {
                    ImageGear.Core.ImGearMetadataTree ImageDataNode = (ImageGear.Core.ImGearMetadataTree)node;

                    // LUT values for the Red.
                    AK.T = new OFC(ImageDataNode, ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.RedPaletteColorLookupTableDescriptor,
                        ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.RedPaletteColorLookupTableData, EH.BC);

                    // LUT values for the Green.
                    AK.U = new OFC(ImageDataNode, ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.GreenPaletteColorLookupTableDescriptor,
                        ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.GreenPaletteColorLookupTableData, EH.BC);

                    // LUT values for the Blue.
                    AK.V = new OFC(ImageDataNode, ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.BluePaletteColorLookupTableDescriptor,
                        ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.BluePaletteColorLookupTableData, EH.BC);
                }
            }

            /// <summary>
            /// Fills the base palette CL only when the green and blue tables also exist, AK.A is 1
            /// and AK.E is 8. The red table's C value picks the conversion. With 8, 255 or 4104,
            /// each entry is cast straight to a byte. With 16, the high byte is kept, so 0x3F80
            /// becomes 0x3F. Any other value throws. Entries beyond a table's length become 0.
            /// </summary>
            private void JR()
            {
                if (AK.T != null)		// One of them must have existed.  The others may or may not have existed. if they don't exist, there isn't anything special to do.
                {
                    // The Red exists so we need to do something.
                    if ((AK.U != null) &&
                        ((AK.V != null) &&
                        ((AK.A == 1) &&
                        (AK.E == 8))))
                    {
                        base.CL = new ImageGear.Core.ImGearRGBQuad[256];

                        switch (CR.T.C)
                        {
                            case 8:
                            case 255:
                            case 4104:
                                for (int i = 0; i < 256; i++)
                                {
                                    base.CL[i].Red = (CR.T.D.Length > i ? (byte)(CR.T.D[i]) : (byte)0);
                                    base.CL[i].Green = (CR.U.D.Length > i ? (byte)(CR.U.D[i]) : (byte)0);
                                    base.CL[i].Blue = (CR.V.D.Length > i ? (byte)(CR.V.D[i]) : (byte)0);
                                    base.CL[i].Reserved = (byte)0;
                                }
                                break;
                            case 16:
                                for (int i = 0; i < 256; i++)
                                {
                                    base.CL[i].Red = (CR.T.D.Length > i ? (byte)(CR.T.D[i] >> 8) : (byte)0);
                                    base.CL[i].Green = (CR.U.D.Length > i ? (byte)(CR.U.D[i] >> 8) : (byte)0);
                                    base.CL[i].Blue = (CR.V.D.Length > i ? (byte)(CR.V.D[i] >> 8) : (byte)0);
                                    base.CL[i].Reserved = (byte)0;
                                }
                                break;
                            default:
                                {
                                    ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_METAINFO, THC.B(246421));
                                }
                                break;
                        }
                    }
                }
            }

            /// <summary>
            /// Stores the new CGC in YJ before calling V with DK. HR and IR then read YJ.H, so this
            /// must run before them.
            /// </summary>
            public void ZO()
            {
                YJ = new CGC(EH, XJ, DR, CR);
                YJ.V(DK);
            }

            /// <summary>
            /// The order matters. HR must fill AK first, FR then overwrites AK.A from the bits
            /// stored, and GR reads that result together with XJ. JR runs only for PALETTE_COLOR,
            /// and when DK.GD is set none of these steps run.
            /// </summary>
            public void EL()
            {
                ZO();

                // Print Image.
                if (DK.GD == false)
                {
                    HR(); FR(); GR();

                    if (AK.B == ImageGear.Formats.DICOM.ImGearDICOMPhotoInterpretations.PALETTE_COLOR)
                    {
                        JR();
                    }
                    // The LUT data is dropped right after JR has copied what it needs into CL.
                    // This line depends on IR having created all three OFC objects.
                    CR.T.D = null; CR.U.D = null; CR.V.D = null;	// Free Memory on eof.

                    // Adds a warning when the frame count in CR.L is nonzero and not greater than
                    // CR.S.
                    if (CR.L != 0)
                        if (CR.L <= CR.S)
                        {
                            ImageGear.Core.ImGearWarning.D((ImageGear.Core.ImGearErrorCodes)WJ, THC.B(246514));
                        }
                }
            }
            #endregion PRIVATE_METHODS

            #region IMPLEMENTS_CODEC
            /// <summary>
            /// Retrieves Compression.
            /// </summary>
            public override ImageGear.Formats.ImGearCompressions ZK
            {
                get { return XJ.K; }
            }
            #endregion IMPLEMENTS_CODEC
        }

        /// <summary>
        /// Wraps the YDB stream K and uses XFC to compute frame offsets into the base field B.
        /// </summary>
        private class YFC : KY
        {
            private YDB K;

            public YFC(YDB A)
            {
                K = A;
            }

            public void Q()
            {
                base.N = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.DICOM, 48);
            }

            /// <summary>
            /// Runs only ZO and HR on a new XFC over K, so CR.A here is still the file's
            /// SamplesPerPixel value, untouched by FR. Each of the CR.L frames starts at CR.J plus
            /// i times rows × columns × samples × bits allocated / 8. For example, 512 × 512 × 1 ×
            /// 16 / 8 gives 524288 bytes, so with CR.J of 1000 frame 1 starts at 525288. The
            /// product is computed in long but cast back to int, and a CR.L of 0 gives an empty
            /// array.
            /// </summary>
            public void X(NFC.MFC A)
            {
                int[] frameOffsets = new int[1];

                FGC.XFC a_XFC = new FGC.XFC(K);
                a_XFC.DK = A;
                a_XFC.ZO();
                a_XFC.HR();

                frameOffsets = new int[a_XFC.CR.L];
                for (int i = 0; i < frameOffsets.Length; i++)
    	        {
                    frameOffsets[i] = (int)a_XFC.CR.J + (int)((long)i * a_XFC.CR.C * a_XFC.CR.D * a_XFC.CR.A * a_XFC.CR.I / 8);
    	        }

                B = frameOffsets;
            }
        }
    }
}
