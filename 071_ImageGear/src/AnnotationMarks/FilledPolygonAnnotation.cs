using System.Collections.ObjectModel;

namespace AnnotationMarks
{
    #region FilledPolygonAnnotation

    /// <summary>
    /// Represents a mark with an arbitrarily shaped polygon.
    /// </summary>
    internal class FilledPolygonAnnotation : HistoryActions.Mark
    {
        #region Data Declarations
        //---------------------------------------------------------
        /// <remarks/>
        internal PolygonElement polygon = null;
        //---------------------------------------------------------
        /// <summary>
        /// Occurs when a point is added to a polygon mark.
        /// </summary>
        public event AnnotationCollections.CallbackHandler Changed;

        /// <summary>
        /// Fires the 'Changed' event.
        /// </summary>
        /// <param name="e">Event data.</param>
        protected void RaiseChanged(Annotations.PointEventArgs e)
        {
            // The event fires only when a handler is subscribed.
            if (Changed != null)
                Changed(this, e);
        }
        //---------------------------------------------------------
        /// <summary>
        /// Occurs when a point of a polygon mark is replaced.
        /// </summary>
        public event AnnotationCollections.CallbackHandler Moved;

        /// <summary>
        /// Fires the 'Moved' event.
        /// </summary>
        /// <param name="e">Event data.</param>
        protected void RaiseMoved(Annotations.PointEventArgs e)
        {
            if (Moved != null)
                Moved(this, e);
        }
        //---------------------------------------------------------
        /// <summary>
        /// Occurs when points are removed from a polygon mark.
        /// </summary>
        public event AnnotationCollections.ReferenceChangedHandler PointsChanged;

        /// <summary>
        /// Fires the 'PointsChanged' event.
        /// </summary>
        /// <param name="e">Event data.</param>
        protected void RaisePointsChanged(AnnotationCollections.PayloadEventArgs e)
        {
            if (PointsChanged != null)
                PointsChanged(this, e);
        }
        //---------------------------------------------------------
        #endregion

        #region Constructors

        internal FilledPolygonAnnotation(AnnotationCollections.FileHeader header) :
            base()
        {
            // All geometry and colour live in the polygon element. This class adds access checks
            // and events.
            this.polygon = new PolygonElement(header);
        }

        /// <summary>
        /// Creates or initializes a polygon mark instance.
        /// </summary>
        /// <param name="points">An array of points that contain the coordinates
        /// for the polygon.</param>
        /// <param name="color">The color of the polygon.</param>
        public FilledPolygonAnnotation(ImageGear.Core.ImGearPoint[] points, ImageGear.Core.IImGearRGBQuad color) :
            base()
        {
            this.polygon = new PolygonElement(points, color);
        }

        /// <summary>
        /// Creates or initializes a polygon mark instance.
        /// </summary>
        /// <param name="points">An array of points that contain the coordinates
        /// for the polygon.</param>
        /// <param name="color">The color of the polygon.</param>
        /// <param name="translucent">The translucency status of the polygon.</param>
        public FilledPolygonAnnotation(ImageGear.Core.ImGearPoint[] points, ImageGear.Core.IImGearRGBQuad color, bool translucent) :
            base()
        {
            this.polygon = new PolygonElement(points, color);
            // When not licensed, translucency is stored as alpha MaxEntries(), and opaque as 255.
            // When licensed, the highlighter flag carries translucency.
            this.polygon.SetOpacity((translucent && !this.IsLicensed()) ? AnnotationCollections.FileHeader.MaxEntries : 255);
            if (this.IsLicensed())
                this.polygon.SetHighlighter(translucent);
        }

        #endregion

        #region Methods

        internal override object GetValueObject()
        {
            return this.polygon.GetValueObject();
        }

        internal override void FillData(AnnotationCollections.FileHeader header)
        {
            this.polygon.FillData(header);
        }

        /// <summary>
        /// The kind is fixed as Polygon by GetKind, so setting it does nothing.
        /// </summary>
        internal override void SetKind(Palettes.ConversionCode kind)
        {
        }

