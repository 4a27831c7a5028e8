using AddWatermarkToImage;
using ImageGear.Core;
using Xunit;

namespace Tests.Programs;

// 007_AddWatermarkToImage. Its start stops in Main: the TIFF filter's parameter names are hidden strings (tokens),
// so GetByName("AllowRGBASaving") throws; Apply Text stops in 012's string decoder A.DE (ImGearARTText's colour),
// Apply Image at loading the PNG watermark (the core's PNG reader takes its chunk names from hidden strings).
// What the two watermark commands share, Snippets.ApplyWatermark, is tested with a watermark page made here.
public class AddWatermarkToImageTests
{
    private static byte[] Pixel(ImGearRasterPage page, int x, int y)
    {
        ImGearArrayRef row = page.DIB.GetRaster(y);
        byte[] bytes = (byte[])row.Content;
        int at = row.Offset + x * 3;
        return new[] { bytes[at], bytes[at + 1], bytes[at + 2] };
    }

    [Fact]
    public void ApplyWatermark_blends_the_scaled_watermark_into_the_middle_of_the_page()
    {
        // white 300 x 300 page; opaque black 40 x 20 watermark: scaled to 200 x 100 (2/3 of the page's
        // width), placed at (50, 100)
        ImGearRasterPage page = new ImGearRasterPage(300, 300, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new[] { 8, 8, 8 }, true);
        for (int y = 0; y < 300; y++)
        {
            ImGearArrayRef row = page.DIB.GetRaster(y);
            byte[] bytes = (byte[])row.Content;
            for (int i = 0; i < 300 * 3; i++)
                bytes[row.Offset + i] = 255;
        }
        ImGearRasterPage watermark = new ImGearRasterPage(40, 20, new ImGearColorSpace(ImGearColorSpaceIDs.RGBA), new[] { 8, 8, 8, 8 }, true);
        for (int y = 0; y < 20; y++)
        {
            ImGearArrayRef row = watermark.DIB.GetRaster(y);
            byte[] bytes = (byte[])row.Content;
            for (int x = 0; x < 40; x++)
                bytes[row.Offset + x * 4 + 3] = 255;
        }

        Snippets.ApplyWatermark(page, watermark);

        Assert.Equal(new byte[] { 0, 0, 0 }, Pixel(page, 150, 150));
        Assert.Equal(new byte[] { 0, 0, 0 }, Pixel(page, 52, 102));
        Assert.Equal(new byte[] { 255, 255, 255 }, Pixel(page, 47, 150));
        Assert.Equal(new byte[] { 255, 255, 255 }, Pixel(page, 150, 97));
        Assert.Equal(new byte[] { 255, 255, 255 }, Pixel(page, 252, 150));
    }
}
