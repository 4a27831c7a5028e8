/*
 * Reads and writes the XMP properties of one schema inside a generic metadata tree, converting
 * between typed XMP values and the string leaves the tree stores. Each property sits under a
 * Properties node of the root. It is keyed by a prefix and name formatted through
 * PropertyKeyFormat, and its text sits in a Value leaf. Arrays add a Bag, Seq or Alt child that
 * holds tag-12 item trees, and structures add a Struct child of keyed field nodes. The typed
 * accessors resolve the schema prefix with ResolveNamespace and pass plain strings down to the raw
 * Get and Set methods, which do all the tree work.
 */
using System;
using System.Globalization;
using App.ByteConversion;
using ImageGear.Core;
using Palettes;
using Resources;

namespace ImageGear.Formats.XMP
{
    /// <summary>
    /// Subclasses bind these accessors to one schema through NamespacePrefix and NamespaceUri; the
    /// tree handed to the base is the root that every method here reaches through GetRootTree.
    /// </summary>
    public abstract class ImGearXMPFormatMetadata : ImGearFormatMetadata
    {
        /// <summary>
        /// Prefix of the schema; the typed accessors pass it as the default namespace, and the
        /// parameterless constructor uses it as the root's Name and in the first namespace
        /// declaration.
        /// </summary>
        internal abstract string NamespacePrefix();

        /// <summary>
        /// URI of the schema; ResolveNamespace falls back to the prefix the document declares for
        /// it when the own prefix is asked for and not found as a URI.
        /// </summary>
        internal abstract string NamespaceUri();

        /// <summary>
        /// Looks up the prefix that the document declares for the given URI. If there is none and
        /// the argument equals this schema's own prefix, it returns the prefix declared for this
        /// schema's URI, or the argument itself. Any other unknown argument yields null.
        /// </summary>
        internal string ResolveNamespace(string ns) => XmpCodec.FindPrefixForUri(GetRootTree(), ns) ?? (ns != NamespacePrefix() ? null : XmpCodec.FindPrefixForUri(GetRootTree(), NamespaceUri()) ?? ns);

        /// <summary>
        /// Wraps a tree that already exists without adding the namespace declaration that the
        /// parameterless constructor builds.
        /// </summary>
        internal ImGearXMPFormatMetadata(ImGearMetadataTree tree) : base(tree)
        {
        }

        /// <summary>
        /// Returns null when the Properties node, the keyed property or its Value leaf is missing,
        /// or when the leaf data is not a string.
        /// </summary>
        internal string GetPropertyValue(string prefix, string name) => FindPropertyNode(prefix, name)?.Children.FindLeaf(ImGearXMPTagIDs.Value)?.Data as string;

        /// <summary>
        /// Stores one simple value; a null value deletes the whole property node, together with any
        /// array or Struct children it had.
        /// </summary>
        internal void SetPropertyValue(string prefix, string name, string value)
        {
            // The key must be built exactly as FindPropertyNode builds it, or a written value
            // cannot be found again.
            var key = string.Format(ResourceStrings.PropertyKeyFormat(), prefix, name);
            // The Properties node is created even when value is null and there is nothing to
            // remove.
            var properties = GetRootTree().GetOrCreateNode(new[] { new MetadataKey(ImGearMetadataFormats.XMP, ImGearXMPTagIDs.Properties) });
            if (value == null)
            {
                properties.Children.Remove(key);
                return;
            }
            // An existing property node with this key is reused, so its other children stay where
            // they are.
            var property = properties.GetOrCreateNode(new[] { new MetadataKey(ImGearMetadataFormats.XMP, ImGearXMPTagIDs.Property, key) });
            var leaf = property.Children.FindLeaf(ImGearXMPTagIDs.Value);
            // Only the Value leaf changes: a missing one is inserted with AddOrdered, an existing
            // one is updated in place, so setting the same property twice never adds a second
            // leaf.
            if (leaf == null)
            {
                leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.Value, string.Copy(value), ImGearNativeDataTypes.STRING, false);
                property.Children.AddOrdered(leaf);
            }
            else
                leaf.Data = string.Copy(value);
        }

