using EvroLia.Serialization;
using EvroLia.Messaging;
using EvroLia.Geometry;

namespace EvroLia.DocumentObjects.Generic
{
    [XmlSerializable("Block")]
    public abstract class Block<ParentT, ChildT> : PhysicalUnitWithParentChildrenAndGeometry<ParentT,ChildT>, IBlock
        where ParentT: class, IDocumentObjectWithChildren
        where ChildT: class, IDocumentObjectWithParentAndGeometry
    {
        public Block() {}
        /// <summary>
        /// The geometry is set before registering with the parent, so the parent sees a complete
        /// block. parent must not be null.
        /// </summary>
        public Block(IntParallelogram geometry, Page parent)
        {
            Geometry = geometry;
            parent.AddChild(this);
        }

        #region IDocumentObjectWithGeometry

        // being applicable only for SpBlock but not for TextCluster.
        public virtual bool IsTextBlock()
        {
            return false;
        }

        // being applicable only for SpBlock but not for TextCluster.
        public virtual bool IsPhotoBlock()
        {
            return false;
        }

        // being applicable only for SpBlock but not for TextCluster.
        public virtual bool IsLineDrawingBlock()
        {
            return false;
        }

        // being applicable only for SpBlock but not for TextCluster.
        public virtual bool IsIntermediateBlock()
        {
            return false;
        }

        /// <summary>
        /// Base blocks report an unknown type; subclasses that override one of the Is methods
        /// should also override this one.
        /// </summary>
        public virtual bool IsUnknownBlockType()
        {
            return true;
        }

        #endregion IDocumentObjectWithGeometry
    }
}
