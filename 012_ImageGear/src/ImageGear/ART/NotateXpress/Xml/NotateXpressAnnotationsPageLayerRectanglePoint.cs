/*
 * Holds one Point of a rectangle's bounding rectangle as decimal X and Y attributes, written on
 * every serialization.
 */
using System;

namespace ImageGear.ART.NotateXpress.Xml
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class NotateXpressAnnotationsPageLayerRectanglePoint
    {

        [System.Xml.Serialization.XmlAttribute()]
        public decimal X;

        [System.Xml.Serialization.XmlAttribute()]
        public decimal Y;
    }
}
