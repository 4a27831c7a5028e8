using System;
using System.Drawing;
using System.Xml.Serialization;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Display;

namespace ImageGear.ART
{
    /// <span class="code-SummaryComment"><summary></span>
    /// The ImGearARTPinUpText object is derived from ImGearARTMark 
    /// and used to paste some text over an image.
    /// The main property of ImGearARTPinUpText is the ImGearARTPin structure 
    /// which is drawing attributes for a line connecting the text box 
    /// to the image segment being commented.
    /// <span class="code-SummaryComment"></summary></span>
    public class ImGearARTPinUpText : ImGearARTMark
    {

        /// <summary>
        /// A pin-up text is a text mark with a pin. All state lives here, and this class adds
        /// access checks and change events.
        /// </summary>
        internal ImGearARTText textMark;
        /// <summary>The mark of the current version this legacy mark stands for (ImGearARTMark.FromLegacyMark).</summary>
        internal ImGearARTText ConvertedMark { get { return textMark; } }
        #region Constructors

        /// <span class="code-SummaryComment"><summary></span>
        /// Internal constructor.
        /// <span class="code-SummaryComment"></summary></span>
        internal ImGearARTPinUpText(ImGearARTMarkInfo markData)
        {
            textMark = new ImGearARTText(markData);
            // Marks restored from data are tagged with the same actual type as marks created in
            // code. This keeps them consistent when they are later saved.
            textMark.ActualMarkType = ImGearARTText.p.B;

        } // ImGearARTPinUpText / ctor





        /// <span class="code-SummaryComment"><summary></span>
        /// Constructs a new instance of the ImGearARTPinUpText class.
        /// <para></para><span class="code-SummaryComment"></summary></span>
        /// <param name="rect"> A rectangle indicating where the text
        /// object to be inserted. The whole pin-up text object rectangle
        /// will be the rectangle returned by the Bounds property. </param>
        /// <param name="text"> A string containing the text of the mark. </param>
        /// <param name="textColor"> An ImGearRGBQuad representing color of the
        /// text. </param>
        /// <span class="code-HTMLCallout"><pre lang="cs"></span>
        /// // Example is placed in the ImGearARTPage.Add method help.
        /// <span class="code-HTMLCallout"></pre></span>
        public ImGearARTPinUpText(IImGearRectangle rect, string text, IImGearRGBQuad textColor)
        {
            textMark = new ImGearARTText(rect, text, textColor);
            // Without an explicit colour the pin defaults to yellow (255, 255, 0).
            textMark.Pin = new ImGearARTPin(new ImGearRGBQuad(255, 255, 0));
            // The type tag is set after the pin so that it covers a fully built mark.
            textMark.ActualMarkType = ImGearARTText.p.B;

        } // ImGearARTPinUpText / ctor





        /// <span class="code-SummaryComment"><summary></span>
        /// Constructs a new instance of the ImGearARTPinUpText class.
        /// <para></para><span class="code-SummaryComment"></summary></span>
        /// <param name="rect"> A rectangle indicating where the text
        /// object to be inserted. The whole pin-up text object rectangle
        /// will be the rectangle returned by the Bounds property. </param>
        /// <param name="text"> A string containing the text of the mark. </param>
        /// <param name="textColor"> An IImGearRGBQuad representing color
        /// of the text. </param>
        /// <span class="code-SummaryComment"></summary></span>
        public ImGearARTPinUpText(IImGearRectangle rect, string text,
                                      IImGearRGBQuad textColor,
                              string fontName, float fontSize, ImGearARTFontStyles fontStyle,
                              IImGearRGBQuad pinColor)
        {

            // The nulls give no fill and no border, and shading is off, so only the text and pin
            // are drawn. The pin colour comes from the caller instead of the yellow default.
            textMark = new ImGearARTText(rect, text, textColor, ImGearARTTextType.DIRECT_TEXT,
                                    -1, null, null, false, 255,
                                    fontName, fontSize, fontStyle,
                                    new ImGearARTPin(pinColor), null);
            textMark.ActualMarkType = ImGearARTText.p.B;

        } // ImGearARTPinUpText / ctor




        #endregion Constructors
        #region Properties

        /// <span class="code-SummaryComment"><summary></span>
        /// <p>Gets type of selection algorithm which this mark allows.</p>
        /// <span class="code-SummaryComment"></summary></span>
        public override ImGearARTSelectionType SelectionType
        {
            get
            {
                // Reads check the View right, and writes check Edit, Move or Resize.
                BarcodeMeta(ImGearARTAccessRights.View);
                return textMark.SelectionType;
            }
        } // ImGearARTPinUpText / SelectionType




