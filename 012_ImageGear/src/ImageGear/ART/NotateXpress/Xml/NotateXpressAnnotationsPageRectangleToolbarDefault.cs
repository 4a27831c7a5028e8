/*
 * Carries the rectangle toolbar defaults as attributes of one element, with Value as its text
 * content. It matches the ellipse and polygon defaults and adds WangType. Each bool or enum
 * attribute has an ignored Specified partner that decides whether it is written.
 */
using System.Xml.Serialization;


namespace ImageGear.ART.NotateXpress.Xml
{
    public class NotateXpressAnnotationsPageRectangleToolbarDefault
    {
        [XmlAttribute] public string PenColor;
        [XmlAttribute] public string FillColor;
        [XmlAttribute(DataType="integer")] public string PenWidth;
        [XmlAttribute] public bool HighlightFill;
        [XmlIgnore] public bool HighlightFillSpecified;
        [XmlAttribute] public BackStyle BackStyle;
        [XmlIgnore] public bool BackStyleSpecified;
        [XmlAttribute] public bool Locked;
        [XmlIgnore] public bool LockedSpecified;
        [XmlAttribute] public bool Visible;
        [XmlIgnore] public bool VisibleSpecified;
        [XmlAttribute] public bool ShowHandles;
        [XmlIgnore] public bool ShowHandlesSpecified;
        [XmlAttribute] public bool Moveable;
        [XmlIgnore] public bool MoveableSpecified;
        [XmlAttribute] public bool Selected;
        [XmlIgnore] public bool SelectedSpecified;
        [XmlAttribute] public bool Sizeable;
        [XmlIgnore] public bool SizeableSpecified;
        [XmlAttribute] public HatchStyle HatchStyle;
        [XmlIgnore] public bool HatchStyleSpecified;
        /// <summary>
        /// HatchColor, like the other string attributes here, has no Specified partner, so it is
        /// written whenever it is non-null.
        /// </summary>
        [XmlAttribute] public string HatchColor;
        [XmlAttribute] public bool Fixed;
        [XmlIgnore] public bool FixedSpecified;
        [XmlAttribute] public Wang WangType;
        [XmlIgnore] public bool WangTypeSpecified;
        [XmlText] public string Value;
	}
}
