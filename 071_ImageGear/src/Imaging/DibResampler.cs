/*
 * Resizes and shifts two-color images whose rows are run-length transition lists. In each list,
 * entry 0 holds the entry count, the following entries are ascending columns where the color
 * flips, and the list ends with three copies of the row width. Interpolate checks the requested
 * size against the options, creates a target DIB with the source's properties and passes it to one
 * row resampler. Each resampler picks source rows by scaled row index and builds every target row
 * in a reused buffer before copying it in. The halftone modes hand the whole image to a
 * HalftoneResampler instead. ShiftDib places the source at an offset inside a new image and fills
 * the uncovered area with a color taken from the fill pixel.
 */
using System;
using Annotations.Model;
using BitmapCodec;
using ImageGear.Core;
using ImageGear.Processing;
using Palettes;
using Pipelines;

namespace Imaging
{
	internal sealed class DibResampler
	{
		private DibResampler()
		{
		}

		/// <summary>
		/// Builds an image whose pixel (x, y) comes from source pixel (x - offsetX, y - offsetY).
		/// Each covered row's transitions are shifted by offsetX, and transitions that land left of
		/// column 0 or at or past the target width are dropped. Extra transitions are added where a
		/// margin needs the fill color.
		/// </summary>
		public static ImGearDIB ShiftDib(DibBitmap source, int newWidth, int newHeight, int offsetX, int offsetY, ImGearPixel fillPixel)
		{
			DibBitmap result = (DibBitmap)ImGearDIB.CreateDib(newWidth, newHeight, source.ColorSpace, source.ChannelDepths, true);
			ImGearDIB.CopyProperties(result, source);
			int width = result.Width;
			int height = result.Height;
			int sourceWidth = source.Width;
			int sourceHeight = source.Height;
			int fill;
			if (fillPixel != null)
			{
				// Only channel 0 of the fill pixel is read: zero selects ZeroColor and any other
				// value selects OneColor. A null pixel also gives OneColor.
				fill = ((fillPixel[0] == 0) ? DibBitmap.ZeroColor : DibBitmap.OneColor);
			}
			else
			{
				fill = DibBitmap.OneColor;
			}
			// In the blank rows built below, a row with no transition at 0 is OneColor, so a
			// ZeroColor fill needs one extra leading 0 transition; leadingZero is that extra entry
			// count.
			int leadingZero = (fill == DibBitmap.ZeroColor) ? 1 : 0;
			// Scratch row reused for every covered row; each finished row is copied out of it
			// rather than stored directly.
			int[] row = RunLengthRows.Allocate(sourceWidth + 3);
			// True when the shifted source lies wholly left or right of the target, which makes
			// every row blank.
			bool outside = -offsetX >= sourceWidth || offsetX >= width;
			for (int y = 0; y < height; y++)
			{
				int outIndex = 0;
				// Rows the source does not cover get a fresh list: the count (4, or 5 with the
				// leading 0), the optional 0 transition, and the three width sentinels.
				if (outside || y < offsetY || y >= offsetY + sourceHeight)
				{
					int[] blankRow = RunLengthRows.Allocate(leadingZero);
					blankRow[outIndex++] = leadingZero + 4;
					if (fill == DibBitmap.ZeroColor)
					{
						blankRow[outIndex++] = 0;
					}
					blankRow[outIndex++] = width;
					blankRow[outIndex++] = width;
					blankRow[outIndex] = width;
					result.Rows[y] = blankRow;
					continue;
				}
				int[] sourceRow = source.Rows[y - offsetY];
				// Leaves entry 0 free for the count, which is written once the row is done.
				outIndex++;
				int inIndex = 1;
				// With a positive offset and a ZeroColor fill, a 0 transition colors the left
				// margin, and a transition at offsetX restores the source's starting color. If the
				// source row itself begins with a transition at 0, the margin and the source start
				// already match, so no transition is written at offsetX and the source's own 0 is
				// skipped.
				if (offsetX > 0)
				{
					if (fill == DibBitmap.ZeroColor)
					{
						row[outIndex++] = 0;
						if (sourceRow[inIndex] == 0)
						{
							inIndex++;
						}
						else
						{
							row[outIndex++] = offsetX;
						}
					}
				}
				else if (offsetX < 0)
				{
					// Skips transitions that would land left of column 0. Example: offsetX = -5
					// with transitions 3 and 10 skips 3 and leaves inIndex at 2; an even index
					// means an odd number were skipped, so a 0 transition is added and 10 becomes
					// 5.
					for (; sourceRow[inIndex] + offsetX < 0; inIndex++)
					{
					}
					if ((inIndex & 1) == 0)
					{
						row[outIndex++] = 0;
					}
				}
				while (true)
				{
					if (sourceRow[inIndex] >= sourceWidth)
					{
						// When the target extends past the source's right edge and the sentinel's
						// index parity differs from fill, a transition at that edge switches the
						// right margin to the fill color.
						if ((inIndex & 1) != fill && width > sourceWidth + offsetX)
						{
							row[outIndex++] = sourceWidth + offsetX;
						}
						break;
					}
					int shifted = sourceRow[inIndex] + offsetX;
					// Transitions shifted to or past the target width are cut off; the sentinels
					// appended next close the row.
					if (shifted >= width)
					{
						break;
					}
					row[outIndex++] = shifted;
					inIndex++;
				}
				row[outIndex++] = width;
				row[outIndex++] = width;
				row[outIndex++] = width;
				// Entry 0 gets the number of entries written, counting itself and the three
				// sentinels.
				row[0] = outIndex;
				result.Rows[y] = RunLengthRows.Copy(row);
			}
			return result;
		}

