/*
 * XmlSerializer shape of one ART page: Orientation, AspectKind, Bounds, ZOrder, the ARTGroup array
 * and two string fields, with InternalData kept out of the XML.
 */
namespace ImageGear.ART.XML {
    using System.ComponentModel;
    using System.Xml.Serialization;

    [XmlType(Namespace = "http://tempuri.org/ARTXMLStorage.xsd")]
    [XmlRoot("ARTPage", Namespace = "http://tempuri.org/ARTXMLStorage.xsd", IsNullable = true)]
    public class ImGearARTPageXML {
        /// <summary>
        /// With DefaultValue(1), XmlSerializer omits these elements when they are 1; when they are
        /// missing on read, the field initializer keeps them at 1.
        /// </summary>
        [DefaultValue(1)]
        public int Orientation = 1;
        [DefaultValue(1)]
        public int AspectKind = 1;
        public ImGearARTXMLrect Bounds;
        public string ZOrder;
        /// <summary>
        /// XmlElement writes each group as a repeated ARTGroup element directly under the page,
        /// with no wrapping array element.
        /// </summary>
        [XmlElement("ARTGroup")]
        public ImGearARTGroupXML[] ARTGroup;
        public string PopupTextIcon;
        public string SecureObjectData;
        /// <summary>
        /// Never written to or read from XML; it exists only in memory.
        /// </summary>
        [XmlIgnore]
        public object InternalData;
    }
}
