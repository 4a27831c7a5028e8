/*
 * Describes, for XmlSerializer, the shape of annotation XML: a page layer with its groups and a
 * mixed list of annotation items, the text-annotation item, and one class of default settings per
 * drawing tool. None of these types has any behaviour; XmlSerializer reads and writes them by
 * reflection, mapping each field to an XML attribute, a child element or the element's text. Most
 * bool and enum attributes come paired with an XmlIgnore'd "...Specified" flag, which
 * XmlSerializer uses to decide whether that attribute is written and to record whether it was
 * present on read. Colours, times and integer-typed values are kept as strings, so no parsing or
 * range checking happens here.
 */
using System.Drawing;
using System.Xml.Serialization;

namespace ImageGear.ART.NotateXpress.Xml
{
    /// <summary>
    /// Plain mutable class with only the implicit parameterless constructor, which XmlSerializer
    /// needs to create it on read; inside a layer it appears as a "Text" element because of the
    /// Items mapping in NotateXpressAnnotationsPageLayer.
    /// </summary>
    public class NotateXpressAnnotationsPageLayerText
    {
        /// <summary>
        /// String fields with no XML attribute become child elements named after the field; a null
        /// value writes no element, and a missing element on read leaves the field null.
        /// </summary>
        public string TextString;

        public string ItemName;

        public string UserString;

        public string ToolTipText;

        /// <summary>
        /// Written as a BoundingRectangle element that wraps one Point child per array entry. A
        /// two-entry array gives &lt;BoundingRectangle&gt;&lt;Point .../&gt;&lt;Point
        /// .../&gt;&lt;/BoundingRectangle&gt;. IsNullable = false means null entries are not
        /// written as xsi:nil Point elements. A null array writes no wrapper at all.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Point", IsNullable = false)]
        public NotateXpressAnnotationsPageLayerTextPoint[] BoundingRectangle;
        /// <summary>
        /// Written as a child element named Font, whose contents follow however the Font type
        /// itself maps to XML; the tool default classes below use other field names, so their font
        /// elements have different names.
        /// </summary>
        public Font Font;

        /// <summary>
        /// The colour stays as raw attribute text and is not turned into a colour value in this
        /// class; a null string writes no attribute.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PenColor;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TextColor;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BackColor;

        /// <summary>
        /// DataType "integer" maps the attribute to xs:integer while the field stays a string. A
        /// value of "3" is written and read back as "3", and no Int32 range limit applies because
        /// nothing converts it.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string PenWidth;

        /// <summary>
        /// Written only when HighlightBackSpecified is true. Setting HighlightBack = true alone
        /// drops it without any error, so a caller has to set both fields.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool HighlightBack;

        /// <summary>
        /// XmlSerializer links this flag to HighlightBack by its name. On read it becomes true only
        /// when the HighlightBack attribute is present. If the attribute is absent, both fields
        /// stay false, so "absent" and "false" can be told apart.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HighlightBackSpecified;

        /// <summary>
        /// Enum attributes are written as the enum's XML name for the value, which is the member
        /// name unless the enum maps it otherwise. Text that matches no member makes
        /// deserialization throw InvalidOperationException.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public BackStyle BackStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BackStyleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Locked;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LockedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Visible;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VisibleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowHandles;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowHandlesSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Moveable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MoveableSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public TextOrientation TextOrientation;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TextOrientationSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Selected;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SelectedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Sizeable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SizeableSpecified;

        /// <summary>
        /// Kept as text; no date format is checked or parsed here, so whatever string was read is
        /// written back unchanged.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CreateTime;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool TextLocked;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TextLockedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public HatchStyle HatchStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HatchStyleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string HatchColor;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public TextJustification TextJustification;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TextJustificationSpecified;

        /// <summary>
        /// UserLong and GroupNumber follow the same integer-as-string rule as PenWidth, e.g.
        /// GroupNumber="2" stays the string "2".
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string UserLong;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string GroupNumber;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Fixed;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified;

