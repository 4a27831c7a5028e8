using System;
using System.Collections.ObjectModel;
using System.Linq;
using ImageGear.Core;
using System.Drawing;
using ImageGear.Display;
using ImageGear.Formats.Vector;

namespace ImageGear.ART
{
    /// <summary>
    /// Represents free line annotation.
    /// </summary>
    public class ImGearARTFreeLine : ImGearARTMark
    {
        #region Events

        /// <summary>
        /// Occurs after a point has been added to the current ImGearARTFreeLine
        /// </summary>
        /// <id>DBF6FF92-578A-4EAE-A8CD-19BC83C09CA6</id>
        public event ImGearARTMarkPointEventHandler PointAdded;

        /// <summary>
        /// Raises the PointAdded event.
        /// </summary>
        /// <param name="e">ImGearARTMarkPointEventArgs object that contains event data.</param>
        /// <id>9EB71278-A4ED-4FCA-A4C8-A02F55BB9526</id>
        protected void OnPointAdded(ImGearARTMarkPointEventArgs e)
        {
            // The null check keeps raising the event with no subscribers from throwing; the
            // delegate is read twice, so a handler removed on another thread between the check and
            // the call can still race.
            if (PointAdded != null)
            {
                // Raised only after the point is already stored, so handlers see the freeline with
                // the new point in place.
                PointAdded(this, e);
            }
        }

        /// <summary>
        /// Occurs when the position of one or more points has been changed. This can happend when the size
        /// or the moving of this ImGearARTFreeLine has been changed.
        /// </summary>
        /// <id>2EDBE721-50C1-44B9-8AF6-B242D2197298</id>
        public event ImGearARTMarkPointEventHandler PointChanged;

        /// <summary>
        /// Raises the PointChanged event.
        /// </summary>
        /// <param name="e">ImGearARTMarkPointEventArgs object that contains event data.</param>
        /// <id>2E822BC0-95DF-409A-AD4D-B614871CC100</id>
        protected void OnPointChanged(ImGearARTMarkPointEventArgs e)
        {
            // Same pattern as OnPointAdded: no subscribers means no call and no exception.
            if (PointChanged != null)
            {
                // Handlers run synchronously on the caller's thread, before SetPoint or Scale
                // returns.
                PointChanged(this, e);
            }
        }

        /// <summary>
        /// Occurs after one or more points were removed from the current ImGearARTFreeLine
        /// </summary>
        /// <id>09d24674-2e5a-473d-934f-129105c5508f</id>
        public event ImGearARTMarkEventHandler PointsRemoved;

        /// <summary>
        /// Raises the PointsRemoved event.
        /// </summary>
        /// <param name="e">ImGearARTMarkEventArgs object that contains event data.</param>
        /// <id>abe83d67-6897-4faf-b3e2-957676d9dbed</id>
        protected void OnPointsRemoved(ImGearARTMarkEventArgs e)
        {
            // Same pattern as the other raisers: nothing happens when no handler is attached.
            if (PointsRemoved != null)
            {
                PointsRemoved(this, e);
            }
        }
        #endregion

        // Private members
        internal ImGearARTPolyline _implementation;
        /// <summary>The mark of the current version this legacy mark stands for (ImGearARTMark.FromLegacyMark).</summary>
        internal ImGearARTPolyline ConvertedMark { get { return _implementation; } }

        /// <id>041E20C3-E3A5-4350-AA25-3676F8959B33</id>
        internal ImGearARTFreeLine(ImGearARTMarkInfo cookie)
        {
            // This constructor takes a lock cookie instead of points and color, and leaves the
            // polyline to set itself up from that cookie alone.
            _implementation = new ImGearARTPolyline(cookie);
        }

        /// <summary>Constructor.</summary>
        /// <param name="points">An array of ImGearPoint objects representing points of polyline forming the freeline.</param>
        /// <param name="color">A ImGearRGBQuad object representing the freeline's color.</param>
        /// <id>930459C1-D9FF-4F3D-A6B3-2052BC13C6CA</id>
        public ImGearARTFreeLine(ImGearPoint[] points, IImGearRGBQuad color)
        {
            // Everything the freeline does is forwarded to this polyline, so this field must be
            // set by every constructor before any member is used.
            _implementation = new ImGearARTPolyline(points, color);
        }

