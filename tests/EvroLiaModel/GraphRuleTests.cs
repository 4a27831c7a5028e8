using System;
using System.Collections.Generic;
using System.Linq;
using EvroLia.DocumentObjects;
using EvroLia.Graph;
using EvroLia.Messaging;
using Xunit;

namespace Tests.EvroLiaModel;

public class GraphRuleTests
{
    private static CharacterProposal P(char code, int conf)
    {
        return new CharacterProposal(code, Source.Dictionary, new CodeConfidence(conf));
    }

    /// <summary>
    /// start -> a(100) -> x(10) -> end and start -> b(90) -> y(90) -> end: the first step favours
    /// a, the whole path favours b-y.
    /// </summary>
    private static DirectedGraph_ReferenceBased_WithNodeList<CharacterProposal, int> GreedyTrap()
    {
        var graph = new DirectedGraph_ReferenceBased_WithNodeList<CharacterProposal, int>();
        var a = graph.InsertNodeAfter(P('a', 100), graph.Start);
        var b = graph.InsertNodeAfter(P('b', 90), graph.Start);
        var x = graph.InsertNodeAfter(P('x', 10), a);
        var y = graph.InsertNodeAfter(P('y', 90), b);
        graph.AddEdge(x, graph.End);
        graph.AddEdge(y, graph.End);
        return graph;
    }

    [Fact]
    public void NarrowBeamPrunesEarlyWhileViterbiKeepsBestPerNode()
    {
        var graph = GreedyTrap();
        Assert.Equal(6, graph.GetTotalNumberOfNodes());

        var narrow = new BeamSearch_ReferenceBased<CharacterProposal, int, AverageConfidence<CharacterProposal>>(1, graph);
        narrow.FindPaths();
        Assert.Equal(new[] { "ax" }, narrow.GetResultDataPaths().Select(Recognition.Codes));

        var wide = new BeamSearch_ReferenceBased<CharacterProposal, int, AverageConfidence<CharacterProposal>>(2, graph);
        wide.FindPaths();
        Assert.Equal(new[] { "by", "ax" }, wide.GetResultDataPaths().Select(Recognition.Codes));

        var viterbi = new ViterbiBreadthFirstSearch_ReferenceBased<CharacterProposal, int, AverageConfidence<CharacterProposal>>(graph);
        viterbi.FindPaths();
        Assert.Equal(new[] { "by" }, viterbi.GetResultDataPaths().Select(Recognition.Codes));
    }

    [Fact]
    public void EqualQualityKeepsThePathFoundFirst()
    {
        var graph = new DirectedGraph_ReferenceBased_WithNodeList<CharacterProposal, int>();
        graph.AddEdge(graph.InsertNodeAfter(P('p', 50), graph.Start), graph.End);
        graph.AddEdge(graph.InsertNodeAfter(P('q', 50), graph.Start), graph.End);

        var beam = new BeamSearch_ReferenceBased<CharacterProposal, int, AverageConfidence<CharacterProposal>>(1, graph);
        beam.FindPaths();
        Assert.Equal(new[] { "p" }, beam.GetResultDataPaths().Select(Recognition.Codes));

        var viterbi = new ViterbiBreadthFirstSearch_ReferenceBased<CharacterProposal, int, AverageConfidence<CharacterProposal>>(graph);
        viterbi.FindPaths();
        Assert.Equal(new[] { "p" }, viterbi.GetResultDataPaths().Select(Recognition.Codes));
    }

    [Fact]
    public void SearchesFailOnCyclesAndUnreachableEnd()
    {
        // A cycle between two nodes: the beam search stops at its safety bound.
        var cyclic = new DirectedGraph_ReferenceBased_WithNodeList<CharacterProposal, int>();
        var u = cyclic.InsertNodeAfter(P('u', 10), cyclic.Start);
        var v = cyclic.InsertNodeAfter(P('v', 10), u);
        cyclic.AddEdge(v, u);
        var beam = new BeamSearch_ReferenceBased<CharacterProposal, int, AverageConfidence<CharacterProposal>>(5, cyclic);
        Assert.Equal(HintType.ImplementationError, Assert.Throws<Hint>(() => beam.FindPaths()).TypeOfHint);

        // An edge back to the start node is refused when a path is extended over it.
        var back = new DirectedGraph_ReferenceBased_WithNodeList<CharacterProposal, int>();
        back.AddEdge(back.InsertNodeAfter(P('w', 10), back.Start), back.Start);
        var beamBack = new BeamSearch_ReferenceBased<CharacterProposal, int, AverageConfidence<CharacterProposal>>(5, back);
        Assert.Equal(HintType.StartNodeNotFoundOrNotExisting, Assert.Throws<Hint>(() => beamBack.FindPaths()).TypeOfHint);

        // The end node is never reached: both Viterbi searches hand out a null path.
        var deadEnd = new DirectedGraph_ReferenceBased_WithNodeList<CharacterProposal, int>();
        deadEnd.InsertNodeAfter(P('z', 10), deadEnd.Start);
        var viterbi = new ViterbiBreadthFirstSearch_ReferenceBased<CharacterProposal, int, AverageConfidence<CharacterProposal>>(deadEnd);
        viterbi.FindPaths();
        Assert.Null(viterbi.GetResultPaths().Single());

        var indexed = new DirectedGraph_IndexBased<CharacterProposal, int>();
        indexed.AddEdge(0, indexed.AddNode(P('z', 10), 0));
        indexed.AddEdge(2, indexed.AddNode(P('y', 10), 0));
        indexed.AddEdge(3, 1);
        indexed.RemoveEdge(3, 1);
        var indexedViterbi = new ViterbiBreadthFirstSearch_IndexBased<CharacterProposal, int, AverageConfidence<CharacterProposal>>(indexed);
        indexedViterbi.FindPaths();
        Assert.Null(indexedViterbi.GetResultPaths().Single());
    }

