/*
 * Filters an image in place one row at a time, accumulating into the arrays in deleteLine.E, which
 * are fed from the single line loaded into addLine. The constructor passes size, the pixel element
 * type and the channel count to the F method of both OAE objects. Process primes the arrays, then
 * for each row from B to F it reads a row half the array count ahead and adds quarter-weighted
 * copies of it. It then writes the first array back to the image and calls I(0) and G on
 * deleteLine. AI builds the filter, runs it and returns the same image object.
 */
namespace A {
    using System;
    using ImageGear.Core;

    internal class JYD : RectangleFilterBase {

        // private data
        private ImGearDIB image;
        private int size = 0;

        private OAE deleteLine = null;
        private OAE addLine = null;

        public JYD(ImGearDIB image, int size, IImGearRectangle rectangle)
            : base(image, rectangle) {
            this.image = image;
            this.size = size;

            // get image info
            Type elementType = ((Annotations.Model.AlignedDib)image).ImageData.GetType().GetElementType();

            // create deleteting line
            this.deleteLine = new OAE();
            // The element type taken from the image's pixel array lets the line arrays match its
            // storage, which AddScaled later casts to typed arrays.
            this.deleteLine.F(C, size + 1, 0, elementType, image.ChannelCount);
            this.deleteLine.I();

            // create adding line
            this.addLine = new OAE();
            this.addLine.F(C, 1, this.deleteLine.E.Length / 2, elementType, image.ChannelCount);
        }

        // internal functions
        private void AddScaled(Array target, int targetIndex, Array source, int sourceIndex, int count) {
            // end index
            int end = targetIndex + count * this.image.ChannelCount;

            // Each element becomes target + source / 4 in fixed point, (t * 8192 + s * 2048) >>
            // 13; with t = 100 and s = 40 this is (819200 + 81920) >> 13 = 110. count is in
            // pixels, so end covers count * ChannelCount elements. Bit depths other than 8, 16 and
            // 32 leave the target unchanged.
            switch (this.image.BitsPerChannel) {
                case 8:
                    if (this.image.Signed) {
                        sbyte[] targetPixels = (sbyte[])target;
                        sbyte[] sourcePixels = (sbyte[])source;

                        while (targetIndex < end) {
                            targetPixels[targetIndex] = (sbyte)(((targetPixels[targetIndex] * 8192) + (sourcePixels[sourceIndex] * 2048)) >> 13);

                            targetIndex++;
                            sourceIndex++;
                        }
                    } else {
                        byte[] targetPixels = (byte[])target;
                        byte[] sourcePixels = (byte[])source;

                        while (targetIndex < end) {
                            targetPixels[targetIndex] = (byte)(((targetPixels[targetIndex] * 8192) + (sourcePixels[sourceIndex] * 2048)) >> 13);

                            targetIndex++;
                            sourceIndex++;
                        }
                    }
                    break;
                case 16:
                    if (this.image.Signed) {
                        short[] targetPixels = (short[])target;
                        short[] sourcePixels = (short[])source;

                        while (targetIndex < end) {
                            targetPixels[targetIndex] = (short)(((targetPixels[targetIndex] * 8192) + (sourcePixels[sourceIndex] * 2048)) >> 13);

                            targetIndex++;
                            sourceIndex++;
                        }
                    } else {
                        ushort[] targetPixels = (ushort[])target;
                        ushort[] sourcePixels = (ushort[])source;

                        while (targetIndex < end) {
                            targetPixels[targetIndex] = (ushort)(((targetPixels[targetIndex] * 8192) + (sourcePixels[sourceIndex] * 2048)) >> 13);

                            targetIndex++;
                            sourceIndex++;
                        }
                    }
                    break;
                case 32:
                    if (this.image.Signed) {
                        int[] targetPixels = (int[])target;
                        int[] sourcePixels = (int[])source;

                        while (targetIndex < end) {
                            // Widening to long keeps the products from overflowing before the
                            // shift; 8- and 16-bit operands already avoid this because C# promotes
                            // them to int.
                            targetPixels[targetIndex] = (int)(((((long)targetPixels[targetIndex]) * 8192) + ((long)sourcePixels[sourceIndex] * 2048)) >> 13);

                            targetIndex++;
                            sourceIndex++;
                        }
                    } else {
                        uint[] targetPixels = (uint[])target;
                        uint[] sourcePixels = (uint[])source;

                        while (targetIndex < end) {
                            targetPixels[targetIndex] = (uint)((((long)targetPixels[targetIndex] * 8192) + ((long)sourcePixels[sourceIndex] * 2048)) >> 13);

                            targetIndex++;
                            sourceIndex++;
                        }
                    }
                    break;
            }
        }

        private void Process() {
            // A size below 1 leaves the image untouched.
            if (size < 1)
                return;

            int line;
            int sourceLine;

            // prepare current output line
            ImGearPixelArray outputRow = image.GetRowCopy(A, 0, C);

            // number of lines
            int lineCount = deleteLine.E.Length;
            int channelCount = image.ChannelCount;

            // load the first half of lines we'll operate on and make copy of input line
            // calculate addition
            addLine.H(image, A, 0);
            // half is both where priming starts and how many rows ahead of the written row the
            // main loop reads.
            int half = deleteLine.E.Length / 2;

            // make sure we have enough src lines to initialize filter
            for (line = 0, sourceLine = half; line < lineCount - 1; line++, sourceLine++) {
                // Priming reads rows upward from half, wrapping back to row 0 once sourceLine
                // reaches lineCount, to fill the first lineCount - 1 arrays.
                if (sourceLine >= lineCount)
                    sourceLine = 0;

                // get new line
                addLine.H(image, A, sourceLine);

                AddScaled(deleteLine.E[line], 0, addLine.E[0], 0, C);
                // The second call reads the same loaded line starting size pixels further along,
                // so each array receives two horizontally offset quarter-weighted samples.
                AddScaled(deleteLine.E[line], 0, addLine.E[0], size * channelCount, C);
            }

            // work
            for (line = B; line <= F; line++) {
                // get new line
                if (line + half <= F) {
                    // Rows beyond F are not read; near the end the last loaded line is reused.
                    addLine.H(image, A, line + half);
                }

                // update current line
                AddScaled(deleteLine.E[0], 0, addLine.E[0], 0, C);
                AddScaled(deleteLine.E[0], 0, addLine.E[0], size * channelCount, C);

                // shift in new line
                AddScaled(deleteLine.E[lineCount - 1], 0, addLine.E[0], 0, C);
                AddScaled(deleteLine.E[lineCount - 1], 0, addLine.E[0], size * channelCount, C);

                // copy current line to output row
                Array.Copy(deleteLine.E[0], 0, outputRow.A, 0, C * image.ChannelCount);

                // update output image 
                image.UpdateRowFrom(A, line, outputRow);

                // shift original lines
                deleteLine.I(0);
                // I(0) and G are called only after the row has been written, so the output already
                // holds this row's additions.
                deleteLine.G();
            }
        }

        // static methods

        public static ImGearDIB AI(ImGearDIB image, int size, IImGearRectangle rectangle) {
            // create new class and process
            JYD filter = new JYD(image, size, rectangle);
            // Process writes into the image passed in, so that same instance is returned.
            filter.Process();

            // done
            return image;
        }
    }
}
