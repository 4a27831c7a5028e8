using System;
using System.Collections.Generic;
using System.IO;
using A;
using ImageGear.Comparison;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using Xunit;

namespace Tests.Comparison;

// Document comparison (036) over the PDF library (054) and the stand-in for its native engine (stubs/igpdfnu),
// unlicensed. The stand-in's word and image finders find nothing on a page, so documents made here carry no
// text: the document-level calls are run on equal documents, and the diff of differing text is run on word
// lists of the form the text accessor builds from a page (one item per character).
public class ComparisonTests
{
    static ComparisonTests()
    {
        ImGearCommonFormats.Initialize();
    }

    private static ImGearPDFFixedRect Letter()
    {
        ImGearPDFFixedRect rect = new ImGearPDFFixedRect();
        rect.Left = ImGearPDF.IntToFixed(0);
        rect.Top = ImGearPDF.IntToFixed(792);
        rect.Right = ImGearPDF.IntToFixed(612);
        rect.Bottom = ImGearPDF.IntToFixed(0);
        return rect;
    }

    private static ImGearPDFDocument TwoPages()
    {
        ImGearPDFDocument document = new ImGearPDFDocument();
        document.CreateNewPage(-1, Letter());
        document.CreateNewPage(-1, Letter());
        return document;
    }

    // as DocumentTextAccessor.GetText makes them in TextComparisonMode.Character
    private static IList<ComparisonItem> Characters(string text)
    {
        List<ComparisonItem> items = new List<ComparisonItem>();
        foreach (char c in text)
        {
            items.Add(new TextItem(c.ToString(), 0, null, null, 0));
        }
        return items;
    }

    // The text pass runs on its own; the image pass (HasDifferences, Compare) asks the engine to extract the
    // page images, which the stand-in refuses, and the refusal reaches the caller.
    [Fact]
    public void Two_equal_documents_have_no_text_differences()
    {
        ImGearPDF.Initialize();
        try
        {
            using (ImGearPDFDocument oldDocument = TwoPages())
            using (ImGearPDFDocument newDocument = TwoPages())
            {
                Assert.False(ImGearComparison.HasTextDifferences(oldDocument, newDocument));
                Assert.ThrowsAny<ImGearException>(() => ImGearComparison.HasDifferences(oldDocument, newDocument));
                Assert.ThrowsAny<ImGearException>(() => ImGearComparison.Compare(oldDocument, newDocument));
            }
        }
        finally
        {
            ImGearPDF.Terminate();
        }
    }

    [Fact]
    public void Differing_text_gives_the_shortest_edit_script_and_equal_text_none()
    {
        IList<ChangeList> changes = ImGearComparison.Compare(Characters("the cat sat"), Characters("the hat sat down"));
        Assert.Equal(3, changes.Count);
        Assert.Equal(CListOp.DELETE, changes[0].Type);
        Assert.Equal(4, changes[0].PositionOld);
        Assert.Equal(1, changes[0].Length);
        Assert.Equal(CListOp.INSERT, changes[1].Type);
        Assert.Equal(5, changes[1].PositionOld);
        Assert.Equal(4, changes[1].PositionNew);
        Assert.Equal(1, changes[1].Length);
        Assert.Equal(CListOp.INSERT, changes[2].Type);
        Assert.Equal(11, changes[2].PositionOld);
        Assert.Equal(11, changes[2].PositionNew);
        Assert.Equal(5, changes[2].Length);

        Assert.Empty(ImGearComparison.Compare(Characters("the cat sat"), Characters("the cat sat")));
    }

    // as DocumentTextAccessor.GetText makes them in TextComparisonMode.Word: one quad, font name and size
    private static IList<ComparisonItem> Words(params string[] words)
    {
        List<ComparisonItem> items = new List<ComparisonItem>();
        for (int i = 0; i < words.Length; i++)
        {
            ImGearPDFFixedQuad quad = new ImGearPDFFixedQuad();
            int left = ImGearPDF.IntToFixed(72 + 60 * i), right = ImGearPDF.IntToFixed(120 + 60 * i);
            int top = ImGearPDF.IntToFixed(720), bottom = ImGearPDF.IntToFixed(708);
            quad.TopLeft = new ImGearPDFFixedPoint(left, top);
            quad.TopRight = new ImGearPDFFixedPoint(right, top);
            quad.BottomLeft = new ImGearPDFFixedPoint(left, bottom);
            quad.BottomRight = new ImGearPDFFixedPoint(right, bottom);
            items.Add(new TextItem(words[i], 0, new List<ImGearPDFFixedQuad> { quad }, "Helvetica", 12));
        }
        return items;
    }

    // The report opens the engine's markup placer and a page, and redraws each word in its font; the stand-in
    // finds no system font (not even the Helvetica fallback), so drawing the first word fails, the placer is
    // released, and the failure reaches the caller before any word is marked.
    [Fact]
    public void The_marked_up_report_is_drawn_through_the_engine_markup_placer()
    {
        string trace = Path.GetTempFileName();
        Environment.SetEnvironmentVariable("IGPDFNU_TRACE", trace);
        ImGearPDF.Initialize();
        try
        {
            ComparisonResult result = new ComparisonResult();
            result.OldText = Words("the", "cat", "sat");
            result.NewText = Words("the", "hat", "sat");
            result.TextChangeList = ImGearComparison.Compare(result.OldText, result.NewText);
            result.OldImages = new List<ComparisonItem>();
            result.NewImages = new List<ComparisonItem>();
            result.ImageChangeList = ImGearComparison.Compare(result.OldImages, result.NewImages);
            result.Boxes = new List<ImGearRectangle> { new ImGearRectangle(0, 0, 612, 792) };
            Assert.Equal(2, result.TotalChangeCount);

            Assert.ThrowsAny<ImGearException>(() => result.GeneratePDFDocument(null));
        }
        finally
        {
            ImGearPDF.Terminate();
            Environment.SetEnvironmentVariable("IGPDFNU_TRACE", null);
        }
        string[] calls = File.ReadAllLines(trace);
        File.Delete(trace);
        Assert.Contains("CPDFMarkupPlacer_Create", calls);
        Assert.Contains("CPDPage_Create", calls);
        Assert.Contains("CPDEText_Create", calls);
        Assert.Contains("CPDFSysFont_FindSysFont", calls);
        Assert.Contains("CPDFMarkupPlacer_Delete", calls);
    }

    // a word in both documents, its box given as the text accessor gives it (Y at the top, negative height)
    private static MatchingElement Word(float oldLeft, float oldTop, float newLeft, float newTop, float newHeight)
    {
        TextItem item = new TextItem("w", 0, null, null, 0);
        item.BBox = new System.Drawing.RectangleF(oldLeft, oldTop, 48, -12);
        return new MatchingElement(item, MatchingElement.ChangeType.C, new System.Drawing.RectangleF(newLeft, newTop, 48, -newHeight));
    }

    // the second word continues the first one's line in the new document but not in the old: it is left for the
    // next paragraph, and the first word is laid out one of its own line heights (12 * 96 / 72) below its top
    [Fact]
    public void A_word_that_fits_only_one_layout_leaves_the_paragraph_layout_as_it_was()
    {
        ChangeParagraph paragraph = new ChangeParagraph();
        MatchingElement first = Word(72, 720, 72, 720, 12);
        Assert.True(paragraph.TryAdd(first));
        Assert.False(paragraph.TryAdd(Word(0, 720, 132, 724, 18)));

        paragraph.Arrange();

        Assert.Equal(1, paragraph.WordsAdded);
        Assert.Equal(704f, first.Element.BBox.Top);
    }
}
