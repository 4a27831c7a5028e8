using System.Collections.Generic;
using System.Linq;
using EvroLia.CharacterSetTools;
using EvroLia.DocumentObjects;
using EvroLia.Geometry;
using EvroLia.LogicalLayout;
using Xunit;

namespace Tests.EvroLiaText;

public class LogicalLayoutTests
{
    /// <summary>Words of every segment, as the driver builds them: from the first proposals, in one language.</summary>
    private static void GenerateWords(TextBlock block, Language language)
    {
        foreach (TextLine line in block.TextLines)
            foreach (TextLineSegment segment in line.TextLineSegments)
                new WordGenerator(segment.Characters.Select(c => c.Proposals[0]).ToList()).GenerateLogicalWordsOfSegment(segment, language);
    }

    private static string[] Words(TextLineSegment segment) =>
        segment.Words.Select(w => new string(w.Symbols.Select(s => s.Code).ToArray())).ToArray();

    [Fact]
    public void WordsFontsAndBlockTypeOfAnItemList()
    {
        Page page = TextDocuments.Page(TextDocuments.Pdf(FontFamily.Arial, 20, "1. First item", "2. Second item", "3. Third"));
        var block = (TextBlock)page.Blocks[0];

        GenerateWords(block, Language.English);
        var pitches = new Dictionary<FontFamily, Dictionary<int, List<int>>>();
        new BlockFontEstimator(block, TextDocuments.English(), pitches).HomogenizeFont();
        new PageFontSmoother(page, pitches).Smooth();
        var blockInfo = new BlockInfo(block);
        new LocalBlockFeatureGenerator(blockInfo).ComputeBlockFeatures();
        new BlockTypeClassifier().Classify(blockInfo);

        Assert.Equal(new[] { "1", ".", " ", "First", " ", "item" }, Words(block.TextLines[0].TextLineSegments[0]));
        foreach (IFontProperty font in new[] { block.FontProperties[0], block.TextLines[2].FontProperties[0], block.TextLines[1].TextLineSegments[0].Words[3].FontProperties[0] })
        {
            Assert.Equal(FontFamily.Arial, font.FontFamily);
            Assert.Equal(FontStyle.Regular, font.FontStyle);
            Assert.Equal(20, font.FontSize);
        }
        Assert.Equal(new[] { 0, 1, 2 }, blockInfo.LineNumber_ItemSymbol.Keys.ToArray());
        Assert.Equal("2.", blockInfo.LineNumber_ItemSymbol[1][0].Value);
        Assert.Equal(new[] { BlockType.Enumeration }, blockInfo.BlockTypeProposals.ToArray());
    }

    [Fact]
    public void ALowercaseMarkerInBracketsOrWithADotIsFoundAsAnInnerLevel()
    {
        Page page = TextDocuments.Page(TextDocuments.Pdf(FontFamily.Arial, 20, "1.(a) First", "2.b. Second"));
        var block = (TextBlock)page.Blocks[0];
        GenerateWords(block, Language.English);
        var blockInfo = new BlockInfo(block);

        new LocalBlockFeatureGenerator(blockInfo).ComputeBlockFeatures();

        Assert.Equal(new[] { "1.", "(a)" }, blockInfo.LineNumber_ItemSymbol[0].Select(m => m.Groups["Left"].Value).ToArray());
        Assert.Equal(new[] { "2.", "b." }, blockInfo.LineNumber_ItemSymbol[1].Select(m => m.Groups["Left"].Value).ToArray());
    }

    [Fact]
    public void ApostropheJoinsAWordOnlyAfterOOrGInEnglish()
    {
        Page page = TextDocuments.Page(TextDocuments.Pdf(FontFamily.Arial, 20, "O'Neil it's", "O'Neil"));
        var block = (TextBlock)page.Blocks[0];
        var english = block.TextLines[0].TextLineSegments[0];
        var german = block.TextLines[1].TextLineSegments[0];
        new WordGenerator(english.Characters.Select(c => c.Proposals[0]).ToList()).GenerateLogicalWordsOfSegment(english, Language.English);
        new WordGenerator(german.Characters.Select(c => c.Proposals[0]).ToList()).GenerateLogicalWordsOfSegment(german, Language.German);

        Assert.Equal(new[] { "O'Neil", " ", "it", "'", "s" }, Words(english));
        Assert.Equal(new[] { "O", "'", "Neil" }, Words(german));
    }

    [Fact]
    public void AWordEndsWhereCjkOrHebrewMeetsAnotherScriptButNotBetweenLatinAndCyrillic()
    {
        Page page = TextDocuments.Page(TextDocuments.Pdf(FontFamily.Arial, 20, "Moskva\u041c\u043e\u0441\u043a\u0432\u0430 Tokyo\u6771\u4eac Tel\u05d0\u05d1\u05d9\u05d1"));
        var segment = TextDocuments.FirstSegment(page);
        new WordGenerator(segment.Characters.Select(c => c.Proposals[0]).ToList()).GenerateLogicalWordsOfSegment(segment, Language.English);

        Assert.Equal(new[] { "Moskva\u041c\u043e\u0441\u043a\u0432\u0430", " ", "Tokyo", "\u6771\u4eac", " ", "Tel", "\u05d0\u05d1\u05d9\u05d1" }, Words(segment));
    }

