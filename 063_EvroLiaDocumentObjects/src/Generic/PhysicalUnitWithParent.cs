/*
 * Base for physical units that keep a typed link to a parent in the document tree and answer tree
 * questions by walking that link upward. The Parent setter accepts a parent only when that parent
 * already lists this object among its children, so the child must be added to the parent first.
 * Ancestor and sibling queries then compare references along the chain.
 */
using System;
using EvroLia.Serialization;
using EvroLia.Geometry;
using EvroLia.Messaging;


namespace EvroLia.DocumentObjects.Generic
{
    public abstract class PhysicalUnitWithParent<ParentT> : PhysicalUnit, IDocumentObjectWithParent
        where ParentT : class, IDocumentObjectWithChildren
    {
        #region instance variables
        protected ParentT _parent;
        #endregion //instance variables

        #region public methods
        public PhysicalUnitWithParent() {}
        #endregion //public methods

        #region IDocumentObjectWithParent

        public IDocumentObjectWithChildren Parent
        {
            get { return _parent as IDocumentObjectWithChildren; }
            // Null clears the link. A value that is not a ParentT, or that does not yet hold this
            // object as a child, raises Hint InvalidType and leaves the old parent in place.
            set 
            {
                if (value == null)
                    _parent = null;
                else if (value as ParentT != null)
                {
                    if(value.GetChildIndex(this) != -1)
                        _parent = value as ParentT;
                    else
                        throw new Hint(HintType.InvalidType);
                }
                else
                    throw new Hint(HintType.InvalidType);
            }
        }
        #endregion // IDocumentObjectWithParent

        #region debugging
        public override string ToString()
        {
            return string.Format("{0}:", GetType().ToString());
        }
        #endregion // debugging
        #region public methods

        #region IDocumentObjectWithParent
        public bool IsChildOf(IDocumentObjectWithChildren other)
        {
            return _parent == other;   
        }

        /// <summary>
        /// Compares parents by reference, so two parentless objects count as siblings, and an
        /// object is a sibling of itself.
        /// </summary>
        public bool IsSiblingOf(IDocumentObject other)
        {
            IDocumentObjectWithParent owp = other as IDocumentObjectWithParent;
            if(owp == null)
                return false;
            return _parent == owp.Parent;
        }
        // Get the first ancestor that is of type 'type'. If the type is not found, return null.
        public IDocumentObjectWithChildren GetAncestorOfType(System.Type type)
        {
            IDocumentObjectWithParent current = this as IDocumentObjectWithParent;
            IDocumentObjectWithChildren parent = null;
            
            // The match is on the exact runtime type, not a base type. This object itself counts
            // when its type matches and it implements IDocumentObjectWithChildren; otherwise the
            // search starts with its parent.
            if (this.GetType() == type)
                parent = this as IDocumentObjectWithChildren;

            while (parent == null && current != null)
            {
                parent = current.Parent;
                if (parent != null)
                {
                    if (parent.GetType() != type)
                    {
                        parent = null;
                        current = current.Parent as IDocumentObjectWithParent;
                    }
                }
                else
                    break;
            }
            return parent;
        }

        /// <summary>
        /// Checks if the object has a certain document object as one of the ancestors. If not, it returns false.
        /// </summary>
        /// <param name="otherDocObj">The object to be searched for being an ancestor of this</param>
        public bool HasAncestor(IDocumentObjectWithChildren otherDocObj)
        {
            bool hasAncestor = false;
            IDocumentObjectWithParent current = this as IDocumentObjectWithParent;
            // The first pass also tests this object itself, so an object passed as its own
            // ancestor yields true. The walk ends at the first object without a parent.
            while (current != null)
            {
                if (current == otherDocObj || (current.Parent != null && current.Parent == otherDocObj))
                {
                    hasAncestor = true;
                    break;
                }
                current = current.Parent as IDocumentObjectWithParent;
            }

            return hasAncestor;
        }
        #endregion // IDocumentObjectWithParent

        #region private methods

        #endregion // private methods
        #endregion // public methods
    }
}
