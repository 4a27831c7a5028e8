/*
 * Models an ellipse annotation whose whole state lives in one ellipse XML object, built from that
 * XML form, from a page's mark info, or from bounds plus fill and border settings. Each property
 * getter first calls EntryPoint with View rights, and each setter checks Move, Resize or Edit
 * rights. When the value differs, a setter writes the XML object, sets a flag on the mark's change
 * tracker if one is attached (IsHighlighter sets none), and raises a change event with the old and
 * new values. Border objects handed out by the Border getter send their own change events back
 * through this mark. Draw paints the fill and then the border with System.Drawing, either straight
 * onto the target or, for highlighters, into an off-screen bitmap that HighlighterBlender blends
 * with the display background. The mark-info constructor and WriteToXml carry bounds, color,
 * border and highlighter data between the mark and ImGearARTMarkInfo in opposite directions.
 */
using System;
using ImageGear.Display;
using ImageGear.Core;
using ImageGear.ART;
using ImageGear.ART.XML;
namespace ImageGear.ART
{
    /// <summary>
    /// Represents the IImGearARTEllipse object.
    /// </summary>
    public class ImGearARTEllipse : ImGearARTMark, IImGearARTEllipse
    {
        /// <summary>
        /// Single store for the ellipse's bounds, fill, border, opacity, highlighter flag and mark
        /// data; every property reads and writes it, and GetState returns this same object, not a
        /// copy.
        /// </summary>
        ImGearARTEllipseXML m_EllipseXML = A.F.CreateXMLellipse();

        /// <summary>
        /// Adopts the given XML object as the mark's state in place of the one made by the field
        /// initializer, so later property changes write straight into the caller's object.
        /// </summary>
        internal ImGearARTEllipse(ImGearARTEllipseXML ellipse)
            : base(ImGearARTMarkType.ELLIPSE)
        {
            m_EllipseXML = ellipse;
        }

        /// <summary>
        /// Builds the mark from page mark info: the bounds always come over, and the mark type then
        /// decides whether the single Color value becomes the fill color or the border color.
        /// </summary>
        internal ImGearARTEllipse(ImGearARTMarkInfo ellipse)
            : base(ImGearARTMarkType.ELLIPSE)
        {

            m_EllipseXML.Bounds = A.F.CreateXMLRect(ellipse.Bounds);
            switch ((ImGearARTMarkType)ellipse.Type)
            {
                // Going through the FillColor setter means this step also checks Edit rights and
                // raises a FillColor change event during construction.
                case ImGearARTMarkType.FILLED_ELLIPSE:
                    FillColor = ellipse.Color;
                    break;
                // The border line is written directly, so unlike the filled case no event is
                // raised; for any other type neither fill nor border is set here.
                case ImGearARTMarkType.HOLLOW_ELLIPSE:
                    m_EllipseXML.Border = A.F.CreateXMLline(ellipse.BorderWidth,
                        ellipse.BorderStyle, ellipse.Color);
                    break;
            }
            // In legacy mode the flag maps onto IsHighlighter; otherwise a non-zero flag is shown
            // through the opacity instead, and a zero flag leaves the opacity as initialized.
            if (IsLegacyAppearanceModeEnabled)
            {
                IsHighlighter = (ellipse.IsHighlighter != 0);
            }
            else
            {
                if (ellipse.IsHighlighter != 0)
                {
                    Opacity = A.MC.FB;
                }
            }
        }

        /// <summary>
        /// Initializes a new filled ART ellipse.
        /// </summary>
        /// <param name="rect"> A rectangle that is used
        /// as the bounds for this ellipse.</param>
        /// <param name="fillColor">An IImGearRGBQuad object that
        /// is used as the color to fill the ART ellipse.</param>
        public ImGearARTEllipse(IImGearRectangle rect, IImGearRGBQuad fillColor)
            : base(ImGearARTMarkType.ELLIPSE)
        {
            m_EllipseXML.Bounds = A.F.CreateXMLRect(rect);
            m_EllipseXML.FillColor = A.F.CreateXMLrgb(fillColor);
        }

