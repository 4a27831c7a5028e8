/*
 * Filters a raster one row at a time, mostly by changing the image's own sample array. Each public
 * engine builds a kernel and wraps the image and kernel in a RowCache over the target rectangle.
 * It then picks a sample-type helper from the colour space, the bit depth and, where it matters,
 * the signedness. For each output row it calls SlideRows, gathers kernel-weighted samples from the
 * cached RowBuffers and writes the results back through that helper. Every engine calls
 * RefreshRows once before its row loop and SlideRows(row) before reading that row's buffers.
 * Morphology uses the RowAccumulatorBase subclasses, box blur uses running column sums, median
 * sorts each window, and the Gaussian paths share ApplyWeightedKernel. The last few entry points
 * only forward to other classes.
 */
using System;
using ImageGear.Core;

namespace Imaging
{
	/// <summary>
	/// Neighbourhood filters for raster images: morphology, convolution, blur and median.
	/// </summary>
	internal class ImageFilters
	{
		/// <summary>
		/// Maps a raw convolution result into the sample range 0..maxValue according to mode. With
		/// maxValue 255 (half 127): RAW gives -5 → 0 and 300 → 255. ABS gives -5 → 5 and -300 →
		/// 255. SIGNED stores negatives in the upper half, so -5 → 251 and anything at or below
		/// -127 → 129. CENTERED shifts zero to the middle, so 0 → 127, -200 → 0 and 200 → 255. Any
		/// other mode yields 0.
		/// </summary>
		private static int ClampResult( ImageGear.Processing.ImGearConvolutionResults mode, int maxValue, int value )
		{
			// Midpoint of the range, for example 255 → 127 or 65535 → 32767; SIGNED and CENTERED
			// measure offsets from it.
			int half = maxValue >> 1;
			switch ( mode )
			{
				case ( ImageGear.Processing.ImGearConvolutionResults.RAW ):
					if ( value < 0 )
						return 0;

					if ( value > maxValue )
						return maxValue;

					return value;
				case ( ImageGear.Processing.ImGearConvolutionResults.ABS ):
					if ( value < 0 )
						value = -value;

					if ( value > maxValue )
						value = maxValue;

					return value;
				case ( ImageGear.Processing.ImGearConvolutionResults.SIGNED ):
					// Values at or below -half all collapse to one stored code, which keeps the
					// wrapped result inside the upper half.
					if ( value <= - half )
						return 1 + maxValue - half;

					// A small negative is wrapped past maxValue, for example -1 → 255 when
					// maxValue is 255.
					if ( value < 0 )
						return 1 + maxValue + value;

					if ( value > maxValue )
						return maxValue;

					return value;
				case ( ImageGear.Processing.ImGearConvolutionResults.CENTERED ):
					// Clamps to -half..half+1 before shifting, so after adding half the result
					// lies in 0..2·half+1, which equals maxValue for odd maxValue.
					if ( value < - half )
						value = - half;
					else if ( value > half )
						value = half + 1;

					return value + half;
				default:
					return 0;
			}
		}

		/// <summary>                 
		/// Erodes the image with the given structuring element.                 
		/// </summary>                 
		public static ImGearDIB Erode( ImGearDIB image, int[,] element, IImGearRectangle rect )
		{
			// The cache is declared outside the branches, but each branch creates its own kernel,
			// cache and accumulator.
			global::ColorSpaces.RowCache rows;
			int row;

			// Bitmaps take the binary AND path; every other image is cast to AlignedDib and takes
			// the grey-level minimum path. Any other type makes that cast throw
			// InvalidCastException.
			if (image is global::Annotations.Model.DibBitmap)
			{
				global::Annotations.Model.DibBitmap bitmap = (global::Annotations.Model.DibBitmap) image;
				// Scale 1.0 leaves the element's weights unchanged; ProcessRow reads them through
				// window.Filter.
				global::Conversion.MatrixKernel kernel = new global::Conversion.MatrixKernel( element, 1.0, image );
				rows = new global::ColorSpaces.RowCache( bitmap, kernel, 0, image.ColorSpace.ColorChannelCount, rect );
				// The base constructor calls Reset, so the accumulator's row buffer already exists
				// once this line returns.
				ErosionMaskAccumulator maskAccumulator = new ErosionMaskAccumulator( rows, image );
				// Loads the cache once before the loop; SlideRows then advances it one row at a
				// time.
				rows.RefreshRows( );
				for ( row = rows.Top; row < rows.Top + rows.Height; row++ )
				{
					// Must run before ProcessRow, because the accumulator reads window.RowBuffers
					// for this output row.
					rows.SlideRows( row );
					// Combines the kernel's neighbourhood rows into the accumulator buffer;
					// WriteRow then stores that buffer into the same row.
					maskAccumulator.ProcessRow( row );
					maskAccumulator.WriteRow( row );
				}
				return bitmap;
			}
			else
			{
				global::Annotations.Model.AlignedDib dib = ( global::Annotations.Model.AlignedDib ) image;
				global::Conversion.MatrixKernel kernel = new global::Conversion.MatrixKernel( element, 1.0, image );
				rows = new global::ColorSpaces.RowCache( dib, kernel, 0, image.ColorSpace.ColorChannelCount, rect );
				// The minimum of each sample minus its element weight gives grey-level erosion.
				MinAccumulator accumulator = new MinAccumulator( rows, image );
				rows.RefreshRows( );
				for ( row = rows.Top; row < rows.Top + rows.Height; row++ )
				{
					// Same order as the bitmap branch: slide, combine, then write the row.
					rows.SlideRows( row );
					accumulator.ProcessRow( row );
					accumulator.WriteRow( row );
				}
				return dib;
			}
		}

		/// <summary>                 
		/// Dilates the image with the given structuring element.                 
		/// </summary>                 
		public static ImGearDIB Dilate( ImGearDIB image, int[,] element, IImGearRectangle rect )
		{
			global::ColorSpaces.RowCache rows;
			int row;

			// Same dispatch as Erode, with OR replacing AND and maximum replacing minimum.
			if (image is global::Annotations.Model.DibBitmap)
			{
				global::Annotations.Model.DibBitmap bitmap = (global::Annotations.Model.DibBitmap) image;
				global::Conversion.MatrixKernel kernel = new global::Conversion.MatrixKernel( element, 1.0, image );
				rows = new global::ColorSpaces.RowCache( bitmap, kernel, 0, image.ColorSpace.ColorChannelCount, rect );
				// An OR of the neighbourhood's non-zero flags gives binary dilation.
				DilationMaskAccumulator maskAccumulator = new DilationMaskAccumulator( rows, image );
				rows.RefreshRows( );
				for ( row = rows.Top; row < rows.Top + rows.Height; row++ )
				{
					rows.SlideRows( row );
					maskAccumulator.ProcessRow( row );
					maskAccumulator.WriteRow( row );
				}
				return bitmap;
			}
			else
			{
				global::Annotations.Model.AlignedDib dib = ( global::Annotations.Model.AlignedDib ) image;
				global::Conversion.MatrixKernel kernel = new global::Conversion.MatrixKernel( element, 1.0, image );
				rows = new global::ColorSpaces.RowCache( dib, kernel, 0, image.ColorSpace.ColorChannelCount, rect );
				// The maximum of each sample plus its element weight gives grey-level dilation.
				MaxAccumulator accumulator = new MaxAccumulator( rows, image );
				rows.RefreshRows( );
				for ( row = rows.Top; row < rows.Top + rows.Height; row++ )
				{
					rows.SlideRows( row );
					accumulator.ProcessRow( row );
					accumulator.WriteRow( row );
				}
				return dib;
			}
		}

