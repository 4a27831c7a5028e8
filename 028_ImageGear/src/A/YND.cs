/*
 * Delegate with the shape of XmlNodeChangedEventHandler: an object sender plus
 * XmlNodeChangedEventArgs.
 */
using System.Xml;

namespace A;

internal delegate void YND(object src, XmlNodeChangedEventArgs args);
