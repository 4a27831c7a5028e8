/*
 * Maps image metadata between WPF BitmapMetadata query trees and ImageGear metadata trees.
 * MetadataDefinition entries, held in MetadataConverter.Definitions, link a format name and query
 * path to an ImageGear format and tag. ReadMetadata walks every query of a block and adds leaves
 * or recursively filled subtrees to the target tree, then, for one specific format name, regroups
 * the tags by IPTC record. WriteMetadata reverses this: it first flattens such grouped trees in
 * place, then sets a query for each node that has a matching definition, recursing into nested
 * containers.
 */
namespace A {
    using System;
    using System.Collections.Generic;
    using System.Windows.Media.Imaging;
    using ImageGear.Core;
    using ImageGear.Formats;

    /// <summary>
    /// Describes one metadata item: the format name it belongs to, its numeric tag, its query path
    /// inside that format, the format of any nested block it holds, and whether its value is a
    /// blob.
    /// </summary>
    internal class MetadataDefinition
    {
        private string name;
        private string qualifiedName; // qualified name of this metadata

        private int tag;
		private string metadataFormat;
        private bool isBlob;
        private ImGearMetadataFormats dataFormat;

        public MetadataDefinition(ImGearMetadataFormats aDataFormat, int aTag, string aName, String aQualifiedName, String aMetFormat, bool aIsBlob)
        {
            this.tag = aTag;
            this.name = aName;
            this.qualifiedName = aQualifiedName;
            this.metadataFormat = aMetFormat;

            this.dataFormat = aDataFormat;
            this.isBlob = aIsBlob;
        }
        /// <summary>
        /// Same as the full constructor with isBlob set to false.
        /// </summary>
        public MetadataDefinition(ImGearMetadataFormats aDataFormat, int aTag, String aName, String aQualifiedName, String aMetFormat) :
            this(aDataFormat, aTag, aName, aQualifiedName, aMetFormat, false)
        {
        }

        /// <summary>
        /// The name of the metadata used in WPF
        /// </summary>
        public string AvalonName
        {
            get
            {
                return this.name;
            }
        }

        /// <summary>
        /// Format used in ImageGear
        /// </summary>
        public ImGearMetadataFormats ImageGearFormat
        {
            get
            {
                return this.dataFormat;
            }
        }

        /// <summary>
        /// Blob items are read like any other leaf, but WriteMetadata never sets a query for them.
        /// </summary>
        public bool IsBlob
        {
            get
            {
                return this.isBlob;
            }
        }

        /// <summary>
        /// Returns the stored path when it is not empty; otherwise it wraps the decimal tag between
        /// two fixed strings, the same two that ReadQuery strips to parse a tag back out of an
        /// unknown query.
        /// </summary>
        public string QualifiedName
        {
            get
            {
                if (this.qualifiedName != String.Empty)
                {
                    return this.qualifiedName;
                }

                return KLE.B(2176) + this.tag.ToString() + KLE.B(2195);
            }
        }

        public int TagType
        {
            get { return this.tag; }
        }

        /// <summary>
        /// Format given to the BitmapMetadata container created when a subtree is written; it is
        /// also passed down as the format name for that subtree's own lookups.
        /// </summary>
        public string MetadataFormat
        {
            get { return this.metadataFormat; }
        }
    }

    internal class MetadataConverter
    {
        /// <summary>
        /// Both FindDefinition overloads scan this list in order. While it is empty, every query
        /// read gets a generated definition and every node is skipped on write.
        /// </summary>
        internal List<MetadataDefinition> Definitions = new List<MetadataDefinition>();

        /// <summary>
        /// Nested blocks recurse through ReadQuery back into this method, so the grouping below
        /// runs once per block, after all of that block's queries are in its tree.
        /// </summary>
        public void ReadMetadata(BitmapMetadata metadata, ImGearMetadataTree tree)
        {
            foreach (String query in metadata)
            {
                ReadQuery(metadata, query, tree);
            }

            if (metadata.Format.CompareTo(KLE.B(2198)) == 0)
            {
                GroupIptcTags(tree);
            }
        }

        private void ReadQuery(BitmapMetadata metadata, String query, ImGearMetadataTree tree)
        {
            object value = metadata.GetQuery(query);

            // Queries with no value add nothing to the tree.
            if (value == null) return;

            MetadataDefinition definition = FindDefinition(metadata.Format, query);

            // Unknown queries still become nodes, with format 0 and a tag parsed from the query
            // when it contains the marker string, else tag 0. int.Parse throws if the text left
            // after stripping the two wrapper strings is not an integer.
            if (definition == null)
            {
                int tag16 = 0;
                if (query.Contains(KLE.B(2207)))
                {
                    tag16 = int.Parse(query.Replace(KLE.B(2176), "").Replace(KLE.B(2195), ""));
                }
                definition = new MetadataDefinition(0, tag16, "", "", "");
            }

            ImGearMetadataTree subTree;
            // A nested block becomes a subtree carrying the definition's format and tag; it is
            // filled recursively before it is attached.
            if (value is BitmapMetadata)
            {
                subTree = new ImGearMetadataTree(definition.ImageGearFormat, definition.TagType);
                ReadMetadata((BitmapMetadata)value, subTree);
                tree.Children.Add(subTree);
            }
            else
            {
                // The type is taken before a blob is unwrapped, so a blob is recorded as RAW_DATA
                // while the stored value becomes the blob's bytes.
                ImGearNativeDataTypes nativeType = GetNativeType(value);
                if (value is BitmapMetadataBlob)
                {
                    value = ((BitmapMetadataBlob)value).GetBlobValue();
                }

                int IX = tree.Children.Add(new ImGearMetadataLeaf(definition.ImageGearFormat, definition.TagType, value, nativeType, definition.IsBlob));
            }
        }

