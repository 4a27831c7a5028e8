/*
 * Builds new AlignedDib images from an existing one by moving, cropping or resampling it.
 * Translate places the source at an offset inside a new frame and pads the rest with a background
 * row, Crop copies a clamped rectangle, and Resize picks a resampling routine from the
 * interpolation type. Every routine casts the input to AlignedDib, creates a destination with the
 * same color space and channel depths, copies the attributes, and then writes samples straight
 * into the Pixels array row by row through GetRowOffset. Bilinear and bicubic resizing switch to a
 * normalised weight matrix (RenderBilinear) when both axis ratios exceed 1.4. Otherwise they blend
 * two cached, horizontally interpolated source rows. Sample code branches on 8, 16 and 32 bits per
 * channel and on the Signed flag.
 */
using System;
using Annotations.Model;
using Palettes;

namespace Imaging
{
	/// <summary> Resizes, crops and shifts DIB images.
	/// </summary>
	internal class ImageResizer
	{

		/// <summary> Places the image into a new frame and fills the padding area with background.
		/// </summary>
		/// <param name='src'>Source.
		/// </param>
		/// <param name='background'>Filling color.
		/// </param>
		public static ImageGear.Core.ImGearDIB Translate (ImageGear.Core.ImGearDIB src, int width, int height, int x, int y, ImageGear.Core.ImGearPixel background)
		{
			// Sizes below 1 become 1, so the new frame always holds at least one pixel.
			if (width < 1) width = 1;
			if (height < 1) height = 1;
			// x is clamped to the range -src.Width to width. At either end the source lies fully
			// outside the frame and every row becomes background. For example, width 100 and x 150
			// gives x 100.
			if (x > width) x = width; 
			else if (x < -src.Width) x = -src.Width;
			if (y > height) y = height; 
			else if (y < -src.Height) y = -src.Height;

			// The cast requires the argument to really be an AlignedDib; any other ImGearDIB makes
			// it throw InvalidCastException.
			AlignedDib srcT = (AlignedDib) src;

			// The destination keeps the source's color space and channel depths, so samples can be
			// copied with Array.Copy without conversion.
			AlignedDib dst = new AlignedDib (width, height, srcT.ColorSpace, srcT.ChannelDepths, true);
			ImageGear.Core.ImGearDIB.CopyAttributes(dst, srcT);

			// The row length counts samples, not bytes: a width of 10 with 3 channels gives 30.
			int dstRowLength = width * src.ChannelCount;
			// cs is a template row with the same element type as the pixel array. Padding is
			// always copied out of it; without a background it keeps its default zero values.
			Array cs = Array.CreateInstance (srcT.Pixels.GetType().GetElementType(), dstRowLength);

			if (background != null)
			{
				// Seeds the template with a single background pixel.
				Array.Copy (background.Samples, 0, cs, 0, background.ChannelCount);
				// doubles the filled part until the whole row holds background pixels
				for (int count = background.ChannelCount; count < dstRowLength; count <<= 1)
				{
					// Each pass copies the filled prefix right after itself, doubling it, and the
					// last pass is clipped to the row end. With 3 channels and 30 samples the
					// filled length grows 3, 6, 12, 24, then 6 more samples give 30.
					int l = count + count < dstRowLength ? count : dstRowLength - count;
					Array.Copy (cs, 0, cs, count, l);
				}
			}
			// These count the source columns and rows cut off on the left and top when the offset
			// is negative.
			int beginColumn = x < 0 ? -x : 0;
			int beginRow = y < 0 ? -y : 0;
			// Visible source columns, then trimmed to the frame. A source 50 wide in a frame of 40
			// gives 40 columns at x -10 (columns 10 to 49 minus the overflow) and 20 columns at x
			// 20.
			int srcColumnsCount = srcT.Width - beginColumn;
			int srcRowsCount = srcT.Height - beginRow;
			if (x >= 0 && srcColumnsCount + x > width)
				srcColumnsCount = width - x;
			else if (x < 0 && srcColumnsCount > width)
				srcColumnsCount = width;
			// The same trimming as for columns, applied to rows along the vertical axis.
			if (y >= 0 && srcRowsCount + y > height)
				srcRowsCount = height - y;
			else if (y < 0 && srcRowsCount > height)
				srcRowsCount = height;	

			// Each destination row is either pure background, or left padding, then visible source
			// samples, then right padding.
			for (int row = 0; row < height; ++row)
			{
				int dstRowBegin = dst.GetRowOffset(row);
				// Rows above y or below the source's last row get no source samples.
				if (row < y || row >= y + srcT.Height)
				{
					// copies row consisting of background color only;
					Array.Copy (cs, 0, dst.Pixels, dstRowBegin, dstRowLength);
				}
				else
				{
					// The source row index is row minus y; beginColumn skips the columns that fall
					// left of the frame.
					int srcRowBegin = srcT.GetRowOffset (row - y) + beginColumn * srcT.ChannelCount;
					
					// This is the end of the row's pixel samples; any stride padding after it is
					// not written.
					int dstRowEnd = dstRowBegin + width * dst.ChannelCount;
					
					// fills the left part of the row by the background
					if (x > 0)
					{
						// Left padding is x pixels long, taken from the start of the background
						// template.
						int w = x * dst.ChannelCount;
						Array.Copy (cs, 0, dst.Pixels, dstRowBegin, w);
						dstRowBegin += w;
					}
					// Only srcColumnsCount pixels are copied, so the source never spills past the
					// frame width.
					int s = srcColumnsCount * dst.ChannelCount;
					Array.Copy (srcT.Pixels, srcRowBegin, dst.Pixels, dstRowBegin, s);
					dstRowBegin += s;
					// fills the right part of the row by the background
					if (dstRowBegin < dstRowEnd)
						Array.Copy (cs, 0, dst.Pixels, dstRowBegin, dstRowEnd - dstRowBegin);
				}	
			}
			// The caller receives a new image; the source is not modified.
			return dst;
		}
		