		/// <summary>                 
		/// Convolution engine.                 
		/// </summary>                 
		public static ImGearDIB Convolve( ImGearDIB image, int[,] matrix, double scale, ImageGear.Processing.ImGearConvolutionResults mode, bool addSource, int firstChannel, int channelCount, IImGearRectangle rect )
		{
			// Works only on an AlignedDib; the cast throws InvalidCastException for any other
			// image type.
			global::Annotations.Model.AlignedDib dib = ( global::Annotations.Model.AlignedDib ) image;
			int column = 0;
			int kernelColumn;
			int row = 0;
			int kernelRow, channel;
			// The scale passed in is read back later as kernel.Sigma and multiplies each summed
			// result.
			global::Conversion.MatrixKernel kernel = new global::Conversion.MatrixKernel( matrix, scale, image );
			// Only channels from firstChannel onward, channelCount of them, and only the rect area
			// are visited through the cache's FirstChannel, LastChannel, Left and Top.
			global::ColorSpaces.RowCache rows = new global::ColorSpaces.RowCache( dib, kernel, firstChannel, channelCount, rect );
			RowAccessor accessor = null;
			ImGearColorSpace colorSpace = dib.ColorSpace;
			// CMYK images use their own accessor family, chosen only by bit depth. A depth other
			// than 8, 16 or 32 leaves accessor null, and the first SelectRow call then throws.
			if ( colorSpace.Value == ImGearColorSpaceIDs.CMYK )
			{
				switch ( dib.BitsPerChannel )
				{
					case ( 8 ):
						accessor = new global::ColorSpaces.PlainByteAccessor( rows );
						break;
					case ( 16 ):
						accessor = new global::ColorSpaces.WrappedUnsignedShortAccessor( rows );
						break;
					case ( 32 ):
						accessor = new global::ColorSpaces.WrappedIntAccessor( rows );
						break;
				}
			}
			else
			{
				// Signedness is folded into the switch key, so signed 16-bit data gives -16 and
				// selects ShortAccessor, while unsigned 16-bit data gives 16.
				int sign = 1;
				if ( image.Signed )
					sign = -1;
				switch ( dib.BitsPerChannel * sign )
				{
					case ( -8 ):
						accessor = new global::Conversion.SignedByteAccessor( rows );
						break;
					case ( -16 ):
						accessor = new global::Conversion.ShortAccessor( rows );
						break;
					case ( -32 ):
						accessor = new global::Conversion.IntAccessor( rows );
						break;
					case ( 8 ):
						accessor = new global::Conversion.ByteAccessor( rows );
						break;
					case ( 16 ):
						accessor = new global::Accessors.UnsignedShortRowAccessor( rows );
						break;
					case ( 32 ):
						accessor = new global::Accessors.IntRowAccessor( rows );
						break;
				}
			}
			// The write position below steps rows using this stride, not rows.RowStride.
			int stride = dib.GetStride( );
			rows.RefreshRows( );
			// Holds one running sum per image column, indexed by absolute column, for the channel
			// being processed.
			int[] sums = new int[ rows.ImageWidth ];
			// lastRow is inclusive; with Top 10 and Height 5 the loop visits rows 10 through 14.
			int lastRow = rows.Top + rows.Height - 1;
			for ( row = rows.Top; row <= lastRow; row++ )
			{
				rows.SlideRows( row );
				for ( channel = rows.FirstChannel; channel <= rows.LastChannel; channel++ )
				{
					// Cleared for every channel because each channel's sums are independent.
					Array.Clear( sums, 0, sums.Length );
					// Per-channel upper bound that ClampResult uses for this channel.
					int maxValue = rows.PositiveMax[ channel ];
					for ( kernelRow = 0; kernelRow < kernel.Height; kernelRow++ )
					{
						// Points the accessor at the cached row that matches this kernel row
						// before AccumulateRow reads from it.
						accessor.SelectRow( kernelRow );
						// offset starts at the channel and moves one pixel (ChannelTotal samples)
						// per kernel column.
						int offset = channel;
						kernelColumn = 0;
						while ( kernelColumn < kernel.Width )
						{
							int weight = kernel.Weights[ kernelRow, kernelColumn ];
							// Zero weights are skipped, which saves a full row pass for every zero
							// entry.
							if ( weight != 0 )
							{
								// Start index in the cached row. With 3 channels, channel 1,
								// kernelColumn 2 and Left 10, start is 1 + 6 + 30 = 37.
								int start = offset + rows.Left * rows.ChannelTotal;
								accessor.AccumulateRow( start, weight, sums );
							}
							kernelColumn++;
							offset += rows.ChannelTotal;
						}
					}
					// Index of the first output sample of this row and channel in the image array.
					int position = row * stride + channel + rows.Left * rows.ChannelTotal;
					int lastColumn = rows.Left + rows.Width - 1;
					column = rows.Left;
					while ( column <= lastColumn )
					{
						// The cast truncates toward zero, so 10.9 becomes 10 and -10.9 becomes
						// -10.
						int value = ( int ) ( sums[ column ] * kernel.Sigma );
						// Adds the pixel's original value. It is read at the same position just
						// before WriteSample replaces it, which is how the sharpen levels add
						// their Laplacian on top of the source.
						if ( addSource )
							value += accessor.ReadSample( position );
						accessor.WriteSample( position, ClampResult( mode, maxValue, value ) );
						column++;
						position += rows.ChannelTotal;
					}
				}
			}
			return dib;
		}

#region Edge detection
		/// <summary>
		/// 3×3 Laplacian whose weights sum to zero, so a flat area adds nothing to the source
		/// pixel.
		/// </summary>
		private static int[,] CreateSmallLaplacian()
		{
			return new int [,] { {1, -2, 1}, {-2, 4, -2}, {1, -2, 1} };
		}

		/// <summary>
		/// 5×5 Laplacian. Its -1 ring (sum -16) balances the inner weights (sum 16), so it also
		/// leaves flat areas unchanged.
		/// </summary>
		private static int[,] CreateLargeLaplacian()
		{
			return new int [,] { {-1, -1, -1, -1, -1},
				{-1, 0, 2, 0, -1},
				{-1, 2, 8, 2, -1},
				{-1, 0, 2, 0, -1},
				{-1, -1, -1, -1, -1} };
		}
#endregion

		/// <summary>                 
		/// Sharpens the image with a Laplacian kernel chosen by level.                 
		/// </summary>                 
		public static ImGearDIB SharpenByLevel(ImGearDIB image, int level, int firstChannel, int channelCount, IImGearRectangle rect)
		{
			// Levels 1–4 use the 3×3 kernel with scale rising from 0.125 to 0.75, and levels 5–7
			// use the 5×5 kernel with scale from 0.0625 to 0.25. Every level adds the source and
			// clamps with RAW. Example at level 3: a pixel of 120 with eight neighbours of 100
			// gives 480 + 400 − 800 = 80, times 0.5 is 40, so it is written as 160.
			int[,] matrix;
			switch ( level )
			{
				case ( 1 ):
					matrix = CreateSmallLaplacian();
					return Convolve(image, matrix, 0.125, ImageGear.Processing.ImGearConvolutionResults.RAW, true, firstChannel, channelCount, rect);
				case ( 2 ):
					matrix = CreateSmallLaplacian();
					return Convolve(image, matrix, 0.25, ImageGear.Processing.ImGearConvolutionResults.RAW, true, firstChannel, channelCount, rect);
				case ( 3 ):
					matrix = CreateSmallLaplacian();
					return Convolve(image, matrix, 0.5, ImageGear.Processing.ImGearConvolutionResults.RAW, true, firstChannel, channelCount, rect);
				case ( 4 ):
					matrix = CreateSmallLaplacian();
					return Convolve(image, matrix, 0.75, ImageGear.Processing.ImGearConvolutionResults.RAW, true, firstChannel, channelCount, rect);
				case ( 5 ):
					matrix = CreateLargeLaplacian();
					return Convolve(image, matrix, 0.0625, ImageGear.Processing.ImGearConvolutionResults.RAW, true, firstChannel, channelCount, rect);
				case ( 6 ):
					matrix = CreateLargeLaplacian();
					return Convolve(image, matrix, 0.125, ImageGear.Processing.ImGearConvolutionResults.RAW, true, firstChannel, channelCount, rect);
				case ( 7 ):
					matrix = CreateLargeLaplacian();
					return Convolve(image, matrix, 0.25, ImageGear.Processing.ImGearConvolutionResults.RAW, true, firstChannel, channelCount, rect);
				// Any level outside 1..7 returns null without touching the image.
				default:
					return null;	
			}
		}
		
