/*
 * Holds one Point of an image's bounding rectangle as decimal X and Y attributes, always written
 * when serialized.
 */
using System;

namespace ImageGear.ART.NotateXpress.Xml
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class NotateXpressAnnotationsPageLayerImagePoint
    {

        [System.Xml.Serialization.XmlAttribute()]
        public decimal X;

        [System.Xml.Serialization.XmlAttribute()]
        public decimal Y;
    }
}
