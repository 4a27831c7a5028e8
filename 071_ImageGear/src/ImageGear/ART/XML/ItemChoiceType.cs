namespace ImageGear.ART.XML;

/// <summary>
/// IncludeInSchema=false leaves this enum out of generated schemas; the member names are the XML
/// choice element names, so renaming one breaks reading stored data.
/// </summary>
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/ARTXMLStorage.xsd", IncludeInSchema=false)]
public enum ItemChoiceType {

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

    ELLIPSE,

    // The web service's (034) placeholder kinds, for marks no element stands for: as RESERVED.
    Freehand = RESERVED,

    Export = RESERVED,
}
