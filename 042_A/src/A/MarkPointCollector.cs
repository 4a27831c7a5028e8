using System;
using System.Linq;
using ImageGear.ART;
using ImageGear.Windows.Controls;
using ImageGear.Display;
using ImageGear.Core;

namespace A {
    /// <summary>
    /// This helper class keeps the points of a mark while it is being drawn.
    /// </summary>
    /// <remarks> 
    /// It can remove small loops from the point list, using the area and perimeter of the loop.
    /// </remarks>
    internal class MarkPointCollector {
        // Contains marker points.
        ImGearPoint[] m_aPoints;

        // Used to check for the same pen points.
        bool m_bSamePointDown;

        // Used to keep track of last point insertion time.
        long m_lLastPointInsertionTime;

        // Default point insertion time interval.
        long m_lPointInsertionTime = 250;

        /// <summary>
        /// The array always holds at least one point. Reset leaves a single default point at index
        /// 0.
        /// </summary>
        public MarkPointCollector() {
            I();
        }

        public long PointInsertionTime {
            get { return m_lPointInsertionTime; }
            set { m_lPointInsertionTime = value; }
        }

        public ImGearPoint[] G {
            get { return m_aPoints; }
        }

        public bool H {
            get { return m_bSamePointDown; }
        }

        /// <summary>
        /// This method resets the point array.
        /// </summary>
        public void I() {
            m_aPoints = new ImGearPoint[1];
        }

        /// <summary>
        /// This method moves first point to the new location.
        /// </summary>
        public void J(double x, double y) {
            // Coordinates are truncated to int, so 3.9 becomes 3.
            m_aPoints[0].X = (int)x;
            m_aPoints[0].Y = (int)y;
        }

        /// <summary>
        /// This method moves last point to the new location.
        /// </summary>
        public void K(double x, double y) {
            m_aPoints[m_aPoints.Length - 1].X = (int)x;
            m_aPoints[m_aPoints.Length - 1].Y = (int)y;
        }

        /// <summary>
        /// This method checks the distance between a provided point and the stored points. If it's within the threshold
        /// and the enclosed loop is large enough, it removes points starting from that point and ending with the last point.
        /// </summary>
        public bool L(
            double x, double y, double dMaxVertexDistance, double dMaxSegmentPercent, ref ImGearARTMark oMark,
            ImGearARTMarkType objMarkType) {
            // The scan runs from the last point down to index 1, so point 0 is never a loop start.
            // The nearest-to-end match that passes the shape test wins.
            bool bRemoved = false;
            for (int i = m_aPoints.Length - 1; i > 0; i--) {
                // Closeness is the Manhattan distance |dx|+|dy|, not the straight-line distance.
                if (Math.Abs(x - m_aPoints[i].X) + Math.Abs(y - m_aPoints[i].Y) <= dMaxVertexDistance) {
                    double dArea = CalculateArea(i);
                    double dPerimeter = CalculatePerimeter(i);
                    // Perimeter squared over area is about 12.6 for a circle and 16 for a square,
                    // and grows as the loop gets thinner. A zero area with a nonzero perimeter
                    // gives infinity, which always passes. Zero for both gives NaN, which never
                    // passes.
                    if (dPerimeter * dPerimeter / dArea > dMaxSegmentPercent) {
                        bRemoved = true;
                        M(i, ref oMark, objMarkType);
                        break;
                    }
                }
            }
            return bRemoved;
        }

        /// <summary>
        /// This is the shoelace sum over points nStart to last, fanned from point nStart. It gives
        /// the area of the polygon nStart, ..., last.
        /// </summary>
        double CalculateArea(int nStart) {
            double dSum = 0d;
            for (int i = nStart; i + 1 < m_aPoints.Length; i++) {
                double dX1 = m_aPoints[i].X - m_aPoints[nStart].X;
                double dY1 = m_aPoints[i].Y - m_aPoints[nStart].Y;
                double dX2 = m_aPoints[i + 1].X - m_aPoints[nStart].X;
                double dY2 = m_aPoints[i + 1].Y - m_aPoints[nStart].Y;
                dSum += dX1 * dY2 - dX2 * dY1;
            }
            return Math.Abs(dSum / 2d);
        }