        /// <summary>
        /// Returns the Value text of each item in the arrayType child, in tree order; null if the
        /// property or that kind of array is absent, so asking for Seq on a property stored as Bag
        /// yields null.
        /// </summary>
        internal string[] GetArrayValues(string prefix, ImGearXMPTagIDs arrayType, string name)
        {
            var property = FindPropertyNode(prefix, name);
            if (property == null)
                return null;
            var items = property.Children.FindTree(arrayType);
            if (items == null)
                return null;
            // One slot per item; an item without a Value leaf keeps a null slot, so three items
            // where the second lacks a Value give {a, null, c}.
            var strArray = new string[items.Children.Count];
            for (var index = 0; index < items.Children.Count; ++index)
            {
                var leaf = (items.Children[index] as ImGearMetadataTree).Children.FindLeaf(ImGearXMPTagIDs.Value);
                if (leaf != null)
                    strArray[index] = string.Copy(leaf.Data as string);
            }
            return strArray;
        }

        /// <summary>
        /// Replaces the whole array of the given kind with one item per string; a null array
        /// removes the property.
        /// </summary>
        internal void SetArrayValues(string prefix, ImGearXMPTagIDs arrayType, string name, string[] values)
        {
            var key = string.Format(ResourceStrings.PropertyKeyFormat(), prefix, name);
            var properties = GetRootTree().GetOrCreateNode(new[] { new MetadataKey(ImGearMetadataFormats.XMP, ImGearXMPTagIDs.Properties) });
            if (values == null)
            {
                properties.Children.Remove(key);
                return;
            }
            var property = properties.GetOrCreateNode(new[] { new MetadataKey(ImGearMetadataFormats.XMP, ImGearXMPTagIDs.Property, key) });
            // Dropping the old array child first stops a property from holding two arrays of the
            // same kind; arrays of other kinds under it are left alone.
            property.Children.Remove((int)arrayType);
            var items = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)arrayType);
            property.Children.Add(items);
            // An empty values array still leaves an empty array child, which GetArrayValues reads
            // back as a zero-length array and not as null.
            for (var index = 0; index < values.Length; ++index)
            {
                // Each entry gets its own tag-12 item tree with a single Value leaf, the shape
                // that GetArrayValues and FillStructArray walk.
                var item = new ImGearMetadataTree(ImGearMetadataFormats.XMP, 12);
                items.Children.Add(item);
                // string.Copy throws on null, so every element of values must be non-null.
                var node = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.Value, string.Copy(values[index]), ImGearNativeDataTypes.STRING, false);
                item.Children.Add(node);
            }
        }

        /// <summary>
        /// Reads an Alt array whose items may carry a Lang leaf next to the Value leaf; a missing
        /// leaf leaves that member of the item unset.
        /// </summary>
        internal LangAltItem[] GetLangAltValues(string prefix, string name)
        {
            var property = FindPropertyNode(prefix, name);
            if (property == null)
                return null;
            var items = property.Children.FindTree(ImGearXMPTagIDs.Alt);
            if (items == null)
                return null;
            var altItems = new LangAltItem[items.Children.Count];
            for (var index = 0; index < items.Children.Count; ++index)
            {
                var item = items.Children[index] as ImGearMetadataTree;
                var valueLeaf = item.Children.FindLeaf(ImGearXMPTagIDs.Value);
                if (valueLeaf != null)
                    altItems[index].Value = string.Copy(valueLeaf.Data as string);
                var langLeaf = item.Children.FindLeaf(ImGearXMPTagIDs.Lang);
                if (langLeaf != null)
                    altItems[index].Lang = string.Copy(langLeaf.Data as string);
            }
            return altItems;
        }

        /// <summary>
        /// Writes each entry as an Alt item holding a Lang leaf followed by a Value leaf; because
        /// of string.Copy, both Lang and Value of every entry must be non-null.
        /// </summary>
        internal void SetLangAltValues(string prefix, string name, LangAltItem[] values)
        {
            var key = string.Format(ResourceStrings.PropertyKeyFormat(), prefix, name);
            var properties = GetRootTree().GetOrCreateNode(new[] { new MetadataKey(ImGearMetadataFormats.XMP, ImGearXMPTagIDs.Properties) });
            if (values == null)
            {
                properties.Children.Remove(key);
                return;
            }
            var property = properties.GetOrCreateNode(new[] { new MetadataKey(ImGearMetadataFormats.XMP, ImGearXMPTagIDs.Property, key) });
            // As in SetArrayValues, only an existing Alt child is replaced.
            property.Children.Remove((int)ImGearXMPTagIDs.Alt);
            var items = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.Alt);
            property.Children.Add(items);
            for (var index = 0; index < values.Length; ++index)
            {
                var item = new ImGearMetadataTree(ImGearMetadataFormats.XMP, 12);
                items.Children.Add(item);
                var node1 = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.Lang, string.Copy(values[index].Lang), ImGearNativeDataTypes.STRING, false);
                item.Children.Add(node1);
                var node2 = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.Value, string.Copy(values[index].Value), ImGearNativeDataTypes.STRING, false);
                item.Children.Add(node2);
            }
        }

        /// <summary>
        /// The ByPrefix variants turn ns into the prefix under which the document stores the
        /// property before the key is built; ns may be a URI that the document declares, or the
        /// schema's own prefix.
        /// </summary>
        internal string GetPropertyValueByPrefix(string ns, string name)
        {
            var prefix = ResolveNamespace(ns);
            return GetPropertyValue(prefix, name);
        }

        /// <summary>
        /// If ResolveNamespace gives null, string.Format treats it as empty, so the key is built
        /// with an empty prefix.
        /// </summary>
        internal void SetPropertyValueByPrefix(string ns, string name, string value)
        {
            var prefix = ResolveNamespace(ns);
            SetPropertyValue(prefix, name, value);
        }

        internal string[] GetArrayValuesByPrefix(string ns, ImGearXMPTagIDs arrayType, string name)
        {
            var prefix = ResolveNamespace(ns);
            return GetArrayValues(prefix, arrayType, name);
        }

        internal void SetArrayValuesByPrefix(string ns, string name, ImGearXMPTagIDs arrayType, string[] values)
        {
            var prefix = ResolveNamespace(ns);
            SetArrayValues(prefix, arrayType, name, values);
        }

        internal LangAltItem[] GetLangAltValuesByPrefix(string ns, string name)
        {
            var prefix = ResolveNamespace(ns);
            return GetLangAltValues(prefix, name);
        }

        internal void SetLangAltValuesByPrefix(string ns, string name, LangAltItem[] values)
        {
            var prefix = ResolveNamespace(ns);
            SetLangAltValues(prefix, name, values);
        }

        /// <summary>
        /// Passes the raw text of this schema's property to ImGearXMPInteger.FromString, which
        /// decides how an absent value is represented.
        /// </summary>
        internal ImGearXMPInteger GetIntegerProperty(string name)
        {
            return ImGearXMPInteger.FromString(GetPropertyValueByPrefix(NamespacePrefix(), name));
        }

        /// <summary>
        /// Each typed setter writes its value as text, and a null wrapper removes the property.
        /// </summary>
        internal void SetIntegerProperty(string name, ImGearXMPInteger value)
        {
            var valueString = value == null ? null : value.Value.ToString();
            SetPropertyValueByPrefix(NamespacePrefix(), name, valueString);
        }

        internal ImGearXMPEnum<T> GetEnumProperty<T>(string name) where T : struct, IComparable, IFormattable, IConvertible
        {
            return ImGearXMPEnum<T>.FromString(GetPropertyValueByPrefix(NamespacePrefix(), name));
        }

        internal void SetEnumProperty<T>(string name, ImGearXMPEnum<T> value) where T : struct, IComparable, IFormattable, IConvertible
        {
            // Stores the enum's numeric value, not its name: a member whose value is 2 is written
            // as "2". Underlying values outside the int range make Convert.ToInt32 throw.
            var valueString = value == null ? null : Convert.ToInt32(value.Value).ToString();
            SetPropertyValueByPrefix(NamespacePrefix(), name, valueString);
        }

        internal ImGearXMPBoolean GetBooleanProperty(string name)
        {
            return ImGearXMPBoolean.FromString(GetPropertyValueByPrefix(NamespacePrefix(), name));
        }

        internal void SetBooleanProperty(string name, ImGearXMPBoolean value)
        {
            var valueString = value == null ? null : value.Value.ToString();
            SetPropertyValueByPrefix(NamespacePrefix(), name, valueString);
        }

        internal ImGearXMPReal GetRealProperty(string name)
        {
            return ImGearXMPReal.FromString(GetPropertyValueByPrefix(NamespacePrefix(), name));
        }

        internal void SetRealProperty(string name, ImGearXMPReal value)
        {
            // Invariant culture keeps the decimal separator a period whatever the current culture,
            // so 1.5 is written "1.5" and never "1,5".
            var valueString = value == null ? null : Convert.ToString(value.Value, CultureInfo.InvariantCulture);
            SetPropertyValueByPrefix(NamespacePrefix(), name, valueString);
        }

        internal ImGearXMPDate GetDateProperty(string name)
        {
            return ImGearXMPDate.FromString(GetPropertyValueByPrefix(NamespacePrefix(), name));
        }

        internal void SetDateProperty(string name, ImGearXMPDate value)
        {
            // Unlike the other setters, the text comes from the wrapper's own ToString and not
            // from its Value.
            var valueString = value == null ? null : value.ToString();
            SetPropertyValueByPrefix(NamespacePrefix(), name, valueString);
        }

        internal ImGearXMPRational GetRationalProperty(string name)
        {
            return ImGearXMPRational.FromString(GetPropertyValueByPrefix(NamespacePrefix(), name));
        }

        internal void SetRationalProperty(string name, ImGearXMPRational value)
        {
            var valueString = value == null ? null : value.Value.ToString();
            SetPropertyValueByPrefix(NamespacePrefix(), name, valueString);
        }

        internal ImGearXMPString GetStringProperty(string name)
        {
            return ImGearXMPString.FromString(GetPropertyValueByPrefix(NamespacePrefix(), name));
        }

        internal void SetStringProperty(string name, ImGearXMPString value)
        {
            var valueString = value == null ? null : value.Value.ToString();
            SetPropertyValueByPrefix(NamespacePrefix(), name, valueString);
        }

        /// <summary>
        /// Dimension fields use a namespace of their own. Their prefix is looked up by that
        /// namespace's URI, and the resource default prefix is used when the document declares
        /// none.
        /// </summary>
        internal ImGearXMPDimensions GetDimensionsProperty(string name)
        {
            var prefix = ResolveNamespace(NamespacePrefix());
            var dimensionsUri = ResourceStrings.DimensionsNamespaceUri();
            // The URI never equals the schema prefix, so ResolveNamespace returns the declared
            // prefix or null, and null triggers the default below.
            var dimensionsPrefix = ResolveNamespace(dimensionsUri);
            if (dimensionsPrefix == null)
                dimensionsPrefix = ResourceStrings.DimensionsPrefix();
            // Null when the property or its Struct child is missing.
            var fields = GetStructFields(prefix, name, dimensionsPrefix);
            return fields != null ? new ImGearXMPDimensions(fields) : null;
        }

        /// <summary>
        /// Rebuilds the property from scratch through SetStructValue; a null value still leaves the
        /// property in place with an empty Struct child.
        /// </summary>
        internal void SetDimensionsProperty(string name, ImGearXMPDimensions value)
        {
            var fields = value == null ? null : value.GetFields();
            var prefix = ResolveNamespace(NamespacePrefix());
            var dimensionsUri = ResourceStrings.DimensionsNamespaceUri();
            var dimensionsPrefix = ResolveNamespace(dimensionsUri);
            if (dimensionsPrefix == null)
                dimensionsPrefix = ResourceStrings.DimensionsPrefix();
            // The URI travels with the prefix so WriteStructFields can record the pairing on the
            // property node.
            SetStructValue(prefix, name, dimensionsPrefix, ResourceStrings.DimensionsNamespaceUri(), fields);
        }

        internal ImGearXMPBag<ImGearXMPString> GetStringBag(string name)
        {
            var strings = GetArrayValuesByPrefix(NamespacePrefix(), ImGearXMPTagIDs.Bag, name);
            return strings != null ? new ImGearXMPBag<ImGearXMPString>(strings) : null;
        }

        internal void SetStringBag(string name, ImGearXMPBag<ImGearXMPString> value)
        {
            var strings = value == null ? null : value.ToStrings();
            SetArrayValuesByPrefix(NamespacePrefix(), name, ImGearXMPTagIDs.Bag, strings);
        }

        internal ImGearXMPSeq<ImGearXMPString> GetStringSeq(string name)
        {
            var strArray = GetArrayValuesByPrefix(NamespacePrefix(), ImGearXMPTagIDs.Seq, name);
            return strArray != null ? new ImGearXMPSeq<ImGearXMPString>(strArray) : null;
        }

        /// <summary>
        /// Accepts either kind of array, trying Seq first; Bag contents, when used, are still
        /// wrapped as a Seq.
        /// </summary>
        internal ImGearXMPSeq<ImGearXMPString> GetStringSeqOrBag(string name)
        {
            var strings = GetArrayValuesByPrefix(NamespacePrefix(), ImGearXMPTagIDs.Seq, name) ?? GetArrayValuesByPrefix(NamespacePrefix(), ImGearXMPTagIDs.Bag, name);
            return strings != null ? new ImGearXMPSeq<ImGearXMPString>(strings) : null;
        }

        /// <summary>
        /// This overload takes string items and, like the other SetIntegerSeq overloads, writes
        /// them as a Seq; the element type of value picks the overload.
        /// </summary>
        internal void SetIntegerSeq(string name, ImGearXMPSeq<ImGearXMPString> value)
        {
            var p = value == null ? null : value.ToStrings();
            SetArrayValuesByPrefix(NamespacePrefix(), name, ImGearXMPTagIDs.Seq, p);
        }

        internal ImGearXMPSeq<ImGearXMPInteger> GetIntegerSeq(string name)
        {
            var strArray = GetArrayValuesByPrefix(NamespacePrefix(), ImGearXMPTagIDs.Seq, name);
            return strArray != null ? new ImGearXMPSeq<ImGearXMPInteger>(strArray) : null;
        }

        internal void SetIntegerSeq(string name, ImGearXMPSeq<ImGearXMPInteger> value)
        {
            var p = value == null ? null : value.ToStrings();
            SetArrayValuesByPrefix(NamespacePrefix(), name, ImGearXMPTagIDs.Seq, p);
        }

        internal ImGearXMPSeq<ImGearXMPRational> GetRationalSeq(string name)
        {
            var strArray = GetArrayValuesByPrefix(NamespacePrefix(), ImGearXMPTagIDs.Seq, name);
            return strArray != null ? new ImGearXMPSeq<ImGearXMPRational>(strArray) : null;
        }

        internal void SetIntegerSeq(string name, ImGearXMPSeq<ImGearXMPRational> value)
        {
            var p = value == null ? null : value.ToStrings();
            SetArrayValuesByPrefix(NamespacePrefix(), name, ImGearXMPTagIDs.Seq, p);
        }

        /// <summary>
        /// Reads the Alt items as plain strings and ignores any Lang leaves; GetLangAlt is the
        /// variant that keeps them.
        /// </summary>
        internal ImGearXMPAlt<ImGearXMPString> GetStringAlt(string name)
        {
            var strArray = GetArrayValuesByPrefix(NamespacePrefix(), ImGearXMPTagIDs.Alt, name);
            return strArray != null ? new ImGearXMPAlt<ImGearXMPString>(strArray) : null;
        }

        internal void SetStringAlt(string name, ImGearXMPAlt<ImGearXMPString> value)
        {
            var p = value == null ? null : value.ToStrings();
            SetArrayValuesByPrefix(NamespacePrefix(), name, ImGearXMPTagIDs.Alt, p);
        }

        internal ImGearXMPLangAlt GetLangAlt(string name)
        {
            var p1 = GetLangAltValuesByPrefix(NamespacePrefix(), name);
            return p1 != null ? new ImGearXMPLangAlt(p1) : null;
        }

        internal void SetLangAlt(string name, ImGearXMPLangAlt value)
        {
            var p1 = value == null ? null : value.ToItems();
            SetLangAltValuesByPrefix(NamespacePrefix(), name, p1);
        }

        /// <summary>
        /// Unlike the other getters, this always returns a collection, which is empty when the
        /// property or its array is absent.
        /// </summary>
        internal ImGearXMPSeq<T> GetStructSeq<T>(string name, string structUri) where T : ImGearXMPStructure, new()
        {
            var result = new ImGearXMPSeq<T>();
            FillStructArray<T>(result, ImGearXMPTagIDs.Seq, name, structUri);
            return result;
        }

        internal ImGearXMPBag<T> GetStructBag<T>(string name, string structUri) where T : ImGearXMPStructure, new()
        {
            var result = new ImGearXMPBag<T>();
            FillStructArray<T>(result, ImGearXMPTagIDs.Bag, name, structUri);
            return result;
        }

        /// <summary>
        /// Appends one T for each tag-12 item tree that has a Struct child; other children and
        /// items without a Struct are skipped.
        /// </summary>
        internal void FillStructArray<T>(
          ImGearXMPArray<T> result,
          ImGearXMPTagIDs arrayType,
          string name,
          string structUri)
          where T : ImGearXMPStructure, new()
        {
            var property = FindPropertyNode(ResolveNamespace(NamespacePrefix()), name);
            if (property == null)
                return;
            var items = property.Children.FindTree(arrayType);
            if (items == null)
                return;
            for (var index = 0; index < items.Children.Count; ++index)
            {
                if (items.Children[index].Tag == 12 && items.Children[index] is ImGearMetadataTree)
                {
                    var item = items.Children[index] as ImGearMetadataTree;
                    // The field prefix is looked up on each item separately, because
                    // WriteStructFields records the namespace entry on the item itself, so items
                    // may use different prefixes for the same URI.
                    var structPrefix = XmpCodec.FindPrefixForUri(item, structUri);
                    var structTree = item.Children.FindTree(ImGearXMPTagIDs.Struct);
                    if (structTree != null)
                    {
                        var @struct = ReadStruct<T>(structTree, structPrefix);
                        if (@struct != null)
                            result.Add(@struct);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a fresh T and hands it the fields as read, including any null slots from
        /// ReadStructFields.
        /// </summary>
        internal T ReadStruct<T>(ImGearMetadataTree structTree, string structPrefix) where T : ImGearXMPStructure, new()
        {
            var instance = new T();
            var fields = ReadStructFields(structTree, structPrefix);
            instance.SetFields(fields);
            return instance;
        }

        /// <summary>
        /// structPrefix matters only when writing; when reading, FillStructArray finds each item's
        /// prefix from structUri instead.
        /// </summary>
        internal void SetStructSeq<T>(string name, string structPrefix, string structUri, ImGearXMPSeq<T> value) where T : ImGearXMPStructure, new() => WriteStructArray<T>(ImGearXMPTagIDs.Seq, name, structPrefix, structUri, value);

        internal void SetStructBag<T>(string name, string structPrefix, string structUri, ImGearXMPBag<T> value) where T : ImGearXMPStructure, new() => WriteStructArray<T>(ImGearXMPTagIDs.Bag, name, structPrefix, structUri, value);

        /// <summary>
        /// Either removes the property, for a null value, or rebuilds its arrayType child with one
        /// item per structure, each carrying its own namespace entry and Struct node.
        /// </summary>
        internal void WriteStructArray<T>(
          ImGearXMPTagIDs arrayType,
          string name,
          string structPrefix,
          string structUri,
          ImGearXMPArray<T> value)
          where T : ImGearXMPStructure, new()
        {
            ImGearMetadataTree property = null;
            var prefix = ResolveNamespace(NamespacePrefix());
            var key = string.Format(ResourceStrings.PropertyKeyFormat(), prefix, name);
            if (value == null)
                RemoveProperty(key);
            else
                property = GetOrCreatePropertyNode(key);
            // property is null only in the removal branch, so this return ends the null case
            // before value.Count is read.
            if (property == null)
                return;
            property.Children.Remove((int)arrayType);
            var items = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)arrayType);
            property.Children.Add(items);
            for (var index = 0; index < value.Count; ++index)
            {
                var item = new ImGearMetadataTree(ImGearMetadataFormats.XMP, 12);
                items.Children.Add(item);
                var fields = value[index].GetFields();
                WriteStructFields(item, structPrefix, structUri, fields);
            }
        }

        /// <summary>
        /// Lookup only: nothing is created, so readers on an empty tree get null without adding
        /// nodes.
        /// </summary>
        internal ImGearMetadataTree FindPropertyNode(string prefix, string name)
        {
            var properties = GetRootTree().Children.FindTree(ImGearXMPTagIDs.Properties);
            if (properties == null)
                return null;
            var key = string.Format(ResourceStrings.PropertyKeyFormat(), prefix, name);
            return properties.Children.FindTree(key);
        }

        /// <summary>
        /// Creates both levels in one GetOrCreateNode path, the Properties node and then the keyed
        /// Property node, reusing either one if present.
        /// </summary>
        internal ImGearMetadataTree GetOrCreatePropertyNode(string key)
        {
            return GetRootTree().GetOrCreateNode(new[]
            {
                new MetadataKey(ImGearMetadataFormats.XMP, ImGearXMPTagIDs.Properties),
                new MetadataKey(ImGearMetadataFormats.XMP, ImGearXMPTagIDs.Property, key)
            });
        }

        /// <summary>
        /// Does nothing when there is no Properties node, unlike the setters, which create it
        /// first.
        /// </summary>
        internal void RemoveProperty(string key)
        {
            var properties = GetRootTree().Children.FindTree(ImGearXMPTagIDs.Properties);
            if (properties != null)
                properties.Children.Remove(key);
        }

        /// <summary>
        /// Reads a single struct-valued property; null if the property or its Struct child is
        /// absent.
        /// </summary>
        internal StructField[] GetStructFields(string prefix, string name, string structPrefix)
        {
            var property = FindPropertyNode(prefix, name);
            if (property == null)
                return null;
            var structTree = property.Children.FindTree(ImGearXMPTagIDs.Struct);
            return structTree != null ? ReadStructFields(structTree, structPrefix) : null;
        }

        /// <summary>
        /// Returns one slot per child of structTree. A slot stays null when the child is not a
        /// tree, when its name does not start with structPrefix, or when it has no Value leaf.
        /// </summary>
        internal StructField[] ReadStructFields(ImGearMetadataTree structTree, string structPrefix)
        {
            var fields = new StructField[structTree.Children.Count];
            for (var index = 0; index < structTree.Children.Count; ++index)
            {
                var field = structTree.Children[index] as ImGearMetadataTree;
                if (field != null && field.Name.StartsWith(structPrefix))
                {
                    // Skips the prefix plus one separator character: with a 5-character prefix,
                    // the field name starts at index 6.
                    var fieldName = field.Name.Substring(structPrefix.Length + 1);
                    var leaf = field.Children.FindLeaf(ImGearXMPTagIDs.Value);
                    if (leaf != null)
                        fields[index] = new StructField(fieldName, leaf.Data as string);
                }
            }
            return fields;
        }

        /// <summary>
        /// Replaces the property outright: any old node with the key is removed, a new Property
        /// node is added in order, and the fields are written beneath it with their namespace
        /// entry.
        /// </summary>
        internal void SetStructValue(
          string prefix,
          string name,
          string structPrefix,
          string structUri,
          StructField[] fields)
        {
            var key = string.Format(ResourceStrings.PropertyKeyFormat(), prefix, name);
            var properties = GetRootTree().GetOrCreateNode(new[] { new MetadataKey(ImGearMetadataFormats.XMP, ImGearXMPTagIDs.Properties) });
            // Removing first means no child of the old property, such as an array, survives the
            // write.
            properties.Children.Remove(key);
            var property = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.Property, key);
            properties.Children.AddOrdered(property);
            WriteStructFields(property, structPrefix, structUri, fields);
        }

        /// <summary>
        /// Records structPrefix for structUri on tree, then adds a Struct child with one keyed
        /// Property node per field, each holding a Value leaf.
        /// </summary>
        internal void WriteStructFields(
          ImGearMetadataTree tree,
          string structPrefix,
          string structUri,
          StructField[] fields)
        {
            XmpCodec.AddNamespaceEntry(tree, structPrefix, structUri);
            var structTree = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.Struct);
            tree.Children.Add(structTree);
            // A null field array still leaves the namespace entry and an empty Struct child
            // behind.
            if (fields == null)
                return;
            for (var index = 0; index < fields.Length; ++index)
            {
                // Field keys carry the struct prefix, which ReadStructFields relies on to select
                // and strip them.
                var key = string.Format(ResourceStrings.PropertyKeyFormat(), structPrefix, fields[index].Name);
                var field = new ImGearMetadataTree(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.Property, key);
                structTree.Children.Add(field);
                // Each field Value must be non-null, because string.Copy throws on null.
                var node = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, (int)ImGearXMPTagIDs.Value, string.Copy(fields[index].Value), ImGearNativeDataTypes.STRING, false);
                field.Children.Add(node);
            }
        }

        /// <summary>
        /// Builds a new, empty document for the schema: a root tree tagged 1 and named with the
        /// prefix, plus one tag-3 declaration subtree whose tag-4 leaf holds the URI and whose
        /// tag-5 leaf holds the prefix.
        /// </summary>
        protected ImGearXMPFormatMetadata()
          : base(new ImGearMetadataTree(ImGearMetadataFormats.XMP, 1))
        {
            // NamespacePrefix and NamespaceUri are virtual calls made while the object is still
            // being built, so overrides run before the derived constructor body and must not
            // depend on state that it sets.
            GetRootTree().Name = NamespacePrefix();
            var metadataTree = new ImGearMetadataTree(ImGearMetadataFormats.XMP, 3);
            GetRootTree().Children.Add(metadataTree);
            var node = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, 4, NamespaceUri(), ImGearNativeDataTypes.STRING, false);
            metadataTree.Children.Add(node);
            node = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, 5, NamespacePrefix(), ImGearNativeDataTypes.STRING, false);
            metadataTree.Children.Add(node);
        }

        /// <summary>
        /// Adds another declaration subtree of the same shape the constructor builds, inserted with
        /// AddOrdered; existing declarations for the same URI or prefix are not checked.
        /// </summary>
        internal void AddNamespaceDeclaration(string uri, string prefix)
        {
            var metadataTree = new ImGearMetadataTree(ImGearMetadataFormats.XMP, 3);
            GetRootTree().Children.AddOrdered(metadataTree);
            var node = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, 4, uri, ImGearNativeDataTypes.STRING, false);
            metadataTree.Children.Add(node);
            node = new ImGearMetadataLeaf(ImGearMetadataFormats.XMP, 5, prefix, ImGearNativeDataTypes.STRING, false);
            metadataTree.Children.Add(node);
        }
    }
}
