/*
 * Models a rectangle annotation whose whole state lives in one ImGearARTRectangleXML node, plus
 * ShapeProxy, which wraps a RectangleShape and forwards to it. A RectangleShape is built from an
 * existing node, from a FileHeader record, or from bounds and colours, and FillData writes its
 * bounds, colours and flags back into a FileHeader. Each accessor first calls Validate with an
 * access flag, then compares, writes the node, flags the view through IViewFlags when InternalData
 * supports it, and calls OnAttributeChanged with the old and new values. Move, rotate, flip and
 * scale compute new bounds and apply them through the same setters, so every changed edge raises
 * its own event.
 */
using System.ComponentModel;

namespace AnnotationMarks
{
    using HistoryActions;
    using Annotations.Attributes;
    using AnnotationCollections;
    using Palettes;
    using Resources;
    using ImageGear.ART.XML;
    using ImageGear.Core;
    using AccessFlags = Annotations.Attributes.AccessFlags;

    /// <summary>
    /// Every getter and setter reads or writes the rectangle node directly, so the node is the only
    /// source of truth for bounds, colours, border, opacity and highlighter state.
    /// </summary>
    internal class RectangleShape : Mark, IFillAttributes
    {
        /// <summary>
        /// The initializer runs before any constructor body, so the FileHeader and bounds
        /// constructors can assign Bounds, FillColor and Border on a node that already exists.
        /// </summary>
        ImGearARTRectangleXML rectangle = ArtPageConverter.CreateRectangleXml();

        /// <summary>
        /// Adopts the given node in place of the freshly created one, so later edits change that
        /// node itself.
        /// </summary>
        internal RectangleShape(ImGearARTRectangleXML node)
            : base(ConversionCode.P)
        {
            rectangle = node;
        }

        /// <summary>
        /// Writes into the header in a fixed order, so when both a border and a fill colour are
        /// set, header.Palette ends up with the fill colour.
        /// </summary>
        internal override void FillData(FileHeader header)
        {
            header.Bounds = ArtPageConverter.ToRectangle(rectangle.Bounds);
            // ValueC and ValueD receive the border width and style only when a border exists;
            // otherwise those header fields keep whatever they held.
            if (this.Border != null)
            {
                header.Palette = new ImGearRGBQuad(this.Border.Color);
                header.ValueC = this.Border.Width;
                header.ValueD = (int)this.Border.Style;
            }

            if (this.FillColor != null)
                header.Palette = new ImGearRGBQuad(this.FillColor);

            // When IsLicensed() returns false, only an opacity below 255 sets ValueA, e.g. Opacity
            // 128 writes 1 while Opacity 255 leaves ValueA unchanged; when it returns true, ValueA
            // mirrors IsHighlighter as 1 or 0.
            if (!IsLicensed())
            {
                if (Opacity < 255)
                    header.ValueA = 1;
            }
            else
                header.ValueA = (IsHighlighter) ? 1 : 0;
        }

        /// <summary>
        /// Reads a FileHeader written by FillData; Bounds is always restored, while colour and
        /// border depend on header.Kind.
        /// </summary>
        internal RectangleShape(FileHeader header)
            : base(ConversionCode.P)
        {
            rectangle.Bounds = ArtPageConverter.ToRectXml(header.Bounds);
            // Kinds D, m and j take header.Palette as the fill colour and kind c builds a border
            // from ValueC, ValueD and the palette; any other kind leaves both fill and border
            // unset.
            switch ((ConversionCode)header.Kind)
            {
                case ConversionCode.D: this.FillColor = (IImGearRGBQuad)header.Palette; break;
                case ConversionCode.c:
                    {
                        rectangle.Border = ArtPageConverter.CreateLineXmlWithStyle(header.ValueC, header.ValueD, (IImGearRGBQuad)header.Palette);
                        break;
                    }
                case ConversionCode.m: this.FillColor = (IImGearRGBQuad)header.Palette; break;
                case ConversionCode.j: this.FillColor = (IImGearRGBQuad)header.Palette; break;
            }

            // Reverses FillData's ValueA rule: when licensed it becomes IsHighlighter, otherwise a
            // non-zero ValueA sets Opacity to FileHeader.MaxEntries and zero leaves the node's
            // default opacity.
            if (IsLicensed())
                IsHighlighter = (header.ValueA != 0);
            else if (header.ValueA != 0)
                Opacity = FileHeader.MaxEntries;
        }

