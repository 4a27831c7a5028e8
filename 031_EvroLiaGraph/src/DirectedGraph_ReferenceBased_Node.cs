using System.Collections.Generic;

namespace EvroLia.Graph
{
	/// <summary>
	/// Node of a reference based directed graph. Both edge lists exist from the start, so the graph
	/// can add to them without checking for null.
	/// </summary>
	/// <typeparam name="TData">Data type of the data inside the node</typeparam>
	/// <typeparam name="TCosts">Data type of the costs of the node</typeparam>
	public class DirectedGraph_ReferenceBased_Node<TData, TCosts> : IDirectedGraph_ReferenceBased_Node<TData, TCosts>
	{
		protected TData _data;
		protected TCosts _costs;
		protected List<IDirectedGraph_ReferenceBased_Node<TData, TCosts>> _predecessors;
		protected List<IDirectedGraph_ReferenceBased_Node<TData, TCosts>> _successors;

		public DirectedGraph_ReferenceBased_Node()
		{
			Initialize(default(TData), default(TCosts));
		}

		public DirectedGraph_ReferenceBased_Node(TData data, TCosts costs)
		{
			Initialize(data, costs);
		}

		public TData Data
		{
			get { return _data; }
		}

		public TCosts Costs
		{
			get { return _costs; }
			set { _costs = value; }
		}

		public List<IDirectedGraph_ReferenceBased_Node<TData, TCosts>> Predecessors
		{
			get { return _predecessors; }
		}

		public List<IDirectedGraph_ReferenceBased_Node<TData, TCosts>> Successors
		{
			get { return _successors; }
		}

		/// <summary>
		/// Nodes are compared by reference.
		/// </summary>
		public bool HasPredecessor(IDirectedGraph_ReferenceBased_Node<TData, TCosts> other)
		{
			return _predecessors.Contains(other);
		}

		public bool HasSuccessor(IDirectedGraph_ReferenceBased_Node<TData, TCosts> other)
		{
			return _successors.Contains(other);
		}

		protected void Initialize(TData data, TCosts costs)
		{
			_data = data;
			_costs = costs;
			_predecessors = new List<IDirectedGraph_ReferenceBased_Node<TData, TCosts>>();
			_successors = new List<IDirectedGraph_ReferenceBased_Node<TData, TCosts>>();
		}
	}
}