        /// <summary>
        /// Replaces the flat children with one IPTC_Record subtree per record, in the order records
        /// first appear, each holding clones of its nodes in their original order. Nodes whose
        /// format maps to no record are grouped under UNDEFINED.
        /// </summary>
        private void GroupIptcTags(ImGearMetadataTree tree)
        {
            ImGearMetadataTree groups = new ImGearMetadataTree(0, 0);
            //
            // Rearrange IPTC tags as follows:
            // all tags of the same record are put together in a new
            // tree of IPTC tag format whose tag is the record.
            //
            foreach (ImGearMetadataNode node in tree.Children)
            {
                int record = (int)GetIptcRecord(node.Format);

                ImGearMetadataTree group = null;
                group = (ImGearMetadataTree)groups.Children.LookUp(record);
                if (group == null)
                {
                    group = new ImGearMetadataTree(ImGearMetadataFormats.IPTC_Record, (int)record);
                    groups.Children.Add(group);
                }

                // Store the two bytes of the record 2 tag 0 value as one 16-bit number
                if (node.Tag == 0)
                {
                    if (node.Format == ImGearMetadataFormats.IPTC_AppDataset)
                    {
                        short[] shortValue = new short[1];
                        byte[] byteValue = (byte[])((ImGearMetadataLeaf)node).Data;
                        // The two bytes are read big-endian: {0x01, 0x02} gives 1 * 256 + 2 = 258.
                        // An array shorter than two bytes makes this index throw. The leaf is
                        // changed in place before it is cloned.
                        shortValue[0] = (short)(byteValue[1] + (byteValue[0] * 256));
                        ((ImGearMetadataLeaf)node).Data = shortValue;
                        ((ImGearMetadataLeaf)node).NativeType = ImGearNativeDataTypes.UINT16;
                    }
                }
                int IX = group.Children.Add(node.Clone());
            }

            // Children are cleared only after the loop above has finished enumerating them.
            tree.Children.Clear();
            {
                // Count is taken once because each pass removes the first group; taking index 0
                // every time keeps the groups in creation order.
                int count = groups.Children.Count;
                for (int i = 0; i < count; i++)
                {
                    ImGearMetadataTree group = (ImGearMetadataTree)groups.Children[0];
                    groups.Children.RemoveAt(0);
                    int IX = tree.Children.Add(group);
                }
            }
        }

        private ImGearIPTCRecordTags GetIptcRecord(ImGearMetadataFormats aFormat)
        {
            switch (aFormat)
            {
                case ImGearMetadataFormats.IPTC_AppDataset:
                    return ImGearIPTCRecordTags.APPLICATION_RECORD;
                case ImGearMetadataFormats.IPTC_EnvDataset:
                    return ImGearIPTCRecordTags.ENVELOPE_RECORD;
                case ImGearMetadataFormats.IPTC_PhotoDataset:
                    return ImGearIPTCRecordTags.DIG_NEWS_PHOTO_PAR_RECORD;
                case ImGearMetadataFormats.IPTC_PreObjDataset:
                    return ImGearIPTCRecordTags.PREOBJ_DESC_RECORD;
                case ImGearMetadataFormats.IPTC_ObjDataset:
                    return ImGearIPTCRecordTags.OBJECT_RECORD;
                case ImGearMetadataFormats.IPTC_PostObjDataset:
                    return ImGearIPTCRecordTags.POSTOBJ_DESC_RECORD;
                default:
                    return ImGearIPTCRecordTags.UNDEFINED;
            }
        }
 