		/// <summary>                 
		/// Helper for the smooth.                 
		/// </summary>                 
		public static ImGearDIB BoxBlur(ImGearDIB image, int level, int firstChannel, int channelCount, IImGearRectangle rect)
		{
			// Each level picks an odd square size, and area is size squared: level 1 gives a 3×3
			// window dividing by 9, level 4 gives 9×9 dividing by 81. Level 0 is a 1×1 copy. Any
			// level above 4, or a negative level, uses 9×9.
			int index, row, channel;
			int area = 1;
			int size = 1;
			switch ( level )
			{
				case ( 0 ):
					area = 1;
					size = 1;
					break;
				case ( 1 ):
					area = 9;
					size = 3;
					break;
				case ( 2 ):
					area = 25;
					size = 5;
					break;
				case ( 3 ):
					area = 49;
					size = 7;
					break;
				case ( 4 ):
					area = 81;
					size = 9;
					break;
				default:
					area = 81;
					size = 9;
					break;
			}
			global::Annotations.Model.AlignedDib dib = ( global::Annotations.Model.AlignedDib ) image;
			int width = dib.Width;
			int height = dib.Height;
			int kernelWidth;
			// For an image narrower than the chosen size, the width becomes the nearest odd value
			// derived from the image, for example width 5 with size 9 gives 5. The height is
			// handled the same way below.
			if ( size > width )
				kernelWidth = ( ( width / 2 ) * 2 ) + 1;
			else
				kernelWidth = size;
			int kernelHeight;
			if ( size > height )
				kernelHeight = ( ( height / 2 ) * 2 ) + 1;
			else
				kernelHeight = size;
			Kernel kernel = new Kernel( kernelWidth, kernelHeight, area );
			global::ColorSpaces.RowCache rows = new global::ColorSpaces.RowCache( dib, kernel, firstChannel, channelCount, rect );
			// The per-type adapter reads cached samples as ints and writes averages back into the
			// image array. A depth outside 8, 16 or 32 leaves it null, and LoadRows then throws.
			SumAccumulatorBase sums = null;
			ImageGear.Core.ImGearColorSpace colorSpace = dib.ColorSpace;
			if ( colorSpace.Value == ImGearColorSpaceIDs.CMYK )
			{
				switch ( dib.BitsPerChannel )
				{
					case ( 8 ):
						sums = new UnsignedByteSumsAdapter( rows );
						break;
					case ( 16 ):
						sums = new UInt16SumsAdapter( rows );
						break;
					case ( 32 ):
						sums = new Int32SumsAdapter( rows );
						break;
				}
			}
			else
			{
				// As in Convolve, a negative key selects the signed-sample readers.
				int sign = 1;
				if ( image.Signed )
					sign = -1;
				switch ( dib.BitsPerChannel * sign )
				{
					case ( -8 ):
						sums = new SignedByteSums( rows );
						break;
					case ( -16 ):
						sums = new Int16Sums( rows );
						break;
					case ( -32 ):
						sums = new Int32Sums( rows );
						break;
					case ( 8 ):
						sums = new UnsignedByteSums( rows );
						break;
					case ( 16 ):
						sums = new UInt16Sums( rows );
						break;
					case ( 32 ):
						sums = new Int32ColumnSums( rows );
						break;
				}
			}
			int lastColumn = rows.Left + rows.Width - 1;
			int lastRow = rows.Top + rows.Height - 1;
			// Number of columns between the entering and leaving edge of the sliding window.
			int span = kernel.Width - 1;
			rows.RefreshRows( );
			for ( row = rows.Top; row <= lastRow; row++ )
			{
				rows.SlideRows( row );
				// Must follow SlideRows so the adapter captures this row's cached buffers before
				// AccumulateColumns reads them.
				sums.LoadRows( );
				for ( channel = rows.FirstChannel; channel <= rows.LastChannel; channel++ )
				{
					// long keeps the running window sum from overflowing on 32-bit samples.
					long total = 0;
					// Fills ColumnSums with vertical sums over the kernel rows for every column
					// this row's sliding window will touch.
					sums.AccumulateColumns( channel );
					int position = row * rows.RowStride + channel + rows.Left * rows.ChannelTotal;
					index = 0;
					// Sums the first window, ColumnSums[Left .. Left+Width−1], to produce the
					// first output column.
					for ( ; index < kernel.Width; index++ )
						total += sums.ColumnSums[index + rows.Left];

					// The integer division truncates, so a total of 2000 over area 9 writes 222.
					sums.WriteSample( position, ( int ) ( total / area ) );
					index = rows.Left + 1;
					for ( ; index <= lastColumn; index++ )
					{
						// Adds the column entering on the right and drops the one leaving on the
						// left. With width 3 and Left 0, the total goes from C0+C1+C2 to C1+C2+C3,
						// so each step costs two operations whatever the kernel width.
						total += sums.ColumnSums[index + span] - sums.ColumnSums[index - 1];
						// The position is moved one pixel forward inside the call, so each write
						// lands on the next column.
						sums.WriteSample( position += rows.ChannelTotal, ( int ) ( total / area ) );
					}
				}
			}
			return dib;
		}
		
		/// <summary>                 
		/// Sort ints using selection sorting.                 
		/// </summary>                 
		private static void SortLowerHalf(int[] values)
		{
			// A partial selection sort: only slots 0..length/2 get their final values, which is
			// enough to read the element at index length>>1. With 9 values, current runs 0..4, and
			// values[4] then holds the fifth smallest, the median.
			int length = values.Length;
			{
				int smallest;
				int half = (length >> 1);
				int smallestIndex, next;
				int current = 0;
				for (; current <= half; current++)
				{
					// Scans the unsorted tail for its smallest value.
					smallest = values[current];
					smallestIndex = current;
					for (next = current + 1; next < length; next++)
					{
						if (values[next] < smallest)
						{
							smallest = values[next];
							smallestIndex = next;
						}
					}

					// Swaps the smallest value into slot current. The order of these two stores
					// matters when smallestIndex equals current.
					values[smallestIndex] = values[current];
					values[current] = smallest;
				}
			}
		}
		
