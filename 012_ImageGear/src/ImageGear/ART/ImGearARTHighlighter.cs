using System;
using System.Drawing;
using ImageGear.Core;
using ImageGear.Formats.Vector;
using ImageGear.Display;

namespace ImageGear.ART
{
    /// <summary>
    /// Represents highlighter annotation.
    /// </summary>
    public class ImGearARTHighlighter : ImGearARTMark
    {
        // Private members

        internal ImGearARTRectangle _implementation;
        /// <summary>The mark of the current version this legacy mark stands for (ImGearARTMark.FromLegacyMark).</summary>
        internal ImGearARTRectangle ConvertedMark { get { return _implementation; } }

        /// <id>98BA1DC8-29C6-4483-803E-BA9F36B15536</id>
        internal ImGearARTHighlighter(ImGearARTMarkInfo cookie)
            : base()
        {
            // Calling base() first gives the base class state that IsLegacyAppearanceModeEnabled
            // reads just below.
            _implementation = new ImGearARTRectangle(cookie);

            // In legacy mode a highlighter is always drawn as a highlighter. Unlike the public
            // constructor, this path does not set Opacity.
            if (IsLegacyAppearanceModeEnabled)
            {
                _implementation.IsHighlighter = true;
            }
        }

        /// <summary>Constructor</summary>
        /// <param name="rect">A ImGearRectangle object specifying the highlighter's size and position within the page display.</param>
        /// <param name="fillColor">Represents highlighter's color</param>
        /// <example>
        /// This C# console applciation example shows how to add the ImGearARTHighlighter mark with 
        /// the ImGearARTRectangle for rendering. It assumes to work with one simple current page of 
        /// one-page TIFF file acquired.
        /// <code lang="CS">
        /// static void Main(string[] args)
        /// {
        ///     ImGearPageDisplay pageDisplay = new ImGearPageDisplay();
        ///             
        ///     for (int j = 0; j < pageDisplay.ARTPane.GetMarks().Count; j++)
        ///     {
        ///         ImGearARTHighlighter highlightMark = pageDisplay.ARTPane.GetMarks()[j] as ImGearARTHighlighter;
        ///         if (null != highlightMark)
        ///         {
        ///             highlightMark.Visible = false;
        ///             highlightMark.X += 10;
        ///             highlightMark.Y += 10;
        ///             highlightMark.Width += 20;
        ///             highlightMark.Height += 20;
        ///             highlightMark.Visible = true;
        ///             pageDisplay.Refresh(false);
        ///         }
        ///     }
        ///     ImGearPoint point = new ImGearPoint(100, 200);
        ///     ImGearRGBQuad markColor = ImGearRGBQuad.Floral;
        ///     int markWidth = 100;
        ///     int markHeight = 75;
        ///     ImGearRectangle boundRect = new ImGearRectangle(point, markWidth, markHeight);
        ///     ImGearARTHighlighter highlightMark1 = new ImGearARTHighlighter(boundRect, markColor);
        ///     pageDisplay.ARTPane.AddMark(highlightMark1);
        /// }
        /// </code>
        /// </example>
        /// <id>BA5B007F-DE15-43A8-982A-FDDD669ADB3E</id>
        public ImGearARTHighlighter(IImGearRectangle rect, IImGearRGBQuad fillColor)
        {
            _implementation = new ImGearARTRectangle(rect, fillColor);
            // The fill is always made translucent, whatever alpha fillColor has; outside legacy
            // mode this opacity is the only thing that marks it as a highlighter.
            _implementation.Opacity = A.MC.FB;

            if (IsLegacyAppearanceModeEnabled)
            {
                _implementation.IsHighlighter = true;
            }
        }