        /// <summary>
        /// Builds a filled rectangle without a border; opacity and highlighter keep the node's
        /// defaults.
        /// </summary>
        public RectangleShape(IImGearRectangle bounds, IImGearRGBQuad fillColor)
            : base(ConversionCode.P)
        {
            rectangle.Bounds = ArtPageConverter.ToRectXml(bounds);
            rectangle.FillColor = ArtPageConverter.ToRgbXml(fillColor);
        }

        /// <summary>
        /// Builds a border-only rectangle; the PaperSize value is passed through as the border
        /// style number.
        /// </summary>
        public RectangleShape(IImGearRectangle bounds, IImGearRGBQuad color,
            PaperSize side,
            int width)
            : base(ConversionCode.P)
        {

            rectangle.Bounds = ArtPageConverter.ToRectXml(bounds);
            rectangle.Border = ArtPageConverter.CreateLineXmlWithStyle(width, (int)side, color);
        }

        /// <summary>
        /// Sets fill, border and opacity together; opacity is stored as given, with no range check.
        /// </summary>
        public RectangleShape(IImGearRectangle bounds, IImGearRGBQuad backColor, IImGearRGBQuad borderColor, PaperSize side, int width, int opacity)
            : base(ConversionCode.P)
        {
            rectangle.Bounds = ArtPageConverter.ToRectXml(bounds);
            rectangle.FillColor = ArtPageConverter.ToRgbXml(backColor);
            rectangle.Border = ArtPageConverter.CreateLineXmlWithStyle(width, (int)side, borderColor);
            rectangle.Opacity = opacity;
        }

        /// <summary>
        /// Returns the live node rather than a copy, so changes made by the caller show up in this
        /// shape.
        /// </summary>
        internal ImGearARTRectangleXML HasFuture()
        {
            return rectangle;
        }

        internal override object GetValueObject()
        {
            return HasFuture();
        }

        /// <summary>
        /// Stores the kind as an integer on the node's Mark, which is what GetKind casts back.
        /// </summary>
        internal override void SetKind(ConversionCode kind)
        {
            rectangle.Mark.Type = (int)kind;
        }

        /// <summary>
        /// x and y are offsets, not a new position: with Bounds.X 10 and x 5, the left edge becomes
        /// 15.
        /// </summary>
        public override void MoveTo(int x, int y)
        {
            Validate(AccessFlags.StyleAccess());

            // The base qualifier picks Mark's HasHistory and HasFuture, not this class's methods
            // of the same name, which only read Height or return the node; the bound changes sit
            // between the two calls.
            base.HasHistory();
            SetZOrder(GetZOrder() + x);
            Top = GetUserData() + y;
            base.HasFuture();

            this.OnPositionChanged(x, y);
        }

        /// <summary>
        /// The rectangle is rotated as a whole and its new bounding box replaces the old one, so
        /// only the four bounds change; each setter checks its own access flag and raises its own
        /// event.
        /// </summary>
        public override void Rotate(ImGearPoint point, ImGearRotationValues angle)
        {
            ImGearRectangle boundingRect = ArtPageConverter.ToRectangle(this.rectangle.Bounds);
            boundingRect = Mark.RotateRectangle(point, boundingRect, angle);

            base.HasHistory();
            SetZOrder(boundingRect.Left);
            Top = boundingRect.Top;
            Width = boundingRect.Width;
            Height = boundingRect.Height;
            base.HasFuture();
            this.OnRotated(point, angle);
        }

        /// <summary>
        /// Uses the same steps as Rotate but gets the new box from Mark.FlipRectangle.
        /// </summary>
        public override void Flip(ImGearPoint point, ImGearFlipModes flipMode)
        {
            ImGearRectangle boundingRect = ArtPageConverter.ToRectangle(this.rectangle.Bounds);
            boundingRect = Mark.FlipRectangle(point, boundingRect, flipMode);

            base.HasHistory();
            SetZOrder(boundingRect.Left);
            Top = boundingRect.Top;
            Width = boundingRect.Width;
            Height = boundingRect.Height;
            base.HasFuture();
            this.OnFlipped(point, flipMode);
        }

