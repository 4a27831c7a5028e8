/*
 * Reduces speckle in an 8-bit single-channel grayscale region by nudging pixel values one step at
 * a time toward their neighbours. C checks the format with J, copies the region into a
 * zero-bordered buffer, runs Filter the requested number of times and writes the interior back.
 * Filter runs CheckDirection for the vertical, horizontal and two diagonal directions. Each
 * CheckDirection raises pixels darker than their neighbours along that line, then lowers pixels
 * that are brighter, using a second buffer so each pass compares against values from the previous
 * pass. The static fields carry the format to the helpers and are set in C before any helper reads
 * them.
 */
namespace A {
    using System;
    using ImageGear.Core;

    internal class RYD {
        private static int channels;
        private static int bitsPerChannel;

        public static ImGearDIB C(ImGearDIB image, int iterations, IImGearRectangle rectangle) {
            // Formats other than 8-bit single-channel grayscale are reported through
            // ImGearException.ThrowError with UnsupportedColorSpace.
            if (!J(image)) {
                ImGearException.ThrowError(ImGearErrorCodes.UnsupportedColorSpace);
            }

            // The helpers only handle a depth of 8, so these values select that path.
            RYD.channels = 1;
            RYD.bitsPerChannel = 8;

            // work region
            ImGearRectangle region = Imaging.RectangleHelper.ResolveRectangle(image, rectangle);
            int width = region.Width;
            int height = region.Height;

            // temp. buffers
            Array buffer = null;
            Array tempBuffer = null;
            int depth = RYD.bitsPerChannel;

            if (depth == 8) {
                // One extra pixel on each side gives every interior pixel eight neighbours; the
                // cleared border stays 0 because no pass writes to it, so edge pixels see dark
                // neighbours.
                buffer = new byte[(((width + 2) * (height + 2)) * RYD.channels)];
                tempBuffer = new byte[(((width + 2) * (height + 2)) * RYD.channels)];
            }

            Array.Clear(buffer, 0, buffer.Length);
            Array.Clear(tempBuffer, 0, tempBuffer.Length);

            // copy region
            CopyToBuffer(image, buffer, region);

            // update iterations
            for (int i = 0; i < iterations; i++) {
                // With zero iterations the region is copied out and written back unchanged.
                Filter(buffer, tempBuffer, width, height);
            }

            // update source image
            UpdateFromBuffer(image, buffer, region);

            return image;
        }

        // Copies input region to temporary buffer
        private static void CopyToBuffer(ImGearDIB image, Array buffer, IImGearRectangle region) {
            // inner bounds
            int stride = region.Width + 2;
            int rows = region.Height + 2;
            int index = 0;

            // make temporary copy of the source pixels
            ImGearPixelArray pixels = image.GetAreaCopy((int)region.Left, (int)region.Bottom, (int)region.Right, (int)region.Top);
            int depth = RYD.bitsPerChannel;

            if (depth == 8) {
                byte[] bytes = (byte[])buffer;
                // Values fill the interior row by row, skipping the one-pixel border, in the order
                // the area copy holds them.
                for (int y = 1; y < rows - 1; y++) {
                    for (int x = 1; x < stride - 1; x++) {
                        bytes[y * stride + x] = (byte)pixels.A.GetValue(index++);
                    }
                }
            }
        }

        // Updates input region
        private static void UpdateFromBuffer(ImGearDIB image, Array buffer, IImGearRectangle region) {
            // inner bounds
            int stride = (int)region.Width;
            int rows = (int)region.Height;
            int index = 0;

            // temporary buffer
            ImGearPixelArray pixels = new ImGearPixelArray(stride * rows, 1, 8);

            // continue
            stride += 2;
            // stride and rows grow by 2 only after the pixel array has been sized from the
            // interior, so it holds width * height values while the loop below walks the padded
            // buffer.
            rows += 2;

            int depth = RYD.bitsPerChannel;

            if (depth == 8) {
                byte[] bytes = (byte[])buffer;
                for (int y = 1; y < rows - 1; y++) {
                    for (int x = 1; x < stride - 1; x++) {
                        pixels.A.SetValue(bytes[y * stride + x], index++);
                    }
                }
            }

            // update pixels
            image.UpdateAreaFrom((int)region.Left, (int)region.Bottom, (int)region.Right, (int)region.Top, pixels);
        }

        // 3x3 cross filter
        private static void Filter(Array buffer, Array tempBuffer, int width, int height) {
            // Arguments are (dy, dx): vertical, horizontal, then the two diagonals.
            CheckDirection(buffer, tempBuffer, width, height, 1, 0);
            CheckDirection(buffer, tempBuffer, width, height, 0, 1);
            CheckDirection(buffer, tempBuffer, width, height, 1, 1);
            CheckDirection(buffer, tempBuffer, width, height, 1, -1);
        }

        // perform 5x1 check
        private static void CheckDirection(Array buffer, Array tempBuffer, int width, int height, int dy, int dx) {
            // Both neighbours on the line get a raising pass and then a lowering pass, with the
            // order of the lowering passes reversed.
            CheckMaximum(buffer, tempBuffer, width, height, dy, dx);
            CheckMaximum(buffer, tempBuffer, width, height, -dy, -dx);
            CheckMinimum(buffer, tempBuffer, width, height, -dy, -dx);
            CheckMinimum(buffer, tempBuffer, width, height, dy, dx);
        }

