using Annotations.Model;
using ImageGear.Core;
using Palettes;

namespace Imaging {

	/// <summary>
	/// Utilities for to help transform between packed and non-packed raster DIBs.
	/// </summary>
	internal sealed class DibBuilder {

		private DibBuilder() {
		}

		/// <summary>
		/// This copies rows y to y + height - 1 of the packed DIB into a new DIB that is width
		/// pixels wide, clipped starting at column x.
		/// </summary>
		public static ImGearDIB CreateWindow(DibBitmap dib, int x, int y, int width, int height) {
			DibBitmap newdib = new DibBitmap(width, height, dib.ColorSpace, true);
			ImGearDIB.A(newdib, dib);

			{
				for (int i = 0; i < height; i++) {
					newdib.cuv[i] = ClipRow(dib.cuv[y + i], x, width);
				}
			}

			return newdib;
		}

		/// <summary>
		/// Entries from index 1 onward are positions along the row. The two scans find the first
		/// position beyond x and the first at or beyond x + width.
		/// </summary>
		private static int[] ClipRow(int[] origrows, int x, int width) {
			int rowIndex = 0, pixoffset, nextrow;

			if (ArrayHelpers.a(origrows)) {
				return null;
			}

			rowIndex = 1;
			while (origrows[rowIndex] <= x) {
				++rowIndex;
			}

			pixoffset = x + width;
			nextrow = rowIndex;
			while (origrows[nextrow] < pixoffset) {
				++nextrow;
			}

			// A(rowIndex) is the colour at x (the parity of the transitions before it); a window that starts
			// black (0) begins with a transition at 0. (DibBitmap.a is white, 1.)
			bool rpFlag = (DibBitmap.ZeroColor == DibBitmap.A(rowIndex));
			int numOrigrows = ArrayHelpers.cyx + (nextrow - rowIndex) + (rpFlag ? 1 : 0);

			int[] newrows = new int[numOrigrows];
			int rev = 1;

			if (rpFlag) {
				newrows[rev++] = 0;
			}

			while (rowIndex < nextrow) {
				// Kept positions are shifted so that x becomes 0 in the new row.
				newrows[rev++] = origrows[rowIndex++] - x;
			}

			// Three closing entries equal to width terminate the row.
			newrows[rev++] = width;
			newrows[rev++] = width;
			newrows[rev++] = width;

			// Index 0 holds the total length of the array.
			newrows[0] = numOrigrows;

			return newrows;
		}
	}
}
