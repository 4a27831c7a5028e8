using System.Collections.Generic;

namespace EvroLia.Graph
{
	/// <summary>
	/// Base of the path finders on index based graphs: FindPaths fills the closed paths, which are
	/// then handed out as the result.
	/// </summary>
	/// <typeparam name="TNodeData">Data type of the data inside the path's nodes</typeparam>
	/// <typeparam name="TNodeCosts">Data type of the costs on the nodes on the path</typeparam>
	/// <typeparam name="TPathInformation">Data type of the path information (evaluation)</typeparam>
	public abstract class PathFinder_IndexBased<TNodeData, TNodeCosts, TPathInformation>
		: IPathFinder<TNodeData, TNodeCosts, TPathInformation>
		where TPathInformation : IPathInformation<TNodeData, TNodeCosts>, new()
	{
		protected List<Path_IndexBased<TNodeData, TNodeCosts, TPathInformation>> _closedPaths;
		protected IDirectedGraph_AdjacencyList<TNodeData, TNodeCosts> _Graph;

		public abstract void FindPaths();

		/// <summary>
		/// Hands out the closed path list itself, best path first.
		/// </summary>
		public IEnumerable<IPath<TNodeData, TNodeCosts, TPathInformation>> GetResultPaths()
		{
			return _closedPaths;
		}

		public int GetNumberOfResultPaths()
		{
			return _closedPaths.Count;
		}
	}
}