        /// <summary>
        /// Inverse of GroupIptcTags: clones the children of each IPTC_Record subtree into one flat
        /// list that replaces the tree's children. Top-level nodes that are not record subtrees are
        /// dropped.
        /// </summary>
        private void UngroupIptcTags(ImGearMetadataTree tree)
        {
            ImGearMetadataTree tags = new ImGearMetadataTree(0, 0);
            //
            // Rearrange tags and value to the real IPTC format.
            //
            foreach (ImGearMetadataNode node in tree.Children)
            {
                if ((node is ImGearMetadataTree) && (node.Format == ImGearMetadataFormats.IPTC_Record))
                {                    
                    foreach (ImGearMetadataNode child in ((ImGearMetadataTree)node).Children)
                    {
                        if ((child.Tag == 0) && (child.Format == ImGearMetadataFormats.IPTC_AppDataset))
                        {
                            short[] shortValue = (short[])((ImGearMetadataLeaf)child).Data;
                            byte[] byteValue = new byte[2];
                            // Splits the 16-bit value back into big-endian bytes: 258 gives
                            // byteValue[0] = 1 and byteValue[1] = 2.
                            byteValue[1] = (byte)(shortValue[0] % 256);
                            byteValue[0] = (byte)(shortValue[0] >> 8);
                            ((ImGearMetadataLeaf)child).Data = byteValue;
                        }
                        tags.Children.Add(child.Clone());
                    }
                }
            }

            tree.Children.Clear();
            {
                // The same take-from-front loop as in GroupIptcTags, so the order is kept. A
                // subtree nested inside a record would make the leaf cast throw.
                int count = tags.Children.Count;
                for (int i = 0; i < count; i++)
                {
                    // IPTC tag regular values are ImGearMetadataLeaf type
                    ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)tags.Children[0];
                    tags.Children.RemoveAt(0);

 
                    tree.Children.Add(leaf);
                }
            }
        }

        /// <summary>
        /// Changes tree in place: for the grouped format, its record subtrees are flattened before
        /// writing and stay flat afterwards. A node is written only if a definition matches the
        /// format name, its ImageGear format and its tag. The query is path plus the definition's
        /// qualified name, so paths grow longer as recursion goes down.
        /// </summary>
        public void WriteMetadata(BitmapMetadata metadata, string path, string format, ImGearMetadataTree tree)
        {
            if (format.CompareTo(KLE.B(2198)) == 0)
            {
                UngroupIptcTags(tree);
            }

            foreach (ImGearMetadataNode node in tree.Children)
            {
                MetadataDefinition definition = FindDefinition(format, node.Format, node.Tag);

                if (definition != null)
                {
                    string query = path;
                    query = query + definition.QualifiedName;
                    if (node is ImGearMetadataTree)
                    {
                        // The container is set first, and then the subtree is written beneath its
                        // query, with the definition's format used for lookups and for the
                        // grouping check.
                        BitmapMetadata child = new BitmapMetadata(definition.MetadataFormat);
                        try
                        {
                            metadata.SetQuery(query, child);
                        }
                        catch (Exception)
                        {
                            // the container is kept out when the query cannot be set
                        }
                        WriteMetadata(metadata, query, definition.MetadataFormat, (ImGearMetadataTree)node);
                    }
                    else if (node is ImGearMetadataLeaf)
                    {
                        try
                        {
                            // Blob leaves are skipped on write.
                            if (!definition.IsBlob)
                            {
                                metadata.SetQuery(query, ((ImGearMetadataLeaf)node).Data);
                            }
                        }
                        catch (Exception)
                        {
                            // When the value is rejected, the query is set to null. If that call
                            // also throws, the leaf is left out.
                            try { metadata.SetQuery(query, null); } catch (Exception) { }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Matches on format name and full query; the first entry in list order wins, so a later
        /// duplicate is never found.
        /// </summary>
        private MetadataDefinition FindDefinition(string aFormatName, string aQualifiedName)
        {

            foreach (MetadataDefinition definition in this.Definitions)
            {
                if (aFormatName.Equals(definition.AvalonName))
                {
                    if (aQualifiedName.Equals(definition.QualifiedName))
                    {
                        return definition;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Tag, format name and ImageGear format must all match. Returns the first such entry in
        /// list order, or null if none matches.
        /// </summary>
        internal MetadataDefinition FindDefinition(string aFormatName, ImGearMetadataFormats aGearFormat, int aTagType)
        {
            foreach (MetadataDefinition definition in this.Definitions)
            {
                if (definition.TagType == aTagType)
                {
                    if (definition.AvalonName.Equals(aFormatName))
                    {
                        if (definition.ImageGearFormat == aGearFormat)
                        {
                            return definition;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Checks run in this order against exact boxed types, and any other type, such as long or
        /// double, gives UNKNOWN. Both byte arrays and BitmapMetadataBlob map to RAW_DATA.
        /// </summary>
        protected internal static ImGearNativeDataTypes GetNativeType(Object aData)
        {

            if (aData is String)
            {
                return ImGearNativeDataTypes.STRING;
            }
            if (aData is ushort)
            {
                return ImGearNativeDataTypes.UINT16;
            }
            if (aData is uint)
            {
                return ImGearNativeDataTypes.UINT32;
            }
            if (aData is short)
            {
                return ImGearNativeDataTypes.INT16;
            }
            if (aData is int)
            {
                return ImGearNativeDataTypes.INT32;
            }
            if (aData is byte[])
            {
                return ImGearNativeDataTypes.RAW_DATA;
            }
            if (aData is float)
            {
                return ImGearNativeDataTypes.FLOAT;
            }
            if (aData is BitmapMetadataBlob)
            {
                return ImGearNativeDataTypes.RAW_DATA;
            }
            return ImGearNativeDataTypes.UNKNOWN;
        }
    }
}
