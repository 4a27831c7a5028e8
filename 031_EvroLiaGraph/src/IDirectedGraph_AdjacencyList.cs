namespace EvroLia.Graph
{
	/// <summary>
	/// Represents an adjacency list digraph (directed graph)
	/// </summary>
	/// <typeparam name="TData">The type of the data stored inside the graph nodes</typeparam>
	/// <typeparam name="TCosts">The type of the costs assigned to the nodes</typeparam>
	public interface IDirectedGraph_AdjacencyList<TData, TCosts> : IDirectedGraph_IndexBased, IGraph
	{
		/// <summary>
		/// Creates a new node in the graph.
		/// Generates an adjacency node with the appropriate data and costs.
		/// </summary>
		/// <param name="data">The data to store in the new node</param>
		/// <param name="costs">The cost to assign to the new node</param>
		/// <returns>Index of the newly generated graph node</returns>
		int AddNode(TData data, TCosts costs);
		/// <summary>
		/// The index refers to a value returned by AddNode; the same indexes are used by AddEdge
		/// and GetSuccessors.
		/// </summary>
		TData GetData(int index);
		TCosts GetCosts(int index);
	}
}
