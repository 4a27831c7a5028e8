using System;

using System.Drawing.Drawing2D;
using System.Drawing;

#region Disable Warnings
#pragma warning disable 1591
#endregion

namespace ImageGear.ART
{
    /// <summary>
    /// This wrapper delegates all state to DB. Each public member first checks an access right, and
    /// each setter raises a change notification only when the value actually differs.
    /// </summary>
    public class ImGearARTTextCallout : ImGearARTMark
    {
        internal ImGearARTText DB;
        /// <summary>The mark of the current version this legacy mark stands for (ImGearARTMark.FromLegacyMark).</summary>
        internal ImGearARTText ConvertedMark { get { return DB; } }

        /// <summary>
        /// The internal constructor leaves the callout unset; it is attached later through DB or
        /// the Callout setter.
        /// </summary>
        internal ImGearARTTextCallout(ImGearARTMarkInfo A) : base()
        {
            DB = new ImGearARTText(A);
        }

        /// <summary>
        /// Constructor with the specified region, string text and text color.
        /// </summary>
        /// <param name="rect">ARTText Mark's region.</param>
        /// <param name="text">Text to be shown.</param>
        /// <param name="textColor">The text color set to mark</param>
        /// <param name="callout">Callout</param>
        public ImGearARTTextCallout(ImageGear.Core.IImGearRectangle rect, string text, ImageGear.Core.IImGearRGBQuad textColor, ImGearARTCallout callout) : base()
        {
            DB = new ImGearARTText(rect, text, textColor);
            // The callout is assigned to DB directly, so no access check runs and no property
            // change is raised during construction.
            DB.Callout = callout;
        }

        /// <summary>
        /// Constructor with the specified region, string text, text color, font name, size and style.
        /// </summary>
        /// <param name="rect">ARTText Mark's region.</param>
        /// <param name="text">Text to be shown.</param>
        /// <param name="textColor">The text color set to mark.</param>
        /// <param name="fontName">Font name.</param>
        /// <param name="fontSize">Font size.</param>
        /// <param name="fontStyle">Font style.</param>
        /// <param name="callout">Callout</param>
        public ImGearARTTextCallout(ImageGear.Core.IImGearRectangle rect, string text, ImageGear.Core.IImGearRGBQuad textColor, string fontName, float fontSize, ImGearARTFontStyles fontStyle, ImGearARTCallout callout)
            : base()
        {
            // The font variant fixes DIRECT_TEXT with 255 and null or default extras, and passes
            // the callout straight into the constructor instead of assigning it afterwards.
            DB = new ImGearARTText(rect, text, textColor, ImGearARTTextType.DIRECT_TEXT, -1, null, null, false, 255, fontName, fontSize, fontStyle, null, callout);
        }

