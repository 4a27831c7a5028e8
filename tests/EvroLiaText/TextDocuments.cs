using System.Collections.Generic;
using System.Text;
using EvroLia.CharacterSetTools;
using EvroLia.DocumentObjects;
using EvroLia.Geometry;
using EvroLia.PdfText;

namespace Tests.EvroLiaText;

/// <summary>Small documents for the text tools: PDF text items laid out on a page, and what they give.</summary>
internal static class TextDocuments
{
    /// <summary>An A4-like page at 100 dpi, origin top left.</summary>
    public static IntParallelogram PageGeometry() => new IntParallelogram(0, 0, 850, 0, 0, 1100);

    /// <summary>
    /// Adds the lines to a PDF text: each character 12 units wide, lines 40 apart, upright (direction 0),
    /// with the given family and size.
    /// </summary>
    public static PdfText Pdf(FontFamily family, int fontSize, params string[] lines)
    {
        var pdf = new PdfText();
        int y = 100;
        foreach (string line in lines)
        {
            int x = 50;
            foreach (char c in line)
            {
                pdf.AddCharacter(c, x, y, 12, fontSize, 0.0, family, FontStyle.Regular);
                x += 12;
            }
            pdf.AddCharacter('\n', x, y, 0, fontSize, 0.0, family, FontStyle.Regular);
            y += 40;
        }
        return pdf;
    }

    public static List<Language> English() => new List<Language> { Language.English };

    /// <summary>The page the converter builds from the PDF text, unrestricted, nothing eliminated.</summary>
    public static Page Page(PdfText pdf) =>
        new PdfTextToEvroLia(pdf, PageGeometry(), new CharacterSet(false), false, English()).GeneratePage(false, false);

    public static string Text(TextLineSegment segment)
    {
        var sb = new StringBuilder();
        foreach (Character character in segment.Characters)
            sb.Append(character.Code(0));
        return sb.ToString();
    }

    /// <summary>A one-page document holding the segment in one line of one block.</summary>
    public static Document DocumentOf(TextLineSegment segment)
    {
        var line = new TextLine();
        line.AddChild(segment);
        var block = new TextBlock();
        block.AddChild(line);
        var page = new Page();
        page.AddChild(block);
        var doc = new Document();
        doc.AddPage(page);
        return doc;
    }

    public static TextLineSegment FirstSegment(Page page) => ((TextBlock)page.Blocks[0]).TextLines[0].TextLineSegments[0];
}
