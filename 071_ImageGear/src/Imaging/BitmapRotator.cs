/*
 * Rotates 1-bit run-length bitmaps, either by any angle through fixed-point inverse mapping or by
 * quarter turns through bit transposition. For an arbitrary angle, RotateRaster builds a
 * RotationContext, which unpacks the source runs into packed bits and precomputes 16.16
 * fixed-point start points and steps. It then walks each destination row, sampling the source or
 * using the fill value, and repacks each row into runs. Rotate sends 90 and 270 to Rotate90 and
 * Rotate270, which clear bits in an all-ones buffer for every run and convert the buffer back to
 * runs. Any other rotation value mirrors and flips the source in place and returns that same
 * instance.
 */
namespace Imaging
{
	using System;
	using Annotations.Model;
	using App.ByteConversion;
	using BitmapCodec;
	using ImageGear.Core;
	using ImageGear.Processing;
	using Palettes;

	internal sealed class BitmapRotator
	{
		/// <summary>
		/// Per-call state for RotateRaster: the unpacked source, the destination size, a one-row
		/// output buffer, and fixed-point cursors that RotateRaster moves as it walks rows and
		/// columns.
		/// </summary>
		private class RotationContext
		{
			private static readonly int PivotDivisor = 10;

			private static readonly int SmallAngleLimit = 4;

			private ImGearRectangle bounds;

			private int pivotY;

			private int pivotX;

			public int RowStartX;

			public int RowStartY;

			public int RowStepX;

			public int RowStepY;

			public int CursorX;

			public int CursorY;

			public int PixelStepX;

			public int PixelStepY;

			public byte[] SourceBits;

			public byte[] RowBuffer;

			public int SourceStride;

			public int RowBytes;

			public int DestWidth;

			public int DestHeight;

			/// <summary>
			/// The order of calls matters. LoadSource must run before the pivot checksum, which
			/// reads SourceBits and SourceStride. ComputeBounds supplies DestWidth and DestHeight
			/// for the pivot and bounds for ComputeSteps.
			/// </summary>
			public RotationContext(DibBitmap source, double angle, ImGearRotationModes mode)
			{
				LoadSource(source);
				bool expand = mode == ImGearRotationModes.EXPAND;
				double radians = MathUtil.ToRadians(angle);
				double cos = Math.Cos(radians);
				double sin = Math.Sin(radians);
				ComputeBounds(source, cos, sin, expand);
				int minSide = Math.Min(DestWidth, DestHeight);
				// The pivot is shifted only when the smaller destination side is at least 10 and
				// the angle is within 4 degrees of zero. C# % keeps the sign, so -3 counts as
				// small but -358 does not.
				if (PivotDivisor <= minSide && SmallAngleLimit >= Math.Abs(angle % 360.0))
				{
					// Sums a window of bytes in the last source row. With a stride of 16 the
					// window is bytes 0 to 7. Once the stride reaches 1200, start is no longer
					// below end and the sum stays 0.
					int start = Math.Max(0, SourceStride / 2 - 200);
					int end = Math.Min(400, SourceStride / 2);
					int lastRowOffset = SourceBits.Length - SourceStride;
					int checksum = 0;
					for (int i = start; i < end; i++)
					{
						checksum += SourceBits[lastRowOffset + i];
					}

					int seedY = checksum ^ source.Height;
					int seedX = checksum ^ source.Width;
					if (expand)
					{
						// With minSide 100, the base is 100/20 = 5 and the seed term is 0 to 9, so
						// the pivot lands between -4 and 5.
						pivotX = minSide / (2 * PivotDivisor) - seedX % (minSide / PivotDivisor);
						pivotY = minSide / (2 * PivotDivisor) - seedY % (minSide / PivotDivisor);
					}
					else
					{
						pivotX = source.Width / 2 - minSide / (2 * PivotDivisor) - seedX % (minSide / PivotDivisor);
						pivotY = source.Height / 2 - minSide / (2 * PivotDivisor) - seedY % (minSide / PivotDivisor);
					}
				}
				else
				{
					// Otherwise the pivot is the origin when expanding and the source centre when
					// cropping.
					pivotX = (expand ? 0 : (source.Width / 2));
					pivotY = (expand ? 0 : (source.Height / 2));
				}
				ComputeSteps(source, radians, cos, sin, expand);
			}

