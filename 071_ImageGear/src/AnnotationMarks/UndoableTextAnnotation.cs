/*
 * Presents a TextShape as a horizontal text annotation Mark, forwarding every read and write to
 * that one wrapped shape. Getters validate ReadAccess. Setters validate their access level, skip
 * unchanged values, keep the old value, write through, and call OnAttributeChanged. Every
 * constructor sets TextType to Direction.Horizontal and then chooses padding from
 * base.IsLicensed(). Geometry operations delegate to the shape and then raise base notifications.
 */
namespace AnnotationMarks {
    using AnnotationCollections;
    using Annotations.Attributes;
    using HistoryActions;
    using ImageGear.Core;
    using Palettes;
    using AccessFlags = Annotations.Attributes.AccessFlags;

    internal class UndoableTextAnnotation : Mark {
        /// <summary>
        /// Holds all text, font and geometry state; it is assigned before TextType and padding are
        /// set.
        /// </summary>
        internal TextShape wrapped;

        /// <summary>
        /// Requires ReadAccess, then returns the wrapped shape's state.
        /// </summary>
        public override DataFormat State() {
            this.Validate(AccessFlags.ReadAccess());
            return this.wrapped.State();
        }

        public override object GetValue() {
            this.Validate(AccessFlags.ReadAccess());
            return this.wrapped.GetValue();
        }

        /// <summary>
        /// ReadAccess is validated again by this.GetValue() when the old value is read. Reference
        /// inequality means distinct but equal objects still raise PropValue.
        /// </summary>
        public override void SetValue(object value) {
            this.Validate(AccessFlags.EditAccess());
            if (this.wrapped.GetValue() != value) {
                object u = this.GetValue();
                ((Mark) this.wrapped).SetValue(value);
                this.OnAttributeChanged(Resources.ResourceStrings.PropValue(), u, value);
            }
        }

        public override bool IsVisible() {
            this.Validate(AccessFlags.ReadAccess());
            return this.wrapped.IsVisible();
        }

        /// <summary>
        /// When the requested visibility matches the current one, no write or event occurs.
        /// </summary>
        public override void SetVisible(bool value) {
            this.Validate(AccessFlags.EditAccess());
            if (this.wrapped.IsVisible() != value) {
                bool u = this.wrapped.IsVisible();
                this.wrapped.SetVisible(value);
                this.OnAttributeChanged(Resources.ResourceStrings.PropVisible(), u, value);
            }
        }

        /// <summary>
        /// Text2 is returned unconditionally, and SetKind below has an empty body.
        /// </summary>
        public override ConversionCode GetKind() {
            this.Validate(AccessFlags.ReadAccess());
            return ConversionCode.Text2;
        }

        /// <summary>
        /// Reads the wrapped Text; RaisePropertyChanged(string) below writes it.
        /// </summary>
        public string GetZOrder() {
            this.Validate(AccessFlags.ReadAccess());
            return this.wrapped.Text;
        }

        /// <summary>
        /// Writes Text and raises PropText. It hides the base RaisePropertyChanged, so MoveTo must
        /// call base.RaisePropertyChanged to avoid replacing the text with a property name.
        /// </summary>
        public void RaisePropertyChanged(string value) {
            this.Validate(AccessFlags.EditAccess());
            if (this.wrapped.Text != value) {
                string u = this.wrapped.Text;
                this.wrapped.Text = value;
                this.OnAttributeChanged(Resources.ResourceStrings.PropText(), u, value);
            }
        }

        public IImGearRGBQuad GetUserData() {
            this.Validate(AccessFlags.ReadAccess());
            return this.wrapped.TextColor;
        }

        /// <summary>
        /// Reference comparison on the interface means a new quad with the same colour still raises
        /// PropTextColor.
        /// </summary>
        public void SetColor(IImGearRGBQuad value) {
            this.Validate(AccessFlags.EditAccess());
            if (this.wrapped.TextColor != value) {
                IImGearRGBQuad u = this.wrapped.TextColor;
                this.wrapped.TextColor = value;
                this.OnAttributeChanged(Resources.ResourceStrings.PropTextColor(), u, value);
            }
        }

        /// <summary>
        /// Reads, via wrapped.GetUserData(), the value that Scale fills from rectangle.Left through
        /// SetZOrder.
        /// </summary>
        public int GetValueText() {
            this.Validate(AccessFlags.ReadAccess());
            return this.wrapped.GetUserData();
        }

        /// <summary>
        /// Requires StyleAccess; the change is reported under PropLeft.
        /// </summary>
        public void SetZOrder(int value) {
            this.Validate(AccessFlags.StyleAccess());
            if (this.wrapped.GetUserData() != value) {
                int u = this.wrapped.GetUserData();
                this.wrapped.SetZOrder(value);
                this.OnAttributeChanged(Resources.ResourceStrings.PropLeft(), u, value);
            }
        }

