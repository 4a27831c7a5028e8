/*
 * Builds PDF pattern objects for gradient and content fills and attaches them to a colour
 * specification. B turns a linear or radial gradient with a list of stops into a shading. Its
 * colour function stitches together one two-sample function per pair of adjacent stops, each made
 * by CreateSampledFunction. C wraps such a shading in a pattern dictionary with an optional
 * matrix, and D builds a pattern dictionary from page content, its bounds and a matrix. E inspects
 * a pattern object, sets the colour space, and stores the result of C or D as the colour value.
 */
using System;
using ImageGear.Core;
using ImageGear.Formats.PDF;

namespace A {
    internal class WSC {
        /// <summary>
        /// Builds a stream holding start colour then end colour as 8-bit samples. Its dictionary
        /// gets a function type of 0, a domain of [domainStart, domainEnd], a six-entry range of
        /// (0, 1) pairs, a size of 2 and 8 bits per sample. The returned stream belongs to the
        /// caller.
        /// </summary>
        private static ImGearPDFBasStream CreateSampledFunction(EPC document, double domainStart, double domainEnd, int[] startColor, int[] endColor) {
            int index = 0;
            byte[] samples = new byte[8];
            // Reads only the first three entries of each colour array, so both need at least
            // three. The casts keep the low 8 bits, so 300 becomes 44 in an unchecked context.
            for (index = 0; index < 3; index++) {
                samples[index] = (byte)startColor[index];
                samples[index + 3] = (byte)endColor[index];
            }
            ImGearPDFBasStream function;
            using (ImGearPDFStream stream = new ImGearPDFStream(samples)) {
                function = new ImGearPDFBasStream(document, stream);
                ImGearPDFBasDict dict = function.Dict;
                using (ImGearPDFBasInt functionType = new ImGearPDFBasInt(document, false, 0)) {
                    dict.Put(new ImGearPDFAtom(CVC.B(26778)), functionType);
                }
                using (ImGearPDFBasArray domain = new ImGearPDFBasArray(document, false, 2)) {
                    domain.PutFixed(0, false, ImGearPDF.DoubleToFixed(domainStart));
                    domain.PutFixed(1, false, ImGearPDF.DoubleToFixed(domainEnd));
                    dict.Put(new ImGearPDFAtom(CVC.B(26803)), domain);
                }
                using (ImGearPDFBasArray range = new ImGearPDFBasArray(document, false, 6)) {
                    index = 0;
                    // Fills the slots in pairs, 0 and 1, then 2 and 3, then 4 and 5, giving 0, 1,
                    // 0, 1, 0, 1.
                    while (index < 6) {
                        range.PutFixed(index++, false, ImGearPDF.DoubleToFixed(0d));
                        range.PutFixed(index++, false, ImGearPDF.DoubleToFixed(1d));
                    }
                    dict.Put(new ImGearPDFAtom(CVC.B(26816)), range);
                }
                using (ImGearPDFBasArray size = new ImGearPDFBasArray(document, false, 1)) {
                    // Two samples per component: one for domainStart and one for domainEnd.
                    size.PutInt(0, false, 2);
                    dict.Put(new ImGearPDFAtom(CVC.B(26827)), size);
                }
                using (ImGearPDFBasInt bitsPerSample = new ImGearPDFBasInt(document, false, 8)) {
                    dict.Put(new ImGearPDFAtom(CVC.B(26836)), bitsPerSample);
                }
                // Records the length of the whole sample buffer.
                dict.PutInt(new ImGearPDFAtom(CVC.B(1)), false, samples.Length);
            }
            return function;
        }

