using System;
using System.Windows;
using System.Collections.Generic;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.Common;
using ImageGear.Formats.DICOM;

namespace A {
/// Class declaration.
internal partial class DicomCodec: LY {

    public override BY PP() 
    {
        ImGearException.ThrowError(ImGearErrorCodes.DataTruncated);
        return null;
    }

    public override int WO(VDB file, BY options) 
    {
        // Assume successful read.

        int result = 0;

        UFC reader = new UFC(file);
        reader.DK = options as DicomFormat.DicomParameters;
        reader.EL();
        result = (int)reader.CR.L;

        if (result == 0)
        {
            // A zero status counts as success only when pixel data was found; otherwise the result
            // stays zero.
            if (reader.CR.J > 0)
            {
                result = 1;
            }
        }

        return result;
    }

    /// <summary>
    /// No longer supported.
    /// Just a reference as to which data-elements needed to be created in page-level
    /// for full compliance
    /// </summary>
    /// <param name="page"></param>
    /// <param name="file"></param>
    private void UQ(ImGearRasterPage page, VDB file) {
        ImGearMetadataNode child = page.Metadata.Child;
    }

    #region metadata utilities

    /// <summary>
    /// Get Value Representation of data element in metadata tree, if representation is not specified, then get
    /// it from global metadata dictionary
    /// </summary>
    /// <param name="tree">INPUT : metadata tree</param>
    /// <returns>value represnetation</returns>
    private ImGearDICOMValueRepresentations UOB(ImGearMetadataTree tree)
    {
        return UOB((ImGearMetadataNode)tree);
    }
    private ImGearDICOMValueRepresentations UOB(ImGearMetadataNode node)
    {
        ImGearDICOMValueRepresentations vr = ImGearDICOMValueRepresentations.Unknown;

        if( node is ImGearMetadataTree )
        {
            // Tag -73728 is the item element; items get no VR of their own, while any other
            // subtree is a sequence.
            if( node.Tag == -73728 ) // item
            {
                vr = ImGearDICOMValueRepresentations.Unknown;
            }
            else
            {
                vr = ImGearDICOMValueRepresentations.SequenceOfItems;
            }
        }
        else
        {
            IImGearMetadataDictRecord record = ImageGear.Core.ImGearMetadataDictionary.LookUp(ImGearMetadataFormats.ImGearMetaDataFormatDICOM, node.Tag);
            // A tag of zero in the returned record means the dictionary does not know the tag, so
            // the VR stored on the leaf is used, and Unknown is used if there is none.
            if (record.Tag != 0)
            {
                vr = ((ImGearDICOMMetadataDictRecord)record).ValueRepresentation;
            }
            else
            {
                ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)node;
                if (leaf.NativeType is ImGearDICOMValueRepresentations)
                {
                    vr = (ImGearDICOMValueRepresentations)leaf.NativeType;
                }
            }
        }
        return vr;
    }    
    private void VOB(BGC writer, ImGearMetadataTree tree, bool wasMetadataWritten) 
    {
        writer.Q(tree.Tag, UOB(tree), 0, wasMetadataWritten);
    }
    private void WOB(BGC writer, ImGearMetadataTree tree, Boolean wasMetadataWritten) 
    {
        ImageGear.Core.ImGearMetadataDictionary.LookUp(ImGearMetadataFormats.ImGearMetaDataFormatDICOM, tree.Tag); 
        ImGearDICOMValueRepresentations vr = UOB(tree);

        if( tree.Tag == -73728 ) // item
        {
            //Encapsulated pixel data: item delimitation item
            writer.Q(-73715, vr, 0, wasMetadataWritten);
        }
        else if (vr == ImGearDICOMValueRepresentations.SequenceOfItems)
        {  
            //Terminate sequence: sequence delimitation item
            writer.Q(-73507, ImGearDICOMValueRepresentations.Unknown, 0, wasMetadataWritten);
        }
    }
    private void XOB(BGC writer, ImGearMetadataTree tree, Boolean wasMetadataWritten) 
    {
        Int32 previousTag = 0;
        Boolean first = true;
        if( null != tree && tree.Format == ImGearMetadataFormats.ImGearMetaDataFormatDICOM ) // do for DICOM tree only
        {
            foreach( ImGearMetadataNode node in tree.Children )
            {
                if( node is ImGearMetadataLeaf ) // save leaves only
                {
                    ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)node; // shortcut
                    // Verify metadata for problems.
                    if ( leaf.Tag == previousTag && first == false ) 
                    {
                        // Duplicate tags.
                        ImGearWarning.D(ImGearErrorCodes.NotImplemented, QHC.B(0x2FF44));
                        if (EO) {
                            MOB(QHC.B(0x2FF6F) + Convert.ToString(previousTag, 16));
                        }
                    }
                    else {
                        if (first == true) {
                            first = false;
                        }
                        writer.Q(leaf, wasMetadataWritten);
                    }
                    previousTag = leaf.Tag;
                }
                else if( node is ImGearMetadataTree ) // descend sub-tree, save recursively
                {
                    // The nesting depth is raised around the header, body and delimiter so the
                    // writer knows it is inside a sequence.
                    writer.E ++;
                    VOB(writer, (ImGearMetadataTree)node, wasMetadataWritten);
                    XOB(writer, (ImGearMetadataTree)node, wasMetadataWritten);
                    WOB(writer, (ImGearMetadataTree)node, wasMetadataWritten);
                    writer.E --;
                }

            }
        }

