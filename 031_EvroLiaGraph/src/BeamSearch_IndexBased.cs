namespace EvroLia.Graph
{
  using EvroLia.Messaging;
  using System.Collections.Generic;

  /// <summary>
  /// Beam search over an index-based graph: each round extends all open paths by one successor and
  /// keeps only the best _MaxPathNumber of them.
  /// </summary>
  public class BeamSearch_IndexBased<TNodeData, TNodeCosts, TPathInformation>
    : PathFinderWithRestrictedNumberOfPaths_IndexBased<TNodeData, TNodeCosts, TPathInformation>
    where TPathInformation : IPathInformation<TNodeData, TNodeCosts>, new()
  {
    public BeamSearch_IndexBased(
      int maxPathNumber, 
      IDirectedGraph_AdjacencyList<TNodeData, TNodeCosts> graph)
    {
      this._MaxPathNumber = maxPathNumber;
      this._closedPaths = new List<Path_IndexBased<TNodeData, TNodeCosts, TPathInformation>>();
      this._Graph = graph;
    }

    public override void FindPaths()
    {
      // Initialize open list
      List<Path_IndexBased<TNodeData, TNodeCosts, TPathInformation>> openPaths_Old = new List<Path_IndexBased<TNodeData, TNodeCosts, TPathInformation>>();
      Path_IndexBased<TNodeData, TNodeCosts, TPathInformation> truePath = new Path_IndexBased<TNodeData, TNodeCosts, TPathInformation>(this._Graph);
      openPaths_Old.Add(truePath);

      // Create new Open list
      List<Path_IndexBased<TNodeData, TNodeCosts, TPathInformation>> openPaths_New = new List<Path_IndexBased<TNodeData, TNodeCosts, TPathInformation>>();

      // Every round extends each path by one edge, so on a cycle-free graph the loop ends once all
      // paths reach the end node or a node without successors.
      while (openPaths_Old.Count > 0)
      {
        // Extend every path in the open list by all its successors and sort them into the open list
        foreach (Path_IndexBased<TNodeData, TNodeCosts, TPathInformation> path in openPaths_Old)
        {
          // A node that never got an outgoing edge answers an empty successor list.
          foreach (int successorIndex in this._Graph.GetSuccessors(path.Extension))
          {
            Path_IndexBased<TNodeData, TNodeCosts, TPathInformation> newPath = path.Extend(successorIndex);
            this.SortPathIntoLimitedList(newPath, openPaths_New);
          }
        }

        // Remove obsolete memory
        openPaths_Old.Clear();

        // Switch pointers
        foreach (Path_IndexBased<TNodeData, TNodeCosts, TPathInformation> path in openPaths_New)
        {
          // Index 1 is the fixed end node; a path reaching it is finished and competes for a slot
          // in the closed list instead of being extended further.
          if (path.Extension == 1)
          {
            // Add to closed paths
            this.SortPathIntoLimitedList(path, this._closedPaths);
          }
          else
          {
            // Keep for while loop
            openPaths_Old.Add(path);
          }
        }

        // Remove obsolete memory
        openPaths_New.Clear();
      }
    }
  }
}
