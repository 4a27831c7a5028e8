/*
 * Declares six named graph styles; each base style has a StartEnd counterpart.
 */
namespace EvroLia.Serialization
{
	public enum PickledGraphStyle
	{
		EdgeIndices,
		StartEndEdgeIndices,
		Indices,
		StartEndIndices,
		References,
		StartEndReferences
	}
}
