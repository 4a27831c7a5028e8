using System;
using ImageGear.Core;
namespace ImageGear.ART
{
    // =================================================================================
    /// <summary>
    /// Provides data for events about one mark (added, removed, changed, selected, z-order).
    /// </summary>
    // =================================================================================
    public class ImGearARTMarkEventArgs : EventArgs
    {
        internal ImGearARTMarkEventArgs(ImGearARTMark mark)
        {
            Mark = mark;
        }

        /// <summary>
        /// Gets the mark the event is about.
        /// </summary>
        public ImGearARTMark Mark { get; private set; }
    }

    // =================================================================================
    /// <summary>
    /// Provides data for events about one point of a mark (a point added).
    /// </summary>
    // =================================================================================
    public class ImGearARTMarkPointEventArgs : ImGearARTMarkEventArgs
    {
        internal ImGearARTMarkPointEventArgs(ImGearPoint point, ImGearARTMark mark)
            : base(mark)
        {
            Point = point;
        }

        /// <summary>
        /// Gets the point.
        /// </summary>
        public ImGearPoint Point { get; private set; }
    }

    // =================================================================================
    /// <summary>
    /// Provides data for the event of a changed point: its index, the point before and the point after.
    /// </summary>
    // =================================================================================
    public class ImGearARTPointEventArgs : ImGearARTMarkPointEventArgs
    {
        internal ImGearARTPointEventArgs(int index, ImGearPoint originalPoint, ImGearPoint point, ImGearARTMark mark)
            : base(point, mark)
        {
            Index = index;
            OriginalPoint = originalPoint;
        }

        /// <summary>
        /// Gets the index of the changed point.
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// Gets the point before the change.
        /// </summary>
        public ImGearPoint OriginalPoint { get; private set; }

        /// <summary>
        /// Gets the point after the change.
        /// </summary>
        public ImGearPoint CurrentPoint { get { return Point; } }
    }

    // =================================================================================
    /// <summary>
    /// Provides data for the event of removed points: the index of the first and the points removed.
    /// </summary>
    // =================================================================================
    public class ImGearARTPointsRemovedEventArgs : ImGearARTMarkEventArgs
    {
        internal ImGearARTPointsRemovedEventArgs(int index, ImGearPoint[] removedPoints, ImGearARTMark mark)
            : base(mark)
        {
            Index = index;
            RemovedPoints = removedPoints;
        }

        /// <summary>
        /// Gets the index of the first removed point.
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// Gets the removed points.
        /// </summary>
        public ImGearPoint[] RemovedPoints { get; private set; }
    }
}
