using EvroLia.Geometry;

namespace EvroLia.DocumentObjects
{
  /// <summary>The interface needed to implement for all PhysicalUnits which
  /// have a bounding box including.
  /// </summary>
  public interface IDocumentObjectWithGeometry : IDocumentObject
  {
    #region geometry
    /// <summary>
    /// Outline shape, which may be a tilted parallelogram rather than an axis-aligned box.
    /// </summary>
    IntParallelogram Geometry { get; }
    #endregion
  }
}