        /// <summary>
        /// Gets the data format of a polygon mark.
        /// </summary>
        public override Palettes.DataFormat State()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());
            return this.polygon.State();
        }

        /// <summary>
        /// Gets the value of a polygon mark.
        /// </summary>
        public override object GetValue()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());
            return this.polygon.GetValue();
        }

        /// <summary>
        /// Sets the value of a polygon mark.
        /// </summary>
        /// <param name="value">The new value.</param>
        public override void SetValue(object value)
        {
            this.Validate(Annotations.Attributes.AccessFlags.EditAccess());

            // This is a reference comparison. An equal but distinct object still counts as a
            // change.
            if (this.polygon.GetValue() != value)
            {
                object prevValue = this.GetValue();
                this.polygon.SetValue(value);
                this.OnAttributeChanged(Resources.ResourceStrings.rv(), prevValue, value);
            }
        }

        /// <summary>
        /// Moves a mark an amount specified by an X and Y displacement.
        /// </summary>
        /// <param name="dx">The horizontal mark adjustment.</param>
        /// <param name="dy">The vertical mark adjustment.</param>
        public override void MoveTo(int dx, int dy)
        {
            this.Validate(Annotations.Attributes.AccessFlags.StyleAccess());
            this.polygon.MoveTo(dx, dy);
            // VO is raised on every move, even when both offsets are zero.
            this.RaisePropertyChanged(Resources.ResourceStrings.VO());
            // The base call is required here. This class declares its own OnPositionChanged(int,
            // int), which removes vertices, so an unqualified call would delete points instead of
            // reporting the move.
            base.OnPositionChanged(dx, dy);
        }

        /// <summary>
        /// Rotates a polygon mark around a point.
        /// </summary>
        /// <param name="point">The rotation point.</param>
        /// <param name="values">Rotation direction and angle.</param>
        public override void Rotate(ImageGear.Core.ImGearPoint point, ImageGear.Core.ImGearRotationValues values)
        {
            // Rotation is done wholly by the polygon element.
            this.polygon.Rotate(point, values);
            base.OnRotated(point, values);
        }

        /// <summary>
        /// Flips a polygon mark around a line.
        /// </summary>
        /// <param name="point">A point on the flip line.</param> 
        /// <param name="flipMode">The flip direction.</param> 
        public override void Flip(ImageGear.Core.ImGearPoint point, ImageGear.Core.ImGearFlipModes flipMode)
        {
            this.polygon.Flip(point, flipMode);
            base.OnFlipped(point, flipMode);
        }

        /// <summary>
        /// Resizes a mark by a specified amount in the horizontal and vertical directions.
        /// </summary>
        /// <param name="width">The horizontal resize factor.</param>
        /// <param name="height">The vertical resize factor.</param>
        public override void Scale(double width, double height)
        {
            // The translucency getter here is HasHistory, so this TryUndo call resolves to the
            // base mark.
            bool reapply = this.TryUndo();

            // Each vertex is scaled on its own through SetPoint, so one Moved event fires per
            // vertex. An empty polygon raises none.
            for (int count = 0; count < this.polygon.Points().Count; count++)
                this.SetPoint(count, HistoryActions.Mark.ScalePoint(this.polygon.GetPoint(count), width, height));

            // The base redo runs only when the earlier TryUndo returned true.
            if (reapply)
                this.TryRedo();

            base.OnScaled(width, height);
        }

        /// <summary>
        /// Sets the visibility status of a polygon mark.
        /// </summary>
        public override void SetVisible(bool visible)
        {
            this.Validate(Annotations.Attributes.AccessFlags.EditAccess());

            // An unchanged visibility raises no event.
            if (this.polygon.IsVisible() != visible)
            {
                bool prevMode = this.polygon.IsVisible();
                this.polygon.SetVisible(visible);
                this.OnAttributeChanged(Resources.ResourceStrings.EI(), prevMode, visible);
            }
        }

        /// <summary>
        /// Gets the visibility status of a polygon mark.
        /// </summary>
        public override bool IsVisible()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());
            return this.polygon.IsVisible();
        }

        internal override void Reset()
        {
            this.polygon.Reset();
        }

        /// <summary>
        /// Restores the user data of a polygon mark.
        /// </summary>
        /// <param name="holder">The event holder of the mark.</param>
        internal override void ApplyState(AnnotationCollections.ViewerEventHolder holder)
        {
            this.polygon.ApplyState(holder);
        }

        /// <summary>
        /// Gets an array of the points that define a polygon mark.
        /// </summary>
        /// <returns>An array of points that define the polygon.</returns>
        public override ReadOnlyCollection<ImageGear.Core.ImGearPoint> Points()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());

            // This is a read-only view of the element's points.
            return this.polygon.Points();
        }

        /// <summary>
        /// Gets the value of a specified point in the Points array.
        /// </summary>
        /// <param name="index">The zero-based index to access in the array of points.</param>
        public ImageGear.Core.ImGearPoint SetZOrder(int index)
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());

            return this.polygon.GetPoint(index);
        }

        /// <summary>
        /// Sets the value of a specified point in the Points array.
        /// </summary>
        /// <param name="index">The zero-based index to access in the array of points. If
        /// Points contains only one item, use 0 for index.</param>
        /// <param name="point">A point to set in the array of points. The point should
        /// describe a vertex of the polygon.</param>
        public void SetPoint(int index, ImageGear.Core.ImGearPoint point)
        {
            this.Validate(Annotations.Attributes.AccessFlags.LayoutAccess());

            // The old point is read before it is replaced, because the Moved event carries both
            // points.
            ImageGear.Core.ImGearPoint prevPoint = this.polygon.GetPoint(index);
            this.polygon.SetPoint(index, point);

            // No attribute change is raised for a point. Listeners to Moved get the index with the
            // old and new points.
            this.RaiseMoved(new AnnotationModels.IndexedPointEventArgs(index, prevPoint, point, this));
        }

        /// <summary>
        /// Adds a vertex to the polygon.
        /// </summary>
        /// <param name="newPoint">The ImGearPoint to add to the Points array.</param>
        public void AddPoint(ImageGear.Core.ImGearPoint newPoint)
        {
            this.Validate(Annotations.Attributes.AccessFlags.EditAccess());

            this.polygon.AddPoint(newPoint);
            // Changed carries only the new point, not its index.
            this.RaiseChanged(new Annotations.PointEventArgs(newPoint, this));
        }

        /// <summary>
        /// Removes a specified number of vertices from a polygon.
        /// </summary>
        /// <param name="index">The starting index in the array of points.</param>
        /// <param name="count">The number of points to remove from the array.</param>
        public void OnPositionChanged(int index, int count)
        {
            this.Validate(Annotations.Attributes.AccessFlags.EditAccess());

            // The points are copied before removal because the indices change once they are gone.
            // A count of zero still raises PointsChanged with an empty array.
            ImageGear.Core.ImGearPoint[] removedPoints = new ImageGear.Core.ImGearPoint[count];
            for (int i = 0; i < count; i++)
                removedPoints[i] = this.polygon.GetPoint(i + index);

            // The element removes count points starting at index. Points after them shift down.
            this.polygon.OnPositionChanged(index, count);
            this.RaisePointsChanged(new Annotations.PointArrayEventArgs(index, removedPoints, this));
        }

        internal ImageGear.Core.ImGearPoint[] GetZOrder()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());
            return this.polygon.GetZOrder();
        }

        /// <summary>
        /// Gets the capacity of a polygon mark, that is, the number of vertices (points) 
        /// the polygon mark can hold before it resizes.
        /// </summary>
        /// <returns>Number of points the polygon mark can hold before it resizes.</returns>
        internal int GetUserData()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());
            // This returns the element's capacity, not its current point count.
            return this.polygon.GetUserData();
        }

        /// <summary>
        /// Gets the color of a polygon contained in a polygon mark.
        /// </summary>
        public ImageGear.Core.IImGearRGBQuad GetValueText()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());
            return this.polygon.GetFillColor();
        }

        /// <summary>
        /// Sets the color of a polygon contained in a polygon mark.
        /// </summary>
        public void SetColor(ImageGear.Core.IImGearRGBQuad color)
        {
            this.Validate(Annotations.Attributes.AccessFlags.EditAccess());

            // This is a reference comparison on the colour interface.
            if (this.polygon.GetFillColor() != color)
            {
                ImageGear.Core.IImGearRGBQuad prevRGBQuad = this.polygon.GetFillColor();
                this.polygon.SetFillColor(color);
                this.OnAttributeChanged(Resources.ResourceStrings.Vi(), prevRGBQuad, color);
            }
        }

        /// <summary>
        /// Gets the translucency status of a polygon.
        /// </summary>
        public bool HasHistory()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());

            // When not licensed, any alpha below 255 reads as translucent.
            if (!this.IsLicensed())
                return this.polygon.GetOpacity() < 255;

            return this.polygon.GetHighlighter();
        }

        /// <summary>
        /// Sets the translucency status of a polygon.
        /// </summary>
        public void SetTransparency(bool translucent)
        {
            this.Validate(Annotations.Attributes.AccessFlags.EditAccess());

            if (!this.IsLicensed())
            {
                // The alpha values here match the constructor: MaxEntries() for translucent, 255
                // for opaque.
                int newAlpha = translucent ? AnnotationCollections.FileHeader.MaxEntries : 255;

                if (this.polygon.GetOpacity() != newAlpha)
                {
                    // The previous state is taken from the stored alpha before it changes.
                    bool prevTranslucent = this.polygon.GetOpacity() < 255;
                    this.polygon.SetOpacity(newAlpha);
                    this.OnAttributeChanged(Resources.ResourceStrings.Vf(), prevTranslucent, translucent);
                }
            }
            else if (this.polygon.GetHighlighter() != translucent)
            {
                // When licensed, only the highlighter flag changes, and the alpha is left as it
                // is.
                bool prevTranslucent = this.polygon.GetHighlighter();
                this.polygon.SetHighlighter(translucent);
                this.OnAttributeChanged(Resources.ResourceStrings.Vf(), prevTranslucent, translucent);
            }
        }

        /// <summary>
        /// Gets the bounds of a mark.
        /// </summary>
        public override ImageGear.Core.ImGearRectangle GetBounds()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());

            return this.polygon.GetBounds();
        }

        /// <summary>
        /// Gets the type of mark that represents a polygon mark.
        /// </summary>
        public override Palettes.ConversionCode GetKind()
        {
            this.Validate(Annotations.Attributes.AccessFlags.ReadAccess());
            return Palettes.ConversionCode.Polygon;
        }
        //---------------------------------------------------------
        #endregion
    }
    #endregion
}