        // perform one 5x1 check for local maximum
        private static void CheckMaximum(Array buffer, Array tempBuffer, int width, int height, int dy, int dx) {
            int row, column;
            // start is interior pixel (1, 1) of the padded buffer; forwardOffset steps one
            // neighbour along the direction, so width 10 and (dy, dx) = (1, -1) give 1 * 12 - 1 =
            // 11.
            int start = width + 2 + 1;
            int backOffset;

            int forwardOffset = dy * (width + 2) + dx;
            backOffset = -forwardOffset;

            int sourceStart, targetStart, backStart;
            byte value;
            int source, target, back, targetBack, targetForward;
            int depth = RYD.bitsPerChannel;

            if (depth == 8) {
                byte[] pixels = (byte[])buffer;
                byte[] tempPixels = (byte[])tempBuffer;

                source = start;
                target = start;
                back = source + backOffset;
                targetBack = target + backOffset;
                targetForward = target + forwardOffset;
                sourceStart = source;
                backStart = back;
                targetStart = target;

                for (row = 0; row < height; row++) {

                    for (column = 0; column < width; column++) {
                        value = pixels[source];
                        // A pixel at least 2 below its back neighbour is raised by 1; the
                        // condition means value is at most 253, so the byte never wraps.
                        if (pixels[back] >= (value + 2))
                            value++;

                        tempPixels[target] = value;

                        target++;
                        source++;
                        back++;
                    }

                    // point to start of next source / dest rows
                    source += 2;
                    target += 2;
                    back += 2;
                }

                // The second pass reads only tempBuffer, so comparisons use first-pass values for
                // all neighbours rather than values already rewritten in this pass.
                source = sourceStart;
                target = targetStart;
                back = backStart;

                for (row = 0; row < height; row++) {
                    for (column = 0; column < width; column++) {
                        value = tempPixels[target];
                        // Raised again when the forward neighbour is not lower and the back
                        // neighbour is strictly higher; back > value keeps value at most 254.
                        if (tempPixels[targetForward] >= value && tempPixels[targetBack] > value)
                            value++;

                        pixels[source] = value;

                        source++;
                        target++;
                        targetBack++;
                        targetForward++;
                    }

                    // point to start of next source and dest rows
                    source += 2;
                    target += 2;
                    targetForward += 2;
                    targetBack += 2;
                }
            }
        }

        // perform one 5x1 check for local minimum
        private static void CheckMinimum(Array buffer, Array tempBuffer, int width, int height, int dy, int dx) {
            int row, column;
            int start = width + 2 + 1;
            int backOffset;

            int forwardOffset = dy * (width + 2) + dx;
            backOffset = -forwardOffset;

            int sourceStart, targetStart, backStart;
            byte value;
            int source, target, back, targetBack, targetForward;
            int depth = RYD.bitsPerChannel;

            if (depth == 8) {
                byte[] pixels = (byte[])buffer;
                byte[] tempPixels = (byte[])tempBuffer;

                source = start;
                target = start;
                back = source + backOffset;
                targetBack = target + backOffset;
                targetForward = target + forwardOffset;
                sourceStart = source;
                backStart = back;
                targetStart = target;

                for (row = 0; row < height; row++) {

                    for (column = 0; column < width; column++) {
                        value = pixels[source];
                        // Mirror of the raising pass: a pixel at least 2 above its back neighbour
                        // is lowered by 1, and value is then at least 2, so the byte never wraps
                        // below 0.
                        if (pixels[back] <= (value - 2))
                            value--;

                        tempPixels[target] = value;

                        target++;
                        source++;
                        back++;
                    }

                    // point to start of next source / dest rows
                    source += 2;
                    target += 2;
                    back += 2;
                }

                source = sourceStart;
                target = targetStart;
                back = backStart;

                for (row = 0; row < height; row++) {
                    for (column = 0; column < width; column++) {
                        value = tempPixels[target];
                        // Lowered when the forward neighbour is not higher and the back neighbour
                        // is strictly lower; that keeps value at least 1 before the decrement.
                        if (tempPixels[targetForward] <= value && tempPixels[targetBack] < value)
                            value--;

                        pixels[source] = value;

                        source++;
                        target++;
                        targetBack++;
                        targetForward++;
                    }

                    // point to start of next source and dest rows
                    source += 2;
                    target += 2;
                    targetForward += 2;
                    targetBack += 2;
                }
            }
        }

        // is color space supported
        public static bool J(ImGearDIB image) {
            ImGearColorSpace colorSpace = image.ColorSpace;
            int channelCount = image.ChannelCount;
            int bitDepth = image.BitDepth;

            // Only grayscale with exactly one channel at 8 bits passes.
            if ((colorSpace.Value != ImGearColorSpaceIDs.Grayscale) ||
                (channelCount != 1) || (bitDepth != 8)) {
                return false;
            }

            return true;
        }
    }
}
