using System.Collections.Generic;
using EvroLia.Messaging;

namespace EvroLia.Graph
{
	/// <summary>
	/// This <see cref="IPath{TNodeData,TNodeCosts,TPathInformation}"/> implementation  
	/// will not access a list of nodes inside a graph class, but the necessary
	/// references are contained inside the just create-able graph nodes. 
	/// </summary>
	/// <typeparam name="TNodeData">What type of data objects the nodes of this path stores</typeparam>
	/// <typeparam name="TNodeCosts">What costs are being computed and assigned to the nodes of this path</typeparam>
    /// <typeparam name="TPathInformation">The path information evaluates paths for best paths</typeparam>
	public class Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation> : IPath<TNodeData, TNodeCosts, TPathInformation>
		where TPathInformation : IPathInformation<TNodeData, TNodeCosts>, new()
	{
		protected Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation> _startPath;
		protected IDirectedGraph_ReferenceBased_Node<TNodeData, TNodeCosts> _extension; 
        protected TPathInformation _infos;
		protected IDirectedGraph_ReferenceBased<TNodeData, TNodeCosts> _Graph;

		#region Constructors

		public Path_ReferenceBased()
		{
			// With no graph, the path has no start node and no graph, so Extend on it fails when
			// it reads the graph's start node.
			Initialize(null, null, default(TPathInformation), null);
		}

		public Path_ReferenceBased(IDirectedGraph_ReferenceBased<TNodeData, TNodeCosts> graph)
		{
			// The root path ends at the graph's start node and has no start path; the sequence
			// methods stop before it, so the start node never appears in their results.
			Initialize(null, graph.Start, default(TPathInformation), graph);
		}

		/// <summary>
		/// Creates a copy of the start path and extends it with the passed node and information.
		/// </summary>
		/// <param name="start">The start path that shall be duplicated</param>
		/// <param name="newNode">The new node to add to the extended path</param>
		/// <param name="infos">The updated path information for the new extended path</param>
		public Path_ReferenceBased(Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation> start,
			IDirectedGraph_ReferenceBased_Node<TNodeData, TNodeCosts> newNode, TPathInformation infos, IDirectedGraph_ReferenceBased<TNodeData, TNodeCosts> graph)
		{
			// A new path only links to its start path and shares it; earlier paths are never
			// copied, so sibling extensions share one prefix chain.
			Initialize(start, newNode, infos, graph);
		}
		#endregion

		#region Getter

		public Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation> StartPath
		{
			get { return _startPath; }
			private set { _startPath = value; }
		}

		public IDirectedGraph_ReferenceBased_Node<TNodeData, TNodeCosts> Extension
		{
			get { return _extension; }
			private set { _extension = value; }
		}

		public TPathInformation Infos
		{
			get { return _infos; }
			private set { _infos = value; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns a new path consisting of this path (being the start) extended by the given node
		/// </summary>
		/// <param name="newNode">The node to add at the end of the extended path</param>
		/// <returns>The newly created updated path</returns>
		public Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation> Extend(
			IDirectedGraph_ReferenceBased_Node<TNodeData, TNodeCosts> newNode)
		{
			// Returning to the start node is refused, which keeps the start node as the root of
			// every path chain.
			if (newNode == _Graph.Start)
			{
				throw new Hint(HintType.StartNodeNotFoundOrNotExisting);
			}
			// The cast requires GetInfoOfExtensionWith to return an instance of TPathInformation;
			// any other implementation throws InvalidCastException here.
			var i = (TPathInformation) Infos.GetInfoOfExtensionWith(newNode.Data, newNode.Costs);
			return new Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation>(this, newNode, i, _Graph);
		}

		public List<IDirectedGraph_ReferenceBased_Node<TNodeData, TNodeCosts>> GetPathAsNodeReferenceSequence()
		{
			var l = new List<IDirectedGraph_ReferenceBased_Node<TNodeData, TNodeCosts>>();
			var c = this;
			while (true)
			{
				// The root path is recognised by its null start path, so its extension, the start
				// node, is never collected.
				if (c.StartPath == null) break;
				l.Add(c.Extension);
				c = c.StartPath;
			}

			var re = new List<IDirectedGraph_ReferenceBased_Node<TNodeData, TNodeCosts>>();

			// Nodes are gathered from the end of the path backwards, so the list is reversed here;
			// the end node is dropped and the start node is already absent.
			for (int i = l.Count - 1; i >= 0; i--)
			{
				if (l[i] != _Graph.End)
				{
					re.Add(l[i]);
				}
			}

			return re;
		}

		public List<TNodeData> GetPathAsDataSequence()
		{
			var l = new List<TNodeData>();
			var c = this;
			while (true)
			{
				if (c.StartPath == null) break;
				// Nodes whose data is null are skipped, so the data sequence can be shorter than
				// the node sequence. Unlike the node sequence, the end node's data is kept when it
				// is not null.
				if (c.Extension.Data != null)
				{
					l.Add(c.Extension.Data);
				}
				c = c.StartPath;
			}

			List<TNodeData> re = new List<TNodeData>();

			for (int i = l.Count - 1; i >= 0; i--)
			{
				re.Add(l[i]);
			}

			return re;
		}

		#endregion

		#region Protected Methods

		protected void Initialize(Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation> start,
									IDirectedGraph_ReferenceBased_Node<TNodeData, TNodeCosts> newNode,
										TPathInformation infos,
										IDirectedGraph_ReferenceBased<TNodeData, TNodeCosts> graph)
		{
			StartPath = start;
			Extension = newNode;
			// Infos is unset on a new instance, so a fresh TPathInformation is created first; a
			// non-null infos argument then replaces it. The default constructors therefore begin
			// with the empty information from new().
			if (Infos == null)
			{
				Infos = new TPathInformation();
			}
			if (infos != null)
			{
				Infos = infos;
			}
			_Graph = graph;
		}
		#endregion
	}
}