		/// <summary>                 
		/// Median filter engine.                 
		/// </summary>                 
		public static ImGearDIB MedianFilter( ImGearDIB image, int width, int height, int firstChannel, int channelCount, IImGearRectangle rect )
		{
			int column, row, kernelRow, channel;
			global::Annotations.Model.AlignedDib dib = ( global::Annotations.Model.AlignedDib ) image;
			int kernelWidth;
			// Clips the requested window to an odd size derived from the image dimensions, as
			// BoxBlur does.
			if ( width > dib.Width )
				kernelWidth = ( ( dib.Width / 2 ) * 2 ) + 1;
			else
				kernelWidth = width;
			int kernelHeight;
			if ( height > dib.Height )
				kernelHeight = ( ( dib.Height / 2 ) * 2 ) + 1;
			else
				kernelHeight = height;
			// Weight 1, because the median only collects samples and does not weight them.
			Kernel kernel = new Kernel( kernelWidth, kernelHeight, 1 );
			global::ColorSpaces.RowCache rows = new global::ColorSpaces.RowCache( dib, kernel, firstChannel, channelCount, rect );
			PixelAccessorBase accessor = null;
			// CMYK is served only at 8 bits. For other depths, and for any CMYK depth but 8,
			// accessor stays null and LoadRows throws.
			if ( dib.ColorSpace.Value == ImGearColorSpaceIDs.CMYK )
			{
				if ( dib.BitsPerChannel == 8 )
					accessor = new CmykBytePixelAccessor( rows );
			}
			else
				switch ( dib.BitsPerChannel )
				{
					case ( 8 ):
						accessor = new BytePixelAccessor( rows );
						break;
					case ( 16 ):
						accessor = new Int16PixelAccessor( rows );
						break;
					case ( 32 ):
						accessor = new Int32PixelAccessor( rows );
						break;
				}
			int position;
			int lastRow = rows.Top + rows.Height - 1;
			rows.RefreshRows( );
			// Window size and index of the middle; a 3×3 window gives count 9 and middle 4.
			int count = kernelWidth * kernelHeight;
			int middle = count >> 1;
			// One scratch array is reused for every pixel. It is fully refilled before each sort,
			// so the reordering left by the previous sort does no harm.
			int[] values = new int[count];
			for ( row = rows.Top; row <= lastRow; row++ )
			{
				rows.SlideRows( row );
				// Captures this row's cached buffers; it must follow SlideRows.
				accessor.LoadRows( );
				for ( channel = rows.FirstChannel; channel <= rows.LastChannel; channel++ )
				{
					// source is the window's left sample in the cached rows. position is the same
					// column in the image array, offset by whole image rows.
					int source = ( rows.Left * rows.ChannelTotal ) + channel;
					position = row * rows.RowStride + source;
					column = 0;
					while ( column < rows.Width )
					{
						// Starts at -1 because of the pre-increment below, so kernel.Width ×
						// kernel.Height samples fill indexes 0..count−1.
						int index = -1;
						for ( kernelRow = 0; kernelRow < kernel.Height; kernelRow++ )
						{
							int sample = source;
							// One kernel row spans kernel.Width pixels, reading only this
							// channel's sample from each.
							int end = source + ( kernel.Width * rows.ChannelTotal );
							while ( sample < end )
							{
								values[ ++index ] = accessor.ReadSample( kernelRow, sample );
								sample += rows.ChannelTotal;
							}
						}
						SortLowerHalf( values );
						// After the partial sort, values[middle] is the median of the window.
						accessor.WriteSample( position, values[ middle ] );
						column++;
						source += rows.ChannelTotal;
						position += rows.ChannelTotal;
					}
				}
			}
			// Returns the argument, which is the same object as dib.
			return image;
		}
		
		/// <summary>                 
		/// Separable weighted kernel engine.                 
		/// </summary>                 
		internal static ImGearDIB ApplyWeightedKernel(ImGearDIB image, global::Conversion.SeparableKernel kernel, ViewMode mode, int amount, int threshold, int firstChannel, int channelCount, IImGearRectangle rect)
		{
			int index;
			int row = 0;
			int kernelRow, channel, column;
			global::Annotations.Model.AlignedDib dib = ( global::Annotations.Model.AlignedDib ) image;
			global::ColorSpaces.RowCache rows = new global::ColorSpaces.RowCache( dib, kernel, firstChannel, channelCount, rect );
			// The byte convolver is used for every image. Samples wider than a byte fail its cast
			// of SourceArray to byte[].
			RowConvolverBase convolver = new ByteRowConvolver( rows );
			int lastColumn = rows.Left + rows.Width - 1;
			int lastRow = rows.Top + rows.Height - 1;
			// Both passes multiply by integer weights, so the product is divided once by Sigma
			// squared after the horizontal pass.
			double scale = kernel.Sigma * kernel.Sigma;
			rows.RefreshRows( );
			// Extra room for the kernel's half-width on each side, because the horizontal pass
			// reads sums[column .. column + Width − 1].
			int[] sums = new int[ rows.ImageWidth + 2 * ( rows.Filter.Width / 2 ) ];
			for ( row = rows.Top; row <= lastRow; row++ )
			{
				rows.SlideRows( row );
				for ( channel = rows.FirstChannel; channel <= rows.LastChannel; channel++ )
				{
					int maxValue = rows.PositiveMax[ channel ];
					Array.Clear( sums, 0, sums.Length );
					// Vertical pass: adds each cached row into sums, weighted by that row's
					// ColumnWeights entry. Rows with zero weight are skipped.
					for ( kernelRow = 0; kernelRow < kernel.Height; kernelRow++ )
					{
						int weight = kernel.ColumnWeights[ kernelRow ];
						if ( weight != 0 )
							convolver.AccumulateRow( sums, kernelRow, channel, weight );
					}
					int position = ( row * rows.RowStride ) + channel + rows.Left * rows.ChannelTotal;
					// Starts one column early because the loop condition pre-increments before
					// use.
					column = rows.Left - 1;
					while ( ( ++column <= lastColumn ) )
					{
						int value = 0;
						// Horizontal pass: weights kernel.Width neighbouring column sums by
						// kernel.Row.
						for ( index = 0; index < kernel.Width; index++ )
							value = value + ( sums[ column + index ] * kernel.Row[ index ] );

						value = ( int ) ( value / scale );
						bool write = true;
						// The source sample is read before any write to this position, so the
						// unsharp modes compare against the unfiltered value.
						int original = convolver.ReadSample( position );
						switch ( mode )
						{
							// DefaultView keeps the blurred value; the clamp further down then
							// fits it into 0..maxValue.
							case ( ViewMode.DefaultView ):
								if ( value < 0 )
									original = 0;
								else if ( value > maxValue )
									value = ( byte ) maxValue;
								break;
							case ( ViewMode.AlternateView ):
								// Unsharp step. With original 100, blurred 90, amount 150 and
								// threshold 5, the difference is (100−90)·150/100 = 15 ≥ 5, so 100
								// + 15 − 5 = 110 is written. A difference inside (−threshold,
								// threshold) leaves the pixel unchanged.
								value = ( ( original - value ) * amount ) / 100;
								if ( value >= threshold )
									value = ( original + value ) - threshold;
								else if ( value <= - threshold )
									value = ( original + value ) + threshold;
								else
									write = false;
								break;
							case ( ViewMode.ExtendedView ):
								value = ( ( original - value ) * amount ) / 100;
								if ( value >= threshold )
									value = ( original + value ) - threshold;
								else if ( value <= - threshold )
									value = ( original - value ) - threshold;
								else
									write = false;
								break;
						}
						// Every written value is clamped to 0..maxValue.
						if ( write )
						{
							if ( value > maxValue )
								convolver.WriteSample( position, maxValue );
							else if ( value < 0 )
								convolver.WriteSample( position, 0 );
							else
								convolver.WriteSample( position, value );
						}
						position += rows.ChannelTotal;
					}
				}
			}
			return dib;
		}
		
		/// <summary>                 
		/// Unsharp filtering with a Gaussian kernel followed by an amount and threshold.                 
		/// </summary>                 
		public static ImGearDIB ApplyGaussianUnsharp( ImGearDIB image, double sigma, int amount, int threshold, int firstChannel, int channelCount, IImGearRectangle rect )
		{
			// Builds a Gaussian separable kernel from sigma and runs the thresholded unsharp mode.
			global::Conversion.SeparableKernel kernel = new global::ColorSpaces.GaussianKernel( sigma );
			return ApplyWeightedKernel( image, kernel, ViewMode.AlternateView, amount, threshold, firstChannel, channelCount, rect );
		}
		
		/// <summary>                 
		/// Blurs the image with a Gaussian kernel.                 
		/// </summary>                 
		public static ImGearDIB ApplyGaussianBlur( ImGearDIB image, double sigma, int firstChannel, int channelCount, IImGearRectangle rect )
		{
			// DefaultView ignores amount and threshold, so the 1 and 0 passed here have no effect.
			global::Conversion.SeparableKernel kernel = new global::ColorSpaces.GaussianKernel( sigma );
			return ApplyWeightedKernel( image, kernel, ViewMode.DefaultView, 1, 0, firstChannel, channelCount, rect );
		}
		
