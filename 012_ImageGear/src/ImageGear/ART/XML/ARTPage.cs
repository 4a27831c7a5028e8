/*
 * Defines the XML shape of an annotation page and of the pieces its marks share: rectangles,
 * colors, lines, padding, fonts, the common mark header and popup text. XmlSerializer maps each
 * public field to a child element in one shared namespace. ARTPage is the document root, and
 * ARTGroup entries are written as repeated sibling elements. A field carrying DefaultValue is left
 * out when it equals that value, so its initializer is what a reader gets back when the element is
 * missing.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace ImageGear.ART.XML
{
	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")] 
	[XmlRoot("ARTPage", Namespace = "http://tempuri.org/ARTXMLStorage.xsd", IsNullable = true)]
	public class ImGearARTPageXML
	{
		public ImGearARTXMLrect Bounds;
		public string ZOrder;
		[XmlElement("ARTGroup")]
		public ImGearARTGroupXML[] ARTGroup;
		public string PopupTextIcon;
		public string SecureObjectData;
		/// <summary>
		/// XmlIgnore keeps this runtime object out of both writing and reading, so it is null on
		/// every freshly deserialized page.
		/// </summary>
		[XmlIgnore]
		public object InternalData;
		/// <summary>
		/// The initializer and DefaultValue must agree. Writing Orientation 1 emits nothing, and
		/// reading then leaves the initializer's 1; changing only one of them would turn an omitted
		/// element into a different value.
		/// </summary>
		[DefaultValue(1)]
		public int Orientation = 1;
		[DefaultValue(1)]
		public int AspectKind = 1;
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTXMLrect
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTPopupTextXML
	{
		[DefaultValue(0)]
		public int Alignment;
		[DefaultValue(0)]
		public int AnchorX;
		[DefaultValue(0)]
		public int AnchorY;
		/// <summary>
		/// IsNullable makes a null color write as an element marked xsi:nil instead of being
		/// dropped, and reading that element gives null back.
		/// </summary>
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
		public ImGearARTXMLthickness Padding;
		public string Text;
		public ImGearARTXMLfont Font;

		[DefaultValue(1)]
		public int Orientation = 1;
		public ImGearARTMarkXML Mark = new ImGearARTMarkXML();
		public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
		[DefaultValue(255)]
		public int Opacity = 255;
		public ImGearARTXMLline Border = new ImGearARTXMLline();

		[DefaultValue(-1)]
		public int TextOpacity = -1;
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTMarkXML
	{
		public int Type;
		public string UserData;
		[XmlElement("UserDataAttributes")]
		public ImGearARTUserDataDictionaryItemXML[] UserDataAttributes;
		public string SecureObjectData;
		[XmlIgnore]
		public object InternalData;
		[DefaultValue(true)]
		public bool Visible = true;
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTUserDataDictionaryItemXML
	{
		public string Key;
		public string Value;
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTXMLline
	{
		public int Style;
		public ImGearARTXMLrgb Color;
		[DefaultValue(1)]
		public int Width = 1;
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTXMLrgb
	{
		public byte Red;
		public byte Green;
		public byte Blue;
		public byte Reserved;
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTXMLthickness
	{
		public int Left;
		public int Top;
		public int Right;
		public int Bottom;
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTXMLfont
	{
		[DefaultValue(0)]
		public int Style;
		[DefaultValue(false)]
		public bool DisablePPM;
		[DefaultValue("Arial")]
		public string Name = "Arial";
		[DefaultValue(typeof(float), "11")]
		public float Size = 11f;
	}
}
