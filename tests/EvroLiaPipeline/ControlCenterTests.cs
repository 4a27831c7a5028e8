using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvroLia.CharacterSetTools;
using EvroLia.ControlCenter;
using EvroLia.DocumentObjects;
using EvroLia.Geometry;
using EvroLia.Messaging;
using Xunit;

namespace Tests.EvroLiaPipeline;

/// <summary>
/// The recognition host's part, as the example host does it: a document of one page holding the
/// OCR reading as one text block, and the PDF text of the page; the strategy is run on it.
/// </summary>
internal static class Host
{
    public static ResultCenter Create(string ocrReading, string pdfText, ProcessingMode mode,
        int serializationMode = 0, string serializationFile = "")
    {
        Document document = new Document();
        Page page = new Page(300, 300, document);
        page.Geometry = new IntParallelogram(0, 0, 2480, 0, 0, 3508);

        TextBlock block = new TextBlock();
        TextLine line = new TextLine();
        TextLineSegment segment = new TextLineSegment();
        for (int i = 0; i < ocrReading.Length; i++)
        {
            int x = 100 + i * 20;
            Character character = new Character(x, 105, x + 18, 105, x, 120);
            character.AddChild(new CharacterProposal(ocrReading[i], Source.OCR, new CodeConfidence(200)));
            segment.AddChild(character);
        }
        segment.SetLinearTopology();
        line.AddChild(segment);
        block.AddChild(line);
        page.AddChild(block);

        page.PdfText = new global::EvroLia.PdfText.PdfText();
        for (int i = 0; i < pdfText.Length; i++)
        {
            page.PdfText.AddCharacter(pdfText[i], 100 + i * 20, 120, 20, 20, 0.0, FontFamily.Arial, FontStyle.Regular);
        }

        UserParams userParams = new UserParams(Encoding.WinWesternEurope, new RejectParams(), false, mode, false, false,
            Reader.ReaderVoter, serializationMode, serializationFile, "", "", "", "", "", false, false, new List<char>(),
            new List<Language> { Language.EN });
        return new ResultCenter(document, userParams);
    }

    public static List<string> Words(ResultCenter resultCenter)
    {
        return resultCenter.Document.Pages.SelectMany(p => p.Blocks).OfType<TextBlock>().SelectMany(b => b.TextLines)
            .SelectMany(l => l.TextLineSegments).SelectMany(s => s.Words).Where(w => !w.IsSpace())
            .Select(w => w.ToString()).ToList();
    }
}

[Collection("EvroLia pipeline")]
public class ControlCenterTests
{
    [Fact]
    public void ProcessWholeDocument_votes_ocr_and_pdf_text_into_words()
    {
        ResultCenter resultCenter = Host.Create("Hel1o w0rld", "Hello world", ProcessingMode.VoteOcrAndEText);

        new DocumentProcessingStrategy1(resultCenter).ProcessWholeDocument();

        Assert.Empty(resultCenter.Exceptions);
        Assert.Equal(new[] { "Hello", "world" }, Host.Words(resultCenter));
        // The words stand in the OCR block, which kept the OCR reading as second choice.
        Page page = resultCenter.Document.Pages.Single();
        Character one = ((TextBlock)page.Blocks[0]).TextLines[0].TextLineSegments[0].Characters[3];
        Assert.Equal(new[] { 'l', '1' }, one.Proposals.Select(p => p.Code));
    }

    [Fact]
    public void Ocr_from_image_keeps_the_ocr_reading()
    {
        ResultCenter resultCenter = Host.Create("Hel1o w0rld", "Hello world", ProcessingMode.OcrFromImage);

        new DocumentProcessingStrategy1(resultCenter).ProcessWholeDocument();

        Assert.Equal(new[] { "Hel1o", "w0rld" }, Host.Words(resultCenter));
    }

    [Fact]
    public void Extract_from_etext_adds_the_pdf_text_as_blocks_of_its_own()
    {
        ResultCenter resultCenter = Host.Create("Hel1o", "Hello", ProcessingMode.ExtractFromEText);

        new DocumentProcessingStrategy1(resultCenter).ProcessWholeDocument();

        Assert.Equal(2, resultCenter.Document.Pages[0].Blocks.Count);
        Assert.Equal(new[] { "Hel1o", "Hello" }, Host.Words(resultCenter));
    }

    [Fact]
    public void Extract_from_etext_without_pdf_text_leaves_the_document_untouched()
    {
        ResultCenter resultCenter = Host.Create("Hel1o", "", ProcessingMode.ExtractFromEText);

        new DocumentProcessingStrategy1(resultCenter).ProcessWholeDocument();

        Assert.Empty(Host.Words(resultCenter));
        Assert.Single(resultCenter.Document.Pages[0].Blocks);
    }

    [Fact]
    public void A_document_of_two_pages_is_refused()
    {
        ResultCenter resultCenter = Host.Create("Hello", "Hello", ProcessingMode.VoteOcrAndEText);
        new Page(300, 300, resultCenter.Document);

        Hint hint = Assert.Throws<Hint>(() => new DocumentProcessingStrategy1(resultCenter).ProcessWholeDocument());

        Assert.Equal(HintType.ErrLessOrMorePagesThanOne, hint.TypeOfHint);
    }

    [Fact]
    public void Serialization_of_the_input_page_passes_over_a_photo_block()
    {
        string dir = Path.Combine(Path.GetTempPath(), "EvroLiaPipelineTests-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        try
        {
            string file = Path.Combine(dir, "run");
            ResultCenter resultCenter = Host.Create("Hel1o", "Hello", ProcessingMode.OcrFromImage, 1, file);
            new PhotoBlock(new IntParallelogram(1000, 1000, 1500, 1000, 1000, 1500), resultCenter.Document.Pages[0]);

            new DocumentProcessingStrategy1(resultCenter).ProcessWholeDocument();

            Assert.Contains("Character", File.ReadAllText(file + ".IcrPage.xml"));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void Serialization_mode_all_writes_input_page_and_output()
    {
        string dir = Path.Combine(Path.GetTempPath(), "EvroLiaPipelineTests-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        try
        {
            string file = Path.Combine(dir, "run");
            ResultCenter resultCenter = Host.Create("Hel1o", "Hello", ProcessingMode.VoteOcrAndEText, 2, file);

            new DocumentProcessingStrategy1(resultCenter).ProcessWholeDocument();

            Assert.True(File.Exists(file + ".Input.xml"));
            Assert.True(File.Exists(file + ".IcrPage.xml"));
            Assert.Contains("Character", File.ReadAllText(file + ".Output.xml"));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
