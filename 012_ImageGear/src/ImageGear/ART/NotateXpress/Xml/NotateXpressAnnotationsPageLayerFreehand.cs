/*
 * Maps one freehand annotation on a page layer to and from XML through XmlSerializer. The stroke
 * path and its bounding rectangle are both arrays of the shared NotateXpressPointType, each
 * wrapped in its own element of Point children. Pen settings and state flags are attributes, and
 * the optional ones are gated by XxxSpecified partners.
 */
using System;

namespace ImageGear.ART.NotateXpress.Xml
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class NotateXpressAnnotationsPageLayerFreehand
    {
        public string ItemName;

        public string UserString;

        public string ToolTipText;

        /// <summary>
        /// Holds the stroke path in element order. The XML wrapper is named Points and each item is
        /// a Point element.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Point", IsNullable=false)]
        public NotateXpressPointType[] Points;

        /// <summary>
        /// Uses the same Point item name as Points, so only the wrapper element name keeps the two
        /// arrays apart when reading.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Point", IsNullable=false)]
        public NotateXpressPointType[] BoundingRectangle;

        [System.Xml.Serialization.XmlAttribute()]
        public string PenColor;

        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string PenWidth;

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

        /// <summary>
        /// PenStyle and PenFillStyle are each written only when their Specified flag is true.
        /// </summary>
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

        /// <summary>
        /// UserLong and GroupNumber are typed xs:integer but stored as strings, with no numeric
        /// range check in this class.
        /// </summary>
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