        /// <span class="code-SummaryComment"><summary></span>
        /// Gets or sets a value indicating whether a mark is visible.
        /// <span class="code-SummaryComment"></summary></span>
        public override bool Visible
        {
            get
            {
                BarcodeMeta(ImGearARTAccessRights.View);
                return textMark.Visible;
            }
            set
            {
                BarcodeMeta(ImGearARTAccessRights.Edit);
                if (textMark.Visible != value)
                {
                    bool oldValue = textMark.Visible;
                    textMark.Visible = value;
                    OnPropertyChanged(A.DE.B(800), oldValue, value);
                }
            }
        } // ImGearARTPinUpText / Visible




        /// <span class="code-SummaryComment"><summary></span>
        /// Gets the type of the mark.
        /// <span class="code-SummaryComment"></summary></span>
        public override ImGearARTMarkType Type
        {
            get
            {
                BarcodeMeta(ImGearARTAccessRights.View);
                // The type is fixed and does not depend on the stored data.
                return ImGearARTMarkType.PIN_UP_TEXT;
            }
        } // ImGearARTPinUpText / Type




        /// <span class="code-SummaryComment"><summary></span>
        /// Gets or sets text of the mark.
        /// <span class="code-SummaryComment"></summary></span>
        public string Text
        {
            get
            {
                BarcodeMeta(ImGearARTAccessRights.View);
                return textMark.Text;
            }
            set
            {
                BarcodeMeta(ImGearARTAccessRights.Edit);
                if (textMark.Text != value)
                {
                    string oldValue = textMark.Text;
                    textMark.Text = value;
                    OnPropertyChanged(A.DE.B(2204), oldValue, value);
                }
            }
        } // ImGearARTPinUpText / Text




        /// <span class="code-SummaryComment"><summary></span>
        /// Gets or sets color of the text.
        /// <span class="code-SummaryComment"></summary></span>
        public IImGearRGBQuad TextColor
        {
            get
            {
                BarcodeMeta(ImGearARTAccessRights.View);
                return textMark.TextColor;
            }
            set
            {
                BarcodeMeta(ImGearARTAccessRights.Edit);
                // This is an interface comparison, so it is by reference. An equal but distinct
                // colour object still raises an event.
                if (textMark.TextColor != value)
                {
                    IImGearRGBQuad oldValue = textMark.TextColor;
                    textMark.TextColor = value;
                    OnPropertyChanged(A.DE.B(2251), oldValue, value);
                }
            }
        } // ImGearARTPinUpText / TextColor



        /// <span class="code-SummaryComment"><summary></span>
        /// Gets or sets color of the pin.
        /// <span class="code-SummaryComment"></summary></span>
        public IImGearRGBQuad PinColor
        {
            get
            {
                BarcodeMeta(ImGearARTAccessRights.View);
                // Pin colour is read through the text mark's pin. The constructors that take a
                // rect always create a pin.
                return textMark.Pin.Color;
            }
            set
            {
                BarcodeMeta(ImGearARTAccessRights.Edit);
                if (textMark.Pin.Color != value)
                {
                    IImGearRGBQuad oldValue = textMark.Pin.Color;
                    textMark.Pin.Color = value;
                    // The pin colour has its own property event, separate from the text colour.
                    OnPropertyChanged(A.DE.B(4789), oldValue, value);
                }
            }
        } // ImGearARTPinUpText / PinColor




        /// <span class="code-SummaryComment"><summary></span>
        /// Gets or sets a new x-coordinate in the top left mark corner.
        /// <span class="code-SummaryComment"></summary></span>
        public int X
        {
            get
            {
                BarcodeMeta(ImGearARTAccessRights.View);
                return textMark.X;
            }
            set
            {
                // Moving needs the Move right. The event carries old and new values for undo or
                // redraw.
                BarcodeMeta(ImGearARTAccessRights.Move);
                if (textMark.X != value)
                {
                    int oldValue = textMark.X;
                    textMark.X = value;
                    OnPropertyChanged(A.DE.B(2058), oldValue, value);
                }
            }
        } // ImGearARTPinUpText / X



        /// <span class="code-SummaryComment"><summary></span>
        /// Gets or sets a new y-coordinate in the top left mark corner.
        /// <span class="code-SummaryComment"></summary></span>
        public int Y
        {
            get
            {
                BarcodeMeta(ImGearARTAccessRights.View);
                return textMark.Y;
            }
            set
            {
                BarcodeMeta(ImGearARTAccessRights.Move);
                if (textMark.Y != value)
                {
                    int oldValue = textMark.Y;
                    textMark.Y = value;
                    OnPropertyChanged(A.DE.B(2061), oldValue, value);
                }
            }
        } // ImGearARTPinUpText / Y




