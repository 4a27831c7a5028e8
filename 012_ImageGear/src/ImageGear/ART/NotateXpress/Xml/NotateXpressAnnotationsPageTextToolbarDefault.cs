/*
 * Carries the text toolbar defaults for XML, with most settings as attributes of one element. Each
 * bool or enum is paired with an ignored Specified flag that decides whether it is written and
 * records whether it was read. Unlike the shape toolbar defaults, it holds text colors,
 * orientation, justification and text locking, and has no XmlText content.
 */
using System.Xml.Serialization;
using System.Drawing;


namespace ImageGear.ART.NotateXpress.Xml
{
    public class NotateXpressAnnotationsPageTextToolbarDefault
    {
        public Font TextToolbarDefaultFont;
        /// <summary>
        /// TextToolbarDefaultString has no attribute marking, so XmlSerializer maps it to a child
        /// element instead of an attribute.
        /// </summary>
        public string TextToolbarDefaultString;
        [XmlAttribute] public string PenColor;
        [XmlAttribute] public string TextColor;
        [XmlAttribute] public string BackColor;
        [XmlAttribute(DataType = "integer")] public string PenWidth;
        [XmlAttribute] public bool HighlightBack;
		[XmlIgnore] public bool HighlightBackSpecified;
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
		[XmlAttribute] public TextOrientation TextOrientation;
		[XmlIgnore] public bool TextOrientationSpecified;
		[XmlAttribute] public bool Selected;
		[XmlIgnore] public bool SelectedSpecified;
		[XmlAttribute] public bool Sizeable;
		[XmlIgnore] public bool SizeableSpecified;
		[XmlAttribute] public bool TextLocked;
		[XmlIgnore] public bool TextLockedSpecified;				
        [XmlAttribute] public HatchStyle HatchStyle;
        [XmlIgnore] public bool HatchStyleSpecified;
        [XmlAttribute] public string HatchColor;
        [XmlAttribute] public TextJustification TextJustification;
        [XmlIgnore] public bool TextJustificationSpecified;
        [XmlAttribute] public bool Fixed;
        [XmlIgnore] public bool FixedSpecified;
        [XmlAttribute] public Wang WangType;
        [XmlIgnore] public bool WangTypeSpecified;
    }
}