        /// <summary>
        /// The new bounds are applied between the TryUndo and TryRedo calls, and TryRedo runs only
        /// when TryUndo returned true.
        /// </summary>
        public override void Scale(double dpiX, double dpiY)
        {
            bool useDPI = this.TryUndo();
            ImGearRectangle boundingRect = ArtPageConverter.ToRectangle(this.rectangle.Bounds);
            boundingRect = Mark.ScaleRectangle(boundingRect, dpiX, dpiY);

            SetZOrder(boundingRect.Left);
            Top = boundingRect.Top;
            Width = boundingRect.Width;
            Height = boundingRect.Height;

            // A rectangle with no border skips width scaling; otherwise the new width is assigned
            // through the wrapper that the Border getter returns.
            if (this.rectangle.Border != null)
                this.Border.Width = Mark.ScaleLength((float)this.rectangle.Border.Width, dpiX, dpiY);
            
            if (useDPI)
                this.TryRedo();
            this.OnScaled(dpiX, dpiY);
        }

        /// <summary>
        /// Saves the base text value into Mark.UserData so that ApplyState can restore it later;
        /// nothing happens while the node or its Mark is null.
        /// </summary>
        internal override void Reset()
        {
            if ((rectangle != null) && (rectangle.Mark != null))
            {
                // base.GetValueText is Mark's text value; this class's own GetValueText returns
                // the width.
                rectangle.Mark.UserData = base.GetValueText();
                this.SaveUserData(rectangle.Mark);
            }
        }

        /// <summary>
        /// Clears dit first, then restores text and user data only when UserData holds at least one
        /// character; a null or empty string restores nothing.
        /// </summary>
        internal override void ApplyState(ViewerEventHolder holder)
        {
            this.dit = null;
            if (rectangle != null && 
                rectangle.Mark != null &&
                rectangle.Mark.UserData != null &&
                rectangle.Mark.UserData.Length > 0)
            {
                base.SetValueFromText(rectangle.Mark.UserData);
                this.LoadUserData(rectangle.Mark);
            }
        }

        #region Position Members

        /// <summary>
        /// Despite its name, returns the left edge (Bounds.X); SetZOrder, GetUserData, GetValueText
        /// and HasHistory likewise map to X, Y, Width and Height.
        /// </summary>
        public int GetZOrder()
        {
            Validate(AccessFlags.ReadAccess());
            return rectangle.Bounds.X;
        }

        /// <summary>
        /// Setting a value equal to the current one returns without marking the view or raising an
        /// event; X and Y need StyleAccess, while Width and Height need LayoutAccess.
        /// </summary>
        public void SetZOrder(int value)
        {
            Validate(AccessFlags.StyleAccess());
            if (rectangle.Bounds.X != value)
            {
                // The old value is read before the write so that the change event carries both the
                // old and the new value.
                int oldValue = GetZOrder();
                rectangle.Bounds.X = value;
                (rectangle.Mark.InternalData as IViewFlags)?.aA(true);
                OnAttributeChanged(ResourceStrings.Re(), oldValue, value);
            }
        }

        public int GetUserData()
        {
            Validate(AccessFlags.ReadAccess());
            return rectangle.Bounds.Y;
        }

        /// <summary>
        /// Write-only; the current top edge is read through GetUserData.
        /// </summary>
        public int Top
        {
            set
            {
                Validate(AccessFlags.StyleAccess());
                if (rectangle.Bounds.Y != value)
                {
                    int oldValue = GetUserData();
                    rectangle.Bounds.Y = value;
                    (rectangle.Mark.InternalData as IViewFlags)?.aA(true);
                    OnAttributeChanged(ResourceStrings.DV(), oldValue, value);
                }
            }
        }

        public int GetValueText()
        {
            Validate(AccessFlags.ReadAccess());
            return rectangle.Bounds.Width;
        }

        /// <summary>
        /// Write-only; the current width is read through GetValueText, the height through
        /// HasHistory.
        /// </summary>
        public int Width
        {
            set
            {
                Validate(AccessFlags.LayoutAccess());
                if (rectangle.Bounds.Width != value)
                {
                    int oldValue = GetValueText();
                    rectangle.Bounds.Width = value;
                    (rectangle.Mark.InternalData as IViewFlags)?.aa(true);
                    OnAttributeChanged(ResourceStrings.Ep(), oldValue, value);
                }
            }
        }

        public int HasHistory()
        {
            Validate(AccessFlags.ReadAccess());
            return rectangle.Bounds.Height;
        }

        public int Height
        {
            set
            {
                Validate(AccessFlags.LayoutAccess());
                if (rectangle.Bounds.Height != value)
                {
                    int oldValue = HasHistory();
                    rectangle.Bounds.Height = value;
                    (rectangle.Mark.InternalData as IViewFlags)?.aa(true);
                    OnAttributeChanged(ResourceStrings.EQ(), oldValue, value);
                }
            }
        }

