using System.Collections.Generic;
using System.Linq;
using EvroLia.DocumentObjects;
using EvroLia.Geometry;
using EvroLia.TextSync;
using Xunit;

namespace Tests.EvroLiaPipeline;

/// <summary>
/// Pages as the two readers give them: one text block per call, one line per text, one segment
/// per word, characters in cells of 20 pixels from x = 100. The OCR reading has tight boxes, the
/// PDF text boxes from ascent to descent, shifted by a pixel.
/// </summary>
internal static class SyncPages
{
    public const int Cell = 20;

    public static Page Ocr(params string[] lines)
    {
        Page page = new Page();
        AddBlock(page, Source.OCR, 150, 0, 100, 20, lines);
        return page;
    }

    public static Page Pdf(params string[] lines)
    {
        Page page = new Page();
        AddBlock(page, Source.PDF, 255, 1, 96, 28, lines);
        return page;
    }

    /// <summary>A PDF page as the PDF text converter gives it: one segment per line, spaces included.</summary>
    public static Page PdfLines(params string[] lines)
    {
        Page page = new Page();
        AddBlock(page, Source.PDF, 255, 1, 96, 28, false, lines);
        return page;
    }

    public static void AddBlock(Page page, Source source, int confidence, int dx, int top, int height, params string[] lines)
    {
        AddBlock(page, source, confidence, dx, top, height, true, lines);
    }

    public static void AddBlock(Page page, Source source, int confidence, int dx, int top, int height, bool segmentPerWord, params string[] lines)
    {
        TextBlock block = new TextBlock();
        for (int l = 0; l < lines.Length; l++)
        {
            TextLine line = new TextLine();
            int y = top + l * 60;
            int x = 100;
            foreach (string word in segmentPerWord ? lines[l].Split(' ') : new[] { lines[l] })
            {
                TextLineSegment segment = new TextLineSegment();
                foreach (char code in word)
                {
                    Character character = new Character(x + dx, y, x + dx + Cell - 2, y, x + dx, y + height);
                    character.AddChild(new CharacterProposal(code, source, new CodeConfidence(confidence)));
                    segment.AddChild(character);
                    x += Cell;
                }
                segment.SetLinearTopology();
                line.AddChild(segment);
                if (segmentPerWord) x += Cell;
            }
            block.AddChild(line);
        }
        page.AddChild(block);
    }

    /// <summary>A block of one word written upwards (turned by 90 degrees), from the baseline point (x, y).</summary>
    public static void AddUpwardsBlock(Page page, Source source, int confidence, int x, int y, string word)
    {
        TextLineSegment segment = new TextLineSegment();
        for (int i = 0; i < word.Length; i++)
        {
            Character character = new Character(new IntParallelogram(x, y - i * Cell, Cell - 2, Cell, -90));
            character.AddChild(new CharacterProposal(word[i], source, new CodeConfidence(confidence)));
            segment.AddChild(character);
        }
        segment.SetLinearTopology();
        TextLine line = new TextLine();
        line.AddChild(segment);
        TextBlock block = new TextBlock();
        block.AddChild(line);
        page.AddChild(block);
    }

    public static List<Character> Characters(Page page)
    {
        return page.Blocks.OfType<TextBlock>().SelectMany(b => b.TextLines).SelectMany(l => l.TextLineSegments)
            .SelectMany(s => s.Characters).ToList();
    }

    /// <summary>The codes of each character, best first, e.g. "1l" for an OCR '1' that the PDF reads 'l'.</summary>
    public static List<string> Readings(Page page)
    {
        return Characters(page).Select(c => new string(c.Proposals.Select(p => p.Code).ToArray())).ToList();
    }

    public static string Text(Page page)
    {
        return string.Join(" / ", page.Blocks.OfType<TextBlock>().SelectMany(b => b.TextLines).Select(l =>
            string.Join(" ", l.TextLineSegments.Select(s => new string(s.Characters.Select(c => c.Proposals[0].Code).ToArray())))));
    }
}

