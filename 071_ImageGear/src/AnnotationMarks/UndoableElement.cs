/*
 * Wraps a TextShape held in Inner and exposes its text, colours, font, position and size through
 * getter and setter pairs. Each public getter and setter first calls Validate with an AccessFlags
 * value: reads use ReadAccess, and writes use EditAccess, StyleAccess or LayoutAccess depending on
 * the property. A setter writes only when the new value differs from the current one, and then
 * reports the change through OnAttributeChanged with a ResourceStrings key, the old value and the
 * new value. Constructors build Inner and set its padding. Move, rotate, flip and scale forward to
 * Inner before raising the matching Mark notification.
 */
namespace AnnotationMarks {
    using ImageGear.Core;
    using Palettes;
    using Annotations.Attributes;
    using AnnotationCollections;
    using HistoryActions;
    using AccessFlags = Annotations.Attributes.AccessFlags;
    using ResourceStrings = global::Resources.ResourceStrings;
    /// <summary>
    /// Property and geometry calls are delegated to Inner, with access checks and change
    /// notifications added around them.
    /// </summary>
    internal class UndoableElement : Mark {
        /// <summary>
        /// Every constructor shown assigns this, so members read it without a null check; FillData,
        /// Reset and ApplyState also forward to it.
        /// </summary>
        internal TextShape Inner;
        /// <summary>
        /// Unlike the public GetValue, this skips Validate and reads straight from Inner.
        /// </summary>
        internal override object GetValueObject() => this.Inner.GetValueObject();

        /// <summary>
        /// Ignores the requested kind, and GetKind below reports ConversionCode.F regardless.
        /// </summary>
        internal override void SetKind(ConversionCode kind) {
        }

        public override DataFormat State() {
            this.Validate(AccessFlags.ReadAccess());
            return Inner.State();
        }

        public override object GetValue() {
            this.Validate(AccessFlags.ReadAccess());
            return Inner.GetValue();
        }

        /// <summary>
        /// Both sides of the != are typed object, so it compares references. oldValue is read
        /// through this.GetValue, which validates read access a second time before the write.
        /// </summary>
        public override void SetValue(object value) {
            this.Validate(AccessFlags.EditAccess());
            if (Inner.GetValue() != value) {
                var oldValue = GetValue();
                ((Mark) Inner).SetValue(value);
                this.OnAttributeChanged(ResourceStrings.rv(), oldValue, value);
            }
        }

        public override bool IsVisible() {
            this.Validate(AccessFlags.ReadAccess());
            return Inner.IsVisible();
        }

        /// <summary>
        /// Setting true on a mark that is already visible raises no notification.
        /// </summary>
        public override void SetVisible(bool value) {
            this.Validate(AccessFlags.EditAccess());
            if (Inner.IsVisible() != value) {
                var oldValue = Inner.IsVisible();
                Inner.SetVisible(value);
                this.OnAttributeChanged(ResourceStrings.EI(), oldValue, value);
            }
        }

        public override ConversionCode GetKind() {
            this.Validate(AccessFlags.ReadAccess());
            return ConversionCode.F;
        }

        /// <summary>
        /// Returns Inner.Text, and RaisePropertyChanged below is the matching setter that writes
        /// it.
        /// </summary>
        public string GetZOrder() {
            this.Validate(AccessFlags.ReadAccess());
            return Inner.Text;
        }

        public void RaisePropertyChanged(string value) {
            this.Validate(AccessFlags.EditAccess());
            if (Inner.Text != value) {
                var oldValue = Inner.Text;
                Inner.Text = value;
                this.OnAttributeChanged(ResourceStrings.nB(), oldValue, value);
            }
        }

        public IImGearRGBQuad GetUserData() {
            this.Validate(AccessFlags.ReadAccess());
            return Inner.TextColor;
        }

        /// <summary>
        /// The object casts make this a reference comparison, so a different instance holding the
        /// same colour still counts as a change and is reported.
        /// </summary>
        public void SetForeground(IImGearRGBQuad value) {
            this.Validate(AccessFlags.EditAccess());
            if ((object) Inner.TextColor != (object) value) {
                var oldValue = Inner.TextColor;
                Inner.TextColor = value;
                this.OnAttributeChanged(ResourceStrings.VJ(), oldValue, value);
            }
        }

        public int GetValueText() {
            this.Validate(AccessFlags.ReadAccess());
            return Inner.GetUserData();
        }

        /// <summary>
        /// Scale passes bounds.Left here, and StyleAccess is required. ResourceStrings.Re is also
        /// the key MoveTo raises for a non-zero dx.
        /// </summary>
        public void SetZOrder(int value) {
            this.Validate(AccessFlags.StyleAccess());
            if (Inner.GetUserData() != value) {
                var oldValue = Inner.GetUserData();
                Inner.SetZOrder(value);
                this.OnAttributeChanged(ResourceStrings.Re(), oldValue, value);
            }
        }

