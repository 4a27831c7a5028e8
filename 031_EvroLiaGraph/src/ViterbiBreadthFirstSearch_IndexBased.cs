using System.Collections.Generic;

namespace EvroLia.Graph
{
    /// <summary>
	/// A Viterbi implementation using breadth first search
	/// </summary>
	/// <typeparam name="TNodeData">The type of the data stored inside the nodes of the graph</typeparam>
	/// <typeparam name="TNodeCosts">The type of the costs assigned to the nodes of the graph</typeparam>
	/// <typeparam name="TPathInformation">The type of the information for path finding</typeparam>
	public class ViterbiBreadthFirstSearch_IndexBased<TNodeData, TNodeCosts, TPathInformation>
		: PathFinder_IndexBased<TNodeData, TNodeCosts, TPathInformation>
		where TPathInformation : IPathInformation<TNodeData, TNodeCosts>, new()
	{
		#region Constructors
		public ViterbiBreadthFirstSearch_IndexBased(IDirectedGraph_AdjacencyList<TNodeData, TNodeCosts> graph)
		{
			_closedPaths = new List<Path_IndexBased<TNodeData, TNodeCosts, TPathInformation>>();
			_Graph = graph;
		}
        #endregion Constructors

        public override void FindPaths()
        {
            // One slot per node index holds the best path ending at that node. For example, with 5
            // nodes the slots run from 0 to 4.
            var highestQualityPaths = new Path_IndexBased<TNodeData, TNodeCosts, TPathInformation>[
                _Graph.GetTotalNumberOfNodes()];
            // The start slot stays null because Extend never targets the start node; clearing it
            // again only makes that rule visible.
            highestQualityPaths[Constants.StartNodeIndex] = null;

            // Initialization
            var activePaths = new List<Path_IndexBased<TNodeData, TNodeCosts, TPathInformation>>();
            var start = new Path_IndexBased<TNodeData, TNodeCosts, TPathInformation>(_Graph);
            activePaths.Add(start);
            var newlyCreatedPaths = new List<Path_IndexBased<TNodeData, TNodeCosts, TPathInformation>>();

            while (activePaths.Count > 0)
            {
                // Explore paths
                foreach (var path in activePaths)
                {
                    // Successor lists can contain duplicates, so the same extension may be created
                    // more than once. Only one copy can win, because a later copy must have
                    // strictly higher quality.
                    foreach (int successorOfEnd in _Graph.GetSuccessors(path.Extension))
                    {
                        Path_IndexBased<TNodeData, TNodeCosts, TPathInformation> extendedPath =
                            path.Extend(successorOfEnd);
                        newlyCreatedPaths.Add(extendedPath);
                    }
                }

                activePaths.Clear(); // explored all paths

                // Select highest quality paths
                foreach (var path in newlyCreatedPaths)
                {
                    var hasHigherQuality = false;

                    // if a path doesnt exist before, it gets added to the array
                    if (highestQualityPaths[path.Extension] == null)
                    {
                        hasHigherQuality = true;
                    }
                    // otherwise only the paths with a higher quality is replacing the old path
                    else if (highestQualityPaths[path.Extension] != null
                             && highestQualityPaths[path.Extension].Infos.GetTotalQuality()
                             < path.Infos.GetTotalQuality())
                    {
                        // The comparison is strict, so on equal quality the path that was found
                        // first is kept.
                        hasHigherQuality = true;
                    }

                    if (hasHigherQuality)
                    {
                        highestQualityPaths[path.Extension] = path;
                        // Paths that reach the end node are stored but never extended. Every other
                        // winning path becomes active in the next round.
                        if (path.Extension != Constants.EndNodeIndex)
                        {
                            activePaths.Add(path);
                        }
                    }
                }

                newlyCreatedPaths.Clear(); // completed all updates of the graph
            }
            
            // When no path reaches the end node, null is added to the results.
            _closedPaths.Add(highestQualityPaths[Constants.EndNodeIndex]); // the quicker, leaner & meaner !
        }
    }
}
