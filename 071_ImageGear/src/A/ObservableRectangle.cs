/*
 * Mutable rectangle with inclusive edges, where Width is Right - Left + 1, that raises
 * PropertyChanged when an edge changes through its property setters. Constructors build it from a
 * size, an origin and size, another rectangle or two corner points, and the parameterless one
 * gives the empty form 0, 0, -1, -1. Intersect, Empty and Offset write the fields directly and
 * raise no events. Join and CopyFrom go through the setters and notify once for each edge that
 * actually changes.
 */
namespace A
{
    using System;
    using ImageGear.Core;
    class ObservableRectangle : IImGearRectangle, IImGearShape, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Left and Top end at 0 and Right and Bottom at -1, giving a Width and Height of 0, the
        /// same state Empty() produces.
        /// </summary>
        public ObservableRectangle()
        {
            int top = default;
            int left = default;
            left = top = 0;
            right = left - 1;
            bottom = top - 1;
        }
        internal static readonly ImGearRectangle B = new ImGearRectangle(0, 0);
        public ObservableRectangle(int width, int height)
        {
            left = top = 0;
            right = width - 1;
            bottom = height - 1;
        }
        /// <summary>
        /// Edges are inclusive: (10, 20, 5, 4) gives Right 14 and Bottom 23, so Width is 14 - 10 +
        /// 1 = 5.
        /// </summary>
        public ObservableRectangle(int left, int top, int width, int height)
        {
            this.left = left;
            right = this.left + width - 1;
            this.top = top;
            bottom = this.top + height - 1;
        }
        public ObservableRectangle(IImGearRectangle rect)
        {
            left = rect.Left;
            right = left + rect.Width - 1;
            top = rect.Top;
            bottom = top + rect.Height - 1;
        }
        /// <summary>
        /// The two points become opposite corners in either order: (3, 7) and (1, 2) give Left 1,
        /// Top 2, Right 3 and Bottom 7.
        /// </summary>
        public ObservableRectangle(IImGearPoint p1, IImGearPoint p2)
        {
            int newleft = Math.Min(p1.X, p2.X);
            int newtop = Math.Min(p1.Y, p2.Y);
            int newwidth = Math.Abs(p1.X - p2.X) + 1;
            int newheight = Math.Abs(p1.Y - p2.Y) + 1;
            right = (left = newleft) + newwidth - 1;
            bottom = (top = newtop) + newheight - 1;

        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        int left;
        int top;
        int right;
        int bottom;
        public int Left
        {
            get { return left; }
            set
            {
                // Raising only on a real change keeps repeated assignments of the same value from
                // notifying listeners.
                if (left != value)
                {
                    left = value;
                    OnPropertyChanged(TFB.B(43683));
                }
            }
        }
        public int Top
        {
            get { return top; }
            set
            {
                if (top != value)
                {
                    top = value;
                    OnPropertyChanged(TFB.B(43692));
                }
            }
        }
        public int Right
        {
            get { return right; }
            set
            {
                if (right != value)
                {
                    right = value;
                    OnPropertyChanged(TFB.B(43699));
                }
            }
        }
        public int Bottom
        {
            get { return bottom; }
            set
            {
                if (bottom != value)
                {
                    bottom = value;
                    OnPropertyChanged(TFB.B(43710));
                }
            }
        }
        public int Width
        {
            get { return right - left + 1; }
        }
        public int Height
        {
            get { return bottom - top + 1; }
        }

        /// <summary>
        /// A zero width or height still counts as well formed; only a negative extent, where an
        /// edge has crossed its opposite, fails.
        /// </summary>
        public bool IsWellFormed()
        {
            if (Width >= 0)
                if (Height >= 0)
                    return true;
            return false;
        }
        public bool IsEmpty()
        {
            return IsWellFormed() && (Width == 0 || Height == 0);
        }
        public void Empty()
        {
            left = 0;
            top = 0;
            right = -1;
            bottom = -1;
        }

        /// <summary>
        /// Subtracts the offsets from every edge, so Offset(2, 3) on Left 10, Top 10 gives Left 8,
        /// Top 7; the size is unchanged and no event is raised.
        /// </summary>
        public void Offset(int offsetX, int offsetY)
        {
            left -= offsetX;
            top -= offsetY;
            right -= offsetX;
            bottom -= offsetY;
        }

        /// <summary>
        /// Clips this rectangle to rect in place and returns whether any area remains. Disjoint
        /// ranges such as 0-9 against 20-29 give a negative width and are reset by Empty();
        /// touching ranges such as 0-9 against 10-19 leave Width 0, stay as they are and return
        /// false.
        /// </summary>
        public bool Intersect(IImGearRectangle rect)
        {
            left = Math.Max(left, rect.Left);
            top = Math.Max(top, rect.Top);
            right = Math.Min(right, rect.Right);
            bottom = Math.Min(bottom, rect.Bottom);

            if (!IsWellFormed())
                Empty();
            return !IsEmpty();
        }
        public bool Contains(IImGearPoint point)
        {
            if (point.X >= Left)
                if (point.X <= Right)
                    if (point.Y >= Top)
                        if (point.Y <= Bottom)
                            return true;
            return false;
        }
        /// <summary>
        /// Grows the rectangle just far enough to include the point, moving at most one edge on
        /// each axis.
        /// </summary>
        public void Join(IImGearPoint point)
        {
            if (point.X < Left)
            {
                Left = point.X;
            }
            else if (point.X > Right)
            {
                Right = point.X;
            }

            if (point.Y < Top)
            {
                Top = point.Y;
            }
            else if (point.Y > Bottom)
            {
                Bottom = point.Y;
            }
        }
        public void CopyFrom(IImGearRectangle rect)
        {
            Left = rect.Left;
            Top = rect.Top;
            Right = rect.Right;
            Bottom = rect.Bottom;
        }
    }
}
