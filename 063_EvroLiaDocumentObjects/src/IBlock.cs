/*
 * Block contract combining geometry, parent and children with four predicates that classify the
 * block's content kind.
 */
namespace EvroLia.DocumentObjects
{
  public interface IBlock : IDocumentObjectWithGeometry, IDocumentObjectWithParent, IDocumentObjectWithChildren
  {
    bool IsTextBlock();
    bool IsPhotoBlock();
    bool IsLineDrawingBlock();
    bool IsUnknownBlockType();
  }
}
