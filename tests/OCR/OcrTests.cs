using System;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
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

    private static ImGearRasterPage GreyPage(int width, int height, int grey)
    {
        ImGearRasterPage page = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.I), new[] { 8 }, true);
        ImGearPixel pixel = new ImGearPixel(1, 8);
        pixel[0] = grey;
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                page.DIB.UpdatePixelFrom(x, y, pixel);
        return page;
    }

    // a page (one tile) of two greys, the darker one the majority: the dark background turns white, the light
    // dots black
    [Fact]
    public void Binarizing_a_two_grey_tile_with_a_dark_majority_keeps_the_minority_as_black()
    {
        ImGearRasterPage page = GreyPage(16, 16, 50);
        ImGearPixel light = new ImGearPixel(1, 8);
        light[0] = 200;
        for (int y = 0; y < 16; y++)
            for (int x = 0; x < 16; x++)
                if ((x + y) % 4 == 0)
                    page.DIB.UpdatePixelFrom(x, y, light);

        new A.PageCleanupProcessor().A(page);

        Assert.Equal(1, page.DIB.BitDepth);
        Assert.Equal(0, page.DIB.GetPixelCopy(0, 0)[0]);
        Assert.Equal(0, page.DIB.GetPixelCopy(7, 9)[0]);
        Assert.Equal(1, page.DIB.GetPixelCopy(1, 0)[0]);
    }

    // clearing an area that runs past the page clears the part on the page, up to its last row and column
    [Fact]
    public void Clearing_an_area_past_the_page_edges_clears_the_part_on_the_page()
    {
        ImGearRasterPage page = GreyPage(10, 6, 100);

        new A.PageCleanupProcessor().P(page, new ImGearRectangle(5, 2, 20, 20));

        Assert.Equal(0, page.DIB.GetPixelCopy(5, 2)[0]);
        Assert.Equal(0, page.DIB.GetPixelCopy(9, 5)[0]);
        Assert.Equal(100, page.DIB.GetPixelCopy(4, 5)[0]);
        Assert.Equal(100, page.DIB.GetPixelCopy(9, 1)[0]);
    }

    // the whole-page inversion reaches the last row and column
    [Fact]
    public void Inverting_the_whole_page_inverts_its_last_row_and_column()
    {
        ImGearRasterPage page = GreyPage(10, 6, 100);

        new A.PageCleanupProcessor().T(page);

        Assert.Equal(155, page.DIB.GetPixelCopy(0, 0)[0]);
        Assert.Equal(155, page.DIB.GetPixelCopy(9, 5)[0]);
    }

    // comma-separated text output: each field is quoted once, an inner quote doubled and nothing lost
    [Fact]
    public void Comma_separated_text_is_quoted_and_inner_quotes_are_doubled()
    {
        System.Reflection.MethodInfo write = typeof(A.KUD).GetMethod("WriteCommaSeparated", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        foreach (string[] pair in new[] { new[] { "plain text", "\"plain text\"" }, new[] { "say \"hi\"", "\"say \"\"hi\"\"\"" } })
        {
            StringWriter writer = new StringWriter();
            write.Invoke(null, new object[] { writer, pair[0] });
            Assert.Equal(pair[1], writer.ToString());
        }
    }

    // a 24-bit page embedded under JPEG gets the filter parameters the engine reads: columns, rows, components;
    // a 1-bit page under fax compression gets its columns too
    [Fact]
    public void Jpeg_and_fax_filter_parameters_give_the_page_width_height_and_components()
    {
        ImGearCommonFormats.Initialize();
        ImGearPDF.Initialize();
        try
        {
            using (ImGearPDFDocument document = new ImGearPDFDocument())
            {
                ImGearPDFBasDict parameters = null;
                A.OcrPdfHelper.InitEncodeParams(document, ref parameters, 100, 50, 24, ImGearCompressions.JPEG);
                int Get(string key) => ((ImGearPDFBasInt)parameters.Get(new ImGearPDFAtom(key))).Value;
                Assert.Equal(new[] { 100, 50, 3 }, new[] { Get("Columns"), Get("Rows"), Get("Colors") });
                A.OcrPdfHelper.InitEncodeParams(document, ref parameters, 100, 50, 1, ImGearCompressions.CCITT_G4);
                Assert.Equal(100, Get("Columns"));
            }
        }
        finally
        {
            ImGearPDF.Terminate();
        }
    }
}
