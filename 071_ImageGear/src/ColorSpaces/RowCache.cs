/*
 * Holds a sliding window of Filter.Height image rows, each widened by Filter.Width / 2 mirrored
 * pixels on both sides, so accessor reads near the left and right edges stay inside the buffer.
 * The constructor picks the source. An AlignedDib supplies a flat pixel array and a stride. Any
 * other image is treated as a DibBitmap, whose rows are unpacked from bits into bytes of 0 or 1.
 * RefreshRows fills the whole window around Top. SlideRows then moves it down one row per call,
 * reusing the buffer dropped from the top for the newly loaded bottom row.
 */
namespace ColorSpaces
{
	using System;

	/// <summary>
	/// Keeps the image rows covered by a kernel, padded with mirrored pixels at the sides.
	/// </summary>
	internal class RowCache : BitmapFormats.ChannelScale
	{
		/// <summary>
		/// Its Height sets how many rows are cached, and its Width sets how much padding each row
		/// gets.
		/// </summary>
		public Imaging.Kernel		Filter;

		/// <summary>
		/// Window rows in top-to-bottom order: after RefreshRows, index i holds image row Top -
		/// Filter.Height / 2 + i. Each holds (ImageWidth + 2 * (Filter.Width / 2)) * ChannelTotal
		/// elements.
		/// </summary>
		public Array[]              RowBuffers;
	    /// <summary>
	    /// Distance in array elements between the starts of consecutive rows in SourceArray; it is
	    /// set only for an AlignedDib.
	    /// </summary>
	    public int				    RowStride;
		public Array		        SourceArray;
        public byte[]               SourceBytes;
		public Annotations.Model.DibBitmap		SourceRaster;

		public RowCache(ImageGear.Core.ImGearDIB image, Imaging.Kernel kernel, int width, int height, ImageGear.Core.IImGearRectangle rectangle) : base(image, width, height, rectangle)
		{
			// For a non-null image exactly one of SourceArray and SourceRaster ends up non-null.
			// RefreshRows and SlideRows test SourceRaster to choose the matching loader.
			if (image is Annotations.Model.AlignedDib)
			{
				Annotations.Model.AlignedDib x   = (Annotations.Model.AlignedDib)image;
	            SourceArray      = x.Pixels;
                SourceBytes    = null;
		        RowStride = x.GetStride();
			}
			else
			{
				// Any other image type must be a DibBitmap, since this cast throws
				// InvalidCastException otherwise.
				SourceRaster       = (Annotations.Model.DibBitmap)image;
				SourceArray  = null;
                SourceBytes = new byte[ImageWidth * ChannelTotal];
			}

			Filter  = kernel;		
		}

		// ========== Filling rows ==========
		public void RefreshRows()
		{
			if (SourceRaster == null)
			{
				RebuildRowsFromSource();
			}
			else
			{
				RebuildRowsFromRaster();
			}
		}

