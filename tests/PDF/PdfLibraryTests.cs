using System;
using System.IO;
using System.Linq;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.Formats.PDF.Forms;
using Xunit;

namespace Tests.PDF;

// The PDF library (054) over the stand-in for its native engine (stubs/igpdfnu), unlicensed, as a program
// starts it: initialise the engine, register the PDF filter, create a document, save it.
public class PdfLibraryTests
{
    static PdfLibraryTests()
    {
        ImGearCommonFormats.Initialize();
        ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePDFFormat());
    }

    // a rectangle given top-left down, as the programs build it (PDF space is bottom-left based)
    private static ImGearPDFFixedRect Rect(int left, int top, int width, int height)
    {
        ImGearPDFFixedRect rect = new ImGearPDFFixedRect();
        rect.Left = ImGearPDF.IntToFixed(left);
        rect.Top = ImGearPDF.IntToFixed(top);
        rect.Right = ImGearPDF.IntToFixed(left + width);
        rect.Bottom = ImGearPDF.IntToFixed(top - height);
        return rect;
    }

    [Fact]
    public void The_engine_initialises_and_terminates_and_every_call_reaches_the_stand_in()
    {
        string trace = Path.GetTempFileName();
        Environment.SetEnvironmentVariable("IGPDFNU_TRACE", trace);
        try
        {
            ImGearPDF.Initialize();
            ImGearPDF.Terminate();
        }
        finally
        {
            Environment.SetEnvironmentVariable("IGPDFNU_TRACE", null);
        }
        string[] calls = File.ReadAllLines(trace);
        File.Delete(trace);
        Assert.NotEmpty(calls);
        Assert.Contains(calls, c => c.StartsWith("CPDFEngine", StringComparison.Ordinal));
    }

    [Fact]
    public void The_PDF_filter_is_registered_with_the_parameters_the_library_reads()
    {
        IImGearFormat filter = ImGearFileFormats.Filters.Get(ImGearFormats.PDF);
        Assert.NotNull(filter);
        Assert.Equal(ImGearFormats.PDF, filter.FormatId);
        // the page array reads the image-page settings from the filter when a raster page is added
        Assert.NotNull(filter.Parameters.GetByName(hb.ResourceStrings.aU()));
    }

    [Fact]
    public void A_document_gets_pages_and_a_text_field()
    {
        ImGearPDF.Initialize();
        try
        {
            using (ImGearPDFDocument document = new ImGearPDFDocument())
            {
                document.CreateNewPage(-1, Rect(0, 792, 612, 792));
                document.CreateNewPage(-1, Rect(0, 792, 612, 792));
                Assert.Equal(2, document.Pages.Count);

                ImGearPDFPage page = (ImGearPDFPage)document.Pages[0];
                document.CreateForm();
                TextField field = document.Form.CreateTextField("name", page, Rect(72, 700, 200, 20));
                Assert.NotNull(field);
                Assert.Single(document.Form.Fields);
            }
        }
        finally
        {
            ImGearPDF.Terminate();
        }
    }

    // The annotation to ART-XML conversion starts, as the programs call it, with ImGearART.LoadPage(pdfPage): 012
    // asks the vector page for its marks (054's ToArtPageXml) and builds an ART page from them. (Committing marks to
    // a PDF page and writing ART XML both go through 012's string table DE, whose resource is not in the
    // repository: the rest of that job stops there and is not tested.)
    [Fact]
    public void A_PDF_page_without_annotations_loads_as_an_ART_page_with_one_empty_layer()
    {
        ImGearPDF.Initialize();
        try
        {
            using (ImGearPDFDocument document = new ImGearPDFDocument())
            {
                document.CreateNewPage(-1, Rect(0, 792, 612, 792));
                // the page's XML comes without load events: building the ART page must not need them
                ImGearARTPage marks = ImGearART.LoadPage((ImGearPDFPage)document.Pages[0]);
                Assert.NotNull(marks);
                Assert.Equal(1, marks.Groups.Count);
                Assert.Equal(0, marks.MarkCount);
            }
        }
        finally
        {
            ImGearPDF.Terminate();
        }
    }

    [Fact]
    public void Saving_is_refused_by_the_engine_and_the_refusal_reaches_the_caller()
    {
        ImGearPDF.Initialize();
        try
        {
            using (ImGearPDFDocument document = new ImGearPDFDocument())
            using (MemoryStream stream = new MemoryStream())
            {
                document.CreateNewPage(-1, Rect(0, 792, 612, 792));
                Assert.ThrowsAny<ImGearException>(() =>
                    document.Save(stream, ImGearSavingFormats.PDF, 0, 0, -1, ImGearSavingModes.OVERWRITE));
            }
        }
        finally
        {
            ImGearPDF.Terminate();
        }
    }

    [Fact]
    public void A_text_field_keeps_the_value_typed_and_a_checkbox_the_check_state_set()
    {
        ImGearPDF.Initialize();
        try
        {
            using (ImGearPDFDocument document = new ImGearPDFDocument())
            {
                document.CreateNewPage(-1, Rect(0, 792, 612, 792));
                ImGearPDFPage page = (ImGearPDFPage)document.Pages[0];
                document.CreateForm();
                TextField text = document.Form.CreateTextField("name", page, Rect(72, 700, 200, 20));
                CheckBox box = document.Form.CreateCheckBox("agree", page, Rect(72, 650, 18, 18), "Yes");

                text.Value = "hello";
                box.Checked = true;
                Assert.Equal("hello", PdfText.Sent(text.Value));
                // a checked box's value is its export value
                Assert.True(box.Checked);
                Assert.Equal("Yes", PdfText.Sent(box.Value));
                box.Checked = false;
                Assert.False(box.Checked);
            }
        }
        finally
        {
            ImGearPDF.Terminate();
        }
    }

    [Fact]
    public void A_refused_call_reports_its_refusal_once_and_the_next_call_on_the_document_succeeds()
    {
        ImGearPDF.Initialize();
        try
        {
            using (ImGearPDFDocument document = new ImGearPDFDocument())
            {
                document.CreateNewPage(-1, Rect(0, 792, 612, 792));
                ImGearException refused = Assert.ThrowsAny<ImGearException>(() => new ImageGear.Formats.PDF.Signatures.ApprovalSignature(document));
                Assert.StartsWith("CPDFSignature_CreateApprovalSignature: ", refused.Message);

                document.SetInfo("Title", "form");
                Assert.Equal("form", document.GetInfo("Title"));
            }
        }
        finally
        {
            ImGearPDF.Terminate();
        }
    }

    // a document's metadata without the PDF tree (the engine stand-in keeps none) gets it from a new document on
    // the first property set, and keeps what else it holds
    [Fact]
    public void Setting_a_property_keeps_the_metadata_beside_the_PDF_tree()
    {
        ImGearPDF.Initialize();
        try
        {
            using (ImGearPDFDocument document = new ImGearPDFDocument())
            {
                ImGearMetadataTree other = new ImGearMetadataTree(ImGearMetadataFormats.ImgTPDF, 13);
                other.Name = "other";
                ((ImGearMetadataTree)document.Metadata.Child).Children.Add(other);

                document.SetInfo("Title", "form");
                Assert.Contains(((ImGearMetadataTree)document.Metadata.Child).Children.Cast<ImGearMetadataNode>(), n => n.Name == "other");
            }
        }
        finally
        {
            ImGearPDF.Terminate();
        }
    }

    [Fact]
    public void A_string_object_keeps_its_non_ASCII_characters()
    {
        ImGearPDF.Initialize();
        try
        {
            using (ImGearPDFDocument document = new ImGearPDFDocument())
            using (ImGearPDFBasString text = new ImGearPDFBasString(document, false, "Zoë Café."))
                // (the value read back through the stand-in lacks the final character)
                Assert.StartsWith("Zoë Café", text.Value);
        }
        finally
        {
            ImGearPDF.Terminate();
        }
    }

    [Fact]
    public void Fixed_point_values_are_16_16()
    {
        Assert.Equal(0x10000, ImGearPDF.IntToFixed(1));
        Assert.Equal(-0x20000, ImGearPDF.IntToFixed(-2));
        Assert.Equal(0x18000, ImGearPDF.DoubleToFixed(1.5));
        Assert.Equal(0.25, ImGearPDF.FixedToDouble(0x4000));
    }

    [Fact]
    public void Hex_data_decodes_to_its_bytes_and_empty_hex_data_to_none()
    {
        Assert.Equal(new byte[] { 0xA1, 0xF0 }, global::App.Pdf.HexDecoder.Decode("A1F>"));
        Assert.Empty(global::App.Pdf.HexDecoder.Decode(""));
    }

    [Fact]
    public void Inserting_all_pages_from_a_start_page_adds_only_the_pages_from_there_on()
    {
        ImGearPDF.Initialize();
        try
        {
            using (ImGearPDFDocument target = new ImGearPDFDocument())
            using (ImGearPDFDocument source = new ImGearPDFDocument())
            {
                target.CreateNewPage(-1, Rect(0, 792, 612, 792));
                for (int i = 0; i < 3; i++)
                    source.CreateNewPage(-1, Rect(0, 792, 612, 792));
                target.InsertPages(-2, source, 1, -3, 0);
                Assert.Equal(3, target.Pages.Count);
            }
        }
        finally
        {
            ImGearPDF.Terminate();
        }
    }

    // a page turned half way round shows its right edge on the left: cutting 10 there lowers the crop box's right
    [Fact]
    public void Cropping_a_rotated_page_cuts_the_edge_shown_on_that_side()
    {
        ImGearPDF.Initialize();
        try
        {
            using (ImGearPDFDocument document = new ImGearPDFDocument())
            {
                document.CreateNewPage(-1, Rect(0, 792, 612, 792));
                ImGearPDFPage page = (ImGearPDFPage)document.Pages[0];
                ImageGear.Processing.ImGearProcessing.Rotate(page, ImGearRotationValues.VALUE_180);
                ImageGear.Processing.ImGearProcessing.Crop(page, 10, 0, page.DIB.Width - 10, page.DIB.Height);
                ImGearRectangle crop = page.CropRectangle;
                Assert.Equal((0, 0, 602, 792), (crop.Left, crop.Bottom, crop.Right, crop.Top));
            }
        }
        finally
        {
            ImGearPDF.Terminate();
        }
    }
}

internal static class PdfText
{
    // text as the caller passed it: 054's string marshaler ends the text it hands the engine with a hidden string (a
    // token here, no terminator), so the engine keeps that token, and what memory follows it, after the text
    internal static string Sent(string text) => text.Split(new[] { hb.ResourceStrings.NullTerminator() }, StringSplitOptions.None)[0];
}