        /// <span class="code-SummaryComment"><summary></span>
        /// Gets or sets the width of the pin-up text object.
        /// <span class="code-SummaryComment"></summary></span>
        public int Width
        {
            get
            {
                BarcodeMeta(ImGearARTAccessRights.View);
                return textMark.Width;
            }
            set
            {
                // Resizing needs the Resize right, separate from Move and Edit.
                BarcodeMeta(ImGearARTAccessRights.Resize);
                if (textMark.Width != value)
                {
                    int oldValue = textMark.Width;
                    textMark.Width = value;
                    OnPropertyChanged(A.DE.B(980), oldValue, value);
                }
            }
        } // ImGearARTPinUpText / Width




        /// <span class="code-SummaryComment"><summary></span>
        /// Gets or sets the heigth of the pin-up text object.
        /// <span class="code-SummaryComment"></summary></span>
        public int Height
        {
            get
            {
                BarcodeMeta(ImGearARTAccessRights.View);
                return textMark.Height;
            }
            set
            {
                BarcodeMeta(ImGearARTAccessRights.Resize);
                if (textMark.Height != value)
                {
                    int oldValue = textMark.Height;
                    textMark.Height = value;
                    OnPropertyChanged(A.DE.B(2064), oldValue, value);
                }
            }
        } // ImGearARTPinUpText / Height




        /// <span class="code-SummaryComment"><summary></span>
        /// Gets a rectangle containing the mark.
        /// <span class="code-SummaryComment"></summary></span>
        public override ImGearRectangle Bounds
        {
            get
            {
                BarcodeMeta(ImGearARTAccessRights.View);
                return textMark.Bounds;
            }
        } // ImGearARTPinUpText / Bounds




        /// <span class="code-SummaryComment"><summary></span>
        /// Gets or sets font name to display pin-up text.
        /// <span class="code-SummaryComment"></summary></span>
        public string FontName
        {
            get
            {
                BarcodeMeta(ImGearARTAccessRights.View);
                return textMark.FontName;
            }
            set
            {
                BarcodeMeta(ImGearARTAccessRights.Edit);
                if (textMark.FontName != value)
                {
                    string oldValue = textMark.FontName;
                    textMark.FontName = value;
                    OnPropertyChanged(A.DE.B(1245), oldValue, value);
                }
            }
        } // ImGearARTPinUpText / FontName



        /// <span class="code-SummaryComment"><summary></span>
        /// Gets or sets size of the font to display pin-up text.
        /// <span class="code-SummaryComment"></summary></span>
        public float FontSize
        {
            get
            {
                BarcodeMeta(ImGearARTAccessRights.View);
                return textMark.FontSize;
            }
            set
            {
                BarcodeMeta(ImGearARTAccessRights.Edit);
                // This is an exact float compare, so scaled sizes that differ slightly still raise
                // an event.
                if (textMark.FontSize != value)
                {
                    float oldValue = textMark.FontSize;
                    textMark.FontSize = value;
                    OnPropertyChanged(A.DE.B(1262), oldValue, value);
                }
            }
        } // ImGearARTPinUpText / FontSize



        /// <span class="code-SummaryComment"><summary></span>
        /// Gets or sets font style to display pin-up text.
        /// <span class="code-SummaryComment"></summary></span>
        public ImGearARTFontStyles FontStyleART
        {
            get
            {
                BarcodeMeta(ImGearARTAccessRights.View);
                return textMark.FontStyleART;
            }
            set
            {
                BarcodeMeta(ImGearARTAccessRights.Edit);
                if (textMark.FontStyleART != value)
                {
                    ImGearARTFontStyles oldValue = textMark.FontStyleART;
                    textMark.FontStyleART = value;
                    OnPropertyChanged(A.DE.B(1279), oldValue, value);
                }
            }
        } // ImGearARTPinUpText / FontStyle