        /// <summary>
        /// Top getter via wrapped.GetValueText(), paired with SetTop, which writes through
        /// wrapped.Top.
        /// </summary>
        public int HasHistory() {
            this.Validate(AccessFlags.ReadAccess());
            return this.wrapped.GetValueText();
        }

        public void SetTop(int value) {
            this.Validate(AccessFlags.StyleAccess());
            if (this.wrapped.GetValueText() != value) {
                int u = this.wrapped.GetValueText();
                this.wrapped.Top(value);
                this.OnAttributeChanged(Resources.ResourceStrings.PropTop(), u, value);
            }
        }

        /// <summary>
        /// Width getter via wrapped.HasHistory(); SetWidth needs LayoutAccess.
        /// </summary>
        public int HasFuture() {
            this.Validate(AccessFlags.ReadAccess());
            return this.wrapped.HasHistory();
        }

        public void SetWidth(int value) {
            this.Validate(AccessFlags.LayoutAccess());
            if (this.wrapped.HasHistory() != value) {
                int u = this.wrapped.HasHistory();
                this.wrapped.Width(value);
                this.OnAttributeChanged(Resources.ResourceStrings.PropWidth(), u, value);
            }
        }

        /// <summary>
        /// Height getter via wrapped.HasFuture(). It hides the bool base TryUndo, which Scale calls
        /// with a base prefix.
        /// </summary>
        public int TryUndo() {
            this.Validate(AccessFlags.ReadAccess());
            return this.wrapped.HasFuture();
        }

        public void SetHeight(int value) {
            this.Validate(AccessFlags.LayoutAccess());
            if (this.wrapped.HasFuture() != value) {
                int u = this.wrapped.HasFuture();
                this.wrapped.Height(value);
                this.OnAttributeChanged(Resources.ResourceStrings.PropHeight(), u, value);
            }
        }

        public override ImGearRectangle GetBounds() {
            this.Validate(AccessFlags.ReadAccess());
            return this.wrapped.GetBounds();
        }

        /// <summary>
        /// Returns FontName, written by SetValueFromText. It also hides the base TryRedo used in
        /// Scale.
        /// </summary>
        public string TryRedo() {
            this.Validate(AccessFlags.ReadAccess());
            return this.wrapped.FontName;
        }

        public void SetValueFromText(string value) {
            this.Validate(AccessFlags.EditAccess());
            if (this.wrapped.FontName != value) {
                string u = this.wrapped.FontName;
                this.wrapped.FontName = value;
                this.OnAttributeChanged(Resources.ResourceStrings.PropFontName(), u, value);
            }
        }

        public float GetContext() {
            this.Validate(AccessFlags.ReadAccess());
            return this.wrapped.FontSize;
        }

        /// <summary>
        /// Writes FontSize. The exact float comparison means 10.0 against 10.0001 still raises
        /// PropFontSize.
        /// </summary>
        public void SetRotation(float value) {
            this.Validate(AccessFlags.EditAccess());
            if (this.wrapped.FontSize != value) {
                float u = this.wrapped.FontSize;
                this.wrapped.FontSize = value;
                this.OnAttributeChanged(Resources.ResourceStrings.PropFontSize(), u, value);
            }
        }

        /// <summary>
        /// Returns FontStyle. Because this member hides the base bool check, the constructors call
        /// base.IsLicensed().
        /// </summary>
        public Capabilities IsLicensed() {
            this.Validate(AccessFlags.ReadAccess());
            return this.wrapped.FontStyle;
        }

        public void SetStyle(Capabilities value) {
            this.Validate(AccessFlags.EditAccess());
            if (this.wrapped.FontStyle != value) {
                Capabilities u = this.wrapped.FontStyle;
                this.wrapped.FontStyle = value;
                this.OnAttributeChanged(Resources.ResourceStrings.PropFontStyle(), u, value);
            }
        }

        /// <summary>
        /// FontDisablePpm getter; SetVisible2 writes the flag and raises an event only when it
        /// flips.
        /// </summary>
        public bool GetData() {
            this.Validate(AccessFlags.ReadAccess());
            return this.wrapped.FontDisablePpm;
        }

        public void SetVisible2(bool value) {
            this.Validate(AccessFlags.EditAccess());
            if (this.wrapped.FontDisablePpm != value) {
                bool u = this.wrapped.FontDisablePpm;
                this.wrapped.FontDisablePpm = value;
                this.OnAttributeChanged(Resources.ResourceStrings.PropFontDisablePpm(), u, value);
            }
        }

