/*
 * Represents a text stamp mark by holding an ImGearARTText in DB and sending nearly every member
 * through to it, with Type always reporting TEXT_STAMP. Public getters call AA with View first.
 * Setters call AA with Edit, Move or Resize, write DB only when the value differs, and raise
 * OnPropertyChanged with the old and new values. Move, Rotate, Flip and Scale change DB and then
 * raise the matching mark event. Editing runs through BeginEdit and EndEdit, and EndEdit reports
 * the text from before and after the edit as a Text change.
 */
namespace ImageGear.ART
{
    using System;
    using ImageGear.Core;
    using ImageGear.Display;
    using System.Drawing;

    public class ImGearARTTextStamp : ImGearARTMark
    {
        /// <summary>
        /// DB is the only field declared here. ConvertedMark returns this same instance, so changes
        /// made through it skip AA and raise no event from this class.
        /// </summary>
        internal ImGearARTText DB;
        /// <summary>The mark of the current version this legacy mark stands for (ImGearARTMark.FromLegacyMark).</summary>
        internal ImGearARTText ConvertedMark { get { return DB; } }

        /// <summary>
        /// No TextType is assigned here, so the type comes from the stored info.
        /// </summary>
        internal ImGearARTTextStamp(ImGearARTMarkInfo A)
        {
            this.DB = new ImGearARTText(A);
            // The padding is 2,2,2,2 under legacy appearance and the one-argument zero thickness
            // otherwise. This class assigns padding only in its constructors.
            if (IsLegacyAppearanceModeEnabled)
                this.DB.Padding = new ImGearARTThickness(2, 2, 2, 2);
            else
                this.DB.Padding = new ImGearARTThickness(0);
        }

        /// <summary>
        /// The text type is left to whatever the three-argument ImGearARTText constructor sets.
        /// </summary>
        public ImGearARTTextStamp(IImGearRectangle rect, string text, IImGearRGBQuad textColor)
        {
            this.DB = new ImGearARTText(rect, text, textColor);
            if (IsLegacyAppearanceModeEnabled)
                this.DB.Padding = new ImGearARTThickness(2, 2, 2, 2);
            else
                this.DB.Padding = new ImGearARTThickness(0);
        }

