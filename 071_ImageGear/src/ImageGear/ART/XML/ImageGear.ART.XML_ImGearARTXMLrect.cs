/*
 * Integer X, Y, Width and Height fields, serialized as XML elements in the same namespace as the
 * page type.
 */
namespace ImageGear.ART.XML {
    using System.Xml.Serialization;

    [XmlType(Namespace = "http://tempuri.org/ARTXMLStorage.xsd")]
    public class ImGearARTXMLrect {
        public int X;
        public int Y;
        public int Width;
        public int Height;
    }
}
