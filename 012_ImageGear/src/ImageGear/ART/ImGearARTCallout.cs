/*
 * Wraps an XML callout element so that its type, point and line can be read and changed as
 * properties, and draws the callout joining a shape's rectangle to that point. Each setter
 * compares the new value with the stored one, writes it into the element, and then raises
 * PropertyChanged followed by ARTPropertyChanged with the old and new values. Line hands out
 * border wrappers whose own change events are passed on while they still refer to the current line
 * node. drawCallout anchors the callout on the rectangle edge that faces the point, draws a line
 * or a triangle, and returns data the caller uses to outline the shape.
 */
namespace ImageGear.ART
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Windows.Forms;
    using System.ComponentModel;

    using ImageGear.Core;
    using ImageGear.ART.XML;


    public class ImGearARTCallout : INotifyPropertyChanged
    {
        /// <summary>
        /// The element every property reads and writes directly; the internal constructor shares
        /// it, so other holders of the element see the same changes.
        /// </summary>
        internal ImGearARTXMLcallout callout;

        internal ImGearARTCallout(ImGearARTXMLcallout callout)
        {
            this.callout = callout;
        }
        public ImGearARTCallout(ImGearARTCalloutType type, int pointX, int pointY)
        {
            // The type is stored in the element as its integer value.
            this.callout = A.F.CreateXMLcallout((int)type, pointX, pointY);
        }

        public ImGearARTCallout(ImGearARTCalloutType type, int pointX, int pointY, ImGearARTBorder line)
        {
            this.callout = A.F.CreateXMLcallout((int)type, pointX, pointY, line);
        }
        #region INotifyPropertyChanged Members

        PropertyChangedEventHandler propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this.propertyChanged += value; }
            remove { this.propertyChanged -= value; }
        }

        #endregion


        /// <summary>
        /// PropertyChanged carries only a name, while this event also carries old and new values;
        /// setters raise PropertyChanged first.
        /// </summary>
        ARTPropertyChangedEventHandler artPropertyChanged;
        public event ARTPropertyChangedEventHandler ARTPropertyChanged
        {
            add { this.artPropertyChanged += value; }
            remove { this.artPropertyChanged -= value; }
        }

        protected void OnPropertyChanged(string name)
        {
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(name));
        }

        protected void OnPropertyChanged(string name, object oldValue, object newValue)
        {
            if (artPropertyChanged != null)
                artPropertyChanged(this, new ImGearARTPropertyChangedEventArgs(name, oldValue, newValue));
        }
        /// <summary>
        /// Callout type. 
        /// </summary>
        /// <remarks>
        /// Element accessor - get Type.
        /// Element accessor - set Type.
        /// </remarks>
        public ImGearARTCalloutType Type
        {
            get
            {
                return (ImGearARTCalloutType)this.callout.Type;
            }

            set
            {
                // Only a real change notifies; assigning the current type raises no events.
                if (this.callout.Type != (int)value)
                {
                    // The old value is read before the write so ARTPropertyChanged can report it.
                    ImGearARTCalloutType oldValue = this.Type;
                    this.callout.Type = (int)value;
                    OnPropertyChanged("Type");
                    OnPropertyChanged("Type", oldValue, value);
                }
            }
        }

        /// <summary>
        /// Point X coordinate. 
        /// </summary>
        /// <remarks>
        /// Element accessor - get X.
        /// Element accessor - set X.
        /// </remarks>
        public int X
        {
            get
            {
                return this.callout.X;
            }

            set
            {
                if (this.callout.X != value)
                {
                    int oldValue = this.X;
                    this.callout.X = value;
                    OnPropertyChanged("X");
                    OnPropertyChanged("X", oldValue, value);
                }
            }
        }

        /// <summary>
        /// Point Y coordinate. 
        /// </summary>
        /// <remarks>
        /// Element accessor - get Y.
        /// Element accessor - set Y.
        /// </remarks>
        public int Y
        {
            get
            {
                return this.callout.Y;
            }

            set
            {
                if (this.callout.Y != value)
                {
                    int oldValue = this.Y;
                    this.callout.Y = value;
                    OnPropertyChanged("Y");
                    OnPropertyChanged("Y", oldValue, value);
                }
            }
        }

        /// <summary>
        /// Line properties (Absent if NULL). 
        /// </summary>
        /// <remarks>
        /// Element accessor - get Line.
        /// Element accessor - set Line.
        /// </remarks>
        public ImGearARTBorder Line
        {
            get
            {
                // Each read builds a new border wrapper, so two reads give distinct objects; a
                // non-null result has its events hooked so that edits made through it are reported
                // as changes of Line.
                ImGearARTBorder result = A.F.CreateBorder(this.callout.Line);
                if (result != null)
                {
                    result.PropertyChanged += Line_PropertyChanged;
                    result.ARTPropertyChanged += Line_ARTPropertyChanged;
                }
                return result;
            }

            set
            {
                // The value is converted first and compared by reference with the stored node, so
                // a conversion that yields the same node object raises nothing.
                ImGearARTXMLline newValue = A.F.CreateXMLline(value);
                if ((object)this.callout.Line != (object)newValue)
                {
                    // Reading this.Line also hooks the old wrapper, but the reference check in the
                    // handlers silences it once the node is replaced.
                    ImGearARTBorder oldValue = this.Line;
                    this.callout.Line = newValue;
                    OnPropertyChanged("Line");
                    OnPropertyChanged("Line", oldValue, value);
                }
            }
        }

        void Line_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forward only while the wrapper's line is still this callout's line node; wrappers
            // obtained before Line was replaced stop relaying.
            if ((object)((ImGearARTBorder)sender).Line == (object)this.callout.Line)
                OnPropertyChanged("Line");
        }

        void Line_ARTPropertyChanged(object sender, ImGearARTPropertyChangedEventArgs e)
        {
            // A border property named N is reported as "Line_N", with its old and new values.
            if ((object)((ImGearARTBorder)sender).Line == (object)this.callout.Line)
                OnPropertyChanged("Line_" + e.PropertyName, e.OldPropertyValue, e.NewPropertyValue);
        }

        /// <summary>
        /// Pen and brush may each be null to skip stroking or filling; returns drawingRect for
        /// LINE, a six-point outline for TRIANGLE, and null for any other type.
        /// </summary>
        internal object drawCallout(Graphics g, Pen pen, Brush brush, Rectangle drawingRect, Point calloutPoint)
        {


            Point p;
            int widthDelta = 0, heightDelta = 0;

            //the point pictured on the drawing corner
            p = new Point(calloutPoint.X - drawingRect.Left, calloutPoint.Y - drawingRect.Top);
            // Tests the point against the diagonal from top-left to bottom-right in integer
            // arithmetic, (p.Y*Width)/Height; a positive result means the upper-right half, and a
            // zero Height throws DivideByZeroException.
            if (p.X - p.Y * drawingRect.Width / drawingRect.Height > 0)
            {
                // Moves the origin to the top-right corner to test against the other diagonal; a
                // positive result means right of it, so the two diagonals split the plane into
                // four wedges, one per edge.
                p = new Point(calloutPoint.X - drawingRect.Right, calloutPoint.Y - drawingRect.Top);
                if (p.X + p.Y * drawingRect.Width / drawingRect.Height > 0)
                {
                    // Right wedge: the anchor sits on the right edge at a quarter or three
                    // quarters of the height, depending on the point's half, and the triangle base
                    // spreads Height/8 each way. For rect (0,0,100,50) and point (150,25):
                    // 150-25*100/50=100>0, then 50+25*100/50=100>0, heightDelta=6, 25<25 is false,
                    // so the anchor is (100,37).
                    heightDelta = drawingRect.Height / 8;
                    if (calloutPoint.Y < drawingRect.Top + drawingRect.Height / 2)
                        p = new Point(drawingRect.Right, drawingRect.Top + drawingRect.Height / 4);
                    else
                        p = new Point(drawingRect.Right, drawingRect.Top + drawingRect.Height * 3 / 4);
                }
                else
                {
                    // Top wedge: the anchor is on the top edge at a quarter or three quarters of
                    // the width, and the base spreads Width/8 each way.
                    widthDelta = drawingRect.Width / 8;
                    if (calloutPoint.X < drawingRect.Left + drawingRect.Width / 2)
                        p = new Point(drawingRect.Left + drawingRect.Width / 4, drawingRect.Top);
                    else
                        p = new Point(drawingRect.Left + drawingRect.Width * 3 / 4, drawingRect.Top);
                }
            }
            else
            {
                p = new Point(calloutPoint.X - drawingRect.Right, calloutPoint.Y - drawingRect.Top);
                if (p.X + p.Y * drawingRect.Width / drawingRect.Height > 0)
                {
                    // Bottom wedge: the same placement as the top, on the bottom edge.
                    widthDelta = drawingRect.Width / 8;
                    if (calloutPoint.X < drawingRect.Left + drawingRect.Width / 2)
                        p = new Point(drawingRect.Left + drawingRect.Width / 4, drawingRect.Bottom);
                    else
                        p = new Point(drawingRect.Left + drawingRect.Width * 3 / 4, drawingRect.Bottom);
                }
                else
                {
                    // Left wedge: the same placement as the right, on the left edge.
                    heightDelta = drawingRect.Height / 8;
                    if (calloutPoint.Y < drawingRect.Top + drawingRect.Height / 2)
                        p = new Point(drawingRect.Left, drawingRect.Top + drawingRect.Height / 4);
                    else
                        p = new Point(drawingRect.Left, drawingRect.Top + drawingRect.Height * 3 / 4);
                }
            }

            switch (this.Type)
            {
                case ImGearARTCalloutType.LINE:
                {
                    // Only the stroke is drawn, and the rectangle is returned unchanged for the
                    // caller's outline.
                    if (pen != null)
                        g.DrawLine(pen, p, calloutPoint);
                    return drawingRect;
                }
                case ImGearARTCalloutType.TRIANGLE:
                {

                    Point[] poly = new Point[3];
                    // One delta is always zero, so the base endpoints straddle the anchor along
                    // its edge: horizontally on top or bottom, vertically on left or right.
                    poly[0].X = p.X - widthDelta; poly[0].Y = p.Y - heightDelta;
                    poly[1].X = p.X + widthDelta; poly[1].Y = p.Y + heightDelta;
                    poly[2].X = calloutPoint.X; poly[2].Y = calloutPoint.Y;
                    if (brush != null)
                    {
                        g.FillPolygon(brush, poly);
                    }
                    if (pen != null)
                    {
                        // Only the two sides that meet at the point are stroked; the base stays
                        // open so the triangle joins the shape.
                        g.DrawLine(pen, calloutPoint, poly[0]);
                        g.DrawLine(pen, calloutPoint, poly[1]);
                    }

                    //break point rectangle
                    Point[] cuttedRect = new Point[6];
                    // The outline starts and ends at the base endpoints with the four corners
                    // between, which leaves the base as a gap in the rectangle's border.
                    cuttedRect[0] = poly[0];
                    cuttedRect[5] = poly[1];
                    // The anchor's edge sets the corner order so the path runs from poly[0] around
                    // to poly[1] without crossing itself; on the left edge poly[0] lies above the
                    // anchor, so the path goes to top-left first.
                    if (p.X == drawingRect.Left)
                    {
                        cuttedRect[1] = new Point(drawingRect.Left, drawingRect.Top);
                        cuttedRect[2] = new Point(drawingRect.Right, drawingRect.Top);
                        cuttedRect[3] = new Point(drawingRect.Right, drawingRect.Bottom);
                        cuttedRect[4] = new Point(drawingRect.Left, drawingRect.Bottom);
                    }
                    else if (p.X == drawingRect.Right)
                    {
                        cuttedRect[1] = new Point(drawingRect.Right, drawingRect.Top);
                        cuttedRect[2] = new Point(drawingRect.Left, drawingRect.Top);
                        cuttedRect[3] = new Point(drawingRect.Left, drawingRect.Bottom);
                        cuttedRect[4] = new Point(drawingRect.Right, drawingRect.Bottom);
                    }
                    else if (p.Y == drawingRect.Top)
                    {
                        cuttedRect[1] = new Point(drawingRect.Left, drawingRect.Top);
                        cuttedRect[2] = new Point(drawingRect.Left, drawingRect.Bottom);
                        cuttedRect[3] = new Point(drawingRect.Right, drawingRect.Bottom);
                        cuttedRect[4] = new Point(drawingRect.Right, drawingRect.Top);
                    }
                    else if (p.Y == drawingRect.Bottom)
                    {
                        cuttedRect[1] = new Point(drawingRect.Left, drawingRect.Bottom);
                        cuttedRect[2] = new Point(drawingRect.Left, drawingRect.Top);
                        cuttedRect[3] = new Point(drawingRect.Right, drawingRect.Top);
                        cuttedRect[4] = new Point(drawingRect.Right, drawingRect.Bottom);
                    }

                    return cuttedRect;
                }

            }
            // Any other type draws nothing.
            return null;
        }
    }
}
