/*
 * Holds one X and Y pair as decimal attributes under an anonymous XML type; both are written on
 * every serialization.
 */
using System;

namespace ImageGear.ART.NotateXpress.Xml
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class NotateXpressAnnotationsPageLayerTextPoint
    {

        [System.Xml.Serialization.XmlAttribute()]
        public decimal X;

        [System.Xml.Serialization.XmlAttribute()]
        public decimal Y;
    }
}