        /// <summary>Constructor.</summary>
        /// <param name="points">An array of ImGearPoint objects representing points of polyline forming the freeline.</param>
        /// <param name="color">A ImGearRGBQuad object representing the freeline's color.</param>
        /// <param name="width">Represents freeline's width.</param>
        /// <param name="isHighlighted">If set to <code>true</code>, the freeline is highlighted.</param>
        /// <param name="isClosed">If set to <code>true</code>, the freeline is closed.</param>
        /// <id>109FDDB2-2546-4BF4-AB3F-234B3A557D3F</id>
        public ImGearARTFreeLine(ImGearPoint[] points, IImGearRGBQuad color, int width, bool isHighlighted, bool isClosed)
        {
            // Outside legacy mode, highlighting is stored only as reduced opacity; legacy mode
            // always draws at full alpha 255 and relies on the IsHighlighter flag instead. For
            // example, isHighlighted true outside legacy mode gives HighlightOpacity, while false
            // gives 255.
            int lineAlpha = (!isHighlighted || IsLegacyAppearanceModeEnabled) ? 255 : A.MC.FB;
            _implementation = new ImGearARTPolyline(points, color, ImGearARTPenStyle.SOLID, width, lineAlpha, isClosed);
            // The flag is set only in legacy mode, so the Highlight getter can read one source per
            // mode: opacity outside legacy mode, IsHighlighter inside it.
            if (IsLegacyAppearanceModeEnabled)
            {
                _implementation.IsHighlighter = isHighlighted;
            }
        }

        /// <summary>Represents freeline's selection type.</summary>
        /// <id>CB52CA01-8099-476F-AFF3-C2C2E37AE6F9</id>
        /// <remarks>The SelectionType assigned to this freeline when it is selected.</remarks>
        public override ImGearARTSelectionType SelectionType
        {
            get 
            {
                // Every getter first checks View rights, so reading any property can throw when
                // the caller lacks that right.
                CheckAccessRights(ImGearARTAccessRights.View);
                return _implementation.SelectionType;
            }
        }

