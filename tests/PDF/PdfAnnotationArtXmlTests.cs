using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using Xunit;

namespace Tests.PDF;

// The annotation to ART-XML conversion starts, as the programs call it, with ImGearART.LoadPage(pdfPage): 012 asks
// the vector page for its marks (054's ToArtPageXml, over the engine stand-in) and builds an ART page from them.
// (Committing marks to the PDF page and writing ART XML both go through 012's string table DE, whose resource is
// not in the repository, so the rest of the job stops there and is not tested.)
public class PdfAnnotationArtXmlTests
{
    static PdfAnnotationArtXmlTests()
    {
        ImGearCommonFormats.Initialize();
        ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePDFFormat());
    }

    [Fact]
    public void A_PDF_page_without_annotations_loads_as_an_ART_page_with_one_empty_layer()
    {
        ImGearPDF.Initialize();
        try
        {
            using (ImGearPDFDocument document = new ImGearPDFDocument())
            {
                ImGearPDFFixedRect media = new ImGearPDFFixedRect();
                media.Right = ImGearPDF.IntToFixed(612);
                media.Top = ImGearPDF.IntToFixed(792);
                document.CreateNewPage(-1, media);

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
}