			/// <summary>
			/// When not expanding, the output keeps the source bounds. When expanding, the four
			/// corners are rotated about the centre and the extremes are taken. Adding 0.5 and then
			/// truncating toward zero rounds positive values only. For example, 90 degrees on a
			/// 200x100 image gives Left -49, Right 50, Top -99 and Bottom 100.
			/// </summary>
			private void ComputeBounds(DibBitmap source, double cos, double sin, bool expand)
			{
				if (!expand)
				{
					bounds = source.GetBounds();
				}
				else
				{
					double halfWidth = (double)source.Width / 2.0;
					double halfHeight = (double)source.Height / 2.0;
					double x1 = halfHeight * sin - halfWidth * cos + 0.5;
					double x2 = halfHeight * sin + halfWidth * cos + 0.5;
					double x3 = 0.0 - halfWidth * cos - halfHeight * sin + 0.5;
					double x4 = halfWidth * cos - halfHeight * sin + 0.5;
					double y1 = 0.0 - halfWidth * sin - halfHeight * cos + 0.5;
					double y2 = halfWidth * sin - halfHeight * cos + 0.5;
					double y3 = halfHeight * cos - halfWidth * sin + 0.5;
					double y4 = halfWidth * sin + halfHeight * cos + 0.5;
					bounds.Left = (int)Math.Min(Math.Min(x4, x3), Math.Min(x1, x2));
					bounds.Right = (int)Math.Max(Math.Max(x3, x4), Math.Max(x1, x2));
					bounds.Top = (int)Math.Min(Math.Min(y3, y4), Math.Min(y1, y2));
					bounds.Bottom = (int)Math.Max(Math.Max(y3, y4), Math.Max(y1, y2));
				}

				DestWidth = bounds.Width;
				DestHeight = bounds.Height;
				// Rows are padded to 32-bit multiples, and RowBuffer holds one destination row
				// that is reused for every row.
				RowBytes = GetRowBytes(DestWidth);
				RowBuffer = new byte[RowBytes];
			}

			/// <summary>
			/// Expands every run row into packed bits, one SourceStride per row. Rows whose runs
			/// are empty are written from a blank row.
			/// </summary>
			private void LoadSource(DibBitmap source)
			{
				SourceStride = GetRowBytes(source.Width);
				int[] blankRow = RunLengthHelpers.CreateBlankRuns(source.Width);
				SourceBits = new byte[source.Height * SourceStride];
				int row = 0;
				int offset = 0;
				while (row < source.Height)
				{
					int[] runs = source.RunRows[row];
					if (RunLengthHelpers.IsEmpty(runs))
					{
						runs = blankRow;
					}

					RunLengthHelpers.RunsToPackedBits(runs, SourceBits, offset, -1);
					row++;
					offset += SourceStride;
				}
			}

			/// <summary>
			/// All positions are 16.16 fixed point. Each destination column moves the source cursor
			/// by (cos, -sin), and each destination row moves it by (sin, cos). At 0 degrees this
			/// gives pixel step (65536, 0) and row step (0, 65536), which is an identity walk.
			/// </summary>
			private void ComputeSteps(DibBitmap source, double radians, double cos, double sin, bool expand)
			{
				CursorX = (CursorY = 0);
				double rowAngle = radians - MathUtil.HalfPi;
				RowStepX = (int)(Math.Cos(rowAngle) * 65536.0);
				RowStepY = (int)((0.0 - Math.Sin(rowAngle)) * 65536.0);
				PixelStepX = (int)(cos * 65536.0);
				PixelStepY = (int)((0.0 - sin) * 65536.0);
				if (expand)
				{
					// Maps the destination's top-left bound, offset by the pivot, back into source
					// coordinates about the source centre.
					RowStartX = (int)(65536.0 * (((double)bounds.Left + (double)pivotX) * cos + ((double)bounds.Top + (double)pivotY) * sin + (double)source.Width / 2.0 - (double)pivotX));
					RowStartY = (int)(65536.0 * (((double)bounds.Top + (double)pivotY) * cos - ((double)bounds.Left + (double)pivotX) * sin + (double)source.Height / 2.0 - (double)pivotY));
				}
				else
				{
					// Rotation about the pivot with the destination origin at (0,0). At 0 degrees
					// both starts are 0.
					RowStartX = (int)(65536.0 * ((double)pivotX * (1.0 - cos) - (double)pivotY * sin));
					RowStartY = (int)(65536.0 * ((double)pivotY * (1.0 - cos) + (double)pivotX * sin));
				}
			}

			/// <summary>
			/// Rounds the width up to a multiple of 32 bits and returns bytes: width 1 gives 4, 33
			/// gives 8, 0 gives 0.
			/// </summary>
			private static int GetRowBytes(int width)
			{
				return (width + 31 & -32) >> 3;
			}
		}
		/// <summary>
		/// Entry i has every bit set except bit 7 - i, so ANDing with it clears the i-th pixel of a
		/// byte counting from the most significant bit.
		/// </summary>
		private static readonly byte[] ClearBitMasks = new byte[]
		{
			127,
			191,
			223,
			239,
			247,
			251,
			253,
			254
		};