		/// <summary>
		/// Raises an error through ValidateDimensions when the size change is not allowed for the
		/// options, and raises NOT_IMPLEMENTED_YET for an interpolation type the switch does not
		/// list.
		/// </summary>
		public static ImGearDIB Interpolate(DibBitmap source, int newWidth, int newHeight, ImGearInterpolationOptions options)
		{
			ValidateDimensions(source, newWidth, newHeight, options);
			// Gray-scale options produce a depth-4 result; all other options produce depth 1.
			int[] channelDepths = new int[1]
			{
				(!(options is ImGearGrayScaleInterpolationOptions)) ? 1 : 4
			};
			ImGearDIB result = ImGearDIB.CreateDib(newWidth, newHeight, source.ColorSpace, channelDepths, true);
			ImGearDIB.CopyProperties(result, source);
			switch (options.interpolationType)
			{
			case ImGearInterpolations.NONE:
				ResampleNone((DibBitmap)result, source);
				break;
			case ImGearInterpolations.BILINEAR:
				ResampleBilinear((DibBitmap)result, source);
				break;
			case ImGearInterpolations.AVERAGE:
				ResampleAverage((DibBitmap)result, source);
				break;
			case ImGearInterpolations.NEAREST_NEIGHBOR:
				ResampleNearestNeighbor((DibBitmap)result, source);
				break;
			case ImGearInterpolations.GRAYSCALE:
				ResampleHalftone(result, source, options);
				break;
			case ImGearInterpolations.PRESERVE_BLACK:
				ResampleHalftone(result, source, options);
				break;
			case ImGearInterpolations.PRESERVE_WHITE:
				ResampleHalftone(result, source, options);
				break;
			default:
				ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, "Interpolation.", (int)options.interpolationType);
				break;
			}
			return result;
		}

		/// <summary>
		/// Picks a row method by comparing widths only. All three methods map each target row to
		/// source row floor(y * sourceHeight / targetHeight).
		/// </summary>
		private static void ResampleNone(DibBitmap target, DibBitmap source)
		{
			if (target.Width == source.Width)
			{
				CopyRows(target, source);
			}
			else if (target.Width > source.Width)
			{
				StretchRows(target, source);
			}
			else
			{
				ShrinkRows(target, source);
			}
		}

		private static void CopyRows(DibBitmap target, DibBitmap source)
		{
			double yScale = (double)source.Height / (double)target.Height;
			for (int y = 0; y < target.Height; y++)
			{
				// Example: a source height of 10 and a target height of 4 give yScale 2.5 and
				// source rows 0, 2, 5 and 7.
				target.Rows[y] = RunLengthRows.Copy(source.Rows[(int)((double)y * yScale)]);
			}
		}

