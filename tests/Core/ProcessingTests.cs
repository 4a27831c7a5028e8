using ImageGear.Core;
using ImageGear.Processing;
using ImageGear.Processing.ImageClean;
using Xunit;

namespace Tests.Core;

public class ProcessingTests
{
    private static ImGearRasterPage MakeRgbPage(int width, int height)
    {
        ImGearRasterPage page = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new[] { 8, 8, 8 }, true);
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                ImGearPixel p = new ImGearPixel(3, 8);
                p[0] = x * 10; p[1] = y * 10; p[2] = 7;
                page.DIB.UpdatePixelFrom(x, y, p);
            }
        return page;
    }

    private static int[] Rgb(ImGearRasterPage page, int x, int y)
    {
        ImGearPixel p = page.DIB.GetPixelCopy(x, y);
        return new[] { p[0], p[1], p[2] };
    }

    [Fact]
    public void RotateFlipCropAndResizeMovePixels()
    {
        ImGearRasterPage page = MakeRgbPage(6, 4);
        ImGearProcessing.Rotate(page, ImGearRotationValues.VALUE_90);
        Assert.Equal(4, page.DIB.Width);
        Assert.Equal(6, page.DIB.Height);
        // clockwise: the old top-left corner goes to the top-right
        Assert.Equal(new[] { 0, 0, 7 }, Rgb(page, 3, 0));

        page = MakeRgbPage(6, 4);
        ImGearProcessing.Flip(page, ImGearFlipModes.HORIZONTAL);
        Assert.Equal(new[] { 50, 0, 7 }, Rgb(page, 0, 0));

        page = MakeRgbPage(6, 4);
        ImGearProcessing.Crop(page, 2, 1, 3, 2);
        Assert.Equal(3, page.DIB.Width);
        Assert.Equal(2, page.DIB.Height);
        Assert.Equal(new[] { 20, 10, 7 }, Rgb(page, 0, 0));

        page = MakeRgbPage(6, 4);
        ImGearProcessing.Resize(page, 12, 8, new ImGearNearestNeighborInterpolationOptions());
        Assert.Equal(12, page.DIB.Width);
        Assert.Equal(8, page.DIB.Height);
        Assert.Equal(new[] { 50, 30, 7 }, Rgb(page, 11, 7));
    }

    [Fact]
    public void ConvertsColourSpaceAndReducesColours()
    {
        ImGearRasterPage page = MakeRgbPage(6, 4);
        ImGearRasterProcessing.ConvertColorSpace(page, new ImGearColorSpace(ImGearColorSpaceIDs.Gy));
        Assert.Equal(1, page.DIB.ChannelCount);
        Assert.Equal(ImGearColorSpaceIDs.Gy, page.DIB.ColorSpace.Value);

        page = MakeRgbPage(6, 4);
        ImGearRasterProcessing.Reduce(page, new ImGearColorSpace(ImGearColorSpaceIDs.I), new[] { 1 }, ImGearReductionMethods.BITONAL, new ImGearReductionOptions());
        Assert.Equal(1, page.DIB.BitDepth);
        Assert.Equal(ImGearColorSpaceIDs.I, page.DIB.ColorSpace.Value);
    }

    [Fact]
    public void ReductionToOneBitWeighsRedAboveBlueAndKeepsWhiteWhite()
    {
        // Orange (255, 128, 0) is light grey (152) with red weighted 77 and blue 28; with the
        // weights swapped it was 103, below the diffusion threshold 128, and came out black.
        ImGearRasterPage page = new ImGearRasterPage(1, 1, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new[] { 8, 8, 8 }, true);
        ImGearPixel orange = new ImGearPixel(3, 8);
        orange[0] = 255; orange[1] = 128; orange[2] = 0;
        page.DIB.UpdatePixelFrom(0, 0, orange);
        ImGearRasterProcessing.Reduce(page, new ImGearColorSpace(ImGearColorSpaceIDs.I), new[] { 1 }, ImGearReductionMethods.DIFFUSE, new ImGearReductionOptions());
        Assert.Equal(1, page.DIB.GetPixelCopy(0, 0)[0]);

        // An ordered dither of white grey leaves no black dot in the 16 x 16 tile.
        page = new ImGearRasterPage(16, 16, new ImGearColorSpace(ImGearColorSpaceIDs.Gy), new[] { 8 }, true);
        ImGearPixel white = new ImGearPixel(1, 8);
        white[0] = 255;
        for (int y = 0; y < 16; y++)
            for (int x = 0; x < 16; x++)
                page.DIB.UpdatePixelFrom(x, y, white);
        ImGearRasterProcessing.Reduce(page, new ImGearColorSpace(ImGearColorSpaceIDs.I), new[] { 1 }, ImGearReductionMethods.BAYER, new ImGearReductionOptions());
        for (int y = 0; y < 16; y++)
            for (int x = 0; x < 16; x++)
                Assert.Equal(1, page.DIB.GetPixelCopy(x, y)[0]);
    }

    [Fact]
    public void ImageCleanRemovesLinesAndPunchHoles()
    {
        // a white 200 dpi page with a long black horizontal line and a round black hole, made bilevel
        // the way a program gets a scan: through the colour reducer, which writes every row
        ImGearRasterPage page = new ImGearRasterPage(400, 300, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new[] { 8, 8, 8 }, true);
        ImGearPixel white = new ImGearPixel(3, 8);
        white[0] = white[1] = white[2] = 255;
        for (int y = 0; y < 300; y++)
            for (int x = 0; x < 400; x++)
            {
                bool line = x >= 20 && x < 380 && y >= 150 && y < 152;
                bool hole = (x - 40) * (x - 40) + (y - 60) * (y - 60) <= 20 * 20;
                if (!line && !hole)
                    page.DIB.UpdatePixelFrom(x, y, white);
            }
        ImGearRasterProcessing.Reduce(page, new ImGearColorSpace(ImGearColorSpaceIDs.I), new[] { 1 }, ImGearReductionMethods.BITONAL, new ImGearReductionOptions());
        page.DIB.ImageResolution = new ImGearResolution(200, 1, 200, 1, ImGearResolutionUnits.INCHES);
        Assert.Equal(0, page.DIB.GetPixelCopy(200, 150)[0]);
        Assert.Equal(0, page.DIB.GetPixelCopy(40, 60)[0]);

        ImGearIC.RemoveLines(page, new ImGearICLineOptions());
        Assert.Equal(1, page.DIB.GetPixelCopy(200, 150)[0]);

        ImGearIC.RemovePunchHoles(page, new ImGearICPunchHoleOptions());
        Assert.Equal(1, page.DIB.GetPixelCopy(40, 60)[0]);
    }

    private static ImGearRasterPage GrayPage(int width, int depth, int value)
    {
        ImGearRasterPage page = new ImGearRasterPage(width, 1, new ImGearColorSpace(ImGearColorSpaceIDs.Gy), new[] { depth }, true);
        ImGearPixel p = new ImGearPixel(1, depth);
        p[0] = value;
        for (int x = 0; x < width; x++)
            page.DIB.UpdatePixelFrom(x, 0, p);
        return page;
    }

    [Fact]
    public void MergeAddCoversOneColumnPagesAndSaturatesSixteenBit()
    {
        ImGearRasterPage narrow = GrayPage(1, 8, 100);
        ImGearRasterProcessing.Merge(narrow, GrayPage(1, 8, 20), 0, 0, ImGearMergeModes.ADD);
        Assert.Equal(120, narrow.DIB.GetPixelCopy(0, 0)[0]);

        ImGearRasterPage wide = GrayPage(2, 16, 40000);
        ImGearRasterProcessing.Merge(wide, GrayPage(2, 16, 30000), 0, 0, ImGearMergeModes.ADD);
        Assert.Equal(65535, wide.DIB.GetPixelCopy(1, 0)[0]);
    }

    private static ImGearRasterPage Bilevel(params int[] values)
    {
        ImGearRasterPage page = new ImGearRasterPage(values.Length, 1, new ImGearColorSpace(ImGearColorSpaceIDs.I), new[] { 1 }, true);
        for (int x = 0; x < values.Length; x++)
            if (values[x] == 0)
                page.DIB.UpdatePixelFrom(x, 0, new ImGearPixel(1, 1));
        return page;
    }

    private static string Row(ImGearRasterPage page)
    {
        string row = "";
        for (int x = 0; x < page.DIB.Width; x++)
            row += page.DIB.GetPixelCopy(x, 0)[0];
        return row;
    }

    [Fact]
    public void BilevelMergeKeepsLeftOnNotAndDivideIsOrWithTheRightInverted()
    {
        ImGearRasterPage kept = Bilevel(0, 0, 1, 1);
        ImGearRasterProcessing.Merge(kept, Bilevel(0, 1, 0, 1), 0, 0, ImGearMergeModes.NOT);
        Assert.Equal("0011", Row(kept));

        ImGearRasterPage divided = Bilevel(0, 0, 1, 1);
        ImGearRasterProcessing.Merge(divided, Bilevel(0, 1, 0, 1), 0, 0, ImGearMergeModes.DIVIDE);
        ImGearRasterPage ored = Bilevel(0, 0, 1, 1);
        ImGearRasterProcessing.Merge(ored, Bilevel(1, 0, 1, 0), 0, 0, ImGearMergeModes.OR);
        Assert.Equal(Row(ored), Row(divided));
    }

    [Fact]
    public void ConcatenatedLookupTablesApplyTheFirstThenTheSecond()
    {
        // 8-bit output into a table with 16-bit output: the result keeps the wider output
        ImGearFullLUT first = new ImGearFullLUT(8, false, 8, false);
        ImGearFullLUT second = new ImGearFullLUT(8, false, 16, false);
        for (int i = 0; i < 256; i++)
        {
            first[i] = i;
            second[i] = i * 4;
        }
        ImGearLUT full = first.Concatenate(second);
        Assert.Equal(16, full.OutputDepth);
        Assert.Equal(400, full[100]);

        ImGearLinearLUT scale = new ImGearLinearLUT(8, false, 8, false) { Slope = 2 };
        ImGearLinearLUT shift = new ImGearLinearLUT(8, false, 8, false) { Slope = 3, Intercept = 5 };
        Assert.Equal(65, scale.Concatenate(shift)[10]);

        ImGearLinearLUT widen = new ImGearLinearLUT(8, false, 16, false) { Slope = 4 };
        Assert.Equal(400, new ImGearLinearLUT(8, false, 8, false).Concatenate(widen)[100]);
    }
}
