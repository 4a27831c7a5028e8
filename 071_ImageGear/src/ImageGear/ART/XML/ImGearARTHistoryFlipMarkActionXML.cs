using System.Xml.Serialization;
#pragma warning disable 1591
namespace ImageGear.ART.XML
{
    /// <summary>
    /// Shape that XmlSerializer maps to an ARTHistoryFlipMarkActionXML element, recording a mark
    /// flip around Center.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/ARTXMLStorage.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("ARTHistoryFlipMarkActionXML", Namespace = "http://tempuri.org/ARTXMLStorage.xsd", IsNullable = true)]
    public class ImGearARTHistoryFlipMarkActionXML
    {
        public string RecordGUID;
        public int MarkID;
        public ImGearARTXMLpoint Center;
        /// <summary>
        /// The mode is stored as a raw integer.
        /// </summary>
        public int FlipMode;
    }
}