		private static void StretchRows(DibBitmap target, DibBitmap source)
		{
			double yScale = (double)source.Height / (double)target.Height;
			double xScale = (double)target.Width / (double)source.Width;
			int[] row = RunLengthRows.Allocate(target.Width);
			for (int y = 0; y < target.Height; y++)
			{
				int sourceY = (int)((double)y * yScale);
				int[] sourceRow = source.Rows[sourceY];
				// An empty source row is not written, so that target row stays as CreateDib made
				// it.
				if (!RunLengthRows.IsEmpty(sourceRow))
				{
					int end = sourceRow[0] - 3;
					int index;
					for (index = 1; index < end; index++)
					{
						// Each transition is scaled by the width ratio and truncated. No
						// transition is added or dropped, so the count ends up equal to the
						// source's count.
						row[index] = (int)(xScale * (double)sourceRow[index]);
					}
					row[index++] = target.Width;
					row[index++] = target.Width;
					row[index++] = target.Width;
					row[0] = index;
					target.Rows[y] = RunLengthRows.Copy(row);
				}
			}
		}

		/// <summary>
		/// Shrinking can map several transitions to the same column, and repeat counts the equal
		/// neighbours. An odd number of hits keeps one transition, and an even number cancels them.
		/// Example: xScale 0.5 turns transitions 4, 5 and 10 into 2, 2 and 5; the pair at 2
		/// cancels, leaving only 5.
		/// </summary>
		private static void ShrinkRows(DibBitmap target, DibBitmap source)
		{
			double yScale = (double)source.Height / (double)target.Height;
			double xScale = (double)target.Width / (double)source.Width;
			int[] row = RunLengthRows.Allocate(target.Width);
			for (int y = 0; y < target.Height; y++)
			{
				int sourceY = (int)((double)y * yScale);
				int[] sourceRow = source.Rows[sourceY];
				if (!RunLengthRows.IsEmpty(sourceRow))
				{
					int repeat = 0;
					int outIndex = 0;
					// int.MaxValue is a start value that no scaled transition equals, so the first
					// transition is always written.
					row[0] = int.MaxValue;
					int inIndex = 1;
					int end = sourceRow[0] - 3;
					while (inIndex < end)
					{
						int x = (int)((double)sourceRow[inIndex++] * xScale);
						if (x == row[outIndex])
						{
							repeat++;
							continue;
						}
						// An even repeat count means the previous value was hit an odd number of
						// times, so it is kept and the new value is appended. Otherwise the new
						// value overwrites it.
						if (repeat % 2 == 0)
						{
							outIndex++;
						}
						row[outIndex] = x;
						repeat = 0;
					}
					// When the last values cancelled, the transition is kept and paired with one
					// at the next column, leaving a one-pixel run. This only happens when that
					// column is still below the last column.
					if (1 == repeat % 2 && target.Width - 1 > row[outIndex])
					{
						row[outIndex + 1] = row[outIndex] + 1;
						outIndex++;
					}
					row[++outIndex] = target.Width;
					row[++outIndex] = target.Width;
					row[++outIndex] = target.Width;
					row[0] = ++outIndex;
					target.Rows[y] = RunLengthRows.Copy(row);
				}
			}
		}

