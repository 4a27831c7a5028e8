/*
 * Keeps the ordered children of a metadata tree in an ArrayList and ties each child's parent link
 * to the owning tree. Add, AddOrdered, Insert and the indexer setter, and the IList forms that
 * call them, first run CheckNodeForValidity and then call SetParent with the owner. Remove,
 * RemoveAt and the indexer setter clear the parent of the nodes they take out. Lookups return the
 * first match by tag, by name, or along a path of tags or names through nested trees. Sorting
 * orders nodes by tag through their CompareTo, and a stable variant keeps insertion order among
 * equal tags.
 */
using System;
using System.Collections;
using Resources;

namespace ImageGear.Core
{
    #region Metadata Node List class
    /// <summary>
    ///		The <b>ImGearMetadataNodeList</b> class represents list of contained <see cref="ImGearMetadataNode">metadata nodes</see>.
    /// </summary>
    /// <remarks>
    ///		As a rule this class is not used directly. To create collections of metadata nodes use <see cref="ImGearMetadataTree" /> class.
    /// </remarks>
    public sealed partial class ImGearMetadataNodeList : IList, ICloneable
    {
        /// <summary>
        /// Backing store; SortStable replaces it with a new ArrayList rather than reordering it in
        /// place.
        /// </summary>
        private ArrayList m_NodeList = new ArrayList();
        /// <summary>
        /// The tree whose children this list holds. SetOwner assigns it once; new and cloned lists
        /// have none until then.
        /// </summary>
        internal ImGearMetadataTree ownerTree;

        internal ImGearMetadataNodeList()
        {
        }

        // Add tree as 'parent' for all nodes in nodes list
        internal void SetOwner(ImGearMetadataTree tree)
        {
            // A list can be owned only once.
            if (ownerTree != null)
                ImGearException.ThrowError(
                    ImGearErrorCodes.OWNER_ALREADY_ASSIGNED, ResourceStrings.NodeListHasOwner());

            ownerTree = tree;
            // Nodes added before an owner existed were given SetParent(null), which left them
            // parentless, so they can be parented to the tree here without error.
            foreach (ImGearMetadataNode node in m_NodeList)
                node.SetParent(tree);
        }


        /// <summary>
        /// Clone uses this constructor to wrap a list it has already built; the nodes are not
        /// checked or parented here.
        /// </summary>
        private ImGearMetadataNodeList(ArrayList list, ImGearMetadataTree owner)
        {
            m_NodeList = list;
            ownerTree = owner;
        }

        /// <include file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/LookUp(System.Int32)/*" />
        public ImGearMetadataNode LookUp(int tag)
        {
            ImGearMetadataNode item = null;

            // Linear scan in list order: the first node with the tag wins, and later duplicates
            // are never reached. Null is returned when nothing matches.
            foreach (ImGearMetadataNode node in m_NodeList)
            {
                if (node.Tag == tag)
                    return node;
            }

            return item;
        }

        /// <include file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/LookUp(System.Enum)/*" />
        public ImGearMetadataNode LookUp(Enum tag)
        {
            ImGearMetadataNode item = null;
            // The enum is converted to its numeric value with Convert.ToInt32 and matched as an
            // int tag.
            item = LookUp(Convert.ToInt32(tag));
            return item;
        }

        /// <include file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/LookUp(System.String)/*" />
        public ImGearMetadataNode LookUp(string name)
        {
            ImGearMetadataNode item = null;

            foreach (ImGearMetadataNode node in m_NodeList)
            {
                // Compares against Name, which falls back to the dictionary name when no explicit
                // name is set. The string comparison is ordinal and case-sensitive.
                if (node.Name == name)
                    return node;
            }

            return item;
        }

        /// <include file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/LookUp(System.Enum[])/*" />
        public ImGearMetadataNode LookUp(Enum[] path)
        {
            // Walks the path one tag per level. At each level it takes the first node with the tag
            // that is a tree, or at the last level any node with the tag; a matching non-tree
            // before the end is passed over for a later match. An empty path returns null.
            // Example: the path {10, 20} finds a tree tagged 10 in this list, then the node tagged
            // 20 among its children.
            ImGearMetadataNodeList list = this;
            ImGearMetadataNode node = null;

            foreach (Enum pathItem in path)
            {
                int tag = Convert.ToInt32(pathItem);
                bool pathIsFound = false;

                foreach (ImGearMetadataNode item in list)
                {
                    if (item.Tag == tag)
                    {
                        if (pathItem != path[path.Length - 1])
                        {
                            if (item is ImGearMetadataTree)
                            {
                                list = (item as ImGearMetadataTree).Children;
                                pathIsFound = true;
                            }
                        }
                        else
                        {
                            pathIsFound = true;
                        }

                        node = item as ImGearMetadataNode;

                        if (pathIsFound)
                            break;
                    }
                }
                // A level with no suitable match ends the whole search with null, even when
                // earlier levels matched.
                if (!pathIsFound)
                    return null;
            }

            // found
            return node;
        }

