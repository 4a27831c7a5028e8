/*
 * Represents a text mark whose text type is FILE_NAME by holding an ImGearARTText in DB and
 * passing nearly every member through to it. Each public getter first calls AA with the View
 * right, and each setter calls AA with Edit, Move or Resize, writes DB only when the value
 * differs, and then raises OnPropertyChanged with the property name, old value and new value.
 * Move, Rotate, Flip and Scale change DB and then raise the matching mark event. Scale sends the
 * new bounds and font size back through the public setters, so they get the same calls and events
 * as a caller's own writes. Serialization, state, drawing, layout queries and editing go straight
 * to DB.
 */
namespace ImageGear.ART
{
    using System;
    using ImageGear.Core;
    using ImageGear.Display;
    using System.Drawing;

    public class ImGearARTTextFromFile : ImGearARTMark
    {
        /// <summary>
        /// DB is the only field this class declares, so every value read or written below lives in
        /// it; ConvertedMark hands out this same instance, and changes made through it skip AA and
        /// raise no event from this class.
        /// </summary>
        internal ImGearARTText DB;
        /// <summary>The mark of the current version this legacy mark stands for (ImGearARTMark.FromLegacyMark).</summary>
        internal ImGearARTText ConvertedMark { get { return DB; } }

        /// <summary>
        /// TextType is assigned after the info constructor runs, so whatever type the stored info
        /// held, the text object ends up as FILE_NAME.
        /// </summary>
        internal ImGearARTTextFromFile(ImGearARTMarkInfo A)
        {
            this.DB = new ImGearARTText(A);
            this.DB.TextType = ImGearARTTextType.FILE_NAME;
            // IsLegacyAppearanceModeEnabled is read only here, at construction, and padding is
            // assigned nowhere else in this class, so a mark keeps the padding it was built with.
            // Legacy mode gives 2,2,0,0 and otherwise the one-argument zero thickness is used.
            if (IsLegacyAppearanceModeEnabled)
                this.DB.Padding = new ImGearARTThickness(2, 2, 0, 0);
            else
                this.DB.Padding = new ImGearARTThickness(0);
        }

        /// <summary>
        /// Uses the same TextType and padding steps as the info constructor, for a mark built from
        /// a rectangle, text and color.
        /// </summary>
        public ImGearARTTextFromFile(IImGearRectangle rect, string text, IImGearRGBQuad textColor)
        {
            this.DB = new ImGearARTText(rect, text, textColor);
            this.DB.TextType = ImGearARTTextType.FILE_NAME;
            if (IsLegacyAppearanceModeEnabled)
                this.DB.Padding = new ImGearARTThickness(2, 2, 0, 0);
            else
                this.DB.Padding = new ImGearARTThickness(0);
        }

        /// <summary>
        /// The font name, size and style go into the full ImGearARTText constructor, whose type
        /// argument is already FILE_NAME. The assignment after it sets that same value again.
        /// </summary>
        public ImGearARTTextFromFile(IImGearRectangle rect, string text, IImGearRGBQuad textColor, string fontName, float fontSize, ImGearARTFontStyles fontStyle)
        {
            this.DB = new ImGearARTText(rect, text, textColor, ImGearARTTextType.FILE_NAME, -1, null,
                null, false, 255, fontName, fontSize, fontStyle, null, null);
            this.DB.TextType = ImGearARTTextType.FILE_NAME;
            if (IsLegacyAppearanceModeEnabled)
                this.DB.Padding = new ImGearARTThickness(2, 2, 0, 0);
            else
                this.DB.Padding = new ImGearARTThickness(0);
        }

