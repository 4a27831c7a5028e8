namespace EvroLia.Graph
{
	/// <summary>
	/// Representation of a directed graph
	/// </summary>
    /// <typeparam name="TData">Data type of the data inside the nodes</typeparam>
    /// <typeparam name="TCosts">Data type of the costs of the nodes</typeparam>
	public interface IDirectedGraph_ReferenceBased<TData, TCosts> : IGraph
	{
		/// <summary>
		/// A directed graph should have 2 default nodes
		/// which are named start and end
		/// </summary>
		IDirectedGraph_ReferenceBased_Node<TData, TCosts> Start { get; }
		/// <summary>
		/// The end node ends the search. Paths that reach it are no longer extended, and the node
		/// sequence of a path leaves it out.
		/// </summary>
		IDirectedGraph_ReferenceBased_Node<TData, TCosts> End { get; }

		/// <summary>
		/// Creates two new edges (between predecessor - data - successor)
		/// Removes the edge between the successor and its predecessor (in exchange for the new edge)
		/// The edges are directed from this node to the predecessor (edge start) and then the successor (edge end)
		/// </summary>
		IDirectedGraph_ReferenceBased_Node<TData, TCosts> InsertNodeBetween(TData data, TCosts costs,
			IDirectedGraph_ReferenceBased_Node<TData, TCosts> predecessor,
			IDirectedGraph_ReferenceBased_Node<TData, TCosts> successor);
		/// <summary>
		/// InsertNodeBetween container method for creating default nodes from a given TData value
		/// </summary>
		IDirectedGraph_ReferenceBased_Node<TData, TCosts> InsertNodeBetween( TData data,
			IDirectedGraph_ReferenceBased_Node<TData, TCosts> predecessor,
			IDirectedGraph_ReferenceBased_Node<TData, TCosts> successor);

		/// <summary>
		/// Creates a new node and connects it to the predecessor node, which also still has a connection to the EndNode.
		/// </summary>
		/// <param name="data">The TData data stored inside the new node</param>
        /// <param name="costs">The TCosts costs to assign to the new node</param>
		/// <param name="predecessor">The predecessor node the new node shall be connected to</param>
		IDirectedGraph_ReferenceBased_Node<TData, TCosts> InsertNodeAfter(TData data, TCosts costs, IDirectedGraph_ReferenceBased_Node<TData, TCosts> predecessor);
		/// <summary>
		/// The same as insertNodeAfter, except this node will create default nodes with given TData and the costs of the Node class.
		/// </summary>
		/// <param name="data">The data the user wants to save in the new node</param>
		/// <param name="predecessor">The predecessor node the new node shall be connected to</param>
		IDirectedGraph_ReferenceBased_Node<TData, TCosts> InsertNodeAfter(TData data, IDirectedGraph_ReferenceBased_Node<TData, TCosts> predecessor);

		#region NodeManipulation

		/// <summary>
		/// Creates a new edge starting by the startNode node and ending at the endNode node
		/// </summary>
		/// <param name="startNode">The node the newly created edge should be starting at</param>
		/// <param name="endNode">The node the newly created edge should be ending at</param>
		void AddEdge(IDirectedGraph_ReferenceBased_Node<TData, TCosts> startNode,
			IDirectedGraph_ReferenceBased_Node<TData, TCosts> endNode);

		/// <summary>
		/// Removes the edge between the two nodes if it exists
		/// </summary>
		/// <param name="edgeStart">Edge node</param>
		/// <param name="edgeEnd">The other node</param>
		void RemoveEdge(IDirectedGraph_ReferenceBased_Node<TData, TCosts> edgeStart,
			IDirectedGraph_ReferenceBased_Node<TData, TCosts> edgeEnd);

		/// <summary>
		/// Called from a node to remove itself and its edges from this graph
		/// </summary>
		void RemoveNode(IDirectedGraph_ReferenceBased_Node<TData, TCosts> waste);
        #endregion

        /// <summary>
        /// Gets the size or amount of nodes stored inside this graph.
        /// </summary>
        /// <returns>Size of internal list containing nodes.</returns>
        int GetTotalNumberOfNodes();
    }
}
