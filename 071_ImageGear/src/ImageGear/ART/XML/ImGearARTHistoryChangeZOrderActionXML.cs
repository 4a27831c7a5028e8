/*
 * Shape that XmlSerializer maps to an ARTHistoryChangeZOrderActionXML element, where both z-orders
 * are stored as plain strings and are not parsed here.
 */
using System.Xml.Serialization;
#pragma warning disable 1591
namespace ImageGear.ART.XML
{
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/ARTXMLStorage.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("ARTHistoryChangeZOrderActionXML", Namespace = "http://tempuri.org/ARTXMLStorage.xsd", IsNullable = true)]
    public class ImGearARTHistoryChangeZOrderActionXML
    {
        public string RecordGUID;
        public string NewZOrder;
        public string OldZOrder;
    }
}