        /// <include file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/LookUp(System.String[])/*" />
        public ImGearMetadataNode LookUp(string[] path)
        {
            // Walks the path by Name, one name per level, and considers only the first node with
            // that name at each level. Example: {"A", "B"} finds A in this list, then B among A's
            // children.
            ImGearMetadataNodeList list = this;
            ImGearMetadataNode node = null;

            bool searchItem = true;
            for (int pathLevel = 0; pathLevel < path.Length; pathLevel++)
            {
                searchItem = false;

                // find item with the right name on this level
                for (int i = 0; i < list.Count; i++)
                {
                    // check item
                    if (list[i].Name == path[pathLevel])
                    {
                        // Only the last level sets node, so a path matched only partly returns
                        // null.
                        if (pathLevel == path.Length - 1)
                        {
                            node = list[i];
                            searchItem = true;
                            break;
                        }

                        // If the first node with the name is not a tree while the path goes
                        // deeper, the search stops with null; later nodes of the same name are not
                        // tried.
                        if (!(list[i] is ImGearMetadataTree))
                            break;

                        list = (list[i] as ImGearMetadataTree).Children;
                        searchItem = true;
                        break;
                    }
                }
                if (!searchItem)
                    break;
            }

            return node;
        }


        /// <include file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/LookUpLeaf(System.String[])/*" />
        public ImGearMetadataLeaf LookUpLeaf(string[] path)
        {
            // Null when the path is not found or when it ends at a tree.
            return LookUp(path) as ImGearMetadataLeaf;
        }

        /// <include file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/LookUpLeaf(System.Int32)/*" />
        public ImGearMetadataLeaf LookUpLeaf(int tag)
        {
            ImGearMetadataNode node = LookUp(tag);

            // Only the first node with the tag is considered; if it is a tree, null is returned
            // even when a later leaf has the same tag.
            if ((node != null) && (node is ImGearMetadataLeaf))
                return (ImGearMetadataLeaf)node;

            return null;
        }

        internal ImGearMetadataLeaf LookUpLeafByEnum(Enum tag)
        {
            return LookUpLeaf(Convert.ToInt32(tag));
        }

        internal ImGearMetadataLeaf LookUpLeafByPath(Enum[] paths)
        {
            return LookUp(paths) as ImGearMetadataLeaf;
        }

        internal ImGearMetadataTree LookUpTreeByTag(int tag)
        {
            return LookUp(tag) as ImGearMetadataTree;
        }

        internal ImGearMetadataTree LookUpTreeByEnum(Enum tag)
        {
            return LookUpTreeByTag(Convert.ToInt32(tag));
        }


        internal ImGearMetadataTree LookUpTreeByName(string name)
        {
            return LookUp(name) as ImGearMetadataTree;
        }


        internal ImGearMetadataTree LookUpTreeByPath(string[] paths)
        {
            return LookUp(paths) as ImGearMetadataTree;
        }

        internal ImGearMetadataTree LookUpTreeByEnumPath(Enum[] paths)
        {
            return LookUp(paths) as ImGearMetadataTree;
        }




        /// <include file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/Sort()/*" />
        public void Sort()
        {
            // ArrayList.Sort uses each node's CompareTo and so orders by unsigned tag; nodes with
            // equal tags may change order.
            m_NodeList.Sort();
        }

        /// <include file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/RecursiveSort()/*" />
        public void RecursiveSort()
        {
            // Sorts this level, then each subtree's children, all the way down the nesting.
            m_NodeList.Sort();

            foreach (ImGearMetadataNode node in m_NodeList)
            {
                if (node is ImGearMetadataTree)
                    (node as ImGearMetadataTree).Children.RecursiveSort();
            }
        }


