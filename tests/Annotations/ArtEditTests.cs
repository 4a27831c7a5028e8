using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ImageGear.ART;
using ImageGear.ART.Forms;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Windows.Forms;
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

    private static MemoryStream XmlDocumentWithGroup(string groupName)
    {
        string xml = "<?xml version=\"1.0\"?>\n<ARTDocument xmlns=\"http://tempuri.org/ARTXMLStorage.xsd\">\n<ARTPage>\n<ARTGroup>\n<Name>"
            + groupName + "</Name>\n</ARTGroup>\n</ARTPage>\n</ARTDocument>\n";
        return new MemoryStream(Encoding.UTF8.GetBytes(xml));
    }

    [Fact]
    public void XmlPageLoadKeepsGroupNameOutsideAscii()
    {
        ImGearARTPage page = ImGearART.LoadPage(XmlDocumentWithGroup("Gr\u00fc\u00dfe"), 0);

        Assert.NotNull(page.Groups["Gr\u00fc\u00dfe"]);
    }

    [Fact]
    public void XmlPageLoadFindsPageThatFollowsThePreviousWithoutWhitespace()
    {
        string xml = "<?xml version=\"1.0\"?>\n<ARTDocument xmlns=\"http://tempuri.org/ARTXMLStorage.xsd\">\n"
            + "<ARTPage><ARTGroup><Name>a</Name></ARTGroup></ARTPage><ARTPage>\n<ARTGroup><Name>b</Name></ARTGroup>\n"
            + "</ARTPage><ARTPage>\n<ARTGroup><Name>c</Name></ARTGroup>\n</ARTPage>\n</ARTDocument>\n";

        ImGearARTPage page = ImGearART.LoadPage(new MemoryStream(Encoding.UTF8.GetBytes(xml)), 1);

        Assert.NotNull(page.Groups["b"]);
    }

    [Fact]
    public void LoadEventHandlersThatDecideToKeepPageAndGroupKeepThem()
    {
        ImGearARTLoadEvents events = new ImGearARTLoadEvents();
        events.CreatingGroup = (sender, e) => { e.IgnoreGroup = e.Group.Name.Length == 0; };
        events.CreatingPage = (sender, e) => { e.IgnorePage = e.Page.Groups.Count == 0; };

        ImGearARTPage page = ImGearART.LoadPage(XmlDocumentWithGroup("notes"), 0, events);

        Assert.NotNull(page);
        Assert.NotNull(page.Groups["notes"]);
    }

    [Fact]
    public void RemovingGroupByUnknownNameLeavesTheGroups()
    {
        ImGearARTPage page = new ImGearARTPage();
        page.Groups.Add(new ImGearARTGroup("notes", null));

        page.Groups.Remove("other");

        Assert.NotNull(page.Groups["notes"]);
    }

    [Fact]
    public void PolyRulerGivesBackTheUnitSetOnAbsolutePage()
    {
        ImGearARTPage page = new ImGearARTPage();
        page.Resolution = new ImGearResolution(300, 1, 300, 1, ImGearResolutionUnits.INCHES);
        ImGearARTPolyRuler ruler = new ImGearARTPolyRuler(new[] { new ImGearPoint(0, 0), new ImGearPoint(300, 0) }, new ImGearRGBQuad(255, 0, 0));
        page.AddMark(ruler, ImGearARTCoordinatesType.IMAGE_COORD);

        ruler.MeasurementUnit = ImGearARTMeasurementUnit.Inch;

        Assert.Equal(ImGearARTAspectKind.Absolute, page.AspectKind);
        Assert.Equal(ImGearARTMeasurementUnit.Inch, ruler.MeasurementUnit);
    }

    [Fact]
    public void DecryptAfterPasswordIsClearedRestoresThePixels()
    {
        ImGearRasterPage image = WhitePage();
        ImGearARTEncryption encryption = new ImGearARTEncryption(new ImGearRectangle(20, 20, 30, 20), "secret");
        encryption.Encrypt(image);
        ImGearPixel encrypted = image.DIB.GetPixelCopy(30, 30);
        Assert.NotEqual(new[] { 255, 255, 255 }, new[] { encrypted[0], encrypted[1], encrypted[2] });

        encryption.Password = "";
        encryption.Decrypt();

        ImGearPixel restored = image.DIB.GetPixelCopy(30, 30);
        Assert.Equal(new[] { 255, 255, 255 }, new[] { restored[0], restored[1], restored[2] });
    }

    [Fact]
    public void PagePointsRoundTripThroughTheDisplayOnQuarterTurnOrientations()
    {
        ImGearPageDisplay display = new ImGearPageDisplay(WhitePage());
        Tests.WinForms.PageViewTests.PlainView view = new Tests.WinForms.PageViewTests.PlainView(100, 80);
        display.UpdateZoomFrom(new ImGearZoomInfo(1, 1, true, true));
        foreach (ImGearOrientationModes mode in new[] { ImGearOrientationModes.LEFT_TOP, ImGearOrientationModes.RIGHT_BOTTOM })
        {
            ImGearARTPage page = new ImGearARTPage();
            page.Orientation = new ImGearOrientation(mode);
            ImGearPoint[] p = { new ImGearPoint(10, 20) };

            page.ConvertCoordinates(view, display, null, ImGearCoordConvModes.IMAGE_TO_DEVICE, p);
            page.ConvertCoordinates(view, display, null, ImGearCoordConvModes.DEVICE_TO_IMAGE, p);

            Assert.Equal(new[] { 10, 20 }, new[] { p[0].X, p[0].Y });
        }
    }

    [Fact]
    public void MarkEditingPointsRoundTripOnQuarterTurnOrientations()
    {
        ImGearPageDisplay display = new ImGearPageDisplay(WhitePage());
        Tests.WinForms.PageViewTests.PlainView view = new Tests.WinForms.PageViewTests.PlainView(100, 80);
        display.UpdateZoomFrom(new ImGearZoomInfo(1, 1, true, true));
        foreach (ImGearOrientationModes mode in new[] { ImGearOrientationModes.LEFT_TOP, ImGearOrientationModes.RIGHT_BOTTOM })
        {
            ImGearARTPage page = new ImGearARTPage();
            page.Orientation = new ImGearOrientation(mode);
            A.I converter = new A.I(view, display, page, new A.HAB(null, view), 0, 0, 1.0);
            ImGearPoint[] p = { new ImGearPoint(10, 20) };
            ImGearDoublePoint[] d = { new ImGearDoublePoint(10, 20) };

            converter.K(p); converter.L(p);
            converter.K(d); converter.L(d);

            Assert.Equal(new[] { 10, 20 }, new[] { p[0].X, p[0].Y });
            Assert.Equal(new[] { 10.0, 20.0 }, new[] { d[0].X, d[0].Y });
        }
    }

    [Fact]
    public void RichTextToolBarFollowsTheSelectionWithoutChangingItsFont()
    {
        ImGearARTRichText mark = new ImGearARTRichText(new ImGearRectangle(0, 0, 200, 100), @"{\rtf1\ansi ABCDEF}");
        ImGearARTRichTextControl text = mark.Control;
        _ = text.Handle; // Mono's rich text box reads the selection's formatting once its window exists
        text.SelectAll();
        text.SelectionFont = new Font(FontFamily.GenericSerif, 20);
        ImGearPageView view = new ImGearPageView();
        new Form().Controls.Add(view);
        ImGearARTRTFToolBar toolBar = new ImGearARTRTFToolBar(view, mark);

        // The toolbar shows serif 20; the text then takes sans 10 and is selected anew.
        text.SelectionFont = new Font(FontFamily.GenericSansSerif, 10);
        text.Select(0, 0);
        text.SelectAll();

        Assert.Equal(FontFamily.GenericSansSerif.Name, text.SelectionFont.Name);
        Assert.Equal(10, text.SelectionFont.Size);
    }

    [Fact]
    public void PasswordsDifferingOutsideAsciiEncryptDifferently()
    {
        ImGearRasterPage first = WhitePage(), second = WhitePage();
        new ImGearARTEncryption(new ImGearRectangle(20, 20, 30, 20), "\u00e9t\u00e9").Encrypt(first);
        new ImGearARTEncryption(new ImGearRectangle(20, 20, 30, 20), "\u00fct\u00fc").Encrypt(second);

        ImGearPixel a = first.DIB.GetPixelCopy(30, 30), b = second.DIB.GetPixelCopy(30, 30);
        Assert.NotEqual(new[] { a[0], a[1], a[2] }, new[] { b[0], b[1], b[2] });
    }

    [Fact]
    public void StatisticsReportAPointChangeOnce()
    {
        ImGearARTPolygon polygon = new ImGearARTPolygon(new[] { new ImGearPoint(0, 0), new ImGearPoint(40, 0), new ImGearPoint(0, 30) }, new ImGearRGBQuad(255, 0, 0));
        int areaChanges = 0;
        polygon.Statistics.PropertyChanged += (sender, e) => { if (e.PropertyName == "Area") areaChanges++; };

        polygon.SetPoint(1, new ImGearPoint(60, 0));

        Assert.Equal(1, areaChanges);
    }

    private sealed class HideMarkController : ImGearARTAccessController
    {
        public ImGearARTMark Hidden;
        public override ImGearARTAccessToken AccessToken { get; set; }
        protected override bool OnIsAccessAllowed(ImGearARTAccessRights accessRights) => true;
        protected override bool OnIsAccessAllowed(ImGearARTAccessRights accessRights, ImGearARTGroup group) => true;
        protected override bool OnIsAccessAllowed(ImGearARTAccessRights accessRights, ImGearARTMark mark)
            => !(mark == Hidden && accessRights == ImGearARTAccessRights.View);
    }

    [Fact]
    public void MarkHiddenFromViewDoesNotStopAddingAnother()
    {
        ImGearARTPage page = new ImGearARTPage();
        ImGearARTRectangle hidden = new ImGearARTRectangle(new ImGearRectangle(10, 10, 20, 20), new ImGearRGBQuad(255, 0, 0));
        page.AddMark(hidden, ImGearARTCoordinatesType.IMAGE_COORD);
        page.AccessController = new HideMarkController { Hidden = hidden };

        int id = page.AddMark(new ImGearARTRectangle(new ImGearRectangle(40, 10, 20, 20), new ImGearRGBQuad(0, 0, 255)), ImGearARTCoordinatesType.IMAGE_COORD);

        Assert.True(page.MarkIsValid(id));
    }

    [Fact]
    public void ButtonTextBurnsAtTheButtonsOpacity()
    {
        ImGearPage[] burned = new ImGearPage[2];
        for (int i = 0; i < 2; i++)
        {
            ImGearARTPage page = new ImGearARTPage();
            page.AddMark(new ImGearARTButton(new ImGearRectangle(0, 0, 100, 80), i == 0 ? "" : "H", new ImGearRGBQuad(0, 0, 0), new ImGearRGBQuad(255, 255, 255), 128, "Arial", 20, ImGearARTFontStyles.Bold), ImGearARTCoordinatesType.IMAGE_COORD);
            burned[i] = ImGearART.BurnIn(WhitePage(), page, ImGearARTBurnInOptions.ALL, null);
        }

        int darkening = 0;
        for (int y = 0; y < 80; y++)
            for (int x = 0; x < 100; x++)
                darkening = System.Math.Max(darkening, burned[0].DIB.GetPixelCopy(x, y)[0] - burned[1].DIB.GetPixelCopy(x, y)[0]);
        Assert.InRange(darkening, 120, 135); // black text at 128 of 255 takes about half the white
    }

    [Fact]
    public void MilesScaleAt600DpiIsNotWrapped()
    {
        var translator = new ImageGear.ART.NotateXpress.Internal.MeasurementTranslator();
        translator.MeasurementSize = new ImageGear.ART.NotateXpress.Internal.MeasurementSizes()[ImageGear.ART.NotateXpress.Xml.Measurement.Miles];
        translator.Resolution = new ImGearResolution(600, 1, 600, 1, ImGearResolutionUnits.INCHES);

        translator.Calculate();
        Assert.Equal(100000L * 23622, translator.XPixelScale); // 600 dpi is 23622 per meter
        var scale = new ImageGear.ART.Forms.MeasurementScale { MeasurementUnit = ImGearARTMeasurementUnit.Mile, Resolution = new ImGearResolution(600, 1, 600, 1, ImGearResolutionUnits.INCHES) };
        scale.Calculate();
        Assert.Equal(100000L * 23622, scale.HorizontalDenominator);
    }
}
