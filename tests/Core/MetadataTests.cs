using System.IO;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.EXIF;
using ImageGear.Formats.IPTC;
using ImageGear.Formats.XMP;
using ImageGear.Formats.XMP.DublinCore;
using Xunit;

namespace Tests.Core;

public class MetadataTests
{
    static MetadataTests()
    {
        ImGearCommonFormats.Initialize();
    }

    [Fact]
    public void ReadsAndUpdatesExifIptcAndXmpOfAPage()
    {
        ImGearRasterPage page = new ImGearRasterPage(8, 8, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new[] { 8, 8, 8 }, true);
        ImGearMetadataHead head = page.Metadata;
        head.SetTargetFormat(ImGearFormats.JPG);

        ImGearEXIFMetadata exif = new ImGearEXIFMetadata();
        exif.Artist = "Painter";
        head.EXIF = exif;
        ImGearIPTCMetadata iptc = new ImGearIPTCMetadata();
        iptc.ObjectName = "Harbour";
        head.IPTC = iptc;
        ImGearXMPMetadataRoot xmp = new ImGearXMPMetadataRoot();
        ImGearDublinCoreXMPMetadata dc = new ImGearDublinCoreXMPMetadata();
        dc.Creator = new ImGearXMPSeq<ImGearXMPString>(new[] { "Someone" });
        xmp.DublinCore = dc;
        head.XMP = xmp;

        Assert.Equal("Painter", ((ImGearEXIFMetadata)head.EXIF).Artist);
        Assert.Equal("Harbour", ((ImGearIPTCMetadata)head.IPTC).ObjectName);
        Assert.Equal("Someone", ((ImGearXMPMetadataRoot)head.XMP).DublinCore.Creator[0].ToString());

        // an accessor read from the head writes through to the page's metadata
        ((ImGearIPTCMetadata)head.IPTC).ObjectName = "Bay";
        ((ImGearEXIFMetadata)head.EXIF).Artist = "Etcher";
        Assert.Equal("Bay", ((ImGearIPTCMetadata)head.IPTC).ObjectName);
        Assert.Equal("Etcher", ((ImGearEXIFMetadata)head.EXIF).Artist);
    }

    [Fact]
    public void IptcValuesReadBackAsTheyWereWritten()
    {
        ImGearIPTCMetadata iptc = new ImGearIPTCMetadata();
        iptc.ObjectCycle = ImGearIPTCObjectCycle.Both;
        iptc.ImageType = new ImGearIPTCImageType { Component = ImGearIPTCImageComponentMode.MultiComponent4, Colour = ImGearIPTCImageColourMode.BlackComponent };
        iptc.AudioType = new ImGearIPTCAudioType { ChannelMode = ImGearIPTCAudioChannelMode.Stereo, ContentType = ImGearIPTCAudioContentType.Wrap };
        iptc.PictureNumber = new ImGearIPTCPictureNumber { DeviceIdentifier = 42, DateIdentifier = "20240115", NumericIdentifier = 7 };
        iptc.ObjectAttributeReference = new[] { new ImGearIPTCObjectAttributeReference { Number = ImGearIPTCObjectAttributeNumber.Current, Name = "Current" } };

        Assert.Equal(ImGearIPTCObjectCycle.Both, iptc.ObjectCycle);
        Assert.Equal(ImGearIPTCImageComponentMode.MultiComponent4, iptc.ImageType.Value.Component);
        Assert.Equal(ImGearIPTCImageColourMode.BlackComponent, iptc.ImageType.Value.Colour);
        Assert.Equal(ImGearIPTCAudioChannelMode.Stereo, iptc.AudioType.Value.ChannelMode);
        Assert.Equal(ImGearIPTCAudioContentType.Wrap, iptc.AudioType.Value.ContentType);
        Assert.Equal(42, iptc.PictureNumber.Value.DeviceIdentifier);
        Assert.Equal("20240115", iptc.PictureNumber.Value.DateIdentifier);
        Assert.Equal(7, iptc.PictureNumber.Value.NumericIdentifier);
        Assert.Equal("Current", Assert.Single(iptc.ObjectAttributeReference).Name);
    }
}
