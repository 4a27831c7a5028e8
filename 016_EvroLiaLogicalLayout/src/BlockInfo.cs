using System.Collections.Generic;
using System.Text.RegularExpressions;
using EvroLia.DocumentObjects;
using EvroLia.Geometry;
using EvroLia.DocumentObjects.Generic;

namespace EvroLia.LogicalLayout
{
    /// <summary>
    /// Allows to cache and configure block analysis
    /// </summary>
    public class BlockInfo
    {
        protected TextBlock _block;
        public LineStructureStatistics LineStructureStatistics;
        /// <summary>
        /// Keyed by line index inside the block; each value holds one match per symbol in that
        /// line's numbering, outermost first.
        /// </summary>
        public Dictionary<int, List<Match>> LineNumber_ItemSymbol = new Dictionary<int, List<Match>>();
        /// <summary>
        /// Classifiers append proposals here, and no step shown here removes or deduplicates them.
        /// </summary>
        public List<BlockType> BlockTypeProposals = new List<BlockType>();

        /// <summary>
        /// Initialize with reference block
        /// </summary>
        /// <param name="block">The TextBlock to be analyzed</param>
        public BlockInfo(TextBlock block)
        {
            _block = block;
        }

        public TextBlock Block
        {
            get
            {
                return _block;
            }
        }

    }

}
