/*
 * Parent-side contract: a settable Parent link, which the container classes set on add and clear
 * on removal, plus ancestry and sibling queries.
 */
namespace EvroLia.DocumentObjects
{

  public interface IDocumentObjectWithParent: IDocumentObject
  {
    #region parent handling attributes and helper functions
    IDocumentObjectWithChildren Parent { get; set; }
    bool IsChildOf(IDocumentObjectWithChildren other);
    bool IsSiblingOf(IDocumentObject other);
    IDocumentObjectWithChildren GetAncestorOfType(System.Type type);
    bool HasAncestor(IDocumentObjectWithChildren otherDocObj);
    #endregion
  }
}
