/*
 * Base for every metadata node: holds the numeric Tag, the metadata Format, an optional display
 * name and a single parent link. SetParent and ClearParent allow at most one owner per node,
 * raising OWNER_ALREADY_ASSIGNED or OWNER_NOT_ASSIGNED otherwise. The head and the node list call
 * these two methods whenever they attach or detach nodes. CompareTo orders nodes by tag alone,
 * which the list's sorts rely on.
 */
using System;
using ImageGear.Formats;
using Resources;

namespace ImageGear.Core
{
    /// <include file="CoreIncludes\ImGearMetadataNode.xml" path="docs/class[@name='ImGearMetadataNode']/*" />
    public abstract class ImGearMetadataNode : ICloneable, IComparable
    {
        #region Internal numbers

        /// <summary>
        /// Owner of this node, a head or a tree; only SetParent and ClearParent change it.
        /// </summary>
        private ImGearMetadataNode m_Parent;

        /// <include file="CoreIncludes\ImGearMetadataNode.xml" path="docs/field[@name='ImGearMetadataNode']/Tag/*" />
        public int Tag;
        /// Name to display if not null.

        protected string m_name;

        /// <include file="CoreIncludes\ImGearMetadataNode.xml" path="docs/field[@name='ImGearMetadataNode']/Format/*" />
        public ImGearMetadataFormats Format;

        #endregion

        #region Public Interface

        /// <include file="CoreIncludes\ImGearMetadataNode.xml" path="docs/method[@name='ImGearMetadataNode']/Clone()/*" />
        public abstract ImGearMetadataNode Clone();

        ///<summary>
        ///     Constructor
        ///</summary>
        internal ImGearMetadataNode()
        { }



        /// <include file="CoreIncludes\ImGearMetadataNode.xml" path="docs/property[@name='Parent']/*" />
        public ImGearMetadataNode Parent
        {
            get { return m_Parent; }
        }

        /// <include file="CoreIncludes\ImGearMetadataNode.xml" path="docs/property[@name='Name']/*" />
        public string Name
        {
            get
            {
                // An explicit name wins; otherwise the name comes from ImGearMetadataDictionary
                // for this Format and Tag.
                if (m_name != null)
                    return m_name;

                return ImGearMetadataDictionary.LookUp(Format, Tag).Name;
            }
            set
            {
                // Null clears the explicit name, so Name falls back to the dictionary again.
                if (value == null)
                    m_name = null;
                else
                    m_name = String.Copy(value);
            }
        }
        /// <include file="CoreIncludes\ImGearMetadataNode.xml" path="docs/property[@name='FormatName']/*" />
        public string FormatName
        {
            get { return ImGearMetadataDictionary.GetFormatName(Format); }
        }
        #endregion

        #region Internal

        // returns the parent node, or this node if it has no parent
        internal ImGearMetadataNode GetParentOrSelf()
        {
            // The node list's cycle check uses this, comparing a candidate node with its owner
            // tree's parent, or with the owner itself at the top.
            if (m_Parent == null)
                return this;

            return m_Parent;
        }


        // Sets the parent node for metadata tree
        internal void SetParent(ImGearMetadataNode parent)
        {
            // A node must be detached with ClearParent before it can be attached elsewhere.
            // Passing null to a parentless node leaves it parentless without error.
            if (m_Parent != null)
                ImGearException.ThrowError(ImGearErrorCodes.OWNER_ALREADY_ASSIGNED, ResourceStrings.NodeHasParent());

            m_Parent = parent;
        }


        // Removes the parent node for metadata tree
        internal void ClearParent()
        {
            // Clearing an unowned node is an error, so callers may detach only nodes that are
            // attached.
            if (m_Parent == null)
                ImGearException.ThrowError(ImGearErrorCodes.OWNER_NOT_ASSIGNED, ResourceStrings.ObjectNoParent());

            m_Parent = null;
        }
        #endregion

        #region ICloneable implementation

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
        #region IComparable implementation

        ///<include file="CoreIncludes\ImGearMetadataNode.xml" path="docs/method[@name='ImGearMetadataNode']/CompareTo(System.Object)/*" />
        public int CompareTo(Object obj)
        {
            int res = 0;

            if (obj is ImGearMetadataNode)
            {
                ImGearMetadataNode node = (ImGearMetadataNode)obj;

                // Tags compare as unsigned values, so a negative tag sorts after every
                // non-negative one: -1 becomes 4294967295 and follows 5. Format and name are
                // ignored, so nodes with equal tags compare as equal.
                if ((uint)Tag < (uint)node.Tag)
                    res = -1;
                else if ((uint)Tag > (uint)node.Tag)
                    res = 1;
                else
                    res = 0;
            }
            else
            {
                // Comparing with anything other than a metadata node, including null, reports
                // PARAMETER_HAS_INVALID_VALUE.
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
            }

            return res;
        }

        #endregion
    }
}
