/*
 * Gives the XML form of custom, curve and point marks, each combining the shared mark header with
 * its own geometry. Mark, Bounds and the geometry objects start as new instances, so a newly built
 * mark writes them even before anything is set.
 */
using System.Xml.Serialization;
using System.ComponentModel;

namespace ImageGear.ART.XML
{
	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTCustomMarkXML
	{
		public string UserType;
		public ImGearARTMarkXML Mark = new ImGearARTMarkXML();
		public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
	}

	[XmlType(Namespace = "http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTCurveXML
	{
		[DefaultValue(0)]
		public int CapStyle;
		public ImGearARTMarkXML Mark = new ImGearARTMarkXML();
		public ImGearARTXMLrect Bounds = new ImGearARTXMLrect();
		/// <summary>
		/// A new curve starts with two points at (0,0), each written as its own Points element
		/// without a wrapper.
		/// </summary>
		[XmlElement("Points")] public ImGearARTXMLpoint[] Points = new ImGearARTXMLpoint[2] {new ImGearARTXMLpoint(), new ImGearARTXMLpoint() };
		public ImGearARTXMLline Line = new ImGearARTXMLline();
		/// <summary>
		/// The string form of the default is converted to float; it must stay equal to the
		/// initializer for an omitted Tension to read back as 0.6.
		/// </summary>
		[DefaultValue(typeof(float), "0.6")]
		public float Tension = 0.6f;
		[DefaultValue(255)]
		public int Opacity = 255;
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTXMLpoint
	{
		public int X;
		public int Y;
	}

	[XmlType(Namespace="http://tempuri.org/ARTXMLStorage.xsd")]
	public class ImGearARTPointXML
	{
		/// <summary>
		/// A null point color is written as an xsi:nil element rather than dropped.
		/// </summary>
		[XmlElement(IsNullable = true)]
		public ImGearARTXMLrgb Color;
		public ImGearARTMarkXML Mark = new ImGearARTMarkXML();
		public ImGearARTXMLpoint Point = new ImGearARTXMLpoint();
		[DefaultValue(1)]
		public int Width = 1;
		[DefaultValue(255)]
		public int Opacity = 255;
	}
}
