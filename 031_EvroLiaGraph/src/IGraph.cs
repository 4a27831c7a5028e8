using System.Collections;

namespace EvroLia.Graph
{
	/// <summary>
	/// Representation of the base idea of a graph, like it does not matter
	/// how large it is, what kind of data or costs of paths it contains, as a graph it should at
	/// least still be representable by storing and accessing the data and its structure.
	/// Any graph is extendable or iterable.
	/// </summary>
	public interface IGraph
	{
		/// <summary>
		/// Allows you to enumerate a graph using a breadth-first algorithm. Use this call after your
		/// graph has been created to iterate through all the data items.
		/// </summary>
		IEnumerable BreadthFirstDataIterator();

		/// <summary>
		/// Allows you to enumerate a graph using a depth-first algorithm. Use this call after your
		/// graph has been created to iterate through all the data items.
		/// </summary>
		IEnumerable DepthFirstDataIterator();
        
        /// <summary>
        /// Checks if the graph is empty.
        /// </summary>
        /// <returns><c>true</c>, if graph is empty, <c>false</c> otherwise.</returns>
        bool IsEmpty();
    }
}
