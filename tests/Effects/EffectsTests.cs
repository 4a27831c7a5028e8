using System;
using ImageGear.Core;
using ImageGear.Processing;
using Xunit;

namespace Tests.Effects;

public class EffectsTests
{
    private static ImGearRasterPage Gradient(int width, int height)
    {
        ImGearRasterPage page = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new[] { 8, 8, 8 }, true);
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                ImGearPixel p = new ImGearPixel(3, 8);
                p[0] = (x * 255) / (width - 1);
                p[1] = (y * 255) / (height - 1);
                p[2] = ((x + y) * 7) % 256;
                page.DIB.UpdatePixelFrom(x, y, p);
            }
        }
        return page;
    }

    private static int Diff(ImGearRasterPage a, ImGearRasterPage b, int x, int y)
    {
        ImGearPixel p = a.DIB.GetPixelCopy(x, y), q = b.DIB.GetPixelCopy(x, y);
        return Math.Abs(p[0] - q[0]) + Math.Abs(p[1] - q[1]) + Math.Abs(p[2] - q[2]);
    }

    private static int Changed(ImGearRasterPage a, ImGearRasterPage b)
    {
        int n = 0;
        for (int y = 0; y < a.DIB.Height; y++)
            for (int x = 0; x < a.DIB.Width; x++)
                if (Diff(a, b, x, y) != 0) n++;
        return n;
    }

    [Fact]
    public void SolarizeInvertsSamplesAboveTheThresholdOnly()
    {
        ImGearRasterPage page = Gradient(32, 8);
        ImGearRasterPage before = (ImGearRasterPage)page.Clone();
        ImGearEffects.Solarize(page, 128);
        for (int x = 0; x < 32; x++)
        {
            int was = before.DIB.GetPixelCopy(x, 3)[0];
            int now = page.DIB.GetPixelCopy(x, 3)[0];
            Assert.Equal(was > 128 ? 255 - was : was, now);
        }
    }

    [Fact]
    public void MosaicDrawsCellBordersAcrossThePage()
    {
        ImGearRasterPage page = Gradient(40, 40);
        ImGearRasterPage before = (ImGearRasterPage)page.Clone();
        ImGearEffects.Mosaic(page, new ImGearMosaicFillParams(), new ImGearMosaicCellParams(), new ImGearMosaicBorderParams(), null);
        Assert.Equal(40, page.DIB.Width);
        Assert.True(Changed(page, before) > 40 * 40 / 10);
    }

    [Fact]
    public void RippleShearMovesPixelsButKeepsTheSize()
    {
        ImGearRasterPage page = Gradient(40, 40);
        ImGearRasterPage before = (ImGearRasterPage)page.Clone();
        ImGearEffects.Ripple(page, 5f, 10, 10, ImGearRipplePattern.HorizontalShear, 1f, false);
        Assert.Equal(40, page.DIB.Width);
        Assert.Equal(40, page.DIB.Height);
        Assert.True(Changed(page, before) > 0);
    }

    [Fact]
    public void WholePageEffectKeepsThePixelsOutsideTheRegionOfInterest()
    {
        ImGearRasterPage page = Gradient(20, 20);
        ImGearRasterPage before = (ImGearRasterPage)page.Clone();
        page.ROI = new ImGearROIRectangle(5, 5, 10, 10);
        ImGearPixel brown = new ImGearPixel(3, 8);
        brown[0] = 160; brown[1] = 110; brown[2] = 60;
        ImGearEffects.Sepia(page, brown);
        for (int y = 0; y < 20; y++)
            for (int x = 0; x < 20; x++)
                if (x < 5 || y < 5 || x >= 15 || y >= 15)
                    Assert.Equal(0, Diff(page, before, x, y));
        Assert.True(Changed(page, before) > 0);
    }

    [Fact]
    public void MonochromeFilmTurnsAColourPageGray()
    {
        ImGearRasterPage page = Gradient(24, 6);
        ImGearEffects.MonochromeFilm(page, ImGearMonochromeFilmPreset.KodakTriX);
        for (int y = 0; y < 6; y++)
            for (int x = 0; x < 24; x++)
            {
                ImGearPixel p = page.DIB.GetPixelCopy(x, y);
                Assert.True(Math.Abs(p[0] - p[1]) <= 1 && Math.Abs(p[1] - p[2]) <= 1);
            }
    }

    [Fact]
    public void SpatterWithAMaskRegionKeepsThePixelsOutsideIt()
    {
        ImGearRasterPage page = Gradient(30, 30);
        ImGearRasterPage before = (ImGearRasterPage)page.Clone();
        page.ROI = new ImGearROIMask(0, 0, new ImGearEllipse(new ImGearPoint(5, 5), new ImGearPoint(24, 24)));
        ImGearEffects.Spatter(page, 6, 6, 0);
        for (int y = 0; y < 30; y++)
            for (int x = 0; x < 30; x++)
                if (x < 5 || y < 5 || x > 24 || y > 24)
                    Assert.Equal(0, Diff(page, before, x, y));
        Assert.True(Changed(page, before) > 0);
    }

    [Fact]
    public void RoiMaskIntersectedWithAnEqualMaskKeepsItsSelection()
    {
        ImGearROIMask mask = new ImGearROIMask(0, 0, new ImGearEllipse(new ImGearPoint(0, 0), new ImGearPoint(19, 19)));
        ImGearROIMask other = new ImGearROIMask(0, 0, new ImGearEllipse(new ImGearPoint(0, 0), new ImGearPoint(19, 19)));
        Assert.True(mask.PointInRegion(10, 10));
        object overlaps = typeof(ImGearROIMask).GetMethod("IntersectWith", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(mask, new object[] { other });
        Assert.True((bool)overlaps);
        // selected in both: still selected; selected in neither (the corner): still not
        Assert.True(mask.PointInRegion(10, 10));
        Assert.False(mask.PointInRegion(0, 0));
    }
}