		private BitmapRotator()
		{
		}

		/// <summary>
		/// Inverse mapping: every destination pixel looks up the source pixel its fixed-point
		/// cursor points at. Pixels that fall outside the source take the fill value, which is
		/// fillPixel[0] or the bitmap default.
		/// </summary>
		public static ImGearDIB RotateRaster(DibBitmap source, double angle, ImGearRotationModes mode, ImGearPixel fillPixel)
		{
			RotationContext context = new RotationContext(source, angle, mode);
			DibBitmap rotated = new DibBitmap(context.DestWidth, context.DestHeight, source.ColorSpace, true);
			ImGearDIB.CopyAttributes(rotated, source);
			int[] runs = RunLengthHelpers.CreateRuns(context.DestWidth);
			int fill = (fillPixel != null) ? fillPixel[0] : DibBitmap.DefaultFillValue;
			for (int row = 0; row < context.DestHeight; row++)
			{
				context.CursorX = context.RowStartX;
				context.CursorY = context.RowStartY;
				// Walks the whole padded RowBytes, so up to 31 padding pixels are sampled too.
				// Only DestWidth pixels are converted to runs.
				for (int column = 0; column < context.RowBytes; column++)
				{
					byte bits = 0;
					int bit = 8;
					// bit counts 7 down to 0, so the first pixel of each byte goes into the most
					// significant bit.
					while (0 < bit--)
					{
						// The arithmetic shift floors negative positions too, so -0.5 becomes -1
						// and is treated as outside the source.
						int sourceX = context.CursorX >> 16;
						int sourceY = context.CursorY >> 16;
						if (0 <= sourceY && sourceY < source.Height && 0 <= sourceX && sourceX < source.Width)
						{
							// Reads byte x/8 of the source row and takes bit 7 - (x & 7), matching
							// the MSB-first packing.
							bits |= (byte)((context.SourceBits[sourceY * context.SourceStride + (sourceX >> 3)] >> 7 - (sourceX & 7) & 1) << bit);
						}
						else
						{
							bits |= (byte)(fill << bit);
						}

						context.CursorX += context.PixelStepX;
						context.CursorY += context.PixelStepY;
					}

					context.RowBuffer[column] = bits;
				}

				RunLengthHelpers.PackedBitsToRuns(context.RowBuffer, 0, runs, context.DestWidth);
				for (int k = 0; k < context.RowBytes; k++)
				{
					context.RowBuffer[k] = 0;
				}

				// runs is scratch reused by every row, so each row keeps the trimmed result of
				// TrimRuns.
				rotated.RunRows[row] = RunLengthHelpers.TrimRuns(runs);
				// Moves to the next destination row's start; the column cursor is reset from this
				// at the top of the loop.
				context.RowStartX += context.RowStepX;
				context.RowStartY += context.RowStepY;
			}

			return rotated;
		}

		/// <summary>
		/// For 90 and 270 the width and height are swapped into a new bitmap. For any other value
		/// the source itself is changed and returned.
		/// </summary>
		public static ImGearDIB Rotate(DibBitmap source, ImGearRotationValues rotation)
		{
			if (ImGearRotationValues.VALUE_90 == rotation || ImGearRotationValues.VALUE_270 == rotation)
			{
				DibBitmap rotated = new DibBitmap(source.Height, source.Width, source.ColorSpace, true);
				ImGearDIB.CopyAttributes(rotated, source);
				RotateQuarter(rotated, source, ImGearRotationValues.VALUE_90 == rotation);
				return rotated;
			}

			RunLengthFlipper.MirrorRows(source);
			RunLengthFlipper.FlipVertical(source);
			return source;
		}

		private static int GetRowBytes(int width)
		{
			return (width + 31 & -32) >> 3;
		}

		/// <summary>
		/// Adds pixel counts per colour across all rows. Gaps between boundaries alternate colour,
		/// starting with colour 1 from position 0, and a gap before a run counts as 1 while the run
		/// itself counts as 0. Counts accumulate into the caller's array.
		/// </summary>
		private static void CountRunPixels(DibBitmap bitmap, int[] counts)
		{
			for (int row = 0; row < bitmap.Height; row++)
			{
				int[] runs = bitmap.RunRows[row];
				int index = 1;
				int color = 1;
				int last = runs.Length - 3;
				int previous = 0;
				while (index <= last)
				{
					counts[color] += runs[index] - previous;
					previous = runs[index++];
					color = 1 - color;
				}
			}
		}

