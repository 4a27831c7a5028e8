/*
 * Reads and edits named properties in the metadata tree of an ImageGear PDF document. Each
 * property name maps, through indexed keys in _propertyPaths, to one or more backslash-separated
 * paths below a top-level metadata tree that FindMetadataRoot locates by name. D reads the paths
 * in index order and stops at the first one that yields a value. E first creates the root from an
 * empty document if it is missing, then writes the value to every path, and C rebuilds the leaves
 * of four fixed properties. Each walk splits a path into segments and recurses one tree level per
 * segment, with one segment name treated as a list whose items SetList and JoinList convert to and
 * from a single string.
 */
using System;
using System.Collections.Generic;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;

namespace A
{
    internal class KQC
    {
        /// <summary>
        /// Maps keys of the form index + CVC.B(17484) + property name to a backslash-separated
        /// path. The lookups count the index up from 0 and stop at the first missing key, so the
        /// indexes of one property must run without gaps.
        /// </summary>
        private Dictionary<string, string> _propertyPaths;

        internal KQC(ImGearPDFDocument document)
        {
            _document = document;
            _propertyPaths = new Dictionary<string, string>();
            // Dictionary.Add throws on a duplicate key, so every key added here must be distinct.
            _propertyPaths.Add(CVC.B(17579), CVC.B(17600));
            _propertyPaths.Add(CVC.B(17717), CVC.B(17738));
            _propertyPaths.Add(CVC.B(17855), CVC.B(17874));
            _propertyPaths.Add(CVC.B(17995), CVC.B(18024));
            _propertyPaths.Add(CVC.B(18145), CVC.B(18164));
            _propertyPaths.Add(CVC.B(18287), CVC.B(18306));
            _propertyPaths.Add(CVC.B(18427), CVC.B(18456));
            _propertyPaths.Add(CVC.B(18577), CVC.B(18596));
            _propertyPaths.Add(CVC.B(18719), CVC.B(18734));
            _propertyPaths.Add(CVC.B(18870), CVC.B(18889));
            _propertyPaths.Add(CVC.B(19037), CVC.B(19054));
            _propertyPaths.Add(CVC.B(19194), CVC.B(19211));
            _propertyPaths.Add(CVC.B(19351), CVC.B(19372));
            _propertyPaths.Add(CVC.B(19512), CVC.B(19533));
        }

        internal void C()
        {
            // The four property names whose paths C processes.
            string[] properties = new string[]
            {
                CVC.B(11830),
                CVC.B(6511),
                CVC.B(6486),
                CVC.B(11815)
            };
            foreach (string property in properties)
            {
                // The loop ends at the first index with no entry in _propertyPaths; the
                // int.MaxValue bound only caps the count.
                for (int index = 0; index < int.MaxValue; index++)
                {
                    string path;
                    if (!_propertyPaths.TryGetValue(index.ToString() + CVC.B(17484) + property, out path))
                    {
                        break;
                    }
                    string[] segments = path.Split(new char[] { '\\' });
                    // The root is looked up again for each path; when there is no root the result
                    // is null, which MakeReadOnly ignores.
                    MakeReadOnly(FindMetadataRoot(), segments, 0);
                }
            }
        }

        /// <summary>
        /// Follows the segments down from tree, one level per call; a null tree or a missing child
        /// ends the walk with no change.
        /// </summary>
        private void MakeReadOnly(ImGearMetadataTree tree, string[] segments, int level)
        {
            if (tree == null)
            {
                return;
            }
            string name = segments[level];
            ImGearMetadataNode node = FindChild(tree, name);
            if (node == null)
            {
                return;
            }
            if (node is ImGearMetadataTree)
            {
                MakeReadOnly((ImGearMetadataTree)node, segments, level + 1);
                return;
            }
            // The found leaf is rebuilt with the same data and name, the PDFMetadata format, a tag
            // from GetTag and true as the fifth constructor argument, where the leaves built by
            // SetValue pass false.
            ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PDFMetadata, GetTag(name), ((ImGearMetadataLeaf)node).Data, ImGearNativeDataTypes.String, true, name);
            // Removing the old leaf and adding the new one moves the property to the end of the
            // child list, so its position among its siblings changes.
            tree.Children.Remove(node);
            tree.Children.Add(leaf);
        }