        // Buffered output is flushed at the end of every tree level, including nested ones.
        if (writer.C.AD )
        {
            writer.O();
        }
    }

    /// <summary>
    /// Find data element by tag in metadata tree
    /// </summary>
    /// <param name="tree">INPUT : metadata tree</param>
    /// <param name="tag">INPUT : tag ID</param>
    /// <param name="topLevelOnly">INPUT : if false, search in child trees recursively</param>
    /// <returns>metadata leaf if found, otherwise null</returns>
    private static ImGearMetadataLeaf YOB(ImGearMetadataTree tree, ImGearDICOMTagsIDs tag, bool topLevelOnly) 
    {
        ImGearMetadataLeaf leaf = null;
        if( null != tree && tree.Format == ImGearMetadataFormats.ImGearMetaDataFormatDICOM )
        {
            foreach( ImGearMetadataNode node in tree.Children )
            {
                if( node is ImGearMetadataLeaf )
                {
                    ImGearMetadataLeaf candidate = (ImGearMetadataLeaf)node;
                    if( candidate.Tag == (int)tag )
                    {
                        leaf = candidate;
                        break;
                    }
                }
                else if (topLevelOnly == false)
                {
                    leaf = YOB((ImGearMetadataTree)node, tag, false);
                    if (leaf != null)
                        break;
                }
            }
        }        
        return leaf;
    }
    /// <summary>
    /// Create new data element and set its value. If data element with same tag already exists, preserve it and
    /// update its value.
    /// </summary>
    /// <param name="tree">INPUT : metadata tree</param>
    /// <param name="tag">INPUT : tag ID</param>
    /// <param name="writer">INPUT : writer used to write metadata</param>
    /// <param name="wasMetadataWritten">INPUT : veriable used to preserve  "metadata was written" flag</param>
    /// <param name="value">INPUT : value of new data element</param>
    private void ZOB(ImGearMetadataTree tree, ImGearDICOMTagsIDs tag, BGC writer, bool wasMetadataWritten, Object value) 
    {
        ImGearMetadataLeaf leaf = YOB(tree, (ImGearDICOMTagsIDs)tag, true);
        // TransferSyntaxUID is always rewritten from the save options, even when the tree already
        // holds it, because the chosen syntax decides how the rest of the file is encoded.
        if( leaf != null && tag != ImGearDICOMTagsIDs.TransferSyntaxUID )
        {
            writer.Q(leaf, wasMetadataWritten);
        }
        else
        {
            // A missing element is first added to the tree with the dictionary VR and then written
            // from the tree, so the tree and the file stay in step.
            HPB(tree, tag, value);
            APB(tree, tag, writer, wasMetadataWritten);
        }
    }
    private void APB(ImGearMetadataTree tree, ImGearDICOMTagsIDs tag, BGC writer, bool wasMetadataWritten) 
    {
        ImGearMetadataLeaf leaf = YOB(tree, (ImGearDICOMTagsIDs)tag, true);
        if( leaf != null )
        {
            writer.Q(leaf, wasMetadataWritten);
        }
    } 

    /// <summary>
    /// Write meta info and other required information.
    /// NOTE: there are some inconsistencies in the used metadata format.
    /// We can resolve them in save function.
    /// Both meta info and metadata tree (passed by user) can have elements with the same tag ID - generaly 
    /// there must not be any duplicates in metadata tree since it holds DICOM dataset.
    /// if user adds tag TransferSyntaxUID (for eample) to the metadata tree and
    /// at the same time there is TransferSyntaxUID in meta info passed, we firstly try to search
    /// TransferSyntaxUID in metadata tree and use it data first; if it is not there, we take it from the foreign
    /// metadata and rewrite it; we also deny searching in nested tags since priority is given to main dataset.
    /// but there one exception from the previous rule: TransferSyntaxUID is strongly defined by meta info, so
    /// if user changed its value, we rewrite it with new value
    /// </summary>
    /// <param name="file">INPUT : file loader</param>
    /// <param name="pageTree">INPUT : metadata tree of the page</param>
    /// <param name="options">INPUT : saving options</param>
    private void BPB(VDB file, ImGearMetadataTree pageTree, DicomFormat.DicomParameters options) 
    {
        // Writing the meta header can change the AD flag, so it is saved here and restored once
        // the header is done.
        Boolean saved = options.AD;
        BGC writer = new BGC(file, options);
        ImGearMetadataTree metaTree;

        // Child 6 is treated as the file meta group; if the page has none, a new empty tree is
        // used, and every element then comes from the defaults below.
        ImGearMetadataNode node = pageTree.Children.LookUp(6);
        if( node is ImGearMetadataTree )
        {
            metaTree = (ImGearMetadataTree)node;
        }
        else
        {
            metaTree = new ImGearMetadataTree(ImGearMetadataFormats.ImGearMetaDataFormatDICOM, 6);
        }

        Byte[] version = new Byte[] {0, 1};
        // Version bytes 0,1 are written only when the tree has no FileMetaInformationVersion of
        // its own.
        ZOB(metaTree, ImGearDICOMTagsIDs.FileMetaInformationVersion, writer, true, version);

        // Check for media storage SOP UID.
        // Maintain existing if present and user didn't override.
        String emptyUid = new String('\0', 64);
        ZOB(metaTree, ImGearDICOMTagsIDs.MediaStorageSOPClassUID, writer, true, emptyUid);

        // Check for media storage SOP instance UID.
        ZOB(metaTree, ImGearDICOMTagsIDs.MediaStorageSOPInstanceUID, writer, true, emptyUid);

        ZOB(metaTree, ImGearDICOMTagsIDs.TransferSyntaxUID, writer, true, TransferSyntaxTable.GetUid(options.ZC));

        // Check for implementation class UID.
        ZOB(metaTree, ImGearDICOMTagsIDs.ImplementationClassUID, writer, true, emptyUid);

        String emptyName = new String('\0', 16);
        ZOB(metaTree, ImGearDICOMTagsIDs.ImplementationVersionName, writer, true, emptyName);
        ZOB(metaTree, ImGearDICOMTagsIDs.SourceApplicationEntityTitle, writer, true, emptyName);
        APB(metaTree, ImGearDICOMTagsIDs.PrivateInformation, writer, true);

        // Flush writing buffer and byte-order for meta information is switched to LittleEndian.
        writer.O();

        // Reset for file set default.
        options.AD = saved;
    }

    /// <summary>
    /// Write dummy preamble. Note that position in file is expected to be 0.
    /// </summary>
    /// <param name="file">INPUT : file loader</param>
    /// <param name="tree">INPUT : metadata tree of the page</param>
    private void CPB(VDB file, ImGearMetadataTree tree) 
    {
        //Create 128 zero-bytes
        Byte[] preamble = new Byte[VN];
        RAB.O(preamble, (Byte)0);

        //Write extant preamble if exists
        ImGearMetadataLeaf leaf = YOB(tree, ImGearDICOMTagsIDs.Preamble, true);
        if( leaf != null )
        {
            Byte[] data = (Byte[])leaf.Data;
            // A stored preamble is copied up to the preamble length and no further; a shorter one
            // keeps zero bytes for the rest, and a longer one is cut off.
            for( Int32 i = 0; i < preamble.Length && i < data.Length; i ++ )
            {
                preamble[i] = data[i];
            }
        }

        file.IB(preamble); //128 byte Preamble Section

        // The four-byte prefix has to follow the 128-byte preamble straight away, so this must
        // come right after it.
        file.IB(IBB.A(QHC.B(0x2FED7))); //DICM
    }

    /// <summary>
    /// Top-level function to save metadata tree as DICOM data elements in file
    /// </summary>
    /// <param name="file">INPUT : loader pointer</param>
    /// <param name="tree">INPUT : metadata tree of the page</param>
    /// <param name="options">INPUT : saving options</param>
    private void DPB(VDB file, ImGearMetadataTree tree, DicomFormat.DicomParameters options) 
    {
        // The preamble and meta header are always little-endian, whatever transfer syntax the
        // dataset uses.
        file.BC = ABB.LittleEndian;

        CPB(file, tree); //128 byte Preamble Section
        BPB(file, tree, options); //Preamble & Meta info
    }

    #endregion metadata utilities

    #region save utilities
    internal static void EPB(ImGearMetadataTree tree, ImGearDICOMTagsIDs tag) 
    {
        ImGearMetadataLeaf leaf = YOB(tree, tag, true);
        if (leaf != null)
        {
            if (leaf.Parent != null)
            {
                tree.Children.Remove(leaf);
            }
        }
    }
    internal static void FPB(ImGearMetadataTree tree, ImGearDICOMTagsIDs tag, ImGearDICOMValueRepresentations vr, Object value) 
    {
        EPB(tree, tag);
        Int32 childIndex = tree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.ImGearMetaDataFormatDICOM, (Int32)tag, value, vr, true));
    }

    internal static void GPB(ImGearMetadataTree tree, ImGearDICOMTagsIDs tag, ImGearDICOMValueRepresentations vr, Object value) 
    {
        EPB(tree, tag);
        Int32 childIndex = tree.Children.AddOrdered(new ImGearMetadataLeaf(ImGearMetadataFormats.ImGearMetaDataFormatDICOM, (Int32)tag, value, vr, true));
    }

    internal static void HPB(ImGearMetadataTree tree, ImGearDICOMTagsIDs tag, Object value) 
    {
        ImGearDICOMValueRepresentations vr = ((ImGearDICOMMetadataDictRecord)ImageGear.Core.ImGearMetadataDictionary.LookUp(ImGearMetadataFormats.ImGearMetaDataFormatDICOM, (Int32)tag)).ValueRepresentation;

        // Add data element.
        FPB(tree, tag, vr, value);
    }

    internal static void IPB(ImGearMetadataTree tree, ImGearDICOMTagsIDs tag, Object value) 
    {
        ImGearDICOMValueRepresentations vr = ((ImGearDICOMMetadataDictRecord)ImageGear.Core.ImGearMetadataDictionary.LookUp(ImGearMetadataFormats.ImGearMetaDataFormatDICOM, (Int32)tag)).ValueRepresentation;

        // Add data element.
        GPB(tree, tag, vr, value);
    }

    private void JPB(ImGearMetadataTree tree, SFC info, Boolean saveMinMax) 
    {
        //Create new image pixel module
        HPB(tree, ImGearDICOMTagsIDs.SamplesPerPixel, info.A);
        HPB(tree, ImGearDICOMTagsIDs.PhotometricInterpretation, PhotoInterpretationTable.GetName(info.B));

        // Planar configuration is only meaningful with more than one sample, so for single-sample
        // images any old value is removed.
        if (info.A > 1)
        {
            HPB(tree, ImGearDICOMTagsIDs.PlanarConfiguration, (UInt16)info.R);
        }
        else {
            // Remove data element if present.
            ImGearMetadataLeaf leaf = YOB(tree, ImGearDICOMTagsIDs.PlanarConfiguration, true);
            if (leaf != null)
            {
                tree.Children.Remove(leaf);
            }
        }

        if (info.L > 0) {
            // Save frames in-file.
            HPB(tree, ImGearDICOMTagsIDs.NumberOfFrames, info.L);
        }
        HPB(tree, ImGearDICOMTagsIDs.Rows, info.C);
        HPB(tree, ImGearDICOMTagsIDs.Columns, info.D);
        HPB(tree, ImGearDICOMTagsIDs.BitsAllocated, info.E);
        HPB(tree, ImGearDICOMTagsIDs.BitsStored, info.F);
        HPB(tree, ImGearDICOMTagsIDs.HighBit, info.G);
        HPB(tree, ImGearDICOMTagsIDs.PixelRepresentation, (UInt16)info.H);

        Boolean removeSpacing = false;
        // Unitless resolution is written as an aspect ratio and real units as a spacing; the two
        // are never both kept, and if either would be written with zero values, both are removed.
        if (info.Q == ImGearResolutionUnits.NO_ABS)
        {
            if (info.P != 0 && info.O != 0)
            {
                Int32[] ratio = new Int32[] { (Int32)info.P, (Int32)info.O };
                HPB(tree, ImGearDICOMTagsIDs.PixelAspectRatio, ratio);
            }
            else {
                //We can't write both PixelAspectRatio & PixelSpacing.
                removeSpacing = true;
            }
        }
        else if (info.P != 0 || info.O != 0)
        {
            Double[] spacing = new Double[] { info.P, info.O };
            HPB(tree, ImGearDICOMTagsIDs.PixelSpacing, spacing);
        }
        else {
            removeSpacing = true;
        }

        if (removeSpacing) {
            EPB(tree, ImGearDICOMTagsIDs.PixelAspectRatio);
            EPB(tree, ImGearDICOMTagsIDs.PixelSpacing);
        }

        Int32 pixelDataSize = info.AB;
        // Save 'Pixel Data' data element.
        Object pixelData;

        // More than 8 bits allocated uses a word VR; otherwise a byte VR is used. Only the size is
        // stored here, and the pixels are streamed later.
        if (info.E > 8) {
            // OW VR.
            pixelData = pixelDataSize;

            FPB(tree, ImGearDICOMTagsIDs.PixelData, ImGearDICOMValueRepresentations.OtherWordString, pixelData);
        }
        else {

            // OB VR.
            // Since BitsAllocated is less 8 use byte for storage.
            pixelData = pixelDataSize;
            FPB(tree, ImGearDICOMTagsIDs.PixelData, ImGearDICOMValueRepresentations.OtherByteString, pixelData);
        }

        // A palette is written only when all three channels are present with non-zero size, and
        // each channel has its own descriptor: size, first index and bits.
        if (info.T != null && info.U != null && info.V != null && info.T.A != 0 && info.U.A != 0 && info.V.A != 0)
        {
            UInt16[] descriptor = new UInt16[3];

            descriptor[0] = (UInt16)info.T.A;
            descriptor[1] = (UInt16)info.T.B;
            descriptor[2] = (UInt16)info.T.C;
            HPB(tree, ImGearDICOMTagsIDs.RedPaletteColorLookupTableDescriptor, descriptor);

            descriptor = new UInt16[3];
            descriptor[0] = (UInt16)info.U.A;
            descriptor[1] = (UInt16)info.U.B;
            descriptor[2] = (UInt16)info.U.C;
            HPB(tree, ImGearDICOMTagsIDs.GreenPaletteColorLookupTableDescriptor, descriptor);

            descriptor = new UInt16[3];
            descriptor[0] = (UInt16)info.V.A;
            descriptor[1] = (UInt16)info.V.B;
            descriptor[2] = (UInt16)info.V.C;
            HPB(tree, ImGearDICOMTagsIDs.BluePaletteColorLookupTableDescriptor, descriptor);

            HPB(tree, ImGearDICOMTagsIDs.RedPaletteColorLookupTableData, info.T.D);
            HPB(tree, ImGearDICOMTagsIDs.GreenPaletteColorLookupTableData, info.U.D);
            HPB(tree, ImGearDICOMTagsIDs.BluePaletteColorLookupTableData, info.V.D);
        }

        if (saveMinMax) {
            // Lut may be determined not from DIB, but from file loader
            // in this case, DIB is empty
            HPB(tree, ImGearDICOMTagsIDs.SmallestImagePixelValue, info.W.Min);
            HPB(tree, ImGearDICOMTagsIDs.LargestImagePixelValue, info.W.Max);
        }

    }
    private void KPB(VDB file, Int64 position)
    {
        file.OB(position, RDB.Begin);
        // Seeking past the end leaves the position short of the target, so the gap is filled with
        // zero bytes up to the requested offset.
        if (file.GB != position)
        {
            // Insert pad byte.
            Byte[] padding = new Byte[position - file.GB];
            RAB.O(padding, (Byte)0);
            file.IB(padding);
        }
    }

    #endregion save utilities
    #region IODs 

    /// <summary>
    /// Main DICOM save procedure.
    /// Note: this is called after all metadata created - from "params tree" and DIB
    /// no consitency checking is implemented
    /// </summary>
    /// <param name="page">INPUT : page</param>
    /// <param name="file">INPUT : loader pointer</param>
    /// <param name="pageNumber">INPUT : page number</param>
    /// <param name="compression">INPUT : compression</param>
    /// <param name="saveMode">INPUT : save mode </param>
    /// <param name="saveOptions">INPUT : save options</param>
    /// <param name="formatOptions">INPUT : DICOM save format parameters</param>
    public override void EQ(ImGearRasterPage page, VDB file, Int32 pageNumber, ImGearCompressions compression, ImGearSavingModes saveMode, ImGearSaveOptions saveOptions, BY formatOptions) 
    {
        DicomFormat.DicomParameters options = (DicomFormat.DicomParameters)formatOptions;

        #region Compression checking
        using ( XY bitmapInfo = GQ(page, formatOptions, compression, saveOptions))
        {
        Int32 loadState = 0;

// File structure:
//     128 byte Preamble Section
//     DICM
//     Meta Group Data Elements:
//         FileMetaInformationGroupLength
//         FileMetaInformationVersion
//         MediaStorageSOPClassUID
//         MediaStorageSOPInstanceUID
//         TransferSyntaxUID
//         ImplementationClassUID
//         ImplementationVersionName
//         SourceApplicationEntityTitle

// Save image module:
//     PixelDataGroup

        UFC reader = new UFC(file);
        reader.DK = options;

        TransferSyntaxEncoding syntax = TransferSyntaxEncodingTable.GetEncoding(options.ZC);

        SFC info = page.DIB.IsEmpty() ? null : new SFC(bitmapInfo, options, page);
        BGC writer = new BGC(file, options, page, bitmapInfo, info);

        #endregion
        #region SaveSingle
        CY fileInfo = new CY();
        if (saveMode != ImGearSavingModes.CreateNewFile && JP(file, ref fileInfo, options, new ImGearLoadOptions())) 
        {
            #region single file
            if (!page.DIB.IsEmpty())
            {
                // This inner check cannot succeed inside the enclosing non-empty test.
                if( page.DIB.IsEmpty() )
                {
                    ImGearException.ThrowError(ImGearErrorCodes.NullPointer, QHC.B(0x2FF9E));
                }
                Int64 position = file.OB(0, RDB.Begin);

                // First step - find total nr of frames
                reader.EL();
                loadState = (Int32)reader.CR.L;

                // The three accepted pairs are listed in the comment below; each pair compares the
                // requested syntax with the one read from the file.
                if (syntax.Syntax == reader.XJ.C ||
                    syntax.Syntax == ImGearDICOMTransferSyntaxes.JPEG_LOSSY && reader.XJ.C == ImGearDICOMTransferSyntaxes.JPEG_BASELINE_PR_1 ||
                    syntax.Syntax == ImGearDICOMTransferSyntaxes.JPEG_LS_LOSSLESS && reader.XJ.C == ImGearDICOMTransferSyntaxes.JPEG_LOSSLESS_NONH_PR_14)
                {
                    // (1) Transfer synthax match:
                    //     no stream manipulation needed
                    // (2) Lossy JPEG requested and the input file is baseline JPEG
                    // (3) JPEG-LS lossless requested and the input file is lossless JPEG

                    
                    if (saveMode == ImGearSavingModes.AppendToFile)
                    {
                        // The frame count after appending is the current count plus one; for
                        // example, a file read with three frames becomes four, and the new frame
                        // is given index three.
                        Int32 frameCount = loadState + 1;

                        if (reader.CR.M == 0)
                        {
                            // Encapsulated.
                            ImGearException.ThrowError(ImGearErrorCodes.NotImplemented, QHC.B(0x2FFD1));
                            // Encapsulated data has no fixed-size frame offset to extend, so
                            // appending is refused before anything is written.
                            return;
                        }
                        else if (reader.CR.Y(info))
                        {
                            // Single/multi-frame.
                            // Write extra frame if not finalized.

                            // Move writer & fix DICOM to include number of frames.
                            file.BC = syntax.Order;
                            // The number-of-frames value is rewritten in place at its recorded
                            // offset, which has to happen before the pixel data is touched,
                            // because the later writes depend on the new count.
                            file.OB(reader.CR.M, RDB.Begin);
                            reader.YJ.I((UInt32)frameCount);
                            reader.CR.S = frameCount - 1;
                            // The lossy 8/12-bit and lossless JPEG syntaxes all carry the JPEG compression.
                            if (syntax.Compression == ImGearCompressions.JPEG)
                            {
                                // Allow full partial rewrite of JPEG.
                                PixelDataWriter rewriter = new PixelDataWriter(file, page, bitmapInfo, syntax, info, options);

                                // Write all frames + add immediately after load into file so previous data isn't lost.
                                file.OB(reader.CR.J, RDB.Begin);

                                reader.AR();
                                rewriter.H(true);
                            }
                            else
                            {
                                // Move 4 bytes back to get around pixel data insert count.
                                file.OB(reader.CR.J - 4u, RDB.Begin);

                                // Write number of bytes in frame. NOTE: assumes fixed length compression.
                                file.IB((UInt32)reader.CR.AB * frameCount);

                                // Skip to after new frame.
                                KPB(file, reader.CR.J + reader.CR.AB * (frameCount - 1));

                                // Write all processed frames.
                                new PixelDataWriter(file, page, bitmapInfo, syntax, info, options).H(false);
                            }
                            return;
                        }
                        else {
                            ImGearException.ThrowError(ImGearErrorCodes.NullPointer, QHC.B(0x3004C));
                            return;
                        }
                    }
                    else {
                        ImGearException.ThrowError(ImGearErrorCodes.DLLModuleNotFound, QHC.B(0x300A9));
                        return;
                    }
                }
                else {
                    // Any transfer syntax other than an exact match, lossy JPEG over a baseline
                    // JPEG file, or JPEG-LS lossless over a lossless JPEG file is rejected here,
                    // so appending never re-encodes existing frames into another syntax.
                    ImGearException.ThrowError((ImGearErrorCodes)FO, QHC.B(0x300FC));
                    return;
                }
            }
            #endregion
        }
        #endregion

        #region NewFile
        // Write meta prefix

        ImGearMetadataTree pageTree; // metadata tree

        if (page.Metadata.Child is ImGearMetadataTree)
        {
            // Have copy available.
            pageTree = (ImGearMetadataTree)page.Metadata.Child.Clone();
        }
        else {
            pageTree = new ImGearMetadataTree();
        }

        // The preamble and meta header are written only for a standalone file.
        if( options.BD ) // write meta information header only for single file ( not image in file )
        {
            DPB(file, pageTree, options);
        }

        file.BC = syntax.Order;

        // Update parameters that could have changed during this run.
        ImGearMetadataTree dataset;
        
        // Child 7 is treated as the main dataset.
        ImGearMetadataNode node = pageTree.Children.LookUp(7);
        if (node is ImGearMetadataTree)
        {
            dataset = (ImGearMetadataTree)node;
        }
        else
        {
            dataset = new ImGearMetadataTree(ImGearMetadataFormats.ImGearMetaDataFormatDICOM, 7);
        }

        if (!page.DIB.IsEmpty())
        {
            JPB(dataset, info, options.DD | options.ED);

            // Create a default window if no window is found in the DICOM display settings.
            if (bitmapInfo.A.Value == ImGearColorSpaceIDs.BlackIsZero) 
            {
                if (page.DICOMDisplaySettings != null && bitmapInfo.IsDisposed )
                {
                     (page.DICOMDisplaySettings as ImGearDICOMDisplaySettings).UpdateObjectsMetadataTreeFromThis(dataset);
                }
                else
                {
                    // If no window, then create default window.                        
                    ImGearDICOMDisplaySettings displaySettings = new ImGearDICOMDisplaySettings();
                    displaySettings.Modality = new ImGearModalityTransform();
                    displaySettings.Modality.Rescale = new ImGearLinearTransform(1, 0);
                    displaySettings.VOI = new ImGearVOITransform();
                    displaySettings.VOI.Window = ImGearVOIWindow.CreateFromChannelSpec(bitmapInfo.C[0], false);

                    // The stored LUT sequences are removed so that they cannot conflict with the
                    // default window written below.
                    dataset.Children.Remove(2633728); // Modality LUT Sequence
                    dataset.Children.Remove(2633744); // VOI LUT Sequence
                    
                    // Inversion is kept from the page only in the default-window path, and only
                    // when H.B is set.
                    if (page.DICOMDisplaySettings != null && !bitmapInfo.IsDisposed && bitmapInfo.Transparency.Enabled )
                    {
                        displaySettings.Inverted = page.DICOMDisplaySettings.Inverted;
                    }
                    else
                    {
                        displaySettings.Inverted = false;
                    }
                    
                    displaySettings.UpdateObjectsMetadataTreeFromThis(dataset);
                }
            }

            // Sorting is required by XOB, which only finds duplicate tags when they sit next to
            // each other.
            dataset.Children.Sort();
        }
        XOB(writer, dataset, syntax.ExplicitVR);
        #endregion
            }
    }

    private void XQ() {
    }
    private void IQ() {
        A = ImGearFormats.DICOM;
        B = QHC.B(0x1171);
        C = QHC.B(0x30175);
        D = QHC.B(0x2FD59);
    }

    #endregion IODs 
    /// <summary>
    /// Returns the number of token-separated fields in the ImageSpatialFormat String.
    /// If only 1 is returned, then only have 1 dimension.
    /// </summary>
    public static int LPB(String text, Char token) {
        // An empty string has zero fields, and otherwise there is one more field than there are
        // tokens; for example, "1\2\3" with '\' gives 3.
        int count = (text.Length == 0) ? 0 : 1;
        for (int i = 0; i < text.Length; i++ )
        {
            if( text[i] == token )
            {
                count ++;
            }
        }
        return count;
    }
    /// <summary>
    /// Return substring enclosed by "Count" inclusive of "Tok".
    /// Used to robustly return values from ImageSpatialFormat DICOM Tag.
    /// </summary>
    public static String MPB(String text, Char token, int count) {
        Int32 start = 0;
        Int32 end = text.Length;
        int i = 0;
        // This skips count tokens, so the field index starts at zero; if there are too few tokens,
        // an empty string is returned.
        while( i < text.Length && count > 0 )
        {
        	if( text[i] == token )
        	{
                count --;
        	}
            if (count == 0) {
                start = i + 1;
            }
            i ++;
        }

        if (count > 0) {
            return "";
        }

        int j = start;
        while( j < text.Length )
        {
        	if( text[j] == token )
        	{
                // The end is set at the token, so the copy stops just before the separator.
                end = j;
                break;
        	}
            j ++;
        }
        
        Char[] chars = new Char[end - start];
        text.CopyTo(start, chars, 0, (end - start));
        
        for( int k = 0; k < chars.Length; k ++ )
        {
        	// Any character that is not part of a number is blanked, so the result can be parsed
        	// as a number once spaces are trimmed.
        	if( !( Char.IsDigit(chars[k]) || chars[k] == '.' || chars[k] == '+' || chars[k] == '-' || chars[k] == 'E' || chars[k] == 'e'))
        	    chars[k] = ' ';
        }
    
        return new String(chars);
    }

    public override void TP(ImGearRasterPage page, VDB file, IY loader) 
    {
        UFC reader = (UFC)loader;

        ImGearDIB dib = page.DIB;

        // A missing multi-frame callback is reported as an error rather than silently skipped.
        if( null != reader.VD )
        {
            reader.VD(page, reader.DK); // multi-frame metadata, if any
        }
        else
        {
            ImGearException.ThrowError(ImGearErrorCodes.IsNull, QHC.B(0x301DE));
        }

        ImGearDICOMDisplaySettings settings = page.DICOMDisplaySettings as ImGearDICOMDisplaySettings;
        if( null != settings )
        {
            // When no VOI is set, an automatic one is made before the summary LUT is rebuilt,
            // since the LUT depends on both transforms.
            if( null == settings.VOI ) // add default if not defined
            {
               settings.SetAutoVOITransform(page);
            }
            settings.UpdateDisplaySummaryLUT(page.DIB); // update summary LUT by VOI and Modality transformation
        }
     }
    internal partial class PaletteLookupTable { // internal class for reading pallete
        public int A; //clut size
        public int B; // index of the first element
        public int C; // bits per element
        public UInt16[] D = null; // data
        public PaletteLookupTable( int size )
        {
            this.A = size;
            B = 0;
            C = 16;
            D = new UInt16[size];
        }
        public PaletteLookupTable(ImGearMetadataTree tree, ImGearDICOMTagsIDs descriptorTag, ImGearDICOMTagsIDs dataTag, Boolean flag) {
            ImGearMetadataNode node = tree.Children.LookUp((int)descriptorTag); //pallete descriptor
            ImGearMetadataLeaf leaf;

            if( node is ImGearMetadataLeaf )
            {
                leaf = (ImGearMetadataLeaf)node;
                if( leaf.Data is System.Array )
                {
                    System.Array descriptor = (System.Array)leaf.Data;
                    if( descriptor.Length > 2 )
                    {
                        this.A = Convert.ToInt32(descriptor.GetValue(0));
                        this.B = Convert.ToInt32(descriptor.GetValue(1));
                        this.C = Convert.ToInt32(descriptor.GetValue(2));
                    }
                }
            }

            node = tree.Children.LookUp((int)dataTag);
            if( node is ImGearMetadataLeaf )
            {
                leaf = (ImGearMetadataLeaf)node;
                if( leaf.Data is System.Array )
                {
                    System.Array data = (System.Array)leaf.Data;

                    // clut just by full size of data
                    this.A = data.Length;
                    
                    this.D = new UInt16[this.A];
                    for( int i = 0; i < data.Length; i ++ )
                    {
                        this.D[i] = Convert.ToUInt16(data.GetValue(i));
                    }
                }
            }
        }
#if FGC_TWINS // twin of PaletteLookupTable's byte-order constructor in DicomCodec.PixelDataAndElementWriters.cs, which is built
        public PaletteLookupTable(ImGearMetadataTree tree, ImGearDICOMTagsIDs descriptorTag, ImGearDICOMTagsIDs dataTag, ABB byteOrder) {
            ImGearMetadataNode node = tree.Children.LookUp((int)descriptorTag); //pallete descriptor
            ImGearMetadataLeaf leaf;

            if( node is ImGearMetadataLeaf )
            {
                leaf = (ImGearMetadataLeaf)node;
                if( leaf.Data is System.Array )
                {
                    System.Array descriptor = (System.Array)leaf.Data;
                    if( descriptor.Length > 2 )
                    {
                        this.A = Convert.ToInt32(descriptor.GetValue(0));
                        this.B = Convert.ToInt32(descriptor.GetValue(1));
                        this.C = Convert.ToInt32(descriptor.GetValue(2));
                    }
                }
            }

            node = tree.Children.LookUp((int)dataTag);
            if( node is ImGearMetadataLeaf )
            {
                leaf = (ImGearMetadataLeaf)node;
                if( leaf.Data is System.Array )
                {
                    System.Array data = (System.Array)leaf.Data;
                    UInt16[] words = data as UInt16[];
                    int byteCount = data.Length;

                    // if data is 16-bit, count its size in bytes
                    if( byteCount > 0 )
                    {
                        // Word arrays are counted in bytes, so an 8-bit table stored as words can
                        // be matched against its descriptor size.
                        if( words != null || data is Int16[] )
                        {
                            byteCount <<= 1;
                        }
                    }
                    switch( this.C )
                    {
                    case 8:
                    case 255: 
                        // When the descriptor size equals the byte count, the 8-bit table is
                        // treated as packed bytes, and word data is unpacked using the file byte
                        // order.
                        if( this.A == byteCount )
                        {
                            this.C = DO;

                            if( byteCount == data.Length << 1 )
                            {  
                                if( words != null ) {
                                    data = RAB.A(byteCount, words, 0, byteOrder);
                                }
                                else {
                                    data = RAB.A(byteCount, (Int16[])data, 0, byteOrder);
                                }
                            }
                        }
                        else if (this.A > data.Length)    
                        {
                            this.A = data.Length;
                        }
                        break;
                    case 16:
                        // A size of zero is taken from the data length; any other size larger
                        // than the data is cut down to the data length.
                        if (this.A > data.Length || 0 == this.A)
                        {
                            this.A = data.Length;
                        }
                        break;
                    }

                    if (this.A > 0)
                    {
                        this.D = new UInt16[this.A];
                        for( int i = 0; i < data.Length && i < this.D.Length; i ++ )
                        {
                            this.D[i] = Convert.ToUInt16(data.GetValue(i));
                        }
                    }
                }
            }
        }
#endif
    }