        public int HasHistory() {
            this.Validate(AccessFlags.ReadAccess());
            return Inner.GetValueText();
        }

        /// <summary>
        /// Scale passes bounds.Top here, and ResourceStrings.DV is also the key MoveTo raises for a
        /// non-zero dy.
        /// </summary>
        public void SetTop(int value) {
            this.Validate(AccessFlags.StyleAccess());
            if (Inner.GetValueText() != value) {
                var oldValue = Inner.GetValueText();
                Inner.Top(value);
                this.OnAttributeChanged(ResourceStrings.DV(), oldValue, value);
            }
        }

        public int HasFuture() {
            this.Validate(AccessFlags.ReadAccess());
            return Inner.HasHistory();
        }

        /// <summary>
        /// The width and height setters require LayoutAccess rather than StyleAccess, and Scale
        /// calls both of them.
        /// </summary>
        public void SetWidth(int value) {
            this.Validate(AccessFlags.LayoutAccess());
            if (Inner.HasHistory() != value) {
                var oldValue = Inner.HasHistory();
                Inner.Width(value);
                this.OnAttributeChanged(ResourceStrings.Ep(), oldValue, value);
            }
        }

        public int TryUndo() {
            this.Validate(AccessFlags.ReadAccess());
            return Inner.HasFuture();
        }

        public void SetHeight(int value) {
            this.Validate(AccessFlags.LayoutAccess());
            if (Inner.HasFuture() != value) {
                var oldValue = Inner.HasFuture();
                Inner.Height(value);
                this.OnAttributeChanged(ResourceStrings.EQ(), oldValue, value);
            }
        }

        public override ImGearRectangle GetBounds() {
            this.Validate(AccessFlags.ReadAccess());
            return Inner.GetBounds();
        }

        /// <summary>
        /// Returns Inner.FillColor, which SetBackground writes.
        /// </summary>
        public IImGearRGBQuad TryRedo() {
            this.Validate(AccessFlags.ReadAccess());
            return Inner.FillColor;
        }

        /// <summary>
        /// Like SetForeground, this compares by reference through the object casts.
        /// </summary>
        public void SetBackground(IImGearRGBQuad value) {
            this.Validate(AccessFlags.EditAccess());
            if ((object) Inner.FillColor != (object) value) {
                var oldValue = Inner.FillColor;
                Inner.FillColor = value;
                this.OnAttributeChanged(ResourceStrings.Vi(), oldValue, value);
            }
        }

        public string GetContext() {
            this.Validate(AccessFlags.ReadAccess());
            return Inner.FontName;
        }

        public void SetLabel(string value) {
            this.Validate(AccessFlags.EditAccess());
            if (Inner.FontName != value) {
                var oldValue = Inner.FontName;
                Inner.FontName = value;
                this.OnAttributeChanged(ResourceStrings.Vj(), oldValue, value);
            }
        }

        public float IsLicensed() {
            this.Validate(AccessFlags.ReadAccess());
            return Inner.FontSize;
        }

        /// <summary>
        /// Writes Inner.FontSize, and Scale calls it so the font resizes along with the bounds.
        /// </summary>
        public void SetOpacity(float value) {
            this.Validate(AccessFlags.EditAccess());
            if (Inner.FontSize != value) {
                var oldValue = Inner.FontSize;
                Inner.FontSize = value;
                this.OnAttributeChanged(ResourceStrings.VK(), oldValue, value);
            }
        }

        public Capabilities GetData() {
            this.Validate(AccessFlags.ReadAccess());
            return Inner.FontStyle;
        }

        public void SetFill(Capabilities value) {
            this.Validate(AccessFlags.EditAccess());
            if (Inner.FontStyle != value) {
                var oldValue = Inner.FontStyle;
                Inner.FontStyle = value;
                this.OnAttributeChanged(ResourceStrings.Vk(), oldValue, value);
            }
        }

        public bool GetCategory() {
            this.Validate(AccessFlags.ReadAccess());
            return Inner.FontDisablePpm;
        }

        public void SetSelected(bool value) {
            this.Validate(AccessFlags.EditAccess());
            if (Inner.FontDisablePpm != value) {
                var oldValue = Inner.FontDisablePpm;
                Inner.FontDisablePpm = value;
                this.OnAttributeChanged(ResourceStrings.VL(), oldValue, value);
            }
        }