        /// <span class="code-SummaryComment"><summary></span>
        /// Gets or sets a property that disables
        /// Pixel point mode.
        /// <para></para><span class="code-SummaryComment"></summary></span>
        /// <span class="code-HTMLCallout"><table border="0" cellpadding="2" cellspacing="0" width="82%"></span>
        /// <span class="code-HTMLCallout"><td width="1%" nowrap class="code-TableHL"><img src="../../html/art/ted.gif"></td></span>
        /// <span class="code-HTMLCallout"><td class="code-TableHL"><nobr><b>Tech Note</b></span>
        /// <span class="code-HTMLCallout"><img src="../../html/art/tri-blue.gif"></nobr></span>
        /// <span class="code-HTMLCallout"></td></span>
        /// <span class="code-HTMLCallout"></table></span>
        /// <span class="code-HTMLCallout"><span class="CalloutText">In the Pixel point mode, font size
        /// is always the same, regardless of zoom factor. But if this mode is disabled, font
        /// size changes according to the zoom factor.</span></span>
        /// <p><br></br></span>
        /// </p>
        /// <span class="code-SummaryComment"></summary></span>
        public bool FontDisablePPM
        {
            get
            {
                BarcodeMeta(ImGearARTAccessRights.View);
                return textMark.FontDisablePPM;
            }
            set
            {
                BarcodeMeta(ImGearARTAccessRights.Edit);
                if (textMark.FontDisablePPM != value)
                {
                    bool oldValue = textMark.FontDisablePPM;
                    textMark.FontDisablePPM = value;
                    OnPropertyChanged(A.DE.B(1304), oldValue, value);
                }
            }
        } // ImGearARTPinUpText / FontDisablePPM





        #endregion Properties
        #region Methods

        /// <summary>
        /// Storing to mark data is delegated entirely to the text mark.
        /// </summary>
        internal override void WriteToXml(ImGearARTMarkInfo markData)
        {
            textMark.WriteToXml(markData);
        } // ImGearARTPinUpText / WriteToXml





        internal override object GetState()
        {
            // The saved form is the text mark's own data, so it must carry the actual type set in
            // the constructors.
            return textMark.GetState();
        } // ImGearARTPinUpText / GetState




        internal override void Draw(A.MB context, Graphics graphics)
        {
            // Padding is recomputed on every draw, not at construction, so switching the
            // appearance mode takes effect on the next paint.
            if (IsLegacyAppearanceModeEnabled)
            {
                // In legacy mode the text is pushed in by 16 units on the first side and 1 on the
                // others. This leaves room beside the text.
                int extHeight = 16;
                textMark.Padding = new ImGearARTThickness(extHeight, 1, 1, 1);
            } // if
            else
            {
                textMark.Padding = new ImGearARTThickness(0);
            } // else
            // The text mark is drawn only after padding is set, so layout uses the current mode.
            textMark.Draw(context, graphics);

        } // ImGearARTPinUpText / Draw



        /// <summary>
        /// This is empty because a pin-up text keeps its fixed type.
        /// </summary>
        internal override void VersionInitialize(ImGearARTMarkType markType)
        {
        } // ImGearARTPinUpText / VersionInitialize





        /// <span class="code-SummaryComment"><summary></span>
        /// Moves the text object by offsets.
        /// <span class="code-SummaryComment"></summary></span>
        /// <span class="code-SummaryComment"><param name="offsetX"></span>
        /// The distance to move along the X axis relative
        /// to the current position. The value can be negative.
        /// <span class="code-SummaryComment"></param></span>
        /// <span class="code-SummaryComment"><param name="offsetY"></span>
        /// The distance to move along the Y axis relative to
        /// the current position. The value can be negative.
        /// <span class="code-SummaryComment"></param></span>
        /// <span class="code-HTMLCallout"><pre lang="cs"></span>
        /// - Example is placed in the ImGearARTPage.Add method help.
        /// <span class="code-HTMLCallout"></pre></span>
        public override void Move(int offsetX, int offsetY)
        {
            // Only the Move right is checked. The text mark moves directly, so X and Y setters are
            // bypassed.
            BarcodeMeta(ImGearARTAccessRights.Move);
            textMark.Move(offsetX, offsetY);
            // No property event is raised for an axis with a zero offset. The moved event below
            // always fires.
            if (offsetX != 0) OnPropertyChanged(A.DE.B(2058));
            if (offsetY != 0) OnPropertyChanged(A.DE.B(2061));
            OnMarkMoved(offsetX, offsetY);
        } // ImGearARTPinUpText / Move