        /// <summary>
        /// DIRECT_TEXT is passed together with the font name, size and style to the full
        /// ImGearARTText constructor.
        /// </summary>
        public ImGearARTTextStamp(IImGearRectangle rect, string text, IImGearRGBQuad textColor, string fontName, float fontSize, ImGearARTFontStyles fontStyle)
        {
            this.DB = new ImGearARTText(rect, text, textColor, ImGearARTTextType.DIRECT_TEXT, -1, null,
                null, false, 255, fontName, fontSize, fontStyle, null, null);
            if (IsLegacyAppearanceModeEnabled)
                this.DB.Padding = new ImGearARTThickness(2, 2, 2, 2);
            else
                this.DB.Padding = new ImGearARTThickness(0);
        }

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
                // Using != on object compares references, so an equal value in a different box
                // still counts as a change and raises the event.
                if (DB.UserData != value)
                {
                    // Reading the old value through the public getter calls AA with View again
                    // before DB is written.
                    object obj_ = UserData;
                    DB.UserData = value;
                    OnPropertyChanged("UserData", obj_, value);
                }
            }
        }

        public override bool Visible
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return DB.Visible;
            }
            set
            {
                AA(ImGearARTAccessRights.Edit);
                if (DB.Visible != value)
                {
                    bool old_ = DB.Visible;
                    DB.Visible = value;
                    OnPropertyChanged("Visible", old_, value);
                }
            }
        }

        /// <summary>
        /// This always returns TEXT_STAMP, whatever TextType DB holds.
        /// </summary>
        public override ImGearARTMarkType Type
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return ImGearARTMarkType.TEXT_STAMP;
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
                // String != compares contents, so assigning an equal string raises no event.
                if (DB.Text != value)
                {
                    string old_ = DB.Text;
                    DB.Text = value;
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
                // The interface comparison is by reference, so a new color object with the same
                // channels still raises the event.
                if (DB.TextColor != value)
                {
                    IImGearRGBQuad old_ = DB.TextColor;
                    DB.TextColor = value;
                    OnPropertyChanged("TextColor", old_, value);
                }
            }
        }

        public int X
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return DB.X;
            }
            set
            {
                // X and Y pass the Move right to AA, and Width and Height below pass Resize.
                AA(ImGearARTAccessRights.Move);
                if (DB.X != value)
                {
                    int old_ = DB.X;
                    DB.X = value;
                    OnPropertyChanged("X", old_, value);
                }
            }
        }

        public int Y
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return DB.Y;
            }
            set
            {
                AA(ImGearARTAccessRights.Move);
                if (DB.Y != value)
                {
                    int old_ = DB.Y;
                    DB.Y = value;
                    OnPropertyChanged("Y", old_, value);
                }
            }
        }

        public int Width
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return DB.Width;
            }
            set
            {
                AA(ImGearARTAccessRights.Resize);
                if (DB.Width != value)
                {
                    int old_ = DB.Width;
                    DB.Width = value;
                    OnPropertyChanged("Width", old_, value);
                }
            }
        }

        public int Height
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return DB.Height;
            }
            set
            {
                AA(ImGearARTAccessRights.Resize);
                if (DB.Height != value)
                {
                    int old_ = DB.Height;
                    DB.Height = value;
                    OnPropertyChanged("Height", old_, value);
                }
            }
        }

        public override ImGearRectangle Bounds
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return DB.Bounds;
            }
        }

        public string FontName
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return DB.FontName;
            }
            set
            {
                AA(ImGearARTAccessRights.Edit);
                if (DB.FontName != value)
                {
                    string old_ = DB.FontName;
                    DB.FontName = value;
                    OnPropertyChanged("FontName", old_, value);
                }
            }
        }

        public float FontSize
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return DB.FontSize;
            }
            set
            {
                AA(ImGearARTAccessRights.Edit);
                // This is an exact float comparison, so any difference, however small, raises the
                // event.
                if (DB.FontSize != value)
                {
                    float old_ = DB.FontSize;
                    DB.FontSize = value;
                    OnPropertyChanged("FontSize", old_, value);
                }
            }
        }

        public ImGearARTFontStyles FontStyleART
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return DB.FontStyleART;
            }
            set
            {
                AA(ImGearARTAccessRights.Edit);
                if (DB.FontStyleART != value)
                {
                    ImGearARTFontStyles old_ = DB.FontStyleART;
                    DB.FontStyleART = value;
                    OnPropertyChanged("FontStyleART", old_, value);
                }
            }
        }

        public bool FontDisablePPM
        {
            get
            {
                AA(ImGearARTAccessRights.View);
                return DB.FontDisablePPM;
            }
            set
            {
                AA(ImGearARTAccessRights.Edit);
                if (DB.FontDisablePPM != value)
                {
                    bool old_ = DB.FontDisablePPM;
                    DB.FontDisablePPM = value;
                    OnPropertyChanged("FontDisablePPM", old_, value);
                }
            }
        }

        /// <summary>
        /// WriteToXml, GetState and Draw forward to DB with no AA call and no event. The state
        /// object returned is the one DB produces.
        /// </summary>
        internal override void WriteToXml(ImGearARTMarkInfo obj)
        {
            DB.WriteToXml(obj);
        }

        internal override object GetState()
        {
            return DB.GetState();
        }

        internal override void Draw(A.MB appearance, Graphics displayGraphics)
        {
            DB.Draw(appearance, displayGraphics);
        }

        /// <summary>
        /// Does nothing for this mark.
        /// </summary>
        internal override void VersionInitialize(ImGearARTMarkType type)
        {
        }

        /// <summary>
        /// The X and Y events carry no values and fire only for a nonzero offset on that axis;
        /// Move(3, 0) raises X alone. OnMarkMoved fires every time, even for (0, 0).
        /// </summary>
        public override void Move(int offsetX, int offsetY)
        {
            AA(ImGearARTAccessRights.Move);
            DB.Move(offsetX, offsetY);
            if (offsetX != 0)
                OnPropertyChanged("X");
            if (offsetY != 0)
                OnPropertyChanged("Y");
            OnMarkMoved(offsetX, offsetY);
        }

        /// <summary>
        /// Rotate and Flip change DB and then raise their mark event; neither calls AA first.
        /// </summary>
        public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
        {
            DB.Rotate(center, rotationAngle);
            OnMarkRotated(center, rotationAngle);
        }

        public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
        {
            DB.Flip(center, flipMode);
            OnMarkFlipped(center, flipMode);
        }

        /// <summary>
        /// The sequence matches the other text marks. Each public setter raises its own event, and
        /// history logging, held off while the mark scales, is resumed only if this call held it off.
        /// </summary>
        public override void Scale(double scaleX, double scaleY)
        {
            bool b = AD();
            // The current bounds come from DB directly, without the View call to AA, and are
            // passed to ScaleRectangle.
            ImGearRectangle rect = DB.Bounds;
            rect = ScaleRectangle(rect, scaleX, scaleY);
            X = rect.Left;
            Y = rect.Top;
            Width = rect.Width;
            Height = rect.Height;
            // PD gets DB's current font size and both factors, and its result goes through the
            // FontSize setter with its Edit call to AA.
            FontSize = PD(DB.FontSize, scaleX, scaleY);
            if (b)
                BD();
            // OnMarkScaled is raised even when no setter found a changed value.
            OnMarkScaled(scaleX, scaleY);
        }

        /// <summary>
        /// This forwards to DB with no AA call.
        /// </summary>
        public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
        {
            return this.DB.GetRenderBounds(pageDisplay);
        }

        /// <summary>
        /// This passes Edit to AA and returns DB's result unchanged.
        /// </summary>
        public bool BeginEdit(IImGearScrollableView pageView, ImGearPageDisplay pageDisplay)
        {
            AA(ImGearARTAccessRights.Edit);
            return this.DB.BeginEdit(pageView, pageDisplay);
        }

        public void EndEdit(IImGearScrollableView pageView)
        {
            AA(ImGearARTAccessRights.Edit);
            // The text is captured before DB ends the edit so that the event can carry both
            // values.
            string oldValue = DB.Text;
            this.DB.EndEdit(pageView);
            // The two values are not compared, so this event fires even when the edit left the
            // text unchanged.
            OnPropertyChanged("Text", oldValue, DB.Text);
        }

        /// <summary>
        /// ResetState and ApplyState forward to DB with no AA call and no event.
        /// </summary>
        internal override void ResetState()
        {
            this.DB.ResetState();
        }

        internal override void ApplyState(A.NB z)
        {
            this.DB.ApplyState(z);
        }
    }
}
