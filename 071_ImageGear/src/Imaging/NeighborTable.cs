/*
 * For one pixel position, lists per colour plane the offsets into a flat sample buffer with row
 * length stride that reach nearby pixels of that colour, read from the wrapping CFA pattern.
 */
namespace Imaging {

	internal class NeighborTable {
		
		public int[][] Neighbors;

        public NeighborTable(CfaPattern pattern, int row, int column, int stride, int mode) {
	        this.Neighbors = new int[pattern.ColorCount][];

	        for (int color = 0; color < pattern.ColorCount; color++) {
		        // With mode 0 a pixel already of this colour uses only itself (offset 0);
		        // otherwise every 3x3 cell of that colour, centre included, counts, in row-major
		        // order as stride*r + s.
		        if (pattern.GetPatternValue(row, column) == color && mode == 0) {
			        this.Neighbors[color] = new int[1];
			        this.Neighbors[color][0] = 0;
		        }
		        else {
			        int maskCount = 0;

			        for (int r = -1; r <= 1; r++) {
				        for (int s = -1; s <= 1; s++) {
					        if (pattern.GetPatternValue(r + row, s + column) == color) {
						        ++maskCount;
					        }
				        }
			        }

			        this.Neighbors[color] = new int[maskCount];

			        maskCount = 0;
			        for (int r = -1; r <= 1; r++) {
				        for (int s = -1; s <= 1; s++) {
					        if (pattern.GetPatternValue(r + row, s + column) == color) {
						        this.Neighbors[color][maskCount++] = (stride * r) + s;
					        }
				        }
			        }
		        }
	        }
        }
    }
}