        /// <span class="code-SummaryComment"><summary></span>
        /// <p>
        /// Rotates the pin-up text object on a result of the
        /// Rotate image function.</p>
        /// <span class="code-SummaryComment"></summary></span>
        /// <span class="code-SummaryComment"><param name="center"></span>
        /// An ImGearPoint, representing the pin-up text object
        /// rotation center.
        /// <para></para></span>
        /// <span class="code-SummaryComment"><param name="rotationAngle"></span>
        /// An ImGearRotationValues enumerated value, representing
        /// the pin-up text object rotation angle.
        /// <span class="code-SummaryComment"></param></span>
        /// <span class="code-HTMLCallout"><pre lang="cs"></span>
        /// - Example is placed in the ImGearARTPage.Add method help.
        /// <span class="code-HTMLCallout"></pre></span>
        public override void Rotate(ImGearPoint center,
                                     ImGearRotationValues rotationAngle)
        {
            // Like the note, rotation follows an image rotation and is not gated by an access
            // check.
            textMark.Rotate(center, rotationAngle);
            OnMarkRotated(center, rotationAngle);
            
        } // ImGearARTPinUpText / Rotate




        /// <span class="code-SummaryComment"><summary></span>
        /// <p>
        /// Flips the pin-up text object on a result of the
        /// Flip image function.</p>
        /// <span class="code-SummaryComment"></summary></span>
        /// <span class="code-SummaryComment"><param name="center"></span>
        /// An ImGearPoint, representing the pin-up text object
        /// flipping center.
        /// <para></para></span>
        /// <span class="code-SummaryComment"><param name="flipMode"></span>
        /// An ImGearFlipModes enumerated value, representing
        /// the pin-up text object flip mode.
        /// <span class="code-SummaryComment"></param></span>
        /// <span class="code-HTMLCallout"><pre lang="cs"></span>
        /// - Example is placed in the ImGearARTPage.Add method help.
        /// <span class="code-HTMLCallout"></pre></span>
        public override void Flip(ImGearPoint center,
                                   ImGearFlipModes flipMode)
        {

            textMark.Flip(center, flipMode);
            OnMarkFlipped(center, flipMode);

        } // ImGearARTPinUpText / Flip




        /// <span class="code-SummaryComment"><summary></span>
        /// <p>
        /// Scales the pin-up text object on a result of the
        /// ResizeImageFast() function.</p>
        /// <span class="code-SummaryComment"></summary></span>
        /// <span class="code-SummaryComment"><param name="scaleX"></span>
        /// A floating point value representing the resizing
        /// factor along the X axis. A value less than 1 is for
        /// compression, and greater than 1 for stretching.
        /// <para></para></span>
        /// <span class="code-SummaryComment"><param name="scaleY"></span>
        /// A floating point value representing the resizing
        /// factor along the Y axis. A value less than 1 is for
        /// compression, and greater than 1 for stretching.
        /// <span class="code-SummaryComment"></param></span>
        /// <span class="code-HTMLCallout"><pre lang="cs"></span>
        /// - Example is placed in the ImGearARTPage.Add method help.
        /// <span class="code-HTMLCallout"></pre></span>
        public override void Scale(double scaleX, double scaleY)
        {
            // The grouped history entry is closed at the end only if this call opened it.
            bool selBoundsExists = BeginChange();
            ImGearRectangle r = textMark.Bounds;
            r = ImGearARTMark.ND(r, scaleX, scaleY);
            // These setters check Move and Resize and raise their own events, so scaling needs
            // those rights.
            X = r.Left;
            Y = r.Top;
            Width = r.Width;
            Height = r.Height;
            // The font is scaled with the box so the text keeps its fit, and the FontSize setter
            // checks Edit.
            FontSize = ImGearARTMark.PD(textMark.FontSize, scaleX, scaleY);
            if (selBoundsExists) EndChange();
            OnMarkScaled(scaleX, scaleY);

        } // ImGearARTPinUpText / Scale




        /// <span class="code-SummaryComment"><summary></span>
        /// <p>
        /// Computes bounds of the pin-up text object in pixels,
        /// including additional pixels required
        /// to draw the object if zoom factor is low.</p>
        /// <span class="code-SummaryComment"></summary></span>
        /// <span class="code-SummaryComment"><param name="pageDisplay"></span>
        /// A IImGearPageDisplay interface object.
        /// <span class="code-SummaryComment"></param></span>
        /// <returns>An ImGearRectangle object containing
        /// the mark bounds.</returns>
        public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
        {
            return textMark.GetRenderBounds(pageDisplay);
        } // ImGearARTPinUpText / GetRenderBounds



        internal override void ResetState()
        {
            // Persisting the extra data is delegated to the text mark.
            textMark.ResetState();
            
        } // ImGearARTPinUpText / ResetState




        internal override void ApplyState(A.NB data)
        {
            textMark.ApplyState(data);
        } // ImGearARTPinUpText / ApplyState




        #endregion Methods
    } // ImGearARTPinUpText
} // ImageGear.ART
