/*
 * Converts OCR zone rectangles between pixel coordinates and an XML text form measured at 1440
 * units per inch. F writes each zone twice, as integer values under TWIPS and as fractional values
 * under POINTS. B reads zones back, using POINTS when present and TWIPS otherwise. Both directions
 * first convert the held resolution to inches, then use its numerator and denominator as dots per
 * inch. Zones written by F and read by B therefore come back through the rounded POINTS path.
 */
namespace A
{
    using ImageGear.Core;
    using ImageGear.OCR;
    using System;
    using System.Collections.Generic;
    using System.Xml;

    internal class ZoneCollectionXml
    {
        /// <summary>
        /// Resolution used for every conversion; B and F convert it to inch units in place before
        /// reading its X and Y ratios.
        /// </summary>
        private IImGearResolution resolution;

        internal ZoneCollectionXml(IImGearResolution imageResolution)
        {
            this.ImageResolution = imageResolution;
        }

        internal IImGearResolution ImageResolution
        {
            get
            {
                return this.resolution;
            }
            set
            {
                this.resolution = value;
            }
        }

        /// <summary>
        /// Parses a zone collection document into zones measured in pixels. The root must be named
        /// ImGearOCRZoneCollection and carry a count attribute, but the count's value is never
        /// compared with the zones found. Only direct child elements named ImGearOCRZone become
        /// zones, in document order, and anything else is skipped.
        /// </summary>
        internal List<ImGearOCRZone> B(string xml)
        {
            List<ImGearOCRZone> list = new List<ImGearOCRZone>();
            XmlDocument document = new XmlDocument();
            // With no resolver set, loading does not fetch external DTDs or entities referenced by
            // the text.
            document.XmlResolver = null;
            document.LoadXml(xml);
            if (document.DocumentElement.Name != "ImGearOCRZoneCollection")
            {
                throw new ImGearOCRException("Invalid zone collection XML.");
            }
            if (document.DocumentElement.Attributes["count"] == null)
            {
                throw new ImGearOCRException("Invalid zone collection XML.");
            }
            // Puts the ratios in dots per inch, which the division by 1440 below relies on; a
            // resolution of 300/1 means 300 pixels per inch.
            this.ImageResolution.ConvertUnits(ImGearResolutionUnits.INCHES);
            foreach (XmlNode node in document.DocumentElement.ChildNodes)
            {
                if ((node.NodeType == XmlNodeType.Element) && (node.Name == "ImGearOCRZone"))
                {
                    int num;
                    int num2;
                    int num3;
                    int num4;
                    XmlElement element = (XmlElement) node;
                    // GetElementsByTagName searches all descendants of the zone, and only the
                    // first match of each name is used.
                    XmlNodeList elementsByTagName = element.GetElementsByTagName("TWIPS");
                    XmlNodeList list3 = element.GetElementsByTagName("POINTS");
                    if ((elementsByTagName.Count < 1) && (list3.Count < 1))
                    {
                        throw new ImGearOCRException("Zone definition does not have \"TWIPS\" or \"POINTS\" element defined.");
                    }
                    // POINTS wins when both are present, and all four of its edges must exist
                    // before any of them is parsed.
                    if (list3.Count > 0)
                    {
                        XmlElement element2 = (XmlElement) list3[0];
                        if (((element2.Attributes["Left"] == null) || (element2.Attributes["Right"] == null)) || ((element2.Attributes["Top"] == null) || (element2.Attributes["Bottom"] == null)))
                        {
                            throw new ImGearOCRException(string.Format("Invalid rectangle", new object[0]));
                        }
                        // Rounds to the nearest pixel: at 300/1, a Left of 2000.0 gives
                        // 2000*300/1440 = 416.67, which becomes 417.
                        num = this.UnitsToPixels(this.GetDoubleAttribute(element2, "Left"), this.ImageResolution.XNumerator, this.ImageResolution.XDenominator);
                        num3 = this.UnitsToPixels(this.GetDoubleAttribute(element2, "Top"), this.ImageResolution.YNumerator, this.ImageResolution.YDenominator);
                        num2 = this.UnitsToPixels(this.GetDoubleAttribute(element2, "Right"), this.ImageResolution.XNumerator, this.ImageResolution.XDenominator);
                        num4 = this.UnitsToPixels(this.GetDoubleAttribute(element2, "Bottom"), this.ImageResolution.YNumerator, this.ImageResolution.YDenominator);
                    }
                    else
                    {
                        XmlElement element3 = (XmlElement) elementsByTagName[0];
                        // A missing or non-integer TWIPS edge throws from GetIntegerAttribute.
                        num = this.GetIntegerAttribute(element3, "Left");
                        num3 = this.GetIntegerAttribute(element3, "Top");
                        num2 = this.GetIntegerAttribute(element3, "Right");
                        num4 = this.GetIntegerAttribute(element3, "Bottom");
                        // Integer arithmetic truncates at each division, so a Left of 2000 at
                        // 300/1 gives 600000/1440 = 416 here, one pixel less than the POINTS path.
                        num = (num * this.ImageResolution.XNumerator) / this.ImageResolution.XDenominator;
                        num = num / 0x5a0;
                        num3 = (num3 * this.ImageResolution.YNumerator) / this.ImageResolution.YDenominator;
                        num3 = num3 / 0x5a0;
                        num2 = (num2 * this.ImageResolution.XNumerator) / this.ImageResolution.XDenominator;
                        num2 = num2 / 0x5a0;
                        num4 = (num4 * this.ImageResolution.YNumerator) / this.ImageResolution.YDenominator;
                        num4 = num4 / 0x5a0;
                    }
                    // Edges are stored as read, with no check that Left is below Right or Top
                    // below Bottom.
                    ImGearOCRZone item = new ImGearOCRZone();
                    item.Rect.Left = num;
                    item.Rect.Right = num2;
                    item.Rect.Top = num3;
                    item.Rect.Bottom = num4;
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// F passes the denominator in place of the numerator and the reverse, so this computes
        /// pixels * XDenominator * 1440 / XNumerator, i.e. pixels divided by dots per inch times
        /// 1440; 417 pixels at 300/1 gives 2001.6.
        /// </summary>
        private string PixelsToUnitsText(int value, int numerator, int denominator)
        {
            double num = (((double) value) * numerator) * 1440.0;
            return XmlConvert.ToString((double) (num / ((double) denominator)));
        }

        /// <summary>
        /// Inverse of PixelsToUnitsText: value * numerator / denominator / 1440, with Math.Round's
        /// default round-half-to-even for exact halves; 720.0 at 300/1 gives 150.
        /// </summary>
        private int UnitsToPixels(double value, int numerator, int denominator)
        {
            double num = ((value * numerator) / ((double) denominator)) / 1440.0;
            return (int) Math.Round(num);
        }

        /// <summary>
        /// Same conversion as PixelsToUnitsText but in int arithmetic, so the result truncates: 417
        /// pixels at 300/1 gives 600480/300 = 2001 instead of 2001.6.
        /// </summary>
        private string PixelsToUnitsIntegerText(int value, int numerator, int denominator)
        {
            int num = (value * numerator) * 0x5a0;
            return XmlConvert.ToString((int) (num / denominator));
        }

        /// <summary>
        /// Serializes zones to XML text. Each zone gets TWIPS and POINTS children with the same
        /// four edges, then a MEASURE element fixed to inch units with both resolutions set to
        /// zero. An empty list yields only the root with count 0.
        /// </summary>
        internal string F(List<ImGearOCRZone> zones)
        {
            XmlDocument document = new XmlDocument();
            XmlElement newChild = document.CreateElement("ImGearOCRZoneCollection");
            document.AppendChild(newChild);
            XmlAttribute node = document.CreateAttribute("count");
            node.Value = zones.Count.ToString();
            newChild.Attributes.Append(node);
            // The ratios passed to the converters below must be per inch.
            this.ImageResolution.ConvertUnits(ImGearResolutionUnits.INCHES);
            foreach (ImGearOCRZone zone in zones)
            {
                XmlElement element2 = document.CreateElement("ImGearOCRZone");
                XmlElement element3 = document.CreateElement("TWIPS");
                XmlElement element4 = document.CreateElement("POINTS");
                element2.AppendChild(element3);
                element2.AppendChild(element4);
                newChild.AppendChild(element2);
                node = document.CreateAttribute("Left");
                node.Value = this.PixelsToUnitsText(zone.Rect.Left, this.ImageResolution.XDenominator, this.ImageResolution.XNumerator);
                XmlAttribute attribute3 = element4.Attributes.Append(node);
                node = document.CreateAttribute("Top");
                node.Value = this.PixelsToUnitsText(zone.Rect.Top, this.ImageResolution.YDenominator, this.ImageResolution.YNumerator);
                XmlAttribute attribute4 = element4.Attributes.Append(node);
                node = document.CreateAttribute("Right");
                node.Value = this.PixelsToUnitsText(zone.Rect.Right, this.ImageResolution.XDenominator, this.ImageResolution.XNumerator);
                element4.Attributes.Append(node);
                node = document.CreateAttribute("Bottom");
                node.Value = this.PixelsToUnitsText(zone.Rect.Bottom, this.ImageResolution.YDenominator, this.ImageResolution.YNumerator);
                element4.Attributes.Append(node);
                node = document.CreateAttribute("Left");
                node.Value = this.PixelsToUnitsIntegerText(zone.Rect.Left, this.ImageResolution.XDenominator, this.ImageResolution.XNumerator);
                XmlAttribute attribute7 = element3.Attributes.Append(node);
                node = document.CreateAttribute("Top");
                node.Value = this.PixelsToUnitsIntegerText(zone.Rect.Top, this.ImageResolution.YDenominator, this.ImageResolution.YNumerator);
                XmlAttribute attribute8 = element3.Attributes.Append(node);
                node = document.CreateAttribute("Right");
                node.Value = this.PixelsToUnitsIntegerText(zone.Rect.Right, this.ImageResolution.XDenominator, this.ImageResolution.XNumerator);
                element3.Attributes.Append(node);
                node = document.CreateAttribute("Bottom");
                node.Value = this.PixelsToUnitsIntegerText(zone.Rect.Bottom, this.ImageResolution.YDenominator, this.ImageResolution.YNumerator);
                XmlAttribute attribute12 = element3.Attributes.Append(node);
                XmlElement element5 = document.CreateElement("MEASURE");
                XmlNode node2 = element2.AppendChild(element5);
                node = document.CreateAttribute("UNITS");
                node.Value = "IN";
                XmlAttribute attribute13 = element5.Attributes.Append(node);
                node = document.CreateAttribute("HRES");
                node.Value = "0";
                XmlAttribute attribute14 = element5.Attributes.Append(node);
                node = document.CreateAttribute("VRES");
                node.Value = "0";
                element5.Attributes.Append(node);
            }
            // The declaration node is created but never added to the document, so its text is
            // prepended to the serialized document by string concatenation.
            return (document.CreateXmlDeclaration("1.0", "UTF-8", "").OuterXml + document.OuterXml);
        }

        /// <summary>
        /// Throws ImGearOCRException when the attribute is missing or when int.TryParse, which uses
        /// the current culture, cannot read it.
        /// </summary>
        private int GetIntegerAttribute(XmlElement element, string name)
        {
            XmlAttribute attribute = element.Attributes[name];
            if (attribute == null)
            {
                throw new ImGearOCRException(string.Format("Element {0} does not have attribute {1}", element.Name, name));
            }
            int result = 0;
            if (int.TryParse(attribute.Value, out result))
            {
                return result;
            }
            throw new ImGearOCRException(string.Format("Attribute {0} of element {1} is not an integer", name, element.Name));
        }

        private double GetDoubleAttribute(XmlElement element, string name)
        {
            return XmlConvert.ToDouble(element.Attributes[name].Value);
        }
    }
}
