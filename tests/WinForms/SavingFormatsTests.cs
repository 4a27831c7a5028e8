using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.Windows.Forms;
using Xunit;

namespace Tests.WinForms;

/// <summary>The saving formats 060's save dialog (ImGearWinForms.SelectFileToSave) offers for a PDF document.</summary>
public class SavingFormatsTests
{
    [Fact]
    public void APdfDocumentIsOfferedEpsWhenThePostScriptFilterIsRegistered()
    {
        ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePSFormat());
        ImGearPDF.Initialize();
        try
        {
            using (ImGearPDFDocument document = new ImGearPDFDocument())
            {
                IGSavingFormat[] formats = IGSavingFormat.GetAvailable(document, false);
                Assert.Contains(formats, f => f.ID == ImGearSavingFormats.EPS);
                Assert.DoesNotContain(formats, f => f.ID == ImGearSavingFormats.PS);
            }
        }
        finally
        {
            ImGearPDF.Terminate();
            ImGearFileFormats.Filters.Remove(ImGearFormats.PS);
        }
    }
}