        /// <summary>Represents highlighter's selection type</summary>
        /// <id>66BEA0F5-C8C2-42BC-B432-4E452B3C2F7F</id>
        public override ImGearARTSelectionType SelectionType
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return _implementation.SelectionType;
            }
        }

        /// <summary>User-defined data associated with the highlighter.</summary>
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
                // Reference comparison: a distinct but equal object still raises the event.
                if (_implementation.UserData != value)
                {
                    object oldData = UserData;
                    _implementation.UserData = value;
                    OnPropertyChanged(ImGearARTPropertyReference.UserDataPropertyReference, oldData, value);
                }
            }
        }

        /// <summary>Gets or sets x-coordinate of the upper left corner of the highlighter's rectangle.</summary>
        /// <id>AF6B9D58-35C8-4F69-B74A-A8916E091D7F</id>
        public int X
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return _implementation.X;
            }
            set
            {
                // Repositioning needs Move rights, while Width and Height need Resize rights.
                CheckAccessRights(ImGearARTAccessRights.Move);
                if (_implementation.X != value)
                {
                    int oldValue = _implementation.X;
                    _implementation.X = value;
                    OnPropertyChanged(ImGearARTPropertyReference.LeftPropertyReference, oldValue, value);
                }
            }
        }

        /// <summary>Gets or sets y-coordinate of the upper left corner of the highlighter's rectangle.</summary>
        /// <id>65FE9522-42F0-40A3-A573-02C38F52D0E2</id>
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

        /// <summary>Gets or sets the width of the highlighter's rectangle.</summary>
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
                    // This raises LineWidthPropertyReference for the rectangle's width, the same
                    // key the freeline uses for its stroke width; listeners cannot tell the two
                    // meanings apart by the key.
                    OnPropertyChanged(ImGearARTPropertyReference.LineWidthPropertyReference, oldValue, value);
                }
            }
        }

        /// <summary>Gets or sets the height of the highlighter's rectangle.</summary>
        /// <id>1E8015EC-DCB2-4CE3-B16B-1709B19BD445</id>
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

        /// <summary>Gets or sets whether the highlighter is visible.</summary>
        /// <id>D1B3E091-5B76-496F-82A8-07D85DB65656</id>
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

        /// <summary>Represents highlighter's type</summary>
        /// <id>BD657734-47C9-41F5-9B5D-3D8B64F9F461</id>
        public override ImGearARTMarkType Type
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                // The type is fixed, since SetType does nothing.
                return ImGearARTMarkType.HIGHLIGHTER;
            }
        }

        /// <summary>
        /// Represents highlighter's bounds.
        /// </summary>
        /// <id>5D30C3B6-B359-4F89-8872-CF097F976116</id>
        public override ImGearRectangle Bounds
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return _implementation.Bounds;
            }
        }

        /// <summary>Gets or sets the highlighter's fill color.</summary>
        /// <id>D7FDEF1C-6114-49A4-8A32-5C3B42143BE3</id>
        public IImGearRGBQuad FillColor
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return _implementation.FillColor;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                // Reference comparison: a new quad with the same channels still raises
                // FillColorPropertyReference.
                if (_implementation.FillColor != value)
                {
                    IImGearRGBQuad oldValue = _implementation.FillColor;
                    _implementation.FillColor = value;
                    OnPropertyChanged(ImGearARTPropertyReference.FillColorPropertyReference, oldValue, value);
                }
            }
        }

        /// <summary>
        /// This method is used by the Artisan runtime and should not be called or implemented in user code.
        /// </summary>
        /// <id>3280FDA8-935D-4D7A-9F1A-065F4C457A50</id>
        internal override void WriteToXml(ImGearARTMarkInfo cookie)
        {
            _implementation.WriteToXml(cookie);

            // The flag is set again after Acquire, so in legacy mode the mark stays a highlighter
            // after the inner shape takes the cookie.
            if (IsLegacyAppearanceModeEnabled)
            {
                _implementation.IsHighlighter = true;
            }
        }

        /// <summary>Returns the object that was passed as the owner to the ImGearPageDisplay.ImGearARTPane.AddMark method.</summary>
        /// <returns>An ImGearART object.</returns>
        /// <id>FAB6E9DE-DFA1-404D-BF28-FE24D2F88745</id>
        internal override object GetState()
        {
            return _implementation.GetState();
        }

        /// <id>abbafb3b-b6b6-409b-b442-8aaaf29303d1</id>
        internal override void Draw(A.MB gdi, Graphics dc)
        {
            _implementation.Draw(gdi, dc);
        }

        /// <id>81c736ba-8094-4d46-ba8d-3ebdd5bd1dda</id>
        internal override void VersionInitialize(ImGearARTMarkType type)
        {
        }

        #region methods

        /// <summary>Moves the mark. Useful for mouse handling applications.</summary>
        /// <param name="offsetX">Determines how far in the handeld direction the mark should be moved.</param>
        /// <param name="offsetY">Determines how far in the vertical direction the mark should be moved.</param>
        /// <id>B46EA03B-163E-458D-83D3-8A26CA00D53F</id>
        public override void Move(int offsetX, int offsetY)
        {
            CheckAccessRights(ImGearARTAccessRights.Move);
            _implementation.Move(offsetX, offsetY);

            // A Left or Top event is raised only for an axis that actually moved. OnMarkMoved is
            // still raised when both offsets are zero.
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

        /// <summary>Rotates the mark around its center</summary>
        /// <param name="center">A ImGearPoint object representing a point at the center of rotation.</param>
        /// <param name="rotationAngle">An angle to rotate the mark by.</param>
        /// <id>E8E54590-73B1-4EC6-8E15-A7E8FB9C112A</id>
        public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
        {
            _implementation.Rotate(center, rotationAngle);
            OnMarkRotated(center, rotationAngle);
        }

        /// <summary>Flips the mark</summary>
        /// <param name="center">A ImGearPoint object representing the center of the mark.</param>
        /// <param name="flipMode">Value of the ImGearFlipModes enumeration representing the flipping mode.</param>
        /// <id>05B1EB19-DC71-49A7-8D7B-CBB0EB1923B4</id>
        public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
        {
            _implementation.Flip(center, flipMode);
            OnMarkFlipped(center, flipMode);
        }

        /// <summary>
        /// Scales the mark.
        /// </summary>
        /// <remarks>Two events, the HorizontalRunSizeChanged event and VerticalRunSizeChanged event,
        /// are raised after the mark is scaled.</remarks>
        /// <param name="scaleX">A new value of scale applied to width.</param>
        /// <param name="scaleY">A new value of scale applied to height.</param>
        /// <id>B794EF53-3DEE-469A-BAA1-66A005602C71</id>
        public override void Scale(double scaleX, double scaleY)
        {
            // The grouped history entry is opened before the setters below change the mark.
            bool canSendScalingEvents = BeginChange();

            ImGearRectangle bounds = _implementation.Bounds;
            // The whole rectangle is scaled at once, and the new values are then applied field by
            // field through the public setters.
            bounds = ScaleRectangleForVectorMark(bounds, scaleX, scaleY);

            // Each setter checks rights (Move for X and Y, Resize for Width and Height) and raises
            // its own event. If a check throws partway, the mark is left partly scaled.
            X = bounds.Left;
            Y = bounds.Top;
            Width = bounds.Width;
            Height = bounds.Height;

            // close the grouped history entry
            if (canSendScalingEvents)
            {
                // Closed only if this call was the one that opened it.
                EndChange();
            }

            // OnMarkScaled is always raised at the end.
            OnMarkScaled(scaleX, scaleY);
        }

        /// <summary>Returns the rectangle, in page coordinates, that contains the graphics for the mark</summary>
        /// <param name="pageDisplay">The ImGearPageDisplay containing this rectangle</param>
        /// <returns>An ImGearRectangle representing the highlighter's bounds.</returns>
        /// <example>
        ///  Add a rectangle to the selected page and get the rectangle's position. Call this when page 
        ///  at the selected index is already loaded.
        /// <code title="Example" description="" lang="CS">
        ///  
        /// private void Get_Rect_Pos()
        /// {
        ///     // Specify the points to be used while drawing the highlighter.
        ///     ImGearPoint BoundRectUpperLeft		= new ImGearPoint(10, 10);
        ///  
        ///     // Specifies the width and height for drawing the highlighter.
        ///     int RectangleWidth				= 150;
        ///     int RectangleHeight				= 100;
        ///  
        ///     // Define the bounding rectangle.
        ///     ImGearRectangle boundRect = new ImGearRectangle(BoundRectUpperLeft, RectangleWidth, RectangleHeight);
        ///  
        ///     // Create annotation data to be used when adding rectangle annotation.
        ///     ImGearRGBQuad markColor = new ImGearRGBQuad(Color.Red);
        ///  
        ///     // Create the highlighter annotation object
        ///     ImGearARTHighlighter annotationData = new ImGearARTHighlighter(boundRect, markColor);
        ///     annotationData.UserData = m_iARTDataNumber;
        ///  
        ///     // Add a highlighter annotation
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
            // Render bounds come straight from the inner rectangle, with no rights check.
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
