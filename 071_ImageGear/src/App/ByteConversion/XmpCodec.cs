/*
 * Translates between XML metadata packets and ImGearMetadataTree node trees, and places such trees
 * inside the metadata trees of specific image and document formats. ReadMetadata walks the XML
 * with XmlReader through ParseRoot, ParseDescription, ParseProperty and ParseValue, passing down a
 * scoped list of prefix-to-URI mappings and building one schema node per namespace URI whose
 * properties, arrays, structures and qualifiers are told apart by numeric tags. ToXmlBytes walks
 * such a tree back through WriteDescription, WriteProperty and WriteValue into indented XML bytes.
 * FindXmpNode and SetXmp locate or replace the packet's node in a format's own tree, and the Set
 * and Copy helpers fill properties from format leaves or from a page. Parsing and writing turn
 * ImGearException and XmlException into warnings instead of letting them escape.
 */
namespace App.ByteConversion
{
    using ImageGear.Core;
    using ImageGear.Formats;
    using global::App.Core;
    using global::Palettes;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Xml.Schema;
    using global::Resources;

    /// <summary>
    /// Every member is static and the private constructor blocks instances; parse state is carried
    /// only in NamespaceEntryList parameters, never in fields.
    /// </summary>
    internal class XmpCodec
    {
        private const string RdfNamespaceUri = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
        private const string RdfPrefix = "rdf";
        private const string RdfElementName = "RDF";
        private const string DescriptionElementName = "Description";
        private const string XmlPrefix = "xml";
        private const string XmlnsPrefix = "xmlns";
        private const string XmpDataName = "XMP Data";
        /// <summary>
        /// Stored as the identifier leaf of each SVG or WEBP container that SetChunkXmp creates;
        /// FindChunkXmpNode finds containers by tag alone and does not compare these bytes.
        /// </summary>
        internal static byte[] ExtensionTrailer = new byte[] { 
            190, 0x7a, 0xcf, 0xcb, 0x97, 0xa9, 0x42, 0xe8, 0x9c, 0x71, 0x99, 0x94, 0x91, 0xe3, 0xaf, 0xac
         };

        private XmpCodec()
        {
        }

        /// <summary>
        /// Walks every element of the stream depth-first, visiting each element's attributes before
        /// its children; unlike ReadMetadata it returns nothing and builds no tree.
        /// </summary>
        public static void ReadStream(Stream stream)
        {
            using (XmlReader reader = XmlReader.Create(stream))
            {
                ReadElements(reader);
            }
        }

        /// <summary>
        /// Top-level loop: each start element is handed to ReadElement, which consumes that
        /// element's content, and end elements at this level need no action.
        /// </summary>
        private static void ReadElements(XmlReader reader)
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        ReadElement(reader);
                        break;

