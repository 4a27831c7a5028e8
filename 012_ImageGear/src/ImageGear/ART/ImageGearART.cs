using System;
using System.Xml;
using System.Drawing;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using ImageGear.Core;
using ImageGear.Display;
using System.Xml.Schema;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Runtime.Serialization.Formatters.Soap;
using System.Xml.Serialization;

namespace ImageGear.ART
{
    #region ImGearART


    // twins of the core's ImageGear.ART.XML types (071_ImageGear/src/ImageGear/ART/XML), which are built
#if ART_XML_TWINS
    namespace XML
    {
		/// <summary>
		/// Arrowhead settings for one end of a polyline. The fields are initialized to the same
		/// numbers as their DefaultValue attributes, so a head left at defaults writes no child
		/// elements, and missing elements read back as these same values.
		/// </summary>
		[System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
		public class ImGearARTXMLhead 
		{
			/// <summary>
			/// Fields equal to the DefaultValue are omitted from the XML. Changing an initializer
			/// without changing its attribute would let a missing element read back as a different
			/// value than was saved.
			/// </summary>
			[System.ComponentModel.DefaultValueAttribute(4)]
			public int Type = 4;
         
			[System.ComponentModel.DefaultValueAttribute(15)]
			public int Angle = 15;
         
			[System.ComponentModel.DefaultValueAttribute(25)]
			public int Length = 25;
		}
      
		[System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
		public class ImGearARTPolylineXML 
		{
			/// <summary>
			/// Fields with a DefaultValue attribute are left out of the XML when they hold that
			/// value, so the attribute and the field's real default must stay equal.
			/// </summary>
			[System.ComponentModel.DefaultValueAttribute(false)]
			public bool Closed;
         
			/// <summary>
			/// When FillColor is null, IsNullable writes an element marked xsi:nil instead of
			/// omitting it, which keeps "no fill" explicit in the stored file.
			/// </summary>
			[System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
			public ImGearARTXMLrgb FillColor;
         
			[System.ComponentModel.DefaultValueAttribute(0)]
			public int CapStyle;
         
			[System.ComponentModel.DefaultValueAttribute(0)]
			public int JoinStyle;
         
			[System.ComponentModel.DefaultValueAttribute(false)]
			public bool IsHighlighter;
         
			public ImGearARTMarkXML Mark = new ImGearARTMarkXML();
         
			public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
         
			/// <summary>
			/// Opacity runs from 0 for transparent to 255 for opaque; 255 matches the DefaultValue,
			/// so fully opaque marks write no Opacity element.
			/// </summary>
			[System.ComponentModel.DefaultValueAttribute(255)]
			public int Opacity = 255;
         
			public ImGearARTXMLline Line = new ImGearARTXMLline();
         
			/// <summary>
			/// Each point is written as a repeated Points element with no wrapping array element. A
			/// new instance starts with two default points, and on read the serializer replaces
			/// this array with the points it finds.
			/// </summary>
			[System.Xml.Serialization.XmlElementAttribute("Points")]
			public ImGearARTXMLpoint[] Points = new ImGearARTXMLpoint[]{new ImGearARTXMLpoint(), new ImGearARTXMLpoint()};
         
			public ImGearARTXMLhead StartHead = new ImGearARTXMLhead();
         
			public ImGearARTXMLhead EndHead = new ImGearARTXMLhead();
		}
      
		[System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
		public class ImGearARTRectangleXML 
		{
			/// <summary>
			/// A null fill is written as an xsi:nil element because of IsNullable, rather than
			/// being omitted.
			/// </summary>
			[System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
			public ImGearARTXMLrgb FillColor;
			[System.ComponentModel.DefaultValueAttribute(false)]
			public bool IsHighlighter;
         
			public ImGearARTMarkXML Mark = new ImGearARTMarkXML();
         
			public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
         
			[System.ComponentModel.DefaultValueAttribute(255)]
			public int Opacity = 255;
         
			public ImGearARTXMLline Border = new ImGearARTXMLline();
		}

		/// <summary>
		/// Root element for a single mark. CoordinatesType and ID are written before the payload
		/// element in declaration order, and readers expect that order.
		/// </summary>
		[System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
		[System.Xml.Serialization.XmlRootAttribute("ARTObject", Namespace="http://tempuri.org/ARTXMLStorage.xsd", IsNullable=true)]
		public class ImGearARTMarkObjectXML 
		{
			public byte CoordinatesType;
			public int ID;
      
			/// <summary>
			/// The element name written to XML is chosen by ItemElementName, not by the runtime
			/// type of Item. ItemElementName must be set to match Item before serializing, or the
			/// serializer throws.
			/// </summary>
			[System.Xml.Serialization.XmlElement("RECTANGLE", typeof(ImGearARTRectangleXML))]
			[System.Xml.Serialization.XmlElement("PROTRACTOR", typeof(ImGearARTProtractorXML))]
			[System.Xml.Serialization.XmlElement("POLYLINE", typeof(ImGearARTPolylineXML))]
			[System.Xml.Serialization.XmlElement("AUDIO", typeof(ImGearARTAudioXML))]
			[System.Xml.Serialization.XmlElement("RULER", typeof(ImGearARTRulerXML))]
			[System.Xml.Serialization.XmlElement("POINT", typeof(ImGearARTPointXML))]
			[System.Xml.Serialization.XmlElement("LINE", typeof(ImGearARTLineXML))]
			[System.Xml.Serialization.XmlElement("TEXT", typeof(ImGearARTTextXML))]
			[System.Xml.Serialization.XmlElement("POPUPTEXT", typeof(ImGearARTPopupTextXML))]
			[System.Xml.Serialization.XmlElement("RICH_TEXT", typeof(ImGearARTRichTextXML))]
			[System.Xml.Serialization.XmlElement("BUTTON", typeof(ImGearARTButtonXML))]
			[System.Xml.Serialization.XmlElement("RESERVED", typeof(ImGearARTEllipseXML))]
			[System.Xml.Serialization.XmlElement("ELLIPSE", typeof(ImGearARTEllipseXML))]
			[System.Xml.Serialization.XmlElement("POLYGON", typeof(ImGearARTPolygonXML))]
			[System.Xml.Serialization.XmlElement("POLYRULER", typeof(ImGearARTPolyRulerXML))]
			[System.Xml.Serialization.XmlElement("IMAGE", typeof(ImGearARTImageXML))]
			[System.Xml.Serialization.XmlElement("CURVE", typeof(ImGearARTCurveXML))]
			[System.Xml.Serialization.XmlElement("ENCRYPTION", typeof(ImGearARTEncryptionXML))]
			[System.Xml.Serialization.XmlElement("HOTSPOT", typeof(ImGearARTHotSpotXML))]
			[System.Xml.Serialization.XmlElement("CUSTOM", typeof(ImGearARTCustomMarkXML))]
			[System.Xml.Serialization.XmlChoiceIdentifier("ItemElementName")]
			public object Item;
			/// <summary>
			/// Kept out of the XML itself; the serializer sets it on read from the element name and
			/// reads it on write.
			/// </summary>
			[System.Xml.Serialization.XmlIgnore]
			public ItemChoiceType ItemElementName;
		}
      
		/// <summary>
		/// Named group of marks. Each mark is written as a repeated Objects element; a null array
		/// writes none, and reading a group with no Objects leaves the array null rather than
		/// empty.
		/// </summary>
		[System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
		public class ImGearARTGroupXML 
		{
			public string Name;
         
			public string Description;
         
			public string SecureObjectData;
         
			[System.Xml.Serialization.XmlElementAttribute("Objects")]
			public ImGearARTMarkObjectXML[] Objects;
		}
      
		/// <summary>
		/// Root of an annotation document. Pages are repeated ARTPage elements directly under the
		/// root; when there are none the array stays null after reading.
		/// </summary>
		[System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
		[System.Xml.Serialization.XmlRootAttribute("ARTDocument", Namespace="http://tempuri.org/ARTXMLStorage.xsd", IsNullable=true)]
		public class ImGearARTDocumentXML 
		{
			[System.Xml.Serialization.XmlElementAttribute("ARTPage")]
			public ImGearARTPageXML[] ARTPage;
		}
      
		/// <summary>
		/// Undo record for adding a mark. MarkObj keeps the full mark so the add can be redone
		/// after an undo has removed it.
		/// </summary>
		[System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
		[System.Xml.Serialization.XmlRootAttribute("ARTHistoryAddMarkActionXML", Namespace="http://tempuri.org/ARTXMLStorage.xsd", IsNullable=true)]
		public class ImGearARTHistoryAddMarkActionXML
		{
			public string RecordGUID;
         
			public int MarkID;
         
			public string GroupName;
         
			public ImGearARTMarkObjectXML MarkObj;
		}

		/// <summary>
		/// Undo record for removing a mark. MarkObj keeps the full mark so undo can restore it, and
		/// GroupName tells which group to restore it into.
		/// </summary>
		[System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
		[System.Xml.Serialization.XmlRootAttribute("ARTHistoryRemoveMarkActionXML", Namespace="http://tempuri.org/ARTXMLStorage.xsd", IsNullable=true)]
		public class ImGearARTHistoryRemoveMarkActionXML
		{
			public string RecordGUID;
         
			public int MarkID;
         
			public string GroupName;
         
			public ImGearARTMarkObjectXML MarkObj;
		}
      
		/// <summary>
		/// Undo record for a change to one mark property, named by PropertyName.
		/// </summary>
		[System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
		[System.Xml.Serialization.XmlRootAttribute("ARTHistoryChangeMarkActionXML", Namespace="http://tempuri.org/ARTXMLStorage.xsd", IsNullable=true)]
        public class ImGearARTHistoryChangeMarkActionXML
		{
			public string RecordGUID;
         
			public int MarkID;
         
			public string PropertyName;
         
			/// <summary>
			/// OldValue and NewValue hold the property before and after the change, so undo applies
			/// OldValue and redo applies NewValue.
			/// </summary>
			public ImGearARTPropertyXML OldValue;
         
			public ImGearARTPropertyXML NewValue;
		} 
      
		[System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
		public class ImGearARTPropertyXML 
		{
			/// <summary>
			/// Each value is tagged by its element name and chosen from the runtime type of Item.
			/// Because every type appears once, no choice identifier is needed, but a value of any
			/// unlisted type fails to serialize.
			/// </summary>
			[System.Xml.Serialization.XmlElementAttribute("SHORT", typeof(short))]
			[System.Xml.Serialization.XmlElementAttribute("RECTANGLE", typeof(ImGearARTXMLrect))]
			[System.Xml.Serialization.XmlElementAttribute("INT", typeof(int))]
			[System.Xml.Serialization.XmlElementAttribute("STRING", typeof(string))]
			[System.Xml.Serialization.XmlElementAttribute("FLOAT", typeof(float))]
			[System.Xml.Serialization.XmlElementAttribute("POINT", typeof(ImGearARTXMLpoint))]
			[System.Xml.Serialization.XmlElementAttribute("LINE", typeof(ImGearARTXMLline))]
			[System.Xml.Serialization.XmlElementAttribute("PIN", typeof(ImGearARTXMLpin))]
			[System.Xml.Serialization.XmlElementAttribute("DOUBLE", typeof(double))]
			[System.Xml.Serialization.XmlElementAttribute("UNSIGNEDBYTE", typeof(byte))]
			[System.Xml.Serialization.XmlElementAttribute("FONT", typeof(ImGearARTXMLfont))]
			[System.Xml.Serialization.XmlElementAttribute("THICKNESS", typeof(ImGearARTXMLthickness))]
			[System.Xml.Serialization.XmlElementAttribute("ENCRYPTION", typeof(ImGearARTXMLencryption))]
			[System.Xml.Serialization.XmlElementAttribute("RGB", typeof(ImGearARTXMLrgb))]
			[System.Xml.Serialization.XmlElementAttribute("CALLOUT", typeof(ImGearARTXMLcallout))]
			[System.Xml.Serialization.XmlElementAttribute("BOOLEAN", typeof(bool))]
			[System.Xml.Serialization.XmlElementAttribute("RESOLUTION", typeof(ImGearARTXMLresolution))]
			public object Item;
		}
      
		/// <summary>
		/// Per-axis resolution kept as numerator over denominator. A zero denominator can be stored
		/// here, so code dividing by it must guard against zero.
		/// </summary>
		[System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
		public class ImGearARTXMLresolution 
		{
			public int XDenominator;
         
			public int XNumerator;
         
			public int YDenominator;
         
			public int YNumerator;
         
			public int Units;
		}
      
		/// <summary>
		/// Undo record for moving a mark by an offset. Undo moves it by the negated offset, for
		/// example (-OffsetX, -OffsetY).
		/// </summary>
		[System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
		[System.Xml.Serialization.XmlRootAttribute("ARTHistoryMoveMarkActionXML", Namespace="http://tempuri.org/ARTXMLStorage.xsd", IsNullable=true)]
		public class ImGearARTHistoryMoveMarkActionXML
		{
			public string RecordGUID;
         
			public int MarkID;
         
			public int OffsetX;
         
			public int OffsetY;
		}
      
		/// <summary>
		/// Undo record for rotating a mark by RotationAngle about Center.
		/// </summary>
		[System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
		[System.Xml.Serialization.XmlRootAttribute("ARTHistoryRotateMarkActionXML", Namespace="http://tempuri.org/ARTXMLStorage.xsd", IsNullable=true)]
		public class ImGearARTHistoryRotateMarkActionXML
		{
			public string RecordGUID;
         
			public int MarkID;
         
			public ImGearARTXMLpoint Center;
         
			public int RotationAngle;
		}
      
		/// <summary>
		/// Undo record for flipping a mark about Center in the direction given by FlipMode.
		/// </summary>
		[System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
		[System.Xml.Serialization.XmlRootAttribute("ARTHistoryFlipMarkActionXML", Namespace="http://tempuri.org/ARTXMLStorage.xsd", IsNullable=true)]
		public class ImGearARTHistoryFlipMarkActionXML
		{
			public string RecordGUID;
         
			public int MarkID;
         
			public ImGearARTXMLpoint Center;
         
			public int FlipMode;
		}
      
		/// <summary>
		/// Undo record for a change to a mark's selected state.
		/// </summary>
		[System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
		[System.Xml.Serialization.XmlRootAttribute("ARTHistorySelectMarkActionXML", Namespace="http://tempuri.org/ARTXMLStorage.xsd", IsNullable=true)]
		public class ImGearARTHistorySelectMarkActionXML
		{
			public string RecordGUID;
         
			public int MarkID;
         
			public bool IsSelected;
		}
      
		/// <summary>
		/// Undo record for a change to one property of a group, found by GroupName.
		/// </summary>
		[System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
		[System.Xml.Serialization.XmlRootAttribute("ARTHistoryChangeGroupActionXML", Namespace="http://tempuri.org/ARTXMLStorage.xsd", IsNullable=true)]
		public class ImGearARTHistoryChangeGroupActionXML
		{
			public string RecordGUID;
         
			public string GroupName;
         
			public string PropertyName;
         
			public ImGearARTPropertyXML OldValue;
         
			public ImGearARTPropertyXML NewValue;
		}

		/// <summary>
		/// Undo record for a change to one property of a page.
		/// </summary>
		[System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
		[System.Xml.Serialization.XmlRootAttribute("ARTHistoryChangePageActionXML", Namespace="http://tempuri.org/ARTXMLStorage.xsd", IsNullable=true)]
		public class ImGearARTHistoryChangePageActionXML
		{
			public string RecordGUID;
         
			public string PropertyName;
         
			public ImGearARTPropertyXML OldValue;
         
			public ImGearARTPropertyXML NewValue;
		}
      
		/// <summary>
		/// Undo record for a reorder of marks, keeping both the old and the new order as strings.
		/// </summary>
		[System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
		[System.Xml.Serialization.XmlRootAttribute("ARTHistoryChangeZOrderActionXML", Namespace="http://tempuri.org/ARTXMLStorage.xsd", IsNullable=true)]
		public class ImGearARTHistoryChangeZOrderActionXML
		{
			public string RecordGUID;
         
			public string NewZOrder;
         
			public string OldZOrder;
		}
      
		/// <summary>
		/// Undo record for replacing a run of points that starts at Index. Either array may be
		/// null, and IsNullable writes a null array as an xsi:nil element so an absent list stays
		/// distinct from an empty one.
		/// </summary>
		[System.Xml.Serialization.XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
		[System.Xml.Serialization.XmlRootAttribute("ARTHistoryChangePointsActionXML", Namespace="http://tempuri.org/ARTXMLStorage.xsd", IsNullable=true)]
		public class ImGearARTHistoryChangePointsActionXML
		{
			public string RecordGUID;
         
			public int MarkID;
         
			public int Index;
         
			[System.Xml.Serialization.XmlElementAttribute("NewPoints", IsNullable=true)]
			public ImGearARTXMLpoint[] NewPoints;
         
			[System.Xml.Serialization.XmlElementAttribute("OldPoints", IsNullable=true)]
			public ImGearARTXMLpoint[] OldPoints;
		}
    }
#endif
    #endregion

    #region IImGearARTCurve
    /// <summary>
    /// Represents a curve ART mark within an <see cref='IImGearARTDocument'/>.
    /// </summary>
    public interface IImGearARTCurve
    {
        #region Public Instance Methods
        /// <summary>
        /// Obtains the specified point from the <see cref="SelectionPoints"/> property.
        /// </summary>
        /// <returns>Returns a <see cref="ImGearCoreClasses.ImGearPoint"/> structure containing the specified point's X and Y coordinates.</returns>
        /// <param name="index">0-based index of the point to retrieve.</param>
        ImGearPoint GetPoint(int index);
        /// <summary>
        /// Sets the specified point from the <see cref="SelectionPoints"/> property.
        /// </summary>
        /// <param name="index">0-based index of the point to set.</param>
        /// <param name="point">A <see cref="ImGearCoreClasses.ImGearPoint"/> structure containing the specified X and Y coordinates to set.</param>
        void SetPoint(int index, ImGearPoint point);
        #endregion
        #region Public Instance Properties
        /// <summary>
        /// Array of points that make up the curve. This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTCurve.SelectionPoints property instead.
        /// </summary>
        [Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTCurve.SelectionPoints property instead.")]
        ImGearPoint[] Points {get;}

        /// <summary>
        /// Obsolete: the count of SelectionPoints. It is read-only here, unlike the NumberOfPoints
        /// members on the polygon and polyruler interfaces, which can also be set.
        /// </summary>
        [Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTCurve.SelectionPoints.Count property instead.")]
        int NumberOfPoints {get;}
        
        /// <summary>
        /// Color of the curve, specified as an <see cref='ImageGear.Core.ImGearCoreType.ImGearRGBQuad'/>.
        /// </summary>
        IImGearRGBQuad Color {get; set;}

        /// <summary>
        /// Width of the curve.
        /// </summary>
        int Width {get; set;}

        /// <summary>
        /// Pen style, which represents the pattern of the curve.
        /// </summary>
        ImGearARTPenStyle Style {get; set;}

        /// <summary>
        /// Curve tension, which can be a number between 0.0f and 1.0f.
        /// </summary>
        float Tension {get; set;}

        /// <summary>
        /// Opacity setting for the curve, where 0=transparent, and 255=completely opaque.
        /// </summary>
        int Opacity {get; set;}

        /// <summary>
        /// The style for the cap of each end of the Pen.
        /// </summary>
        ImGearARTCapStyle CapStyle {get; set;}
        #endregion
    }
    #endregion

    #region IImGearARTEllipse
    /// <summary>
    /// Represents an ellipse within an <see cref='IImGearARTDocument'/>.
    /// </summary>
    public interface IImGearARTEllipse
    {
        #region Public Instance Properties
        /// <summary>
        /// The color used to fill the ellipse, specified as an <see cref='ImageGear.Core.ImGearCoreType.ImGearRGBQuad !ImGearRGBQuad'/>, or null if the object is not filled.
        /// </summary>
        IImGearRGBQuad FillColor {get; set;}

        /// <summary>
        /// Border of the ellipse, specified as a <see cref='ImGearARTBorder'/>.
        /// </summary>
        ImGearARTBorder Border {get; set;}

        /// <summary>
        /// Opacity setting for the ellipse, where 0=transparent, and 255=completely opaque.
        /// </summary>
        int Opacity {get; set;}

        /// <summary>
        /// If true, the ellipse has a special mode where all the points under the object are brightened but not covered.
        /// In this way the object appears like a real highlighter pen.
        /// </summary>
        bool IsHighlighter {get; set;}
        #endregion
    }
    #endregion

    #region IImGearARTLine
    /// <summary>
    /// Represents a line within an <see cref='IImGearARTDocument'/>.
    /// </summary>
    public interface IImGearARTLine
    {
        #region Public Instance Properties
        /// <summary>
        /// Location of the start of the line, specified as an <see cref='ImageGear.Core.ImGearCoreType.ImGearPoint'/> structure.
        /// </summary>
        ImGearPoint StartPoint {get; set;}

        /// <summary>
        /// Location of the end of the line, specified as an <see cref='ImageGear.Core.ImGearCoreType.ImGearPoint'/> structure.
        /// </summary>
        ImGearPoint EndPoint {get; set;}

        /// <summary>
        /// Color of the line, specified as an <see cref='ImageGear.Core.ImGearCoreType.ImGearRGBQuad !ImGearRGBQuad'/>.
        /// </summary>
        IImGearRGBQuad Color {get; set;}

        /// <summary>
        /// Width of the line.
        /// </summary>
        int Width {get; set;}

        /// <summary>
        /// Pen style, which represents the pattern of the line.
        /// </summary>
        ImGearARTPenStyle Style {get; set;}

        /// <summary>
        /// Color used to fill the heads of the line, specified as an <see cref='ImageGear.Core.ImGearCoreType.ImGearRGBQuad !ImGearRGBQuad'/>, or null if the heads are not to be filled.
        /// </summary>
        IImGearRGBQuad HeadFillColor {get; set;}

        /// <summary>
        /// Opacity setting for the line, where 0=transparent, and 255=completely opaque.
        /// </summary>
        int Opacity {get; set;}

        /// <summary>
        /// Type of start head (arrowhead) to draw on the line.
        /// </summary>
        ImGearARTLineHeadType StartHeadType {get; set;}

        /// <summary>
        /// Angle of the start head (arrowhead) in degrees. This value is between 0 and 180.
        /// </summary>
        int StartHeadAngle {get; set;}

        /// <summary>
        /// Length in pixels of the start head (arrowhead).
        /// </summary>
        int StartHeadLength {get; set;}

        /// <summary>
        /// Type of end head (arrowhead) to draw on the line.
        /// </summary>
        ImGearARTLineHeadType EndHeadType {get; set;}

        /// <summary>
        /// Angle of the end head (arrowhead) in degrees. This value is between 0 and 180.
        /// </summary>
        int EndHeadAngle {get; set;}

        /// <summary>
        /// Length in pixels of the end head (arrowhead).
        /// </summary>
        int EndHeadLength {get; set;}

        /// <summary>
        /// The style for the cap of each end of the Pen.
        /// </summary>
        ImGearARTCapStyle CapStyle {get; set;}

        /// <summary>
        /// If true, the line has a special mode where all the points under the object are brightened but not covered.
        /// In this way the object appears like a real highlighter pen.
        /// </summary>
        bool IsHighlighter {get; set;}
        #endregion
    }
    #endregion

    #region IImGearARTMarkIDEnumerable
    /// <summary>
    /// Supports an enumeration of ARTMark IDs.
    /// </summary>
    public interface IImGearARTMarkIDEnumerable: IEnumerable
    {
        #region Public Instance Methods
        /// <summary>
        /// The new modifier hides IEnumerable.GetEnumerator so foreach over this type gets the
        /// typed mark-ID enumerator; casting to IEnumerable still calls the untyped version.
        /// </summary>
        new IImGearARTMarkIDEnumerator GetEnumerator();
        #endregion
    }
    #endregion

    #region IImGearARTPoint
    /// <summary>
    /// Represents a single point within an <see cref='IImGearARTDocument'/>.
    /// </summary>
    public interface IImGearARTPoint
    {
        #region Public Instance Properties
        /// <summary>
        /// X coordinate, relative to the upper-left corner of the image and the upper-left corner of the mark bounding rectangle.
        /// </summary>
        int X {get; set;}

        /// <summary>
        /// Y coordinate, relative to the upper-left corner of the image and the upper-left corner of the mark bounding rectangle.
        /// </summary>
        int Y {get; set;}

        /// <summary>
        /// Color of the point, specified as an <see cref='ImageGear.Core.ImGearCoreType.ImGearRGBQuad'/>.
        /// </summary>
        IImGearRGBQuad Color {get; set;}

        /// <summary>
        /// Width of the point.
        /// </summary>
        int Width {get; set;}

        /// <summary>
        /// Opacity setting for the point, where 0=transparent, and 255=completely opaque.
        /// </summary>
        int Opacity {get; set;}
        #endregion
    }
    #endregion

    #region IImGearARTPolyRuler
    /// <summary>
    /// Represents a PolyRuler ART mark within an <see cref='IImGearARTDocument'/>.
    /// </summary>
    public interface IImGearARTPolyRuler
    {
        #region Public Instance Methods
        /// <summary>
        /// Obtains the specified point from the <see cref="SelectionPoints"/> property.
        /// </summary>
        /// <returns>A <see cref="ImGearCoreClasses.ImGearPoint"/> structure containing the specified point's X and Y coordinates.</returns>
        /// <param name="index">0-based index of the point to retrieve.</param>
        ImGearPoint GetPoint(int index);

        /// <summary>
        /// Sets the specified point from the <see cref="SelectionPoints"/> property.
        /// </summary>
        /// <param name="index">0-based index of the point to set.</param>
        /// <param name="point">A <see cref="ImGearCoreClasses.ImGearPoint"/> structure containing the specified X and Y coordinates to set.</param>
        void SetPoint(int index, ImGearPoint point);
        #endregion

        #region Public Instance Properties
        /// <summary>
        /// Points in the polyruler that can be moved. This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTPolyRuler.SelectionPoints property instead.
        /// </summary>
        [Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTPolyRuler.SelectionPoints property instead.")]
        ImGearPoint[] Points {get;}

        /// <summary>
        /// Gets/sets the number of points. This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTPolyRuler.SelectionPoints.Count property instead.
        /// </summary>
        [Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTPolyRuler.SelectionPoints.Count property instead.")]
        int NumberOfPoints {get; set;}

        /// <summary>
        /// Color, specified as an <see cref='ImageGear.Core.ImGearCoreType.ImGearRGBQuad'/>.
        /// </summary>
        IImGearRGBQuad Color {get; set;}

        /// <summary>
        /// Width of the polyruler line.
        /// </summary>
        int Width {get; set;}

        /// <summary>
        /// Pen style, which represents the pattern of the line.
        /// </summary>
        ImGearARTPenStyle Style {get; set;}

        /// <summary>
        /// Opacity setting for the polyruler, where 0=transparent, and 255=completely opaque.
        /// </summary>
        int Opacity {get; set;}

        /// <summary>
        /// Aspect ratio numerator in X dimension, for scale ratios other than 1.
        /// </summary>
        int AspectNumeratorX {get; set;}

        /// <summary>
        /// Aspect ratio denominator in X dimension, for scale ratios other than 1.
        /// </summary>
        int AspectDenominatorX {get; set;}

        /// <summary>
        /// Aspect ratio numerator in Y dimension, for scale ratios other than 1.
        /// </summary>
        int AspectNumeratorY {get; set;}

        /// <summary>
        /// Aspect ratio denominator in Y dimension, for scale ratios other than 1.
        /// </summary>
        int AspectDenominatorY {get; set;}

        /// <summary>
        /// Length of the arrowhead drawn at start point.
        /// </summary>
        int StartLineLength {get; set;}

        /// <summary>
        /// Length of the arrowhead drawn at end point.
        /// </summary>
        int EndLineLength {get; set;}

        /// <summary>
        /// Number of decimal places of precision to be displayed.
        /// </summary>
        int Precision {get; set;}

        /// <summary>
        /// Label for the polyruler. For example "Width" or "AB".
        /// </summary>
        string Label {get; set;}

        /// <summary>
        /// Name of the font for the polyruler text line.
        /// </summary>
        string FontName {get; set;}

        /// <summary>
        /// Size of the font for the polyruler text line, in points.
        /// </summary>
        float FontSize {get; set;}

        /// <summary>
        /// Style of the font for the polyruler text line, for more information, see <see cref="ImGearART.ImGearARTFontStyles"/>.
        /// </summary>
        ImGearARTFontStyles FontStyleART {get; set;}

        /// <summary>
        /// Determines whether to disable the resizing of the font by the current printer's pixels-per-meter setting.
        /// </summary>
        bool FontDisablePPM {get; set;}

        /// <summary>
        /// Visibility flag for the PolyRuler's label.
        /// </summary>
        bool IsLabelVisible {get; set;}

        /// <summary>
        /// The style for the cap of each end of the ruler.
        /// </summary>
        ImGearARTCapStyle CapStyle {get; set;}

        /// <summary>
        /// Determines how the lines join together at each point.
        /// </summary>
        ImGearARTJoinStyle JoinStyle {get; set;}

        /// <summary>
        /// Computed length of the polyruler's measurement, as read-only.
        /// </summary>
        double Length {get;}

        /// <summary>
        /// Measurement unit to be used as an <see cref="ImGearART.ImGearARTMeasurementUnit "/>. The unit is 
        /// meters by default.
        /// </summary>
        ImGearARTMeasurementUnit MeasurementUnit {get; set;}
        #endregion
    }
    #endregion
    
    #region IImGearARTPolygon
    /// <summary>
    /// Represents a polygon within an <see cref='IImGearARTDocument'/>.
    /// </summary>
    public interface IImGearARTPolygon
    {
        #region Public Instance Methods
        /// <summary>
        /// Obtains the specified point from the <see cref="SelectionPoints"/> property.
        /// </summary>
        /// <returns>A <see cref="ImGearCoreClasses.ImGearPoint"/> structure containing the specified point's X and Y coordinates.</returns>
        /// <param name="index">0-based index of the point to retrieve.</param>
        ImGearPoint GetPoint(int index);
        /// <summary>
        /// Sets the specified point from the <see cref="SelectionPoints"/> property.
        /// </summary>
        /// <param name="index">0-based index of the point to set.</param>
        /// <param name="point">A <see cref="ImGearCoreClasses.ImGearPoint"/> structure containing the specified X and Y coordinates to set.</param>
        void SetPoint(int index, ImGearPoint point);
        #endregion

        #region Public Instance Properties
        /// <summary>
        /// Points in the polygon. This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTPolygon.SelectionPoints property instead.
        /// </summary>
        [Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTPolygon.SelectionPoints property instead.")]
        ImGearPoint[] Points { get;}
        /// <summary>
        /// Gets or sets the number of points. This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTPolygon.SelectionPoints.Count property instead.
        /// </summary>
        [Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTPolygon.SelectionPoints.Count property instead.")]
        int NumberOfPoints {get; set;}

        /// <summary>
        /// The color used to fill the polygon, specified as an <see cref='ImageGear.Core.ImGearCoreType.ImGearRGBQuad'/>.
        /// </summary>
        IImGearRGBQuad FillColor {get; set;}

        /// <summary>
        /// Border surrounding the polygon, specified as a <see cref='ImGearARTBorder'/>.
        /// </summary>
        ImGearARTBorder Border {get; set;}

        /// <summary>
        /// Opacity setting for the polygon, where 0=transparent, and 255=completely opaque.
        /// </summary>
        int Opacity {get; set;}

        /// <summary>
        /// Fill rule for the polygon.
        /// </summary>
        ImGearARTFillRule FillRule {get; set;}

        /// <summary>
        /// If true, the polygon has a special mode where all the points under the object are brightened but not covered.
        /// In this way the object appears like a real highlighter pen.
        /// </summary>
        bool IsHighlighter {get; set;}
        #endregion
    }
    #endregion
    
    #region IImGearARTPropertyChangedEvent
    /// <summary>
    /// Signature for handlers of mark property-change notifications.
    /// </summary>
    public delegate void ARTPropertyChangedEventHandler(object sender, ImGearARTPropertyChangedEventArgs e);
    #endregion
}
namespace A
{
    /// <summary>
    /// Pairs a RecordKind with an integer value.
    /// </summary>
    internal struct RecordKindValue
	{
		public RecordKind Kind;

		public int Value;
	}

	#region IEllipseMarkChangeTracker
	/// <summary>
	/// Dirty flags for an ellipse mark, one per property group, so the renderer can redo only what
	/// changed. The tracker does not clear these flags itself; whoever consumes a flag must reset
	/// it.
	/// </summary>
	internal interface IEllipseMarkChangeTracker
	{
		bool IsVisibilityChanged { get; set; }

		bool IsPositionChanged { get; set; }

		bool IsSizeChanged { get; set; }

		bool IsBorderChanged { get; set; }

		bool IsFillColorChanged { get; set; }

		bool IsOpacityChanged { get; set; }
	}
	#endregion

	#region IMarkRenderer
	/// <summary>
	/// Draws and hit-tests each mark type. A call to BeginDraw is expected before drawing with a
	/// context, and EndDraw after.
	/// </summary>
	internal interface IMarkRenderer
	{
		void BeginDraw(K context);

		void EndDraw(K context);

		void DrawSelection(ImageGear.ART.ImGearARTMark mark, K context, G converter, double scale, bool isSelected);

		void Draw(ImageGear.ART.ImGearARTRectangle mark, K context, G converter);

		void Draw(ImageGear.ART.ImGearARTText mark, K context, G converter);

		void Draw(ImageGear.ART.ImGearARTImage mark, K context, G converter, ref ImageGear.Display.IImGearPageDisplay pageDisplay);

		void Draw(ImageGear.ART.ImGearARTPolygon mark, K context, G converter);

		void Draw(ImageGear.ART.ImGearARTPolyline mark, K context, G converter);

		void Draw(ImageGear.ART.ImGearARTLine mark, K context, G converter);

		void Draw(ImageGear.ART.ImGearARTEllipse mark, K context, G converter);

		void Draw(ImageGear.ART.ImGearARTRuler mark, K context, G converter);
		
		void Draw(ImageGear.ART.ImGearARTPolyRuler mark, K context, G converter); 
	
		void Draw(ImageGear.ART.ImGearARTProtractor mark, K context, G converter);

		void Draw(ImageGear.ART.ImGearARTPoint mark, K context, G converter);

		void Draw(ImageGear.ART.ImGearARTCurve mark, K context, G converter);

		void Draw(ImageGear.ART.ImGearARTCustomMark mark, K context, G converter);

		void Draw(ImageGear.ART.ImGearARTPopupText mark, K context, G converter, ref ImageGear.Display.IImGearPageDisplay pageDisplay);
		
        /// <summary>
        /// The hit-test point is passed as a double pair so sub-pixel positions survive. isSelected
        /// lets a selected mark also report hits on its selection handles.
        /// </summary>
        ImageGear.ART.ImGearARTMarkHitTest HitTest(ImageGear.ART.ImGearARTLine mark, ImageGear.Core.ImGearDoublePoint point, K context, G converter, bool isSelected);
		
        ImageGear.ART.ImGearARTMarkHitTest HitTest(ImageGear.ART.ImGearARTText mark, ImageGear.Core.ImGearDoublePoint point, K context, G converter, bool isSelected);

		ImageGear.ART.ImGearARTMarkHitTest HitTest(ImageGear.ART.ImGearARTEllipse mark, ImageGear.Core.ImGearDoublePoint point, K context, G converter, bool isSelected);
		
        ImageGear.ART.ImGearARTMarkHitTest HitTest(ImageGear.ART.ImGearARTPolygon mark, ImageGear.Core.ImGearDoublePoint point, K context, G converter, bool isSelected);

		ImageGear.ART.ImGearARTMarkHitTest HitTest(ImageGear.ART.ImGearARTPolyline mark, ImageGear.Core.ImGearDoublePoint point, K context, G converter, bool isSelected);

		ImageGear.ART.ImGearARTMarkHitTest HitTest(ImageGear.ART.ImGearARTRectangle mark, ImageGear.Core.ImGearDoublePoint point, K context, G converter, bool isSelected);

		ImageGear.ART.ImGearARTMarkHitTest HitTest(ImageGear.ART.ImGearARTRuler mark, ImageGear.Core.ImGearDoublePoint point, K context, G converter, bool isSelected);

		ImageGear.ART.ImGearARTMarkHitTest HitTest(ImageGear.ART.ImGearARTPolyRuler mark, ImageGear.Core.ImGearDoublePoint point, K context, G converter, bool isSelected);

		ImageGear.ART.ImGearARTMarkHitTest HitTest(ImageGear.ART.ImGearARTProtractor mark, ImageGear.Core.ImGearDoublePoint point, K context, G converter, bool isSelected);

		ImageGear.ART.ImGearARTMarkHitTest HitTest(ImageGear.ART.ImGearARTPoint mark, ImageGear.Core.ImGearDoublePoint point, K context, G converter, bool isSelected);

		ImageGear.ART.ImGearARTMarkHitTest HitTest(ImageGear.ART.ImGearARTCurve mark, ImageGear.Core.ImGearDoublePoint point, K context, G converter, bool isSelected);

		/// <summary>
		/// Overload taking the base mark type. Overload resolution is done at compile time, so a
		/// mark held as ImGearARTMark goes here even if it is really a more specific type.
		/// </summary>
		ImageGear.ART.ImGearARTMarkHitTest HitTest(ImageGear.ART.ImGearARTMark mark, ImageGear.Core.ImGearDoublePoint point, K context, G converter, bool isSelected);

		ImageGear.ART.ImGearARTMarkHitTest HitTest(ImageGear.ART.ImGearARTCustomMark mark, ImageGear.Core.ImGearDoublePoint point, K context, G converter, bool isSelected);

		ImageGear.ART.ImGearARTMarkHitTest HitTest(ImageGear.ART.ImGearARTPopupText mark, ImageGear.Core.ImGearDoublePoint point, K context, G converter, bool isSelected);
	}
	#endregion

	#region IContentMarkChangeTracker
	/// <summary>
	/// Dirty flags for a content mark. Each flag stays set until it is reset.
	/// </summary>
	internal interface IContentMarkChangeTracker
	{
		bool IsPositionChanged { get; set; }

		bool IsSizeChanged { get; set; }

		bool IsVisibilityChanged { get; set; }

		bool IsContentChanged { get; set; }

		bool IsOrientationChanged { get; set; }

		bool IsOpacityChanged { get; set; }
			
		bool IsFillColorChanged { get; set; }

		bool IsBorderChanged { get; set; }
	}
	#endregion
	
	#region ITextMarkChangeTracker
	/// <summary>
	/// Dirty flags for a text mark, including the text, font, pin and callout.
	/// </summary>
	internal interface ITextMarkChangeTracker
	{
		bool IsPositionChanged { get; set; }

		bool IsSizeChanged { get; set; }

		bool IsVisibilityChanged { get; set; }

		bool IsOrientationChanged { get; set; }

		bool IsAlignmentChanged { get; set; }

		bool IsTextChanged { get; set; }

		bool IsTextColorChanged { get; set; }

		bool IsFillColorChanged { get; set; }

		bool IsBorderChanged { get; set; }

		bool IsOpacityChanged { get; set; }

		bool IsTextOpacityChanged { get; set; }

		bool IsFontChanged { get; set; }

		bool IsPinChanged { get; set; }

		bool IsCalloutChanged { get; set; }
	}
	#endregion

	#region IImageMarkChangeTracker
	/// <summary>
	/// Dirty flags for an image mark.
	/// </summary>
	internal interface IImageMarkChangeTracker
	{
		bool IsVisibilityChanged { get; set; }

		bool IsPositionChanged { get; set; }

		bool IsSizeChanged { get; set; }

		bool IsFitModeChanged { get; set; }

		bool IsAlignmentChanged { get; set; }

		bool IsBorderChanged { get; set; }

		bool IsOrientationChanged { get; set; }

		bool IsContentChanged { get; set; }

		bool IsAspectRatioChanged { get; set; }

	}
	#endregion

	#region ILineMarkChangeTracker
	/// <summary>
	/// Dirty flags for a line mark, including the settings for each arrowhead.
	/// </summary>
	internal interface ILineMarkChangeTracker
	{
		bool IsVisibilityChanged { get; set; }

		bool IsPointChanged { get; set; }

		bool IsWidthChanged { get; set; }

		bool IsColorChanged { get; set; }

		bool IsStyleChanged { get; set; }

		bool IsOpacityChanged { get; set; }

		bool IsHeadFillColorChanged { get; set; }

		bool IsStartHeadTypeChanged { get; set; }

		bool IsStartAngleHeadChanged { get; set; }

		bool IsStartHeadLengthChanged { get; set; }

		bool IsEndHeadTypeChanged { get; set; }

		bool IsEndHeadAngleChanged { get; set; }

		bool IsEndHeadLengthChanged { get; set; }

		bool IsCapStyleChanged { get; set; }
	}
	#endregion

	#region IPolygonMarkChangeTracker
	/// <summary>
	/// Dirty flags for a polygon mark.
	/// </summary>
	internal interface IPolygonMarkChangeTracker
	{
		bool IsVisibilityChanged { get; set; }

		bool IsPointChanged { get; set; }

		bool IsFillColorChanged { get; set; }

		bool IsBorderChanged { get; set; }

		bool IsOpacityChanged { get; set; }

		bool IsFillRuleChanged { get; set; }

	}
	#endregion

	#region IPolylineMarkChangeTracker
	/// <summary>
	/// Dirty flags for a polyline mark, including the settings for each arrowhead.
	/// </summary>
	internal interface IPolylineMarkChangeTracker
	{
		bool IsVisibilityChanged { get; set; }

		bool IsPointChanged { get; set; }

		bool IsColorChanged { get; set; }

		bool IsWidthChanged { get; set; }

		bool IsStyleChanged { get; set; }

		bool IsClosedChanged { get; set; }

		bool IsOpacityChanged { get; set; }

		bool IsHeadFillColorChanged { get; set; }

		bool IsEndHeadAngleChanged { get; set; }

		bool IsEndHeadLengthChanged { get; set; }

		bool IsEndHeadTypeChanged { get; set; }

		bool IsStartHeadAngleChanged { get; set; }

		bool IsStartHeadLengthChanged { get; set; }

		bool IsStartHeadTypeChanged { get; set; }
		
		bool IsCapStyleChanged { get; set; }
		
		bool IsJoinStyleChanged { get; set; }
	}
	#endregion

	#region NameHasher
	internal sealed class NameHasher
	{
		/// <summary>
		/// Computes 32-bit FNV-1a over the UTF-16 code units of the text: offset basis 2166136261,
		/// prime 16777619, XOR before multiply. Null returns 0, while an empty string returns the
		/// offset basis, so the two are never confused.
		/// </summary>
		internal static uint ComputeHash(string text)
		{
			uint hash = 0u; 
			
			if (text != null)
			{
				hash = 2166136261u;

				// Each char is one UTF-16 code unit, so a surrogate pair contributes two steps and
				// the hash differs from a hash taken over UTF-8 bytes of the same text.
				for (int i = 0; i < text.Length; i++)
				{
					// The XOR comes before the multiply, which makes this FNV-1a rather than
					// FNV-1; swapping the order changes every stored hash. The multiply wraps
					// modulo 2^32 because the default unchecked context discards overflow, so a
					// checked build would throw here.
					hash = (((uint)text[i]) ^ hash) * 16777619u;
				}
			}
			
			return hash;
		}
	}
	#endregion 

	#region IMarkRenderContext
	/// <summary>
	/// Converts between image space and device space for drawing. The ConvertToDevice and
	/// ConvertToImage methods take an array and convert its points in place.
	/// </summary>
	internal interface IMarkRenderContext
	{
		int GetResolution();
		
		float ScaleValue(float value, float scale);
		
		float ScaleValue(float value);
		
		System.Drawing.Font CreateFont(ImageGear.ART.XML.ImGearARTXMLfont font, float scale);
		
		System.Drawing.Font CreateFont(ImageGear.ART.XML.ImGearARTXMLfont font);
		
		/// <summary>
		/// Changes the elements of the array in place, so callers must pass a copy if they still
		/// need the original coordinates.
		/// </summary>
		void ConvertToDevice(System.Array points);
		
		void ConvertToImage(System.Array points);
		
		System.Drawing.Rectangle ToDeviceRectangle(ImageGear.Core.IImGearRectangle rectangle);
		
		System.Drawing.Rectangle ToImageRectangle(ImageGear.Core.IImGearRectangle rectangle);
		
		System.Drawing.Point ToDevicePoint(ImageGear.Core.IImGearPoint point);
		
		ImageGear.Core.ImGearPoint ToImagePoint(ImageGear.Core.IImGearPoint point);

		int ToDeviceLength(int length);
		
		int ToImageLength(int length);
		
		System.Drawing.Size ToDeviceSize(ImageGear.Core.IImGearSize size);
		
		System.Drawing.Size ToImageSize(ImageGear.Core.IImGearSize size);
		
		/// <summary>
		/// The mode selects the direction of the conversion, and the points array is converted in
		/// place.
		/// </summary>
		void ConvertCoordinates(ImageGear.Core.ImGearPage page, ImageGear.Display.IImGearScrollableView view, System.Drawing.Graphics graphics, ImageGear.Display.ImGearCoordConvModes mode, System.Array points);
		
		ImageGear.Core.ImGearOrientationModes Orientation{ get; }

		ImageGear.Core.IImGearPoint Origin{ get; set; }
	}
	#endregion

	#region RecordKind
	/// <summary>
	/// Only 2, 5 and 6 are defined. Casting any other integer to this type gives an undefined
	/// value, which the enum does not reject.
	/// </summary>
	internal enum RecordKind
	{
		Kind2 = 2,
		Kind5 = 5,
		Kind6 = 6
	}
	#endregion

	#region HashedName
	/// <summary>
	/// Pairs a name with its precomputed hash so lookups can compare the uint first and the string
	/// only on a match. Hash is expected to equal NameHasher.ComputeHash(Name) and must be
	/// refreshed whenever Name changes.
	/// </summary>
	internal struct HashedName
	{
		public string Name; 

		public uint Hash;
	}
	#endregion

	#region MarkTypeCode
	/// <summary>
	/// The numbers are not all in sequence (0–14, 516–519, 600), so keep each member's value as it
	/// is; the numbers themselves are what gets stored.
	/// </summary>
	internal enum MarkTypeCode
	{
		Code0 = 0, 
		Code1 = 1, 
		Code2 = 2, 
		Code3 = 3, 
		Code4 = 4, 
		Code5 = 5, 
		Code6 = 6, 
		Code7 = 7, 
		Code8 = 8, 
		Code9 = 9,
		Code10 = 10, 
		Code11 = 11, 
		Code12 = 12, 
		Code13 = 13, 
		Code14 = 14, 
		Code516 = 516, 
		Code517 = 517, 
		Code518 = 518, 
		Code519 = 519,
		Code600 = 600 
	}
	#endregion
	
	#region IRectangleMarkChangeTracker
	/// <summary>
	/// Dirty flags for a rectangle mark.
	/// </summary>
	internal interface IRectangleMarkChangeTracker
	{
		bool IsVisibilityChanged { get; set; }
	
		bool IsPositionChanged { get; set; }

		bool IsSizeChanged { get; set; }

		bool IsBorderChanged { get; set; }

		bool IsFillColorChanged { get; set; }

		bool IsOpacityChanged { get; set; }
	}
	#endregion 

	#region PropertyCode
	/// <summary>
	/// The members run contiguously from 0 to 26, so any of these 27 numbers is valid and can index
	/// a 27-slot table.
	/// </summary>
	internal enum PropertyCode
	{
		Code0 = 0, 
		Code1 = 1, 
		Code2 = 2, 
		Code3 = 3, 
		Code4 = 4, 
		Code5 = 5,
		Code6 = 6, 
		Code7 = 7, 
		Code8 = 8, 
		Code9 = 9, 
		Code10 = 10, 
		Code11 = 11, 
		Code12 = 12, 
		Code13 = 13, 
		Code14 = 14, 
		Code15 = 15, 
		Code16 = 16, 
		Code17 = 17, 
		Code18 = 18, 
		Code19 = 19, 
		Code20 = 20, 
		Code21 = 21, 
		Code22 = 22, 
		Code23 = 23, 
		Code24 = 24, 
		Code25 = 25, 
		Code26 = 26 
	}
	#endregion
}
