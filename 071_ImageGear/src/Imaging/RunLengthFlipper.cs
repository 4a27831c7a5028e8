namespace Imaging {
	using Palettes;
	using Annotations.Model;
	using ImageGear.Core;

	internal sealed class RunLengthFlipper {
		private RunLengthFlipper() { }

		/// <summary>
		/// Flips an image stored as run-length encoded rows.
		/// </summary>
		/// <param name="image">Run-length encoded image.</param>
		/// <param name="flipMode">Either ImGearFlipModes.VERTICAL or ImGearFlipModes.HORIZONTAL.</param>
		public static void Flip(DibBitmap image, ImGearFlipModes flipMode) {
			if (ImGearFlipModes.VERTICAL == flipMode) {
				FlipVertical(image);
			} else {
				MirrorRows(image);
			}
		}

		/// <summary>
		/// Swaps row references from both ends toward the middle, so no pixel data is copied; with
		/// an odd height the middle row stays in place.
		/// </summary>
		public static void FlipVertical(DibBitmap image) {
			for (int i = 0, j = image.Height - 1; i < j; i++, j--) {
				int[] row = image.Rows[i];
				image.Rows[i] = image.Rows[j];
				image.Rows[j] = row;
			}
		}

		public static void MirrorRows(DibBitmap image) {
			int[] rowtemp = ArrayHelpers.CreateRow(image.Width);
			for (int i = 0; i < image.Height; i++) {
				int[] RLERow = image.Rows[i];
				if (ArrayHelpers.IsEmpty(RLERow)) {
					continue;
				}
				// RLERow[0] holds the used length of the row array, and a zero at index 1 shifts
				// where the run boundaries start.
				int startPos = RLERow[1] > 0 ? 1 : 2;
				int n = 1;
				// An odd number of transitions (RLERow[0] - 4) ends the row black: the mirrored row starts black.
				if (DibBitmap.OddParity == DibBitmap.GetParity(RLERow[0] - 4)) {
					rowtemp[n++] = 0;
				}
				// Run boundaries are read backwards and reflected as Width minus position, so the
				// last boundary becomes the first.
				for (int m = RLERow[0] - 4; m >= startPos; m--) {
					rowtemp[n++] = image.Width - RLERow[m];
				}

				// Three Width entries close the row, and rowtemp[0] takes the new used length.
				rowtemp[n++] = image.Width;
				rowtemp[n++] = image.Width;
				rowtemp[n++] = image.Width;

				rowtemp[0] = n;

				// A row array that is too short is replaced with a copy; otherwise the result is
				// written into the existing array.
				if (RLERow.Length < n) {
					image.Rows[i] = ArrayHelpers.Copy(rowtemp);
				} else {
					System.Array.Copy(rowtemp, 0, RLERow, 0, n);
				}
			}
		}

	}
}
