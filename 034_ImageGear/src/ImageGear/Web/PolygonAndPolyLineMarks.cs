/*
 * Holds polygon and polyline annotation marks and converts them between four forms: ImGear ART XML
 * objects, live ImGearARTPolygon and ImGearARTPolyline marks, a SortedList of decoded string
 * lists, and text appended to a StringBuilder. Each class has a parameterless constructor with
 * defaults and one constructor per incoming form, plus three overrides that go the other way: OB
 * appends text, MB builds the XML object and NB builds the ART mark. Constructors fill private
 * fields and inherited border, opacity, visibility, id and bounds fields, and the overrides read
 * them back, rounding the float point coordinates to integers on export. A missing fill color, and
 * for polygons a missing border color, becomes "Black" with its visibility flag false, and the
 * exports leave a fill out whenever its flag is false.
 */
#region Using directive
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Text;
using System.Drawing;
using System.Globalization;

using XmlSchema = ImageGear.ART.XML;
using ImGearCoreNS = ImageGear.Core;
using ImageGear.ART;
using ImageGear.ART.XML;
using System.Windows;
#endregion

using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;
using GlobalMarkType = ImageGear.Web.MarkType;

namespace ImageGear.Web
{
    /// <summary>
    /// Polygon Mark
    /// </summary>
    [KnownType(typeof(PolygonMark))]
    [DataContract]
    public class PolygonMark : AnnotationMark
    {
        #region Member variables

        /// <summary>
        /// Color text produced by ColorCtrl.ToString or taken as given from the decoded list; MB
        /// and NB turn it back into red, green and blue bytes with
        /// ColorCtrl.GetComponentsFromWebColor, and OB writes it lowercased.
        /// </summary>
        private string m_fillColor;
        /// <summary>
        /// Vertices kept as floats; MB and NB round each coordinate to an int when exporting, so
        /// fractional positions do not survive the XML or ART forms.
        /// </summary>
        private PointF[] m_points;
        /// <summary>
        /// Controls only whether MB writes a Border element; NB builds the ART polygon from
        /// m_borderColor whatever this flag holds.
        /// </summary>
        private bool m_visibleBorderColor;

        /// <summary>
        /// When false, MB omits FillColor and NB uses the border-only ImGearARTPolygon constructor,
        /// so the fill color is kept here but not exported.
        /// </summary>
        private bool m_fillColorVisible;

        /// <summary>
        /// Kept as a plain int so the XML and list forms carry it as a number; NB casts it to
        /// ImGearARTFillRule.
        /// </summary>
        private int m_fillRule;

        #endregion Member variables

        #region Constructors

        /// <summary>
        /// Sets the defaults shared with the SortedList constructor; m_points is not assigned here
        /// and stays null until the Points property is set.
        /// </summary>
        internal PolygonMark()
            : base(MarkType.Polygon)
        {
            m_fillColorVisible = true;
            m_fillColor = "MistyRose";
            m_visibleBorderColor = true;
            m_fillRule = 0;
        }

        /// <summary>
        /// Create a polygon graphic mark from polygon XML data
        /// </summary>
        /// <param name="markObjectXML">The mark object in XML format</param>
        internal PolygonMark(ImGearARTMarkObjectXML markObjectXML)
            : base(MarkType.Polygon)
        {
            // The cast requires Item to be an ImGearARTPolygonXML; any other item type throws
            // InvalidCastException before any field is set.
            ImGearARTPolygonXML polygonXML = (ImGearARTPolygonXML)markObjectXML.Item;
            // create the mark bounds
            if (polygonXML.Bounds != null)
            {
                // With no Bounds element, SetBoundsData is not called and the bounds keep whatever
                // the base constructor left.
                SetBoundsData(polygonXML.Bounds.X, polygonXML.Bounds.Y, polygonXML.Bounds.Width, polygonXML.Bounds.Height);
            }
            // create the Border and set the fields accordingly
            if (polygonXML.Border != null)
            {
                // A Border element without a Color is handled like no Border at all, so width and
                // style from the XML are dropped in that case.
                if (polygonXML.Border.Color != null)
                {
                    m_visibleBorderColor = true;

                    // ColorCtrl.ToString joins the three components into the color text that MB
                    // and NB later split again with GetComponentsFromWebColor.
                    m_borderColor = ColorCtrl.ToString(polygonXML.Border.Color.Red,
                                                       polygonXML.Border.Color.Green,polygonXML.Border.Color.Blue);
                    m_borderWidth = polygonXML.Border.Width;
                    // The integer style is cast straight to PenStyle, and NB casts it on to
                    // ImGearARTPenStyle, so the numeric value passes through unchanged.
                    m_borderStyle = (PenStyle)polygonXML.Border.Style;
                }
                else
                {
                    // Fallback for a Color-less border: "Black", width 0 and a hidden border, so
                    // MB writes no Border element for this mark.
                    m_borderColor = "Black";
                    m_borderWidth = 0;
                    m_visibleBorderColor = false;
                    m_borderStyle = PenStyle.Solid;
                }
            }
            else
            {
                m_borderColor = "Black";
                m_borderWidth = 0;
                m_visibleBorderColor = false;
                m_borderStyle = PenStyle.Solid;
            }
            // set the fill color
            if (polygonXML.FillColor != null)
            {
                // A present FillColor makes the fill visible; MB then writes it back, so an XML
                // round trip keeps both the color and the flag.
                m_fillColor = ColorCtrl.ToString(polygonXML.FillColor.Red, polygonXML.FillColor.Green, polygonXML.FillColor.Blue);
                m_fillColorVisible = true;
            }
            else
            {
                // Without FillColor the mark gets "Black" and a hidden fill; MB omits FillColor
                // again, so reading back the exported XML yields the same state.
                m_fillColor = "Black";
                m_fillColorVisible = false;
            }
            // set the opacity
            m_opacity = polygonXML.Opacity;
            m_visible = polygonXML.Mark.Visible;
            // The fill rule is copied as an integer without range checking.
            m_fillRule = polygonXML.FillRule;
            // set the id
            m_id = markObjectXML.ID.ToString(CultureInfo.InvariantCulture);
            // create the points
            int numPoints = polygonXML.Points.Length;
            // The vertex array is sized from the XML list; an empty list gives an empty array, and
            // a missing Points list throws when Length is read.
            m_points = new System.Drawing.PointF[numPoints];
            for (int i = 0; i < numPoints; i++)
            {
                // Each XML coordinate is cast to float, so the XML point (3, 7) becomes
                // PointF(3.0, 7.0).
                System.Drawing.PointF point = new System.Drawing.PointF((float)polygonXML.Points[i].X, (float)polygonXML.Points[i].Y);
                m_points[i] = point;
            }
        }

