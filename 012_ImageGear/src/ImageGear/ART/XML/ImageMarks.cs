/*
 * Describes the XML form of the individual annotation marks. Each pairs the shared mark header and
 * bounds with its own drawing settings, plus embedded helpers such as paged binary data,
 * encryption data, callouts and pins. Byte arrays travel as base64 text, and arrays named by
 * XmlElement become repeated sibling elements. Fields with DefaultValue are dropped while they
 * equal their initializers. Mark and Bounds start as new objects, so a newly built mark writes
 * those elements unless they are set to null.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ImageGear.ART.XML
{
	[XmlType(Namespace = "http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearBigByteArrayPage
	{
		/// <summary>
		/// Each inner array becomes its own DataPart element holding base64 text, so one payload
		/// can be stored as several sibling chunks; a null outer array writes none.
		/// </summary>
		[XmlElement("DataPart")] public byte[][] DataPart;
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTImageXML
	{
		[DefaultValue(0)]
		public int FitMode;
		[DefaultValue(0)]
		public int AlignmentH;
		[DefaultValue(0)]
		public int AlignmentV;
		public string FileName;
		public ImGearARTXMLrgb TransparentColor;
		/// <summary>
		/// Data holds inline bytes as one base64 element, while PagedData carries bytes as chunks;
		/// either is omitted when null.
		/// </summary>
		[XmlElement("Data")] public byte[] Data;
		[XmlElement("PagedData")] public ImGearBigByteArrayPage PagedData;
		/// <summary>
		/// Border has no initializer, so a new image mark writes no Border element until one is
		/// assigned.
		/// </summary>
		public ImGearARTXMLline Border;
		public ImGearARTMarkXML Mark = new ImGearARTMarkXML();
		public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
		[DefaultValue(1)]
		public int Orientation = 1;
		[DefaultValue(1)]
		public double AspectRatio = 1.0;
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTRichTextXML
	{
		[XmlElement(IsNullable = true)]
		public ImGearARTXMLrgb FillColor;
		/// <summary>
		/// The RTF bytes are written as a single base64 element; a null array omits it.
		/// </summary>
		[XmlElement("RTF")] public byte[] RTF;
		public ImGearARTMarkXML Mark = new ImGearARTMarkXML();
		public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
		[DefaultValue(1)]
		public int Orientation = 1;
		[DefaultValue(255)]
		public int Opacity = 255;
		public ImGearARTXMLline Border = new ImGearARTXMLline();
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTHotSpotXML
	{
		[XmlElement(IsNullable = true)]
		public ImGearARTXMLrgb FillColor;
		public ImGearARTMarkXML Mark = new ImGearARTMarkXML();
		public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
		[DefaultValue(255)]
		public int Opacity = 255;
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTPolyRulerXML
	{
		public ImGearARTXMLfont Font;
		[DefaultValue(0)]
		public int CapStyle;
		[DefaultValue(0)]
		public int JoinStyle;
		public ImGearARTMarkXML Mark = new ImGearARTMarkXML();
		public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
		[DefaultValue(255)]
		public int Opacity = 255;
		public ImGearARTXMLline Line = new ImGearARTXMLline();
		/// <summary>
		/// A new poly ruler starts with two points at (0,0), each written as a separate Points
		/// element with no wrapper.
		/// </summary>
		[XmlElement("Points")] public ImGearARTXMLpoint[] Points = new ImGearARTXMLpoint[2] { new ImGearARTXMLpoint(), new ImGearARTXMLpoint() };

		/// <summary>
		/// Each aspect pair defaults to 1 over 1 and is omitted while it stays there, so a file
		/// without these elements reads back as 1/1.
		/// </summary>
		[DefaultValue(1)]
		public int AspectNumeratorX = 1;
		[DefaultValue(1)]
		public int AspectDenominatorX = 1;
		[DefaultValue(1)]
		public int AspectNumeratorY = 1;
		[DefaultValue(1)]
		public int AspectDenominatorY = 1;
		[DefaultValue(20)]
		public int StartLineLength = 20;
		[DefaultValue(20)]
		public int EndLineLength = 20;
		[DefaultValue(1)]
		public int Precision = 1;
		[DefaultValue("")]
		public string Label = "";
		[DefaultValue(true)]
		public bool IsLabelVisible = true;
	}

	/// <summary>
	/// Matches the poly ruler field for field, except that it has no JoinStyle.
	/// </summary>
	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTRulerXML
	{
		public ImGearARTXMLfont Font;
		[DefaultValue(0)]
		public int CapStyle;
		public ImGearARTMarkXML Mark = new ImGearARTMarkXML();
		public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
		[DefaultValue(255)]
		public int Opacity = 255;
		public ImGearARTXMLline Line = new ImGearARTXMLline();
		[XmlElement("Points")] public ImGearARTXMLpoint[] Points = new ImGearARTXMLpoint[2] { new ImGearARTXMLpoint(), new ImGearARTXMLpoint() };

		[DefaultValue(1)]
		public int AspectNumeratorX = 1;
		[DefaultValue(1)]
		public int AspectDenominatorX = 1;
		[DefaultValue(1)]
		public int AspectNumeratorY = 1;
		[DefaultValue(1)]
		public int AspectDenominatorY = 1;
		[DefaultValue(20)]
		public int StartLineLength = 20;
		[DefaultValue(20)]
		public int EndLineLength = 20;
		[DefaultValue(1)]
		public int Precision = 1;
		[DefaultValue("")]
		public string Label = "";
		[DefaultValue(true)]
		public bool IsLabelVisible = true;
	}

	/// <summary>
	/// Shares the poly ruler's fields except StartLineLength, EndLineLength and Label, and adds
	/// ArcRadisus.
	/// </summary>
	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTProtractorXML
	{
		/// <summary>
		/// ArcRadisus is written under that exact element name and left out while it is 0.
		/// </summary>
		[DefaultValue(0)]
		public int ArcRadisus;
		public ImGearARTXMLfont Font;
		[DefaultValue(0)]
		public int CapStyle;
		[DefaultValue(0)]
		public int JoinStyle;
		public ImGearARTMarkXML Mark = new ImGearARTMarkXML();
		public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
		[DefaultValue(255)]
		public int Opacity = 255;
		public ImGearARTXMLline Line = new ImGearARTXMLline();
		[XmlElement("Points")] public ImGearARTXMLpoint[] Points = new ImGearARTXMLpoint[2] { new ImGearARTXMLpoint(), new ImGearARTXMLpoint() };

		[DefaultValue(1)]
		public int AspectNumeratorX = 1;
		[DefaultValue(1)]
		public int AspectDenominatorX = 1;
		[DefaultValue(1)]
		public int AspectNumeratorY = 1;
		[DefaultValue(1)]
		public int AspectDenominatorY = 1;
		[DefaultValue(1)]
		public int Precision = 1;
		[DefaultValue(true)]
		public bool IsLabelVisible = true;
	}

	[XmlType(Namespace = "http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTXMLencryption
	{
		/// <summary>
		/// Password travels as base64 text in its own element; Method is omitted while it is 0.
		/// </summary>
		[XmlElement("Password")] public byte[] Password;
		[DefaultValue(0)]
		public int Method;
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTEncryptionXML
	{
		/// <summary>
		/// Data has no initializer, so a new encryption mark writes no Data element until it is
		/// assigned.
		/// </summary>
		public ImGearARTXMLencryption Data;
		public ImGearARTMarkXML Mark = new ImGearARTMarkXML();
		public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTAudioXML
	{
		public string FileName;
		public ImGearARTMarkXML Mark = new ImGearARTMarkXML();
		public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTButtonXML
	{
		[XmlElement(IsNullable = true)]
		public ImGearARTXMLrgb FillColor;
		[XmlElement(IsNullable = true)]
		public ImGearARTXMLrgb TextColor;
		public string Text;
		public ImGearARTXMLfont Font;
		public ImGearARTMarkXML Mark = new ImGearARTMarkXML();
		public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
		[DefaultValue(255)]
		public int Opacity = 255;
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTXMLcallout
	{
		/// <summary>
		/// None of these carries DefaultValue, so Type, X and Y are always written, even when 0,
		/// while Line appears only once assigned.
		/// </summary>
		public int Type;
		public int X;
		public int Y;
		public ImGearARTXMLline Line;
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTXMLpin
	{
		/// <summary>
		/// A null pin color is written as xsi:nil, and Alignment 0 is omitted.
		/// </summary>
		[XmlElement(IsNullable = true)]
		public ImGearARTXMLrgb Color;
		[DefaultValue(0)]
		public int Alignment;
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTTextXML
	{
		[DefaultValue(0)]
		public int Alignment;
		[XmlElement(IsNullable = true)]
		public ImGearARTXMLrgb FillColor;
		[DefaultValue(0)]
		public int TextType;
		[XmlElement(IsNullable = true)]
		public ImGearARTXMLrgb TextColor;
		[DefaultValue(0)]
		public int TextTrimming;
		[DefaultValue(false)]
		public bool AutoSize;
		/// <summary>
		/// BorderShading is a value type with no DefaultValue, so it is written on every text mark,
		/// 0 included.
		/// </summary>
		public byte BorderShading;
		public string Text;
		public ImGearARTXMLfont Font;
		public ImGearARTXMLpin Pin;

		[DefaultValue(1)]
		public int Orientation = 1;
		public ImGearARTMarkXML Mark = new ImGearARTMarkXML();
		public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
		[DefaultValue(255)]
		public int Opacity = 255;
		public ImGearARTXMLline Border = new ImGearARTXMLline();

		/// <summary>
		/// TextOpacity is written only when it differs from -1, and reading a text mark without it
		/// yields -1.
		/// </summary>
		[DefaultValue(-1)]
		public int TextOpacity = -1;
		/// <summary>
		/// Popup text leaves Padding null and omits it. A text mark instead starts with Padding and
		/// Callout objects, so both are written with zero values unless replaced.
		/// </summary>
		public ImGearARTXMLthickness Padding = new ImGearARTXMLthickness();
		public ImGearARTXMLcallout Callout = new ImGearARTXMLcallout();
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTPolygonXML
	{
		[XmlElement(IsNullable = true)]
		public ImGearARTXMLrgb FillColor;
		/// <summary>
		/// FillRule and IsHighlighter are omitted at their defaults of 0 and false.
		/// </summary>
		[DefaultValue(0)]
		public int FillRule;
		[DefaultValue(false)]
		public bool IsHighlighter;
		public ImGearARTMarkXML Mark = new ImGearARTMarkXML();
		public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
		[DefaultValue(255)]
		public int Opacity = 255;
		public ImGearARTXMLline Border = new ImGearARTXMLline();
		/// <summary>
		/// A new polygon starts with two points at (0,0), written as sibling Points elements.
		/// </summary>
		[XmlElement("Points")] public ImGearARTXMLpoint[] Points = new ImGearARTXMLpoint[2] { new ImGearARTXMLpoint(), new ImGearARTXMLpoint() };
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTEllipseXML
	{
		[XmlElement(IsNullable = true)]
		public ImGearARTXMLrgb FillColor;
		[DefaultValue(false)]
		public bool IsHighlighter;
		public ImGearARTMarkXML Mark = new ImGearARTMarkXML();
		public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
		[DefaultValue(255)]
		public int Opacity = 255;
		public ImGearARTXMLline Border = new ImGearARTXMLline();
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTLineXML
	{
		/// <summary>
		/// Closed, CapStyle and IsHighlighter are omitted at their defaults of false, 0 and false.
		/// </summary>
		[DefaultValue(false)]
		public bool Closed;
		[XmlElement(IsNullable = true)]
		public ImGearARTXMLrgb FillColor;
		[DefaultValue(0)]
		public int CapStyle;
		[DefaultValue(false)]
		public bool IsHighlighter;
		public ImGearARTMarkXML Mark = new ImGearARTMarkXML();
		public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
		[DefaultValue(255)]
		public int Opacity = 255;
		public ImGearARTXMLline Line = new ImGearARTXMLline();
		[XmlElement("Points")] public ImGearARTXMLpoint[] Points = new ImGearARTXMLpoint[2] { new ImGearARTXMLpoint(), new ImGearARTXMLpoint() };
		/// <summary>
		/// StartHead and EndHead start as new objects, so a new line mark writes both unless they
		/// are set to null.
		/// </summary>
		public ImGearARTXMLhead StartHead = new ImGearARTXMLhead();
		public ImGearARTXMLhead EndHead = new ImGearARTXMLhead();
	}
}
