namespace EvroLia.Graph
{
    /// <summary>
	/// Representation of a path <see cref="IDirectedGraph_ReferenceBased_Node{TData,TCosts}"/>
	/// </summary>
    /// <typeparam name="TNodeData">Data type of the data inside the nodes of the path</typeparam>
    /// <typeparam name="TNodeCosts">Data type of the costs on the nodes</typeparam>
    /// <typeparam name="TPathInformation">Data type of the path's evaluation</typeparam>
	public interface IPath<TNodeData, TNodeCosts, TPathInformation>
		where TPathInformation : IPathInformation<TNodeData, TNodeCosts>, new()
	{
		/// <summary>
		/// Returns the collected data about path quality, cost, spatial information, ... for comparison.
		/// </summary>
		TPathInformation Infos { get; }

	}
}
