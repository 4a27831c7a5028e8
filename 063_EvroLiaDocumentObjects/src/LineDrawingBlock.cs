/*
 * Marks a page block as a line drawing: its type queries answer true for line drawing and false
 * for unknown block type, and everything else comes from Block.
 */
using EvroLia.Serialization;
using EvroLia.Geometry;
using EvroLia.DocumentObjects.Generic;

namespace EvroLia.DocumentObjects
{
    [XmlSerializableAttribute("LineDrawingBlock")]
    public class LineDrawingBlock : Block<Page,IDocumentObjectWithParentAndGeometry>
    {
        #region constructors

        public LineDrawingBlock(){}

        public LineDrawingBlock(IntParallelogram geometry, Page parent):base(geometry, parent){}

        #endregion

        #region public methods

        /// <summary>
        /// Returns a block made by the parameterless constructor, so neither the geometry nor the
        /// parent of this block is carried into the copy.
        /// </summary>
        public override IDocumentObject CloneData()
        {
            return new LineDrawingBlock();
        }
        #endregion

        #region public properties

        public override bool IsLineDrawingBlock()
        {
            return true;
        }

        public override bool IsUnknownBlockType()
        {
            return false;
        }
        #endregion
    }
}
