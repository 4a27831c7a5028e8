/*
 * Base contract the other document-object interfaces extend: data cloning, total confidence and
 * final-result emptiness.
 */
namespace EvroLia.DocumentObjects
{
  public interface IDocumentObject
  {
    #region general attributes and helper functions
    IDocumentObject CloneData();

    int GetTotalConfidence();

    bool FinalResultEmpty();

    #endregion
  }
}
