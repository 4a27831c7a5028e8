using ImageGear.ART.NotateXpress.Xml;
using ImageGear.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ImageGear.ART.NotateXpress.Internal
{
    /// <summary>
    /// Holds what the XmlSerializer could not map for one deserialized object, so that content can
    /// be kept alongside the object it came from.
    /// </summary>
    class AnnotationElementData
    {
        private ElementType type;              ///< Specifies whether Item object is NotateXpressAnnotationsPage, NotateXpressAnnotationsPageLayer or a layer item.
        private object itemObject;          ///< A NotateXpressAnnotationsPage, NotateXpressAnnotationsPageLayer or layer item object.
        private Dictionary<string,string> unknownAttributes;     ///< A dictionary of unknown attribute names and their values.
        private List<string> unknownElements;        ///< A list of unknown XML elements that were not deserialized into NotateXpress objects.
        /// <summary>
        /// Both collections are created here and have private setters, so callers can always add to
        /// them without a null check.
        /// </summary>
        public AnnotationElementData ()
        {
            UnknownAttributes = new Dictionary<string,string>();
            UnknownElements = new List<string>();
        }

        public enum ElementType
        {
            Page,
            Layer,
            LayerItem
        }

        /// <summary> \~English
        /// Type of object asociated with this element data.
        /// </summary>
        public ElementType Type
        {
            get
            {
                return type;
            }

            set
            {
                type = value;
            }
        }

        /// <summary> \~English
        /// Object of specified type which was parsed from actual annotation XML file.
        /// </summary>
        public object ItemObject
        {
            get
            {
                return itemObject;
            }

            set
            {
                itemObject = value;
            }
        }
        /// <summary> \~English
        /// Dictionary that lists attributes that exist in the annotation XML file but were not used to parse the ItemObject.
        /// </summary>
        public Dictionary<string, string> UnknownAttributes { get => unknownAttributes; private set => unknownAttributes = value; }

        /// <summary> \~English
        /// List of XML elements that exist in the annotation XML file but were not used to parse the ItemObject.
        /// </summary>
        public List<string> UnknownElements { get => unknownElements; private set => unknownElements = value; }
    };
    /// <summary>
    /// Lookups compare ItemObject by reference, so an entry matches only the very instance the
    /// serializer produced, never an equal copy.
    /// </summary>
    class AnnotationElementDataList : List<AnnotationElementData>         ///< A list containing AnnotationElementData objects.
    {
        /// <summary>
        /// Starts at -1, so GetLastIndex reports "nothing found" until a lookup succeeds.
        /// </summary>
        private int lastIndex = -1; ///< Holds index of AnnotationElementData object in the list corresponding to the last looked up object.

        /// <summary> \~English
        /// \brief Initializes members.
        /// </summary>
        public AnnotationElementDataList ()
        {
        }

        /// <summary> \~English
        /// \brief Returns AnnotationElementData object connected to specified object.
        /// \param  item
        /// Object to search for.
        /// \return AnnotationElementData object connected to specified object or null if specified object was not found.
        /// </summary>
        public AnnotationElementData FindByItem(object item)
        {
            // A failed lookup also stores -1 here, which resets the starting point for
            // FindNextByItem.
            this.lastIndex = FindIndex(delegate(AnnotationElementData data) {return data.ItemObject == item;});
            if (this.lastIndex >= 0)
            {
                return this[this.lastIndex];
            }
            return null;
        }

        /// <summary> \~English
        /// \brief Returns AnnotationElementData object connected to specified object, searching from the previously found index.
        /// \param  item
        /// Object to search for.
        /// \return AnnotationElementData object connected to specified object or null if specified object was not found.
        /// </summary>
        public AnnotationElementData FindNextByItem(object item)
        {
            // The search starts at lastIndex itself, not after it, so repeating this call without
            // moving on returns the same entry. With lastIndex at -1 FindIndex throws, so
            // FindByItem must succeed first.
            int index = FindIndex(this.lastIndex, delegate(AnnotationElementData data) { return data.ItemObject == item; });
            if (index >= 0)
            {
                // lastIndex is left unchanged on a miss, unlike FindByItem.
                this.lastIndex = index;
                return this[this.lastIndex];
            }
            return null;
        }
        
        /// <summary> \~English
        /// \brief Returns index of list element object corresponding to previously looked up object.
        /// </summary>
        public int GetLastIndex()
        {
            return this.lastIndex;
        }
    }
    /// <summary>
    /// One reader collects unknown content across every ReadPage call, because Elements is never
    /// cleared between calls.
    /// </summary>
    class NotateXpressAnnotationsReader
    {
        private AnnotationElementDataList elements = new AnnotationElementDataList();    ///< A list containing AnnotationElementData objects describing all read annotation page objects.

        /// <summary> \~English
        /// \brief Initializes members.
        /// </summary>
        public NotateXpressAnnotationsReader ()
        {
        }

        /// <summary> \~English
        /// \brief Returns list containing all AnnotationElementData objects representing read annotation page objects.
        /// \return AnnotationElementDataList object containing AnnotationElementData objects describing read annotation page objects.
        /// </summary>
        public AnnotationElementDataList Elements
        {
            get
            {
                return elements;
            }
        }

        /// <summary> \~English
        /// \brief Deserializes annotation page information from the stream into a NotateXpressAnnotationsPage.
        /// <param name="stream">The input stream that provides access to annotation data for the given page.</param>
        /// <param name="pageNumber">The page number, whose annotation information will be deserialized. Page numbers are 0-based.</param>
        /// <returns>NotateXpressAnnotationsPage object holding data deserialized from the stream.</returns>
        /// <remarks>
        /// The NotateXpressAnnotations xml deserializer is used to create a NotateXpressAnnotations object holding a NotateXpressAnnotationsPage array.
        /// A NotateXpressAnnotationsPage object hold general NXP Annotation page information.
        /// The NotateXpressAnnotationsPageLayer arrays within the NotateXpressAnnotationsPage are also popluated by the deserializer.
        /// <para>If the page number is not less than the number of pages, the first page is returned.</para>
        /// </remarks>
        /// </summary>
        public NotateXpressAnnotationsPage ReadPage(Stream stream, int pageNumber)
        {
            try
            {
                // The handlers must be attached before Deserialize, since the serializer raises
                // the unknown-node events while it reads.
                XmlSerializer serializer = new XmlSerializer(typeof(NotateXpressAnnotations));
                serializer.UnknownAttribute += new XmlAttributeEventHandler(OnUnknownAttribute);
                serializer.UnknownElement += new XmlElementEventHandler(OnUnknownElement);
                NotateXpressAnnotations annotations = (NotateXpressAnnotations)serializer.Deserialize(stream);
                // A document without any Page element leaves Page null. Reading Length then
                // throws, and the catch below turns that into a file-corrupt error.
                if (annotations != null && annotations.Page.Length != 0)
                {
                    // A page number out of range falls back to page 0 rather than failing. For
                    // example, pageNumber 5 with 2 pages returns Page[0]. A negative number also
                    // passes the check and makes the indexer throw.
                    int pageIndex = 0;
                    if (annotations.Page.Length > pageNumber)
                    {
                        pageIndex = pageNumber;
                    }
                    return annotations.Page[pageIndex];
                }
            }
            catch (Exception)
            {
                // Any failure here, including a malformed stream or a missing page array, is
                // reported as a corrupt file.
                ImGearException.ThrowError(ImGearErrorCodes.ImGErrorFileCorrupt, "Opening annotation file error (empty annotation data or file)");
            }
            // Reached only when the document has a Page array of length zero.
            return null;
        }

        /// <summary> \~English
        /// \brief Checks if the specified stream contains NotateXpress annotation XML.
        /// \param  stream
        /// Input stream to check.
        /// \return true if the stream contains NotateXpress annotation XML, otherwise false.
        /// <remarks>
        /// The XML stream is a text - base format; therefore this method will parse the whole stream to look for the root tag.
        /// </remarks>
        /// </summary>
        public static bool IsNotateXpressStream(Stream stream)
        {
            // The position is saved so the caller can read the same stream again after the
            // probe. This needs a seekable stream.
            long position = stream.Position;
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                // A null resolver stops the load from fetching external DTDs or entities.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(stream);
                // The position is restored after a successful load here, and in the catch below
                // if Load throws.
                stream.Position = position;
                // The XPath matches only a document element with exactly this name and no
                // namespace.
                if (xmlDocument.SelectSingleNode("NotateXpressAnnotations") != null)
                {
                    return true;
                }
            }
            catch (XmlException)
            {
                stream.Position = position;
            }
            return false;
        }

        /// <summary> \~English
        /// \brief Stores the outer XML of an unknown element with the object being deserialized.
        /// </summary>
        private void OnUnknownElement(object sender, XmlElementEventArgs e)
        {
            // Consecutive unknown nodes of the same object reuse the last entry. If the serializer
            // returns to an object after handling another one, a second entry is created for it,
            // so one object can have several entries.
            if (this.elements.Count > 0 && this.elements[this.elements.Count - 1].ItemObject == e.ObjectBeingDeserialized)
            {
                this.elements[this.elements.Count - 1].UnknownElements.Add(e.Element.OuterXml);
                return;
            }

            // Anything that is neither a page nor a layer is recorded as a layer item, including
            // the root NotateXpressAnnotations object.
            AnnotationElementData.ElementType type = AnnotationElementData.ElementType.LayerItem;
            if (e.ObjectBeingDeserialized is NotateXpressAnnotationsPage)
            {
                type = AnnotationElementData.ElementType.Page;
            }
            else if (e.ObjectBeingDeserialized is NotateXpressAnnotationsPageLayer)
            {
                type = AnnotationElementData.ElementType.Layer;
            }
            AnnotationElementData data = new AnnotationElementData();
            data.Type = type;
            data.ItemObject = e.ObjectBeingDeserialized;
            this.elements.Add(data);
            data.UnknownElements.Add(e.Element.OuterXml);
        }

        private void OnUnknownAttribute(object sender, XmlAttributeEventArgs e)
        {
            // This mirrors OnUnknownElement, so unknown attributes and elements of the same object
            // share one entry while they arrive back to back.
            if (this.elements.Count > 0)
            {
                if (this.elements[this.elements.Count - 1].ItemObject == e.ObjectBeingDeserialized)
                {
                    // Dictionary.Add throws on a repeated attribute name. That exception
                    // propagates out of Deserialize, and ReadPage then reports it as a corrupt
                    // file.
                    this.elements[this.elements.Count - 1].UnknownAttributes.Add(e.Attr.Name, e.Attr.Value);
                    return;
                }
            }
            AnnotationElementData.ElementType type = AnnotationElementData.ElementType.LayerItem;
            if (e.ObjectBeingDeserialized is NotateXpressAnnotationsPage)
            {
                type = AnnotationElementData.ElementType.Page;
            }
            else if (e.ObjectBeingDeserialized is NotateXpressAnnotationsPageLayer)
            {
                type = AnnotationElementData.ElementType.Layer;
            }
            AnnotationElementData data = new AnnotationElementData();
            data.Type = type;
            data.ItemObject = e.ObjectBeingDeserialized;
            this.elements.Add(data);
            data.UnknownAttributes.Add(e.Attr.Name, e.Attr.Value);
        }
    };
}
