/*
 * Fits, removes or adds a linear brightness ramp (a plane z = slopeX*dx + slopeY*dy + offset) over
 * a rectangle of a single-channel 8-, 16- or 32-bit grayscale image. Each public entry point first
 * checks the image with IsSupportedGrayscale, resolves the requested rectangle through
 * RectangleHelper, and rejects regions narrower or shorter than two pixels. AddPlane and
 * SubtractPlane read a copy of the region's samples, shift each by the plane value at its
 * position, clamp to the sample type's range and write the copy back, so the passed DIB is changed
 * in place and returned. SubtractPlane and ComputePlane get their coefficients from FitPlane, a
 * least-squares fit over the same region; ComputePlane only reports them.
 */
namespace Imaging
{
	/// <summary>
	/// No state is kept between calls; every method is static and works only on the DIB passed in.
	/// </summary>
	internal class PlaneFitter
	{
		/// <summary>
		/// Adds slopeX*(xx-centerX) + slopeY*(yy-centerY) to each sample of the region, with xx and
		/// yy counted from the region's top-left corner. No offset term is added, so the sample at
		/// the center keeps its value.
		/// </summary>
		public static ImageGear.Core.ImGearDIB AddPlane(ImageGear.Core.ImGearDIB dib, double slopeX, double slopeY, ImageGear.Core.IImGearRectangle rectangle)
		{
			// Rejects anything but a one-channel Gy image of 8, 16 or 32 bits before any pixel
			// data is read.
			if (!IsSupportedGrayscale(dib))
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.REQUIRE_8_16_32BIT_GRAYSCALE_1CHANNEL);

			// The resolved region's Left, Top, Right and Bottom bound both the copy read below and
			// the write-back at the end.
			ImageGear.Core.ImGearRectangle rect = RectangleHelper.ResolveRectangle(dib,rectangle);
			int centerY,centerX;
			int index = 0;
			double value;
			int width = rect.Width;
			int height = rect.Height;
			// Integer halves: widths 4 and 5 both give centerX 2, so for even sizes the center
			// sits on the pixel just right of (or below) the middle.
			centerY = height / 2;
			centerX = width / 2;

			// A width or height of 0 or 1 makes the half zero, so such regions are refused before
			// any pixel is touched.
			if (centerY == 0 || centerX == 0)
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_IMAGE_DIMENSIONS);

			int bitDepth = dib.BitsPerChannel;
			// Unsigned, 8 bits gives 255, 16 gives 65535 and 32 gives 4294967295; signed, the top
			// bit is the sign. The shift is done in long so that 1 << 32 does not wrap in int.
			long maxValue = dib.Signed ? (1L << (bitDepth - 1)) - 1 : (1L << bitDepth) - 1;
			// The lower bound is 0 for unsigned images and the signed minimum for signed images.
			int minValue = dib.Signed ? (int) -(1L << (bitDepth - 1)) : 0;

