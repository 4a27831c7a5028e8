/*
 * Computes measurements of one annotation mark (area, perimeter, length and the bounding box's
 * area and perimeter) in a chosen unit, and raises PropertyChanged when any of them may have
 * changed. The constructor stores the mark, sets the unit to Pixel and then calls Init, which
 * caches the mark's bounds and subscribes to its property and point events. Setting Unit or
 * Resolution runs ConvertAspect, which reduces two per-axis scale fractions that every measurement
 * then passes through. The event handlers compare the mark's current bounds with the cached ones
 * to decide which measurement names to announce.
 */
using System;
using System.ComponentModel;
using System.Text;

using ImageGear.Core;

namespace ImageGear.ART
{
    /// <summary>
    /// Provides information about statistics of a mark.
    /// See <see cref="ImGearARTMark.Statistics"/>.
    /// </summary>
    public class ImGearARTMarkStatistics : INotifyPropertyChanged
    {

        #region private fields

        /// <summary>
        /// Page resolution held per meter after the Resolution setter runs; ConvertAspect reads its
        /// numerators and denominators for each axis.
        /// </summary>
        private ImGearResolution _resolution;
        private ImGearARTMeasurementUnit _unit;

        /// <summary>
        /// Scale fraction for the Y axis (numerator over denominator); AspectConversionY and
        /// Convert apply it.
        /// </summary>
        private ulong _bigAspectNumerator;
        private ulong _bigAspectDenominator;
        /// <summary>
        /// Scale fraction for the X axis; AspectConversionX and Convert apply it. Pixel sets all
        /// four fields to 1, so measurements come out in raw page units.
        /// </summary>
        private ulong _smallAspectNumerator;
        private ulong _smallAspectDenominator;

        /// <summary>
        /// Bounds last seen by ShapeSizeChanged; only its width and height are compared, to detect
        /// size changes.
        /// </summary>
        private IImGearRectangle _bounds;
        /// <summary>
        /// Cached protractor length, used to spot a length change that leaves the bounding box size
        /// unchanged.
        /// </summary>
        private double _length;

        private ImGearARTMark _mark;

        #endregion private fields

        #region constructors

        /// <summary>
        /// Creates a mark statistics object.
        /// </summary>
        /// <param name="mark">The mark.</param>
        public ImGearARTMarkStatistics(ImGearARTMark mark)
        {
            // The field is set directly: the Mark setter would run Init as well, and the Init call
            // below, after the unit is set, would then attach every handler a second time.
            _mark = mark;
            this.Unit = ImGearARTMeasurementUnit.Pixel;
            // Init must come after the unit is set because, for a protractor, it reads Length,
            // which needs the aspect fields that ConvertAspect has just filled.
            this.Init();
        }

        #endregion constructors

        #region PropertyChangedEventHandler and OnPropertyChanged

        /// <summary>
        /// See <see cref="INotifyPropertyChanged.PropertyChanged"/>.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local first so that a handler removed between the null
            // check and the call cannot make the invocation hit null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion PropertyChangedEventHandler and OnPropertyChanged

        #region public properties

