/*
 * Defines the classes that XmlSerializer maps to NotateXpress annotation XML; ReadPage in the
 * reader builds a serializer for NotateXpressAnnotations, deserializes the whole document, and
 * returns one NotateXpressAnnotationsPage from its Page array. Public fields map to child elements
 * by default, or to attributes and text where attributes say so. Every bool or enum attribute has
 * a matching XmlIgnore'd "Specified" flag, which tells a missing attribute apart from a default
 * value. Any XML content that no field here maps raises the serializer's unknown-element or
 * unknown-attribute event, and the reader stores it in AnnotationElementDataList under the object
 * being deserialized.
 */
using System.Xml.Serialization;

#pragma warning disable 1591

namespace ImageGear.ART.NotateXpress.Xml
{
    #region Notate Xpress synthetic types

    /// <summary>
    /// With an empty namespace and no element name given, the root element must be an unqualified
    /// NotateXpressAnnotations. This matches the node that IsNotateXpressStream looks for with
    /// SelectSingleNode.
    /// </summary>
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class NotateXpressAnnotations
    {
        /// <summary>
        /// XmlElement on an array maps each repeated Page child straight into the array, with no
        /// wrapper element. ReadPage indexes this array by position, so the page it returns is
        /// chosen by document order, not by the PageNumber attribute.
        /// </summary>
        [XmlElement("Page")]
        public NotateXpressAnnotationsPage[] Page;

        [XmlAttribute]
        public string CreatedBy;

        /// <summary>
        /// DataType "integer" keeps the xs:integer text in a string field. It is null when the
        /// attribute is absent, so callers must check for null and parse the text themselves.
        /// </summary>
        [XmlAttribute(DataType = "integer")]
        public string Version;

        [XmlAttribute]
        public string CreateDate;
    }

    #endregion

    #region Notate Xpress page

    /// <summary>
    /// Fields with no attribute are read and written as child elements named after the field. When
    /// writing, XmlSerializer emits them in declaration order, so reordering these fields changes
    /// the output order.
    /// </summary>
    public class NotateXpressAnnotationsPage
    {
        public string Author;

        public string Comments;

        public string Subject;

        public string Title;

        public string DefaultStampText;

        public string DefaultButtonText;

        /// <summary>
        /// A Font field becomes an element whose attributes and text come from the Font class; if
        /// the element is absent, the field stays null.
        /// </summary>
        public Font DefaultStampFont;

        public Font DefaultTextFont;

        public Font DefaultButtonFont;

        public Font DefaultRulerFont;

        public Font DefaultNoteFont;

        public Font DefaultProtractorFont;

        public NotateXpressAnnotationsPageTextToolbarDefault TextToolbarDefault;

        public NotateXpressAnnotationsPageRectangleToolbarDefault RectangleToolbarDefault;

        public NotateXpressAnnotationsPageEllipseToolbarDefault EllipseToolbarDefault;

        public NotateXpressAnnotationsPagePolygonToolbarDefault PolygonToolbarDefault;

        public NotateXpressAnnotationsPagePolyLineToolbarDefault PolyLineToolbarDefault;

        public NotateXpressAnnotationsPageLineToolbarDefault LineToolbarDefault;

        public NotateXpressAnnotationsPageFreehandToolbarDefault FreehandToolbarDefault;

        public NotateXpressAnnotationsPageStampToolbarDefault StampToolbarDefault;

        public NotateXpressAnnotationsPageImageToolbarDefault ImageToolbarDefault;

        public NotateXpressAnnotationsPageButtonToolbarDefault ButtonToolbarDefault;

        public NotateXpressAnnotationsPageRulerToolbarDefault RulerToolbarDefault;

        public NotateXpressAnnotationsPageBlockHighlightToolbarDefault BlockHighlightToolbarDefault;

        public NotateXpressAnnotationsPageNoteToolbarDefault NoteToolbarDefault;

