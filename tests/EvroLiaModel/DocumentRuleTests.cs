using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvroLia.DocumentObjects;
using EvroLia.DocumentObjects.Generic;
using EvroLia.Geometry;
using EvroLia.Graph;
using EvroLia.Messaging;
using Xunit;

namespace Tests.EvroLiaModel;

public class DocumentRuleTests
{
    [Fact]
    public void RemovingACharacterKeepsPathsThroughItConnected()
    {
        TextLineSegment segment = Recognition.RnOrM();
        segment.RemoveChild(0); // the "r" of the "r" "n" reading

        Assert.Equal(new List<int> { 2, 1, -1, 0, -1, 0, -1 }, segment.GraphTopology);
        var graph = new DirectedGraph_ReferenceBased_WithNodeList<Character, int>(segment.Children, segment.GraphTopology);
        Assert.Equal(new[] { 'm', 'n' }, graph.Start.Successors.Select(node => node.Data.Code(0)));
        Assert.All(graph.Start.Successors, node => Assert.True(node.HasSuccessor(graph.End)));
    }

    [Fact]
    public void ProposalGraphRejectsTopologyBeyondTheCharacters()
    {
        TextLineSegment segment = Recognition.RnOrM();
        var hint = Assert.Throws<Hint>(() => CharGraphHelper.GenerateProposalGraph(segment.Characters, new List<int> { 4, -1 }, out _));
        Assert.Equal(HintType.invalidParameters, hint.TypeOfHint);
    }

    private static Character WithProposals(params (char code, Source source)[] proposals)
    {
        var character = new Character(new IntParallelogram(0, 0, 10, 0, 0, 20));
        foreach (var (code, source) in proposals)
        {
            character.AddChild(new CharacterProposal(code, source, new CodeConfidence(100)));
        }
        return character;
    }

    [Fact]
    public void MergeStrategiesCombineAlternativeReadings()
    {
        var other = WithProposals(('a', Source.PDF), ('o', Source.PDF));

        // Text sync's "combined meta" merge: an equal reading only adds its source.
        var combined = WithProposals(('a', Source.Dictionary));
        combined.Merge(other, MergeStrategy.ADD_WITH_COMBINED_META);
        Assert.Equal(2, combined.Proposals.Count);
        CharacterProposal a = combined.Proposals.Single(p => p.Code == 'a');
        Assert.Equal(Source.Dictionary | Source.PDF, a.CodeSource);
        Assert.True(SourceHelper.IsConfirmed(a.CodeSource));
        Assert.All(combined.Proposals, p => Assert.Same(combined, p.Parent));
        Assert.Equal(2, other.Proposals.Count);

        // Text sync's "add proposal" merge: an equal reading from another source stays separate.
        var added = WithProposals(('a', Source.Dictionary));
        added.Merge(other, MergeStrategy.ADD_PROPOSAL);
        Assert.Equal(new[] { Source.Dictionary, Source.PDF }, added.Proposals.Where(p => p.Code == 'a').Select(p => p.CodeSource).OrderBy(x => x).ToArray());
        Assert.Equal(3, added.Proposals.Count);

        // A strategy the list does not handle keeps this character's own readings.
        var kept = WithProposals(('a', Source.Dictionary));
        kept.Merge(other, MergeStrategy.AverageConfidence);
        Assert.Single(kept.Proposals);
    }

    [Fact]
    public void CombinedMetaMergeLeavesTheOtherCharactersReadingsAsTheyWere()
    {
        // Two equal readings in the other character: the second one adds its source to the
        // merged entry taken from the first, which stays the other character's own reading.
        var other = WithProposals(('a', Source.PDF), ('a', Source.Dictionary));
        CharacterProposal first = other.Proposals[0];
        var combined = WithProposals(('o', Source.Dictionary));

        combined.Merge(other, MergeStrategy.ADD_WITH_COMBINED_META);

        Assert.Equal(Source.Dictionary | Source.PDF, combined.Proposals.Single(p => p.Code == 'a').CodeSource);
        Assert.Equal(Source.PDF, first.CodeSource);
        Assert.Same(first, other.Proposals[0]);
    }

    [Fact]
    public void ParentLinksFollowChildLists()
    {
        var segment = new TextLineSegment();
        var character = new Character(new IntParallelogram(0, 0, 10, 0, 0, 20), segment);
        var stranger = new TextLineSegment();
        Assert.Equal(HintType.InvalidType, Assert.Throws<Hint>(() => character.Parent = stranger).TypeOfHint);
        Assert.Same(segment, character.Parent);

        // A character is no proposal: it is refused, but only after it has left its segment.
        var host = new Character();
        Assert.Equal(HintType.NotParentChildCompatible, Assert.Throws<Hint>(() => host.AddChild(character)).TypeOfHint);
        Assert.Null(character.Parent);
        Assert.Empty(segment.Characters);

        var first = new Document();
        var second = new Document();
        var page = new Page(first);
        second.AddPage(page);
        Assert.Equal(0, first.GetNumberOfPages());
        Assert.Same(second, page.Parent);
        Assert.Equal(HintType.invalidParameterNullRef, Assert.Throws<Hint>(() => second.AddChild(new TextBlock())).TypeOfHint);
    }

    [Fact]
    public void SourceFlagsSurviveTheXmlFile()
    {
        var doc = new Document();
        var page = new Page(doc);
        var block = new TextBlock(new IntParallelogram(0, 0, 10, 0, 0, 20), page);
        var line = new TextLine(new IntParallelogram(0, 0, 10, 0, 0, 20), block);
        var segment = new TextLineSegment(new IntParallelogram(0, 0, 10, 0, 0, 20), line);
        var character = new Character(new IntParallelogram(0, 0, 10, 0, 0, 20), segment);
        character.AddChild(new CharacterProposal('e', Source.Dictionary | Source.PDF | Source.Machinebox, new CodeConfidence(77)));

        string file = Path.Combine(Path.GetTempPath(), "evrolia-src-" + System.Guid.NewGuid() + ".xml");
        try
        {
            doc.WriteToXmlFile(file);
            var back = Document.ReadFromXmlFile(file);
            var proposal = ((Character)((TextLineSegment)((TextLine)((TextBlock)back.GetPage(0).GetChild(0)).GetChild(0)).GetChild(0)).GetChild(0)).Proposals[0];
            Assert.Equal(Source.Dictionary | Source.PDF | Source.Machinebox, proposal.CodeSource);
            Assert.Equal(3, SourceHelper.NumberOfContributions(proposal.CodeSource));
        }
        finally
        {
            File.Delete(file);
        }
        Assert.Throws<FileNotFoundException>(() => Document.ReadFromXmlFile(file));
    }
}
