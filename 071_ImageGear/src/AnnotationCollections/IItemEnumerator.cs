using System.Collections;

namespace AnnotationCollections
{
	/// <summary>
	/// An enumerator over the marks of a group or page collection, as IPixelSource.Items() hands it out.
	/// </summary>
	internal interface IItemEnumerator : IEnumerator
	{
	}
}