        /// <summary>
        /// Initializes a new hollow ART ellipse.
        /// </summary>
        /// <param name="rect"> A rectangle that is used
        /// as the bounds for this ellipse.</param>
        /// <param name="borderColor">An IImGearRGBQuad object that
        /// is used as the color for the ART ellipse border.</param>
        /// <param name="borderStyle"> An ImGearARTPenStyle that is
        /// used as the style of the border of the ART ellipse.</param>
        /// <param name="borderWidth">The width of the border.</param>
        public ImGearARTEllipse(IImGearRectangle rect, IImGearRGBQuad borderColor,
            ImGearARTPenStyle borderStyle, int borderWidth)
            : base(ImGearARTMarkType.ELLIPSE)
        {
            m_EllipseXML.Bounds = A.F.CreateXMLRect(rect);
            m_EllipseXML.Border = A.F.CreateXMLline(borderWidth,
                (int)borderStyle, borderColor);
        }

        /// <summary>
        /// Initializes a new filled and bordered ART ellipse.
        /// </summary>
        /// <param name="rect"> A rectangle that is used
        /// as the bounds for this ellipse.</param>
        /// <param name="fillColor">An IImGearRGBQuad object that
        /// is used as the color to fill the ART ellipse.</param>
        /// <param name="borderColor">An IImGearRGBQuad object that
        /// is used as the color for the ART ellipse border.</param>
        /// <param name="borderStyle"> An ImGearARTPenStyle that is
        /// used as the style of the border of the ART ellipse.</param>
        /// <param name="borderWidth">The width of the border.</param>
        /// <param name="opacity">Opacity (range 0..255).</param>
        public ImGearARTEllipse(IImGearRectangle rect, IImGearRGBQuad fillColor, IImGearRGBQuad borderColor,
            ImGearARTPenStyle borderStyle, int borderWidth, int opacity)
            : base(ImGearARTMarkType.ELLIPSE)
        {
            m_EllipseXML.Bounds = A.F.CreateXMLRect(rect);
            m_EllipseXML.FillColor = A.F.CreateXMLrgb(fillColor);
            m_EllipseXML.Border = A.F.CreateXMLline(borderWidth,
                (int)borderStyle, borderColor);
            m_EllipseXML.Opacity = opacity;
        }

        /// <summary>
        /// Gets and sets the x dimension of the upper left
        /// corner of this ART ellipse.
        /// </summary>
        public int X
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);

