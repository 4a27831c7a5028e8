/*
 * Maps one stamp annotation on a page layer to and from XML through XmlSerializer. TextString, the
 * name, user text, tooltip, BoundingRectangle and Font become child elements in their declared
 * order. Colour, text layout, hatch, state and Wang settings become attributes. Optional
 * attributes use XxxSpecified flags, which decide whether they are written and record whether they
 * were present on reading.
 */
using System;

namespace ImageGear.ART.NotateXpress.Xml
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class NotateXpressAnnotationsPageLayerStamp
    {
        /// <summary>
        /// The stamp text as a child element; a null value writes no TextString element.
        /// </summary>
        public string TextString;

        public string ItemName;

        public string UserString;

        public string ToolTipText;

        /// <summary>
        /// Uses a stamp-specific point class, and its entries become Point children of a
        /// BoundingRectangle element.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Point", IsNullable=false)]
        public NotateXpressAnnotationsPageLayerStampPoint[] BoundingRectangle;

        public Font Font;

        [System.Xml.Serialization.XmlAttribute()]
        public string PenColor;

        /// <summary>
        /// Text, back and pen colours are free-form strings, never parsed in this class.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public string TextColor;

        [System.Xml.Serialization.XmlAttribute()]
        public string BackColor;

        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string PenWidth;

        /// <summary>
        /// HighlightBack and BackStyle are separate optional attributes, each gated by its own
        /// Specified flag.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public bool HighlightBack;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HighlightBackSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public BackStyle BackStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BackStyleSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public bool Locked;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LockedSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public AutoSize AutoSize;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoSizeSpecified;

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

        /// <summary>
        /// Example: if TextOrientation is set but TextOrientationSpecified is false, no attribute
        /// is written, so reading that output leaves TextOrientation at its default.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public TextOrientation TextOrientation;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TextOrientationSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public bool Selected;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SelectedSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public bool Sizeable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SizeableSpecified;

        /// <summary>
        /// The creation time stays as raw attribute text.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public string CreateTime;

        [System.Xml.Serialization.XmlAttribute()]
        public HatchStyle HatchStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HatchStyleSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public string HatchColor;

        /// <summary>
        /// TextJustification follows the same pairing with TextJustificationSpecified.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public TextJustification TextJustification;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TextJustificationSpecified;

        /// <summary>
        /// UserLong and GroupNumber are xs:integer text, so no numeric range or parsing applies
        /// here.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string UserLong;

        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string GroupNumber;

        [System.Xml.Serialization.XmlAttribute()]
        public bool Fixed;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified;

        /// <summary>
        /// WangType is written only when WangTypeSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public Wang WangType;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WangTypeSpecified;
    }
}
