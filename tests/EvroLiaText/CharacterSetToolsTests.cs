using System.Collections.Generic;
using System.Linq;
using EvroLia.CharacterSetTools;
using EvroLia.DocumentObjects;
using EvroLia.Geometry;
using EvroLia.PdfText;
using Xunit;

namespace Tests.EvroLiaText;

public class CharacterSetToolsTests
{
    [Fact]
    public void PdfTextBecomesBlocksAndSuspiciousCodesAreRejected()
    {
        // a private-use code (a font's own glyph the PDF could not map) inside the second word
        var pdf = TextDocuments.Pdf(FontFamily.Arial, 20, "Hello w\uE012rld", "second line");
        Page page = TextDocuments.Page(pdf);

        var block = Assert.IsType<TextBlock>(Assert.Single(page.Blocks));
        Assert.Equal(2, block.TextLines.Count);
        Assert.Equal("Hello w\uE012rld", TextDocuments.Text(block.TextLines[0].TextLineSegments[0]));
        Assert.Equal("second line", TextDocuments.Text(block.TextLines[1].TextLineSegments[0]));

        var doc = new Document();
        doc.AddPage(page);
        new SuspiciousCodeReplacer(TextDocuments.English()).ProcessSuspiciousCodes(doc, false);

        var characters = block.TextLines[0].TextLineSegments[0].Characters;
        Assert.True(characters[7].IsTotalReject());
        Assert.Equal(1, characters.Count(c => c.IsTotalReject()));
    }

    [Fact]
    public void RestrictedToACharacterSetCodesAreSpelledOutRejectedOrKept()
    {
        // only Basic Latin allowed: the half sign has a spelling in it, e-acute has none, a private-use
        // code has none either but is left for the suspicious code replacement
        var basicLatin = new CharacterSet('\u0020', '\u007e');
        var pdf = TextDocuments.Pdf(FontFamily.Arial, 20, "a\u00bd\u00e9\uE012");
        Page page = new PdfTextToEvroLia(pdf, TextDocuments.PageGeometry(), basicLatin, true, TextDocuments.English()).GeneratePage(false, false);

        var characters = TextDocuments.FirstSegment(page).Characters;
        Assert.Equal("a1/2" + CharacterProposal.RejectSymbol + "\uE012", TextDocuments.Text(TextDocuments.FirstSegment(page)));
        // the half sign's box (62 to 74) is cut in three, one piece per code
        Assert.Equal(new[] { 62, 66, 70 }, characters.Skip(1).Take(3).Select(c => c.Geometry.P0.X).ToArray());
        Assert.Equal(new[] { 66, 70, 74 }, characters.Skip(1).Take(3).Select(c => c.Geometry.P1.X).ToArray());
        CharacterProposal one = characters[1].Proposals[0];
        Assert.Equal(Source.V_FROM_REPLACEMENT, one.CodeSource);
        Assert.Equal(255, one.GetTotalConfidence());
        // the replacement's font is a family of the font table holding all three codes, at the old size
        Assert.True(InstallationIndependentFontFamilyCharSetChecker.SupportsCharSet(new List<char> { '1', '/', '2' }, one.FontProperties[0].FontFamily));
        Assert.Equal(20, one.FontProperties[0].FontSize);
        Assert.True(characters[4].IsTotalReject());
    }

    private static Character OcrCharacter(int x, params (char code, int confidence)[] proposals)
    {
        var character = new Character(new IntParallelogram(x, 100, 12, 16, 0.0));
        foreach (var (code, confidence) in proposals)
            character.AddChild(new CharacterProposal(code, Source.OCR, new CodeConfidence(confidence), new FontProperty(FontFamily.Arial, FontStyle.Bold, 18), FontSource.OCR));
        return character;
    }