        /// <summary>
        /// Create a polygon graphic mark from ImGearARTPolygon information
        /// </summary>
        /// <param name="artPolygon">The artPolygon to obtain data from</param>
        internal PolygonMark(ImGearARTPolygon artPolygon)
            : base(MarkType.Polygon)
        {
            // set the bounds for the mark
            SetBoundsData(artPolygon.Bounds.Left, artPolygon.Bounds.Top, artPolygon.Bounds.Width, artPolygon.Bounds.Height);
            // set the border field
            if (artPolygon.Border != null)
            {
                if (artPolygon.Border.Color != null)
                {
                    m_visibleBorderColor = true;
                    // Same color conversion as the XML path, reading the live mark's Border.Color
                    // components.
                    m_borderColor = ColorCtrl.ToString(artPolygon.Border.Color.Red, artPolygon.Border.Color.Green, artPolygon.Border.Color.Blue);
                    m_borderWidth = artPolygon.Border.Width;
                    m_borderStyle = (PenStyle)artPolygon.Border.Style;
                }
                else
                {
                    m_borderColor = "Black";
                    m_borderWidth = 0;
                    m_visibleBorderColor = false;
                    m_borderStyle = PenStyle.Solid;
                }
            }
            else
            {
                m_borderColor = "Black";
                m_borderWidth = 0;
                m_visibleBorderColor = false;
                m_borderStyle = PenStyle.Solid;
            }
            // set the fill color
            if (artPolygon.FillColor != null)
            {
                m_fillColor = ColorCtrl.ToString(artPolygon.FillColor.Red, artPolygon.FillColor.Green, artPolygon.FillColor.Blue);
                m_fillColorVisible = true;
            }
            else
            {
                // As in the XML constructor, a missing fill gives "Black" with the fill hidden.
                m_fillColor = "Black";
                m_fillColorVisible = false;
            }
            // set the opacity field
            m_opacity = artPolygon.Opacity;
            // set the visible field
            m_visible = artPolygon.Visible;
            // set the fill rule field
            m_fillRule = (int)artPolygon.FillRule;
            // set the id field
            m_id = artPolygon.Id.ToString();
            // set the userdata field
            m_userdata = artPolygon.UserData;
            // get the collection of points
            ReadOnlyCollection<ImageGear.Core.ImGearPoint> points = artPolygon.SelectionPoints;
            // The mark's SelectionPoints serve as the vertex list; a count of zero leaves an empty
            // array.
            int numPoints = points.Count;
            m_points = new System.Drawing.PointF[numPoints];
            for (int i = 0; i < numPoints; i++)
            {
                System.Drawing.PointF point = new System.Drawing.PointF((float)points[i].X, (float)points[i].Y);
                m_points[i] = point;
            }
        }

        /// <summary>
        /// Create a polygon graphic mark from a hastable of data information
        /// </summary>
        /// <param name="simplyDecodedMark">The hashtable used to obtain data from</param>
        internal PolygonMark(SortedList simplyDecodedMark)
            : base(MarkType.Polygon)
        {
            // Defaults are set before any parsing, so each key missing from the list leaves its
            // default in place.
            m_fillColor = "MistyRose";
            m_visibleBorderColor = true;
            m_fillColorVisible = true;
            m_fillRule = 0;
            // get the base data
            SetBasicDataFromList(simplyDecodedMark);
            // get the points
            SetDataFromPointsList(simplyDecodedMark, out m_points);
            // Now set the polygon specific stuffs
            ArrayList outputs;
            // The list entry under StringCtrl.SystemDrawing holds the fill color; its first
            // element is stored as given and is only split into components later, by MB or NB.
            if (simplyDecodedMark.ContainsKey(StringCtrl.SystemDrawing))
            {
                outputs = (ArrayList)simplyDecodedMark[StringCtrl.SystemDrawing];
                m_fillColor = (string)outputs[0];
            }
            if (simplyDecodedMark.ContainsKey(StringCtrl.VisibleColor))
            {
                outputs = (ArrayList)simplyDecodedMark[StringCtrl.VisibleColor];
                // The value is lowercased and trimmed before comparing to StringCtrl.True; any
                // other text, including an empty string, sets the border to hidden.
                if (((string)outputs[0]).ToLower(CultureInfo.InvariantCulture).Trim() == StringCtrl.True)
                {
                    m_visibleBorderColor = true;
                }
                else
                {
                    m_visibleBorderColor = false;
                }
            }
            if (simplyDecodedMark.ContainsKey(StringCtrl.FillColorVisible))
            {
                outputs = (ArrayList)simplyDecodedMark[StringCtrl.FillColorVisible];
                // Same rule as the border flag: for example " TRUE " lowercases and trims to
                // "true" before the comparison.
                if (((string)outputs[0]).ToLower(CultureInfo.InvariantCulture).Trim() == StringCtrl.True)
                {
                    m_fillColorVisible = true;
                }
                else
                {
                    m_fillColorVisible = false;
                }
            }
            if (simplyDecodedMark.ContainsKey(StringCtrl.FillRule))
            {
                outputs = (ArrayList)simplyDecodedMark[StringCtrl.FillRule];
                int val;
                // TryParse sets val to 0 when parsing fails, so text such as "abc" yields fill
                // rule 0, the same as the default.
                int.TryParse((string)outputs[0], out val);
                m_fillRule = val;
            }
        }

