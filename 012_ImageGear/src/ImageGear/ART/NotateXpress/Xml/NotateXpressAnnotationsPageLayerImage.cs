/*
 * Maps one image annotation on a page layer to and from XML through XmlSerializer. ImageData is
 * carried as a text child element alongside the name, tooltip and bounding rectangle, while
 * colours, style and state values are attributes. Optional attributes carry XxxSpecified flags,
 * which decide whether they are written and show whether they were read.
 */
using System;

namespace ImageGear.ART.NotateXpress.Xml
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class NotateXpressAnnotationsPageLayerImage
    {
        public string ItemName;

        public string UserString;

        public string ToolTipText;

        /// <summary>
        /// Kept as an opaque string; this class neither decodes nor checks its content.
        /// </summary>
        public string ImageData;

        [System.Xml.Serialization.XmlArrayItemAttribute("Point", IsNullable=false)]
        public NotateXpressAnnotationsPageLayerImagePoint[] BoundingRectangle;

        [System.Xml.Serialization.XmlAttribute()]
        public string PenColor;

        [System.Xml.Serialization.XmlAttribute()]
        public string FillColor;

        [System.Xml.Serialization.XmlAttribute(DataType="integer")]
        public string PenWidth;

        /// <summary>
        /// A colour string like the other colour fields, written only when it is non-null.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public string TransparentColor;

        /// <summary>
        /// BackStyleSpecified must be set along with BackStyle for the attribute to appear in the
        /// output.
        /// </summary>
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
        /// The creation time is kept as raw attribute text rather than a DateTime, so its format is
        /// whatever the source wrote.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public string CreateTime;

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

        /// <summary>
        /// Declared last, but attributes carry no order in XML, so its position here does not
        /// affect reading.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public AutoSize AutoSize;

        /// <summary>
        /// As with the other flags, reading an element that has AutoSize sets this to true; without
        /// it, AutoSize keeps its default.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AutoSizeSpecified;
    }
}
