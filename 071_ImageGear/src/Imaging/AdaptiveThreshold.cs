/*
 * Contrast correction for 8-bit single-channel grayscale images. Each pixel in a region is moved
 * away from the mean of the window around it by a gain of SigmaC times the region's overall mean,
 * divided by the window's standard deviation, with that deviation floored at SigmaS.
 * ApplyLocalStatisticsFilter checks the image and parameters and resolves the region.
 * ApplyBilateralFilter computes per-window statistics on a pixel copy of that region, while
 * CopyBorders carries over the pixels no window can centre on. SanityArrayTest clamps the float
 * results back into the copy, which is then written into the image.
 */
using System;

namespace Imaging
{
    /// <summary>
    /// Helper class, applies a contrast correction based on local mean and deviation on image
    /// </summary>
    internal class AdaptiveThreshold
    {
        #region Methods

        /// <summary>
        /// Makes lighting/distance correction for 8-bit grayscale image
        /// </summary>
        /// <param name="intar">Source and result image</param>
        /// <param name="windowWidth">Mask width</param>
        /// <param name="windowHeight">Mask Height</param>
        /// <param name="parameterSigmaC">Contrast gain, from 0 to 1</param>
        /// <param name="parameterSigmaS">Lower limit of the local standard deviation</param>
        /// <param name="rectangleROI">Linked rectangle area</param>
        /// <returns>Filtered image</returns>
        public static ImageGear.Core.ImGearDIB ApplyLocalStatisticsFilter(ImageGear.Core.ImGearDIB intar, int windowWidth, int windowHeight, double parameterSigmaC, double parameterSigmaS, ImageGear.Core.IImGearRectangle rectangleROI)
        {
            if (!IsEightBitGrayscale(intar))
            {
                //request a grayscale 8bpp image
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.REQUIRE_8BIT_GRAYSCALE_1CHANNEL);
            }

            // Both bounds are inclusive. With SigmaC 0 every computed gain is 0, so each processed
            // pixel becomes its window mean.
            if ((parameterSigmaC < 0.0) || (parameterSigmaC > 1.0))
            {
                String errorParameter = Resources.ResourceStrings.N() + parameterSigmaC.ToString(Resources.ResourceStrings.n()) + Resources.ResourceStrings.O();
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, errorParameter);
            }

