/*
 * Converts a rectangle annotation into this web-side model from three sources: an ART XML mark
 * object, a native ART rectangle mark, or a sorted list of parameters. It then writes the
 * annotation back out as a formatted string, an XML mark object, or a native ART rectangle. The
 * constructors fill the border flag, the fill colour and the fill flag, plus inherited line,
 * bounds, opacity, visibility and id fields. OB, MB and NB read those same fields to build their
 * output. Colours are kept as hex strings and pass through ColorConvert to and from RGB bytes. The
 * three DataMember properties expose fill colour, fill flag and border flag under short names for
 * data contract serialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Globalization;

using System.Runtime.Serialization;
using System.ServiceModel.Web;
using System.Drawing;
using System.ServiceModel;

namespace ImageGear.Web
{
    /// <summary>
    /// This Class is to read the Rectangle Object Properties in to local variables of 
    /// RectangleMark.
    /// It inherits features of AnnotationMark
    /// </summary>
    [DataContract]
    [KnownType(typeof(RectangleMark))]
    public class RectangleMark : AnnotationMark
    {
        #region Private Members
        /// <summary>
        /// Whether an outline is drawn; it decides whether MB writes a Border element and which ART
        /// constructor NB picks.
        /// </summary>
        private bool _border;
        /// <summary>
        /// Fill colour as a hex string such as "#FFFFFF"; it is turned into RGB bytes only when MB
        /// or NB build output.
        /// </summary>
        private string m_fillColor;

        /// <summary>
        /// Whether the fill colour is applied; a colour can be stored while this is false.
        /// </summary>
        private bool m_filled;
        #endregion Private Members
        #region Constructors

        /// <summary>
        /// The constructor sets the default Rectangle mark properties
        /// </summary>
        internal RectangleMark()
            : base(MarkType.Rectangle)
        {
            // Defaults are a white fill with a border.
            m_filled = true;
            m_fillColor = "#FFFFFF";
            _border = true;
        }

        internal RectangleMark(ImageGear.ART.XML.ImGearARTMarkObjectXML mark)
            : base(MarkType.Rectangle)
        {
            // The explicit cast expects a rectangle item; any other item type throws
            // InvalidCastException here.
            ART.XML.ImGearARTRectangleXML rectangleMark = (ART.XML.ImGearARTRectangleXML)mark.Item;

            // Missing bounds leave the inherited bounds untouched.
            if (null != rectangleMark.Bounds)
            {
                this.SetBounds(rectangleMark.Bounds.X, rectangleMark.Bounds.Y, rectangleMark.Bounds.Width, rectangleMark.Bounds.Height);
            }

            if (null != rectangleMark.Border)
            {
                // A border counts as present only when both the element and its colour exist;
                // otherwise the line fields are reset to black, width zero and solid.
                if (null != rectangleMark.Border.Color)
                {
                    _border = true;

                    this.m_lineColor = ColorConvert.ConvertRGBToHex((Int32)rectangleMark.Border.Color.Red,
                                                                        (Int32)rectangleMark.Border.Color.Green,
                                                                        (Int32)rectangleMark.Border.Color.Blue);

                    this.m_lineWidth = rectangleMark.Border.Width;
                    // The pen style is cast by numeric value, so the web and ART enums are taken
                    // to share numbering.
                    this.m_lineStyle = (ImageGear.Web.PenStyle)rectangleMark.Border.Style;
                }
                else
                {
                    _border = false;

                    this.m_lineColor = "#000000";
                    this.m_lineWidth = 0;
                    this.m_lineStyle = ImageGear.Web.PenStyle.Solid;
                }
            }
            else
            {
                _border = false;

                this.m_lineColor = "#000000";
                this.m_lineWidth = 0;
                this.m_lineStyle = ImageGear.Web.PenStyle.Solid;
            }


            // A missing fill colour means unfilled, with black stored only as a placeholder.
            if (null != rectangleMark.FillColor)
            {
                this.m_fillColor = ColorConvert.ConvertRGBToHex((Int32)rectangleMark.FillColor.Red, (Int32)rectangleMark.FillColor.Green, (Int32)rectangleMark.FillColor.Blue);
                m_filled = true;
            }
            else
            {
                this.m_fillColor = "#000000";
                m_filled = false;
            }

            this.m_opacity = rectangleMark.Opacity;

            this.m_visible = rectangleMark.Mark.Visible;

            // The id is formatted with the invariant culture so it does not vary with server
            // locale.
            this.m_id = mark.ID.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Mirrors the XML constructor but reads edges from the native mark, does not null-check
        /// Bounds, and also copies user data.
        /// </summary>
        internal RectangleMark(ART.ImGearARTRectangle mark)
            : base(MarkType.Rectangle)
        {
            this.SetBounds(
                mark.Bounds.Left,
                mark.Bounds.Top,
                mark.Bounds.Width,
                mark.Bounds.Height);

            if (null != mark.Border)
            {
                if (null != mark.Border.Color)
                {
                    _border = true;

                    this.m_lineColor = ColorConvert.ConvertRGBToHex(mark.Border.Color.Red, mark.Border.Color.Green, mark.Border.Color.Blue);
                    this.m_lineWidth = mark.Border.Width;
                    this.m_lineStyle = (ImageGear.Web.PenStyle)mark.Border.Style;
                }
                else
                {
                    _border = false;

                    this.m_lineColor = "#000000";
                    this.m_lineWidth = 0;
                    this.m_lineStyle = ImageGear.Web.PenStyle.Solid;
                }
            }
            else
            {
                _border = false;

                this.m_lineColor = "#000000";
this.m_lineWidth = 0;
this.m_lineStyle = ImageGear.Web.PenStyle.Solid;
}

if (null != mark.FillColor)
{
    this.m_fillColor = ColorConvert.ConvertRGBToHex(mark.FillColor.Red, mark.FillColor.Green, mark.FillColor.Blue);
    m_filled = true;
}
else
{
    this.m_fillColor = "#000000";
    m_filled = false;
}

this.m_opacity = mark.Opacity;

this.m_visible = mark.Visible;

// Unlike the XML path, this id uses the current culture.
this.m_id = mark.Id.ToString();

this.m_userdata = mark.UserData;
}

/// <summary>
/// Each value in the list is read as an ArrayList whose first element is a string; keys that are
/// absent keep the white, filled, bordered defaults.
/// </summary>
internal RectangleMark(SortedList arrayParams)
    : base(MarkType.Rectangle)
{
    /////// Rectangle mark specific //////
    m_filled = true;
    m_fillColor = "#FFFFFF";//Color.White;
    _border = true;

    //Verify the geometry first
    this.VerifyGeometry(arrayParams);

    // The fill colour string is taken as given, with no format check.
    if (arrayParams.ContainsKey(ImageMarkStrings.GetMarkString(ImageMarkStrings.KEY_MARK_FILL_COLOR)))
    {
        ArrayList colorValue = (ArrayList)arrayParams[ImageMarkStrings.GetMarkString(ImageMarkStrings.KEY_MARK_FILL_COLOR)];
        m_fillColor = (string)colorValue[0];
    }

    if (arrayParams.ContainsKey(ImageMarkStrings.GetMarkString(ImageMarkStrings.KEY_RECTANGLE_BORDER)))
    {
        ArrayList borderValue = (ArrayList)arrayParams[ImageMarkStrings.GetMarkString(ImageMarkStrings.KEY_RECTANGLE_BORDER)];

        // Only the text "true", ignoring case and surrounding whitespace, sets the border; any
        // other value, such as "1" or "yes", clears it.
        if (((string)borderValue[0]).ToLower(CultureInfo.InvariantCulture).Trim() == "true")
        {
            _border = true;
        }
        else
        {
            _border = false;
        }
    }

    if (arrayParams.ContainsKey(ImageMarkStrings.GetMarkString(ImageMarkStrings.KEY_RECTANGLE_FILLED)))
    {
        ArrayList fillValue = (ArrayList)arrayParams[ImageMarkStrings.GetMarkString(ImageMarkStrings.KEY_RECTANGLE_FILLED)];

        // Same parsing rule as the border flag.
        if (((string)fillValue[0]).ToLower(CultureInfo.InvariantCulture).Trim() == "true")
        {
            m_filled = true;
        }
        else
        {
            m_filled = false;
        }
    }

}

#endregion Constructors

#region Public Properties

/// <summary>
/// Rectangle Fill Color
/// </summary>
[DataMember(Name = "fc")]
public string Fc
{
    get
    {
        return m_fillColor;
    }
    set
    {
        // No validation is done; MB and NB later pass this value to ConvertHexToRGB.
        m_fillColor = value;
    }
}

/// <summary>
/// True if fill color is there for Rectangle else False
/// </summary>
[DataMember(Name = "fv")]
public bool Fv
{
    get
    {
        return m_filled;
    }
    set
    {
        m_filled = value;
    }
}

/// <summary>
/// True if Rectangle has border else False
/// </summary>
[DataMember(Name = "lv")]
public bool Lv
{
    get
    {
        return _border;
    }
    set
    {
        _border = value;
    }
}
        #endregion Public Properties

        #region Private Methods

/// <summary>
/// This method serializes all the read Rectangle Object properties to string value.
/// </summary>
/// <param name="stringValue">Serialized string value will be placed at its reference.</param>
internal override void OB(ref StringBuilder stringValue)
{
    // The type entry comes first and uses the namespace name "ImageGear.Web" as its value; base
    // fields follow, then the rectangle-specific ones.
    stringValue.AppendFormat(ImageMarkStrings.ERR_ARRAY_FORMAT_MARKER, ImageMarkStrings.GetMarkString(ImageMarkStrings.KEY_MARK_TYPE), typeof(RectangleMark).Namespace.ToString());

    base.OB(ref stringValue);

    // Booleans are lower-cased to "true" or "false", the form the SortedList constructor parses
    // back.
    stringValue.AppendFormat(ImageMarkStrings.ERR_LINE_VISIBLE_FORMAT, (_border.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture)));

    stringValue.AppendFormat(CultureInfo.InvariantCulture, ImageMarkStrings.ERR_MARK_FILL_COLOR, m_fillColor.ToLower(CultureInfo.InvariantCulture));
    stringValue.AppendFormat(CultureInfo.InvariantCulture, ImageMarkStrings.ERR_RECTANGLE_FILLED_FORMAT, m_filled.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture));

    //This will validate for the last , in the string
    if (stringValue[stringValue.Length - 1] == ',')
    {
        // Only one trailing comma is removed, so the list does not end with a separator.
        stringValue.Remove(stringValue.Length - 1, 1);
    }

}

/// <summary>
/// Starts from the base XML object, marks its item as a RECTANGLE, and attaches a newly built
/// rectangle item.
/// </summary>
internal override ImageGear.ART.XML.ImGearARTMarkObjectXML MB()
{
    ART.XML.ImGearARTMarkObjectXML mark = base.MB();

    mark.ItemElementName = ART.XML.ItemChoiceType.RECTANGLE;

    ART.XML.ImGearARTRectangleXML rectangle = new ART.XML.ImGearARTRectangleXML();
    // A Border element is written only when the flag is set; the XML constructor reads its absence
    // as no border, so the flag survives a round trip.
    if (_border)
    {
        rectangle.Border = this.GetBorderXML();
    }

    // Fill is written only when the mark is filled and has a colour; on reading, a missing fill
    // becomes unfilled.
    if (m_filled && null != m_fillColor)
    {
        rectangle.FillColor = new ART.XML.ImGearARTXMLrgb();
        byte[] colors = ColorConvert.ConvertHexToRGB(m_fillColor);
        rectangle.FillColor.Red = colors[0];
        rectangle.FillColor.Green = colors[1];
        rectangle.FillColor.Blue = colors[2];
    }

    rectangle.Bounds = this.GetBounds();

    rectangle.Mark = new ART.XML.ImGearARTMarkXML();
    rectangle.Mark.Visible = m_visible;
    // The type code is a fixed value and user data is written empty, so m_userdata is not carried
    // into the XML.
    rectangle.Mark.Type = 600;
    rectangle.Mark.UserData = string.Empty;

    rectangle.Opacity = Convert.ToInt32(m_opacity);

    mark.Item = rectangle;

    return mark;
}

/// <summary>
/// Chooses among four ART rectangle constructors from the border and fill flags, then sets opacity
/// and visibility.
/// </summary>
internal override ART.ImGearARTMark NB()
{
    ART.ImGearARTRectangle rectangleMark = null;
    Core.ImGearRectangle bounds = new Core.ImGearRectangle();

    Int32 opacity = 0;
    opacity = Convert.ToInt32(m_opacity);

    // Width and height become edges; for example, X 10, Y 20, Width 100, Height 50 give Left 10,
    // Top 20, Right 110, Bottom 70.
    bounds.Left = Convert.ToInt32(m_boundingRectangle.X);
    bounds.Top = Convert.ToInt32(m_boundingRectangle.Y);
    bounds.Right = bounds.Left + Convert.ToInt32(m_boundingRectangle.Width);
    bounds.Bottom = bounds.Top + Convert.ToInt32(m_boundingRectangle.Height);

    ART.ImGearARTPenStyle style = (ART.ImGearARTPenStyle)m_lineStyle;
    Int32 border = 0;
    // Both fill and border use the full constructor, which also takes opacity.
    if (m_filled && null != m_fillColor && _border)
    {
        byte[] colors = ColorConvert.ConvertHexToRGB(m_fillColor);

        Core.ImGearRGBQuad QuadForFill = new Core.ImGearRGBQuad((Int32)colors[0], (Int32)colors[1], (Int32)colors[2]);

        colors = ColorConvert.ConvertHexToRGB(m_lineColor);
        Core.ImGearRGBQuad QuadForBorder = new Core.ImGearRGBQuad((Int32)colors[0], (Int32)colors[1], (Int32)colors[2]);

        border = Convert.ToInt32(m_lineWidth);

        rectangleMark = new ART.ImGearARTRectangle(bounds, QuadForFill,
            QuadForBorder, style, border, opacity);
    }
    else
    {
        // Border only: any stored fill colour is ignored.
        if (_border)
        {
            byte[] colors = ColorConvert.ConvertHexToRGB(m_lineColor);
            Core.ImGearRGBQuad QuadForBorder = new Core.ImGearRGBQuad((Int32)colors[0], (Int32)colors[1], (Int32)colors[2]);
            border = Convert.ToInt32(m_lineWidth);
            rectangleMark = new ART.ImGearARTRectangle(bounds, QuadForBorder, style, border);
        }
        else if (m_filled && null != m_fillColor)
        {

            // Fill only: line colour, width and style are not used.
            byte[] colors = ColorConvert.ConvertHexToRGB(m_fillColor);
            Core.ImGearRGBQuad quadForFill = new Core.ImGearRGBQuad((Int32)colors[0], (Int32)colors[1], (Int32)colors[2]);
            rectangleMark = new ART.ImGearARTRectangle(bounds, quadForFill);
        }
        else
        {
            // Neither border nor fill: the rectangle is built with a null fill.
            rectangleMark = new ART.ImGearARTRectangle(bounds, null);
        }
    }

    // Opacity is applied only when it is positive; zero leaves whatever the ART object was created
    // with.
    if (opacity > 0)
    {
        rectangleMark.Opacity = opacity;
    }

    // Visibility is copied in every branch.
    rectangleMark.Visible = m_visible;

    return rectangleMark;
        }
        #endregion Private Methods
    }

}