        /// <summary>
        /// Overrides the selection type of the mark.
        /// </summary>
        public override ImGearARTSelectionType SelectionType
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return DB.SelectionType;
            }
        }

        /// <summary>
        /// Supplies a marker for users to map the mark to their application data.
        /// </summary>
        /// <remarks>
        /// This member is an alternate value that complements the Type property. While the value of the Type property
        /// is reserved for internal use, the UserData can be used to identify "user-defined" type
        /// information or implement other custom functionality.
        /// </remarks>
        public override object UserData
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return DB.UserData;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                // The comparison is by reference for object values, so assigning an equal but
                // distinct object still counts as a change and raises the notification.
                if (DB.UserData != value)
                {
                    // The old value is read through the UserData getter, which runs a second View
                    // access check. The other setters read DB directly.
                    object oldUserData = UserData;
                    DB.UserData = value;
                    OnPropertyChanged("UserData", oldUserData, value);
                }
            }
        }

        /// <summary>
        /// Controls the visible property of a mark in the mark container.
        /// </summary>
        public override bool Visible
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return DB.Visible;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                if (DB.Visible != value)
                {
                    bool oldVisible = DB.Visible;
                    DB.Visible = value;
                    OnPropertyChanged("Visible", oldVisible, value);
                }
            }
        }
        /// <summary>
        /// Overrides the type of the mark container.
        /// </summary>
        public override ImGearARTMarkType Type
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                // The type is fixed as CALLOUT regardless of DB, though reading it still needs the
                // View right.
                return ImGearARTMarkType.CALLOUT;
            }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Text
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return DB.Text;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                if (DB.Text != value)
                {
                    string oldText = DB.Text;
                    DB.Text = value;
                    OnPropertyChanged("Text", oldText, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the text color.
        /// </summary>
        public ImageGear.Core.IImGearRGBQuad TextColor
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return DB.TextColor;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                // The interface comparison is by reference, so a new colour object with the same
                // components still raises TextColor.
                if (DB.TextColor != value)
                {
                    ImageGear.Core.IImGearRGBQuad oldTC = DB.TextColor;
                    DB.TextColor = value;
                    OnPropertyChanged("TextColor", oldTC, value);
                }
            }
        }

        public int X
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return DB.X;
            }
            set
            {
                // Changing the position needs the Move right, while the Width and Height setters
                // need Resize and the text and font setters need Edit.
                CheckAccessRights(ImGearARTAccessRights.Move);
                if (DB.X != value)
                {
                    int oldX = DB.X;
                    DB.X = value;
                    OnPropertyChanged("X", oldX, value);
                }
            }
        }

        public int Y
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return DB.Y;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Move);
                if (DB.Y != value)
                {
                    int oldY = DB.Y;
                    DB.Y = value;
                    OnPropertyChanged("Y", oldY, value);
                }
            }
        }

        public int Width
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return DB.Width;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Resize);
                if (DB.Width != value)
                {
                    int oldWidth = DB.Width;
                    DB.Width = value;
                    OnPropertyChanged("Width", oldWidth, value);
                }
            }
        }

        public int Height
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return DB.Height;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Resize);
                if (DB.Height != value)
                {
                    int oldHeight = DB.Height;
                    DB.Height = value;
                    OnPropertyChanged("Height", oldHeight, value);
                }
            }
        }

        /// <summary>
        /// Returns the rectangle containing the entire ART Text mark.
        /// </summary>
        public override ImageGear.Core.ImGearRectangle Bounds
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return DB.Bounds;
            }
        }

        /// <summary>
        /// Overrides Bounds for hit testing. 
        /// </summary> 
        public override ImageGear.Core.ImGearRectangle HitTestBounds
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return DB.HitTestBounds;
            }
        }

        /// <summary>
        /// Gets or sets font name.
        /// </summary>
        public string FontName
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return DB.FontName;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                if (DB.FontName != value)
                {
                    string oldFontName = DB.FontName;
                    DB.FontName = value;
                    OnPropertyChanged("FontName", oldFontName, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets font size.
        /// </summary>
        public float FontSize
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return DB.FontSize;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                // The exact float comparison means any difference at all, even rounding noise from
                // scaling, raises FontSize.
                if (DB.FontSize != value)
                {
                    float oldFontSize = DB.FontSize;
                    DB.FontSize = value;
                    OnPropertyChanged("FontSize", oldFontSize, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets font style.
        /// </summary>
        public ImGearARTFontStyles FontStyleART
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return DB.FontStyleART;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                if (DB.FontStyleART != value)
                {
                    ImGearARTFontStyles oldFontStyle = DB.FontStyleART;
                    DB.FontStyleART = value;
                    // The notification uses the name "FontStyle", not the property name
                    // FontStyleART, so listeners must match on "FontStyle".
                    OnPropertyChanged("FontStyle", oldFontStyle, value);
                }
            }
        }

        public bool FontDisablePPM
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return DB.FontDisablePPM;
            }

            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                if (DB.FontDisablePPM != value)
                {
                    bool oldFontDisablePPM = DB.FontDisablePPM;
                    DB.FontDisablePPM = value;
                    OnPropertyChanged("FontDisablePPM", oldFontDisablePPM, value);
                }
            }
        }
        /// <summary>
        /// Gets or sets callout.
        /// </summary>
        public ImGearARTCallout Callout
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                ImGearARTCallout callout = DB.Callout;
                if (callout != null)
                {
                    // Each read of Callout subscribes these handlers again and never unsubscribes
                    // them, so repeated reads of the same callout attach duplicate handlers. One
                    // callout change then raises the matching "Callout" notification once per
                    // earlier read.
                    callout.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnCalloutPropertyChanged);
                    callout.ARTPropertyChanged += new ARTPropertyChangedEventHandler(OnCalloutARTPropertyChanged);
                }
                return callout;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                if (DB.Callout != value)
                {
                    ImGearARTCallout oldCallout = DB.Callout;
                    DB.Callout = value;
                    OnPropertyChanged("Callout", oldCallout, value);
                }
            }
        }

        private void OnCalloutPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The sender's stored callout is compared with the current callout's, so events from a
            // callout that has been replaced are ignored. Wrappers that share the same stored
            // callout still count as the current callout.
            ImageGear.ART.XML.ImGearARTXMLcallout a = ((ImGearARTCallout)sender).callout;
            if (DB.Callout != null && a == DB.Callout.callout)
                OnPropertyChanged("Callout");
        }

        private void OnCalloutARTPropertyChanged(object sender, ImGearARTPropertyChangedEventArgs e)
        {
            // The callout's own property name is forwarded with a "Callout." prefix, for example
            // "Callout.X", and keeps the old and new values, so listeners can tell callout changes
            // from text-mark changes.
            ImageGear.ART.XML.ImGearARTXMLcallout a = ((ImGearARTCallout)sender).callout;
            if (DB.Callout != null && a == DB.Callout.callout)
                OnPropertyChanged("Callout." + e.PropertyName, e.OldPropertyValue, e.NewPropertyValue);
        }

        #region *** Internal Methods ***///

        internal override void WriteToXml(ImGearARTMarkInfo A)
        {
            DB.WriteToXml(A);
        }

        internal override object GetState()
        {
            return DB.GetState();
        }

        /// <summary>
        /// Uses the supplied graphics object to paint both the text and the callout line.
        /// </summary>
        internal override void Draw(A.MB mc, System.Drawing.Graphics g)
        {
            DB.Draw(mc, g);
        }

        /// <summary>
        /// Uses the supplied graphics object to paint callout line only.
        /// </summary>
        internal override void DrawSelection(A.MB mc, System.Drawing.Graphics g)
        {
            DB.DrawSelection(mc, g);
        }

        /// <summary>
        /// This method performs special work on a mark type that requires tasks to be done
        /// once the mark has been added to a collection.
        /// </summary>
        /// <param name="type">Mark Type</param>
        internal override void VersionInitialize(ImGearARTMarkType type) { }

        ///<summary>
        /// Offsets the mark to a new location by specifying horizontal and vertical offset values.
        /// The Image Gear control invokes this method to offset a ART Text mark, or the user can call 
        /// it directly. The Move method updates the mark's values and triggers the MarkMoved event.
        /// </summary>
        ///<param name="offsetX">The horizontal distance to move the mark.</param>
        ///<param name="offsetY">The vertical distance to move the mark.</param>
        public override void Move(int offsetX, int offsetY)
        {
            // Move checks the Move right, but Rotate and Flip below make no access check of their
            // own.
            CheckAccessRights(ImGearARTAccessRights.Move);
            DB.Move(offsetX, offsetY);
            // A zero offset on an axis raises no change for that coordinate, but MarkMoved is
            // always raised, even when both offsets are zero.
            if (offsetX != 0)
                OnPropertyChanged("X");
            if (offsetY != 0)
                OnPropertyChanged("Y");
            OnMarkMoved(offsetX, offsetY);
        }

        ///<summary>
        /// Rotates the mark container at a new location by specifying horizontal, vertical angle.
        /// The Image Gear control invokes this method to offset a ART Text mark, or the user can call 
        /// it directly. The Rotate method updates the mark's values and triggers the MarkRotated event.
        ///</summary>
        ///<param name="center">Center image of rotation.</param>
        ///<param name="rotationAngle">Angle of rotation.</param>
        public override void Rotate(ImageGear.Core.ImGearPoint center, ImageGear.Core.ImGearRotationValues rotationAngle)
        {
            DB.Rotate(center, rotationAngle);
            OnMarkRotated(center, rotationAngle);
        }

        ///<summary>
        /// Flips the mark container flipping type.
        /// The Image Gear control invokes this method to flip a ART mark, or the user can call 
        /// it directly.
        ///</summary>
        ///<param name="center">Center of image.</param>
        ///<param name="flipMode">The way the mark should be flipped.</param>
        public override void Flip(ImageGear.Core.ImGearPoint center, ImageGear.Core.ImGearFlipModes flipMode)
        {
            DB.Flip(center, flipMode);
            OnMarkFlipped(center, flipMode);
        }

        ///<summary>
        /// Scales the mark to a new location by specifying horizontal and vertical scale values.
        /// The Image Gear control invokes this method to scale a ART Text mark, or the user can call 
        /// it directly. The Scale method updates the mark's values and triggers the MarkScaled event.
        ///</summary>
        ///<param name="scaleX">The horizontal scale value.</param>
        ///<param name="scaleY">The vertical scale value.</param>
        public override void Scale(double scaleX, double scaleY)
        {
            // History logging is held off before any bounds change, because the X, Y, Width,
            // Height and FontSize setters below alter the mark; it is resumed afterwards only if
            // this call held it off, as the other text marks do.
            bool autoFit = AD();

            //
            // Text & Font
            //
            ImageGear.Core.ImGearRectangle newBounds = DB.Bounds;
            // Scaling goes through the public setters rather than DB directly, so each changed
            // coordinate, size and font size raises its own property change and passes the Move,
            // Resize or Edit access check.
            newBounds = ND(newBounds, scaleX, scaleY);
            X = newBounds.Left;
            Y = newBounds.Top;
            Width = newBounds.Width;
            Height = newBounds.Height;
            // The new font size is derived from the current DB.FontSize, so it is read only after
            // the bounds setters have run; those setters do not touch the font size.
            FontSize = PD(DB.FontSize, scaleX, scaleY);

            //
            // Callout
            //
            if (Callout != null)
            {
                // Reading Callout adds event subscriptions, while DB.Callout does not, so the
                // values below are read through DB and written through Callout to raise
                // notifications.
                if (DB.Callout != null)
                {
                    ImageGear.Core.ImGearPoint newCallout0;

                    //
                    // Measure endpoint (x,y) 
                    //
                    newCallout0 = new ImageGear.Core.ImGearPoint(DB.Callout.X, DB.Callout.Y);
                    // The endpoint is scaled on its own because it lies outside the text
                    // rectangle. Scaling only the bounds would leave the callout line pointing at
                    // the old spot.
                    newCallout0 = MD(newCallout0, scaleX, scaleY);
                    Callout.X = newCallout0.X;
                    Callout.Y = newCallout0.Y;

                    //
                    // Line -> Width
                    //
                    if (Callout.Line != null)
                    {
                        // Both checks are needed: Callout.Line gives the target to write to, and
                        // DB.Callout.Line gives the width the new value is derived from.
                        if (DB.Callout.Line != null)
                            Callout.Line.Width = OD(DB.Callout.Line.Width, scaleX, scaleY);
                    }
                }
            }

            //
            // Resume history logging if it was held off above.
            //
            if (autoFit)
                BD();

            // MarkScaled is raised last, after the per-property notifications, so its handlers see
            // the fully scaled mark.
            OnMarkScaled(scaleX, scaleY);
        }

        public override ImageGear.Core.ImGearRectangle GetRenderBounds(ImageGear.Display.IImGearPageDisplay pageDisplay)
        {
            return DB.GetRenderBounds(pageDisplay);
        }

        public ImageGear.Core.ImGearSize GetAutoFitSize(ImageGear.Display.IImGearScrollableView pageView,
            ImageGear.Display.IImGearPageDisplay pageDisplay, ImGearARTTextAutoFitMode autoFitMode)
        {
            return DB.GetAutoFitSize(pageView, pageDisplay, autoFitMode);
        }

        public int GetOverflowedTextLength(ImageGear.Display.IImGearScrollableView pageView, ImageGear.Display.IImGearPageDisplay pageDisplay)
        {
            return DB.GetOverflowedTextLength(pageView, pageDisplay);
        }


        internal override void ResetState()
        {
            DB.ResetState();
        }

        internal override void ApplyState(A.NB A)
        {
            DB.ApplyState(A);
        }

        public bool BeginEdit(ImageGear.Display.IImGearScrollableView pageView, ImageGear.Display.ImGearPageDisplay pageDisplay)
        {
            // Entering in-place editing needs the Edit right, the same right as setting Text
            // directly.
            CheckAccessRights(ImGearARTAccessRights.Edit);
            return DB.BeginEdit(pageView, pageDisplay);
        }
        public void EndEdit(ImageGear.Display.IImGearScrollableView pageView)
        {
            CheckAccessRights(ImGearARTAccessRights.Edit);
            // The text is captured before EndEdit because editing commits the new text into DB.
            // The Text notification is raised even when the text did not change, unlike the Text
            // setter.
            string oldText = DB.Text;
            DB.EndEdit(pageView);
            OnPropertyChanged("Text", oldText, DB.Text);
        }
    }
    #endregion 

}