    [Fact]
    public void WithOcrAlternativesASuspiciousCodeTakesItsMostFrequentTrustedAlternative()
    {
        // two characters show the private-use code E012, read as o twice and as a once; E013 has no
        // trusted alternative at all
        var first = OcrCharacter(50, ('\uE012', 200), ('o', 150), ('a', 100));
        var second = OcrCharacter(62, ('\uE012', 210), ('o', 140));
        var third = OcrCharacter(74, ('\uE013', 220), ('\uE012', 90));
        var segment = new TextLineSegment();
        segment.AddChild(first);
        segment.AddChild(second);
        segment.AddChild(third);
        var doc = TextDocuments.DocumentOf(segment);

        new SuspiciousCodeReplacer(TextDocuments.English()).ProcessSuspiciousCodes(doc, true);

        Assert.Equal(new[] { 'o', 'a' }, first.Proposals.Select(p => p.Code).ToArray());
        Assert.Equal(new[] { 150, 99 }, first.Proposals.Select(p => p.GetTotalConfidence()).ToArray());
        Assert.Equal(Source.V_FROM_REPLACEMENT, first.Proposals[0].CodeSource);
        Assert.Equal(FontStyle.Bold, first.Proposals[0].FontProperties[0].FontStyle);
        Assert.Equal(18, first.Proposals[0].FontProperties[0].FontSize);
        Assert.True(InstallationIndependentFontFamilyCharSetChecker.SupportsCharacter('o', first.Proposals[0].FontProperties[0].FontFamily));
        Assert.Equal(new[] { 'o' }, second.Proposals.Select(p => p.Code).ToArray());
        Assert.True(third.IsTotalReject());
    }

    [Fact]
    public void SetsReachingTheLastCodeUnitAreBuilt()
    {
        Assert.Equal(16, new CharacterSet('\ufff0', '\uffff').Count);
        Assert.Equal(16, new CharacterSet(new CodeInterval('\ufff0', '\uffff')).Count);
        Assert.Equal(16, new CharacterSet(new List<CodeInterval> { new CodeInterval('\ufff0', '\uffff') }).Count);
    }

    [Fact]
    public void LowSingleQuoteIsSpelledAsAnApostropheInAscii()
    {
        Assert.Equal(new[] { '\'' }, CodeEquivalents.GetBestEquivalentFromCharSet('\u201a', new CharacterSet('\u0000', '\u007f')));
    }

    [Fact]
    public void ThaiIsIncompatibleWithLatinInBothOrders()
    {
        Assert.False(UnicodeBlockTools.CompatibleBlock(UnicodeBlock.Thai, UnicodeBlock.BasicLatin));
        Assert.False(UnicodeBlockTools.CompatibleBlock(UnicodeBlock.BasicLatin, UnicodeBlock.Thai));
    }

    [Fact]
    public void ACharacterWithoutProposalsIsLeftAsItIs()
    {
        var segment = new TextLineSegment();
        segment.AddChild(OcrCharacter(50, ('\uE012', 200)));
        segment.AddChild(new Character(new IntParallelogram(62, 100, 12, 16, 0.0)));
        new SuspiciousCodeReplacer(TextDocuments.English()).ProcessSuspiciousCodes(TextDocuments.DocumentOf(segment), false);
        Assert.True(segment.Characters[0].IsTotalReject());
        Assert.Empty(segment.Characters[1].Proposals);
    }

    [Fact]
    public void ANarrowCharacterAfterAWideOneIsNoLigature()
    {
        var pdf = new PdfText();
        pdf.AddCharacter('A', 50, 100, 12, 20, 0.0, FontFamily.Arial, FontStyle.Regular);
        pdf.AddCharacter('i', 62, 100, 2, 20, 0.0, FontFamily.Arial, FontStyle.Regular);
        pdf.AddCharacter('\n', 64, 100, 0, 20, 0.0, FontFamily.Arial, FontStyle.Regular);
        var characters = TextDocuments.FirstSegment(TextDocuments.Page(pdf)).Characters;
        Assert.Equal(new[] { 62, 64 }, characters.Select(c => c.Geometry.P1.X).ToArray());
    }
}