        #endregion Constructors

        #region Public properties

        /// <summary>
        /// Gets and sets FillColor
        /// </summary>
        [DataMember(Name = "fc")]
        public string FillColor
        {
            get { return m_fillColor; }
            set { m_fillColor = value; }
        }

        /// <summary>
        /// Gets and sets The Array of Points 
        /// </summary>
        [DataMember(Name = "p")]
        public PointF[] Points
        {
            // Returns the stored array itself, not a copy, so editing its elements changes the
            // mark's vertices directly.
            get { return m_points; }
            set { m_points = value; }
        }

        /// <summary>
        /// Gets and sets the indicator of VisibleBorderColor.
        /// </summary>
        [DataMember(Name = "lv")]
        public bool VisibleBorderColor
        {
            get { return m_visibleBorderColor; }
            set { m_visibleBorderColor = value; }
        }

        /// <summary>
        /// Gets and sets the indicator of FillColorVisible.
        /// </summary>
        [DataMember(Name = "fv")]
        public bool FillColorVisible
        {
            get { return m_fillColorVisible; }
            set { m_fillColorVisible = value; }
        }

        /// <summary>
        /// Gets and sets FillRule
        /// </summary>
        [DataMember(Name = "fr")]
        public int FillRule
        {
            // Accepts any integer; NB casts it to ImGearARTFillRule without checking the range.
            get { return m_fillRule; }
            set { m_fillRule = value; }
        }

        #endregion Public properties

        #region Internal methods

