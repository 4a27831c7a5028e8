using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;
using Xunit;

namespace Tests.Core;

public class FormatTests
{
    static FormatTests()
    {
        ImGearCommonFormats.Initialize();
    }

    private static ImGearRasterPage MakeRgbPage()
    {
        ImGearRasterPage page = new ImGearRasterPage(16, 8, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new[] { 8, 8, 8 }, true);
        for (int y = 0; y < 8; y++)
            for (int x = 0; x < 16; x++)
            {
                ImGearPixel p = new ImGearPixel(3, 8);
                p[0] = x * 15; p[1] = y * 30; p[2] = (x + y) * 10;
                page.DIB.UpdatePixelFrom(x, y, p);
            }
        return page;
    }

    private static byte[] MakeFile(ImageFormat format)
    {
        using (Bitmap bitmap = new Bitmap(16, 8, PixelFormat.Format24bppRgb))
        {
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 16; x++)
                    bitmap.SetPixel(x, y, Color.FromArgb(x * 15, y * 30, (x + y) * 10));
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, format);
                return stream.ToArray();
            }
        }
    }

    private static void AssertSamePixels(ImGearRasterPage expected, ImGearRasterPage actual)
    {
        Assert.Equal(expected.DIB.Width, actual.DIB.Width);
        Assert.Equal(expected.DIB.Height, actual.DIB.Height);
        for (int y = 0; y < expected.DIB.Height; y++)
            for (int x = 0; x < expected.DIB.Width; x++)
            {
                ImGearPixel a = expected.DIB.GetPixelCopy(x, y);
                ImGearPixel b = actual.DIB.GetPixelCopy(x, y);
                for (int c = 0; c < a.ChannelCount; c++)
                    Assert.Equal(a[c], b[c]);
            }
    }

    [Theory]
    [InlineData("tiff")]
    [InlineData("png")]
    [InlineData("bmp")]
    [InlineData("jpeg")]
    [InlineData("gif")]
    public void LoadsAPageFromAFileMadeBySystemDrawing(string kind)
    {
        ImageFormat format = kind switch
        {
            "tiff" => ImageFormat.Tiff,
            "png" => ImageFormat.Png,
            "bmp" => ImageFormat.Bmp,
            "jpeg" => ImageFormat.Jpeg,
            _ => ImageFormat.Gif,
        };
        using (MemoryStream stream = new MemoryStream(MakeFile(format)))
        {
            ImGearRasterPage page = (ImGearRasterPage)ImGearFileFormats.LoadPage(stream, 0);
            Assert.Equal(16, page.DIB.Width);
            Assert.Equal(8, page.DIB.Height);
            if (kind == "tiff" || kind == "png" || kind == "bmp")
            {
                ImGearPixel p = page.DIB.GetPixelCopy(5, 3);
                Assert.Equal(new[] { 75, 90, 80 }, new[] { p[0], p[1], p[2] });
            }
        }
    }

    [Theory]
    [InlineData(ImGearSavingFormats.TIF_UNCOMPRESSED)]
    [InlineData(ImGearSavingFormats.TIF_LZW)]
    [InlineData(ImGearSavingFormats.PNG)]
    [InlineData(ImGearSavingFormats.BMP_UNCOMP)]
    public void SavedPageLoadsBackEqual(ImGearSavingFormats saveFormat)
    {
        ImGearRasterPage page = MakeRgbPage();
        using (MemoryStream stream = new MemoryStream())
        {
            ImGearFileFormats.SavePage(page, stream, 0, ImGearSavingModes.OVERWRITE, saveFormat);
            stream.Position = 0;
            AssertSamePixels(page, (ImGearRasterPage)ImGearFileFormats.LoadPage(stream, 0));
        }
    }

    [Fact]
    public void JpegSaveLoadsBackClose()
    {
        ImGearRasterPage page = MakeRgbPage();
        using (MemoryStream stream = new MemoryStream())
        {
            ImGearFileFormats.SavePage(page, stream, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.JPG);
            stream.Position = 0;
            ImGearRasterPage back = (ImGearRasterPage)ImGearFileFormats.LoadPage(stream, 0);
            Assert.Equal(16, back.DIB.Width);
            ImGearPixel p = back.DIB.GetPixelCopy(5, 3);
            Assert.InRange(p[0], 75 - 24, 75 + 24);
        }
    }

    [Fact]
    public void GifSaveOfAPalettePageLoadsBackEqual()
    {
        ImGearRasterPage page = new ImGearRasterPage(10, 4, new ImGearColorSpace(ImGearColorSpaceIDs.I), new[] { 8 }, true);
        for (int x = 0; x < 10; x++)
        {
            ImGearPixel p = new ImGearPixel(1, 8);
            p[0] = x * 20;
            page.DIB.UpdatePixelFrom(x, 2, p);
        }
        using (MemoryStream stream = new MemoryStream())
        {
            ImGearFileFormats.SavePage(page, stream, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.GIF);
            stream.Position = 0;
            AssertSamePixels(page, (ImGearRasterPage)ImGearFileFormats.LoadPage(stream, 0));
        }
    }

    [Fact]
    public void DetectsTheFormatAndCountsPages()
    {
        ImGearRasterPage page = MakeRgbPage();
        using (MemoryStream stream = new MemoryStream())
        {
            ImGearFileFormats.SavePage(page, stream, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.TIF_UNCOMPRESSED);
            ImGearFileFormats.SavePage(page, stream, 1, ImGearSavingModes.APPEND, ImGearSavingFormats.TIF_UNCOMPRESSED);
            stream.Position = 0;
            Assert.Equal(ImGearFormats.TIF, ImGearFileFormats.Detect(stream).FormatId);
            stream.Position = 0;
            Assert.Equal(2, ImGearFileFormats.GetPageCount(stream, ImGearFormats.UNKNOWN));
        }
        using (MemoryStream png = new MemoryStream(MakeFile(ImageFormat.Png)))
            Assert.Equal(ImGearFormats.PNG, ImGearFileFormats.Detect(png).FormatId);
    }
}
