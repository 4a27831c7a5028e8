using System.Collections.Generic;
using System.Linq;
using EvroLia.DocumentObjects;
using EvroLia.Geometry;
using EvroLia.Graph;
using Xunit;

namespace Tests.EvroLiaModel;

/// <summary>
/// Path quality for the tests: the average total confidence of the proposals on the path (the
/// start and end nodes carry no proposal).
/// </summary>
internal class AverageConfidence<TData> : IPathInformation<TData, int>
    where TData : class, ICharacterProposal
{
    public int Sum;
    public int Count;

    public IPathInformation<TData, int> GetInfoOfExtensionWith(TData data, int costs)
    {
        if (data == null)
        {
            return new AverageConfidence<TData> { Sum = Sum, Count = Count };
        }
        return new AverageConfidence<TData> { Sum = Sum + data.GetTotalConfidence(), Count = Count + 1 };
    }

    public int GetTotalQuality()
    {
        return Count == 0 ? 0 : Sum / Count;
    }
}

internal static class Recognition
{
    /// <summary>
    /// A segment read either as "r" "n" (two narrow characters) or as one "m": start -> r, start
    /// -> m, r -> n, n -> end, m -> end. The "m" reading is the more confident one.
    /// </summary>
    public static TextLineSegment RnOrM()
    {
        var segment = new TextLineSegment(new IntParallelogram(0, 0, 20, 0, 0, 20), null,
            new List<int> { 1, 3, -1, 2, -1, 0, -1, 0, -1 });
        AddCharacter(segment, 0, 10, ('r', 150), ('t', 100));
        AddCharacter(segment, 10, 20, ('n', 140), ('h', 120));
        AddCharacter(segment, 0, 20, ('m', 210), ('w', 60));
        return segment;
    }

    public static Character AddCharacter(TextLineSegment segment, int left, int right, params (char code, int conf)[] proposals)
    {
        var character = new Character(new IntParallelogram(left, 0, right, 0, left, 20), segment);
        foreach (var (code, conf) in proposals)
        {
            character.AddChild(new CharacterProposal(code, Source.Dictionary, new CodeConfidence(conf)));
        }
        return character;
    }

    public static string Codes<T>(IEnumerable<T> proposals) where T : ICharacterProposal
    {
        return new string(proposals.Select(p => p.Code).ToArray());
    }
}

public class PathSearchTests
{
    [Fact]
    public void BeamSearchFindsBestProposalPathThroughCharacterGraph()
    {
        TextLineSegment segment = Recognition.RnOrM();
        var characterGraph = new DirectedGraph_ReferenceBased_WithNodeList<Character, int>(segment.Children, segment.GraphTopology);
        CharGraphHelper.GenerateProposalGraph(characterGraph, out DirectedGraph_ReferenceBased_WithNodeList<CharacterProposalWithGraphInfo, int> proposalGraph);

        var beam = new BeamSearch_ReferenceBased<CharacterProposalWithGraphInfo, int, AverageConfidence<CharacterProposalWithGraphInfo>>(3, proposalGraph);
        beam.FindPaths();

        List<string> readings = beam.GetResultDataPaths().Select(Recognition.Codes).ToList();
        Assert.Equal(new[] { "m", "rn", "rh" }, readings);
        Assert.Equal(3, beam.GetNumberOfResultPaths());
    }

    [Fact]
    public void ViterbiFindsBestProposalPathThroughProposalGraph()
    {
        TextLineSegment segment = Recognition.RnOrM();
        CharGraphHelper.GenerateProposalGraph(segment.Characters, segment.GraphTopology, out DirectedGraph_ReferenceBased_WithNodeList<CharacterProposalWithGraphInfo, int> proposalGraph);

        var viterbi = new ViterbiBreadthFirstSearch_ReferenceBased<CharacterProposalWithGraphInfo, int, AverageConfidence<CharacterProposalWithGraphInfo>>(proposalGraph);
        viterbi.FindPaths();

        var best = (Path_ReferenceBased<CharacterProposalWithGraphInfo, int, AverageConfidence<CharacterProposalWithGraphInfo>>)viterbi.GetResultPaths().Single();
        Assert.Equal("m", Recognition.Codes(best.GetPathAsDataSequence()));
        Assert.Equal(210, best.Infos.GetTotalQuality());
    }

    /// <summary>
    /// The same reading alternatives as an index based graph: 0 is start, 1 is end.
    /// </summary>
    private static DirectedGraph_IndexBased<CharacterProposal, int> IndexedRnOrM()
    {
        var graph = new DirectedGraph_IndexBased<CharacterProposal, int>();
        int r = graph.AddNode(new CharacterProposal('r', Source.Dictionary, new CodeConfidence(150)), 0);
        int t = graph.AddNode(new CharacterProposal('t', Source.Dictionary, new CodeConfidence(100)), 0);
        int n = graph.AddNode(new CharacterProposal('n', Source.Dictionary, new CodeConfidence(140)), 0);
        int m = graph.AddNode(new CharacterProposal('m', Source.Dictionary, new CodeConfidence(130)), 0);
        graph.AddEdge(0, r);
        graph.AddEdge(0, t);
        graph.AddEdge(0, m);
        graph.AddEdge(r, n);
        graph.AddEdge(t, n);
        graph.AddEdge(n, 1);
        graph.AddEdge(m, 1);
        return graph;
    }

    [Fact]
    public void IndexBasedBeamSearchAndViterbiAgreeOnBestPath()
    {
        var graph = IndexedRnOrM();

        var beam = new BeamSearch_IndexBased<CharacterProposal, int, AverageConfidence<CharacterProposal>>(2, graph);
        beam.FindPaths();
        var beamPaths = beam.GetResultPaths().Cast<Path_IndexBased<CharacterProposal, int, AverageConfidence<CharacterProposal>>>().ToList();
        Assert.Equal(new[] { "rn", "m" }, beamPaths.Select(p => Recognition.Codes(p.GetPathAsDataSequence())));

        var viterbi = new ViterbiBreadthFirstSearch_IndexBased<CharacterProposal, int, AverageConfidence<CharacterProposal>>(graph);
        viterbi.FindPaths();
        var best = (Path_IndexBased<CharacterProposal, int, AverageConfidence<CharacterProposal>>)viterbi.GetResultPaths().Single();
        Assert.Equal("rn", Recognition.Codes(best.GetPathAsDataSequence()));
        Assert.Equal(145, best.Infos.GetTotalQuality());
    }

    [Fact]
    public void IndexBasedSearchesEndWhenStartHasNoExit()
    {
        var graph = new DirectedGraph_IndexBased<CharacterProposal, int>();
        graph.AddNode(new CharacterProposal('r', Source.Dictionary, new CodeConfidence(150)), 0);

        var beam = new BeamSearch_IndexBased<CharacterProposal, int, AverageConfidence<CharacterProposal>>(2, graph);
        beam.FindPaths();
        Assert.Equal(0, beam.GetNumberOfResultPaths());

        var viterbi = new ViterbiBreadthFirstSearch_IndexBased<CharacterProposal, int, AverageConfidence<CharacterProposal>>(graph);
        viterbi.FindPaths();
        Assert.Null(viterbi.GetResultPaths().Single());
    }
}