        /// <summary>
        /// Gets or sets the measurement unit used for this statistics object.
        /// </summary>
        public ImGearARTMeasurementUnit Unit
        {
            get
            {
                return _unit;
            }
            set
            {
                _unit = value;
                ConvertAspect();
                // An empty property name tells INotifyPropertyChanged listeners that every
                // property may have changed, which fits here because a new unit rescales all the
                // measurements.
                OnPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the resolution of the page to be used for conversions when measuring.
        /// </summary>
        public IImGearResolution Resolution
        {
            get
            {
                return _resolution;
            }
            set
            {
                // The incoming values are copied field by field into the stored resolution, so
                // later changes to the caller's object do not reach this one.
                _resolution.Units = value.Units;
                _resolution.XNumerator = value.XNumerator;
                _resolution.XDenominator = value.XDenominator;
                _resolution.YNumerator = value.YNumerator;
                _resolution.YDenominator = value.YDenominator;

                // A resolution with both numerators zero would give no usable scale, so 300 per
                // inch on both axes is used in its place.
                if (_resolution.XNumerator == 0 && _resolution.YNumerator == 0)
                {
                    _resolution.XNumerator = 300;
                    _resolution.YNumerator = 300;
                    _resolution.XDenominator = _resolution.YDenominator = 1;
                    _resolution.Units = ImGearResolutionUnits.INCHES;
                }

                // A meter-based resolution is rebuilt as Y = 300 per inch, with X scaled by the
                // original X/Y ratio; for example equal X and Y values give 300000000/1000000 on
                // both axes, which is 300 per inch.
                if (_resolution.Units == ImGearResolutionUnits.METERS)
                {
                    _resolution.XNumerator = (int)(300000000.0 * ((double)_resolution.XNumerator / (double)_resolution.XDenominator) / ((double)_resolution.YNumerator / (double)_resolution.YDenominator));
                    _resolution.XDenominator = 1000000;
                    _resolution.YNumerator = 300000000;
                    _resolution.YDenominator = 1000000;
                    _resolution.Units = ImGearResolutionUnits.INCHES;
                }

                // Both axes end up per meter (the measurement units are given per meter) before ConvertAspect, which combines them with the
                // unit's AspectNumerator and AspectDenominator.
                _resolution.ConvertUnits(ImGearResolutionUnits.METERS);
                ConvertAspect();
                OnPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// Gets a value of the area as per the mark's bounding rectangle.
        /// </summary>
        public virtual double BoundsArea
        {
            get
            {
                // Width times height is scaled by both axis fractions at once, because an area
                // carries one factor for each axis.
                return Convert(_mark.Bounds.Width * _mark.Bounds.Height);
            }
        }

        /// <summary>
        /// Gets a value of the perimeter of the mark's bounding rectangle.
        /// </summary>
        public virtual double BoundsPerimeter
        {
            get
            {
                double p = 0.0;

                // Each side is scaled on its own axis before the sum is doubled; for example a 30
                // by 20 box with factors 1/3 and 1/2 gives 2 * (10 + 10) = 40.
                p = p + AspectConversionX(_mark.Bounds.Width);
                p = p + AspectConversionY(_mark.Bounds.Height);

                return 2.0 * p;
            }
        }

        /// <summary>
        /// Gets a value of the area that the mark may have.
        /// </summary>
        public virtual double Area
        {
            get
            {
                // Ellipse types use their width and height, polygon types use their vertices, and
                // polylines and freehand lines count only when closed; box-like types fall back to
                // the bounding box area. Types not listed, such as lines and rulers, give 0.
                switch ((this._mark as ImGearARTMark).Type)
                {
                    case ImGearARTMarkType.ELLIPSE:
                        return EllipseArea((this._mark as ImGearARTEllipse).Width, (this._mark as ImGearARTEllipse).Height);
                    case ImGearARTMarkType.FILLED_ELLIPSE:
                        return EllipseArea((this._mark as ImGearARTFilledEllipse).Width, (this._mark as ImGearARTFilledEllipse).Height);
                    case ImGearARTMarkType.HOLLOW_ELLIPSE:
                        return EllipseArea((this._mark as ImGearARTHollowEllipse).Width, (this._mark as ImGearARTHollowEllipse).Height);
                    case ImGearARTMarkType.POLYGON:
                        return PolygonArea((this._mark as ImGearARTPolygon).Points);
                    case ImGearARTMarkType.FILLED_POLYGON:
                        return PolygonArea((this._mark as ImGearARTFilledPolygon).Points);
                    case ImGearARTMarkType.HOLLOW_POLYGON:
                        return PolygonArea((this._mark as ImGearARTHollowPolygon).Points);
                    case ImGearARTMarkType.POLYLINE:
                        return (this._mark as ImGearARTPolyline).IsClosed ? PolygonArea((this._mark as ImGearARTPolyline).Points) : 0;
                    case ImGearARTMarkType.FREEHAND_LINE:
                        return (this._mark as ImGearARTFreeLine).IsClosed ? PolygonArea((this._mark as ImGearARTFreeLine).Points) : 0;

                    case ImGearARTMarkType.IMAGE_EMBEDDED:
                    case ImGearARTMarkType.IMAGE_REFERENCE:
                    case ImGearARTMarkType.HOLLOW_RECTANGLE:
                    case ImGearARTMarkType.FILLED_RECTANGLE:
                    case ImGearARTMarkType.TYPED_TEXT:
                    case ImGearARTMarkType.TEXT_FROM_FILE:
                    case ImGearARTMarkType.TEXT_STAMP:
                    case ImGearARTMarkType.ATTACH_A_NOTE:
                    case ImGearARTMarkType.AUDIO:
                    case ImGearARTMarkType.HOTSPOT:
                    case ImGearARTMarkType.REDACTION:
                    case ImGearARTMarkType.ENCRYPTION:
                    case ImGearARTMarkType.BUTTON:
                    case ImGearARTMarkType.PIN_UP_TEXT:
                    case ImGearARTMarkType.HIGHLIGHTER:
                    case ImGearARTMarkType.RICH_TEXT:
                    case ImGearARTMarkType.CALLOUT:
                    case ImGearARTMarkType.RECTANGLE:
                    case ImGearARTMarkType.TEXT:
                    case ImGearARTMarkType.IMAGE:
                    case ImGearARTMarkType.POPUPTEXT:
                        return this.BoundsArea;

                }
                return 0.0;
            }
        }

        /// <summary>
        /// Gets a value of the perimeter that the mark may have.
        /// </summary>
        public virtual double Perimeter
        {
            get
            {
                // Follows the same grouping as Area, but a polyline is measured as a closed path
                // only when IsClosed is true. Types not listed here give 0.
                switch ((this._mark as ImGearARTMark).Type)
                {
                    case ImGearARTMarkType.ELLIPSE:
                        return EllipsePerimeter((this._mark as ImGearARTEllipse).Width, (this._mark as ImGearARTEllipse).Height);
                    case ImGearARTMarkType.FILLED_ELLIPSE:
                        return EllipsePerimeter((this._mark as ImGearARTFilledEllipse).Width, (this._mark as ImGearARTFilledEllipse).Height);
                    case ImGearARTMarkType.HOLLOW_ELLIPSE:
                        return EllipsePerimeter((this._mark as ImGearARTHollowEllipse).Width, (this._mark as ImGearARTHollowEllipse).Height);
                    case ImGearARTMarkType.POLYGON:
                        return PathPerimeter((this._mark as ImGearARTPolygon).Points, true);
                    case ImGearARTMarkType.FILLED_POLYGON:
                        return PathPerimeter((this._mark as ImGearARTFilledPolygon).Points, true);
                    case ImGearARTMarkType.HOLLOW_POLYGON:
                        return PathPerimeter((this._mark as ImGearARTHollowPolygon).Points, true);
                    case ImGearARTMarkType.POLYLINE:
                        return (this._mark as ImGearARTPolyline).IsClosed ? PathPerimeter((this._mark as ImGearARTPolyline).Points, true) : 0;

                    case ImGearARTMarkType.IMAGE_EMBEDDED:
                    case ImGearARTMarkType.IMAGE_REFERENCE:
                    case ImGearARTMarkType.HOLLOW_RECTANGLE:
                    case ImGearARTMarkType.FILLED_RECTANGLE:
                    case ImGearARTMarkType.TYPED_TEXT:
                    case ImGearARTMarkType.TEXT_FROM_FILE:
                    case ImGearARTMarkType.TEXT_STAMP:
                    case ImGearARTMarkType.ATTACH_A_NOTE:
                    case ImGearARTMarkType.AUDIO:
                    case ImGearARTMarkType.HOTSPOT:
                    case ImGearARTMarkType.REDACTION:
                    case ImGearARTMarkType.ENCRYPTION:
                    case ImGearARTMarkType.BUTTON:
                    case ImGearARTMarkType.PIN_UP_TEXT:
                    case ImGearARTMarkType.HIGHLIGHTER:
                    case ImGearARTMarkType.RICH_TEXT:
                    case ImGearARTMarkType.CALLOUT:
                    case ImGearARTMarkType.RECTANGLE:
                    case ImGearARTMarkType.TEXT:
                    case ImGearARTMarkType.IMAGE:
                    case ImGearARTMarkType.POPUPTEXT:
                        return this.BoundsPerimeter;

                }
                return 0.0;
            }
        }

        /// <summary>
        /// Gets a value of the length that the mark may have.
        /// </summary>
        public virtual double Length
        {
            get
            {
                // Straight marks measure start to end. Polylines and freehand lines include the
                // closing segment only when closed, while a polyruler is always measured as an
                // open path. Types not listed give 0.
                switch ((this._mark as ImGearARTMark).Type)
                {
                    case ImGearARTMarkType.LINE:
                        return PointsDistance((this._mark as ImGearARTLine).StartPoint, (this._mark as ImGearARTLine).EndPoint);
                    case ImGearARTMarkType.FREEHAND_LINE:
                        return PathPerimeter((this._mark as ImGearARTFreeLine).Points, (this._mark as ImGearARTFreeLine).IsClosed);
                    case ImGearARTMarkType.ARROW:
                        return PointsDistance((this._mark as ImGearARTArrow).StartPoint, (this._mark as ImGearARTArrow).EndPoint);
                    case ImGearARTMarkType.POLYLINE:
                        return PathPerimeter((this._mark as ImGearARTPolyline).Points, (this._mark as ImGearARTPolyline).IsClosed);
                    case ImGearARTMarkType.RULER:
                        return PointsDistance((this._mark as ImGearARTRuler).StartPoint, (this._mark as ImGearARTRuler).EndPoint);
                    case ImGearARTMarkType.PROTRACTOR:
                        // A protractor's length is the sum of its two arms, each measured from an
                        // end point to the shared head point.
                        double p1 = PointsDistance((this._mark as ImGearARTProtractor).StartPoint, (this._mark as ImGearARTProtractor).HeadPoint);
                        double p2 = PointsDistance((this._mark as ImGearARTProtractor).EndPoint, (this._mark as ImGearARTProtractor).HeadPoint);
                        return (p1 + p2);
                    case ImGearARTMarkType.POLYRULER:
                        return PathPerimeter((this._mark as ImGearARTPolyRuler).Points, false);
                    case ImGearARTMarkType.CURVE:
                        return this.CurveLength();
                }
                return 0.0;
            }
        }





        

        #endregion public properties

        #region protected properties

        /// <summary>
        /// Gets or sets the mark.
        /// </summary>
        protected ImGearARTMark Mark
        {
            get
            {
                return _mark;
            }
            // The private setter re-runs Init so that the cached bounds and the event
            // subscriptions follow the new mark.
            private set
            {
                _mark = value;
                Init();
            }
        }

        /// <summary>
        /// Gets the reduced  x aspect (numerator) to be used for unit conversion when measuring.
        /// </summary>
        protected double AspectX
        {
            get
            {
                // Shows as a double the X fraction that AspectConversionX applies.
                return (double)_smallAspectNumerator / (double)_smallAspectDenominator;
            }
        }

        /// <summary>
        /// Gets the reduced y aspect (numerator) to be used for unit conversion when measuring.
        /// </summary>
        protected double AspectY
        {
            get
            {
                // Shows as a double the Y fraction that AspectConversionY applies.
                return (double)_bigAspectNumerator / (double)_bigAspectDenominator;
            }
        }

        #endregion protected properties


        #region private methods

        private void Init()
        {
            // The current bounds become the baseline that ShapeSizeChanged compares against on
            // later events.
            _bounds = _mark.Bounds as IImGearRectangle;
            _length = 0;

            // Only a protractor needs its length cached here, because only for that type does
            // ChildPropertyChanged compare lengths directly.
            if (_mark.Type == ImGearARTMarkType.PROTRACTOR)
                _length = this.Length;
            // Every mark type gets a property-change subscription; the point-based types below
            // also get point add, change and remove subscriptions, because editing their vertices
            // may not raise a property change.
            _mark.PropertyChanged += ChildPropertyChanged;

            switch (_mark.Type)
            {
                case ImGearARTMarkType.CURVE:
                    ImGearARTCurve c = _mark as ImGearARTCurve;
                    c.PointAdded += PointbaseAddedOrChanged;
                    c.PointChanged += PointbaseAddedOrChanged;
                    c.PointsRemoved += PointbaseRemoved;
                    break;
                case ImGearARTMarkType.FREEHAND_LINE:
                    ImGearARTFreeLine fl = _mark as ImGearARTFreeLine;
                    fl.PointAdded += PointbaseAddedOrChanged;
                    fl.PointChanged += PointbaseAddedOrChanged;
                    fl.PointsRemoved += PointbaseRemoved;
                    break;
                case ImGearARTMarkType.POLYGON:
                    ImGearARTPolygon p = _mark as ImGearARTPolygon;
                    p.PointAdded += PointbaseAddedOrChanged;
                    p.PointChanged += PointbaseAddedOrChanged;
                    p.PointsRemoved += PointbaseRemoved;
                    break;
                case ImGearARTMarkType.POLYLINE:
                    ImGearARTPolyline pl = _mark as ImGearARTPolyline;
                    pl.PointAdded += PointbaseAddedOrChanged;
                    pl.PointChanged += PointbaseAddedOrChanged;
                    pl.PointsRemoved += PointbaseRemoved;
                    break;
                case ImGearARTMarkType.POLYRULER:
                    ImGearARTPolyRuler pr = _mark as ImGearARTPolyRuler;
                    pr.PointAdded += PointbaseAddedOrChanged;
                    pr.PointChanged += PointbaseAddedOrChanged;
                    pr.PointsRemoved += PointbaseRemoved;
                    break;
                case ImGearARTMarkType.FILLED_POLYGON:
                    ImGearARTFilledPolygon fp = _mark as ImGearARTFilledPolygon;
                    fp.PointAdded += PointbaseAddedOrChanged;
                    fp.PointChanged += PointbaseAddedOrChanged;
                    fp.PointsRemoved += PointbaseRemoved;
                    break;
                case ImGearARTMarkType.HOLLOW_POLYGON:
                    ImGearARTHollowPolygon hp = _mark as ImGearARTHollowPolygon;
                    hp.PointAdded += PointbaseAddedOrChanged;
                    hp.PointChanged += PointbaseAddedOrChanged;
                    hp.PointsRemoved += PointbaseRemoved;
                    break;
                    
            }
        }

        /// <summary>
        /// Returns true for the mark types whose measurements come from the bounding box or from an
        /// ellipse's width and height, so a change in box size is enough to mean Area and Perimeter
        /// changed.
        /// </summary>
        private bool ShapeMark(ImGearARTMarkType type)
        {
            switch (_mark.Type)
            {
                case ImGearARTMarkType.IMAGE_EMBEDDED:
                case ImGearARTMarkType.IMAGE_REFERENCE:

                case ImGearARTMarkType.HOLLOW_RECTANGLE:
                case ImGearARTMarkType.FILLED_RECTANGLE:
                case ImGearARTMarkType.TYPED_TEXT:
                case ImGearARTMarkType.TEXT_FROM_FILE:
                case ImGearARTMarkType.TEXT_STAMP:
                case ImGearARTMarkType.ATTACH_A_NOTE:
                case ImGearARTMarkType.AUDIO:
                case ImGearARTMarkType.FILLED_ELLIPSE:
                case ImGearARTMarkType.HOLLOW_ELLIPSE:
                case ImGearARTMarkType.HOTSPOT:
                case ImGearARTMarkType.REDACTION:
                case ImGearARTMarkType.ENCRYPTION:
                case ImGearARTMarkType.BUTTON:
                case ImGearARTMarkType.PIN_UP_TEXT:
                case ImGearARTMarkType.HIGHLIGHTER:
                case ImGearARTMarkType.RICH_TEXT:
                case ImGearARTMarkType.CALLOUT:
                case ImGearARTMarkType.RECTANGLE:
                case ImGearARTMarkType.ELLIPSE:
                case ImGearARTMarkType.TEXT:
                case ImGearARTMarkType.IMAGE:
                case ImGearARTMarkType.POPUPTEXT:
                    return true;
            }
            return false;

        }

        private void ChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // UserData changes are skipped because they cannot affect geometry, which saves a
            // round of measurement notifications.
            if(e.PropertyName != "UserData")
            {
                ImGearARTMark m = (ImGearARTMark)sender;
                if (ShapeMark(m.Type))
                {
                    // ShapeSizeChanged also raises BoundsArea and BoundsPerimeter and updates the
                    // cached bounds, so the check below on the same event returns false for these
                    // marks.
                    if (ShapeSizeChanged())
                    {
                        OnPropertyChanged("Area");
                        OnPropertyChanged("Perimeter");
                    }
                }

                // Changes to P0, P1 or P2 can move a mark's defining points, so Length may change
                // as well as the size.
                if (e.PropertyName == "P0" || e.PropertyName == "P1" || e.PropertyName == "P2")
                {

                    if (ShapeSizeChanged())
                    {
                        OnPropertyChanged("Length");
                        if (_mark.Type == ImGearARTMarkType.PROTRACTOR)
                            _length = this.Length;
                        OnPropertyChanged("Area");
                        OnPropertyChanged("Perimeter");
                    }
                    else
                    {
                        // A protractor's arms can change length while its bounding box keeps the
                        // same width and height, so the cached length is compared to catch that
                        // case.
                        if (_mark.Type == ImGearARTMarkType.PROTRACTOR && this.Length != _length)
                        {
                            OnPropertyChanged("Length");
                            _length = this.Length;
                        }
                    }
                }
            }
        }

        private void PointbaseRemoved(object sender, ImGearARTMarkEventArgs e)
        {
            // Removing points and adding or moving them lead to the same recalculation, so both
            // handlers call the same method.
            AddingRemovingPoint();
        }

        private void PointbaseAddedOrChanged(object sender, ImGearARTMarkPointEventArgs e)
        {
            AddingRemovingPoint();
        }




        private void AddingRemovingPoint()
        {
            switch (this._mark.Type)
            {

                case ImGearARTMarkType.FREEHAND_LINE:
                    // For a closed freehand line the enclosed area can change without any change
                    // in box size, so Area and Perimeter are always announced. ShapeSizeChanged is
                    // still called so that the bounds events fire and the cache is updated.
                    if ((this._mark as ImGearARTFreeLine).IsClosed)
                    {
                        ShapeSizeChanged();
                        OnPropertyChanged("Area");
                        OnPropertyChanged("Perimeter");
                    }
                    else
                    {
                        // An open freehand line has no area or perimeter of its own here, so those
                        // are announced only when the box size changed.
                        if (ShapeSizeChanged())
                        {
                            OnPropertyChanged("Area");
                            OnPropertyChanged("Perimeter");
                        }
                    }
                    OnPropertyChanged("Length");
                    break;

                case ImGearARTMarkType.FILLED_POLYGON:
                case ImGearARTMarkType.HOLLOW_POLYGON:
                case ImGearARTMarkType.POLYGON:
                    // Polygon area and perimeter depend on every vertex, so they are always
                    // announced; the call after them only refreshes the bounds cache and raises
                    // the bounds events.
                    OnPropertyChanged("Area");
                    OnPropertyChanged("Perimeter");
                    bool tmp = ShapeSizeChanged();
                    break;

                case ImGearARTMarkType.POLYLINE:
                    if ((this._mark as ImGearARTPolyline).IsClosed)
                    {
                        ShapeSizeChanged();
                        OnPropertyChanged("Area");
                        OnPropertyChanged("Perimeter");
                    }
                    else
                    {
                        if (ShapeSizeChanged())
                        {
                            OnPropertyChanged("Area");
                            OnPropertyChanged("Perimeter");
                        }
                    }
                    OnPropertyChanged("Length");
                    break;
                default:
                    // Other subscribed types, such as curves and polyrulers, announce Area and
                    // Perimeter only on a change in box size, and Length every time.
                    if (ShapeSizeChanged())
                    {
                        OnPropertyChanged("Area");
                        OnPropertyChanged("Perimeter");
                    }
                    OnPropertyChanged("Length");
                    break;
            }
        }


        private bool ShapeSizeChanged()
        {
            ImGearRectangle nr = _mark.Bounds;
            // Only size is compared, so moving a mark without resizing it returns false; for
            // example shifting a 50 by 40 box by 10 pixels raises nothing.
            if (_bounds.Width != nr.Width || _bounds.Height != nr.Height)
            {
                OnPropertyChanged("BoundsArea");
                OnPropertyChanged("BoundsPerimeter");
                _bounds = nr;
                return true;
            }
            return false;
        }



        private double CurveLength()
        {
            double length = 0.0;
            ImGearPoint[] points = (this._mark as ImGearARTCurve).Points;
            double tension = (this._mark as ImGearARTCurve).Tension;

            // With no points or one point the length is 0, and with two points it is the straight
            // distance between them.
            if (points.Length < 2)
                return 0.0;
            if (points.Length == 2)
                return new ImGearPoint(points[0], points[1]).Magnitude;

            int count = points.Length;
            // Each pass measures the spline segment from points[i] to points[i+1]; neighbour
            // indices past either end are clamped, so the first segment uses points[0] twice and
            // the last uses the final point twice.
            for (int i = 0; i < count - 1; i++)
            {
                int i0 = i - 1;
                int i1 = i;
                int i2 = i + 1;
                int i3 = i + 2;

                if (i0 < 0)
                    i0 = 0;
                if (i2 > count - 1)
                    i2 = count - 1;
                if (i3 > count - 1)
                    i3 = count - 1;


                ImGearPoint P0 = points[i0];
                ImGearPoint P1 = points[i1];
                ImGearPoint P2 = points[i2];
                ImGearPoint P3 = points[i3];

                ImGearDoublePoint previous = new ImGearDoublePoint((double)P1.X, (double)P1.Y);


                // The segment is sampled in steps of 0.01 in t, and the length is the sum of the
                // straight chords between consecutive samples after each sample is scaled per
                // axis.
                for (double t = 0; t <= 1; t = t + 0.01)
                {
                    double x = CatmullRomSmoothing(t, P0.X, P1.X, P2.X, P3.X, tension);
                    double y = CatmullRomSmoothing(t, P0.Y, P1.Y, P2.Y, P3.Y, tension);

                    ImGearDoublePoint sp = new ImGearDoublePoint(AspectConversionX(x), AspectConversionY(y));
                    length += new ImGearDoublePoint(previous, sp).Magnitude;
                    previous = sp;
                }
            }

            return length;
        }


        private static double CatmullRomSmoothing(double t, double p0, double p1, double p2, double p3, double tension)
        {
            // Tangents are the neighbour differences scaled by tension. With these cubic Hermite
            // weights the result is p1 at t = 0 and p2 at t = 1; for example at t = 1 the weights
            // are 0, 1, 0 and 0.
            double dp1 = tension * (p2 - p0);
            double dp2 = tension * (p3 - p1);
            double t2 = t * t;
            double t3 = t2 * t;

            return ((2.0 * t3 - 3.0 * t2 + 1.0) * p1) + ((-2.0 * t3 + 3.0 * t2) * p2) + (t3 - 2.0 * t2 + t) * dp1 + (t3 - t2) * dp2;
        }




        private double EllipsePerimeter(double width, double height)
        {
            // The exponent e = ln 2 / ln(pi/2), about 1.535, makes 4 * (a^e + b^e)^(1/e) exact for
            // a circle of radius r, giving 4 * 2^(1/e) * r = 2 * pi * r, and exact for a flat
            // ellipse with b = 0, giving 4a.
            double e = Math.Log(2) / Math.Log(1.5707963267948966);
            // The semi-axes are half the width and height, each scaled on its own axis before the
            // formula combines them.
            double w = AspectConversionX(width / 2.0);
            double h = AspectConversionY(height / 2.0);
            double temp = Math.Pow(w, e) + Math.Pow(h, e);
            return 4.0 * Math.Pow(temp, 1 / e);
        }

        private double PathPerimeter(ImGearPoint[] points, bool isClosed)
        {
            double length = 0;
            // Adds the length of each segment between consecutive points, scaling its X and Y
            // parts separately; a single point gives 0.
            for (int i = 1; i < points.Length; i++)
            {
                ImGearPoint np = new ImGearPoint(points[i], points[i - 1]);
                double nx = AspectConversionX(np.X);
                double ny = AspectConversionY(np.Y);
                length += Math.Sqrt(nx * nx + ny * ny);
            }
            // A closed path also adds the segment from the last point back to the first.
            if (isClosed)
            {
                ImGearPoint b = new ImGearPoint(points[points.Length - 1], points[0]);
                double bx = AspectConversionX(b.X);
                double by = AspectConversionY(b.Y);
                length += Math.Sqrt(bx * bx + by * by);
            }
            return length;
        }




        private static ulong GreatestCommonDivisor(ulong a, ulong b)
        {
            // Euclid's algorithm; for example (12, 18) becomes (18, 12), then (12, 6), then (6,
            // 0), giving 6. A zero second argument returns the first unchanged.
            while (b != 0)
            {
                ulong temp = a % b;
                a = b;
                b = temp;
            }

            return a;
        }

        private double PointsDistance(ImGearPoint P1, ImGearPoint P2)
        {
            // The X and Y differences are scaled separately before the hypotenuse is taken, so the
            // distance stays correct when the two axes have different scales.
            double x = AspectConversionX(Math.Abs(P1.X - P2.X));
            double y = AspectConversionY(Math.Abs(P1.Y - P2.Y));
            return Math.Sqrt(x * x + y * y);
        }




        private void ConvertAspect()
        {
            // Pixel uses a factor of 1 on both axes, so the resolution is not read at all.
            if (_unit == ImGearARTMeasurementUnit.Pixel)
            {
                ulong tmp = 1;
                _smallAspectDenominator = _smallAspectNumerator = _bigAspectDenominator = _bigAspectNumerator = tmp;
                return;
            }

            // The X factor is (AspectNumerator / AspectDenominator) / (XNumerator / XDenominator),
            // kept as the integer fraction a / c, and the Y factor is b / d in the same way; this
            // turns page pixels into the chosen unit.
            ulong a = (ulong)_unit.AspectNumerator * (ulong)this._resolution.XDenominator;
            ulong b = (ulong)_unit.AspectNumerator * (ulong)this._resolution.YDenominator;
            ulong c = (ulong)_unit.AspectDenominator * (ulong)this._resolution.XNumerator;
            ulong d = (ulong)_unit.AspectDenominator * (ulong)this._resolution.YNumerator;
            // Each product is divided back by one of its factors; a mismatch means the 64-bit
            // multiplication overflowed.
            if ((ulong)a / (ulong)_unit.AspectNumerator != (ulong)this._resolution.XDenominator || (ulong)b / (ulong)_unit.AspectNumerator != (ulong)this._resolution.YDenominator || (ulong)c / (ulong)_unit.AspectDenominator != (ulong)this._resolution.XNumerator || (ulong)d / (ulong)_unit.AspectDenominator != (ulong)this._resolution.YNumerator)
            {
                // On overflow the fraction is computed in floating point and truncated, with the
                // unit's denominator kept as the denominator, which loses some precision.
                a = (ulong)((double)_unit.AspectNumerator / (double)this._resolution.XNumerator * this._resolution.XDenominator);
                b = (ulong)((double)_unit.AspectNumerator / (double)this._resolution.YNumerator * this._resolution.YDenominator);
                c = (ulong)_unit.AspectDenominator;
                d = (ulong)_unit.AspectDenominator;
            }
            // Both fractions are reduced by their greatest common divisor; for example 12/18
            // becomes 2/3. The reduced values go into the small (X) and big (Y) fields.
            ulong e = GreatestCommonDivisor(a, c);
            a /= e;
            c /= e;
            ulong f = GreatestCommonDivisor(b, d);
            b /= f;
            d /= f;
            this._smallAspectNumerator = a;
            this._bigAspectNumerator = b;
            this._smallAspectDenominator = c;
            this._bigAspectDenominator = d;
        }

        private double Convert(double value)
        {
            // Applies both axis factors, as an area needs; dividing before multiplying keeps
            // intermediate values small. For example X = 1/2, Y = 1/3 and a value of 60 give 60 /
            // 2 / 3 = 10.
            value = value / _smallAspectDenominator;
            value *= _smallAspectNumerator;
            value = value / _bigAspectDenominator;
            value *= _bigAspectNumerator;
            return value;
        }

        private double AspectConversionX(double value)
        {
            // Scales a horizontal distance by the X fraction; for example 300 with 1/300 gives 1.
            return value / _smallAspectDenominator * _smallAspectNumerator;
        }

        private double AspectConversionY(double value)
        {
            // Scales a vertical distance by the Y fraction.
            return value / _bigAspectDenominator * _bigAspectNumerator;
        }






        private double PolygonArea(ImGearPoint[] vertices)
        {
            double sum = 0;
            // Shoelace area: each edge to the next vertex, wrapping back to index 0, adds (yi -
            // yn) * (xi + xn) / 2. For the square (0,0), (2,0), (2,2), (0,2) the terms are 0, -4,
            // 0 and 0.
            for (int i = 0; i < vertices.Length; i++)
            {
                int n = (i + 1) % vertices.Length;

                double p = vertices[i].X;
                double p2 = vertices[n].X;

                double ar = ((vertices[i].Y - vertices[n].Y) * (p + p2)) / 2.0;

                sum = sum + ar;
            }

            // The sign depends on vertex order, so the absolute value is taken after scaling; for
            // the square above this gives 4 pixel units. An empty array gives 0.
            return Math.Abs(this.Convert(sum));
        }

        private double EllipseArea(double width, double height)
        {
            // pi * width * height / 4 equals pi times the two semi-axes; for example a 4 by 2
            // ellipse gives 2 * pi before scaling.
            return this.Convert(Math.PI * width * height / 4.0);
        }

        #endregion private methods
    }
}
