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
}
