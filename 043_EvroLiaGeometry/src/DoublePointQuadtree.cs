/*
 * Stores 2D points in a region quadtree so that a rectangular window query can skip whole
 * quadrants. Initialize keeps the given point list. If the list holds more points than the shared
 * capacity, and they are not all at one position, Subdivide splits the node into four children
 * built the same way, recursively, so that in the end only leaves hold points.
 * FindAllPointsInsideWindow walks down from the root. It prunes each node whose domain the window
 * does not intersect, tests points one by one at the leaves, and appends matches to a list the
 * caller supplies.
 */
using System.Collections.Generic;

namespace EvroLia.Geometry
{
    #region Classes DoublePointQuadtree

    public class DoublePointQuadtree
    {
        protected DoubleVector2D _center = new DoubleVector2D(0.0, 0.0);
        protected double _halfWidth;
        protected double _halfHeight;
        private List<DoubleVector2D> _points;
        /// <summary>
        /// Static, so it is shared by every node. The capacity constructor overwrites it for all
        /// trees, and child nodes, which are built without a capacity, split by this same limit.
        /// </summary>
        protected static int _capacity = 5;
        /// <summary>
        /// Filled all at once by Subdivide. Index 0 is the quadrant with lower x and lower y than
        /// the center, 1 higher x and lower y, 2 lower x and higher y, and 3 higher x and higher y.
        /// </summary>
        protected DoublePointQuadtree[] _children = new DoublePointQuadtree[4];

        public DoublePointQuadtree()
        {
        }

        public DoublePointQuadtree(int capacity, DoubleVector2D center, double halfWidth, double halfHeight,
                                   List<DoubleVector2D> points)
        {
            _capacity = capacity;
            Initialize(center, halfWidth, halfHeight, points);
        }

        public DoublePointQuadtree(DoubleVector2D center, double halfWidth, double halfHeight, List<DoubleVector2D> points)
        {
            Initialize(center, halfWidth, halfHeight, points);
        }

        #region Public methods

        /// <summary>
        /// Appends to pointsFound rather than replacing it, so the caller must pass a non-null list
        /// and can gather results from several queries into one.
        /// </summary>
        public void FindAllPointsInsideWindow(DoubleParaxialRectangle window, bool includingBoundary,
                                              ref List<DoubleVector2D> pointsFound)
        {
            //find all points of stored points that are in the window

            //first, quickly check if the window intersects, boundary does not count
            DoubleParaxialRectangle myDomain = new DoubleParaxialRectangle(_center.X - _halfWidth, _center.X + _halfWidth,
                                                                           _center.Y - _halfHeight, _center.Y + _halfHeight);
            short rel_Pos = -1;

            if (window.Intersects(myDomain, out rel_Pos))
            {
                //proceed
                if (IsLeaf())
                {
                    bool isEnclosed;

                    //this is a leaf, test all points individually
                    foreach (DoubleVector2D tmpP in _points)
                    {
                        //check if point is in window
                        isEnclosed = false;

                        // A point is taken when Encloses returns true. When Encloses returns
                        // false, the point is still taken if includingBoundary is set and Encloses
                        // set its out flag.
                        if (window.Encloses(tmpP, out isEnclosed))
                        {
                            pointsFound.Add(tmpP);
                        }
                        else if (includingBoundary)
                        {
                            if (isEnclosed) pointsFound.Add(tmpP);
                        }
                    }
                }
                else
                {
                    //this is not a leaf, go to each child and find all points there
                    _children[0].FindAllPointsInsideWindow(window, includingBoundary, ref pointsFound);
                    _children[1].FindAllPointsInsideWindow(window, includingBoundary, ref pointsFound);
                    _children[2].FindAllPointsInsideWindow(window, includingBoundary, ref pointsFound);
                    _children[3].FindAllPointsInsideWindow(window, includingBoundary, ref pointsFound);
                }
            }
        }

        #endregion

        #region Private members