        public NotateXpressAnnotationsPageProtractorToolbarDefault ProtractorToolbarDefault;

        /// <summary>
        /// Layer elements repeat directly under Page with no wrapper. If none are present, the
        /// array stays null rather than empty.
        /// </summary>
        [XmlElement("Layer")]
        public NotateXpressAnnotationsPageLayer[] Layer;

        /// <summary>
        /// Enum attributes are matched against the enum's XML names. An unknown value makes
        /// Deserialize throw, and ReadPage turns that into its corrupt-file error.
        /// </summary>
        [XmlAttribute]
        public InteractMode InteractMode;

        /// <summary>
        /// XmlSerializer sets this flag to true when it reads InteractMode, and writes InteractMode
        /// only while the flag is true. A new bool or enum attribute needs the same pair of fields
        /// to keep that behavior.
        /// </summary>
        [XmlIgnore]
        public bool InteractModeSpecified;

        /// <summary>
        /// Bool attributes accept the xs:boolean forms "true", "false", "1" and "0"; any other text
        /// makes deserialization fail.
        /// </summary>
        [XmlAttribute]
        public bool SaveAnnotations;

        [XmlIgnore]
        public bool SaveAnnotationsSpecified;

        [XmlAttribute]
        public bool UseToolbarMenu;

        [XmlIgnore]
        public bool UseToolbarMenuSpecified;

        [XmlAttribute]
        public bool LoadAnnotations;

        [XmlIgnore]
        public bool LoadAnnotationsSpecified;

        [XmlAttribute]
        public FontScaling FontScaling;

        [XmlIgnore]
        public bool FontScalingSpecified;

        [XmlAttribute]
        public bool MLECompatible;

        [XmlIgnore]
        public bool MLECompatibleSpecified;

        [XmlAttribute]
        public bool NXPEditors;

        [XmlIgnore]
        public bool NXPEditorsSpecified;

        [XmlAttribute]
        public bool UnicodeMode;

        [XmlIgnore]
        public bool UnicodeModeSpecified;

        [XmlAttribute]
        public bool TextToolArrows;

        [XmlIgnore]
        public bool TextToolArrowsSpecified;

        /// <summary>
        /// These dpi values are kept as raw integer text. MeasurementTranslator gets its resolution
        /// from an IImGearResolution, not from these fields.
        /// </summary>
        [XmlAttribute(DataType = "integer")]
        public string RecalibrateXdpi;

        [XmlAttribute(DataType = "integer")]
        public string RecalibrateYdpi;

        [XmlAttribute]
        public string LineScaling;

        [XmlAttribute(DataType = "integer")]
        public string PageNumber;

        [XmlAttribute(DataType = "integer")]
        public string ImageMappingWidth;

        [XmlAttribute(DataType = "integer")]
        public string ImageMappingHeight;

        /// <summary>
        /// Each unit abbreviation is plain text. An absent attribute leaves it null, while the
        /// per-unit abbreviations in MeasurementSizes are fixed at construction.
        /// </summary>
        [XmlAttribute]
        public string InchesAbbreviation;

        [XmlAttribute]
        public string FeetAbbreviation;

        [XmlAttribute]
        public string YardsAbbreviation;

        [XmlAttribute]
        public string MilesAbbreviation;

        [XmlAttribute]
        public string MicroMetersAbbreviation;

        [XmlAttribute]
        public string MillimetersAbbreviation;

        [XmlAttribute]
        public string CentimetersAbbreviation;

        [XmlAttribute]
        public string DecimetersAbbreviation;

        [XmlAttribute]
        public string MetersAbbreviation;

        [XmlAttribute]
        public string DekametersAbbreviation;

        [XmlAttribute]
        public string KilometersAbbreviation;

        [XmlAttribute]
        public string PixelsAbbreviation;

        [XmlAttribute]
        public string TwipsAbbreviation;

