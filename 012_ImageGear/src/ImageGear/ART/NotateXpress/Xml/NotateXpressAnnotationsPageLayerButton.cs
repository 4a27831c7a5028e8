/*
 * Maps one button annotation on a page layer to and from XML through XmlSerializer. The string
 * fields and Font become child elements, BoundingRectangle becomes a wrapper of Point elements,
 * and the remaining fields become attributes. Each optional bool or style attribute has an
 * XxxSpecified partner. When that partner is false, the attribute is skipped on write, and reading
 * sets it to true only when the attribute is present.
 */
using System;

namespace ImageGear.ART.NotateXpress.Xml
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class NotateXpressAnnotationsPageLayerButton
    {
        /// <summary>
        /// Fields without an XML attribute are written as child elements named after the field, and
        /// null strings are left out.
        /// </summary>
        public string TextString;

        public string ItemName;

        public string UserString;

        public string ToolTipText;

        /// <summary>
        /// Serialized as a BoundingRectangle element that holds one Point child per entry.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Point", IsNullable=false)]
        public NotateXpressAnnotationsPageLayerButtonPoint[] BoundingRectangle;

        public Font Font;

        [System.Xml.Serialization.XmlAttribute()]
        public string TextColor;

        [System.Xml.Serialization.XmlAttribute()]
        public string BackColor;

        /// <summary>
        /// Typed xs:integer in the XML but held as text, so no numeric range or parsing applies in
        /// this class.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string PenWidth;

        [System.Xml.Serialization.XmlAttribute()]
        public bool Locked;

        /// <summary>
        /// Example: reading an element without Locked leaves both Locked and LockedSpecified false,
        /// so only this flag tells an absent value from an explicit false.
        /// </summary>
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
        public string BevelLightColor;

        [System.Xml.Serialization.XmlAttribute()]
        public string BevelShadowColor;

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

        [System.Xml.Serialization.XmlAttribute()]
        public string CreateTime;

        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string UserLong;

        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string GroupNumber;

        [System.Xml.Serialization.XmlAttribute()]
        public bool Fixed;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified;
    }
}
