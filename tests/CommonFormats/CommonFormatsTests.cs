using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using ImageGear.Core;
using ImageGear.Formats;
using Xunit;

namespace Tests.CommonFormats;

// Issue 9's jobs not already covered by Tests.Core.FormatTests (BMP and JPEG), each after
// ImGearCommonFormats.Initialize(), the way the programs start. The TIFF and PNG jobs have no test yet: their
// readers fail on the hidden-string stand-ins (TIFF: the sub-IFD parameter's default; PNG: the chunk names).
public class CommonFormatsTests
{
    static CommonFormatsTests()
    {
        ImGearCommonFormats.Initialize();
    }

    private static ImGearRasterPage MakeRgbPage(int shift)
    {
        ImGearRasterPage page = new ImGearRasterPage(16, 16, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new[] { 8, 8, 8 }, true);
        for (int y = 0; y < 16; y++)
            for (int x = 0; x < 16; x++)
            {
                ImGearPixel p = new ImGearPixel(3, 8);
                p[0] = (x * 15 + shift) % 256; p[1] = y * 15; p[2] = shift;
                page.DIB.UpdatePixelFrom(x, y, p);
            }
        return page;
    }

    private static ImGearSavingFormats Saving(ImGearFormats format, ImGearCompressions compression)
    {
        // a saving format packs the format in the low 16 bits and the compression above them
        return (ImGearSavingFormats)((int)format | ((int)compression << 16));
    }

    // A JPEG made by System.Drawing with an EXIF APP1 segment (IFD0 holding one Make tag) put in after SOI.
    private static byte[] MakeJpegWithExif(string make)
    {
        byte[] jpeg;
        using (Bitmap bitmap = new Bitmap(16, 16, PixelFormat.Format24bppRgb))
        using (MemoryStream stream = new MemoryStream())
        {
            using (Graphics g = Graphics.FromImage(bitmap))
                g.Clear(Color.SteelBlue);
            bitmap.Save(stream, ImageFormat.Jpeg);
            jpeg = stream.ToArray();
        }
        byte[] value = Encoding.ASCII.GetBytes(make + "\0");
        MemoryStream tiff = new MemoryStream();
        BinaryWriter w = new BinaryWriter(tiff);
        w.Write(new byte[] { (byte)'I', (byte)'I', 42, 0 });
        w.Write(8);                      // IFD0 offset
        w.Write((short)1);               // one entry
        w.Write((short)0x010F);          // Make
        w.Write((short)2);               // ASCII
        w.Write(value.Length);
        w.Write(8 + 2 + 12 + 4);         // value offset, after the IFD
        w.Write(0);                      // no next IFD
        w.Write(value);
        byte[] exif = Encoding.ASCII.GetBytes("Exif\0\0");
        int length = 2 + exif.Length + (int)tiff.Length;
        MemoryStream result = new MemoryStream();
        result.Write(jpeg, 0, 2);        // SOI
        result.WriteByte(0xFF); result.WriteByte(0xE1);
        result.WriteByte((byte)(length >> 8)); result.WriteByte((byte)length);
        result.Write(exif, 0, exif.Length);
        tiff.WriteTo(result);
        result.Write(jpeg, 2, jpeg.Length - 2);
        return result.ToArray();
    }

    [Fact]
    public void JpegLoadedAndSavedKeepsItsExif()
    {
        const string make = "TestCameraMaker";
        using (MemoryStream input = new MemoryStream(MakeJpegWithExif(make)))
        using (MemoryStream output = new MemoryStream())
        {
            ImGearPage page = ImGearFileFormats.LoadPage(input, 0);
            ImGearFileFormats.SavePage(page, output, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.JPG);
            string saved = Encoding.ASCII.GetString(output.ToArray());
            Assert.Contains("Exif\0\0", saved);
            Assert.Contains(make, saved);
            output.Position = 0;
            Assert.Equal(16, ((ImGearRasterPage)ImGearFileFormats.LoadPage(output, 0)).DIB.Width);
        }
    }

    [Fact]
    public void IcoSavedPageLoadsBackEqualButForTheEvaluationCross()
    {
        ImGearRasterPage page = MakeRgbPage(30);
        using (MemoryStream stream = new MemoryStream())
        {
            ImGearFileFormats.SavePage(page, stream, 0, ImGearSavingModes.OVERWRITE, Saving(ImGearFormats.ICO, ImGearCompressions.NONE));
            stream.Position = 0;
            Assert.Equal(ImGearFormats.ICO, ImGearFileFormats.Detect(stream).FormatId);
            stream.Position = 0;
            ImGearRasterPage back = (ImGearRasterPage)ImGearFileFormats.LoadPage(stream, 0);
            Assert.Equal(16, back.DIB.Width);
            Assert.Equal(16, back.DIB.Height);
            // saved unlicensed, the page carries the evaluation cross (cleared pixels); the rest is as saved
            for (int y = 0; y < 16; y++)
                for (int x = 0; x < 16; x++)
                {
                    ImGearPixel a = page.DIB.GetPixelCopy(x, y);
                    ImGearPixel b = back.DIB.GetPixelCopy(x, y);
                    if (!(b[0] == 0 && b[1] == 0 && b[2] == 0))
                        Assert.Equal(new[] { a[0], a[1], a[2] }, new[] { b[0], b[1], b[2] });
                }
            ImGearPixel inside = back.DIB.GetPixelCopy(5, 1);
            Assert.Equal(new[] { 105, 15, 30 }, new[] { inside[0], inside[1], inside[2] });
        }
    }

    [Fact]
    public void RawPageLoadsWithTheGivenLayout()
    {
        // 2 header bytes to skip, then a 5x3 8-bit gray raster
        byte[] data = new byte[2 + 15];
        for (int i = 0; i < 15; i++)
            data[2 + i] = (byte)(i * 10);
        ImGearRawLoadOptions options = new ImGearRawLoadOptions();
        options.Offset = 2;
        options.Width = 5;
        options.Height = 3;
        options.ColorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.Gy);
        options.BitsPerChannel = 8;
        using (MemoryStream stream = new MemoryStream(data))
        {
            ImGearRasterPage page = (ImGearRasterPage)ImGearFileFormats.LoadPage(stream, 0, options);
            Assert.Equal(5, page.DIB.Width);
            Assert.Equal(3, page.DIB.Height);
            Assert.Equal(0, page.DIB.GetPixelCopy(0, 0)[0]);
            Assert.Equal(70, page.DIB.GetPixelCopy(2, 1)[0]);
            Assert.Equal(140, page.DIB.GetPixelCopy(4, 2)[0]);
        }
    }

    [Fact]
    public void LeafCameraDumpLoadsToAPageOfItsSize()
    {
        // a headerless 8-bit camera back dump: the file size alone (768 x 1024 bytes) names the model
        ImGearCameraRawFormats.Initialize();
        using (MemoryStream stream = new MemoryStream(new byte[768 * 1024]))
        {
            ImGearRasterPage page = (ImGearRasterPage)ImGearFileFormats.LoadPage(stream, 0);
            Assert.Equal(1024, page.DIB.Width);
            Assert.Equal(768, page.DIB.Height);
        }
    }
}