        /// <summary>
        /// This property is read-only. It returns DB's selection type after the View call to AA.
        /// </summary>
        public override ImGearARTSelectionType SelectionType
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return this.DB.SelectionType;
            }
        }

        public override object UserData
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return this.DB.UserData;
            }
            set
            {
                AA(ImGearARTAccessRights.Edit);
                // Using != on object compares references. A fresh boxed 5 replacing an earlier
                // boxed 5 therefore counts as a change and raises the event, while assigning the
                // same reference raises nothing.
                if (this.DB.UserData != value)
                {
                    // The old value is read through the public getter, so AA is called with View
                    // once more before the write.
                    object obj_ = UserData;
                    this.DB.UserData = value;
                    OnPropertyChanged("UserData", obj_, value);
                }
            }
        }

        public override bool Visible
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return this.DB.Visible;
            }
            set
            {
                AA(ImGearARTAccessRights.Edit);
                // Assigning the current value returns without an event, so listeners hear only
                // about real changes.
                if (DB.Visible != value)
                {
                    bool old_ = this.DB.Visible;
                    this.DB.Visible = value;
                    OnPropertyChanged("Visible", old_, value);
                }
            }
        }

        /// <summary>
        /// This always returns TEXT_FROM_FILE, whatever TextType DB holds.
        /// </summary>
        public override ImGearARTMarkType Type
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return ImGearARTMarkType.TEXT_FROM_FILE;
            }
        }

        public string Text
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return this.DB.Text;
            }
            set 
            {
                AA(ImGearARTAccessRights.Edit);
                // String != compares contents, so an equal string raises no event. A null replaced
                // by an empty string still counts as a change.
                if ( DB.Text != value)
                {
                    string old_ = this.DB.Text;
                    this.DB.Text = value;
                    OnPropertyChanged("Text", old_, value);
                }
            }
        }

        public IImGearRGBQuad TextColor
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return this.DB.TextColor;
            }
            set
            {
                AA(ImGearARTAccessRights.Edit);
                // Using != on the interface type compares references, so a new color object with
                // the same channels still raises the event.
                if (this.DB.TextColor != value)
                {
                    IImGearRGBQuad old_ = this.DB.TextColor;
                    this.DB.TextColor = value;
                    OnPropertyChanged("TextColor", old_, value);
                }
            }
        }

        public int X
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return this.DB.X;
            }
            set
            {
                // Position writes pass the Move right to AA, not Edit. Width and Height below pass
                // Resize.
                AA(ImGearARTAccessRights.Move);
                if (DB.X != value)
                {
                    int old_ = this.DB.X;
                    this.DB.X = value;
                    OnPropertyChanged("X", old_, value);
                }
            }
        }

        public int Y
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return this.DB.Y;
            }
            set
            {
                AA(ImGearARTAccessRights.Move);
                if (DB.Y != value)
                {
                    int old_ = this.DB.Y;
                    this.DB.Y = value;
                    OnPropertyChanged("Y", old_, value);
                }
            }
        }

        public int Width
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return this.DB.Width;
            }
            set
            {
                AA(ImGearARTAccessRights.Resize);
                if (DB.Width != value)
                {
                    int old_ = this.DB.Width;
                    this.DB.Width = value;
                    OnPropertyChanged("Width", old_, value);
                }
            }
        }

        public int Height
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return this.DB.Height;
            }
            set
            {
                AA(ImGearARTAccessRights.Resize);
                if (DB.Height != value)
                {
                    int old_ = this.DB.Height;
                    this.DB.Height = value;
                    OnPropertyChanged("Height", old_, value);
                }
            }
        }

        /// <summary>
        /// Bounds has only a getter. The rectangle changes through X, Y, Width and Height or
        /// through the transform methods.
        /// </summary>
        public override ImGearRectangle Bounds
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return this.DB.Bounds;
            }
        }

        public string FontName
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return this.DB.FontName;
            }
            set
            {
                AA(ImGearARTAccessRights.Edit);
                if (DB.FontName != value)
                {
                    string old_ = this.DB.FontName;
                    this.DB.FontName = value;
                    OnPropertyChanged("FontName", old_, value);
                }
            }
        }

        public float FontSize
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return this.DB.FontSize;
            }
            set
            {
                AA(ImGearARTAccessRights.Edit);
                // This is an exact float comparison, so going from 12f to 12.0001f counts as a
                // change and raises the event.
                if (DB.FontSize != value)
                {
                    float old_ = this.DB.FontSize;
                    this.DB.FontSize = value;
                    OnPropertyChanged("FontSize", old_, value);
                }
            }
        }

        public ImGearARTFontStyles FontStyleART
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return this.DB.FontStyleART;
            }
            set
            {
                AA(ImGearARTAccessRights.Edit);
                if (DB.FontStyleART != value)
                {
                    ImGearARTFontStyles old_ = this.DB.FontStyleART;
                    this.DB.FontStyleART = value;
                    OnPropertyChanged("FontStyleART", old_, value);
                }
            }
        }

        public bool FontDisablePPM
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return this.DB.FontDisablePPM;
            }
            set
            {
                AA(ImGearARTAccessRights.Edit);
                if (DB.FontDisablePPM != value)
                {
                    bool old_ = this.DB.FontDisablePPM;
                    this.DB.FontDisablePPM = value;
                    OnPropertyChanged("FontDisablePPM", old_, value);
                }
            }
        }

        /// <summary>
        /// WriteToXml, GetState, Draw, ResetState and ApplyState forward to the wrapped text object unchanged, with no rights check
        /// and no event.
        /// </summary>
        internal override void WriteToXml(ImGearARTMarkInfo obj)
        {
            this.DB.WriteToXml(obj);
        }

        internal override object GetState()
        {
            return this.DB.GetState();
        }

        internal override void Draw(A.MB appearance, Graphics displayGraphics)
        {
            this.DB.Draw(appearance, displayGraphics);
        }

        internal override void VersionInitialize(ImGearARTMarkType type)
        {
        }

        /// <summary>
        /// DB moves by both offsets. The X and Y events carry no old or new values and fire only
        /// for a nonzero offset on that axis, so Move(0, 5) raises Y alone. OnMarkMoved fires every
        /// time, even for (0, 0).
        /// </summary>
        public override void Move(int offsetX, int offsetY)
        {
            AA(ImGearARTAccessRights.Move);
            this.DB.Move(offsetX, offsetY);
            if (offsetX != 0)
                OnPropertyChanged("X");
            if (offsetY != 0)
                OnPropertyChanged("Y");
            OnMarkMoved(offsetX, offsetY);
        }

        /// <summary>
        /// Rotate and Flip change DB first and then raise their mark event; no AA call comes before
        /// either change.
        /// </summary>
        public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
        {
            this.DB.Rotate(center, rotationAngle);
            OnMarkRotated(center, rotationAngle);
        }

        public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
        {
            this.DB.Flip(center, flipMode);
            OnMarkFlipped(center, flipMode);
        }

        public override void Scale(double scaleX, double scaleY)
        {
            // History logging is held off before the setters run, and resumed at the end only if
            // this call held it off.
            bool b = AD();
            // The bounds are read from DB directly, without the View call to AA, and then passed
            // to ScaleRectangle.
            ImGearRectangle rect = DB.Bounds;
            rect = ScaleRectangle(rect, scaleX, scaleY);
            // Each setter passes its own right to AA and raises an event only if the scaled value
            // differs from the current one. X and Y are written before Width and Height.
            X = rect.Left;
            Y = rect.Top;
            Width = rect.Width;
            Height = rect.Height;
            // PD gets DB's current font size and both factors, and its result goes through the
            // FontSize setter, which passes Edit to AA.
            FontSize = PD(DB.FontSize, scaleX, scaleY);
            if (b)
                BD();
            // OnMarkScaled is raised after the BD branch, whether or not any setter changed a
            // value.
            OnMarkScaled(scaleX, scaleY);
        }

        /// <summary>
        /// This forwards to DB with no AA call, and the rectangle returned depends on the page
        /// display given.
        /// </summary>
        public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
        {
            return this.DB.GetRenderBounds(pageDisplay);
        }

        /// <summary>
        /// The auto-fit and overflow queries forward to DB unchanged, with no AA call and no event.
        /// </summary>
        public ImGearSize GetAutoFitSize(IImGearScrollableView pageView, IImGearPageDisplay pageDisplay, ImGearARTTextAutoFitMode autoFitMode)
        {
            return this.DB.GetAutoFitSize(pageView, pageDisplay, autoFitMode);
        }

        public int GetOverflowedTextLength(IImGearScrollableView pageView, IImGearPageDisplay pageDisplay)
        {
            return this.DB.GetOverflowedTextLength(pageView, pageDisplay);
        }

        internal override void ResetState()
        {
            this.DB.ResetState();
        }

        internal override void ApplyState(A.NB z)
        {
            this.DB.ApplyState(z);
        }

        /// <summary>
        /// BeginEdit passes Edit to AA and returns DB's result unchanged.
        /// </summary>
        public bool BeginEdit(IImGearScrollableView pageView, ImGearPageDisplay pageDisplay)
        {
            AA(ImGearARTAccessRights.Edit);
            return this.DB.BeginEdit(pageView, pageDisplay);
        }

        /// <summary>
        /// EndEdit passes Edit to AA and hands off to DB. This class raises no Text change event
        /// here, even when the edit changed the text.
        /// </summary>
        public void EndEdit(IImGearScrollableView pageView)
        {
            AA(ImGearARTAccessRights.Edit);
            this.DB.EndEdit(pageView);
        }
    }
}