        /// <summary>
        /// The perimeter is the sum of segment lengths from nStart to the last point, without a
        /// closing segment.
        /// </summary>
        double CalculatePerimeter(int nStart) {
            double dSum = 0d;
            for (int i = nStart; i + 1 < m_aPoints.Length; i++) {
                dSum += SegmentLength(i);
            }
            return dSum;
        }

        double SegmentLength(int nStart) {
            double dX = m_aPoints[nStart].X - m_aPoints[nStart + 1].X;
            double dY = m_aPoints[nStart].Y - m_aPoints[nStart + 1].Y;
            return Math.Sqrt(dX * dX + dY * dY);
        }

        /// <summary>
        /// Removes points starting from nStart till the last point stored in an array.
        /// </summary>
        public virtual void M(int nStart, ref ImGearARTMark oMark, ImGearARTMarkType objMarkType) {
            // With only one point stored, nothing is removed, neither from the array nor from the
            // mark.
            if (m_aPoints.Length > 1) {
                if (oMark != null) {
                    // The mark keeps its first nStart points. Mark types not listed here are left
                    // untouched.
                    if ((objMarkType == ImGearARTMarkType.Polyline) || (objMarkType == ImGearARTMarkType.CURVE)) {
                        int numberOfPoints = (oMark as ImGearARTPolyline).SelectionPoints.Count;
                        (oMark as ImGearARTPolyline).RemovePoints(nStart, numberOfPoints - nStart);
                    } else if (objMarkType == ImGearARTMarkType.Polygon) {
                        int numberOfPoints = (oMark as ImGearARTPolygon).SelectionPoints.Count;
                        (oMark as ImGearARTPolygon).RemovePoints(nStart, numberOfPoints - nStart);
                    } else if (objMarkType == ImGearARTMarkType.Curve) {
                        int numberOfPoints = (oMark as ImGearARTCurve).SelectionPoints.Count;
                        (oMark as ImGearARTCurve).RemovePoints(nStart, numberOfPoints - nStart);
                    } else if (objMarkType == ImGearARTMarkType.PolyRuler) {
                        int numberOfPoints = (oMark as ImGearARTPolyRuler).SelectionPoints.Count;
                        (oMark as ImGearARTPolyRuler).RemovePoints(nStart, numberOfPoints - nStart);
                    }
                }

                // Keep points up to and including the specified point
                ImGearPoint[] oNewPoints = new ImGearPoint[nStart + 1];

                // Copy old points into new point array
                for (int i = 0; i < oNewPoints.Length; i++) {
                    oNewPoints[i] = m_aPoints[i];
                }

                // Move array.
                m_aPoints = oNewPoints;
            }
        }

        /// <summary>
        /// This method appends a point to the array.
        /// </summary>
        /// <remarks> 
        /// When bCheckEvent is set, new points appear only when enough time has elapsed since previous point insertion.
        /// </remarks>
        public void P(double x, double y, bool bCheckEvent) {
            if (bCheckEvent) {
                // A tick is 100 ns, so 10000 ticks make one millisecond and PointInsertionTime is
                // in milliseconds, 250 by default.
                long lTime = 10000 * PointInsertionTime;
                m_bSamePointDown = System.DateTime.UtcNow.Ticks - this.m_lLastPointInsertionTime < lTime;
                // The time is stored even when the point is rejected, so a steady stream of events
                // closer than the interval keeps being rejected.
                m_lLastPointInsertionTime = System.DateTime.UtcNow.Ticks;

                if (m_bSamePointDown) {
                    return; // Too soon for another point
                }
            }
            
            ImGearPoint[] oNewPoints = new ImGearPoint[m_aPoints.Length + 1];
            
            for (int i = 0; i < m_aPoints.Length; i++) {
                oNewPoints[i] = m_aPoints[i];
            }
            
            oNewPoints[m_aPoints.Length].X = (int)x;
            oNewPoints[m_aPoints.Length].Y = (int)y;
            
            m_aPoints = oNewPoints;
        }

        /// <summary>
        /// This method removes the last point.
        /// </summary>
        public void Q() {
            // The first point is never removed, so the array keeps at least one point.
            if (m_aPoints.Length > 1) {
                // Keep all points except the last one
                ImGearPoint[] oNewPoints = new ImGearPoint[m_aPoints.Length - 1];

                for (int i = 0; i < oNewPoints.Length; i++) {
                    oNewPoints[i] = m_aPoints[i];
                }

                m_aPoints = oNewPoints;
            }
        }
    }
}
