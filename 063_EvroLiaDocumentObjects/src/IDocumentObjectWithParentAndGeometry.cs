namespace EvroLia.DocumentObjects
{
  /// <summary>
  /// A unit that has both a parent and an outline, as every child of a unit whose outline is
  /// derived from its children must.
  /// </summary>
  public interface IDocumentObjectWithParentAndGeometry : IDocumentObjectWithParent, IDocumentObjectWithGeometry
  {
  }
}
