using System.IO;
using System.Xml.Serialization;
using ImageGear.ART.XML;

namespace ImageGear.ART
{
    /// <summary>
    /// Writes one mark to a stream and reads it back (ImGearARTMark.Clone): the mark's XML item, as the
    /// page's XML form holds it (A.F.CreateXMLObject / A.F.CreateMarkObject).
    /// </summary>
    internal class ImGearARTMarkSerializer
    {
        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(ImGearARTMarkObjectXML));

        public void Serialize(ImGearARTMark mark, Stream stream)
        {
            s_serializer.Serialize(stream, A.F.CreateXMLObject(mark));
        }

        /// <summary>Null when the stream holds a mark type the XML form does not build.</summary>
        public ImGearARTMark Deserialize(Stream stream)
        {
            ImGearARTMarkObjectXML xml = (ImGearARTMarkObjectXML)s_serializer.Deserialize(stream);
            ImageGear.ART.Internal.ImGearARTGroupMember member = new A.F().CreateMarkObject(xml);
            return member == null ? null : member.Mark;
        }
    }
}