        [XmlAttribute]
        public string DegreesAbbreviation;

        [XmlAttribute]
        public string RadiansAbbreviation;

        [XmlAttribute(DataType = "integer")]
        public string ToolTipTimeEdit;

        [XmlAttribute(DataType = "integer")]
        public string ToolTipTimeInteractive;

        [XmlAttribute]
        public string DefaultPenColor;

        [XmlAttribute]
        public string DefaultTextColor;

        [XmlAttribute]
        public string DefaultBackColor;

        [XmlAttribute]
        public string DefaultFillColor;

        [XmlAttribute(DataType = "integer")]
        public string DefaultPenWidth;

        [XmlAttribute]
        public bool DefaultHighlightBack;

        [XmlIgnore]
        public bool DefaultHighlightBackSpecified;

        [XmlAttribute]
        public bool DefaultHighlightFill;

        [XmlIgnore]
        public bool DefaultHighlightFillSpecified;

        [XmlAttribute]
        public Tool DefaultTool;

        [XmlIgnore]
        public bool DefaultToolSpecified;

        [XmlAttribute(DataType = "integer")]
        public string NotateXpressVersion;

        [XmlAttribute]
        public Virtual Virtual;

        [XmlIgnore]
        public bool VirtualSpecified;
    }
    #endregion

    #region Notate Xpress font 

    /// <summary>
    /// Holds one font description: numeric attributes as integer text, plus the element's own text.
    /// </summary>
    public class Font
    {
        [XmlAttribute(DataType = "integer")]
        public string Height;

        [XmlAttribute(DataType = "integer")]
        public string Width;

        [XmlAttribute(DataType = "integer")]
        public string Escapement;

        [XmlAttribute(DataType = "integer")]
        public string Orientation;

        [XmlAttribute(DataType = "integer")]
        public string Weight;

        [XmlAttribute(DataType = "integer")]
        public string Italic;

        [XmlAttribute(DataType = "integer")]
        public string UnderLine;

        [XmlAttribute(DataType = "integer")]
        public string StrikeOut;

        [XmlAttribute(DataType = "integer")]
        public string CharSet;

        [XmlAttribute(DataType = "integer")]
        public string OutPrecision;

        [XmlAttribute(DataType = "integer")]
        public string ClipPrecision;

        [XmlAttribute(DataType = "integer")]
        public string Quality;

        [XmlAttribute(DataType = "integer")]
        public string PitchAndFamily;

        /// <summary>
        /// XmlText maps the element's character content to this field, so a Font element reads as
        /// attributes plus an inner string.
        /// </summary>
        [XmlText]
        public string Value;
    }

    #endregion

    #region Notate Xpress layer protractor

    /// <summary>
    /// Holds one protractor layer item. Text fields, point lists and its font are child elements,
    /// and the remaining fields are attributes with "Specified" flags.
    /// </summary>
    public class NotateXpressAnnotationsPageLayerProtractor
    {
        public string ItemName;

        public string UserString;

        public string ToolTipText;

        /// <summary>
        /// XmlArrayItem produces a Points wrapper element holding Point children, each read as a
        /// NotateXpressPointType. IsNullable false means null entries are left out instead of being
        /// written with xsi:nil.
        /// </summary>
        [XmlArrayItem("Point", IsNullable = false)]
        public NotateXpressPointType[] Points;

        [XmlArrayItem("Point", IsNullable = false)]
        public NotateXpressPointType[] BoundingRectangle;

        public Font Font;

        [XmlAttribute]
        public string PenColor;

        [XmlAttribute(DataType = "integer")]
        public string PenWidth;

        [XmlAttribute]
        public bool Locked;

        [XmlIgnore]
        public bool LockedSpecified;

        [XmlAttribute]
        public bool Visible;

        [XmlIgnore]
        public bool VisibleSpecified;

        [XmlAttribute]
        public bool ShowHandles;

