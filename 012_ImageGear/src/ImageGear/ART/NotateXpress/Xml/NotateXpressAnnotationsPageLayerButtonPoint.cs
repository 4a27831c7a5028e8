/*
 * Holds one Point of a button's bounding rectangle. X and Y are decimal attributes, written every
 * time because no Specified flag exists.
 */
using System;

namespace ImageGear.ART.NotateXpress.Xml
{
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class NotateXpressAnnotationsPageLayerButtonPoint
    {

        [System.Xml.Serialization.XmlAttribute()]
        public decimal X;

        [System.Xml.Serialization.XmlAttribute()]
        public decimal Y;
    }
}
