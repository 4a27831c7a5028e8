using System.Collections.Generic;
using EvroLia.Messaging;

namespace EvroLia.Graph
{
	/// <summary>
	/// The index based counterpart of <see cref="Path_ReferenceBased{TNodeData,TNodeCosts,TPathInformation}"/>:
	/// a path is its start path plus the index of one more node of an index based graph.
	/// </summary>
	/// <typeparam name="TNodeData">What type of data objects the nodes of this path stores</typeparam>
	/// <typeparam name="TNodeCosts">What costs are being computed and assigned to the nodes of this path</typeparam>
	/// <typeparam name="TPathInformation">The path information evaluates paths for best paths</typeparam>
	public class Path_IndexBased<TNodeData, TNodeCosts, TPathInformation> : IPath<TNodeData, TNodeCosts, TPathInformation>
		where TPathInformation : IPathInformation<TNodeData, TNodeCosts>, new()
	{
		protected Path_IndexBased<TNodeData, TNodeCosts, TPathInformation> _startPath;
		protected int _extension;
		protected TPathInformation _infos;
		protected IDirectedGraph_AdjacencyList<TNodeData, TNodeCosts> _Graph;

		#region Constructors

		/// <summary>
		/// The root path ends at the start node and has no start path.
		/// </summary>
		public Path_IndexBased(IDirectedGraph_AdjacencyList<TNodeData, TNodeCosts> graph)
		{
			Initialize(null, Constants.StartNodeIndex, default(TPathInformation), graph);
		}

		public Path_IndexBased(Path_IndexBased<TNodeData, TNodeCosts, TPathInformation> start,
			int newNodeIndex, TPathInformation infos, IDirectedGraph_AdjacencyList<TNodeData, TNodeCosts> graph)
		{
			Initialize(start, newNodeIndex, infos, graph);
		}
		#endregion

		#region Getter

		public Path_IndexBased<TNodeData, TNodeCosts, TPathInformation> StartPath
		{
			get { return _startPath; }
		}

		/// <summary>
		/// Index of the last node of the path.
		/// </summary>
		public int Extension
		{
			get { return _extension; }
		}

		public TPathInformation Infos
		{
			get { return _infos; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns a new path consisting of this path (being the start) extended by the indexed node.
		/// Returning to the start node is refused.
		/// </summary>
		public Path_IndexBased<TNodeData, TNodeCosts, TPathInformation> Extend(int newNodeIndex)
		{
			if (newNodeIndex == Constants.StartNodeIndex)
			{
				throw new Hint(HintType.StartNodeNotFoundOrNotExisting);
			}
			var i = (TPathInformation)Infos.GetInfoOfExtensionWith(_Graph.GetData(newNodeIndex), _Graph.GetCosts(newNodeIndex));
			return new Path_IndexBased<TNodeData, TNodeCosts, TPathInformation>(this, newNodeIndex, i, _Graph);
		}

		/// <summary>
		/// The data of the path's nodes from the first to the last, leaving out the start and end
		/// nodes.
		/// </summary>
		public List<TNodeData> GetPathAsDataSequence()
		{
			var re = new List<TNodeData>();
			for (var c = this; c.StartPath != null; c = c.StartPath)
			{
				if (c.Extension != Constants.EndNodeIndex)
				{
					re.Insert(0, _Graph.GetData(c.Extension));
				}
			}
			return re;
		}

		#endregion

		#region Protected Methods

		protected void Initialize(Path_IndexBased<TNodeData, TNodeCosts, TPathInformation> start, int newNodeIndex,
			TPathInformation infos, IDirectedGraph_AdjacencyList<TNodeData, TNodeCosts> graph)
		{
			_startPath = start;
			_extension = newNodeIndex;
			_infos = (infos != null) ? infos : new TPathInformation();
			_Graph = graph;
		}
		#endregion
	}
}
