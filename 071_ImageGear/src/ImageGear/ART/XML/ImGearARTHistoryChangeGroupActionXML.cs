/*
 * Shape that XmlSerializer maps to an ARTHistoryChangeGroupActionXML element, holding a group
 * property change, with each public field written as a child element named after it.
 */
using System.Xml.Serialization;
#pragma warning disable 1591
namespace ImageGear.ART.XML
{
    /// <summary>
    /// IsNullable on the root lets a null instance be written as an xsi:nil element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/ARTXMLStorage.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("ARTHistoryChangeGroupActionXML", Namespace = "http://tempuri.org/ARTXMLStorage.xsd", IsNullable = true)]
    public class ImGearARTHistoryChangeGroupActionXML
    {
        public string RecordGUID;
        public string GroupName;
        public string PropertyName;
        public ImGearARTPropertyXML OldValue;
        public ImGearARTPropertyXML NewValue;
    }
}