		public void RebuildRowsFromRaster()
		{
			RowBuffers       = new Array[Filter.Height];
			
			int i, i_prev, i_next, k, k_end, k_half;

            int n_half	    = Filter.Height / 2;
			int m_half		= Filter.Width / 2;

			byte[] to_char2 = new byte[(ImageWidth + 7) / 8];
			byte[] tempChar = new byte[ImageWidth];
			int[] defaultMask = Palettes.D.a(ImageWidth);

			// row starts below zero when Top is less than n_half rows from the top of the image.
			int row = Top - n_half;
			for (i = 0; i < Filter.Height; i++, row++)
			{
			
				RowBuffers[i] = new byte[(ImageWidth + 2 * m_half) * ChannelTotal];

                int src_row;
				if (row < 0)
				{
					// Rows above the image mirror around row 0; row -2 reads row 2.
					src_row = -row;
				}
				else
				{
					src_row = row;
				}


				int[] ptr_image = SourceRaster.cuv[src_row];

				if (Palettes.D.a(ptr_image))
				{
					ptr_image = defaultMask;
				}
				
				
				Palettes.D.A(ptr_image, to_char2, 0, -1);

				// Unpacks the packed row most significant bit first, so bit 7 of byte 0 is pixel 0
				// and bit 0 of byte 1 is pixel 15. Each pixel becomes a byte of 0 or 1.
				for (k = 0; k < ImageWidth; k++)
				{

					if ( (to_char2[k / 8] & (1 << (7 - k % 8))) != 0)
					{
						tempChar[k] = (byte)1;
					}
					else
					{
						tempChar[k] = (byte)0;
					}
				}
				// The image row is placed after m_half padding pixels, leaving room for the
				// mirrored left edge.
				Array.Copy(tempChar, 0, RowBuffers[i], m_half * ChannelTotal, ImageWidth * ChannelTotal);

				// The left padding mirrors without repeating the edge pixel. With m_half 2, a row
				// a b c d e becomes c b a b c d e d c: slot m_half - 1 takes pixel 1, slot m_half
				// - 2 takes pixel 2, and so on.
				i_prev	= 1;
				k_half = m_half-1;
				while(k_half >= 0)
				{
					k_end		= i_prev * ChannelTotal;
					
					for (k = 0; k < ChannelTotal; k++)
					{
						RowBuffers[i].SetValue(tempChar.GetValue(k_end), k_half * ChannelTotal + k);
						k_end++;
					}

                    k_half--;
					i_prev++;
				}

				// The right padding mirrors outward from pixel ImageWidth - 2. These indexes stay
				// inside the row only while m_half is below ImageWidth.
				i_next	= ImageWidth - 2;
                k_half = 0;
			    while(k_half < m_half)
				{
					
					k_end		= i_next * ChannelTotal;

					for (k = 0; k < ChannelTotal; k++)
					{
						RowBuffers[i].SetValue(tempChar.GetValue(k_end), (ImageWidth + m_half + k_half) * ChannelTotal + k);
						k_end++;
					}

					k_half++;
					i_next--;
				}
			}
		}

		public void RebuildRowsFromSource()
		{
			RowBuffers       = new Array[Filter.Height];
			
			int i, i_prev, i_next, k, k_end, k_half;

            int n_half	    = Filter.Height / 2;
			int m_half		= Filter.Width / 2;

			int row = Top - n_half;
			for (i = 0; i < Filter.Height; i++, row++)
			{
                // Buffers take SourceArray's element type, so an accessor's cast to byte[],
                // short[] or int[] must match the source pixel type.
                RowBuffers[i] = Array.CreateInstance(SourceArray.GetType().GetElementType(), (ImageWidth + 2 * m_half) * ChannelTotal);
				
			    int src_row;
			    if (row < 0)
				{
					src_row = -row;
				}
				else
				{
					src_row = row;
				}
				
				// From here on, src_row is an element offset into SourceArray, and the padding
				// reads below are measured from it.
				src_row = src_row * RowStride;
				
				Array.Copy(SourceArray, src_row, RowBuffers[i], m_half * ChannelTotal, ImageWidth * ChannelTotal);

		
				i_prev = 1;
                int k_prev	= m_half-1;
				while(k_prev >= 0)
				{
					k_end		= src_row + i_prev * ChannelTotal;
					
					for (k = 0; k < ChannelTotal; k++)
					{
						RowBuffers[i].SetValue(SourceArray.GetValue(k_end), k_prev * ChannelTotal + k);
						k_end++;
					}

					k_prev--;
					i_prev++;
				}

				i_next	= ImageWidth - 2;
                k_half = 0;
			    while(k_half < m_half)
				{
					
					k_end		= src_row + i_next * ChannelTotal;

					for (k = 0; k < ChannelTotal; k++)
					{
						RowBuffers[i].SetValue(SourceArray.GetValue(k_end), (ImageWidth + m_half + k_half) * ChannelTotal + k);
						k_end++;
					}

					k_half++;
					i_next--;
				}
			}
		}

		// ========== Shifting window ==========
		public void SlideRows(int cury)
		{
			if (SourceRaster == null)
			{
				SlideRowsFromSource(cury);
			}
			else
			{
				SlideRowsFromRaster(cury);
			}
		}