        [XmlIgnore]
        public bool ShowHandlesSpecified;

        [XmlAttribute]
        public bool Moveable;

        [XmlIgnore]
        public bool MoveableSpecified;

        [XmlAttribute]
        public PenStyle PenStyle;

        [XmlIgnore]
        public bool PenStyleSpecified;

        [XmlAttribute]
        public PenFillStyle PenFillStyle;

        [XmlIgnore]
        public bool PenFillStyleSpecified;

        [XmlAttribute]
        public bool Selected;

        [XmlIgnore]
        public bool SelectedSpecified;

        [XmlAttribute]
        public bool Sizeable;

        [XmlIgnore]
        public bool SizeableSpecified;

        [XmlAttribute]
        public string CreateTime;

        [XmlAttribute(DataType = "integer")]
        public string UserLong;

        [XmlAttribute(DataType = "integer")]
        public string GroupNumber;

        [XmlAttribute]
        public bool Fixed;

        [XmlIgnore]
        public bool FixedSpecified;

        [XmlAttribute]
        public string TextColor;

        [XmlAttribute]
        public string BackColor;

        [XmlAttribute]
        public BackStyle BackStyle;

        [XmlIgnore]
        public bool BackStyleSpecified;

        [XmlAttribute]
        public bool ShowAbbreviations;

        [XmlIgnore]
        public bool ShowAbbreviationsSpecified;

        /// <summary>
        /// MeasureChoice uses the Measurement enum, the same enum that keys the MeasurementSizes
        /// dictionary, so a parsed value can select its unit length and resolution scale there.
        /// </summary>
        [XmlAttribute]
        public Measurement MeasureChoice;

        [XmlIgnore]
        public bool MeasureChoiceSpecified;

        [XmlAttribute]
        public bool ShowAngle;

        [XmlIgnore]
        public bool ShowAngleSpecified;

        [XmlAttribute(DataType = "integer")]
        public string GaugeLength;

        [XmlAttribute(DataType = "integer")]
        public string Precision;

        [XmlAttribute]
        public bool ShowGauge;

        [XmlIgnore]
        public bool ShowGaugeSpecified;

        /// <summary>
        /// ProtractorAngle and the other integer fields here stay strings, so no numeric range is
        /// enforced when they are read.
        /// </summary>
        [XmlAttribute(DataType = "integer")]
        public string ProtractorAngle;

        [XmlAttribute]
        public LineEndStyle BeginPointStyle;

        [XmlIgnore]
        public bool BeginPointStyleSpecified;

        [XmlAttribute]
        public LineEndStyle EndPointStyle;

        [XmlIgnore]
        public bool EndPointStyleSpecified;
    }
    #endregion

    #region Notate Xpress point

    /// <summary>
    /// Holds one X/Y point read from attributes. Decimal keeps fractional coordinates exact, so
    /// "12.5" reads as exactly 12.5m.
    /// </summary>
    public class NotateXpressPointType
    {
        [XmlAttribute]
        public decimal X;

        [XmlAttribute]
        public decimal Y;
    }
    #endregion

    #region Notate Xpress layer note

    /// <summary>
    /// Has the same XML shape as NotateXpressPointType but is a separate type, so point arrays in
    /// notes cannot be assigned to protractor point fields.
    /// </summary>
    public class NotateXpressAnnotationsPageLayerNotePoint
    {
        [XmlAttribute]
        public decimal X;

        [XmlAttribute]
        public decimal Y;
    }

    /// <summary>
    /// Holds one note layer item. TextString is its text as a child element, and the justification,
    /// locking and Wang type attributes follow the same "Specified" pattern.
    /// </summary>
    public class NotateXpressAnnotationsPageLayerNote
    {
        public string TextString;

        public string ItemName;

        public string UserString;

        public string ToolTipText;

