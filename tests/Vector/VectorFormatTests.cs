using System.IO;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.CGM;
using ImageGear.Formats.HPGL;
using Xunit;

namespace Tests.Vector;

// The vector formats are put in front of the filter list, as the programs do
// (ImGearFileFormats.Filters.Insert(0, ...)), and taken out again afterwards.
public class VectorFormatTests
{
    // A binary CGM: BEGIN METAFILE, METAFILE VERSION 1, two pictures (BEGIN PICTURE, BEGIN PICTURE
    // BODY, END PICTURE), END METAFILE; each command a big-endian word of class, element and length.
    private static byte[] MakeCgm()
    {
        return new byte[]
        {
            0x00, 0x21, 0x00, 0x00,     // BEGIN METAFILE, empty name (1 byte, padded)
            0x10, 0x22, 0x00, 0x01,     // METAFILE VERSION 1
            0x00, 0x61, 0x00, 0x00,     // BEGIN PICTURE, empty name
            0x00, 0x80,                 // BEGIN PICTURE BODY
            0x00, 0xA0,                 // END PICTURE
            0x00, 0x61, 0x00, 0x00,
            0x00, 0x80,
            0x00, 0xA0,
            0x00, 0x40,                 // END METAFILE
        };
    }

    [Fact]
    public void CgmMadeHereIsDetectedAndItsPicturesCountedAsPages()
    {
        // the camera RAW formats registered too, beside the common formats (as 033 does): their ids are not the
        // vector formats', and their DNG detection reads the TIFF filter from the common formats
        ImGearCommonFormats.Initialize();
        ImGearCameraRawFormats.Initialize();
        ImGearFileFormats.Filters.Insert(0, ImGearCGM.CreateCGMFormat());
        try
        {
            using (MemoryStream stream = new MemoryStream(MakeCgm()))
            {
                Assert.Equal(ImGearFormats.CGM, ImGearFileFormats.Detect(stream).FormatId);
                stream.Position = 0;
                Assert.Equal(2, ImGearFileFormats.GetPageCount(stream, ImGearFormats.UNKNOWN));
            }
        }
        finally
        {
            ImGearFileFormats.Filters.Remove(ImGearFormats.CGM);
        }
    }

    [Fact]
    public void HpglWithAPrinterResetIsDetected()
    {
        ImGearFileFormats.Filters.Insert(0, ImGearHPGL.CreateHPGLFormat());
        try
        {
            // ESC E (printer reset) opens an HP-GL/2 job.
            byte[] hpgl = System.Text.Encoding.ASCII.GetBytes("\u001BEIN;SP1;PU0,0;PD100,0,100,100;PU;SP0;\u001BE");
            using (MemoryStream stream = new MemoryStream(hpgl))
                Assert.Equal(ImGearFormats.HPGL, ImGearFileFormats.Detect(stream).FormatId);
        }
        finally
        {
            ImGearFileFormats.Filters.Remove(ImGearFormats.HPGL);
        }
    }

    [Fact]
    public void FourBitIndexedVectorPageRasterizesWithItsOwnSixteenColourPalette()
    {
        // The drawing (the vector engine stand-in) supplies no palette, so the page's own is used.
        var page = new ImageGear.Vector.ImGearVectPage(16, 8, new ImGearColorSpace(ImGearColorSpaceIDs.I), new int[] { 4 });
        ImGearRasterPage raster = page.Rasterize();
        Assert.Equal(16, raster.DIB.Width);
        Assert.Equal(8, raster.DIB.Height);
        Assert.Equal(8, raster.DIB.BitDepth);
    }

    // The drawer writes 24-bit RGB for every page that is not indexed; the raster page takes that layout, so
    // the buffer sized from it holds what the drawer writes.
    [Fact]
    public void GrayVectorPageRasterizesInTheDrawersTwentyFourBitLayout()
    {
        var page = new ImageGear.Vector.ImGearVectPage(16, 8, new ImGearColorSpace(ImGearColorSpaceIDs.Gy), new int[] { 8 });
        Assert.Equal(24, page.Rasterize().DIB.BitDepth);
    }
}