		/// <summary>
		/// Enlarges by taking, from the 2 by 2 block of source pixels around the exact source
		/// position, the pixel nearest to it. For each target column, index pointers are walked
		/// forward through the top and bottom rows to the first transition past the sampled column;
		/// a run's index parity gives its color.
		/// </summary>
		private static void ResampleBilinear(DibBitmap target, DibBitmap source)
		{
			double xScale = (double)source.Width / (double)target.Width;
			double yScale = (double)source.Height / (double)target.Height;
			int[] row = RunLengthRows.Allocate(target.Width);
			// Empty source rows are read as a blank row of source width, so the pointer walks
			// still meet width sentinels.
			int[] blankRow = RunLengthRows.CreateBlank(source.Width);
			for (int y = 0; y < target.Height; y++)
			{
				double rowFraction = yScale * (double)y;
				int topY = (int)rowFraction;
				int[] topRow = source.Rows[topY];
				if (RunLengthRows.IsEmpty(topRow))
				{
					topRow = blankRow;
				}
				// The last row and the last column pair with themselves, so the walks stop at a
				// real transition or a sentinel and never run past them.
				int bottomY = Math.Min(topY + 1, source.Height - 1);
				int[] bottomRow = source.Rows[bottomY];
				if (RunLengthRows.IsEmpty(bottomRow))
				{
					bottomRow = blankRow;
				}
				int outIndex = 1;
				int topIndex = 1;
				int bottomIndex = 1;
				rowFraction -= (double)topY;
				for (int x = 0; x < target.Width; x++)
				{
					double columnFraction = (double)x * xScale;
					int sourceX = (int)columnFraction;
					// The pointers only move forward, which works because sourceX never decreases
					// as x grows.
					while (sourceX >= topRow[topIndex])
					{
						topIndex++;
					}
					while (sourceX >= bottomRow[bottomIndex])
					{
						bottomIndex++;
					}
					int nextX = Math.Min(sourceX + 1, source.Width - 1);
					int topNextIndex = topIndex;
					int bottomNextIndex = bottomIndex;
					while (nextX >= topRow[topNextIndex])
					{
						topNextIndex++;
					}
					while (nextX >= bottomRow[bottomNextIndex])
					{
						bottomNextIndex++;
					}
					columnFraction -= (double)sourceX;
					int runIndex;
					// Example: rowFraction 0.7 with columnFraction 0.3 selects the bottom row at
					// sourceX.
					if (rowFraction < 0.5)
					{
						runIndex = (columnFraction < 0.5) ? topIndex : topNextIndex;
					}
					else
					{
						runIndex = (columnFraction < 0.5) ? bottomIndex : bottomNextIndex;
					}
					// The parity of outIndex tracks the output's current color in the same
					// convention. A mismatch means the color changes at x, so a transition is
					// written, and that also flips the parity.
					if ((runIndex & 1) != (outIndex & 1))
					{
						row[outIndex++] = x;
					}
				}
				row[outIndex++] = target.Width;
				row[outIndex++] = target.Width;
				row[outIndex++] = target.Width;
				row[0] = outIndex;
				target.Rows[y] = RunLengthRows.Copy(row);
			}
		}

		/// <summary>
		/// Uses the same neighbourhood walk as ResampleBilinear, but the color is a vote of the
		/// four neighbours: parity is 1 when at least two of the four run indices are odd, so a
		/// two-two tie goes to odd. Example: indices 1, 1, 2 and 2 sum to 2 and give parity 1.
		/// </summary>
		private static void ResampleAverage(DibBitmap target, DibBitmap source)
		{
			double xScale = (double)source.Width / (double)target.Width;
			double yScale = (double)source.Height / (double)target.Height;
			int[] row = RunLengthRows.Allocate(target.Width);
			int[] blankRow = RunLengthRows.CreateBlank(source.Width);
			for (int y = 0; y < target.Height; y++)
			{
				int topY = (int)(yScale * (double)y);
				int[] topRow = source.Rows[topY];
				if (RunLengthRows.IsEmpty(topRow))
				{
					topRow = blankRow;
				}
				int bottomY = Math.Min(topY + 1, source.Height - 1);
				int[] bottomRow = source.Rows[bottomY];
				if (RunLengthRows.IsEmpty(bottomRow))
				{
					bottomRow = blankRow;
				}
				int outIndex = 1;
				int topIndex = 1;
				int bottomIndex = 1;
				for (int x = 0; x < target.Width; x++)
				{
					int sourceX = (int)((double)x * xScale);
					while (sourceX >= topRow[topIndex])
					{
						topIndex++;
					}
					while (sourceX >= bottomRow[bottomIndex])
					{
						bottomIndex++;
					}
					int nextX = Math.Min(sourceX + 1, source.Width - 1);
					int topNextIndex = topIndex;
					int bottomNextIndex = bottomIndex;
					while (nextX >= topRow[topNextIndex])
					{
						topNextIndex++;
					}
					while (nextX >= bottomRow[bottomNextIndex])
					{
						bottomNextIndex++;
					}
					int parity = (2 > (topIndex & 1) + (topNextIndex & 1) + (bottomIndex & 1) + (bottomNextIndex & 1)) ? 0 : 1;
					if (parity != (outIndex & 1))
					{
						row[outIndex++] = x;
					}
				}
				row[outIndex++] = target.Width;
				row[outIndex++] = target.Width;
				row[outIndex++] = target.Width;
				row[0] = outIndex;
				target.Rows[y] = RunLengthRows.Copy(row);
			}
		}

