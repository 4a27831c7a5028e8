/*
 * Serves as the base for the configuration models. It holds the working XmlDocument and offers
 * static helpers that read and write attributes, or that create a child element or attribute only
 * when it is absent, so repeated calls don't duplicate content. Initialize loads an embedded
 * default document once per instance, and SmartMerge copies into the working document the default
 * elements it cannot match, leaving matched elements and their attribute values untouched.
 * GetElement and GetElementList query the working document, and the two export helpers deep-copy
 * matching nodes from the working or the default document into another document.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Linq;

namespace WebConfigEditor.Models
{
    public abstract class XmlWorker
    {
        #region Members
        /// <summary>
        /// Initialize loads this on its first call and reuses it afterwards. ExportDefaultNodeList
        /// reads from it too, so that helper needs Initialize to have run first.
        /// </summary>
        private XmlDocument defaultDoc;
        private XmlDocument doc;
        /// <summary>
        /// SmartMerge uses these attribute names to tell sibling elements apart. When a source
        /// element's first attribute is one of them, a destination element matches only if it has
        /// the same value.
        /// </summary>
        private string[] ClonableAttributes = { "name", "key", "providerName" };
        #endregion

        #region Constructors
        protected XmlWorker(IXPathNavigable document)
        {
            // Any IXPathNavigable that is not an XmlDocument leaves doc null. GetElement then
            // returns null, GetElementList returns null and Initialize does nothing.
            this.doc = document as XmlDocument;
        }
        #endregion

        #region Properties
        internal XmlDocument SchemaDoc
        {
            get { return doc; }
        }

        protected XmlDocument _document
        {
            get { return doc; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The name is evaluated as a relative XPath, and the first matching child is returned.
        /// Only when there is no match is a new element created and appended. Returns null if
        /// either argument has the wrong type.
        /// </summary>
        protected static IXPathNavigable SmartCreateNode(IXPathNavigable document, IXPathNavigable parentNode, string name)
        {
            XmlNode node = null;

            XmlDocument documentToModify = document as XmlDocument;
            XmlNode parentNodeToModify = parentNode as XmlNode;

            if (documentToModify != null)
            {
                if (parentNodeToModify != null)
                {
                    node = parentNodeToModify.SelectSingleNode(name);
                    if (node == null)
                    {
                        node = documentToModify.CreateElement(name);
                        XmlNode child = parentNodeToModify.AppendChild(node);
                    }
                }
            }

            return node;
        }

        protected static void SmartCreateAttribute(IXPathNavigable document, IXPathNavigable parentNode, string name, string value)
        {
            XmlDocument documentToModify = document as XmlDocument;
            XmlNode parentNodeToModify = parentNode as XmlNode;

            if (documentToModify != null)
            {
                if (parentNodeToModify != null)
                {
                    // An existing attribute is left as it is, so the value is used only when the
                    // attribute is created.
                    XmlAttribute attribute = parentNodeToModify.Attributes[name];
                    if (attribute == null)
                    {
                        attribute = documentToModify.CreateAttribute(name);
                        attribute.Value = value;
                        XmlAttribute appendedAttribute = parentNodeToModify.Attributes.Append(attribute);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the node is not an XmlNode or has no attribute of that name. Callers
        /// treat that the same as an empty value.
        /// </summary>
        protected static string GetAttributeValue(IXPathNavigable node, string attributeName)
        {
            XmlNode source = node as XmlNode;
            if (null != source)
            {
                XmlAttribute sourceAttribute = source.Attributes[attributeName];
                if (sourceAttribute != null)
                {
                    return sourceAttribute.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Updates only an attribute that already exists. A null node or an absent attribute is
        /// silently ignored.
        /// </summary>
        protected static void SetAttributeValue(IXPathNavigable node, string attributeName, string attributeValue)
        {
            XmlNode source = node as XmlNode;
            if (null != source)
            {
                XmlAttribute sourceAttribute = source.Attributes[attributeName];
                if (sourceAttribute != null)
                {
                    sourceAttribute.Value = attributeValue;
                }
            }
        }

        protected void Initialize(string resourcePath)
        {
            if (doc == null)
            {
                return;
            }

            // The resource stream is read once per instance, and later calls merge the cached
            // copy.
            if (defaultDoc == null)
            {
                using (Stream stream = GetType().Assembly.GetManifestResourceStream(resourcePath))
                {
                    defaultDoc = new XmlDocument();
                    defaultDoc.Load(stream);
                }
            }

            // Merges from root element to root element. The returned flag is not used here.
            bool doclodified = SmartMerge(defaultDoc.DocumentElement, doc.DocumentElement);
        }

        /// <summary>
        /// Returns null when no document is loaded.
        /// </summary>
        protected XmlNodeList GetElementList(string path)
        {
            XmlNodeList elementList = null;
            if (doc != null)
            {
                elementList = doc.SelectNodes(path);
            }

            return elementList;
        }

        /// <summary>
        /// Returns the first match, or null if there is none. Any element that has attributes but
        /// lacks attributeName is skipped.
        /// </summary>
        protected IXPathNavigable GetElement(string path, string attributeName, string attributeValue)
        {
            if (doc != null)
            {
                foreach (XmlNode element in doc.SelectNodes(path))
                {
                    if (element.Attributes.Count > 0)
                    {
                        if (element.Attributes[attributeName] != null && element.Attributes[attributeName].Value == attributeValue)
                        {
                            return element;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Deep-copies every node at the path in the default document and appends the copies under
        /// the given parent.
        /// </summary>
        protected void ExportDefaultNodeList(IXPathNavigable destination, IXPathNavigable parentNode, string path)
        {
            XmlDocument destinationToModify = destination as XmlDocument;
            XmlNode parentNodeToModify = parentNode as XmlNode;

            if (destinationToModify != null)
            {
                if (parentNodeToModify != null)
                {
                    foreach (XmlNode serviceSetting in defaultDoc.SelectNodes(path))
                    {
                        XmlNode clone = parentNodeToModify.AppendChild(destinationToModify.ImportNode(serviceSetting, true));
                    }
                }
            }
        }

        /// <summary>
        /// Does the same as ExportDefaultNodeList, but reads from the working document.
        /// </summary>
        protected void ExportNodeList(IXPathNavigable destination, IXPathNavigable parentNode, string path)
        {
            XmlDocument destinationToModify = destination as XmlDocument;
            XmlNode parentNodeToModify = parentNode as XmlNode;

            if (destinationToModify != null)
            {
                if (parentNodeToModify != null)
                {
                    foreach (XmlNode serviceSetting in doc.SelectNodes(path))
                    {
                        XmlNode clone = parentNodeToModify.AppendChild(destinationToModify.ImportNode(serviceSetting, true));
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if any element was appended at any depth. Matched elements are only
        /// recursed into, so their attributes and text are never overwritten.
        /// </summary>
        protected bool SmartMerge(IXPathNavigable sourceElement, IXPathNavigable destinationElement)
        {
            bool needsSmartMerging = true;
            bool mergeOccured = false;

            XmlNode sourceElementToModify = sourceElement as XmlNode;
            XmlNode destinationElementToModify = destinationElement as XmlNode;
            if (sourceElementToModify == null || destinationElementToModify == null)
            {
                return mergeOccured;
            }

            // Each source child, including text and comment nodes, is matched against the
            // destination children that have the same node name.
            foreach (XmlNode se in sourceElementToModify.ChildNodes)
            {
                bool appendSourceElement = true;

                XmlAttribute se_attrib = null;
                // Only the first attribute of the source element serves as its identity. Any other
                // attributes play no part in matching.
                if (se.Attributes != null && se.Attributes.Count > 0)
                    se_attrib = se.Attributes[0];

                foreach (XmlNode de in destinationElementToModify.ChildNodes)
                {
                    if (de.Name == se.Name)
                    {
                        XmlAttribute de_attrib = null;
                        if (de.Attributes != null)
                        {
                            // The destination element is checked for an attribute with the same
                            // name as the source's first attribute. That lookup runs only when the
                            // source element has one.
                            if (de.Attributes.Count > 0 && se_attrib != null)
                                de_attrib = de.Attributes[se_attrib.Name];
                        }

                        // When the source element has no attributes, it matches the first
                        // destination element of the same name, even if that element has
                        // attributes.
                        if (se_attrib == null && de_attrib == null)
                        {
                            appendSourceElement = false;

                            mergeOccured |= SmartMerge(se, de);
                            break;
                        }
                        else if (se_attrib != null && de_attrib != null)
                        {
                            // For an identity attribute outside the list, having it is enough. A
                            // source <binding mode="x"/> matches a destination <binding
                            // mode="y"/>.
                            if (!ClonableAttributes.Contains(se_attrib.Name))
                            {
                                appendSourceElement = false;

                                mergeOccured |= SmartMerge(se, de);
                                break;
                            }
                            else if (se_attrib.Value == de_attrib.Value)
                            {
                                appendSourceElement = false;

                                mergeOccured |= SmartMerge(se, de);
                                break;
                            }
                        }
                    }
                }

                if (appendSourceElement)
                {
                    // The unmatched source subtree is imported into the working document as a deep
                    // copy and appended as the last child.
                    XmlNode appendedChild = doc.ImportNode(se, true);
                    destinationElementToModify.AppendChild(appendedChild);
                    mergeOccured |= needsSmartMerging;
                }
            }
            return mergeOccured;
        }
        #endregion
    }
}
