/*
 * Declares a twenty-member enum in its own XML namespace, kept out of exported schemas by
 * IncludeInSchema = false. Values run from 0 to 19 by position, so POINT here is 0 while
 * ImGearARTMarkType.POINT is 516.
 */
namespace ImageGear.ART.XML
{
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(	Namespace = "http://tempuri.org/ARTXMLStorage.xsd",
							                    IncludeInSchema = false
							                   )
	]

    public enum ItemChoiceType
    {
        POINT,

        POLYLINE,

        TEXT,

        LINE,

        PROTRACTOR,

        RECTANGLE,

        AUDIO,

        POPUPTEXT,

        RULER,

        CURVE,

        IMAGE,

        POLYRULER,

        CUSTOM,

        HOTSPOT,

        ENCRYPTION,
  
        RESERVED,

        BUTTON,

        RICH_TEXT,

        POLYGON,

        ELLIPSE

    }
}