        /// <summary>
        /// Returns a collection of the markers indicating the resizing points for the selection.
        /// </summary>
        /// <id>9="9713467b-ca84-46ea-84d8-9b726cbe113e"</id>
        public override ReadOnlyCollection<ImGearPoint> SelectionPoints
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return _implementation.SelectionPoints;
            }
        }

        /// <summary>User-defined data associated with the freeline.</summary>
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
                // Reference comparison means an equal but distinct object still counts as a change
                // and raises PropertyChanged.
                if (_implementation.UserData != value)
                {
                    // This reads back through the public getter, so View rights are checked again
                    // in addition to the Edit check above.
                    object oldData = UserData;
                    _implementation.UserData = value;
                    // Raised only on an actual change, after the new value is stored, with the old
                    // and new values in that order.
                    OnPropertyChanged(ImGearARTPropertyReference.UserDataPropertyReference, oldData, value);
                }
            }
        }

        /// <summary>Gets or sets whether the freeline is visible.</summary>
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
                // Setting the same value is a no-op and raises no event.
                if (_implementation.Visible != value)
                {
                    bool oldValue = _implementation.Visible;
                    _implementation.Visible = value;
                    OnPropertyChanged(ImGearARTPropertyReference.VisiblePropertyReference, oldValue, value);
                }
            }
        }

        /// <summary>Represents freeline's type.</summary>
        /// <id>758om="758"</id>
        public override ImGearARTMarkType Type
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                // The type is fixed; SetType has an empty body, so this value can never change.
                return ImGearARTMarkType.FREEHAND_LINE;
            }
        }

        /// <summary>
        /// Represents freeline's bounds.
        /// </summary>
        /// <id>2EE432E6-C3A8-4CB0-9CCF-107AC5213FC2</id>
        public override ImGearRectangle Bounds
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return _implementation.Bounds;
            }
        }

        /// <summary>Gets the point of the freeline specified by index.</summary>
        /// <param name="index">An index of the point in the collection.</param>
        /// <returns>A point of the freeline identified by index.</returns>
        /// <id>725A096B-4606-456A-B946-8F297A2CF096</id>
        public ImGearPoint GetPoint(int index)
        {
            CheckAccessRights(ImGearARTAccessRights.View);
            return _implementation.GetPoint(index);
        }

        /// <summary>Sets the point of the freeline specified by index.</summary>
        /// <param name="index">An index of the point in the collection.</param>
        /// <param name="point">An ImGearPoint object representing new values of the freeline's point as a ImGearPoint object.</param>
        /// <id>138E7BB3-CC8A-4D45-8A11-72A98013785B</id>
        public void SetPoint(int index, ImGearPoint point)
        {
            // Moving a point needs Resize rights, not Edit; Scale goes through this method, so
            // scaling needs Resize rights as well.
            CheckAccessRights(ImGearARTAccessRights.Resize);

            // get old value
            ImGearPoint oldPoint = _implementation.GetPoint(index);

            // set a new value
            _implementation.SetPoint(index, point);

            // send a PointChanged event
            OnPointChanged(new ImGearARTPointEventArgs(index, oldPoint, point, this));
        }

        /// <summary>
        /// Gets the points of the freeline.
        /// </summary>
        /// <summary xml:lang="fr-FR">
        /// Gets the points of the freeline.
        /// </summary>
        /// <summary xml:lang="ja-JP">
        /// Gets the points of the freeline.
        /// </summary>
        /// <summary xml:lang="de-DE">
        /// Gets the points of the freeline.
        /// </summary>
        /// <returns xml:lang="en-US">An array of the points of the freeline.</returns>
        /// <returns xml:lang="fr-FR">An array of the points of the freeline.</returns>
        /// <returns xml:lang="ja-JP">An array of the points of the freeline.</returns>
        /// <returns xml:lang="de-DE">An array of the points of the freeline.</returns>
        /// <id>563B3843-B884-4811-A51F-D573A7C9F750</id>
        [Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTFreeLine.SelectionPoints property instead.")]
        public ImGearPoint[] Points
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return _implementation.Points;
            }
        }

        /// <summary>Adds a new point to the freeline.</summary>
        /// <param name="point">A new point.</param>
        /// <id>3C11BDB3-0A36-4859-A4CE-CDC206066BF9</id>
        /// <example>
        /// Example adds points to a freeline. 
        /// <code title="Example" description="" lang="CS">
        ///  
        /// private void button1_Click(object sender, EventArgs e)
        /// {
        ///     try
        ///     {
        ///         // Define a color using RGB. Here the color is green.
        ///         ImGearRGBQuad color = new ImGearRGBQuad(0, 255, 0);
        ///  
        ///         ImGearPoint[] points = new ImGearPoint[] {
        ///             new ImGearPoint(10, 10),
        ///             new ImGearPoint(20, 30),
        ///             new ImGearPoint(40, 10),
        ///             new ImGearPoint(55, 20)};
        ///  
        ///         byte width = 2;
        ///         bool isHighlighted = true;
        ///         bool isClosed = false;
        ///  
        ///         // Create an ImGearARTFreeLine.
        ///         ImGearARTFreeLine test = new ImGearARTFreeLine(points, color, width, isHighlighted, isClosed);
        ///  
        ///         // Append another point to the ImGearARTFreeLine.
        ///         ImGearPoint newPoint = new ImGearPoint(60, 45);
        ///         test.AddPoint(newPoint);
        ///     }
        ///     catch (ImGearException ex)
        ///     {
        ///         ImGearExceptionDisplay.Show(ex);
        ///     }
        /// }
        /// </code>
        /// </example>
        /// <remarks>Added point will be invisible if it's not in the clip region of ImGearPageDisplay or if it's invalid.
        /// For using point for creation of another ImGearARTMark it must be valid.</remarks>
        public void AddPoint(ImGearPoint point)
        {
            // The point is stored before PointAdded is raised, so a failing add raises no event.
            CheckAccessRights(ImGearARTAccessRights.Edit);

            _implementation.AddPoint(point);

            OnPointAdded(new ImGearARTMarkPointEventArgs(point, this));
        }

        /// <summary>
        /// Removes one or more points from the freeline   
        /// </summary>
        /// <param name="index">An index of the point in the collection starting from which the points should be removed.</param>
        /// <param name="count">A number of points to remove.</param>
        /// <id>357BB90B-892F-4ca7-A3FA-2E4AFD08D897</id>
        public void RemovePoints(int index, int count)
        {
            CheckAccessRights(ImGearARTAccessRights.Edit);

            // The removed points are copied before the removal so the event can report their
            // values. A negative count throws here; an index or count past the end fails in
            // GetPoint before anything is removed. For example, index 2 with count 3 reports the
            // points at 2, 3 and 4.
            ImGearPoint[] removingPoints = new ImGearPoint[count];
            for (int i = 0; i < count; ++i)
            {
                removingPoints[i] = _implementation.GetPoint(i + index);
            }

            // PointsRemoved is raised only after the removal succeeds.
            _implementation.RemovePoints(index, count);

            // send a PointsRemoved event
            OnPointsRemoved(new ImGearARTPointsRemovedEventArgs(index, removingPoints, this));
        }

        /// <summary>Gets or sets the number of points in freeline.</summary>
        /// <id>EDAF006A-4A08-4F40-BC2E-027F404E16F4</id>
        [Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTFreeLine.SelectionPoints.Count property instead.")]
        public int NumberOfPoints
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return _implementation.NumberOfPoints;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                // Changing the count directly raises no point event and no property event, unlike
                // AddPoint and RemovePoints.
                _implementation.NumberOfPoints = value;
            }
        }

        /// <summary>Gets or sets the color of the freeline.</summary>
        /// <id>DF1BEB1A-55C5-445E-8BB3-44D6E4BEED42</id>
        public IImGearRGBQuad Color
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return _implementation.Color;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                // Reference comparison: a new color object with the same channels still raises
                // ColorPropertyReference.
                if (_implementation.Color != value)
                {
                    IImGearRGBQuad oldValue = _implementation.Color;
                    _implementation.Color = value;
                    OnPropertyChanged(ImGearARTPropertyReference.ColorPropertyReference, oldValue, value);
                }
            }
        }

        /// <summary>Gets or sets the width of the freeline in pixels.</summary>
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
                CheckAccessRights(ImGearARTAccessRights.Edit);
                // The width is in pixels; the event is raised only on an actual change.
                if (_implementation.Width != value)
                {
                    int oldValue = _implementation.Width;
                    _implementation.Width = value;
                    OnPropertyChanged(ImGearARTPropertyReference.LineWidthPropertyReference, oldValue, value);
                }
            }
        }

        /// <summary>Sets or returns a value indicating whether the freeline is highlighted or not.</summary>
        /// <id>97ff2a43-dde8-4527-b54a-9ded9743a924</id>
        public bool Highlight
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);

                // Outside legacy mode, any opacity below 255 counts as highlighted, whatever value
                // set it.
                if (!IsLegacyAppearanceModeEnabled)
                {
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
                    // Outside legacy mode, Highlight only switches opacity between
                    // HighlightOpacity and 255; it does not touch IsHighlighter.
                    int Opacity = (value) ? A.MC.FB : 255;
                    if (_implementation.Opacity != Opacity)
                    {
                        // The old value is worked out from opacity before it is overwritten, so
                        // the event reports the highlight state and not the raw alpha.
                        bool oldValue = _implementation.Opacity < 255;
                        _implementation.Opacity = Opacity;

                        OnPropertyChanged(ImGearARTPropertyReference.HighlightPropertyReference, oldValue, value);
                    }
                }
                else
                {
                    // In legacy mode only the flag changes, and opacity is left as it was.
                    if (_implementation.IsHighlighter != value)
                    {
                        bool oldValue = _implementation.IsHighlighter;
                        _implementation.IsHighlighter = value;

                        OnPropertyChanged(ImGearARTPropertyReference.HighlightPropertyReference, oldValue, value);
                    }
                }
            }
        }

        /// <summary>Sets or returns a value indicating whether the freeline is closed or not.</summary>
        /// <id>CCD8A60A-2426-4D43-826E-E70F84708F82</id>
        public bool IsClosed
        {
            get
            {
                CheckAccessRights(ImGearARTAccessRights.View);
                return _implementation.IsClosed;
            }
            set
            {
                CheckAccessRights(ImGearARTAccessRights.Edit);
                // Closing or opening the line raises ClosedPropertyReference only on an actual
                // change.
                if (_implementation.IsClosed != value)
                {
                    bool oldValue = _implementation.IsClosed;
                    _implementation.IsClosed = value;
                    OnPropertyChanged(ImGearARTPropertyReference.ClosedPropertyReference, oldValue, value);
                }
            }
        }

        // Protected members

        /// <id>848d7d56-7d35-4058-aee0-0a5386face8c</id>
        internal override void WriteToXml(ImGearARTMarkInfo cookie)
        {
            // No rights check here; this is an internal hook that hands the cookie on to the inner
            // shape.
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
            // Drawing does not check access rights and raises no events.
            _implementation.Draw(gdi, dc);
        }

        /// <id>BA7DA2D7-6430-429C-9401-B1C2FEADDEAB</id>
        internal override void VersionInitialize(ImGearARTMarkType type)
        {
        }

        // Public methods

        /// <summary xml:lang="en-US">Moves the mark. Useful for mouse handling applications.</summary>
        /// <param name="offsetX" xml:lang="en-US">Determines how tar in the handeld direction the mark should be moved.</param>
        /// <param name="offsetY" xml:lang="en-US">Determines how tar in the vertical direction the mark should be moved.</param>
        /// <id>B46EA03B-163E-458D-83D3-8A26CA00D53F</id>
        public override void Move(int offsetX, int offsetY)
        {
            // Needs Move rights. Unlike the rectangle-based marks, this always raises one Bounds
            // change even when both offsets are zero.
            CheckAccessRights(ImGearARTAccessRights.Move);

            // move bounding lines
            _implementation.Move(offsetX, offsetY);

            OnPropertyChanged(ImGearARTPropertyReference.BoundsPropertyReference);
            OnMarkMoved(offsetX, offsetY);
        }

        /// <summary>Rotates the mark around its center.</summary>
        /// <param name="center">A ImGearPoint object representing a point at the center of rotation.</param>
        /// <param name="rotationAngle">An angle to rotate the mark by.</param>
        /// <id>EEE5D5F8-A1F3-4C8C-A5B4-847DB855CACD</id>
        public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
        {
            // Rotate and Flip check no access rights here and raise no property events, only the
            // mark-level notification.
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
            // The grouped history entry is opened before any point changes, so the scale undoes as
            // one step.
            bool canSendScalingEvents = BeginChange();

            // Each point goes through SetPoint, so every scaled point raises its own PointChanged
            // event and needs Resize rights. An empty freeline skips the loop.
            for (int i = 0; i < _implementation.SelectionPoints.Count; i++)
            {
                SetPoint(i, ScalePoint(_implementation.GetPoint(i), scaleX, scaleY));
            }
            
            // The line width is scaled too, through the Width setter, which raises
            // LineWidthPropertyReference if the width changes.
            Width = EnlargeLine(_implementation.Width, scaleX, scaleY);

            // close the grouped history entry if this call opened it
            if (canSendScalingEvents)
            {
                EndChange();
            }

            // OnMarkScaled is always raised.
            OnMarkScaled(scaleX, scaleY);
        }

        /// <summary>Returns the rectangle, in page coordinates, that contains the graphics for the mark</summary>
        /// <param name="pageDisplay">The ImGearPageDisplay containing the polygon</param>
        /// <returns>An ImGearRectangle representing the polyline's bounds.</returns>
        /// <example>
        ///  Add a polyline to the selected page and get the polyline's position. Call this when page 
        ///  at the selected index is already loaded.
        /// <code title="Example" description="" lang="CS">
        ///  
        /// private void Get_Polyline_Pos()
        /// {
        ///     // Specify the bounding rectangle to be used while drawing the polyline.
        ///     const int BoundRectLeft				= 10;
        ///     const int BoundRectTop				= 10;
        ///     const int BoundRectRight				= 20;
        ///     const int BoundRectBottom			= 20;
        ///     ImGearRectangle boundRect = new ImGearRectangle(Point.Empty);
        ///     boundRect.CreateFromCoordinates(10, 10, 20, 20);
        ///  
        ///     // Specify the points to be used while drawing the polyline.
        ///     ImGearPoint[] pts = new ImGearPoint[3];
        ///     pts[0] = new ImGearPoint(BoundRectLeft, BoundRectTop);
        ///     pts[1] = new ImGearPoint(BoundRectRight, BoundRectTop);
        ///     pts[2] = new ImGearPoint(BoundRectLeft, BoundRectTop);
        ///  
        ///     // Create annotation data to be used when adding polyline annotation.
        ///     ImGearRGBQuad markColor = new ImGearRGBQuad(Color.Red);
        ///  
        ///     // Create annotation data to be used when adding polyline annotation.
        ///     ImGearARTPolyline ARTPolyLine = new ImGearARTPolyline(pts, markColor);
        ///     ARTPolyLine.UserData = m_iARTDataNumber;
        ///  
        ///     // Add a polyline
        ///     pageDisplay.ARTPane.AddMark(ARTPolyLine);
        ///     pageDisplay.Refresh(false);
        ///  
        ///     // Get the polyline's position.
        ///     ImGearRectangle polylineRect = pageDisplay.ARTPane.GetMarks()[0].Bounds;
        ///     ImGearPoint topLeftPoint = new ImGearPoint(polylineRect.Left, polylineRect.Top);
        ///     ImGearPoint bottomRightPoint = new ImGearPoint(polylineRect.Right, polylineRect.Bottom);
        ///  
        ///     // The output is described below.
        ///     Debug.WriteLine("The Polyline's top left point is: {0}", topLeftPoint.ToString());
        ///     Debug.WriteLine("The Polyline's bottom right point is: {0}", bottomRightPoint.ToString());
        /// }
        /// 
        /// </code>
        /// </example>
        public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
        {
            // Render bounds come from the inner shape for the given display, with no rights check.
            return _implementation.GetRenderBounds(pageDisplay);
        }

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
