/*
 * Connects metadata tags to paths inside one named top-level tree of an ImGearPDFDocument's
 * metadata, and reads or edits the nodes at the ends of those paths in place. The constructor
 * fills schemaMap, whose keys combine an index with a tag, so one tag can map to several
 * backslash-separated paths. Every public operation builds the keys for index 0, 1, 2 and so on
 * until one is missing, splits each path into levels and walks them one recursion step per level
 * through FindChild. Reads return the first path that yields a value and join keyword lists.
 * Writes update every path, creating missing trees, qualifier subtrees and leaves along the way.
 * ApplyMetadataMap re-creates the end leaves of four fixed tags in Pdf2 format.
 */
using System;
using System.Collections.Generic;

using ImageGear.Core;
using ImageGear.Formats.PDF;

using ImageGear.Formats;

using hb;

namespace Core
{
    internal class PdfMetadataMapper
    {
        /// <summary>
        /// Keys have the form index + ResourceStrings.W() + tag, and values are child names
        /// separated by backslashes. The indices for one tag must run without gaps, because every
        /// lookup stops at the first missing index.
        /// </summary>
        private Dictionary<string, string> schemaMap;
        private ImGearPDFDocument pdfDocument;

        internal PdfMetadataMapper(ImGearPDFDocument document)
        { 
            pdfDocument = document;

            // Dictionary.Add throws ArgumentException on a duplicate key, so each key added below
            // must be distinct.
            schemaMap = new Dictionary<string, string>();
            schemaMap.Add(ResourceStrings.Bq(), ResourceStrings.BR());
            schemaMap.Add(ResourceStrings.Br(), ResourceStrings.BS());
            schemaMap.Add(ResourceStrings.Bs(), ResourceStrings.BT());
            schemaMap.Add(ResourceStrings.Bt(), ResourceStrings.BU());
            schemaMap.Add(ResourceStrings.Bu(), ResourceStrings.BV());
            schemaMap.Add(ResourceStrings.Bv(), ResourceStrings.BW());
            schemaMap.Add(ResourceStrings.Bw(), ResourceStrings.BX());
            schemaMap.Add(ResourceStrings.Bx(), ResourceStrings.BY());
            schemaMap.Add(ResourceStrings.By(), ResourceStrings.BZ());
            schemaMap.Add(ResourceStrings.Bz(), ResourceStrings.bA());
            schemaMap.Add(ResourceStrings.ba(), ResourceStrings.bB());
            schemaMap.Add(ResourceStrings.bb(), ResourceStrings.bC());
            schemaMap.Add(ResourceStrings.bc(), ResourceStrings.bD());
            schemaMap.Add(ResourceStrings.bd(), ResourceStrings.bE());
        }

        internal void ApplyMetadataMap()
        {
            string[] schemasToAddDescription = { ResourceStrings.ab(), ResourceStrings.be(), ResourceStrings.bF(), ResourceStrings.aC() };
            foreach (string schema in schemasToAddDescription)
            {
                // The int.MaxValue bound is never the real limit. With entries 0 and 1 for a tag,
                // index 2 finds no entry and ends the loop.
                for (int schemaIndex = 0; schemaIndex < int.MaxValue; schemaIndex++)
                {
                    string dictKey = schemaIndex.ToString() + ResourceStrings.W() + schema;

                    string path;
                    if (!schemaMap.TryGetValue(dictKey, out path))
                    {
                        break;
                    }
                    // A path "a\b\c" gives the levels a, b and c, consumed one per recursion
                    // depth.
                    string[] levels = path.Split(new char[] { '\\' });

                    // FindXmpTree can return null here, and RefreshNode then does nothing.
                    RefreshNode(FindXmpTree(), levels, 0);
                }
            }
        }

