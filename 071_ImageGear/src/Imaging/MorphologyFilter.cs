/*
 * Smooths an 8-bit, single-channel grayscale area by nudging pixel values one level at a time
 * toward their neighbours. ApplyMorphology copies the area into a buffer with a one-pixel zero
 * border, runs the requested number of passes, and writes the buffer back into the same image.
 * Each pass works along four directions, and each direction does two raising and two lowering
 * steps that go from one buffer to the other and back. The static bit and byte sizes are set at
 * the start of every ApplyMorphology call, and the helpers rely on them being set.
 */
namespace Imaging {
    using ImageGear.Core;
    using System;

    internal class MorphologyFilter
    {
        /// <summary>
        /// bytes per pixel in image
        /// </summary>
        private static int bytesPerPixel;

        /// <summary>
        /// bits per pixel in image
        /// </summary>
        private static int bitsPerPixel;

        /// <summary>
        /// A null or empty rect selects the whole image. A times of 0 or less runs no passes, but
        /// the area is still copied out and written back.
        /// </summary>
        public static ImGearDIB ApplyMorphology(ImGearDIB image, int times, IImGearRectangle rect)
        {
            if (!IsEightBitGrayscale(image))
            {
                ImGearException.ThrowError(ImGearErrorCodes.REQUIRE_8BIT_GRAYSCALE_1CHANNEL);
            }
            bytesPerPixel = 0x01;
            bitsPerPixel = 8;
            ImGearRectangle area = RectangleHelper.ResolveRectangle(image, rect);
            int width = area.Width;
            int height = area.Height;
            Array smooth = null;
            Array image2 = null;
            if (bitsPerPixel == 8)
            {
                // Each buffer is (width+2) by (height+2), so that every interior pixel has
                // neighbours to read; the border cells are never written and stay 0.
                smooth = new byte[((width + 2) * (height + 2)) * bytesPerPixel];
                image2 = new byte[((width + 2) * (height + 2)) * bytesPerPixel];
            }
            Array.Clear(smooth, 0, smooth.Length);
            Array.Clear(image2, 0, image2.Length);
            CopyToBuffer(image, smooth, area);
            for (int i = 0; i < times; i++)
            {
                SmoothPass(smooth, image2, width, height);
            }
            CopyFromBuffer(image, smooth, area);
            return image;
        }

        private static void CopyToBuffer(ImGearDIB image, Array smooth, IImGearRectangle rect)
        {
            int width = rect.Width + 2;
            int height = rect.Height + 2;
            int index = 0;
            // The area's pixels are read in row order, width values per row, matching the interior
            // loop below.
            ImGearPixelArray pixelArray = image.GetAreaCopy(rect.Left, rect.Bottom, rect.Right, rect.Top);
            if (bitsPerPixel == 8)
            {
                byte[] numArray = (byte[]) smooth;
                // Rows and columns 1 to size-2 are the interior; the outer ring is the zero
                // border.
                for (int i = 1; i < (height - 1); i++)
                {
                    for (int j = 1; j < (width - 1); j++)
                    {
                        numArray[(i * width) + j] = (byte) pixelArray.Data.GetValue(index++);
                    }
                }
            }
        }

        private static void CopyFromBuffer(ImGearDIB image, Array smooth, IImGearRectangle rect)
        {
            int width = rect.Width;
            int height = rect.Height;
            int index = 0;
            // Sized for the area itself; the widths grow by 2 only afterwards, to address the
            // padded buffer.
            ImGearPixelArray pixelArray = new ImGearPixelArray(width * height, 1, 8);
            width += 2;
            height += 2;
            if (bitsPerPixel == 8)
            {
                byte[] numArray = (byte[]) smooth;
                for (int i = 1; i < (height - 1); i++)
                {
                    for (int j = 1; j < (width - 1); j++)
                    {
                        pixelArray.Data.SetValue(numArray[(i * width) + j], index++);
                    }
                }
            }
            image.UpdateAreaFrom(rect.Left, rect.Bottom, rect.Right, rect.Top, pixelArray);
        }

        private static void SmoothPass(Array image, Array work, int width, int height)
        {
            SmoothDirection(image, work, width, height, 1, 0);
            SmoothDirection(image, work, width, height, 0, 1);
            SmoothDirection(image, work, width, height, 1, 1);
            SmoothDirection(image, work, width, height, 1, -1);
        }

