/*
 * Holds a document's content type, format, page count and raster or vector flags as a data
 * contract serialized under the ImageGear.Web namespace.
 */
using System.Runtime.Serialization;
using System.ServiceModel;

namespace ImageGear.Web
{
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "ImageGear.Web")]
    public class ResponseDocumentInformation
    {
        public ResponseDocumentInformation()
        {
            // Page count confidence starts at 100 only for objects built in code;
            // DataContractSerializer skips constructors, so a deserialized message lacking this
            // member leaves it at 0.
            pageCountConfidence = 100;
        }

        /// <summary>
        /// No DataMember sets a Name, so these lower-case property names appear unchanged in
        /// serialized output.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute]
        public string contentType { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public int formatId { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string format { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public string formatDescription { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public int pageCount { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public int pageCountConfidence { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public bool isRaster { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public bool isVector { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute]
        public bool isSvgCompliant { get; set; }
    }
}