        /// <summary>
        /// Tries each indexed path for key in order and returns the first value ReadValue finds;
        /// for example, if path 0 is absent from the document and path 1 holds a value, that value
        /// is returned. If no path yields a value, or key has no path at all, value is empty and
        /// the result is false.
        /// </summary>
        internal bool D(string key, out string value)
        {
            for (int i = 0; i < int.MaxValue; i++)
            {
                string pathKey = i.ToString() + CVC.B(17484) + key;
                if (!_propertyPaths.ContainsKey(pathKey))
                {
                    break;
                }
                string[] segments = _propertyPaths[pathKey].Split(new char[] { '\\' });
                if (ReadValue(FindMetadataRoot(), segments, 0, out value))
                {
                    return true;
                }
            }
            value = string.Empty;
            return false;
        }

        /// <summary>
        /// Unlike D, writes value to every indexed path of key, not just the first. A key with no
        /// path writes nothing, though the root may already have been created by then.
        /// </summary>
        internal void E(string key, string value)
        {
            // The root is created before the loop so that SetValue always gets a tree to walk. A
            // document with no matching root is given the matching root of a freshly constructed
            // empty document.
            if (FindMetadataRoot() == null)
            {
                CreateDefaultMetadata();
            }
            for (int i = 0; i < int.MaxValue; i++)
            {
                string pathKey = i.ToString() + CVC.B(17484) + key;
                if (!_propertyPaths.ContainsKey(pathKey))
                {
                    break;
                }
                string[] segments = _propertyPaths[pathKey].Split(new char[] { '\\' });
                // Each path is walked from a freshly looked-up root, so trees created for an
                // earlier path are found by FindChild and reused rather than added again.
                SetValue(FindMetadataRoot(), segments, 0, value);
            }
        }

        /// <summary>
        /// Scans only the direct children of the document's top metadata tree and returns the first
        /// tree named CVC.B(17487), or null when none matches.
        /// </summary>
        private ImGearMetadataTree FindMetadataRoot()
        {
            for (int i = 0; i < ((ImGearMetadataTree)_document.Metadata.Child).Children.Count; i++)
            {
                ImGearMetadataNode node = ((ImGearMetadataTree)_document.Metadata.Child).Children[i];
                if (node is ImGearMetadataTree && ((ImGearMetadataNode)(node as ImGearMetadataTree)).Name == CVC.B(17487))
                {
                    return node as ImGearMetadataTree;
                }
            }
            return null;
        }

