/*
 * Holds one Point of an ellipse's bounding rectangle as decimal X and Y attributes, both written
 * on every serialization.
 */
using System;

namespace ImageGear.ART.NotateXpress.Xml
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class NotateXpressAnnotationsPageLayerEllipsePoint
    {

        [System.Xml.Serialization.XmlAttribute()]
        public decimal X;

        [System.Xml.Serialization.XmlAttribute()]
        public decimal Y;
    }
}