        private void Initialize(DoubleVector2D center, double halfWidth, double halfHeight, List<DoubleVector2D> points)
        {
            //setup this quadtree
            _center = center;
            _halfWidth = halfWidth;
            _halfHeight = halfHeight;
            // The node keeps the caller's list object itself, not a copy, so Subdivide later
            // empties that same list.
            _points = points;

            //check if subdivision is needed
            if (_points.Count > _capacity && HasDistinctPoints())
            {
                // The distinct-points check keeps nodes from splitting forever. With capacity 5,
                // six identical points stay in one leaf, because every split would put them all in
                // the same quadrant again. An empty or small list also stays a leaf, while a null
                // list throws on Count.
                Subdivide();
            }
        }

        private bool HasDistinctPoints()
        {
            //returns true if at least two stored points differ in position
            for (int i = 1; i < _points.Count; i++)
            {
                // Compares each point only with the first one and returns at the first difference.
                if (_points[i].X != _points[0].X || _points[i].Y != _points[0].Y) return true;
            }

            return false;
        }

        private bool IsLeaf()
        {
            //returns true if this quadtree is a leaf (has no children), as opposed to false
            //checking the first child suffices, since quadtrees are always
            //allocated with precisely four children

            bool isLeaf = false;

            if (_children[0] == null)
            {
                isLeaf = true;
            }

            return isLeaf;
        }

        private void Subdivide()
        {
            //setup sub-trees

            //sort points into bins
            List<DoubleVector2D> p1 = new List<DoubleVector2D>();
            List<DoubleVector2D> p2 = new List<DoubleVector2D>();
            List<DoubleVector2D> p3 = new List<DoubleVector2D>();
            List<DoubleVector2D> p4 = new List<DoubleVector2D>();

            foreach (DoubleVector2D tmpPoint in _points)
            {
                // Points with X below the center go to the lower-x bins and all others go to the
                // higher-x bins, and likewise for Y. A point lying on a center line therefore goes
                // to the higher side.
                if (tmpPoint.X < _center.X)
                {
                    if (tmpPoint.Y < _center.Y)
                    {
                        p1.Add(tmpPoint);
                    }
                    else
                    {
                        p3.Add(tmpPoint);
                    }
                }
                else
                {
                    if (tmpPoint.Y < _center.Y)
                    {
                        p2.Add(tmpPoint);
                    }
                    else
                    {
                        p4.Add(tmpPoint);
                    }
                }
            }

            //create new quadtrees
            double newWidth = _halfWidth / 2.0;
            double newHeight = _halfHeight / 2.0;

            // Example: center (0, 0) with half-extents 4 by 2 gives children with half-extents 2
            // by 1, centered at (-2, -1), (2, -1), (-2, 1) and (2, 1). The point (0, -1) has X not
            // below 0 and Y below 0, so it lands in p2 and child 1.
            DoubleVector2D tmpCenter = new DoubleVector2D(_center.X - newWidth, _center.Y - newHeight);
            // Each child constructor runs Initialize, so a bin that is still too full subdivides
            // further before this method returns.
            _children[0] = new DoublePointQuadtree(tmpCenter, newWidth, newHeight, p1);

            tmpCenter = new DoubleVector2D(_center.X + newWidth, _center.Y - newHeight);
            _children[1] = new DoublePointQuadtree(tmpCenter, newWidth, newHeight, p2);

            tmpCenter = new DoubleVector2D(_center.X - newWidth, _center.Y + newHeight);
            _children[2] = new DoublePointQuadtree(tmpCenter, newWidth, newHeight, p3);

            tmpCenter = new DoubleVector2D(_center.X + newWidth, _center.Y + newHeight);
            // After the children exist, the points list is cleared. Since it is the list handed to
            // Initialize, the caller's list or the parent's bin is emptied, and the points then
            // live only in the children.
            _children[3] = new DoublePointQuadtree(tmpCenter, newWidth, newHeight, p4);

            //clean up old points list
            _points.Clear();
        }

        #endregion
    }

    #endregion
}
