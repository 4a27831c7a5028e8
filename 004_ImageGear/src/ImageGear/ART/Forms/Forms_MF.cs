/*
 * Holds two helpers. LineI is a growable list of device points whose writes pass through a
 * CoordinateConverter, so stored points stay inside the allowed area. NameComparer orders
 * ImGearPoint values by X and then by Y for sorting.
 */
namespace ImageGear.ART.Forms {
    #region using
    using System.Collections;
    using System.Drawing;
    using ImageGear.Core;
    #endregion using

    internal class LineI {
        private CoordinateConverter _cc;
        private Point[] POINT;
        /// <summary>
        /// The array starts with npoints default (0,0) entries, which are not clamped until they
        /// are written through the indexer.
        /// </summary>
        internal LineI(CoordinateConverter cc, int npoints) {
            _cc = cc;
            POINT = new Point[npoints];
        }
        internal virtual int Length {
            get {
                return POINT.Length;
            }
        }
        internal int Count {
            get {
                return Length;
            }
        }
        internal virtual Point this[int index] {
            get {
                return POINT[index];
            }
            set {
                POINT[index] = _cc.ConvertCoord(value);
            }
        }
        /// <summary>
        /// Copies everything into an array one longer, so each append costs time in proportion to
        /// the count; the new point is clamped before it is stored last.
        /// </summary>
        internal virtual void AddPoint(Point pt) {
            Point[] temp = new Point[POINT.Length + 1];
            for (int i = 0; i < POINT.Length; i++) {
                temp[i] = POINT[i];
            }
            pt = _cc.ConvertCoord(pt);
            temp[POINT.Length] = pt;
            POINT = temp;
        }
        /// <summary>
        /// The only remaining point is never removed, so a one-point list stays as it is.
        /// </summary>
        internal virtual void RemoveLastPoint() {
            if (POINT.Length > 1) {
                Point[] temp = new Point[POINT.Length - 1];
                for (int i = 0; i < temp.Length; i++) {
                    temp[i] = POINT[i];
                }
                POINT = temp;
            }
        }
        /// <summary>
        /// Truncates to the first npoints + 1 points; for example, npoints 2 keeps three. A list of
        /// one point is left unchanged.
        /// </summary>
        internal virtual void ChangePoints(int npoints) {
            if (POINT.Length > 1) {
                Point[] temp = new Point[npoints + 1];
                for (int i = 0; i < temp.Length; i++) {
                    temp[i] = POINT[i];
                }
                POINT = temp;
            }
        }
        /// <summary>
        /// Returns new ImGearPoint copies, so changing the result doesn't affect the stored points.
        /// </summary>
        internal ImGearPoint[] GetPoints() {
            ImGearPoint[] res = new ImGearPoint[POINT.Length];
            int cnt = 0;
            foreach (Point p in POINT) {
                res[cnt++] = new ImGearPoint(p.X, p.Y);
            }
            return res;
        }
    }

    internal class NameComparer : IComparer {
        public NameComparer() { }
        /// <summary>
        /// Both arguments are cast to ImGearPoint. For example, (1,5) sorts before (2,0), and (2,0)
        /// sorts before (2,3).
        /// </summary>
        int IComparer.Compare(object left, object right) {
            ImGearPoint x = (ImGearPoint)left;
            ImGearPoint y = (ImGearPoint)right;
            if (x.X < y.X)
                return -1;
            if (x.X > y.X)
                return 1;
            if (x.Y < y.Y)
                return -1;
            if (x.Y > y.Y)
                return 1;
            return 0;

        }
    }
}