		/// <summary>
		/// Resize the DIB using the selected interpolation algorithm.
		/// </summary>
		/// <param name="originalDIB">
		/// A <see cref="ImageGear.Core.ImGearDIB"/>
		/// The original image.
		/// </param>
		/// <param name="outputWidth">
		/// A <see cref="System.Int32"/>
		/// The width of the output DIB.
		/// </param>
		/// <param name="outputHeight">
		/// A <see cref="System.Int32"/>
		/// The height of the output DIB.
		/// </param>
		/// <param name="options">
		/// A <see cref="ImageGear.Processing.ImGearInterpolationOptions"/>
		/// The options used for the interpolation algorithm.
		/// </param>
		/// <returns>
		/// A <see cref="ImageGear.Core.ImGearDIB"/>
		/// The resized image.
		/// </returns>
		public static ImageGear.Core.ImGearDIB Resize (ImageGear.Core.ImGearDIB originalDIB, int outputWidth,
		                                  int outputHeight, ImageGear.Processing.ImGearInterpolationOptions options)
		{
			// Resize also requires an AlignedDib, for the same cast reason as Translate.
			AlignedDib org = (AlignedDib) originalDIB;
			// The output has exactly the requested size with the source's color space and channel
			// depths; the render routines below fill its pixels in place.
			AlignedDib dib = new AlignedDib (outputWidth, outputHeight, org.ColorSpace, org.ChannelDepths, true);
			ImageGear.Core.ImGearDIB.CopyAttributes(dib, org);

			// An interpolation type not listed here returns dib with no samples written by this
			// method.
			switch (options.interpolationType)
			{
			// NONE maps to plain truncating nearest neighbour, while NEAREST_NEIGHBOR uses the
			// table-driven RowResampler with round-half-down indexing.
			case ImageGear.Processing.ImGearInterpolations.NONE:
				RenderNearestNeighbor (dib, org);
				break;
				
			case ImageGear.Processing.ImGearInterpolations.AVERAGE:
				// Averaging works on raw sample values. It runs only for images without a palette
				// or with an ascending or descending gray palette; any other palette raises
				// IP_FUNCTION_NOT_APPLICABLE_TO_DIB.
				if (org.Palette == null || PaletteHelper.IsAscendingGray(org.Palette) || PaletteHelper.IsDescendingGray(org.Palette))
					RenderResizingAverage (dib, org);
				else
					ImageGear.Core.ImGearException.ThrowError (ImageGear.Core.ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
				break;
				
			case ImageGear.Processing.ImGearInterpolations.BILINEAR:
				if (org.Palette == null || PaletteHelper.IsAscendingGray(org.Palette) || PaletteHelper.IsDescendingGray(org.Palette))
				{
					// The options object must really be ImGearBilinearInterpolationOptions here,
					// or the cast throws.
					ImageGear.Processing.ImGearBilinearInterpolationOptions overSampleOptions = 
						(ImageGear.Processing.ImGearBilinearInterpolationOptions) options;
					
					RenderUnderBilinear (dib, org, overSampleOptions.Sharpness);
				}
				else
					ImageGear.Core.ImGearException.ThrowError (ImageGear.Core.ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
				break;
				
			case ImageGear.Processing.ImGearInterpolations.BICUBIC:
				if (org.Palette == null || PaletteHelper.IsAscendingGray(org.Palette) || PaletteHelper.IsDescendingGray(org.Palette))
				{
					ImageGear.Processing.ImGearBicubicInterpolationOptions bicubicOptions = 
						(ImageGear.Processing.ImGearBicubicInterpolationOptions) options;
					
					// ParameterB and ParameterC become the minimal horizontal and vertical steps
					// (halffa, halffb) in RenderBicubic, and Sharpness becomes its weight-function
					// blend.
					RenderBicubic (dib, org, bicubicOptions.Sharpness, bicubicOptions.ParameterB(), bicubicOptions.ParameterC());
				}
				else
					ImageGear.Core.ImGearException.ThrowError (ImageGear.Core.ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
				break;
				
			case ImageGear.Processing.ImGearInterpolations.NEAREST_NEIGHBOR:
				// Nearest neighbour through precomputed row and column tables.
				RenderByTables (dib, org);
				break;
			}
			return dib;
		}

		/// <summary>
		/// Partially copies the image
		/// </summary>
		/// <param name="src"></param>
		/// <param name="x">
		/// A <see cref="System.Int32"/>
		/// The x-coordinate of the upper-left corner of the crop box
		/// </param>
		/// <param name="y">
		/// A <see cref="System.Int32"/>
		/// The y-coordinate of the upper-left corner of the crop box
		/// </param>
		/// <param name="width">
		/// A <see cref="System.Int32"/>
		/// The width of the crop box
		/// </param>
		/// <param name="height">
		/// A <see cref="System.Int32"/>
		/// The height of the crop box
		/// </param>
		/// <returns>
		/// A <see cref="ImageGear.Core.ImGearDIB"/>
		/// The cropped image
		/// </returns>
		public static ImageGear.Core.ImGearDIB Crop (ImageGear.Core.ImGearDIB src, int x, int y, int width, int height)
		{
			AlignedDib srcT = (AlignedDib) src;
			// A non-positive width or height returns the input object itself rather than a copy.
			if (width <= 0 || height <= 0) return srcT;

			int srcWidth = srcT.Width;
			int srcHeight = srcT.Height;
			// A negative origin moves to 0 without shrinking the box, so the box effectively
			// shifts right or down.
			if (x < 0) x = 0;
			if (y < 0) y = 0;
			// The width and height are clamped to the space left after x and y.
			if (width > srcWidth - x) width = srcWidth - x;
			// Clamping keeps the box inside the source. A source 100 wide with x 90 and width 30
			// gives width 10.
			if (height > srcHeight - y) height = srcHeight - y;

			// The cropped image is a new buffer with the source's color space, depths and
			// attributes.
			AlignedDib dstT = new AlignedDib(width, height, srcT.ColorSpace, srcT.ChannelDepths, true);
			ImageGear.Core.ImGearDIB.CopyAttributes(dstT, srcT);
			int x0, row;
			int channelsInPixel = srcT.ChannelCount;
			for (row = 0; row < height; ++row)
			{
				// The source offset starts at column x of row y + row, measured in samples.
				int srcRasterOffset = srcT.GetRowOffset(y + row) + x * channelsInPixel;
				int dstRasterOffset = dstT.GetRowOffset(row);
				// Only depths of 8, 16 and 32 bits are copied; for any other depth the destination
				// rows stay as created.
				switch (srcT.BitsPerChannel)
				{
				case 8:
				{
					byte[] srcContent = (byte[]) srcT.Pixels;
					byte[] dstContent = (byte[]) dstT.Pixels;
					// Copies width times channelsInPixel consecutive samples one at a time.
					for (x0 = 0; x0 < width; ++x0)
					{
						for (int i = 0; i < channelsInPixel; ++i)
							dstContent[dstRasterOffset++] = srcContent[srcRasterOffset++];
					}
					break;
				}
				case 16:
				{
					short[] srcContent = (short[]) srcT.Pixels;
					short[] dstContent = (short[]) dstT.Pixels;
					for (x0 = 0; x0 < width; ++x0)
					{
						for (int i = 0; i < channelsInPixel; ++i)
							dstContent[dstRasterOffset++] = srcContent[srcRasterOffset++];
					}
					break;					
				}
				case 32:
					int[] srcContentInt = (int[]) srcT.Pixels;
					int[] dstContentInt = (int[]) dstT.Pixels;
					for (x0 = 0; x0 < width; ++x0)
					{
						for (int i = 0; i < channelsInPixel; ++i)
							dstContentInt[dstRasterOffset++] = srcContentInt[srcRasterOffset++];
					}
					break;
				}
			}
			return dstT;
		}

		#region Bilinear
		
		/// <summary>
		/// Applies the weight matrix to the 8-bit image.
		/// </summary>
		/// <param name="dst">Output DIB image.</param>
		/// <param name="org">The image to be scaled.</param>
		/// <param name="step">Vertical distance in source rows between two output rows.</param>
		/// <param name="kernelWidth">Columns of the weight matrix.</param>
		/// <param name="kernelHeight">Rows of the weight matrix.</param>
		/// <param name="dstRowSize">Size of an output row in channels.</param>
		/// <param name="halfKernelHeight">Half of the weight matrix height.</param>
		/// <param name="srcRowsData">Source offsets of every output sample for each column of the weight matrix.</param>
		/// <param name="parms">Weight matrix in 20-bit fixed point.</param>
		private static void RenderStretchingBilinear8 (AlignedDib dst, AlignedDib org, double step, int kernelWidth, int kernelHeight,
			int dstRowSize, int halfKernelHeight, int[] srcRowsData, int[,] parms)
		{
			// The 8-bit path reads and writes byte arrays; signed images are reinterpreted as
			// sbyte when read.
			byte[] s = (byte[]) org.Pixels;
			byte[] d = (byte[]) dst.Pixels;
			int offsetD = 0;
			// The stride is multiplied by a row index and added to sample offsets from the table,
			// so it counts array elements.
			int rowLength = org.GetStride ();
			// av accumulates one whole output row in 20-bit fixed point before it is clamped.
			int[] av = new int [dstRowSize];

			// oy is the source row position of the current output row; it grows by step for each
			// output row.
			double oy = 0;
			for (int iy = 0; iy < dst.Height; ++iy, oy += step)
			{
				// The centre source row is oy rounded half up.
				int y1 = (int) (oy + 0.5);

				// offsetD starts one before the row because the writes below use pre-increment.
				offsetD = dst.GetRowOffset (iy) - 1;
				Array.Clear (av, 0, av.Length);

				// Each kernel row adds one clamped source row, weighted column by column.
				for (int i1 = 0; i1 < kernelHeight; ++i1)
				{
					// index of the source row that contributes to the output row
					int y = y1 + i1 - halfKernelHeight;
					// Rows outside the image are replaced by the first or last row, so edges
					// repeat.
					if (y<0)
						y = 0;
					else if (y>=org.Height)
						y = org.Height - 1;
					
					y *= rowLength;
					// The offsets table holds one block of dstRowSize entries per kernel column,
					// in order. Walking it with a single running index therefore pairs kernel
					// column parmsIdx with block parmsIdx.
					int rowsDataIdx = -1;
					for (int parmsIdx = 0; parmsIdx < kernelWidth; ++parmsIdx)
					{
						int parm = parms[i1, parmsIdx];
						if (org.Signed)
						{
							for (int i2 = 0; i2 < av.Length; ++i2)
								av [i2] += ((sbyte) s [y + srcRowsData [++rowsDataIdx]]) * parm;
						}
						else
						{
							for (int i2 = 0; i2 < av.Length; ++i2)
								av [i2] += s [y + srcRowsData [++rowsDataIdx]] * parm;
						}
					}
				}
				// final sample value
				if (org.Signed)
					for (int i = 0; i < av.Length; ++i)
					{
						// Shifting right by 20 removes the fixed-point scale that RenderBilinear
						// applied to the weights. The shift is arithmetic, so negative sums round
						// toward minus infinity.
						int out_val = av [i] >> 20;
						// Signed results are clamped to -127..127. Anything below -127 is stored
						// as byte 129, which reads back as sbyte -127.
						d [++offsetD] = (byte)(out_val > 127 ? 127 : (out_val >= -127 ? out_val : 129));
					}
				else
					for (int i = 0; i < av.Length; ++i)
					{
						int out_val = av [i] >> 20;
						// Unsigned results are clamped to 0..255.
						d [++offsetD] = (byte) (out_val > 255 ? 255 : (out_val >= 0 ? out_val : 0));
					}
			}			
		}
		
		/// <summary>
		/// Applies the weight matrix to the 16-bit image.
		/// </summary>
		private static void RenderStretchingBilinear16 (AlignedDib dst, AlignedDib org, double step, int kernelWidth, int kernelHeight,
			int dstRowSize, int halfKernelHeight, int[] srcRowsData, int[,] parms)
		{
			short[] s = (short[]) org.Pixels;
			short[] d = (short[]) dst.Pixels;
			int offsetD = 0;
			int rowLength = org.GetStride ();
			// The accumulator is long because 65535 times a weight near 2^20 already exceeds the
			// int range.
			long[] av = new long[dstRowSize];

			double oy = 0;
			for (int iy = 0; iy < dst.Height; ++iy, oy += step)
			{
				int y1 = (int) (oy + 0.5);

				offsetD = dst.GetRowOffset (iy) - 1;
				Array.Clear (av, 0, av.Length);

				for (int i1 = 0; i1 < kernelHeight; ++i1)
				{
					// index of the source row that contributes to the output row
					int y = y1 + i1 - halfKernelHeight;
					if (y<0) 
						y = 0;
					else if (y>=org.Height)
						y = org.Height - 1;
					
					y *= rowLength;
					int rowsDataIdx = -1;
					for (int parmsIdx = 0; parmsIdx < kernelWidth; ++parmsIdx)
					{
						long parm = parms[i1, parmsIdx];
						if (org.Signed)
						{
							for (int i2 = 0; i2 < av.Length; ++i2)
								av[i2] += s[y + srcRowsData[++rowsDataIdx]] * parm;
						}
						else
						{
							for (int i2 = 0; i2 < av.Length; ++i2)
								av[i2] += ((ushort) s[y + srcRowsData[++rowsDataIdx]]) * parm;
						}
					}
				}

				// final sample value 
				if (org.Signed)
					for (int i = 0; i < av.Length; i++)
					{
						int out_val = (int)(av[i] >> 20);
						// Signed 16-bit results are clamped to -32767..32767.
						d[++offsetD] = (short)(out_val > 32767 ? 32767 : out_val >= -32767 ? out_val : -32767);
					}
				else
					for (int i = 0; i < av.Length; i++)
					{
						int out_val = (int)(av[i] >> 20);
						// Results above 65535 are stored as -1, which is the 0xFFFF bit pattern.
						// Values from 32768 to 65535 are narrowed to the same unsigned bit
						// pattern.
						d[++offsetD] = (short)(out_val > 65535 ? -1 : out_val >= 0 ? out_val : 0);
					}
			}
		}
		
		/// <summary>
		/// Applies the weight matrix to the 32-bit image.
		/// </summary>
		private static void RenderStretchingBilinear32 (AlignedDib dst, AlignedDib org, double step, int kernelWidth, int kernelHeight,
			int dstRowSize, int halfKernelHeight, int[] srcRowsData, int[,] parms)
		{
			int[] s = (int[])org.Pixels;
			int[] d = (int[])dst.Pixels;
			int offsetD = 0;
			int rowLength = org.GetStride ();
			// The accumulator is long because a 32-bit sample times a 20-bit weight needs up to 52
			// bits.
			long[] av = new long[dstRowSize];

			double oy = 0;
			for (int iy = 0; iy < dst.Height; ++iy, oy += step)
			{
				int y1 = (int) (oy + 0.5);

				offsetD = dst.GetRowOffset (iy) - 1;
				Array.Clear (av, 0, av.Length);

				for (int i1 = 0; i1 < kernelHeight; ++i1)
				{
					// index of the source row that contributes to the output row
					int y = y1 + i1 - halfKernelHeight;
					if (y < 0) y = 0;
					else if (y >= org.Height) y = org.Height - 1;
					y *= rowLength;
					
					int rowsDataIdx = -1;
					for (int parmsIdx = 0; parmsIdx < kernelWidth; ++parmsIdx)
					{
						long parm = parms[i1, parmsIdx];
						if (org.Signed)
						{
							for (int i2 = 0; i2 < av.Length; ++i2)
								av[i2] += s[y + srcRowsData[++rowsDataIdx]] * parm;
						}
						else
						{
							for (int i2 = 0; i2 < av.Length; ++i2)
								av[i2] += ((uint) s[y + srcRowsData[++rowsDataIdx]]) * parm;
						}
					}
				}
				
				if (org.Signed)
					for (int i = 0; i < av.Length; i++)
					{
						long out_val = av[i] >> 20;
						// Signed results are clamped to -2147483647..2147483647.
						d[++offsetD] = out_val < -2147483647 ? -2147483647 : out_val > 2147483647 ? int.MaxValue : (int) out_val;
					}
				else
					for (int i = 0; i < av.Length; i++)
					{
						long out_val = av[i] >> 20;
						// Unsigned results are clamped to 0..4294967295; the top value is stored
						// as -1, meaning all bits set.
						d[++offsetD] = out_val < 0 ? 0 : out_val > 4294967295 ? -1 : (int) out_val;
					}
			}
		}
		
		/// <summary>
		/// The weight function receives the signed distance from the kernel centre, the distance at
		/// which support ends, and a sharpness blend.
		/// </summary>
		private delegate double ResampleKernel (double offset, double max, double sharpness);
		
		/// <summary>
		/// Scales the image with a weight matrix built from the kernel.
		/// </summary>
		/// <param name="dst">
		/// A <see cref="AlignedDib"/> - Output DIB image.
		/// </param>
		/// <param name="org">
		/// A <see cref="AlignedDib"/> - original image
		/// </param>
		/// <param name="kernel">
		/// A <see cref="ResampleKernel"/> - weight function
		/// </param>
		/// <param name="sharpness">
		/// A <see cref="System.Double"/> - sharpness passed to the weight function
		/// </param>
		/// <param name="isOverScale">
		/// A <see cref="System.Boolean"/> - halves the weight matrix
		/// </param>
		private static void RenderBilinear (AlignedDib dst, AlignedDib org, ResampleKernel kernel, double sharpness, bool isOverScale)
		{
			// Callers only reach this method when both axis ratios exceed 1.4, so the integer
			// parts of the ratios below are at least 1.
			int dstWidth = dst.Width;
			int dstHeight = dst.Height;
			int orgWidth = org.Width;
			int orgHeight = org.Height;
			int channels =  org.ChannelCount;
			int bits = org.BitsPerChannel;

			// source pixels per output pixel along each axis
			double heightRatio = (orgHeight - 1.0) / (dstHeight - 1.0);
			// Ratios are computed from endpoint to endpoint. A source 1000 wide and an output 300
			// wide give 999/299, about 3.34.
			double widthRatio = (orgWidth - 1.0) / (dstWidth - 1.0);

			// The half-size of the kernel is the ratio plus one, truncated. A ratio of 3.34 gives
			// 4 and a kernel of 9; with isOverScale the half-size drops to 2 and the kernel to 5.
			int halfWidthAspectRatio = (int) (widthRatio + 1.0);
			int halfHeightAspectRatio = (int) (heightRatio + 1.0);
			
			if (isOverScale)
			{
				halfWidthAspectRatio /= 2;
				halfHeightAspectRatio /= 2;
			}
			
			int kernelWidth = halfWidthAspectRatio * 2 + 1;
			int kernelHeight = halfHeightAspectRatio * 2 + 1;
			// dstRowSize is the number of samples in one output row.
			int dstRowSize = dstWidth * channels;

			// source offsets of every output sample for each column of the weight matrix
			int[] offsets = new int [kernelWidth * dstRowSize];
			double[,] weights = new double [kernelHeight, kernelWidth];
			// parms holds the normalised weights as integers scaled by 2^20.
			int[,] parms = new int [kernelHeight, kernelWidth];
			
			// The tap spacing is the ratio divided by its integer part. A ratio of 3.34 gives
			// about 1.11, so the taps cover the ratio span in whole steps.
			double stepX = widthRatio / (int) widthRatio;
			double stepY = heightRatio / (int) heightRatio;
			double all = 0;
			
			// Vertical taps start one step beyond minus the ratio. The kernel's support ends at
			// ratio + step, so the outermost taps still receive a weight.
			double dy = -heightRatio - stepY;
			for (int iy = 0; iy < kernelHeight; ++iy, dy += stepY)
			{
				double vy = kernel (dy, heightRatio + stepY, sharpness);
				
				double dx = -widthRatio - stepX;
				for (int ix = 0; ix < kernelWidth; ++ix, dx += stepX)
				{
					double vx = kernel (dx, widthRatio + stepX, sharpness);
					double djf = vx * vy;
					// The product of two negative lobes would be positive; flipping the sign keeps
					// such corners negative.
					if (vx < 0 && vy < 0) djf = -djf;
					all += djf;
					
					weights[iy, ix] = djf;
				}
			}	
			
			// Inverting the sum normalises the weights so the matrix adds up to 1, which becomes
			// 2^20 after scaling.
			all = 1.0 / all;
			
			for (int iy = 0; iy < kernelHeight; ++iy)
				for (int ix = 0; ix < kernelWidth; ++ix)
				{
					double value = weights[iy, ix] * all; 
					// Each weight is rounded half away from zero to fixed point: 0.25 becomes
					// 262144.
					parms [iy, ix] = (int) (value < 0 ? value * (1 << 20) - 0.5 : value * (1 << 20) + 0.5);
				}
			
			// The offsets table is filled in kernel-column order, one entry per channel of every
			// output column. This is the order the RenderStretchingBilinear methods walk it.
			int indT = 0;
			for (int ix = -halfWidthAspectRatio; ix <= halfWidthAspectRatio; ++ix)
			{
				double dstoffset = 0;
				for (int jx = 0; jx < dstWidth; ++jx)
				{
					// The centre source column is jx times widthRatio, rounded half up.
					int offsetX = (int) (dstoffset + 0.5);					
					
					int ixC;
					// Columns outside the image are replaced by the first or last column, matching
					// the row clamping in the render methods.
					if (offsetX + ix < 0)
						ixC = 0;
					else if (offsetX + ix >= orgWidth)
						ixC = (orgWidth - 1) * channels;
					else ixC = (offsetX + ix) * channels;
					
					for (int jfx = 0; jfx < channels; ++jfx)
						offsets [indT++] = ixC + jfx;
					dstoffset += widthRatio;
				}
			}				
			// Depths other than 8, 16 or 32 bits leave dst unwritten.
			switch (bits)
			{
			case 8:
				RenderStretchingBilinear8 (dst, org, heightRatio, kernelWidth, kernelHeight, dstRowSize,
				                 halfHeightAspectRatio, offsets, parms);
				break;
			case 16:
				RenderStretchingBilinear16 (dst, org, heightRatio, kernelWidth, kernelHeight, dstRowSize,
				                 halfHeightAspectRatio, offsets, parms);
				break;
			case 32:
				RenderStretchingBilinear32 (dst, org, heightRatio, kernelWidth, kernelHeight, dstRowSize,
				                 halfHeightAspectRatio, offsets, parms);
				break;
			}			
		}

		/// <summary>
		/// Linear weight function
		/// </summary>
		/// <param name="x"></param>
		/// <param name="mx"></param>
		/// <param name="v"></param>
		/// <returns></returns>
		private static double func1 (double x, double mx, double v)
		{
			// The weight is 1 - |x|/mx blended toward 0.5 by v: with v 1 it is a plain triangle,
			// and with v 0 it is a constant 0.5. For mx 4 and v 1, x 0 gives 1 and x 2 gives 0.5.
			if (x < 0) x = -x;
			return (1 - x / mx - 0.5) * v + 0.5;
		}

		/// <summary>
		/// Linearly interpolates one source row into an output row
		/// </summary>
		/// <param name="src">output row</param>
		/// <param name="org">original image</param>
		/// <param name="offset">offset of the source row</param>
		/// <param name="values">fractional part for each output sample</param>
		/// <param name="offs1">left neighbour of each output sample</param>
		/// <param name="offs2">right neighbour of each output sample</param>
		private static void InterpolateRow (Array src, AlignedDib org, int offset,
		                                    double[] values, int[] offs1, int[] offs2)
		{
			// Each output sample is a + t * (b - a), where a and b are the samples at offs1 and
			// offs2 in the row at offset and t is values[i]. The cast truncates the result toward
			// zero.
			switch (org.BitsPerChannel)
			{
			case 8:
				byte[] origArray = (byte[]) org.Pixels;
				byte[] dstArray = (byte[]) src;
				if (org.Signed)
					for (int i = 0; i < src.Length; ++i)
						dstArray[i] = (byte) ((sbyte) origArray[offset + offs1[i]] +
						                      values[i] * ((sbyte) origArray[offset + offs2[i]] - (sbyte) origArray[offset + offs1[i]]));
				else
					for (int i = 0; i < src.Length; ++i)
						dstArray[i] = (byte) (origArray[offset + offs1[i]] +
						                      values[i] * (origArray[offset + offs2[i]] - origArray[offset + offs1[i]]));
				break;
				
			case 16:
				short[] origShortArray = (short[]) org.Pixels;
				short[] dstShortArray = (short[]) src;
				if (org.Signed)
					for (int i = 0; i < src.Length; ++i)
						dstShortArray[i] = (short) ((short) origShortArray[offset + offs1[i]] +
						                            values[i] *
						                            ((short) origShortArray[offset + offs2[i]] - (short)origShortArray[offset + offs1[i]]));
				else
					for (int i = 0; i < src.Length; ++i)
						dstShortArray[i] = (short) ((ushort) origShortArray[offset + offs1[i]] +
						                            values[i] *
						                            ((ushort) origShortArray[offset + offs2[i]] - (ushort)origShortArray[offset + offs1[i]]));
				break;				
				
			case 32:
				int[] origIntArray = (int[]) org.Pixels;
				int[] dstIntArray = (int[]) src;
				if (org.Signed)
					for (int i = 0; i < src.Length; ++i)
						dstIntArray[i] = (int) (origIntArray[offset + offs1[i]] +
						                        values[i] * (origIntArray[offset + offs2[i]] - origIntArray[offset + offs1[i]]));
				else
					for (int i = 0; i < src.Length; ++i)
						dstIntArray[i] = (int) (uint) ((uint) origIntArray[offset + offs1[i]] +
						                        values[i] * ((long) (uint) origIntArray[offset + offs2[i]] - (uint) origIntArray[offset + offs1[i]]));
				break;
			}
		}

		/// <summary>
		/// Bilinear resizing; strong downscaling uses the weight matrix.
		/// </summary>
		/// <param name="dst">output image</param>
		/// <param name="org">original image</param>
		/// <param name="sharpness">sharpness of the weight function</param>
		private static void RenderUnderBilinear (AlignedDib dst, AlignedDib org, double sharpness)
		{
			// Endpoint-to-endpoint ratios, as in RenderBilinear.
			double heightRatio = (double) (org.Height - 1) / (double) (dst.Height - 1);
			double widthRatio = (double) (org.Width - 1) / (double) (dst.Width - 1);
			// When both axes shrink by more than 1.4, the method switches to the weight matrix
			// with the linear kernel and the halved (isOverScale) kernel size.
			if (heightRatio > 1.4 && widthRatio > 1.4)
			{
				RenderBilinear (dst, org, func1, sharpness, true);
				return;
			}

			int count;
			int rowLength = dst.ChannelCount * dst.Width;
			
			double dif = 0;
			double difX = 0;
			int idx = 0;
			double[] values = new double[rowLength];
			int[] offs1 = new int[rowLength];
			int[] offs2 = new int[rowLength];
			// lastOffset is the first sample of the last pixel in a row; both neighbours are
			// clamped to it.
			int lastOffset = (org.Width - 1) * org.ChannelCount;
			// Precomputes, for each output column, the fractional position and its left and right
			// source pixels. With a ratio of 0.5, column 3 maps to 1.5: left pixel 1, right pixel
			// 2, u 0.5.
			for (int ix = 0; ix < dst.Width; ++ix, difX += widthRatio)
			{
				int offs = (int) difX;
				double u = difX - offs;
				offs *= dst.ChannelCount;
				int offsNext = offs + dst.ChannelCount;
				if (offs > lastOffset) offs = lastOffset;
				if (offsNext > lastOffset) offsNext = lastOffset;
				for (int c = 0; c < dst.ChannelCount; ++c)
				{
					values[idx] = u;
					offs1[idx] = offs + c;
					offs2[idx] = offsNext + c;
					++idx;
				}
			}
			
			// lines holds the horizontally interpolated upper source row and lines1 the lower one.
			Array lines = Array.CreateInstance(org.Pixels.GetType().GetElementType(), rowLength);
			Array lines1 = Array.CreateInstance(org.Pixels.GetType().GetElementType(), rowLength);
			
			int dif1 = 0;
			int dif2 = 0;
			// toff and toff1 remember which source row offsets the two buffers hold; -1 marks them
			// as empty.
			int toff = -1;
			int toff1 = -1;

			// y1 is the offset of the last source row; both rows are clamped to it at the bottom
			// edge.
			int y1 = org.GetStride () * (org.Height - 1);
			
			for (int i = 0; i < dst.Height; ++i, dif += heightRatio)
			{
				// The upper row is floor(dif) and the lower row is the next one.
				dif1 = org.GetRowOffset((int) dif);
				dif2 = (dif1 + org.GetStride());
				if (dif1 > y1) dif1 = y1;
				if (dif2 > y1) dif2 = y1;
				
				int value = dst.GetRowOffset (i);
				// When upscaling, several output rows share source rows. The upper buffer is
				// rebuilt only when its row changes, and it is copied from the lower buffer when
				// it equals the previous lower row.
				if (dif1 != toff)
				{
					if (dif1 == toff1) lines1.CopyTo (lines, 0);
					else InterpolateRow (lines, org, dif1, values, offs1, offs2);
				}
				if (dif2 != toff1) InterpolateRow (lines1, org, dif2, values, offs1, offs2);

				// v1 is the vertical fraction between the upper and lower row, used for the linear
				// blend below.
				double v1 = dif - (int) dif;
				switch (org.BitsPerChannel)
				{
				case 8:
					byte[] content = (byte[]) dst.Pixels;
					byte[] lines2 = (byte[]) lines1;
					byte[] lines3 = (byte[]) lines;

					if (org.Signed)
						for (count = 0; count < rowLength; ++count, ++value)
							content[value] = (byte) ((sbyte) lines3[count] + v1 * ((sbyte) lines2[count] - (sbyte) lines3[count]));
					else
						for (count = 0; count < rowLength; ++count, ++value)
							content[value] = (byte) (lines3[count] + v1 * (lines2[count] - lines3[count]));
					break;

				case 16:
					short[] s_content = (short[]) dst.Pixels;
					short[] s_lines2 = (short[]) lines1;
					short[] s_lines3 = (short[]) lines;

					if (org.Signed)
						for (count = 0; count < rowLength; ++count, ++value)
							s_content[value] = (short) ((short) s_lines3[count] + v1 * ((short) s_lines2[count] - (short) s_lines3[count]));
					else
						for (count = 0; count < rowLength; ++count, ++value)
							s_content[value] = (short) ((ushort) s_lines3[count] + v1 * ((ushort) s_lines2[count] - (ushort) s_lines3[count]));
					break;

				case 32:
					int[] i_content = (int[]) dst.Pixels;
					int[] i_lines2 = (int[]) lines1;
					int[] i_lines3 = (int[]) lines;
					
					if (org.Signed)
						for (count = 0; count < rowLength; ++count, ++value)
							i_content[value] = (int) (i_lines3[count] + v1 * (i_lines2[count] - i_lines3[count]));
					else
						for (count = 0; count < rowLength; ++count, ++value)
							i_content[value] = (int) (uint) ((uint) i_lines3[count] + v1 * ((long) (uint) i_lines2[count] - (uint) i_lines3[count]));
					break;
				}
				
				// Records the rows now in the buffers so the next output row can reuse them.
				toff = dif1;
				toff1 = dif2;
			}
		}

		#endregion
		
		#region BICUBIC

		/// <summary>
		/// Cubic weight function
		/// </summary>
		/// <param name="x"></param>
		/// <param name="max"></param>
		/// <param name="v"></param>
		/// <returns>weight</returns>
		private static double func2 (double x, double max, double v)
		{
			// The weight is the cubic 1 - 3t² + 2t³ with t = |x|/max, blended toward 0.5 by v. For
			// t 0.5 and v 1 the weight is 0.5; at t 1 it reaches 0.
			if (x < 0) x = -x;
			
			double s = x * x;
			double b = s * x;
			double q = max * max;
			double g = q * max;
			
			return (1 - 3 * s / q + 2 * b / g - 0.5) * v + 0.5;
		}

		/// <summary>
		/// Cubically interpolates one source row into an output row
		/// </summary>
		/// <param name="src">output row</param>
		/// <param name="org">original image</param>
		/// <param name="offset">offset of the source row</param>
		/// <param name="v">horizontal step in source pixels</param>
		private static void RenderOver (Array src, AlignedDib org, int offset, double v)
		{
			int channels = org.ChannelCount;
			int count = 0;
			
			int count1 = src.Length / channels;
			
			double offsetDst = 0;
			// loffset is the first sample of the row's last pixel; neighbours beyond it are
			// clamped there.
			int loffset = offset + channels * (org.Width - 1);
			bool isSigned = org.Signed;
			
			// Output pixel count2 sits at source position count2 times v, with u as its fractional
			// part.
			for (int count2 = 0; count2 < count1; ++count2, offsetDst += v)
			{
				int offs = (int) offsetDst;
				double u = offsetDst - offs;
				offs = offs * channels + offset;
				int offs1 = offs + channels;
				
				if (offs > loffset)
					offs = loffset;
				if (offs1 > loffset)
					offs1 = loffset;
				
				double u1 = u * u;
				double u2 = u1 * u;
				
				double w2, w3;
				switch (org.BitsPerChannel)
				{
				case 8:
					byte[] origArray = (byte[]) org.Pixels;
					byte[] dstArray = (byte[]) src;
					if (isSigned)
						for (int i = 0; i < channels; ++i)
						{
							w2 = -2 * ((sbyte) origArray[offs1 + i] -
							           (sbyte) origArray[offs + i]);
							// With w2 = -2(b - a) and w3 = 3(b - a), the result a + w2·u³ + w3·u²
							// equals a + (b - a)(3u² - 2u³). This is a smooth step between the two
							// neighbours; at u 0.5 the result is exactly halfway.
							w3 = w2 * (-3) / 2;
							dstArray[count++] = (byte) ((sbyte) origArray[offs + i] + w2 * u2 + w3 * u1);
						}
					else
						for (int i = 0; i < channels; ++i)
						{
							w2 = -2 * (origArray[offs1+i] - origArray[offs+i]);
							w3 = w2 * (-3) / 2;
							dstArray[count++] = (byte) (origArray[offs+i] + w2 * u2 + w3 * u1);
						}
					break;
					
				case 16:
					short[] origShortArray = (short[]) org.Pixels;
					short[] dstShortArray = (short[]) src;
					if (isSigned)
					{
						for (int i = 0; i < channels; ++i)
						{
							w2 = -2 * ((short) origShortArray[offs1 + i] - (short) origShortArray[offs + i]);
							w3 = w2 * (-3) / 2;
							dstShortArray[count++] =
								(short) ((short) origShortArray[offs + i] + w2 * u2 + w3 * u1);
						}
					}
					else
					{
						for (int i = 0; i < channels; ++i)
						{
							w2 = -2 * ((ushort) origShortArray[offs1 + i] - (ushort) origShortArray[offs + i]);
							w3 = w2 * (-3) / 2;
							dstShortArray[count++] =
								(short) ((ushort) origShortArray[offs + i] + w2 * u2 + w3 * u1);
						}
					}
					break;	
					
				case 32:
					int[] origIntArray = (int[]) org.Pixels;
					int[] dstIntArray = (int[]) src;
					if (isSigned)
						for (int i = 0; i < channels; ++i)
						{
							w2 = -2 * (origIntArray[offs1 + i] - origIntArray[offs + i]);
							w3 = w2 * (-3) / 2;
							dstIntArray[count++] = (int) (origIntArray[offs + i] + w2 * u2 + w3 * u1);
						}
					else
						for (int i = 0; i < channels; ++i)
						{
							w2 = -2 * ((long) (uint) origIntArray[offs1 + i] - (uint) origIntArray[offs + i]);
							w3 = w2 * (-3) / 2;
							dstIntArray[count++] = (int) (uint) ((uint) origIntArray[offs + i] + w2 * u2 + w3 * u1);
						}
					break;
				}
			}
		}
		
		/// <summary>
		/// Bicubic resizing; strong downscaling uses the weight matrix.
		/// </summary>
		/// <param name="dst">output image</param>
		/// <param name="org">original image</param>
		/// <param name="a">sharpness of the weight function</param>
		/// <param name="halffa">minimal horizontal step, 0 for none</param>
		/// <param name="halffb">minimal vertical step, 0 for none</param>
		private static void RenderBicubic (AlignedDib dst, AlignedDib org, double a, double halffa, double halffb)
		{
			// axisX is computed from the heights (vertical ratio) and axisY from the widths
			// (horizontal ratio).
			double axisX = (double) (org.Height - 1) / (double) (dst.Height - 1);
			double axisY = (double) (org.Width - 1) / (double) (dst.Width - 1);
			// A non-zero halffa raises the horizontal step to at least its value, and halffb does
			// the same for the vertical step.
			if (halffa != 0 && halffa > axisY) axisY = halffa;
			if (halffb != 0 && halffb > axisX) axisX = halffb;
			
			// Strong shrinking on both axes goes to the weight matrix with the cubic kernel at
			// full size. RenderBilinear derives its own ratios from the image sizes.
			if (axisX > 1.4 && axisY > 1.4)
			{
				RenderBilinear (dst, org, func2, a, false);
				return;
			}
			
			int rowLength = dst.ChannelCount * dst.Width;
			int count;
			
			double dif = 0;
			
			Array lines = Array.CreateInstance(org.Pixels.GetType().GetElementType(), rowLength);
			Array lines1 = Array.CreateInstance(org.Pixels.GetType().GetElementType(), rowLength);
			
			int dif1 = 0;
			int dif2 = 0;
			int toff = -1;
			int toff1 = -1;
			int maxOffs = org.GetStride () * (org.Height - 1);
			
			// Uses the same two-buffer row cache as RenderUnderBilinear, but RenderOver does the
			// horizontal pass and the vertical blend uses the same smooth step.
			for (int i = 0; i < dst.Height; ++i)
			{
				dif1 = org.GetRowOffset((int) dif);
				dif2 = (dif1 + org.GetStride());
				if (dif1 > maxOffs) dif1 = maxOffs;
				if (dif2 > maxOffs) dif2 = maxOffs;
				
				int value = dst.GetRowOffset (i);
				if (dif1 != toff)
				{
					if (dif1 == toff1)
						lines1.CopyTo (lines, 0);
					else
						RenderOver (lines, org, dif1, axisY);
				}
				if (dif2 != toff1)
					RenderOver (lines1, org, dif2, axisY);
				
				// u is the vertical fraction; u1 and u2 are its square and cube for the
				// smooth-step weights.
				double u = dif - (int) dif;
				double u1 = u * u;
				double u2 = u1 * u;
				double w2, w3;
				switch (org.BitsPerChannel)
				{
				case 8:
					byte[] s1 = (byte[]) lines;
					byte[] s2 = (byte[]) lines1;
					byte[] sd = (byte[]) dst.Pixels;
					if (org.Signed)
						for (count = 0; count < rowLength; ++count, ++value)
						{
							w2 = -2 * ((sbyte) s2[count] - (sbyte) s1[count]);
							w3 = w2 * (-3) / 2;
							sd[value] = (byte) ((sbyte) s1[count] + w2 * u2 + w3 * u1);
						}
					else
						for (count = 0; count < rowLength; ++count, ++value)
						{
							w2 = -2 * (s2[count] - s1[count]);
							w3 = w2 * (-3) / 2;
							sd[value] = (byte) (s1[count] + w2 * u2 + w3 * u1);
						}
					break;
					
				case 16:
					short[] shortLines = (short[]) lines;
					short[] shortLines1 = (short[]) lines1;
					short[] shortContent = (short[]) dst.Pixels;
					if (org.Signed)
						for (count = 0; count < rowLength; ++count, ++value)
						{
							w2 = -2 * (shortLines1[count] - shortLines[count]);
							w3 = w2 * (-3) / 2;
							shortContent[value] = (short) (shortLines[count] + w2 * u2 + w3 * u1);
						}
					else
						for (count = 0; count < rowLength; ++count, ++value)
						{
							w2 = -2 * ((ushort) shortLines1[count] - (ushort) shortLines[count]);
							w3 = w2 * (-3) / 2;
							shortContent[value] = (short) ((ushort) shortLines[count] + w2 * u2 + w3 * u1);
						}
					break;
					
				case 32:
					int[] intLines = (int[]) lines;
					int[] intLines1 = (int[]) lines1;
					int[] intContent = (int[]) dst.Pixels;
					if (org.Signed)
						for (count = 0; count < rowLength; ++count, ++value)
						{
							// The difference is formed in long so two extreme signed samples do
							// not overflow int.
							w2 = -2 * ((long) intLines1[count] - intLines[count]);
							w3 = w2 * (-3) / 2;
							intContent[value] = (int) (intLines[count] + w2 * u2 + w3 * u1);
						}
					else
						for (count = 0; count < rowLength; ++count, ++value)
						{
							w2 = -2 * ((long) (uint) intLines1[count] - (uint) intLines[count]);
							w3 = w2 * (-3) / 2;
							intContent[value] = (int) (uint) ((uint) intLines[count] + w2 * u2 + w3 * u1);
						}
					break;
				}
				
				toff = dif1;
				toff1 = dif2;
				// dif advances after the row, so the first output row uses source row 0.
				dif += axisX;
			}
		}
 
		#endregion
	
		#region AVERAGE
		/// <summary>
		/// Each output sample is the truncated integer mean of four source samples. Two rows are
		/// used: the previously sampled one and the current one. Two columns are used: the
		/// previously sampled one and the current one. The first row and first column pair a
		/// position with itself. For a 2x downscale, output pixel (1,1) averages source rows 0 and
		/// 2 at columns 0 and 2.
		/// </summary>
		private static void RenderResizingAverage (AlignedDib dstT, AlignedDib srcT)
		{
			int dstWidth = dstT.Width;
			int dstHeight = dstT.Height;
			int srcWidth = srcT.Width;
			int srcHeight = srcT.Height;

			// Ratios are size over size, so the sampled index floor(d * ratio) stays below the
			// source size. 100 to 40 gives 2.5.
			float xRatio = (float)srcWidth / dstWidth;
			float yRatio = (float)srcHeight / dstHeight;

			int dstX, dstY, chanel, stride, srcIndex;
			int cs = srcT.ChannelCount;

			// stride holds the offset of the previously sampled source row, starting at row 0.
			stride = srcT.GetRowOffset (0);
			bool IsSigned = srcT.Signed;
			for (dstY = 0; dstY < dstHeight; ++dstY)
			{
				// srcIndex is the start of the source row floor(dstY * yRatio).
				srcIndex = srcT.GetRowOffset ((int)(dstY * yRatio));
				int dstOffset = dstT.GetRowOffset (dstY);

				// Each row starts with column 0 of both the previous and the current sampled rows.
				int start = stride;
				int nextStart = srcIndex;

				int srcBitsPerChannel = srcT.BitsPerChannel;
				switch (srcBitsPerChannel)
				{
				case 8:
					byte[] source = (byte[]) srcT.Pixels;
					byte[] destination = (byte[]) dstT.Pixels;
					if (IsSigned)
						for (dstX = 0; dstX < dstWidth; ++dstX)
						{
							// This is the sample offset of the sampled column inside a row.
							int offset = (int)(dstX * xRatio) * cs;
							int pos1 = stride + offset;
							int nextPos1 = srcIndex + offset;
							for (chanel = 0; chanel < cs; ++chanel)
							{
								destination [dstOffset++] = (byte) (((((sbyte) source [start + chanel]) +
									((sbyte) source [pos1 + chanel]) +
									((sbyte) source [nextStart + chanel]) + ((sbyte) source [nextPos1 + chanel])) / 4));
							}
							// The current column becomes the previous column for the next output
							// pixel.
							start = pos1;
							nextStart = nextPos1;
						}
					else
						for (dstX = 0; dstX < dstWidth; ++dstX)
						{
							int offset = (int)(dstX * xRatio) * cs;
							int pos1 = stride + offset;
							int nextPos1 = srcIndex + offset;
							for (chanel = 0; chanel < cs; ++chanel)
							{
								destination [dstOffset++] = (byte) ((((source [start + chanel]) +
									(source [pos1 + chanel]) +
									(source [nextStart + chanel]) + (source [nextPos1 + chanel])) / 4));
							}
							start = pos1;
							nextStart = nextPos1;
						}
					break;

				case 16:
					{
						short[] src = (short[])srcT.Pixels;
						short[] destt = (short[])dstT.Pixels;
						if (IsSigned)
							for (dstX = 0; dstX < dstWidth; ++dstX)
							{
								int offset = (int)(dstX * xRatio) * cs;
								int pos1 = stride + offset;
								int nextPos1 = srcIndex + offset;
								for (chanel = 0; chanel < cs; ++chanel)
								{
									destt[dstOffset++] = (short)(((short)(src[start + chanel]) +
										(short)(src[pos1 + chanel]) +
										(short)(src[nextStart + chanel]) + (short)(src[nextPos1 + chanel])) / 4);
								}
								start = pos1;
								nextStart = nextPos1;
							}
						else
							for (dstX = 0; dstX < dstWidth; ++dstX)
							{
								int offset = (int)(dstX * xRatio) * cs;
								int pos1 = stride + offset;
								int nextPos1 = srcIndex + offset;
								for (chanel = 0; chanel < cs; ++chanel)
								{
									destt[dstOffset++] = (short)(((ushort)(src[start + chanel]) +
										(ushort)(src[pos1 + chanel]) +
										(ushort)(src[nextStart + chanel]) + (ushort)(src[nextPos1 + chanel])) / 4);
								}
								start = pos1;
								nextStart = nextPos1;
							}

						break;
					}
				case 32:
					{
						int[] src = (int[])srcT.Pixels;
						int[] destt = (int[])dstT.Pixels;
						if (IsSigned)
							for (dstX = 0; dstX < dstWidth; ++dstX)
							{
								int offset = (int)(dstX * xRatio) * cs;
								int pos1 = stride + offset;
								int nextPos1 = srcIndex + offset;
								for (chanel = 0; chanel < cs; ++chanel)
								{
									// The four signed 32-bit samples are summed in long so the sum
									// cannot overflow int.
									destt[dstOffset++] = (int)(((long)(src[start + chanel]) +
										(long)(src[pos1 + chanel]) +
										(long)(src[nextStart + chanel]) + (long)(src[nextPos1 + chanel])) / 4);
								}
								start = pos1;
								nextStart = nextPos1;
							}
						else
							for (dstX = 0; dstX < dstWidth; ++dstX)
							{
								int offset = (int)(dstX * xRatio) * cs;
								int pos1 = stride + offset;
								int nextPos1 = srcIndex + offset;
								for (chanel = 0; chanel < cs; ++chanel)
								{
									// The sum is built in ulong, so large unsigned samples cannot
									// wrap past 2^32.
									destt[dstOffset++] = (int)(((ulong)(uint)(src[start + chanel]) +
										(uint)(src[pos1 + chanel]) +
										(uint)(src[nextStart + chanel]) + (uint)(src[nextPos1 + chanel])) / 4);
								}
								start = pos1;
								nextStart = nextPos1;
							}

						break;
					}
				}
				
				// The current sampled row becomes the previous row for the next output row.
				stride = srcIndex;
			}
		}
		#endregion
		
		#region NEAREST
		private static void RenderNearestNeighbor (AlignedDib dstT, AlignedDib srcT)
		{
			int ysrc, xdst, ydst;
			int dstHeight = dstT.Height, dstWidth = dstT.Width;
			int srcHeight = srcT.Height, srcWidth = srcT.Width;

			// The source pixel is floor(d * ratio) on each axis. A source 3 high and an output 2
			// high read rows 0 and 1.
			float yRatio = (float)srcHeight / (float)dstHeight; 
			float xRatio = (float)srcWidth / (float)dstWidth;

			int cs = srcT.ChannelCount;

			for (ydst = 0; ydst < dstHeight; ydst++)
			{
				ysrc = (int)(ydst * yRatio);
				int srcIndex = srcT.GetRowOffset (ysrc);
				int dstIndex = dstT.GetRowOffset (ydst);

				int dstBitsPerChannel = srcT.BitsPerChannel;
				// signedBits combines depth and signedness into one switch key, such as -8 for
				// signed 8-bit. Both signs copy raw samples the same way at each depth.
				int isSignedInt = 1;
				if (srcT.Signed)
					isSignedInt = -1;

				int signedBits = dstBitsPerChannel * isSignedInt;
				switch (signedBits)
				{
				case -8:
					byte[] source = (byte[]) srcT.Pixels;
					byte[] dest = (byte[]) dstT.Pixels;
					for (xdst = 0; xdst < dstWidth; xdst++)
					{
						// wrkIndex is the first sample of the chosen source pixel in the current
						// source row.
						int wrkIndex = srcIndex + (int)(xdst * xRatio) * cs;
						for (int shift = 0; shift < cs; shift++)
							dest[dstIndex++] = source[wrkIndex++];
					}
					break;

				case 8:
					source = (byte[])srcT.Pixels;
					dest = (byte[])dstT.Pixels;
					for (xdst = 0; xdst < dstWidth; xdst++)
					{
						int wrkIndex = srcIndex + (int)(xdst * xRatio) * cs;
						for (int shift = 0; shift < cs; shift++)
							dest[dstIndex++] = source[wrkIndex++];
					}
					break;

				case -16:
					short[] sourceShort = (short[])srcT.Pixels;
					short[] destShort = (short[])dstT.Pixels;
					for (xdst = 0; xdst < dstWidth; xdst++)
					{
						int wrkIndex = srcIndex + (int)(xdst * xRatio) * cs;
						for (int shift = 0; shift < cs; shift++)
							destShort[dstIndex++] = sourceShort[wrkIndex++];
					}
					break;

				case 16:
					sourceShort = (short[])srcT.Pixels;
					destShort = (short[])dstT.Pixels;
					for (xdst = 0; xdst < dstWidth; xdst++)
					{
						int wrkIndex = srcIndex + (int)(xdst * xRatio) * cs;
						for (int shift = 0; shift < cs; shift++)
							destShort[dstIndex++] = sourceShort[wrkIndex++];
					}
					break;

				case -32:
					int[] sourceInt = (int[])srcT.Pixels;
					int[] destInt = (int[])dstT.Pixels;
					for (xdst = 0; xdst < dstWidth; xdst++)
					{
						int wrkIndex = srcIndex + (int)(xdst * xRatio) * cs;
						for (int shift = 0; shift < cs; shift++)
							destInt[dstIndex++] = sourceInt[wrkIndex++];
					}
					break;

				case 32:
					uint[] sourceUint = (uint[])srcT.Pixels;
					uint[] destUint = (uint[])dstT.Pixels;
					for (xdst = 0; xdst < dstWidth; xdst++)
					{
						int wrkIndex = srcIndex + (int)(xdst * xRatio) * cs;
						for (int shift = 0; shift < cs; shift++)
							destUint[dstIndex++] = sourceUint[wrkIndex++];
					}
					break;
				}
			}
		}

		/// <summary>
		/// Resamples org into dst with a RowResampler. Scale factors and sizes come from the
		/// ScalerBase fields it sets up from both images.
		/// </summary>
		private static void RenderByTables (AlignedDib dst, AlignedDib org)
		{
			RowResampler resampler = new RowResampler (org, dst);
			resampler.Run ();
		}

		/// <summary>
		/// Nearest neighbour resampling through precomputed column and row tables.
		/// </summary>
		private class RowResampler : ScalerBase
		{
			/// <summary>
			/// The constructor only forwards the images to ScalerBase, which provides fields such
			/// as scaleX, targetWidth and channelCount.
			/// </summary>
			public RowResampler (AlignedDib source, AlignedDib target) : base (source, target)
			{
			}

			protected override void Prepare ()
			{
				// Both tables have one extra slot past the target size, which holds the last
				// source index.
				sourceRowTables = new int [targetWidth + 1];
				targetRowTables = new int [targetHeight + 1];
				int column;
				int row;
				for (column = 0; column < targetWidth; column++)
				{
					// The source column is column times scaleX, rounded half down and clamped to
					// the last column. With scaleX 1.5, column 1 maps to 1 and column 3 maps to 4.
					int sourceColumn = (int) RoundHalfDown (column * scaleX);
					if (sourceColumn >= sourceWidth)
						sourceColumn = sourceWidth - 1;
					sourceRowTables[column] = sourceColumn;
				}
				sourceRowTables[column] = sourceWidth - 1;
				for (row = 0; row < targetHeight; row++)
				{
					int sourceRow = (int) RoundHalfDown (row * scaleY);
					if (sourceRow >= sourceHeight)
						sourceRow = sourceHeight - 1;
					targetRowTables[row] = sourceRow;
				}
				targetRowTables[row] = sourceHeight - 1;
			}

			/// <summary>
			/// A fraction of 0.5 or less rounds down and a larger one rounds up: 2.5 gives 2, 2.51
			/// gives 3, and -1.5 gives -2.
			/// </summary>
			public static double RoundHalfDown (double value)
			{
				double floor = Math.Floor (value);
				if (value - floor <= 0.5)
					return floor;
				return Math.Ceiling (value);
			}

			/// <summary>
			/// For each target column, copies channelCount samples of the source pixel chosen by
			/// the column table.
			/// </summary>
			private void CopyRow (byte[] sourceRow, int sourceOffset, byte[] targetRow, int targetOffset)
			{
				for (int column = 0; column < targetWidth; column++)
				{
					int sourceIndex = sourceOffset + sourceRowTables[column] * channelCount;
					for (int channel = 0; channel < channelCount; channel++)
						targetRow[targetOffset++] = sourceRow[sourceIndex++];
				}
			}

			private void CopyRow (short[] sourceRow, int sourceOffset, short[] targetRow, int targetOffset)
			{
				for (int column = 0; column < targetWidth; column++)
				{
					int sourceIndex = sourceOffset + sourceRowTables[column] * channelCount;
					for (int channel = 0; channel < channelCount; channel++)
						targetRow[targetOffset++] = sourceRow[sourceIndex++];
				}
			}

			private void CopyRow (int[] sourceRow, int sourceOffset, int[] targetRow, int targetOffset)
			{
				for (int column = 0; column < targetWidth; column++)
				{
					int sourceIndex = sourceOffset + sourceRowTables[column] * channelCount;
					for (int channel = 0; channel < channelCount; channel++)
						targetRow[targetOffset++] = sourceRow[sourceIndex++];
				}
			}

			protected override void ProcessRow (int row)
			{
				// The source row comes from the row table; RoundHalfDown leaves these integer
				// values unchanged.
				ImageGear.Core.ImGearArrayRef sourceRow = source.GetRaster ((int) RoundHalfDown (targetRowTables[row]));
				ImageGear.Core.ImGearArrayRef targetRow = target.GetRaster ((int) RoundHalfDown (row));
				// Sample width in bytes picks the array type; any other width copies nothing for
				// this row.
				switch (bytesPerChannel)
				{
				case 1:
					CopyRow ((byte[]) sourceRow.Content, sourceRow.Offset, (byte[]) targetRow.Content, targetRow.Offset);
					break;
				case 2:
					CopyRow ((short[]) sourceRow.Content, sourceRow.Offset, (short[]) targetRow.Content, targetRow.Offset);
					break;
				case 4:
					CopyRow ((int[]) sourceRow.Content, sourceRow.Offset, (int[]) targetRow.Content, targetRow.Offset);
					break;
				}
			}
		}
		#endregion
	}	
}