        /// <summary>
        /// Stops silently at the first name with no child. A leaf found at any level ends the walk
        /// there, even before the last element of the path.
        /// </summary>
        private void RefreshNode(ImGearMetadataTree tree, string[] levels, int level)
        {
            if (tree == null)
            {
                return;
            }

            string tag = levels[level];
            ImGearMetadataNode node = FindChild(tree, tag);
            if (node == null)
            {
                return;
            }

            if (node is ImGearMetadataTree)
            {
                RefreshNode(node as ImGearMetadataTree, levels, level + 1);
            }
            else
            {
                // The new leaf keeps the old leaf's data but takes the Pdf2 format, the id from
                // GetTagId and the same name.
                ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Pdf2, GetTagId(tag), (node as ImGearMetadataLeaf).Data, ImGearNativeDataTypes.String, true, tag);
                // Remove followed by Add moves the replaced leaf to the end of its siblings.
                tree.Children.Remove(node);
                tree.Children.Add(leaf);
            }
        }

        /// <summary>
        /// Tries each mapped path for the tag in index order and returns the first value found. A
        /// tag with no entries, or whose nodes are all absent, yields false and an empty string.
        /// </summary>
        internal bool TryGetMetadataValue(string metadataTag, out string result)
        {
            for (int schemaIndex = 0; ; schemaIndex++)
            {
                string dictKey = schemaIndex.ToString() + ResourceStrings.W() + metadataTag;
                if (!schemaMap.ContainsKey(dictKey))
                {
                    break;
                }

                string[] levels = schemaMap[dictKey].Split(new char[] { '\\' });

                // When FindXmpTree returns null, TryGetNodeValue returns false and the loop moves
                // on to the next index.
                if (TryGetNodeValue(FindXmpTree(), levels, 0, out result))
                {
                    return true;
                }
            }

            result = string.Empty;
            return false;
        }

        internal void SetMetadataValue(string metadataTag, string result)
        {
            // When the document lacks the tree, a copy is taken from a newly created
            // ImGearPDFDocument before any path is written.
            if (FindXmpTree() == null)
            {
                CreateDefaultMetadata();
            }

            // Unlike the read, the write goes to every mapped path of the tag, not only the first
            // one.
            for (int schemaIndex = 0; ; schemaIndex++)
            {
                string dictKey = schemaIndex.ToString() + ResourceStrings.W() + metadataTag;
                if (!schemaMap.ContainsKey(dictKey))
                {
                    break;
                }

                string[] levels = schemaMap[dictKey].Split(new char[] { '\\' });

                SetNodeValue(FindXmpTree(), levels, 0, result);
            }
        }

        /// <summary>
        /// Scans the children of the metadata root in order and returns the first tree whose Name
        /// equals ResourceStrings.bf(), or null when none matches.
        /// </summary>
        private ImGearMetadataTree FindXmpTree()
        {
            for (int tabIndex = 0; tabIndex < (pdfDocument.Metadata.Child as ImGearMetadataTree).Children.Count; tabIndex++)
            {
                ImGearMetadataNode child = (pdfDocument.Metadata.Child as ImGearMetadataTree).Children[tabIndex];

                if (child is ImGearMetadataTree && (child as ImGearMetadataTree).Name == ResourceStrings.bf())
                {
                    return child as ImGearMetadataTree;
                }
            }
            return null;
        }

