/*
 * Presents ImageGear ART annotation marks (rectangle, ellipse, polygon, polyline and line) to a
 * property grid as flat, attributed properties. The abstract base holds the untyped mark, a
 * resolution and a working border. It also supplies change notification, conversion between ImGear
 * RGB quads and WPF colors, measurement-unit lookup and read-only statistics. Each sealed wrapper
 * is built from a mark and a resolution, casts the mark to its concrete type, and maps each grid
 * property straight onto that mark, raising PropertyChanged after every set. The three closed
 * shapes route border edits through the wrapper's own border object, which reaches the mark only
 * while the mark has a border.
 */
using System;
using System.ComponentModel;
using ImageGear.ART;
using ImageGear.Core;
using WPFColor = System.Windows.Media.Color;
using System.Collections.Generic;


namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    /// <summary>
    /// Base for the per-shape wrappers: a constructor in each subclass must fill untypedMark,
    /// resolution and MarkTypeName (and border for shapes that have one) before any property is
    /// read, since the members here dereference those fields without null checks.
    /// </summary>
    internal abstract class ArtMarkPropertyWrapper : INotifyPropertyChanged
    {
        /// <summary>
        /// Declares four names with no explicit values, so they take 0, 1, 2 and 3 in declaration
        /// order.
        /// </summary>
        internal enum ReadableImGearARTPinAlignment
        {
            LEFT_TOP,
            LEFT_BOTTOM,
            RIGHT_TOP,
            RIGHT_BOTTOM
        }

        // The readable names carry the pin alignment's own values.
        internal static ReadableImGearARTPinAlignment ConvertToReadable(ImGearARTPinAlignment alignment)
        {
            // The conversion is a plain numeric cast, so it never throws: an alignment whose
            // integer value is not 0 to 3 comes back as an unnamed value of the readable enum, and
            // reordering these names changes which alignment each one shows.
            return (ReadableImGearARTPinAlignment)(int)alignment;
        }
        /// <summary>
        /// The same object as the typed mark field in each subclass, kept here as the base type so
        /// the shared statistics properties can reach it.
        /// </summary>
        protected ImGearARTMark untypedMark;
        /// <summary>
        /// Given to the mark's statistics when the measurement unit changes.
        /// </summary>
        protected IImGearResolution resolution;
        /// <summary>
        /// The working border edited by the Border properties; it is either the mark's own border
        /// or a default created by the constructor, and it keeps its settings while the mark's
        /// border is hidden.
        /// </summary>
        protected ImGearARTBorder border;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event with an empty property name rather than a specific one; with no
        /// subscribers the null check makes it a no-op.
        /// </summary>
        protected void OnPropertyChanged()
        {
            if (this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs(""));
        }

        /// <summary>
        /// Raises the event for one given name; callers in this file pass "Label", "Visibility" or
        /// "Closed", not always the name of the property that changed.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        /// <summary>
        /// Reads the unit from the mark's statistics on each get, so a unit changed elsewhere on
        /// the mark shows here too.
        /// </summary>
        [Category("Statistics")]
        [DisplayName("Measurement Units")]
        public ImGearARTMeasurementUnit StatisticsMeasurementUnits
        {
            get
            {
                return this.untypedMark.Statistics.Unit;
            }
            set
            {
                // The resolution goes onto the statistics object before the unit is set, so the
                // statistics already hold it when the new unit is applied.
                this.untypedMark.Statistics.Resolution = this.resolution;
                this.untypedMark.Statistics.Unit = value;
                // Notifies under the name "Label", not under this property's own name.
                this.OnPropertyChanged(@"Label");
            }
        }

        /// <summary>
        /// This and the following statistics properties have only getters, read live from the
        /// mark's Statistics on every access, so the grid can show them but not edit them.
        /// </summary>
        [Category("Statistics")]
        [DisplayName("Area")]
        public double Area
        {
            get
            {
                return this.untypedMark.Statistics.Area;
            }
        }

        [Category("Statistics")]
        [DisplayName("Length")]
        public double Length
        {
            get
            {
                return this.untypedMark.Statistics.Length;
            }
        }

        [Category("Statistics")]
        [DisplayName("Perimeter")]
        public double Perimeter
        {
            get
            {
                return this.untypedMark.Statistics.Perimeter;
            }
        }

        [Category("Statistics")]
        [DisplayName("Bounds Area")]
        public double BoundsArea
        {
            get
            {
                return this.untypedMark.Statistics.BoundsArea;
            }
        }

        [Category("Statistics")]
        [DisplayName("Bounds Perimeter")]
        public double BoundsPerimeter
        {
            get
            {
                return this.untypedMark.Statistics.BoundsPerimeter;
            }
        }

        /// <summary>
        /// Returns the name each subclass constructor stores, e.g. "Rectangle" for a rectangle
        /// wrapper.
        /// </summary>
        public string GetName()
        {
            return this.MarkTypeName;
        }

        /// <summary>
        /// Marked not localizable, so the shape-name literals set by the constructors are kept as
        /// written.
        /// </summary>
        [Localizable(false)]
        protected string MarkTypeName { get; set; }

        /// <summary>
        /// A null quad gives a null color, which lets optional colors such as fill and head fill
        /// show as empty.
        /// </summary>
        protected static WPFColor? ToWPFColor(IImGearRGBQuad quad)
        {
            WPFColor? clr = null;
            if (quad != null)
            {
                // Alpha is fixed at 255, so every converted color is opaque: a quad of red 10,
                // green 20, blue 30 becomes ARGB (255, 10, 20, 30).
                clr = WPFColor.FromArgb(255, quad.Red, quad.Green, quad.Blue);
            }
            return clr;
        }

        /// <summary>
        /// The inverse of ToWPFColor, except that alpha is dropped: ARGB (128, 10, 20, 30) becomes
        /// a quad of 10, 20, 30, so a round trip always comes back with alpha 255.
        /// </summary>
        protected static ImGearRGBQuad? ToImGearColor(WPFColor? color)
        {
            if (color != null)
                return new ImGearRGBQuad(color.Value.R, color.Value.G, color.Value.B);
            return null;
        }

        /// <summary>
        /// Resolves a unit text to a unit in three steps: an exact key, then any unit whose Name
        /// occurs inside the text, then one special spelling for the survey foot.
        /// </summary>
        protected static ImGearARTMeasurementUnit GetMeasurementUnitByAbbr(string unitName, Dictionary<string, ImGearARTMeasurementUnit> measurementUnits)
        {

            // Exact, case-sensitive key match comes first; a null unitName makes ContainsKey throw
            // ArgumentNullException before any other step.
            if (measurementUnits.ContainsKey(unitName))
            {
                return measurementUnits[unitName];
            }
            else
            {
                // Case-insensitive containment test: a text "Centimeters (cm)" matches a unit
                // named "Centimeters". The first hit in the dictionary's enumeration order wins,
                // so when two unit names both occur in the text, that order decides the result.
                foreach (var tempUnit in measurementUnits.Values)
                {
                    if (unitName.IndexOf(tempUnit.Name, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return tempUnit;
                    }
                }

                // Reached only when no unit's Name occurs in the text; this exact phrase, in any
                // letter case, maps to Foot.
                if (String.Compare(unitName, "(US) Survey Foot", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return ImGearARTMeasurementUnit.Foot;
                }
                else
                {
                    // The key is known to be absent here, so the Dictionary indexer throws
                    // KeyNotFoundException for any text that matched none of the earlier steps.
                    return measurementUnits[unitName];
                }
                
            }
        }

    }

    /// <summary>
    /// Wraps a rectangle mark: border color, style, width and visibility go through the working
    /// border, and fill, highlight, opacity and visibility are passed straight to the mark.
    /// </summary>
    internal sealed class PropertyWrapperRectangle : ArtMarkPropertyWrapper
    {
        ImGearARTRectangle mark;
        public PropertyWrapperRectangle( ImGearARTMark rectangle, IImGearResolution res )
        {
            this.resolution = res;
            this.untypedMark = rectangle;

            // The cast throws InvalidCastException when the given mark is not a rectangle;
            // untypedMark and mark then refer to the same object.
            this.mark = (ImGearARTRectangle)rectangle;
            MarkTypeName = "Rectangle";

            // A mark with no border gets a black, 1-wide, solid working border, so the border
            // getters always have values and turning visibility on shows that default.
            this.border = mark.Border;
            if ( this.border == null )
                this.border = new ImGearARTBorder(new ImGearRGBQuad(0, 0, 0), 1, ImGearARTPenStyle.SOLID);
        }

        #region Border

        [Category("Border")]
        [DisplayName("Color")]
        public WPFColor? BorderColor
        {
            get
            {
                return ToWPFColor(border.Color);
            }
            // The change always lands on the working border, but it is handed back to the mark
            // only while the mark has a border; with the border hidden, the edit waits until
            // BorderVisible is set to true.
            set
            {
                this.border.Color = ToImGearColor(value);
                if (mark.Border != null)
                    mark.Border = this.border;

                OnPropertyChanged();
            }
        }

        [Category("Border")]
        [DisplayName("Style")]
        public ImGearARTPenStyle BorderStyle
        {
            get
            {
                return border.Style;
            }
            // Same pattern as the color setter; the notification goes out under the name
            // "Visibility".
            set
            {
                this.border.Style = value;
                if (mark.Border != null)
                    mark.Border = this.border;

                OnPropertyChanged("Visibility");
            }
        }

        /// <summary>
        /// The 0 to 10 range is declared only by the attribute; this setter passes any value to the
        /// working border unchecked.
        /// </summary>
        [Category("Border")]
        [DisplayName("Width")]
        [MinMaxValue(0, 10)]
        public int BorderWidth
        {
            get
            {
                return border.Width;
            }
            set
            {
                this.border.Width = value;
                if (mark.Border != null)
                    mark.Border = this.border;

                OnPropertyChanged();
            }
        }

        [Category("Border")]
        [DisplayName("Visibility")]
        public bool BorderVisible
        {
            // Visibility is read from the mark, not from the working border, which is never null.
            get
            {
                return mark.Border != null;
            }
            // Hiding clears the mark's border but keeps the working border's settings; showing
            // restores the working border only when the mark has none, so a border already present
            // is not replaced.
            set
            {
                if (value == false)
                    mark.Border = null;
                else if (mark.Border == null)
                    mark.Border = border;

                OnPropertyChanged("Visibility");
            }
        }

        #endregion Border

        /// <summary>
        /// A null color from the grid passes through as a null quad, and a mark with no fill reads
        /// back as null.
        /// </summary>
        [Category("General")]
        [DisplayName("Fill Color")]
        public WPFColor? FillColor
        {
            get
            {
                return ToWPFColor(mark.FillColor);
            }
            set
            {
                mark.FillColor = ToImGearColor(value);
                OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Highlight")]
        public bool Highlight
        {
            get
            {
                return mark.IsHighlighter;
            }
            set
            {
                mark.IsHighlighter = value;
                OnPropertyChanged("Visibility");
            }
        }

        /// <summary>
        /// The setter passes any value through; the 0 to 255 range comes only from the attribute.
        /// </summary>
        [Category("General")]
        [DisplayName("Opacity")]
        [MinMaxValue(0, 255)]
        public int Opacity
        {
            get
            {
                return mark.Opacity;
            }
            set
            {
                mark.Opacity = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Shows or hides the whole mark, unlike BorderVisible, which only adds or removes its
        /// border.
        /// </summary>
        [Category("General")]
        [DisplayName("Visibility")]
        public bool Visibility
        {
            get
            {
                return mark.Visible;
            }
            set
            {
                mark.Visible = value;
                OnPropertyChanged("Visibility");
            }
        }

    }

    /// <summary>
    /// Wraps an ellipse mark with the same border and general properties as the rectangle wrapper,
    /// using the same working-border scheme.
    /// </summary>
    internal sealed class PropertyWrapperEllipse : ArtMarkPropertyWrapper
    {
        ImGearARTEllipse mark;
        public PropertyWrapperEllipse( ImGearARTMark ellipse, IImGearResolution res )
        {
            this.resolution = res;
            this.untypedMark = ellipse;

            // The cast throws InvalidCastException for any mark that is not an ellipse.
            this.mark = (ImGearARTEllipse)ellipse;
            MarkTypeName = "Ellipse";

            // A mark without a border gets the same black, 1-wide, solid default, so the getters
            // below never meet a null border.
            this.border = mark.Border;
            if ( this.border == null )
                this.border = new ImGearARTBorder(new ImGearRGBQuad(0, 0, 0), 1, ImGearARTPenStyle.SOLID);
        }

        #region Border

        [Category("Border")]
        [DisplayName("Color")]
        public WPFColor? BorderColor
        {
            get
            {
                return ToWPFColor(border.Color);
            }
            // Edits the working border, then hands it to the mark only while the mark's border is
            // shown.
            set
            {
                this.border.Color = ToImGearColor(value);
                if (mark.Border != null)
                    mark.Border = this.border;

                OnPropertyChanged();
            }
        }

        [Category("Border")]
        [DisplayName("Style")]
        public ImGearARTPenStyle BorderStyle
        {
            get
            {
                return border.Style;
            }
            set
            {
                this.border.Style = value;
                if (mark.Border != null)
                    mark.Border = this.border;

                OnPropertyChanged("Visibility");
            }
        }

        [Category("Border")]
        [DisplayName("Width")]
        [MinMaxValue(0, 10)]
        public int BorderWidth
        {
            get
            {
                return border.Width;
            }
            // Width goes to the working border unchecked; the attribute alone declares the 0 to 10
            // range.
            set
            {
                this.border.Width = value;
                if (mark.Border != null)
                    mark.Border = this.border;

                OnPropertyChanged();
            }
        }

        [Category("Border")]
        [DisplayName("Visibility")]
        public bool BorderVisible
        {
            get
            {
                return mark.Border != null;
            }
            // Turning visibility on puts back the working border with every edit made while
            // hidden; turning it off leaves those settings in place.
            set
            {
                if (value == false)
                    mark.Border = null;
                else if (mark.Border == null)
                    mark.Border = border;

                OnPropertyChanged("Visibility");
            }
        }

        #endregion Border

        [Category("General")]
        [DisplayName("Fill Color")]
        public WPFColor? FillColor
        {
            get
            {
                return ToWPFColor(mark.FillColor);
            }
            // Both directions accept null, so clearing the fill in the grid sets the mark's fill
            // to null.
            set
            {
                mark.FillColor = ToImGearColor(value);
                OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Highlight")]
        public bool Highlight
        {
            get
            {
                return mark.IsHighlighter;
            }
            set
            {
                mark.IsHighlighter = value;
                OnPropertyChanged("Visibility");
            }
        }

        [Category("General")]
        [DisplayName("Opacity")]
        [MinMaxValue(0, 255)]
        public int Opacity
        {
            get
            {
                return mark.Opacity;
            }
            // Any integer reaches the mark; nothing here clamps to 0 to 255.
            set
            {
                mark.Opacity = value;
                OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Visibility")]
        public bool Visibility
        {
            get
            {
                return mark.Visible;
            }
            set
            {
                mark.Visible = value;
                OnPropertyChanged("Visibility");
            }
        }
    }

    /// <summary>
    /// Wraps a polygon mark: the rectangle's border and general properties plus the fill rule.
    /// </summary>
    internal sealed class PropertyWrapperPolygon : ArtMarkPropertyWrapper
    {
        ImGearARTPolygon mark;
        public PropertyWrapperPolygon( ImGearARTMark mark, IImGearResolution res )
        {
            this.resolution = res;
            this.untypedMark = mark;

            // The constructor parameter shadows the field, so the cast result has to be stored
            // through this.mark, and this.mark.Border reads the cast polygon.
            this.mark = (ImGearARTPolygon)mark;
            this.MarkTypeName = "Polygon";

            // Falls back to a black, 1-wide, solid border when the polygon has none.
            this.border = this.mark.Border;
            if ( this.border == null )
                this.border = new ImGearARTBorder(new ImGearRGBQuad(0, 0, 0), 1, ImGearARTPenStyle.SOLID);
        }

        #region Border

        [Category("Border")]
        [DisplayName("Color")]
        public WPFColor? BorderColor
        {
            get
            {
                return ToWPFColor(border.Color);
            }
            // Changes stay on the working border while the mark has no border and reach the mark
            // once its border is shown again.
            set
            {
                this.border.Color = ToImGearColor(value);
                if (mark.Border != null)
                    mark.Border = this.border;

                OnPropertyChanged();
            }
        }

        [Category("Border")]
        [DisplayName("Style")]
        public ImGearARTPenStyle BorderStyle
        {
            get
            {
                return border.Style;
            }
            set
            {
                this.border.Style = value;
                if (mark.Border != null)
                    mark.Border = this.border;

                OnPropertyChanged("Visibility");
            }
        }

        [Category("Border")]
        [DisplayName("Width")]
        [MinMaxValue(0, 10)]
        public int BorderWidth
        {
            get
            {
                return border.Width;
            }
            set
            {
                this.border.Width = value;
                if (mark.Border != null)
                    mark.Border = this.border;

                OnPropertyChanged();
            }
        }

        [Category("Border")]
        [DisplayName("Visibility")]
        public bool BorderVisible
        {
            get
            {
                return mark.Border != null;
            }
            // Removing the border keeps the working copy; restoring puts it back only if the mark
            // has no border at that moment.
            set
            {
                if (value == false)
                    mark.Border = null;
                else if (mark.Border == null)
                    mark.Border = border;

                OnPropertyChanged("Visibility");
            }
        }

        #endregion Border

        [Category("General")]
        [DisplayName("Fill Color")]
        public WPFColor? FillColor
        {
            get
            {
                return ToWPFColor(mark.FillColor);
            }
            set
            {
                mark.FillColor = ToImGearColor(value);
                OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Highlight")]
        public bool Highlight
        {
            get
            {
                return mark.IsHighlighter;
            }
            set
            {
                mark.IsHighlighter = value;
                OnPropertyChanged("Visibility");
            }
        }

        /// <summary>
        /// Passes the chosen rule straight to the mark; the notification goes out under
        /// "Visibility".
        /// </summary>
        [Category("General")]
        [DisplayName("Fill Rule")]
        public ImGearARTFillRule FillRule
        {
            get
            {
                return this.mark.FillRule;
            }
            set
            {
                this.mark.FillRule = value;
                OnPropertyChanged("Visibility");
            }
        }

        [Category("General")]
        [DisplayName("Opacity")]
        [MinMaxValue(0, 255)]
        public int Opacity
        {
            get
            {
                return mark.Opacity;
            }
            // No range check here; 0 to 255 is only declared by the attribute.
            set
            {
                mark.Opacity = value;
                OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Visibility")]
        public bool Visibility
        {
            get
            {
                return mark.Visible;
            }
            set
            {
                mark.Visible = value;
                OnPropertyChanged("Visibility");
            }
        }
    }

    /// <summary>
    /// Wraps a polyline mark; unlike the closed shapes it has no border, and line color, style,
    /// width, caps, joins, closing and both end heads are written to the mark itself.
    /// </summary>
    internal sealed class PropertyWrapperPolyline : ArtMarkPropertyWrapper
    {
        ImGearARTPolyline mark;
        /// <summary>
        /// The parameter shadows the field, so this.mark is needed to store the cast result; a mark
        /// that is not a polyline makes the cast throw InvalidCastException.
        /// </summary>
        public PropertyWrapperPolyline( ImGearARTMark mark, IImGearResolution res )
        {
            this.resolution = res;
            this.untypedMark = mark;

            this.mark = (ImGearARTPolyline)mark;
            this.MarkTypeName = "Polyline";
        }

        [Category("General")]
        [MinMaxValue(0, 255)]
        public int Opacity
        {
            get
            {
                return mark.Opacity;
            }
            set
            {
                mark.Opacity = value;
                OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Highlight")]
        public bool Highlight
        {
            get
            {
                return mark.IsHighlighter;
            }
            set
            {
                mark.IsHighlighter = value;
                OnPropertyChanged("Visibility");
            }
        }

        /// <summary>
        /// Non-nullable, unlike the fill colors: the getter takes .Value of the conversion, which
        /// has a value whenever the mark's color is not null.
        /// </summary>
        [Category("General")]
        [DisplayName("Color")]
        public WPFColor Color
        {
            get
            {
                return ToWPFColor(mark.Color).Value;
            }
            set
            {
                // The incoming color is never null, so ToImGearColor always returns a quad here
                // and .Value is safe; any alpha from the grid is dropped.
                mark.Color = ToImGearColor(value).Value;
                OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Head Fill Color")]
        public WPFColor? HeadFillColor
        {
            get
            {
                return ToWPFColor(mark.HeadFillColor);
            }
            // Accepts null, so the head fill can be cleared from the grid.
            set
            {
                mark.HeadFillColor = ToImGearColor(value);
                OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Style")]
        public ImGearARTPenStyle Style
        {
            get
            {
                return mark.Style;
            }
            set
            {
                mark.Style = value;
                OnPropertyChanged("Visibility");
            }
        }

        /// <summary>
        /// The declared range is 0 to 20, twice the line wrapper's 0 to 10, but the setter passes
        /// any value through unchecked.
        /// </summary>
        [Category("General")]
        [MinMaxValue(0, 20)]
        public int Width
        {
            get
            {
                return mark.Width;
            }
            set
            {
                mark.Width = value;
                OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Visibility")]
        public bool Visibility
        {
            get
            {
                return mark.Visible;
            }
            set
            {
                mark.Visible = value;
                OnPropertyChanged("Visibility");
            }
        }

        /// <summary>
        /// The only property here that notifies under its own name, "Closed".
        /// </summary>
        [Category("General")]
        public bool Closed
        {
            get
            {
                return this.mark.IsClosed;
            }
            set
            {
                this.mark.IsClosed = value;
                OnPropertyChanged("Closed");
            }
        }

        [Category("General")]
        [DisplayName("Cap Style")]
        public ImGearARTCapStyle CapStyle
        {
            get
            {
                return mark.CapStyle;
            }
            set 
            {
                mark.CapStyle = value;
                OnPropertyChanged("Visibility");
            }
        }

        [Category("General")]
        [DisplayName("Join Style")]
        public ImGearARTJoinStyle JoinStyle
        {
            get
            {
                return this.mark.JoinStyle;
            }
            set
            {
                this.mark.JoinStyle = value;
                this.OnPropertyChanged("Visibility");
            }
        }

        #region Start Point And End Point

        /// <summary>
        /// Head settings for the first point; the 0 to 100 length and 0 to 180 angle ranges are
        /// declared only by the attributes.
        /// </summary>
        [Category("Start Point")]
        [DisplayName("Length")]
        [MinMaxValue(0, 100)]
        public int StartLength
        {
            get
            {
                return mark.StartHeadLength;
            }
            set 
            {
                mark.StartHeadLength = value;
                OnPropertyChanged();
            }
        }

        [Category("Start Point")]
        [DisplayName("Angle")]
        [MinMaxValue(0, 180)]
        public int StartAngle
        {
            get
            {
                return mark.StartHeadAngle;
            }
            // Angle goes to the mark unchecked.
            set
            {
                mark.StartHeadAngle = value;
                OnPropertyChanged();
            }
        }

        [Category("Start Point")]
        [DisplayName("Type")]
        public ImGearARTLineHeadType StartType
        {
            get
            {
                return mark.StartHeadType;
            }
            set
            {
                mark.StartHeadType = value;
                OnPropertyChanged("Visibility");
            }
        }

        /// <summary>
        /// The end head mirrors the start head with the same declared ranges and the same unchecked
        /// setters.
        /// </summary>
        [Category("End Point")]
        [DisplayName("Length")]
        [MinMaxValue(0, 100)]
        public int EndLength
        {
            get
            {
                return mark.EndHeadLength;
            }
            set
            {
                mark.EndHeadLength = value;
                OnPropertyChanged();
            }
        }

        [Category("End Point")]
        [DisplayName("Angle")]
        [MinMaxValue(0, 180)]
        public int EndAngle
        {
            get
            {
                return mark.EndHeadAngle;
            }
            set
            {
                mark.EndHeadAngle = value;
                OnPropertyChanged();
            }
        }

        [Category("End Point")]
        [DisplayName("Type")]
        public ImGearARTLineHeadType EndType
        {
            get
            {
                return mark.EndHeadType;
            }
            // Type changes notify under "Visibility", like the other enumeration-valued setters.
            set
            {
                mark.EndHeadType = value;
                OnPropertyChanged("Visibility");
            }
        }
        #endregion Start Point And End Point
    }

    /// <summary>
    /// Wraps a line mark with the polyline wrapper's color, style, width, cap and end-head
    /// properties, but without join style or closing.
    /// </summary>
    internal sealed class PropertyWrapperLine : ArtMarkPropertyWrapper
    {
        ImGearARTLine mark;
        /// <summary>
        /// The cast throws InvalidCastException when the given mark is not a line; there is no
        /// border to set up.
        /// </summary>
        public PropertyWrapperLine( ImGearARTMark mark, IImGearResolution res )
        {
            this.resolution = res;
            this.untypedMark = mark;

            this.mark = (ImGearARTLine)mark;
            this.MarkTypeName = "Line";
        }

        [Category("General")]
        [MinMaxValue(0, 255)]
        public int Opacity
        {
            get
            {
                return mark.Opacity;
            }
            set
            {
                mark.Opacity = value;
                OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Highlight")]
        public bool Highlight
        {
            get
            {
                return mark.IsHighlighter;
            }
            set
            {
                mark.IsHighlighter = value;
                OnPropertyChanged("Visibility");
            }
        }

        /// <summary>
        /// Read through .Value, which holds whenever the mark's color is not null; written from a
        /// non-null color, so the setter's conversion always yields a quad.
        /// </summary>
        [Category("General")]
        [DisplayName("Color")]
        public WPFColor Color
        {
            get
            {
                return ToWPFColor(mark.Color).Value;
            }
            set
            {
                mark.Color = ToImGearColor(value).Value;
                OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Head Fill Color")]
        public WPFColor? HeadFillColor
        {
            get
            {
                return ToWPFColor(mark.HeadFillColor);
            }
            set
            {
                mark.HeadFillColor = ToImGearColor(value);
                OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Style")]
        public ImGearARTPenStyle Style
        {
            get
            {
                return mark.Style;
            }
            set
            {
                mark.Style = value;
                OnPropertyChanged("Visibility");
            }
        }

        [Category("General")]
        [DisplayName("Cap Style")]
        public ImGearARTCapStyle CapStyle
        {
            get
            {
                return mark.CapStyle;
            }
            set
            {
                mark.CapStyle = value;
                OnPropertyChanged("Visibility");
            }
        }

        /// <summary>
        /// The declared width range is 0 to 10 here, against 0 to 20 on the polyline wrapper;
        /// neither setter enforces it.
        /// </summary>
        [Category("General")]
        [MinMaxValue(0, 10)]
        public int Width
        {
            get
            {
                return mark.Width;
            }
            set
            {
                mark.Width = value;
                OnPropertyChanged();
            }
        }

        [Category("General")]
        [DisplayName("Visibility")]
        public bool Visibility
        {
            get
            {
                return mark.Visible;
            }
            set
            {
                mark.Visible = value;
                OnPropertyChanged("Visibility");
            }
        }

        #region Start Point And End Point

        /// <summary>
        /// Start-head length within the declared 0 to 100 is not checked here; any integer reaches
        /// the mark.
        /// </summary>
        [Category("Start Point")]
        [DisplayName("Length")]
        [MinMaxValue(0, 100)]
        public int StartLength
        {
            get
            {
                return mark.StartHeadLength;
            }
            set
            {
                mark.StartHeadLength = value;
                OnPropertyChanged();

            }
        }

        [Category("Start Point")]
        [DisplayName("Angle")]
        [MinMaxValue(0, 180)]
        public int StartAngle
        {
            get
            {
                return mark.StartHeadAngle;
            }
            // The 0 to 180 range is only declared by the attribute.
            set
            {
                mark.StartHeadAngle = value;
                OnPropertyChanged();
            }
        }

        [Category("Start Point")]
        [DisplayName("Type")]
        public ImGearARTLineHeadType StartType
        {
            get
            {
                return mark.StartHeadType;
            }
            set
            {
                mark.StartHeadType = value;
                OnPropertyChanged("Visibility");
            }
        }

        /// <summary>
        /// End-head length mirrors the start head: declared 0 to 100, passed through unchecked.
        /// </summary>
        [Category("End Point")]
        [DisplayName("Length")]
        [MinMaxValue(0, 100)]
        public int EndLength
        {
            get
            {
                return mark.EndHeadLength;
            }
            set
            {
                mark.EndHeadLength = value;
                OnPropertyChanged();
            }
        }

        [Category("End Point")]
        [DisplayName("Angle")]
        [MinMaxValue(0, 180)]
        public int EndAngle
        {
            get
            {
                return mark.EndHeadAngle;
            }
            set
            {
                mark.EndHeadAngle = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Type changes on either head notify under "Visibility", not "EndType".
        /// </summary>
        [Category("End Point")]
        [DisplayName("Type")]
        public ImGearARTLineHeadType EndType
        {
            get
            {
                return mark.EndHeadType;
            }
            set
            {
                mark.EndHeadType = value;
                OnPropertyChanged("Visibility");
            }
        }
        #endregion Start Point And End Point
    }
}
