/*
 * Adds a lazily maintained bounding parallelogram to a typed container. When the inherited
 * _geometryRequiresUpdate flag is set, reading Geometry calls UpdateRecursively. That method
 * refreshes the children first, then recomputes this unit's parallelogram as the one surrounding
 * theirs. Child width and height statistics are taken from the children's geometries.
 */
using System.Collections.Generic;
using EvroLia.Geometry;
using EvroLia.Serialization;

namespace EvroLia.DocumentObjects.Generic
{
  [XmlSerializable]
  public abstract class PhysicalUnitWithParentChildrenAndGeometry<ParentT, ChildT>
    : PhysicalUnitWithParentAndChildren<ParentT, ChildT>, IDocumentObjectWithParentAndGeometry, IDocumentObjectWithChildrenAndGeometry where ParentT : class, IDocumentObjectWithChildren
                                                                                               where ChildT : class, IDocumentObjectWithParentAndGeometry
  {
    protected IntParallelogram _geometry;
    public PhysicalUnitWithParentChildrenAndGeometry() { }
    
    #region IDocumentObjectWithGeometry members

    [XmlAttribute]
    public virtual IntParallelogram Geometry 
    {
      // The setter leaves the dirty flag alone, so a value set while the flag is raised is
      // replaced on the next read.
      get
      {
        UpdateRecursively();
        return _geometry;
      }
      set => _geometry = value;
    }

    /// <summary>
    /// Each child must implement IDocumentObjectWithChildrenAndGeometry, or the cast in the loop
    /// throws.
    /// </summary>
    public void UpdateRecursively()
    {
      if (_geometryRequiresUpdate)
      {
        foreach (IDocumentObject child in Children)
        {
          ((IDocumentObjectWithChildrenAndGeometry)child).UpdateRecursively();
        }
        UpdateLocalProperties();
        _geometryRequiresUpdate = false;
      }
    }
    
    /// <summary>
    /// Collects every child's Geometry, which may trigger that child's own lazy update, and stores
    /// the surrounding parallelogram; override this method where a different rule is needed.
    /// </summary>
    protected virtual void UpdateLocalProperties()
    {
      // remember, that we typically might not have the exact same parent as child
      // if we cheat, then simply overwrite the function 
      List<IntParallelogram> geoms = new List<IntParallelogram>();
      foreach (ChildT child in _children)
      {
        IDocumentObjectWithParentAndGeometry childGeo = (IDocumentObjectWithParentAndGeometry)child;
        geoms.Add(childGeo.Geometry);
      }
      _geometry = IntParallelogram.GetSurroundingParallelogramOfNearlyParallelRectangularInputObjects(geoms);
    }

    /// <summary>
    /// Computes the population mean and variance as E[w²] − E[w]²: widths 2 and 4 give mean 3 and
    /// variance 10 − 9 = 1. With no children, both sums are divided by zero and become NaN before
    /// conversion.
    /// </summary>
    public void GetChildWidthStatistics(out int avWidth, out int varWidth)
    {
      double avWidthDouble = 0d;
      double varWidthDouble = 0d;
      foreach (ChildT child in _children)
      {
        double width = child.Geometry.GetWidth();
        avWidthDouble += width;
        varWidthDouble += width * width;
      }
      int numChildren = _children.Count;
      avWidthDouble /= numChildren;
      varWidthDouble /= numChildren;
      varWidthDouble -= avWidthDouble * avWidthDouble;
      
      avWidth = EvroLia.Geometry.Constants.DoubleToInt(avWidthDouble);
      varWidth = EvroLia.Geometry.Constants.DoubleToInt(varWidthDouble);
    }

    /// <summary>
    /// Same computation as the width statistics, applied to heights.
    /// </summary>
    public void GetChildHeightStatistics(out int avHeight, out int varHeight)
    {
      double avHeightDouble = 0d;
      double varHeightDouble = 0d;
      foreach (ChildT child in _children)
      {
        double height = child.Geometry.GetHeight();
        avHeightDouble += height;
        varHeightDouble += height * height;
      }
      int numChildren = _children.Count;
      avHeightDouble /= numChildren;
      varHeightDouble /= numChildren;
      varHeightDouble -= avHeightDouble * avHeightDouble;
      
      avHeight = EvroLia.Geometry.Constants.DoubleToInt(avHeightDouble);
      varHeight = EvroLia.Geometry.Constants.DoubleToInt(varHeightDouble);
    }
    #endregion
  }
}
