/*
 * Shape that XmlSerializer maps to an ARTHistoryChangePageActionXML element, recording one page
 * property change and its old and new values as child elements.
 */
using System.Xml.Serialization;
#pragma warning disable 1591
namespace ImageGear.ART.XML
{
    /// <summary>
    /// The shared namespace must match the other history records.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/ARTXMLStorage.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("ARTHistoryChangePageActionXML", Namespace = "http://tempuri.org/ARTXMLStorage.xsd", IsNullable = true)]
    public class ImGearARTHistoryChangePageActionXML
    {
        public string RecordGUID;
        public string PropertyName;
        public ImGearARTPropertyXML OldValue;
        public ImGearARTPropertyXML NewValue;
    }
}
