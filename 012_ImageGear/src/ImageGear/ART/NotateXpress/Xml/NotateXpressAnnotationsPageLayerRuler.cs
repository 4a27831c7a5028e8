/*
 * Maps one ruler annotation on a page layer to and from XML through XmlSerializer. Its end points
 * and bounding rectangle are NotateXpressPointType arrays wrapped as Point elements, and Font is a
 * child element. Pen, text, end-cap and measurement settings are attributes. Optional attributes
 * are paired with XxxSpecified flags that gate writing and record presence after reading. Numeric
 * measurement settings such as GaugeLength, Precision and RulerLength are integer-typed text, not
 * numbers.
 */
using System;

namespace ImageGear.ART.NotateXpress.Xml
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class NotateXpressAnnotationsPageLayerRuler
    {
        public string ItemName;

        public string UserString;

        public string ToolTipText;

        /// <summary>
        /// Points and BoundingRectangle both use the Point item name, so only the wrapper element
        /// tells them apart.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Point", IsNullable=false)]
        public NotateXpressPointType[] Points;

        [System.Xml.Serialization.XmlArrayItemAttribute("Point", IsNullable=false)]
        public NotateXpressPointType[] BoundingRectangle;

        /// <summary>
        /// Written as a child element named Font, using that type's own XML mapping.
        /// </summary>
        public Font Font;

        [System.Xml.Serialization.XmlAttribute()]
        public string PenColor;

        [System.Xml.Serialization.XmlAttribute()]
        public string TextColor;

        [System.Xml.Serialization.XmlAttribute()]
        public string BackColor;

        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string PenWidth;

        /// <summary>
        /// There are two independent end caps: EndPointStyle here and BeginPointStyle at the end of
        /// the class, each gated by its own Specified flag.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public LineEndStyle EndPointStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EndPointStyleSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public BackStyle BackStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BackStyleSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public bool Locked;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LockedSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public bool Visible;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VisibleSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public bool ShowHandles;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowHandlesSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public bool Moveable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MoveableSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public PenStyle PenStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PenStyleSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public PenFillStyle PenFillStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PenFillStyleSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public bool Selected;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SelectedSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public bool Sizeable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SizeableSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public string CreateTime;

        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string UserLong;

        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string GroupNumber;

        [System.Xml.Serialization.XmlAttribute()]
        public bool ShowAbbreviations;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowAbbreviationsSpecified;

        /// <summary>
        /// MeasureChoice is written only if MeasureChoiceSpecified is true; after reading, that
        /// flag tells whether the source set a measurement choice.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public Measurement MeasureChoice;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MeasureChoiceSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public bool ShowLength;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowLengthSpecified;

        /// <summary>
        /// GaugeLength, Precision and RulerLength are strings under the xs:integer type, so callers
        /// must parse them, and no range is enforced here.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string GaugeLength;

        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string Precision;

        /// <summary>
        /// ShowGauge, ShowLength and ShowAbbreviations are separate optional flags, and each is
        /// omitted on write unless its Specified partner is true.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public bool ShowGauge;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShowGaugeSpecified;

        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string RulerLength;

        [System.Xml.Serialization.XmlAttribute()]
        public bool Fixed;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified;

        /// <summary>
        /// Attribute order carries no meaning in XML, so declaring BeginPointStyle last has no
        /// effect on reading.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public LineEndStyle BeginPointStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BeginPointStyleSpecified;
    }
}