		private static void Rotate90(DibBitmap target, DibBitmap source)
		{
			int width = source.Width;
			int height = source.Height;
			int stride = GetRowBytes(target.Width);
			int size = target.Height * stride;
			byte[] bits = new byte[size];
			for (int i = 0; i < size; i++)
			{
				bits[i] = byte.MaxValue;
			}

			int[] counts = new int[2];
			CountRunPixels(source, counts);
			bool normalized = false;
			// Runs NormalizeRuns on the source when colour 0 outnumbers colour 1, then applies the
			// same call to the target at the end. The source is modified by this.
			if (counts[0] > counts[1])
			{
				PaletteContrast.NormalizeRuns(source);
				normalized = true;
			}

			// Starting at column height and stepping back each row sends source row 0 to the last
			// column. With height 10, the first row gets byte 1, bit 1, which is column 9.
			int byteIndex = height / 8;
			int bitIndex = height % 8;
			int step = stride;
			for (int row = 0; row < height; row++)
			{
				int[] runs = source.RunRows[row];
				int start = 0;
				int index = 1;
				bitIndex--;
				if (bitIndex == -1)
				{
					byteIndex--;
					bitIndex = 7;
				}

				byte mask = ClearBitMasks[bitIndex];
				while (true)
				{
					start = runs[index++];
					if (start == width)
					{
						break;
					}

					int length = runs[index++] - start;
					// Source pixel x goes to target row x; position moves down one target row for
					// each pixel in the run.
					int position = byteIndex + start * step;
					for (int j = 0; j < length; j++)
					{
						bits[position] &= mask;
						position += step;
					}
				}
			}

			// Target rows are height pixels wide, because the target width is the source height.
			int[] targetRuns = RunLengthHelpers.CreateRuns(height);
			int targetRow = 0;
			int offset = 0;
			while (targetRow < target.Height)
			{
				RunLengthHelpers.PackedBitsToRuns(bits, offset, targetRuns, height);
				target.RunRows[targetRow] = RunLengthHelpers.TrimRuns(targetRuns);
				targetRow++;
				offset += stride;
			}

			if (normalized)
			{
				PaletteContrast.NormalizeRuns(target);
			}
		}

		private static void Rotate270(DibBitmap target, DibBitmap source)
		{
			int width = source.Width;
			int height = source.Height;
			int lastColumn = width - 1;
			int stride = GetRowBytes(target.Width);
			int size = target.Height * stride;
			byte[] bits = new byte[size];
			for (int i = 0; i < size; i++)
			{
				bits[i] = byte.MaxValue;
			}

			int[] counts = new int[2];
			CountRunPixels(source, counts);
			bool normalized = false;
			if (counts[0] > counts[1])
			{
				PaletteContrast.NormalizeRuns(source);
				normalized = true;
			}

			// Source row r goes to target column r, moving bit by bit and then to the next byte
			// after eight rows.
			int byteIndex = 0;
			int bitIndex = 0;
			int step = stride;
			for (int row = 0; row < height; row++)
			{
				int[] runs = source.RunRows[row];
				int start = 0;
				int index = 1;
				byte mask = ClearBitMasks[bitIndex];
				while (true)
				{
					start = runs[index++];
					if (start == width)
					{
						break;
					}

					int length = runs[index++] - start;
					// Source pixel x goes to target row width - 1 - x, so position moves up one
					// row for each pixel in the run.
					int position = byteIndex + (lastColumn - start) * step;
					for (int k = 0; k < length; k++)
					{
						bits[position] &= mask;
						position -= step;
					}
				}

				bitIndex++;
				if (bitIndex == 8)
				{
					byteIndex++;
					bitIndex = 0;
				}
			}

			int[] targetRuns = RunLengthHelpers.CreateRuns(height);
			int targetRow = 0;
			int offset = 0;
			while (targetRow < target.Height)
			{
				RunLengthHelpers.PackedBitsToRuns(bits, offset, targetRuns, height);
				target.RunRows[targetRow] = RunLengthHelpers.TrimRuns(targetRuns);
				targetRow++;
				offset += stride;
			}

			if (normalized)
			{
				PaletteContrast.NormalizeRuns(target);
			}
		}

		/// <summary>
		/// true selects Rotate90 and false selects Rotate270; Rotate calls it with true exactly for
		/// VALUE_90.
		/// </summary>
		private static void RotateQuarter(DibBitmap target, DibBitmap source, bool rotate90)
		{
			if (rotate90)
			{
				Rotate90(target, source);
			}
			else
			{
				Rotate270(target, source);
			}
		}
	}
}