        /// <summary>
        /// Copies the same-named tree out of the metadata of a new empty document; if that document
        /// has no such tree, nothing is added.
        /// </summary>
        private void CreateDefaultMetadata()
        {
            using (ImGearPDFDocument emptyDocument = new ImGearPDFDocument())
            {
                ImGearMetadataTree emptyChild = (ImGearMetadataTree)emptyDocument.Metadata.Child;
                for (int i = 0; i < emptyChild.Children.Count; i++)
                {
                    ImGearMetadataNode node = emptyChild.Children[i];
                    if (node is ImGearMetadataTree && node.Name == CVC.B(17487))
                    {
                        ((ImGearMetadataTree)_document.Metadata.Child).Children.Add(node.Clone());
                        // A clone is added because the source node belongs to a document that is
                        // disposed when the using block ends.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Linear search of the direct children by exact name; with duplicate names the first one
        /// wins, and null means no match.
        /// </summary>
        private ImGearMetadataNode FindChild(ImGearMetadataTree tree, string name)
        {
            for (int i = 0; i < tree.Children.Count; i++)
            {
                ImGearMetadataNode node = tree.Children[i];
                if (node.Name == name)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the path like ReadValue but builds whatever is missing: absent intermediate trees
        /// are created and then descended into, and an absent last segment becomes a new leaf
        /// holding value.
        /// </summary>
        private void SetValue(ImGearMetadataTree tree, string[] segments, int level, string value)
        {
            string name = segments[level];
            ImGearMetadataNode node = FindChild(tree, name);
            if (node == null)
            {
                // Not the last segment: an intermediate tree is created, and control then falls
                // through to the tree branch below, which recurses into it.
                if (level < segments.GetLength(0) - 1)
                {
                    node = new ImGearMetadataTree();
                    node.Tag = GetTag(name);
                    node.Name = name;
                    // The namespace subtree is added only for names that CreateNamespaceTree
                    // recognises.
                    ImGearMetadataTree namespaceTree = CreateNamespaceTree(name);
                    if (namespaceTree != null)
                    {
                        ((ImGearMetadataTree)node).Children.Add(namespaceTree);
                    }
                    tree.Children.Add(node);
                }
                else
                {
                    node = new ImGearMetadataLeaf(ImGearMetadataFormats.PDFInfo, GetTag(name), value, ImGearNativeDataTypes.String, false, name);
                    // 11 is the tag GetTag gives to the name CVC.B(9061); when the parent of tree
                    // has that tag, a fixed extra leaf with tag 13 is added ahead of the new leaf.
                    if (tree.Parent.Tag == 11)
                    {
                        ImGearMetadataLeaf item = new ImGearMetadataLeaf(ImGearMetadataFormats.PDFInfo, 13, CVC.B(17494), ImGearNativeDataTypes.String, false, CVC.B(17513));
                        tree.Children.Add(item);
                    }
                    tree.Children.Add(node);
                    return;
                }
            }
            if (node is ImGearMetadataTree)
            {
                // A tree with this list name takes the whole value as a list, and the walk stops
                // there whatever segments follow.
                if (name == CVC.B(11893))
                {
                    SetList(node as ImGearMetadataTree, value);
                    return;
                }
                SetValue((ImGearMetadataTree)node, segments, level + 1, value);
                return;
            }
            ((ImGearMetadataLeaf)(node as ImGearMetadataLeaf)).Data = value;
        }

        /// <summary>
        /// Picks a prefix and URI by the first of four substrings that name contains, checked in
        /// the order below, so a name containing several of them gets the first pair. Any other
        /// name gets null and no namespace subtree.
        /// </summary>
        private ImGearMetadataTree CreateNamespaceTree(string name)
        {
            string prefix = string.Empty;
            string uri = string.Empty;
            if (name.Contains(CVC.B(7561)))
            {
                prefix = CVC.B(7561);
                uri = CVC.B(17522);
            }
            else if (name.Contains(CVC.B(7618)))
            {
                prefix = CVC.B(7618);
                uri = CVC.B(17529);
            }
            else if (name.Contains(CVC.B(7230)))
            {
                prefix = CVC.B(7230);
                uri = CVC.B(17534);
            }
            else if (name.Contains(CVC.B(7293)))
            {
                prefix = CVC.B(7293);
                uri = CVC.B(17545);
            }
            if (prefix != string.Empty && uri != string.Empty)
            {
                ImGearMetadataTree namespaceTree = new ImGearMetadataTree();
                namespaceTree.Tag = 3;
                namespaceTree.Format = ImGearMetadataFormats.PDFMetadata;
                namespaceTree.Name = CVC.B(6962);
                ImGearMetadataLeaf prefixLeaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PDFMetadata, 5, prefix, ImGearNativeDataTypes.String, false, CVC.B(6981));
                ImGearMetadataLeaf uriLeaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PDFMetadata, 4, uri, ImGearNativeDataTypes.String, false, CVC.B(17552));
                namespaceTree.Children.Add(prefixLeaf);
                namespaceTree.Children.Add(uriLeaf);
                return namespaceTree;
            }
            return null;
        }

        /// <summary>
        /// Replaces every child of tree with one list tree, tagged 9 as GetTag gives for
        /// CVC.B(7214), which holds one item tree per entry of value.
        /// </summary>
        private void SetList(ImGearMetadataTree tree, string value)
        {
            tree.Children.Clear();
            ImGearMetadataTree listTree = new ImGearMetadataTree();
            listTree.Name = CVC.B(7214);
            listTree.Format = ImGearMetadataFormats.PDFMetadata;
            listTree.Tag = 9;
            tree.Children.Add(listTree);
            // Splits on comma, semicolon, colon and tab, then trims each part; for example "a,
            // b;c" gives the items "a", "b" and "c". Adjacent separators or an empty value still
            // produce an item, with empty data.
            string[] items = value.Split(new char[] { ',', ';', ':', '\t' });
            foreach (string item in items)
            {
                string data = item.Trim();
                // Item trees use tag 12, the same tag GetTag returns for their name CVC.B(7221).
                ImGearMetadataTree itemTree = new ImGearMetadataTree(ImGearMetadataFormats.PDFMetadata, 12, CVC.B(7221));
                listTree.Children.Add(itemTree);
                ImGearMetadataLeaf itemLeaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PDFMetadata, GetTag(CVC.B(6551)), data, ImGearNativeDataTypes.String, false, CVC.B(6551));
                itemTree.Children.Add(itemLeaf);
            }
        }

        /// <summary>
        /// Exact names are checked before the prefix test, so a listed name keeps its fixed tag
        /// even if it starts with CVC.B(17565). Any other name starting with that prefix gets 1,
        /// and all remaining names get 7.
        /// </summary>
        private int GetTag(string name)
        {
            if (name == CVC.B(6551))
            {
                return 8;
            }
            if (name == CVC.B(7214))
            {
                return 9;
            }
            if (name == CVC.B(6955))
            {
                return 10;
            }
            if (name == CVC.B(9061))
            {
                return 11;
            }
            if (name == CVC.B(7221))
            {
                return 12;
            }
            if (name == CVC.B(7150))
            {
                return 6;
            }
            if (name.IndexOf(CVC.B(17565)) == 0)
            {
                return 1;
            }
            return 7;
        }

        /// <summary>
        /// Reads the layout SetList builds: the first child is taken as the list tree, and the data
        /// of each item's first leaf is joined with CVC.B(17574), skipping items with no children.
        /// SetList accepts several separators but only this one is written back, so "a;b" stored
        /// through E reads back through D as a, that separator, then b.
        /// </summary>
        private string JoinList(ImGearMetadataTree tree)
        {
            string result = string.Empty;
            if (tree.Children != null && tree.Children[0] != null)
            {
                foreach (object current in (tree.Children[0] as ImGearMetadataTree).Children)
                {
                    if ((current as ImGearMetadataTree).Children.Count > 0)
                    {
                        result += (((current as ImGearMetadataTree).Children[0] as ImGearMetadataLeaf).Data as string);
                        result += CVC.B(17574);
                    }
                }
                if (result.Length > 0)
                {
                    // Cuts the last two characters of the joined text, which ends with the
                    // separator appended after the final item; an empty result is left as it is.
                    result = result.Substring(0, result.Length - 2);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true for a tree with the list name met anywhere on the path, or for a leaf
        /// reached at the last segment. A null tree, a missing node, or a leaf found before the
        /// last segment gives an empty value and false.
        /// </summary>
        private bool ReadValue(ImGearMetadataTree tree, string[] segments, int level, out string value)
        {
            if (tree == null)
            {
                value = string.Empty;
                return false;
            }
            string name = segments[level];
            ImGearMetadataNode node = FindChild(tree, name);
            if (node != null)
            {
                if (node is ImGearMetadataTree)
                {
                    if (name == CVC.B(11893))
                    {
                        value = JoinList(node as ImGearMetadataTree);
                        return true;
                    }
                    return ReadValue(node as ImGearMetadataTree, segments, level + 1, out value);
                }
                else if (level == segments.GetLength(0) - 1)
                {
                    // The leaf data is cast to string, so it must hold a string or null.
                    value = (string)((node as ImGearMetadataLeaf).Data);
                    return true;
                }
            }
            value = string.Empty;
            return false;
        }

        /// <summary>
        /// The document whose metadata every method reads and changes; the constructor sets it.
        /// </summary>
        private ImGearPDFDocument _document;
    }
}