        // the stable sort -- it keeps the order by index if all tags are equal
        // for pictorial formats like TIFF, keeping the order of equal items is
        // very important
        internal void SortStable()
        {
            // Example: tags [5, 3, 5] with indices [0, 1, 2] sort to tags [3, 5, 5] with indices
            // [1, 0, 2] or [1, 2, 0]. The run of 5s is then sorted by index, giving [1, 0, 2], so
            // the two 5s are back in insertion order. An empty list skips the loop and stays
            // empty.
            int count = m_NodeList.Count;

            // copy data to array for faster sorting
            ImGearMetadataNode[] data = (ImGearMetadataNode[])
                m_NodeList.ToArray(typeof(ImGearMetadataNode));

            // indices records each node's position before sorting; Array.Sort(data, indices)
            // reorders both arrays together by the nodes.
            int[] indices = new int[count];
            for (int i = 0; i < count; i++)
                indices[i] = i;

            // sort it
            Array.Sort(data, indices);

            // find sections of items with equal tags and sort it by index
            // Note 
            // Compare conpares by tag only
            int sectionStart = 0;
            while (sectionStart < count)
            {
                // Each pass finds a run of equal tags starting at sectionStart; a run of one needs
                // no second sort.
                int sectionEnd = sectionStart + 1;

                // A run ends at the first node whose tag differs from the run's first node.
                while ((sectionEnd < count) && (data[sectionStart].CompareTo(data[sectionEnd]) == 0))
                    sectionEnd++;

                // if we got section of items with equal tags -sort it
                if (sectionStart + 1 != sectionEnd)
                    Array.Sort(indices, data, sectionStart, sectionEnd - sectionStart);

                // The next run starts where this one ended, so each node is visited once by the
                // outer loop.
                sectionStart = sectionEnd;
            }

            // copy data back to list
            m_NodeList = new ArrayList(data);
        }

        /// <summary>
        /// Applies the stable sort at this level, then at every nested tree's children.
        /// </summary>
        internal void StableSortRecursive()
        {
            SortStable();
            foreach (ImGearMetadataNode node in m_NodeList)
            {
                if (node is ImGearMetadataTree)
                    (node as ImGearMetadataTree).Children.StableSortRecursive();
            }
        }