		/// <summary>                 
		/// Helper for the morphology filter.                 
		/// </summary>                 
		internal static ImGearDIB ApplyRankFilter(ImGearDIB image, int size, int firstChannel, int channelCount, IImGearRectangle rect)
		{
			// Forwards to MorphologyFilter.ApplyMorphology; firstChannel and channelCount are not
			// passed on.
			return MorphologyFilter.ApplyMorphology( image, size, rect );
		}

		/// <summary>                 
		/// Helper for the local statistics filter.                 
		/// </summary>                 
		internal static ImGearDIB ApplyAdaptiveFilter(ImGearDIB image, int width, int height, double gain, double offset, int firstChannel, int channelCount, IImGearRectangle rect)
		{
			// Forwards to AdaptiveThreshold.ApplyLocalStatisticsFilter; the channel arguments are
			// not passed on.
			return AdaptiveThreshold.ApplyLocalStatisticsFilter( image, width, height, gain, offset, rect );
		}
		
		/// <summary>                 
		/// Helper for adding a plane.                 
		/// </summary>                 
		internal static ImGearDIB ApplyEdgeEnhance(ImGearDIB image, double slopeX, double slopeY, int firstChannel, int channelCount, IImGearRectangle rect)
		{
			// Forwards to PlaneFitter.AddPlane with the two slopes; the channel arguments are not
			// passed on.
			return PlaneFitter.AddPlane( image, slopeX, slopeY, rect );
		}
		
		/// <summary>                 
		/// Helper for subtracting a plane.                 
		/// </summary>                 
		internal static ImGearDIB ApplyDirectionalFilter(ImGearDIB image, bool option, int firstChannel, int channelCount, IImGearRectangle rect)
		{
			// Forwards to PlaneFitter.SubtractPlane; the channel arguments are not passed on.
			return PlaneFitter.SubtractPlane( image, option, rect );
		}

		/// <summary>                 
		/// Helper for computing a plane.                 
		/// </summary>                 
		internal static void ComputeStatistics(ImGearDIB image, out double slopeX, out double slopeY, out double offset, int firstChannel, int channelCount, IImGearRectangle rect)
		{
			// Forwards to PlaneFitter.ComputePlane, which fills the three out values.
			PlaneFitter.ComputePlane( image, out slopeX, out slopeY, out offset, rect );
		}

        /// <summary>
        /// Shared driver for the morphology accumulators. ProcessRow resets the buffer to the
        /// operation's identity, then calls Accumulate once for each non-zero kernel weight.
        /// Subclasses supply the combine step, the buffer and the write-back.
        /// </summary>
        internal class RowAccumulatorBase
        {
            protected global::ColorSpaces.RowCache window;
            protected int bytesPerSample;
            public int bytesPerSampleCache;
            public int RowOffset;

            public RowAccumulatorBase(global::ColorSpaces.RowCache rows, ImageGear.Core.ImGearDIB image)
            {
                window = rows;
                // Rounds bits up to whole bytes: 1 or 8 bits give 1, 16 give 2 and 32 give 4.
                bytesPerSample = (image.BitsPerChannel + 7) / 8;
                bytesPerSampleCache = bytesPerSample;
                this.RowOffset = 0;
                // A virtual call from the base constructor reaches the subclass override before
                // the subclass constructor body runs. That lets each subclass allocate its buffer
                // here from the already-set window.
                Reset();
            }

            public void ProcessRow(int row)
            {
                int kernelRow;
                int kernelColumn;
                // The cache must have been built with a MatrixKernel; any other filter makes this
                // cast throw.
                global::Conversion.MatrixKernel kernel = (global::Conversion.MatrixKernel)window.Filter;
                // Resets the buffer to the identity before combining: 0 for OR, 1 for AND, very
                // low for max and int.MaxValue for min.
                ClearBuffer();
                for (kernelRow = 0; kernelRow < kernel.Height; kernelRow++)
                {
                    // The offset counts from the window's left pixel, not from a channel, and
                    // advances one pixel per kernel column. The same Width columns are then
                    // combined for each kernel row.
                    int offset = window.Left * window.ChannelTotal;
                    kernelColumn = 0;
                    while (kernelColumn < kernel.Width)
                    {
                        int weight = kernel.Weights[kernelRow, kernelColumn];
                        if (weight != 0)
                        {
                            Accumulate(kernelRow, offset, weight);
                        }
                        kernelColumn++;
                        offset += window.ChannelTotal;
                    }
                }
            }

            public virtual void Reset()
            {
            }

            public virtual void Accumulate(int kernelRow, int offset, int weight)
            {
            }

            public virtual void WriteRow(int row)
            {
            }

            public virtual void ClearBuffer()
            {
            }
        }

        /// <summary>                 
        /// OR for binary masks.                 
        /// </summary>                 
        internal class DilationMaskAccumulator : RowAccumulatorBase
        {
            private byte[] buffer;

            public DilationMaskAccumulator(global::ColorSpaces.RowCache rows, ImageGear.Core.ImGearDIB image)
                : base(rows, image)
            {
            }

            public override void Reset()
            {
                // One slot per sample of a full image row, although only Left..Left+Width−1 are
                // used as column slots.
                buffer = new byte[window.ImageWidth * window.ChannelTotal];
            }

            public override void Accumulate(int kernelRow, int offset, int weight)
            {
                int i = window.Left;
                int end = i + window.Width;
                int step = window.ChannelTotal * bytesPerSampleCache;
                // Turns a sample offset into a byte index, so wider samples are tested on one byte
                // per sample.
                int source = offset * bytesPerSampleCache;
                byte[] samples = (byte[])window.RowBuffers[kernelRow];
                if (weight != 0)
                {
                    for (; i < end; i++)
                    {
                        // OR: the slot becomes 1 as soon as any weighted neighbour sample is
                        // non-zero.
                        buffer[i] = (byte)((buffer[i] == 0 && samples[source] == 0) ? 0 : 1);
                        source += step;
                    }
                }
            }

            public override void WriteRow(int row)
            {
                RowOffset = row * window.RowStride;
                // Wraps the whole buffer as a one-row pixel array and hands it to the raster,
                // starting at column Left.
                ImageGear.Core.ImGearPixelArray pixels = new ImageGear.Core.ImGearPixelArray(window.ImageWidth, window.ChannelTotal, 1, buffer);
                window.SourceRaster.UpdateRowFrom(window.Left, row, pixels);
                return;
            }

            public override void ClearBuffer()
            {
                // Zero is the identity for OR, so a pixel with no non-zero neighbour stays 0.
                for (int i = 0; i < buffer.Length; i++)
                {
                    buffer[i] = 0;
                }
                return;
            }
        }

        /// <summary>                 
        /// AND for binary masks.                 
        /// </summary>                 
        internal class ErosionMaskAccumulator : RowAccumulatorBase
        {
            private byte[] buffer;

            public ErosionMaskAccumulator(global::ColorSpaces.RowCache rows, ImageGear.Core.ImGearDIB image)
                : base(rows, image)
            {
            }

            public override void Reset()
            {
                buffer = new byte[window.ImageWidth * window.ChannelTotal];
            }

            public override void Accumulate(int kernelRow, int offset, int weight)
            {
                int i = window.Left;
                int end = i + window.Width;
                int step = window.ChannelTotal * bytesPerSampleCache;
                int source = offset * bytesPerSampleCache;
                byte[] samples = (byte[])window.RowBuffers[kernelRow];

                if (weight != 0)
                {
                    for (; i < end; i++)
                    {
                        // AND: the slot drops to 0 as soon as any weighted neighbour sample is
                        // zero.
                        buffer[i] = (byte)((buffer[i] == 0 || samples[source] == 0) ? 0 : 1);
                        source += step;
                    }
                }
                else
                {
                    for (; i < end; i++)
                    {
                        buffer[i] = 0;
                        source += step;
                    }
                }
            }

