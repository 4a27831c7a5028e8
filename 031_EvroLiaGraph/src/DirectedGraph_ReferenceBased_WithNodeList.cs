using System.Collections;
using System.Collections.Generic;

namespace EvroLia.Graph
{
	/// <summary>
	/// Reference based graph that also records every node in a flat list, so a node can be found
	/// again by index. The start node always sits at index 0 and the end node at index 1, as in the
	/// index based graphs; nodes are only appended, so indices never shift.
	/// </summary>
	/// <typeparam name="TData">Data type of the data inside the nodes</typeparam>
	/// <typeparam name="TCosts">Data type of the costs of the nodes</typeparam>
	public class DirectedGraph_ReferenceBased_WithNodeList<TData, TCosts> : DirectedGraph_ReferenceBased<TData, TCosts>
	{
		protected List<DirectedGraph_ReferenceBased_Node<TData, TCosts>> _nodes;

		public DirectedGraph_ReferenceBased_WithNodeList()
			: base(new DirectedGraph_ReferenceBased_Node<TData, TCosts>(), new DirectedGraph_ReferenceBased_Node<TData, TCosts>())
		{
			_nodes = new List<DirectedGraph_ReferenceBased_Node<TData, TCosts>>();
			_nodes.Add(Start);
			_nodes.Add(End);
		}

		/// <summary>
		/// Makes one node per data item (item i gets index i + 2) and links them by the topology,
		/// the flat adjacency list a text line segment keeps: -1 closes the successor list of the
		/// current node and moves on to the next item (the first list belongs to the start node),
		/// a value k &gt; 0 names item k - 1 as a successor, and 0 names the end node.
		/// A -1 after the last item's list is ignored.
		/// </summary>
		public DirectedGraph_ReferenceBased_WithNodeList(IEnumerable data, List<int> topology)
			: this()
		{
			foreach (object item in data)
			{
				InsertNode((TData)item);
			}
			DirectedGraph_ReferenceBased_Node<TData, TCosts> current = Start;
			int itemIndex = -1;
			foreach (int successor in topology)
			{
				if (successor == -1)
				{
					itemIndex++;
					current = (itemIndex + 2 < _nodes.Count) ? _nodes[itemIndex + 2] : null;
				}
				else if (current != null)
				{
					AddEdge(current, (successor == 0) ? End : _nodes[successor + 1]);
				}
			}
		}

		public new DirectedGraph_ReferenceBased_Node<TData, TCosts> Start
		{
			get { return (DirectedGraph_ReferenceBased_Node<TData, TCosts>)_start; }
		}

		public new DirectedGraph_ReferenceBased_Node<TData, TCosts> End
		{
			get { return (DirectedGraph_ReferenceBased_Node<TData, TCosts>)_end; }
		}

		/// <summary>
		/// Appends a node without edges; its index is GetTotalNumberOfNodes() - 1 afterwards.
		/// </summary>
		public DirectedGraph_ReferenceBased_Node<TData, TCosts> InsertNode(TData data)
		{
			DirectedGraph_ReferenceBased_Node<TData, TCosts> newNode = new DirectedGraph_ReferenceBased_Node<TData, TCosts>(data, default(TCosts));
			_nodes.Add(newNode);
			return newNode;
		}

		public DirectedGraph_ReferenceBased_Node<TData, TCosts> GetNode(int index)
		{
			return _nodes[index];
		}

		/// <summary>
		/// Counts every node in the list, start and end included, reachable or not.
		/// </summary>
		public override int GetTotalNumberOfNodes()
		{
			return _nodes.Count;
		}

		/// <summary>
		/// Also records the new node in the list.
		/// </summary>
		public override IDirectedGraph_ReferenceBased_Node<TData, TCosts> InsertNodeAfter(TData data, TCosts costs,
			IDirectedGraph_ReferenceBased_Node<TData, TCosts> predecessor)
		{
			IDirectedGraph_ReferenceBased_Node<TData, TCosts> newNode = base.InsertNodeAfter(data, costs, predecessor);
			_nodes.Add((DirectedGraph_ReferenceBased_Node<TData, TCosts>)newNode);
			return newNode;
		}
	}
}