                    case XmlNodeType.EndElement:
                        break;
                }
            }
        }

        /// <summary>
        /// Called with the reader on a start element; children are read in turn, nested elements
        /// recurse, and the loop stops once an end element sets finished.
        /// </summary>
        private static void ReadElement(XmlReader reader)
        {
            bool finished = false;
            ReadAttributes(reader);
            while (reader.Read() && !finished)
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        ReadElement(reader);
                        break;

                    case XmlNodeType.EndElement:
                        finished = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Visits each attribute in document order and then returns the reader to the owning
        /// element, so the caller's next Read continues with the element's content instead of from
        /// an attribute position.
        /// </summary>
        private static void ReadAttributes(XmlReader reader)
        {
            if (reader.HasAttributes)
            {
                reader.MoveToFirstAttribute();
                do
                {
                    ReadAttribute(reader);
                }
                while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
        }

        private static void ReadAttribute(XmlReader reader)
        {
        }

        /// <summary>
        /// Returns the tree even when parsing fails: both caught exception types become
        /// WRONG_METADATA_FORMAT warnings, so callers get whatever schemas were built before the
        /// error, which may be none at all. The namespace list starts empty and each parse method
        /// adds and removes its own scope's mappings.
        /// </summary>
        public static ImGearMetadataTree ReadMetadata(Stream stream)
        {
            ImGearMetadataTree tree = new ImGearMetadataTree();
            NamespaceEntryList namespaces = new NamespaceEntryList();
            try
            {
                using (XmlReader reader = XmlReader.Create(stream))
                {
                    // ParseRoot gets the whole-document reader; every deeper call receives a
                    // subtree reader confined to one element.
                    ParseRoot(reader, tree, namespaces);
                }
            }
            catch (ImGearException imGearException)
            {
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.BX() + imGearException.Message);
            }
            catch (XmlException xmlException)
            {
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.BX() + xmlException.Message);
            }
            return tree;
        }

        /// <summary>
        /// Acts only when the reader sits on an attribute node whose name starts with the Bx()
        /// string; the rest of the name becomes the prefix and the attribute value its URI. Any
        /// other node is ignored, so callers can pass every node they step over.
        /// </summary>
        private static void CollectNamespace(XmlReader reader, NamespaceEntryList namespaces)
        {
            if ((reader.NodeType == XmlNodeType.Attribute) && reader.Name.StartsWith(ResourceStrings.Bx()))
            {
                namespaces.Add(new NamespaceEntry(reader.Name.Substring(ResourceStrings.Bx().Length), reader.Value));
            }
        }

        private static void ParseRoot(XmlReader reader, ImGearMetadataTree tree, NamespaceEntryList namespaces)
        {
            // Mappings met before the first element are kept apart so they can be removed again at
            // the end, which limits them to the scope of this call.
            NamespaceEntryList localNamespaces = new NamespaceEntryList();
            // Steps over nodes that are not start elements, such as declarations, comments and
            // whitespace, stopping on the first start element.
            while (reader.Read() && (reader.NodeType != XmlNodeType.Element))
            {
                CollectNamespace(reader, localNamespaces);
            }
            // Reaching the end of input without finding any element is reported as
            // WRONG_METADATA_FORMAT.
            if (reader.EOF)
            {
                ImGearException.ThrowError(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.BY());
            }
            namespaces.AddRange(localNamespaces);
            // Only the element whose name equals the By() string holds descriptions; any other
            // element is treated as a wrapper and the search recurses into its subtree, so
            // wrappers nested to any depth are passed through. Only the first element at each
            // level is followed; siblings after it are never examined.
            if (reader.Name == ResourceStrings.By())
            {
                // ReadSubtree confines parsing to this element; the first Read places the subtree
                // reader on the element itself, from where ParseDescription starts its forward
                // scan.
                using (XmlReader subtree = reader.ReadSubtree())
                {
                    subtree.Read();
                    // Each call consumes one description; the loop has no body because
                    // ParseDescription returns false once the subtree reader has no more nodes.
                    while (ParseDescription(subtree, tree, namespaces))
                    {
                    }
                }
            }
            else
            {
                using (XmlReader subtree = reader.ReadSubtree())
                {
                    subtree.Read();
                    ParseRoot(subtree, tree, namespaces);
                }
            }
            // Ends this scope's mappings. NamespaceEntry is a struct, so List.Remove matches by
            // field values and drops the first equal entry; if an identical mapping was also added
            // by an outer scope, the list still ends with the same contents.
            foreach (NamespaceEntry entry in localNamespaces)
            {
                namespaces.Remove(entry);
            }
        }

        private static bool ParseDescription(XmlReader reader, ImGearMetadataTree tree, NamespaceEntryList namespaces)
        {
            NamespaceEntryList localNamespaces = new NamespaceEntryList();
            bool hasNode = true;
            // Scans forward to the next element named by the BZ() string, collecting mappings from
            // nodes passed on the way; hasNode turns false when the reader runs out, and then the
            // final Read also returns false, ending the caller's loop.
            while (hasNode && (reader.Name != ResourceStrings.BZ()))
            {
                CollectNamespace(reader, localNamespaces);
                hasNode = reader.Read();
            }
            if (hasNode)
            {
                // Mappings collected before the element join the shared list for the duration of
                // this description. Mappings declared on the element's own attributes, handled
                // below, go straight into the shared list rather than into localNamespaces, so the
                // cleanup at the end leaves them in place for later descriptions.
                namespaces.AddRange(localNamespaces);
                string prefix = null;
                string uri = null;
                if (reader.HasAttributes)
                {
                    reader.MoveToFirstAttribute();
                    do
                    {
                        // Attribute names fall into three groups: the Bz() name, which produces
                        // nothing; names starting with the Bx() string, which declare a prefix
                        // mapping; and any other name, which becomes a property when its prefix is
                        // mapped. Attributes are handled in document order, so a mapping is
                        // visible only to attributes that follow it.
                        if (reader.Name == ResourceStrings.Bz())
                        {
                            _ = reader.Value;
                        }
                        else if (reader.Name.StartsWith(ResourceStrings.Bx()))
                        {
                            prefix = reader.Name.Substring(ResourceStrings.Bx().Length);
                            uri = reader.Value;
                            namespaces.Add(new NamespaceEntry(prefix, uri));
                        }
                        else
                        {
                            // Shorthand form: an attribute such as dc:format="x" on the
                            // description becomes property dc:format holding one value leaf "x",
                            // the same shape a child element with plain text produces. Attributes
                            // with an unmapped prefix or no prefix at all are dropped.
                            string attributeName = reader.Name;
                            string attributePrefix = GetPrefix(attributeName);
                            if (namespaces.GetUriForPrefix(attributePrefix) != null)
                            {
                                AddAttributeProperty(tree, attributeName, reader.Value, namespaces);
                            }
                        }
                    }
                    while (reader.MoveToNextAttribute());
                    // Returns from the attribute position to the element so the following Read
                    // steps into its content.
                    reader.MoveToElement();
                }
                // Moves forward to the next start element, skipping text and whitespace between
                // the description's start tag and its first child.
                while (hasNode && (reader.NodeType != XmlNodeType.Element))
                {
                    hasNode = reader.Read();
                }
                if (hasNode)
                {
                    // ParseProperty works on a reader limited to this element; once that subtree
                    // reader is disposed, the outer reader rests on the element's end tag.
                    using (XmlReader subtree = reader.ReadSubtree())
                    {
                        subtree.Read();
                        while (ParseProperty(subtree, tree, namespaces))
                        {
                        }
                    }
                }
                // Removes the mappings collected before the element, ending their scope.
                foreach (NamespaceEntry entry in localNamespaces)
                {
                    namespaces.Remove(entry);
                }
            }
            // The result drives the caller's loop: true while nodes remain after this description,
            // false once the reader is exhausted.
            return reader.Read();
        }

        private static ImGearMetadataTree GetOrCreateProperty(ImGearMetadataTree tree, string name, NamespaceEntryList namespaces)
        {
            // Example: name "dc:title" with "dc" mapped to URI U finds the top-level child named
            // U, creating the schema for U on first use, and returns a fresh tag-7 node named
            // "dc:title". An unmapped or missing prefix returns null, which every caller treats as
            // a reason to skip the item.
            string prefix = GetPrefix(name);
            string uri = namespaces.GetUriForPrefix(prefix);
            if (uri == null)
            {
                return null;
            }
            ImGearMetadataTree schema = null;
            // Schemas are keyed by URI, not by prefix, so two prefixes bound to the same URI share
            // one schema node.
            for (int index = 0; index < tree.Children.Count; index++)
            {
                if (tree.Children[index].Name == uri)
                {
                    schema = tree.Children[index] as ImGearMetadataTree;
                    break;
                }
            }
            if (schema == null)
            {
                schema = CreateSchema(prefix, uri);
                tree.Children.Add(schema);
            }
            ImGearMetadataTree properties = schema.Children.a(ImGearXMPTagIDs.Properties);
            // An earlier property with the same full name is removed first, so a repeated property
            // keeps only its last occurrence and the caller always receives a new, empty node to
            // fill.
            properties.Children.Remove(name);
            ImGearMetadataTree property = new ImGearMetadataTree(ImGearMetadataFormats.XMP, 7, name);
            properties.Children.Add(property);
            return property;
        }

        private static ImGearMetadataTree CreateSchema(string prefix, string uri)
        {
            // Builds the fixed shape of a new schema: a tag-1 tree named by the URI holding a
            // tag-6 properties tree, a tag-2 leaf with the j() string, and a tag-3 entry for the
            // prefix and URI. WriteDescription later depends on that tag-3 entry, through
            // FindPrefixForUri, to find the prefix used for the schema's own properties.
            ImGearMetadataTree schema = new ImGearMetadataTree(ImGearMetadataFormats.XMP, 1, uri);
            ImGearMetadataTree properties = new ImGearMetadataTree(ImGearMetadataFormats.XMP, 6);
            schema.Children.Add(properties);
            ImGearMetadataLeaf about = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, 2, ResourceStrings.j(), ImGearNativeDataTypes.STRING, false);
            schema.Children.AddOrdered(about);
            AddNamespaceEntry(schema, prefix, uri);
            return schema;
        }

        internal static void AddNamespaceEntry(ImGearMetadataTree tree, string prefix, string uri)
        {
            // A namespace entry is a tag-3 tree with a tag-4 leaf holding the prefix and a tag-5
            // leaf holding the URI; GetNamespaceEntry, FindNamespace and FindPrefixForUri pick
            // entries out by tag 3 and read these two leaves back.
            ImGearMetadataTree entry = new ImGearMetadataTree(ImGearMetadataFormats.XMP, 3);
            tree.Children.AddOrdered(entry);
            ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, 4, prefix, ImGearNativeDataTypes.STRING, false);
            entry.Children.AddOrdered(leaf);
            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, 5, uri, ImGearNativeDataTypes.STRING, false);
            entry.Children.AddOrdered(leaf);
        }

        private static void AddAttributeProperty(ImGearMetadataTree tree, string name, string value, NamespaceEntryList namespaces)
        {
            // When the prefix is unmapped GetOrCreateProperty returns null and the attribute is
            // dropped without a warning; otherwise the property gets exactly one tag-8 value leaf.
            ImGearMetadataTree property = GetOrCreateProperty(tree, name, namespaces);
            if (property != null)
            {
                ImGearMetadataLeaf valueLeaf = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, 8, value, ImGearNativeDataTypes.STRING, false);
                property.Children.Add(valueLeaf);
            }
        }

        private static void AddStructField(ImGearMetadataTree owner, ImGearMetadataTree structure, string name, string value, NamespaceEntryList namespaces)
        {
            // The owning property, not the structure, receives the namespace entry for the field's
            // prefix, at most once per URI; WriteValue writes such entries as attributes on the
            // property element before descending into the structure.
            EnsureNamespace(owner, name, namespaces);
            ImGearMetadataTree field = new ImGearMetadataTree(ImGearMetadataFormats.XMP, 7, name);
            structure.Children.Add(field);
            ImGearMetadataLeaf valueLeaf = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, 8, value, ImGearNativeDataTypes.STRING, false);
            field.Children.Add(valueLeaf);
        }

        /// <summary>
        /// Same return rule as ParseDescription: false ends the caller's loop. An element whose
        /// prefix is not declared is skipped as a whole, because the reader skips past it; the
        /// description element itself (depth 0) is stepped into, so its children are read.
        /// </summary>
        private static bool ParseProperty(XmlReader reader, ImGearMetadataTree tree, NamespaceEntryList namespaces)
        {
            bool hasNode = true;
            // Skips non-element nodes; when the subtree runs out first, hasNode is false and the
            // final Read returns false as well.
            while (hasNode && (reader.NodeType != XmlNodeType.Element))
            {
                hasNode = reader.Read();
            }
            if (hasNode)
            {
                // A mapped prefix turns the element into a property whose value, whether text, an
                // array or a structure, is parsed from a subtree of just this element.
                ImGearMetadataTree property = GetOrCreateProperty(tree, reader.Name, namespaces);
                if (property != null)
                {
                    using (XmlReader subtree = reader.ReadSubtree())
                    {
                        ParseValue(subtree, property, namespaces);
                    }
                }
                else if (reader.Depth > 0)
                {
                    // Skip passes over the whole unmapped element including its children and lands
                    // on the next node, so this returns whether input remains instead of doing
                    // another Read that would pass over that node.
                    reader.Skip();
                    return !reader.EOF;
                }
            }
            return reader.Read();
        }

        private static bool ParseStructField(XmlReader reader, ImGearMetadataTree owner, ImGearMetadataTree structure, NamespaceEntryList namespaces)
        {
            bool hasNode = true;
            // Same scan and return convention as ParseProperty: non-element nodes are skipped, and
            // false from the final Read ends the caller's field loop.
            while (hasNode && (reader.NodeType != XmlNodeType.Element))
            {
                hasNode = reader.Read();
            }
            if (hasNode)
            {
                string name = reader.Name;
                // The field becomes a tag-7 child of the structure, while its namespace entry goes
                // to the owning property so the prefix is declared on the outer element when
                // written.
                EnsureNamespace(owner, name, namespaces);
                ImGearMetadataTree field = new ImGearMetadataTree(ImGearMetadataFormats.XMP, 7, reader.Name);
                structure.Children.Add(field);
                // The field's content is parsed like any property value, so a field may itself
                // hold an array or another structure.
                using (XmlReader subtree = reader.ReadSubtree())
                {
                    ParseValue(subtree, field, namespaces);
                }
            }
            return reader.Read();
        }

        private static void EnsureNamespace(ImGearMetadataTree tree, string name, NamespaceEntryList namespaces)
        {
            string prefix = GetPrefix(name);
            string uri = namespaces.GetUriForPrefix(prefix);
            // Nothing is added when the prefix is unmapped, or when an entry for the same URI
            // already exists, even one under a different prefix.
            if ((uri != null) && (FindNamespace(tree, uri) == null))
            {
                AddNamespaceEntry(tree, prefix, uri);
            }
        }

        private static ImGearMetadataTree FindNamespace(ImGearMetadataTree tree, string uri)
        {
            ImGearMetadataTree result = null;
            for (int index = 0; index < tree.Children.Count; index++)
            {
                // Both the tag and the tree type are tested because leaves and trees of other
                // kinds share the same children list.
                if ((tree.Children[index].Tag == 3) && (tree.Children[index] is ImGearMetadataTree))
                {
                    ImGearMetadataTree entry = tree.Children[index] as ImGearMetadataTree;
                    if ((entry.Children.A(ImGearXMPTagIDs.URI).Data as string) == uri)
                    {
                        result = entry;
                        break;
                    }
                }
            }
            return result;
        }

        private static bool HasValueField(ImGearMetadataTree structure)
        {
            bool found = false;
            for (int index = 0; (index < structure.Children.Count) && !found; index++)
            {
                // A structure counts as a qualified value when one of its child trees is named by
                // the bA() string; ParseValue then hands it to ConvertToQualifiedValue.
                if ((structure.Children[index] is ImGearMetadataTree) && (structure.Children[index].Name == ResourceStrings.bA()))
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        private static ImGearMetadataTree ConvertToQualifiedValue(ImGearMetadataTree structure)
        {
            // Only tag-14 structures are converted; any other node comes back unchanged.
            if (structure.Tag != 14)
            {
                return structure;
            }
            // Example: property P holding [namespace entries, structure{V, Q}], with V named by
            // bA(), ends as [remaining entries, copy of V's value leaf, tag-15 node{copy of Q with
            // tag 0x10}]. The value copy is appended before the structure is removed, so it
            // precedes the qualifier group among P's children.
            ImGearMetadataTree qualifiers = new ImGearMetadataTree(ImGearMetadataFormats.XMP, 15);
            int index = 0;
            ImGearMetadataLeaf leaf = null;
            for (index = 0; index < structure.Children.Count; index++)
            {
                if ((structure.Children[index] is ImGearMetadataTree) && (structure.Children[index].Name == ResourceStrings.bA()))
                {
                    leaf = (structure.Children[index] as ImGearMetadataTree).Children.A(ImGearXMPTagIDs.Value);
                    break;
                }
            }
            // The parent is the property the structure was added to; clones are added to it, so
            // the originals stay children of the structure that is discarded below.
            ImGearMetadataTree parent = structure.Parent as ImGearMetadataTree;
            if (leaf != null)
            {
                parent.Children.Add(leaf.Clone());
            }
            for (index = 0; index < structure.Children.Count; index++)
            {
                if (structure.Children[index].Name != ResourceStrings.bA())
                {
                    // The original field is retagged before cloning so the clone carries 0x10, a
                    // tag WriteFields accepts alongside 7; every child except the value field is
                    // moved this way.
                    structure.Children[index].Tag = 0x10;
                    qualifiers.Children.Add(structure.Children[index].Clone());
                }
            }
            // Removes the first namespace entry on the property whose prefix leaf equals the ba()
            // string, then stops searching.
            for (index = 0; index < parent.Children.Count; index++)
            {
                if ((parent.Children[index] is ImGearMetadataTree) && (parent.Children[index].Tag == 3))
                {
                    leaf = (parent.Children[index] as ImGearMetadataTree).Children.A(ImGearXMPTagIDs.Prefix);
                    if ((leaf.Data as string) == ResourceStrings.ba())
                    {
                        parent.Children.Remove(parent.Children[index]);
                        break;
                    }
                }
            }
            parent.Children.Remove(structure);
            parent.Children.Add(qualifiers);
            return qualifiers;
        }

        private static void ParseValue(XmlReader reader, ImGearMetadataTree property, NamespaceEntryList namespaces)
        {
            bool isStructure = false;
            ImGearMetadataTree structure = null;
            string qualifier = null;
            // A copy is taken so mappings declared on this element reach its nested values but
            // disappear when the method returns, with no cleanup step needed.
            NamespaceEntryList localNamespaces = namespaces.Duplicate();
            // The subtree reader starts before the property element; this Read places it on the
            // element so the element's attributes can be examined.
            reader.Read();
            if (reader.HasAttributes)
            {
                reader.MoveToFirstAttribute();
                do
                {
                    // An attribute named by bB() with the value bb() marks the content as a
                    // structure, which changes how a child element is read below.
                    if ((reader.Name == ResourceStrings.bB()) && (reader.Value == ResourceStrings.bb()))
                    {
                        isStructure = true;
                    }
                    else
                    {
                        // A mapping declared here applies to attributes after it on the same
                        // element and to everything nested inside, since attributes are handled in
                        // document order.
                        if (reader.Name.StartsWith(ResourceStrings.Bx()))
                        {
                            string prefix = reader.Name.Substring(ResourceStrings.Bx().Length);
                            string uri = reader.Value;
                            localNamespaces.Add(new NamespaceEntry(prefix, uri));
                        }
                        // The value of the bC() attribute is kept and, if the element has text,
                        // written as a tag-13 leaf just before the value leaf.
                        if (reader.Name == ResourceStrings.bC())
                        {
                            qualifier = reader.Value;
                        }
                        else
                        {
                            string attributeName = reader.Name;
                            string attributePrefix = GetPrefix(attributeName);
                            if (localNamespaces.GetUriForPrefix(attributePrefix) != null)
                            {
                                // All attribute fields share one structure created on the first
                                // such attribute, so <p a:x="1" a:y="2"/> with "a" mapped yields a
                                // single tag-14 node with two fields.
                                if (structure == null)
                                {
                                    structure = new ImGearMetadataTree(ImGearMetadataFormats.XMP, 14);
                                    property.Children.Add(structure);
                                }
                                AddStructField(property, structure, attributeName, reader.Value, localNamespaces);
                            }
                        }
                    }
                }
                while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            bool done = false;
            // Only the first child element or text node decides the value; done ends the loop
            // right after it has been handled.
            while (reader.Read() && !done)
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Without the structure marker, a child element is taken as an array
                        // container and handed to ParseArray; a container name ParseArray does not
                        // recognise adds nothing to the property.
                        if (!isStructure)
                        {
                            using (XmlReader subtree = reader.ReadSubtree())
                            {
                                ParseArray(subtree, property, localNamespaces);
                            }
                            done = true;
                            break;
                        }
                        // The structure may already exist from attribute fields, in which case
                        // child fields are appended to that same node.
                        if (structure == null)
                        {
                            structure = new ImGearMetadataTree(ImGearMetadataFormats.XMP, 14);
                            property.Children.Add(structure);
                        }
                        // The reader itself is passed on rather than a subtree, so fields are read
                        // until this reader, already limited to the property element, has no more
                        // nodes.
                        while (ParseStructField(reader, property, structure, localNamespaces))
                        {
                        }
                        // A structure holding a value field is replaced by a value leaf plus a
                        // qualifier group; the structure variable then refers to the group.
                        if (HasValueField(structure))
                        {
                            structure = ConvertToQualifiedValue(structure);
                        }
                        done = true;
                        break;

                    case XmlNodeType.Text:
                    {
                        // Example: element text "abc" with a bC() attribute value "x" adds a
                        // tag-13 leaf "x" and then a tag-8 leaf "abc"; without that attribute only
                        // the tag-8 leaf is added.
                        if (qualifier != null)
                        {
                            ImGearMetadataLeaf qualifierLeaf = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, 13, qualifier, ImGearNativeDataTypes.STRING, false);
                            property.Children.Add(qualifierLeaf);
                        }
                        ImGearMetadataLeaf valueLeaf = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, 8, reader.Value, ImGearNativeDataTypes.STRING, false);
                        property.Children.Add(valueLeaf);
                        done = true;
                        break;
                    }
                }
            }
            // An element with neither text nor a child element, such as <p/> or one carrying only
            // attribute fields, still gets a tag-8 leaf holding string.Empty, added after any
            // structure built from attributes.
            if (!done)
            {
                ImGearMetadataLeaf emptyLeaf = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, 8, string.Empty, ImGearNativeDataTypes.STRING, false);
                property.Children.Add(emptyLeaf);
            }
        }

        private static void ParseArray(XmlReader reader, ImGearMetadataTree property, NamespaceEntryList namespaces)
        {
            bool isArray = false;
            int arrayTag = 0;
            // Places the subtree reader on the container element, which is the first element
            // inside the property.
            reader.Read();
            string name = reader.Name;
            // The container name selects the array tag: bc() gives 9, bD() gives 10 and bd() gives
            // 11; any other name leaves isArray false, so nothing is added.
            if (!(name == ResourceStrings.bc()))
            {
                if (!(name == ResourceStrings.bD()))
                {
                    if (name == ResourceStrings.bd())
                    {
                        isArray = true;
                        arrayTag = 11;
                    }
                }
                else
                {
                    isArray = true;
                    arrayTag = 10;
                }
            }
            else
            {
                isArray = true;
                arrayTag = 9;
            }
            if (isArray)
            {
                ImGearMetadataTree array = new ImGearMetadataTree(ImGearMetadataFormats.XMP, arrayTag);
                property.Children.Add(array);
                using (XmlReader subtree = reader.ReadSubtree())
                {
                    ParseArrayItems(subtree, array, namespaces);
                }
            }
        }

        private static void ParseArrayItems(XmlReader reader, ImGearMetadataTree array, NamespaceEntryList namespaces)
        {
            reader.Skip();
            while (reader.Read())
            {
                // Skips text and whitespace between items; the Read in the condition runs only
                // while the current node is not a start element.
                while ((reader.NodeType != XmlNodeType.Element) && reader.Read())
                {
                }
                // Elements named by bE() become tag-12 items whose content is parsed like any
                // property value, so items may hold text, qualifiers, structures or nested arrays.
                // Disposing an item's subtree leaves the reader on the item's end tag, and the
                // outer Read then moves on to what follows it.
                if (reader.Name == ResourceStrings.bE())
                {
                    ImGearMetadataTree item = new ImGearMetadataTree(ImGearMetadataFormats.XMP, 12);
                    array.Children.Add(item);
                    using (XmlReader subtree = reader.ReadSubtree())
                    {
                        ParseValue(subtree, item, namespaces);
                    }
                }
            }
        }

        public static byte[] ToXmlBytes(ImGearMetadataTree tree)
        {
            // Writes the packet with its processing-instruction wrapper included.
            return ToXmlBytes(tree, true);
        }

        public static byte[] ToXmlBytes(ImGearMetadataTree tree, bool includeWrapper)
        {
            // Stays null when writing throws, because the catches only raise warnings; callers
            // must be ready for a null result.
            byte[] result = null;
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    // No XML declaration is written and the output is indented; XmlWriter's
                    // default UTF-8 encoding can emit a byte order mark, which is stripped below.
                    XmlWriterSettings settings = new XmlWriterSettings
                    {
                        OmitXmlDeclaration = true,
                        Indent = true
                    };
                    using (XmlWriter writer = XmlWriter.Create(stream, settings))
                    {
                        WritePacket(writer, tree, includeWrapper);
                        writer.Flush();
                    }
                    // Rewinds to inspect the first three bytes written.
                    stream.Seek(0L, SeekOrigin.Begin);
                    byte[] header = new byte[3];
                    stream.Read(header, 0, 3);
                    // EF BB BF is the UTF-8 byte order mark; when present, the result is the
                    // stream without those bytes. Example: a 1027-byte stream gives a 1024-byte
                    // array read from offset 3. A stream shorter than three bytes leaves zeros in
                    // header and takes the other branch.
                    if ((header[0] == 0xef) && (header[1] == 0xbb) && (header[2] == 0xbf))
                    {
                        long length = stream.Seek(0L, SeekOrigin.End) - 3L;
                        stream.Seek(3L, SeekOrigin.Begin);
                        result = new byte[length];
                        stream.Read(result, 0, (int)length);
                    }
                    else
                    {
                        // ToArray returns the full contents whatever the stream position is.
                        result = stream.ToArray();
                    }
                }
            }
            catch (ImGearException imGearException)
            {
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.be() + imGearException.Message);
            }
            catch (XmlException xmlException)
            {
                ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.be() + xmlException.Message);
            }
            return result;
        }

        private static void WritePacket(XmlWriter writer, ImGearMetadataTree tree, bool includeWrapper)
        {
            if (includeWrapper)
            {
                // With includeWrapper, the packet is enclosed by two processing instructions with
                // target bF(), carrying bf() before the content and bi() after it.
                writer.WriteProcessingInstruction(ResourceStrings.bF(), ResourceStrings.bf());
            }
            // Two nested elements enclose all descriptions and are closed by the two
            // WriteEndElement calls after the loop.
            writer.WriteStartElement(ResourceStrings.bG(), ResourceStrings.bg(), ResourceStrings.bH());
            writer.WriteStartElement(ResourceStrings.ba(), ResourceStrings.bh(), ResourceStrings.bI());
            // Only tag-1 trees are written, one description each; leaves and other trees at the
            // top level are ignored.
            for (int index = 0; index < tree.Children.Count; index++)
            {
                ImGearMetadataTree schema = tree.Children[index] as ImGearMetadataTree;
                if ((schema != null) && (schema.Tag == 1))
                {
                    WriteDescription(writer, schema);
                }
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
            if (includeWrapper)
            {
                writer.WriteProcessingInstruction(ResourceStrings.bF(), ResourceStrings.bi());
            }
        }

        private static void WriteDescription(XmlWriter writer, ImGearMetadataTree schema)
        {
            // Each schema becomes its own description element, carrying an attribute in the bI()
            // namespace whose value is the j() string.
            writer.WriteStartElement(ResourceStrings.ba(), ResourceStrings.bJ(), ResourceStrings.bI());
            writer.WriteAttributeString(ResourceStrings.ba(), ResourceStrings.bj(), ResourceStrings.bI(), ResourceStrings.j());
            NamespaceEntryList namespaces = new NamespaceEntryList();
            // Every tag-3 entry with both a prefix and a URI is declared as an attribute with
            // prefix bK() and also remembered, so properties whose prefix differs from the
            // schema's can still be resolved.
            for (int index = 0; index < schema.Children.Count; index++)
            {
                if ((schema.Children[index].Tag == 3) && (schema.Children[index] is ImGearMetadataTree))
                {
                    NamespaceEntry entry = GetNamespaceEntry(schema.Children[index] as ImGearMetadataTree);
                    if (entry.Prefix != null)
                    {
                        namespaces.Add(entry);
                        writer.WriteAttributeString(ResourceStrings.bK(), entry.Prefix, null, entry.Uri);
                    }
                }
            }
            string uri = schema.Name;
            // The schema's own prefix comes from the entry whose URI equals the schema name; when
            // no such entry exists, the description keeps its namespace attributes but gets no
            // properties.
            string prefix = FindPrefixForUri(schema, uri);
            if ((uri != null) && (prefix != null))
            {
                ImGearMetadataTree properties = schema.Children.a(ImGearXMPTagIDs.Properties);
                if (properties != null)
                {
                    for (int index = 0; index < properties.Children.Count; index++)
                    {
                        // Only tag-7 trees are properties; namespace entries and the tag-2 leaf
                        // under the schema are not written as content.
                        if ((properties.Children[index].Tag == 7) && (properties.Children[index] is ImGearMetadataTree))
                        {
                            WriteProperty(writer, properties.Children[index] as ImGearMetadataTree, prefix, uri, namespaces);
                        }
                    }
                }
            }
            writer.WriteEndElement();
        }

        private static NamespaceEntry GetNamespaceEntry(ImGearMetadataTree entryTree)
        {
            string prefix = null;
            ImGearMetadataLeaf prefixLeaf = entryTree.Children.A(ImGearXMPTagIDs.Prefix);
            if (prefixLeaf != null)
            {
                prefix = prefixLeaf.Data as string;
            }
            string uri = null;
            ImGearMetadataLeaf uriLeaf = entryTree.Children.A(ImGearXMPTagIDs.URI);
            if (uriLeaf != null)
            {
                uri = uriLeaf.Data as string;
            }
            // Returns a default entry with null Prefix and Uri when either leaf, or the string in
            // it, is missing; callers test Prefix for null to skip such entries.
            if ((prefix != null) && (uri != null))
            {
                return new NamespaceEntry(prefix, uri);
            }
            return new NamespaceEntry();
        }

        private static string GetPrefix(string name)
        {
            // Examples: "dc:title" gives "dc"; "title" with no colon and ":title" with the colon
            // first give null; only the first colon counts, so "a:b:c" gives "a".
            int separator = name.IndexOf(':');
            if (separator <= 0)
            {
                return null;
            }
            return name.Substring(0, separator);
        }

        private static void WriteProperty(XmlWriter writer, ImGearMetadataTree property, string prefix, string uri, NamespaceEntryList namespaces)
        {
            string name = property.Name;
            // A name that does not start with the schema's prefix is resolved through the mappings
            // collected from the description and from enclosing values; if its prefix is unknown,
            // the property is left out of the output without any warning.
            if (name.IndexOf(prefix) != 0)
            {
                string namePrefix = GetPrefix(name);
                string nameUri = namespaces.GetUriForPrefix(namePrefix);
                if (nameUri == null)
                {
                    return;
                }
                prefix = namePrefix;
                uri = nameUri;
            }
            // Example: prefix "dc" and name "dc:title" give the local name "title", taken from
            // just after the prefix and its colon.
            string localName = name.Substring(prefix.Length + 1);
            writer.WriteStartElement(prefix, localName, uri);
            WriteValue(writer, property, namespaces);
            writer.WriteEndElement();
        }

        private static void WriteValue(XmlWriter writer, ImGearMetadataTree property, NamespaceEntryList namespaces)
        {
            // A property without children is written as an empty element.
            if (property.Children.Count != 0)
            {
                bool done = false;
                // Copied so that entries declared on this element apply only to the values nested
                // inside it.
                NamespaceEntryList localNamespaces = namespaces.Duplicate();
                for (int index = 0; (index < property.Children.Count) && !done; index++)
                {
                    ImGearMetadataNode node = property.Children[index];
                    if (node is ImGearMetadataTree)
                    {
                        // XmlWriter allows attributes only while the element has no content yet,
                        // so tag-3 entries must come before value, array and structure children in
                        // the list for these attribute writes to succeed.
                        if (node.Tag == 3)
                        {
                            NamespaceEntry entry = GetNamespaceEntry(node as ImGearMetadataTree);
                            if (entry.Prefix != null)
                            {
                                writer.WriteAttributeString(ResourceStrings.bK(), entry.Prefix, null, entry.Uri);
                                // When the property also holds a qualifier group, the element gets
                                // an attribute named by bk() with prefix ba() and value bb(), once
                                // per namespace entry written.
                                if (property.Children.a(ImGearXMPTagIDs.Qualifiers) != null)
                                {
                                    writer.WriteAttributeString(ResourceStrings.ba(), ResourceStrings.bk(), null, ResourceStrings.bb());
                                }
                                localNamespaces.Add(entry);
                            }
                        }
                        else
                        {
                            ImGearMetadataTree child = node as ImGearMetadataTree;
                            switch (child.Tag)
                            {
                                // An array is written in full and ends the loop; later children of
                                // the property are not written.
                                case 9:
                                case 10:
                                case 11:
                                    WriteArray(writer, child, localNamespaces);
                                    done = true;
                                    continue;

                                case 14:
                                case 15:
                                    // Structures (tag 14) get the bk() attribute in the bI()
                                    // namespace, while qualifier groups (tag 15) get none here.
                                    // The prefix of the first field becomes the default for
                                    // WriteFields, and WriteProperty resolves any other prefix
                                    // field by field.
                                    if (child.Tag != 15)
                                    {
                                        writer.WriteAttributeString(ResourceStrings.ba(), ResourceStrings.bk(), ResourceStrings.bI(), ResourceStrings.bb());
                                    }
                                    if (child.Children.Count > 0)
                                    {
                                        string fieldPrefix = GetPrefix(child.Children[0].Name);
                                        string fieldUri = localNamespaces.GetUriForPrefix(fieldPrefix);
                                        WriteFields(writer, child, fieldPrefix, fieldUri, localNamespaces);
                                    }
                                    done = true;
                                    break;
                            }
                        }
                    }
                    else if ((node is ImGearMetadataLeaf) && (node.Tag == 8))
                    {
                        // When the parent's lookup for tag 15 finds a node, the value is wrapped
                        // in an element named by ag() in the bI() namespace and the loop goes on,
                        // so the qualifier group that follows is written too; otherwise the text
                        // is written directly and ends the loop.
                        if ((node.Parent as ImGearMetadataTree).Children.A(15) != null)
                        {
                            writer.WriteStartElement(ResourceStrings.ba(), ResourceStrings.ag(), ResourceStrings.bI());
                            WriteLeaf(writer, node as ImGearMetadataLeaf);
                            writer.WriteEndElement();
                        }
                        else
                        {
                            WriteLeaf(writer, node as ImGearMetadataLeaf);
                            done = true;
                        }
                    }
                }
            }
        }

        private static void WriteLeaf(XmlWriter writer, ImGearMetadataLeaf leaf)
        {
            // Leaves whose data is not a string produce no output, which leaves the surrounding
            // element empty.
            if (leaf.Data is string)
            {
                writer.WriteString((string)leaf.Data);
            }
        }

        private static void WriteArray(XmlWriter writer, ImGearMetadataTree array, NamespaceEntryList namespaces)
        {
            string localName = null;
            // The container element name comes from bM(), bl() or bL() for tags 9, 10 and 11; any
            // other tag writes nothing for the array.
            switch (array.Tag)
            {
                case 9:
                    localName = ResourceStrings.bM();
                    break;

                case 10:
                    localName = ResourceStrings.bl();
                    break;

                case 11:
                    localName = ResourceStrings.bL();
                    break;
            }
            if (localName != null)
            {
                writer.WriteStartElement(ResourceStrings.ba(), localName, ResourceStrings.bI());
                for (int index = 0; index < array.Children.Count; index++)
                {
                    if ((array.Children[index].Tag == 12) && (array.Children[index] is ImGearMetadataTree))
                    {
                        ImGearMetadataTree item = array.Children[index] as ImGearMetadataTree;
                        // Each tag-12 item becomes one element named by bm(); a language leaf with
                        // string data becomes an attribute with prefix bN() and local name bn(),
                        // written before WriteValue adds any content.
                        writer.WriteStartElement(ResourceStrings.ba(), ResourceStrings.bm(), ResourceStrings.bI());
                        ImGearMetadataLeaf langLeaf = item.Children.A(ImGearXMPTagIDs.Lang);
                        if (langLeaf != null)
                        {
                            string data = langLeaf.Data as string;
                            if (data != null)
                            {
                                writer.WriteAttributeString(ResourceStrings.bN(), ResourceStrings.bn(), null, data);
                            }
                        }
                        // Items recurse through WriteValue, so nested structures, arrays and
                        // qualified values are written the same way as at property level.
                        WriteValue(writer, item, namespaces);
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }
        }

        private static void WriteFields(XmlWriter writer, ImGearMetadataTree structure, string prefix, string uri, NamespaceEntryList namespaces)
        {
            for (int index = 0; index < structure.Children.Count; index++)
            {
                // Both tag 7, from parsed fields, and 0x10, from fields moved into a qualifier
                // group, are written; namespace entries and other children are skipped.
                if (((structure.Children[index].Tag == 7) || (structure.Children[index].Tag == 0x10)) && (structure.Children[index] is ImGearMetadataTree))
                {
                    WriteProperty(writer, structure.Children[index] as ImGearMetadataTree, prefix, uri, namespaces);
                }
            }
        }

        internal static string FindPrefixForUri(ImGearMetadataTree schema, string uri)
        {
            string prefix = null;
            for (int index = 0; index < schema.Children.Count; index++)
            {
                if (schema.Children[index].Tag == 3 && schema.Children[index] is ImGearMetadataTree)
                {
                    ImGearMetadataTree entry = (ImGearMetadataTree)schema.Children[index];
                    ImGearMetadataLeaf leaf = entry.Children.A(ImGearXMPTagIDs.URI);
                    // Takes the first tag-3 entry whose URI leaf matches; if that entry has no
                    // prefix leaf, the search stops and returns null instead of trying later
                    // entries.
                    if ((leaf.Data as string) == uri)
                    {
                        leaf = entry.Children.A(ImGearXMPTagIDs.Prefix);
                        if (leaf == null)
                        {
                            break;
                        }
                        prefix = leaf.Data as string;
                        break;
                    }
                }
            }
            return prefix;
        }

        private static ImGearMetadataTree FindJpegXmpNode(ImGearMetadataHead head)
        {
            ImGearMetadataTree result = null;
            ImGearMetadataTree root = head.Child as ImGearMetadataTree;
            if (root != null)
            {
                foreach (ImGearMetadataNode node in root.Children)
                {
                    // Several segments tagged 0xffe1 may exist; the first one holding a child
                    // found for ImGearJPEGTagIDs.XMP wins and the rest are passed over.
                    if ((node.Tag == 0xffe1) && node is ImGearMetadataTree)
                    {
                        result = ((ImGearMetadataTree)node).Children.a(ImGearJPEGTagIDs.XMP);
                        if (result != null)
                        {
                            break;
                        }
                    }
                }
            }
            return result;
        }

        private static ImGearMetadataTree FindPngXmpExtension(ImGearMetadataTree extension)
        {
            return FindXmpApplicationExtension(extension, ImGearPNGTagIDs.GIFX_APP_ID, ImGearPNGTagIDs.GIFX_AUTHENTICATION, ImGearPNGTagIDs.XMP);
        }

        private static ImGearMetadataTree FindXmpApplicationExtension(ImGearMetadataTree extension, Enum idTag, Enum authTag, Enum xmpTag)
        {
            ImGearMetadataTree result = null;
            ImGearMetadataLeaf idLeaf = extension.Children.A(idTag);
            // Every condition must hold: the identifier leaf is STRING-typed string data equal to
            // bO(), and the authentication leaf is UINT8-typed byte[] data of exactly three bytes
            // equal to the values compared below. SetGifXmp writes the same identifier and bytes,
            // so extensions it creates are found again here.
            if ((idLeaf != null) && (idLeaf.NativeType is ImGearNativeDataTypes) && ((ImGearNativeDataTypes)idLeaf.NativeType == ImGearNativeDataTypes.STRING) && (idLeaf.Data is string) && ((string)idLeaf.Data == ResourceStrings.bO()))
            {
                ImGearMetadataLeaf authLeaf = extension.Children.A(authTag);
                if ((authLeaf != null) && (authLeaf.NativeType is ImGearNativeDataTypes) && ((ImGearNativeDataTypes)authLeaf.NativeType == ImGearNativeDataTypes.UINT8) && (authLeaf.Data is byte[]))
                {
                    byte[] authCode = (byte[])authLeaf.Data;
                    if ((authCode.Length == 3) && (authCode[0] == 0x58) && (authCode[1] == 0x4d) && (authCode[2] == 80))
                    {
                        result = extension.Children.a(xmpTag);
                    }
                }
            }
            return result;
        }

        private static ImGearMetadataTree FindPngXmpNode(ImGearMetadataHead head)
        {
            ImGearMetadataTree result = null;
            ImGearMetadataTree root = head.Child as ImGearMetadataTree;
            if ((root != null) && (root.Format == ImGearMetadataFormats.PNG))
            {
                foreach (ImGearMetadataNode node in root.Children)
                {
                    if (node is ImGearMetadataTree)
                    {
                        // Chunks tagged 0x69545874 are searched directly for the XMP child, while
                        // chunks tagged 0x67494678 go through the application-extension check; the
                        // first match of either kind, in child order, is returned.
                        if (node.Tag == 0x69545874)
                        {
                            result = ((ImGearMetadataTree)node).Children.a(ImGearPNGTagIDs.XMP);
                            if (result == null)
                            {
                                continue;
                            }
                            break;
                        }
                        if (node.Tag == 0x67494678)
                        {
                            result = FindPngXmpExtension((ImGearMetadataTree)node);
                            if (result != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }

        internal static ImGearMetadataTree FindGifXmpNode(ImGearMetadataTree extension)
        {
            return FindXmpApplicationExtension(extension, ImGearGIFTagIDs.APP_IDENTIFIER, ImGearGIFTagIDs.APP_AUTH_CODE, ImGearGIFTagIDs.XMP);
        }

        private static ImGearMetadataTree FindGifXmpInHead(ImGearMetadataHead head)
        {
            ImGearMetadataTree result = null;
            ImGearMetadataTree root = head.Child as ImGearMetadataTree;
            if ((root != null) && (root.Format == ImGearMetadataFormats.GIF))
            {
                foreach (ImGearMetadataNode node in root.Children)
                {
                    // Extensions tagged 0xff are checked at the top level and also inside trees
                    // tagged 0xfff, one level down; the first match in child order is returned.
                    if ((node.Tag == 0xff) && (node is ImGearMetadataTree))
                    {
                        result = FindGifXmpNode((ImGearMetadataTree)node);
                    }
                    else if ((node.Tag == 0xfff) && (node is ImGearMetadataTree))
                    {
                        foreach (ImGearMetadataNode child in ((ImGearMetadataTree)node).Children)
                        {
                            if ((child.Tag == 0xff) && (child is ImGearMetadataTree))
                            {
                                result = FindGifXmpNode((ImGearMetadataTree)child);
                                if (result != null)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    if (result != null)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        private static ImGearMetadataTree FindChunkXmpNode(ImGearMetadataHead head, ImGearMetadataFormats format, int containerTag, int xmpTag)
        {
            ImGearMetadataTree result = null;
            ImGearMetadataTree root = head.Child as ImGearMetadataTree;
            // Returns null when the root has another format, so the SVG and WEBP callers never
            // match each other's trees even though both use the same tag numbers.
            if ((root != null) && (root.Format == format))
            {
                foreach (ImGearMetadataNode node in root.Children)
                {
                    if ((node is ImGearMetadataTree) && (node.Tag == containerTag))
                    {
                        ImGearMetadataTree container = (ImGearMetadataTree)node;
                        if (container != null)
                        {
                            result = container.Children.A(xmpTag);
                            if (result != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }

        private static ImGearMetadataTree FindSvgXmpNode(ImGearMetadataHead head)
        {
            return FindChunkXmpNode(head, ImGearMetadataFormats.SVG, 0x1c, 0x1f);
        }

        private static ImGearMetadataTree FindWebpXmpNode(ImGearMetadataHead head)
        {
            return FindChunkXmpNode(head, ImGearMetadataFormats.WEBP, 0x1c, 0x1f);
        }

        internal static ImGearMetadataTree FindXmpNode(ImGearMetadataHead head)
        {
            // A null head or a head without a root has no packet to find.
            if ((head == null) || (head.Child == null))
            {
                return null;
            }
            ImGearMetadataTree result = null;
            // TIF, PDF and PS are looked up with LookUpByPath and a single tag, PSD with a
            // three-tag path; JPG, PNG, GIF, SVG and WEBP need a scan of container nodes. BMP,
            // PCX, WMF and unlisted formats return null.
            switch (head.Child.Format)
            {
                case ImGearMetadataFormats.TIF:
                    result = head.LookUpByPath(new Enum[] { ImGearTIFTagIDs.XMP }) as ImGearMetadataTree;
                    break;

                case ImGearMetadataFormats.PDF:
                    result = head.LookUpByPath(new Enum[] { ImGearPDFTagIDs.XMP }) as ImGearMetadataTree;
                    break;

                case ImGearMetadataFormats.PS:
                    result = head.LookUpByPath(new Enum[] { ImGearPSTagIDs.XMP }) as ImGearMetadataTree;
                    break;

                case ImGearMetadataFormats.PSD:
                    result = head.LookUpByPath(new Enum[] { ImGearPSDTagIDs.PHOTOSHOP_RESOURCES, ImGearPSDTagIDs.XMP_DATA, ImGearPSDTagIDs.XMP }) as ImGearMetadataTree;
                    break;

                case ImGearMetadataFormats.JPG:
                    result = FindJpegXmpNode(head);
                    break;

                case ImGearMetadataFormats.PNG:
                    result = FindPngXmpNode(head);
                    break;

                case ImGearMetadataFormats.GIF:
                    result = FindGifXmpInHead(head);
                    break;

                case ImGearMetadataFormats.SVG:
                    result = FindSvgXmpNode(head);
                    break;

                case ImGearMetadataFormats.WEBP:
                    result = FindWebpXmpNode(head);
                    break;

                case ImGearMetadataFormats.BMP:
                    break;

                case ImGearMetadataFormats.PCX:
                    break;

                case ImGearMetadataFormats.WMF:
                    break;
            }
            return result;
        }

        private static void SetPngXmp(ImGearMetadataHead head, ImGearMetadataTree xmp)
        {
            // FindPngXmpNode returns the XMP node itself, so its parent is the chunk and its
            // grandparent the root, and the whole chunk is removed; only the first chunk found is
            // removed per call.
            ImGearMetadataTree chunk = FindPngXmpNode(head);
            if (((chunk != null) && (chunk.Parent != null)) && (chunk.Parent.Parent != null))
            {
                ((ImGearMetadataTree)chunk.Parent.Parent).Children.Remove(chunk.Parent);
            }
            // Passing null therefore only removes the existing packet.
            if (xmp == null)
            {
                return;
            }
            // A new chunk gets five leaves with fixed tags, a bo() string, the bytes 1 and 0 and
            // two string.Empty values, followed by the XMP node.
            chunk = new ImGearMetadataTree(ImGearMetadataFormats.PNG, 0x69545874);
            ((ImGearMetadataTree)head.Child).Children.Add(chunk);
            ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 1883789707, ResourceStrings.bo(), ImGearNativeDataTypes.STRING, false);
            chunk.Children.Add(leaf);
            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 1883789708, (byte)1, ImGearNativeDataTypes.UINT8, false);
            chunk.Children.Add(leaf);
            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 1883789709, (byte)0, ImGearNativeDataTypes.UINT8, false);
            chunk.Children.Add(leaf);
            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 1883789710, string.Empty, ImGearNativeDataTypes.STRING, false);
            chunk.Children.Add(leaf);
            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 1883789711, string.Empty, ImGearNativeDataTypes.STRING, false);
            chunk.Children.Add(leaf);
            // The caller's node itself is retagged, renamed and attached, not a copy, so it is
            // modified and becomes part of the head's tree.
            xmp.Format = ImGearMetadataFormats.PNG;
            xmp.Tag = 1883789757;
            xmp.Name = ResourceStrings.bP();
            chunk.Children.Add(xmp);
        }

        private static void SetGifXmp(ImGearMetadataHead head, ImGearMetadataTree xmp)
        {
            // As in SetPngXmp, the found node's parent is the extension that holds it, and that
            // whole extension is removed from its own parent.
            ImGearMetadataTree extension = FindGifXmpInHead(head);
            if (((extension != null) && (extension.Parent != null)) && (extension.Parent.Parent != null))
            {
                ((ImGearMetadataTree)extension.Parent.Parent).Children.Remove(extension.Parent);
            }
            if (xmp == null)
            {
                return;
            }
            // The new extension carries the identifier and three-byte authentication leaves that
            // FindXmpApplicationExtension requires, so a later FindXmpNode call finds this packet.
            extension = new ImGearMetadataTree(ImGearMetadataFormats.GIF, 0xff);
            ((ImGearMetadataTree)head.Child).Children.Add(extension);
            ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 0xff1, ResourceStrings.bO(), ImGearNativeDataTypes.STRING, true);
            extension.Children.Add(leaf);
            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.GIF, 0xff2, new byte[] { 0x58, 0x4d, 80 }, ImGearNativeDataTypes.UINT8, true);
            extension.Children.Add(leaf);
            xmp.Format = ImGearMetadataFormats.GIF;
            xmp.Tag = 0xff4;
            xmp.Name = ResourceStrings.bP();
            extension.Children.Add(xmp);
        }

        private static void SetChunkXmp(ImGearMetadataHead head, ImGearMetadataTree xmp, ImGearMetadataFormats format, int containerTag, int idTag, int xmpTag)
        {
            // The found node is the packet, so its parent container is removed from the root
            // before a new one is built.
            ImGearMetadataTree container = FindChunkXmpNode(head, format, containerTag, xmpTag);
            if (container != null)
            {
                ((ImGearMetadataTree)container.Parent.Parent).Children.Remove(container.Parent);
            }
            if (xmp == null)
            {
                return;
            }
            container = new ImGearMetadataTree(format, containerTag);
            ((ImGearMetadataTree)head.Child).Children.Add(container);
            // The new container holds ExtensionTrailer under idTag and then the caller's node,
            // retagged to xmpTag and renamed with bP().
            ImGearMetadataLeaf idLeaf = new ImGearMetadataLeaf(format, idTag, ExtensionTrailer, ImGearNativeDataTypes.UINT8, true);
            container.Children.Add(idLeaf);
            xmp.Format = format;
            xmp.Tag = xmpTag;
            xmp.Name = ResourceStrings.bP();
            container.Children.Add(xmp);
        }

        private static void SetSvgXmp(ImGearMetadataHead head, ImGearMetadataTree xmp)
        {
            // SVG and WEBP use the same tag numbers; only the format differs, and
            // FindChunkXmpNode's format check keeps the two apart.
            SetChunkXmp(head, xmp, ImGearMetadataFormats.SVG, 0x1c, 0x1d, 0x1f);
        }

        private static void SetWebpXmp(ImGearMetadataHead head, ImGearMetadataTree xmp)
        {
            SetChunkXmp(head, xmp, ImGearMetadataFormats.WEBP, 0x1c, 0x1d, 0x1f);
        }

        internal static void SetXmp(ImGearMetadataHead head, ImGearMetadataTree xmp)
        {
            // A head without a root is rejected with PARAMETER_HAS_INVALID_VALUE. For each
            // supported format the existing packet or its container is removed first and a
            // non-null xmp is then inserted, so passing null deletes the packet.
            if (head.Child == null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.aF());
            }
            ImGearMetadataTree root = (ImGearMetadataTree)head.Child;
            ImGearMetadataFormats format = head.Child.Format;
            switch (format)
            {
                case ImGearMetadataFormats.TIF:
                    // TIF, PDF and PS keep the packet as a root child with tags 700, 14 and 16;
                    // removing by tag clears the old one before the retagged node is added with
                    // AddOrdered.
                    root.Children.Remove(700);
                    if (xmp != null)
                    {
                        xmp.Format = ImGearMetadataFormats.TIF;
                        xmp.Tag = 700;
                        root.Children.AddOrdered(xmp);
                    }
                    return;

                case ImGearMetadataFormats.PDF:
                    root.Children.Remove(14);
                    if (xmp != null)
                    {
                        xmp.Format = ImGearMetadataFormats.PDF;
                        xmp.Tag = 14;
                        root.Children.AddOrdered(xmp);
                    }
                    return;

                case ImGearMetadataFormats.PS:
                    root.Children.Remove(16);
                    if (xmp != null)
                    {
                        xmp.Format = ImGearMetadataFormats.PS;
                        xmp.Tag = 16;
                        root.Children.AddOrdered(xmp);
                    }
                    return;

                case ImGearMetadataFormats.PSD:
                {
                    // PSD keeps the packet under tag 2200 in the node returned by GetOrCreateNode
                    // for the resources path, whose second key carries the bP() name.
                    ImGearMetadataTree resources = root.GetOrCreateNode(new MetadataKey[] { new MetadataKey(ImGearMetadataFormats.PSD, ImGearPSDTagIDs.PHOTOSHOP_RESOURCES), new MetadataKey(ImGearMetadataFormats.PSD, ImGearPSDTagIDs.XMP_DATA, ResourceStrings.bP()) });
                    resources.Children.Remove(2200);
                    if (xmp != null)
                    {
                        xmp.Format = ImGearMetadataFormats.PSD;
                        xmp.Tag = 2200;
                        resources.Children.AddOrdered(xmp);
                    }
                    return;
                }

                case ImGearMetadataFormats.JPG:
                {
                    ImGearMetadataTree jpegRoot = head.Child as ImGearMetadataTree;
                    ImGearMetadataTree existing = null;
                    // The first 0xffe1 segment holding an XMP child is removed as a whole,
                    // together with anything else stored in that segment.
                    for (int index = 0; index < jpegRoot.Children.Count; index++)
                    {
                        if ((jpegRoot.Children[index].Tag == 0xffe1) && (jpegRoot.Children[index] is ImGearMetadataTree))
                        {
                            ImGearMetadataTree segment = jpegRoot.Children[index] as ImGearMetadataTree;
                            if (segment.Children.a(ImGearJPEGTagIDs.XMP) != null)
                            {
                                existing = segment;
                                break;
                            }
                        }
                    }
                    if (existing != null)
                    {
                        root.Children.Remove(existing);
                    }
                    if (xmp != null)
                    {
                        // The new segment holds an identifier leaf (tag 0x188) with the bp()
                        // string and then the caller's node, retagged to 0x18b.
                        ImGearMetadataTree newSegment = new ImGearMetadataTree(ImGearMetadataFormats.JPG, 0xffe1);
                        root.Children.AddOrdered(newSegment);
                        string data = ResourceStrings.bp();
                        ImGearMetadataLeaf identifierLeaf = new ImGearMetadataLeaf(ImGearMetadataFormats.JPG, 0x188, data, ImGearNativeDataTypes.STRING, true);
                        newSegment.Children.Add(identifierLeaf);
                        xmp.Format = ImGearMetadataFormats.JPG;
                        xmp.Tag = 0x18b;
                        newSegment.Children.AddOrdered(xmp);
                    }
                    return;
                }

                case ImGearMetadataFormats.PNG:
                    SetPngXmp(head, xmp);
                    return;

                case ImGearMetadataFormats.GIF:
                    SetGifXmp(head, xmp);
                    return;

                case ImGearMetadataFormats.SVG:
                    SetSvgXmp(head, xmp);
                    return;

                case ImGearMetadataFormats.WEBP:
                    SetWebpXmp(head, xmp);
                    return;

                // These formats take no packet; the head is left unchanged.
                case ImGearMetadataFormats.BMP:
                case ImGearMetadataFormats.PCX:
                case ImGearMetadataFormats.WMF:
                    return;
            }
        }

        internal static void RemoveProperty(ImGearMetadataTree properties, string prefix, string name)
        {
            // The full name is built with the bQ() format string from prefix and name, the same
            // way SetPropertyValue and SetPropertyArray build it, so all three address the same
            // node.
            string fullName = string.Format(ResourceStrings.bQ(), prefix, name);
            properties.Children.Remove(fullName);
        }

        internal static void SetPropertyValue(ImGearMetadataTree properties, string prefix, string name, string value)
        {
            string fullName = string.Format(ResourceStrings.bQ(), prefix, name);
            // An existing property is reused and a missing one is created as a tag-7 tree under
            // the given properties node.
            ImGearMetadataTree property = properties.Children.A(fullName);
            if (property == null)
            {
                property = new ImGearMetadataTree(ImGearMetadataFormats.XMP, 7, fullName);
                properties.Children.Add(property);
            }
            property.Children.A(new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, 8, value, ImGearNativeDataTypes.STRING, false));
        }

        internal static void SetPropertyArray(ImGearMetadataTree properties, string prefix, string name, Array values, ImGearXMPTagIDs arrayType)
        {
            string fullName = string.Format(ResourceStrings.bQ(), prefix, name);
            ImGearMetadataTree property = properties.Children.A(fullName);
            if (property == null)
            {
                property = new ImGearMetadataTree(ImGearMetadataFormats.XMP, 7, fullName);
                properties.Children.Add(property);
            }
            // Earlier content is cleared, so the property ends up holding only the new array.
            // Example: values {8, 8, 8} with Seq give an array tree tagged (int)Seq with three
            // tag-12 items, each holding a value leaf "8".
            property.Children.Clear();
            ImGearMetadataTree array = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)arrayType);
            property.Children.Add(array);
            for (int index = 0; index < values.Length; index++)
            {
                ImGearMetadataTree item = new ImGearMetadataTree(ImGearMetadataFormats.XMP, 12);
                array.Children.Add(item);
                item.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, 8, values.GetValue(index).ToString(), ImGearNativeDataTypes.STRING, false));
            }
        }

        internal static void CopyLeafValue(ImGearMetadataTree source, ImGearMetadataTree properties, Enum tag, string prefix, string name)
        {
            ImGearMetadataLeaf leaf = source.Children.A(tag);
            // A missing leaf or null data removes the property so it does not keep a value the
            // source lacks; otherwise Data.ToString() is stored, so an int 1024 becomes "1024".
            if ((leaf == null) || (leaf.Data == null))
            {
                RemoveProperty(properties, prefix, name);
            }
            else
            {
                SetPropertyValue(properties, prefix, name, leaf.Data.ToString());
            }
        }

        internal static void CopyLeafArray(ImGearMetadataTree source, ImGearMetadataTree properties, Enum tag, string prefix, string name, ImGearXMPTagIDs arrayType)
        {
            ImGearMetadataLeaf leaf = source.Children.A(tag);
            // Data that is not an Array also removes the property, even when the leaf itself
            // exists.
            if ((leaf == null) || !(leaf.Data is Array))
            {
                RemoveProperty(properties, prefix, name);
            }
            else
            {
                SetPropertyArray(properties, prefix, name, leaf.Data as Array, arrayType);
            }
        }

        internal static void SetMimeType(ImGearMetadataTree xmp, ImGearFormats format)
        {
            ImGearMetadataLeaf leaf = xmp.Children.LookUpLeaf(new string[] { ResourceStrings.bq(), ResourceStrings.bR(), ResourceStrings.br(), ResourceStrings.bS() });
            // Only an existing leaf found along the four-name path is updated; a missing leaf is
            // not created. When the filter has no MIME type, the j() string is stored instead.
            if (leaf != null)
            {
                string mimeType = ImGearFileFormats.Filters.Get(format).MIMEType;
                leaf.Data = (mimeType != null) ? mimeType : ResourceStrings.j();
            }
        }

        internal static void SetMimeTypeFromHead(ImGearMetadataTree xmp, ImGearMetadataHead head)
        {
            if ((head != null) && (head.Child != null))
            {
                ImGearFormats format = ImGearFormats.UNKNOWN;
                switch (head.Child.Format)
                {
                    case ImGearMetadataFormats.TIF:
                        format = ImGearFormats.TIF;
                        break;

                    case ImGearMetadataFormats.JPG:
                        format = ImGearFormats.JPG;
                        break;

                    case ImGearMetadataFormats.PNG:
                        format = ImGearFormats.PNG;
                        break;

                    case ImGearMetadataFormats.GIF:
                        format = ImGearFormats.GIF;
                        break;

                    case ImGearMetadataFormats.PDF:
                        format = ImGearFormats.PDF;
                        break;

                    case ImGearMetadataFormats.PS:
                        format = ImGearFormats.PS;
                        break;

                    case ImGearMetadataFormats.PSD:
                        format = ImGearFormats.PSD;
                        break;

                    case ImGearMetadataFormats.SVG:
                        format = ImGearFormats.SVG;
                        break;

                    case ImGearMetadataFormats.WEBP:
                        format = ImGearFormats.WEBP;
                        break;

                    case ImGearMetadataFormats.BMP:
                    case ImGearMetadataFormats.PCX:
                    case ImGearMetadataFormats.WMF:
                        break;
                }
                // BMP, PCX, WMF and unlisted formats keep ImGearFormats.UNKNOWN; the comparison
                // with 0 decides whether SetMimeType runs at all.
                if (format != 0)
                {
                    SetMimeType(xmp, format);
                }
            }
        }

        internal static void SetTiffProperties(ImGearMetadataTree xmp, ImGearMetadataTree tiff)
        {
            // Works only on an existing schema named by bs() that already has a properties node;
            // nothing is created. Each of the twelve copies sets or removes one property, ten as
            // single values and two as sequences.
            ImGearMetadataTree schema = xmp.Children.A(ResourceStrings.bs());
            if (schema != null)
            {
                ImGearMetadataTree properties = schema.Children.a(ImGearXMPTagIDs.Properties);
                if (properties != null)
                {
                    CopyLeafValue(tiff, properties, ImGearTIFTagIDs.IMAGE_WIDTH, ResourceStrings.bT(), ResourceStrings.bt());
                    CopyLeafValue(tiff, properties, ImGearTIFTagIDs.IMAGE_HEIGHT, ResourceStrings.bT(), ResourceStrings.bU());
                    CopyLeafArray(tiff, properties, ImGearTIFTagIDs.BITS_PER_SAMPLE, ResourceStrings.bT(), ResourceStrings.bu(), ImGearXMPTagIDs.Seq);
                    CopyLeafValue(tiff, properties, ImGearTIFTagIDs.COMPRESSION, ResourceStrings.bT(), ResourceStrings.bV());
                    CopyLeafValue(tiff, properties, ImGearTIFTagIDs.PHOTO_INTERP, ResourceStrings.bT(), ResourceStrings.bv());
                    CopyLeafValue(tiff, properties, ImGearTIFTagIDs.SAMPLES_PER_PIXEL, ResourceStrings.bT(), ResourceStrings.bW());
                    CopyLeafValue(tiff, properties, ImGearTIFTagIDs.PLANAR_CONFIG, ResourceStrings.bT(), ResourceStrings.bw());
                    CopyLeafValue(tiff, properties, ImGearTIFTagIDs.X_RES, ResourceStrings.bT(), ResourceStrings.bX());
                    CopyLeafValue(tiff, properties, ImGearTIFTagIDs.Y_RES, ResourceStrings.bT(), ResourceStrings.bx());
                    CopyLeafValue(tiff, properties, ImGearTIFTagIDs.RES_UNIT, ResourceStrings.bT(), ResourceStrings.bY());
                    CopyLeafArray(tiff, properties, ImGearTIFTagIDs.YCBCR_SUBSAMPLING, ResourceStrings.bT(), ResourceStrings.by(), ImGearXMPTagIDs.Seq);
                    CopyLeafValue(tiff, properties, ImGearTIFTagIDs.YCBCR_POS, ResourceStrings.bT(), ResourceStrings.bZ());
                }
            }
        }

        internal static void ApplyTiffFromHead(ImGearMetadataTree xmp, ImGearMetadataHead head)
        {
            // Only a root in TIF format that is a tree is used as the source.
            if (((head != null) && (head.Child != null)) && ((head.Child.Format == ImGearMetadataFormats.TIF) && (head.Child is ImGearMetadataTree)))
            {
                SetTiffProperties(xmp, (ImGearMetadataTree)head.Child);
            }
        }

        internal static void SetExifProperties(ImGearMetadataTree xmp, ImGearMetadataTree exif)
        {
            // Same rule as SetTiffProperties for the schema named by bz(): four copies, three
            // single values and one sequence, applied only when schema and properties node already
            // exist.
            ImGearMetadataTree schema = xmp.Children.A(ResourceStrings.bz());
            if (schema != null)
            {
                ImGearMetadataTree properties = schema.Children.a(ImGearXMPTagIDs.Properties);
                if (properties != null)
                {
                    CopyLeafValue(exif, properties, ImGearEXIFTagIDs.COLORSPACE, ResourceStrings.CA(), ResourceStrings.Ca());
                    CopyLeafValue(exif, properties, ImGearEXIFTagIDs.PIXELXDIMENSION, ResourceStrings.CA(), ResourceStrings.CB());
                    CopyLeafValue(exif, properties, ImGearEXIFTagIDs.PIXELYDIMENSION, ResourceStrings.CA(), ResourceStrings.Cb());
                    CopyLeafArray(exif, properties, ImGearEXIFTagIDs.COMPONENTCONFIGURATION, ResourceStrings.CA(), ResourceStrings.CC(), ImGearXMPTagIDs.Seq);
                }
            }
        }

        internal static void ApplyExifFromHead(ImGearMetadataTree xmp, ImGearMetadataHead head)
        {
            // The tree returned by TiffMetadataWriter.GetTiffTree is the source for the copies;
            // nothing happens when it is null.
            ImGearMetadataTree tiff = TiffMetadataWriter.GetTiffTree(head);
            if (tiff != null)
            {
                SetExifProperties(xmp, tiff);
            }
        }

        private static void SetTiffPageProperties(ImGearMetadataTree xmp, ImGearPage page, ConversionContext context)
        {
            ImGearMetadataTree schema = xmp.Children.A(ResourceStrings.bs());
            if (schema != null)
            {
                ImGearMetadataTree properties = schema.Children.a(ImGearXMPTagIDs.Properties);
                // Unlike SetTiffProperties, a missing properties node is created here, and
                // existing properties are cleared so that only the five values below remain.
                if (properties == null)
                {
                    properties = new ImGearMetadataTree(ImGearMetadataFormats.XMP, 6);
                    schema.Children.Add(properties);
                }
                properties.Children.Clear();
                SetPropertyValue(properties, ResourceStrings.bT(), ResourceStrings.bt(), page.DIB.Width.ToString());
                SetPropertyValue(properties, ResourceStrings.bT(), ResourceStrings.Cc(), page.DIB.Height.ToString());
                // Example: context.Depths {8, 8, 8} gives a three-item sequence of "8" and a
                // samples count of "3"; the last property is always the string "8".
                SetPropertyArray(properties, ResourceStrings.bT(), ResourceStrings.bu(), context.Depths, ImGearXMPTagIDs.Seq);
                SetPropertyValue(properties, ResourceStrings.bT(), ResourceStrings.bW(), context.Depths.Length.ToString());
                SetPropertyValue(properties, ResourceStrings.bT(), ResourceStrings.bV(), 8.ToString());
            }
        }

        private static void SetExifPageProperties(ImGearMetadataTree xmp, ImGearPage page)
        {
            ImGearMetadataTree schema = xmp.Children.A(ResourceStrings.bz());
            if (schema != null)
            {
                ImGearMetadataTree properties = schema.Children.a(ImGearXMPTagIDs.Properties);
                if (properties == null)
                {
                    properties = new ImGearMetadataTree(ImGearMetadataFormats.XMP, 6);
                    schema.Children.Add(properties);
                }
                // Earlier properties are cleared, so only width and height remain in this schema.
                properties.Children.Clear();
                SetPropertyValue(properties, ResourceStrings.CA(), ResourceStrings.CB(), page.DIB.Width.ToString());
                SetPropertyValue(properties, ResourceStrings.CA(), ResourceStrings.Cb(), page.DIB.Height.ToString());
            }
        }

        internal static void ApplyPageProperties(ImGearMetadataTree xmp, ImGearPage page, ConversionContext context)
        {
            // Each schema is rewritten on its own; a missing schema is skipped without affecting
            // the other.
            SetTiffPageProperties(xmp, page, context);
            SetExifPageProperties(xmp, page);
        }

        /// <summary>
        /// The default value has null Prefix and Uri, which GetNamespaceEntry returns for
        /// incomplete entries; as a struct it is compared by field values, which List.Remove relies
        /// on.
        /// </summary>
        private struct NamespaceEntry
        {
            public string Prefix;
            public string Uri;
            public NamespaceEntry(string prefix, string uri)
            {
                this.Prefix = prefix;
                this.Uri = uri;
            }
        }

        private class NamespaceEntryList : List<NamespaceEntry>
        {
            public NamespaceEntryList()
            {
            }

            /// <summary>
            /// Linear search returning the first match, so when a prefix is mapped twice the entry
            /// added earlier wins. An unmapped prefix gives null, and so does a null prefix,
            /// because every entry added to these lists has a non-null Prefix.
            /// </summary>
            public string GetUriForPrefix(string prefix)
            {
                string uri = null;
                for (int index = 0; index < base.Count; index++)
                {
                    if (base[index].Prefix == prefix)
                    {
                        uri = base[index].Uri;
                        break;
                    }
                }
                return uri;
            }

            public NamespaceEntryList Duplicate()
            {
                // Entries are structs, so the copy holds independent values, and adding to or
                // removing from the copy leaves the original list unchanged.
                NamespaceEntryList copy = new NamespaceEntryList();
                foreach (NamespaceEntry entry in this)
                {
                    copy.Add(entry);
                }
                return copy;
            }
        }
    }
}
