/*
 * Carries the polygon toolbar defaults with the same attributes and text content as the ellipse
 * defaults. Every bool or enum value depends on its ignored Specified partner to appear in the
 * output.
 */
using System.Xml.Serialization;


namespace ImageGear.ART.NotateXpress.Xml
{
    public class NotateXpressAnnotationsPagePolygonToolbarDefault
    {
        [XmlAttribute] public string PenColor;
        [XmlAttribute] public string FillColor;
        [XmlAttribute(DataType="integer")] public string PenWidth;
        [XmlAttribute] public bool HighlightFill;
        /// <summary>
        /// For example, leaving HighlightFillSpecified false keeps HighlightFill out of the output
        /// even when it is true. After reading, a false flag means the attribute was absent, not
        /// that it was false.
        /// </summary>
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