        /// <summary>
        /// Loads Inner from the header. Padding is LayoutKey(2, 2, 2, 2) when base.IsLicensed() is
        /// true and LayoutKey(0) otherwise, and the return keeps the second Padding call from
        /// overwriting the first.
        /// </summary>
        internal UndoableElement(FileHeader header) {
            Inner = new TextShape(header);
            if (base.IsLicensed()) {
                Inner.Padding(new LayoutKey(2, 2, 2, 2));
                return;
            }
            Inner.Padding(new LayoutKey(0));
        }

        internal override void FillData(FileHeader header) { Inner.FillData(header); }

        /// <summary>
        /// Besides text and colours, this adds a black LineAnnotation border of width 1 with
        /// BorderShading on, which the header constructor does not set.
        /// </summary>
        public UndoableElement(IImGearRectangle bounds, string text, IImGearRGBQuad textColor, IImGearRGBQuad fillColor) {
            Inner = new TextShape(bounds, text, textColor);
            this.Inner.FillColor = fillColor;
            this.Inner.Border = new LineAnnotation(new ImGearRGBQuad(0, 0, 0), 1, PaperSize.A);
            this.Inner.BorderShading = true;
            if (base.IsLicensed()) {
                Inner.Padding(new LayoutKey(2, 2, 2, 2));
                return;
            }
            Inner.Padding(new LayoutKey(0));
        }

        public UndoableElement(IImGearRectangle bounds, string text, IImGearRGBQuad textColor, IImGearRGBQuad fillColor, string fontName, float fontSize, Capabilities fontStyle) {
            // Passes the fill colour, the same black border and the font settings straight into
            // the TextShape constructor instead of assigning them afterwards.
            Inner = new TextShape(bounds, text, textColor, Direction.A, -1, fillColor, new LineAnnotation(new ImGearRGBQuad(0, 0, 0), 1, PaperSize.A), true, 255, fontName, fontSize, fontStyle, (PinViewModel) null, (CalloutViewModel) null);
            if (base.IsLicensed()) {
                Inner.Padding(new LayoutKey(2, 2, 2, 2));
                return;
            }
            Inner.Padding(new LayoutKey(0));
        }

        /// <summary>
        /// Requires StyleAccess and moves Inner by the offsets. For dx 5 and dy 0, only the Re
        /// change is raised, followed by OnPositionChanged(5, 0). The base. prefix reaches Mark's
        /// RaisePropertyChanged rather than this class's version, which would overwrite Inner.Text.
        /// </summary>
        public override void MoveTo(int dx, int dy) {
            this.Validate(AccessFlags.StyleAccess());
            Inner.MoveTo(dx, dy);
            if (dx != 0) {
                base.RaisePropertyChanged(ResourceStrings.Re());
            }
            if (dy != 0) {
                base.RaisePropertyChanged(ResourceStrings.DV());
            }
            this.OnPositionChanged(dx, dy);
        }

        /// <summary>
        /// Forwards to Inner, then raises OnRotated with the same centre and rotation.
        /// </summary>
        public override void Rotate(ImGearPoint center, ImGearRotationValues rotation) {
            Inner.Rotate(center, rotation);
            this.OnRotated(center, rotation);
        }

        /// <summary>
        /// Forwards to Inner, then raises OnFlipped with the same centre and mode.
        /// </summary>
        public override void Flip(ImGearPoint center, ImGearFlipModes flip) {
            Inner.Flip(center, flip);
            this.OnFlipped(center, flip);
        }

        /// <summary>
        /// Recomputes the bounds with Mark.ScaleRectangle and pushes each part through the public
        /// setters, so every changed part is validated and reported separately. The font size is
        /// scaled with Mark.ScaleValue and applied through SetOpacity.
        /// </summary>
        public override void Scale(double scaleX, double scaleY) {
            // The result is kept so that base.TryRedo runs after the setters only when
            // base.TryUndo returned true.
            bool undone = base.TryUndo();
            ImGearRectangle bounds = Inner.GetBounds();
            bounds = Mark.ScaleRectangle(bounds, scaleX, scaleY);
            SetZOrder(bounds.Left);
            SetTop(bounds.Top);
            SetWidth(bounds.Width);
            SetHeight(bounds.Height);
            this.SetOpacity(Mark.ScaleValue(Inner.FontSize, scaleX, scaleY));
            if (undone) {
                base.TryRedo();
            }
            // Raised once, after every setter and any TryRedo call.
            this.OnScaled(scaleX, scaleY);
        }

        /// <summary>
        /// Passes straight through to Inner with no access check, as FillData and ApplyState do.
        /// </summary>
        internal override void Reset() { Inner.Reset(); }

        internal override void ApplyState(ViewerEventHolder state) { Inner.ApplyState(state); }
    }
}
