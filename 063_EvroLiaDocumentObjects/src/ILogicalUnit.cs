namespace EvroLia.DocumentObjects
{
  /// <summary>
  /// A unit of the logical structure of a document (article, paragraph, table, word), as opposed
  /// to the physical layout units.
  /// </summary>
  public interface ILogicalUnit : IDocumentObject
  {
  }
}
