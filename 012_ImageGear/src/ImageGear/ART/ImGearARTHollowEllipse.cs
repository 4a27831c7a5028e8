using System;
using System.Drawing;
using ImageGear.Core;
using ImageGear.Formats.Vector;
using ImageGear.Display;

namespace ImageGear.ART
{
    /// <summary>
    /// Represents hollow ellipse annotation.
    /// </summary>
    public class ImGearARTHollowEllipse : ImGearARTMark
    {
        // Private members

        internal ImGearARTEllipse _implementation;
        /// <summary>The mark of the current version this legacy mark stands for (ImGearARTMark.FromLegacyMark).</summary>
        internal ImGearARTEllipse ConvertedMark { get { return _implementation; } }
        #region Constructors

        /// <id>1e5f5cdc-684b-4243-aeb0-d11cf147ca38</id>
        internal ImGearARTHollowEllipse(ImGearARTMarkInfo cookie)
        {
            // This internal constructor does not set opacity or the highlighter flag; it leaves
            // them to the ellipse's own setup.
            _implementation = new ImGearARTEllipse(cookie);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="rect">A ImGearRectangle object specifying the ellipse's size and position within the page display.</param>
        /// <param name="borderColor">A ImGearRGBQuad object representing the color of the ellipse's border.</param>
        /// <id>A0137B9F-36BD-43AA-9BCD-ECA83742B11D</id>
        public ImGearARTHollowEllipse(IImGearRectangle rect, IImGearRGBQuad borderColor)
        {
            // The border is always drawn with a solid pen one pixel wide, and the ellipse is not
            // highlighted.
            _implementation = new ImGearARTEllipse(rect, borderColor, ImGearARTPenStyle.SOLID, 1);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="rect">A ImGearRectangle object specifying the ellipse's size and position within the page display.</param>
        /// <param name="borderColor">A ImGearRGBQuad object representing the color of the ellipse's border.</param>
        /// <param name="borderWidth">Represents ellipse's border width.</param>
        /// <param name="isHighlighted">If set to <code>true</code>, the ellipse is highlighted.</param>
        /// <id>7898BBC6-2D3E-4055-A644-5B1162C45A4F</id>
        public ImGearARTHollowEllipse(IImGearRectangle rect, IImGearRGBQuad borderColor, int borderWidth, bool isHighlighted)
        {
            _implementation = new ImGearARTEllipse(rect, borderColor, ImGearARTPenStyle.SOLID, borderWidth);
            // Same rule as the freeline: outside legacy mode highlighting is reduced opacity, and
            // legacy mode keeps alpha 255 and uses IsHighlighter instead.
            _implementation.Opacity = (!isHighlighted || IsLegacyAppearanceModeEnabled) ? 255 : A.MC.FB;
            // The flag is set only in legacy mode, matching the mode split in the Highlight
            // property.
            if (IsLegacyAppearanceModeEnabled)
            {
                _implementation.IsHighlighter = isHighlighted;
            }
        }
        #endregion constructors

        /// <summary>Represents hollow ellipse's selection type.</summary>
        /// <id>415B6DA0-483B-4040-916B-FBE9831AE116</id>
        /// <remarks>The SelectionType assigned to this hollow ellipse when it is selected.</remarks>
        public override ImGearARTSelectionType SelectionType
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return _implementation.SelectionType;
            }
        }

