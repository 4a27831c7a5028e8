/*
 * Shape that XmlSerializer maps to an ARTHistoryChangePointsActionXML element, recording new and
 * old point arrays for the mark given by MarkID, starting at Index.
 */
using System;
using System.Xml.Serialization;
#pragma warning disable 1591
namespace ImageGear.ART.XML
{
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/ARTXMLStorage.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("ARTHistoryChangePointsActionXML", Namespace = "http://tempuri.org/ARTXMLStorage.xsd", IsNullable = true)]
    public class ImGearARTHistoryChangePointsActionXML
    {
        public string RecordGUID;
        public int MarkID;
        public int Index;
        /// <summary>
        /// XmlElement puts each point directly under the record as a repeated NewPoints element
        /// with no wrapping array element, and null entries become xsi:nil elements.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("NewPoints", IsNullable = true)]
        public ImGearARTXMLpoint[] NewPoints;
        [System.Xml.Serialization.XmlElementAttribute("OldPoints", IsNullable = true)]
        public ImGearARTXMLpoint[] OldPoints;
    }
}
