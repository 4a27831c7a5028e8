/*
 * Keeps a flat list of geometries and answers window queries by testing every entry in turn, with
 * no spatial index. Each window type is turned into a DoubleParallelogram by explicit casts and
 * passed to a single overload. That overload keeps an entry only when the filled
 * PositionInformation marks each of the entry's corners as enclosed by the window or on its
 * boundary.
 */
using System.Collections.Generic;

namespace EvroLia.Geometry
{
    public class SimpleQuery<TNumberType, TPointType> : IGeometryQuery<TNumberType, TPointType>
    {
        /// <summary>
        /// Keeps insertion order and has no duplicate check, so an entry added twice is returned
        /// twice by a query.
        /// </summary>
        private List<IGeometry<TNumberType, TPointType>> _geoCollection =
            new List<IGeometry<TNumberType, TPointType>>();

        #region IGeometryQuery<TNumberType,TPointType> Members

        public void AddCollectionEntry(IGeometry<TNumberType, TPointType> newEntry)
        {
            _geoCollection.Add(newEntry);
        }


        public ICollection<IGeometry<TNumberType, TPointType>> FindAllObjectsInsideWindow(DoubleParallelogram window)
        {
            List<IGeometry<TNumberType, TPointType>> query =
                new List<IGeometry<TNumberType, TPointType>>();

            foreach (IGeometry<TNumberType, TPointType> tmpGeo in _geoCollection)
            {
                PositionInformation info;
                // The window is passed as other, so the flags describe the entry's corners against
                // the window. The returned RelativePosition is not used.
                tmpGeo.GetRelativePosition(window, out info);
                if (info.OtherEnclosesThis_Or_ThisAtBoundaryOfOther())
                {
                    query.Add(tmpGeo);
                }
            }
            // A new list on each call, empty when nothing qualifies or nothing was added.
            return query;
        }

        public ICollection<IGeometry<TNumberType, TPointType>> FindAllObjectsInsideWindow(IntParallelogram window)
        {
            DoubleParallelogram myWindow = (DoubleParallelogram)window;
            return FindAllObjectsInsideWindow(myWindow);
        }


        public ICollection<IGeometry<TNumberType, TPointType>> FindAllObjectsInsideWindow(DoubleParaxialRectangle window)
        {
            DoubleParallelogram myWindow = (DoubleParallelogram)window;
            return FindAllObjectsInsideWindow(myWindow);
        }

        public ICollection<IGeometry<TNumberType, TPointType>> FindAllObjectsInsideWindow(IntParaxialRectangle window)
        {
            // Converted to DoubleParaxialRectangle first, then cast on to DoubleParallelogram as
            // in the DoubleParaxialRectangle overload.
            DoubleParallelogram myWindow = (DoubleParallelogram)(DoubleParaxialRectangle)window;
            return FindAllObjectsInsideWindow(myWindow);
        }

        #endregion
    }
}
