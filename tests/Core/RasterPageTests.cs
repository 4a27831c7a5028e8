using ImageGear.Core;
using ImageGear.Formats;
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

    [Fact]
    public void BilevelAreaOfTwoRowsWritesEachRowFromItsOwnPixels()
    {
        ImGearRasterPage page = new ImGearRasterPage(20, 3, new ImGearColorSpace(ImGearColorSpaceIDs.I), new[] { 1 }, true);
        int[] values = { 0, 1, 1, 0, 1, 0, 0, 1 };
        ImGearPixelArray pixels = new ImGearPixelArray(8, 1, 1);
        for (int i = 0; i < 8; i++)
            pixels[i, 0] = values[i];
        page.DIB.UpdateAreaFrom(2, 0, 5, 1, pixels);
        for (int y = 0; y < 2; y++)
        {
            int[] row = new int[6];
            for (int x = 1; x <= 6; x++)
                row[x - 1] = page.DIB.GetPixelCopy(x, y)[0];
            Assert.Equal(new[] { 1, values[y * 4], values[y * 4 + 1], values[y * 4 + 2], values[y * 4 + 3], 1 }, row);
        }
    }

    [Fact]
    public void DiagonalLineCopyReadsThePixelsOnTheDiagonal()
    {
        ImGearRasterPage page = new ImGearRasterPage(4, 4, new ImGearColorSpace(ImGearColorSpaceIDs.Gy), new[] { 8 }, true);
        for (int y = 0; y < 4; y++)
            for (int x = 0; x < 4; x++)
            {
                ImGearPixel p = new ImGearPixel(1, 8);
                p[0] = y * 10 + x;
                page.DIB.UpdatePixelFrom(x, y, p);
            }
        ImGearPixelArray line = page.DIB.GetLineCopy(0, 0, 3, 3);
        Assert.Equal(new[] { 0, 11, 22 }, new[] { line[0, 0], line[1, 0], line[2, 0] });
    }

    [Fact]
    public void ClonedPageKeepsItsCommonMetadata()
    {
        ImGearRasterPage page = new ImGearRasterPage(4, 4, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new[] { 8, 8, 8 }, true);
        page.Metadata.Common.Compression = ImGearCompressions.LZW;

        ImGearRasterPage copy = (ImGearRasterPage)page.Clone();
        Assert.Equal(ImGearCompressions.LZW, copy.Metadata.Common.Compression);
    }

    // A resolution of no absolute unit with a 2:1 aspect is read as 144 by 72 per inch: in centimetres that is
    // 56.69 by 28.35.
    [Fact]
    public void ResolutionWithoutAbsoluteUnitConvertsToCentimetres()
    {
        ImGearResolution resolution = new ImGearResolution(2, 1, 1, 1, ImGearResolutionUnits.NO_ABS);
        resolution.ConvertUnits(ImGearResolutionUnits.CENTIMETERS);
        Assert.Equal(144 / 2.54, resolution.XNumerator / (double)resolution.XDenominator, 2);
        Assert.Equal(72 / 2.54, resolution.YNumerator / (double)resolution.YDenominator, 2);
    }
}
