using System.IO;
using System.Text;
using App.ByteConversion;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.JPEG2K;
using Xunit;

namespace Tests.Jpeg2000;

public class Jpeg2000MetadataTests
{
    private const string Packet =
        "<x:xmpmeta xmlns:x=\"adobe:ns:meta/\"><rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">" +
        "<rdf:Description rdf:about=\"\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:source>scan 7</dc:source>" +
        "</rdf:Description></rdf:RDF></x:xmpmeta>";

    // The save path wraps a TIFF page's XMP into the JP2 XMP UUID box (id leaf + XML stream leaf);
    // the load path, with ParseXMP, puts the parsed tree back in place of the stream leaf. (The
    // packet's properties themselves are not parsed while the XMP reader's element names are
    // hidden strings, so only the packet frame travels.)
    [Fact]
    public void XmpOfATiffPageIsWrappedInTheUuidBoxOnSaveAndUnwrappedOnLoad()
    {
        ImGearMetadataTree xmp = XmpCodec.ReadMetadata(new MemoryStream(Encoding.UTF8.GetBytes(Packet)));
        xmp.Format = ImGearMetadataFormats.XMP;
        xmp.Tag = (int)ImGearTIFTagIDs.XMP;
        byte[] original = XmpCodec.ToXmlBytes(xmp);
        ImGearMetadataTree tiff = new ImGearMetadataTree(ImGearMetadataFormats.TIF, (int)ImGearMetadataFormats.TIF);
        tiff.Children.Add(xmp);
        ImGearRasterPage page = new ImGearRasterPage(4, 4, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new[] { 8, 8, 8 }, true);
        page.Metadata.Child = tiff;

        ImGearMetadataNode saved = ImGearJPEG2K.InjectMetadataNode(page, null, 28, 29, 30, ImGearMetadataFormats.JPEG2K, ImGearFormats.JPEG2K, 31);

        Assert.Same(tiff, saved);
        ImGearMetadataTree root = (ImGearMetadataTree)page.Metadata.Child;
        Assert.Equal(ImGearMetadataFormats.JPEG2K, root.Format);
        ImGearMetadataTree uuid = (ImGearMetadataTree)root.Children[0];
        Assert.Equal(28, uuid.Tag);
        Assert.Equal(XmpCodec.ExtensionTrailer, (byte[])uuid.Children.LookUpLeaf(29).Data);
        Assert.Equal(original, (byte[])uuid.Children.LookUpLeaf(30).Data);

        ImGearLoadOptions options = new ImGearLoadOptions();
        options.ParseXMP = true;
        ImGearJPEG2K.ReplaceXmpTree(root, options, 28, 29, 30, ImGearMetadataFormats.JPEG2K, 31);

        ImGearMetadataTree loaded = (ImGearMetadataTree)uuid.Children[uuid.Children.Count - 1];
        Assert.Equal(31, loaded.Tag);
        Assert.Equal(ImGearMetadataFormats.JPEG2K, loaded.Format);
        string text = Encoding.UTF8.GetString(XmpCodec.ToXmlBytes(loaded));
        Assert.Equal(Encoding.UTF8.GetString(original), text);

        ImGearJPEG2K.RestoreMetadataChild(page, saved);
        Assert.Same(tiff, page.Metadata.Child);
    }
}
