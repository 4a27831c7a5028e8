/*
 * Maps one polygon annotation on a page layer to and from XML through XmlSerializer. The vertices
 * and bounding rectangle are NotateXpressPointType arrays wrapped as Point elements, while pen,
 * fill, hatch and state values are attributes. Optional attributes have XxxSpecified partners that
 * gate writing and record whether the attribute was present on reading.
 */
using System;

namespace ImageGear.ART.NotateXpress.Xml
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class NotateXpressAnnotationsPageLayerPolygon
    {
        public string ItemName;

        public string UserString;

        public string ToolTipText;

        /// <summary>
        /// Holds the vertex list in order; a null array produces no Points element on write.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Point", IsNullable=false)]
        public NotateXpressPointType[] Points;

        [System.Xml.Serialization.XmlArrayItemAttribute("Point", IsNullable=false)]
        public NotateXpressPointType[] BoundingRectangle;

        [System.Xml.Serialization.XmlAttribute()]
        public string PenColor;

        /// <summary>
        /// Fill, pen and hatch colours are free-form strings, written whenever non-null and never
        /// parsed here.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public string FillColor;

        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string PenWidth;

        /// <summary>
        /// HighlightFill and BackStyle are separate attributes, each with its own Specified flag.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public bool HighlightFill;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HighlightFillSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public BackStyle BackStyle;

        /// <summary>
        /// Example: if BackStyle is assigned but BackStyleSpecified is false, no BackStyle
        /// attribute is written, so reading the output back gives the default value.
        /// </summary>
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

        [System.Xml.Serialization.XmlAttribute()]
        public string CreateTime;

        /// <summary>
        /// HatchStyle needs HatchStyleSpecified, while HatchColor, a string, depends only on being
        /// non-null.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public HatchStyle HatchStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HatchStyleSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public string HatchColor;

        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string UserLong;

        /// <summary>
        /// The group number is integer-typed in the XML but stored as a string, with no range check
        /// here.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string GroupNumber;

        [System.Xml.Serialization.XmlAttribute()]
        public bool Fixed;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified;
    }
}