        /// <summary>
        /// The attribute takes its name from the field, WangType, not from the enum type Wang; it
        /// is gated by WangTypeSpecified like the other enums.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public Wang WangType;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WangTypeSpecified;

        /// <summary>
        /// XmlAttribute is the short form of XmlAttributeAttribute and behaves the same; AutoSize
        /// is written only when AutoSizeSpecified is true.
        /// </summary>
        [XmlAttribute()]
        public AutoSize AutoSize;

        [XmlIgnore]
        public bool AutoSizeSpecified;
    }
    /// <summary>
    /// Group bounding points carry X and Y as decimal attributes. A point with X = 12.5 and Y = 40
    /// is written as &lt;Point X="12.5" Y="40" /&gt;. With no Specified flags, both values are
    /// always written, and a missing attribute on read leaves 0.
    /// </summary>
    public class NotateXpressAnnotationsPageLayerGroupPoint
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal X;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal Y;
    }

    /// <summary>
    /// One Group element of a layer: its bounding points plus integer-as-string numbers and two
    /// optional flags.
    /// </summary>
    public class NotateXpressAnnotationsPageLayerGroup
    {
        /// <summary>
        /// Written as a GroupBoundingRectangle element holding Point children of the decimal point
        /// type above; null entries get no xsi:nil element.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Point", IsNullable = false)]
        public NotateXpressAnnotationsPageLayerGroupPoint[] GroupBoundingRectangle;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string GroupUserLong;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string GroupNumber;

        /// <summary>
        /// GroupYoked and GroupSelected each appear in the XML only when their Specified flag is
        /// true. On read, that flag shows whether the attribute was present.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool GroupYoked;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GroupYokedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool GroupSelected;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GroupSelectedSpecified;
    }

    /// <summary>
    /// Root of one layer's data. Its child elements hold the name, the description, the groups and
    /// the annotation items, and its attributes hold the visibility, active state and password.
    /// </summary>
    public class NotateXpressAnnotationsPageLayer
    {
        /// <summary>
        /// LayerName and Description are plain child elements; a null value is omitted on write and
        /// stays null when missing on read.
        /// </summary>
        public string LayerName;

        public string Description;

        /// <summary>
        /// XmlElement on an array writes the entries as repeated sibling Group elements directly
        /// under the layer, with no wrapping element. A null or empty array writes none, and on
        /// read the elements are collected in document order.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Group")]
        public NotateXpressAnnotationsPageLayerGroup[] Group;

        /// <summary>
        /// Each item is written as an element named by its runtime type from this list, e.g. a
        /// NotateXpressAnnotationsPageLayerRuler becomes &lt;Ruler&gt;, and on read each element
        /// name picks the type to create. Different kinds can be interleaved, and their order is
        /// kept. An object whose type is not listed here makes serialization throw
        /// InvalidOperationException, so each new item class needs its own line here.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Freehand", typeof(NotateXpressAnnotationsPageLayerFreehand))]
        [System.Xml.Serialization.XmlElementAttribute("Protractor", typeof(NotateXpressAnnotationsPageLayerProtractor))]
        [System.Xml.Serialization.XmlElementAttribute("BlockHighlight", typeof(NotateXpressAnnotationsPageLayerBlockHighlight))]
        [System.Xml.Serialization.XmlElementAttribute("Image", typeof(NotateXpressAnnotationsPageLayerImage))]
        [System.Xml.Serialization.XmlElementAttribute("Rectangle", typeof(NotateXpressAnnotationsPageLayerRectangle))]
        [System.Xml.Serialization.XmlElementAttribute("Ellipse", typeof(NotateXpressAnnotationsPageLayerEllipse))]
        [System.Xml.Serialization.XmlElementAttribute("Polygon", typeof(NotateXpressAnnotationsPageLayerPolygon))]
        [System.Xml.Serialization.XmlElementAttribute("Ruler", typeof(NotateXpressAnnotationsPageLayerRuler))]
        [System.Xml.Serialization.XmlElementAttribute("Text", typeof(NotateXpressAnnotationsPageLayerText))]
        [System.Xml.Serialization.XmlElementAttribute("Note", typeof(NotateXpressAnnotationsPageLayerNote))]
        [System.Xml.Serialization.XmlElementAttribute("Line", typeof(NotateXpressAnnotationsPageLayerLine))]
        [System.Xml.Serialization.XmlElementAttribute("Stamp", typeof(NotateXpressAnnotationsPageLayerStamp))]
        [System.Xml.Serialization.XmlElementAttribute("PolyLine", typeof(NotateXpressAnnotationsPageLayerPolyLine))]
        public object[] Items;

        /// <summary>
        /// Visible and Active are written only when VisibleSpecified and ActiveSpecified are set.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Visible;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VisibleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Active;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ActiveSpecified;

        /// <summary>
        /// An ordinary string attribute with the same null-means-absent rule as the colour fields;
        /// this class does nothing else with it.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Password;
    }

    /// <summary>
    /// Protractor tool defaults. They share the pen, colour and behaviour flags with the other tool
    /// classes and add the measurement choice, angle, gauge and precision settings.
    /// </summary>
    public class NotateXpressAnnotationsPageProtractorToolbarDefault
    {

        /// <summary>
        /// The element name comes from the field, so this font is read and written as
        /// &lt;ProtractorToolbarDefaultFont&gt;, not &lt;Font&gt;.
        /// </summary>
        public Font ProtractorToolbarDefaultFont;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PenColor;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string PenWidth;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Locked;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LockedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Visible;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VisibleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowHandles;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowHandlesSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Moveable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MoveableSpecified;

        /// <summary>
        /// PenStyle and PenFillStyle are enum attributes gated by their Specified flags; an
        /// unrecognised name on read throws.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public PenStyle PenStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PenStyleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public PenFillStyle PenFillStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PenFillStyleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Selected;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SelectedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Sizeable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SizeableSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Fixed;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TextColor;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BackColor;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public BackStyle BackStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BackStyleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowAbbreviations;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowAbbreviationsSpecified;

        /// <summary>
        /// Measurement-unit choice, written as the Measurement enum's XML name only when
        /// MeasureChoiceSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public Measurement MeasureChoice;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MeasureChoiceSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowAngle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowAngleSpecified;

        /// <summary>
        /// GaugeLength and Precision are xs:integer attributes held as strings, e.g. Precision="2"
        /// stays the string "2"; any numeric meaning is applied elsewhere.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string GaugeLength;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string Precision;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowGauge;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowGaugeSpecified;
    }

    /// <summary>
    /// Note tool defaults. There is no pen colour or width; there is a default font, a default
    /// string, text colours, justification and a WangType value.
    /// </summary>
    public class NotateXpressAnnotationsPageNoteToolbarDefault
    {

        public Font NoteToolbarDefaultFont;

        /// <summary>
        /// Written as a child element named NoteToolbarDefaultString; null writes nothing.
        /// </summary>
        public string NoteToolbarDefaultString;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TextColor;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BackColor;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Locked;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LockedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Visible;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VisibleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowHandles;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowHandlesSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Moveable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MoveableSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Selected;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SelectedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Sizeable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SizeableSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool TextLocked;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TextLockedSpecified;

        /// <summary>
        /// TextJustification goes into the XML only when TextJustificationSpecified is true,
        /// following the same pattern as the text item's field.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public TextJustification TextJustification;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TextJustificationSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Fixed;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public Wang WangType;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WangTypeSpecified;
    }

    /// <summary>
    /// Block-highlight defaults. There are only attributes and no child elements, so with Value it
    /// serialises as &lt;X FillColor="..." ...&gt;text&lt;/X&gt;.
    /// </summary>
    public class NotateXpressAnnotationsPageBlockHighlightToolbarDefault
    {

        /// <summary>
        /// FillColor is kept as raw attribute text, like the other colour strings.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FillColor;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Locked;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LockedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Visible;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VisibleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowHandles;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowHandlesSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Moveable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MoveableSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Selected;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SelectedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Sizeable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SizeableSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Fixed;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified;

        /// <summary>
        /// XmlText makes Value the element's text content rather than an attribute or child
        /// element. A null Value writes an element with no text.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value;
    }

    /// <summary>
    /// Ruler tool defaults. They combine the line pen settings, with end styles at both ends, and
    /// measurement display options: abbreviations, units, length, gauge and precision.
    /// </summary>
    public class NotateXpressAnnotationsPageRulerToolbarDefault
    {

        public Font RulerToolbarDefaultFont;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PenColor;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TextColor;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BackColor;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string PenWidth;

        /// <summary>
        /// Line end style for the end point, written as a LineEndStyle enum name when
        /// EndPointStyleSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public LineEndStyle EndPointStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EndPointStyleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public BackStyle BackStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BackStyleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Locked;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LockedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Visible;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VisibleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowHandles;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowHandlesSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Moveable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MoveableSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public PenStyle PenStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PenStyleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public PenFillStyle PenFillStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PenFillStyleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Selected;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SelectedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Sizeable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SizeableSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowAbbreviations;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowAbbreviationsSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public Measurement MeasureChoice;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MeasureChoiceSpecified;

        /// <summary>
        /// ShowLength here takes the place of the protractor's ShowAngle; it is gated by
        /// ShowLengthSpecified.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowLength;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowLengthSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string GaugeLength;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string Precision;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowGauge;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowGaugeSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Fixed;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified;

        /// <summary>
        /// Declared after the other fields, but as an attribute its position in the XML does not
        /// matter to the reader; it is gated by BeginPointStyleSpecified.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public LineEndStyle BeginPointStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BeginPointStyleSpecified;
    }

    /// <summary>
    /// Button defaults. A default string and font as child elements, text and back colours, two
    /// bevel colours, and the shared behaviour flags.
    /// </summary>
    public class NotateXpressAnnotationsPageButtonToolbarDefault
    {

        /// <summary>
        /// Child element named ButtonToolbarDefaultString, separate from the Font element that
        /// follows.
        /// </summary>
        public string ButtonToolbarDefaultString;

        public Font ButtonToolbarDefaultFont;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TextColor;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BackColor;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string PenWidth;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Locked;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LockedSpecified;

        /// <summary>
        /// Written only when AutoSizeSpecified is true; the short attribute names used here map
        /// exactly like the long forms.
        /// </summary>
        [XmlAttribute]
        public AutoSize AutoSize;

        [XmlIgnoreAttribute]
        public bool AutoSizeSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Visible;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VisibleSpecified;

        /// <summary>
        /// BevelLightColor and BevelShadowColor are raw colour strings; null leaves the attribute
        /// out.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BevelLightColor;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BevelShadowColor;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowHandles;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowHandlesSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Moveable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MoveableSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Selected;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SelectedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Sizeable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SizeableSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Fixed;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified;
    }

    /// <summary>
    /// Image tool defaults. There are pen, fill and transparent colours, hatch settings and the
    /// shared flags, with the element text held in Value.
    /// </summary>
    public class NotateXpressAnnotationsPageImageToolbarDefault
    {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PenColor;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FillColor;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string PenWidth;

        /// <summary>
        /// Kept as text like the other colours; null means the attribute is not written.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TransparentColor;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public BackStyle BackStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BackStyleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Locked;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LockedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Visible;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VisibleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowHandles;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowHandlesSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Moveable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MoveableSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Selected;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SelectedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Sizeable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SizeableSpecified;

        /// <summary>
        /// HatchStyle is gated by HatchStyleSpecified, but HatchColor is a string and is written
        /// whenever it is not null.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public HatchStyle HatchStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HatchStyleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string HatchColor;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Fixed;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified;

        /// <summary>
        /// Element text content; alongside the attributes it yields &lt;X PenColor="..."
        /// ...&gt;text&lt;/X&gt;.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value;
    }

    /// <summary>
    /// Stamp tool defaults. The attribute set follows the text item's: highlight, back style,
    /// orientation, hatch, justification, WangType and AutoSize. The font and default string are
    /// child elements.
    /// </summary>
    public class NotateXpressAnnotationsPageStampToolbarDefault
    {

        /// <summary>
        /// Written as &lt;StampToolbarDefaultFont&gt;, with StampToolbarDefaultString as a separate
        /// following element.
        /// </summary>
        public Font StampToolbarDefaultFont;

        public string StampToolbarDefaultString;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PenColor;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TextColor;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string BackColor;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string PenWidth;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool HighlightBack;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HighlightBackSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public BackStyle BackStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BackStyleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Locked;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LockedSpecified;

        /// <summary>
        /// AutoSize attribute, present in the XML only when AutoSizeSpecified is true.
        /// </summary>
        [XmlAttribute]
        public AutoSize AutoSize;

        [XmlIgnoreAttribute]
        public bool AutoSizeSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Visible;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VisibleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowHandles;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowHandlesSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Moveable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MoveableSpecified;

        /// <summary>
        /// TextOrientation enum attribute, gated by TextOrientationSpecified; text that names no
        /// member throws when read.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public TextOrientation TextOrientation;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TextOrientationSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Selected;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SelectedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Sizeable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SizeableSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public HatchStyle HatchStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HatchStyleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string HatchColor;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public TextJustification TextJustification;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TextJustificationSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Fixed;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public Wang WangType;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WangTypeSpecified;
    }

    /// <summary>
    /// Freehand tool defaults. They hold only pen colour, width, style and fill style, plus the
    /// shared behaviour flags and element text.
    /// </summary>
    public class NotateXpressAnnotationsPageFreehandToolbarDefault
    {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PenColor;

        /// <summary>
        /// xs:integer kept as a string, so "1" round-trips exactly and nothing here checks its
        /// range.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string PenWidth;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Locked;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LockedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Visible;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VisibleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowHandles;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowHandlesSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Moveable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MoveableSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public PenStyle PenStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PenStyleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public PenFillStyle PenFillStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PenFillStyleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Selected;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SelectedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Sizeable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SizeableSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Fixed;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified;

        /// <summary>
        /// Text content of the freehand defaults element, set from any text between its tags on
        /// read.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value;
    }

    /// <summary>
    /// Line tool defaults. They carry the same pen and end-style attributes as the ruler, without
    /// the ruler's colours, back style and measurement options.
    /// </summary>
    public class NotateXpressAnnotationsPageLineToolbarDefault
    {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PenColor;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string PenWidth;

        /// <summary>
        /// EndPointStyle applies only when EndPointStyleSpecified is true; with the flag false,
        /// reading back gives the enum's zero value.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public LineEndStyle EndPointStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EndPointStyleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Locked;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LockedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Visible;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VisibleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowHandles;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowHandlesSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Moveable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MoveableSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public PenStyle PenStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PenStyleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public PenFillStyle PenFillStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PenFillStyleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Selected;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SelectedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Sizeable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SizeableSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Fixed;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified;

        /// <summary>
        /// BeginPointStyle is gated by BeginPointStyleSpecified, like EndPointStyle.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public LineEndStyle BeginPointStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BeginPointStyleSpecified;

        /// <summary>
        /// Element text content of the line defaults element.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value;
    }

    /// <summary>
    /// PolyLine tool defaults. They have the same attributes as the line defaults except the begin
    /// and end point styles.
    /// </summary>
    public class NotateXpressAnnotationsPagePolyLineToolbarDefault
    {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PenColor;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string PenWidth;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Locked;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LockedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Visible;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VisibleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ShowHandles;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowHandlesSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Moveable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MoveableSpecified;

        /// <summary>
        /// PenStyle and PenFillStyle are each written only when their Specified flag is true, as in
        /// the other pen-based defaults.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public PenStyle PenStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PenStyleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public PenFillStyle PenFillStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PenFillStyleSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Selected;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SelectedSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Sizeable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SizeableSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Fixed;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified;

        /// <summary>
        /// Element text content; it is the only non-attribute data in this class.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value;
    }
}
