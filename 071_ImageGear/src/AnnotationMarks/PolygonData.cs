/*
 * Keeps one polyline or polygon annotation in an ImGearARTPolylineXML object and exposes its
 * points, line, fill, arrow-head, cap and join settings through getters and setters that check
 * access first. Each public getter calls Validate with read access. Each attribute setter checks
 * edit access, compares against the stored value and, only on a change, calls its own method on
 * the mark's InternalData when that implements IBoolProperties, then raises OnAttributeChanged
 * with the old and new values. Point edits go through SetPoint, AddPoint and
 * OnPositionChanged(startIndex, count), which raise PointChanged, PointAdded and PointsRemoved
 * instead. FillData and the FileHeader constructor convert to and from a header whose point record
 * holds coordinates relative to the bounds' top-left corner.
 */
namespace AnnotationMarks
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using ImageGear.ART.XML;
    using ImageGear.Core;
    using Palettes;
    using Annotations;
    using Annotations.Attributes;
    using AnnotationCollections;
    using AnnotationModels;
    using Resources;
    using AccessFlags = Annotations.Attributes.AccessFlags;

    /// <summary>
    /// The polyline field is the whole state of the mark. Every getter reads it and every setter
    /// writes it, so replacing the field in a constructor changes all attributes at once.
    /// </summary>
    internal class PolygonData : HistoryActions.Mark, IDrawingAttributes
    {
        /// <summary>
        /// Field initializers run before any constructor body. That lets the container constructor
        /// borrow StartHead and EndHead from this default before replacing it. The point-array
        /// constructors overwrite it with a second fresh default.
        /// </summary>
        private ImGearARTPolylineXML polyline = ArtPageConverter.CreateDefaultPolylineXml();

        #region Events

        /// <exclude/>
        public event CallbackHandler PointAdded;

        /// <exclude/>
        public event CallbackHandler PointChanged;

        /// <exclude/>
        public event ReferenceChangedHandler PointsRemoved;

        /// <exclude/>
        protected void OnPointAdded(PointEventArgs args)
        {
            // The event is raised only when a handler is attached, and the sender is always this
            // mark; the other two raisers below follow the same shape.
            if (this.PointAdded != null)
            {
                this.PointAdded(this, args);
            }
        }

        /// <exclude/>
        protected void OnPointChanged(PointEventArgs args)
        {
            if (this.PointChanged != null)
            {
                this.PointChanged(this, args);
            }
        }

        /// <exclude/>
        protected void OnPointsRemoved(PayloadEventArgs args)
        {
            if (this.PointsRemoved != null)
            {
                this.PointsRemoved(this, args);
            }
        }

        /// <exclude/>
        public override bool IsVisible()
        {
            // Like every getter in this class, the read is preceded by Validate with read access.
            this.Validate(AccessFlags.ReadAccess());
            return this.polyline.Mark.Visible;
        }

        /// <exclude/>
        public override void SetVisible(bool value)
        {
            this.Validate(AccessFlags.EditAccess());
            // Only a real change goes on, so setting the current value raises no
            // OnAttributeChanged event.
            if (this.polyline.Mark.Visible != value)
            {
                // The old value is read through IsVisible before the assignment, which checks read
                // access on top of the edit check above.
                bool oldValue = this.IsVisible();
                this.polyline.Mark.Visible = value;

                IBoolProperties properties = this.polyline.Mark.InternalData as IBoolProperties;

                // The as-cast yields null both for a null InternalData and for an object that does
                // not implement IBoolProperties, so the call is skipped in either case.
                if (properties != null) properties.r(true);

                this.OnAttributeChanged(ResourceStrings.EI(), oldValue, value);
            }
        }

        /// <exclude/>
        public override ConversionCode GetKind()
        {
            this.Validate(AccessFlags.ReadAccess());
            // Mark.Type is an int cast straight to ConversionCode, and enum casts do not check
            // that the number names a defined member.
            return (ConversionCode)this.polyline.Mark.Type;
        }

        /// <exclude/>
        public override ImGearRectangle GetBounds()
        {
            this.Validate(AccessFlags.ReadAccess());
            // Starts from a zero-size rectangle at point 0, so an empty Points array makes
            // GetPoint(0) throw an index error. With points (10,20), (30,5) and (15,40), the
            // rectangle starts at (10,20,0,0) and Join is applied with (30,5) and then (15,40).
            ImGearPoint pt = this.GetPoint(0);
            ImGearRectangle rect = new ImGearRectangle(pt.X, pt.Y, 0, 0);
            for (int i = 1; i < this.Points().Count; i++)
            {
                rect.Join(this.GetPoint(i));
            }

            return rect;
        }

        /// <exclude/>
        public override DataFormat State()
        {
            this.Validate(AccessFlags.ReadAccess());
            // Returns a fixed DataFormat member whatever the mark holds.
            return DataFormat.a;
        }

        /// <exclude/>
        public override ReadOnlyCollection<ImGearPoint> Points()
        {
            this.Validate(AccessFlags.ReadAccess());
            // A new list is copied from GetZOrder and wrapped in a new ReadOnlyCollection, so
            // callers cannot change the stored array through it. Each call allocates afresh, and
            // Count always equals the Points array length.
            return new ReadOnlyCollection<ImGearPoint>(new List<ImGearPoint>(this.GetZOrder()));
        }
        #endregion


        #region Appearance


        /// <exclude/>
        public bool IsHighlighter()
        {
            this.Validate(AccessFlags.ReadAccess());
            return this.polyline.IsHighlighter;
        }

        /// <exclude/>
        public void SetHighlighter(bool value)
        {
            this.Validate(AccessFlags.EditAccess());
            if (this.polyline.IsHighlighter != value)
            {
                bool oldValue = this.IsHighlighter();
                this.polyline.IsHighlighter = value;

                this.OnAttributeChanged(ResourceStrings.VP(), oldValue, value);
            }

        }

        /// <exclude/>
        public ImGearPoint GetPoint(int index)
        {
            this.Validate(AccessFlags.ReadAccess());
            // The index is not checked here; an index outside the Points array throws from the
            // array access itself.
            return ArtPageConverter.ToPoint(this.polyline.Points[index]);
        }

        /// <exclude/>
        public void SetPoint(int index, ImGearPoint point)
        {
            // Needs layout access, unlike the attribute setters, which need edit access. It has no
            // equality check, so PointChanged fires even when the point is unchanged, and Bounds
            // is not updated.
            this.Validate(AccessFlags.LayoutAccess());
            // The old point is captured before it is overwritten so the event can carry both
            // values.
            ImGearPoint oldValue = this.GetPoint(index);
            this.polyline.Points[index] = ArtPageConverter.ToPointXml(point);

            IBoolProperties properties = this.polyline.Mark.InternalData as IBoolProperties;

            // S(true) is the call made by every method here that changes point positions:
            // SetPoint, AddPoint, OnPositionChanged, MoveTo, Rotate and Flip. Scale reaches it
            // through SetPoint.
            if (properties != null) properties.S(true);

            // By the time listeners see the index with the old and new point, the new value is
            // already stored.
            this.OnPointChanged(new IndexedPointEventArgs(index, oldValue, point, this));
        }
        #endregion

        /// <summary>
        /// Wraps an existing polyline object and fills any missing StartHead or EndHead from the
        /// default made by the field initializer. The head getters and setters dereference both
        /// heads without null checks.
        /// </summary>
        internal PolygonData(ImGearARTPolylineXML container)
            : base(ConversionCode.g)
        {
            if (container.StartHead == null)
            {
                container.StartHead = this.polyline.StartHead;
            }

            if (container.EndHead == null)
            {
                container.EndHead = this.polyline.EndHead;
            }

            // From here on the mark reads and writes the container object itself, so other holders
            // of that object see every change.
            this.polyline = container;
        }

        /// <summary>
        /// Writes the mark into a FileHeader. The bounds come from the stored Bounds, the line
        /// color goes to Palette, the width to ValueC and the style number to ValueD. ValueA
        /// carries a flag, and a point record is added under the name returned by
        /// ResourceStrings.Rb().
        /// </summary>
        internal override void FillData(FileHeader header)
        {
            header.Bounds = ArtPageConverter.ToRectangle(this.polyline.Bounds);

            header.Palette = new ImGearRGBQuad(this.GetLineColor());
            header.ValueC = this.GetLineWidth();
            header.ValueD = (int)this.GetLineStyle();

            // ValueA has two meanings. Unlicensed, it is set to 1 when opacity is below 255 and is
            // otherwise left as the header had it. Licensed, it is 1 or 0 from the highlighter
            // flag. The header constructor reads it back the same way.
            if (!this.IsLicensed())
            {
                if (this.GetOpacity() < 255)
                {
                    header.ValueA = 1;
                }
            }
            else
            {
                header.ValueA = this.IsHighlighter() ? (byte)1 : (byte)0;
            }

            // Sized from the Points array length, which equals the Points().Count used by the loop
            // below.
            PointArrayRecord points = new PointArrayRecord(this.polyline.Points.Length);

            // Points are stored relative to the top-left of the points' bounding rectangle. With
            // Left 10 and Top 5, point (30,20) is offset by (-10,-5) and written as (20,15).
            ImGearRectangle antBounds = this.GetBounds();

            for (int k = 0; k < this.Points().Count; k++)
            {
                points.Points[k] = this.GetPoint(k);
                points.Points[k].Offset(-antBounds.Left, -antBounds.Top);
            }

            header.AddEntry(ResourceStrings.Rb(), points);
        }

        /// <summary>
        /// Rebuilds a mark from a header made by FillData. Each stored point is offset by the
        /// header bounds' Left and Top, so (20,15) with Left 10 and Top 5 comes back as (30,20).
        /// That restores the original points when the saved Bounds matched GetBounds, which Reset
        /// makes true.
        /// </summary>
        internal PolygonData(FileHeader header)
            : base(ConversionCode.g)
        {
            this.polyline.Bounds =
                ArtPageConverter.ToRectXml(header.Bounds);

            // If the header holds no PointArrayRecord, the mark keeps these two default points.
            this.polyline.Points = new ImGearARTXMLpoint[2];
            this.polyline.Points[0] = ArtPageConverter.CreatePointXml();
            this.polyline.Points[1] = ArtPageConverter.CreatePointXml();

            IImGearRGBQuad backColor;
            // FillData writes only the line color to Palette, so on reading it becomes both the
            // fill color and the line color.
            this.SetFillColor(backColor = header.Palette);
            this.SetLineColor(backColor);
            this.SetLineWidth(header.ValueC);
            // ValueD holds the style number written by FillData and is cast back without a range
            // check.
            this.SetLineStyle((PaperSize)header.ValueD);

            ImGearRectangle boundsRect = header.Bounds;

            // Mirrors FillData. Licensed, ValueA becomes the highlighter flag, and cap and join
            // get fixed values. Unlicensed, a nonzero ValueA sets opacity to FileHeader.MaxEntries
            // and leaves the highlighter flag alone.
            if (this.IsLicensed())
            {
                this.SetCapStyle(Role.RoleDefault);
                this.SetJoinStyle(SortDirection.Backward);
                this.SetHighlighter(header.ValueA != 0);
            }
            else if (header.ValueA != 0)
            {
                this.SetOpacity(FileHeader.MaxEntries);
            }

            // Each PointArrayRecord in dns replaces the whole point array, so when there are
            // several records the last one wins.
            foreach (NamedRecord data in header.dns)
            {
                if (data.Record is PointArrayRecord)
                {
                    PointArrayRecord pointRecord = (PointArrayRecord)data.Record;

                    // The new array starts with null entries that SetPoint fills one by one,
                    // raising PointChanged once for each index.
                    this.polyline.Points = new ImGearARTXMLpoint[pointRecord.PointCount];
                    for (int index = 0; index < pointRecord.PointCount; index++)
                    {
                        ImGearPoint pt = pointRecord.Points[index];
                        pt.Offset(boundsRect.Left, boundsRect.Top);
                        this.SetPoint(index, pt);
                    }
                }
            }
        }

        /// <exclude/>
        public PolygonData(ImGearPoint[] points, IImGearRGBQuad backColor)
            : base(ConversionCode.g)
        {
            this.polyline = ArtPageConverter.CreateDefaultPolylineXml();
            this.polyline.Points = new ImGearARTXMLpoint[points.Length];

            ImGearRectangle rect =
                new ImGearRectangle(points[0].X, points[0].Y, 0, 0);

            for (int i = 0; i < points.Length; i++)
            {
                this.polyline.Points[i] = ArtPageConverter.ToPointXml(points[i]);
                rect.Join(points[i]);
            }

            // Bounds is set once from the input. SetPoint, AddPoint, Rotate and Flip leave it
            // alone; MoveTo shifts it and Reset recomputes it from the points.
            this.polyline.Bounds = ArtPageConverter.ToRectXml(rect);

            // Cap and join styles are set only under a license; otherwise the default polyline's
            // values stay.
            if (this.IsLicensed())
            {
                this.SetCapStyle(Role.RoleDefault);
                this.SetJoinStyle(SortDirection.Backward);
            }

            IImGearRGBQuad backColorXML;
            this.SetFillColor(backColorXML = backColor);
            this.SetLineColor(backColorXML);
        }

        /// <exclude/>
        public PolygonData(ImGearPoint[] points, IImGearRGBQuad color, PaperSize lineStyle, int lineWidth, int opacity, bool closed)
            : base(ConversionCode.g)
        {
            this.polyline = ArtPageConverter.CreateDefaultPolylineXml();
            this.polyline.Points = new ImGearARTXMLpoint[points.Length];

            ImGearRectangle rect =
                new ImGearRectangle(points[0].X, points[0].Y, 0, 0);

            for (int i = 0; i < points.Length; i++)
            {
                this.polyline.Points[i] = ArtPageConverter.ToPointXml(points[i]);
                rect.Join(points[i]);
            }

            this.polyline.Bounds = ArtPageConverter.ToRectXml(rect);

            IImGearRGBQuad backColorXML;
            this.SetFillColor(backColorXML = color);
            this.SetLineColor(backColorXML);
            this.SetLineStyle(lineStyle);
            this.SetLineWidth(lineWidth);
            this.SetOpacity(opacity);
            this.SetClosed(closed);

            if (this.IsLicensed())
            {
                this.SetCapStyle(Role.RoleDefault);
                this.SetJoinStyle(SortDirection.Backward);
            }
        }

        /// <exclude/>
        public PolygonData(ImGearPoint[] points, IImGearRGBQuad color, PaperSize lineStyle, int lineWidth, int opacity, bool closed, IImGearRGBQuad fillColor, Threshold headStart, int startHeadAngle, int startHeadLength, Threshold headEnd, int endHeadAngle, int endHeadLength)
            : base(ConversionCode.g)
        {
            this.polyline = ArtPageConverter.CreateDefaultPolylineXml();
            this.polyline.Points = new ImGearARTXMLpoint[points.Length];

            ImGearRectangle rect =
                new ImGearRectangle(points[0].X, points[0].Y, 0, 0);

            for (int i = 0; i < points.Length; i++)
            {
                this.polyline.Points[i] = ArtPageConverter.ToPointXml(points[i]);
                rect.Join(points[i]);
            }

            this.polyline.Bounds = ArtPageConverter.ToRectXml(rect);

            if (this.IsLicensed())
            {
                this.SetCapStyle(Role.RoleDefault);
                this.SetJoinStyle(SortDirection.Backward);
            }

            this.SetLineColor(color);
            this.SetLineStyle(lineStyle);
            this.SetLineWidth(lineWidth);
            this.SetOpacity(opacity);
            this.SetClosed(closed);
            this.SetFillColor(fillColor);
            this.SetStartHeadType(headStart);
            this.SetStartHeadAngle(startHeadAngle);
            this.SetStartHeadLength(startHeadLength);
            this.SetEndHeadType(headEnd);
            this.SetEndHeadAngle(endHeadAngle);
            this.SetEndHeadLength(endHeadLength);
        }

        #region Properties

        /// <exclude/>
        public int GetLineWidth()
        {
            this.Validate(AccessFlags.ReadAccess());
            // The stored width is returned through an int cast, and SetLineWidth compares through
            // the same cast.
            return (int)this.polyline.Line.Width;
        }


        /// <exclude/>
        public void SetLineWidth(int value)
        {

            this.Validate(AccessFlags.EditAccess());

            if ((int)this.polyline.Line.Width != (int)value)
            {
                int oldValue = this.GetLineWidth();
                this.polyline.Line.Width = (int)value;

                IBoolProperties properties = this.polyline.Mark.InternalData as IBoolProperties;

                // Each setter in this region calls its own single-letter method on
                // IBoolProperties: T here, t for style, V for fill, u for opacity, and so on. A
                // new attribute therefore needs its own call rather than a copied one.
                if (properties != null) properties.T(true);

                this.OnAttributeChanged(ResourceStrings.Ep(), oldValue, value);
            }
        }


        /// <exclude/>
        public PaperSize GetLineStyle()
        {
            this.Validate(AccessFlags.ReadAccess());
            return (PaperSize)this.polyline.Line.Style;
        }


        /// <exclude/>
        public void SetLineStyle(PaperSize value)
        {
            this.Validate(AccessFlags.EditAccess());

            if ((int)this.polyline.Line.Style != (int)value)
            {
                PaperSize oldValue = this.GetLineStyle();
                this.polyline.Line.Style = (int)value;

                IBoolProperties properties = this.polyline.Mark.InternalData as IBoolProperties;

                if (properties != null) properties.t(true);

                this.OnAttributeChanged(ResourceStrings.Rd(), oldValue, value);
            }
        }


        /// <exclude/>
        public IImGearRGBQuad GetFillColor()
        {
            this.Validate(AccessFlags.ReadAccess());
            return ArtPageConverter.ToRgbQuad(this.polyline.FillColor);
        }


        /// <exclude/>
        public void SetFillColor(IImGearRGBQuad value)
        {

            this.Validate(AccessFlags.EditAccess());
            ImGearARTXMLrgb rgb = ArtPageConverter.ToRgbXml(value);

            // Both sides are cast to object, so this is a reference comparison with an object
            // ToRgbXml has just built. Two equal colors held in different objects count as a
            // change.
            if ((object)this.polyline.FillColor != (object)rgb)
            {
                IImGearRGBQuad oldValue = this.GetFillColor();

                this.polyline.FillColor = rgb;

                IBoolProperties properties = this.polyline.Mark.InternalData as IBoolProperties;

                if (properties != null) properties.V(true);

                // The event carries the caller's IImGearRGBQuad as the new value and, as the old
                // value, the conversion of the XML color that was stored before.
                this.OnAttributeChanged(ResourceStrings.Vv(), oldValue, value);
            }
        }


        /// <exclude/>
        public int GetOpacity()
        {
            this.Validate(AccessFlags.ReadAccess());
            return (int)this.polyline.Opacity;
        }


        /// <exclude/>
        public void SetOpacity(int value)
        {
            this.Validate(AccessFlags.EditAccess());

            if ((int)this.polyline.Opacity != (int)value)
            {
                int oldValue = this.GetOpacity();
                this.polyline.Opacity = value;
                IBoolProperties properties = this.polyline.Mark.InternalData as IBoolProperties;

                if (properties != null) properties.u(true);

                this.OnAttributeChanged(ResourceStrings.lZ(), oldValue, value);
            }
        }


        /// <exclude/>
        public bool IsClosed()
        {
            this.Validate(AccessFlags.ReadAccess());
            return this.polyline.Closed;
        }


        /// <exclude/>
        public void SetClosed(bool value)
        {
            this.Validate(AccessFlags.EditAccess());

            if (this.polyline.Closed != value)
            {
                bool oldValue = this.IsClosed();
                this.polyline.Closed = value;

                IBoolProperties properties = this.polyline.Mark.InternalData as IBoolProperties;

                if (properties != null) properties.U(true);

                this.OnAttributeChanged(ResourceStrings.Vr(), oldValue, value);
            }
        }


        /// <exclude/>
        public Threshold GetStartHeadType()
        {
            this.Validate(AccessFlags.ReadAccess());
            // StartHead is dereferenced without a null check; the container constructor fills it
            // when it is missing.
            return (Threshold)this.polyline.StartHead.Type;
        }


        /// <exclude/>
        public void SetStartHeadType(Threshold value)
        {
            this.Validate(AccessFlags.EditAccess());

            if ((int)this.polyline.StartHead.Type != (int)value)
            {
                Threshold oldValue = this.GetStartHeadType();
                // Type is stored as a byte, so under the default unchecked arithmetic an enum
                // value above 255 keeps only its low 8 bits.
                this.polyline.StartHead.Type = (byte)(int)value;

                IBoolProperties properties = this.polyline.Mark.InternalData as IBoolProperties;

                if (properties != null) properties.Y(true);

                this.OnAttributeChanged(ResourceStrings.VW(), oldValue, value);
            }
        }


        /// <exclude/>
        public int GetStartHeadAngle()
        {
            this.Validate(AccessFlags.ReadAccess());
            return (int)this.polyline.StartHead.Angle;
        }


        /// <exclude/>
        public void SetStartHeadAngle(int value)
        {

            this.Validate(AccessFlags.EditAccess());

            if ((int)this.polyline.StartHead.Angle != (int)value)
            {
                int oldValue = this.GetStartHeadAngle();
                this.polyline.StartHead.Angle = (int)value;

                IBoolProperties properties = this.polyline.Mark.InternalData as IBoolProperties;

                if (properties != null) properties.X(true);

                this.OnAttributeChanged(ResourceStrings.Vw(), oldValue, value);
            }
        }


        /// <exclude/>
        public int GetStartHeadLength()
        {
            this.Validate(AccessFlags.ReadAccess());
            return (int)this.polyline.StartHead.Length;
        }


        /// <exclude/>
        public void SetStartHeadLength(int value)
        {

            this.Validate(AccessFlags.EditAccess());

            if ((int)this.polyline.StartHead.Length != (int)value)
            {
                int oldValue = this.GetStartHeadLength();
                this.polyline.StartHead.Length = (int)value;

                IBoolProperties properties = this.polyline.Mark.InternalData as IBoolProperties;

                if (properties != null) properties.x(true);

                this.OnAttributeChanged(ResourceStrings.VX(), oldValue, value);
            }
        }


        /// <exclude/>
        public Threshold GetEndHeadType()
        {
            this.Validate(AccessFlags.ReadAccess());
            return (Threshold)this.polyline.EndHead.Type;
        }


        /// <exclude/>
        public void SetEndHeadType(Threshold value)
        {
            this.Validate(AccessFlags.EditAccess());

            if ((int)this.polyline.EndHead.Type != (int)value)
            {
                Threshold oldValue = this.GetEndHeadType();
                // Same byte narrowing as for the start head.
                this.polyline.EndHead.Type = (byte)(int)value;

                IBoolProperties properties = this.polyline.Mark.InternalData as IBoolProperties;

                if (properties != null) properties.w(true);

                this.OnAttributeChanged(ResourceStrings.Vx(), oldValue, value);
            }
        }


        /// <exclude/>
        public int GetEndHeadAngle()
        {
            this.Validate(AccessFlags.ReadAccess());
            return (int)this.polyline.EndHead.Angle;
        }


        /// <exclude/>
        public void SetEndHeadAngle(int value)
        {

            this.Validate(AccessFlags.EditAccess());

            if ((int)this.polyline.EndHead.Angle != (int)value)
            {
                int oldValue = this.GetEndHeadAngle();
                this.polyline.EndHead.Angle = (int)value;

                IBoolProperties properties = this.polyline.Mark.InternalData as IBoolProperties;

                if (properties != null) properties.v(true);

                this.OnAttributeChanged(ResourceStrings.VY(), oldValue, value);
            }
        }


        /// <exclude/>
        public int GetEndHeadLength()
        {
            this.Validate(AccessFlags.ReadAccess());
            return (int)this.polyline.EndHead.Length;
        }


        /// <exclude/>
        public void SetEndHeadLength(int value)
        {
            this.Validate(AccessFlags.EditAccess());

            if ((int)this.polyline.EndHead.Length != (int)value)
            {
                int oldValue = this.GetEndHeadLength();
                this.polyline.EndHead.Length = (int)value;

                IBoolProperties properties = this.polyline.Mark.InternalData as IBoolProperties;

                if (properties != null) properties.W(true);

                this.OnAttributeChanged(ResourceStrings.Vy(), oldValue, value);
            }
        }


        /// <exclude/>
        public Role GetCapStyle()
        {
            this.Validate(AccessFlags.ReadAccess());
            return (Role)this.polyline.CapStyle;
        }


        /// <exclude/>
        public void SetCapStyle(Role value)
        {
            this.Validate(AccessFlags.EditAccess());

            // Converted to int once, so the comparison and the stored value use the same number.
            int style = (int)value;

            if ((int)this.polyline.CapStyle != (int)style)
            {
                Role oldValue = this.GetCapStyle();
                this.polyline.CapStyle = (int)style;

                IBoolProperties properties = this.polyline.Mark.InternalData as IBoolProperties;

                if (properties != null) properties.y(true);

                this.OnAttributeChanged(ResourceStrings.Vn(), oldValue, value);
            }
        }


        /// <exclude/>
        public SortDirection GetJoinStyle()
        {
            this.Validate(AccessFlags.ReadAccess());
            return (SortDirection)this.polyline.JoinStyle;
        }


        /// <exclude/>
        public void SetJoinStyle(SortDirection value)
        {

            this.Validate(AccessFlags.EditAccess());

            int style = (int)value;

            if ((int)this.polyline.JoinStyle != (int)style)
            {
                SortDirection oldValue = this.GetJoinStyle();
                this.polyline.JoinStyle = (int)style;

                IBoolProperties properties = this.polyline.Mark.InternalData as IBoolProperties;

                if (properties != null) properties.Z(true);

                this.OnAttributeChanged(ResourceStrings.vA(), oldValue, value);
            }
        }
        #endregion

        internal ImGearARTPolylineXML GetValueText()
        {
            // Returns the live polyline rather than a copy. Changes made through it skip Validate,
            // the IBoolProperties calls and every event.
            return this.polyline;
        }

        /// <exclude/>
        internal override object GetValueObject()
        {
            return this.GetValueText();
        }

        /// <exclude/>
        internal override void SetKind(ConversionCode kind)
        {
            // Writes Mark.Type directly, with no Validate and no event; GetKind reads it back by a
            // cast.
            this.polyline.Mark.Type = (int)kind;
        }

        /// <exclude/>
        public override void MoveTo(int dx, int dy)
        {
            // Needs style access rather than edit or layout access. Bounds and every point are
            // shifted in place, so for dx 5 and dy -3 a point (10,10) becomes (15,7).
            this.Validate(AccessFlags.StyleAccess());

            this.polyline.Bounds.X += (int)dx;
            this.polyline.Bounds.Y += (int)dy;

            foreach (ImGearARTXMLpoint p in this.polyline.Points)
            {
                p.X += (int)dx;
                p.Y += (int)dy;
            }

            IBoolProperties properties = this.polyline.Mark.InternalData as IBoolProperties;
            if (properties != null) properties.S(true);

            // One property-change notification covers all the shifted points; no PointChanged
            // fires for each point.
            this.RaisePropertyChanged(ResourceStrings.VO());

            // The base prefix matters because this class declares its own OnPositionChanged(int,
            // int), which removes points. Without the prefix, this call would remove dy points
            // starting at index dx.
            base.OnPositionChanged(dx, dy);
        }

        /// <exclude/>
        public override void Rotate(ImGearPoint ptOrig, ImGearRotationValues rot)
        {
            // Unlike MoveTo, Rotate calls no Validate. Each point is replaced by a new XML point
            // built from RotatePoint around ptOrig, and Bounds is left as it was.
            for (int i = 0; i < this.polyline.Points.Length; i++)
            {
                ImGearPoint pt1 = HistoryActions.Mark.RotatePoint(ptOrig, ArtPageConverter.ToPoint(this.polyline.Points[i]), rot);
                this.polyline.Points[i] = ArtPageConverter.ToPointXml(pt1);
            }

            IBoolProperties properties = this.polyline.Mark.InternalData as IBoolProperties;
            if (properties != null) properties.S(true);

            this.RaisePropertyChanged(ResourceStrings.VO());

            base.OnRotated(ptOrig, rot);
        }

        /// <exclude/>
        public override void Flip(ImGearPoint ptOrig, ImGearFlipModes flip)
        {
            // Same shape as Rotate: each point is replaced with the result of FlipPoint around
            // ptOrig, there is no access check, and Bounds is unchanged.
            for (int i = 0; i < this.polyline.Points.Length; i++)
            {
                ImGearPoint pt1 = HistoryActions.Mark.FlipPoint(ptOrig, ArtPageConverter.ToPoint(this.polyline.Points[i]), flip);
                this.polyline.Points[i] = ArtPageConverter.ToPointXml(pt1);
            }

            IBoolProperties properties = this.polyline.Mark.InternalData as IBoolProperties;
            if (properties != null) properties.S(true);

            this.RaisePropertyChanged(ResourceStrings.VO());

            base.OnFlipped(ptOrig, flip);
        }

        /// <exclude/>
        public override void Scale(double x, double y)
        {
            // The result of TryUndo decides whether TryRedo runs after all changes. Scaling goes
            // through SetPoint and the length setters, so each step checks access and raises its
            // own events.
            bool shape = this.TryUndo();

            for (int i = 0; i < this.polyline.Points.Length; i++)
            {
                this.SetPoint(i, HistoryActions.Mark.ScalePoint(ArtPageConverter.ToPoint(this.polyline.Points[i]), x, y));
            }

            if (this.polyline.StartHead != null)
            {
                // The head lengths and the line width are each scaled as floats through
                // ScaleLength and stored through their int setters.
                this.SetStartHeadLength(HistoryActions.Mark.ScaleLength((float)this.polyline.StartHead.Length, x, y));
            }

            if (this.polyline.EndHead != null)
            {
                this.SetEndHeadLength(HistoryActions.Mark.ScaleLength((float)this.polyline.EndHead.Length, x, y));
            }

            if (this.polyline.Line != null)
            {
                this.SetLineWidth(HistoryActions.Mark.ScaleLength((float)this.polyline.Line.Width, x, y));
            }

            if (shape)
            {
                this.TryRedo();
            }

            base.OnScaled(x, y);
        }


        /// <exclude/>
        internal override void Reset()
        {
            // Bounds is recomputed here from the current points. This is how edits made by
            // SetPoint, AddPoint, Rotate and Flip reach the stored bounds that FillData writes.
            if (this.polyline != null)
                this.polyline.Bounds = ArtPageConverter.ToRectXml(this.GetBounds());

            if (this.polyline != null && this.polyline.Mark != null)
            {
                // The base class's text is put into UserData before SaveUserData runs on the same
                // mark; ApplyState reads it back.
                this.polyline.Mark.UserData = base.GetValueText();
                this.SaveUserData(this.polyline.Mark);
            }

        }

        /// <exclude/>
        internal override void ApplyState(ViewerEventHolder holder)
        {
            // dit is cleared on every call, even when there is no user data to apply.
            this.dit = null;

            // Only non-empty UserData is applied, and a null or empty string leaves the current
            // state. SetValueFromText runs before LoadUserData.
            if (this.polyline != null && this.polyline.Mark != null &&
                this.polyline.Mark.UserData != null && this.polyline.Mark.UserData.Length > 0)
            {
                this.SetValueFromText(this.polyline.Mark.UserData);
                this.LoadUserData(this.polyline.Mark);
            }
        }

        /// <exclude/>
        internal ImGearPoint[] GetZOrder()
        {
            this.Validate(AccessFlags.ReadAccess());
            // The length comes from GetUserData, which is the Points array length. Each entry is
            // built fresh from the stored X and Y, so the caller gets points that are independent
            // of the stored ones.
            ImGearPoint[] pointsArray = new ImGearPoint[this.GetUserData()];

            for (int i = 0; i < (int)pointsArray.GetLength(0); i++)
            {
                pointsArray[i] = ArtPageConverter.CreatePoint(this.polyline.Points[i].X, this.polyline.Points[i].Y);
            }

            return pointsArray;
        }

        /// <exclude/>
        public void AddPoint(ImGearPoint point)
        {
            this.Validate(AccessFlags.EditAccess());

            // Array.Resize replaces Points with an array one longer that keeps the existing
            // entries, so Points().Count read afterwards already includes the new slot. With 3
            // points the array grows to 4 and index 3 receives the point.
            Array.Resize<ImGearARTXMLpoint>(ref this.polyline.Points, this.Points().Count + 1);
            this.polyline.Points[this.Points().Count - 1] = ArtPageConverter.ToPointXml(point);

            IBoolProperties properties = this.polyline.Mark.InternalData as IBoolProperties;

            if (properties != null) properties.S(true);

            // Only PointAdded fires; Bounds stays as it was until Reset.
            this.OnPointAdded(new PointEventArgs(point, this));
        }

        /// <exclude/>
        public void OnPositionChanged(int startIndex, int count)
        {
            this.Validate(AccessFlags.EditAccess());

            if (startIndex + count > this.Points().Count)
            {
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE,
                    ResourceStrings.Vm());
            }

            // With 5 points, startIndex 1 and count 2, tmpCount is 3. The first loop copies index
            // 0, and the second copies indexes 3 and 4 into tmp[1] and tmp[2].
            int tmpCount = this.Points().Count - count;
            ImGearARTXMLpoint[] tmp = new ImGearARTXMLpoint[tmpCount];
            for (int i = 0; i < startIndex; i++)
            {
                tmp[i] = this.polyline.Points[i];
            }

            for (int i = startIndex + count; i < tmpCount + count; i++)
            {
                tmp[i - count] = this.polyline.Points[i];
            }

            // The removed points are read from the old array, so this must stay ahead of the
            // assignment that replaces it.
            ImGearPoint[] removedPoints = new ImGearPoint[count];
            for (int i = 0; i < count; i++)
            {
                removedPoints[i] = ArtPageConverter.ToPoint(this.polyline.Points[i + startIndex]);
            }


            this.polyline.Points = tmp;

            IBoolProperties properties = this.polyline.Mark.InternalData as IBoolProperties;

            if (properties != null) properties.S(true);

            this.OnPointsRemoved(new PointArrayEventArgs(startIndex, removedPoints, this));
        }

        /// <exclude/>
        internal int GetUserData()
        {
            // Returns the number of entries in the Points array; GetZOrder sizes its copy from it.
            this.Validate(AccessFlags.ReadAccess());
            return (int)this.polyline.Points.GetLength(0);
        }

        /// <exclude/>
        public IImGearRGBQuad GetLineColor()
        {
            this.Validate(AccessFlags.ReadAccess());
            return ArtPageConverter.ToRgbQuad(this.polyline.Line.Color);
        }


        /// <exclude/>
        public void SetLineColor(IImGearRGBQuad value)
        {
            this.Validate(AccessFlags.EditAccess());
            // The same reference comparison as in SetFillColor applies here, so a freshly
            // converted color always counts as a change unless ToRgbXml returns the stored object.
            ImGearARTXMLrgb rgb = ArtPageConverter.ToRgbXml(value);

            if ((object)this.polyline.Line.Color != (object)rgb)
            {
                IImGearRGBQuad oldValue = this.GetLineColor();

                this.polyline.Line.Color = rgb;

                IBoolProperties properties = this.polyline.Mark.InternalData as IBoolProperties;

                if (properties != null) properties.s(true);

                this.OnAttributeChanged(ResourceStrings.IJ(), oldValue, value);
            }
        }
    }
}
