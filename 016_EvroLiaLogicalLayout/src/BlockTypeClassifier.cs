/*
 * Adds Enumeration as a block type proposal when the block has any item-symbol lines; a null block
 * is ignored.
 */
namespace EvroLia.LogicalLayout
{
    public class BlockTypeClassifier
    {
        public void Classify(BlockInfo blockInfo)
        {
            if((blockInfo != null) && (blockInfo.LineNumber_ItemSymbol.Count > 0))
            blockInfo.BlockTypeProposals.Add(BlockType.Enumeration);
        }
    }
}
