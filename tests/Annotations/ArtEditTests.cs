using ImageGear.ART;
using ImageGear.Core;
using Xunit;

namespace Tests.Annotations;

public class ArtEditTests
{
    private static ImGearRasterPage WhitePage()
    {
        ImGearRasterPage image = new ImGearRasterPage(100, 80, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new[] { 8, 8, 8 }, true);
        ImGearPixel white = new ImGearPixel(3, 8);
        white[0] = 255; white[1] = 255; white[2] = 255;
        for (int y = 0; y < 80; y++)
            for (int x = 0; x < 100; x++)
                image.DIB.UpdatePixelFrom(x, y, white);
        return image;
    }

    [Fact]
    public void MarksBurnedIntoRasterPageChangeItsPixels()
    {
        ImGearRasterPage image = WhitePage();

        ImGearARTPage page = new ImGearARTPage();
        page.AddMark(new ImGearARTRectangle(new ImGearRectangle(20, 20, 30, 20), new ImGearRGBQuad(255, 0, 0)), ImGearARTCoordinatesType.IMAGE_COORD);

        ImGearPage burned = ImGearART.BurnIn(image, page, ImGearARTBurnInOptions.ALL, null);

        ImGearPixel inside = burned.DIB.GetPixelCopy(35, 30);
        ImGearPixel outside = burned.DIB.GetPixelCopy(5, 5);
        Assert.NotEqual(new[] { outside[0], outside[1], outside[2] }, new[] { inside[0], inside[1], inside[2] });
        Assert.Equal(new[] { 255, 255, 255 }, new[] { outside[0], outside[1], outside[2] });
    }

    [Fact]
    public void BurnInOfChosenGroupsBurnsOnlyTheirMarks()
    {
        ImGearRasterPage image = new ImGearRasterPage(100, 80, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new[] { 8, 8, 8 }, true);
        ImGearARTPage page = new ImGearARTPage();
        page.Groups.Add(new ImGearARTGroup("first", null));
        page.Groups.Add(new ImGearARTGroup("second", null));
        ImGearRGBQuad red = new ImGearRGBQuad(255, 0, 0);
        page.AddMark(new ImGearARTRectangle(new ImGearRectangle(10, 10, 20, 20), red), ImGearARTCoordinatesType.IMAGE_COORD, "first");
        page.AddMark(new ImGearARTRectangle(new ImGearRectangle(60, 10, 20, 20), red), ImGearARTCoordinatesType.IMAGE_COORD, "second");

        ImGearPage burned = ImGearART.BurnIn(image, page, ImGearARTBurnInOptions.ALL, new[] { 1 });

        ImGearPixel inFirst = burned.DIB.GetPixelCopy(20, 20), inSecond = burned.DIB.GetPixelCopy(70, 20);
        Assert.Equal(new[] { 0, 0, 0 }, new[] { inFirst[0], inFirst[1], inFirst[2] });
        Assert.NotEqual(new[] { 0, 0, 0 }, new[] { inSecond[0], inSecond[1], inSecond[2] });
    }

    [Fact]
    public void BlackDraftBurnsTheMarksOntoBlackWithoutThePage()
    {
        ImGearRasterPage image = WhitePage();
        ImGearARTPage page = new ImGearARTPage();
        page.AddMark(new ImGearARTRectangle(new ImGearRectangle(20, 20, 30, 20), new ImGearRGBQuad(255, 0, 0)), ImGearARTCoordinatesType.IMAGE_COORD);

        ImGearPage burned = ImGearART.BurnIn(image, page, ImGearARTBurnInOptions.BLACK_DRAFT, null);

        ImGearPixel inside = burned.DIB.GetPixelCopy(35, 30), outside = burned.DIB.GetPixelCopy(5, 5);
        Assert.NotEqual(new[] { 0, 0, 0 }, new[] { inside[0], inside[1], inside[2] });
        Assert.Equal(new[] { 0, 0, 0 }, new[] { outside[0], outside[1], outside[2] });
    }

    [Fact]
    public void MarksGroupedSelectedAndMoveUndone()
    {
        ImGearARTPage page = new ImGearARTPage();
        page.Groups.Add(new ImGearARTGroup("notes", null));
        ImGearARTRectangle mark = new ImGearARTRectangle(new ImGearRectangle(10, 10, 40, 30), new ImGearRGBQuad(255, 0, 0));
        page.AddMark(mark, ImGearARTCoordinatesType.IMAGE_COORD, "notes");

        Assert.Equal(1, page.Groups["notes"].Count);
        Assert.Same(mark, page.Groups["notes"][0]);

        page.MarkSelect(mark, true);
        Assert.True(page.MarkIsSelected(mark));

        mark.Move(5, 7);
        Assert.Equal(15, mark.Bounds.Left);
        page.History.Undo();
        Assert.Equal(10, mark.Bounds.Left);
        Assert.Equal(10, mark.Bounds.Top);
    }
}
