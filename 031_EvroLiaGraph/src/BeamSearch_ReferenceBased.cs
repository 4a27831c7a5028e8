/*
 * Searches a reference-based graph level by level from its start node. Every open path is extended
 * by each successor of its last node, and the extensions go through the base class's
 * SortPathIntoLimitedList. Extensions ending at the graph's End move into _closedPaths, while the
 * rest form the next level. A path whose last node has no successors produces no extensions and
 * drops out. The loop ends when a level is empty, or throws a Hint once it has run more rounds
 * than the graph reports nodes.
 */
namespace EvroLia.Graph
{
  using EvroLia.Messaging;
  using System.Collections.Generic;

  public class BeamSearch_ReferenceBased<TNodeData, TNodeCosts, TPathInformation>
    : PathFinderWithRestrictedNumberOfPaths_ReferenceBased<TNodeData, TNodeCosts, TPathInformation>
    where TPathInformation : IPathInformation<TNodeData, TNodeCosts>, new()
  {
    public BeamSearch_ReferenceBased(
      int maxPathNumber,
      IDirectedGraph_ReferenceBased<TNodeData, TNodeCosts> graph)
    {
      base._MaxPathNumber = maxPathNumber;
      base._closedPaths = new List<Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation>>();
      base._Graph = graph;
    }

    public override void FindPaths()
    {
      int loopCounter = 0;
      // GetTotalNumberOfNodes counts the nodes a depth-first walk yields, which leaves out start
      // and End. With 3 such nodes, rounds 1 to 4 run and the check throws at round 5, because a
      // path from start to End through distinct nodes has at most 4 edges.
      int safetyBound = base._Graph.GetTotalNumberOfNodes();

      // Create open list
      List<Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation>> openPaths_Old = new List<Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation>>();

      // Create start path and insert to open list
      Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation> truePath = new Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation>(base._Graph);
      openPaths_Old.Add(truePath);

      while (openPaths_Old.Count > 0)
      {
#region Safety Bound
        if (loopCounter > safetyBound)
        {
          throw new Hint(HintType.ImplementationError);
        }
        loopCounter += 1;
#endregion

        // Create new Open list
        List<Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation>> openPaths_New 
          = new List<Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation>>();

        // Extend every path in the open list by all its successors and sort them into the open list
        foreach (Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation> path in openPaths_Old)
        {
          foreach (IDirectedGraph_ReferenceBased_Node<TNodeData, TNodeCosts> successor in path.Extension.Successors)
          {
            Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation> newPath = path.Extend(successor);
            this.SortPathIntoLimitedList(newPath, openPaths_New);
          }
        }

        // Remove obsolete memory
        openPaths_Old.Clear();

        // Switch pointers
        foreach (Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation> path in openPaths_New)
        {
          if (path.Extension == base._Graph.End)
          {
            // Add to closed paths
            this.SortPathIntoLimitedList(path, base._closedPaths);
          }
          else
          {
            // Keep for while loop
            openPaths_Old.Add(path);
          }
        }
      }
    }
  }
}