    [Fact]
    public void PageSmootherGivesEachMonospacedSizeItsMeanPitchAndOcrSegmentsTheirPredecessors()
    {
        Page page = TextDocuments.Page(TextDocuments.Pdf(FontFamily.CourierNew, 20, "mono"));
        var line = ((TextBlock)page.Blocks[0]).TextLines[0];
        var mono = line.TextLineSegments[0];
        mono.FontProperties = new List<IFontProperty> { new FontProperty(FontFamily.CourierNew, FontStyle.Regular, 20) };
        var ocr = new TextLineSegment();
        ocr.FontSource = FontSource.OCR;
        line.AddChild(ocr);
        var pitches = new Dictionary<FontFamily, Dictionary<int, List<int>>>
        {
            { FontFamily.CourierNew, new Dictionary<int, List<int>> { { 20, new List<int> { 250, 254, 255 } }, { 12, new List<int> { 100 } } } },
        };

        new PageFontSmoother(page, pitches).Smooth();

        Assert.Equal(253, mono.Pitch);
        Assert.Equal(253, ocr.Pitch);
    }

    [Fact]
    public void ALineMixesTheFamilyOfItsWordsButKeepsTheirCommonStyleAndSize()
    {
        Page page = TextDocuments.Page(TextDocuments.Pdf(FontFamily.Arial, 20, "one two"));
        var block = (TextBlock)page.Blocks[0];
        GenerateWords(block, Language.English);
        var line = block.TextLines[0];
        var words = line.TextLineSegments[0].Words;
        words[0].FontProperties = new List<IFontProperty> { new FontProperty(FontFamily.Arial, FontStyle.Regular, 20) };
        words[2].FontProperties = new List<IFontProperty> { new FontProperty(FontFamily.TimesNewRoman, FontStyle.Regular, 20) };
        words[0].FontSource = words[2].FontSource = FontSource.Electronic;

        new FinalFontUpdater(TextDocuments.English(), page.HorizontalResolution).UpdateFont(line);

        Assert.Equal(FontFamily.mixed, line.FontProperties[0].FontFamily);
        Assert.Equal(FontStyle.Regular, line.FontProperties[0].FontStyle);
        Assert.Equal(20, line.FontProperties[0].FontSize);
        Assert.Equal(FontSource.Electronic, line.FontSource);
        Assert.Equal(FontFamily.mixed, line.TextLineSegments[0].FontProperties[0].FontFamily);
        Assert.Equal(FontFamily.TimesNewRoman, words[2].FontProperties[0].FontFamily);
    }

    // Ordering lists of different length leaves them as they were: [1] stays [1], and unequal to [1, 0].
    [Fact]
    public void OrderingListsOfDifferentLengthLeavesThemAsTheyWere()
    {
        var shorter = new List<int> { 1 };
        var longer = new List<int> { 1, 0 };

        Assert.False(IntListHelper.GreaterThan(shorter, longer));
        Assert.False(IntListHelper.LessThan(longer, shorter));

        Assert.Equal(new[] { 1 }, shorter);
        Assert.False(IntListHelper.Equals(shorter, longer));
    }

    [Fact]
    public void IndexedPdfFontsResolveToTheFirstTableFamilyHoldingTheirCharacters()
    {
        // pure electronic text in two embedded fonts known only by index: one Latin, one Greek
        var segment = new TextLineSegment();
        int x = 50;
        foreach (var (code, font) in new[] { ('A', FontFamily.IndexedMachineFont3), ('b', FontFamily.IndexedMachineFont3), ('\u03a9', FontFamily.IndexedMachineFont4), ('\u03b1', FontFamily.IndexedMachineFont4) })
        {
            var character = new Character(new IntParallelogram(x, 100, 12, 16, 0.0));
            character.AddChild(new CharacterProposal(code, Source.PDF, new CodeConfidence(255), new FontProperty(font, FontStyle.Regular, 20), FontSource.Electronic));
            segment.AddChild(character);
            x += 12;
        }
        var doc = TextDocuments.DocumentOf(segment);

        new IndexedFontResolver(TextDocuments.English()).ProcessIndexedFonts(doc);

        CharacterProposal latin = segment.Characters[1].Proposals[0];
        CharacterProposal greek = segment.Characters[3].Proposals[0];
        Assert.Equal(segment.Characters[0].Proposals[0].FontProperties[0].FontFamily, latin.FontProperties[0].FontFamily);
        Assert.True(InstallationIndependentFontFamilyCharSetChecker.SupportsCharSet(new List<char> { 'A', 'b' }, latin.FontProperties[0].FontFamily));
        Assert.Equal(FontSource.EText, latin.FontSource);
        Assert.True(InstallationIndependentFontFamilyCharSetChecker.SupportsCharSet(new List<char> { '\u03a9', '\u03b1' }, greek.FontProperties[0].FontFamily));
        Assert.False(FontFamilyHelper.IsIndexedMachineFont(greek.FontProperties[0].FontFamily));
    }
}