		public void SlideRowsFromRaster(int cury)
		{
			int i, j, i_prev, i_end, k;
			byte[] to_char2	= new byte[(ImageWidth + 7) / 8];

			byte[] tempChar = new byte[ImageWidth];
            int[] defaultMask = Palettes.D.a(ImageWidth);

			// When cury equals Top, the window built by RefreshRows is already in place and
			// nothing changes. Otherwise exactly one new row is loaded, so each call has to
			// advance cury by one.
			if (cury != Top)
			{
				int n_half		= Filter.Height / 2, m_half = Filter.Width / 2;
				Array first		= RowBuffers[0];

				// Rotating the references moves every row up one slot and recycles the old top
				// buffer as the new bottom one, which is then overwritten.
				for(i = 1; i < Filter.Height; i++)
				{
					RowBuffers[i - 1] = RowBuffers[i];
				}

				RowBuffers[i - 1] = first;

				// newy is the image row that the bottom of a window centred on cury covers.
				int newy = cury + n_half;
				
				if (newy >= ImageHeight)
				{
					// Past the bottom edge no image row is read. Instead the new bottom buffer
					// copies window buffer n_half - newy + ImageHeight, padding included. For
					// example, with ImageHeight 10, a 5-row kernel and cury 8, newy is 10 and
					// buffer 2, holding row 8, is copied.
					int str_to_copy = n_half - newy + ImageHeight;
									
					Array.Copy(RowBuffers[str_to_copy], 0, first, 0, (ImageWidth + 2 * m_half) * ChannelTotal);
				}
				else 
				{
					int[] ptr_image		= SourceRaster.cuv[newy];

					if (Palettes.D.a(ptr_image))
					{
						ptr_image = defaultMask;
					}
					Palettes.D.A(ptr_image, to_char2, 0, -1);

					for (k = 0; k < ImageWidth; k++)
					{
						if ( (to_char2[k / 8] & (1 << (7 - k % 8))) != 0)
						{
							tempChar[k] = (byte)1;
						}
						else
						{
							tempChar[k] = (byte)0;
						}
					}

					Array.Copy(tempChar, 0, first, m_half * ChannelTotal, ImageWidth * ChannelTotal);
					
					i_prev	= 1;
					j = m_half - 1;
					while(j >= 0)
					{
						 i_end	= i_prev * ChannelTotal;

						for (k = 0; k < ChannelTotal; k++)
						{
							first.SetValue(tempChar.GetValue(i_end), j * ChannelTotal + k);
							i_end++;
						}

						j--;
						i_prev++;
					}
					i_prev = ImageWidth - 2;
					j = 0;
					while(j < m_half)
					{
						i_end = i_prev * ChannelTotal;

						for (k = 0; k < ChannelTotal; k++)
						{
							first.SetValue(tempChar.GetValue(i_end), (ImageWidth + m_half + j) * ChannelTotal + k);
							i_end++;
						}

						j++;
						i_prev--;
					}
				}
			}
		}

		public void SlideRowsFromSource(int cury)
		{
			int i, j, i_prev, i_next, i_end, k;

			if (cury != Top)
			{
				int n_half = Filter.Height / 2, m_half = Filter.Width / 2;
				Array first = RowBuffers[0];

				for (i = 1; i < Filter.Height; i++)
				{
					RowBuffers[i - 1] = RowBuffers[i];
				}

				RowBuffers[i - 1] = first;
				
				int newy = cury + n_half;

				if (newy >= ImageHeight)
				{
					// Same bottom-edge rule as the raster path: the new last buffer becomes a copy
					// of an earlier window buffer.
					int str_to_copy = n_half - newy + ImageHeight;
				
					Array.Copy(RowBuffers[str_to_copy], 0, first, 0, (ImageWidth + 2 * m_half) * ChannelTotal);
				}
				else
				{
					// Element offset of row newy in SourceArray; the padding reads add pixel
					// offsets to it.
					int ptr_image			= newy * RowStride;

					Array.Copy(SourceArray, ptr_image, first, m_half * ChannelTotal, ImageWidth * ChannelTotal);

					i_prev	= 1;
					j		= m_half - 1;
					while(j >= 0)
					{
						i_end	= ptr_image + i_prev * ChannelTotal;
                        
						for (k = 0; k < ChannelTotal; k++)
						{
							first.SetValue(SourceArray.GetValue(i_end), j * ChannelTotal + k);
							i_end++;
						}

						j--;
						i_prev++;
					}

					i_next	= ImageWidth - 2;
					j		= 0;
					while(j < m_half)
					{
						i_end	= ptr_image + i_next * ChannelTotal;

						for (k = 0; k < ChannelTotal; k++)
						{
							first.SetValue(SourceArray.GetValue(i_end), (ImageWidth + m_half + j) * ChannelTotal + k);
							i_end++;
						}

						j++;
						i_next--;
					}
				}
			}
		}
	}
}
