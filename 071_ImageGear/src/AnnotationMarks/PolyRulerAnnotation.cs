/*
 * Implements a multi-segment ruler annotation whose whole state lives in one polyruler XML
 * element, xml, which every getter and setter reads or writes directly. Constructors fill that
 * element from a point array plus styling and aspect values. Attribute setters check access, skip
 * unchanged values, and report old and new values through OnAttributeChanged. Point edits raise
 * the class's own changed, moved and transformed callbacks, while rotate, flip, move and scale
 * rewrite every point and then notify the Mark base. Length and aspect queries need a context with
 * an associated image, whose measurement units decide whether image resolution enters the
 * calculation.
 */
namespace AnnotationMarks
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using ImageGear.ART.XML;
    using ImageGear.Core;
    using Palettes;
    using AnnotationCollections;
    using Annotations.Attributes;
    using Annotations;
    using AnnotationModels;
    using HistoryActions;
    using Resources;
    using AccessFlags = Annotations.Attributes.AccessFlags;

    /// <summary>
    /// Sits on Mark and IObjectAttributes; most public members are Get/Set pairs over xml fields
    /// that share one shape: validate read or edit access, compare, write, then notify.
    /// </summary>
    internal class PolyRulerAnnotation : Mark, IObjectAttributes
    {
        /// <summary>
        /// Multicast callback list for appended points; it is changed only through AddChanged and
        /// RemoveChanged and invoked by OnChanged.
        /// </summary>
        private CallbackHandler changed;

        /// <summary>
        /// Subscribes without a lock: the handler is combined with a snapshot and published with
        /// CompareExchange, and the loop retries when another thread replaced changed between the
        /// read and the swap, so concurrent subscriptions are not lost.
        /// </summary>
        public void AddChanged(CallbackHandler handler)
        {
            CallbackHandler current = changed;
            CallbackHandler original;
            do
            {
                original = current;
                CallbackHandler combined = (CallbackHandler)Delegate.Combine(original, handler);
                current = System.Threading.Interlocked.CompareExchange<CallbackHandler>(ref changed, combined, original);
            }
            while ((object)current != (object)original);
        }

        /// <summary>
        /// Same retry loop as AddChanged but with Delegate.Remove; removing a handler that was
        /// never added leaves the list as it was, and removing the last one sets changed to null.
        /// </summary>
        public void RemoveChanged(CallbackHandler handler)
        {
            CallbackHandler current = changed;
            CallbackHandler original;
            do
            {
                original = current;
                CallbackHandler combined = (CallbackHandler)Delegate.Remove(original, handler);
                current = System.Threading.Interlocked.CompareExchange<CallbackHandler>(ref changed, combined, original);
            }
            while ((object)current != (object)original);
        }

        /// <summary>
        /// Raised by AddPoint with the appended point; nothing happens when no handler is
        /// subscribed.
        /// </summary>
        protected void OnChanged(PointEventArgs args)
        {
            if (changed != null)
            {
                changed(this, args);
            }
        }

        /// <summary>
        /// Callbacks for single-point moves; SetPoint raises them, so Scale fires them once per
        /// point.
        /// </summary>
        private CallbackHandler moved;

        /// <summary>
        /// Same compare-and-swap subscription loop as AddChanged, applied to moved.
        /// </summary>
        public void AddMoved(CallbackHandler handler)
        {
            CallbackHandler current = moved;
            CallbackHandler original;
            do
            {
                original = current;
                CallbackHandler combined = (CallbackHandler)Delegate.Combine(original, handler);
                current = System.Threading.Interlocked.CompareExchange<CallbackHandler>(ref moved, combined, original);
            }
            while ((object)current != (object)original);
        }

        /// <summary>
        /// Same compare-and-swap removal loop as RemoveChanged, applied to moved.
        /// </summary>
        public void RemoveMoved(CallbackHandler handler)
        {
            CallbackHandler current = moved;
            CallbackHandler original;
            do
            {
                original = current;
                CallbackHandler combined = (CallbackHandler)Delegate.Remove(original, handler);
                current = System.Threading.Interlocked.CompareExchange<CallbackHandler>(ref moved, combined, original);
            }
            while ((object)current != (object)original);
        }

        /// <summary>
        /// SetPoint passes IndexedPointEventArgs carrying the index, the old point and the new
        /// point.
        /// </summary>
        protected void OnMoved(PointEventArgs args)
        {
            if (moved != null)
            {
                moved(this, args);
            }
        }

        /// <summary>
        /// Callbacks raised when OnPositionChanged cuts a run of points out; unlike the other two
        /// lists it uses ReferenceChangedHandler and PayloadEventArgs.
        /// </summary>
        private ReferenceChangedHandler transformed;

        /// <summary>
        /// Same compare-and-swap subscription loop, applied to transformed.
        /// </summary>
        public void AddTransformed(ReferenceChangedHandler handler)
        {
            ReferenceChangedHandler current = transformed;
            ReferenceChangedHandler original;
            do
            {
                original = current;
                ReferenceChangedHandler combined = (ReferenceChangedHandler)Delegate.Combine(original, handler);
                current = System.Threading.Interlocked.CompareExchange<ReferenceChangedHandler>(ref transformed, combined, original);
            }
            while ((object)current != (object)original);
        }

        /// <summary>
        /// Same compare-and-swap removal loop, applied to transformed.
        /// </summary>
        public void RemoveTransformed(ReferenceChangedHandler handler)
        {
            ReferenceChangedHandler current = transformed;
            ReferenceChangedHandler original;
            do
            {
                original = current;
                ReferenceChangedHandler combined = (ReferenceChangedHandler)Delegate.Remove(original, handler);
                current = System.Threading.Interlocked.CompareExchange<ReferenceChangedHandler>(ref transformed, combined, original);
            }
            while ((object)current != (object)original);
        }

        protected void OnTransformed(PayloadEventArgs args)
        {
            if (transformed != null)
            {
                transformed(this, args);
            }
        }

        /// <summary>
        /// Backing element for every attribute; it starts as the converter's default polyruler
        /// element, which the element-taking constructor replaces entirely.
        /// </summary>
        private ImGearARTPolyRulerXML xml = ArtPageConverter.CreateDefaultPolyRulerXml();

        /// <summary>
        /// Requires at least one point, because the bounds start as a zero-size rectangle at
        /// points[0], so an empty array throws there. Each point is converted into xml and joined
        /// into the bounds, which are then stored as xml.Bounds. Only line color and the default
        /// label are set; all other styles keep the default element's values.
        /// </summary>
        public PolyRulerAnnotation(ImGearPoint[] points, IImGearRGBQuad color)
            : base(ConversionCode.PolyRuler)
        {
            xml.Points = new ImGearARTXMLpoint[points.Length];
            ImGearRectangle bounds = new ImGearRectangle(points[0].X, points[0].Y, 0, 0);
            for (int i = 0; i < points.Length; i++)
            {
                xml.Points[i] = ArtPageConverter.ToPointXml(points[i]);
                bounds.Join(points[i]);
            }
            xml.Bounds = ArtPageConverter.ToRectXml(bounds);
            this.SetLineColor(color);
            this.SetLabel(ResourceStrings.DefaultLabel);
        }

        /// <summary>
        /// Builds points, bounds, color and label exactly like the previous constructor, then
        /// derives the aspect from dpi converted to meter units. Both numerators become 1000, and
        /// each denominator is that axis's rounded numerator/denominator ratio times factor 1. For
        /// example, an X resolution of 11811/1 gives AspectDenominatorX 11811, so X distances are
        /// later scaled by 1000/11811.
        /// </summary>
        public PolyRulerAnnotation(ImGearPoint[] points, IImGearRGBQuad color, IImGearResolution dpi)
            : base(ConversionCode.PolyRuler)
        {
            xml.Points = new ImGearARTXMLpoint[points.Length];
            ImGearRectangle bounds = new ImGearRectangle(points[0].X, points[0].Y, 0, 0);
            for (int i = 0; i < points.Length; i++)
            {
                xml.Points[i] = ArtPageConverter.ToPointXml(points[i]);
                bounds.Join(points[i]);
            }
            xml.Bounds = ArtPageConverter.ToRectXml(bounds);
            this.SetLineColor(color);
            this.SetLabel(ResourceStrings.DefaultLabel);

            dpi.ConvertUnits(ImGearResolutionUnits.METERS);
            int aspectRatio = 1000;
            int factor = 1;
            this.SetAspectNumeratorY(aspectRatio);
            this.SetAspectNumeratorX(aspectRatio);
            this.SetAspectDenominatorX(factor * (int)Math.Round((double)dpi.XNumerator / dpi.XDenominator));
            this.SetAspectDenominatorY(factor * (int)Math.Round((double)dpi.YNumerator / dpi.YDenominator));
        }

        /// <summary>
        /// Routes every styling and measurement value through its setter, so each value that
        /// differs from the default element raises its own attribute change. The label here is the
        /// caller's, not the default label, and cap style, join style, DisablePPM and label
        /// visibility keep their defaults.
        /// </summary>
        public PolyRulerAnnotation(ImGearPoint[] points, IImGearRGBQuad color, PaperSize lineStyle, int lineWidth, int opacity, int aspectNumX, int aspectDenX, int aspectNumY,
                                int aspectDenY, int startLineLength, int endLineLength, int precision, string label, string fontName, float fontSize, Capabilities fontStyle)
            : base(ConversionCode.PolyRuler)
        {
            xml.Points = new ImGearARTXMLpoint[points.Length];
            ImGearRectangle bounds = new ImGearRectangle(points[0].X, points[0].Y, 0, 0);
            for (int i = 0; i < points.Length; i++)
            {
                xml.Points[i] = ArtPageConverter.ToPointXml(points[i]);
                bounds.Join(points[i]);
            }
            xml.Bounds = ArtPageConverter.ToRectXml(bounds);

            this.SetLineColor(color);
            this.SetLineWidth(lineWidth);
            this.SetLineStyle(lineStyle);
            this.SetOpacity(opacity);
            this.SetAspectNumeratorX(aspectNumX);
            this.SetAspectDenominatorX(aspectDenX);
            this.SetAspectNumeratorY(aspectNumY);
            this.SetAspectDenominatorY(aspectDenY);
            this.SetStartLineLength(startLineLength);
            this.SetEndLineLength(endLineLength);
            this.SetPrecision(precision);
            this.SetLabel(label);
            this.SetFontName(fontName);
            this.SetFontSize(fontSize);
            this.SetFontStyle(fontStyle);
        }

        /// <summary>
        /// Adopts an existing element as it is; no points, bounds or styles are recomputed, and no
        /// events are raised.
        /// </summary>
        internal PolyRulerAnnotation(ImGearARTPolyRulerXML element)
            : base(ConversionCode.PolyRuler)
        {
            this.xml = element;
        }

        public override bool IsVisible()
        {
            this.Validate(AccessFlags.ReadAccess());
            return xml.Mark.Visible;
        }

        /// <summary>
        /// Pattern shared by every setter here: check edit access, return silently if the value is
        /// unchanged, otherwise capture the old value, write the new one, and report both through
        /// OnAttributeChanged.
        /// </summary>
        public override void SetVisible(bool value)
        {
            this.Validate(AccessFlags.EditAccess());
            if (xml.Mark.Visible != value)
            {
                bool old = this.IsVisible();
                xml.Mark.Visible = value;
                this.OnAttributeChanged(ResourceStrings.VisibleAttribute, old, value);
            }
        }

        /// <summary>
        /// The kind comes from the stored Mark.Type integer, which SetKind writes without any
        /// access check.
        /// </summary>
        public override ConversionCode GetKind()
        {
            this.Validate(AccessFlags.ReadAccess());
            return (ConversionCode)xml.Mark.Type;
        }

        /// <summary>
        /// Recomputes the bounds from the current points instead of reading xml.Bounds. It starts
        /// from a zero-size rectangle at point 0 and joins the rest, so an element with no points
        /// throws at GetPoint(0). Points().Count is re-evaluated on every iteration and rebuilds
        /// the list each time.
        /// </summary>
        public override ImGearRectangle GetBounds()
        {
            this.Validate(AccessFlags.ReadAccess());
            ImGearPoint first = this.GetPoint(0);
            ImGearRectangle r = new ImGearRectangle(first.X, first.Y, 0, 0);
            for (int i = 1; i < this.Points().Count; i++)
            {
                r.Join(this.GetPoint(i));
            }
            return r;
        }

        /// <summary>
        /// Copies the stored points into a new ImGearPoint array sized by GetUserData, the
        /// element's point count; Points wraps this copy.
        /// </summary>
        internal ImGearPoint[] GetZOrder()
        {
            this.Validate(AccessFlags.ReadAccess());
            ImGearPoint[] points = new ImGearPoint[GetUserData()];
            for (int i = 0; i < points.GetLength(0); i++)
            {
                points[i] = ArtPageConverter.CreatePoint(this.xml.Points[i].X, this.xml.Points[i].Y);
            }
            return points;
        }

        /// <summary>
        /// Array.Resize grows the array by one, copying the existing points into it. After the
        /// resize, Points().Count already includes the new slot, so Count - 1 is the last index:
        /// with 3 points the array becomes length 4 and the point lands at index 3. Changed
        /// handlers then receive the point. The stored xml.Bounds is rewritten only by a
        /// constructor or Reset.
        /// </summary>
        public void AddPoint(ImGearPoint point)
        {
            this.Validate(AccessFlags.EditAccess());
            Array.Resize(ref this.xml.Points, this.Points().Count + 1);
            this.xml.Points[this.Points().Count - 1] = ArtPageConverter.ToPointXml(point);
            this.OnChanged(new PointEventArgs(point, this));
        }

        /// <summary>
        /// Removes count points starting at index start and reports them to transformed handlers
        /// together with start. If start + count runs past the end, PARAMETER_HAS_INVALID_VALUE is
        /// raised before anything changes. Example: with 5 points, start 1 and count 2, the new
        /// array holds old indexes 0, 3 and 4, and the event lists old points 1 and 2.
        /// </summary>
        public void OnPositionChanged(int start, int count)
        {
            this.Validate(AccessFlags.EditAccess());
            if (start + count > this.Points().Count)
            {
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.InvalidPointRange);
            }
            int newSize = this.Points().Count - count;
            ImGearARTXMLpoint[] newPoints = new ImGearARTXMLpoint[newSize];
            // Points before the removed run keep their indexes.
            for (int i = 0; i < start; ++i)
            {
                newPoints[i] = this.xml.Points[i];
            }
            // Points after the run shift down by count.
            for (int i = start + count; i < this.xml.Points.Length; ++i)
            {
                newPoints[i - count] = this.xml.Points[i];
            }
            // The removed points are read from the old array, which is still in place because
            // xml.Points is only replaced afterwards; reversing those steps would read from the
            // shortened array.
            ImGearPoint[] pointList = new ImGearPoint[count];
            for (int i = 0; i < count; ++i)
            {
                pointList[i] = ArtPageConverter.ToPoint(this.xml.Points[i + start]);
            }

            this.xml.Points = newPoints;

            this.OnTransformed(new PointArrayEventArgs(start, pointList, this));
        }

        /// <summary>
        /// Returns the stored point count, which GetZOrder, Points and therefore AddPoint and
        /// MeasureLength all depend on.
        /// </summary>
        internal int GetUserData()
        {
            this.Validate(AccessFlags.ReadAccess());
            return xml.Points.GetLength(0);
        }

        public IImGearRGBQuad GetLineColor()
        {
            this.Validate(AccessFlags.ReadAccess());
            return ArtPageConverter.ToRgbQuad(xml.Line.Color);
        }

        /// <summary>
        /// The incoming color is converted to its XML form first, so the comparison and the stored
        /// value use the same representation; the event reports the caller's object as the new
        /// value.
        /// </summary>
        public void SetLineColor(IImGearRGBQuad value)
        {
            this.Validate(AccessFlags.EditAccess());
            ImGearARTXMLrgb rgb = ArtPageConverter.ToRgbXml(value);
            if (xml.Line.Color != rgb)
            {
                IImGearRGBQuad old = this.GetLineColor();
                xml.Line.Color = rgb;
                this.OnAttributeChanged(ResourceStrings.LineColorAttribute, old, value);
            }
        }

        public int GetLineWidth()
        {
            this.Validate(AccessFlags.ReadAccess());
            return xml.Line.Width;
        }

        public void SetLineWidth(int value)
        {
            this.Validate(AccessFlags.EditAccess());
            if (xml.Line.Width != value)
            {
                int old = this.GetLineWidth();
                xml.Line.Width = value;
                this.OnAttributeChanged(ResourceStrings.LineWidthAttribute, old, value);
            }
        }

        /// <summary>
        /// The line style is stored as an int and cast to PaperSize on read; SetLineStyle compares
        /// in int form.
        /// </summary>
        public PaperSize GetLineStyle()
        {
            this.Validate(AccessFlags.ReadAccess());
            return (PaperSize)xml.Line.Style;
        }

        public void SetLineStyle(PaperSize value)
        {
            this.Validate(AccessFlags.EditAccess());
            if (xml.Line.Style != (int)value)
            {
                PaperSize old = this.GetLineStyle();
                xml.Line.Style = (int)value;
                this.OnAttributeChanged(ResourceStrings.LineStyleAttribute, old, value);
            }
        }

        public int GetOpacity()
        {
            this.Validate(AccessFlags.ReadAccess());
            return xml.Opacity;
        }

        public void SetOpacity(int value)
        {
            this.Validate(AccessFlags.EditAccess());
            if (xml.Opacity != value)
            {
                int old = this.GetOpacity();
                xml.Opacity = value;
                this.OnAttributeChanged(ResourceStrings.OpacityAttribute, old, value);
            }
        }

        /// <summary>
        /// The four aspect fields form two ratios, numerator over denominator for X and for Y.
        /// MeasureLength multiplies pixel distances by them, and all four being zero means raw
        /// pixel length.
        /// </summary>
        public int GetAspectNumeratorX()
        {
            this.Validate(AccessFlags.ReadAccess());
            return xml.AspectNumeratorX;
        }

        public void SetAspectNumeratorX(int value)
        {
            this.Validate(AccessFlags.EditAccess());
            if (xml.AspectNumeratorX != value)
            {
                int old = this.GetAspectNumeratorX();
                xml.AspectNumeratorX = value;
                this.OnAttributeChanged(ResourceStrings.AspectNumeratorXAttribute, old, value);
            }
        }

        public int GetAspectDenominatorX()
        {
            this.Validate(AccessFlags.ReadAccess());
            return xml.AspectDenominatorX;
        }

        public void SetAspectDenominatorX(int value)
        {
            this.Validate(AccessFlags.EditAccess());
            if (xml.AspectDenominatorX != value)
            {
                int old = this.GetAspectDenominatorX();
                xml.AspectDenominatorX = value;
                this.OnAttributeChanged(ResourceStrings.AspectDenominatorXAttribute, old, value);
            }
        }

        public int GetAspectNumeratorY()
        {
            this.Validate(AccessFlags.ReadAccess());
            return xml.AspectNumeratorY;
        }

        public void SetAspectNumeratorY(int value)
        {
            this.Validate(AccessFlags.EditAccess());
            if (xml.AspectNumeratorY != value)
            {
                int old = this.GetAspectNumeratorY();
                xml.AspectNumeratorY = value;
                this.OnAttributeChanged(ResourceStrings.AspectNumeratorYAttribute, old, value);
            }
        }

        public int GetAspectDenominatorY()
        {
            this.Validate(AccessFlags.ReadAccess());
            return xml.AspectDenominatorY;
        }

        public void SetAspectDenominatorY(int value)
        {
            this.Validate(AccessFlags.EditAccess());
            if (xml.AspectDenominatorY != value)
            {
                int old = this.GetAspectDenominatorY();
                xml.AspectDenominatorY = value;
                this.OnAttributeChanged(ResourceStrings.AspectDenominatorYAttribute, old, value);
            }
        }

        public int GetStartLineLength()
        {
            this.Validate(AccessFlags.ReadAccess());
            return xml.StartLineLength;
        }

        public void SetStartLineLength(int value)
        {
            this.Validate(AccessFlags.EditAccess());
            if (xml.StartLineLength != value)
            {
                int old = this.GetStartLineLength();
                xml.StartLineLength = value;
                this.OnAttributeChanged(ResourceStrings.StartLineLengthAttribute, old, value);
            }
        }

        public int GetEndLineLength()
        {
            this.Validate(AccessFlags.ReadAccess());
            return xml.EndLineLength;
        }

        public void SetEndLineLength(int value)
        {
            this.Validate(AccessFlags.EditAccess());
            if (xml.EndLineLength != value)
            {
                int old = this.GetEndLineLength();
                xml.EndLineLength = value;
                this.OnAttributeChanged(ResourceStrings.EndLineLengthAttribute, old, value);
            }
        }

        public int GetPrecision()
        {
            this.Validate(AccessFlags.ReadAccess());
            return xml.Precision;
        }

        public void SetPrecision(int value)
        {
            this.Validate(AccessFlags.EditAccess());
            if (xml.Precision != value)
            {
                int old = this.GetPrecision();
                xml.Precision = value;
                this.OnAttributeChanged(ResourceStrings.PrecisionAttribute, old, value);
            }
        }

        public string GetLabel()
        {
            this.Validate(AccessFlags.ReadAccess());
            return xml.Label;
        }

        /// <summary>
        /// ApplyAspect overwrites the label with the aspect's short name, and the two shorter
        /// constructors set it to the default label.
        /// </summary>
        public void SetLabel(string value)
        {
            this.Validate(AccessFlags.EditAccess());
            if (xml.Label != value)
            {
                string old = this.GetLabel();
                xml.Label = value;
                this.OnAttributeChanged(ResourceStrings.LabelAttribute, old, value);
            }
        }

        public string GetFontName()
        {
            this.Validate(AccessFlags.ReadAccess());
            return xml.Font.Name;
        }

        public void SetFontName(string value)
        {
            this.Validate(AccessFlags.EditAccess());
            if (xml.Font.Name != value)
            {
                string old = this.GetFontName();
                xml.Font.Name = value;
                this.OnAttributeChanged(ResourceStrings.FontNameAttribute, old, value);
            }
        }

        public float GetFontSize()
        {
            this.Validate(AccessFlags.ReadAccess());
            return xml.Font.Size;
        }

        /// <summary>
        /// Floats are compared exactly, so any difference raises an attribute change; Scale calls
        /// this with the scaled size.
        /// </summary>
        public void SetFontSize(float value)
        {
            this.Validate(AccessFlags.EditAccess());
            if (xml.Font.Size != value)
            {
                float old = this.GetFontSize();
                xml.Font.Size = value;
                this.OnAttributeChanged(ResourceStrings.FontSizeAttribute, old, value);
            }
        }

        /// <summary>
        /// The font style is kept as an int and cast to Capabilities on read.
        /// </summary>
        public Capabilities GetFontStyle()
        {
            this.Validate(AccessFlags.ReadAccess());
            return (Capabilities)xml.Font.Style;
        }

        public void SetFontStyle(Capabilities value)
        {
            this.Validate(AccessFlags.EditAccess());
            if (xml.Font.Style != (int)value)
            {
                Capabilities old = this.GetFontStyle();
                xml.Font.Style = (int)value;
                this.OnAttributeChanged(ResourceStrings.FontStyleAttribute, old, value);
            }
        }

        /// <summary>
        /// No constructor sets this flag, so it keeps the default element's value until it is set
        /// here.
        /// </summary>
        public bool GetFontDisablePPM()
        {
            this.Validate(AccessFlags.ReadAccess());
            return xml.Font.DisablePPM;
        }

        public void SetFontDisablePPM(bool value)
        {
            this.Validate(AccessFlags.EditAccess());
            if (xml.Font.DisablePPM != value)
            {
                bool old = this.GetFontDisablePPM();
                xml.Font.DisablePPM = value;
                this.OnAttributeChanged(ResourceStrings.FontDisablePPMAttribute, old, value);
            }
        }

        public bool GetIsLabelVisible()
        {
            this.Validate(AccessFlags.ReadAccess());
            return xml.IsLabelVisible;
        }

        public void SetIsLabelVisible(bool value)
        {
            this.Validate(AccessFlags.EditAccess());
            if (xml.IsLabelVisible != value)
            {
                bool old = this.GetIsLabelVisible();
                xml.IsLabelVisible = value;
                this.OnAttributeChanged(ResourceStrings.IsLabelVisibleAttribute, old, value);
            }
        }

        /// <summary>
        /// Always reports DataFormat.PolyRuler, whatever kind is stored.
        /// </summary>
        public override DataFormat State()
        {
                this.Validate(AccessFlags.ReadAccess());
                return DataFormat.PolyRuler;
        }

        /// <summary>
        /// Wraps a fresh copy in a read-only collection, so points can only change through
        /// SetPoint, AddPoint, OnPositionChanged or the transforms. Each call rebuilds the list.
        /// </summary>
        public override ReadOnlyCollection<ImGearPoint> Points()
        {
                this.Validate(AccessFlags.ReadAccess());
                return new ReadOnlyCollection<ImGearPoint>(new List<ImGearPoint>(this.GetZOrder()));
        }

        /// <summary>
        /// The cap style is stored as an int and cast to Role; the setter converts once and
        /// compares that int.
        /// </summary>
        public Role GetCapStyle()
        {
            this.Validate(AccessFlags.ReadAccess());
            return (Role)xml.CapStyle;
        }

        public void SetCapStyle(Role value)
        {
            this.Validate(AccessFlags.EditAccess());
            int iValue = (int)value;
            if (xml.CapStyle != iValue)
            {
                Role old = this.GetCapStyle();
                xml.CapStyle = iValue;
                this.OnAttributeChanged(ResourceStrings.CapStyleAttribute, old, value);
            }
        }

        /// <summary>
        /// The join style is stored as an int and cast to SortDirection, using the same int
        /// comparison in the setter.
        /// </summary>
        public SortDirection GetJoinStyle()
        {
            this.Validate(AccessFlags.ReadAccess());
            return (SortDirection)xml.JoinStyle;
        }

        public void SetJoinStyle(SortDirection value)
        {
            this.Validate(AccessFlags.EditAccess());
            int iValue = (int)value;
            if (xml.JoinStyle != iValue)
            {
                SortDirection old = this.GetJoinStyle();
                xml.JoinStyle = iValue;
                this.OnAttributeChanged(ResourceStrings.JoinStyleAttribute, old, value);
            }
        }

        /// <summary>
        /// Throws OWNER_NOT_ASSIGNED unless there is a context with an associated image. The image
        /// resolution is passed on only when the image's MeasurementUnits is SortOrder.Ascending,
        /// and a missing resolution then raises ART_FAILURE. For other units MeasureLength receives
        /// null and skips the resolution and meter conversion.
        /// </summary>
        public double GetLength()
        {
            if (this.GetContext() == null || this.GetContext().AssociatedImage == null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.OWNER_NOT_ASSIGNED, ResourceStrings.RulerNotBackedByImage);
            }
            IImGearResolution cDPI = null;
            if (this.GetContext().AssociatedImage.MeasurementUnits == SortOrder.Ascending)
            {
                cDPI = this.GetContext().AssociatedImage.Resolution;
                if (cDPI == null)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.ART_FAILURE, ResourceStrings.ResolutionUnavailable);
                }
            }
            return this.MeasureLength(cDPI);
        }

        /// <summary>
        /// Needs the same owning image as GetLength. When the X and Y ratios differ, it returns an
        /// aspect-mismatch unit built from the larger numerator and the larger denominator: X
        /// 1000/11811 with Y 500/11811 gives 1000 over 11811. Otherwise the X ratio is used, and
        /// under SortOrder.AscendingAlt units the X denominator is first divided by the rounded X
        /// resolution.
        /// </summary>
        public MeasureUnit GetAspect()
        {
            if (this.GetContext() == null || this.GetContext().AssociatedImage == null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.OWNER_NOT_ASSIGNED, ResourceStrings.RulerNotBackedByImage);
            }
            if (this.GetAspectNumeratorX() != this.GetAspectNumeratorY() || this.GetAspectDenominatorX() != this.GetAspectDenominatorY())
            {
                MeasureUnit am = new MeasureUnit(ResourceStrings.AspectRatioMismatch, string.Empty,
                    Math.Max(this.GetAspectNumeratorX(), this.GetAspectNumeratorY()), Math.Max(this.GetAspectDenominatorX(), this.GetAspectDenominatorY()));
                return am;
            }

            int newAspectDenX = this.GetAspectDenominatorX();
            if (this.GetContext().AssociatedImage.MeasurementUnits == SortOrder.AscendingAlt)
            {
                IImGearResolution cDPI2 = this.GetContext().AssociatedImage.Resolution;
                if (cDPI2 == null)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.ART_FAILURE, ResourceStrings.ResolutionUnavailable);
                }
                DpiSettings converter = new DpiSettings();
                converter.SetResolution(cDPI2);
                // Integer division, skipped when the factor rounds to 0. Example: a denominator of
                // 11811 with resolution 11811/1 gives factor 11811, so the unit is built from 1000
                // over 1.
                int factor = (int)Math.Round((double)converter.Resolution().XNumerator / converter.Resolution().XDenominator);
                if (factor != 0)
                {
                    newAspectDenX /= factor;
                }
            }
            MeasureUnit measurementAspectRatio = MeasureUnit.FromRatio(this.GetAspectNumeratorX(), newAspectDenX);
            return measurementAspectRatio;
        }

        /// <summary>
        /// Hands off to ApplyAspect with the image's current measurement units, then raises a
        /// single aspect property change for the whole update.
        /// </summary>
        public void SetAspect(MeasureUnit value)
        {
            if (this.GetContext() == null || this.GetContext().AssociatedImage == null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.OWNER_NOT_ASSIGNED, ResourceStrings.AspectRatioNotBackedByImage);
            }
            this.ApplyAspect(value, this.GetContext().AssociatedImage.MeasurementUnits);
            this.RaisePropertyChanged(ResourceStrings.MeasurementAspectRatioProperty);
        }

        /// <summary>
        /// Has no bounds check of its own; an index outside the array throws from the array access.
        /// </summary>
        public ImGearPoint GetPoint(int index)
        {
            this.Validate(AccessFlags.ReadAccess());
            return ArtPageConverter.ToPoint(this.xml.Points[index]);
        }

        /// <summary>
        /// Needs layout access rather than edit access. The old point is read before the overwrite
        /// so moved handlers receive both values.
        /// </summary>
        public void SetPoint(int index, ImGearPoint value)
        {
            this.Validate(AccessFlags.LayoutAccess());
            ImGearPoint tempOldValue = this.GetPoint(index);
            this.xml.Points[index] = ArtPageConverter.ToPointXml(value);
            this.OnMoved(new IndexedPointEventArgs(index, tempOldValue, value, this));
        }

        /// <summary>
        /// Shifts the stored bounds and every point by the offsets in place. The base qualifier
        /// matters: an unqualified call would bind to this class's OnPositionChanged(int, int),
        /// which removes points instead of reporting a move.
        /// </summary>
        public override void MoveTo(int xOffset, int yOffset)
        {
            this.Validate(AccessFlags.StyleAccess());
            this.xml.Bounds.X += xOffset;
            this.xml.Bounds.Y += yOffset;
            // Assigning X and Y on the loop variable changes the stored point objects, so no
            // write-back into the array is needed.
            foreach (ImGearARTXMLpoint gearARTXMLpoint in this.xml.Points)
            {
                gearARTXMLpoint.X += xOffset;
                gearARTXMLpoint.Y += yOffset;
            }
            this.RaisePropertyChanged(ResourceStrings.PointsProperty);
            base.OnPositionChanged(xOffset, yOffset);
        }

        /// <summary>
        /// Replaces each point with its rotation about centerPoint and writes converted copies back
        /// by index. Because GetBounds works from the points, it reflects the rotation immediately.
        /// </summary>
        public override void Rotate(ImGearPoint centerPoint, ImGearRotationValues value)
        {
            for (int i = 0; i < this.xml.Points.Length; i++)
            {
                ImGearPoint point = Mark.RotatePoint(centerPoint, ArtPageConverter.ToPoint(this.xml.Points[i]), value);
                this.xml.Points[i] = ArtPageConverter.ToPointXml(point);
            }
            this.RaisePropertyChanged(ResourceStrings.PointsProperty);
            base.OnRotated(centerPoint, value);
        }

        /// <summary>
        /// Mirrors each point about centerPoint with Mark.FlipPoint, writes converted copies back
        /// by index, and notifies the base once afterwards.
        /// </summary>
        public override void Flip(ImGearPoint centerPoint, ImGearFlipModes value)
        {
            for (int i = 0; i < this.xml.Points.Length; i++)
            {
                ImGearPoint point = Mark.FlipPoint(centerPoint, ArtPageConverter.ToPoint(this.xml.Points[i]), value);
                this.xml.Points[i] = ArtPageConverter.ToPointXml(point);
            }
            this.RaisePropertyChanged(ResourceStrings.PointsProperty);
            base.OnFlipped(centerPoint, value);
        }

        /// <summary>
        /// Scales every point through SetPoint, so moved handlers fire once per point. It then
        /// scales the start and end line lengths, the font size and, if a line element exists, the
        /// line width through their setters. The result of TryUndo decides whether TryRedo runs
        /// after all these changes; base.OnScaled is called last either way.
        /// </summary>
        public override void Scale(double xFactor, double yFactor)
        {
            bool bWasUpdatingUnitsizes = this.TryUndo();

            for (int i = 0; i < this.xml.Points.Length; i++)
            {
                this.SetPoint(i, Mark.ScalePoint(ArtPageConverter.ToPoint(this.xml.Points[i]), xFactor, yFactor));
            }
            // Lengths are passed as float to Mark.ScaleLength and stored back through setters that
            // raise events only when the value changes.
            this.SetStartLineLength(Mark.ScaleLength((float)this.xml.StartLineLength, xFactor, yFactor));
            this.SetEndLineLength(Mark.ScaleLength((float)this.xml.EndLineLength, xFactor, yFactor));
            this.SetFontSize(Mark.ScaleValue(this.xml.Font.Size, xFactor, yFactor));

            if (this.xml.Line != null)
            {
                this.SetLineWidth(Mark.ScaleLength((float)this.xml.Line.Width, xFactor, yFactor));
            }

            if (bWasUpdatingUnitsizes)
            {
                this.TryRedo();
            }

            base.OnScaled(xFactor, yFactor);
        }

        /// <summary>
        /// Returns the backing element object itself, so changes made through it show up in this
        /// annotation without raising any event.
        /// </summary>
        internal ImGearARTPolyRulerXML GetValueText()
        {
            return this.xml;
        }

        /// <summary>
        /// Base-class hook that returns the same backing element as an object.
        /// </summary>
        internal override object GetValueObject()
        {
            return GetValueText();
        }

        /// <summary>
        /// Sums the straight-line lengths of consecutive segments, so fewer than two points gives
        /// 0. Example: points (0,0), (300,400) and (300,700) with all aspect fields 0 give 500 +
        /// 300 = 800 pixels.
        /// </summary>
        private double MeasureLength(IImGearResolution cDPI)
        {
            double totalLength = 0;
            for (int i = 0; i < Points().Count - 1; i++)
            {
                double dx;
                double dy;
                // All four aspect fields being zero means no scale has been set, so raw pixel
                // differences are used.
                if (this.GetAspectNumeratorX() == 0 && this.GetAspectDenominatorX() == 0 &&
                    this.GetAspectNumeratorY() == 0 && this.GetAspectDenominatorY() == 0)
                {
                    dx = Math.Abs(Points()[i].X - Points()[i + 1].X);
                    dy = Math.Abs(Points()[i].Y - Points()[i + 1].Y);
                }
                else
                {
                    // Example: a 300-pixel X step with aspect 1000/11811 becomes 300 * 1000 /
                    // 11811, about 25.4.
                    dx = (double)Math.Abs(Points()[i].X - Points()[i + 1].X) * this.GetAspectNumeratorX() / this.GetAspectDenominatorX();
                    dy = (double)Math.Abs(Points()[i].Y - Points()[i + 1].Y) * this.GetAspectNumeratorY() / this.GetAspectDenominatorY();
                    // When a resolution is given, each axis is divided by its normalized
                    // pixels-per-unit ratio and then by 39.37. For example, dx 300 at 300/1
                    // becomes 1 and then about 0.0254.
                    if (cDPI != null)
                    {
                        // NormalizeResolution substitutes 300/1 per inch when both numerators are
                        // zero, so that case does not divide by a zero numerator below.
                        ImGearResolution res = NormalizeResolution(cDPI);
                        dx *= (double)res.XDenominator / res.XNumerator;
                        dy *= (double)res.YDenominator / res.YNumerator;
                        dx /= 39.37; // 1 meter = 39.37 inches
                        dy /= 39.37;
                    }
                }
                // Each segment's length is the Euclidean length of its scaled dx and dy; for
                // example, 3 and 4 give 5.
                double length = Math.Sqrt(dx * dx + dy * dy);
                totalLength += length;
            }
            return totalLength;
        }

        /// <summary>
        /// Writes the kind directly, with no access check and no attribute-change event.
        /// </summary>
        internal override void SetKind(ConversionCode value)
        {
            xml.Mark.Type = (int)value;
        }

        /// <summary>
        /// Writes the aspect from value while active-layer updates are suspended, but only if
        /// updates were enabled and no layer update was already running, so it re-enables only what
        /// it disabled. Under SortOrder.Ascending units both axes get the value's own numerator and
        /// denominator. Otherwise a DpiSettings converter fed with the image resolution supplies
        /// the four numbers. In both cases the label becomes the value's short name.
        /// </summary>
        internal void ApplyAspect(MeasureUnit value, SortOrder type)
        {
            if (type == SortOrder.Ascending)
            {
                bool bUpdating = this.GetContext().AssociatedImage.ActiveLayer.IsUpdateEnabled && !this.GetContext().AssociatedImage.ActiveLayer.LayerUpdateInProgress;
                if (bUpdating)
                {
                    this.GetContext().AssociatedImage.ActiveLayer.DisableUpdate();
                }
                this.SetAspectNumeratorX(value.GetNumerator());
                this.SetAspectDenominatorX(value.GetDenominator());
                this.SetAspectNumeratorY(value.GetNumerator());
                this.SetAspectDenominatorY(value.GetDenominator());
                this.SetLabel(value.GetShortName());
                if (bUpdating)
                {
                    this.GetContext().AssociatedImage.ActiveLayer.EnableUpdate();
                }
            }
            else
            {
                // A resolution is required on this path; without one, ART_FAILURE is raised before
                // any field changes.
                IImGearResolution cDPI = this.GetContext().AssociatedImage.Resolution;
                if (cDPI == null)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.ART_FAILURE, ResourceStrings.ResolutionUnavailable);
                }
                // Resolution and source are set before Recalculate, and its results are read from
                // BaseDpi, HorizontalDpi, SourceDpi and VerticalDpi below.
                DpiSettings converter = new DpiSettings();
                converter.SetResolution(cDPI);
                converter.SetSource(value);
                converter.Recalculate();

                bool bUpdating = this.GetContext().AssociatedImage.ActiveLayer.IsUpdateEnabled && !this.GetContext().AssociatedImage.ActiveLayer.LayerUpdateInProgress;
                if (bUpdating)
                {
                    this.GetContext().AssociatedImage.ActiveLayer.DisableUpdate();
                }

                this.SetAspectNumeratorX(converter.BaseDpi);
                this.SetAspectDenominatorX(converter.HorizontalDpi);
                this.SetAspectNumeratorY(converter.SourceDpi);
                this.SetAspectDenominatorY(converter.VerticalDpi);
                this.SetLabel(value.GetShortName());
                if (bUpdating)
                {
                    this.GetContext().AssociatedImage.ActiveLayer.EnableUpdate();
                }
            }
        }

        /// <summary>
        /// Refreshes the stored bounds from the current points, then stores the base data in
        /// Mark.UserData and saves user data on the Mark. The null checks let it run on an element
        /// that lacks those parts.
        /// </summary>
        internal override void Reset()
        {
            if (xml != null)
            {
                this.xml.Bounds = ArtPageConverter.ToRectXml(this.GetBounds());
            }
            if (this.xml != null && this.xml.Mark != null)
            {
                // base.GetValueText here is the Mark's version, not this class's GetValueText,
                // which returns the element.
                this.xml.Mark.UserData = base.GetValueText();
                this.SaveUserData(this.xml.Mark);
            }
        }

        /// <summary>
        /// Clears the cached m_bitmap, then restores base state from Mark.UserData when it holds
        /// data, calling SetValueFromText before LoadUserData. When the user data is null or empty,
        /// nothing changes except the bitmap.
        /// </summary>
        internal override void ApplyState(ViewerEventHolder holder)
        {
            m_bitmap = null;
            if (this.xml != null && this.xml.Mark != null)
            {
                if (this.xml.Mark.UserData != null && this.xml.Mark.UserData.Length > 0)
                {
                    this.SetValueFromText(this.xml.Mark.UserData);
                    base.LoadUserData(this.xml.Mark);
                }
            }
        }

        /// <summary>
        /// Builds a new ImGearResolution from res. When both numerators are zero, it sets 300 over
        /// 1 per inch on both axes of that new object; any other values are returned as
        /// constructed, including a zero denominator.
        /// </summary>
        internal static ImGearResolution NormalizeResolution(IImGearResolution res)
        {
            ImGearResolution result = new ImGearResolution(res);
            if (result.XNumerator == 0 && result.YNumerator == 0)
            {
                result.XNumerator = 300;
                result.YNumerator = 300;
                result.XDenominator = result.YDenominator = 1;
                result.Units = ImGearResolutionUnits.INCHES;
            }
            return result;
        }
    }
}
