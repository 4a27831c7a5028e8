using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using ImageGear.Core;
using ImageGear.Formats;
using Xunit;

namespace Tests.CommonFormats;

// The common formats' jobs not already covered by Tests.Core.FormatTests (BMP and JPEG), each after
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

    // A 2x2 icon of the given bit count, both colour rows the given row, whose AND mask marks the left column
    // transparent (mask bit 1) and the right opaque.
    private static byte[] MakeMaskedIcon(short bits, byte[] colourRow)
    {
        MemoryStream s = new MemoryStream();
        BinaryWriter w = new BinaryWriter(s);
        w.Write((short)0); w.Write((short)1); w.Write((short)1);            // directory: icon, one image
        w.Write((byte)2); w.Write((byte)2); w.Write((byte)0); w.Write((byte)0);
        w.Write((short)1); w.Write(bits);
        w.Write(40 + 2 * colourRow.Length + 8); w.Write(6 + 16);              // bytes in resource, offset
        w.Write(40); w.Write(2); w.Write(4); w.Write((short)1); w.Write(bits);
        w.Write(0); w.Write(0); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
        for (int row = 0; row < 2; row++)                                     // colour rows
            w.Write(colourRow);
        for (int row = 0; row < 2; row++)                                     // mask rows: left pixel set
            w.Write(new byte[] { 0x80, 0, 0, 0 });
        return s.ToArray();
    }

    [Fact]
    public void IcoMaskedPixelsLoadTransparent()
    {
        using (MemoryStream stream = new MemoryStream(MakeMaskedIcon(24, new byte[] { 10, 20, 30, 40, 50, 60, 0, 0 })))
        {
            ImGearRasterPage page = (ImGearRasterPage)ImGearFileFormats.LoadPage(stream, 0);
            Assert.Equal(new[] { 0, 1 }, new[] { page.DIB.GetPixelCopy(0, 0)[3], page.DIB.GetPixelCopy(1, 0)[3] });
            Assert.Equal(new[] { 30, 20, 10 }, new[] { page.DIB.GetPixelCopy(0, 1)[0], page.DIB.GetPixelCopy(0, 1)[1], page.DIB.GetPixelCopy(0, 1)[2] });
        }
    }

    // 16-bit icon pixels are 5-5-5 words: 0x7C00 is full red, 0x001F full blue; the mask gives alpha 0 or 255.
    [Fact]
    public void Ico16BitPixelsLoadAsFiveBitColours()
    {
        using (MemoryStream stream = new MemoryStream(MakeMaskedIcon(16, new byte[] { 0x00, 0x7C, 0x1F, 0x00 })))
        {
            ImGearRasterPage page = (ImGearRasterPage)ImGearFileFormats.LoadPage(stream, 0);
            ImGearPixel left = page.DIB.GetPixelCopy(0, 1), right = page.DIB.GetPixelCopy(1, 1);
            Assert.Equal(new[] { 255, 0, 0, 0, 0, 0, 255, 255 }, new[] { left[0], left[1], left[2], left[3], right[0], right[1], right[2], right[3] });
        }
    }

    // A 4x1 4-bit run-length BMP: a run of one pixel 1, a delta of one pixel to the right, a run of two pixels 3.
    [Fact]
    public void Rle4BmpDeltaAtAnOddPixelSkipsOnePixel()
    {
        byte[] data = { 1, 0x10, 0, 2, 1, 0, 2, 0x33, 0, 0, 0, 1 };
        MemoryStream s = new MemoryStream();
        BinaryWriter w = new BinaryWriter(s);
        int offset = 14 + 40 + 16 * 4;
        w.Write((byte)'B'); w.Write((byte)'M'); w.Write(offset + data.Length); w.Write(0); w.Write(offset);
        w.Write(40); w.Write(4); w.Write(1); w.Write((short)1); w.Write((short)4);
        w.Write(2); w.Write(data.Length); w.Write(0); w.Write(0); w.Write(16); w.Write(0);
        for (int i = 0; i < 16; i++)
            w.Write(new byte[] { (byte)(i * 16), (byte)(i * 16), (byte)(i * 16), 0 });
        w.Write(data);
        s.Position = 0;
        ImGearRasterPage page = (ImGearRasterPage)ImGearFileFormats.LoadPage(s, 0);
        int[] pixels = new int[4];
        for (int x = 0; x < 4; x++)
            pixels[x] = page.DIB.GetPixelCopy(x, 0)[0];
        Assert.Equal(new[] { 1, 0, 3, 3 }, pixels);
    }

    // A 1x1 GIF whose image is preceded by a comment holding a comma (the image separator's byte value).
    private static byte[] MakeCommentedGif()
    {
        MemoryStream s = new MemoryStream();
        s.Write(Encoding.ASCII.GetBytes("GIF89a"), 0, 6);
        s.Write(new byte[] { 1, 0, 1, 0, 0x80, 0, 0 }, 0, 7);                  // 1x1, global table of 2
        s.Write(new byte[] { 0, 0, 0, 255, 255, 255 }, 0, 6);
        byte[] comment = Encoding.ASCII.GetBytes("red, green");
        s.WriteByte(0x21); s.WriteByte(0xFE); s.WriteByte((byte)comment.Length);
        s.Write(comment, 0, comment.Length); s.WriteByte(0);
        s.Write(new byte[] { 0x2C, 0, 0, 0, 0, 1, 0, 1, 0, 0 }, 0, 10);       // image descriptor
        s.Write(new byte[] { 2, 2, 0x4C, 0x01, 0, 0x3B }, 0, 6);             // one pixel of index 1, trailer
        return s.ToArray();
    }

    [Fact]
    public void GifPageMetadataUpdatedOverACommentKeepsTheImage()
    {
        byte[] gif = MakeCommentedGif();
        ImGearMetadataHead metadata = ImGearFileFormats.LoadPageMetadata(new MemoryStream(gif), 0);
        using (MemoryStream output = new MemoryStream())
        {
            ImGearFileFormats.UpdatePageMetadata(new MemoryStream(gif), output, metadata, 0);
            output.Position = 0;
            ImGearRasterPage page = (ImGearRasterPage)ImGearFileFormats.LoadPage(output, 0);
            Assert.Equal(1, page.DIB.Width);
            Assert.Equal(255, page.DIB.Palette[page.DIB.GetPixelCopy(0, 0)[0]].Red);
        }
    }

    // An uncompressed 2x2 one-channel SGI image, 2-D or 3-D (rows bottom up), loads each row from its own place, as an
    // indexed page over a gray palette. The filter is made without its constructor, which takes its names from
    // the advanced formats' missing resource (see the README).
    [Fact]
    public void UncompressedOneChannelSgiLoadsEachRowOverAGrayPalette()
    {
        foreach (byte dimension in new byte[] { 2, 3 })
        {
            MemoryStream s = new MemoryStream();
            s.Write(new byte[] { 1, 218, 0, 1, 0, dimension, 0, 2, 0, 2, 0, 1 }, 0, 12);   // magic, raw, 1 byte, 2-D or 3-D, 2x2x1
            s.SetLength(512);
            s.Position = 512;
            s.Write(new byte[] { 10, 11, 20, 21 }, 0, 4);
            A.SgiFormat sgi = (A.SgiFormat)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(A.SgiFormat));
            ImGearRasterPage page = (ImGearRasterPage)sgi.LoadPage(Palettes.BinaryStream.FromBytes(s.ToArray()), 0, (App.Core.PageMode)3, sgi.PP());
            int[] pixels = new int[4];
            for (int i = 0; i < 4; i++)
                pixels[i] = page.DIB.GetPixelCopy(i % 2, 1 - i / 2)[0];
            Assert.Equal(new[] { 10, 11, 20, 21 }, pixels);
            Assert.Equal(20, page.DIB.Palette[20].Green);
        }
    }
}
