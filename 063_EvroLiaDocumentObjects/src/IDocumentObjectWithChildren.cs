using System.Collections.Generic;

namespace EvroLia.DocumentObjects
{
  public interface IDocumentObjectWithChildren: IDocumentObject
  {
    #region children handling
    IEnumerable<IDocumentObject> Children
    {
      get;
    }

    /// <summary>
    /// Count of direct children only.
    /// </summary>
    int GetNumberOfChildren();

    /// <summary>
    /// Index is zero-based; the shown implementations throw when it is out of range.
    /// </summary>
    IDocumentObject GetChild(int i);

    /// <summary>Computes the index of the given child's instance within this
    /// object's Children. Might be inefficient for large element counts, since
    /// IEnumerators are uses to iterate.
    /// </summary>
    /// <param name="childCandidate"> The potential child to check for. </param>
    /// <returns>-1 if the given object is not a child of this object, the zero-based
    /// index of the child instance, otherwise.
    /// </returns>
    int GetChildIndex(IDocumentObject childCandidate);

    /// <summary>
    /// The shown implementations detach the child from any previous parent and throw a Hint for an
    /// unsuitable type.
    /// </summary>
    void AddChild(IDocumentObject child);

    /// <summary>Removes the given object from this object's childlist. If
    /// the object is not a child of this object, false is returned.
    /// </summary>
    /// <param name="childCandidate"> the object potentially being a child </param>
    /// <returns>true if the given object could be removed from the child list, false otherwise</returns>
    bool RemoveChild(IDocumentObject childCandidate);

    /// <summary>
    /// Clears the child's parent link before removing it.
    /// </summary>
    void RemoveChild(int i);

    /// <summary>
    /// True when this object is an ancestor of the given one.
    /// </summary>
    bool HasDescendant(IDocumentObject otherDocObj);
    #endregion
  }
}
