/*
 * Maps one rectangle annotation on a page layer to and from XML through XmlSerializer. The name,
 * user text, tooltip and BoundingRectangle are child elements, while pen, fill, hatch, state and
 * Wang values are attributes. Optional attributes come in pairs with XxxSpecified flags, which
 * control whether they are written and show whether they were read.
 */
using System;

namespace ImageGear.ART.NotateXpress.Xml
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class NotateXpressAnnotationsPageLayerRectangle
    {
        public string ItemName;

        public string UserString;

        public string ToolTipText;

        /// <summary>
        /// Uses its own point class rather than NotateXpressPointType. Items are written as Point
        /// children of a BoundingRectangle element.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Point", IsNullable=false)]
        public NotateXpressAnnotationsPageLayerRectanglePoint[] BoundingRectangle;

        [System.Xml.Serialization.XmlAttribute()]
        public string PenColor;

        [System.Xml.Serialization.XmlAttribute()]
        public string FillColor;

        /// <summary>
        /// Typed xs:integer in the XML but kept as text, so no numeric range or parsing applies
        /// here.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string PenWidth;

        [System.Xml.Serialization.XmlAttribute()]
        public bool HighlightFill;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HighlightFillSpecified;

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
        public bool Selected;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SelectedSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public bool Sizeable;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SizeableSpecified;

        /// <summary>
        /// Raw creation-time text; no date conversion occurs in this class.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public string CreateTime;

        /// <summary>
        /// UserDraw is written only when UserDrawSpecified is true, like the other optional flags.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public bool UserDraw;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UserDrawSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public HatchStyle HatchStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HatchStyleSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public string HatchColor;

        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string UserLong;

        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string GroupNumber;

        /// <summary>
        /// Example: Fixed=true with FixedSpecified=false writes no Fixed attribute, so reading that
        /// output yields Fixed false.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public bool Fixed;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified;

        /// <summary>
        /// WangType and WangTypeSpecified follow the same pairing; reading an element without
        /// WangType leaves both at their defaults.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public Wang WangType;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WangTypeSpecified;
    }
}
