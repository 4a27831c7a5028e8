/*
 * Converts markup annotations between the web viewer's data-contract objects and the XML ART
 * serialization classes, for polygons, polylines, rectangles and text. Each mark class has an
 * internal constructor that reads an ImGearARTMarkObjectXML whose Item is that shape's XML type.
 * The constructor copies points, bounds, border, fill and font settings into public fields, and a
 * GetXmlMark override writes those fields back into a mark object. GetXmlMark reuses the XML item
 * already attached to the mark when its type matches, and otherwise creates a new one with its
 * sub-objects, so properties the web fields do not cover stay on a reused item. Colors travel as
 * strings on the web side and as separate red, green and blue bytes in the XML. MarkupLayerInfo
 * pairs a layer name with a layer record id in the same data-contract style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ImageGear.ART.XML;
using ImageGear.Web.MarkupLayers;
using ImageGear.Web.Services.Helpers;
using System.Runtime.Serialization;
using ImageGear.Web;

namespace ImageGear.Web.MarkupLayers
{
    /// <summary>
    /// Both members default to empty strings rather than null, so a new instance always has values
    /// for both.
    /// </summary>
    [DataContract]
    public class MarkupLayerInfo
    {
        [DataMember(Order = 0)]
        public string name = "";

        [DataMember(Order = 1)]
        public string layerRecordId = "";
    }

    /// <summary>
    /// Closed shape with a border and an optional fill; fillVisible decides whether GetXmlMark
    /// writes a fill color or removes it.
    /// </summary>
    [DataContract(Namespace = "ImageGear.Web.Viewer.Art")]
    public class PolygonMark : Mark
    {
        /// <summary>
        /// GetXmlMark reads this back as hex digit pairs at character offsets 1, 3 and 5, so any
        /// value assigned here must keep that layout.
        /// </summary>
        [DataMember(Order = 0)]
        public string lineColor = StringTable.Get(485);

        [DataMember(Order = 1)]
        public int thickness = 2;

        [DataMember(Order = 2)]
        public string fillColor = StringTable.Get(23724);

        [DataMember(Order = 3)]
        public List<MarkupPoint> points = new List<MarkupPoint>();

        /// <summary>
        /// Only border styles 1 through 4 read from the XML replace this default of 0; any other
        /// style read leaves it at 0.
        /// </summary>
        [DataMember(Order = 4)]
        public int lineStyle = 0;

        /// <summary>
        /// The XML constructor sets this to false when the XML has no fill color; it stays true for
        /// new polygons.
        /// </summary>
        [DataMember(Order = 5)]
        public bool fillVisible = true;

        /// <summary>
        /// Constructor for a new polygon: only the mark type string goes to the base, and the field
        /// initializers supply every other default.
        /// </summary>
        internal PolygonMark() : base(StringTable.Get(23739))
        {
        }

        /// <summary>
        /// Builds the polygon from XML; the cast throws InvalidCastException when the object's Item
        /// is not an ImGearARTPolygonXML, and zOrder is passed through to the base.
        /// </summary>
        internal PolygonMark(ImGearARTMarkObjectXML s_markObject, int zOrder) : base(StringTable.Get(23739), zOrder, s_markObject)
        {
            ImGearARTPolygonXML s_mark = (ImGearARTPolygonXML)s_markObject.Item;
            ProcessUserDictionary(s_markObject, s_mark.Mark);

            opacity = (byte)s_mark.Opacity;
            // Points are copied in their XML order; a null Points array makes this foreach throw
            // NullReferenceException.
            foreach (ImGearARTXMLpoint p in s_mark.Points)
            {
                points.Add(new MarkupPoint { x = p.X, y = p.Y });
            }

            // Without XML bounds, rectangle keeps the value the base left, and GetXmlMark computes
            // it from the points if it is still null.
            if (s_mark.Bounds != null)
            {
                rectangle = new MarkBounds { x = s_mark.Bounds.X, y = s_mark.Bounds.Y, width = s_mark.Bounds.Width, height = s_mark.Bounds.Height };
            }

            if (s_mark.Border != null)
            {
                // Width is copied without a range check, unlike Style below.
                thickness = s_mark.Border.Width;
                if (s_mark.Border.Style > 0 && s_mark.Border.Style < 5)
                {
                    lineStyle = s_mark.Border.Style;
                }

                if (s_mark.Border.Color != null)
                {
                    ImGearARTXMLrgb rgb = s_mark.Border.Color;
                    lineColor = String.Format(StringTable.Get(20852), rgb.Red, rgb.Green, rgb.Blue);
                }
            }

            // A missing fill color in the XML is what marks the polygon as unfilled; fillColor
            // keeps its default in that case.
            if (s_mark.FillColor != null)
            {
                ImGearARTXMLrgb rgb = s_mark.FillColor;
                fillColor = String.Format(StringTable.Get(20852), rgb.Red, rgb.Green, rgb.Blue);
                fillVisible = true;
            }
            else
            {
                fillVisible = false;
            }
        }

        /// <summary>
        /// Writes this polygon into mark, reusing mark.Item when it is already a polygon so its
        /// other properties are kept, and returns the same mark object.
        /// </summary>
        protected internal override ImGearARTMarkObjectXML GetXmlMark(ImGearARTMarkObjectXML mark)
        {
            ImGearARTPolygonXML s_mark = mark.Item as ImGearARTPolygonXML;
            if (s_mark == null)
            {
                // A missing or non-polygon item is replaced, and ItemElementName is set together
                // with Item so the choice name matches the item's type.
                mark.ItemElementName = ItemChoiceType.POLYGON;
                mark.Item = (s_mark = new ImGearARTPolygonXML { Bounds = new ImGearARTXMLrect(), 
                                                                Border = new ImGearARTXMLline { Color = new ImGearARTXMLrgb() },
                                                                FillColor = new ImGearARTXMLrgb()
                                                              });
            }

            if (s_mark.Mark == null)
            {
                s_mark.Mark = new ImGearARTMarkXML();
            }

            // The type code is written on every call, overwriting any value in a reused item.
            s_mark.Mark.Type = 604;
            s_mark.Mark.UserDataAttributes = AjaxDictionary<string>.GetUserDataAttributes(data);
            // Points are rebuilt as a new array each call; where coordinates are fractional,
            // Convert.ToInt32 rounds halves to the even integer, so 2.5 becomes 2 and 3.5 becomes
            // 4.
            s_mark.Points = new ImGearARTXMLpoint[points.Count];
            for (int i = 0; i < points.Count; ++i)
            {
                ImGearARTXMLpoint p = new ImGearARTXMLpoint();
                s_mark.Points[i] = p;
                p.X = Convert.ToInt32(points[i].x);
                p.Y = Convert.ToInt32(points[i].y);
            }

            s_mark.Opacity = opacity;

            // Bounds are derived from the points only while rectangle is null; a rectangle already
            // set, for example from the XML, is written unchanged. With no points both corners are
            // new MarkupPoint instances, so the rectangle takes their default coordinates.
            if (rectangle == null)
            {
                // Both corners start at the first point: points (10,20) and (30,40) give x=10,
                // y=20, width=20, height=20.
                MarkupPoint p1 = points.Count > 0 ? new MarkupPoint { x = points[0].x, y = points[0].y } : new MarkupPoint();
                MarkupPoint p2 = points.Count > 0 ? new MarkupPoint { x = points[0].x, y = points[0].y } : new MarkupPoint();
                foreach (MarkupPoint p in points)
                {
                    p1.x = Math.Min(p1.x, p.x);
                    p1.y = Math.Min(p1.y, p.y);
                    p2.x = Math.Max(p2.x, p.x);
                    p2.y = Math.Max(p2.y, p.y);
                }
                // Stored in the rectangle field, so later calls skip this computation and write
                // the same rectangle.
                rectangle = new MarkBounds { x = p1.x, y = p1.y, width = p2.x - p1.x, height = p2.y - p1.y };
            }
            // A freshly created item always has Bounds; only a reused item can lack them, and then
            // no bounds are written.
            if (s_mark.Bounds != null)
            {
                s_mark.Bounds.X = Convert.ToInt32(rectangle.x);
                s_mark.Bounds.Y = Convert.ToInt32(rectangle.y);
                s_mark.Bounds.Width = Convert.ToInt32(rectangle.width);
                s_mark.Bounds.Height = Convert.ToInt32(rectangle.height);
            }

            if (s_mark.Border != null)
            {
                // Style is written as is, so a 0 kept from an out-of-range XML style is written
                // back as 0.
                s_mark.Border.Width = thickness;
                s_mark.Border.Style = lineStyle;

                // A reused border without a color object stays without one; only an existing color
                // object is filled in.
                if (s_mark.Border.Color != null)
                {
                    ImGearARTXMLrgb rgb = s_mark.Border.Color;
                    // Substring throws ArgumentOutOfRangeException if lineColor has fewer than
                    // seven characters, and Convert.ToByte with base 16 throws FormatException if
                    // a pair is not hex digits.
                    rgb.Red = Convert.ToByte(lineColor.Substring(1, 2), 16);
                    rgb.Green = Convert.ToByte(lineColor.Substring(3, 2), 16);
                    rgb.Blue = Convert.ToByte(lineColor.Substring(5, 2), 16);
                }
            }

            // fill fields
            if (fillVisible)
            {
                // A new rgb object replaces any existing fill, unlike the border color, which is
                // updated in place.
                s_mark.FillColor = new ImGearARTXMLrgb();
                ImGearARTXMLrgb rgb = s_mark.FillColor;
                rgb.Red = Convert.ToByte(fillColor.Substring(1, 2), 16);
                rgb.Green = Convert.ToByte(fillColor.Substring(3, 2), 16);
                rgb.Blue = Convert.ToByte(fillColor.Substring(5, 2), 16);
            }
            else
            {
                // A null FillColor is how an unfilled polygon is expressed, matching how the
                // constructor reads it.
                s_mark.FillColor = null;
            }

            return mark;
        }
    }

    /// <summary>
    /// Open line through a list of points with no fill; its width, style and color live in the XML
    /// Line object rather than a Border.
    /// </summary>
    [DataContract(Namespace = "ImageGear.Web.Viewer.Art")]
    public class PolylineMark : Mark
    {
        [DataMember(Order = 0)]
        public string color = StringTable.Get(485);

        /// <summary>
        /// Defaults to 0, unlike the polygon's 2; the constructor overwrites it only when the XML
        /// has a Line.
        /// </summary>
        [DataMember(Order = 1)]
        public int thickness = 0;

        [DataMember(Order = 3)]
        public List<MarkupPoint> points = new List<MarkupPoint>();

        [DataMember(Order = 4)]
        public int lineStyle = 0;

        internal PolylineMark() : base(StringTable.Get(23774))
        {
        }

        /// <summary>
        /// Builds the polyline from XML; the cast throws InvalidCastException when Item is not an
        /// ImGearARTPolylineXML.
        /// </summary>
        internal PolylineMark(ImGearARTMarkObjectXML s_markObject, int zOrder) : base(StringTable.Get(23774), zOrder, s_markObject)
        {
            ImGearARTPolylineXML s_mark = (ImGearARTPolylineXML)s_markObject.Item;
            ProcessUserDictionary(s_markObject, s_mark.Mark);
            
            opacity = (byte)s_mark.Opacity;
            // Points keep their XML order; a null Points array makes this foreach throw
            // NullReferenceException.
            foreach (ImGearARTXMLpoint p in s_mark.Points)
            {
                points.Add(new MarkupPoint { x = p.X, y = p.Y });
            }

            if (s_mark.Bounds != null)
            {
                rectangle = new MarkBounds { x = s_mark.Bounds.X, y = s_mark.Bounds.Y, width = s_mark.Bounds.Width, height = s_mark.Bounds.Height };
            }

            // Same style filter as the polygon: only styles 1 through 4 replace the default 0.
            if (s_mark.Line != null)
            {
                thickness = s_mark.Line.Width;
                if (s_mark.Line.Style > 0 && s_mark.Line.Style < 5)
                {
                    lineStyle = s_mark.Line.Style;
                }

                if (s_mark.Line.Color != null)
                {
                    ImGearARTXMLrgb rgb = s_mark.Line.Color;
                    color = String.Format(StringTable.Get(20852), rgb.Red, rgb.Green, rgb.Blue);
                }
            }
        }

        /// <summary>
        /// Writes this polyline into mark, reusing a matching item and replacing any other, then
        /// returns the same mark.
        /// </summary>
        protected internal override ImGearARTMarkObjectXML GetXmlMark(ImGearARTMarkObjectXML mark)
        {
            ImGearARTPolylineXML s_mark = mark.Item as ImGearARTPolylineXML;
            if (s_mark == null)
            {
                // A new polyline item gets bounds and a line with a color object, but no fill.
                mark.ItemElementName = ItemChoiceType.POLYLINE;
                mark.Item = (s_mark = new ImGearARTPolylineXML { Bounds = new ImGearARTXMLrect(),
                                                                 Line = new ImGearARTXMLline { Color = new ImGearARTXMLrgb() }
                                                               });
            }

            if (s_mark.Mark == null)
            {
                s_mark.Mark = new ImGearARTMarkXML();
            }

            // The type code is rewritten on every call, even on a reused item.
            s_mark.Mark.Type = 502;
            s_mark.Mark.UserDataAttributes = AjaxDictionary<string>.GetUserDataAttributes(data);
            s_mark.Points = new ImGearARTXMLpoint[points.Count];
            for (int i = 0; i < points.Count; ++i)
            {
                ImGearARTXMLpoint p = new ImGearARTXMLpoint();
                s_mark.Points[i] = p;
                p.X = Convert.ToInt32(points[i].x);
                p.Y = Convert.ToInt32(points[i].y);
            }

            s_mark.Opacity = opacity;

            // Unlike the polygon, bounds are always recomputed from the points, starting at the
            // first point, so (10,20) and (30,40) give width 20 and height 20.
            MarkupPoint p1 = points.Count > 0 ? new MarkupPoint { x = points[0].x, y = points[0].y } : new MarkupPoint();
            MarkupPoint p2 = points.Count > 0 ? new MarkupPoint { x = points[0].x, y = points[0].y } : new MarkupPoint();
            foreach (MarkupPoint p in points)
            {
                p1.x = Math.Min(p1.x, p.x);
                p1.y = Math.Min(p1.y, p.y);
                p2.x = Math.Max(p2.x, p.x);
                p2.y = Math.Max(p2.y, p.y);
            }
            // Replaces rectangle on every call, so bounds read from the XML are overwritten by the
            // box around the current points.
            rectangle = new MarkBounds { x = p1.x, y = p1.y, width = p2.x - p1.x, height = p2.y - p1.y };

            if (s_mark.Bounds != null)
            {
                s_mark.Bounds.X = Convert.ToInt32(rectangle.x);
                s_mark.Bounds.Y = Convert.ToInt32(rectangle.y);
                s_mark.Bounds.Width = Convert.ToInt32(rectangle.width);
                s_mark.Bounds.Height = Convert.ToInt32(rectangle.height);
            }

            if (s_mark.Line != null)
            {
                s_mark.Line.Width = thickness;
                s_mark.Line.Style = lineStyle;

                if (s_mark.Line.Color != null)
                {
                    ImGearARTXMLrgb rgb = s_mark.Line.Color;
                    // color must have at least seven characters with hex digit pairs at offsets 1,
                    // 3 and 5, or Substring or Convert.ToByte throws.
                    rgb.Red = Convert.ToByte(color.Substring(1, 2), 16);
                    rgb.Green = Convert.ToByte(color.Substring(3, 2), 16);
                    rgb.Blue = Convert.ToByte(color.Substring(5, 2), 16);
                }
            }

            return mark;
        }
    }

    /// <summary>
    /// Box shape defined only by its bounds, with no points to derive them from.
    /// </summary>
    [DataContract(Namespace = "ImageGear.Web.Viewer.Art")]
    public class RectangleMark : Mark
    {
        [DataMember(Order = 0)]
        public string borderColor = StringTable.Get(485);

        [DataMember(Order = 1)]
        public int borderThickness = 1;

        [DataMember(Order = 2)]
        public string fillColor = StringTable.Get(485);

        [DataMember(Order = 3)]
        public bool fillVisible = true;
        
        internal RectangleMark() : base(StringTable.Get(23811))
        {
        }

        /// <summary>
        /// Builds the rectangle from XML; the cast throws InvalidCastException when Item is not an
        /// ImGearARTRectangleXML.
        /// </summary>
        internal RectangleMark(ImGearARTMarkObjectXML s_markObject, int zOrder) : base(StringTable.Get(23811), zOrder, s_markObject)
        {
            ImGearARTRectangleXML s_mark = (ImGearARTRectangleXML)s_markObject.Item;
            ProcessUserDictionary(s_markObject, s_mark.Mark);
            opacity = (byte)s_mark.Opacity;
         
            if (s_mark.Bounds != null)
            {
                rectangle = new MarkBounds { x = s_mark.Bounds.X, y = s_mark.Bounds.Y, width = s_mark.Bounds.Width, height = s_mark.Bounds.Height };
            }
            // Only width and color are read from the border; a rectangle carries no line style.
            if (s_mark.Border != null)
            {
                borderThickness = s_mark.Border.Width;
                if (s_mark.Border.Color != null)
                {
                    ImGearARTXMLrgb rgb = s_mark.Border.Color;
                    borderColor = String.Format(StringTable.Get(20852), rgb.Red, rgb.Green, rgb.Blue);
                }
            }
            // As with the polygon, a missing XML fill color sets fillVisible to false and keeps
            // the default fillColor.
            if (s_mark.FillColor != null)
            {
                ImGearARTXMLrgb rgb = s_mark.FillColor;
                fillColor = String.Format(StringTable.Get(20852), rgb.Red, rgb.Green, rgb.Blue);
                fillVisible = true;
            }
            else
            {
                fillVisible = false;
            }
        }

        /// <summary>
        /// Writes this rectangle into mark, reusing a matching item, and returns the same mark.
        /// </summary>
        protected internal override ImGearARTMarkObjectXML GetXmlMark(ImGearARTMarkObjectXML mark)
        {
            ImGearARTRectangleXML s_mark = mark.Item as ImGearARTRectangleXML;
            if (s_mark == null)
            {
                mark.ItemElementName = ItemChoiceType.RECTANGLE;
                mark.Item = (s_mark = new ImGearARTRectangleXML { Bounds = new ImGearARTXMLrect(), 
                                                                  Border = new ImGearARTXMLline { Color = new ImGearARTXMLrgb() },
                                                                  FillColor = new ImGearARTXMLrgb()
                                                                 });
            }

            if (s_mark.Mark == null)
            {
                s_mark.Mark = new ImGearARTMarkXML();
            }

            // The type code is rewritten on every call.
            s_mark.Mark.Type = 600;
            s_mark.Mark.UserDataAttributes = AjaxDictionary<string>.GetUserDataAttributes(data);

            s_mark.Opacity = opacity;

            // Needs rectangle to be non-null; unlike the polygon and polyline, nothing here
            // derives it, so it must come from the XML bounds or the base.
            if (s_mark.Bounds != null)
            {
                s_mark.Bounds.X = Convert.ToInt32(rectangle.x);
                s_mark.Bounds.Y = Convert.ToInt32(rectangle.y);
                s_mark.Bounds.Width = Convert.ToInt32(rectangle.width);
                s_mark.Bounds.Height = Convert.ToInt32(rectangle.height);
            }

            if (s_mark.Border != null)
            {
                s_mark.Border.Width = borderThickness;
                if (s_mark.Border.Color != null)
                {
                    ImGearARTXMLrgb rgb = s_mark.Border.Color;
                    // borderColor is parsed as hex pairs at offsets 1, 3 and 5; a shorter or
                    // non-hex string throws.
                    rgb.Red = Convert.ToByte(borderColor.Substring(1, 2), 16);
                    rgb.Green = Convert.ToByte(borderColor.Substring(3, 2), 16);
                    rgb.Blue = Convert.ToByte(borderColor.Substring(5, 2), 16);
                }
            }

            // fill fields
            if (fillVisible)
            {
                // A new rgb object replaces any existing fill; a null FillColor marks the
                // rectangle as unfilled.
                s_mark.FillColor = new ImGearARTXMLrgb();
                ImGearARTXMLrgb rgb = s_mark.FillColor;
                rgb.Red = Convert.ToByte(fillColor.Substring(1, 2), 16);
                rgb.Green = Convert.ToByte(fillColor.Substring(3, 2), 16);
                rgb.Blue = Convert.ToByte(fillColor.Substring(5, 2), 16);
            }
            else
            {
                s_mark.FillColor = null;
            }

            return mark;
        }
    }

    /// <summary>
    /// Text box with font, text color, border, fill and horizontal alignment; font styles and
    /// alignment are bit flags in the XML and strings on the web side.
    /// </summary>
    [DataContract(Namespace = "ImageGear.Web.Viewer.Art")]
    public class TextMark : Mark
    {
        /// <summary>
        /// Bit values within Font.Style; each maps to one string entry in the fontStyle list.
        /// </summary>
        private const int FontStyleBold = 1;
        private const int FontStyleItalic = 2;
        private const int FontStyleUnderline = 4;
        private const int FontStyleStrikeout = 8;

        /// <summary>
        /// Alignment keeps horizontal alignment in bits 4 to 7 (mask 240 = 0xF0) and other
        /// alignment bits in bits 0 to 3 (mask 15 = 0x0F); for example Alignment 0x12 masks to
        /// 0x10, which is AlignCenter.
        /// </summary>
        private const int HorizontalAlignmentMask = 240;
        private const int NonHorizontalAlignmentMask = 15;
        private const int AlignLeft = 0;
        private const int AlignCenter = 16;
        private const int AlignRight = 32;

        [DataMember(Order = 0)]
        public string borderColor = StringTable.Get(485);

        [DataMember(Order = 1)]
        public int borderThickness = 0;

        [DataMember(Order = 2)]
        public string fillColor = StringTable.Get(1914);

        [DataMember(Order = 3)]
        public string fontColor = StringTable.Get(485);

        [DataMember(Order = 4)]
        public string fontName = StringTable.Get(1929);

        [DataMember(Order = 5)]
        public double fontSize = 12;

        [DataMember(Order = 6)]
        public List<String> fontStyle = new List<string>();

        /// <summary>
        /// Set from the XML to the larger of the text length and 1024, so it is never below 1024
        /// for marks read from XML; GetXmlMark does not write it.
        /// </summary>
        [DataMember(Order = 7)]
        public int maxLength = 0;

        /// <summary>
        /// Defaults to the same string table entry that both the constructor and GetXmlMark treat
        /// as left alignment.
        /// </summary>
        [DataMember(Order = 8)]
        public string horizontalAlignment = StringTable.Get(23910);

        [DataMember(Order = 9)]
        public string text = "";

        internal TextMark() : base(StringTable.Get(23943))
        {
        }

        /// <summary>
        /// Builds the text mark from XML; the cast throws InvalidCastException when Item is not an
        /// ImGearARTTextXML.
        /// </summary>
        internal TextMark(ImGearARTMarkObjectXML s_markObject, int zOrder) : base(StringTable.Get(23943), zOrder, s_markObject)
        {
            ImGearARTTextXML s_mark = (ImGearARTTextXML)s_markObject.Item;
            ProcessUserDictionary(s_markObject, s_mark.Mark);
            // String.Copy throws ArgumentNullException when the XML text is null.
            text = String.Copy(s_mark.Text);
            // A 300-character text gives 1024; a 2000-character text gives 2000.
            maxLength = Math.Max(text.Length, 1024);
            if (s_mark.TextColor != null)
            {
                ImGearARTXMLrgb rgb = s_mark.TextColor;
                fontColor = String.Format(StringTable.Get(20852), rgb.Red, rgb.Green, rgb.Blue);
            }
            // Style bits are tested one by one; bits other than the four constants are ignored
            // here but kept on a reused item by GetXmlMark.
            if (s_mark.Font != null)
            {
                fontName = s_mark.Font.Name;
                fontSize = s_mark.Font.Size;
                if ((s_mark.Font.Style & FontStyleBold) > 0)
                {
                    fontStyle.Add(StringTable.Get(23850));
                }
                if ((s_mark.Font.Style & FontStyleItalic) > 0)
                {
                    fontStyle.Add(StringTable.Get(23859));
                }
                if ((s_mark.Font.Style & FontStyleStrikeout) > 0)
                {
                    fontStyle.Add(StringTable.Get(23872));
                }
                if ((s_mark.Font.Style & FontStyleUnderline) > 0)
                {
                    fontStyle.Add(StringTable.Get(23891));
                }
            }

            // The masked value is compared with the three constants; any other value, such as 48
            // (0x30), matches none and leaves horizontalAlignment at its default.
            if ((s_mark.Alignment & HorizontalAlignmentMask) == AlignLeft)
            {
                horizontalAlignment = StringTable.Get(23910);
            }
            else if ((s_mark.Alignment & HorizontalAlignmentMask) == AlignCenter)
            {
                horizontalAlignment = StringTable.Get(23919);
            }
            else if ((s_mark.Alignment & HorizontalAlignmentMask) == AlignRight)
            {
                horizontalAlignment = StringTable.Get(23932);
            }

            opacity = (byte)s_mark.Opacity;
            if (s_mark.Bounds != null)
            {
                rectangle = new MarkBounds { x = s_mark.Bounds.X, y = s_mark.Bounds.Y, width = s_mark.Bounds.Width, height = s_mark.Bounds.Height };
            }
            if (s_mark.Border != null)
            {
                // A border without a color resets borderColor to the same default it starts with.
                if (s_mark.Border.Color == null)
                {
                    borderColor = StringTable.Get(485);
                }
                else
                {
                    ImGearARTXMLrgb rgb = s_mark.Border.Color;
                    borderColor = String.Format(StringTable.Get(20852), rgb.Red, rgb.Green, rgb.Blue);
                }
                borderThickness = s_mark.Border.Width;
            }

            // There is no fillVisible flag for text; a missing XML fill just keeps the default
            // fillColor.
            if (s_mark.FillColor != null)
            {
                ImGearARTXMLrgb rgb = s_mark.FillColor;
                fillColor = String.Format(StringTable.Get(20852), rgb.Red, rgb.Green, rgb.Blue);
            }
        }

        /// <summary>
        /// Writes this text mark into mark, reusing a matching item and its untouched properties,
        /// and returns the same mark.
        /// </summary>
        protected internal override ImGearARTMarkObjectXML GetXmlMark(ImGearARTMarkObjectXML mark)
        {
            ImGearARTTextXML s_mark = mark.Item as ImGearARTTextXML;
            if (s_mark == null)
            {
                mark.ItemElementName = ItemChoiceType.TEXT;
                // A new text item gets every sub-object, so all the null checks below pass for it.
                mark.Item = (s_mark = new ImGearARTTextXML { TextColor = new ImGearARTXMLrgb(), Font = new ImGearARTXMLfont(), Bounds = new ImGearARTXMLrect(),
                                                             Border = new ImGearARTXMLline { Color = new ImGearARTXMLrgb() },
                                                             FillColor = new ImGearARTXMLrgb()
                                                            });
            }

            if (s_mark.Mark == null)
            {
                s_mark.Mark = new ImGearARTMarkXML();
            }

            s_mark.Mark.Type = 605;
            s_mark.Mark.UserDataAttributes = AjaxDictionary<string>.GetUserDataAttributes(data);
            // String.Copy throws ArgumentNullException when text is null.
            s_mark.Text = String.Copy(text);

            if (s_mark.TextColor != null)
            {
                ImGearARTXMLrgb rgb = s_mark.TextColor;
                rgb.Red = Convert.ToByte(fontColor.Substring(1, 2), 16);
                rgb.Green = Convert.ToByte(fontColor.Substring(3, 2), 16);
                rgb.Blue = Convert.ToByte(fontColor.Substring(5, 2), 16);
            }

            if (s_mark.Font != null)
            {
                s_mark.Font.Name = String.Copy(fontName);
                // fontSize is narrowed from double to float for the XML font.
                s_mark.Font.Size = (float)fontSize;
                // Style names are matched as exact strings taken from the same table entries the
                // constructor adds.
                if (fontStyle.Contains(StringTable.Get(23850)))
                {
                    // Each listed style sets its bit; style names missing from fontStyle clear
                    // their bits in Font.Style.
                    s_mark.Font.Style = s_mark.Font.Style & ~FontStyleBold | FontStyleBold;
                }
                else
                {
                    s_mark.Font.Style = s_mark.Font.Style & ~FontStyleBold;
                }
                if (fontStyle.Contains(StringTable.Get(23859)))
                {
                    s_mark.Font.Style = s_mark.Font.Style & ~FontStyleItalic | FontStyleItalic;
                }
                else
                {
                    s_mark.Font.Style = s_mark.Font.Style & ~FontStyleItalic;
                }
                if (fontStyle.Contains(StringTable.Get(23872)))
                {
                    s_mark.Font.Style = s_mark.Font.Style & ~FontStyleStrikeout | FontStyleStrikeout;
                }
                else
                {
                    s_mark.Font.Style = s_mark.Font.Style & ~FontStyleStrikeout;
                }
                if (fontStyle.Contains(StringTable.Get(23891)))
                {
                    s_mark.Font.Style = s_mark.Font.Style & ~FontStyleUnderline | FontStyleUnderline;
                }
                else
                {
                    s_mark.Font.Style = s_mark.Font.Style & ~FontStyleUnderline;
                }
            }

            // Only the high four bits change; for example Alignment 0x25 set to center gives (0x25
            // & 0x0F) | 0x10 = 0x15. A string matching none of the three leaves Alignment
            // untouched.
            if (horizontalAlignment == StringTable.Get(23910))
            {
                s_mark.Alignment = s_mark.Alignment & NonHorizontalAlignmentMask | AlignLeft;
            }
            else if (horizontalAlignment == StringTable.Get(23919))
            {
                s_mark.Alignment = s_mark.Alignment & NonHorizontalAlignmentMask | AlignCenter;
            }
            else if (horizontalAlignment == StringTable.Get(23932))
            {
                s_mark.Alignment = s_mark.Alignment & NonHorizontalAlignmentMask | AlignRight;
            }

            s_mark.Opacity = opacity;
            if (s_mark.Bounds != null)
            {
                s_mark.Bounds.X = Convert.ToInt32(rectangle.x);
                s_mark.Bounds.Y = Convert.ToInt32(rectangle.y);
                s_mark.Bounds.Width = Convert.ToInt32(rectangle.width);
                s_mark.Bounds.Height = Convert.ToInt32(rectangle.height);
            }
            // borderColor must keep hex digit pairs at offsets 1, 3 and 5, or the parsing below
            // throws.
            if (s_mark.Border != null)
            {
                s_mark.Border.Width = borderThickness;
                if (s_mark.Border.Color != null)
                {
                    ImGearARTXMLrgb rgb = s_mark.Border.Color;
                    rgb.Red = Convert.ToByte(borderColor.Substring(1, 2), 16);
                    rgb.Green = Convert.ToByte(borderColor.Substring(3, 2), 16);
                    rgb.Blue = Convert.ToByte(borderColor.Substring(5, 2), 16);
                }
            }
            // The fill is updated in place when present; a reused item without a fill stays
            // without one, since text has no fill-removal flag.
            if (s_mark.FillColor != null)
            {
                ImGearARTXMLrgb rgb = s_mark.FillColor;
                rgb.Red = Convert.ToByte(fillColor.Substring(1, 2), 16);
                rgb.Green = Convert.ToByte(fillColor.Substring(3, 2), 16);
                rgb.Blue = Convert.ToByte(fillColor.Substring(5, 2), 16);
            }

            return mark;
        }
    }
}
