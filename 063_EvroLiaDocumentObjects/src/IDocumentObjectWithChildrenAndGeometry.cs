/*
 * Internal contract for containers whose cached geometry is refreshed through UpdateRecursively.
 */
namespace EvroLia.DocumentObjects
{

  interface IDocumentObjectWithChildrenAndGeometry : IDocumentObjectWithChildren, IDocumentObjectWithGeometry
  {
    bool GeometryRequiresUpdate { get; }
    void UpdateRecursively();
  }
}
