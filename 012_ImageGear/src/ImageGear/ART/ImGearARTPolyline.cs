using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using ImageGear.ART.XML;
using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.ART {
    /// <summary>
    /// Represents the <see cref="ImageGear.ART.ImGearART">ART</see> polyline element.
    /// </summary>
    /// <seealso cref="ImGearARTMark"/>
    /// <seealso cref="IImGearARTPolyline"/>
    public class ImGearARTPolyline : ImGearARTMark, IImGearARTPolyline {
        private ImGearARTMarkPointEventHandler pointAdded;
        /// <summary>
        /// Occurs when a point has been added to the <see cref="ImGearARTPolyline">ImGearARTPolyline</see>.
        /// </summary>
        /// <seealso cref="OnPointAdded"/>
        public event ImGearARTMarkPointEventHandler PointAdded {
            add {
                ImGearARTMarkPointEventHandler localAdd;
                ImGearARTMarkPointEventHandler currentAdd = pointAdded;

                // This is a lock-free subscribe. A new combined delegate is built from the value
                // read, then published only if the field still holds that value. If another thread
                // changed it in between, the loop retries with the newer delegate, so no
                // subscription is lost.
                do {
                    localAdd = currentAdd;
                    ImGearARTMarkPointEventHandler newAdd = (ImGearARTMarkPointEventHandler)Delegate.Combine(localAdd, value);
                    currentAdd = Interlocked.CompareExchange(ref pointAdded, newAdd, localAdd);
                } while (currentAdd != localAdd);
            }

            remove {
                ImGearARTMarkPointEventHandler localRemove;
                ImGearARTMarkPointEventHandler currentRemove = pointAdded;

                // This is the lock-free unsubscribe counterpart. Delegate.Remove returns a new
                // delegate and leaves the one other threads may be invoking untouched.
                do {
                    localRemove = currentRemove;
                    ImGearARTMarkPointEventHandler newRemove = (ImGearARTMarkPointEventHandler)Delegate.Remove(localRemove, value);
                    currentRemove = Interlocked.CompareExchange(ref pointAdded, newRemove, localRemove);
                } while (currentRemove != localRemove);
            }
        }


        /// <summary>
        /// Raises the <see cref="PointAdded"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        /// <seealso cref="PointAdded"/>
        protected void OnPointAdded(ImGearARTMarkPointEventArgs e) {
            if (pointAdded != null) {
                pointAdded(this, e);
            }
        }


        private ImGearARTMarkPointEventHandler pointChanged;
        /// <summary>
        /// Occurs when a point in the <see cref="ImGearARTPolyline">ImGearARTPolyline</see> has been changed.
        /// </summary>
        /// <seealso cref="OnPointChanged"/>
        public event ImGearARTMarkPointEventHandler PointChanged {
            add {
                ImGearARTMarkPointEventHandler localAdd;
                ImGearARTMarkPointEventHandler currentAdd = pointChanged;

                // Same compare-and-swap subscribe loop as PointAdded.
                do {
                    localAdd = currentAdd;
                    ImGearARTMarkPointEventHandler newAdd = (ImGearARTMarkPointEventHandler)Delegate.Combine(localAdd, value);
                    currentAdd = Interlocked.CompareExchange(ref pointChanged, newAdd, localAdd);
                } while (currentAdd != localAdd);
            }

            remove {
                ImGearARTMarkPointEventHandler localRemove;
                ImGearARTMarkPointEventHandler currentRemove = pointChanged;

                // Same compare-and-swap unsubscribe loop as PointAdded.
                do {
                    localRemove = currentRemove;
                    ImGearARTMarkPointEventHandler newRemove = (ImGearARTMarkPointEventHandler)Delegate.Remove(localRemove, value);
                    currentRemove = Interlocked.CompareExchange(ref pointChanged, newRemove, localRemove);
                } while (currentRemove != localRemove);
            }
        }


        /// <summary>
        /// Raises the <see cref="PointChanged"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        /// <seealso cref="PointChanged"/>
        protected void OnPointChanged(ImGearARTMarkPointEventArgs e) {
            if (pointChanged != null) {
                pointChanged(this, e);
            }
        }


        private ImGearARTMarkEventHandler pointsRemoved;
        /// <summary>
        /// Occurs when one or more consecutive points in the <see cref="ImGearARTPolyline">ImGearARTPolyline</see> have been removed.
        /// </summary>
        /// <seealso cref="RemovePoints"/>
        public event ImGearARTMarkEventHandler PointsRemoved {
            add {
                ImGearARTMarkEventHandler localAdd;
                ImGearARTMarkEventHandler currentAdd = pointsRemoved;

                // Same compare-and-swap subscribe loop as PointAdded.
                do {
                    localAdd = currentAdd;
                    ImGearARTMarkEventHandler newAdd = (ImGearARTMarkEventHandler)Delegate.Combine(localAdd, value);
                    currentAdd = Interlocked.CompareExchange(ref pointsRemoved, newAdd, localAdd);
                } while (currentAdd != localAdd);
            }

            remove {
                ImGearARTMarkEventHandler localRemove;
                ImGearARTMarkEventHandler currentRemove = pointsRemoved;

                // Same compare-and-swap unsubscribe loop as PointAdded.
                do {
                    localRemove = currentRemove;
                    ImGearARTMarkEventHandler newRemove = (ImGearARTMarkEventHandler)Delegate.Remove(localRemove, value);
                    currentRemove = Interlocked.CompareExchange(ref pointsRemoved, newRemove, localRemove);
                } while (currentRemove != localRemove);
            }
        }


        /// <summary>
        /// Raises the <see cref="PointsRemoved"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        /// <seealso cref="PointsRemoved"/>
        protected void OnPointsRemoved(ImGearARTMarkEventArgs e) {
            if (pointsRemoved != null) {
                pointsRemoved(this, e);
            }
        }


        /// <summary>
        /// The field initializer runs before any constructor body. Every constructor therefore
        /// starts from a freshly created default XML with default heads, line and mark data.
        /// </summary>
        private ImGearARTPolylineXML _polyline = A.F.CreateXMLpolyline();


        /// <summary>
        /// Initializes a new instance of the <b>ImGearARTPolyline</b> class.
        /// </summary>
        /// <param name="polyline"></param>
        internal ImGearARTPolyline(ImGearARTPolylineXML polyline)
            : base(ImGearARTMarkType.POLYLINE) {

            // Missing heads are taken from the default XML before it is replaced. This guarantees
            // that StartHead and EndHead are non-null after construction, which the head
            // properties dereference without checks.
            if (polyline.StartHead == null) {
                polyline.StartHead = _polyline.StartHead;
            }
            if (polyline.EndHead == null) {
                polyline.EndHead = _polyline.EndHead;
            }
            _polyline = polyline;
        }


        /// <summary>
        /// Initializes a new instance of the <b>ImGearARTPolyline</b> class.
        /// </summary>
        /// <param name="userData"></param>
        internal ImGearARTPolyline(ImGearARTMarkInfo userData)
            : base(ImGearARTMarkType.POLYLINE) {

            _polyline.Bounds = A.F.CreateXMLRect(userData.Rectangle);
            // Two default points give the mark a usable shape even when userData carries no point
            // block. They are replaced if a point block is found below.
            _polyline.Points = new ImGearARTXMLpoint[2];
            _polyline.Points[0] = A.F.CreateXMLpoint();
            _polyline.Points[1] = A.F.CreateXMLpoint();
            // Both line and head fill take the userData color, because userData carries only one
            // color.
            this.Color = this.HeadFillColor = userData.Color;
            this.Width = userData.Width;
            this.Style = (ImGearARTPenStyle)userData.Style;
            ImGearRectangle userDataBounds = userData.Rectangle;

            if (IsLegacyAppearanceModeEnabled) {
                this.CapStyle = ImGearARTCapStyle.Round;
                this.JoinStyle = ImGearARTJoinStyle.Round;
                // In legacy mode, the flag is kept as the IsHighlighter property, matching what
                // WriteToXml writes back in that mode.
                this.IsHighlighter = userData.IsHighlighter != 0;
            }
            else if (userData.IsHighlighter != 0) {
                // Outside legacy mode, the highlighter flag is carried as reduced opacity instead
                // of IsHighlighter. WriteToXml reverses this by writing the flag whenever Opacity
                // is below 255.
                this.Opacity = A.MC.FB;
            }

            // The userData points are stored relative to the rectangle's top-left corner and are
            // shifted back to absolute coordinates here. With Left 100 and Top 50, a stored point
            // (5,7) becomes (105,57). If several point blocks are present, the last one wins.
            foreach (A.NamedBlock shape in userData.DB) {
                if (shape.B is A.PointsBlock) {
                    A.PointsBlock polyPoints = (A.PointsBlock)shape.B;
                    // The array is sized before SetPoint fills it, because SetPoint writes by
                    // index and reads the old value at that index. Each call raises PointChanged
                    // and requires Resize rights.
                    _polyline.Points = new ImGearARTXMLpoint[polyPoints.E];
                    for (int i = 0; i < polyPoints.E; i++) {
                        ImGearPoint pt = polyPoints.F[i];
                        pt.Offset(userDataBounds.Left, userDataBounds.Top);
                        SetPoint(i, pt);
                    }
                }
            }
        }


        /// <summary>
        /// Constructor which initializes a new instance of the <b>ImGearARTPolyline</b> class using the supplied points array and color.
        /// </summary>
        /// <param name="points">The collection of points.</param>
        /// <param name="color">The <b>ImGearRGBQuad</b> value.</param>
        /// <seealso cref="ImGearARTPolyline.IsClosed"/>
        /// <seealso cref="ImGearARTPolyline.Color"/>
        /// <seealso cref="ImGearARTPolyline.HeadFillColor"/>
        public ImGearARTPolyline(ImGearPoint[] points, IImGearRGBQuad color)
            : base(ImGearARTMarkType.POLYLINE) {

            _polyline.Points = new ImGearARTXMLpoint[points.Length];
            // The rectangle starts as a zero-size box at the first point and grows with Join.
            // Points (2,3) and (10,1) give a box from (2,1) to (10,3). The array must hold at
            // least one point, since points[0] is read.
            ImGearRectangle rect = new ImGearRectangle(points[0].X, points[0].Y, 0, 0);
            for (int i = 0; i < points.Length; i++) {
                _polyline.Points[i] = A.F.CreateXMLpoint(points[i]);
                rect.Join(points[i]);
            }
            _polyline.Bounds = A.F.CreateXMLRect(rect);
            if (IsLegacyAppearanceModeEnabled) {
                this.CapStyle = ImGearARTCapStyle.Round;
                this.JoinStyle = ImGearARTJoinStyle.Round;
            }
            // The heads are filled with the line color unless HeadFillColor is changed afterward.
            this.Color = this.HeadFillColor = color;
        }


        /// <summary>
        /// Constructor which initializes a new instance of the <b>ImGearARTPolyline</b> class using the supplied points and parameters.
        /// </summary>
        /// <param name="points">The collection of points.</param>
        /// <param name="color">The <b>ImGearRGBQuad</b> value.</param>
        /// <param name="style">The line style of the drawing mark.</param>
        /// <param name="width">The width of the line, in pixels.</param>
        /// <param name="opacity">The opacity, in the 0-255 range.</param>
        /// <param name="isClosed">The closed status. TRUE &#8212; polygons, FALSE &#8212; open polylines.</param>
        public ImGearARTPolyline(ImGearPoint[] points, IImGearRGBQuad color, ImGearARTPenStyle style, int width, int opacity, bool isClosed)
            : base(ImGearARTMarkType.POLYLINE) {

            _polyline.Points = new ImGearARTXMLpoint[points.Length];
            // Same bounds seeding as the two-argument constructor; points must not be empty.
            ImGearRectangle rect = new ImGearRectangle(points[0].X, points[0].Y, 0, 0);
            for (int i = 0; i < points.Length; i++) {
                _polyline.Points[i] = A.F.CreateXMLpoint(points[i]);
                rect.Join(points[i]);
            }
            _polyline.Bounds = A.F.CreateXMLRect(rect);
            this.Color = this.HeadFillColor = color;
            this.Style = style;
            this.Width = width;
            this.Opacity = opacity;
            this.IsClosed = isClosed;

            if (IsLegacyAppearanceModeEnabled) {
                this.CapStyle = ImGearARTCapStyle.Round;
                this.JoinStyle = ImGearARTJoinStyle.Round;
            }
        }


        /// <summary>
        /// Constructor which initializes a new instance of the <b>ImGearARTPolyline</b> class using the supplied points and parameters.
        /// </summary>
        /// <param name="points">The collection of points.</param>
        /// <param name="color">The <b>ImGearRGBQuad</b> value.</param>
        /// <param name="style">The line style of the drawing mark.</param>
        /// <param name="width">The width of the line, in pixels.</param>
        /// <param name="opacity">The opacity, in the 0-255 range.</param>
        /// <param name="isClosed">The closed status. TRUE &#8212; polygons, FALSE &#8212; open polylines.</param>
        /// <param name="headFillColor">The <b>ImGearRGBQuad</b> class.</param>
        /// <param name="startHeadType">The drawing style attributes of the polyline start head.</param>
        /// <param name="startHeadAngle">The start head angle.</param>
        /// <param name="startHeadLength">The start head length.</param>
        /// <param name="endHeadType">The drawing style attributes for the end of the polyline head.</param>
        /// <param name="endHeadAngle">The ending head angle.</param>
        /// <param name="endHeadLength">The end head length.</param>
        /// <seealso cref="ImGearARTPolyline.StartHeadType"/>
        /// <seealso cref="ImGearARTPolyline.StartHeadAngle"/>
        /// <seealso cref="ImGearARTPolyline.StartHeadLength"/>
        /// <seealso cref="ImGearARTPolyline.EndHeadType"/>
        /// <seealso cref="ImGearARTPolyline.EndHeadAngle"/>
        /// <seealso cref="ImGearARTPolyline.EndHeadLength"/>
        public ImGearARTPolyline(ImGearPoint[] points, IImGearRGBQuad color, ImGearARTPenStyle style, int width, int opacity, bool isClosed, IImGearRGBQuad headFillColor, ImGearARTLineHeadType startHeadType, int startHeadAngle, int startHeadLength, ImGearARTLineHeadType endHeadType, int endHeadAngle, int endHeadLength)
            : base(ImGearARTMarkType.POLYLINE) {

            _polyline.Points = new ImGearARTXMLpoint[points.Length];
            // Same bounds seeding; points must not be empty. Color and HeadFillColor are set
            // separately here, unlike the shorter constructors.
            ImGearRectangle rect = new ImGearRectangle(points[0].X, points[0].Y, 0, 0);
            for (int i = 0; i < points.Length; i++) {
                _polyline.Points[i] = A.F.CreateXMLpoint(points[i]);
                rect.Join(points[i]);
            }
            _polyline.Bounds = A.F.CreateXMLRect(rect);
            if (IsLegacyAppearanceModeEnabled) {
                this.CapStyle = ImGearARTCapStyle.Round;
                this.JoinStyle = ImGearARTJoinStyle.Round;
            }
            this.Color = color;
            this.Style = style;
            this.Width = width;
            this.Opacity = opacity;
            this.IsClosed = isClosed;
            this.HeadFillColor = headFillColor;
            this.StartHeadType = startHeadType;
            this.StartHeadAngle = startHeadAngle;
            this.StartHeadLength = startHeadLength;
            this.EndHeadType = endHeadType;
            this.EndHeadAngle = endHeadAngle;
            this.EndHeadLength = endHeadLength;
        }


        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="ImGearARTMark">ImGearARTMark</see> will be displayed.
        /// </summary>
        /// <value>The visibility status; TRUE for visible, FALSE for invisible.</value>
        /// <seealso cref="ImGearARTMark.Visible"></seealso>
        public override bool Visible {
            get {
                this.DoValidate(ImGearARTAccessRights.View);
                return _polyline.Mark.Visible;
            }

            set {
                this.DoValidate(ImGearARTAccessRights.Edit);

                if (_polyline.Mark.Visible != value) {
                    // Because the guard above ensures a real change, oldValue is always the
                    // opposite of value.
                    bool oldValue = this.Visible;
                    _polyline.Mark.Visible = value;
                    A.IPolylineMarkChangeTracker ud = _polyline.Mark.InternalData as A.IPolylineMarkChangeTracker;
                    if (ud != null) {
                        ud.IsVisibilityChanged = true;
                    }
                    OnPropertyChanged(ImGearARTMarkImpl.VISIBLE_PROP, oldValue, value);
                }
            }
        }


        /// <summary>
        /// Gets the polyline <see cref="ImageGear.ART.ImGearART">ART</see> element type.
        /// </summary>
        /// <value>The type of the mark.</value>
        public override ImGearARTMarkType Type {
            get {
                this.DoValidate(ImGearARTAccessRights.View);
                return (ImGearARTMarkType)_polyline.Mark.Type;
            }
        }


        /// <summary>
        /// Gets the bounding<see cref="ImageGear.Core.ImGearRectangle"/> object for the drawing mark.
        /// </summary>
        /// <value>The bounding rectangle.</value>
        /// <seealso cref="ImGearARTMark.GetBounds"/>
        /// <remarks>
        /// The rectangle is calculated to fit all points of the polyline.
        /// </remarks>
        public override ImGearRectangle Bounds {
            get {
                this.DoValidate(ImGearARTAccessRights.View);
                // Bounds is recomputed from the points on every read, so it reflects SetPoint,
                // AddPoint, Rotate and Flip immediately. The stored XML bounds are only refreshed
                // in ResetState and adjusted in Move. An empty point array makes GetPoint(0)
                // throw.
                ImGearPoint pt = this.GetPoint(0);
                ImGearRectangle rect = new ImGearRectangle(pt.X, pt.Y, 0, 0);
                for (int i = 1; i < this.NumberOfPoints; i++) {
                    rect.Join(this.GetPoint(i));
                }
                return rect;
            }
        }


        /// <summary>
        /// Gets the selection type of the <see cref="ImGearARTPolyline">ImGearARTPolyline</see> element.
        /// </summary>
        /// <value>Always <b>PointList</b>.</value>
        /// <seealso cref="ImGearARTMark.GetSelectionPoints"/>
        /// <seealso cref="ImGearARTMark.SelectionType"/>
        public override ImGearARTSelectionType SelectionType {
            get {
                this.DoValidate(ImGearARTAccessRights.View);
                return ImGearARTSelectionType.PointList;
            }
        }


        /// <summary>
        /// Gets the selection points of the <see cref="ImGearARTPolyline">ImGearARTPolyline</see> element.
        /// </summary>
        /// <value>The selection points.</value>
        /// <seealso cref="ImGearARTMark.GetSelectionPoints"/>
        /// <seealso cref="ImGearARTMark.SelectionType"/>
        public override ReadOnlyCollection<ImGearPoint> SelectionPoints {
            get {
                DoValidate(ImGearARTAccessRights.View);
                // The points are copied into a new list, so callers cannot modify the mark's
                // internal array through this collection.
                return new ReadOnlyCollection<ImGearPoint>(new List<ImGearPoint>(this.Points));
            }
        }


        /// <summary>
        /// Gets or sets the<b>ISHIGHLIGHTER</b> flag indicating whether a polyline shape should be considered to be a highlighter mark.
        /// </summary>
        /// <value>TRUE if the flag is set; otherwise, FALSE.</value>
        public bool IsHighlighter {
            get {
                DoValidate(ImGearARTAccessRights.View);
                return _polyline.IsHighlighter;
            }

            set {
                DoValidate(ImGearARTAccessRights.Edit);

                if (_polyline.IsHighlighter != value) {
                    bool oldValue = this.IsHighlighter;
                    _polyline.IsHighlighter = value;
                    OnPropertyChanged(ImGearARTMarkImpl.ISHIGHLIGHTER_PROP, oldValue, value);
                }
            }
        }


        /// <summary>
        /// Returns the x,y coordinates of a point at the specified zero-based index.
        /// </summary>
        /// <param name="index">The zero-based index of the point to get.</param>
        /// <returns>The <see cref="ImageGear.Core.ImGearPoint">ImGearPoint</see> object.</returns>
        /// <seealso cref="ImGearARTPolyline.SelectionPoints"/>
        /// <seealso cref="ImGearARTPolyline.SetPoint"/>
        public ImGearPoint GetPoint(int index) {
            DoValidate(ImGearARTAccessRights.View);
            return A.F.CreatePoint(_polyline.Points[index]);
        }


        /// <summary>
        /// Sets the x,y coordinates of a polyline point at the specified zero-based index.
        /// <para>
        /// Raises the <see cref="PointChanged">PointChanged</see> event.
        /// </para>
        /// </summary>
        /// <param name="index">The zero-based index of the point to set</param>
        /// <param name="point">An <see cref="ImageGear.Core.ImGearPoint">ImGearPoint</see> object containing new x,y coordinates of the point.</param>
        /// <seealso cref="ImGearARTPolyline.SelectionPoints"/>
        /// <seealso cref="ImGearARTPolyline.AddPoint"/>
        /// <seealso cref="ImGearARTPolyline.GetPoint"/>
        /// <seealso cref="ImGearARTPolyline.PointChanged"/>
        /// <seealso cref="ImGearARTPolyline.OnPointChanged"/>
        public void SetPoint(int index, ImGearPoint point) {
            // Changing a single point requires Resize rights, not Edit. Scale relies on this
            // through its SetPoint calls.
            DoValidate(ImGearARTAccessRights.Resize);

            // The old point is captured before the overwrite so the event can report both
            // positions. An index outside the array throws from the array access.
            ImGearPoint oldPoint = this.GetPoint(index);

            _polyline.Points[index] = A.F.CreateXMLpoint(point);

            A.IPolylineMarkChangeTracker ud = _polyline.Mark.InternalData as A.IPolylineMarkChangeTracker;
            if (ud != null) {
                ud.IsPointChanged = true;
            }
            this.OnPointChanged(new ImGearARTPointEventArgs(index, oldPoint, point, this));
        }


        /// <summary>
        /// Gets the list of polyline points.
        /// <para>
        /// The polyline figure must contain points in order to be displayed.
        /// </para>
        /// </summary>
        /// <value>The points for the polyline; must contain at least one point.</value>
        [Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTPolyline.SelectionPoints property instead.")]
        public ImGearPoint[] Points {
            get {
                DoValidate(ImGearARTAccessRights.View);
                ImGearPoint[] points = new ImGearPoint[this.NumberOfPoints];
                for (int i = 0; i < points.GetLength(0); i++) {
                    points[i] = A.F.CreatePoint(_polyline.Points[i].X, _polyline.Points[i].Y);
                }
                return points;
            }
        }


        /// <summary>
        /// Adds the specified point to the polyline element.
        /// </summary>
        /// <param name="point">An <see cref="ImageGear.Core.ImGearPoint">ImGearPoint</see> object containing the coordinates of the added point.</param>
        public void AddPoint(ImGearPoint point) {
            DoValidate(ImGearARTAccessRights.Edit);

            // Array.Resize replaces the array with a longer copy. NumberOfPoints then already
            // reports the new length, so NumberOfPoints - 1 is the fresh slot. For 3 points, the
            // array grows to 4 and index 3 is written.
            Array.Resize(ref _polyline.Points, NumberOfPoints + 1);
            _polyline.Points[NumberOfPoints - 1] = A.F.CreateXMLpoint(point);

            A.IPolylineMarkChangeTracker ud = _polyline.Mark.InternalData as A.IPolylineMarkChangeTracker;
            if (ud != null) {
                ud.IsPointChanged = true;
            }
            // Adding a point raises only PointAdded, not PointChanged, even though the change
            // tracker records it as a point change.
            OnPointAdded(new ImGearARTMarkPointEventArgs(point, this));
        }


        /// <summary>
        /// Removes a consecutive points from the Polyline element.
        /// </summary>
        /// <param name="index">The index of the first point to remove.</param>
        /// <param name="count">The number of consecutive points to delete, including the indexing point.</param>
        /// <seealso cref="PointsRemoved"/>
        /// <seealso cref="OnPointsRemoved"/>
        public void RemovePoints(int index, int count) {
            DoValidate(ImGearARTAccessRights.Edit);

            // The range must end inside the array. For example, index 2 with count 3 needs at
            // least 5 points.
            if (index + count > NumberOfPoints) {
                ImGearException.ThrowError(ImGearErrorCodes.TOOBIG, "The polyline is too small.");
            }

            // The points before index are kept in place, and the points after the removed range
            // shift down by count. With 6 points, index 2 and count 3, the new array holds old 0,
            // 1 and 5, with old 5 stored at new 2.
            int lengthOfNewArray = NumberOfPoints - count;
            ImGearARTXMLpoint[] newPoints = new ImGearARTXMLpoint[lengthOfNewArray];

            for (int i = 0; i < index; i++) {
                newPoints[i] = _polyline.Points[i];
            }
            for (int i = index + count; i < NumberOfPoints; i++) {
                newPoints[i - count] = _polyline.Points[i];
            }

            // The removed points must be copied from the old array before it is replaced on the
            // next step. Otherwise the PointsRemoved event could not report them.
            ImGearPoint[] removedPoints = new ImGearPoint[count];
            for (int i = 0; i < count; i++) {
                removedPoints[i] = A.F.CreatePoint(_polyline.Points[i + index]);
            }
            _polyline.Points = newPoints;

            A.IPolylineMarkChangeTracker ud = _polyline.Mark.InternalData as A.IPolylineMarkChangeTracker;
            if (ud != null) {
                ud.IsPointChanged = true;
            }
            OnPointsRemoved(new ImGearARTPointsRemovedEventArgs(index, removedPoints, this));
        }


        /// <summary>
        /// Gets the number of points in the polyline.
        /// </summary>
        /// <value>The points count.</value>
        /// <seealso cref="ImGearARTPolyline.SelectionPoints"/>
        [Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTPolyline.SelectionPoints.Count property instead.")]
        public int NumberOfPoints {
            get {
                DoValidate(ImGearARTAccessRights.View);
                // The point count is always the current length of the XML point array.
                return _polyline.Points.GetLength(0);
            }

            set {
                DoValidate(ImGearARTAccessRights.Edit);
            }
        }


        /// <summary>
        /// Gets or sets the color to draw the line.
        /// </summary>
        /// <value>The Color value.</value>
        /// <seealso cref="ImGearARTPolyline.HeadFillColor"/>
        public IImGearRGBQuad Color {
            get {
                this.DoValidate(ImGearARTAccessRights.View);
                return A.F.CreateColor(_polyline.Line.Color);
            }

            set {
                this.DoValidate(ImGearARTAccessRights.Edit);
                ImGearARTXMLrgb newColor = A.F.CreateXMLrgb(value);

                // The change is recorded and PropertyChanged is raised only when the stored color
                // actually differs. The old value is read through the property before the write so
                // the event carries it.
                if (_polyline.Line.Color != newColor) {
                    IImGearRGBQuad oldValue = this.Color;
                    _polyline.Line.Color = newColor;
                    // The tracker flags are set only when the mark's internal data implements
                    // IPolylineMarkChangeTracker. Otherwise only the event reports the change.
                    A.IPolylineMarkChangeTracker ud = _polyline.Mark.InternalData as A.IPolylineMarkChangeTracker;
                    if (ud != null) {
                        ud.IsColorChanged = true;
                    }
                    OnPropertyChanged(ImGearARTMarkImpl.COLOR_PROP, oldValue, value);
                }
            }
        }


        /// <summary>
        /// Gets or sets the width of the line, in pixels.
        /// </summary>
        /// <value>Line width, in pixels.</value>
        public int Width {
            get {
                this.DoValidate(ImGearARTAccessRights.View);
                return _polyline.Line.Width;
            }

            set {
                this.DoValidate(ImGearARTAccessRights.Edit);

                if (_polyline.Line.Width != value) {
                    int oldValue = this.Width;
                    _polyline.Line.Width = value;
                    A.IPolylineMarkChangeTracker ud = _polyline.Mark.InternalData as A.IPolylineMarkChangeTracker;
                    if (ud != null) {
                        ud.IsWidthChanged = true;
                    }
                    OnPropertyChanged(ImGearARTMarkImpl.WIDTH_PROP, oldValue, value);
                }
            }
        }


        /// <summary>
        /// Gets or sets the line style of the polyline.
        /// </summary>
        /// <value>The Style property.</value>
        public ImGearARTPenStyle Style {
            get {
                this.DoValidate(ImGearARTAccessRights.View);
                return (ImGearARTPenStyle)_polyline.Line.Style;
            }

            set {
                this.DoValidate(ImGearARTAccessRights.Edit);

                if (_polyline.Line.Style != (int)value) {
                    ImGearARTPenStyle oldValue = this.Style;
                    _polyline.Line.Style = (int)value;
                    A.IPolylineMarkChangeTracker ud = _polyline.Mark.InternalData as A.IPolylineMarkChangeTracker;
                    if (ud != null) {
                        ud.IsStyleChanged = true;
                    }
                    OnPropertyChanged(ImGearARTMarkImpl.STYLE_PROP, oldValue, value);
                }
            }
        }


        /// <summary>
        /// Gets or sets the fill color for heads.
        /// </summary>
        /// <value>The HeadFillColor value.</value>
        /// <seealso cref="ImGearARTPolyline.Color"/>
        public IImGearRGBQuad HeadFillColor {
            get {
                this.DoValidate(ImGearARTAccessRights.View);
                return A.F.CreateColor(_polyline.FillColor);
            }

            set {
                this.DoValidate(ImGearARTAccessRights.Edit);
                ImGearARTXMLrgb newColor = A.F.CreateXMLrgb(value);

                if (_polyline.FillColor != newColor) {
                    IImGearRGBQuad oldValue = this.HeadFillColor;
                    _polyline.FillColor = newColor;
                    A.IPolylineMarkChangeTracker ud = _polyline.Mark.InternalData as A.IPolylineMarkChangeTracker;
                    if (ud != null) {
                        ud.IsHeadFillColorChanged = true;
                    }
                    OnPropertyChanged(ImGearARTMarkImpl.HEADFILLCOLOR_PROP, oldValue, value);
                }
            }
        }


        /// <summary>
        /// Gets or sets an opacity of the line.
        /// </summary>
        /// <value>The opacity value in the 0-255 range. 0 - transparent, 255 - opaque.</value>
        public int Opacity {
            get {
                DoValidate(ImGearARTAccessRights.View);
                return _polyline.Opacity;
            }

            set {
                DoValidate(ImGearARTAccessRights.Edit);

                if (_polyline.Opacity != value) {
                    int oldValue = this.Opacity;
                    _polyline.Opacity = value;
                    A.IPolylineMarkChangeTracker ud = _polyline.Mark.InternalData as A.IPolylineMarkChangeTracker;
                    if (ud != null) {
                        ud.IsOpacityChanged = true;
                    }
                    OnPropertyChanged(ImGearARTMarkImpl.OPACITY_PROP, oldValue, value);
                }
            }
        }


        /// <summary>
        /// Gets or sets a closed polylines status.
        /// </summary>
        /// <value>TRUE if the polyline is a closed Polyline (a Polygon); FALSE otherwise.</value>
        public bool IsClosed {
            get {
                DoValidate(ImGearARTAccessRights.View);
                return _polyline.Closed;
            }

            set {
                DoValidate(ImGearARTAccessRights.Edit);

                if (_polyline.Closed != value) {
                    bool oldValue = this.IsClosed;
                    _polyline.Closed = value;
                    A.IPolylineMarkChangeTracker ud = _polyline.Mark.InternalData as A.IPolylineMarkChangeTracker;
                    if (ud != null) {
                        ud.IsClosedChanged = true;
                    }
                    OnPropertyChanged(ImGearARTMarkImpl.ISCLOSED_PROP, oldValue, value);
                }
            }
        }


        /// <summary>
        /// Gets or sets a type of the start of the polyline.
        /// </summary>
        /// <value>The start head type of the polyline.</value>
        public ImGearARTLineHeadType StartHeadType {
            get {
                DoValidate(ImGearARTAccessRights.View);
                return (ImGearARTLineHeadType)_polyline.StartHead.Type;
            }

            set {
                DoValidate(ImGearARTAccessRights.Edit);
                // The type is stored as a byte, so the comparison and the store use the same cast.
                if (_polyline.StartHead.Type != (byte)value) {
                    ImGearARTLineHeadType oldValue = this.StartHeadType;
                    _polyline.StartHead.Type = (byte)value;
                    A.IPolylineMarkChangeTracker ud = _polyline.Mark.InternalData as A.IPolylineMarkChangeTracker;
                    if (ud != null) {
                        ud.IsStartHeadTypeChanged = true;
                    }
                    OnPropertyChanged(ImGearARTMarkImpl.STARHEADTYPE_PROP, oldValue, value);
                }
            }
        }


        /// <summary>
        /// Gets or sets the angle of the starting head.
        /// </summary>
        /// <value>The start head angle of the polyline.</value>
        public int StartHeadAngle {
            get {
                DoValidate(ImGearARTAccessRights.View);
                return _polyline.StartHead.Angle;
            }

            set {
                DoValidate(ImGearARTAccessRights.Edit);

                if (_polyline.StartHead.Angle != value) {
                    int oldValue = this.StartHeadAngle;
                    _polyline.StartHead.Angle = value;
                    A.IPolylineMarkChangeTracker ud = _polyline.Mark.InternalData as A.IPolylineMarkChangeTracker;
                    if (ud != null) {
                        ud.IsStartHeadAngleChanged = true;
                    }
                    OnPropertyChanged(ImGearARTMarkImpl.STARTHEADANGLE_PROP, oldValue, value);
                }
            }
        }


        /// <summary>
        /// Gets or sets the length of the starting head.
        /// </summary>
        /// <value>The start head length of the polyline.</value>
        public int StartHeadLength {
            get {
                DoValidate(ImGearARTAccessRights.View);
                return _polyline.StartHead.Length;
            }

            set {
                DoValidate(ImGearARTAccessRights.Edit);

                if (_polyline.StartHead.Length != value) {
                    int oldValue = this.StartHeadLength;
                    _polyline.StartHead.Length = value;
                    A.IPolylineMarkChangeTracker ud = _polyline.Mark.InternalData as A.IPolylineMarkChangeTracker;
                    if (ud != null) {
                        ud.IsStartHeadLengthChanged = true;
                    }
                    OnPropertyChanged(ImGearARTMarkImpl.STARTHEADLENGTH_PROP, oldValue, value);
                }
            }
        }


        /// <summary>
        /// Gets or sets a type of the ending head of the polyline.
        /// </summary>
        /// <value>The end head type of the polyline.</value>
        public ImGearARTLineHeadType EndHeadType {
            get {
                DoValidate(ImGearARTAccessRights.View);
                return (ImGearARTLineHeadType)_polyline.EndHead.Type;
            }

            set {
                DoValidate(ImGearARTAccessRights.Edit);

                if (_polyline.EndHead.Type != (byte)value) {
                    ImGearARTLineHeadType oldValue = this.EndHeadType;
                    _polyline.EndHead.Type = (byte)value;
                    A.IPolylineMarkChangeTracker ud = _polyline.Mark.InternalData as A.IPolylineMarkChangeTracker;
                    if (ud != null) {
                        ud.IsEndHeadTypeChanged = true;
                    }
                    OnPropertyChanged(ImGearARTMarkImpl.ENDHEADTYPE_PROP, oldValue, value);
                }
            }
        }


        /// <summary>
        /// Gets or sets the end head angle of the polyline.
        /// </summary>
        /// <value>The end head angle of the polyline.</value>
        public int EndHeadAngle {
            get {
                DoValidate(ImGearARTAccessRights.View);
                return _polyline.EndHead.Angle;
            }

            set {
                DoValidate(ImGearARTAccessRights.Edit);

                if (_polyline.EndHead.Angle != value) {
                    int oldValue = this.EndHeadAngle;
                    _polyline.EndHead.Angle = value;
                    A.IPolylineMarkChangeTracker ud = _polyline.Mark.InternalData as A.IPolylineMarkChangeTracker;
                    if (ud != null) {
                        ud.IsEndHeadAngleChanged = true;
                    }
                    OnPropertyChanged(ImGearARTMarkImpl.ENDHEADANGLE_PROP, oldValue, value);
                }
            }
        }


        /// <summary>
        /// Gets or sets the length of the ending head element of the polyline.
        /// </summary>
        /// <value>The ending head length of the polyline.</value>
        public int EndHeadLength {
            get {
                DoValidate(ImGearARTAccessRights.View);
                return _polyline.EndHead.Length;
            }

            set {
                DoValidate(ImGearARTAccessRights.Edit);

                if (_polyline.EndHead.Length != value) {
                    int oldValue = this.EndHeadLength;
                    _polyline.EndHead.Length = value;
                    A.IPolylineMarkChangeTracker ud = _polyline.Mark.InternalData as A.IPolylineMarkChangeTracker;
                    if (ud != null) {
                        ud.IsEndHeadLengthChanged = true;
                    }
                    OnPropertyChanged(ImGearARTMarkImpl.ENDHEADLENGTH_PROP, oldValue, value);
                }
            }
        }


        /// <summary>
        /// Gets or sets a shape of the endpoints of a polyline.
        /// </summary>
        /// <value>The CapStyle value.</value>
        public ImGearARTCapStyle CapStyle {
            get {
                DoValidate(ImGearARTAccessRights.View);
                return (ImGearARTCapStyle)_polyline.CapStyle;
            }

            set {
                DoValidate(ImGearARTAccessRights.Edit);
                // The style is stored as an int in the XML, and the comparison uses that stored
                // form.
                int newValue = (int)value;

                if (_polyline.CapStyle != newValue) {
                    ImGearARTCapStyle oldValue = this.CapStyle;
                    _polyline.CapStyle = newValue;
                    A.IPolylineMarkChangeTracker ud = _polyline.Mark.InternalData as A.IPolylineMarkChangeTracker;
                    if (ud != null) {
                        ud.IsCapStyleChanged = true;
                    }
                    OnPropertyChanged(ImGearARTMarkImpl.CAPSTYLE_PROP, oldValue, value);
                }
            }
        }


        /// <summary>
        /// Gets or sets a line's join style of the polyline.
        /// </summary>
        /// <value>The JoinStyle value.</value>
        public ImGearARTJoinStyle JoinStyle {
            get {
                DoValidate(ImGearARTAccessRights.View);
                return (ImGearARTJoinStyle)_polyline.JoinStyle;
            }

            set {
                DoValidate(ImGearARTAccessRights.Edit);
                int newValue = (int)value;

                if (_polyline.JoinStyle != newValue) {
                    ImGearARTJoinStyle oldValue = this.JoinStyle;
                    _polyline.JoinStyle = newValue;
                    A.IPolylineMarkChangeTracker ud = _polyline.Mark.InternalData as A.IPolylineMarkChangeTracker;
                    if (ud != null) {
                        ud.IsJoinStyleChanged = true;
                    }
                    OnPropertyChanged(ImGearARTMarkImpl.JOINSTYLE_PROP, oldValue, value);
                }
            }
        }


        /// <summary>
        /// Fills the user data with the properties and contour of the polyline figure.
        /// </summary>
        /// <param name="widget">
        /// </param>
        internal override void WriteToXml(ImGearARTMarkInfo widget) {
            widget.Rectangle = A.F.CreateRect(_polyline.Bounds);
            widget.Color = new ImGearRGBQuad(this.Color);
            widget.Width = this.Width;
            widget.Style = (int)this.Style;

            if (IsLegacyAppearanceModeEnabled == false) {
                if (this.Opacity < 255) {
                    widget.IsHighlighter = 1; // makes sure the highlighted color will scale opacity
                }
            }
            else {
                // In legacy mode the flag mirrors IsHighlighter directly. Outside legacy mode it
                // is set only when opacity is below 255; otherwise the widget's existing value is
                // left unchanged.
                widget.IsHighlighter = this.IsHighlighter ? 1 : 0;
            }

            // Points are written relative to the top-left corner of the current point bounds,
            // which is the inverse of the userData constructor. A point at (105,57) with bounds at
            // (100,50) is written as (5,7).
            A.PointsBlock polypoints = new A.PointsBlock((int)_polyline.Points.Length);
            ImGearRectangle rect = this.Bounds;
            for (int i = 0; i < this.NumberOfPoints; i++) {
                polypoints.F[i] = this.GetPoint(i);
                polypoints.F[i].Offset(-rect.Left, -rect.Top);
            }
            widget.GB(A.DE.B(4031), polypoints);
        }


        /// <summary>
        /// Gets the <see cref="ImageGear.ART.XML.ImGearARTPolylineXML">ImGearARTPolylineXML</see> object.
        /// </summary>
        /// <value>The ART drawing polyline mark.</value>
        internal ImGearARTPolylineXML Polyline {
            get {
                return _polyline;
            }
        }


        internal override object GetState() {
            // This returns the live XML object, not a copy. Changes made to it affect this mark.
            return this.Polyline;
        }


        internal override void Draw(A.MB rp, System.Drawing.Graphics g) {
            // Bound-to-bitmap drawing goes straight onto the target at offset zero. It skips the
            // intermediate bitmap, the opacity matrix and the highlighter blending.
            if (rp.DrawContentsMode == A.DrawContentsMode.DrawBoundToBitmap) {
                DrawPolyline(rp, g, new System.Drawing.Point(0, 0));
                return;
            }

            System.Drawing.Rectangle renderBounds = GetRenderSize(rp);
            // The temporary bitmap covers renderBounds. Every vertex is shifted by this offset so
            // the bitmap origin matches the top-left corner of the render bounds.
            System.Drawing.Point renderingOffset = new System.Drawing.Point(renderBounds.Left, renderBounds.Top);

            // When a destination rectangle applies, the bitmap is cut down to the visible overlap.
            // Returning early when there is no overlap also avoids constructing a Bitmap with zero
            // width or height, which System.Drawing rejects.
            if (rp.Position != -1 && rp.DestinationRectangle != null) {
                System.Drawing.Rectangle clippedBounds = new System.Drawing.Rectangle(rp.DestinationRectangle.Left, rp.DestinationRectangle.Top, rp.DestinationRectangle.Width, rp.DestinationRectangle.Height);
                if (!renderBounds.IntersectsWith(clippedBounds))
                    return;

                renderBounds.Intersect(clippedBounds);
                // The offset is reset to the clipped corner so vertices stay aligned with the
                // smaller bitmap.
                renderingOffset = new System.Drawing.Point(renderBounds.Left, renderBounds.Top);
            }
            using (System.Drawing.Bitmap renderMap = new System.Drawing.Bitmap(renderBounds.Width, renderBounds.Height)) {
                using (System.Drawing.Graphics renderGraphics = System.Drawing.Graphics.FromImage(renderMap)) {
                    System.Drawing.Imaging.ColorMatrix opacityAdjust = new System.Drawing.Imaging.ColorMatrix();
                    // Highlighters keep full alpha here because their see-through look comes from
                    // HighlighterBlender. Other marks scale alpha by Opacity / 255. For example,
                    // opacity 128 gives about 0.502.
                    if (IsHighlighter == true)
                        opacityAdjust.Matrix33 = 1;
                    else
                        opacityAdjust.Matrix33 = this.Opacity / 255.0f;

                    System.Drawing.Imaging.ImageAttributes renderMapAttr = new System.Drawing.Imaging.ImageAttributes();
                    // The matrix alters only the alpha of the bitmap as it is copied onto g. Pens
                    // and brushes themselves are created with alpha 255.
                    renderMapAttr.SetColorMatrix(opacityAdjust, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);

                    DrawPolyline(rp, renderGraphics, renderingOffset);
                    if (Polyline.IsHighlighter) {
                        System.Drawing.Bitmap displayBackgroundImage = null;
                        using (HighlighterBlender drawContext = new HighlighterBlender(rp.Host, new System.Drawing.Rectangle(renderBounds.Left, renderBounds.Top, renderBounds.Width, renderBounds.Height), rp.DisplayBackground)) {
                            displayBackgroundImage = drawContext.Blend(renderMap);
                        }
                        // The blended bitmap belongs to this method and is disposed as soon as it
                        // has been drawn.
                        using (displayBackgroundImage) {
                            g.DrawImage(displayBackgroundImage, renderBounds, 0, 0, renderBounds.Width, renderBounds.Height, System.Drawing.GraphicsUnit.Pixel, renderMapAttr);
                        }
                    }
                    else {
                        g.DrawImage(renderMap, renderBounds, 0, 0, renderBounds.Width, renderBounds.Height, System.Drawing.GraphicsUnit.Pixel, renderMapAttr);
                    }
                }
            }
            return;
        }


        private void DrawPolyline(A.MB rp, System.Drawing.Graphics g, System.Drawing.Point renderingOffset) {
            System.Drawing.Pen drawPen = null;
            System.Drawing.Color drawPenColor = System.Drawing.Color.Black;
            System.Drawing.Color fillPenColor = System.Drawing.Color.Black;
            System.Drawing.Brush headFillBrush = null;
            // Select the color to use for the Outline based on the Drawing mark color
            if (this.Color != null) {
                // only draw if the line width is greater than 0
                if (Width != 0) {
                    float lineWidth = rp.Context.V(this.Width);
                    // The pen is opaque on purpose. Transparency is applied later when the
                    // rendered bitmap is copied through the opacity color matrix.
                    drawPenColor = rp.CreateColor(255, (int)this.Color.Red, (int)this.Color.Green, (int)this.Color.Blue);
                    drawPen = new System.Drawing.Pen(drawPenColor, lineWidth);
                    // Cap values other than Flat and Round leave the Pen's own default caps in
                    // place.
                    switch (CapStyle) {
                        case ImGearARTCapStyle.Flat: {
                                drawPen.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
                                drawPen.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
                                drawPen.DashCap = System.Drawing.Drawing2D.DashCap.Flat;
                                break;
                            }
                        case ImGearARTCapStyle.Round: {
                                drawPen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                                drawPen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                                drawPen.DashCap = System.Drawing.Drawing2D.DashCap.Round;
                                break;
                            }
                    }
                    // Join values other than Miter and Round leave the Pen's default join.
                    switch (JoinStyle) {
                        case ImGearARTJoinStyle.Miter: {
                                drawPen.LineJoin = System.Drawing.Drawing2D.LineJoin.Miter;
                                break;
                            }
                        case ImGearARTJoinStyle.Round: {
                                drawPen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
                                break;
                            }
                    }
                    ImGearARTBorder.DASHSTYLE(drawPen, this.Style);
                }
            }
            if (this.HeadFillColor != null) {
                // Select the color to use for filling based on the HeadFillColor
                fillPenColor = rp.CreateColor(255, (int)this.HeadFillColor.Red, (int)this.HeadFillColor.Green, (int)this.HeadFillColor.Blue);
                headFillBrush = new System.Drawing.SolidBrush(fillPenColor);
            }
            
            // Each pass writes both ends of one segment, so for n >= 2 points every slot 0..n-1 is
            // filled. The inner slots are written twice with the same value.
            System.Drawing.Point[] skipVertex = new System.Drawing.Point[Polyline.Points.Length];
            for (int i = 0; i < (Polyline.Points.Length - 1); i++) {
                ImGearPoint startpt = A.F.CreatePoint(Polyline.Points[i].X, Polyline.Points[i].Y);
                ImGearPoint endpt = A.F.CreatePoint(Polyline.Points[i + 1].X, Polyline.Points[i + 1].Y);
                skipVertex[i] = ConvertWithOffset(rp.Context, renderingOffset, startpt);
                skipVertex[i + 1] = ConvertWithOffset(rp.Context, renderingOffset, endpt);
            }
            // Only open polylines get heads; closed ones are drawn as a polygon with no ends.
            if (IsClosed == false) {
                if (NumberOfPoints >= 2) {
                    ImGearPoint pt = this.GetPoint(0);
                    ImGearPoint pt2 = this.GetPoint(1);
                    if (this.Color != null) {
                        // DrawHead takes the start point by ref and may move it. The adjusted
                        // point then replaces the first vertex, so the stroke meets the head where
                        // DrawHead left it. When Width is 0, a null pen is passed so only the head
                        // fill is drawn.
                        ImGearARTLine.DrawHead(ref pt, pt2, this.StartHeadAngle, this.StartHeadLength, this.StartHeadType, g, (Width != 0) ? drawPen : null,
                        drawPenColor, headFillBrush, rp, renderingOffset);
                        skipVertex[0] = ConvertWithOffset(rp.Context, renderingOffset, pt);
                    }
                    pt = this.GetPoint(NumberOfPoints - 1);
                    // The end head's direction comes from the last segment, running from the
                    // second-to-last point to the last point.
                    pt2 = this.GetPoint(NumberOfPoints - 2);
                    if (this.Color != null) {
                        ImGearARTLine.DrawHead(ref pt, pt2, this.EndHeadAngle, this.EndHeadLength, this.EndHeadType, g, (Width != 0) ? drawPen : null,
                        drawPenColor, headFillBrush, rp, renderingOffset);
                        skipVertex[NumberOfPoints - 1] = ConvertWithOffset(rp.Context, renderingOffset, pt);
                    }
                }
            }
            // There is no pen when Color is null or Width is 0. In that case no line is stroked,
            // although heads may already have been drawn.
            if (drawPen != null) {
                if (IsClosed) {
                    // DrawPolygon adds the closing edge from the last vertex back to the first;
                    // DrawLines leaves the figure open.
                    g.DrawPolygon(drawPen, skipVertex);
                }
                else {
                    g.DrawLines(drawPen, skipVertex);
                }
            }
        }


        private System.Drawing.Rectangle GetRenderSize(A.MB rp) {
            ImGearPoint polylinePointOne = this.SelectionPoints[0];
            ImGearPoint polylinePointTwo = this.SelectionPoints[1];
            ImGearPoint polylineEndPoint = this.SelectionPoints[this.SelectionPoints.Count - 1];
            ImGearPoint polylineBeforeEndPoint = this.SelectionPoints[this.SelectionPoints.Count - 2];
            // Calculate a rectangle that represents the upper left and bottom right corner of the polyline.
            System.Drawing.Point[] boundingPts = new System.Drawing.Point[6 + this.SelectionPoints.Count - 2];
            System.Drawing.Point[] polylineHeadBoundingPts = ImGearARTLine.GetHeadPoints(rp.PageDisplay, polylinePointOne, polylinePointTwo, this.StartHeadAngle, this.StartHeadLength, this.StartHeadType);
            System.Drawing.Point[] polylineEndBoundingPts = ImGearARTLine.GetHeadPoints(rp.PageDisplay, polylineEndPoint, polylineBeforeEndPoint, this.EndHeadAngle, this.EndHeadLength, this.EndHeadType);
            boundingPts[0] = polylineHeadBoundingPts[0];
            boundingPts[1] = polylineHeadBoundingPts[1];
            boundingPts[2] = polylineHeadBoundingPts[2];
            boundingPts[3] = polylineEndBoundingPts[0];
            boundingPts[4] = polylineEndBoundingPts[1];
            boundingPts[5] = polylineEndBoundingPts[2];
            // Slot 5 + i receives interior vertex i, so the first interior vertex lands right
            // after the six head points. Interior points go through rp.Context.T, while head
            // points come from GetHeadPoints using rp.PageDisplay.
            for (int i = 1; i < (this.SelectionPoints.Count - 1); i++) {
                boundingPts[5 + i] = rp.Context.T(SelectionPoints[i]);
            }
            int x1 = boundingPts[0].X;
            int y1 = boundingPts[0].Y;
            int x2 = x1,
            y2 = y1;
            for (int i = 1; i < boundingPts.Length; i++) {
                x1 = Math.Min(x1, boundingPts[i].X);
                y1 = Math.Min(y1, boundingPts[i].Y);
                x2 = Math.Max(x2, boundingPts[i].X);
                y2 = Math.Max(y2, boundingPts[i].Y);
            }
            // And since we pad the polyline so the end points our visible
            // we need to create a border just a little outside the polyline.
            int pad = rp.Context.V(this.Width);
            // Each side is pushed out by three converted line widths so thick strokes and caps
            // stay inside the bitmap. The + 1 makes the size inclusive of both edges. For x1 = 10,
            // x2 = 40 and pad = 2, the span runs from 4 to 46, giving a width of 43.
            x1 -= 3 * pad;
            y1 -= 3 * pad;
            x2 += 3 * pad;
            y2 += 3 * pad;
            return new System.Drawing.Rectangle(x1, y1, x2 - x1 + 1, y2 - y1 + 1);
        }


        // Convert point to Windows coordinates with offset
        private static System.Drawing.Point ConvertWithOffset(A.Q dpi, System.Drawing.Point renderingOffset, ImGearPoint point) {
            // The offset maps page coordinates into the render bitmap. A converted point (120,80)
            // with offset (100,50) becomes (20,30).
            System.Drawing.Point convertedPoint = dpi.T(point);
            convertedPoint.X = convertedPoint.X - renderingOffset.X;
            convertedPoint.Y = convertedPoint.Y - renderingOffset.Y;
            return convertedPoint;
        }


        /// <summary>
        /// Adorns the <see cref="ImGearARTPolyline">ImGearARTPolyline</see> element.
        /// </summary>
        /// <param name="adornContext">The adorn context.</param>
        /// <param name="transform">The transform.</param>
        /// <param name="annotationFlags">The annotation Flags.</param>
        internal override void Draw(A.IMarkRenderer adornContext, A.K transform, A.G annotationFlags) {
            // Nothing is drawn when no renderer is supplied.
            if (adornContext != null) {
                adornContext.Draw(this, transform, annotationFlags);
            }
        }


        internal override ImGearARTMarkHitTest HitTest(ImGearDoublePoint hitPoint, A.K transform, A.G annotationFlags, bool option) {
            // Without a shared MarkRenderer, every point counts as outside the mark.
            if (ImGearARTPage.MarkRenderer != null) {
                return ImGearARTPage.MarkRenderer.HitTest(this, hitPoint, transform, annotationFlags, option);
            }
            else {
                return ImGearARTMarkHitTest.OUTSIDE;
            }
        }


        internal override void VersionInitialize(ImGearARTMarkType type) {
            // The type is written into the XML mark data.
            _polyline.Mark.Type = (int)type;
        }


        /// <summary>
        /// Inherited from ImGearARTMark - see the class description.
        /// </summary>
        /// <param name="offsetX">The adjustment, in assigned coordinate units, to add to the current value of the location's abscissa value.</param>
        /// <param name="offsetY">The adjustment, in assigned coordinate units, to add to the current value of the location's ordinate value.</param>
        /// <seealso cref="ImGearARTMark.Move"/>
        /// <seealso cref="ImGearARTMark.OnMarkMoved"/>
        public override void Move(int offsetX, int offsetY) {
            this.DoValidate(ImGearARTAccessRights.Move);
            // The stored bounds and every point move by the same offset, keeping the bounds'
            // corner consistent with the points. The XML points are updated in place.
            _polyline.Bounds.X += offsetX;
            _polyline.Bounds.Y += offsetY;
            foreach (ImGearARTXMLpoint p in _polyline.Points) {
                p.X += offsetX;
                p.Y += offsetY;
            }
            A.IPolylineMarkChangeTracker ud = _polyline.Mark.InternalData as A.IPolylineMarkChangeTracker;
            if (ud != null) {
                ud.IsPointChanged = true;
            }
            OnPropertyChanged(ImGearARTMarkImpl.BOUNDS_PROP);
            this.OnMarkMoved(offsetX, offsetY);
        }


        /// <summary>
        /// Inherited from <see cref="ImageGear.ART.ImGearARTMark">ImGearARTMark</see> - see the class description.
        /// </summary>
        /// <param name="center">The point to serve as the center for the rotation.</param>
        /// <param name="rotationAngle">An <see cref="ImageGear.Core.ImGearRotationValues">ImGearRotationValues</see> value specifying the angle to rotate.</param>
        /// <seealso cref="OnMarkRotated"/>
        public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle) {
            // Every point is replaced by its rotated copy; the stored XML bounds are left as they
            // were. BOUNDS_PROP is raised because the Bounds getter recomputes from the points.
            for (int i = 0; i < Polyline.Points.Length; i++) {
                ImGearPoint point = ImGearARTMark.RotatePointCounterClockwise(center, A.F.CreatePoint(Polyline.Points[i]), rotationAngle);
                Polyline.Points[i] = A.F.CreateXMLpoint(point);
            }

            A.IPolylineMarkChangeTracker ud = _polyline.Mark.InternalData as A.IPolylineMarkChangeTracker;
            if (ud != null) {
                ud.IsPointChanged = true;
            }
            OnPropertyChanged(ImGearARTMarkImpl.BOUNDS_PROP);
            OnMarkRotated(center, rotationAngle);
        }


        /// <summary>
        /// Inherited from <see cref="ImageGear.ART.ImGearARTMark">ImGearARTMark</see> - see the class description.
        /// </summary>
        /// <param name="center">The <see cref="ImageGear.Core.ImGearPoint">ImGearPoint</see> structure to serve as the center for the flip.</param>
        /// <param name="flipMode">The <see cref="ImageGear.Core.ImGearFlipModes">ImGearFlipModes</see> value specifying the flip to use.</param>
        /// <seealso cref="OnMarkFlipped"/>
        public override void Flip(ImGearPoint center, ImGearFlipModes flipMode) {
            // Every point is replaced by its flipped copy, as in Rotate; BOUNDS_PROP is raised for
            // the same reason.
            for (int i = 0; i < Polyline.Points.Length; i++) {
                ImGearPoint point = ImGearARTMark.FlipPoint(center, A.F.CreatePoint(Polyline.Points[i]), flipMode);
                Polyline.Points[i] = A.F.CreateXMLpoint(point);
            }
            A.IPolylineMarkChangeTracker ud = _polyline.Mark.InternalData as A.IPolylineMarkChangeTracker;
            if (ud != null) {
                ud.IsPointChanged = true;
            }
            OnPropertyChanged(ImGearARTMarkImpl.BOUNDS_PROP);
            OnMarkFlipped(center, flipMode);
        }


        /// <summary>
        /// Inherited from <see cref="ImageGear.ART.ImGearARTMark">ImGearARTMark</see> - see the class description.
        /// </summary>
        /// <param name="scaleX">The horizontal scaling factor.</param>
        /// <param name="scaleY">The vertical scaling factor.</param>
        /// <seealso cref="ImGearARTMark.OnMarkScaled">ImGearARTMark.OnMarkScaled</seealso>
        public override void Scale(double scaleX, double scaleY) {
            // EndChange is called only if this call opened the change bracket. A bracket already
            // open higher up is left to its owner.
            bool resize = this.BeginChange();
            // SetPoint raises PointChanged once per point during scaling.
            for (int i = 0; i < Polyline.Points.Length; i++) {
                ImGearPoint point = A.F.CreatePoint(Polyline.Points[i]);
                this.SetPoint(i, ImGearARTMark.ScalePoint(point, scaleX, scaleY));
            }
            if (Polyline.StartHead != null) {
                // The head lengths and the line width are scaled along with the points, so the
                // mark keeps its proportions.
                this.StartHeadLength = ImGearARTMark.EnlargeLine(Polyline.StartHead.Length, scaleX, scaleY);
            }
            if (Polyline.EndHead != null) {
                this.EndHeadLength = ImGearARTMark.EnlargeLine(Polyline.EndHead.Length, scaleX, scaleY);
            }
            if (Polyline.Line != null) {
                this.Width = ImGearARTMark.EnlargeLine(Polyline.Line.Width, scaleX, scaleY);
            }
            if (resize == true) {
                bool result = this.EndChange();
            }
            this.OnMarkScaled(scaleX, scaleY);
        }


        /// <summary>
        /// Returns the bounding rectangle for the marking element when rendered.
        /// </summary>
        /// <param name="pageDisplay">
        /// The <see cref="ImageGear.Display.ImGearPageDisplay">ImGearPageDisplay</see> object that creates the display to return the rectangle. This parameter must not be NULL.
        /// </param>
        /// <returns>
        /// An <see cref="ImageGear.Core.ImGearRectangle">ImGearRectangle</see> object containing the bounding rectangle for the element.
        /// </returns>
        /// <seealso cref="ImGearART.GetRenderBounds"/>
        public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay) {
            A.N bounds = new A.N(pageDisplay);
            // At least two points are required, since the first and last points read their
            // neighbours. Each access to Points builds a fresh array.
            int lastIndex = this.Points.Length - 1;
            for (int i = 0; i <= lastIndex; ++i) {
                // End points contribute their cap extent, and interior points contribute their
                // join extent using both neighbours. The i == 0 test comes first, so it takes
                // precedence over the last-index case.
                if (i == 0) {
                    bounds.F(this.Points[i], this.Points[i + 1], this.Width, this.CapStyle);
                }
                else if (i == lastIndex) {
                    bounds.F(this.Points[i], this.Points[i - 1], this.Width, this.CapStyle);
                }
                else {
                    bounds.G(this.Points[i], this.Points[i - 1], this.Points[i + 1], this.Width, this.JoinStyle);
                }
            }
            // Head extents are added only when the head objects exist.
            if (Polyline.StartHead != null) {
                bounds.E(this.Points[0], this.Points[1], this.StartHeadType, this.StartHeadLength, this.StartHeadAngle, this.Width, this.CapStyle, this.JoinStyle);
            }
            if (Polyline.EndHead != null) {
                bounds.E(this.Points[lastIndex], this.Points[lastIndex - 1], this.EndHeadType, this.EndHeadLength, this.EndHeadAngle, this.Width, this.CapStyle, this.JoinStyle);
            }
            
            bounds.H(SelectionType, SelectionPoints, 4, Bounds, 4);
            return bounds.C();
        }


        internal override void ResetState() {
            if (_polyline != null) {
                // The stored XML bounds are refreshed from the points before the state is
                // persisted, because point edits do not update them.
                _polyline.Bounds = A.F.CreateXMLRect(this.Bounds);
            }
            if (_polyline != null) {
                if (_polyline.Mark != null) {
                    _polyline.Mark.UserData = GetUserData();
                    WriteUserDataAttributes(_polyline.Mark);
                }
            }
        }


        internal override void ApplyState(A.NB context) {
            // The cached user data is cleared first, so a state with missing or empty user data
            // leaves none behind.
            m_UserData = null;
            if (_polyline != null) {
                if (_polyline.Mark != null) {
                    if (_polyline.Mark.UserData != null) {
                        if (_polyline.Mark.UserData.Length > 0) {
                            SetUserData(_polyline.Mark.UserData);
                            SetUserDataAttributes(_polyline.Mark);
                        }
                    }
                }
            }
        }
    }
}
