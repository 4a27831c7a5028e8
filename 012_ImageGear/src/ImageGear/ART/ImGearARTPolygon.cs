/*
 * Implements a polygon annotation mark whose points, bounds, fill, border, opacity and highlighter
 * flag all live in one XML-backed object, m_polygon. Most public accessors call CheckAccessRights
 * first. Setters write the new value into m_polygon, set a flag on the mark's change tracker when
 * one is attached, and raise PropertyChanged with the old and new values. Point edits raise
 * PointAdded, PointChanged or PointsRemoved instead. The mark-info constructor adds the bounds'
 * top-left corner to the legacy point lists it reads, and WriteToXml subtracts it again. Draw
 * either paints straight onto the target or paints into a clipped temporary bitmap, then
 * composites that bitmap with opacity or highlighter blending.
 */
#pragma warning disable CS1591

using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.ObjectModel;

using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.ART
{
    /// <summary>
    /// Rotate, Flip, JoinStyle and the internal overrides skip the access check. Every other public
    /// accessor and point edit checks rights before it touches m_polygon.
    /// </summary>
    public class ImGearARTPolygon : ImGearARTMark, IImGearARTPolygon
    {
        /// <summary>
        /// The join style is held only in this field and never in m_polygon, so GetState,
        /// WriteToXml and ApplyState neither carry nor restore it.
        /// </summary>
        private ImGearARTJoinStyle m_joinStyle;
        /// <summary>
        /// The field initializer runs before every constructor body, so the public constructors
        /// fill in a fresh object. The XML constructor replaces it with the object it is given.
        /// </summary>
        private XML.ImGearARTPolygonXML m_polygon = A.F.CreateXMLpolygon();

        #region Constructors

        /// <summary>
        /// The given XML object becomes the backing store as it is, so whoever holds that object
        /// sees every later edit made through this mark.
        /// </summary>
        internal ImGearARTPolygon(XML.ImGearARTPolygonXML xmlART)
            : base(ImGearARTMarkType.POLYGON)
        {
            m_polygon = xmlART;
        }

        /// <summary>
        /// Builds the mark from legacy mark info in a fixed order: bounds, two placeholder points,
        /// fill or border, highlight, then the real points. If the info carries no points block,
        /// the two placeholder points remain.
        /// </summary>
        internal ImGearARTPolygon(ImGearARTMarkInfo polygonMarkData)
            : base(ImGearARTMarkType.POLYGON)
        {
            // Setup the bounds rectantle.
            m_polygon.Bounds = A.F.CreateXMLRect(polygonMarkData.Bounds);

            // Setup the points.
            m_polygon.Points = new XML.ImGearARTXMLpoint[2];
            // The placeholders keep the array non-empty, because Bounds, GetPoint and the
            // renderers all read index 0.
            m_polygon.Points[0] = A.F.CreateXMLpoint();
            m_polygon.Points[1] = A.F.CreateXMLpoint();

            // Setup the border.
            switch ((ImGearARTMarkType)polygonMarkData.MarkType)
            {
                // A filled polygon gets only a fill color; its border stays as the initializer
                // left it. Mark types other than these two cases get neither fill nor border here.
                case ImGearARTMarkType.FILLED_POLYGON:
                {
                    this.FillColor = polygonMarkData.Color;
                    break;
                }
                // A hollow polygon gets a border built from the info's width, style and color, and
                // no fill color is assigned.
                case ImGearARTMarkType.HOLLOW_POLYGON:
                {
                    m_polygon.Border = A.F.CreateXMLline(polygonMarkData.LineWidth, polygonMarkData.LineStyle, polygonMarkData.Color);
                    break;
                }
            }
            // Legacy mode maps a non-zero Highlight straight to IsHighlighter. Otherwise a
            // non-zero Highlight instead sets Opacity to the constant A.MC.FB, and a zero
            // Highlight leaves opacity untouched.
            if (this.IsLegacyAppearanceModeEnabled)
            {
                this.IsHighlighter = polygonMarkData.Highlight != 0;
            }
            else
            {
                if (polygonMarkData.Highlight != 0)
                {
                    this.Opacity = A.MC.FB;
                }
            }

            // Set the points list.
            foreach (A.NamedBlock pathSegment in polygonMarkData.DB)
            {
                if (pathSegment.B is A.PointsBlock)
                {
                    // The new array is sized by t.E, and each entry is read from t.F. Stored
                    // points are relative to the bounds' top-left corner. For example, with bounds
                    // left 100 and top 50, a stored (5, 7) becomes (105, 57) in image coordinates.
                    // WriteToXml applies the opposite offset.
                    A.PointsBlock t = (A.PointsBlock)pathSegment.B;
                    // Each points block replaces the array, so the last points block is the one
                    // that wins.
                    m_polygon.Points = new XML.ImGearARTXMLpoint[t.E];
                    ImGearRectangle offset = polygonMarkData.Bounds;
                    for (int index = 0; index < t.E; ++index)
                    {
                        ImGearPoint pt = t.F[index];
                        pt.Offset(offset.Left, offset.Top);
                        this.SetPoint(index, pt);
                    }
                }
            }
        }

        //**************************************************************
        public ImGearARTPolygon(ImGearPoint[] points, IImGearRGBQuad fillColor)
            : base(ImGearARTMarkType.POLYGON)
        {
            // points[0] is read to seed the bounds, so an empty array throws. The rectangle starts
            // with zero size at the first point and is grown by Join for every point, including
            // the first.
            m_polygon.Points = new XML.ImGearARTXMLpoint[points.Length];
            ImGearRectangle boundingRect = new ImGearRectangle(points[0].X, points[0].Y, 0, 0);
            for (int index = 0; index < points.Length; ++index)
            {
                m_polygon.Points[index] = A.F.CreateXMLpoint(points[index]);
                boundingRect.Join(points[index]);
            }
            m_polygon.Bounds = A.F.CreateXMLRect(boundingRect);
            // This overload sets only the fill color, so no border is assigned.
            this.FillColor = fillColor;
        }

        //**************************************************************
        public ImGearARTPolygon(ImGearPoint[] points, IImGearRGBQuad borderColor, ImGearARTPenStyle borderStyle, int borderWidth)
            : base(ImGearARTMarkType.POLYGON)
        {
            // Same point and bounds setup as the fill-only overload; an empty array throws at
            // points[0].
            m_polygon.Points = new XML.ImGearARTXMLpoint[points.Length];
            ImGearRectangle boundingRect = new ImGearRectangle(points[0].X, points[0].Y, 0, 0);
            for (int index = 0; index < points.Length; ++index)
            {
                m_polygon.Points[index] = A.F.CreateXMLpoint(points[index]);
                boundingRect.Join(points[index]);
            }
            m_polygon.Bounds = A.F.CreateXMLRect(boundingRect);
            // This overload sets only a border, so FillColor is never assigned here.
            m_polygon.Border = A.F.CreateXMLline(borderWidth, (int)borderStyle, borderColor);
        }

        //**************************************************************
        public ImGearARTPolygon(ImGearPoint[] points, IImGearRGBQuad fillColor, IImGearRGBQuad borderColor, ImGearARTPenStyle borderStyle, int borderWidth, int opacity)
            : base(ImGearARTMarkType.POLYGON)
        {
            // Combines the fill and border setups and also sets Opacity. Opacity ranges 0..255
            // when Draw scales alpha with it.
            m_polygon.Points = new XML.ImGearARTXMLpoint[points.Length];
            ImGearRectangle boundingRect = new ImGearRectangle(points[0].X, points[0].Y, 0, 0);
            for (int index = 0; index < points.Length; ++index)
            {
                m_polygon.Points[index] = A.F.CreateXMLpoint(points[index]);
                boundingRect.Join(points[index]);
            }
            m_polygon.Bounds = A.F.CreateXMLRect(boundingRect);
            this.FillColor = fillColor;
            m_polygon.Border = A.F.CreateXMLline(borderWidth, (int)borderStyle, borderColor);
            this.Opacity = opacity;
        }

        #endregion

        #region Events

        //**************************************************************
        /// <summary>
        /// Occurs during call to AddPoint() method.
        /// </summary>
        public event ImGearARTMarkPointEventHandler PointAdded;

        //**************************************************************
        /// <summary>
        /// Occurs when PointAdded is fired.
        /// </summary>
        /// <param name="e">Specified arguments for PointAdded event.</param>
        protected void OnPointAdded(ImGearARTMarkPointEventArgs e)
        {
            // Raised only after the new point is already stored, so handlers see the grown array.
            if (null != PointAdded)
            {
                PointAdded(this, e);
            }
        }

        //**************************************************************
        /// <summary>
        /// Occurs during call to SetPoint() method.
        /// </summary>
        public event ImGearARTMarkPointEventHandler PointChanged;

        //**************************************************************
        /// <summary>
        /// Occurs when PointChanged is fired.
        /// </summary>
        /// <param name="e">Specified arguments for PointChanged event.</param>
        protected void OnPointChanged(ImGearARTMarkPointEventArgs e)
        {
            // Raised at the end of SetPoint, which hands it the index and the point value from
            // before the overwrite.
            if (null != PointChanged)
            {
                PointChanged(this, e);
            }
        }

        //**************************************************************
        /// <summary>
        /// Occurs during call to RemovePoints() method.
        /// </summary>
        public event ImGearARTMarkEventHandler PointsRemoved;

        //**************************************************************
        /// <summary>
        /// Occurs when PointsRemoved is fired.
        /// </summary>
        /// <param name="e">Specified arguments for PointsRemoved event.</param>
        protected void OnPointsRemoved(ImGearARTMarkEventArgs e)
        {
            // Raised after the points array has been replaced, with the removed points captured
            // beforehand.
            if (null != PointsRemoved)
            {
                PointsRemoved(this, e);
            }
        }

        #endregion

        #region IImGearARTPolygon implementation

        //**************************************************************
        public override bool Visible
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return m_polygon.Mark.Visible;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                // Nothing happens when the value is unchanged, so no tracker flag is set and no
                // event is raised for a repeated assignment.
                if (m_polygon.Mark.Visible != value)
                {
                    // The old value is read through the getter, which runs a View rights check on
                    // top of the Edit check above.
                    bool oldPropertyValue = this.Visible;
                    m_polygon.Mark.Visible = value;
                    A.IPolygonMarkChangeTracker internalData = m_polygon.Mark.InternalData as A.IPolygonMarkChangeTracker;
                    if (null != internalData)
                    {
                        internalData.IsVisibilityChanged = true;
                    }
                    // The property name passed to handlers is a localized phrase looked up by
                    // number, not a literal string.
                    this.OnPropertyChanged(LocalizablePhrases.Get(800), oldPropertyValue, value);
                }
            }
        }

        //**************************************************************
        public override ImGearARTMarkType Type
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                // The mark type is stored as an int in the XML object and cast back here;
                // VersionInitialize is what writes it.
                return (ImGearARTMarkType)m_polygon.Mark.Type;
            }
        }

        //**************************************************************
        public override ImGearRectangle Bounds
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                // The bounds are recomputed from the current points on every read, not taken from
                // m_polygon.Bounds. Edits are therefore reflected at once, and the read throws
                // when there are no points.
                ImGearPoint pointBase = this.GetPoint(0);
                ImGearRectangle boundingRect = new ImGearRectangle(pointBase.X, pointBase.Y, 0, 0);
                for (int index = 1; index < this.NumberOfPoints; ++index)
                {
                    boundingRect.Join(this.GetPoint(index));
                }
                return boundingRect;
            }
        }

        //**************************************************************
        public override ImGearARTSelectionType SelectionType
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                // Selection handles are the polygon's own vertices, exposed through
                // SelectionPoints.
                return ImGearARTSelectionType.PointList;
            }
        }

        //**************************************************************
        public override ReadOnlyCollection<ImGearPoint> SelectionPoints
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                // Each read builds a new list from the Points getter, itself a fresh array. The
                // returned collection is a snapshot that later edits do not change.
                return new ReadOnlyCollection<ImGearPoint>(new List<ImGearPoint>(this.Points));
            }
        }

        //**************************************************************
        public ImGearARTFillRule FillRule
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                // The rule is stored as an int. RenderMarkPolygon maps NonZero to the Winding fill
                // mode and every other value to Alternate.
                return (ImGearARTFillRule)m_polygon.FillRule;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                int intValue = (int)value;
                if (m_polygon.FillRule != intValue)
                {
                    ImGearARTFillRule oldPropertyValue = this.FillRule;
                    // The tracker's IsFillRuleChanged flag is set only when the stored int
                    // actually changes.
                    m_polygon.FillRule = (int)value;
                    A.IPolygonMarkChangeTracker internalData = m_polygon.Mark.InternalData as A.IPolygonMarkChangeTracker;
                    if (null != internalData)
                    {
                        internalData.IsFillRuleChanged = true;
                    }
                    this.OnPropertyChanged(LocalizablePhrases.Get(4806), oldPropertyValue, value);
                }
            }
        }

        //**************************************************************
        public bool IsHighlighter
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                // In non-legacy mode Draw reads this flag to choose between full alpha with
                // HighlighterBlender and plain opacity scaling.
                return m_polygon.IsHighlighter;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                if (m_polygon.IsHighlighter != value)
                {
                    bool oldPropertyValue = this.IsHighlighter;
                    m_polygon.IsHighlighter = value;
                    // Unlike the other setters here, this one sets no change-tracker flag before
                    // raising the event.
                    this.OnPropertyChanged(LocalizablePhrases.Get(4284), oldPropertyValue, value);
                }
            }
        }

        //**************************************************************
        public ImGearPoint GetPoint(int index)
        {
            CheckAccessRights(ImGearARTAccessRights.View);
            // The index is not range-checked here; an index outside the stored array throws from
            // the array access. A new point object is returned on each call.
            return A.F.CreatePoint(m_polygon.Points[index]);
        }

        //**************************************************************
        public void SetPoint(int index, ImGearPoint point)
        {
            // Moving a single vertex needs Resize rights rather than Edit. The index must already
            // exist, because this method only overwrites; AddPoint is what grows the array.
            CheckAccessRights(ImGearARTAccessRights.Resize);
            // The old point is captured before the overwrite so the event args can carry both the
            // old and the new positions.
            ImGearPoint pointOld = this.GetPoint(index);
            m_polygon.Points[index] = A.F.CreateXMLpoint(point);
            A.IPolygonMarkChangeTracker internalData = m_polygon.Mark.InternalData as A.IPolygonMarkChangeTracker;
            if (null != internalData)
            {
                internalData.IsPointChanged = true;
            }
            this.OnPointChanged(new ImGearARTPointEventArgs(index, pointOld, point, this));
        }

        //**************************************************************
        [Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTPolygon.SelectionPoints property instead.")]
        public ImGearPoint[] Points
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                // Returns a new array of new point objects on each read, so writing into it does
                // not change the mark.
                ImGearPoint[] points = new ImGearPoint[this.NumberOfPoints];
                for (int index = 0; index < points.Length; ++index)
                {
                    points[index] = A.F.CreatePoint(m_polygon.Points[index].X, m_polygon.Points[index].Y);
                }
                return points;
            }
        }

        //**************************************************************
        public void AddPoint(ImGearPoint point)
        {
            CheckAccessRights(ImGearARTAccessRights.Edit);
            // Array.Resize grows the stored array by one, so NumberOfPoints already reports the
            // new length on the next line. For example, 4 points become 5, and the new point goes
            // to index 4.
            Array.Resize(ref m_polygon.Points, this.NumberOfPoints + 1);
            m_polygon.Points[this.NumberOfPoints - 1] = A.F.CreateXMLpoint(point);
            A.IPolygonMarkChangeTracker internalData = m_polygon.Mark.InternalData as A.IPolygonMarkChangeTracker;
            if (null != internalData)
            {
                internalData.IsPointChanged = true;
            }
            this.OnPointAdded(new ImGearARTMarkPointEventArgs(point, this));
        }

        //**************************************************************
        public void RemovePoints(int index, int count)
        {
            CheckAccessRights(ImGearARTAccessRights.Edit);
            // Only the upper end is checked. For example, index 3 and count 3 on 5 points fails
            // because 6 > 5.
            if (index + count > this.NumberOfPoints)
            {
                ImGearException.ThrowError(ImGearErrorCodes.InvalidArgument, LocalizablePhrases.Get(815));
            }
            // Trace index 1, count 2 on 5 points: newPoints has 3 slots. Slot 0 is copied from old
            // 0, and old 3 and 4 move to slots 1 and 2.
            int newSize = this.NumberOfPoints - count;
            XML.ImGearARTXMLpoint[] newPoints = new XML.ImGearARTXMLpoint[newSize];
            for (int ind = 0; ind < index; ++ind)
            {
                newPoints[ind] = m_polygon.Points[ind];
            }
            for (int ind = index + count; ind < m_polygon.Points.Length; ++ind)
            {
                newPoints[ind - count] = m_polygon.Points[ind];
            }
            // The removed points are copied out before the array is replaced, so the event can
            // report them; in the trace above these are old indexes 1 and 2.
            ImGearPoint[] oldPoints = new ImGearPoint[count];
            for (int ind = 0; ind < count; ++ind)
            {
                oldPoints[ind] = A.F.CreatePoint(m_polygon.Points[ind + index]);
            }
            m_polygon.Points = newPoints;
            A.IPolygonMarkChangeTracker internalData = m_polygon.Mark.InternalData as A.IPolygonMarkChangeTracker;
            if (null != internalData)
            {
                internalData.IsPointChanged = true;
            }
            this.OnPointsRemoved(new ImGearARTPointsRemovedEventArgs(index, oldPoints, this));
        }

        //**************************************************************
        [Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTPolygon.SelectionPoints.Count property instead.")]
        public int NumberOfPoints
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                // Reports the length of the stored array. The Points getter, Bounds, WriteToXml
                // and GetRenderBounds all size their loops from it.
                return m_polygon.Points.Length;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
            }
        }

        //**************************************************************
        public IImGearRGBQuad FillColor
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                // A null FillColor means no fill: RenderMarkPolygon skips FillPolygon and
                // WriteToXml keeps the border color in that case.
                return A.F.CreateColor(m_polygon.FillColor);
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                // The incoming color is converted to its XML form first, and the old value is read
                // back through the getter before the store, for the event args.
                XML.ImGearARTXMLrgb newRGB = A.F.CreateXMLrgb(value);
                object newFillColor = m_polygon.FillColor;

                if (newFillColor != (object)newRGB)
                {
                    IImGearRGBQuad oldPropertyValue = this.FillColor;
                    m_polygon.FillColor = newRGB;
                    A.IPolygonMarkChangeTracker internalData = m_polygon.Mark.InternalData as A.IPolygonMarkChangeTracker;
                    if (null != internalData)
                    {
                        internalData.IsFillColorChanged = true;
                    }
                    this.OnPropertyChanged(LocalizablePhrases.Get(2270), oldPropertyValue, value);
                }
            }
        }

        //**************************************************************
        public ImGearARTBorder Border
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                // A new border wrapper is built on every read, and this mark subscribes to its
                // change events. Edits made on the returned wrapper therefore reach the tracker
                // and PropertyChanged through the two private handlers.
                ImGearARTBorder border = A.F.CreateBorder(m_polygon.Border);
                if (null != border)
                {
                    border.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.border_PropertyChanged);
                    border.ARTPropertyChanged += new ARTPropertyChangedEventHandler(this.border_ARTPropertyChanged);
                }
                return border;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                // A non-null value stores the wrapper's Line object itself, and null removes the
                // border. In both branches the event fires only when the stored reference changes.
                if (null != value)
                {
                    if ((object)m_polygon.Border != (object)value.Line)
                    {
                        // The old value is read through the Border getter, which builds another
                        // wrapper and subscribes to it as well.
                        ImGearARTBorder oldPropertyValue = this.Border;
                        m_polygon.Border = value.Line;
                        A.IPolygonMarkChangeTracker internalData = m_polygon.Mark.InternalData as A.IPolygonMarkChangeTracker;
                        if (null != internalData)
                        {
                            internalData.IsBorderChanged = true;
                        }
                        this.OnPropertyChanged(LocalizablePhrases.Get(2289), oldPropertyValue, value);
                    }
                }
                else
                {
                    if (null != m_polygon.Border)
                    {
                        ImGearARTBorder oldPropertyValue = this.Border;
                        m_polygon.Border = null;
                        A.IPolygonMarkChangeTracker internalData = m_polygon.Mark.InternalData as A.IPolygonMarkChangeTracker;
                        if (null != internalData)
                        {
                            internalData.IsBorderChanged = true;
                        }
                        this.OnPropertyChanged(LocalizablePhrases.Get(2289), oldPropertyValue, value);
                    }
                }
            }
        }

        //**************************************************************
        public int Opacity
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                // Draw divides this value by 255 to get the alpha factor. Outside legacy mode,
                // WriteToXml treats any value below 255 as a highlight.
                return m_polygon.Opacity;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                if (m_polygon.Opacity != value)
                {
                    int oldPropertyValue = this.Opacity;
                    m_polygon.Opacity = value;
                    A.IPolygonMarkChangeTracker internalData = m_polygon.Mark.InternalData as A.IPolygonMarkChangeTracker;
                    if (null != internalData)
                    {
                        internalData.IsOpacityChanged = true;
                    }
                    this.OnPropertyChanged(LocalizablePhrases.Get(1002), oldPropertyValue, value);
                }
            }
        }
        /// <summary>
        /// Used only by RenderMarkPolygon, to pick the pen's line join and caps, and by
        /// GetRenderBounds, to pick the cap style.
        /// </summary>
        internal ImGearARTJoinStyle JoinStyle
        {
            get
            {
                return m_joinStyle;
            }
            set
            {
                this.m_joinStyle = value;
            }
        }

        #endregion

        #region ImGearARTMark property overridings

        /// <summary>
        /// Converts the mark back into legacy mark info. The bounds come from the stored
        /// m_polygon.Bounds, while the point offsets below use the Bounds property, which is
        /// recomputed from the current points.
        /// </summary>
        internal override void WriteToXml(ImGearARTMarkInfo aOutBO)
        {
            aOutBO.Bounds = A.F.CreateRect(m_polygon.Bounds);
            if (this.Border != null)
            {
                // When the mark has both a border and a fill, the fill color written next
                // overwrites this border color in the single Color slot.
                aOutBO.Color = new ImGearRGBQuad(this.Border.Color);
                aOutBO.LineWidth = this.Border.Width;
                aOutBO.LineStyle = (int)this.Border.Style;
            }
            if (null != this.FillColor)
            {
                aOutBO.Color = new ImGearRGBQuad(this.FillColor);
            }
            if (!this.IsLegacyAppearanceModeEnabled)
            {
                // At full opacity 255 nothing is written, so Highlight keeps whatever value aOutBO
                // already carried.
                if (this.Opacity < 255)
                {
                    aOutBO.Highlight = 1;
                }
            }
            else
            {
                aOutBO.Highlight = (this.IsHighlighter ? 1 : 0);
            }

            // Points are written relative to the computed bounds' top-left corner, the inverse of
            // the mark-info constructor. With left 100 and top 50, the point (105, 57) is written
            // as (5, 7).
            A.PointsBlock polygon = new A.PointsBlock(m_polygon.Points.Length);
            ImGearRectangle imgRect = this.Bounds;
            for (int pointIndex = 0; pointIndex < this.NumberOfPoints; ++pointIndex)
            {
                polygon.F[pointIndex] = this.GetPoint(pointIndex);
                polygon.F[pointIndex].Offset(-imgRect.Left, -imgRect.Top);
            }
            // The block is attached under a name taken from a localized phrase, which gives the
            // constructor's loop a PointsBlock to find.
            aOutBO.GB(LocalizablePhrases.Get(4031), polygon);
        }

        //**************************************************************
        internal XML.ImGearARTPolygonXML XPolygon
        {
            get
            {
                // Returns the live backing object, not a copy, so changes made through it bypass
                // the access checks and the events.
                return m_polygon;
            }
        }

        //**************************************************************
        internal override object GetState()
        {
            // The state handed out is that same backing object, so it keeps reflecting later edits
            // to the mark.
            return XPolygon;
        }

        //**************************************************************
        internal override void Draw(A.MB aPC, Graphics displayGraphics)
        {
            // In bound-to-bitmap mode the polygon is drawn straight onto the target with origin
            // (0, 0), without the opacity matrix or highlighter blending.
            if (aPC.DrawContentsMode == A.DrawContentsMode.DrawBoundToBitmap)
            {
                this.RenderMarkPolygon(aPC, displayGraphics, new Point(0, 0));
            }
            else
            {
                // Get render rectangle.
                Rectangle imgRect = this.GetMarkBoundsRectangle(aPC);
                // In normal mode, points are drawn relative to this corner of the temporary
                // bitmap. Bound-to-bitmap mode passes (0, 0) and draws straight onto the target graphics.
                Point topLeftPoint = new Point(imgRect.Left, imgRect.Top);
                // Adjust the render rectangle with the invalidate rectangle.
                if ((aPC.Position != -1) && (aPC.DestinationRectangle != null))
                {
                    // Check whether intersects with the invalidate rectangle.
                    Rectangle invalidateRect = new Rectangle(aPC.DestinationRectangle.Left, aPC.DestinationRectangle.Top,
                                                   aPC.DestinationRectangle.Width, aPC.DestinationRectangle.Height);
                    // An invalidate rectangle is applied only when Position is not -1 and a
                    // destination rectangle exists; otherwise the whole padded bounds are painted.
                    if (imgRect.IntersectsWith(invalidateRect) == false)
                        return; // Nothing to paint.

                    // Intersected => adjust.
                    imgRect.Intersect(invalidateRect);

                    // Need offset the rendered points according to updatable rectangle.
                    topLeftPoint = new Point(imgRect.Left, imgRect.Top);
                }

                // Render the polygon to a bitmap first.
                using (Bitmap polygonBitmap = new Bitmap(imgRect.Width, imgRect.Height))
                {
                    // The temporary bitmap has the size of the clipped rectangle, and
                    // RenderMarkPolygon shifts points by topLeftPoint, so only the visible part is
                    // drawn.
                    using (Graphics polygonBitmapGraphics = Graphics.FromImage(polygonBitmap))
                    {
                        // A new ColorMatrix starts as the identity, so Matrix33, the alpha scale,
                        // is the only factor changed below.
                        ColorMatrix matrix = new ColorMatrix();
                        // A highlighter draws fully opaque here, because its see-through look
                        // comes from HighlighterBlender mixing it with the underlying image.
                        // Otherwise Opacity, in the range 0..255, scales alpha; for example, 128
                        // gives about 0.50.
                        if (this.IsHighlighter)
                        {
                            // Specifiy transparency factor 100% at color matrix.
                            matrix.Matrix33 = 1F;
                        }
                        else
                        {
                            // Specify border transparency factor at color matrix.
                            matrix.Matrix33 = ((float)this.XPolygon.Opacity) / 255.0F;
                        }

                        // Create ImageAttributes object to specify the opacity.
                        ImageAttributes imgAttributes = new ImageAttributes();
                        // These attributes apply only in the DrawImage calls below, so the fill
                        // and border colors, which are drawn at alpha 255, are scaled at
                        // compositing time.
                        imgAttributes.SetColorMatrix(matrix, ColorMatrixFlag.Default,
                                                             ColorAdjustType.Bitmap);

                        // Draw mark polygon on bitmap.
                        RenderMarkPolygon(aPC, polygonBitmapGraphics, topLeftPoint);

                        //Merging the bitmap on display graphics.
                        if (this.XPolygon.IsHighlighter)
                        {
                            // The blended bitmap is created inside the blender's using block but
                            // kept alive past it, and disposed by the second using after it is
                            // drawn.
                            Bitmap blendedPolygonBitmap = null;
                            using (HighlighterBlender blender = new HighlighterBlender(
                                aPC.Host,  new System.Drawing.Rectangle(imgRect.Left, imgRect.Top, imgRect.Width, imgRect.Height), 
                                aPC.DisplayBackground))
                            {
                                // The blender is given the host, the same clipped rectangle and
                                // the display background, so its output lines up with the area
                                // being painted.
                                blendedPolygonBitmap = blender.Blend(polygonBitmap);
                            }
                            using (blendedPolygonBitmap)
                            {
                                // The whole source bitmap is drawn into imgRect, so a source pixel
                                // maps one-to-one onto a target pixel.
                                displayGraphics.DrawImage(blendedPolygonBitmap, imgRect, 0, 0,
                                                          imgRect.Width, imgRect.Height,
                                                          GraphicsUnit.Pixel, imgAttributes);
                            }
                        }
                        else
                        {
                            displayGraphics.DrawImage(polygonBitmap, imgRect, 0, 0, imgRect.Width, imgRect.Height,
                                                      GraphicsUnit.Pixel, imgAttributes);
                        }
                    }
                }
            }
        }

        #endregion

        #region Private event handlers

        //**************************************************************
        private void border_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a wrapper whose Line is still the current border is honored. Wrappers left over
            // from earlier Border reads, or from a replaced border, are ignored.
            if ((object)((ImGearARTBorder)sender).Line == (object)m_polygon.Border)
            {
                A.IPolygonMarkChangeTracker internalData = m_polygon.Mark.InternalData as A.IPolygonMarkChangeTracker;
                if (null != internalData)
                {
                    internalData.IsBorderChanged = true;
                }
                this.OnPropertyChanged(LocalizablePhrases.Get(2289));
            }
        }

        //**************************************************************
        private void border_ARTPropertyChanged(object sender, ImGearARTPropertyChangedEventArgs e)
        {
            // Same stale-wrapper check as the plain handler, but this one forwards the old and new
            // values from the inner event.
            if ((object)((ImGearARTBorder)sender).Line == (object)m_polygon.Border)
            {
                A.IPolygonMarkChangeTracker internalData = m_polygon.Mark.InternalData as A.IPolygonMarkChangeTracker;
                if (null != internalData)
                {
                    internalData.IsBorderChanged = true;
                }
                // The reported name is a localized prefix followed by the border's own property
                // name, so handlers can tell which border field changed.
                this.OnPropertyChanged(LocalizablePhrases.Get(2302) + e.PropertyName, e.OldPropertyValue, e.NewPropertyValue);
            }
        }

        #endregion

        #region Rendering

        //**************************************************************
        void RenderMarkPolygon(A.MB aPC, Graphics aOutDisplayGraphics, Point aPointBase)
        {
            // Rendering points.
            Point[] points = new Point[m_polygon.Points.Length + 1];
            // The array has one extra slot, which receives a copy of the first point, so DrawLines
            // also draws the closing edge. Three vertices give four entries.
            for (int index = 0; index < m_polygon.Points.Length; ++index)
            {
                ImGearPoint pt = A.F.CreatePoint(m_polygon.Points[index].X, m_polygon.Points[index].Y);
                points[index] = GetRenderedPoint(aPC.Context, aPointBase, pt);
            }
            // Without this repeated first point the border would stay open between the last and
            // first vertex.
            points[m_polygon.Points.Length] = points[0];

            // Render polygon.
            if (null != this.FillColor)
            {
                // Fill and border are drawn at alpha 255. Transparency comes only from the
                // ImageAttributes used when Draw composites the bitmap.
                SolidBrush fillBrush = new SolidBrush(aPC.CreateColor(255,
                                                              (int)this.FillColor.Red,
                                                              (int)this.FillColor.Green,
                                                              (int)this.FillColor.Blue));
                // FillPolygon gets the same closed point array, and the repeated point adds no
                // area.
                aOutDisplayGraphics.FillPolygon(fillBrush, points, this.FillRule == ImGearARTFillRule.NonZero
                                                                    ? System.Drawing.Drawing2D.FillMode.Winding
                                                                    : System.Drawing.Drawing2D.FillMode.Alternate);
            }
            // The border is skipped when it is missing, has no color, or has zero width. Its pen
            // width is taken from aPC.Context.V of the stored width.
            if ((this.Border != null) && (null != this.Border.Color))
            {
                if (this.Border.Width != 0)
                {
                    float borderWidthPx = aPC.Context.V(this.Border.Width);
                    Pen borderPen = new Pen(aPC.CreateColor(255,
                                                    (int)this.Border.Color.Red,
                                                    (int)this.Border.Color.Green,
                                                    (int)this.Border.Color.Blue),
                                              borderWidthPx);
                    // A join style other than Miter or Round leaves the pen's default join and
                    // caps.
                    switch (this.JoinStyle)
                    {
                        case ImGearARTJoinStyle.Miter:
                        {
                            borderPen.LineJoin = System.Drawing.Drawing2D.LineJoin.Miter;
                            borderPen.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
                            borderPen.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
                            borderPen.DashCap = System.Drawing.Drawing2D.DashCap.Flat;
                            break;
                        }
                        case ImGearARTJoinStyle.Round:
                        {
                            borderPen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
                            borderPen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                            borderPen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                            borderPen.DashCap = System.Drawing.Drawing2D.DashCap.Round;
                            break;
                        }
                    }
                    // The dash pattern is applied after the caps, so a dashed Round border also
                    // gets round dash ends.
                    ImGearARTBorder.DASHSTYLE(borderPen, this.Border.Style);
                    aOutDisplayGraphics.DrawLines(borderPen, points);
                }
            }
        }
        //**************************************************************
        Rectangle GetMarkBoundsRectangle(A.MB aInPC)
        {
            // Reads SelectionPoints on every loop step, and each read rebuilds the list, so the
            // cost grows with the square of the point count.
            Point[] points = new Point[this.SelectionPoints.Count];
            for (int index = 0; index < this.SelectionPoints.Count; ++index)
            {
                points[index] = aInPC.Context.T(this.SelectionPoints[index]);
            }
            // Seeds the extremes from point 0, so a mark with no points throws here.
            int left = points[0].X, top = points[0].Y, right = left, bottom = top;
            for (int index = 0; index < points.Length; ++index)
            {
                left = Math.Min(left, points[index].X);
                top = Math.Min(top, points[index].Y);
                right = Math.Max(right, points[index].X);
                bottom = Math.Max(bottom, points[index].Y);
            }

            // Determine by border width.
            int borderSize = 1;
            if ((this.Border != null))
            {
                if (this.Border.Width > 0)
                {
                    borderSize = aInPC.Context.V(this.Border.Width);
                }
            }
            // Pads each side by three border sizes. With x from 10 to 50 and borderSize 2, left
            // becomes 4, right becomes 56, and the width is 56 - 4 + 1 = 53, since both ends are
            // inclusive.
            left -= 3 * borderSize;
            top -= 3 * borderSize;
            right += 3 * borderSize;
            bottom += 3 * borderSize;
            return new Rectangle(left, top, right - left + 1, bottom - top + 1);
        }

        //**************************************************************
        static Point GetRenderedPoint(A.Q pageRender, Point renuderingTL, ImGearPoint imgPoint)
        {
            // Bitmap rendering.
            Point renderedPoint = pageRender.T(imgPoint);
            // Subtracting the render origin places points in the temporary bitmap's coordinates.
            // If T yields (120, 80) and the origin is (100, 70), the point is drawn at (20, 10).
            renderedPoint.X = renderedPoint.X - renuderingTL.X;
            renderedPoint.Y = renderedPoint.Y - renuderingTL.Y;
            return renderedPoint;
        }
        #endregion

        #region Printing

        //**************************************************************
        internal override void Draw(A.IMarkRenderer aInPC, A.K aInOutTrans, A.G aPrinter)
        {
            // Printing goes entirely to the given renderer, and nothing is drawn when none is
            // supplied.
            if (aInPC != null)
            {
                aInPC.Draw(this, aInOutTrans, aPrinter);
            }
        }
        #endregion

        #region Render update

        //**************************************************************
        internal override void VersionInitialize(ImGearARTMarkType markType)
        {
            // Sets only the stored type int that the Type getter casts back.
            m_polygon.Mark.Type = (int)markType;
        }

        //**************************************************************
        internal override void ResetState()
        {
            // Refreshes the stored bounds from the current points before the state is captured,
            // because Move changes the stored bounds while Rotate, Flip and Scale leave them
            // alone.
            if (m_polygon != null)
            {
                m_polygon.Bounds = A.F.CreateXMLRect(this.Bounds);
            }
            if (m_polygon != null && m_polygon.Mark != null)
            {
                // User data and its attributes are written into the XML mark so the captured
                // object carries them.
                m_polygon.Mark.UserData = GetUserData();
                WriteUserDataAttributes(m_polygon.Mark);
            }
        }

        //**************************************************************
        internal override void ApplyState(A.NB aInMP)
        {
            // The user data is cleared, and read back below when the restored mark carries some.
            m_UserData = null;

            // Restore user data.
            if (m_polygon != null)
            {
                // A null mark, null user data or empty user data leaves the mark with no user data
                // after ApplyState.
                if (m_polygon.Mark != null && m_polygon.Mark.UserData != null)
                {
                    // User data and its attributes are restored only when user data is present and
                    // not empty.
                    if (m_polygon.Mark.UserData.Length > 0)
                    {
                        SetUserData(m_polygon.Mark.UserData);
                        SetUserDataAttributes(m_polygon.Mark);
                    }
                }
            }
        }

        //**************************************************************
        internal override ImGearARTMarkHitTest HitTest(
            ImGearDoublePoint aInTestPoint, A.K aInTrans, A.G aInPrinter, bool aInForProcessing)
        {
            // Make hit test.
            if (ImGearARTPage.MarkRenderer != null)
            {
                // Hit testing goes to the page's shared static renderer; with no renderer set,
                // every point counts as OUTSIDE.
                return ImGearARTPage.MarkRenderer.HitTest(
                    this, aInTestPoint, aInTrans, aInPrinter, aInForProcessing);
            }
            return ImGearARTMarkHitTest.OUTSIDE;
        }
        #endregion

        #region ImGearARTMark operations

        //**************************************************************
        public override void Move(int offsetX, int offsetY)
        {
            // Needs Move rights. Each stored point object is changed in place, and the stored
            // bounds are shifted by the same offset, so they stay consistent without ResetState.
            CheckAccessRights(ImGearARTAccessRights.Move);
            m_polygon.Bounds.X += offsetX;
            m_polygon.Bounds.Y += offsetY;
            foreach (XML.ImGearARTXMLpoint xmlPoint in m_polygon.Points)
            {
                xmlPoint.X = xmlPoint.X + offsetX;
                xmlPoint.Y = xmlPoint.Y + offsetY;
            }
            A.IPolygonMarkChangeTracker internalData = m_polygon.Mark.InternalData as A.IPolygonMarkChangeTracker;
            if (null != internalData)
            {
                internalData.IsPointChanged = true;
            }
            // One PropertyChanged for the whole move, then OnMarkMoved; PointChanged is not raised
            // per point.
            OnPropertyChanged(LocalizablePhrases.Get(1751));

            // Make all notifications
            this.OnMarkMoved(offsetX, offsetY);
        }

        //**************************************************************
        public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
        {
            // No rights check here. Every point is replaced by its rotated copy, and the stored
            // bounds are left as they were until ResetState recomputes them.
            for (int i = 0; i < m_polygon.Points.Length; ++i)
            {
                ImGearPoint center2 = ImGearARTMark.RotatePointCounterClockwise(center, A.F.CreatePoint(m_polygon.Points[i]), rotationAngle);
                m_polygon.Points[i] = A.F.CreateXMLpoint(center2);
            }

            A.IPolygonMarkChangeTracker internalData = m_polygon.Mark.InternalData as A.IPolygonMarkChangeTracker;
            if (null != internalData)
            {
                internalData.IsPointChanged = true;
            }
            OnPropertyChanged(LocalizablePhrases.Get(1751));

            // Make all notifications
            this.OnMarkRotated(center, rotationAngle);
        }

        //**************************************************************
        public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
        {
            // Same pattern as Rotate, but mirrors every point about the center with the given flip
            // mode.
            for (int i = 0; i < m_polygon.Points.Length; ++i)
            {
                ImGearPoint center2 = ImGearARTMark.FlipPoint(center, A.F.CreatePoint(m_polygon.Points[i]), flipMode);
                m_polygon.Points[i] = A.F.CreateXMLpoint(center2);
            }

            A.IPolygonMarkChangeTracker internalData = m_polygon.Mark.InternalData as A.IPolygonMarkChangeTracker;
            if (null != internalData)
            {
                internalData.IsPointChanged = true;
            }
            OnPropertyChanged(LocalizablePhrases.Get(1751));

            // Make all notifications
            this.OnMarkFlipped(center, flipMode);
        }

        //**************************************************************
        public override void Scale(double scaleX, double scaleY)
        {
            // The grouped history entry is closed only if this call was the one that opened it, so
            // an outer grouping stays in place.
            bool suspendProp = this.BeginChange();
            // Going through SetPoint means every point needs Resize rights and raises its own
            // PointChanged inside the change bracket.
            for (int i = 0; i < m_polygon.Points.Length; ++i)
            {
                this.SetPoint(i, ImGearARTMark.ScalePoint(A.F.CreatePoint(m_polygon.Points[i]), scaleX, scaleY));
            }
            if (m_polygon.Border != null)
            {
                // The new border width is computed from the stored width and both factors, then
                // set through a fresh border wrapper.
                this.Border.Width = ImGearARTMark.EnlargeLine((int)m_polygon.Border.Width, scaleX, scaleY);
            }
            if (suspendProp)
            {
                this.EndChange();
            }

            // Make all notifications
            this.OnMarkScaled(scaleX, scaleY);
        }

        //**************************************************************
        public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
        {
            // borderWidth counts as 0 when the border has no color, matching RenderMarkPolygon,
            // which skips such a border.
            A.N display = new A.N(pageDisplay);

            int borderWidth = ((Border != null && Border.Color != null) ? Border.Width : 0);
            // Miter joins pair with flat caps and all other join styles with round caps, as in the
            // pen setup in RenderMarkPolygon.
            ImGearARTCapStyle cap = (ImGearARTCapStyle)((this.JoinStyle == ImGearARTJoinStyle.Miter) ? ImGearARTCapStyle.Flat : ImGearARTCapStyle.Round);

            if (this.FillColor != null || this.Border != null)
            {
                // Runs from 0 to the point count inclusive and reads Points[1], so at least two
                // points are needed. With four points the calls are F(p0,p1), G(p1,p0,p2),
                // G(p2,p1,p3), G(p3,p2,p0), then F(p0,p3).
                for (int i = 0; i <= this.Points.Length; ++i)
                {
                    if (i == 0)
                    {
                        display.F(this.Points[0], this.Points[1], borderWidth, cap);
                    }
                    else if (i == this.Points.Length)
                    {
                        display.F(this.Points[0], this.Points[i - 1], borderWidth, cap);
                    }
                    else if (i == this.Points.Length - 1)
                    {
                        display.G(this.Points[i], this.Points[i - 1], this.Points[0], borderWidth, this.JoinStyle);
                    }
                    else
                    {
                        display.G(this.Points[i], this.Points[i - 1], this.Points[i + 1], borderWidth, this.JoinStyle);
                    }
                }
            }

            // The selection handles and the bounds are passed in after the outline, and display.C
            // returns the combined result.
            display.H(this.SelectionType, this.SelectionPoints, 4, this.Bounds, 4);

            return display.C();
        }
        #endregion
    }
}
