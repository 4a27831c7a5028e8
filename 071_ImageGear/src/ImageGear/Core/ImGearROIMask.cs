using System;
using Annotations.Model;

#pragma warning disable 1591  // Suppress "Missing XML comment for publicly visible type or member"

namespace ImageGear.Core
{
	/// <summary>
	/// ROI implementation based on matrix 
	/// </summary>
	public sealed class ImGearROIMask : ImGearROI
	{

		/// <summary>
		/// Mask pixel values are 1 for selected and 0 for unselected; the mask origin is at Left,
		/// Top in page coordinates.
		/// </summary>
		private DibBitmap mask;

		internal ImGearROIMask(int left, int top, DibBitmap mask)
		{
			this.Left = left;
			this.Top = top;
			this.mask = mask;
		}

		private ImGearROIMask(ImGearROIMask mask)
		{
			this.Left = mask.Left;
			this.Top = mask.Top;
			// Deep copy so the clone and the original can be dilated, eroded or intersected
			// independently.
			this.mask = (DibBitmap)mask.mask.Clone();
		}

		/// <summary>
		/// Determines whether the specified point is contained in this region.
		/// </summary>
		/// <param name="coordinateX">The X coordinate of the point.</param>
		/// <param name="coordinateY">The Y coordinate of the point.</param>
		/// <returns> True if point is in region. </returns>
		public override bool PointInRegion(int coordinateX, int coordinateY)
		{
			// Points outside the bounding rectangle are never selected, so GetIndex is only called
			// with in-range mask coordinates.
			if (coordinateX < Left || coordinateY < Top || coordinateX >= this.Left + this.BoundRectangle.Width || coordinateY >= this.Top + this.BoundRectangle.Height)
				return false;
			return this.mask.GetIndex(coordinateX - Left, coordinateY - Top) == 1;

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ImGearROIMask"/> class using ImGearPage object as a mask at position 0, 0.
		/// </summary>
		/// <param name="mask">Mask is image where black color will be translated as masked area and white will be unmasked.
		/// Image must have monochrome pixel type.</param>
		/// <exception cref="ImGearException">Error occurred in ImageGear engine.</exception>
		public ImGearROIMask(ImGearPage mask)
			: this(0, 0, mask)
		{
		}



		/// <summary>
		/// Initializes a new instance of the <see cref="ImGearROIMask"/> class using ImGearPage object as a mask.
		/// </summary>
		/// <param name="left">The X coordinate of the upper-left corner of this ImGearROIMask.</param>
		/// <param name="top">The Y coordinate of the upper-left corner of this ImGearROIMask.</param>
		/// <param name="mask">Mask is image where black color will be translated as masked area and white will be unmasked.
		/// Image must either 8-bit indexed or monochrome.</param>
		/// <exception cref="ImGearException">Error occurred in ImageGear engine.</exception>
		public ImGearROIMask(int left, int top, ImGearPage mask)
		{
			if (mask == null)
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, "ROI mask can not be null");
			if (mask.DIB.IsEmpty())
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, "Dimensions of ROI mask can not be 0");
			if (!(mask.DIB is DibBitmap))
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, "Mask must be image 8-bit deep or monochrome");
			this.Left = left;
			this.Top = top;
			// The page image is cloned, so later edits to the page do not change this mask.
			this.mask = (DibBitmap)mask.DIB.Clone();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ImGearROIMask"/> class using ImGearShape object as a mask.
		/// </summary>
		/// <param name="left">The X coordinate of the upper-left corner of this ImGearROIMask.</param>
		/// <param name="top">The Y coordinate of the upper-left corner of this ImGearROIMask.</param>
		/// <param name="shape">Shape of ROI mask</param>
		/// <exception cref="ImGearException">Error occurred in ImageGear engine.</exception>
		public ImGearROIMask(int left, int top, IImGearShape shape)
		{
			if (shape == null)
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, "ROI mask can not be null");
			if (shape is ImGearEllipse)
			{
				this.CreateMask(left, top, (ImGearEllipse)shape);
				return;
			}
			if (shape is ImGearPolygon )
			{
				this.CreateMask(left, top, (ImGearPolygon)shape);
				return;
			}
			// Only ellipses and polygons are converted; any other shape type raises an error.
			ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE,"Shape type must be translatable to 8-bit masks.");
		}

		/// <summary>
		/// Gets 8-bit indexed mask. Ones from image mask correspond to selected ROI pixels, zeros to masked pixels.
		/// </summary>
		public ImGearDIB Mask
		{
			get { return this.mask; }
		}

		internal void SetMask(DibBitmap mask)
		{
			// Replaces the mask without copying; the caller hands over ownership of the bitmap.
			this.mask = mask;
		}

		/// <inheritdoc />
		public override ImGearROI Clone()
		{
			return new ImGearROIMask(this);
		}

		/// <inheritdoc />
		public override ImGearRectangle BoundRectangle
		{
			get
			{
				return new ImGearRectangle(this.Left, this.Top, this.mask.Width, this.mask.Height);
			}
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="ImGearROIMask"/> class using existing non masked image.
		/// </summary>
		/// <param name="page">Image used to create selection mask.</param>
		/// <param name="maskColor">Color represents masked pixel</param>
		/// <param name="invertSelection">Swithces selected and unselected pixel</param>
		public ImGearROIMask(ImGearPage page, ImGearPixel maskColor, bool invertSelection)
		{
			// Colour matching reads raw channel values, so bitmaps that go through a palette are
			// rejected.
			if (page.DIB is DibBitmap)
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB, "Images with colormap are not supported for ROI from masked page");

			this.mask = new DibBitmap(page.DIB.Width, page.DIB.Height, new ImGearColorSpace(ImGearColorSpaceIDs.I), true);
			// Index 0 is shown black and index 1 white, unlike the shape masks, whose palette
			// shows selected pixels as black.
			this.mask.Palette = new ImGearRGBQuad[] { new ImGearRGBQuad(0, 0, 0), new ImGearRGBQuad(255, 255, 255) };
			ImGearPixelArray rowMask = new ImGearPixelArray(page.DIB.Width, 1, 1);

			for (int i = 0; i < page.DIB.Height; i++)
			{
				ImGearArrayRef rawImage = page.DIB.GetRaster(i);

				int rawImageOffset = rawImage.Offset;
				int length = page.DIB.Width;
				int maskColorChannelCount = maskColor.ChannelCount;
				int maskColorBitDepth = maskColor.BitsPerChannel;

				// A pixel equal to maskColor in every channel gets 1, others get 0;
				// invertSelection swaps the two values.
				byte whitePixelValue = (byte)(invertSelection ? 0 : 1);
				byte blackPixelValue = (byte)(1 - whitePixelValue);

				byte[] rm = (byte[])rowMask.Data;

				// The bit depth of maskColor picks how the row buffer is read: bytes up to 8 bits,
				// shorts up to 16, ints up to 32. Deeper colours leave the row mask unchanged from
				// the previous row.
				if (maskColorBitDepth <= 8)
				{
					byte[] pixelRow = (byte[])rawImage.Content;
					for (int j = 0; j < length; j++)
					{
						bool same = true;
						for (int k = 0; k < maskColorChannelCount; k++)
						{
							if (pixelRow[rawImageOffset + k] != maskColor[k])
							{
								same = false;
								break;
							}
						}
						if (same)
							rm[j] = (byte)whitePixelValue;
						else
							rm[j] = (byte)blackPixelValue;
						// Rows are read as interleaved channels, so the offset steps by the
						// channel count of maskColor per pixel.
						rawImageOffset += maskColorChannelCount;
					}
				}
				else if (maskColorBitDepth <= 16)
				{
					short[] pixelRow = (short[])rawImage.Content;
					for (int j = 0; j < length; j++)
					{
						bool same = true;
						for (int k = 0; k < maskColorChannelCount; k++)
						{
							if (pixelRow[rawImageOffset + k] != maskColor[k])
							{
								same = false;
								break;
							}
						}
						if (same)
							rm[j] = (byte)whitePixelValue;
						else
							rm[j] = (byte)blackPixelValue;
						rawImageOffset += maskColorChannelCount;
					}
				}
				else if (maskColorBitDepth <= 32)
				{
					int[] pixelRow = (int[])rawImage.Content;
					for (int j = 0; j < length; j++)
					{
						bool same = true;
						for (int k = 0; k < maskColorChannelCount; k++)
						{
							if (pixelRow[rawImageOffset + k] != maskColor[k])
							{
								same = false;
								break;
							}
						}
						if (same)
							rm[j] = (byte)whitePixelValue;
						else
							rm[j] = (byte)blackPixelValue;
						rawImageOffset += maskColorChannelCount;
					}
				}
				this.mask.UpdateRowFrom(0, i, rowMask);
			}

			this.Left = 0;
			this.Top = 0;
		}

		private void CreateMask(int left, int top, ImGearEllipse ellipse)
		{
			/*translate ellipse to 0 base*/

			int w = ellipse.RightBottom.X - ellipse.LeftTop.X + 1;
			// Corners are inclusive, so an ellipse from (2,3) to (11,7) gives a 10 by 5 mask.
			int h = ellipse.RightBottom.Y - ellipse.LeftTop.Y + 1;

			// The mask is placed at the ellipse's corner and the ellipse is redrawn from (0,0), so
			// the bitmap holds only its bounding box.
			this.Left = left + ellipse.LeftTop.X;
			this.Top = top + ellipse.LeftTop.Y;
			ImGearEllipse e = new ImGearEllipse(new ImGearPoint(ellipse.LeftTop.X - ellipse.LeftTop.X, ellipse.LeftTop.Y - ellipse.LeftTop.Y),
				new ImGearPoint(ellipse.RightBottom.X - ellipse.LeftTop.X, ellipse.RightBottom.Y - ellipse.LeftTop.Y));
			DibBitmap dib = new DibBitmap(w, h, new ImGearColorSpace(ImGearColorSpaceIDs.I), true);

			dib.Palette = new ImGearRGBQuad[2];
			dib.Palette[0].Red = dib.Palette[0].Green = dib.Palette[0].Blue = 255;
			dib.Palette[1].Red = dib.Palette[1].Green = dib.Palette[1].Blue = 0;

			CreateEllipse(dib, e);

			this.mask = dib;
		}

		private void CreateEllipse(DibBitmap dib, ImGearEllipse ellipse)
		{
			int[] intBuf = new int[dib.Width + 5];

			// Half-axes and centre come from the corner difference, so for corners (0,0) and (9,4)
			// r is 4.5, b is 2 and the centre is (4.5, 2).
			double r = ((double)ellipse.RightBottom.X - (double)ellipse.LeftTop.X) / 2.0;
			double b = ((double)ellipse.RightBottom.Y - (double)ellipse.LeftTop.Y) / 2.0;
			double x = ((double)ellipse.LeftTop.X + (double)ellipse.RightBottom.X) / 2.0;
			double y = ((double)ellipse.LeftTop.Y + (double)ellipse.RightBottom.Y) / 2.0;
			double top = ellipse.LeftTop.Y;
			double bottom = ellipse.RightBottom.Y;

			for (double i = 0; i < dib.Height; i++)
			{
				int pairCount = 0;
				// Each row is a list of transition positions that starts at 0 with an empty
				// leading run, so the pair that follows is read as a selected span.
				intBuf[pairCount++] = 0;
				if (i >= top && i <= bottom)
				{
					// Half-width of the ellipse on row i from x²/r² + y²/b² = 1; rows at the top
					// and bottom give a width near zero.
					double vt = Math.Sqrt(r * r * (1 - (i - y) * (i - y) / (b * b)));
					int left = (int)Math.Round(x - vt);
					int right = (int)Math.Round(x + vt);

					if (left < 0) left = 0;
					// Both ends are clamped to [0, Width] so the run never leaves the bitmap; a
					// span that becomes empty is dropped.
					if (left > dib.Width) left = dib.Width;
					if (right < 0) right = 0;
					if (right > dib.Width) right = dib.Width;

					if (right > left)
					{
						intBuf[pairCount++] = left;
						intBuf[pairCount++] = right;
					}
				}
				int ii = (int)i;
				// Row layout: element 0 holds the array length, then the transitions, then three
				// Width sentinels that end the row for readers scanning until a position reaches
				// Width.
				dib.Runs[ii] = new int[pairCount + 3 + 1];
				dib.Runs[ii][0] = dib.Runs[ii].Length;
				Array.Copy(intBuf, 0, dib.Runs[ii], 1, pairCount);
				dib.Runs[ii][pairCount + 1] = dib.Width;
				dib.Runs[ii][pairCount + 2] = dib.Width;
				dib.Runs[ii][pairCount + 3] = dib.Width;
			}
		}

		private void CreateMask(int left, int top, ImGearPolygon poly)
		{
			// An empty point list is rejected before Points[0] is read.
			if (poly.Points.Length == 0)
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);

			int xMin = poly.Points[0].X, xMax = poly.Points[0].X, yMin = poly.Points[0].Y, yMax = poly.Points[0].Y;
			for (int i = 0; i < poly.Points.Length; i++)
			{
				if (poly.Points[i].X > xMax)
					xMax = poly.Points[i].X;
				if (poly.Points[i].X < xMin)
					xMin = poly.Points[i].X;
				if (poly.Points[i].Y > yMax)
					yMax = poly.Points[i].Y;
				if (poly.Points[i].Y < yMin)
					yMin = poly.Points[i].Y;
			}
			// Bounds are inclusive, so points spanning x from 5 to 14 give a width of 10.
			int w = xMax - xMin + 1;
			int h = yMax - yMin + 1;

			/*translate mask to position 0,0*/

			this.Left = left + xMin;
			this.Top = top + yMin;

			ImGearPoint[] p = new ImGearPoint[poly.Points.Length];
			for (int i = 0; i < p.Length; i++)
			{
				p[i].X = poly.Points[i].X - xMin;
				p[i].Y = poly.Points[i].Y - yMin;
			}

			DibBitmap dib = new DibBitmap(w, h, new ImGearColorSpace(ImGearColorSpaceIDs.I), true);

			dib.Palette = new ImGearRGBQuad[2];
			dib.Palette[0].Red = dib.Palette[0].Green = dib.Palette[0].Blue = 255;
			dib.Palette[1].Red = dib.Palette[1].Green = dib.Palette[1].Blue = 0;
			CreatePolygon(dib, p);

			this.mask = dib;
		}

		private void CreatePolygon(DibBitmap dib, ImGearPoint[] poly)
		{
			// 1. Make a table of edges of polygon, that is, make
			//    a table of the points of intersection of the edges
			//    of the polygon and a given scan-line
			int[] nodeX = new int[poly.Length];
			// Five spare slots are kept for the leading 0 and the clamped pairs a row can add.
			int[] intBuf = new int[dib.Width + 5];
			int tmp;
			int j;
			int k;
			double scanLine;
			// Rows are sampled at their centres (y + 0.5), so a vertex that lies exactly on a row
			// boundary is never hit.
			for (scanLine = .5; scanLine < dib.Height; scanLine++)
			{
				int nodes = 0;
				j = poly.Length - 1;
				for (k = 0; k < poly.Length; k++)
				{
					double p1x = poly[k].X;
					double p1y = poly[k].Y;
					double p2x = poly[j].X;
					double p2y = poly[j].Y;
					// The half-open test counts an edge only when it crosses the scan line from
					// one side to the other, so a shared vertex is not counted twice and
					// horizontal edges are skipped.
					if ((p1y < scanLine) && (p2y >= scanLine) ||
						 (p2y < scanLine) && (p1y >= scanLine))
					{
						// Vertical edges have no finite slope, so their x is used directly.
						if (p1x == p2x)
							nodeX[nodes++] = (int)p1x;
						else
						{
							// k coefficient of the straight line
							double linek = (p2y - p1y) / (p2x - p1x);
							// b coefficient of the straight line
							double lineb = p1y - (linek * p1x);
							// Solves y = kx + b for x on the scan line; the cast to int truncates
							// toward zero.
							nodeX[nodes++] = (int)((scanLine - lineb) / linek);
						}
					}
					j = k;
				}

				// 2. Sort the nodes via a simple insertion sort.
				for (k = 1; k < nodes; k++)
				{
					tmp = nodeX[k];
					j = k - 1;
					while (j >= 0 && nodeX[j] > tmp)
					{
						nodeX[j + 1] = nodeX[j];
						j--;
					}
					nodeX[j + 1] = tmp;
				}
				int pairCount = 0;
				intBuf[pairCount++] = 0;
				// 3. Fill the pixels between node pairs.
				for (k = 0; k < nodes; k += 2)
				{
					if (nodeX[k] >= dib.Width)
						break;
					if (nodeX[k + 1] > 0)
					{
						if (nodeX[k] < 0)
							nodeX[k] = 0;
						if (nodeX[k + 1] > dib.Width)
							nodeX[k + 1] = dib.Width;
						if (nodeX[k + 1] > nodeX[k])
						{
							intBuf[pairCount++] = nodeX[k];
							intBuf[pairCount++] = nodeX[k + 1];
						}
					}
				}
				int ii = (int)scanLine;
				dib.Runs[ii] = new int[pairCount + 3 + 1];
				dib.Runs[ii][0] = dib.Runs[ii].Length;
				Array.Copy(intBuf, 0, dib.Runs[ii], 1, pairCount);
				dib.Runs[ii][pairCount + 1] = dib.Width;
				dib.Runs[ii][pairCount + 2] = dib.Width;
				dib.Runs[ii][pairCount + 3] = dib.Width;

			}
		}

		//can throw exceptions if called with invalid parameters
		internal static DibBitmap CreateFromBoolGrid(int width, int height, bool[,] dataArray, int arrayXOffset, int arrayYOffset)
		{
			/* create a dib */
			DibBitmap dib = new DibBitmap(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.I), true);
			dib.Palette = new ImGearRGBQuad[2];
			dib.Palette[0].Red = dib.Palette[0].Green = dib.Palette[0].Blue = 255;
			dib.Palette[1].Red = dib.Palette[1].Green = dib.Palette[1].Blue = 0;

			int[] intBuf = new int[width + 5];

			for (int y = 0; y < height; y++)
			{
				int pairCount = 0;
				// The scan starts as "selected", so the first transition recorded is the first
				// unselected cell, matching the empty leading run used by the shape masks.
				bool current = true;
				for (int x = 0; x < width; x++)
				{
					if (current != dataArray[y + arrayYOffset, x + arrayXOffset])
					{
						intBuf[pairCount++] = x;
						current = !current;
					}
				}
				dib.Runs[y] = new int[pairCount + 3 + 1];
				dib.Runs[y][0] = dib.Runs[y].Length;
				Array.Copy(intBuf, 0, dib.Runs[y], 1, pairCount);
				dib.Runs[y][pairCount + 1] = width;
				dib.Runs[y][pairCount + 2] = width;
				dib.Runs[y][pairCount + 3] = width;
			}
			return dib;
		}
		/// <summary>
		/// Extends selected area by specified number of pixels to all directions
		/// </summary>
		/// <param name="pixCount">number of pixels by which the area is extended to each direction</param>
		public void Dilate(int pixCount)
		{
			if (this.mask == null)
				return;

			int maskWidth = this.mask.Width;
			int maskHeight = this.mask.Height;

			if (pixCount < 0)
				pixCount = -pixCount;

			// The grid grows by pixCount on every side so dilated runs near the edge still fit; a
			// negative count is treated as its absolute value.
			bool[,] data = new bool[this.mask.Height + 2 * pixCount, this.mask.Width + 2 * pixCount];

			Array.Clear(data, 0, data.Length);

			for (int y = 0; y < maskHeight; y++)
			{
				int[] scanRunsOrig = mask.Runs[y];
				if (scanRunsOrig == null)
					continue;
				// Odd indexes of the run array start selected spans; reading stops once a position
				// reaches the mask width, which the trailing sentinels ensure.
				for (int i = 1, lastX = 0; ; i++)
				{
					int nextLastX = scanRunsOrig[i];

					if ((i & 1) != 0)
					{
						int startX = lastX;
						if (startX >= maskWidth)
							startX = maskWidth - 1;
						int runLength = nextLastX - lastX;
						if (startX + runLength > maskWidth)
							runLength = maskWidth - startX;
						if (runLength > 0)
						{
							for (int yy1 = 0; yy1 <= 2 * pixCount; yy1++)
							{
								int startxx, endxx;
								// The first and last offset rows drop one pixel at each end, so
								// the growth rounds the corners slightly.
								if (yy1 == 0 || yy1 == 2*pixCount)
								{
									startxx = 1;
									endxx = runLength + 2 * pixCount - 1;
								}
								else
								{
									startxx = 0;
									endxx = runLength + 2*pixCount;
								}
								for (int xx = startxx; xx < endxx; xx++)
									data[y + yy1, lastX + xx] = true;
							}
						}
					}
					if (nextLastX >= maskWidth)
						break;
					lastX = nextLastX;
				}
			}

			maskWidth += 2 * pixCount;
			maskHeight += 2 * pixCount;

			mask = CreateFromBoolGrid(maskWidth, maskHeight, data, 0, 0);
			// The origin moves up and left by pixCount, so the unchanged pixels keep their page
			// positions.
			this.Left -= pixCount;
			this.Top -= pixCount;

		}

		/// <summary>
		/// Decreases selected area by specified number of pixels to all directions
		/// </summary>
		/// <param name="pixCount">number of pixels by which the area is decreased to each direction</param>
		public void Erode(int pixCount)
		{
			if (this.mask == null)
				return;

			if (pixCount < 0)
				pixCount = -pixCount;
			int maskWidth = this.mask.Width;
			int maskHeight = this.mask.Height;

			bool[,] data = new bool[maskHeight, maskWidth];
			Array.Clear(data, 0, data.Length);
			for (int y = 0; y < maskHeight; y++)
			{
				int[] scanRunsOrig = mask.Runs[y];
				if (scanRunsOrig == null)
					continue;
				for (int i = 1, lastX = 0; ; i++)
				{
					int nextLastX = scanRunsOrig[i];

					if ((i & 1) != 0)
					{
						while (lastX < scanRunsOrig[i])
							data[y, lastX++] = true; /* Fill the row */
					}
					if (nextLastX >= maskWidth)
						break;
					lastX = scanRunsOrig[i];
				}
			}

			bool[,] erodedData = new bool[maskHeight, maskWidth];
			Array.Clear(erodedData, 0, data.Length);

			// A pixel stays selected only if the whole (2·pixCount+1)-square around it is
			// selected; border pixels that lack the full square are dropped.
			for (int i = pixCount; i < maskHeight - pixCount; i++)
			{
				for (int j = pixCount; j < maskWidth - pixCount; j++)
				{
					/*look up vertical and horizontal by pixCount*/
					int k = -pixCount;
					while (k <= pixCount)
					{
						int l = -pixCount;
						while (l <= pixCount)
						{
							if (!data[i + k, j + l])
								break;
							l++;
						}
						if (l <= pixCount)
							break;
						k++;
					}
					if (k > pixCount)
						erodedData[i, j] = true;
				}
			}
			maskWidth -= 2 * pixCount;
			maskHeight -= 2 * pixCount;

			//we can not produce exception at this place because last updated masksizes are positive
			if (maskWidth < 0)
				maskWidth = 0;
			if (maskHeight < 0)
				maskHeight = 0;
			// The grid is read from offset pixCount, and the origin moves in by the same amount to
			// stay aligned with the page.
			mask = CreateFromBoolGrid(maskWidth, maskHeight, erodedData, pixCount, pixCount);
			this.Left += pixCount;
			this.Top += pixCount;
		}

		internal bool IntersectWith(ImGearROIMask roi)
		{
			ImGearRectangle maskRect = this.BoundRectangle;
			ImGearRectangle roiRect = roi.BoundRectangle;
			ImGearRectangle rect = maskRect;
			// Returns false, leaving the mask unchanged, when the bounding rectangles do not
			// overlap; only the overlapping part is changed.
			if (!rect.Intersect(roiRect))
				return false;

			DibBitmap maskDib = (DibBitmap)this.Mask;
			DibBitmap roiDib = (DibBitmap)roi.Mask;

			for (int i = 0; i < rect.Height; i++)
			{
				ImGearPixelArray maskPixels = maskDib.GetRowCopy(rect.Left - maskRect.Left, i + rect.Top - maskRect.Top, rect.Width);
				ImGearPixelArray roiPixels = roiDib.GetRowCopy(rect.Left - roiRect.Left, i + rect.Top - roiRect.Top, rect.Width);
				for (int j = 0; j < rect.Width; j++)
				{
					// Each pixel is ANDed with roi's pixel, so only pixels selected in both stay
					// selected.
					byte roiPixel = (byte)roiPixels[j, 0];
					maskPixels[j, 0] = ((byte)maskPixels[j, 0]) & roiPixel;
				}
				maskDib.UpdateRowFrom(rect.Left - maskRect.Left, i + rect.Top - maskRect.Top, maskPixels);
			}
			return true;

		}

	}

}