            // Zero passes this check; with a zero lower limit a flat window keeps a gain of zero,
            // which leaves its pixel at the local mean.
            if (parameterSigmaS < 0.0)
            {
                String errorParameter = Resources.ResourceStrings.o() + parameterSigmaS.ToString(Resources.ResourceStrings.n()) + Resources.ResourceStrings.P();
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, errorParameter);
            }

            // Windows need odd sides so that width / 2 and height / 2 name a true centre pixel; 0
            // is rejected here as even.
            if ((windowWidth % 2 == 0) || (windowHeight % 2 == 0))
            {
                String errorParameter = Resources.ResourceStrings.p() + windowWidth.ToString() + Resources.ResourceStrings.Q() + windowHeight.ToString() + Resources.ResourceStrings.q();
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, errorParameter);
            }

            // roi replaces rectangleROI from here on, and the window may be as large as roi but
            // not larger.
            ImageGear.Core.ImGearRectangle roi = RectangleHelper.ResolveRectangle(intar, rectangleROI);

            if (windowWidth > roi.Width || windowHeight > roi.Height)
            {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.R());
            }

            ApplyBilateralFilter(intar, windowWidth, windowHeight, parameterSigmaC, parameterSigmaS, roi);

            // The same object that was passed in is returned, changed in place.
            return intar;
        }

        /// <summary>
        /// Visits every window position that lies fully inside the region, one column at a time,
        /// and writes a corrected value for each window's centre into dst_image.
        /// </summary>
        private static void ApplyBilateralFilter(ImageGear.Core.ImGearDIB intar, int windowWidth, int windowHeight, double parameterSigmaC, double parameterSigmaS, ImageGear.Core.ImGearRectangle roi)
        {
            int x, y, i;
            int imgSize, dstWidth, dstHeight;
            int len_x, len_y, wdst_beg_i, wdst_end_i;
            int xxx, yyy;

            int count = 0, savecount = 0;
            int imgwidth = roi.Width;
            int imgheight = roi.Height;



            dstWidth = imgwidth;
            dstHeight = imgheight;

            imgSize = dstHeight * dstWidth;

            //calculate new height and width for output image
            len_x = imgwidth - windowWidth;
            // len_x counts the one-column shifts after each row's first window, so each row gets
            // imgwidth - windowWidth + 1 windows; len_y is the number of window rows. For example,
            // a region 10 wide with a 3-wide window gives 8 windows per row.
            len_y = imgheight - windowHeight + 1;
            count = 0;
            savecount = 0;

            // Centre offsets within the window, for example 2 for a 5-wide window. Results go to
            // row y + y_center, column x_center + count.
            int x_center = windowWidth / 2;
            int y_center = windowHeight / 2;
            float[] dst_image = new float[imgSize];
            float[] oneNeighbourhood = new float[windowWidth * windowHeight];
            oneNeighbourhood.Initialize();

            // The filter reads this copy as one byte per pixel, with rows dstWidth apart, and
            // SanityArrayTest later overwrites the same byte array with the results.
            ImageGear.Core.ImGearPixelArray src = intar.GetAreaCopy(roi.Left, roi.Bottom, roi.Right, roi.Top);

            //copy borders to result
            CopyBorders(intar, windowWidth, windowHeight, src.Data as byte[], dst_image, roi);

            //count average pixel summary
            float total_average = 0;
            // Mean of the whole region, a fixed factor in every window's gain.
            for (i = 0; i < imgSize; i++)
            {
                total_average += (src.Data as byte[])[i];

            }

            float total_average1 = total_average / imgSize;

            // Each row's first window is handled before the x loop, which then moves the window
            // one column right per pass. count and savecount both track the output column and are
            // reset after each row.
            for (y = 0; y < len_y; y++)
            {
                for (yyy = 0; yyy < windowHeight; yyy++)
                {
                    for (xxx = 0; xxx < windowWidth; xxx++)
                    {

                        oneNeighbourhood[windowWidth * yyy + xxx] = (float)(src.Data as byte[])[(dstWidth * (y + yyy)) + xxx];
                    }
                }

                float average = 0, average2 = 0;
                for (i = 0; i < windowWidth * windowHeight; i++)
                {
                    float temp0 = oneNeighbourhood[i];
                    average += temp0;
                    average2 += temp0 * temp0;
                }

                float average_local = average / (windowWidth * windowHeight);
                // Variance is computed as the mean of squares minus the squared mean. If float
                // rounding makes it slightly negative, Sqrt returns NaN, both tests below fail,
                // and the gain is 0.
                float computed_deviation = (float)Math.Sqrt((average2 / (windowWidth * windowHeight) -
                                                                average_local * average_local));

                float scaling_factor;
                // A deviation below SigmaS is replaced by SigmaS, which caps the gain for flat
                // windows at SigmaC * region mean / SigmaS.
                bool ShouldBeModified = (computed_deviation < parameterSigmaS);
                if (ShouldBeModified)
                {
                    scaling_factor = (float)(parameterSigmaC * total_average1 / parameterSigmaS);
                }
                else
                {
                    scaling_factor = computed_deviation > 0 ? (float)parameterSigmaC * total_average1 / computed_deviation : 0f;
                }
                // The centre pixel moves away from the window mean by the gain. With region mean
                // 128, SigmaC 0.5, window mean 100 and deviation 20, the gain is 3.2, so a pixel
                // of 110 becomes 132.
                float temp1 = scaling_factor * ((src.Data as byte[])[dstWidth * (y + y_center) + x_center + count++] - average_local) + average_local;

                dst_image[dstWidth * (y + y_center) + x_center + savecount] = temp1;
                savecount++;

                for (x = 0; x < len_x; x++)
                {

                    for (yyy = 0; yyy < windowHeight; yyy++)
                    {
                        for (xxx = 0; xxx < windowWidth; xxx++)
                        {
                            wdst_beg_i = xxx + yyy * windowWidth;
                            // Adding 1 to wdst_end_i gives the source index for the window whose
                            // top-left corner is at row y, column x + 1.
                            wdst_end_i = xxx + yyy * dstWidth + x + y * dstWidth;
                            oneNeighbourhood[wdst_beg_i] = (float)(src.Data as byte[])[wdst_end_i + 1];
                        }
                    }
                    average = 0;
                    average2 = 0;
                    for (i = 0; i < windowWidth * windowHeight; i++)
                    {

                        float temp0 = oneNeighbourhood[i];
                        average += temp0;
                        average2 = average2 + temp0 * temp0;
                    }
                    average_local = average / (windowWidth * windowHeight);
                    computed_deviation = (float)Math.Sqrt((double)(average2 / (windowWidth * windowHeight) - average_local * average_local));
                    if (computed_deviation < parameterSigmaS)
                    {
                        scaling_factor = (float)(parameterSigmaC * total_average1 / parameterSigmaS);
                    }
                    else
                    {
                        scaling_factor = computed_deviation > 0 ? (float)parameterSigmaC * total_average1 / computed_deviation : 0f;
                    }
                    temp1 = scaling_factor * ((src.Data as byte[])[dstWidth * (y + y_center) + x_center + count++] - average_local) + average_local;
                    dst_image[dstWidth * (y + y_center) + x_center + savecount] = temp1;
                    savecount++;

                }

                count = 0;
                savecount = 0;

            }

            // Every byte of src.Data is replaced, the copied border included, before the copy goes
            // back into the image.
            SanityArrayTest((int)intar.BitsPerChannel, src.Data as byte[], dst_image);

            /* Place the input image into the image data space */
            intar.UpdateAreaFrom(roi.Left, roi.Bottom, roi.Right, roi.Top, src);
        }
        /// <summary>
        /// Copies the top and bottom WH / 2 rows and the left and right WW / 2 columns unchanged,
        /// which is exactly the frame the filter loop never writes. A 5 × 5 window gives a 2-pixel
        /// frame.
        /// </summary>
        private static void CopyBorders(ImageGear.Core.ImGearDIB image, int WW, int WH, byte[] src_image, float[] dst_image, ImageGear.Core.IImGearRectangle rectangle)
        {
            int width = rectangle.Width;
            int height = rectangle.Height;
            int shiftx = WW / 2;
            int shifty = WH / 2;
            dst_image.Initialize();


            for (int y = 0; y < shifty; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int ptr = width * y + x;
                    dst_image[ptr] = src_image[ptr];
                    ptr = width * (height - shifty + y) + x;
                    dst_image[ptr] = src_image[ptr];
                }
            }


            for (int y = shifty; y < height - shifty; y++)
            {
                for (int x = 0; x < shiftx; x++)
                {
                    int ptr = width * y + x;
                    dst_image[ptr] = src_image[ptr];
                    ptr = width * y + (width - shiftx) + x;
                    dst_image[ptr] = src_image[ptr];
                }
            }
        }

        /// <summary>
        /// Clamps each float to the range 0 through 2^bitsPerChannel - 1 (255 for 8 bits) and
        /// stores it in array, where the byte cast drops the fraction: 132.7 becomes 132 and -3
        /// becomes 0. Arrays of different lengths are rejected with INVALID_IMAGE_DIMENSIONS.
        /// </summary>
        private static void SanityArrayTest(int bitsPerChannel, byte[] array, float[] value)
        {
            float max_value = (1 << bitsPerChannel) - 1;
            float min_value = 0;

            if (array.Length != value.Length)
            {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_IMAGE_DIMENSIONS);
            }

            for (int j = 0; j < value.Length; j++)
            {
                float temp = value[j];
                if (temp > max_value)
                {
                    temp = max_value;
                }
                else if (temp < min_value)
                {
                    temp = min_value;
                }
                array[j] = (byte)temp;
            }
        }

        /// <summary>
        /// Gives true only when the colour space is Gy, there is exactly one channel and the bit
        /// depth is 8; any single mismatch gives false.
        /// </summary>
        public static bool IsEightBitGrayscale(ImageGear.Core.ImGearDIB image)
        {
            ImageGear.Core.ImGearColorSpace cs = image.ColorSpace;
            int channels = image.ChannelCount;
            int depth = image.BitDepth;

            if (cs.Value != ImageGear.Core.ImGearColorSpaceIDs.Gy ||
                channels != 1 ||
                depth != 8)
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