			// The work is done on a copy; the image itself is not written until UpdateAreaFrom at
			// the end.
			ImageGear.Core.ImGearPixelArray pixels = dib.GetAreaCopy(rect.Left, rect.Top, rect.Right, rect.Bottom);
			// Signedness picks the element type used to view pixels.Data, and the case labels pick
			// 8, 16 or 32 bits per channel. A depth matching no label leaves the copy as read, so
			// the write-back stores the same values.
			if (!dib.Signed)
			{
				switch (bitDepth)
				{
					case (int) ImageGear.Core.ImGearPixelDepth.UnsignedByte:
						// 8-bit unsigned grayscale
						for (int yy = 0; yy < height; yy++)
						{
							for (int xx = 0; xx < width; xx++)
							{
								// The sum is kept in double and clamped to the type's range before
								// the narrowing cast: 250 + 10 becomes 255, and 100 + 2.5 becomes
								// 102 because the cast truncates toward zero.
								value = ((byte[]) pixels.Data)[index] + ((slopeX * (xx - centerX)) + (slopeY * (yy - centerY)));
								if (value < minValue)
									value = minValue;
								if (value > maxValue)
									value = maxValue;
								((byte[]) pixels.Data)[index] = (byte) value;
								// One running index walks the copy row by row, so the loops treat
								// it as width*height samples in row-major order.
								index++;
							}
						}
						break;
				
					case (int) ImageGear.Core.ImGearPixelDepth.UnsignedShort:
						// 16-bit unsigned grayscale        
						for (int yy = 0; yy < height; yy++)
						{
							for (int xx = 0; xx < width; xx++)
							{
								value = ((ushort[]) pixels.Data)[index] + ((slopeX * (xx - centerX)) + (slopeY * (yy - centerY)));
								if (value < minValue)
									value = minValue;
								if (value > maxValue)
									value = maxValue;
								((ushort[]) pixels.Data)[index] = (ushort) value;
								index++;
							}
						}
						break;

					case (int) ImageGear.Core.ImGearPixelDepth.UnsignedInteger:
						// 32-bit unsigned grayscale
						for (int yy = 0; yy < height; yy++)
						{
							for (int xx = 0; xx < width; xx++)
							{
								value = ((uint[]) pixels.Data)[index] + ((slopeX * (xx - centerX)) + (slopeY * (yy - centerY)));
								if (value < minValue)
									value = minValue;
								if (value > maxValue)
									value = maxValue;
								((uint[]) pixels.Data)[index] = (uint) value;
								index++;
							}
						}
						break;
				}
			}
			else 
			{
				switch (bitDepth)
				{
					// The signed branch reuses the same depth labels purely as bit counts; samples
					// are read as sbyte, short or int and clamped to the signed range computed
					// above.
					case (int) ImageGear.Core.ImGearPixelDepth.UnsignedByte:
						// 8-bit signed grayscale
						for (int yy = 0; yy < height; yy++)
						{
							for (int xx = 0; xx < width; xx++)
							{
								value = ((sbyte[]) pixels.Data)[index] + ((slopeX * (xx - centerX)) + (slopeY * (yy - centerY)));
								if (value < minValue)
									value = minValue;
								if (value > maxValue)
									value = maxValue;
								((sbyte[]) pixels.Data)[index] = (sbyte) value;
								index++;
							}
						}
						break;
				
					case (int) ImageGear.Core.ImGearPixelDepth.UnsignedShort:
						// 16-bit signed grayscale        
						for (int yy = 0; yy < height; yy++)
						{
							for (int xx = 0; xx < width; xx++)
							{
								value = ((short[]) pixels.Data)[index] + ((slopeX * (xx - centerX)) + (slopeY * (yy - centerY)));
								if (value < minValue)
									value = minValue;
								if (value > maxValue)
									value = maxValue;
								((short[]) pixels.Data)[index] = (short) value;
								index++;
							}
						}
						break;

					case (int) ImageGear.Core.ImGearPixelDepth.UnsignedInteger:
						// 32-bit signed grayscale
						for (int yy = 0; yy < height; yy++)
						{
							for (int xx = 0; xx < width; xx++)
							{
								value = ((int[]) pixels.Data)[index] + ((slopeX * (xx - centerX)) + (slopeY * (yy - centerY)));
								if (value < minValue)
									value = minValue;
								if (value > maxValue)
									value = maxValue;
								((int[]) pixels.Data)[index] = (int) value;
								index++;
							}
						}
						break;
				}
			}

