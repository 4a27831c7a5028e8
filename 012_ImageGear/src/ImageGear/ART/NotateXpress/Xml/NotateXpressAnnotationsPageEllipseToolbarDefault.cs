/*
 * Holds the ellipse toolbar defaults in a form XmlSerializer reads and writes as one element:
 * colors and settings become attributes and Value becomes the element's text. Each bool or enum
 * attribute is paired with an ignored Specified flag. The serializer writes the attribute only
 * when that flag is true, and sets the flag when reading finds the attribute.
 */
using System.Xml.Serialization;


namespace ImageGear.ART.NotateXpress.Xml
{
    public class NotateXpressAnnotationsPageEllipseToolbarDefault
    {
        [XmlAttribute] public string PenColor;
        [XmlAttribute] public string FillColor;
        /// <summary>
        /// The width stays a string; DataType only marks it as an XML Schema integer rather than
        /// free text.
        /// </summary>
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
        [XmlAttribute] public string HatchColor;
        [XmlAttribute] public bool Fixed;
        [XmlIgnore] public bool FixedSpecified;
        [XmlText] public string Value;
    }
}
