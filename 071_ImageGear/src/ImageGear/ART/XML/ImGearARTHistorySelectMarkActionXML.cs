using System.Xml.Serialization;
#pragma warning disable 1591
namespace ImageGear.ART.XML
{
    /// <summary>
    /// Shape that XmlSerializer maps to an ARTHistorySelectMarkActionXML element, recording whether
    /// the mark given by MarkID became selected.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/ARTXMLStorage.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("ARTHistorySelectMarkActionXML", Namespace = "http://tempuri.org/ARTXMLStorage.xsd", IsNullable = true)]
    public class ImGearARTHistorySelectMarkActionXML
    {
        public string RecordGUID;
        public int MarkID;
        public bool IsSelected;
    }
}