		/// <summary>
		/// Rounds halves down: 2.5 gives 2, 2.6 gives 3, and -0.5 gives -1.
		/// </summary>
		private static int Round(double value)
		{
			double floor = Math.Floor(value);
			if (value - floor <= 0.5)
			{
				return (int)floor;
			}
			return (int)Math.Ceiling(value);
		}

		/// <summary>
		/// Picks source rows and transition columns by Round of the scaled position, clamping the
		/// row to the last source row. With equal widths, the raster content is stored without
		/// RunLengthRows.Copy. Enlarging scales every transition. Shrinking merges transitions that
		/// land on the same column and sets each collapsed column's color by sampling the source.
		/// </summary>
		private static void ResampleNearestNeighbor(DibBitmap target, DibBitmap source)
		{
			int width = target.Width;
			int height = target.Height;
			int sourceWidth = source.Width;
			int sourceHeight = source.Height;
			double xScale = (double)width / (double)sourceWidth;
			double inverseXScale = (double)sourceWidth / (double)width;
			double yScale = (double)sourceHeight / (double)height;
			int collapseStart = 0;
			int[] merged = null;
			// One buffer holds the enlarged row, or when shrinking, the compacted row built from
			// its end.
			int[] row = RunLengthRows.Allocate(Math.Max(sourceWidth, width) + 4);
			if (xScale < 1.0)
			{
				merged = RunLengthRows.Allocate(sourceWidth + 4);
			}
			for (int y = 0; y < height; y++)
			{
				int sourceY = Round(yScale * (double)y);
				if (sourceY > sourceHeight - 1)
				{
					sourceY = sourceHeight - 1;
				}
				int[] sourceRow = (int[])source.GetRaster(sourceY).Content;
				if (xScale == 1.0)
				{
					target.Rows[y] = sourceRow;
				}
				else if (xScale > 1.0)
				{
					row[0] = sourceRow[0];
					int index;
					for (index = 1; index < sourceRow[0] - 3; index++)
					{
						row[index] = Round(xScale * (double)sourceRow[index]);
					}
					row[index++] = width;
					row[index++] = width;
					row[index++] = width;
					target.Rows[y] = RunLengthRows.Copy(row);
				}
				else
				{
					int repeat = 0;
					int outIndex = 0;
					// merged[0] holds 65535 only so the first scaled transition has a value to
					// compare against.
					merged[0] = 65535;
					int end = sourceRow[0] - 3;
					for (int inIndex = 1; inIndex < end; inIndex++)
					{
						int x = Round(xScale * (double)sourceRow[inIndex]);
						if (x == merged[outIndex])
						{
							if (repeat == 0)
							{
								// collapseStart records the source index of the first transition
								// in a run of equal scaled values.
								collapseStart = inIndex - 1;
							}
							repeat++;
							continue;
						}
						if (repeat == 0)
						{
							// A transition that lands on the target width ends the row and is not
							// kept.
							if (x == width)
							{
								break;
							}
							merged[++outIndex] = x;
							continue;
						}
						// Maps the collapsed column back into the source and scans from
						// collapseStart to the first transition past it. Comparing that index's
						// parity with collapseStart's parity shows whether the source at that
						// column still has the color that preceded the collapse.
						int sourceX = Round(inverseXScale * (double)merged[outIndex]);
						int probe = collapseStart;
						while (probe <= end && sourceRow[probe] <= sourceX)
						{
							probe++;
						}
						int probeParity = (probe % 2 == 1) ? 1 : 0;
						int startParity = (collapseStart % 2 == 1) ? 1 : 0;
						// Same color: with an odd number of hits the surviving transition moves
						// one column right, so the left color covers the collapsed column; with an
						// even number the pair cancels and x overwrites it. Different color: an
						// odd count keeps the transition, and an even count adds a one-pixel run
						// at the next column.
						if (startParity == probeParity)
						{
							if (repeat % 2 == 0)
							{
								merged[outIndex]++;
								merged[++outIndex] = x;
							}
							else
							{
								merged[outIndex] = x;
							}
						}
						else if (repeat % 2 == 0)
						{
							merged[++outIndex] = x;
						}
						else
						{
							merged[outIndex + 1] = merged[outIndex] + 1;
							outIndex += 2;
							merged[outIndex] = x;
						}
						repeat = 0;
						// An x equal to the width was written just above, so it is removed again
						// before stopping.
						if (x == width)
						{
							outIndex--;
							break;
						}
					}
					// A collapse still open at the end of the row is settled the same way, with no
					// following transition to append.
					if (repeat > 0)
					{
						int sourceX = Round(inverseXScale * (double)merged[outIndex]);
						int probe = collapseStart;
						while (probe <= end && sourceRow[probe] <= sourceX)
						{
							probe++;
						}
						int probeParity = (probe % 2 == 1) ? 1 : 0;
						int startParity = (collapseStart % 2 == 1) ? 1 : 0;
						if (startParity == probeParity)
						{
							if (repeat % 2 == 0)
							{
								merged[outIndex]++;
							}
							else
							{
								outIndex--;
							}
						}
						else if (repeat % 2 == 1)
						{
							merged[outIndex + 1] = merged[outIndex] + 1;
							outIndex++;
						}
					}
					// Compacts merged into the end of row, cancelling adjacent equal values in
					// pairs. Example: merged 2, 5, 5, 9 leaves 2 and 9 at the end of row, so the
					// count is 2 and entry 0 becomes 6.
					int writeIndex = outIndex;
					int readIndex;
					for (readIndex = outIndex; readIndex > 1; readIndex--)
					{
						if (merged[readIndex] == merged[readIndex - 1])
						{
							readIndex--;
						}
						else
						{
							row[writeIndex--] = merged[readIndex];
						}
					}
					if (readIndex == 1)
					{
						row[writeIndex--] = merged[1];
					}
					// Moves the surviving transitions to the front and appends the three width
					// sentinels; entry 0 is their number plus 4.
					row[0] = outIndex - writeIndex + 4;
					int index;
					for (index = 1; index <= outIndex - writeIndex; index++)
					{
						row[index] = row[index + writeIndex];
					}
					row[index++] = width;
					row[index++] = width;
					row[index] = width;
					target.Rows[y] = RunLengthRows.Copy(row);
				}
			}
		}