        /// <summary>
        /// Forces horizontal text, then sets padding to LayoutKey(2, 2, 0, 0) when
        /// base.IsLicensed() is true, otherwise LayoutKey(0).
        /// </summary>
        internal UndoableTextAnnotation(FileHeader header) {
            this.wrapped = new TextShape(header);
            this.wrapped.TextType = Direction.Horizontal;
            if (base.IsLicensed()) {
                this.wrapped.Padding(new LayoutKey(2, 2, 0, 0));
                return;
            }
            this.wrapped.Padding(new LayoutKey(0));
        }

        /// <summary>
        /// Refills from the header with no access check and no notification.
        /// </summary>
        internal override void FillData(FileHeader header) {
            this.wrapped.FillData(header);
        }

        /// <summary>
        /// Region, name and colour constructor; TextType and padding are set the same way as in the
        /// header constructor.
        /// </summary>
        public UndoableTextAnnotation(IImGearRectangle imageRegion, string name, IImGearRGBQuad calibrationColor) {
            this.wrapped = new TextShape(imageRegion, name, calibrationColor);
            this.wrapped.TextType = Direction.Horizontal;
            if (base.IsLicensed()) {
                this.wrapped.Padding(new LayoutKey(2, 2, 0, 0));
                return;
            }
            this.wrapped.Padding(new LayoutKey(0));
        }

        /// <summary>
        /// Passes Direction.Horizontal, text, fontHeight and textColor to the full TextShape
        /// constructor, then assigns TextType once more, like the other constructors.
        /// </summary>
        public UndoableTextAnnotation(IImGearRectangle imageRegion, string name, IImGearRGBQuad calibrationColor, string text, float fontHeight, Capabilities textColor) {
            this.wrapped = new TextShape(imageRegion, name, calibrationColor, Direction.Horizontal, -1, (IImGearRGBQuad) null, (LineAnnotation) null, false, 255, text, fontHeight, textColor, (PinViewModel) null, (CalloutViewModel) null);
            this.wrapped.TextType = Direction.Horizontal;
            if (base.IsLicensed()) {
                this.wrapped.Padding(new LayoutKey(2, 2, 0, 0));
                return;
            }
            this.wrapped.Padding(new LayoutKey(0));
        }

        internal override object GetValueObject() {
            return this.wrapped.GetValueObject();
        }

        /// <summary>
        /// Empty body, so the Text2 kind stays fixed.
        /// </summary>
        internal override void SetKind(ConversionCode w) {
        }

        /// <summary>
        /// Requires StyleAccess, then raises Left and Top notifications only for nonzero arguments;
        /// MoveTo(0, 0) raises neither, but OnPositionChanged still runs.
        /// </summary>
        public override void MoveTo(int x, int y) {
            this.Validate(AccessFlags.StyleAccess());
            this.wrapped.MoveTo(x, y);
            if (x != 0) {
                base.RaisePropertyChanged(Resources.ResourceStrings.PropLeft());
            }
            if (y != 0) {
                base.RaisePropertyChanged(Resources.ResourceStrings.PropTop());
            }
            this.OnPositionChanged(x, y);
        }

        /// <summary>
        /// Rotate and Flip have no access check; the shape changes before the base event fires.
        /// </summary>
        public override void Rotate(ImGearPoint c, ImGearRotationValues rotation) {
            this.wrapped.Rotate(c, rotation);
            this.OnRotated(c, rotation);
        }

        public override void Flip(ImGearPoint c, ImGearFlipModes flipDirection) {
            this.wrapped.Flip(c, flipDirection);
            this.OnFlipped(c, flipDirection);
        }

        /// <summary>
        /// Captures base.TryUndo() first and calls base.TryRedo() at the end only if it was true.
        /// The scaled bounds and font size go through the validated setters, so only values that
        /// actually changed raise events.
        /// </summary>
        public override void Scale(double scale, double minSize) {
            bool isAutoText = base.TryUndo();
            ImGearRectangle rectangle = this.wrapped.GetBounds();
            rectangle = Mark.ScaleRectangle(rectangle, scale, minSize);
            this.SetZOrder(rectangle.Left);
            this.SetTop(rectangle.Top);
            this.SetWidth(rectangle.Width);
            this.SetHeight(rectangle.Height);
            this.SetRotation(Mark.ScaleValue(this.wrapped.FontSize, scale, minSize));
            if (isAutoText) {
                base.TryRedo();
            }
            this.OnScaled(scale, minSize);
        }

        /// <summary>
        /// Reset and ApplyState forward to the wrapped shape without checks.
        /// </summary>
        internal override void Reset() {
            this.wrapped.Reset();
        }

        internal override void ApplyState(ViewerEventHolder holder) {
            this.wrapped.ApplyState(holder);
        }
    }
}