        /// <summary>
        /// Each step compares a pixel with the neighbour on one side only, so running it with the
        /// direction and with its negation compares the pixel with both neighbours along the line.
        /// </summary>
        private static void SmoothDirection(Array image, Array work, int width, int height, int dx, int dy)
        {
            Raise(image, work, width, height, dx, dy);
            Raise(image, work, width, height, -dx, -dy);
            Lower(image, work, width, height, -dx, -dy);
            Lower(image, work, width, height, dx, dy);
        }

        private static void Raise(Array image, Array work, int width, int height, int dx, int dy)
        {
            // Index of padded row 1, column 1, the first interior pixel; offset moves dx whole
            // padded rows and dy columns, so (1,0), (0,1), (1,1) and (1,-1) are vertical,
            // horizontal and the two diagonals.
            int start = width + 2 + 1;
            int offset = dx * (width + 2) + dy;
            if (bitsPerPixel == 8)
            {
                byte[] source = (byte[]) image;
                byte[] target = (byte[]) work;
                int sourcePos = start;
                int targetPos = start;
                int neighbourPos = sourcePos - offset;
                int backPos = targetPos - offset;
                int forwardPos = targetPos + offset;
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        byte value = source[sourcePos];
                        // Phase one: raise by 1 when the neighbour at -offset is at least 2
                        // higher. The test is done in int, so it cannot hold for values above 253
                        // and the byte never wraps.
                        if (source[neighbourPos] >= value + 2)
                        {
                            value++;
                        }
                        target[targetPos] = value;
                        targetPos++;
                        sourcePos++;
                        neighbourPos++;
                    }
                    // Skips the right border of this row and the left border of the next.
                    sourcePos += 2;
                    targetPos += 2;
                    neighbourPos += 2;
                }
                // Phase two reads the phase-one result in work and writes back to image, so
                // neither phase sees its own updates. backPos and forwardPos still hold their
                // start positions, since phase one does not move them.
                sourcePos = start;
                targetPos = start;
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        byte value = target[targetPos];
                        // Raise by 1 when the forward neighbour is not lower and the back
                        // neighbour is strictly higher; value is then at most 254, so the result
                        // stays within a byte.
                        if (target[forwardPos] >= value && target[backPos] > value)
                        {
                            value++;
                        }
                        source[sourcePos] = value;
                        sourcePos++;
                        targetPos++;
                        backPos++;
                        forwardPos++;
                    }
                    sourcePos += 2;
                    targetPos += 2;
                    forwardPos += 2;
                    backPos += 2;
                }
            }
        }

        /// <summary>
        /// Counterpart of Raise with the same two phases, lowering by 1 instead of raising.
        /// </summary>
        private static void Lower(Array image, Array work, int width, int height, int dx, int dy)
        {
            int start = width + 2 + 1;
            int offset = dx * (width + 2) + dy;
            if (bitsPerPixel == 8)
            {
                byte[] source = (byte[]) image;
                byte[] target = (byte[]) work;
                int sourcePos = start;
                int targetPos = start;
                int neighbourPos = sourcePos - offset;
                int backPos = targetPos - offset;
                int forwardPos = targetPos + offset;
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        byte value = source[sourcePos];
                        // value - 2 is computed as an int, so values 0 and 1 never pass this test
                        // and the byte never wraps below zero.
                        if (source[neighbourPos] <= value - 2)
                        {
                            value--;
                        }
                        target[targetPos] = value;
                        targetPos++;
                        sourcePos++;
                        neighbourPos++;
                    }
                    sourcePos += 2;
                    targetPos += 2;
                    neighbourPos += 2;
                }
                sourcePos = start;
                targetPos = start;
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        byte value = target[targetPos];
                        // Lowered only when the back neighbour is strictly lower, so value is at
                        // least 1 here.
                        if (target[forwardPos] <= value && target[backPos] < value)
                        {
                            value--;
                        }
                        source[sourcePos] = value;
                        sourcePos++;
                        targetPos++;
                        backPos++;
                        forwardPos++;
                    }
                    sourcePos += 2;
                    targetPos += 2;
                    forwardPos += 2;
                    backPos += 2;
                }
            }
        }

        public static bool IsEightBitGrayscale(ImGearDIB image)
        {
            ImGearColorSpace colorSpace = image.ColorSpace;
            int chanCount = image.ChannelCount;
            int bitDepth = image.BitDepth;
            // Requires exactly one channel, 8 bits and the Gy color space; anything else fails.
            if (((colorSpace.Value != ImGearColorSpaceIDs.Gy) || (chanCount != 0x01)) || (bitDepth != 8))
            {
                return false;
            }
            return true;
        }
    }
}