        /// <include file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/Clone()/*" />
        public ImGearMetadataNodeList Clone()
        {
            // Each node is copied through its own Clone. The new list has no owner and the copies
            // have no parent, ready for SetOwner.
            ArrayList newList = new ArrayList(m_NodeList.Count);

            for (int i = 0; i < m_NodeList.Count; i++)
                newList.Add(((ImGearMetadataNode)m_NodeList[i]).Clone());

            return new ImGearMetadataNodeList(newList, null);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <include file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/CopyTo(System.Array,System.Int32)/*" />
        public void CopyTo(Array array, int index)
        {
            m_NodeList.CopyTo(array, index);
        }

        /// <include file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/property[@name='ImGearMetadataNodeList']/Count/*" />
        public int Count
        {
            get { return m_NodeList.Count; }
        }

        /// <include file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/property[@name='ImGearMetadataNodeList']/IsSynchronized/*" />
        public bool IsSynchronized
        {
            get { return m_NodeList.IsSynchronized; }
        }

        /// <include file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/property[@name='ImGearMetadataNodeList']/SyncRoot/*" />
        public object SyncRoot
        {
            get { return m_NodeList.SyncRoot; }
        }

        /// <include file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/GetEnumerator()/*" />
        public IEnumerator GetEnumerator()
        {
            return m_NodeList.GetEnumerator();
        }

        /// <include file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/Add(ImageGear.Core.ImGearMetadataNode)/*" />
        public int Add(ImGearMetadataNode node)
        {
            // Checks run before the node enters the list. The node is then appended and given the
            // owner tree as parent, which is null while the list has no owner.
            CheckNodeForValidity(node);

            int ret = m_NodeList.Add(node);
            node.SetParent(ownerTree);
            return ret;
        }

        /// <include file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/AddOrdered(ImageGear.Core.ImGearMetadataNode)/*" />
        public int AddOrdered(ImGearMetadataNode node)
        {
            int ret = 0;

            CheckNodeForValidity(node);

            int i;
            // Finds the first node with a larger tag, so the new node goes after existing equal
            // tags. Example: tags [1, 3, 3, 7] and a new tag 3 give index 3, just before 7.
            for (i = 0; i < m_NodeList.Count; i++)
            {
                if (((ImGearMetadataNode)m_NodeList[i]).Tag > node.Tag)
                    break;
            }

            m_NodeList.Insert(i, node);

            // The parent is set after insertion, as in Add.
            node.SetParent(ownerTree);
            return ret;
        }

        internal int AddOrReplace(ImGearMetadataNode node)
        {
            // Only the first node with the same tag is removed, and its parent is cleared; later
            // duplicates stay in the list.
            ImGearMetadataNode nodeToRemove = LookUp(node.Tag);


            if (nodeToRemove != null)
                // node with specified tag exist
                Remove(nodeToRemove);

            // ownerTree is already set
            return Add(node);
        }

        int IList.Add(object node)
        {
            // A non-node object fails the cast with InvalidCastException before any check runs.
            return Add((ImGearMetadataNode)node);
        }

        ///<includesource file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/Clear()/*" />
        public void Clear()
        {
            m_NodeList.Clear();
        }

        ///<includesource file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/Contains(ImageGear.Core.ImGearMetadataNode)/*" />
        public bool Contains(ImGearMetadataNode node)
        {
            return m_NodeList.Contains(node);
        }

        bool IList.Contains(object node)
        {
            return Contains((ImGearMetadataNode)node);
        }

        ///<includesource file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/IndexOf(ImageGear.Core.ImGearMetadataNode)/*" />
        public int IndexOf(ImGearMetadataNode node)
        {
            return m_NodeList.IndexOf(node);
        }

        int IList.IndexOf(object node)
        {
            return IndexOf((ImGearMetadataNode)node);
        }

        ///<includesource file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/Insert(System.Int32,ImageGear.Core.ImGearMetadataNode)/*" />
        public void Insert(int index, ImGearMetadataNode node)
        {
            // Same order as Add: check, insert at the index, then parent.
            CheckNodeForValidity(node);
            m_NodeList.Insert(index, node);
            node.SetParent(ownerTree);
        }

        void IList.Insert(int index, object node)
        {
            Insert(index, (ImGearMetadataNode)node);
        }

        ///<includesource file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/IsFixedSize/*" />
        public bool IsFixedSize
        {
            get { return m_NodeList.IsFixedSize; }
        }

        ///<includesource file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/IsReadOnly/*" />
        public bool IsReadOnly
        {
            get { return m_NodeList.IsReadOnly; }
        }

        public void Remove(ImGearMetadataNode node)
        {
            // ArrayList.Remove takes out the first occurrence of the node, and ClearParent then
            // detaches it from its owner.
            m_NodeList.Remove(node);
            node.ClearParent();
        }

        public void Remove(int id)
        {
            // Removes only the first node with this tag; nothing happens when none matches.
            ImGearMetadataNode item = LookUp(id);

            if (item != null)
                Remove(item);
        }

        /// <include file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/Remove(System.String)/*" />
        public void Remove(string name)
        {
            // Removes only the first node whose Name matches, using the same comparison as
            // LookUp(string).
            ImGearMetadataNode item = LookUp(name);

            if (item != null)
                Remove(item);
        }

        void IList.Remove(object node)
        {
            Remove((ImGearMetadataNode)node);
        }

        /// <include file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/method[@name='ImGearMetadataNodeList']/RemoveAt(System.Int32)/*" />
        public void RemoveAt(int index)
        {
            // The node is read before removal so its parent can be cleared afterwards. An
            // out-of-range index fails here, before anything changes.
            ImGearMetadataNode node = (ImGearMetadataNode)m_NodeList[index];
            m_NodeList.RemoveAt(index);
            node.ClearParent();
        }

        /// <include file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/property[@name='ImGearMetadataNodeList']/Item/*" />
        public ImGearMetadataNode this[int index]
        {
            get { return (ImGearMetadataNode)m_NodeList[index]; }
            set
            {
                // check for cyclic references
                ImGearMetadataNode newVal = value;

                // The new node is checked before the old one is detached, so a rejected value
                // leaves the slot and its node untouched.
                CheckNodeForValidity(newVal);

                ((ImGearMetadataNode)m_NodeList[index]).ClearParent();
                m_NodeList[index] = newVal;

                // The replacement gets the owner tree as parent, like a node added by Add.
                newVal.SetParent(ownerTree);
            }
        }

        /// <include file="CoreIncludes\ImGearMetadataNodeList.xml" path="docs/property[@name='ImGearMetadataNodeList']/Item/*" />
        object IList.this[int index]
        {
            get { return this[index]; }
            set { this[index] = (ImGearMetadataNode)value; }
        }

        /// <summary>
        /// Rejects heads, nodes that already have a parent, and the owner tree's parent, or the
        /// owner itself when it has no parent.
        /// </summary>
        private void CheckNodeForValidity(ImGearMetadataNode node)
        {
            // check for cyclic references
            if (node is ImGearMetadataHead)
                ImGearException.ThrowError(
                    ImGearErrorCodes.INVALID_TYPE,
                    ResourceStrings.InvalidHeadObject());

            // A node must be detached from its old owner before it can join this list.
            if (node.Parent != null)
                ImGearException.ThrowError(
                    ImGearErrorCodes.OWNER_ALREADY_ASSIGNED);

            // Example: in a list owned by tree T whose parent is P, adding P raises
            // CYCLIC_REFERENCE here, while adding T already failed above because T has a parent.
            if (ownerTree != null && ownerTree.GetParentOrSelf() == node)
                ImGearException.ThrowError(
                    ImGearErrorCodes.CYCLIC_REFERENCE);
        }
    }
    #endregion
}
