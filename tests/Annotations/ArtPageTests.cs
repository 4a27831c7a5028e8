using System.IO;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Formats;
using Xunit;

namespace Tests.Annotations;

public class ArtPageTests
{
    private static ImGearARTPage PageOfMarks()
    {
        ImGearRGBQuad red = new ImGearRGBQuad(255, 0, 0);
        ImGearRGBQuad black = new ImGearRGBQuad(0, 0, 0);
        ImGearARTPage page = new ImGearARTPage();
        page.AddMark(new ImGearARTRectangle(new ImGearRectangle(10, 10, 40, 30), red, black, ImGearARTPenStyle.SOLID, 2, 255), ImGearARTCoordinatesType.IMAGE_COORD);
        page.AddMark(new ImGearARTText(new ImGearRectangle(60, 10, 80, 20), "text", black), ImGearARTCoordinatesType.IMAGE_COORD);
        page.AddMark(new ImGearARTLine(new ImGearPoint(5, 60), new ImGearPoint(90, 70), red), ImGearARTCoordinatesType.IMAGE_COORD);
        page.AddMark(new ImGearARTPolygon(new[] { new ImGearPoint(100, 50), new ImGearPoint(140, 55), new ImGearPoint(120, 90) }, red), ImGearARTCoordinatesType.IMAGE_COORD);
        page.AddMark(new ImGearARTRuler(new ImGearPoint(10, 100), new ImGearPoint(110, 100), black), ImGearARTCoordinatesType.IMAGE_COORD);
        page.AddMark(new ImGearARTHighlighter(new ImGearRectangle(10, 120, 60, 15), new ImGearRGBQuad(255, 255, 0)), ImGearARTCoordinatesType.IMAGE_COORD);
        page.AddMark(new ImGearARTTextStamp(new ImGearRectangle(80, 120, 60, 15), "stamp", black), ImGearARTCoordinatesType.IMAGE_COORD);
        return page;
    }

    private static string Describe(ImGearARTPage page)
    {
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        foreach (ImGearARTGroup group in page.Groups)
        {
            for (int i = 0; i < group.Count; i++)
            {
                ImGearARTMark mark = group[i];
                text.Append(mark.Type).Append(' ').Append(mark.Bounds.Left).Append(',').Append(mark.Bounds.Top)
                    .Append(',').Append(mark.Bounds.Width).Append(',').Append(mark.Bounds.Height).Append(';');
            }
        }
        return text.ToString();
    }

    [Theory]
    [InlineData(ImGearARTSaveType.XML)]
    [InlineData(ImGearARTSaveType.LEGACY)]
    [InlineData(ImGearARTSaveType.WANG)]
    public void PageOfMarksSavedAndLoadedBackIsEqual(ImGearARTSaveType form)
    {
        ImGearARTPage page = PageOfMarks();
        MemoryStream stream = new MemoryStream();
        ImGearART.SavePage(page, stream, 0, ImGearSavingModes.OVERWRITE, form);

        stream.Position = 0;
        ImGearARTPage back = ImGearART.LoadPage(stream, 0);

        Assert.NotNull(back);
        Assert.Equal(Describe(page), Describe(back));
        Assert.Equal(page.MarkCount, back.MarkCount);
    }
}
