using System.Collections.Generic;

namespace EvroLia.Graph
{
    /// <summary>
	/// Representation of any kind of path finder
	/// </summary>
    /// <typeparam name="TNodeData">Data type of the data inside the path's nodes</typeparam>
    /// <typeparam name="TNodeCosts">Data type of the costs on the nodes on the path</typeparam>
    /// <typeparam name="TPathInformation">Data type of the path information (evaluation)</typeparam>
	internal interface IPathFinder<TNodeData, TNodeCosts, TPathInformation>
		where TPathInformation : IPathInformation<TNodeData, TNodeCosts>, new()
	{
		/// <summary>
		/// Executes your path finding algorithm, most often that has to store its resulting paths
		/// inside a List container so they can be retrieved by the getResultPath(s) methods.
		/// </summary>
		void FindPaths();
        /// <summary>
        /// Returns an enumeration of paths found in this path finder
        /// </summary>
        /// <returns>Enumeration of type <see cref="IPath{TNodeData,TNodeCosts,TPathInformation}"/></returns>
		IEnumerable<IPath<TNodeData, TNodeCosts, TPathInformation>> GetResultPaths();
		/// <summary>
		/// Returns the amount of paths that can be accessed through the GetResultPath(s) methods.
		/// </summary>
		int GetNumberOfResultPaths();
	}
}
