/*
 * Converts an ellipse annotation between the ART XML object model and a data-contract form holding
 * bounds, opacity, border color and thickness, and fill color and visibility. The internal
 * constructor reads an ImGearARTEllipseXML from a mark object's Item. GetXmlMark writes the fields
 * back, creating the ellipse element if the mark holds none. Colors leave XML as strings built by
 * a format string from the red, green and blue bytes. They return by parsing two hex digits at
 * character offsets 1, 3 and 5, so stored color strings must keep that layout.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Markup;

namespace ImageGear.Web.MarkupLayers {
	[DataContract(Namespace = "ImageGear.Web.Viewer.Art")]
	public class EllipseMark : Mark {
		[DataMember(Order = 0)]
		public String borderColor = global::A.GHE.B(485);
		[DataMember(Order = 1)]
		public Int32 borderThickness = 0;

		[DataMember(Order = 2)]
		public String fillColor = global::A.GHE.B(485);
		[DataMember(Order = 3)]
		public Boolean fillVisible = true;

		internal EllipseMark() : base(global::A.GHE.B(23458)) { }

		/// <summary>
		/// Fields whose XML element is null keep their defaults, except fillVisible, which becomes
		/// false when FillColor is absent.
		/// </summary>
		internal EllipseMark(ImageGear.ART.XML.ImGearARTMarkObjectXML markObjectXml, Int32 id) : base(global::A.GHE.B(23458), id, markObjectXml) {
			ImageGear.ART.XML.ImGearARTEllipseXML xml		= (ImageGear.ART.XML.ImGearARTEllipseXML)markObjectXml.Item;
			ProcessUserDictionary(markObjectXml, xml.Mark);
			opacity											= (Byte)xml.Opacity;
			if(xml.Bounds != null) {
				rectangle									= new MarkBounds {
					x											= xml.Bounds.X,
					y											= xml.Bounds.Y,
					width										= xml.Bounds.Width,
					height										= xml.Bounds.Height
				};
			}
			if(xml.Border != null) {
				ImageGear.ART.XML.ImGearARTXMLrgb rgb			= xml.Border.Color;
				borderColor										= String.Format(global::A.GHE.B(20852), rgb.Red, rgb.Green, rgb.Blue);
				borderThickness									= xml.Border.Width;
			}
			if(xml.FillColor != null) {
				ImageGear.ART.XML.ImGearARTXMLrgb rgb			= xml.FillColor;
				fillColor										= String.Format(global::A.GHE.B(20852), rgb.Red, rgb.Green, rgb.Blue);
				fillVisible										= true;
			} else {
				fillVisible										= false;
			}
		}

		/// <summary>
		/// Updates the given mark in place and returns it. When Item is not an ellipse, a fresh
		/// element with bounds, border, border color and fill color is built, so the null checks
		/// below only skip parts missing from an existing ellipse.
		/// </summary>
		protected internal override ImageGear.ART.XML.ImGearARTMarkObjectXML GetXmlMark(ImageGear.ART.XML.ImGearARTMarkObjectXML mark) {
			ImageGear.ART.XML.ImGearARTEllipseXML xml		= mark.Item as ImageGear.ART.XML.ImGearARTEllipseXML;
			if(xml == null) {
				mark.ItemElementName							= ImageGear.ART.XML.ItemChoiceType.ELLIPSE;
				mark.Item									= xml = new ImageGear.ART.XML.ImGearARTEllipseXML {
					Bounds										= new ImageGear.ART.XML.ImGearARTXMLrect(),
					Border										= new ImageGear.ART.XML.ImGearARTXMLline {
						Color										= new ImageGear.ART.XML.ImGearARTXMLrgb()
					},
					FillColor									= new ImageGear.ART.XML.ImGearARTXMLrgb()
				};
			}

			if(xml.Mark == null)
				xml.Mark										= new ImageGear.ART.XML.ImGearARTMarkXML();
			xml.Mark.Type									= 601;
			xml.Mark.UserDataAttributes						= AjaxDictionary<String>.GetUserDataAttributes(data);
			xml.Opacity										= opacity;
			if(xml.Bounds != null) {
				xml.Bounds.X									= Convert.ToInt32(rectangle.x);
				xml.Bounds.Y									= Convert.ToInt32(rectangle.y);
				xml.Bounds.Width								= Convert.ToInt32(rectangle.width);
				xml.Bounds.Height								= Convert.ToInt32(rectangle.height);
			}
			if(xml.Border != null) {
				xml.Border.Width								= borderThickness;
				if(xml.Border.Color != null) {
					ImageGear.ART.XML.ImGearARTXMLrgb rgb		= xml.Border.Color;
					// For example, characters 1 to 6 reading FF8000 give red 255, green 128 and
					// blue 0; a string shorter than seven characters makes Substring throw.
					rgb.Red										= Convert.ToByte(borderColor.Substring(1, 2), 16);
					rgb.Green									= Convert.ToByte(borderColor.Substring(3, 2), 16);
					rgb.Blue									= Convert.ToByte(borderColor.Substring(5, 2), 16);
				}
			}
			if(fillVisible) {
				// A new rgb object replaces any existing fill color each time, unlike the border
				// color, which is updated in place.
				xml.FillColor									= new ImageGear.ART.XML.ImGearARTXMLrgb();
				ImageGear.ART.XML.ImGearARTXMLrgb rgb			= xml.FillColor;
				rgb.Red											= Convert.ToByte(fillColor.Substring(1, 2), 16);
				rgb.Green										= Convert.ToByte(fillColor.Substring(3, 2), 16);
				rgb.Blue										= Convert.ToByte(fillColor.Substring(5, 2), 16);
			} else {
				// The constructor reads a null FillColor back as fillVisible false, which keeps
				// the round trip consistent.
				xml.FillColor									= null;
			}
			return mark;
		}
	}
}