        public override bool IsVisible()
        {
            Validate(AccessFlags.ReadAccess());
            return rectangle.Mark.Visible;
        }

        public override void SetVisible(bool value)
        {
            Validate(AccessFlags.EditAccess());
            if (rectangle.Mark.Visible != value)
            {
                bool oldValue = IsVisible();
                rectangle.Mark.Visible = value;
                (rectangle.Mark.InternalData as IViewFlags)?.z(true);
                OnAttributeChanged(ResourceStrings.EI(), oldValue, value);
            }
        }

        public override ConversionCode GetKind()
        {
            Validate(AccessFlags.ReadAccess());
            return (ConversionCode)rectangle.Mark.Type;
        }

        /// <summary>
        /// Builds a new rectangle from the four getters, and each of them runs its own read-access
        /// check.
        /// </summary>
        public override ImGearRectangle GetBounds()
        {
            Validate(AccessFlags.ReadAccess());
            return new ImGearRectangle(GetZOrder(), GetUserData(), GetValueText(), HasHistory());
        }

        public override DataFormat State()
        {
                Validate(AccessFlags.ReadAccess());
                return DataFormat.A;
        }

        #endregion

        #region IFillAttributes Members

        /// <summary>
        /// Unlike the other setters, this one makes no IViewFlags call before raising its event.
        /// </summary>
        public bool IsHighlighter
        {
            get
            {
                Validate(AccessFlags.ReadAccess());
                return rectangle.IsHighlighter;
            }
            set
            {
                Validate(AccessFlags.EditAccess());
                if (rectangle.IsHighlighter != value)
                {
                    bool oldValue = this.IsHighlighter;
                    rectangle.IsHighlighter = value;
                    this.OnAttributeChanged(ResourceStrings.VP(), oldValue, value);
                }
            }
        }

        /// <summary>
        /// The getter converts the node's XML colour to a quad on every read, so callers get a
        /// converted value rather than the stored node.
        /// </summary>
        public IImGearRGBQuad FillColor
        {
            get
            {
                Validate(AccessFlags.ReadAccess());
                return ArtPageConverter.ToRgbQuad(rectangle.FillColor);
            }
            set
            {
                Validate(AccessFlags.EditAccess());

                // The incoming quad is converted first so it can be compared with the stored XML
                // colour in the same form.
                ImGearARTXMLrgb rgb = ArtPageConverter.ToRgbXml(value);
                if (rectangle.FillColor != rgb)
                {
                    IImGearRGBQuad oldValue = this.FillColor;
                    rectangle.FillColor = rgb;
                    (rectangle.Mark.InternalData as IViewFlags)?.ab(true);
                    this.OnAttributeChanged(ResourceStrings.Vi(), oldValue, value);
                }
            }
        }

