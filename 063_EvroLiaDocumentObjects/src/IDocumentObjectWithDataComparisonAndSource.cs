/*
 * Contract for objects that record their source and compare data, as alternative child lists
 * require of their children.
 */
namespace EvroLia.DocumentObjects
{
  public interface IDocumentObjectWithDataComparisonAndSource : IDocumentObject
  {
    Source CodeSource { get;}
    void AddSource(Source newSource);
    bool HasEqualDataAs(IDocumentObjectWithDataComparisonAndSource other);
  }
}
