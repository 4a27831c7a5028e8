/*
 * Converts ellipse and line annotation marks between a data-contract form exchanged with web
 * clients and three other forms: the XML mark object model, the native ART mark objects, and a
 * SortedList of string values. Each class reads through its constructors: one takes an XML mark
 * object, one a native mark, and one a SortedList whose values are ArrayLists holding the string
 * at index 0. Each class writes through three overrides: OB appends entries to a StringBuilder, MB
 * fills an XML mark object, and NB builds a native mark. Colors are held as strings on the web
 * side and pass through ColorConvert when going to or from RGB bytes. The border and fill flags
 * decide which XML elements and which native constructor are used, so presence and absence carry
 * state across conversions.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Drawing;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;
using System.Web.Util;
using System.Text;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml.Linq;

using ImageGear.Core;
using ImageGear.ART;
using ImageGear.ART.XML;
using ImageGear.Formats;
using ImageGear.Formats.Common;

namespace ImageGear.Web
{
	/// <summary>
    /// Represents an ellipse.
    /// </summary>
    /// <remarks>
    /// EllipseMark fits inside the rectangular region specified by bounds.
    /// </remarks>
    /// <seealso cref="AnnotationMark"/>
    [KnownType(typeof(EllipseMark))]
    [DataContract]
    public class EllipseMark : AnnotationMark
    {
        /// <summary>
        /// Interior color as a string: either a color name such as "White" or "Black" set by a
        /// constructor, the text read from the "fill" key, or the hex text made by
        /// ColorConvert.ConvertRGBToHex; MB and NB pass it to ConvertHexToRGB, and OB lowercases
        /// it.
        /// </summary>
        string p_FillColor;
        /// <summary>
        /// Whether the border is drawn; it controls whether MB emits a Border element and which
        /// branch NB takes.
        /// </summary>
        bool p_fillBorder;
        /// <summary>
        /// Whether the interior is filled; MB and NB only use the fill color when this is true and
        /// the color string is not null.
        /// </summary>
        bool p_fillFillColor;

        /// <summary>
        /// Determines interior color.
        /// </summary>
        [DataMember(Name = "fc")]
        public string Fc
        {
            get { return p_FillColor; }
            set { p_FillColor = value; }
        }

        /// <summary>
        /// Determines whether to show border or not.
        /// </summary>
        [DataMember(Name = "lv")]
        public bool Lv
        {
            get { return p_fillBorder; }
            set { p_fillBorder = value; }
        }

        /// <summary>
        /// Determines whether to show interior or not.
        /// </summary>
        [DataMember(Name = "fv")]
        public bool Fv
        {
            get { return p_fillFillColor; }
            set { p_fillFillColor = value; }
        }

        /// <summary>
        /// Initializes a new <see cref="EllipseMark"/> instance.
        /// </summary>
        internal EllipseMark()
            : base(MarkType.Ellipse)
        {
            // Defaults are a white interior with both border and fill shown; the SortedList
            // constructor starts from the same values.
            p_fillFillColor = true;
            p_FillColor = "White";
            p_fillBorder = true;
        }

        /// <summary>
        /// Item must be an ImGearARTEllipseXML, or the cast throws. A missing Border element, or
        /// one without a color, turns the border off and resets it to black, width 0 and solid. A
        /// missing FillColor turns the fill off and leaves "Black" as a placeholder, so MB can
        /// round-trip these flags through the presence of the elements.
        /// </summary>
        internal EllipseMark(ImGearARTMarkObjectXML markObject)
            : base(MarkType.Ellipse)
        {
            ImGearARTEllipseXML xml = (ImGearARTEllipseXML)markObject.Item;

            // When the XML has no bounds, SetBounds is not called and the bounds keep whatever the
            // base constructor set.
            if (xml.Bounds != null)
            {
                SetBounds(xml.Bounds.X, xml.Bounds.Y, xml.Bounds.Width, xml.Bounds.Height);
            }
            if (xml.Border != null)
            {
                if (xml.Border.Color != null)
                {
                    //border is enabled
                    p_fillBorder = true;
                    // The XML stores separate red, green and blue values, while the web side keeps
                    // a single hex string.
                    this.BorderColor = ColorConvert.ConvertRGBToHex(xml.Border.Color.Red, xml.Border.Color.Green, xml.Border.Color.Blue);
                    this.BorderWidth = xml.Border.Width;
                    // The integer style is cast straight to PenStyle, so the two numberings must
                    // agree.
                    this.BorderStyle = (PenStyle)xml.Border.Style;
                }
                else
                {
                    p_fillBorder = false;
                    this.BorderColor = "Black";
                    this.BorderWidth = 0;
                    this.BorderStyle = PenStyle.Solid;
                }
            }
            else
            {
                p_fillBorder = false;
                p_fillBorder = false;
                this.BorderColor = "Black";
                this.BorderWidth = 0;
                this.BorderStyle = PenStyle.Solid;
            }

            // The presence of FillColor alone decides whether the fill is shown.
            if (xml.FillColor != null)
            {
                p_FillColor = ColorConvert.ConvertRGBToHex(xml.FillColor.Red, xml.FillColor.Green, xml.FillColor.Blue); ;
                p_fillFillColor = true;
            }
            else
            {
                //continue default
                p_FillColor = "Black";
                p_fillFillColor = false;

            }
            Opacity = xml.Opacity;
            Visible = xml.Mark.Visible;
            // The invariant culture keeps the digits of the ID independent of the server locale.
            MarkName = markObject.ID.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Follows the same border and fill rules as the XML constructor, but reads a live native
        /// ellipse and also copies UserData, which the XML path leaves unset.
        /// </summary>
        internal EllipseMark(ImGearARTEllipse ellipse)
            : base(MarkType.Ellipse)
        {
            // The position comes from ellipse.X and Y, while the size comes from ellipse.Bounds.
            SetBounds(ellipse.X, ellipse.Y, ellipse.Bounds.Width, ellipse.Bounds.Height);

            if (ellipse.Border != null)
            {
                //border is enabled
                if (ellipse.Border.Color != null)
                {
                    p_fillBorder = true;
                    this.BorderColor = ColorConvert.ConvertRGBToHex(ellipse.Border.Color.Red, ellipse.Border.Color.Green, ellipse.Border.Color.Blue); ;
                    this.BorderWidth = ellipse.Border.Width;
                    this.BorderStyle = (PenStyle)ellipse.Border.Style;
                }
                else
                {
                    p_fillBorder = false;
                    this.BorderColor = "Black";
                    this.BorderWidth = 0;
                    this.BorderStyle = PenStyle.Solid;
                }
            }
            else
            {
                p_fillBorder = false;
                this.BorderColor = "Black";
                this.BorderWidth = 0;
                this.BorderStyle = PenStyle.Solid;
            }

            if (ellipse.FillColor != null)
            {
                p_FillColor = ColorConvert.ConvertRGBToHex(ellipse.FillColor.Red, ellipse.FillColor.Green, ellipse.FillColor.Blue);
                p_fillFillColor = true;
            }
            else
            {
                //continue default
                p_FillColor = "Black";
                p_fillFillColor = false;

            }
            Opacity = ellipse.Opacity;
            Visible = ellipse.Visible;
            // Unlike the XML path, the ID is converted without an explicit culture.
            MarkName = ellipse.Id.ToString();
            UserData = ellipse.UserData;
        }

        /// <summary>
        /// Starts from the same defaults as the parameterless constructor, then overrides only
        /// those keys that are present. Each value is an ArrayList whose element 0 must be a
        /// string, or the cast throws.
        /// </summary>
        internal EllipseMark(SortedList markSortedList)
            : base(MarkType.Ellipse)
        {
            p_fillFillColor = true;
            p_FillColor = "White";
            p_fillBorder = true;

            // The position and size come from the base class helper reading the same list.
            SetBoundingRectangle(markSortedList);

            if (markSortedList.ContainsKey("fill"))
            {
                ArrayList fillValue = (ArrayList)markSortedList["fill"];
                // The fill text is stored as given, without conversion, so it may be a name or a
                // hex string.
                p_FillColor = (string)fillValue[0];
            }
            if (markSortedList.ContainsKey("fillvisible"))
            {
                ArrayList fillValue = (ArrayList)markSortedList["fillvisible"];
                // The value is lowercased and trimmed before the comparison, so " TRUE " gives
                // true, while any other text such as "yes" or "1" gives false.
                if (((string)fillValue[0]).ToLower(CultureInfo.InvariantCulture).Trim() == "true")
                {
                    p_fillFillColor = true;
                }
                else
                {
                    p_fillFillColor = false;
                }
            }
            if (markSortedList.ContainsKey("outlinevisible"))
            {
                ArrayList outlineVisible = (ArrayList)markSortedList["outlinevisible"];
                // Uses the same test as fillvisible: only text equal to "true", ignoring case and
                // surrounding spaces, turns the border on.
                if (((string)outlineVisible[0]).ToLower(CultureInfo.InvariantCulture).Trim() == "true")
                {
                    p_fillBorder = true;
                }
                else
                {
                    p_fillBorder = false;
                }
            }
        }

        /// <summary>
        /// Appends, in this order, the mark type entry, the base entries, outline visible, fill and
        /// fill visible. The booleans are lowercased ("True" becomes "true"), which matches the
        /// test used by the SortedList constructor.
        /// </summary>
        internal override void OB(
            ref StringBuilder p_stringBuilder)
        {
            // The entry carries the class namespace as well as the resource string for the mark
            // type.
            StringBuilder markTypeString = p_stringBuilder.AppendFormat(
                SR.GetString("MarkTypeFormat"),
                SR.GetString("ArtEllipseString"),
                typeof(EllipseMark).Namespace.ToString());
            base.OB(ref p_stringBuilder);
            StringBuilder outlineVisibleStr = p_stringBuilder.AppendFormat(
                SR.GetString("OutlineVisibleFormat"),
                p_fillBorder.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture));
            StringBuilder fillStr = p_stringBuilder.AppendFormat(CultureInfo.InvariantCulture,
                SR.GetString("FillFormat"),
                p_FillColor.ToLower(CultureInfo.InvariantCulture));
            p_stringBuilder.AppendFormat(CultureInfo.InvariantCulture,
                SR.GetString("FillVisibleFormat"),
                p_fillFillColor.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture));
            // Drops a single trailing comma left by the last format, so the entry list ends
            // without a separator; only one character is removed.
            if (p_stringBuilder[p_stringBuilder.Length - 1] == ',')
            {
                StringBuilder removedChar = p_stringBuilder.Remove(p_stringBuilder.Length - 1, 1);
            }
        }
        /// <summary>
        /// Starts from the object made by the base class and tags it as an ellipse. The Border and
        /// FillColor elements are written only when their flags allow it, and their absence is how
        /// the XML constructor reads "off".
        /// </summary>
        internal override ImGearARTMarkObjectXML MB()
        {
            ImGearARTMarkObjectXML markObject = base.MB();
            markObject.ItemElementName = ItemChoiceType.ELLIPSE;
            ImGearARTEllipseXML xmlEllipse = new ImGearARTEllipseXML();
            if (p_fillBorder)
            {
                xmlEllipse.Border = GetMarkBorderXML();
            }
            // A null color is skipped even when the fill flag is set, so FillColor is left out and
            // later reads back as no fill.
            if (p_fillFillColor && p_FillColor != null)
            {
                xmlEllipse.FillColor = new ImGearARTXMLrgb();
                // The returned bytes are used as red, green and blue at indexes 0, 1 and 2.
                byte[] fillColorBytes = ColorConvert.ConvertHexToRGB(p_FillColor);
                xmlEllipse.FillColor.Red = fillColorBytes[0];
                xmlEllipse.FillColor.Green = fillColorBytes[1];
                xmlEllipse.FillColor.Blue = fillColorBytes[2];
            }

            xmlEllipse.Bounds = GetXMLBounds();
            xmlEllipse.Mark = new ImGearARTMarkXML();
            xmlEllipse.Mark.Visible = Visible;
            // The mark type is stored as its integer value.
            xmlEllipse.Mark.Type = ((int)ImGearARTMarkType.ELLIPSE);
            // UserData is always written as empty here, whatever the mark holds.
            xmlEllipse.Mark.UserData = string.Empty;
            xmlEllipse.Opacity = Convert.ToInt32(Opacity);
            markObject.Item = xmlEllipse;
            return markObject;
        }

        /// <summary>
        /// Builds a native ellipse, with one of four constructors chosen by the flags: fill and
        /// border, border only, fill only, or neither. The rectangle is stored as edges, so X 10
        /// with Width 30 gives Left 10 and Right 40.
        /// </summary>
        internal override ImGearARTMark NB()
        {
            ImGearARTEllipse ellipse = null;
            ImGearRectangle ellipseRectangle = new ImGearRectangle();
            ImGearRGBQuad fillColor;
            ImGearRGBQuad borderColor;
            ImGearARTPenStyle penStyle;
            int borderWidth = 0;
            int opacity = 0;
            opacity = Convert.ToInt32(Opacity);
            ellipseRectangle.Left = Convert.ToInt32(Bounds.X);
            ellipseRectangle.Top = Convert.ToInt32(Bounds.Y);
            // Right and Bottom are derived from the rounded Left and Top plus the rounded size.
            ellipseRectangle.Right = ellipseRectangle.Left + Convert.ToInt32(Bounds.Width);
            ellipseRectangle.Bottom = ellipseRectangle.Top + Convert.ToInt32(Bounds.Height);
            penStyle = (ImGearARTPenStyle)BorderStyle;
            byte[] fillColorBytes;
            // The full constructor needs all three conditions; a set fill flag with a null color
            // falls through to the border-only or neither case.
            if (p_fillFillColor && p_FillColor != null && p_fillBorder)
            {
                fillColorBytes = ColorConvert.ConvertHexToRGB(p_FillColor);

                fillColor = new ImGearRGBQuad(fillColorBytes[0], fillColorBytes[1],
                fillColorBytes[2]);

                fillColorBytes = ColorConvert.ConvertHexToRGB(BorderColor);

                borderColor = new ImGearRGBQuad(fillColorBytes[0], fillColorBytes[1],
                fillColorBytes[2]);

                borderWidth = Convert.ToInt32(BorderWidth);

                // Only this constructor receives the opacity directly; the other branches rely on
                // the assignment below.
                ellipse = new ImGearARTEllipse(
                   ellipseRectangle,
                   fillColor,
                   borderColor,
                   penStyle,
                   borderWidth,
                   opacity);
            }
            else if (p_fillBorder)
            {
                #region "Border only"
                fillColorBytes = ColorConvert.ConvertHexToRGB(BorderColor);

                borderColor = new ImGearRGBQuad(fillColorBytes[0], fillColorBytes[1],
                fillColorBytes[2]);

                borderWidth = Convert.ToInt32(BorderWidth);
                fillColor = new ImGearRGBQuad(0, 0, 0);

                // The border color, pen style and width alone define this ellipse, with no
                // interior.
                ellipse = new ImGearARTEllipse(
                   ellipseRectangle,
                   borderColor,
                   penStyle,
                   borderWidth);
                #endregion
            }
            else if (p_fillFillColor && p_FillColor != null)
            {
                #region "Fill only"
                fillColorBytes = ColorConvert.ConvertHexToRGB(p_FillColor);
                fillColor = new ImGearRGBQuad(fillColorBytes[0], fillColorBytes[1],
                fillColorBytes[2]);
                // Only the rectangle and fill color are given, so the border is left to the native
                // constructor.
                ellipse = new ImGearARTEllipse(
                   ellipseRectangle,
                   fillColor);
                borderWidth = 0;
                #endregion
            }
            else
            {
                #region "Neither border nor fill"
                // A null fill with no border gives an outline-free, unfilled ellipse.
                ellipse = new ImGearARTEllipse(ellipseRectangle, null);
                borderColor = new ImGearRGBQuad(0, 0, 0);
                fillColor = new ImGearRGBQuad(0, 0, 0);
                borderWidth = 0;
                #endregion
            }

            // Opacity is applied only when positive; at zero or below the native object keeps
            // whatever value its constructor set.
            if (opacity > 0)
            {
                ellipse.Opacity = opacity;
            }
            ellipse.Visible = Visible;
            return ellipse;
        }
    }

    /// <summary>
    /// Represents a line between two points.
    /// </summary>
    /// <remarks>
    /// </remarks>
    /// <seealso cref="AnnotationMark"/>
    [DataContract]
    [KnownType(typeof(LineMark))]
    public class LineMark : AnnotationMark
    {
        /// <summary>
        /// The From fields describe the start arrowhead and the To fields describe the end
        /// arrowhead; Sha, Shl and Sht expose the start head, while Eha, Ehl and Eht expose the end
        /// head.
        /// </summary>
        double p_FromHeadAngle;
        double p_FromHeadLength;
        double p_ToHeadAngle;
        double p_ToHeadLength;
        LineHeadType p_FromHeadType;
        LineHeadType p_ToHeadType;
        /// <summary>
        /// Arrowhead fill color, written to the XML only when p_fillFillColor is set.
        /// </summary>
        string p_FillColor;
        bool p_fillFillColor;
        /// <summary>
        /// Line vertices; NB reads indexes 0 and 1, so it needs at least two points.
        /// </summary>
        PointF[] p_Points;

        /// <summary>
        /// Determines the points that stand for the vertices of line.
        /// </summary>
        [DataMember(Name = "p")]
        public PointF[] P
        {
            get { return p_Points; }
            set { p_Points = value; }
        }

        /// <summary>
        /// Determines the angle from the head to a tail.
        /// </summary>
        [DataMember(Name = "eha")]
        public double Eha
        {
            get { return p_ToHeadAngle; }
            set { p_ToHeadAngle = value; }
        }
        /// <summary>
        /// Determines the length of the head.
        /// </summary>
        [DataMember(Name = "ehl")]
        public double Ehl
        {
            get { return p_ToHeadLength; }
            set { p_ToHeadLength = value; }
        }

        /// <summary>
        /// Determines the line head type.
        /// </summary>
        [DataMember(Name = "eht")]
        public LineHeadType Eht
        {
            get { return p_ToHeadType; }
            set { p_ToHeadType = value; }
        }

        /// <summary>
        /// Determines the colour of head
        /// </summary>
        [DataMember(Name = "hfc")]
        public string Hfc
        {
            get { return p_FillColor; }
            set { p_FillColor = value; }
        }

        /// <summary>
        /// Determines the angle from the head to a tail.
        /// </summary>
        [DataMember(Name = "sha")]
        public double Sha
        {
            get { return p_FromHeadAngle; }
            set { p_FromHeadAngle = value; }
        }
        /// <summary>
        /// Determines the length of the head.
        /// </summary>
        [DataMember(Name = "shl")]
        public double Shl
        {
            get { return p_FromHeadLength; }
            set { p_FromHeadLength = value; }
        }

        /// <summary>
        /// Determines the line head type.
        /// </summary>
        [DataMember(Name = "sht")]
        public LineHeadType Sht
        {
            get { return p_FromHeadType; }
            set { p_FromHeadType = value; }
        }

        /// <summary>
        /// Determines whether to show interior or not.
        /// </summary>
        [DataMember(Name = "fv")]
        public bool Fv
        {
            get { return p_fillFillColor; }
            set { p_fillFillColor = value; }
        }

        /// <summary>
        /// Initializes a new <see cref="LineMark"/> instance.
        /// </summary>
        internal LineMark()
            : base(MarkType.Line)
        {
            // Two default points, both at the origin, and no arrowheads.
            p_Points = new PointF[2];
            p_FromHeadType = LineHeadType.None;
            p_ToHeadType = LineHeadType.None;

        }

        /// <summary>
        /// Bounds fall back to zero when missing. xml.Line, Points, StartHead and EndHead are read
        /// without null checks, so they must be present. Line color, width and style go to the base
        /// border properties, matching MB, which writes them back through GetMarkBorderXML.
        /// </summary>
        internal LineMark(ImGearARTMarkObjectXML markObject)
            : base(MarkType.Line)
        {
            ImGearARTLineXML xml = (ImGearARTLineXML)markObject.Item;

            if (xml.Bounds != null)
            {
                SetBounds(xml.Bounds.X, xml.Bounds.Y, xml.Bounds.Width, xml.Bounds.Height);
            }
            else
            {
                SetBounds(0, 0, 0, 0);
            }
            this.BorderColor = ColorConvert.ConvertRGBToHex(xml.Line.Color.Red, xml.Line.Color.Green, xml.Line.Color.Blue); ;
            this.BorderWidth = xml.Line.Width;
            this.BorderStyle = (PenStyle)xml.Line.Style;

            Opacity = xml.Opacity;
            Visible = xml.Mark.Visible;
            MarkName = markObject.ID.ToString(CultureInfo.InvariantCulture);
            // Every XML point is copied, with each coordinate cast to float; the count is not
            // limited to two here.
            int count = xml.Points.Length;
            p_Points = new PointF[count];
            for (int i = 0; i < count; i++)
            {
                PointF temppoints = new PointF((float)xml.Points[i].X, (float)xml.Points[i].Y);
                p_Points[i] = temppoints;
            }

            p_FromHeadAngle = xml.StartHead.Angle;
            p_FromHeadLength = xml.StartHead.Length;
            p_FromHeadType = (LineHeadType)xml.StartHead.Type;

            p_ToHeadAngle = xml.EndHead.Angle;
            p_ToHeadLength = xml.EndHead.Length;
            p_ToHeadType = (LineHeadType)xml.EndHead.Type;

            if (xml.FillColor != null)
            {
                p_FillColor = ColorConvert.ConvertRGBToHex(xml.FillColor.Red, xml.FillColor.Green, xml.FillColor.Blue); ;
                p_fillFillColor = true;
            }
            else
            {
                //continue default
                p_FillColor = "Black";
                p_fillFillColor = false;

            }
        }

        /// <summary>
        /// The native line always gives exactly two points, from its start and end. A missing head
        /// fill color becomes the hex for 0,0,0 rather than the name "Black" used elsewhere.
        /// </summary>
        internal LineMark(ImGearARTLine line)
            : base(MarkType.Line)
        {
            SetBounds(line.Bounds.Left, line.Bounds.Top, line.Bounds.Width, line.Bounds.Height);
            this.BorderColor = ColorConvert.ConvertRGBToHex(line.Color.Red, line.Color.Green, line.Color.Blue);
            this.BorderWidth = line.Width;
            this.BorderStyle = (PenStyle)line.Style;

            Opacity = line.Opacity;
            Visible = line.Visible;
            MarkName = line.Id.ToString();
            UserData = line.UserData;

            p_Points = new PointF[2];
            p_Points[0] = new PointF(line.StartPoint.X, line.StartPoint.Y);
            p_Points[1] = new PointF(line.EndPoint.X, line.EndPoint.Y);

            p_FromHeadAngle = line.StartHeadAngle;
            p_FromHeadLength = line.StartHeadLength;
            p_FromHeadType = (LineHeadType)line.StartHeadType;

            p_ToHeadAngle = line.EndHeadAngle;
            p_ToHeadLength = line.EndHeadLength;
            p_ToHeadType = (LineHeadType)line.EndHeadType;
            if (line.HeadFillColor != null)
            {
                p_FillColor = ColorConvert.ConvertRGBToHex(line.HeadFillColor.Red, line.HeadFillColor.Green,
                line.HeadFillColor.Blue);
                p_fillFillColor = true;
            }
            else
            {
                //continue default
                p_FillColor = ColorConvert.ConvertRGBToHex(0, 0, 0);
                p_fillFillColor = false;

            }
        }

        /// <summary>
        /// Defaults are angle 15, length 25, no heads and a red fill shown; Parse_Double gets the
        /// same 15 and 25 as fallbacks, so bad text keeps the default.
        /// </summary>
        internal LineMark(SortedList markSortedList)
            : base(MarkType.Line)
        {
            p_FromHeadAngle = 15;
            p_FromHeadLength = 25;
            p_FromHeadType = LineHeadType.None;
            p_ToHeadAngle = 15;
            p_ToHeadLength = 25;
            p_ToHeadType = LineHeadType.None;
            p_FillColor = "Red";
            p_fillFillColor = true;
            SetBoundingRectangle(markSortedList);
            SetLinePoints(markSortedList, out p_Points);

            if (markSortedList.ContainsKey("sthal"))
            {
                ArrayList sthalValues = (ArrayList)markSortedList["sthal"];
                p_FromHeadAngle = ImGearService.Parse_Double((string)sthalValues[0], 15);
            }
            if (markSortedList.ContainsKey("sthll"))
            {
                ArrayList sthllValues = (ArrayList)markSortedList["sthll"];
                p_FromHeadLength = ImGearService.Parse_Double((string)sthllValues[0], 25);
            }
            if (markSortedList.ContainsKey("sthlt"))
            {
                ArrayList sthltValues = (ArrayList)markSortedList["sthlt"];
                bool success;
                int num;
                // When int.TryParse fails it sets num to 0, so unparsable text gives
                // (LineHeadType)0.
                success = int.TryParse((string)sthltValues[0], out num);
                p_FromHeadType = (LineHeadType)num;
            }
            if (markSortedList.ContainsKey("ptheal"))
            {
                ArrayList ptheal = (ArrayList)markSortedList["ptheal"];
                p_ToHeadAngle = ImGearService.Parse_Double((string)ptheal[0], 15);
            }
            // "ptheal" and "ptheaL" differ only in the case of the last letter and are read as
            // separate keys, one for the end head angle and one for its length.
            if (markSortedList.ContainsKey("ptheaL"))
            {
                ArrayList ptheaL = (ArrayList)markSortedList["ptheaL"];
                p_ToHeadLength = ImGearService.Parse_Double((string)ptheaL[0], 25);
            }
            if (markSortedList.ContainsKey("pthelt"))
            {
                ArrayList pthelt = (ArrayList)markSortedList["pthelt"];
                bool success;
                int num;
                success = int.TryParse((string)pthelt[0], out num);
                p_ToHeadType = (LineHeadType)num;
            }
            if (markSortedList.ContainsKey("fill"))
            {
                ArrayList markArray = (ArrayList)markSortedList["fill"];
                p_FillColor = (string)markArray[0];
            }
            if (markSortedList.ContainsKey("fillvisible"))
            {
                ArrayList fillValue = (ArrayList)markSortedList["fillvisible"];
                if (((string)fillValue[0]).ToLower(CultureInfo.InvariantCulture).Trim() == "true")
                {
                    p_fillFillColor = true;
                }
                else
                {
                    p_fillFillColor = false;
                }
            }
        }

        /// <summary>
        /// Appends the type entry, the base entries, then fill, the start head type, angle and
        /// length, the end head type, angle and length, and fill visible, followed by the points.
        /// Head types are written as integers, which the SortedList constructor reads back with
        /// int.TryParse.
        /// </summary>
        internal override void OB(
            ref StringBuilder p_stringBuilder)
        {
            p_stringBuilder.AppendFormat(
                SR.GetString("MarkTypeFormat"),
                SR.GetString("ArtLinesString"),
                typeof(LineMark).Namespace.ToString());
            base.OB(ref p_stringBuilder);
            p_stringBuilder.AppendFormat(CultureInfo.InvariantCulture,
                SR.GetString("FillFormat"),
                p_FillColor.ToLower(CultureInfo.InvariantCulture));
            StringBuilder startHeadType = p_stringBuilder.AppendFormat(CultureInfo.InvariantCulture,
                SR.GetString("StartHeadTypeFormat"),
                ((int)p_FromHeadType).ToString(CultureInfo.InvariantCulture));
            StringBuilder startHeadAngle = p_stringBuilder.AppendFormat(CultureInfo.InvariantCulture,
                SR.GetString("StartHeadAngleFormat"),
                p_FromHeadAngle.ToString(CultureInfo.InvariantCulture));
            StringBuilder startHeadLength = p_stringBuilder.AppendFormat(CultureInfo.InvariantCulture,
                SR.GetString("StartHeadLengthFormat"),
                p_FromHeadLength.ToString(CultureInfo.InvariantCulture));
            p_stringBuilder.AppendFormat(CultureInfo.InvariantCulture,
                SR.GetString("EndHeadTypeFormat"),
                ((int)p_ToHeadType).ToString(CultureInfo.InvariantCulture));
            p_stringBuilder.AppendFormat(CultureInfo.InvariantCulture,
                SR.GetString("EndHeadAngleFormat"),
                p_ToHeadAngle.ToString(CultureInfo.InvariantCulture));
            StringBuilder endHeadLength = p_stringBuilder.AppendFormat(CultureInfo.InvariantCulture,
                SR.GetString("EndHeadLengthFormat"),
                p_ToHeadLength.ToString(CultureInfo.InvariantCulture));
            p_stringBuilder.AppendFormat(CultureInfo.InvariantCulture,
                SR.GetString("FillVisibleFormat"),
                p_fillFillColor.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture));
            // The points are appended last through the base class helper.
            InternalAppendStringValuePoints(ref p_stringBuilder, p_Points);
        }
        /// <summary>
        /// Tags the base object as a line and marks it not closed. Head angles and lengths go from
        /// double to int through Convert.ToInt32, which rounds halves to even: 15.5 becomes 16, and
        /// 14.5 becomes 14.
        /// </summary>
        internal override ImGearARTMarkObjectXML MB()
        {
            ImGearARTMarkObjectXML markObject = base.MB();
            markObject.ItemElementName = ItemChoiceType.LINE;
            ImGearARTLineXML xmlLine = new ImGearARTLineXML();
            if (p_fillFillColor && p_FillColor != null)
            {
                #region "filling color defined"
                xmlLine.FillColor = new ImGearARTXMLrgb();
                byte[] fillColorBytes = ColorConvert.ConvertHexToRGB(p_FillColor);
                xmlLine.FillColor.Red = fillColorBytes[0];
                xmlLine.FillColor.Green = fillColorBytes[1];
                xmlLine.FillColor.Blue = fillColorBytes[2];
                #endregion
            }
            xmlLine.Bounds = GetXMLBounds();
            xmlLine.Closed = false;

            xmlLine.EndHead = new ImGearARTXMLhead();
            xmlLine.EndHead.Angle = Convert.ToInt32(p_ToHeadAngle);
            xmlLine.EndHead.Length = Convert.ToInt32(p_ToHeadLength);
            xmlLine.EndHead.Type = (int)p_ToHeadType;
            xmlLine.StartHead = new ImGearARTXMLhead();
            xmlLine.StartHead.Angle = Convert.ToInt32(p_FromHeadAngle);
            xmlLine.StartHead.Length = Convert.ToInt32(p_FromHeadLength);
            xmlLine.StartHead.Type = (int)p_FromHeadType;
            // The line color, width and style come from the base border properties, which the XML
            // constructor reads back from xml.Line.
            xmlLine.Line = GetMarkBorderXML();
            // Every point is written, and each float coordinate is rounded the same way: 2.5
            // becomes 2, and 3.5 becomes 4.
            xmlLine.Points = new ImGearARTXMLpoint[p_Points.Length];

            for (int i = 0; i < p_Points.Length; i++)
            {
                ImGearARTXMLpoint tempPoint = new ImGearARTXMLpoint();
                tempPoint.X = Convert.ToInt32(p_Points[i].X);
                tempPoint.Y = Convert.ToInt32(p_Points[i].Y);
                xmlLine.Points[i] = tempPoint;
            }
            xmlLine.Mark = new ImGearARTMarkXML();
            xmlLine.Mark.Visible = Visible;
            xmlLine.Mark.Type = ((int)ImGearARTMarkType.LINE);
            xmlLine.Mark.UserData = string.Empty;
            // Opacity is converted to an integer for the XML field.
            xmlLine.Opacity = Convert.ToInt32(Opacity);
            markObject.Item = xmlLine;


            return markObject;
        }

        /// <summary>
        /// Builds a native line from the first two points only. When the fill is set and its color
        /// is not null, one constructor takes the line and head settings together; otherwise a
        /// shorter constructor is used and the head settings are assigned afterwards, so both paths
        /// end with the same heads. Unlike the ellipse, opacity is always passed.
        /// </summary>
        internal override ImGearARTMark NB()
        {
            ImGearARTLine line = null;
            ImGearRGBQuad lineColor, fillColor;
            ImGearARTPenStyle penStyle;
            int borderWidth = 0;
            int opacity = 0;
            byte[] fillColorBytes;
            ImGearPoint startPoint, endPoint;
            int fromHeadAngle, fromHeadLength;
            ImGearARTLineHeadType fromHeadType = (ImGearARTLineHeadType)p_FromHeadType;
            fromHeadAngle = Convert.ToInt32(p_FromHeadAngle);
            fromHeadLength = Convert.ToInt32(p_FromHeadLength);
            int toHeadAngle, toHeadLength;
            ImGearARTLineHeadType toHeadType = (ImGearARTLineHeadType)p_ToHeadType;
            toHeadAngle = Convert.ToInt32(p_ToHeadAngle);
            toHeadLength = Convert.ToInt32(p_ToHeadLength);
            opacity = Convert.ToInt32(Opacity);
            penStyle = (ImGearARTPenStyle)BorderStyle;
            // BorderColor is converted before the point check, so it must be a valid hex string
            // even when the method returns null.
            fillColorBytes = ColorConvert.ConvertHexToRGB(BorderColor);
            lineColor = new ImGearRGBQuad(fillColorBytes[0], fillColorBytes[1],
            fillColorBytes[2]);
            borderWidth = Convert.ToInt32(BorderWidth);
            // A null points array yields null instead of a line, so callers must handle a missing
            // native mark.
            if (p_Points == null)
            {
                return null;
            }
            startPoint = new ImGearPoint();
            // Float coordinates are rounded to integers, with halves going to the even value.
            startPoint.X = Convert.ToInt32(p_Points[0].X);
            startPoint.Y = Convert.ToInt32(p_Points[0].Y);
            endPoint = new ImGearPoint();
            endPoint.X = Convert.ToInt32(p_Points[1].X);
            endPoint.Y = Convert.ToInt32(p_Points[1].Y);
            if (p_fillFillColor && p_FillColor != null)
            {
                #region "Fill color defined"
                fillColorBytes = ColorConvert.ConvertHexToRGB(p_FillColor);
                fillColor = new ImGearRGBQuad(fillColorBytes[0], fillColorBytes[1],
                fillColorBytes[2]);
                line = new ImGearARTLine(
                startPoint,
                endPoint,
                lineColor,
                penStyle,
                borderWidth,
                opacity,
                fillColor,
                fromHeadType,
                fromHeadAngle,
                fromHeadLength,
                toHeadType,
                toHeadAngle,
                toHeadLength
                );
                #endregion
            }
            else
            {
                #region "Fill color undefined"
                line = new ImGearARTLine(
               startPoint,
               endPoint,
               lineColor,
               penStyle,
               borderWidth,
               opacity);
                // The shorter constructor takes no head settings, so they are set here to match
                // the filled branch.
                line.StartHeadAngle = fromHeadAngle;
                line.StartHeadLength = fromHeadLength;
                line.StartHeadType = fromHeadType;
                line.EndHeadAngle = toHeadAngle;
                line.EndHeadLength = toHeadLength;
                line.EndHeadType = toHeadType;
                #endregion
            }

            // Visibility is set on both branches; on the filled branch the fill color doubles as
            // the head fill.
            line.Visible = Visible;

            return line;
        }
    }
}
