namespace EvroLia.Graph
{
	/// <summary>
	/// Fixed indexes and limits used by the index based graphs
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// Index based graphs reserve index 0 for the start node and index 1 for the end node.
		/// </summary>
		public const int StartNodeIndex = 0;
		public const int EndNodeIndex = 1;
		public const int MaxNodesCount = 100;
	}
}