    [Fact]
    public void NodeListGraphFollowsSegmentTopology()
    {
        // Three characters: start -> 1, 1 -> 2 and 1 -> 3 (alternatives), 2 -> end, 3 -> end;
        // the trailing -1 after the last list is ignored.
        var data = new List<string> { "one", "two", "three" };
        var graph = new DirectedGraph_ReferenceBased_WithNodeList<string, int>(data, new List<int> { 1, -1, 2, 3, -1, 0, -1, 0, -1 });

        Assert.Equal(5, graph.GetTotalNumberOfNodes());
        Assert.Same(graph.Start, graph.GetNode(0));
        Assert.Same(graph.End, graph.GetNode(1));
        Assert.Equal("one", graph.Start.Successors.Single().Data);
        Assert.Equal(new[] { "two", "three" }, graph.GetNode(2).Successors.Select(n => n.Data));
        Assert.True(graph.GetNode(3).HasSuccessor(graph.End));
        Assert.True(graph.End.HasPredecessor(graph.GetNode(4)));
        Assert.Equal(new object[] { "one", "two", "three" }, graph.BreadthFirstDataIterator().Cast<object>());

        // A successor beyond the character list has no node.
        Assert.Throws<ArgumentOutOfRangeException>(() => new DirectedGraph_ReferenceBased_WithNodeList<string, int>(data, new List<int> { 4, -1 }));
    }

    [Fact]
    public void RemovingNodesBridgesTheirNeighbours()
    {
        var graph = new DirectedGraph_ReferenceBased<string, int>();
        var a = graph.InsertNodeBetween("a", graph.Start, graph.End);
        var b = graph.InsertNodeAfter("b", a);
        graph.AddEdge(b, graph.End);
        graph.RemoveNode(a);
        Assert.True(graph.Start.HasSuccessor(b));
        Assert.Empty(a.Predecessors);
        Assert.Empty(a.Successors);
        Assert.Equal(new object[] { "b" }, graph.DepthFirstDataIterator().Cast<object>());

        // An edge recorded on one side only is an implementation error.
        b.Successors.Add(a);
        Assert.Equal(HintType.ImplementationError, Assert.Throws<Hint>(() => graph.RemoveEdge(b, a)).TypeOfHint);

        var indexed = new DirectedGraph_IndexBased<string, int>();
        int x = indexed.AddNode("x", 0);
        int y = indexed.AddNode("y", 0);
        indexed.AddEdge(0, x);
        indexed.AddEdge(x, y);
        indexed.AddEdge(y, 1);
        Assert.Throws<ArgumentOutOfRangeException>(() => indexed.RemoveNode(0));
        indexed.RemoveNode(x);
        Assert.True(indexed.HasSuccessor(0, y));
        Assert.Equal(4, indexed.GetTotalNumberOfNodes());
        Assert.Equal(3, indexed.GetNumberOfActiveNodes());
        Assert.Equal(new object[] { "y" }, indexed.LinearActiveNodeIterator().Cast<object>());
    }

    [Fact]
    public void TopologicalSortDetectsCycles()
    {
        var graph = new DirectedGraph_IndexBased<string, int>();
        int a = graph.AddNode("a", 0);
        int b = graph.AddNode("b", 0);
        graph.AddEdge(0, a);
        graph.AddEdge(a, b);
        graph.AddEdge(b, 1);
        var order = new List<int>();
        Assert.True(graph.TopSort(order));
        Assert.Equal(new[] { 0, a, b, 1 }, order);

        int lonely = graph.AddNode("lonely", 0);
        Assert.Equal(new[] { lonely }, graph.GetUnconnectedNodes());

        graph.AddEdge(b, a);
        Assert.False(graph.IsCycleFree());
    }
}