        /// <summary>
        /// Requires gradient.B to hold at least two stops ordered by their A positions. The first
        /// and last stops bound the function, and each interior stop becomes a boundary between
        /// adjacent sub-functions. Any gradient that is not a VSC.DSC is read as a VSC.ESC. The
        /// result combines shadingDict with a matrix whose A and D are 0x10000 and whose other
        /// fields keep their defaults.
        /// </summary>
        public static ImGearPDEShading B(EPC document, VSC.CSC gradient) {
            int index = 0;
            ImGearPDEShading result = null;
            ImGearPDFBasDict shadingDict = new ImGearPDFBasDict(document, false, 0);
            try {
                ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix() {
                    A = 0x10000,
                    D = 0x10000
                };

                VSC.DSC linear = gradient as VSC.DSC;
                VSC.ESC radial;
                VSC.BSC previous;
                VSC.BSC current;
                {
                    // A linear gradient stores the integer 2 and four coordinates C, D, E and F.
                    // The radial branch stores 3 and six coordinates.
                    if (linear != null) {
                        using (ImGearPDFBasInt shadingType = new ImGearPDFBasInt(document, false, 2)) {
                            shadingDict.Put(new ImGearPDFAtom(CVC.B(26863)), shadingType);
                        }
                        using (ImGearPDFBasArray coords = new ImGearPDFBasArray(document, false, 4)) {
                            coords.PutFixed(0, false, ImGearPDF.DoubleToFixed((double)linear.C));
                            coords.PutFixed(1, false, ImGearPDF.DoubleToFixed((double)linear.D));
                            coords.PutFixed(2, false, ImGearPDF.DoubleToFixed((double)linear.E));
                            coords.PutFixed(3, false, ImGearPDF.DoubleToFixed((double)linear.F));
                            shadingDict.Put(new ImGearPDFAtom(CVC.B(26886)), coords);
                        }
                    }
                    else {
                        radial = gradient as VSC.ESC;
                        using (ImGearPDFBasInt shadingType = new ImGearPDFBasInt(document, false, 3)) {
                            shadingDict.Put(new ImGearPDFAtom(CVC.B(26863)), shadingType);
                        }
                        using (ImGearPDFBasArray coords = new ImGearPDFBasArray(document, false, 6)) {
                            coords.PutFixed(0, false, ImGearPDF.DoubleToFixed((double)radial.J));
                            coords.PutFixed(1, false, ImGearPDF.DoubleToFixed((double)radial.K));
                            coords.PutFixed(2, false, ImGearPDF.DoubleToFixed(0d));
                            coords.PutFixed(3, false, ImGearPDF.DoubleToFixed((double)radial.G));
                            coords.PutFixed(4, false, ImGearPDF.DoubleToFixed((double)radial.H));
                            coords.PutFixed(5, false, ImGearPDF.DoubleToFixed((double)radial.I));
                            shadingDict.Put(new ImGearPDFAtom(CVC.B(26886)), coords);
                        }
                    }
                    previous = gradient.B[0];
                    current = gradient.B[gradient.B.Count - 1];
                    using (ImGearPDFBasArray domain = new ImGearPDFBasArray(document, false, 2)) {
                        // The shading's domain is fixed at [0, 1], matching the stitching
                        // function's domain below, so stop positions are expected to lie in that
                        // range.
                        domain.PutFixed(0, false, ImGearPDF.DoubleToFixed(0d));
                        domain.PutFixed(1, false, ImGearPDF.DoubleToFixed(1d));
                        shadingDict.Put(new ImGearPDFAtom(CVC.B(26803)), domain);
                    }
                    using (ImGearPDFBasName colorSpace = new ImGearPDFBasName(document, false, new ImGearPDFAtom(CVC.B(886)))) {
                        shadingDict.Put(new ImGearPDFAtom(CVC.B(1190)), colorSpace);
                    }
                    using (ImGearPDFBasArray extend = new ImGearPDFBasArray(document, false, 2)) {
                        extend.PutBool(0, false, true);
                        extend.PutBool(1, false, true);
                        shadingDict.Put(new ImGearPDFAtom(CVC.B(26899)), extend);
                    }
                    using (ImGearPDFBasDict functionDict = new ImGearPDFBasDict(document, false, 0)) {
                        using (ImGearPDFBasInt functionType = new ImGearPDFBasInt(document, false, 3)) {
                            functionDict.Put(new ImGearPDFAtom(CVC.B(26778)), functionType);
                        }
                        using (ImGearPDFBasArray functionDomain = new ImGearPDFBasArray(document, false, 2)) {
                            functionDomain.PutFixed(0, false, ImGearPDF.DoubleToFixed(0d));
                            functionDomain.PutFixed(1, false, ImGearPDF.DoubleToFixed(1d));
                            functionDict.Put(new ImGearPDFAtom(CVC.B(26803)), functionDomain);
                        }
                        // Holds one bound per interior stop. Example: stops at 0, 0.4 and 1 give a
                        // single slot holding 0.4.
                        using (ImGearPDFBasArray bounds = new ImGearPDFBasArray(document, false, (uint)(gradient.B.Count - 2))) {
                            index = 1;
                            while (index < gradient.B.Count - 1) {
                                VSC.BSC stop = gradient.B[index];
                                bounds.PutFixed(index - 1, false, ImGearPDF.DoubleToFixed((double)stop.A));
                                index++;
                            }
                            functionDict.Put(new ImGearPDFAtom(CVC.B(26912)), bounds);
                        }

                        // Two entries per adjacent pair of stops. Stops at 0, 0.4 and 1 give four
                        // entries, 0, 0.4, 0.4, 1, so each sub-function receives its own stop
                        // interval unchanged.
                        int encodeCount = (gradient.B.Count - 1) * 2;
                        using (ImGearPDFBasArray encode = new ImGearPDFBasArray(document, false, (uint)encodeCount)) {
                            int position = 0;
                            index = 1;
                            while (index < gradient.B.Count) {
                                current = gradient.B[index];
                                encode.PutFixed(position++, false, ImGearPDF.DoubleToFixed((double)previous.A));
                                encode.PutFixed(position++, false, ImGearPDF.DoubleToFixed((double)current.A));
                                previous = current;
                                index++;
                            }
                            functionDict.Put(new ImGearPDFAtom(CVC.B(26925)), encode);
                        }
                        // Resets previous to the first stop, since the encode loop above left it
                        // pointing at the last one.
                        previous = gradient.B[0];
                        current = gradient.B[gradient.B.Count - 1];
                        // One sampled function per adjacent pair, blending the two stops' colours
                        // (B.A of each) across the interval between their positions. Stops at 0,
                        // 0.4 and 1 yield functions over [0, 0.4] and [0.4, 1].
                        using (ImGearPDFBasArray functions = new ImGearPDFBasArray(document, false, (uint)(gradient.B.Count - 1))) {
                            index = 1;
                            while (index < gradient.B.Count) {
                                current = gradient.B[index];
                                using (ImGearPDFBasStream function = WSC.CreateSampledFunction(document, (double)previous.A, (double)current.A, previous.B.A, current.B.A)) {
                                    functions.Put(index - 1, function);
                                }
                                previous = current;
                                index++;
                            }
                            functionDict.Put(new ImGearPDFAtom(CVC.B(26938)), functions);
                        }
                        shadingDict.Put(new ImGearPDFAtom(CVC.B(26957)), functionDict);
                    }
                    // The shading is built from shadingDict before the finally block disposes that
                    // dictionary.
                    result = new ImGearPDEShading(shadingDict, matrix);
                }
            }
            finally {
                if (shadingDict != null) {
                    ((IDisposable)shadingDict).Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Wraps an existing shading in a pattern dictionary holding a name, the integer 2 and the
        /// object returned by FJ. A six-entry matrix is added only when matrix is non-null.
        /// </summary>
        public static WOC C(EPC document, VSC.FSC matrix, ImGearPDEShading shading) {
            WOC pattern = null;
            using (ImGearPDFBasDict patternDict = new ImGearPDFBasDict(document, false, 0)) {
                patternDict.PutName(new ImGearPDFAtom(CVC.B(3015)), false, new ImGearPDFAtom(CVC.B(26974)));
                patternDict.PutInt(new ImGearPDFAtom(CVC.B(26989)), false, 2);
                using (ImGearPDFBasObj shadingObj = shading.FJ()) {
                    patternDict.Put(new ImGearPDFAtom(CVC.B(27012)), shadingObj);
                }
                if (matrix != null) {
                    using (ImGearPDFBasArray matrixArray = new ImGearPDFBasArray(document, false, 6)) {
                        // Entries are read as [0,0], [1,0], [0,1], [1,1], [2,0], [2,1], so the
                        // third row of matrix.A supplies the last two numbers.
                        matrixArray.PutFixed(0, false, ImGearPDF.DoubleToFixed((double)matrix.A[0, 0]));
                        matrixArray.PutFixed(1, false, ImGearPDF.DoubleToFixed((double)matrix.A[1, 0]));
                        matrixArray.PutFixed(2, false, ImGearPDF.DoubleToFixed((double)matrix.A[0, 1]));
                        matrixArray.PutFixed(3, false, ImGearPDF.DoubleToFixed((double)matrix.A[1, 1]));
                        matrixArray.PutFixed(4, false, ImGearPDF.DoubleToFixed((double)matrix.A[2, 0]));
                        matrixArray.PutFixed(5, false, ImGearPDF.DoubleToFixed((double)matrix.A[2, 1]));
                        patternDict.Put(new ImGearPDFAtom(CVC.B(5274)), matrixArray);
                    }
                }
                // The WOC is created inside the using, before patternDict is disposed.
                pattern = new WOC(patternDict);
            }
            return pattern;
        }

        public static WOC D(EPC document, VSC.FSC matrix, ImGearDoubleRectangle bounds, ImGearDoublePoint origin, ImGearPDEContent content) {
            ImGearPDFBasDict patternDict = null;
            ImGearPDFBasDict resources = null;
            WOC pattern = null;
            try {
                // content.ON supplies both dictionaries by ref. The finally block disposes them
                // even if a later step throws.
                content.ON(document, ref patternDict, ref resources);
                VSC.FSC patternMatrix;
                using (ImGearPDFBasArray bbox = new ImGearPDFBasArray(document, false, 4)) {
                    // The box starts at zero and spans the bounds' width and height. A 120 by 40
                    // rectangle gives 0, 0, 120, 40 whatever its Left and Top.
                    bbox.PutFixed(0, false, 0);
                    bbox.PutFixed(1, false, 0);
                    bbox.PutFixed(2, false, ImGearPDF.DoubleToFixed((double)bounds.Width));
                    bbox.PutFixed(3, false, ImGearPDF.DoubleToFixed((double)bounds.Height));
                    patternDict.Put(new ImGearPDFAtom(CVC.B(3039)), bbox);
                }
                patternDict.PutName(new ImGearPDFAtom(CVC.B(3015)), false, new ImGearPDFAtom(CVC.B(26974)));
                // Writes 1, 1 and 2 under three keys, where C writes 2 under the first of them.
                patternDict.PutInt(new ImGearPDFAtom(CVC.B(26989)), false, 1);
                patternDict.PutInt(new ImGearPDFAtom(CVC.B(27027)), false, 1);
                patternDict.PutInt(new ImGearPDFAtom(CVC.B(27046)), false, 2);
                // The bounds' Left and Top go into VSC.FSC.E together with the caller's matrix.
                // The box above is anchored at zero, so the bounds' position reaches the pattern
                // only through this derived matrix.
                patternMatrix = VSC.FSC.E(matrix, (double)bounds.Left, (double)bounds.Top);
                using (ImGearPDFBasArray matrixArray = new ImGearPDFBasArray(document, false, 6)) {
                    matrixArray.PutFixed(0, false, ImGearPDF.DoubleToFixed((double)patternMatrix.A[0, 0]));
                    matrixArray.PutFixed(1, false, ImGearPDF.DoubleToFixed((double)patternMatrix.A[1, 0]));
                    matrixArray.PutFixed(2, false, ImGearPDF.DoubleToFixed((double)patternMatrix.A[0, 1]));
                    matrixArray.PutFixed(3, false, ImGearPDF.DoubleToFixed((double)patternMatrix.A[1, 1]));
                    matrixArray.PutFixed(4, false, ImGearPDF.DoubleToFixed((double)patternMatrix.A[2, 0]));
                    matrixArray.PutFixed(5, false, ImGearPDF.DoubleToFixed((double)patternMatrix.A[2, 1]));
                    patternDict.Put(new ImGearPDFAtom(CVC.B(5274)), matrixArray);
                }
                // The same width and height used for the box are written again as two fixed
                // values.
                patternDict.PutFixed(new ImGearPDFAtom(CVC.B(27067)), false, ImGearPDF.DoubleToFixed((double)bounds.Width));
                patternDict.PutFixed(new ImGearPDFAtom(CVC.B(27078)), false, ImGearPDF.DoubleToFixed((double)bounds.Height));
                patternDict.Put(new ImGearPDFAtom(CVC.B(27089)), resources);
                pattern = new WOC(patternDict);
            }
            finally {
                if (patternDict != null) {
                    ((IDisposable)patternDict).Dispose();
                }
                if (resources != null) {
                    ((IDisposable)resources).Dispose();
                }
            }
            return pattern;
        }

        /// <summary>
        /// Does nothing when patternObject is null or is neither content nor a shading. Otherwise
        /// it sets colorSpec's space and stores the pattern built by D for content, or by C for a
        /// shading, as its value.
        /// </summary>
        public static void E(EPC document, ImGearPDEColorSpec colorSpec, VSC.FSC matrix, ImGearDoubleRectangle bounds, ImGearDoublePoint origin, ImGearPDEObject patternObject) {
            if (patternObject != null) {
                ImGearPDEContent content = patternObject as ImGearPDEContent;
                ImGearPDEShading shading = patternObject as ImGearPDEShading;
                if (content != null || shading != null) {
                    // The colour space is named with the same atom that C and D write as a name.
                    // The LRC is disposed once the space has been constructed.
                    using (LRC colorData = new LRC(CVC.B(886))) {
                        colorSpec.Space = new ImGearPDEColorSpace(new ImGearPDFAtom(CVC.B(26974)), colorData);
                    }
                    // Content takes the D path and returns early, so only the shading case reaches
                    // C.
                    if (content != null) {
                        colorSpec.Value.ColorObj = WSC.D(document, matrix, bounds, origin, content);
                        return;
                    }
                    colorSpec.Value.ColorObj = WSC.C(document, matrix, shading);
                }
            }
        }
    }
}
