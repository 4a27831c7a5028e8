/*
 * Mirrors an uncompressed pixel image in place, either by swapping whole rows top to bottom or by
 * reversing the order of pixels within each row. Flip picks the direction, and any mode other than
 * HORIZONTAL is treated as vertical.
 */
namespace Imaging {
	using Annotations.Model;
	using ImageGear.Core;

	using System;

	internal sealed class ImageFlipper {
		public static void Flip(AlignedDib image, ImGearFlipModes flipMode) {
			if (ImGearFlipModes.HORIZONTAL == flipMode) {
				FlipHorizontal(image);
			} else {
				FlipVertical(image);
			}
		}

		public static void FlipVertical(AlignedDib image) {
				Array pixels;
				pixels = image.GetImage().Content;
	
				image.GetStride();
				// One-row scratch buffer of the pixel array's own element type, holding
				// Width*ChannelCount elements; any padding past that in a row is not moved.
				Array rowBuf = Array.CreateInstance(pixels.GetType().GetElementType(), image.Width * image.ChannelCount);
	
				// Row i swaps with row Height-1-i; for an odd height the middle row stays put.
				for (int i = 0; i < image.Height / 2; i++) {
					int firstRowOffset = image.GetRaster(i).Offset;
					int lastRowOffset = image.GetRaster(image.Height - i - 1).Offset;
					Array.Copy(pixels, firstRowOffset, rowBuf, 0, rowBuf.Length);
					Array.Copy(pixels, lastRowOffset, pixels, firstRowOffset, rowBuf.Length);
					Array.Copy(rowBuf, 0, pixels, lastRowOffset, rowBuf.Length);
				}
		}

		public static void FlipHorizontal(AlignedDib image) {
			int bytesInRow;
			int columns = image.Height;
			int rowLen = image.Width;

			Array pixels = image.GetImage().Content;

			bytesInRow = image.GetStride();
			int rowOffset = 0;
			// One FlipRow call per image row, stepping the start offset by GetStride().
			for (int col = 0; col < columns; col++) {
				FlipRow(pixels, rowOffset, rowLen, image.ChannelCount, image.BitsPerChannel);
				rowOffset += bytesInRow;
			}
		}

		private static void FlipRow(Array rowBuf, int off, int w, int chn, int bitsize) {
			int from, i;
			int to;
			int end;
			int k;

			from = off;
			// Pixels are swapped as groups of chn elements from both ends toward the middle.
			// Example: w=5, chn=3 gives end=off+6 and to=off+12, so pixels 0 and 4, then 1 and 3
			// are swapped while pixel 2 stays.
			end = off + (w >> 1) * chn;
			to = off + (w - 1) * chn;

			// rowBuf must be the array type matching bitsize; any other bitsize leaves the row
			// unchanged.
			switch (bitsize) {
				case 8:
					byte[] t8 = (byte[]) rowBuf;
					while (from < end) {
						k = to;
						for (i = 0; i < chn; i++) {
							byte tmp = t8[from];
							t8[from++] = t8[k];
							t8[k++] = tmp;
						}
						to -= chn;
					}
					break;
				case 16:
				unchecked {
					short[] t16 = (short[]) rowBuf;

					while (from < end) {
						for (i = 0; i < chn; i++) {
							short tmp = t16[from];
							t16[from++] = t16[to + i];
							t16[to + i] = tmp;
						}
						to -= chn;
					}
				}
				break;

				case 32:
					int[] t32 = (int[]) rowBuf;

					while (from < end) {
						for (i = 0; i < chn; i++) {
							int tmp = t32[from];
							t32[from++] = t32[to + i];
							t32[to + i] = tmp;
						}
						to -= chn;
					}
					break;
			}
		}
	}
}