            public override void WriteRow(int row)
            {
                RowOffset = row * window.RowStride;
                ImageGear.Core.ImGearPixelArray pixels = new ImageGear.Core.ImGearPixelArray(window.ImageWidth, window.ChannelTotal, 1, buffer);
                window.SourceRaster.UpdateRowFrom(window.Left, row, pixels);
                return;
            }

            public override void ClearBuffer()
            {
                // One is the identity for AND, so the slot stays 1 only if every weighted
                // neighbour is non-zero.
                for (int i = 0; i < buffer.Length; i++)
                {
                    buffer[i] = 1;
                }
                return;
            }
        }

        /// <summary>                 
        /// Max engine.                 
        /// </summary>                 
        internal class MaxAccumulator : RowAccumulatorBase
        {
            private int[] buffer;

            public MaxAccumulator(global::ColorSpaces.RowCache rows, ImageGear.Core.ImGearDIB image)
                : base(rows, image)
            {
            }

            public override void Reset()
            {
                buffer = new int[window.ImageWidth * window.ChannelTotal];
            }

            public override void Accumulate(int kernelRow, int offset, int weight)
            {
                AccumulateMax(kernelRow, offset, weight);
            }

            /// <summary>
            /// Grey-level dilation: each slot keeps the largest sample-plus-weight seen across the
            /// kernel. Samples and weights are combined as ints, so byte data cannot wrap here.
            /// </summary>
            public void AccumulateMax(int kernelRow, int offset, int weight)
            {
                int i = window.Left;
                int end = i + window.Width;
                int step = window.ChannelTotal;
                int source = offset;
                int value;
                // Any sample width other than 1, 2 or 4 bytes returns without changing the buffer.
                switch (bytesPerSample)
                {

                    default:
                        return;

                    case (1):
                        byte[] bytes = (byte[])window.RowBuffers[kernelRow];
                        for (; i < end; i++)
                        {
                            value = bytes[source] + weight;
                            if (buffer[i] < value)
                                buffer[i] = value;

                            source += step;
                        }
                        return;

                    case (2):
                        short[] shorts = (short[])window.RowBuffers[kernelRow];
                        for (; i < end; i++)
                        {
                            // 16-bit samples are read as unsigned, so 0xFFFF counts as 65535
                            // rather than -1.
                            value = ((ushort)shorts[source]) + weight;
                            if (buffer[i] < value)
                                buffer[i] = value;

                            source += step;
                        }
                        return;

                    case (4):
                        int[] ints = (int[])window.RowBuffers[kernelRow];
                        for (; i < end; i++)
                        {
                            value = ints[source] + weight;
                            if (buffer[i] < value)
                                buffer[i] = value;

                            source += step;
                        }
                        return;
                }
            }

            /// <summary>
            /// Clamps each slot to the sample type's range and writes that one value into every
            /// channel of the pixel, starting at column Left of this row.
            /// </summary>
            public override void WriteRow(int row)
            {
                RowOffset = row * window.RowStride;
                int position = RowOffset + window.Left * window.ChannelTotal;
                int column;
                int channels = window.ChannelTotal;
                switch (bytesPerSample)
                {

                    default:
                        return;

                    case (1):
                        byte[] bytes = (byte[])window.SourceArray;
                        for (column = window.Left; column < window.Left + window.Width; column++)
                        {
                            // For example, a slot of 260 from sample 250 plus weight 10 is stored
                            // as 255.
                            byte value = (byte)((buffer[column] < 0) ? 0 : (buffer[column] > 255) ? 255 : buffer[column]);
                            for (int k = 0; k < channels; k++)
                            {
                                bytes[position + k] = value;
                            }
                            position += window.ChannelTotal;
                        }
                        return;

                    case (2):
                        short[] shorts = (short[])window.SourceArray;
                        if (window.IsSigned)
                        {
                            for (column = window.Left; column < window.Left + window.Width; column++)
                            {
                                short value = (short)((buffer[column] < -32768) ? -32768 : (buffer[column] > 32767) ? 32767 : buffer[column]);
                                for (int k = 0; k < channels; k++)
                                {
                                    shorts[position + k] = value;
                                }
                                position += window.ChannelTotal;
                            }
                        }
                        else
                        {
                            for (column = window.Left; column < window.Left + window.Width; column++)
                            {
                                short value = (short)((buffer[column] < 0) ? 0 : (buffer[column] > 65535) ? 65535 : buffer[column]);
                                for (int k = 0; k < channels; k++)
                                {
                                    shorts[position + k] = value;
                                }
                                position += window.ChannelTotal;
                            }
                        }
                        return;

                    case (4):
                        int[] ints = (int[])window.SourceArray;
                        for (column = window.Left; column < window.Left + window.Width; column++)
                        {
                            int value = (int)((buffer[column] < -2147483648) ? -2147483648 : (buffer[column] > 2147483647) ? 2147483647 : buffer[column]);
                            for (int k = 0; k < channels; k++)
                            {
                                ints[position + k] = value;
                            }
                            position += window.ChannelTotal;
                        }
                        return;
                }
            }

            public override void ClearBuffer()
            {
                for (int i = 0; i < buffer.Length; i++)
                {
                    // A very low start value, so the first real sample always replaces it.
                    buffer[i] = -2147483647;
                }
                return;
            }
        }

        /// <summary>                 
        /// Min engine.                 
        /// </summary>                 
        internal class MinAccumulator : RowAccumulatorBase
        {
            private int[] buffer;

            public MinAccumulator(global::ColorSpaces.RowCache rows, ImageGear.Core.ImGearDIB image)
                : base(rows, image)
            {
            }

            public override void Reset()
            {
                buffer = new int[window.ImageWidth * window.ChannelTotal];
            }

            public override void Accumulate(int kernelRow, int offset, int weight)
            {
                AccumulateMin(kernelRow, offset, weight);
            }

            /// <summary>
            /// Grey-level erosion: each slot keeps the smallest sample-minus-weight seen. With
            /// weight 1 and samples 10, 12 and 8, the slot ends at 7.
            /// </summary>
            public void AccumulateMin(int kernelRow, int offset, int weight)
            {
                int i = window.Left;
                int end = i + window.Width;
                int step = window.ChannelTotal;
                int source = offset;
                int value;
                switch (bytesPerSample)
                {

                    default:
                        return;

                    case (1):
                        byte[] bytes = (byte[])window.RowBuffers[kernelRow];
                        for (; i < end; i++)
                        {
                            value = bytes[source] - weight;
                            if (buffer[i] > value)
                                buffer[i] = value;

                            source += step;
                        }
                        return;

                    case (2):
                        short[] shorts = (short[])window.RowBuffers[kernelRow];
                        for (; i < end; i++)
                        {
                            // Read as unsigned, matching the max accumulator.
                            value = ((ushort)shorts[source]) - weight;
                            if (buffer[i] > value)
                                buffer[i] = value;

                            source += step;
                        }
                        return;

                    case (4):
                        int[] ints = (int[])window.RowBuffers[kernelRow];
                        for (; i < end; i++)
                        {
                            value = ints[source] - weight;
                            if (buffer[i] > value)
                                buffer[i] = value;

                            source += step;
                        }
                        return;
                }
            }

