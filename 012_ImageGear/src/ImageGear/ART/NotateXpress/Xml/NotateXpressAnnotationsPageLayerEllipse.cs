/*
 * Maps one ellipse annotation on a page layer to and from XML through XmlSerializer. ItemName,
 * UserString, ToolTipText and BoundingRectangle become child elements, while pen, fill, hatch and
 * state values become attributes. Optional attributes come with XxxSpecified flags, which decide
 * whether they are written and record whether they were read.
 */
using System;

namespace ImageGear.ART.NotateXpress.Xml
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class NotateXpressAnnotationsPageLayerEllipse
    {
        public string ItemName;

        public string UserString;

        public string ToolTipText;

        /// <summary>
        /// Written as a BoundingRectangle wrapper with one Point child per entry; IsNullable=false
        /// gives the items no xsi:nil form.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Point", IsNullable=false)]
        public NotateXpressAnnotationsPageLayerEllipsePoint[] BoundingRectangle;

        /// <summary>
        /// Colours are plain strings, and nothing here checks or converts their format.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public string PenColor;

        [System.Xml.Serialization.XmlAttribute()]
        public string FillColor;

        /// <summary>
        /// Held as text although typed xs:integer, so no numeric range or parsing is applied in
        /// this class.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string PenWidth;

        [System.Xml.Serialization.XmlAttribute()]
        public bool HighlightFill;

        /// <summary>
        /// Set HighlightFillSpecified to true when assigning HighlightFill, or the attribute is
        /// left out when writing.
        /// </summary>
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

        [System.Xml.Serialization.XmlAttribute()]
        public string CreateTime;

        /// <summary>
        /// HatchStyle and HatchColor are handled separately. HatchColor is a string written
        /// whenever it is non-null, while HatchStyle also needs HatchStyleSpecified.
        /// </summary>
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

        [System.Xml.Serialization.XmlAttribute()]
        public bool Fixed;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified;
    }
}