        /// <summary>
        /// Each read wraps rectangle.Border again and attaches both change handlers to that new
        /// wrapper, so edits made through any wrapper reach this shape.
        /// </summary>
        public LineAnnotation Border
        {
            get
            {
                Validate(AccessFlags.ReadAccess());

                LineAnnotation ret = ArtPageConverter.WrapLine(rectangle.Border);
                if (ret != null)
                {
                    ret.PropertyChanged += new PropertyChangedEventHandler(OnBorderPropertyChanged);
                    ret.AddChangeHandler(new GroupChangedHandler(OnBorderChanged));
                }

                return ret;
            }
            // Only the wrapped line (value.line) is stored, not the wrapper; a null value removes
            // the border and raises an event only if a border existed.
            set
            {
                Validate(AccessFlags.EditAccess());

                if (value != null)
                {
                    if (rectangle.Border != value.line)
                    {
                        LineAnnotation oldValue = this.Border;
                        rectangle.Border = value.line;

                        (rectangle.Mark.InternalData as IViewFlags)?.aB(true);
                        OnAttributeChanged(ResourceStrings.Vp(), oldValue, value);
                    }
                }
                else
                {
                    if (rectangle.Border != null)
                    {
                        LineAnnotation oldValue = this.Border;
                        rectangle.Border = null;
                        (rectangle.Mark.InternalData as IViewFlags)?.aB(true);
                        OnAttributeChanged(ResourceStrings.Vp(), oldValue, value);
                    }
                }
            }

        }
        /// <summary>
        /// Wrappers of an earlier border may still fire, so the sender's line is compared with the
        /// current border and stale events are ignored.
        /// </summary>
        void OnBorderPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (((LineAnnotation)sender).line == rectangle.Border)
            {
                (rectangle.Mark.InternalData as IViewFlags)?.aB(true);
                RaisePropertyChanged(ResourceStrings.Vp());
            }
        }
        /// <summary>
        /// Forwards a nested border change as this shape's own attribute change, with
        /// ResourceStrings.VQ() put in front of the border's property name.
        /// </summary>
        void OnBorderChanged(object sender, PropertyChangeArgs args)
        {
            if (((LineAnnotation)sender).line == rectangle.Border)
            {
                (rectangle.Mark.InternalData as IViewFlags)?.aB(true);
                OnAttributeChanged(ResourceStrings.VQ() + args.PropertyName, args.Key, args.Value);
            }
        }
        /// <summary>
        /// Values are stored as given; FillData and the FileHeader constructor are the only places
        /// that compare opacity with 255 or MaxEntries.
        /// </summary>
        public int Opacity
        {
            get
            {
                Validate(AccessFlags.ReadAccess());
                return rectangle.Opacity;
            }
            set
            {
                Validate(AccessFlags.EditAccess());
                if (rectangle.Opacity != value)
                {
                    int oldValue = this.Opacity;
                    rectangle.Opacity = value;
                    (rectangle.Mark.InternalData as IViewFlags)?.aC(true);
                    this.OnAttributeChanged(ResourceStrings.lZ(), oldValue, value);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Exposes a RectangleShape as a separate Mark: every member validates against the proxy's own
    /// flags, forwards to innerShape, and then raises the proxy's own event, so a single change
    /// notifies listeners on both objects.
    /// </summary>
    internal class ShapeProxy : Mark
    {
        /// <summary>
        /// Both constructors assign this field, and every member dereferences it without a null
        /// check.
        /// </summary>
        internal RectangleShape innerShape = null;

        #region Annotation Members

        public override DataFormat State()
        {
                this.Validate(AccessFlags.ReadAccess());
                return innerShape.State();
        }

        public override object GetValue()
        {
            Validate(AccessFlags.ReadAccess());
            return innerShape.GetValue();
        }

        public override void SetValue(object value)
        {
            Validate(AccessFlags.EditAccess());
            // Compared with !=, so for reference types an equal but distinct object still counts
            // as a change and is forwarded.
            if (innerShape.GetValue() != value)
            {
                object oldValue = this.GetValue();
                innerShape.SetValue(value);
                OnAttributeChanged(ResourceStrings.rv(), oldValue, value);
            }
        }

        public int GetZOrder()
        {
            Validate(AccessFlags.ReadAccess());
            return innerShape.GetZOrder();
        }

        public void SetZOrder(int value)
        {
            Validate(AccessFlags.StyleAccess());

            if (innerShape.GetZOrder() != value)
            {
                int oldValue = innerShape.GetZOrder();
                innerShape.SetZOrder(value);
                OnAttributeChanged(ResourceStrings.Re(), oldValue, value);
            }
        }

        public int GetUserData()
        {
            Validate(AccessFlags.ReadAccess());
            return innerShape.GetUserData();
        }

        public int Top
        {
            set
            {
                Validate(AccessFlags.StyleAccess());

                if (innerShape.GetUserData() != value)
                {
                    int oldValue = innerShape.GetUserData();
                    innerShape.Top = value;
                    OnAttributeChanged(ResourceStrings.DV(), oldValue, value);
                }
            }
        }

        public int GetValueText()
        {
            Validate(AccessFlags.ReadAccess());
            return innerShape.GetValueText();
        }

        public int Width
        {
            set
            {
                Validate(AccessFlags.LayoutAccess());

                if (innerShape.GetValueText() != value)
                {
                    int oldValue = innerShape.GetValueText();
                    innerShape.Width = value;
                    OnAttributeChanged(ResourceStrings.Ep(), oldValue, value);
                }
            }
        }

        public int HasHistory()
        {
            Validate(AccessFlags.ReadAccess());
            return innerShape.HasHistory();
        }

        public int Height
        {
            set
            {
                Validate(AccessFlags.LayoutAccess());

                if (innerShape.HasHistory() != value)
                {
                    int oldValue = innerShape.HasHistory();
                    innerShape.Height = value;
                    OnAttributeChanged(ResourceStrings.EQ(), oldValue, value);
                }
            }
        }

        public override bool IsVisible()
        {
            Validate(AccessFlags.ReadAccess());
            return innerShape.IsVisible();
        }

        public override void SetVisible(bool value)
        {
            Validate(AccessFlags.EditAccess());

            if (innerShape.IsVisible() != value)
            {
                bool oldValue = innerShape.IsVisible();
                innerShape.SetVisible(value);
                OnAttributeChanged(ResourceStrings.EI(), oldValue, value);
            }
        }

        /// <summary>
        /// Always reports kind j, whatever the inner shape's Mark type says; the FileHeader
        /// constructor reads kind j as a fill colour.
        /// </summary>
        public override ConversionCode GetKind()
        {
            Validate(AccessFlags.ReadAccess());
            return ConversionCode.j;
        }

        public override ImGearRectangle GetBounds()
        {
            Validate(AccessFlags.ReadAccess());
            return innerShape.GetBounds();
        }
        #endregion

        #region Fill Members

        /// <summary>
        /// Returns the inner fill colour; setting it goes through the write-only FillColor
        /// property.
        /// </summary>
        public IImGearRGBQuad HasFuture()
        {
            Validate(AccessFlags.ReadAccess());
            return innerShape.FillColor;
        }

        public IImGearRGBQuad FillColor
        {
            set
            {
                Validate(AccessFlags.EditAccess());
                if (innerShape.FillColor != value)
                {
                    IImGearRGBQuad oldValue = innerShape.FillColor;
                    innerShape.FillColor = value;
                    OnAttributeChanged(ResourceStrings.Vi(), oldValue, value);
                }
            }
        }

        #endregion

        /// <summary>
        /// The header is parsed entirely by RectangleShape, so the kind rules and the ValueA rules
        /// there apply here too.
        /// </summary>
        internal ShapeProxy(FileHeader header)
        {
            innerShape = new RectangleShape(header);
        }

        internal override void FillData(FileHeader header)
        {
            innerShape.FillData(header);
        }

        public ShapeProxy(IImGearRectangle bounds, IImGearRGBQuad fillColor)
        {
            innerShape = new RectangleShape(bounds, fillColor);
        }
        #region internal
        internal override object GetValueObject()
        {
            return innerShape.GetValueObject();
        }

        /// <summary>
        /// GetKind returns a fixed value, so the requested kind is dropped and the inner node's
        /// Mark type is left as it is.
        /// </summary>
        internal override void SetKind(ConversionCode kind)
        {
            // no need
        }
        
        internal override void Reset()
        {
            innerShape.Reset();
        }

        internal override void ApplyState(ViewerEventHolder holder)
        {
            innerShape.ApplyState(holder);
        }

        #endregion

        /// <summary>
        /// innerShape.MoveTo raises the inner events; the proxy then raises property changes under
        /// the same keys as SetZOrder and Top, but only for an axis whose offset is non-zero.
        /// </summary>
        public override void MoveTo(int x, int y)
        {
            Validate(AccessFlags.StyleAccess());
            innerShape.MoveTo(x, y);
            if(x != 0)
                this.RaisePropertyChanged(ResourceStrings.Re());
            if(y != 0)
                this.RaisePropertyChanged(ResourceStrings.DV());
            this.OnPositionChanged(x, y);
        }

        /// <summary>
        /// Rotating and flipping happen wholly in the inner shape; the proxy only raises its own
        /// notification afterwards.
        /// </summary>
        public override void Rotate(ImGearPoint point, ImGearRotationValues angle)
        {
            innerShape.Rotate(point, angle);
            this.OnRotated(point, angle);            
        }

        public override void Flip(ImGearPoint point, ImGearFlipModes flipMode)
        {
            innerShape.Flip(point, flipMode);
            this.OnFlipped(point, flipMode);            
        }

        /// <summary>
        /// Unlike RectangleShape.Scale, only the bounds are rescaled here; they go through the
        /// proxy's setters, so each changed edge raises an event on both objects.
        /// </summary>
        public override void Scale(double dpiX, double dpiY)
        {
            bool useDPI = this.TryUndo();
            ImGearRectangle boundingRect = innerShape.GetBounds();
            boundingRect = Mark.ScaleRectangle(boundingRect, dpiX, dpiY);

            SetZOrder(boundingRect.Left);
            Top = boundingRect.Top;
            Width = boundingRect.Width;
            Height = boundingRect.Height;
            
            if (useDPI)
                this.TryRedo();
            this.OnScaled(dpiX, dpiY);
        }
    }
}
