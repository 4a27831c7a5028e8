using System.IO;
using System.Text;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Formats;
using Xunit;

namespace Tests.Annotations;

public class ArtPageTests
{
    private static readonly ImGearRGBQuad Red = new ImGearRGBQuad(255, 0, 0);
    private static readonly ImGearRGBQuad Black = new ImGearRGBQuad(0, 0, 0);
    private static readonly ImGearRGBQuad Yellow = new ImGearRGBQuad(255, 255, 0);

    // The XML form holds the current marks.
    private static ImGearARTPage PageOfCurrentMarks()
    {
        ImGearARTPage page = new ImGearARTPage();
        page.AddMark(new ImGearARTRectangle(new ImGearRectangle(10, 10, 40, 30), Red, Black, ImGearARTPenStyle.SOLID, 2, 255), ImGearARTCoordinatesType.IMAGE_COORD);
        page.AddMark(new ImGearARTText(new ImGearRectangle(60, 10, 80, 20), "text", Black), ImGearARTCoordinatesType.IMAGE_COORD);
        page.AddMark(new ImGearARTLine(new ImGearPoint(5, 60), new ImGearPoint(90, 70), Red), ImGearARTCoordinatesType.IMAGE_COORD);
        page.AddMark(new ImGearARTPolygon(new[] { new ImGearPoint(100, 50), new ImGearPoint(140, 55), new ImGearPoint(120, 90) }, Red), ImGearARTCoordinatesType.IMAGE_COORD);
        page.AddMark(new ImGearARTRuler(new ImGearPoint(10, 100), new ImGearPoint(110, 100), Black), ImGearARTCoordinatesType.IMAGE_COORD);
        return page;
    }

    // The legacy binary form holds the legacy marks; the Wang form the classic ones among them (types up to 13).
    // (A filled polygon and a note do not round trip there yet: see the report.)
    private static ImGearARTPage PageOfLegacyMarks(bool wangTypesOnly)
    {
        ImGearARTPage page = new ImGearARTPage();
        page.AddMark(new ImGearARTHollowRectangle(new ImGearRectangle(10, 10, 40, 30), Red), ImGearARTCoordinatesType.IMAGE_COORD);
        page.AddMark(new ImGearARTTypedText(new ImGearRectangle(60, 10, 80, 20), "text", Black), ImGearARTCoordinatesType.IMAGE_COORD);
        page.AddMark(new ImGearARTLine(new ImGearPoint(5, 60), new ImGearPoint(90, 70), Red), ImGearARTCoordinatesType.IMAGE_COORD);
        page.AddMark(new ImGearARTTextStamp(new ImGearRectangle(80, 120, 60, 15), "stamp", Black), ImGearARTCoordinatesType.IMAGE_COORD);
        if (!wangTypesOnly)
        {
            page.AddMark(new ImGearARTRuler(new ImGearPoint(10, 100), new ImGearPoint(110, 100), Black), ImGearARTCoordinatesType.IMAGE_COORD);
            page.AddMark(new ImGearARTHighlighter(new ImGearRectangle(10, 120, 60, 15), Yellow), ImGearARTCoordinatesType.IMAGE_COORD);
        }
        return page;
    }

    private static string Describe(ImGearARTPage page)
    {
        StringBuilder text = new StringBuilder();
        foreach (ImGearARTGroup group in page.Groups)
        {
            for (int i = 0; i < group.Count; i++)
            {
                ImGearARTMark mark = group[i];
                text.Append((int)mark.Type).Append(' ').Append(mark.Bounds.Left).Append(',').Append(mark.Bounds.Top)
                    .Append(',').Append(mark.Bounds.Width).Append(',').Append(mark.Bounds.Height).Append(';');
            }
        }
        return text.ToString();
    }

    private static ImGearARTPage SaveAndLoad(ImGearARTPage page, ImGearARTSaveType form)
    {
        MemoryStream stream = new MemoryStream();
        ImGearART.SavePage(page, stream, 0, ImGearSavingModes.OVERWRITE, form);
        stream.Position = 0;
        return ImGearART.LoadPage(stream, 0);
    }

    [Fact]
    public void PageOfMarksSavedAsXmlLoadsBackEqual()
    {
        ImGearARTPage page = PageOfCurrentMarks();
        ImGearARTPage back = SaveAndLoad(page, ImGearARTSaveType.XML);
        Assert.NotNull(back);
        Assert.Equal(Describe(page), Describe(back));
    }

    [Theory]
    [InlineData(ImGearARTSaveType.LEGACY)]
    [InlineData(ImGearARTSaveType.WANG)]
    public void PageOfMarksSavedInBinaryFormLoadsBackEqual(ImGearARTSaveType form)
    {
        ImGearARTPage page = PageOfLegacyMarks(form == ImGearARTSaveType.WANG);
        ImGearARTPage back = SaveAndLoad(page, form);
        Assert.NotNull(back);
        Assert.Equal(Describe(page), Describe(back));
    }
}
