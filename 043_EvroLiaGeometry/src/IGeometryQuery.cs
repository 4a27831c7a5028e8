using System.Collections.Generic;

namespace EvroLia.Geometry
{
    /// <summary>
    /// Each class implementing this interface provides a container to call geometry
    /// related methods like finding all object's in a certain window.
    /// </summary>
    public interface IGeometryQuery<TNumberType, TPointType>
    {
        /// <summary>
        /// Implementations decide what a window query returns; SimpleQuery returns shapes that lie
        /// inside the window or on its boundary.
        /// </summary>
        void AddCollectionEntry(IGeometry<TNumberType, TPointType> newEntry);

        ICollection<IGeometry<TNumberType, TPointType>> FindAllObjectsInsideWindow(IntParallelogram window);

        ICollection<IGeometry<TNumberType, TPointType>> FindAllObjectsInsideWindow(DoubleParallelogram window);

        ICollection<IGeometry<TNumberType, TPointType>> FindAllObjectsInsideWindow(IntParaxialRectangle window);

        ICollection<IGeometry<TNumberType, TPointType>> FindAllObjectsInsideWindow(DoubleParaxialRectangle window);
    }
}
