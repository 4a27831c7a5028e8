using System;
using System.Linq;
using EvroLia;
using EvroLia.Tree;
using Xunit;

namespace Tests.EvroLia;

public class TreeTests
{
    [Fact]
    public void TreesWalkDepthAndBreadthFirst()
    {
        var list = new Tree_AdjacencyList<string, int>("r", 0);
        int a = list.InsertNode(Tree_AdjacencyList<string, int>.RootIndex, "a", 1);
        list.InsertNode(Tree_AdjacencyList<string, int>.RootIndex, "b", 2);
        list.InsertNode(a, "a1", 3);
        list.InsertNode(a, "a2", 4);
        Assert.Equal(new[] { "r", "a", "a1", "a2", "b" }, list.DepthFirstIterator().Cast<string>());
        Assert.Equal(new[] { "r", "a", "b", "a1", "a2" }, list.BreadthFirstIterator().Cast<string>());

        var refTree = new Tree_ReferenceBased<string, int>("r");
        var ra = refTree.InsertNode(refTree.Root, "a", 1);
        refTree.InsertNode(refTree.Root, "b", 2);
        refTree.InsertNode(ra, "a1", 3);
        Assert.Equal(new[] { "r", "a", "a1", "b" }, refTree.DepthFirstIterator().Cast<string>());
        Assert.Equal(new[] { "r", "a", "b", "a1" }, refTree.BreadthFirstIterator().Cast<string>());

        var withList = new Tree_ReferenceBased_WithNodeList<string, int>("r", 0);
        var na = withList.InsertNode(out int ia, withList.Root, "a", 1);
        withList.InsertNode(out int ib, na, "b", 2);
        Assert.Equal(new[] { 1, 2 }, new[] { ia, ib });
        Assert.Equal(new[] { "r", "a", "b" }, withList.BreadthFirstIterator().Cast<string>());
    }

    [Fact]
    public void RemovingANodeMovesItsChildrenToTheEndOfItsParent()
    {
        var list = new Tree_AdjacencyList<string, int>("r");
        int a = list.InsertNode(0, "a", 0);
        int b = list.InsertNode(0, "b", 0);
        int a1 = list.InsertNode(a, "a1", 0);
        list.RemoveNode(a);
        Assert.Equal(new[] { b, a1 }, list.GetChildren(0));
        Assert.Equal(0, list.GetParentIndex(a1));
        Assert.Equal(new[] { "r", "b", "a1" }, list.DepthFirstIterator().Cast<string>());

        var refTree = new Tree_ReferenceBased<string, int>("r");
        var ra = refTree.InsertNode(refTree.Root, "a", 0);
        refTree.InsertNode(refTree.Root, "b", 0);
        var ra1 = refTree.InsertNode(ra, "a1", 0);
        refTree.RemoveNode(ra);
        Assert.Same(refTree.Root, ra1.Parent);
        Assert.Equal(new[] { "r", "b", "a1" }, refTree.BreadthFirstIterator().Cast<string>());
    }

    [Fact]
    public void RootAndRemovedNodesCannotBeRemoved()
    {
        var list = new Tree_AdjacencyList<string, int>("r");
        int a = list.InsertNode(0, "a", 0);
        list.RemoveNode(a);
        Assert.Throws<ArgumentOutOfRangeException>(() => list.RemoveNode(a));
        Assert.Throws<ArgumentOutOfRangeException>(() => list.RemoveNode(Tree_AdjacencyList<string, int>.RootIndex));

        var refTree = new Tree_ReferenceBased<string, int>("r");
        Assert.Throws<NullReferenceException>(() => refTree.RemoveNode(refTree.Root));
    }

    [Fact]
    public void CopiedTreeSharesItsNodes()
    {
        var original = new Tree_AdjacencyList<string, int>("r");
        var copy = new Tree_AdjacencyList<string, int>(original);
        copy.InsertNode(0, "x", 0);
        Assert.Equal(new[] { "r", "x" }, original.DepthFirstIterator().Cast<string>());
    }
}