        /// <summary>
        /// The temporary document serves only as a source. Its first matching child is cloned
        /// before the using block disposes the document, and later matches are skipped.
        /// </summary>
        private void CreateDefaultMetadata()
        {
            using (ImGearPDFDocument createPDFDotXMPDoc = new ImGearPDFDocument())
            {
                foreach (ImGearMetadataNode child in (createPDFDotXMPDoc.Metadata.Child as ImGearMetadataTree).Children)
                {
                    if (child is ImGearMetadataTree && child.Name == ResourceStrings.bf())
                    {
                        (pdfDocument.Metadata.Child as ImGearMetadataTree).Children.Add(child.Clone());
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Compares names with ordinal string equality and returns the first match. Later children
        /// with the same name are never reached.
        /// </summary>
        private ImGearMetadataNode FindChild(ImGearMetadataTree tree, string nodeName)
        {
            for (int i = 0; i < tree.Children.Count; i++)
            {
                ImGearMetadataNode child = tree.Children[i];
                if (child.Name == nodeName)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// A missing middle level becomes a new tree, with a qualifier subtree when
        /// CreateQualifierTree finds a match, and the walk then continues into it. A missing last
        /// level becomes an Image-format string leaf holding the value, and the method returns at
        /// once.
        /// </summary>
        private void SetNodeValue(ImGearMetadataTree tree, string[] levels, int level, string result)
        {
            string tag = levels[level];
            ImGearMetadataNode node = FindChild(tree, tag);
            if (node == null)
            {
                if (level < levels.GetLength(0) - 1)
                {
                    node = new ImGearMetadataTree();
                    node.Tag = GetTagId(tag);
                    node.Name = tag;
                    ImGearMetadataTree list = CreateQualifierTree(tag);
                    if (list != null)
                    {
                        (node as ImGearMetadataTree).Children.Add(list);
                    }

                    tree.Children.Add(node);
                }
                else
                {

                    node = new ImGearMetadataLeaf(ImGearMetadataFormats.Image, GetTagId(tag), result, ImGearNativeDataTypes.String, false, tag);
                    // When the grandparent tree has tag 11, a leaf with tag 13 built from fixed
                    // ResourceStrings values is added before the new leaf.
                    if (tree.Parent.Tag == 11)
                    {
                        ImGearMetadataLeaf metadataLeaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Image, 13, ResourceStrings.bG(), ImGearNativeDataTypes.String, false, ResourceStrings.bg());
                        tree.Children.Add(metadataLeaf);
                    }
                    tree.Children.Add(node);
                    return;
                }
            }

            if (node is ImGearMetadataTree)
            {
                // The keyword tag is treated as a whole list, so its subtree is rebuilt from the
                // value instead of walking further down the path.
                if (tag == ResourceStrings.bH())
                {
                    SetKeywordList(node as ImGearMetadataTree, result);
                }
                else
                {
                    SetNodeValue(node as ImGearMetadataTree, levels, level + 1, result);
                }
            }
            else
            {
                (node as ImGearMetadataLeaf).Data = result;
            }
        }

        /// <summary>
        /// Tests the tag against four substrings in a fixed order, and the first one the tag
        /// contains picks the pair. The result is a Pdf2 tree with tag 3 holding two leaves: tag 5
        /// with the matched substring and tag 4 with its paired value. It is null when nothing
        /// matches.
        /// </summary>
        private ImGearMetadataTree CreateQualifierTree(string tag)
        {
            string imgPropTag = string.Empty;
            string imgPropValueKey = string.Empty;
            if (tag.Contains(ResourceStrings.bh()))
            {
                imgPropTag = ResourceStrings.bh();
                imgPropValueKey = ResourceStrings.bI();
            }
            else if (tag.Contains(ResourceStrings.bi()))
            {
                imgPropTag = ResourceStrings.bi();
                imgPropValueKey = ResourceStrings.bJ();
            }
            else if (tag.Contains(ResourceStrings.bj()))
            {
                imgPropTag = ResourceStrings.bj();
                imgPropValueKey = ResourceStrings.bK();

            }
            else if (tag.Contains(ResourceStrings.bk()))
            {
                imgPropTag = ResourceStrings.bk();
                imgPropValueKey = ResourceStrings.bL();
            }

            if (imgPropTag != string.Empty && imgPropValueKey != string.Empty)
            {
                ImGearMetadataTree tree = new ImGearMetadataTree();

                tree.Tag = 3;
                tree.Format = ImGearMetadataFormats.Pdf2;
                tree.Name = ResourceStrings.bl();

                ImGearMetadataLeaf metadataTag = new ImGearMetadataLeaf(ImGearMetadataFormats.Pdf2, 5, imgPropTag, ImGearNativeDataTypes.String, false, ResourceStrings.bM());
                ImGearMetadataLeaf metadataValue = new ImGearMetadataLeaf(ImGearMetadataFormats.Pdf2, 4, imgPropValueKey, ImGearNativeDataTypes.String, false, ResourceStrings.bm());
                tree.Children.Add(metadataTag);
                tree.Children.Add(metadataValue);

                return tree;
            }

            return null;
        }

        /// <summary>
        /// Replaces all children with a single bag tree (tag 9) that holds one item tree (tag 0xC)
        /// per keyword, each with one trimmed leaf.
        /// </summary>
        private void SetKeywordList(ImGearMetadataTree tree, string keywords)
        {
            tree.Children.Clear();

            ImGearMetadataTree metadataBag = new ImGearMetadataTree();
            metadataBag.Name = ResourceStrings.bN();
            metadataBag.Format = ImGearMetadataFormats.Pdf2;
            metadataBag.Tag = 9;
            tree.Children.Add(metadataBag);

            // The value "a, b;c" splits into "a", " b" and "c", which are trimmed to a, b and c.
            // Empty pieces are kept, so "a,,b" produces an empty middle item.
            string[] list = keywords.Split(new char[] { ',', ';', ':', '\t' });
            foreach (string key in list)
            {
                string str = key.Trim();

                ImGearMetadataTree metadataLi = new ImGearMetadataTree(ImGearMetadataFormats.Pdf2, (int)0xC, ResourceStrings.bn());
                metadataBag.Children.Add(metadataLi);
                ImGearMetadataLeaf metadataKey = new ImGearMetadataLeaf(ImGearMetadataFormats.Pdf2, GetTagId(ResourceStrings.aL()), str, ImGearNativeDataTypes.String, false, ResourceStrings.aL());
                metadataLi.Children.Add(metadataKey);
            }
        }

        /// <summary>
        /// Checks for exact matches in order. A tag beginning with ResourceStrings.bp() gives 1,
        /// and any other tag gives 7.
        /// </summary>
        private int GetTagId(string mdTag)
        {
            if (mdTag == ResourceStrings.aL()) return (int)8;
            if (mdTag == ResourceStrings.bN()) return (int)9;
            if (mdTag == ResourceStrings.bO()) return (int)0xA;
            if (mdTag == ResourceStrings.bo()) return (int)0xB;
            if (mdTag == ResourceStrings.bn())  return (int)0xC;
            if (mdTag == ResourceStrings.bP()) return (int)0x6;
            if (mdTag.IndexOf(ResourceStrings.bp()) == 0)  return 1;
            return 7;
        }

        /// <summary>
        /// Treats the first child as the bag and appends, for each item that has children, the data
        /// of its first leaf followed by ResourceStrings.bQ(). It then removes the final two
        /// characters of the result.
        /// </summary>
        private string JoinKeywordList(ImGearMetadataTree tree)
        {
            string key = string.Empty;
            if (tree.Children != null && tree.Children[0] != null)
            {
                foreach (ImGearMetadataTree li in (tree.Children[0] as ImGearMetadataTree).Children)
                {
                    if (li.Children.Count > 0)
                    {
                        key += (li.Children[0] as ImGearMetadataLeaf).Data as string;
                        key += ResourceStrings.bQ();
                    }
                }

                if (key.Length > 0)
                {
                    key = key.Substring(0, key.Length - 2);
                }
            }

            return key;
        }

        /// <summary>
        /// The keyword tag returns the joined list at whatever depth it appears. A plain leaf
        /// counts only at the last level, so a leaf reached earlier yields false and an empty
        /// string.
        /// </summary>
        private bool TryGetNodeValue(ImGearMetadataTree tree, string[] levels, int level, out string result)
        {
            if (tree == null)
            {
                result = string.Empty;
                return false;
            }

            string tag = levels[level];
            ImGearMetadataNode node = FindChild(tree, tag);
            if (node != null)
            {
                if (node is ImGearMetadataTree)
                {
                    if (tag == ResourceStrings.bH())
                    {
                        result = JoinKeywordList(node as ImGearMetadataTree);
                        return true;
                    }
                    return TryGetNodeValue(node as ImGearMetadataTree, levels, level + 1, out result);
                }
                else
                {
                    if (level == levels.GetLength(0) - 1)
                    {
                        result = (string)(node as ImGearMetadataLeaf).Data;
                        return true;
                    }
                }
            }

            result = string.Empty;
            return false;
        }
    }
}
