/*
 * Records a mouse trail as an array of integer points for the annotation processors. Point 0 is a
 * start point set by SetStart, and the last point follows the cursor through Track. Append,
 * RemoveLast and Truncate grow or shrink the array by copying it. Append also detects double
 * clicks from the time between calls, and CheckLoop lets a caller roll the trail back when its
 * newest stretch closes into a loop. Settings must be assigned before Append is called with
 * double-click checking on.
 */
using System;
using ARTW = ImageGear.ART.Windows;
using System.Windows;
using IG = ImageGear.Core;
using ImageGear.Core;


namespace ImageGear.ART.Windows.Controls
{
    // =========================================================
    // mouse tracker
    // =========================================================
    internal class MouseTracker
    {
        // ==========================
        // data
        // ==========================
        private AnnotatorSettings _settings;
        private IG.ImGearPoint[] _points;
        private bool _doubleClick;
        /// <summary>
        /// Tick count of the previous checked click; it starts at 0, so the first checked click is
        /// never taken as a double click.
        /// </summary>
        private long _lastClickTicks;
        public AnnotatorSettings Settings { set { _settings = value; } }
        public ImGearPoint[] Points { get { return _points; } }
        public bool IsDoubleClick { get { return _doubleClick; } }

        // ==========================
        // functionality
        // ==========================
        public MouseTracker()
        {
            Reset();
        }

        // ............................................
        public void Reset()                             // reset
        {
            // Leaves one default-valued point, so SetStart and Track have an element to write;
            // coordinates are truncated to int when stored.
            _points = new IG.ImGearPoint[1];
        }

        // ............................................
        public void SetStart(double x, double y)        // set start point
        {
            _points[0].X = (int)x;
            _points[0].Y = (int)y;
        }

        // ............................................
        public void Track(double x, double y)           // track point
        {
            // Overwrites the last point rather than adding one; right after Reset, that point is
            // also point 0.
            _points[_points.Length - 1].X = (int)x;
            _points[_points.Length - 1].Y = (int)y;
        }

        // ............................................
        public bool CheckLoop(
            double X, double Y,
            double radiusThreshold,
            double rollbackThreshold
        )
        {
            bool Result = false;
            // Walks back from the newest point to index 1 and stops at the first point within
            // radiusThreshold of (X, Y) by Manhattan distance; e.g. with radius 5, (12,13) against
            // (10,10) gives 2 + 3 = 5 and counts.
            for (int i = _points.Length - 1; i > 0; i--)
            {
                if (Math.Abs(X - _points[i].X) + Math.Abs(Y - _points[i].Y) <= radiusThreshold)
                {
                    double aArea = GetArea(i);
                    double aLen = GetLength(i);
                    // Squared length over area grows as the enclosed shape gets thinner; e.g.
                    // length 40 and area 100 give 16, which passes a threshold of 10 and cuts the
                    // trail back to point i. Zero area with a nonzero length gives infinity and
                    // passes, while zero length and zero area give NaN and fail.
                    if ((aLen * aLen / aArea) > rollbackThreshold)
                    {
                        Result = true;
                        Truncate(i);
                        break;
                    }
                }
            }
            return Result;
        }

        // ............................................
        private double GetArea(int loopStart)           // get area of a trianle's fan
        {
            double result = 0.0;
            // Sums cross products of consecutive points taken relative to point 0, a triangle fan
            // whose half absolute sum is the area of the polygon made of point 0 and points
            // loopStart through the last, whatever its winding.
            for (int i = loopStart; i + 1 < _points.Length; i++)
            {
                double x = _points[i].X - _points[0].X;
                double y = _points[i].Y - _points[0].Y;
                double a = _points[i + 1].X - _points[0].X;
                double b = _points[i + 1].Y - _points[0].Y;
                double m = x * b - a * y;
                result += m;
            }
            return Math.Abs(result / 2.0);
        }

        // ............................................
        private double GetLength(int loopStart)         // get length of a sequence of line segments
        {
            double result = 0.0;
            // Adds up the open path from point loopStart to the last point; no closing segment
            // back is counted.
            for (int i = loopStart; i + 1 < _points.Length; i++)
            {
                result += GetSegmentLength(i);
            }
            return result;
        }

        // ............................................
        private double GetSegmentLength(int segmentIndex) // length of a segment from the _points array with given index
        {
            double deltaX;
            double deltaSquareX;
            double deltaY;
            double deltaSquareY;
            double deltaSum;
            deltaX = _points[segmentIndex].X - _points[segmentIndex + 1].X;
            deltaSquareX = deltaX * deltaX;
            deltaY = _points[segmentIndex].Y - _points[segmentIndex + 1].Y;
            deltaSquareY = deltaY * deltaY;

            deltaSum = deltaSquareX + deltaSquareY;
            return Math.Sqrt(deltaSum);
        }

        // ............................................
        public virtual void Truncate(int lastPoint)     // truncate resulting track at a given point
        {
            // Keeps points 0 through lastPoint, so lastPoint must be below Points.Length; a
            // one-point trail is left as it is.
            if (_points.Length > 1)
            {
                IG.ImGearPoint[] trunkPoints = new IG.ImGearPoint[lastPoint + 1];
                for (int i = 0; i < trunkPoints.Length; i++)
                {
                    trunkPoints[i] = _points[i];
                }
                _points = trunkPoints;
            }
        }

        // ............................................
        public void Append(double x, double y, bool checkDoubleClick)          // append point
        {
            if (checkDoubleClick)
            {
                // DoubleClickThreshold is scaled by 10000 ticks per millisecond, so a setting of
                // 500 means 5,000,000 ticks of 100 ns.
                long threshold = 10000L * _settings.DoubleClickThreshold; // to ticks
                _doubleClick = (DateTime.UtcNow.Ticks - _lastClickTicks < threshold);
                _lastClickTicks = DateTime.UtcNow.Ticks;

                // A double click sets IsDoubleClick but adds no point.
                if (_doubleClick)
                {
                    return;
                }
            }

            // Each append copies the whole array into one that is one point longer.
            IG.ImGearPoint[] newPoints = new IG.ImGearPoint[_points.Length + 1];
            for (int i = 0; i < _points.Length; i++)
            {
                newPoints[i] = _points[i];
            }
            newPoints[_points.Length].X = (int)x;
            newPoints[_points.Length].Y = (int)y;
            _points = newPoints;
        }

        // ............................................
        public void RemoveLast()                        // remove last point
        {
            // The first point is never removed this way, so the trail keeps at least one element.
            if (_points.Length > 1)
            {
                IG.ImGearPoint[] newPoints = new IG.ImGearPoint[_points.Length - 1];
                for (int i = 0; i < newPoints.Length; i++)
                {
                    newPoints[i] = _points[i];
                }
                _points = newPoints;
            }
        }

    } // MouseTracker

}