            /// <summary>
            /// Same clamp-and-replicate write as MaxAccumulator, so a negative minimum such as 0 −
            /// 1 is stored as 0 in unsigned data.
            /// </summary>
            public override void WriteRow(int row)
            {
                RowOffset = row * window.RowStride;
                int position = RowOffset + window.Left * window.ChannelTotal;
                int column;
                int channels = window.ChannelTotal;
                switch (bytesPerSample)
                {

                    default:
                        return;

                    case (1):
                        byte[] bytes = (byte[])window.SourceArray;
                        for (column = window.Left; column < window.Left + window.Width; column++)
                        {
                            byte value = (byte)((buffer[column] < 0) ? 0 : (buffer[column] > 255) ? 255 : buffer[column]);
                            for (int k = 0; k < channels; k++)
                            {
                                bytes[position + k] = value;
                            }
                            position += window.ChannelTotal;
                        }
                        return;

                    case (2):
                        short[] shorts = (short[])window.SourceArray;
                        if (window.IsSigned)
                        {
                            for (column = window.Left; column < window.Left + window.Width; column++)
                            {
                                short value = (short)((buffer[column] < -32768) ? -32768 : (buffer[column] > 32767) ? 32767 : buffer[column]);
                                for (int k = 0; k < channels; k++)
                                {
                                    shorts[position + k] = value;
                                }
                                position += window.ChannelTotal;
                            }
                        }
                        else
                        {
                            for (column = window.Left; column < window.Left + window.Width; column++)
                            {
                                short value = (short)((buffer[column] < 0) ? 0 : (buffer[column] > 65535) ? 65535 : buffer[column]);
                                for (int k = 0; k < channels; k++)
                                {
                                    shorts[position + k] = value;
                                }
                                position += window.ChannelTotal;
                            }
                        }
                        return;

                    case (4):
                        int[] ints = (int[])window.SourceArray;
                        for (column = window.Left; column < window.Left + window.Width; column++)
                        {
                            int value = (int)((buffer[column] < -2147483648) ? -2147483648 : (buffer[column] > 2147483647) ? 2147483647 : buffer[column]);
                            for (int k = 0; k < channels; k++)
                            {
                                ints[position + k] = value;
                            }
                            position += window.ChannelTotal;
                        }
                        return;
                }
            }

            public override void ClearBuffer()
            {
                for (int i = 0; i < buffer.Length; i++)
                {
                    // The largest int is the identity for min, so the first real sample always
                    // replaces it.
                    buffer[i] = (int)int.MaxValue;
                }
                return;
            }
        }

        /// <summary>                 
        /// Column sum classes                 
        /// </summary>                 
        internal class SumAccumulatorBase
        {
            protected global::ColorSpaces.RowCache window;
            public long[] ColumnSums;

            public SumAccumulatorBase(global::ColorSpaces.RowCache rows)
            {
                window = rows;
                // long sums cannot overflow on 32-bit samples, and the extra Filter.Width slots on
                // each side cover the sliding window's overrun.
                ColumnSums = new long[window.ImageWidth + (window.Filter.Width * 2)];
            }

            public void AccumulateColumns(int channel)
            {
                int column;
                int kernelRow;
                // Covers every column the sliding window reads. With Left 0, Width 100 and filter
                // width 3 it fills 0..101, and BoxBlur's highest read is lastColumn + span = 99 +
                // 2 = 101.
                int last = window.Left + window.Width + window.Filter.Width - 2;
                for (column = window.Left; column <= last; column++)
                {
                    // Each column is reset first, because ColumnSums is reused for every channel
                    // and row.
                    ColumnSums[column] = 0;
                    if (window.IsSigned)
                    {
                        for (kernelRow = 0; kernelRow < window.Filter.Height; kernelRow++)
                        {
                            ColumnSums[column] += ReadSample(kernelRow, column, channel);
                        }
                    }
                    else
                    {
                        for (kernelRow = 0; kernelRow < window.Filter.Height; kernelRow++)
                        {
                            // The uint cast makes 32-bit unsigned samples with the top bit set
                            // count as large positives. For narrower unsigned types, ReadSample
                            // already returns a non-negative value.
                            ColumnSums[column] += (uint)ReadSample(kernelRow, column, channel);
                        }
                    }
                }
            }

            /// <summary>
            /// Must be called after SlideRows so the typed row references match the current window.
            /// </summary>
            public virtual void LoadRows()
            {
            }

            public virtual int ReadSample(int kernelRow, int column, int channel)
            {
                return 0;
            }

            public virtual void WriteSample(int position, int value)
            {
            }

            /// <summary>
            /// Read-only access to a single column sum.
            /// </summary>
            public long GetColumnSum(int column)
            {
                return ColumnSums[column];
            }
        }

        internal class UnsignedByteSums : SumAccumulatorBase
        {
            private byte[][] rowData;
            private byte[] target;

            public UnsignedByteSums(global::ColorSpaces.RowCache rows)
                : base(rows)
            {
                target = (byte[])window.SourceArray;
            }

            /// <summary>
            /// Copies the cached row references into a typed array, so ReadSample avoids a cast on
            /// every sample.
            /// </summary>
            public override void LoadRows()
            {
                rowData = new byte[window.RowBuffers.Length][];
                for (int i = 0; i < rowData.Length; i++)
                    rowData[i] = (byte[])window.RowBuffers[i];
            }

            public override int ReadSample(int kernelRow, int column, int channel)
            {
                // Interleaved layout: column times ChannelTotal plus channel.
                return rowData[kernelRow][(column * window.ChannelTotal) + channel];
            }

            public override void WriteSample(int position, int value)
            {
                // The truncating cast keeps the low 8 bits; BoxBlur passes averages already inside
                // the byte range.
                target[position] = (byte)value;
            }
        }

        internal class SignedByteSums : SumAccumulatorBase
        {
            private byte[][] rowData;
            private byte[] target;

            public SignedByteSums(global::ColorSpaces.RowCache rows)
                : base(rows)
            {
                target = (byte[])window.SourceArray;
            }

            public override void LoadRows()
            {
                rowData = new byte[window.RowBuffers.Length][];
                for (int i = 0; i < rowData.Length; i++)
                    rowData[i] = (byte[])window.RowBuffers[i];
            }

            public override int ReadSample(int kernelRow, int column, int channel)
            {
                // Reinterprets the stored byte as signed, so 0xFF reads as -1.
                return (sbyte)rowData[kernelRow][(column * window.ChannelTotal) + channel];
            }

            public override void WriteSample(int position, int value)
            {
                // Stores the signed result back as the same bit pattern.
                target[position] = (byte)(sbyte)value;
            }
        }

        /// <summary>
        /// Adds nothing to UnsignedByteSums; BoxBlur uses it for 8-bit CMYK.
        /// </summary>
        internal class UnsignedByteSumsAdapter : UnsignedByteSums
        {
            public UnsignedByteSumsAdapter(global::ColorSpaces.RowCache rows)
                : base(rows)
            {
            }
        }

        /// <summary>
        /// Adds nothing to UInt16Sums; BoxBlur uses it for 16-bit CMYK.
        /// </summary>
        internal class UInt16SumsAdapter : UInt16Sums
        {
            public UInt16SumsAdapter(global::ColorSpaces.RowCache rows)
                : base(rows)
            {
            }
        }

        /// <summary>
        /// Adds nothing to Int32ColumnSums; BoxBlur uses it for 32-bit CMYK.
        /// </summary>
        internal class Int32SumsAdapter : Int32ColumnSums
        {
            public Int32SumsAdapter(global::ColorSpaces.RowCache rows)
                : base(rows)
            {
            }
        }

        internal class Int16Sums : SumAccumulatorBase
        {
            private short[][] rowData;
            private short[] target;

            public Int16Sums(global::ColorSpaces.RowCache rows)
                : base(rows)
            {
                target = (short[])window.SourceArray;
            }

            public override void LoadRows()
            {
                rowData = new short[window.RowBuffers.Length][];
                for (int i = 0; i < rowData.Length; i++)
                    rowData[i] = (short[])window.RowBuffers[i];
            }