        /// <summary>Gets or sets x-coordinate of the upper left corner of the ellipse's bounding rectangle.</summary>
        /// <id>C4035B8D-945A-4527-9248-398346BC8A1D</id>
        public int X
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return _implementation.X;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Move);
                // Moving the bounding rectangle's corner needs Move rights; the event is raised
                // only on an actual change.
                if (_implementation.X != value)
                {
                    int oldValue = _implementation.X;
                    _implementation.X = value;
                    OnPropertyChanged(ImGearARTPropertyReference.LeftPropertyReference, oldValue, value);
                }
            }
        }

        /// <summary>Gets or sets y-coordinate of the upper left corner of the ellipse's bounding rectangle.</summary>
        /// <id>DED33DE7-419A-4838-8FE4-171F7B857B18</id>
        public int Y
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return _implementation.Y;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Move);
                if (_implementation.Y != value)
                {
                    int oldValue = _implementation.Y;
                    _implementation.Y = value;
                    OnPropertyChanged(ImGearARTPropertyReference.TopPropertyReference, oldValue, value);
                }
            }
        }

        /// <summary>Gets or sets the width of the ellipse's rectangle.</summary>
        /// <id>5DEC120E-514F-47D4-9E18-64A91C107E45</id>
        public int Width
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return _implementation.Width;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Resize);
                if (_implementation.Width != value)
                {
                    int oldValue = _implementation.Width;
                    _implementation.Width = value;
                    // This is the bounding rectangle's width, yet it is reported under
                    // LineWidthPropertyReference; the border stroke reports under
                    // BorderWidthPropertyReference.
                    OnPropertyChanged(ImGearARTPropertyReference.LineWidthPropertyReference, oldValue, value);
                }
            }
        }

        /// <summary>Gets or sets the height of the ellipse's rectangle.</summary>
        /// <id>34B9E509-A213-4F00-9354-B4FD86F2646C</id>
        public int Height
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return _implementation.Height;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Resize);
                if (_implementation.Height != value)
                {
                    int oldValue = _implementation.Height;
                    _implementation.Height = value;
                    // Raised only on an actual change, after the new height is stored.
                    OnPropertyChanged(ImGearARTPropertyReference.HeightPropertyReference, oldValue, value);
                }
            }
        }

        /// <summary>Gets or sets whether the hollow ellipse is visible.</summary>
        /// <id>52BEB257-43D2-4AFC-8BFC-6A06FBD02A75</id>
        public override bool Visible
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return _implementation.Visible;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                if (_implementation.Visible != value)
                {
                    bool oldValue = _implementation.Visible;
                    _implementation.Visible = value;
                    OnPropertyChanged(ImGearARTPropertyReference.VisiblePropertyReference, oldValue, value);
                }
            }
        }

        /// <summary>Represents hollow ellipse's type.</summary>
        /// <id>2B17F012-65BD-47C8-8307-D87F05FE3019</id>
        public override ImGearARTMarkType Type
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                // The type is fixed, since SetType does nothing.
                return ImGearARTMarkType.HOLLOW_ELLIPSE;
            }
        }

        /// <summary>
        /// Represents hollow ellipse's bounds.
        /// </summary>
        /// <id>C2ACDE64-07C8-47D8-B499-4E8635A027AC</id>
        public override ImGearRectangle Bounds
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return _implementation.Bounds;
            }
        }

        /// <summary>Gets or sets the color of the hollow ellipse's border.</summary>
        /// <id>EB81B03E-5E76-45C6-86F0-00E9AD06BF27</id>
        public IImGearRGBQuad BorderColor
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                // Border must be non-null here; Scale is the only place that checks it for null.
                return _implementation.Border.Color;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                // Reference comparison: a new color object with the same channels still raises
                // BorderColorPropertyReference.
                if (_implementation.Border.Color != value)
                {
                    IImGearRGBQuad oldValue = _implementation.Border.Color;
                    _implementation.Border.Color = value;
                    OnPropertyChanged(ImGearARTPropertyReference.BorderColorPropertyReference, oldValue, value);
                }
            }
        }

        /// <summary>Gets or sets the width of the hollow ellipse's border.</summary>
        /// <id>4D693C87-66E3-483E-9B39-7A02C65983F0</id>
        public int BorderWidth
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return _implementation.Border.Width;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                if (_implementation.Border.Width != value)
                {
                    int oldValue = _implementation.Border.Width;
                    // The stroke width is separate from Width; changing one never changes the
                    // other.
                    _implementation.Border.Width = value;
                    OnPropertyChanged(ImGearARTPropertyReference.BorderWidthPropertyReference, oldValue, value);
                }
            }
        }
        /// <summary>User-defined data associated with the hollow ellipse.</summary>
        /// <id>145831EE-290B-4333-9E73-9C203340E9C4</id>
        public override object UserData
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return _implementation.UserData;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                // Reference comparison, and the old value is read back through the public getter,
                // which checks View rights again.
                if (_implementation.UserData != value)
                {
                    object oldData = UserData;
                    _implementation.UserData = value;
                    OnPropertyChanged(ImGearARTPropertyReference.UserDataPropertyReference, oldData, value);
                }
            }
        }

        /// <summary>Sets or returns a value indicating whether the ellipse is highlighted or not.</summary>
        /// <id>f3222847-3c67-4a2a-B5C6-9f5d818ead0e</id>
        public bool Highlight
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);

                if (!IsLegacyAppearanceModeEnabled)
                {
                    // Outside legacy mode, any opacity below 255 counts as highlighted.
                    return _implementation.Opacity < 255;
                }
                else
                {
                    return _implementation.IsHighlighter;
                }
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);

                if (!IsLegacyAppearanceModeEnabled)
                {
                    // Only the opacity switches between HighlightOpacity and 255; IsHighlighter is
                    // left alone.
                    int Opacity = (value) ? A.MC.FB : 255;
                    if (_implementation.Opacity != Opacity)
                    {
                        // The old state is taken from the opacity before it is overwritten, so the
                        // event reports booleans and not alpha values.
                        bool oldValue = _implementation.Opacity < 255;
                        _implementation.Opacity = Opacity;

                        OnPropertyChanged(ImGearARTPropertyReference.HighlightPropertyReference, oldValue, value);
                    }
                }
                else
                {
                    // In legacy mode only the flag changes, and opacity stays as it was.
                    if (_implementation.IsHighlighter != value)
                    {
                        bool oldValue = _implementation.IsHighlighter;
                        _implementation.IsHighlighter = value;

                        OnPropertyChanged(ImGearARTPropertyReference.HighlightPropertyReference, oldValue, value);
                    }
                }
            }
        }

        /// <id>848d7d56-7d35-4058-aee0-0a5386face8c</id>
        internal override void WriteToXml(ImGearARTMarkInfo cookie)
        {
            // This hands the cookie to the inner ellipse with no rights check.
            _implementation.WriteToXml(cookie);
        }

        /// <summary>Returns the object that was passed as the owner to the ImGearPageDisplay.ImGearARTPane.AddMark method.</summary>
        /// <returns>An ImGearART object.</returns>
        /// <id>FAB6E9DE-DFA1-404D-BF28-FE24D2F88745</id>
        internal override object GetState()
        {
            return _implementation.GetState();
        }

        /// <id>C15A6F68-9E16-45E7-AD39-F7D32009CFB2</id>
        internal override void Draw(A.MB gdi, Graphics dc)
        {
            _implementation.Draw(gdi, dc);
        }

        /// <id>BA7DA2D7-6430-429C-9401-B1C2FEADDEAB</id>
        internal override void VersionInitialize(ImGearARTMarkType type)
        {
        }

        #region methods

        /// <summary xml:lang="en-US">Moves the mark. Useful for mouse handling applications.</summary>
        /// <param name="offsetX" xml:lang="en-US">Determines how tar in the handeld direction the mark should be moved.</param>
        /// <param name="offsetY" xml:lang="en-US">Determines how tar in the vertical direction the mark should be moved.</param>
        /// <id>B46EA03B-163E-458D-83D3-8A26CA00D53F</id>
        public override void Move(int offsetX, int offsetY)
        {
            CheckAccessRights(ImGearARTAccessRights.Move);
            _implementation.Move(offsetX, offsetY);

            // A Left or Top event is raised only for an axis that moved; OnMarkMoved always fires.
            if (offsetX != 0)
            {
                OnPropertyChanged(ImGearARTPropertyReference.LeftPropertyReference);
            }
            if (offsetY != 0)
            {
                OnPropertyChanged(ImGearARTPropertyReference.TopPropertyReference);
            }
            OnMarkMoved(offsetX, offsetY);
        }

        /// <summary>Rotates the mark around its center.</summary>
        /// <param name="center">A ImGearPoint object representing a point at the center of rotation.</param>
        /// <param name="rotationAngle">An angle to rotate the mark by.</param>
        /// <id>EEE5D5F8-A1F3-4C8C-A5B4-847DB855CACD</id>
        public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
        {
            // No rights check here; only the mark-level notification is raised.
            _implementation.Rotate(center, rotationAngle);
            OnMarkRotated(center, rotationAngle);
        }

        /// <summary>Flips the mark</summary>
        /// <param name="center">A ImGearPoint object representing the center of the mark.</param>
        /// <param name="flipMode">Value of the ImGearFlipModes enumeration representing the flipping mode.</param>
        /// <id>4738F1DB-A4FD-4B8B-9DFD-B4607BB4D295</id>
        public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
        {
            _implementation.Flip(center, flipMode);
            OnMarkFlipped(center, flipMode);
        }

        /// <summary>Scales the mark.</summary>
        /// <param name="scaleX">A scale to apply to the width of the mark.</param>
        /// <param name="scaleY">A scale to apply to the height of the mark.</param>
        /// <id>356E5FCB-EE5C-4E29-9E10-8D248F511C6C</id>
        public override void Scale(double scaleX, double scaleY)
        {
            // Taken before any setter changes the mark, so the decision reflects the state before
            // scaling.
            bool canSendScalingEvents = BeginChange();

            // scale the ellipse's rectangle
            ImGearRectangle bounds = _implementation.Bounds;
            // For example, a scale of 2,2 on a 30x30 rectangle gives a 60x60 bounding box, which
            // the four setters below then apply one at a time.
            bounds = ScaleRectangleForVectorMark(bounds, scaleX, scaleY);

            // set new values
            X = bounds.Left;
            // Each setter raises its own property event and checks its own right, so a failure
            // partway leaves the ellipse partly scaled.
            Y = bounds.Top;
            Width = bounds.Width;
            Height = bounds.Height;

            // scale the border width
            if (_implementation.Border != null)
            {
                // The stroke width is scaled with the same helper the freeline uses, so outlines
                // grow along with the shape.
                BorderWidth = EnlargeLine(_implementation.Border.Width, scaleX, scaleY);
            }

            // send the scaling events
            if (canSendScalingEvents)
            {
                // Scaling events are sent only when the earlier check allowed it.
                EndChange();
            }

            // OnMarkScaled is always raised last, after any scaling events.
            OnMarkScaled(scaleX, scaleY);
        }

        /// <summary>Returns the rectangle, in page coordinates, that contains the graphics for the mark</summary>
        /// <param name="pageDisplay">The ImGearPageDisplay containing the polygon</param>
        /// <returns>An ImGearRectangle representing the ellipse's bounds.</returns>
        /// <example>
        ///  Add a hollow ellipse to the selected page and get the hollow ellipse's position. Call this when 
        ///  page at the selected index is already loaded.
        /// <code title="Example" description="" lang="CS">
        ///  
        /// private void Get_Ellipse_Pos()
        /// {
        ///     // Specify the points to be used while drawing the hollow ellipse.
        ///     ImGearPoint BoundRectUpperLeft		= new ImGearPoint(10, 10);
        ///  
        ///     // Specifies the width and height for drawing the hollow ellipse.
        ///     int ellipseWidth				= 30;
        ///     int ellipseHeight				= 30;
        ///  
        ///     // Define the bounding rectangle.
        ///     ImGearRectangle boundRect = new ImGearRectangle(BoundRectUpperLeft, ellipseWidth, ellipseHeight);
        ///  
        ///     // Create annotation data to be used when adding hollow ellipse annotation.
        ///     ImGearRGBQuad markColor = new ImGearRGBQuad(Color.Red);
        ///  
        ///     // Create the hollow ellipse annotation
        ///     ImGearARTHollowEllipse annotationData = new ImGearARTHollowEllipse(boundRect, markColor);
        ///     annotationData.UserData = m_iARTDataNumber;
        ///  
        ///     // Add a hollow ellipse annotation
        ///     pageDisplay.ARTPane.AddMark(annotationData);
        ///     pageDisplay.Refresh(false);
        ///  
        ///     // Get the annotation's position
        ///     ImGearRectangle ARTRect = pageDisplay.ARTPane.GetMarks()[0].Bounds;
        ///     Debug.WriteLine("The annotation rectangle is: {0}", ARTRect.ToString());
        ///     ImGearPoint topLeft = new ImGearPoint(ARTRect.Left, ARTRect.Top);
        ///     ImGearPoint bottomRight = new ImGearPoint(ARTRect.Right, ARTRect.Bottom);
        ///  
        ///     // The output is described below.
        ///     Debug.WriteLine("The annotation's top left point is: {0}", topLeft.ToString());
        ///     Debug.WriteLine("The annotation's bottom right point is: {0}", bottomRight.ToString());
        /// }
        /// 
        /// </code>
        /// </example>
        public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
        {
            // Render bounds come from the inner ellipse for the given display, with no rights
            // check.
            return _implementation.GetRenderBounds(pageDisplay);
        }
        #endregion methods

        /// <id>54c2d455-e379-4905-b19f-ca2b97a255a6</id>
        internal override void ResetState()
        {
            _implementation.ResetState();
        }

        /// <id>d067c121-abe1-4721-9320-a9c0e3f9e96b</id>
        internal override void ApplyState(A.NB path)
        {
            _implementation.ApplyState(path);
        }
    }
}