        /// <summary>
        /// Fills data from the internal data into an XmlTextWriter element
        /// </summary>
        /// <param name="stringBuilder">The stringBuilder to put the data into</param>
        internal override void OB(ref StringBuilder stringBuilder)
        {
            // Appends the type header first, then the base data via base.OB, then the polygon
            // fields, and the points last through FillPointData.
            stringBuilder.AppendFormat(StringCtrl.MarkAndType, GlobalMarkType.Polygon, typeof(PolygonMark).Namespace.ToString());
            base.OB(ref stringBuilder);

            // bool.ToString gives "True" or "False"; lowercasing makes "true" or "false", which is
            // the case the SortedList constructor compares against after its own lowercasing.
            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, StringCtrl.VisibleBorderColor, m_visibleBorderColor.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture));
            // m_fillColor must be non-null here because ToLower is called on it.
            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, StringCtrl.FillColor, m_fillColor.ToLower(CultureInfo.InvariantCulture));
            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, StringCtrl.FillColorVisible, m_fillColorVisible.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture));
            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, StringCtrl.FillRule, m_fillRule.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture));

            // Points are appended after the scalar fields, using m_points as it stands.
            this.FillPointData(ref stringBuilder, m_points);
        }

        /// <summary>
        /// Convert mark from internal to ImGearARTMarkObject used for XML interop
        /// </summary>
        /// <returns>ImGearARTMarkObjectXML</returns>
        internal override ImGearARTMarkObjectXML MB()
        {
            // Starts from the base XML object and adds the polygon item and element choice to it.
            ImGearARTMarkObjectXML xmlMark = base.MB();
            xmlMark.ItemElementName = ItemChoiceType.POLYGON;
            ImGearARTPolygonXML polygonXML = new ImGearARTPolygonXML();
            // With the border hidden no Border is written, and the XML constructor then reads the
            // mark back with m_visibleBorderColor false.
            if (m_visibleBorderColor)
            {
                polygonXML.Border = this.GetBorderData();
            }
            // A hidden fill or a null color writes no FillColor; a hidden "red" fill therefore
            // reads back from this XML as "Black" with the fill still hidden.
            if (m_fillColorVisible && m_fillColor != null)
            {
                polygonXML.FillColor = new ImGearARTXMLrgb();
                // Bytes 0, 1 and 2 of the returned array are used as red, green and blue.
                byte[] colors = ColorCtrl.GetComponentsFromWebColor(m_fillColor);
                polygonXML.FillColor.Red = colors[0];
                polygonXML.FillColor.Green = colors[1];
                polygonXML.FillColor.Blue = colors[2];
            }

            polygonXML.Bounds = this.GetBoundsData();
            // m_points must be non-null here; its length sets the size of the XML point list.
            polygonXML.Points = new ImGearARTXMLpoint[m_points.Length];
            for (int i = 0; i < m_points.Length; i++)
            {
                ImGearARTXMLpoint xPoint = new ImGearARTXMLpoint();
                PointF point = m_points[i];
                // Convert.ToInt32 on a float rounds to the nearest integer, with ties to even:
                // 10.5 becomes 10 and 11.5 becomes 12; NaN or values outside the int range throw
                // OverflowException.
                xPoint.X = Convert.ToInt32(point.X);
                xPoint.Y = Convert.ToInt32(point.Y);
                polygonXML.Points[i] = xPoint;
            }

            polygonXML.Mark = new ImGearARTMarkXML();
            polygonXML.Mark.Visible = m_visible;
            polygonXML.Mark.Type = 604;
            polygonXML.Mark.UserData = string.Empty;

            // Opacity is converted with Convert.ToInt32, so any fractional part is rounded the
            // same way as the points.
            polygonXML.Opacity = Convert.ToInt32(m_opacity);
            polygonXML.FillRule = m_fillRule;
            xmlMark.Item = polygonXML;

            return xmlMark;
        }

        /// <summary>
        /// Convert mark from internal to ImGearART type Art Annotations
        /// </summary>
        /// <returns>ImGearARTMark</returns>
        internal override ImGearARTMark NB()
        {
            // Builds the ART polygon from the stored fields; the border color, style and width are
            // always applied, and one opacity value serves both fill and border.
            ImGearARTPolygon polygon = null;
            ImGearCoreNS.ImGearRGBQuad rgbColorBorder, rgbColorFill;
            ImGearARTPenStyle imGearArtPenStyleBorder;
            int widthBorder = 0;
            int opacityFill = 0;
            // The single stored opacity is used for the fill as well, so the two cannot differ.
            int opacityBorder = Convert.ToInt32(m_opacity);
            opacityFill = opacityBorder;
            PenStyle borderStyle = m_borderStyle;
            imGearArtPenStyleBorder = (ImGearARTPenStyle)borderStyle;
            // m_borderColor is parsed before the points are converted, so it must be valid color
            // text even when the border is hidden.
            byte[] rgb = ColorCtrl.GetComponentsFromWebColor(m_borderColor);
            rgbColorBorder = new ImGearCoreNS.ImGearRGBQuad((int)rgb[0], (int)rgb[1], (int)rgb[2]);
            widthBorder = Convert.ToInt32(m_borderWidth);
            // The vertices are rounded the same way as in MB, ties to even, before either polygon
            // constructor is called.
            ImGearCoreNS.ImGearPoint[] points = new ImGearCoreNS.ImGearPoint[m_points.Length];
            for (int i = 0; i < m_points.Length; i++)
            {
                points[i].X = Convert.ToInt32(m_points[i].X);
                points[i].Y = Convert.ToInt32(m_points[i].Y);
            }
            // Three cases: a visible fill with a color uses the constructor that takes fill and
            // opacity; a visible fill without a color and a hidden fill both use the border-only
            // constructor.
            if (m_fillColorVisible)
            {
                if (m_fillColor != null)
                {
                    rgb = ColorCtrl.GetComponentsFromWebColor(m_fillColor);
                    rgbColorFill = new ImGearCoreNS.ImGearRGBQuad((int)rgb[0], (int)rgb[1], (int)rgb[2]);
                    polygon = new ImGearARTPolygon(points, rgbColorFill, rgbColorBorder, imGearArtPenStyleBorder, widthBorder, opacityFill);
                }
                else
                {
                    // A visible fill with a null color falls back to the border-only polygon, as
                    // if the fill were hidden.
                    polygon = new ImGearARTPolygon(points, rgbColorBorder, imGearArtPenStyleBorder, widthBorder);
                    // This constructor takes no opacity, so it is assigned afterwards; without
                    // this line the polygon would keep the constructor's own opacity.
                    polygon.Opacity = opacityFill;
                }
            }
            else
            {
                polygon = new ImGearARTPolygon(points, rgbColorBorder, imGearArtPenStyleBorder, widthBorder);
                polygon.Opacity = opacityFill;
            }
            polygon.Visible = m_visible;
            // Casting an int to an enum never fails in C#, so values outside ImGearARTFillRule
            // pass through unchanged.
            ImGearARTFillRule fr = (ImGearARTFillRule)m_fillRule;
            polygon.FillRule = fr;
            return polygon;
        }
        #endregion Internal methods
    }

    /// <summary>
    /// PolyLine Mark
    /// </summary>
    [KnownType(typeof(PolyLineMark))]
    [DataContract]
    public class PolyLineMark : AnnotationMark
    {
        #region Member variables
        /// <summary>
        /// Vertices as floats; MB and NB round them to ints on export.
        /// </summary>
        private PointF[] m_points;
        /// <summary>
        /// Whether the polyline is closed; it is passed to ImGearARTPolyline and written as Closed
        /// in the XML.
        /// </summary>
        private bool m_isClosed;
        /// <summary>
        /// No method in this class reads or writes this field.
        /// </summary>
        private bool m_visibleBorderColor;
        /// <summary>
        /// The head angles and lengths are doubles here, but MB and NB round them to ints; for
        /// example 15.5 becomes 16.
        /// </summary>
        private double m_endHeadAngle;
        private double m_endHeadLength;
        private LineHeadType m_endHeadType;
        /// <summary>
        /// Used as the polyline's FillColor in the XML form and as the fill color passed to
        /// ImGearARTPolyline in NB.
        /// </summary>
        private string m_headFillColor;
        private double m_startHeadAngle;
        private double m_startHeadLength;
        private LineHeadType m_startHeadType;
        /// <summary>
        /// Gates m_headFillColor: when false, MB writes no FillColor and NB uses the constructor
        /// without a fill color.
        /// </summary>
        private bool m_fillColorVisible;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PolyLineMark"/> class.
        /// </summary>
        internal PolyLineMark()
            : base(MarkType.Polyline)
        {
            // Only the closed flag is set; angles and lengths stay 0, the head fill color and
            // points stay null, and the fill flag stays false.
            m_isClosed = false;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="PolyLineMark"/> class using data XML (ImGearARTMarkObjectXML).
        /// </summary>
        /// <param name="markObjectXML">The data XML (ImGearArtMarkObjectXML).</param>
        internal PolyLineMark(ImGearARTMarkObjectXML markObjectXML)
            : base(MarkType.Polyline)
        {
            // Item must be an ImGearARTPolylineXML, or the cast throws InvalidCastException.
            ImGearARTPolylineXML polylineXML = (ImGearARTPolylineXML)markObjectXML.Item;

            if (polylineXML.Bounds != null)
            {
                SetBoundsData(polylineXML.Bounds.X, polylineXML.Bounds.Y, polylineXML.Bounds.Width, polylineXML.Bounds.Height);
            }

            // Line and its Color, and later StartHead and EndHead, are read without null checks,
            // so the XML must contain all of them.
            m_borderColor = ColorCtrl.ToString(polylineXML.Line.Color.Red,
                                               polylineXML.Line.Color.Green,polylineXML.Line.Color.Blue);
            m_borderWidth = polylineXML.Line.Width;
            m_borderStyle = (PenStyle)polylineXML.Line.Style;

            m_opacity = polylineXML.Opacity;
            m_visible = polylineXML.Mark.Visible;
            m_id = markObjectXML.ID.ToString(CultureInfo.InvariantCulture);

            int numPoints = polylineXML.Points.Length;
            m_points = new System.Drawing.PointF[numPoints];
            for (int i = 0; i < numPoints; i++)
            {
                System.Drawing.PointF point = new System.Drawing.PointF((float)polylineXML.Points[i].X, (float)polylineXML.Points[i].Y);
                m_points[i] = point;
            }
            // The integer head angles and lengths from the XML widen to double, and the type ints
            // are cast to LineHeadType unchanged.
            m_startHeadAngle = polylineXML.StartHead.Angle;
            m_startHeadLength = polylineXML.StartHead.Length;
            m_startHeadType = (LineHeadType)polylineXML.StartHead.Type;
            m_endHeadAngle = polylineXML.EndHead.Angle;
            m_endHeadLength = polylineXML.EndHead.Length;
            m_endHeadType = (LineHeadType)polylineXML.EndHead.Type;
            m_isClosed = polylineXML.Closed;
            // A FillColor element makes the head fill visible; otherwise the head fill becomes
            // "Black" and is hidden.
            if (polylineXML.FillColor != null)
            {
                m_headFillColor = ColorCtrl.ToString(polylineXML.FillColor.Red,
                                                     polylineXML.FillColor.Green, polylineXML.FillColor.Blue);
                m_fillColorVisible = true;
            }
            else
            {
                m_headFillColor = "Black";
                m_fillColorVisible = false;
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="PolyLineMark"/> class using the ImGearArtPolyline.
        /// </summary>
        /// <param name="artPolyLine">The ImGearArPolyline.</param>
        internal PolyLineMark(ImGearARTPolyline artPolyLine)
            : base(MarkType.Polyline)
        {
            // Bounds come from the mark's Left, Top, Width and Height.
            SetBoundsData(artPolyLine.Bounds.Left, artPolyLine.Bounds.Top, artPolyLine.Bounds.Width, artPolyLine.Bounds.Height);

            // The line color is read from the mark itself, not from a Border object as in the
            // polygon path.
            m_borderColor = ColorCtrl.ToString(artPolyLine.Color.Red,
                                               artPolyLine.Color.Green,
                                               artPolyLine.Color.Blue);
            m_borderWidth = artPolyLine.Width;
            m_borderStyle = (PenStyle)artPolyLine.Style;

            m_opacity = artPolyLine.Opacity;
            m_visible = artPolyLine.Visible;

            m_id = artPolyLine.Id.ToString();
            m_userdata = artPolyLine.UserData;
            // SelectionPoints serve as the vertex list, as for polygons.
            ReadOnlyCollection<ImageGear.Core.ImGearPoint> points = artPolyLine.SelectionPoints;
            int numPoints = points.Count;
            m_points = new System.Drawing.PointF[numPoints];
            for (int i = 0; i < numPoints; i++)
            {
                System.Drawing.PointF point = new System.Drawing.PointF(points[i].X, (float)points[i].Y);
                m_points[i] = point;
            }
            m_startHeadAngle = artPolyLine.StartHeadAngle;
            m_startHeadLength = artPolyLine.StartHeadLength;
            m_startHeadType = (LineHeadType)artPolyLine.StartHeadType;
            m_endHeadAngle = artPolyLine.EndHeadAngle;
            m_endHeadLength = artPolyLine.EndHeadLength;
            m_endHeadType = (LineHeadType)artPolyLine.EndHeadType;
            m_isClosed = artPolyLine.IsClosed;
            // A null HeadFillColor gives "Black" with the fill hidden, matching the XML
            // constructor.
            if (artPolyLine.HeadFillColor != null)
            {
                m_headFillColor = ColorCtrl.ToString(artPolyLine.HeadFillColor.Red,
                                                     artPolyLine.HeadFillColor.Green,
                                                     artPolyLine.HeadFillColor.Blue);
                m_fillColorVisible = true;
            }
            else
            {
                m_headFillColor = "Black";
                m_fillColorVisible = false;
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="PolyLineMark"/> class using data from a SortedList.
        /// </summary>
        /// <param name="simplyDecodedMark">The simplyDecodedMark SortedList.</param>
        internal PolyLineMark(SortedList simplyDecodedMark)
            : base(MarkType.Polyline)
        {
            // Defaults of 15 for angle, 25 for length and no heads apply to any key missing from
            // the list; the head fill starts visible with StringCtrl.SystemDrawingDefaultColor.
            m_isClosed = false;
            m_startHeadAngle = 15;
            m_startHeadLength = 25;
            m_startHeadType = LineHeadType.None;
            m_endHeadLength = 25;
            m_endHeadAngle = 15;
            m_endHeadType = LineHeadType.None;
            m_headFillColor = StringCtrl.SystemDrawingDefaultColor;
            m_fillColorVisible = true;


            // get the base data
            this.SetBasicDataFromList(simplyDecodedMark);


            // get the points
            this.SetDataFromPointsList(simplyDecodedMark, out m_points);

            // set the PolyLine specific stuff
            ArrayList outputs;
            if (simplyDecodedMark.ContainsKey(StringCtrl.Closed))
            {
                outputs = (ArrayList)simplyDecodedMark[StringCtrl.Closed];
                // The value is lowercased and trimmed before the comparison, so any text other
                // than StringCtrl.True leaves the line open.
                if (((string)outputs[0]).ToLower(CultureInfo.InvariantCulture).Trim() == StringCtrl.True)
                {
                    m_isClosed = true;
                }
                else
                {
                    m_isClosed = false;
                }

            }


            if (simplyDecodedMark.ContainsKey(StringCtrl.FillColorVisible))
            {
                outputs = (ArrayList)simplyDecodedMark[StringCtrl.FillColorVisible];
                if (((string)outputs[0]).ToLower(CultureInfo.InvariantCulture).Trim() == StringCtrl.True)
                {
                    m_fillColorVisible = true;
                }
                else
                {
                    m_fillColorVisible = false;
                }
            }

            if (simplyDecodedMark.ContainsKey(StringCtrl.StartHeadAngle))
            {
                outputs = (ArrayList)simplyDecodedMark[StringCtrl.StartHeadAngle];
                // Parse_Double is passed 15, the same value as this constructor's default angle.
                m_startHeadAngle = ImGearService.Parse_Double((string)outputs[0], 15);
            }

            if (simplyDecodedMark.ContainsKey(StringCtrl.StartHeadLength))
            {
                outputs = (ArrayList)simplyDecodedMark[StringCtrl.StartHeadLength];
                // Parse_Double is passed 25, the same value as the default length.
                m_startHeadLength = ImGearService.Parse_Double((string)outputs[0], 25);
            }

            if (simplyDecodedMark.ContainsKey(StringCtrl.StartHeadType))
            {
                outputs = (ArrayList)simplyDecodedMark[StringCtrl.StartHeadType];
                int val;
                // A failed TryParse leaves val at 0, which is then cast to LineHeadType; the cast
                // accepts any integer.
                int.TryParse((string)outputs[0], out val);
                m_startHeadType = (LineHeadType)val;
            }

            if (simplyDecodedMark.ContainsKey(StringCtrl.EntHeadAngle))
            {
                outputs = (ArrayList)simplyDecodedMark[StringCtrl.EntHeadAngle];
                // The end head angle is read like the start head angle, with 15 passed to
                // Parse_Double.
                m_endHeadAngle = ImGearService.Parse_Double((string)outputs[0], 15);
            }

            if (simplyDecodedMark.ContainsKey(StringCtrl.EntHeadLength))
            {
                outputs = (ArrayList)simplyDecodedMark[StringCtrl.EntHeadLength];
                m_endHeadLength = ImGearService.Parse_Double((string)outputs[0], 25);
            }

            if (simplyDecodedMark.ContainsKey(StringCtrl.EndHeadType))
            {
                outputs = (ArrayList)simplyDecodedMark[StringCtrl.EndHeadType];
                int val;
                int.TryParse((string)outputs[0], out val);
                // Same parsing as the start head type: unparsable text gives 0.
                m_endHeadType = (LineHeadType)val;
            }

            if (simplyDecodedMark.ContainsKey(StringCtrl.HeadFillColor))
            {
                outputs = (ArrayList)simplyDecodedMark[StringCtrl.HeadFillColor];
                // The head fill color is stored as given; it is split into components only when MB
                // or NB runs.
                m_headFillColor = (string)outputs[0];
            }
        }

        #endregion

        #region Public properties
        /// <summary>
        /// Gets and sets The Array of Points 
        /// </summary>
        [DataMember(Name = "p")]
        public PointF[] Points
        {
            // Returns the stored array itself, not a copy.
            get { return m_points; }
            set { m_points = value; }
        }

        /// <summary>
        /// Gets and sets the IsClosed indicator
        /// </summary>
        [DataMember(Name = "ic")]
        public bool IsClosed
        {
            get { return m_isClosed; }
            set { m_isClosed = value; }
        }

        /// <summary>
        /// Gets and sets the EndHeadAngle
        /// </summary>
        [DataMember(Name = "eha")]
        public double EndHeadAngle
        {
            get { return m_endHeadAngle; }
            set { m_endHeadAngle = value; }
        }

        /// <summary>
        /// Gets and sets the EndHeadLength
        /// </summary>
        [DataMember(Name = "ehl")]
        public double EndHeadLength
        {
            get { return m_endHeadLength; }
            set { m_endHeadLength = value; }
        }

        /// <summary>
        /// Gets and sets the EndHeadType
        /// </summary>
        [DataMember(Name = "eht")]
        public LineHeadType EndHeadType
        {
            get { return m_endHeadType; }
            set { m_endHeadType = value; }
        }

        /// <summary>
        /// Gets and sets HeadFillColor
        /// </summary>
        [DataMember(Name = "hfc")]
        public string HeadFillColor
        {
            get { return m_headFillColor; }
            set { m_headFillColor = value; }
        }

        /// <summary>
        /// Gets and sets StartHeadAngle
        /// </summary>
        [DataMember(Name = "sha")]
        public double StartHeadAngle
        {
            get { return m_startHeadAngle; }
            set { m_startHeadAngle = value; }
        }

        /// <summary>
        /// Gets and sets the StartHeadLength
        /// </summary>
        [DataMember(Name = "shl")]
        public double StartHeadLength
        {
            get { return m_startHeadLength; }
            set { m_startHeadLength = value; }
        }

        /// <summary>
        /// Gets and sets the StartHeadType
        /// </summary>
        [DataMember(Name = "sht")]
        public LineHeadType StartHeadType
        {
            get { return m_startHeadType; }
            set { m_startHeadType = value; }
        }

        /// <summary>
        /// Gets and sets the indicator of FillColorVisible.
        /// </summary>
        [DataMember(Name = "fv")]
        public bool FillColorVisible
        {
            get { return m_fillColorVisible; }
            set { m_fillColorVisible = value; }
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Appends the type header, the base data via base.OB, the closed flag, the head fields and
        /// the fill flag, then the points last.
        /// </summary>
        internal override void OB(ref StringBuilder stringBuilder)
        {
            stringBuilder.AppendFormat(StringCtrl.MarkAndType, GlobalMarkType.Polyline, typeof(PolyLineMark).Namespace.ToString());
            base.OB(ref stringBuilder);
            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, StringCtrl.IsClosed, m_isClosed.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture));

            // m_headFillColor must be non-null because ToLower is called on it; the parameterless
            // constructor leaves it null.
            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, StringCtrl.HeadFillColor, m_headFillColor.ToLower(CultureInfo.InvariantCulture));
            // Head types are written as their integer values, the form that int.TryParse in the
            // SortedList constructor reads.
            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, StringCtrl.StartHeadType, ((int)(m_startHeadType)).ToString(CultureInfo.InvariantCulture));
            // Doubles are formatted with the invariant culture, so 15.5 is written with a dot
            // whatever the server culture is.
            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, StringCtrl.StartHeadAngle, m_startHeadAngle.ToString(CultureInfo.InvariantCulture));

            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, StringCtrl.StartHeadLength, m_startHeadLength.ToString(CultureInfo.InvariantCulture));

            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, StringCtrl.EndHeadType, ((int)(m_endHeadType)).ToString(CultureInfo.InvariantCulture));
            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, StringCtrl.EndHeadAngle, m_endHeadAngle.ToString(CultureInfo.InvariantCulture));

            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, StringCtrl.EndHeadLength, m_endHeadLength.ToString(CultureInfo.InvariantCulture));
            stringBuilder.AppendFormat(CultureInfo.InvariantCulture, StringCtrl.FillColorVisible, m_fillColorVisible.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture));

            this.FillPointData(ref stringBuilder, m_points);

        }

        internal override ImGearARTMarkObjectXML MB()
        {
            ImGearARTMarkObjectXML xmlMark = base.MB();
            // The polyline is stored under the Polyline element choice, so it reads back as a
            // polyline.
            xmlMark.ItemElementName = ItemChoiceType.POLYLINE;
            ImGearARTPolylineXML polylineXML = new ImGearARTPolylineXML();
            // The head fill is written only when it is visible and non-null, using bytes 0, 1 and
            // 2 as red, green and blue.
            if (m_fillColorVisible && m_headFillColor != null)
            {
                polylineXML.FillColor = new ImGearARTXMLrgb();
                byte[] colors = ColorCtrl.GetComponentsFromWebColor(m_headFillColor);
                polylineXML.FillColor.Red = colors[0];
                polylineXML.FillColor.Green = colors[1];
                polylineXML.FillColor.Blue = colors[2];
            }
            polylineXML.Bounds = this.GetBoundsData();
            polylineXML.Closed = m_isClosed;
            polylineXML.EndHead = new ImGearARTXMLhead();
            // Convert.ToInt32 rounds ties to even: an angle of 14.5 is written as 14 and 15.5 as
            // 16.
            polylineXML.EndHead.Angle = Convert.ToInt32(m_endHeadAngle);
            polylineXML.EndHead.Length = Convert.ToInt32(m_endHeadLength);
            polylineXML.EndHead.Type = (int)m_endHeadType;

            polylineXML.StartHead = new ImGearARTXMLhead();
            polylineXML.StartHead.Angle = Convert.ToInt32(m_startHeadAngle);
            polylineXML.StartHead.Length = Convert.ToInt32(m_startHeadLength);
            polylineXML.StartHead.Type = (int)m_startHeadType;
            // Unlike the polygon, the line data is always written, whatever m_visibleBorderColor
            // holds.
            polylineXML.Line = this.GetBorderData();
            // m_points must be non-null here; each vertex is rounded to an int, as in the polygon
            // export.
            polylineXML.Points = new ImGearARTXMLpoint[m_points.Length];
            for (int i = 0; i < m_points.Length; i++)
            {
                ImGearARTXMLpoint xPoint = new ImGearARTXMLpoint();
                PointF point = m_points[i];
                xPoint.X = Convert.ToInt32(point.X);
                xPoint.Y = Convert.ToInt32(point.Y);
                polylineXML.Points[i] = xPoint;
            }

            polylineXML.Mark = new ImGearARTMarkXML();
            polylineXML.Mark.Visible = m_visible;
            polylineXML.Mark.Type = 502;
            polylineXML.Mark.UserData = string.Empty;

            // Opacity is rounded to an int the same way as the coordinates.
            polylineXML.Opacity = Convert.ToInt32(m_opacity);

            xmlMark.Item = polylineXML;
            return xmlMark;
        }

        /// <summary>
        /// Builds the ART polyline; the line color, style, width, opacity, closed flag and head
        /// settings are always applied, and the head fill color only when it is visible and
        /// non-null.
        /// </summary>
        internal override ImGearARTMark NB()
        {
            ImGearARTPolyline polyline;
            ImGearCoreNS.ImGearRGBQuad rgbBorderColor, rgbFillColor;
            ImGearARTPenStyle imGearArtPenStyle;

            int widthOfBorder = 0, opacity = 0;
            byte[] components;
            ImGearCoreNS.ImGearPoint[] points;
            int startHeadAngle, startHeadLength;
            int endHeadAngle, endHeadLength;
            ImGearARTLineHeadType startHeadtype = (ImGearARTLineHeadType)m_startHeadType,
                                  endHeadtype = (ImGearARTLineHeadType)m_endHeadType;
            // Head angles and lengths are rounded to ints, ties to even, before either constructor
            // is called.
            startHeadAngle = Convert.ToInt32(m_startHeadAngle);
            startHeadLength = Convert.ToInt32(m_startHeadLength);
            endHeadAngle = Convert.ToInt32(m_endHeadAngle);
            endHeadLength = Convert.ToInt32(m_endHeadLength);
            opacity = Convert.ToInt32(m_opacity);
            PenStyle borderStyle = m_borderStyle;
            imGearArtPenStyle = (ImGearARTPenStyle)borderStyle;
            // The line color is parsed before the points check, so m_borderColor must be valid
            // color text even when the method then returns null.
            components = ColorCtrl.GetComponentsFromWebColor(m_borderColor);
            rgbBorderColor = new ImGearCoreNS.ImGearRGBQuad((int)components[0], (int)components[1], (int)components[2]);

            widthOfBorder = Convert.ToInt32(m_borderWidth);
            // Without points no polyline is built and the method returns null, so callers must
            // handle a null mark.
            if (m_points == null)
            {
                return null;
            }
            points = new ImGearCoreNS.ImGearPoint[m_points.Length];
            for (int i = 0; i < m_points.Length; i++)
            {
                points[i].X = Convert.ToInt32(m_points[i].X);
                points[i].Y = Convert.ToInt32(m_points[i].Y);
            }
            // With a visible, non-null head fill, the full constructor takes the fill color and
            // all head settings at once.
            if (m_fillColorVisible && m_headFillColor != null)
            {
                components = ColorCtrl.GetComponentsFromWebColor(m_headFillColor);
                rgbFillColor = new ImGearCoreNS.ImGearRGBQuad((int)components[0], (int)components[1], (int)components[2]);
                polyline = new ImGearARTPolyline(points, rgbBorderColor, imGearArtPenStyle, widthOfBorder,
                                                 opacity, m_isClosed, rgbFillColor, startHeadtype, startHeadAngle, startHeadLength, endHeadtype, endHeadAngle,
                                                 endHeadLength);
            }
            else
            {
                // The shorter constructor has no head parameters, so the head angles, lengths and
                // types are assigned through properties afterwards.
                polyline = new ImGearARTPolyline(points, rgbBorderColor, imGearArtPenStyle, widthOfBorder, opacity, m_isClosed);
                polyline.StartHeadAngle = startHeadAngle;
                polyline.StartHeadLength = startHeadLength;
                polyline.StartHeadType = startHeadtype;
                polyline.EndHeadAngle = endHeadAngle;
                polyline.EndHeadLength = endHeadLength;
                polyline.EndHeadType = endHeadtype;
                polyline.IsClosed = this.m_isClosed;
            }
            // Visibility is applied after either constructor, so both branches honor m_visible.
            polyline.Visible = m_visible;
            return polyline;
        }

        #endregion
    }
}
