/*
 * Maps one line annotation on a page layer to and from XML through XmlSerializer. The end points
 * and bounding rectangle are NotateXpressPointType arrays, each in its own wrapper of Point
 * elements. Pen, end-cap and state values are attributes. Optional attributes are paired with
 * XxxSpecified flags that gate writing and record presence on reading.
 */
using System;

namespace ImageGear.ART.NotateXpress.Xml
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class NotateXpressAnnotationsPageLayerLine
    {
        public string ItemName;

        public string UserString;

        public string ToolTipText;

        /// <summary>
        /// Points and BoundingRectangle share the Point item name, so the wrapper element decides
        /// which array an item is read into.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Point", IsNullable=false)]
        public NotateXpressPointType[] Points;

        [System.Xml.Serialization.XmlArrayItemAttribute("Point", IsNullable=false)]
        public NotateXpressPointType[] BoundingRectangle;

        [System.Xml.Serialization.XmlAttribute()]
        public string PenColor;

        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string PenWidth;

        /// <summary>
        /// Styles the line's end. BeginPointStyle, declared further down, is independent and has
        /// its own Specified flag.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public LineEndStyle EndPointStyle;

        /// <summary>
        /// Example: if EndPointStyle is set but EndPointStyleSpecified is left false, no
        /// EndPointStyle attribute is written.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EndPointStyleSpecified;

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

        /// <summary>
        /// CreateTime is raw attribute text, and no date parsing happens in this class.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public string CreateTime;

        /// <summary>
        /// Integer-typed in the XML yet stored as strings, so callers must parse them if they need
        /// numbers.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string UserLong;

        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string GroupNumber;

        [System.Xml.Serialization.XmlAttribute()]
        public bool Fixed;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified;

        [System.Xml.Serialization.XmlAttribute()]
        public LineEndStyle BeginPointStyle;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BeginPointStyleSpecified;
    }
}
