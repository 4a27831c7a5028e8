namespace EvroLia.Graph
{
	/// <summary>
	/// Representation of path information in a path.
	/// The path information will be stored inside the path nodes
	/// and updated with every new node while extending the path.
	/// They contain the heuristic "desireability" of a path (quality)
	/// </summary>
    /// <typeparam name="TNodeData">Data type of the data inside the nodes</typeparam>
    /// <typeparam name="TNodeCosts">Data type of the costs on the nodes</typeparam>
	public interface IPathInformation<TNodeData, TNodeCosts>
	{
		/// <summary>
		/// Sets the path information on the new path for the extended path
		/// </summary>
		IPathInformation<TNodeData, TNodeCosts> GetInfoOfExtensionWith(TNodeData data, TNodeCosts costs);
		/// <summary>
		/// Returns a summarized value for path information inside a single path
		/// </summary>
		int GetTotalQuality();
	}
}
