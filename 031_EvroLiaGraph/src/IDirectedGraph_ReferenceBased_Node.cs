using EvroLia.Messaging;
using System.Collections.Generic;

namespace EvroLia.Graph
{
	/// <summary>
	/// Representation of a general node inside any directed and reference based graph
	/// </summary>
    /// <typeparam name="TData">Data type of the data inside the node</typeparam>
    /// <typeparam name="TCosts">Data type of the costs of the node</typeparam>
	public interface IDirectedGraph_ReferenceBased_Node<TData, TCosts>
	{
		/// <summary>
		/// The data stored inside the node 
		/// </summary>
		TData Data { get; }
		/// <summary>
		/// Returns the information about how desirable it is to use this node in the context of path finding methods.
		/// </summary>
		TCosts Costs { get; set; }
		/// <summary>
		/// Returns a list containing all nodes of the graph that point to this one
		/// </summary>
		List<IDirectedGraph_ReferenceBased_Node<TData,TCosts>> Predecessors { get; }
		/// <summary>
		/// Returns a list containing all nodes of the graph this one is pointing to
		/// </summary>
		List<IDirectedGraph_ReferenceBased_Node<TData, TCosts>> Successors { get; }

        /// <summary>
        /// Determines whether this instance has the predecessor.
        /// </summary>
        /// <returns><c>true</c> if this instance has the predecessor; otherwise, <c>false</c>.</returns>
        /// <param name="other">Other.</param>
        bool HasPredecessor(IDirectedGraph_ReferenceBased_Node<TData, TCosts> other);

        /// <summary>
        /// Determines whether this instance has the successor.
        /// </summary>
        /// <returns><c>true</c> if this instance has the successor; otherwise, <c>false</c>.</returns>
        /// <param name="other">Other.</param>
        bool HasSuccessor(IDirectedGraph_ReferenceBased_Node<TData, TCosts> other);
    }
}
