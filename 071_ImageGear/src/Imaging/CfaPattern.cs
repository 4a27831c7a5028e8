/*
 * Builds the grid that maps each pixel position to a colour-plane index, either from a caller's
 * ImGearCFAColor grid or from a fixed table chosen by ChannelMode. Both constructors fill Pattern
 * and ColorCount first and then derive Rows and Columns from Pattern's two dimensions, so Rows is
 * always dimension 0. GetPatternValue wraps row and column so the grid repeats across the image,
 * and NeighborTable reads it that way.
 */
using ImageGear.Processing;

namespace Imaging {

	/// <summary>
	/// Utility class for holding dither patterns.
	/// Color is the number of the color, per plane.
	/// pattern is the dither pattern, entries indicate color component to write out.
	/// </summary>
	internal class CfaPattern {
        /// <summary>
        /// Number of colour planes: 3 for grids without cyan and for the first four modes, 4 for a
        /// grid with any cyan cell and for the remaining modes.
        /// </summary>
        public int ColorCount;
        public int[,] Pattern;
        public int Columns;
        public int Rows;

        /// <summary>
		/// Constructs an ordered dither pattern based on an ImGearCFAColor array.
		/// </summary>
		/// <param name="cfaGrid"> An ImGear CFA color grid representing the mask.  Each value
		/// results in a color entry in the pattern representing in which color plane the subpixel exists. </param>
		public CfaPattern(ImGearCFAColor[,] cfaGrid) {
	        int maxXDim = cfaGrid.GetLength(0);
	        int maxYDim = cfaGrid.GetLength(1);

	        // The grid's first dimension becomes Pattern's row dimension, so Pattern keeps the
	        // grid's shape.
	        this.Pattern = new int[maxXDim, maxYDim];

	        ColorCount = 3;

	        int y, x;
	        // Any cyan cell makes the grid four-colour; the break leaves only the inner loop, so
	        // later rows are still scanned but cannot change the result.
	        for (y = 0; y < maxXDim; y++) {
		        for (x = 0; x < maxYDim; x++)	{
			        if (cfaGrid[y, x] == ImGearCFAColor.Cyan) {
				        ColorCount = 4;
				        break;
			        }
		        }
	        }

	        // type picks the index mapping: 0 is RGB (Red 0, Green 1, Blue 2), 1 is CMY (Green 0,
	        // Magenta 1, Cyan 2, Yellow 3), 2 is mixed (Cyan 1, Blue 2, Green 3).
	        int type = (ColorCount == 3) ? 0 : 1;

	        for (y = 0; y < maxXDim; y++) {
		        for (x = 0; x < maxYDim; x++) {
			        // A four-colour grid that also holds a cell whose enum value is 0 switches to
			        // the mixed mapping.
			        if (ColorCount == 4 && cfaGrid[y, x] == 0) {
				        type = 2;
			        }
		        }
	        }

	        for (y = 0; y < maxXDim; y++) {
		        for (x = 0; x < maxYDim; x++) {
			        Pattern[y, x] = type == 1 ? this.ToCmyIndex(cfaGrid[y, x]) : (type == 0 ? this.ToRgbIndex(cfaGrid[y, x]) : this.ToMixedIndex(cfaGrid[y, x]));
		        }
	        }

	        Rows = Pattern.GetLength(0);
	        Columns = Pattern.GetLength(1);
        }

        /// <summary>
        /// Each mode yields a fixed 2x2, 4x2 or 8x2 table; a mode not listed leaves Pattern null,
        /// so the Rows assignment below throws.
        /// </summary>
        public CfaPattern(ChannelMode mode) {
	        switch (mode) {
		        case ChannelMode.DefaultChannel:
			        Pattern = new int[,] {{2, 1}, {1, 0}};
			        ColorCount = 3;
			        break;
		        case ChannelMode.DefaultChannelAlt:
			        Pattern = new int[,] {{1, 0}, {2, 1}};
			        ColorCount = 3;
			        break;
		        case ChannelMode.PrimaryChannel:
			        Pattern = new int[,] {{1, 2}, {0, 1}};
			        ColorCount = 3;
			        break;
		        case ChannelMode.PrimaryChannelAlt:
			        Pattern = new int[,] {{0, 1}, {1, 2}};
			        ColorCount = 3;
			        break;
		        case ChannelMode.SecondaryChannel:
			        Pattern = new int[,] {{3, 1}, {2, 0}};
			        ColorCount = 4;
			        break;
		        case ChannelMode.SecondaryChannelAlt:
			        Pattern = new int[,] {{3, 1}, {0, 2}, {1, 3}, {0, 2}};
			        ColorCount = 4;
			        break;
		        case ChannelMode.TertiaryChannel:
			        Pattern = new int[,] {{0, 2}, {3, 1}, {0, 2}, {1, 3}};
			        ColorCount = 4;
			        break;
		        case ChannelMode.TertiaryChannelAlt:
			        Pattern = new int[,] {{0, 2}, {1, 3}, {2, 0}, {3, 1}, {0, 2}, {3, 1}, {2, 0}, {1, 3}};
			        ColorCount = 4;
			        break;
		        case ChannelMode.QuaternaryChannel:
			        Pattern = new int[,] {{2, 0}, {1, 3}, {0, 2}, {3, 1}, {2, 0}, {3, 1}, {0, 2}, {1, 3}};
			        ColorCount = 4;
			        break;
	        }

	        Rows = Pattern.GetLength(0);
	        Columns = Pattern.GetLength(1);
        }

        /// <summary>
        /// Adding the dimension before the modulo wraps offsets down to minus one dimension, so row
        /// -1 on a 2-row pattern reads row 1; more negative values give a negative index and throw.
        /// </summary>
        public int GetPatternValue(int row, int column) {
	        int maxXDim = Pattern.GetLength(0);
	        int maxYDim = Pattern.GetLength(1);

	        return (Pattern[(maxXDim + row) % maxXDim, (maxYDim + column) % maxYDim]);
        }

        /// <summary>
        /// Colours outside a mapping's cases fall through to plane 0.
        /// </summary>
        private int ToRgbIndex(ImGearCFAColor color) {
	        switch (color) {
		        case ImGearCFAColor.Blue:
			        return 2;
		        case ImGearCFAColor.Green:
			        return 1;
		        case ImGearCFAColor.Red:
			        return 0;
	        }
	        return 0;
        }

        private int ToCmyIndex(ImGearCFAColor color) {
	        switch (color) {
		        case ImGearCFAColor.Yellow:
			        return 3;
		        case ImGearCFAColor.Magenta:
			        return 1;
		        case ImGearCFAColor.Cyan:
			        return 2;
		        case ImGearCFAColor.Green:
			        return 0;
	        }
	        return 0;
        }

        private int ToMixedIndex(ImGearCFAColor color) {
	        switch (color) {
		        case ImGearCFAColor.Blue:
			        return 2;
		        case ImGearCFAColor.Cyan:
			        return 1;
		        case ImGearCFAColor.Green:
			        return 3;
	        }
	        return 0;
        }
    }
}
