using System;
using System.IO;
using Xunit;

namespace Tests.PDFPrograms;

// 015_PDFToText started through its own Main with -s, in an application domain of its own (it registers the PDF
// filter once), as PdfProgramTests does for 006/040/044; the stand-in for the native PDF engine parses no PDF.
public class PdfToTextTests
{
    private static string RunMain(params string[] args)
    {
        AppDomain domain = AppDomain.CreateDomain("015_PDFToText", null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            PdfProgramTests.ProgramRunner runner = (PdfProgramTests.ProgramRunner)domain.CreateInstanceAndUnwrap(
                typeof(PdfProgramTests.ProgramRunner).Assembly.FullName, typeof(PdfProgramTests.ProgramRunner).FullName);
            return runner.RunMain("015_PDFToText", "PDFToText.Program", args);
        }
        finally
        {
            AppDomain.Unload(domain);
        }
    }

    [Fact]
    public void PDFToText_reports_the_refused_PDF_and_writes_no_text_file()
    {
        string folder = Path.Combine(Path.GetTempPath(), "PDFToText." + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        try
        {
            string pdf = Path.Combine(folder, "multi-page.pdf");
            File.WriteAllText(pdf, "%PDF-1.4\n%%EOF\n");
            string text = Path.Combine(folder, "PDFToText.txt");

            string output = RunMain("-s", "-i", pdf, "-o", text);

            // the load fails before the text file is opened; Main reports it and, silent, does not prompt
            Assert.Equal("An exception occurred: CPDFDocument_OpenBuffer: the igpdfnu stand-in parses no PDF"
                + Environment.NewLine, output);
            Assert.False(File.Exists(text));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