[Collection("EvroLia pipeline")]
public class TextSyncTests
{
    [Fact]
    public void SynchronizePages_adds_the_pdf_reading_to_each_ocr_character()
    {
        Page ocr = SyncPages.Ocr("Hel1o world");
        Page pdf = SyncPages.Pdf("Hello world");

        Page result = new TextSynchronizer(ocr, pdf).SynchronizePages();

        Assert.Same(ocr, result);
        Assert.All(SyncPages.Characters(result), c => Assert.Contains(c.Proposals, p => p.CodeSource == Source.PDF));
        // The PDF proposal (255) ranks before the OCR one (150).
        Assert.Equal(new[] { "HH", "ee", "ll", "l1", "oo", "ww", "oo", "rr", "ll", "dd" }, SyncPages.Readings(result));
    }

    [Fact]
    public void Ocr_words_are_matched_with_a_pdf_line_cut_into_one_segment()
    {
        Page ocr = SyncPages.Ocr("Hel1o world");
        Page pdf = SyncPages.PdfLines("Hello world");

        Page result = new TextSynchronizer(ocr, pdf).SynchronizePages();

        Assert.Contains("l1", SyncPages.Readings(result));
        Assert.All(SyncPages.Characters(result).Where(c => !c.IsSpace()), c => Assert.Contains(c.Proposals, p => p.CodeSource == Source.PDF));
    }

    [Fact]
    public void A_character_the_ocr_missed_is_taken_from_the_pdf()
    {
        Page ocr = SyncPages.Ocr("Hello worl");
        Page pdf = SyncPages.Pdf("Hello world");

        Page result = new TextSynchronizer(ocr, pdf).SynchronizePages();

        Assert.Equal("Hello world", SyncPages.Text(result));
        Character d = SyncPages.Characters(result).Last();
        Assert.Equal(Source.PDF, d.Proposals.Single().CodeSource);
    }

    [Fact]
    public void A_pdf_line_the_ocr_did_not_see_becomes_a_block_of_its_own()
    {
        Page ocr = SyncPages.Ocr("Hello world");
        Page pdf = SyncPages.Pdf("Hello world");
        SyncPages.AddBlock(pdf, Source.PDF, 255, 1, 156, 28, "again");

        Page result = new TextSynchronizer(ocr, pdf).SynchronizePages();

        Assert.Equal(2, result.Blocks.Count);
        Assert.Equal("Hello world / again", SyncPages.Text(result));
    }

    [Fact]
    public void A_pdf_text_layer_with_a_broken_encoding_is_not_voted_in()
    {
        Page ocr = SyncPages.Ocr("Hello world");
        // Same places, but every code moved by one (a font without its code table).
        Page pdf = SyncPages.Pdf("Ifmmp xpsme");

        Page result = new TextSynchronizer(ocr, pdf).SynchronizePages();

        Assert.Equal("Hello world", SyncPages.Text(result));
        Assert.DoesNotContain(SyncPages.Characters(result).SelectMany(c => c.Proposals), p => p.CodeSource == Source.PDF);
    }

    [Fact]
    public void Blocks_written_upwards_are_voted_block_by_block()
    {
        Page ocr = new Page();
        SyncPages.AddUpwardsBlock(ocr, Source.OCR, 150, 300, 500, "Hel1o");
        Page pdf = new Page();
        SyncPages.AddUpwardsBlock(pdf, Source.PDF, 255, 301, 500, "Hello");

        Page result = new TextSynchronizer(ocr, pdf).SynchronizePages();

        Assert.Equal(new[] { "HH", "ee", "ll", "l1", "oo" }, SyncPages.Readings(result));
    }

    [Fact]
    public void A_pdf_block_written_upwards_that_the_ocr_did_not_read_is_carried_over()
    {
        Page ocr = SyncPages.Ocr("Hello");
        Page pdf = SyncPages.Pdf("Hello");
        SyncPages.AddUpwardsBlock(pdf, Source.PDF, 255, 600, 500, "Side");

        Page result = new TextSynchronizer(ocr, pdf).SynchronizePages();

        Assert.Equal("Hello / Side", SyncPages.Text(result));
        Assert.Equal(Compass.North, ((TextBlock)result.Blocks[1]).Geometry.GetDirection());
    }

    [Fact]
    public void An_empty_pdf_page_leaves_the_ocr_page_alone()
    {
        Page ocr = SyncPages.Ocr("Hello world");

        Page result = new TextSynchronizer(ocr, new Page()).SynchronizePages();

        Assert.Equal("Hello world", SyncPages.Text(result));
        Assert.All(SyncPages.Characters(result), c => Assert.Single(c.Proposals));
    }
}