			// Copies the modified samples back into the same region; the return value is this same
			// instance, not a new image.
			dib.UpdateAreaFrom(rect.Left, rect.Top, rect.Right, rect.Bottom, pixels);
			return dib;
		}

		/// <summary>
		/// Fits a plane to the region with FitPlane and subtracts it from every sample, clamping as
		/// AddPlane does. When subtractOffset is false only the tilt terms are subtracted; when
		/// true the fitted offset goes too, so unsigned results that fall below zero clamp to 0.
		/// </summary>
		public static ImageGear.Core.ImGearDIB SubtractPlane(ImageGear.Core.ImGearDIB dib, bool subtractOffset, ImageGear.Core.IImGearRectangle rectangle)
		{
			if (!IsSupportedGrayscale(dib))
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.REQUIRE_8_16_32BIT_GRAYSCALE_1CHANNEL);

			ImageGear.Core.ImGearRectangle rect = RectangleHelper.ResolveRectangle(dib,rectangle);
		
			int bitDepth = dib.BitsPerChannel;
			double slopeX, slopeY, offset;
			int centerY,centerX;
			int index = 0;
			double value;
			long maxValue = dib.Signed ? (1L << (bitDepth - 1)) - 1 : (1L << bitDepth) - 1;
			int minValue = dib.Signed ? (int) -(1L << (bitDepth - 1)) : 0;
			int width = rect.Width;
			int height = rect.Height;
			// Same integer halving as AddPlane, written as shifts; for these non-negative sizes
			// width >> 1 equals width / 2.
			centerY = height >> 1;
			centerX = width >> 1;

			if (centerY == 0 || centerX == 0)
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_IMAGE_DIMENSIONS);

			// The fit reads its own copy of the region, so it sees the unmodified samples; the
			// copy edited below is taken afterwards.
			FitPlane(dib, out slopeX, out slopeY, out offset, rect);

			if (!subtractOffset)
				offset = 0;

			ImageGear.Core.ImGearPixelArray pixels = dib.GetAreaCopy(rect.Left, rect.Top, rect.Right, rect.Bottom);
			if (!dib.Signed)
			{
				switch (bitDepth)
				{
					case (int) ImageGear.Core.ImGearPixelDepth.UnsignedByte:
						//8 bit
						for (int yy = 0; yy < height; yy++)
						{
							for (int xx = 0; xx < width; xx++)
							{
								// With offset 10, slopeX 2 and the y term zero, a byte 15 at xx -
								// centerX = 1 becomes 15 - 12 = 3; at xx - centerX = 3 it would be
								// -1 and clamps to 0.
								value = ((byte[]) pixels.Data)[index] - (slopeX * (xx - centerX) + slopeY * (yy - centerY) + offset);
								if (value < minValue)
									value = minValue;
								if (value > maxValue)
									value = maxValue;
								((byte[]) pixels.Data)[index] = (byte) value;
								index++;
							}
						}
						break;

					case (int) ImageGear.Core.ImGearPixelDepth.UnsignedShort:
						//16 bit
						for (int yy = 0; yy < height; yy++)
						{
							for (int xx = 0; xx < width; xx++)
							{
								value = ((ushort[]) pixels.Data)[index] - (slopeX * (xx - centerX) + slopeY * (yy - centerY) + offset);
								if (value < minValue)
									value = minValue;
								if (value > maxValue)
									value = maxValue;
								((ushort[]) pixels.Data)[index] = (ushort) value;
								index++;
							}
						}
						break;

					case (int) ImageGear.Core.ImGearPixelDepth.UnsignedInteger:
						//32 bit
						for (int yy = 0; yy < height; yy++)
						{
							for (int xx = 0; xx < width; xx++)
							{
								value = ((uint[]) pixels.Data)[index] - (slopeX * (xx - centerX) + slopeY * (yy - centerY) + offset);
								if (value < minValue)
									value = minValue;
								if (value > maxValue)
									value = maxValue;
								((uint[]) pixels.Data)[index] = (uint) value;
								index++;
							}
						}
						break;
				}
			}
			else 
			{
				switch (bitDepth)
				{
					case (int) ImageGear.Core.ImGearPixelDepth.UnsignedByte:
						//8 bit
						for (int yy = 0; yy < height; yy++)
						{
							for (int xx = 0; xx < width; xx++)
							{
								value = ((sbyte[]) pixels.Data)[index] - (slopeX * (xx - centerX) + slopeY * (yy - centerY) + offset);
								if (value < minValue)
									value = minValue;
								if (value > maxValue)
									value = maxValue;
								((sbyte[]) pixels.Data)[index] = (sbyte) value;
								index++;
							}
						}
						break;

					case (int) ImageGear.Core.ImGearPixelDepth.UnsignedShort:
						//16 bit
						for (int yy = 0; yy < height; yy++)
						{
							for (int xx = 0; xx < width; xx++)
							{
								value = ((short[]) pixels.Data)[index] - (slopeX * (xx - centerX) + slopeY * (yy - centerY) + offset);
								if (value < minValue)
									value = minValue;
								if (value > maxValue)
									value = maxValue;
								((short[]) pixels.Data)[index] = (short) value;
								index++;
							}
						}
						break;

					case (int) ImageGear.Core.ImGearPixelDepth.UnsignedInteger:
						//32 bit
						for (int yy = 0; yy < height; yy++)
						{
							for (int xx = 0; xx < width; xx++)
							{
								value = ((int[]) pixels.Data)[index] - (slopeX * (xx - centerX) + slopeY * (yy - centerY) + offset);
								if (value < minValue)
									value = minValue;
								if (value > maxValue)
									value = maxValue;
								((int[]) pixels.Data)[index] = (int) value;
								index++;
							}
						}
						break;
				}
			}
			dib.UpdateAreaFrom(rect.Left, rect.Top, rect.Right, rect.Bottom, pixels);

			return dib;
		}

		/// <summary>
		/// Runs the same checks as the other entry points and reports the fitted coefficients
		/// without changing the image. The slopes are per pixel along x and y, and the offset is
		/// the plane's value at the region's exact middle, since FitPlane measures positions from
		/// there.
		/// </summary>
		public static void ComputePlane(ImageGear.Core.ImGearDIB dib, out double slopeX, out double slopeY, out double offset, ImageGear.Core.IImGearRectangle rectangle)
		{
			if (!IsSupportedGrayscale(dib))
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.REQUIRE_8_16_32BIT_GRAYSCALE_1CHANNEL);

			ImageGear.Core.ImGearRectangle rect = RectangleHelper.ResolveRectangle(dib,rectangle);

			int centerY,centerX;
			centerY = rect.Height / 2;
			centerX = rect.Width  / 2;

			if (centerY == 0 || centerX == 0)
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_IMAGE_DIMENSIONS);

			FitPlane(dib, out slopeX, out slopeY, out offset, rect);
		}

		/// <summary>
		/// Least-squares fit of z = slopeX*dx + slopeY*dy + offset over every sample of the region,
		/// with dx and dy measured from the exact middle ((width-1)/2, (height-1)/2). The loops
		/// only accumulate sums for the 3x3 normal equations, which are solved by Cramer's rule at
		/// the end.
		/// </summary>
		private static void FitPlane(ImageGear.Core.ImGearDIB dib, out double slopeX, out double slopeY, out double offset, ImageGear.Core.IImGearRectangle region) 
		{
			double sumXX,sumXY,sumX,sumYY,sumY,sumXZ,sumYZ,sumZ,count,det,detX,detY,detOffset,dySquared,dy,dx,centerY,centerX;
			int row,column,index;

			int width = region.Width;
			int height = region.Height;
			int bitDepth = dib.BitsPerChannel;
			ImageGear.Core.ImGearPixelArray pixels = dib.GetAreaCopy(region.Left, region.Top, region.Right, region.Bottom);
			sumX = 0;
			sumZ = 0;
			sumY = 0;
			sumXX = 0;
			sumYY = 0;
			sumXY = 0;
			sumXZ = 0;
			sumYZ = 0;
			index = 0;
			// Half-pixel centers: width 4 gives 1.5, so dx runs -1.5, -0.5, 0.5, 1.5, and sumX,
			// sumY and sumXY come out zero apart from rounding.
			centerY = (height - 1) / 2.0;
			centerX = (width - 1) / 2.0;

			// Zero only for a width or height of 1, where every dx or dy would be zero and det
			// below would vanish.
			if (centerY == 0 || centerX == 0)
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_IMAGE_DIMENSIONS);

			count = height * width;

			if (!dib.Signed)
			{
				switch (bitDepth)
				{
					case (int) ImageGear.Core.ImGearPixelDepth.UnsignedByte:
						for (row = 0; row < height; row++)
						{
							dy = row - centerY;
							dySquared = dy * dy;
							for (column = 0; column < width; column++)
							{
								dx = column - centerX;
								sumX = sumX + dx;
								sumXX = sumXX + (double)dx * dx;
								sumXY = sumXY + (double)dx * dy;
								sumY = sumY + dy;
								sumYY = sumYY + dySquared;
								// dx and dy are doubles, so each product and sum is taken in
								// floating point even for 32-bit samples.
								sumXZ = sumXZ + (double)dx * ((byte[]) pixels.Data)[index];
								sumYZ = sumYZ + (double)dy * ((byte[]) pixels.Data)[index];
								sumZ = sumZ + ((byte[]) pixels.Data)[index];
								index++;
							}
						}
						break;

					case (int) ImageGear.Core.ImGearPixelDepth.UnsignedShort:
						for (row = 0; row < height; row++)
						{
							dy = row - centerY;
							dySquared = dy * dy;
							for (column = 0; column < width; column++)
							{
								dx = column - centerX;
								sumX = sumX + dx;
								sumXX = sumXX + (double)dx * dx;
								sumXY = sumXY + (double)dx * dy;
								sumY = sumY + dy;
								sumYY = sumYY + dySquared;
								sumXZ = sumXZ + (double)dx * ((ushort[]) pixels.Data)[index];
								sumYZ = sumYZ + (double)dy * ((ushort[]) pixels.Data)[index];
								sumZ = sumZ + ((ushort[]) pixels.Data)[index];
								index++;
							}
						}
						break;

					case (int) ImageGear.Core.ImGearPixelDepth.UnsignedInteger:
						for (row = 0; row < height; row++)
						{
							dy = row - centerY;
							dySquared = dy * dy;
							for (column = 0; column < width; column++)
							{
								dx = column - centerX;
								sumX = sumX + dx;
								sumXX = sumXX + (double)dx * dx;
								sumXY = sumXY + (double)dx * dy;
								sumY = sumY + dy;
								sumYY = sumYY + dySquared;
								sumXZ = sumXZ + (double)dx * ((uint[]) pixels.Data)[index];
								sumYZ = sumYZ + (double)dy * ((uint[]) pixels.Data)[index];
								sumZ = sumZ + ((uint[]) pixels.Data)[index];
								index++;
							}
						}
						break;
				}
			}
			else 
			{
				switch (bitDepth)
				{
					case (int) ImageGear.Core.ImGearPixelDepth.UnsignedByte:
						for (row = 0; row < height; row++)
						{
							dy = row - centerY;
							dySquared = dy * dy;
							for (column = 0; column < width; column++)
							{
								dx = column - centerX;
								sumX = sumX + dx;
								sumXX = sumXX + (double)dx * dx;
								sumXY = sumXY + (double)dx * dy;
								sumY = sumY + dy;
								sumYY = sumYY + dySquared;
								sumXZ = sumXZ + (double)dx * ((sbyte[]) pixels.Data)[index];
								sumYZ = sumYZ + (double)dy * ((sbyte[]) pixels.Data)[index];
								sumZ = sumZ + ((sbyte[]) pixels.Data)[index];
								index++;
							}
						}
						break;

					case (int) ImageGear.Core.ImGearPixelDepth.UnsignedShort:
						for (row = 0; row < height; row++)
						{
							dy = row - centerY;
							dySquared = dy * dy;
							for (column = 0; column < width; column++)
							{
								dx = column - centerX;
								sumX = sumX + dx;
								sumXX = sumXX + (double)dx * dx;
								sumXY = sumXY + (double)dx * dy;
								sumY = sumY + dy;
								sumYY = sumYY + dySquared;
								sumXZ = sumXZ + (double)dx * ((short[]) pixels.Data)[index];
								sumYZ = sumYZ + (double)dy * ((short[]) pixels.Data)[index];
								sumZ = sumZ + ((short[]) pixels.Data)[index];
								index++;
							}
						}
						break;

					case (int) ImageGear.Core.ImGearPixelDepth.UnsignedInteger:
						for (row = 0; row < height; row++)
						{
							dy = row - centerY;
							dySquared = dy * dy;
							for (column = 0; column < width; column++)
							{
								dx = column - centerX;
								sumX = sumX + dx;
								sumXX = sumXX + (double)dx * dx;
								sumXY = sumXY + (double)dx * dy;
								sumY = sumY + dy;
								sumYY = sumYY + dySquared;
								sumXZ = sumXZ + (double)dx * ((int[]) pixels.Data)[index];
								sumYZ = sumYZ + (double)dy * ((int[]) pixels.Data)[index];
								sumZ = sumZ + ((int[]) pixels.Data)[index];
								index++;
							}
						}
						break;
				}
			}
                                             
			// Cramer's rule on [sumXX sumXY sumX; sumXY sumYY sumY; sumX sumY count] times [slopeX
			// slopeY offset] = [sumXZ sumYZ sumZ]; each det* replaces one column with the
			// right-hand side. Because centering zeroes sumX, sumY and sumXY, this reduces to
			// slopeX = sumXZ/sumXX, slopeY = sumYZ/sumYY and offset = sumZ/count. Example: a 3x3
			// region with z = 10 + 2*dx gives sumXX 6 and sumXZ 12, so slopeX 2 and offset 10.
			det = sumXX * (sumYY * count - sumY * sumY) - sumXY * (sumXY * count - sumY * sumX) + sumX * (sumXY * sumY - sumYY * sumX);
			detX = sumXZ * (sumYY * count - sumY * sumY) - sumXY * (sumYZ * count - sumY * sumZ) + sumX * (sumYZ * sumY - sumYY * sumZ);
			detY = sumXX * (sumYZ * count - sumY * sumZ) - sumXZ * (sumXY * count - sumX * sumY) + sumX * (sumXY * sumZ - sumYZ * sumX);
			detOffset = sumXX * (sumYY * sumZ - sumYZ * sumY) - sumXY * (sumXY * sumZ - sumYZ * sumX) + sumXZ * (sumXY * sumY - sumYY * sumX);
			slopeX = detX / det;
			slopeY = detY / det;
			offset = detOffset / det;

		}


		/// <summary>
		/// True only for the Gy color space with exactly one channel and a BitDepth equal to one of
		/// the three depth values; an image with any extra channel, such as alpha, fails the
		/// channel count.
		/// </summary>
		public static bool IsSupportedGrayscale(ImageGear.Core.ImGearDIB dib)
		{
			// If the image is gray scale 8-16-32 channel with no alpha return true, else return false
			ImageGear.Core.ImGearColorSpace colorSpace = dib.ColorSpace;
			int channelCount = dib.ChannelCount;
			int bitDepth = dib.BitDepth;

			if (
				colorSpace.Value == ImageGear.Core.ImGearColorSpaceIDs.Gy &&
				channelCount == 1 && 
				(
				bitDepth == (int) ImageGear.Core.ImGearPixelDepth.UnsignedByte ||
				bitDepth == (int) ImageGear.Core.ImGearPixelDepth.UnsignedShort || 
				bitDepth == (int) ImageGear.Core.ImGearPixelDepth.UnsignedInteger
				)
				)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
