using System.Collections.Generic;

namespace EvroLia.Graph
{
	/// <summary>
	/// Path finder that keeps at most _MaxPathNumber paths in a list, sorted best first by the
	/// total quality of their path information.
	/// </summary>
	/// <typeparam name="TNodeData">Data type of the data inside the path's nodes</typeparam>
	/// <typeparam name="TNodeCosts">Data type of the costs on the nodes on the path</typeparam>
	/// <typeparam name="TPathInformation">Data type of the path information (evaluation)</typeparam>
	public abstract class PathFinderWithRestrictedNumberOfPaths_ReferenceBased<TNodeData, TNodeCosts, TPathInformation>
		: PathFinder_ReferenceBased<TNodeData, TNodeCosts, TPathInformation>
		where TPathInformation : IPathInformation<TNodeData, TNodeCosts>, new()
	{
		protected int _MaxPathNumber;

		/// <summary>
		/// Inserts the path behind every path of at least its quality, so on equal quality the path
		/// sorted in first stays ahead; a path that would land behind the last allowed place is not
		/// taken, and a full list loses its last path.
		/// </summary>
		protected void SortPathIntoLimitedList(Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation> newPath,
			List<Path_ReferenceBased<TNodeData, TNodeCosts, TPathInformation>> paths)
		{
			int quality = newPath.Infos.GetTotalQuality();
			int position = 0;
			while (position < paths.Count && paths[position].Infos.GetTotalQuality() >= quality)
			{
				position++;
			}
			if (position >= _MaxPathNumber)
			{
				return;
			}
			paths.Insert(position, newPath);
			if (paths.Count > _MaxPathNumber)
			{
				paths.RemoveAt(paths.Count - 1);
			}
		}
	}
}