                return m_EllipseXML.Bounds.X;
            }
            // Setters in this class keep one order: check rights, do nothing when the value is
            // unchanged, read the old value through the getter before overwriting, set the tracker
            // flag where there is one, then raise the event, so listeners never see an event for
            // an assignment that changes nothing.
            set
            {
                EntryPoint(ImGearARTAccessRights.Move);
                if (m_EllipseXML.Bounds.X != value)
                {
                    int nOld = this.X;
                    m_EllipseXML.Bounds.X = value;
                    // Internal data is optional; when it is not A.IEllipseMarkChangeTracker, the value still
                    // changes and the event still fires, but no dirty flag is recorded.
                    A.IEllipseMarkChangeTracker xmlUserData = m_EllipseXML.Mark.InternalData as A.IEllipseMarkChangeTracker;
                    if (xmlUserData != null)
                    {
                        xmlUserData.IsPositionChanged = true;
                    }
                    OnPropertyChanged("X", nOld, value);
                }
            }
        }

        /// <summary>
        /// Gets and sets the y dimension of the upper left
        /// corner of this ART ellipse.
        /// </summary>
        public int Y
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);

                return m_EllipseXML.Bounds.Y;
            }
            set
            {
                EntryPoint(ImGearARTAccessRights.Move);
                if (m_EllipseXML.Bounds.Y != value)
                {
                    int nOld = this.Y;
                    m_EllipseXML.Bounds.Y = value;
                    A.IEllipseMarkChangeTracker xmlUserData = m_EllipseXML.Mark.InternalData as A.IEllipseMarkChangeTracker;
                    if (xmlUserData != null)
                    {
                        xmlUserData.IsPositionChanged = true;
                    }
                    OnPropertyChanged("Y", nOld, value);
                }
            }
        }
        /// <summary>
        /// Gets or sets the width of this ART ellipse.
        /// </summary>
        public int Width
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);

                return m_EllipseXML.Bounds.Width;
            }
            // Size changes need Resize rather than Move rights and record IsSizeChanged; the width
            // is stored as given, with no range check.
            set
            {
                EntryPoint(ImGearARTAccessRights.Resize);
                if (m_EllipseXML.Bounds.Width != value)
                {
                    int nOld = this.Width;
                    m_EllipseXML.Bounds.Width = value;
                    A.IEllipseMarkChangeTracker xmlUserData = m_EllipseXML.Mark.InternalData as A.IEllipseMarkChangeTracker;
                    if (xmlUserData != null)
                    {
                        xmlUserData.IsSizeChanged = true;
                    }
                    OnPropertyChanged("Width", nOld, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the height of this ART ellipse.
        /// </summary>
        public int Height
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);

                return m_EllipseXML.Bounds.Height;
            }
            set
            {
                EntryPoint(ImGearARTAccessRights.Resize);
                if (m_EllipseXML.Bounds.Height != value)
                {
                    int nOld = this.Height;
                    m_EllipseXML.Bounds.Height = value;
                    A.IEllipseMarkChangeTracker xmlUserData = m_EllipseXML.Mark.InternalData as A.IEllipseMarkChangeTracker;
                    if (xmlUserData != null)
                    {
                        xmlUserData.IsSizeChanged = true;
                    }
                    OnPropertyChanged("Height", nOld, value);
                }
            }
        }

        /// <summary>
        /// Gets and sets whether this ART ellipse
        /// is visible.
        /// </summary>
        public override bool Visible
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);

                return m_EllipseXML.Mark.Visible;
            }
            // Showing or hiding needs Edit rights and records IsVisibilityChanged.
            set
            {
                EntryPoint(ImGearARTAccessRights.Edit);
                if (m_EllipseXML.Mark.Visible != value)
                {
                    bool nOld = this.Visible;
                    m_EllipseXML.Mark.Visible = value;
                    A.IEllipseMarkChangeTracker xmlUserData = m_EllipseXML.Mark.InternalData as A.IEllipseMarkChangeTracker;
                    if (xmlUserData != null)
                    {
                        xmlUserData.IsVisibilityChanged = true;
                    }
                    OnPropertyChanged("Visible", nOld, value);
                }
            }
        }
        /// <summary>
        /// Gets the type of this ART mark.
        /// </summary>
        public override ImGearARTMarkType Type
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);

                // The type comes from the XML mark, not from the ELLIPSE value passed to the base
                // constructor, so it is whatever type number was loaded with the XML or last
                // written by VersionInitialize.
                return (ImGearARTMarkType)m_EllipseXML.Mark.Type;
            }
        }

        /// <summary>
        /// Gets the bounds of this ART mark.
        /// </summary>
        public override ImGearRectangle Bounds
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);
                // A fresh rectangle is built from the four getters on each call, so changing the
                // returned rectangle neither moves nor resizes the mark; the X, Y, Width and
                // Height setters do that.
                return new ImGearRectangle(this.X, this.Y, this.Width, this.Height);
            }
        }

        /// <summary>
        /// Gets the selection type of the ART mark.
        /// </summary>
        public override ImGearARTSelectionType SelectionType
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);
                // Selection is always rectangular whatever the ellipse shape; GetRenderBounds
                // passes this type on.
                return ImGearARTSelectionType.Rectangle;
            }
        }

        /// <summary>
        /// Stored on the XML object; its setter raises the change event but records no tracker
        /// flag. Draw and DrawEllipse read it to choose the blended path and full alpha.
        /// </summary>
        public bool IsHighlighter
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);
                return m_EllipseXML.IsHighlighter;
            }
            set
            {
                EntryPoint(ImGearARTAccessRights.Edit);
                if (m_EllipseXML.IsHighlighter != value)
                {
                    bool old = this.IsHighlighter;
                    m_EllipseXML.IsHighlighter = value;
                    OnPropertyChanged("IsHighlighter", old, value);
                }
            }
        }

        /// <summary>
        /// Gets and sets the fill color of this ART ellipse.
        /// </summary>
        public IImGearRGBQuad FillColor
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);
                return A.F.CreateColor(m_EllipseXML.FillColor);
            }
            set
            {
                EntryPoint(ImGearARTAccessRights.Edit);
                // The incoming color is converted to the XML color form before it is compared with
                // the stored one; the event then reports the caller's value, not the converted
                // one.
                ImGearARTXMLrgb rgb = A.F.CreateXMLrgb(value);
                if (m_EllipseXML.FillColor != rgb)
                {
                    IImGearRGBQuad nOld = this.FillColor;
                    m_EllipseXML.FillColor = rgb;
                    A.IEllipseMarkChangeTracker xmlUserData = m_EllipseXML.Mark.InternalData as A.IEllipseMarkChangeTracker;
                    if (xmlUserData != null)
                    {
                        xmlUserData.IsFillColorChanged = true;
                    }
                    OnPropertyChanged("FillColor", nOld, value);
                }
            }
        }

        /// <summary>
        /// Gets and sets the ART ellipse's border.
        /// </summary>
        public ImGearARTBorder Border
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);
                // A new border object is built from the stored line on each call, and both of its
                // change events are wired to this mark, so edits made through the returned object
                // raise Border events here; each read creates and subscribes another object.
                ImGearARTBorder border = A.F.CreateBorder(m_EllipseXML.Border);
                if (border != null)
                {
                    border.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(InnerObject_PropertyChanged);
                    border.ARTPropertyChanged += new ARTPropertyChangedEventHandler(innerObject_PropertyChanged);
                }
                return border;
            }
            set
            {
                EntryPoint(ImGearARTAccessRights.Edit);
                // A non-null border stores its Line, and null removes the border; in both branches
                // the old value is read through the getter before the change, so the event carries
                // it.
                if (value != null)
                {
                    if (m_EllipseXML.Border != value.Line)
                    {
                        ImGearARTBorder nOld = this.Border;
                        m_EllipseXML.Border = value.Line;
                        A.IEllipseMarkChangeTracker xmlUserData = m_EllipseXML.Mark.InternalData as A.IEllipseMarkChangeTracker;
                        if (xmlUserData != null)
                        {
                            xmlUserData.IsBorderChanged = true;
                        }
                        OnPropertyChanged("Border", nOld, value);
                    }
                }
                else
                {
                    if (m_EllipseXML.Border != null)
                    {
                        ImGearARTBorder nOld = this.Border;
                        m_EllipseXML.Border = null;
                        A.IEllipseMarkChangeTracker xmlUserData = m_EllipseXML.Mark.InternalData as A.IEllipseMarkChangeTracker;
                        if (xmlUserData != null)
                        {
                            xmlUserData.IsBorderChanged = true;
                        }
                        OnPropertyChanged("Border", nOld, value);
                    }
                }
            }
        }

        void InnerObject_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a border whose line still equals the stored one is forwarded, so a border
            // object read before the border was replaced raises nothing on this mark. The standard
            // PropertyChanged event carries no values, so this path raises a bare Border event.
            if (((ImGearARTBorder)sender).Line == m_EllipseXML.Border)
            {
                A.IEllipseMarkChangeTracker xmlUserData = m_EllipseXML.Mark.InternalData as A.IEllipseMarkChangeTracker;
                if (xmlUserData != null)
                {
                    xmlUserData.IsBorderChanged = true;
                }
                OnPropertyChanged("Border");
            }
        }

        void innerObject_PropertyChanged(object sender, ImGearARTPropertyChangedEventArgs e)
        {
            if (((ImGearARTBorder)sender).Line == m_EllipseXML.Border)
            {
                A.IEllipseMarkChangeTracker xmlUserData = m_EllipseXML.Mark.InternalData as A.IEllipseMarkChangeTracker;
                if (xmlUserData != null)
                {
                    xmlUserData.IsBorderChanged = true;
                }
                // The border's property name gets a prefix, so a property named Width on the
                // border is reported as Border.Width, with the border's own old and new values.
                OnPropertyChanged("Border." + e.PropertyName, e.OldPropertyValue, e.NewPropertyValue);
            }
        }

        /// <summary>
        /// Gets and sets the opacity of the contents of this ellipse.
        /// </summary>
        public int Opacity
        {
            get
            {
                EntryPoint(ImGearARTAccessRights.View);
                return m_EllipseXML.Opacity;
            }
            set
            {
                EntryPoint(ImGearARTAccessRights.Edit);
                // Any value is stored without a check; DrawEllipse uses it as the alpha for fill
                // and border when the mark is not a highlighter, and WriteToXml treats anything
                // below 255 as a highlighter.
                if (m_EllipseXML.Opacity != value)
                {
                    int oldValue = this.Opacity;
                    m_EllipseXML.Opacity = value;

                    A.IEllipseMarkChangeTracker xmlUserData = m_EllipseXML.Mark.InternalData as A.IEllipseMarkChangeTracker;
                    if (xmlUserData != null)
                    {
                        xmlUserData.IsOpacityChanged = true;
                    }

                    OnPropertyChanged("Opacity", oldValue, value);
                }
            }
        }

        internal override void WriteToXml(ImGearARTMarkInfo pageInfo)
        {
            // Writes the mark back into page mark info. There is only one Color field, so the
            // border color is written first and the fill color, when present, overwrites it: a
            // filled and bordered ellipse keeps only its fill color.
            pageInfo.Bounds = A.F.CreateRect(m_EllipseXML.Bounds);
            if (this.Border != null)
            {
                pageInfo.Color = new ImGearRGBQuad(this.Border.Color);
                pageInfo.BorderWidth = this.Border.Width;
                pageInfo.BorderStyle = (int)this.Border.Style;
            }
            if (this.FillColor != null)
            {
                pageInfo.Color = new ImGearRGBQuad(this.FillColor);
            }
            // Outside legacy mode an opacity below 255, for example 128, is written as highlighter
            // 1, while at 255 the IsHighlighter field is left as pageInfo already had it; legacy
            // mode writes the flag itself as 1 or 0.
            if (!IsLegacyAppearanceModeEnabled)
            {
                if (this.Opacity < 255)
                {
                    pageInfo.IsHighlighter = 1;
                }
            }
            else
            {
                pageInfo.IsHighlighter = this.IsHighlighter ? 1 : 0;
            }
        }

        internal ImGearARTEllipseXML GetImGearARTEllipseXML()
        {
            return m_EllipseXML;
        }

        internal override object GetState()
        {
            // Returns the live XML object, so any state a caller holds shows later property
            // changes.
            return GetImGearARTEllipseXML();
        }

        internal override void Draw(A.MB handler,
            System.Drawing.Graphics graphics)
        {
            // The offset is (0, 0), so TranslateArtForDisplay returns the rectangle from Context.R
            // unchanged.
            System.Drawing.Point offset = new System.Drawing.Point();
            ImGearRectangle bounds = new ImGearRectangle(this.Bounds);
            System.Drawing.Rectangle objectRect = TranslateArtForDisplay(handler.Context, offset, bounds);
            // The margin starts at 1 and becomes Context.V of the border width only when the
            // border has a color; the bitmap path without a destination region uses it to place
            // the ellipse inside the bitmap.
            int outlineOuterMargin = 1;
            if (Border != null)
            {
                if (Border.Color != null)
                {
                    outlineOuterMargin = handler.Context.V(Border.Width);
                }
            }
            // When drawing into a destination region, the mark is skipped entirely if its
            // rectangle, widened by the border margin on each side, does not overlap that region.
            if (handler.Position != -1 && handler.DestinationRectangle != null)
            {
                System.Drawing.Rectangle highlightRect = GetObjectRectWithMargins(handler);
                if (!highlightRect.IntersectsWith(new System.Drawing.Rectangle(handler.DestinationRectangle.Left, 
                    handler.DestinationRectangle.Top, handler.DestinationRectangle.Width, handler.DestinationRectangle.Height)))
                {
                    return;
                }
            }

            // Highlighters are drawn into an off-screen bitmap and blended with the display
            // background; when the target is Burn, a highlighter is painted directly like an
            // ordinary mark.
            if (IsHighlighter && handler.Target != A.MB.DrawMode.Burn)
            {
                System.Drawing.Rectangle highlightRect = GetObjectRectWithMargins(handler);
                if (handler.Position != -1 && handler.DestinationRectangle != null)
                {
                    System.Drawing.Rectangle limitsRect = new System.Drawing.Rectangle(handler.DestinationRectangle.Left, handler.DestinationRectangle.Top, handler.DestinationRectangle.Width, handler.DestinationRectangle.Height);
                    // The early return above already tested this same rectangle against the same
                    // region, so the intersection keeps a positive width and height for the
                    // bitmap; the ellipse is then shifted into bitmap coordinates.
                    highlightRect.Intersect(limitsRect);
                    objectRect.Offset(-highlightRect.Left, -highlightRect.Top);
                }
                else
                {
                    // Without a destination region the bitmap covers the ellipse plus the margin.
                    // For example, objectRect at (100, 50) with margin 2 puts the bitmap at (98,
                    // 48) and the ellipse at (2, 2) inside it.
                    highlightRect.X = objectRect.Left - outlineOuterMargin;
                    highlightRect.Y = objectRect.Top - outlineOuterMargin;
                    objectRect.X = outlineOuterMargin;
                    objectRect.Y = outlineOuterMargin;
                }
                using (System.Drawing.Bitmap highlightBitmap = new System.Drawing.Bitmap(highlightRect.Width, highlightRect.Height))
                {
                    using (System.Drawing.Graphics highlightGraphics = System.Drawing.Graphics.FromImage(highlightBitmap))
                    {
                        DrawEllipse(objectRect, handler, highlightGraphics);
                        System.Drawing.Bitmap highlightedBitmap = null;
                        // The blender works over the same highlightRect as the bitmap and returns
                        // a new bitmap. That bitmap is drawn at highlightRect pixel for pixel and
                        // disposed after drawing; the blender is disposed before that.
                        using (HighlighterBlender background = new HighlighterBlender(handler.Host,
                            highlightRect, handler.DisplayBackground))
                        {
                            highlightedBitmap = background.Blend(highlightBitmap);
                        }
                        using (highlightedBitmap)
                        {
                            graphics.DrawImage(highlightedBitmap, highlightRect, 0, 0, 
                                highlightedBitmap.Width, highlightedBitmap.Height, System.Drawing.GraphicsUnit.Pixel);
                        }
                    }
                }
            }
            else
            {
                DrawEllipse(objectRect, handler, graphics);
            }
        }

        private void DrawEllipse(System.Drawing.Rectangle objectRect, A.MB handler, System.Drawing.Graphics graphics)
        {
            System.Drawing.Rectangle arcRectangle = objectRect;
            // Highlighters draw at alpha 255 into the bitmap before blending, and other marks use
            // the stored opacity as alpha.
            int shapeOpacity = IsHighlighter ? 255 : m_EllipseXML.Opacity;
            if (FillColor != null)
            {
                System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(handler.CreateColor(shapeOpacity,
                    FillColor.Red, FillColor.Green,
                    FillColor.Blue));
                // The fill is painted before the border so the border stroke stays on top; both
                // use the same rectangle.
                graphics.FillEllipse(brush, arcRectangle);
            }
            if (Border != null)
            {
                if (Border.Color != null)
                {
                    // A border with no color or with zero width draws nothing; the pen width is
                    // Context.V of the border width, and DASHSTYLE applies the border style.
                    if (Border.Width != 0)
                    {
                        System.Drawing.Pen pen = new System.Drawing.Pen(handler.CreateColor(shapeOpacity,
                            Border.Color.Red, Border.Color.Green, Border.Color.Blue),
                            handler.Context.V(Border.Width));
                        ImGearARTBorder.DASHSTYLE(pen, Border.Style);
                        graphics.DrawEllipse(pen, arcRectangle);
                    }
                }
            }
        }

        private System.Drawing.Rectangle GetObjectRectWithMargins(A.MB handler)
        {

            // Adds the margin on all four sides. For example, a rectangle (10, 20, 100, 50) with a
            // margin of 3 after Context.V becomes (7, 17, 106, 56); without a border the starting
            // margin is 1.
            System.Drawing.Rectangle objectRect = handler.Context.R(Bounds);
            int outlineOuterMargin = Border == null ? 1 : Border.Width;
            outlineOuterMargin = handler.Context.V(outlineOuterMargin);
            return new System.Drawing.Rectangle(objectRect.Left - outlineOuterMargin, objectRect.Top - outlineOuterMargin,
                objectRect.Width + 2 * outlineOuterMargin, objectRect.Height + 2 * outlineOuterMargin);
        }

        private static System.Drawing.Rectangle TranslateArtForDisplay(A.Q imageTransformer,
            System.Drawing.Point offset, ImGearRectangle artRect)
        {
            // Static helper that subtracts the offset from the rectangle Context.R gives; Draw
            // passes a zero offset.
            System.Drawing.Rectangle rect = imageTransformer.R(artRect);
            rect.X -= offset.X;
            rect.Y -= offset.Y;
            return rect;
        }

        internal override void Draw(A.IMarkRenderer simpleAnnotator,
            A.K conversionInfo, A.G wrapper)
        {
            // With no renderer supplied, nothing is drawn.
            if (simpleAnnotator != null)
            {
                simpleAnnotator.Draw(this, conversionInfo, wrapper);
            }
        }

        internal override ImGearARTMarkHitTest HitTest(ImGearDoublePoint point,
            A.K conversionInfo, A.G wrapper, bool isSelected)
        {
            // Hit testing is left to the page-wide static MarkRenderer; without one, every point
            // reports OUTSIDE.
            if (ImGearARTPage.MarkRenderer != null)
                return ImGearARTPage.MarkRenderer.HitTest(this, point, conversionInfo, wrapper, isSelected);

            return ImGearARTMarkHitTest.OUTSIDE;
        }

        internal override void VersionInitialize(ImGearARTMarkType type)
        {
            // Writes the type number that the Type getter later returns.
            m_EllipseXML.Mark.Type = (int)type;
        }

        public override void Move(int offsetX, int offsetY)
        {
            EntryPoint(ImGearARTAccessRights.Move);
            // BeginChange and EndChange bracket both setters, each of which still checks Move
            // rights and raises its own event; OnMarkMoved follows with the offsets.
            BeginChange();

            X += offsetX;
            Y += offsetY;

            EndChange();
            OnMarkMoved(offsetX, offsetY);
        }

        public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
        {
            // The new bounds are computed from the stored XML rectangle before any setter runs, so
            // writing X first cannot alter the values used for Y, Width or Height; the setters
            // supply the access checks.
            ImGearRectangle bounds = A.F.CreateRect(m_EllipseXML.Bounds);
            bounds = RotateRectangleCounterClockwise(center, bounds, rotationAngle);
            BeginChange();
            X = bounds.Left;
            Y = bounds.Top;
            Width = bounds.Width;
            Height = bounds.Height;
            EndChange();
            OnMarkRotated(center, rotationAngle);
        }

        public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
        {
            ImGearRectangle bounds = A.F.CreateRect(m_EllipseXML.Bounds);
            // Same order as Rotate: compute from the stored bounds, assign all four values inside
            // BeginChange and EndChange, then raise the flip event.
            bounds = FlipRectangle(center, bounds, flipMode);
            BeginChange();
            X = bounds.Left;
            Y = bounds.Top;
            Width = bounds.Width;
            Height = bounds.Height;
            EndChange();
            OnMarkFlipped(center, flipMode);
        }

        public override void Scale(double scaleX, double scaleY)
        {
            // History logging is held off while the size changes, and resumed afterwards only if
            // this call held it off.
            bool hasBorder = AD();
            // The size is scaled first, then the border width is rescaled with the same factors
            // from the stored line; BD runs only when AD returned true, and OnMarkScaled is raised
            // last in either case.
            ImGearRectangle bounds = A.F.CreateRect(m_EllipseXML.Bounds);
            bounds = ScaleRectangle(bounds, scaleX, scaleY);
            X = bounds.Left;
            Y = bounds.Top;
            Width = bounds.Width;
            Height = bounds.Height;
            if (m_EllipseXML.Border != null)
            {
                Border.Width = EnlargeLine(m_EllipseXML.Border.Width, scaleX, scaleY);
            }
            if (hasBorder)
            {
                BD();
            }
            OnMarkScaled(scaleX, scaleY);
        }

        public override ImGearRectangle GetRenderBounds(ImageGear.Display.IImGearPageDisplay pageDisplay)
        {
            A.N p =
                new A.N(pageDisplay);

            // Marks with a fill or a border get an overhang around the bounds; with neither, only
            // the H call below is made.
            if (this.FillColor != null || this.Border != null)
            {
                // A border without a color gives zero overhang; otherwise it is J of the border
                // width, halved, plus one. For example, if J returns 6, lineOverhang is 6 / 2 + 1
                // = 4 and overhang becomes 4 + (int)(4 * .5) = 6, while an overhang of 1 stays 1.
                int lineOverhang = (this.Border == null || this.Border.Color == null) ? 0 :
                    (p.J(this.Border.Width) / 2 + 1);
                int overhang = lineOverhang;
                if (overhang > 1)
                {
                    overhang = overhang + (int)(overhang * .5);
                }
                p.I(new ImGearPoint(X - overhang, Y - overhang));
                p.I(new ImGearPoint(X + Width + overhang,
                    Y + Height + overhang));
            }
            p.H(this.SelectionType, this.SelectionPoints,
                4, this.Bounds,
                4);
            return p.C();
        }

        internal override void ResetState()
        {
            // Copies the current user data into the XML mark, so it goes with the state returned
            // by GetState; ApplyState reads it back.
            if (m_EllipseXML != null && m_EllipseXML.Mark != null)
            {
                // The user data is stored in the mark's UserData so it survives serialization.
                m_EllipseXML.Mark.UserData = GetUserData();
                WriteUserDataAttributes(m_EllipseXML.Mark);
            }
        }

        internal override void ApplyState(A.NB annotatorWrapper)
        {
            // Clears the user data; it is restored only when saved data exists.
            m_UserData = null;
            if (m_EllipseXML != null && m_EllipseXML.Mark != null)
            {
                // Saved data is restored together with its attributes from the same XML mark that
                // ResetState wrote.
                if (m_EllipseXML.Mark.UserData != null && m_EllipseXML.Mark.UserData.Length > 0)
                {
                    SetUserData(m_EllipseXML.Mark.UserData);
                    SetUserDataAttributes(m_EllipseXML.Mark);
                }
            }
        }
    }
}
