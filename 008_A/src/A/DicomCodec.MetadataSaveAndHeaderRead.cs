using System;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.DICOM;

namespace A
{
// TOB (the metadata writer the filter's metadata save calls) and RP (the header read) stand only in the
// second-scheme A/FGC.cs, which is left out; they are built here under the first-scheme names of the
// classes they use.
internal partial class DicomCodec : LY {

    public void TOB(VDB input, VDB output, ImGearMetadataHead metadata, DicomCodec.UFC reader)
    {
        if (reader.DK == null)
        {
            ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED, QHC.B(196320));
        }
        DicomFormat.DicomParameters options = reader.DK;
        // The metadata is copied under a new root so the clone, not the caller's tree, is
        // changed before writing.
        ImGearMetadataTree imGearMetadataTree = new ImGearMetadataTree(ImGearMetadataFormats.DICOM, 48);
        imGearMetadataTree.Children.Add(metadata.Child.Clone());
        options.ZC = reader.XJ.C;
        TransferSyntaxEncoding syntaxInfo = TransferSyntaxEncodingTable.GetEncoding(options.ZC);
        ImGearMetadataTree imGearMetadataTree2 = imGearMetadataTree.Children.M(ImGearDICOMTagsIDs.FORMAT) as ImGearMetadataTree;
        if (imGearMetadataTree2 != null)
        {
            imGearMetadataTree2 = (imGearMetadataTree2.Children.M(ImGearDICOMTagsIDs.DataSet) as ImGearMetadataTree);
        }
        if (imGearMetadataTree2 != null)
        {
            this.JPB(imGearMetadataTree2, reader.CR, false);
        }
        ImGearMetadataNode imGearMetadataNode = imGearMetadataTree.Children.LookUp(48);
        // The file header is written only when BD is set; the dataset under child 7 must exist
        // or writing stops with an error.
        if (options.BD)
        {
            this.DPB(output, (ImGearMetadataTree)imGearMetadataNode, options);
        }
        imGearMetadataNode = ((ImGearMetadataTree)imGearMetadataNode).Children.LookUp(7);
        if (imGearMetadataNode == null)
        {
            ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED, QHC.B(196367));
            return;
        }
        DicomCodec.BGC egc = new DicomCodec.BGC(output, input, reader.CR, options);
        this.XOB(egc, (ImGearMetadataTree)imGearMetadataNode, syntaxInfo.ExplicitVR);
    }

    public override IY RP(VDB stream, int pageIndex, bool loadMetadata, BY options)
    {
        DicomCodec.UFC reader = new DicomCodec.UFC(stream, pageIndex);
        // Options must be set on the reader before EL runs; metadata is taken from the parsed
        // header only when asked for.
        reader.DK = (options as DicomFormat.DicomParameters);
        reader.EL();
        if (loadMetadata)
        {
            reader.AL = reader.YJ.H;
        }
        return reader;
    }
}
}
