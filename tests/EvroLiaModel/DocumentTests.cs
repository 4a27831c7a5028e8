using System.Collections.Generic;
using System.IO;
using EvroLia.DocumentObjects;
using EvroLia.Geometry;
using Xunit;

namespace Tests.EvroLiaModel;

public class DocumentTests
{
    [Fact]
    public void DocumentRoundTripsThroughXmlFile()
    {
        var doc = new Document(DocumentType.Unknown);
        var page = new Page(300, 300, doc);
        var block = new TextBlock(new IntParallelogram(0, 0, 100, 0, 0, 20), page);
        var line = new TextLine(new IntParallelogram(0, 0, 100, 0, 0, 20), block);
        var segment = new TextLineSegment(new IntParallelogram(0, 0, 40, 0, 0, 20), line, new List<int> { 1, -1, 2, -1, 0, -1 });
        var h = new Character(new IntParallelogram(0, 0, 18, 0, 0, 20), segment);
        h.AddChild(new CharacterProposal('H', Source.PDF, new CodeConfidence(200)));
        var i = new Character(new IntParallelogram(20, 0, 30, 0, 20, 20), segment);
        i.AddChild(new CharacterProposal('i', Source.PDF, new CodeConfidence(180)));
        i.AddChild(new CharacterProposal('l', Source.Dictionary, new CodeConfidence(90)));

        string file = Path.Combine(Path.GetTempPath(), "evrolia-doc-" + System.Guid.NewGuid() + ".xml");
        try
        {
            doc.WriteToXmlFile(file);
            Document back = Document.ReadFromXmlFile(file);

            Assert.Equal(1, back.GetNumberOfPages());
            Page p = back.GetPage(0);
            Assert.Equal(300, p.HorizontalResolution);
            var s = (TextLineSegment)((TextLine)((TextBlock)p.GetChild(0)).GetChild(0)).GetChild(0);
            Assert.Equal(new List<int> { 1, -1, 2, -1, 0, -1 }, s.GraphTopology);
            Assert.Equal(2, s.Characters.Count);
            Assert.Equal('H', s.Characters[0].Code(0));
            Assert.Equal(2, s.Characters[1].Proposals.Count);
            Assert.Equal('l', s.Characters[1].Code(1));
            Assert.Equal(Source.Dictionary, s.Characters[1].Proposals[1].CodeSource);
            Assert.Equal(180, s.Characters[1].Confidence(0));
            Assert.Same(s, s.Characters[0].Parent);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void DocumentHasTheObjectsOnItsPagesAsDescendants()
    {
        // The document has no parent itself, so the walk up from a page has to compare the
        // page's parent with it.
        var doc = new Document(DocumentType.Unknown);
        var page = new Page(300, 300, doc);
        var block = new TextBlock(new IntParallelogram(0, 0, 100, 0, 0, 20), page);
        Assert.True(doc.HasDescendant(page));
        Assert.True(doc.HasDescendant(block));
        Assert.False(new Document(DocumentType.Unknown).HasDescendant(block));
    }

    [Fact]
    public void SegmentWithoutWordsHasItsCharactersAsFontChildren()
    {
        var segment = new TextLineSegment();
        var h = new Character(new IntParallelogram(0, 0, 18, 0, 0, 20), segment);
        var i = new Character(new IntParallelogram(20, 0, 30, 0, 20, 20), segment);

        Assert.Empty(segment.Words);
        Assert.Equal(new IDocumentObjectWithFont[] { h, i }, segment.FontChildren);
    }
}
