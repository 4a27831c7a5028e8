/*
 * Maps one polyline annotation on a page layer to and from XML through XmlSerializer. Its vertices
 * and bounding rectangle are NotateXpressPointType arrays, each written as a wrapper element with
 * Point children, and pen and state values become attributes. Optional attributes use XxxSpecified
 * flags to decide whether they are written and to mark their presence after reading.
 */
using System;

namespace ImageGear.ART.NotateXpress.Xml
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class NotateXpressAnnotationsPageLayerPolyLine
    {
        public string ItemName;

        public string UserString;

        public string ToolTipText;

        /// <summary>
        /// Holds the vertices in order. XmlSerializer keeps array order in both directions, and a
        /// null array writes no Points element.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Point", IsNullable=false)]
        public NotateXpressPointType[] Points;

        [System.Xml.Serialization.XmlArrayItemAttribute("Point", IsNullable=false)]
        public NotateXpressPointType[] BoundingRectangle;

        [System.Xml.Serialization.XmlAttribute()]
        public string PenColor;

        /// <summary>
        /// Held as text under the xs:integer type, so no numeric range or parsing is applied here.
        /// </summary>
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
        /// Written only when PenStyleSpecified is true; after reading, that flag shows whether the
        /// attribute was in the source.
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

        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string UserLong;

        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string GroupNumber;

        /// <summary>
        /// Fixed follows the same pattern: reading a missing attribute leaves both Fixed and
        /// FixedSpecified false.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public bool Fixed;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified;
    }
}
