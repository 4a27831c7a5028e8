using ImageGear.Core;
using Xunit;

namespace Tests.Core;

public class RasterPageTests
{
    [Fact]
    public void PageOfGivenSizeDepthAndColourSpaceHoldsPixelsAndClones()
    {
        ImGearRasterPage page = new ImGearRasterPage(7, 5, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new[] { 8, 8, 8 }, true);
        Assert.Equal(7, page.DIB.Width);
        Assert.Equal(5, page.DIB.Height);
        Assert.Equal(24, page.DIB.BitDepth);
        Assert.Equal(3, page.DIB.ChannelCount);

        ImGearPixel red = new ImGearPixel(3, 8);
        red[0] = 200; red[1] = 10; red[2] = 30;
        page.DIB.UpdatePixelFrom(6, 4, red);
        ImGearPixel back = page.DIB.GetPixelCopy(6, 4);
        Assert.Equal(new[] { 200, 10, 30 }, new[] { back[0], back[1], back[2] });

        ImGearRasterPage copy = (ImGearRasterPage)page.Clone();
        page.DIB.UpdatePixelFrom(6, 4, new ImGearPixel(3, 8));
        ImGearPixel kept = copy.DIB.GetPixelCopy(6, 4);
        Assert.Equal(200, kept[0]);
        Assert.Equal(0, page.DIB.GetPixelCopy(6, 4)[0]);
    }

    [Fact]
    public void BilevelPageStartsWhiteAndStoresSingleBlackPixels()
    {
        ImGearRasterPage page = new ImGearRasterPage(20, 3, new ImGearColorSpace(ImGearColorSpaceIDs.I), new[] { 1 }, true);
        Assert.Equal(1, page.DIB.GetPixelCopy(13, 1)[0]);
        page.DIB.UpdatePixelFrom(13, 1, new ImGearPixel(1, 1));
        Assert.Equal(0, page.DIB.GetPixelCopy(13, 1)[0]);
        Assert.Equal(1, page.DIB.GetPixelCopy(12, 1)[0]);
        Assert.Equal(1, page.DIB.GetPixelCopy(14, 1)[0]);
        Assert.Equal(1, page.DIB.GetPixelCopy(13, 0)[0]);
    }
}