            public override int ReadSample(int kernelRow, int column, int channel)
            {
                // Signed 16-bit read; 0xFFFF gives -1.
                return rowData[kernelRow][(column * window.ChannelTotal) + channel];
            }

            public override void WriteSample(int position, int value)
            {
                target[position] = (short)value;
            }
        }

        internal class Int32Sums : SumAccumulatorBase
        {
            private int[][] rowData;
            private int[] target;

            public Int32Sums(global::ColorSpaces.RowCache rows)
                : base(rows)
            {
                target = (int[])window.SourceArray;
            }

            public override void LoadRows()
            {
                rowData = new int[window.RowBuffers.Length][];
                for (int i = 0; i < rowData.Length; i++)
                    rowData[i] = (int[])window.RowBuffers[i];
            }

            public override int ReadSample(int kernelRow, int column, int channel)
            {
                return rowData[kernelRow][(column * window.ChannelTotal) + channel];
            }

            public override void WriteSample(int position, int value)
            {
                target[position] = value;
            }
        }

        internal class UInt16Sums : SumAccumulatorBase
        {
            private short[][] rowData;
            private short[] target;

            public UInt16Sums(global::ColorSpaces.RowCache rows)
                : base(rows)
            {
                target = (short[])window.SourceArray;
            }

            public override void LoadRows()
            {
                rowData = new short[window.RowBuffers.Length][];
                for (int i = 0; i < rowData.Length; i++)
                    rowData[i] = (short[])window.RowBuffers[i];
            }

            public override int ReadSample(int kernelRow, int column, int channel)
            {
                // The ushort cast makes 0xFFFF read as 65535 instead of -1.
                return (ushort)rowData[kernelRow][(column * window.ChannelTotal) + channel];
            }

            public override void WriteSample(int position, int value)
            {
                // Casting through ushort stores values 0..65535 as their 16-bit pattern in the
                // short array.
                target[position] = (short)(ushort)value;
            }
        }

        /// <summary>
        /// Unsigned 32-bit counterpart of Int32Sums; AccumulateColumns applies the unsigned reading
        /// through its uint cast.
        /// </summary>
        internal class Int32ColumnSums : SumAccumulatorBase
        {
            private int[][] rowData;
            private int[] target;

            public Int32ColumnSums(global::ColorSpaces.RowCache rows)
                : base(rows)
            {
                target = (int[])window.SourceArray;
            }

            public override void LoadRows()
            {
                rowData = new int[window.RowBuffers.Length][];
                for (int i = 0; i < rowData.Length; i++)
                    rowData[i] = (int[])window.RowBuffers[i];
            }

            public override int ReadSample(int kernelRow, int column, int channel)
            {
                return rowData[kernelRow][(column * window.ChannelTotal) + channel];
            }

            public override void WriteSample(int position, int value)
            {
                target[position] = value;
            }
        }

        /// <summary>                 
        /// Pixel accessor classes                 
        /// </summary>                 
        internal class PixelAccessorBase
        {
            public global::ColorSpaces.RowCache window;

            public PixelAccessorBase(global::ColorSpaces.RowCache rows)
            {
                window = rows;
            }

            /// <summary>
            /// Must follow SlideRows so the row references belong to the current window.
            /// </summary>
            public virtual void LoadRows()
            {
            }

            public virtual int ReadSample(int kernelRow, int position)
            {
                return 0;
            }

            public virtual void WriteSample(int position, int value)
            {
            }
        }

        internal class BytePixelAccessor : PixelAccessorBase
        {
            private byte[][] rowData;
            private byte[] target;

            public BytePixelAccessor(global::ColorSpaces.RowCache rows)
                : base(rows)
            {
                target = (byte[])window.SourceArray;
            }

            public override void LoadRows()
            {
                rowData = new byte[window.RowBuffers.Length][];
                for (int i = 0; i < rowData.Length; i++)
                    rowData[i] = (byte[])window.RowBuffers[i];
            }

            public override int ReadSample(int kernelRow, int position)
            {
                // The index is a raw sample index, already including the channel and the pixel
                // stride.
                return rowData[kernelRow][position];
            }

            public override void WriteSample(int position, int value)
            {
                target[position] = (byte)value;
            }
        }

        /// <summary>
        /// Adds nothing to BytePixelAccessor; MedianFilter uses it for 8-bit CMYK.
        /// </summary>
        internal class CmykBytePixelAccessor : BytePixelAccessor
        {
            public CmykBytePixelAccessor(global::ColorSpaces.RowCache rows)
                : base(rows)
            {
            }
        }

        internal class Int16PixelAccessor : PixelAccessorBase
        {
            private short[][] rowData;
            private short[] target;

            public Int16PixelAccessor(global::ColorSpaces.RowCache rows)
                : base(rows)
            {
                target = (short[])window.SourceArray;
            }

            public override void LoadRows()
            {
                rowData = new short[window.RowBuffers.Length][];
                for (int i = 0; i < rowData.Length; i++)
                    rowData[i] = (short[])window.RowBuffers[i];
            }

            public override int ReadSample(int kernelRow, int position)
            {
                // Signed 16-bit read; values are sorted as signed shorts.
                return rowData[kernelRow][position];
            }

            public override void WriteSample(int position, int value)
            {
                target[position] = (short)value;
            }
        }

        internal class Int32PixelAccessor : PixelAccessorBase
        {
            private int[][] rowData;
            private int[] target;

            public Int32PixelAccessor(global::ColorSpaces.RowCache rows)
                : base(rows)
            {
                target = (int[])window.SourceArray;
            }

            public override void LoadRows()
            {
                rowData = new int[window.RowBuffers.Length][];
                for (int i = 0; i < rowData.Length; i++)
                    rowData[i] = (int[])window.RowBuffers[i];
            }

            public override int ReadSample(int kernelRow, int position)
            {
                return rowData[kernelRow][position];
            }

            public override void WriteSample(int position, int value)
            {
                target[position] = value;
            }
        }

        /// <summary>                 
        /// Convolution classes                 
        /// </summary>                 
        internal class RowConvolverBase
        {
            public global::ColorSpaces.RowCache window;

            public RowConvolverBase(global::ColorSpaces.RowCache rows)
            {
                window = rows;
            }

            public virtual void AccumulateRow(int[] sums, int kernelRow, int channel, int weight)
            {
            }

            public virtual void WriteSample(int position, int value)
            {
            }

            public virtual int ReadSample(int position)
            {
                return 0;
            }
        }

        internal class ByteRowConvolver : RowConvolverBase
        {
            private byte[] target;

            public ByteRowConvolver(global::ColorSpaces.RowCache rows)
                : base(rows)
            {
                // The cast requires byte samples; any other array type throws InvalidCastException
                // here.
                target = (byte[])rows.SourceArray;
            }

            public override void AccumulateRow(int[] sums, int kernelRow, int channel, int weight)
            {
                byte[] samples = (byte[])window.RowBuffers[kernelRow];
                // Fills the region's width plus the kernel's two half-widths. With Left 0, Width
                // 100 and filter width 5 it writes sums[0..103], which the horizontal pass needs
                // at the right edge.
                int last = window.Left + window.Width - 1 + 2 * (window.Filter.Width / 2);
                // Reads only the requested channel, stepping one pixel (ChannelTotal samples) per
                // column.
                int source = window.Left * window.ChannelTotal + channel;
                int i = window.Left - 1;
                while ((++i <= last))
                {
                    // Adds this row's sample times the vertical weight to the column's running
                    // total.
                    sums[i] = sums[i] + (samples[source] * weight);
                    source += window.ChannelTotal;
                }
                return;
            }

            public override void WriteSample(int position, int value)
            {
                // Callers clamp to 0..maxValue first, so the cast does not wrap.
                target[position] = (byte)value;
                return;
            }

            public override int ReadSample(int position)
            {
                return target[position];
            }
        }
    }
}
