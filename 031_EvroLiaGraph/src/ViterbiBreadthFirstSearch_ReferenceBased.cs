using System.Collections.Generic;

namespace EvroLia.Graph
{
	/// <summary>
	/// A Viterbi implementation using breadth first search
	/// </summary>
	/// <typeparam name="TNodeData">The type of the data stored inside the nodes of the graph</typeparam>
	/// <typeparam name="TNodeCosts">The type of the costs assigned to the nodes of the graph</typeparam>
	/// <typeparam name="TPathInformation">The type of the information for path finding</typeparam>
	public class ViterbiBreadthFirstSearch_ReferenceBased<TNodeData, TNodeCosts, TPathInformation>
		: PathFinder_ReferenceBased<TNodeData, TNodeCosts, TPathInformation>
		where TPathInformation : IPathInformation<TNodeData, TNodeCosts>, new()
	{
		#region Constructors
		public ViterbiBreadthFirstSearch_ReferenceBased(DirectedGraph_ReferenceBased_WithNodeList<TNodeData,TNodeCosts> graph)
		{
			_closedPaths = new List<Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation>>();
			_Graph = graph;
		}
		#endregion

		public override void FindPaths()
		{
			var highestQualityPaths = new Dictionary<IDirectedGraph_ReferenceBased_Node<TNodeData,TNodeCosts>, Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation>>();
			// The start node is mapped to null, mirroring the array slot used in the index based
			// search.
			highestQualityPaths.Add(_Graph.Start, null);

			// Initialization
			var activePaths = new List<Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation>>();
			var start = new Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation>(_Graph);
			activePaths.Add(start);
			var newlyCreatedPaths = new List<Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation>>();

			while (activePaths.Count > 0)
			{
				// Explore paths
				foreach (var path in activePaths)
				{
					// Each successor is cast to the concrete node class, so a successor of another
					// IDirectedGraph_ReferenceBased_Node implementation throws
					// InvalidCastException.
					foreach (DirectedGraph_ReferenceBased_Node<TNodeData, TNodeCosts> successorOfEnd in path.Extension.Successors)
					{
						var extendedPath = path.Extend(successorOfEnd);
						newlyCreatedPaths.Add(extendedPath);
					}
				}
				activePaths.Clear(); // explored all paths

				// Select highest quality paths
				foreach (var path in newlyCreatedPaths)
				{
					bool hasHigherQuality = false;

					// if a path doesnt exist before, it gets added to the dictionary
					if (!highestQualityPaths.ContainsKey(path.Extension))
					{
						// A node reached for the first time gets a null entry, so the check below
						// treats it as having no best path yet.
						highestQualityPaths.Add(path.Extension, null);

					}
					// if the path doesnt have a highest quality path before, it sets the new path as the best (or only) path
					if (highestQualityPaths[path.Extension] == null)
					{
						hasHigherQuality = true;
					}
					// otherwise only the paths with a higher quality is replacing the old path
					else if (path != null)
					{
						// The comparison is strict, so the first path found keeps its place when
						// qualities are equal.
						if (highestQualityPaths[path.Extension].Infos.GetTotalQuality() < path.Infos.GetTotalQuality())
						{
							hasHigherQuality = true;
						}
					}

					if (hasHigherQuality)
					{
						highestQualityPaths[path.Extension] = path;
						if (path.Extension != _Graph.End)
						{
							activePaths.Add(path);
						}
					}
				}
				newlyCreatedPaths.Clear(); // completed all updates of the graph
			}
			// When the end node was never reached, no entry exists for it, so null is
			// recorded.
			_closedPaths.Add(highestQualityPaths.ContainsKey(_Graph.End) ? highestQualityPaths[_Graph.End] : null);          // the quicker, leaner & meaner !
		}
	}
}
