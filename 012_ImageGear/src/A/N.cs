using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.ART;
using ImageGear.ART.XML;

namespace A
{
    /// <summary>
    /// Builds a mark's render bounds (GetRenderBounds): the smallest page rectangle that holds
    /// everything the mark draws, its strokes, caps, joins, heads, label and selection handles. I adds
    /// a point, F a segment end with its cap, G a polyline corner with its join, E a line head, D a
    /// measurement label, H the selection handles, J gives a pen width as drawn, C the result.
    /// Lengths are page pixels, as the marks store them.
    /// </summary>
    internal class N
    {
        private readonly IImGearPageDisplay mPageDisplay;

        private bool mEmpty = true;

        private int mLeft;

        private int mTop;

        private int mRight;

        private int mBottom;

        public N(IImGearPageDisplay pageDisplay)
        {
            this.mPageDisplay = pageDisplay;
        }

        /// <summary>
        /// Page units per display pixel, as ScaleU / ScaleD: the inverse of the page display's zoom
        /// (1000 over 1000 times the horizontal zoom; 1000 over 1000 without a display).
        /// </summary>
        public int ScaleU
        {
            get { return 1000; }
        }

        public int ScaleD
        {
            get
            {
                if (this.mPageDisplay == null)
                {
                    return 1000;
                }
                double zoom = this.mPageDisplay.GetZoomInfo(null).Horizontal.Value;
                return Math.Max(1, (int)Math.Round(1000 * zoom));
            }
        }

        /// <summary>A pen width as drawn: never less than one pixel.</summary>
        public int J(int width)
        {
            return Math.Max(width, 1);
        }

        public void I(IImGearPoint point)
        {
            this.Add(point.X, point.Y);
        }

        /// <summary>
        /// The end of a segment at <paramref name="end"/> (the segment runs to <paramref name="other"/>):
        /// flat and round caps reach half the pen width around the end point.
        /// </summary>
        public void F(IImGearPoint end, IImGearPoint other, int width, ImGearARTCapStyle cap)
        {
            this.AddBox(end, this.J(width) / 2 + 1);
        }

        /// <summary>
        /// A corner of a polyline at <paramref name="corner"/> between <paramref name="previous"/> and
        /// <paramref name="next"/>: a round join reaches half the pen width; a miter join reaches out
        /// along the bisector by half the width over the sine of half the corner angle, limited to
        /// ten times the half width (the GDI+ miter limit).
        /// </summary>
        public void G(IImGearPoint corner, IImGearPoint previous, IImGearPoint next, int width, ImGearARTJoinStyle join)
        {
            double half = this.J(width) / 2.0;
            double reach = half;
            if (join == ImGearARTJoinStyle.Miter)
            {
                double a1 = Math.Atan2(previous.Y - corner.Y, previous.X - corner.X);
                double a2 = Math.Atan2(next.Y - corner.Y, next.X - corner.X);
                double angle = Math.Abs(a1 - a2);
                if (angle > Math.PI)
                {
                    angle = 2 * Math.PI - angle;
                }
                double sine = Math.Sin(angle / 2);
                reach = sine > 0.1 ? half / sine : half * 10;
            }
            this.AddBox(corner, (int)Math.Ceiling(reach) + 1);
        }

        /// <summary>
        /// A line head at <paramref name="tip"/> pointing away from <paramref name="other"/>: the head
        /// reaches its length around the tip, plus the pen's half width. A line without a head adds
        /// nothing.
        /// </summary>
        public void E(IImGearPoint tip, IImGearPoint other, ImGearARTLineHeadType type, int length, int angle,
            int width, ImGearARTCapStyle cap, ImGearARTJoinStyle join)
        {
            if (type == ImGearARTLineHeadType.NONE)
            {
                return;
            }
            int reach = Math.Abs(length) + this.J(width) / 2 + 1;
            this.AddBox(tip, reach);
        }

        /// <summary>
        /// A measurement label drawn from <paramref name="origin"/>: the value with up to
        /// <paramref name="precision"/> decimals, then the unit label, measured in the mark's font.
        /// </summary>
        public void D(IImGearPoint origin, double value, ImGearARTXMLfont font, int precision, string label)
        {
            string format = "#";
            int max = Math.Min(precision, 10);
            while (max-- > 0)
            {
                format += ".#";
            }
            string text = value.ToString(format, CultureInfo.CurrentCulture) + " " + label;
            SizeF size;
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Font drawFont = new Font(font.Name, font.Size > 0 ? font.Size : 1, (FontStyle)font.Style))
            {
                size = graphics.MeasureString(text, drawFont);
            }
            this.Add(origin.X, origin.Y);
            this.Add(origin.X + (int)Math.Ceiling(size.Width), origin.Y + (int)Math.Ceiling(size.Height));
        }

        /// <summary>
        /// The selection handles: for a rectangle selection the bounds grown by
        /// <paramref name="segmentSize"/>, for a point list each point grown by
        /// <paramref name="handleSize"/>.
        /// </summary>
        public void H(ImGearARTSelectionType type, ReadOnlyCollection<ImGearPoint> points, int handleSize,
            IImGearRectangle bounds, int segmentSize)
        {
            if (type == ImGearARTSelectionType.PointList && points != null)
            {
                foreach (ImGearPoint point in points)
                {
                    this.AddBox(point, handleSize);
                }
            }
            else if (bounds != null)
            {
                this.Add(bounds.Left - segmentSize, bounds.Top - segmentSize);
                this.Add(bounds.Right + segmentSize, bounds.Bottom + segmentSize);
            }
        }

        /// <summary>The bounds built so far; empty when nothing was added.</summary>
        public ImGearRectangle C()
        {
            if (this.mEmpty)
            {
                return new ImGearRectangle();
            }
            return new ImGearRectangle(this.mLeft, this.mTop, this.mRight - this.mLeft, this.mBottom - this.mTop);
        }

        private void AddBox(IImGearPoint center, int reach)
        {
            this.Add(center.X - reach, center.Y - reach);
            this.Add(center.X + reach, center.Y + reach);
        }

        private void Add(int x, int y)
        {
            if (this.mEmpty)
            {
                this.mLeft = this.mRight = x;
                this.mTop = this.mBottom = y;
                this.mEmpty = false;
                return;
            }
            this.mLeft = Math.Min(this.mLeft, x);
            this.mTop = Math.Min(this.mTop, y);
            this.mRight = Math.Max(this.mRight, x);
            this.mBottom = Math.Max(this.mBottom, y);
        }
    }
}
