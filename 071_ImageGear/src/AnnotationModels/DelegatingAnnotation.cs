namespace AnnotationModels
{
    #region DelegatingAnnotation

    /// <summary>
    /// Represents a colored rectangular mark that delegates to its rectangle data.
    /// </summary>
    internal class DelegatingAnnotation : HistoryActions.Mark
    {
        #region Data Declaration
        //---------------------------------------------------------
        /// <remarks/>
        internal BoundedRectangleData inner = null;
        //---------------------------------------------------------
        #endregion

        #region Constructors & Destructor

        internal DelegatingAnnotation(AnnotationCollections.FileHeader header) :
            base()
        {
            // All state lives in the inner rectangle data. This class adds access checks and
            // change events on top.
            this.inner = new BoundedRectangleData(header);
        }

        /// <summary>
        /// Creates or initializes a mark instance.
        /// </summary>
        /// <param name="bounds">The bounds and location of the new mark.</param>
        /// <param name="color">The color of the new mark.</param>
        public DelegatingAnnotation(ImageGear.Core.IImGearRectangle bounds, ImageGear.Core.IImGearRGBQuad color) :
            base()
        {
            this.inner = new BoundedRectangleData(bounds, color);
        }

        /// <summary>
        /// Creates or initializes a mark instance.
        /// </summary>
        /// <param name="bounds">The bounds and location of the new mark.</param>
        /// <param name="color">The color of the new mark.</param>
        /// <param name="translucent">
        /// <para>Sets the status of the transparency of the
        /// mark: <see langword="true"/> for translucent, <see langword="false"/>
        /// for opaque.</para>
        /// </param>
        public DelegatingAnnotation(ImageGear.Core.IImGearRectangle bounds, ImageGear.Core.IImGearRGBQuad color, bool translucent) :
            base()
        {
            this.inner = new BoundedRectangleData(bounds, color);
            // When not licensed, translucency is stored as alpha MaxEntries(), and opaque as 255.
            // When licensed, alpha stays 255 and the highlighter flag carries translucency
            // instead.
            this.inner.SetOpacity((translucent && !this.IsLicensed()) ? AnnotationCollections.FileHeader.MaxEntries : 255);
            if (this.IsLicensed())
                this.inner.SetHighlighter(translucent);
        }
        //---------------------------------------------------------
        #endregion

        #region Methods

        internal override object GetValueObject()
        {
            // Value and file data come entirely from the inner rectangle data.
            return this.inner.GetValueObject();
        }


        internal override void FillData(AnnotationCollections.FileHeader header)
        {
            this.inner.FillData(header);
        }

        /// <summary>
        /// The kind is fixed as GlassStamp by GetKind, so setting it does nothing.
        /// </summary>
        internal override void SetKind(Palettes.ConversionCode kind)
        {
        }

        /// <summary>
        /// Gets the data format of the mark.
        /// </summary>
        public override Palettes.DataFormat State()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());
            return this.inner.State();
        }

        /// <summary>
        /// Gets the value of the mark.
        /// </summary>
        public override object GetValue()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());
            return this.inner.GetValue();
        }

        /// <summary>
        /// Sets the value of the mark.
        /// </summary>
        /// <param name="value">The new value.</param>
        public override void SetValue(object value)
        {
            this.Validate(Annotations.Attributes.AccessFlags.EditAccess());

            // This is a reference comparison. An equal but distinct object still counts as a
            // change.
            if (this.inner.GetValue() != value)
            {
                // The previous value is captured before the inner data is replaced.
                object prevValue = this.GetValue();
                this.inner.SetValue(value);
                this.OnAttributeChanged(Resources.ResourceStrings.rv(), prevValue, value);
            }
        }

        /// <summary>
        /// Moves a mark position its contents horizontally and/or vertically
        /// by a certain number of coordinate units.
        /// </summary>
        /// <param name="dx">The number of units by which to shift the
        /// mark horizontally.</param>
        /// <param name="dy">The number of units by which to shift the
        /// mark vertically.</param>
        public override void MoveTo(int dx, int dy)
        {
            this.Validate(Annotations.Attributes.AccessFlags.StyleAccess());
            // The inner data moves first. Property names are raised only for the axes that
            // actually moved, so a move of (0, 0) raises none.
            this.inner.MoveTo(dx, dy);
            if (dx != 0)
                this.RaisePropertyChanged(Resources.ResourceStrings.Re());
            if (dy != 0)
                this.RaisePropertyChanged(Resources.ResourceStrings.DV());

            // The position event fires even when both offsets are zero.
            this.OnPositionChanged(dx, dy);
        }

        /// <summary>
        /// Rotates a mark around a point.
        /// </summary>
        /// <param name="point">The rotation point.</param>
        /// <param name="values">Rotation direction and angle.</param>
        public override void Rotate(ImageGear.Core.ImGearPoint point, ImageGear.Core.ImGearRotationValues values)
        {
            // Rotation is done wholly by the inner data, with no attribute change raised for the
            // edges.
            this.inner.Rotate(point, values);

            this.OnRotated(point, values);
        }

        /// <summary>
        /// Flips a mark around a line.
        /// </summary>
        /// <param name="point">A point on the flip line.</param> 
        /// <param name="flipMode">The flip direction.</param> 
        public override void Flip(ImageGear.Core.ImGearPoint point, ImageGear.Core.ImGearFlipModes flipMode)
        {
            this.inner.Flip(point, flipMode);

            this.OnFlipped(point, flipMode);
        }

        /// <summary>
        /// Resizes a mark by a specified amount in the horizontal and
        /// vertical directions.
        /// </summary>
        /// <param name="width">The horizontal resize factor.</param> 
        /// <param name="height">The vertical resize factor.</param> 
        public override void Scale(double width, double height)
        {
            // Scaling goes through this class's setters, so each changed edge raises its own
            // attribute change.
            bool reapply = base.TryUndo();
            ImageGear.Core.ImGearRectangle newRect = this.inner.GetBounds();
            newRect = HistoryActions.Mark.ScaleRectangle(newRect, width, height);

            // Left and top are set before width and height, so each size change is reported
            // against the new position.
            this.SetZOrder(newRect.Left);
            this.SetTop(newRect.Top);
            this.SetWidth(newRect.Width);
            this.SetHeight(newRect.Height);

            if (reapply)
                this.TryRedo();

            this.OnScaled(width, height);
        }

        /// <summary>
        /// Sets the status of the bounds of a mark to Visible or Hidden.
        /// </summary>
        /// <param name="visible">Mark bounds visibility status: true for visible, false for hidden.</param>
        public override void SetVisible(bool visible)
        {
            this.Validate(Annotations.Attributes.AccessFlags.EditAccess());

            // An unchanged visibility raises no event.
            if (this.inner.IsVisible() != visible)
            {
                bool prevVisible = this.inner.IsVisible();
                this.inner.SetVisible(visible);
                this.OnAttributeChanged(Resources.ResourceStrings.EI(), prevVisible, visible);
            }
        }

        /// <summary>
        /// Gets the status of the bounds of a mark: Visible or Hidden.
        /// </summary>
        /// <value>The bounds visibility status.</value>
        public override bool IsVisible()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());
            return this.inner.IsVisible();
        }

        internal override void Reset()
        {
            this.inner.Reset();
        }

        /// <summary>
        /// Restores the user data of a mark.
        /// </summary>
        /// <param name="holder">The event holder of the mark.</param>
        internal override void ApplyState(AnnotationCollections.ViewerEventHolder holder)
        {
            this.inner.ApplyState(holder);
        }

        /// <summary>
        /// Gets the stamping color of a mark.
        /// </summary>
        /// <value>The stamping color.</value>
        public ImageGear.Core.IImGearRGBQuad HasFuture()
        {
            // This returns the inner data's colour.
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());
            return this.inner.GetColor();
        }

        /// <summary>
        /// Sets the stamping color of a mark.
        /// </summary>
        /// <param name="color">The stamping color.</param>
        public void SetColor(ImageGear.Core.IImGearRGBQuad color)
        {
            this.Validate(Annotations.Attributes.AccessFlags.EditAccess());

            // This is a reference comparison on the colour interface. An equal but separate colour
            // object still raises a change.
            if (this.inner.GetColor() != color)
            {
                ImageGear.Core.IImGearRGBQuad prevRGBQuad = this.inner.GetColor();
                this.inner.SetColor(color);
                this.OnAttributeChanged(Resources.ResourceStrings.Vi(), prevRGBQuad, color);
            }
        }

        /// <summary>
        /// Gets the bounds, i.e. the rectangle that represents the outside edge
        /// of a mark.
        /// </summary>
        public override ImageGear.Core.ImGearRectangle GetBounds()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());

            return this.inner.GetBounds();
        }

        /// <summary>
        /// Gets the left edge of the rectangle that represents the bounds of a mark.
        /// </summary>
        /// <value>The left edge of the rectangle that represents the bounds.</value>
        public int GetZOrder()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());
            // This getter returns the left edge.
            return this.inner.GetZOrder();
        }

        /// <summary>
        /// Sets the left edge of the rectangle that represents the bounds of a mark.
        /// </summary>
        /// <param name="left">The left edge of the rectangle that represents the bounds.</param>
        public void SetZOrder(int left)
        {
            this.Validate(Annotations.Attributes.AccessFlags.StyleAccess());

            if (this.inner.GetZOrder() != left)
            {
                int prevLeft = this.inner.GetZOrder();
                this.inner.SetZOrder(left);
                this.OnAttributeChanged(Resources.ResourceStrings.Re(), prevLeft, left);
            }
        }

        /// <summary>
        /// Gets the top edge of the rectangle that represents the bounds of a mark.
        /// </summary>
        /// <value>The top edge of the rectangle that represents the bounds.</value>
        public int GetUserData()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());
            // This getter returns the top edge.
            return this.inner.GetUserData();
        }

        /// <summary>
        /// Sets the top edge of the rectangle that represents the bounds of a mark.
        /// </summary>
        /// <param name="top">The top edge of the rectangle that represents the bounds.</param>
        public void SetTop(int top)
        {
            this.Validate(Annotations.Attributes.AccessFlags.StyleAccess());

            if (this.inner.GetUserData() != top)
            {
                int prevTop = this.inner.GetUserData();
                this.inner.SetTop(top);
                this.OnAttributeChanged(Resources.ResourceStrings.DV(), prevTop, top);
            }
        }

        /// <summary>
        /// Gets the width of the rectangle that represents the bounds of a mark.
        /// </summary>
        /// <value>The width of the rectangle that represents the bounds.</value>
        public int GetValueText()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());
            // This getter returns the width.
            return this.inner.GetValueText();
        }

        /// <summary>
        /// Sets the width of the rectangle that represents the bounds of a mark.
        /// </summary>
        /// <param name="width">The width of the rectangle that represents the bounds.</param>
        public void SetWidth(int width)
        {
            this.Validate(Annotations.Attributes.AccessFlags.LayoutAccess());

            if (this.inner.GetValueText() != width)
            {
                int prevWidth = this.inner.GetValueText();
                this.inner.SetWidth(width);
                this.OnAttributeChanged(Resources.ResourceStrings.Ep(), prevWidth, width);
            }
        }

        /// <summary>
        /// Gets the height of the rectangle that represents the bounds of a mark.
        /// </summary>
        /// <value>The height of the rectangle that represents the bounds.</value>
        public int HasHistory()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());
            // This getter returns the height.
            return this.inner.HasHistory();
        }

        /// <summary>
        /// Sets the height of the rectangle that represents the bounds of a mark.
        /// </summary>
        /// <param name="height">The height of the rectangle that represents the bounds.</param>
        public void SetHeight(int height)
        {
            this.Validate(Annotations.Attributes.AccessFlags.LayoutAccess());

            if (this.inner.HasHistory() != height)
            {
                int prevHeight = this.inner.HasHistory();
                this.inner.SetHeight(height);
                this.OnAttributeChanged(Resources.ResourceStrings.EQ(), prevHeight, height);
            }
        }

        /// <summary>
        /// Gets the type of mark that this mark represents.
        /// </summary>
        public override Palettes.ConversionCode GetKind()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());

            // The kind is always GlassStamp, whatever was stored.
            return Palettes.ConversionCode.GlassStamp;
        }

        /// <summary>
        /// Gets the translucency status of a mark.
        /// </summary>
        /// <value>The translucency status of a mark: true = translucent, false = opaque.</value>
        public bool TryUndo()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());

            // When not licensed, any alpha below 255 reads as translucent, not just MaxEntries().
            if(!this.IsLicensed())
                return this.inner.GetOpacity() < 255;

            // When licensed, only the highlighter flag counts, and alpha is ignored.
            return this.inner.GetHighlighter();
        }

        /// <summary>
        /// Sets the translucency status of a mark.
        /// </summary>
        /// <param name="translucent">The translucency status of a mark: true = translucent, false = opaque.</param>
        public void SetTransparency(bool translucent)
        {
            this.Validate(Annotations.Attributes.AccessFlags.EditAccess());

            if (!this.IsLicensed())
            {
                // The same two alpha values used by the constructor are used here.
                int newAlpha = translucent ? AnnotationCollections.FileHeader.MaxEntries : 255;

                // If the stored alpha already matches, nothing changes and no event fires.
                if (this.inner.GetOpacity() != newAlpha)
                {
                    // The previous state is taken from the stored alpha, so any alpha below 255
                    // reports true.
                    bool prevTranslucent = this.inner.GetOpacity() < 255;
                    this.inner.SetOpacity(newAlpha);
                    this.OnAttributeChanged(Resources.ResourceStrings.Vf(), prevTranslucent, translucent);
                }
            }
            else if (this.inner.GetHighlighter() != translucent)
            {
                bool prevTranslucent = this.inner.GetHighlighter();
                this.inner.SetHighlighter(translucent);
                this.OnAttributeChanged(Resources.ResourceStrings.Vf(), prevTranslucent, translucent);
            }
        }
        //---------------------------------------------------------
        #endregion
    }
    #endregion
}