#if FGC_TWINS // twin of PixelDataWriter in DicomCodec.PixelDataAndElementWriters.cs, which is built
    internal partial class RFC {
        private YDB A;
        private VFC B;
        private XY C;
        private YGC D;
        private ImGearRasterPage E;
        private NFC.MFC F;   //for write case use metadata from Save Dicom Params
        private DGC G;  //for read case use metadata tree from image

        public RFC(YDB file, DGC reader, VFC info) {
                this.A = file;
                E = null;
                this.C = null;
                this.B = info;
                F = null;
                H = new QFC( FB );
                this.G = reader;
        }
        public RFC(YDB file, ImGearRasterPage page, XY bitmapInfo, YGC syntax, VFC info, NFC.MFC options) {
                this.A = file;
                this.E = page;
                this.C = bitmapInfo;
                this.B = info;
                this.D = syntax;
                this.F = options;
                H = new QFC( GB );
        }
        public UInt32 I { get {
            if( null == G )
            {
                // In the write case, the frame size is CO when QOB reports true for the syntax,
                // and B.AB otherwise.
                return (FGC.QOB(M) ? CO : (UInt32)B.AB);
            }
            else
            {
                return (B.X ? CO : B.K);
            }
        }}
        YDB J { get { return A; }}
        public VFC K { get { return B; }}

        XY L { get { return C; }}
        YGC M { get { return D; }}
        ImGearRasterPage N { get { return E; }}

        public QFC H; // delegate bound in the constructor
    }
#endif
}
}