		/// <summary>
		/// Builds a HalftoneResampler from the factory, resamples the full source bounds into the
		/// full result bounds, and writes its indexed rows into the result through a buffered row
		/// accessor. The resampler's palette is given to the result only when the source has a
		/// palette.
		/// </summary>
		private static void ResampleHalftone(ImGearDIB result, DibBitmap source, ImGearInterpolationOptions options)
		{
			HalftoneResampler resampler = (HalftoneResampler)ResampleBase.CreateResampler(source, options, AlignMode.DefaultAlign);
			ImGearRectangle roi = source.GetBounds();
			ImGearRectangle imGearRectangle = result.GetBounds();
			resampler.ApplyResample(roi, imGearRectangle, imGearRectangle, options);
			Resampler.WriteIndexedRows(DibRowAccessor.CreateBuffered(result), resampler);
			if (source.Palette != null)
			{
				result.Palette = resampler.Palette;
			}
		}

		/// <summary>
		/// Average and bilinear may only enlarge, and the three halftone option types may only
		/// shrink. Each dimension is checked on its own, so growing one and shrinking the other
		/// fails for both groups. The checks go by the options object's type, while Interpolate
		/// dispatches on interpolationType.
		/// </summary>
		private static void ValidateDimensions(DibBitmap source, int newWidth, int newHeight, ImGearInterpolationOptions options)
		{
			if ((options is ImGearAverageInterpolationOptions || options is ImGearBilinearInterpolationOptions) && (newWidth < source.Width || newHeight < source.Height))
			{
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB, "resized dimensions", (int)options.interpolationType);
			}
			if ((options is ImGearGrayScaleInterpolationOptions || options is ImGearPreserveBlackInterpolationOptions || options is ImGearPreserveWhiteInterpolationOptions) && (newWidth > source.Width || newHeight > source.Height))
			{
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB, "resized dimensions", (int)options.interpolationType);
			}
		}
	}
}
