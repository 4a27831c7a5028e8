using System;
using System.IO;
using ImageGear.Core;
using ImageGear.OCR;
using Xunit;

namespace Tests.OCR;

// The OCR library (050) over the stand-in for its native engine (stubs/IgOcrIpc), unlicensed, as the programs
// start it: create the engine, import a page, preprocess it, recognise it.
public class OcrTests
{
    [Fact]
    public void A_page_is_imported_and_recognised_through_the_stand_in_engine_which_finds_nothing()
    {
        string resources = Path.Combine(Path.GetTempPath(), "ocr-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(resources);
        ImGearRasterPage raster = new ImGearRasterPage(64, 32, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new int[] { 8, 8, 8 }, true);
        using (ImGearOCR engine = ImGearOCR.Create(resources))
        using (ImGearOCRPage page = engine.ImportPage(raster))
        {
            page.Image.Preprocess();
            page.Recognize();
            Assert.Equal(string.Empty, page.Text);
            Assert.Empty(page.GetLetters());
        }
    }
    private static ImGearRasterPage NewPage()
    {
        return new ImGearRasterPage(64, 32, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new int[] { 8, 8, 8 }, true);
    }

    private static string NewResourceFolder()
    {
        string resources = Path.Combine(Path.GetTempPath(), "ocr-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(resources);
        return resources;
    }

    // 058: a zone drawn on the page is recognised and kept; locating zones puts the engine's zones (none) in its place
    [Fact]
    public void A_drawn_zone_is_kept_through_recognition_and_replaced_by_the_located_zones()
    {
        using (ImGearOCR engine = ImGearOCR.Create(NewResourceFolder()))
        using (ImGearOCRPage page = engine.ImportPage(NewPage()))
        {
            ImGearOCRZone zone = new ImGearOCRZone();
            zone.Rect.CopyFrom(new ImGearRectangle(4, 4, 20, 10));
            page.Zones.Add(zone);
            page.Recognize();
            Assert.Same(zone, Assert.Single(page.Zones));
            Assert.Equal(string.Empty, page.Text);

            page.LocateZones();
            Assert.Empty(page.Zones);
        }
    }

    // the text output of a recognised page with no text writes nothing
    [Fact]
    public void The_direct_text_of_a_page_with_nothing_recognised_is_empty()
    {
        using (ImGearOCR engine = ImGearOCR.Create(NewResourceFolder()))
        using (ImGearOCRPage page = engine.ImportPage(NewPage()))
        {
            page.Recognize();
            MemoryStream stream = new MemoryStream();
            engine.WriteDirectText(page, stream);
            Assert.Equal(0, stream.Length);
        }
    }
}