        /// <summary>
        /// Only a BoundingRectangle list is defined for notes; a Points element under a note would
        /// be reported as an unknown element.
        /// </summary>
        [XmlArrayItem("Point", IsNullable = false)]
        public NotateXpressAnnotationsPageLayerNotePoint[] BoundingRectangle;

        public Font Font;

        [XmlAttribute]
        public string TextColor;

        [XmlAttribute]
        public string BackColor;

        [XmlAttribute]
        public bool Locked;

        [XmlIgnore]
        public bool LockedSpecified;

        [XmlAttribute]
        public bool Visible;

        [XmlIgnore]
        public bool VisibleSpecified;

        [XmlAttribute]
        public bool ShowHandles;

        [XmlIgnore]
        public bool ShowHandlesSpecified;

        [XmlAttribute]
        public bool Moveable;

        [XmlIgnore]
        public bool MoveableSpecified;

        [XmlAttribute]
        public bool Selected;

        [XmlIgnore]
        public bool SelectedSpecified;

        [XmlAttribute]
        public bool Sizeable;

        [XmlIgnore]
        public bool SizeableSpecified;

        [XmlAttribute]
        public string CreateTime;

        [XmlAttribute]
        public bool TextLocked;

        [XmlIgnore]
        public bool TextLockedSpecified;

        [XmlAttribute]
        public TextJustification TextJustification;

        [XmlIgnore]
        public bool TextJustificationSpecified;

        [XmlAttribute(DataType = "integer")]
        public string UserLong;

        [XmlAttribute(DataType = "integer")]
        public string GroupNumber;

        [XmlAttribute]
        public bool Fixed;

        [XmlIgnore]
        public bool FixedSpecified;

        [XmlAttribute]
        public Wang WangType;

        [XmlIgnore]
        public bool WangTypeSpecified;
    }
    #endregion

    #region Notate Xpress layer block highlight

    /// <summary>
    /// Has the same X/Y attribute layout as the other point classes, and is used only for block
    /// highlight bounding rectangles.
    /// </summary>
    public class NotateXpressAnnotationsPageLayerBlockHighlightPoint
    {
        [XmlAttribute]
        public decimal X;

        [XmlAttribute]
        public decimal Y;
    }

    /// <summary>
    /// Holds one block highlight layer item. It has a fill color but no pen, font or text fields,
    /// so such elements in a highlight reach the reader's unknown-element handler.
    /// </summary>
    public class NotateXpressAnnotationsPageLayerBlockHighlight
    {
        public string ItemName;

        public string UserString;

        public string ToolTipText;

        [XmlArrayItem("Point", IsNullable = false)]
        public NotateXpressAnnotationsPageLayerBlockHighlightPoint[] BoundingRectangle;

        [XmlAttribute]
        public string FillColor;

        [XmlAttribute]
        public bool Locked;

        [XmlIgnore]
        public bool LockedSpecified;

        [XmlAttribute]
        public bool Visible;

        [XmlIgnore]
        public bool VisibleSpecified;

        [XmlAttribute]
        public bool ShowHandles;

        [XmlIgnore]
        public bool ShowHandlesSpecified;

        [XmlAttribute]
        public bool Moveable;

        [XmlIgnore]
        public bool MoveableSpecified;

        [XmlAttribute]
        public bool Selected;

        [XmlIgnore]
        public bool SelectedSpecified;

        [XmlAttribute]
        public bool Sizeable;

        [XmlIgnore]
        public bool SizeableSpecified;

        [XmlAttribute]
        public string CreateTime;

        [XmlAttribute]
        public bool UserDraw;

        [XmlIgnore]
        public bool UserDrawSpecified;

        [XmlAttribute(DataType = "integer")]
        public string UserLong;

        [XmlAttribute(DataType = "integer")]
        public string GroupNumber;

        [XmlAttribute]
        public bool Fixed;

        [XmlIgnore]
        public bool FixedSpecified;
    }
    #endregion
}
#pragma warning restore 1591
