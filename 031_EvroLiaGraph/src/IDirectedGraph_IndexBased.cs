using System.Collections;
using System.Collections.Generic;

namespace EvroLia.Graph
{
	/// <summary>
	/// Represents a directed graph with connectivity structured by index (e.g. adjacency list or adjacency matrix)
	/// </summary>
	public interface IDirectedGraph_IndexBased : IGraph
	{
		#region NodeManipulation
		/// <summary>
		/// "Connects" two nodes in this graph.
		/// As there is no way to go back, manipulations to the result of a GetSuccessor call or to a node's
		/// neighbours will not influence this method (prevent this by working with value copies....).
		/// Both passed index values have to be smaller than the internal amount of nodes!
		/// </summary>
		/// <param name="index1">Index of the pre node</param>
		/// <param name="index2">Index of the post node</param>
		void AddEdge(int index1, int index2);

		/// <summary>
		/// Removes the connection between the two indexed nodes if reachable
		/// </summary>
		/// <param name="index1">Index of the pre node</param>
		/// <param name="index2">Index of the post node</param>
		void RemoveEdge(int index1, int index2);

		/// <summary>
		/// Being called from a node to delete it and its connections in this graph.
		/// </summary>
		void RemoveNode(int wasteIndex);
		#endregion

		#region Getter
        /// <summary>
        /// Gets the total number of nodes.
        /// </summary>
        /// <returns>The total number of nodes.</returns>
        int GetTotalNumberOfNodes();

		/// <summary>
		/// Gets the number of active nodes.
		/// </summary>
		/// <returns>The number of active nodes.</returns>
		int GetNumberOfActiveNodes();

		/// <summary>
		/// Gets the number of removed nodes.
		/// </summary>
		/// <returns>The number of removed nodes.</returns>
		int GetNumberOfRemovedNodes();

		/// <summary>
		/// Gets the number of predeccessors.
		/// </summary>
		/// <returns>The number of predeccessors.</returns>
		/// <param name="index">Index.</param>
		int GetNumberOfPredecessors(int index);

		/// <summary>
		/// Gets the number of successors.
		/// </summary>
		/// <returns>The number of successors.</returns>
		/// <param name="index">Index.</param>
		int GetNumberOfSuccessors(int index);

		/// <summary>
		/// Gets a collection of node indexes pointing to predecessors (users) of this node (index param).
		/// (Contains duplicates if there are multiple edges starting from two or more nodes into this one!)
		/// </summary>
		/// <param name="index">Index of the node the predecessors of we want to know.</param>
		/// <returns>A list containing the indexes of the predecessors of the index-parameter node.</returns>
		ICollection<int> GetPredecessors(int index);

		/// <summary>
		/// Gets the successors of this node.
		/// (contains duplicates if there are multiple edges from this one node into one other possibly twice or more)
		/// </summary>
		/// <param name="index">Index of the node from which to get the indexes of its successor nodes.</param>
		/// <returns>Collection containing node indexes of the successors of the index node.</returns>
		ICollection<int> GetSuccessors(int index);

		/// <summary>
		/// Checks if there is a connection between the given nodes, pointing from node 2 to node 1.
		/// </summary>
		/// <param name="index1">Index of the node we ask if it is preceding node2</param>
		/// <param name="index2">Index of the node we ask if node1 is preceding it</param>
		bool HasPredecessor(int index1, int index2);

		/// <summary>
		/// Checks if there is a connection between the given nodes, pointing from node 1 to node 2 in regards of
		/// the indexes of the nodes.
		/// </summary>
		/// <param name="index1">Index of the node we ask node2 if it is following it</param>
		/// <param name="index2">Index of the node we ask if it is following node1</param>
		bool HasSuccessor(int index1, int index2);

		/// <summary>
		/// Used specially in combination with input graphs to look for "top" nodes (root of the graph).
		/// But can provide equal information in fully defined graphs as they appear in skeleton graphs,
		/// hence, only nodes without predecessor or only nodes without successor can be "top" nodes.
		/// </summary>
		/// <returns>A list of nodes that are connected by following backwards.</returns>
		List<int> GetUnconnectedNodes();
		#endregion

		#region GeneralResultMethods
		/// <summary>
		/// Checks if the graph has a cycle
		/// </summary>
		bool IsCycleFree();
		/// <summary>
		/// Fills the passed list with nodes in topological order (to the right).
		/// </summary>
		/// <param name="sortedList">Reference to the list that is supposed to be filled</param>
		/// <returns>True if the list has been sorted. False if there is no sorting due to a cycle in the graph</returns>
		bool TopSort(List<int> sortedList);

		/// <summary>
		/// Returns an enumeration of all active nodes and their data.
		/// Node indexes have been ignored.
		/// </summary>
		/// <returns>Enumerator containing tuples of indexed data and the data itself.</returns>
		IEnumerable LinearActiveNodeIterator();

		/// <summary>
		/// Prints the contents of all active and defined nodes to the Unity-DebugLog and hence to the 
		/// Unity-DebugConsole. Implemented mainly for simple visual verification of well behaving methods and
		/// programs in cases of complex structure and small test and debug data sizes.
		/// Runs on one frame only, but be aware of printing huge amounts of data - the Console may not be
		/// able to handle and/or in the editor as well you are limited due to it's possible freezing.
		/// </summary>
		void QuickPrint();
		#endregion
	}
}
