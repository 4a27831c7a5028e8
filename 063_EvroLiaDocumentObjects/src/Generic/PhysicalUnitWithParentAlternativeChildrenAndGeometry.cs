/*
 * Gives an alternative-children unit a stored parallelogram. Reading Geometry returns it
 * unchanged. UpdateRecursively acts only when the inherited dirty flag is set: it updates every
 * child, runs the overridable UpdateLocalProperties hook (which does nothing here), then clears
 * the flag.
 */
using EvroLia.Geometry;
using EvroLia.Serialization;

namespace EvroLia.DocumentObjects.Generic
{
  [XmlSerializable]
  public abstract class PhysicalUnitWithParentAlternativeChildrenAndGeometry<ParentT, ChildT>
    : PhysicalUnitWithParentAndAlternativeChildren<ParentT, ChildT>, IDocumentObjectWithParentAndGeometry, IDocumentObjectWithChildrenAndGeometry where ParentT : class, IDocumentObjectWithChildren
                                                                                                          where ChildT : class, IDocumentObjectWithParent, IDocumentObjectWithDataComparisonAndSource
  {
    protected IntParallelogram _geometry;
    public PhysicalUnitWithParentAlternativeChildrenAndGeometry() { }
    
    #region IDocumentObjectWithGeometry members

    [XmlAttribute]
    public virtual IntParallelogram Geometry 
    {
      get => _geometry;
      set => _geometry = value;
    }

    public void UpdateRecursively()
    {
      if (_geometryRequiresUpdate)
      {
        // Every child must implement IDocumentObjectWithChildrenAndGeometry, or the cast inside
        // this loop throws.
        foreach (IDocumentObject child in Children)
        {
          ((IDocumentObjectWithChildrenAndGeometry)child).UpdateRecursively();
        }
        UpdateLocalProperties();
        _geometryRequiresUpdate = false;
      }
    }
    
    protected virtual void UpdateLocalProperties() { }
    #endregion
  }
}
