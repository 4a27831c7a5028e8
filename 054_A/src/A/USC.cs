/*
 * Builds ImageGear PDF objects that paint gradients and patterns: axial and radial shadings,
 * shading patterns, tiling patterns, and a Pattern color setting on a color spec. The shading
 * builder turns a gradient's stops into a stitching function made of one sampled function per
 * adjacent pair of stops, each produced by the private stream builder. A shading built this way
 * can be passed to the shading-pattern overload. The last overload checks the pattern object's
 * type, calls the tiling or the shading overload, and stores the result on the color spec. Each
 * builder creates temporary PDF objects in using blocks and puts them into a dictionary before
 * their local handles are disposed; all members are static and share no state.
 */
using System;
using ImageGear.Core;
using ImageGear.Formats.Vector;
using ImageGear.Formats.PDF;

namespace A
{
    /// <summary>
    /// Holds only static builders; instances carry no state and the constructor does nothing.
    /// </summary>
    internal class USC
    {
        // Class constructors

        //! constructor
        public USC()
        {
            return;
        }

        // Class members
        private static ImGearPDFBasStream function(CPC pdfctlr, double x, double y, int[] arr1, int[] arr2)
        {
            // Eight bytes of sample data: bytes 0 to 2 take the first color's three values and
            // bytes 3 to 5 the second's, each int cut to its low byte by the cast; bytes 6 and 7
            // stay zero. arr1 and arr2 need at least three entries.
            byte[] array = new byte[8];
            for (int i = 0; i < 3; i++)
            {
                array[i] = (byte)arr1[i];
                array[i + 3] = (byte)arr2[i];
            }

            ImGearPDFBasStream result;
            // The result stream is built while data is still open; data is disposed when the block
            // ends, after every key has been set.
            using (ImGearPDFStream data = new ImGearPDFStream(array))
            {
                result = new ImGearPDFBasStream(pdfctlr, data);
                ImGearPDFBasDict dict = result.Dict;
                // FunctionType 0 makes this a sampled function, so the bytes above are read as a
                // table of samples.
                using (ImGearPDFBasInt tempInt = new ImGearPDFBasInt(pdfctlr, false, 0))
                {
                    ImGearPDFAtom key = new ImGearPDFAtom("FunctionType");
                    dict.Put(key, tempInt);
                }

                using (ImGearPDFBasArray tempArr = new ImGearPDFBasArray(pdfctlr, false, 2u))
                {
                    // Domain [x, y] is the stretch of the gradient this function covers, in the
                    // same units as the stop positions the caller passes.
                    tempArr.PutFixed(0, false, ImGearPDF.DoubleToFixed(x));
                    tempArr.PutFixed(1, false, ImGearPDF.DoubleToFixed(y));
                    ImGearPDFAtom key = new ImGearPDFAtom("Domain");
                    dict.Put(key, tempArr);
                }

                using (ImGearPDFBasArray tempArr = new ImGearPDFBasArray(pdfctlr, false, 6u))
                {
                    // Each pass writes two entries because i is also incremented inside the body,
                    // so the loop runs three times and yields [0 1 0 1 0 1]: three outputs, one
                    // per RGB component, each bounded to 0..1.
                    for (int i = 0; i < 6; i++)
                    {
                        tempArr.PutFixed(i++, false, ImGearPDF.DoubleToFixed(0.0));
                        tempArr.PutFixed(i, false, ImGearPDF.DoubleToFixed(1.0));
                    }

                    ImGearPDFAtom key = new ImGearPDFAtom("Range");
                    dict.Put(key, tempArr);
                }

                // Size [2] with one input means two samples of three 8-bit values, so the first
                // six bytes form the table; a reader interpolates from the arr1 color at x to the
                // arr2 color at y.
                using (ImGearPDFBasArray tempArr = new ImGearPDFBasArray(pdfctlr, false, 1u))
                {
                    tempArr.PutInt(0, false, 2);
                    ImGearPDFAtom key = new ImGearPDFAtom("Size");
                    dict.Put(key, tempArr);
                }

                using (ImGearPDFBasInt tempInt = new ImGearPDFBasInt(pdfctlr, false, 8))
                {
                    ImGearPDFAtom key = new ImGearPDFAtom("BitsPerSample");
                    dict.Put(key, tempInt);
                }

                ImGearPDFAtom key2 = new ImGearPDFAtom("Length");
                dict.PutInt(key2, false, array.Length);
            }

            // The caller owns the returned stream; the shading builder disposes it right after
            // putting it into the Functions array.
            return result;
        }

        // Class members
        //! GetObject
        public static ImGearPDEShading GetObject(CPC pdfctlr, TSC.ASC gradient)
        {
            // gradient.B is the list of stops: each stop's A is written as a position in Bounds,
            // Encode and the sampled Domains, and its B.A supplies the three color values.
            ImGearPDEShading result = null;
            using (ImGearPDFBasDict tempDict = new ImGearPDFBasDict(pdfctlr, false, 0u))
            {
                ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix();
                // Sets the diagonal to 1.0 in 16.16 fixed point; the other entries keep whatever
                // the constructor gives them.
                matrix.A = (matrix.D = 65536);
                // A TSC.BSC becomes an axial shading (type 2) whose Coords [C D E F] are the start
                // point followed by the end point.
                if (gradient is TSC.BSC)
                {
                    TSC.BSC linear = gradient as TSC.BSC;
                    using (ImGearPDFBasInt tempInt = new ImGearPDFBasInt(pdfctlr, false, 2))
                    {
                        ImGearPDFAtom key = new ImGearPDFAtom("ShadingType");
                        tempDict.Put(key, tempInt);
                    }

                    using (ImGearPDFBasArray tempArr = new ImGearPDFBasArray(pdfctlr, false, 4u))
                    {
                        tempArr.PutFixed(0, false, ImGearPDF.DoubleToFixed(linear.C));
                        tempArr.PutFixed(1, false, ImGearPDF.DoubleToFixed(linear.D));
                        tempArr.PutFixed(2, false, ImGearPDF.DoubleToFixed(linear.E));
                        tempArr.PutFixed(3, false, ImGearPDF.DoubleToFixed(linear.F));
                        ImGearPDFAtom key = new ImGearPDFAtom("Coords");
                        tempDict.Put(key, tempArr);
                    }
                }
                else
                {
                    // Every other gradient is read as a TSC.CSC, so callers must pass one of the
                    // two types. It becomes a radial shading (type 3) with Coords [J K 0 G H I]: a
                    // start circle at (J, K) with radius 0 and an end circle at (G, H) with radius
                    // I.
                    TSC.CSC radial = gradient as TSC.CSC;
                    using (ImGearPDFBasInt tempInt = new ImGearPDFBasInt(pdfctlr, false, 3))
                    {
                        ImGearPDFAtom key = new ImGearPDFAtom("ShadingType");
                        tempDict.Put(key, tempInt);
                    }

                    using (ImGearPDFBasArray tempArr = new ImGearPDFBasArray(pdfctlr, false, 6u))
                    {
                        tempArr.PutFixed(0, false, ImGearPDF.DoubleToFixed(radial.J));
                        tempArr.PutFixed(1, false, ImGearPDF.DoubleToFixed(radial.K));
                        tempArr.PutFixed(2, false, ImGearPDF.DoubleToFixed(0.0));
                        tempArr.PutFixed(3, false, ImGearPDF.DoubleToFixed(radial.G));
                        tempArr.PutFixed(4, false, ImGearPDF.DoubleToFixed(radial.H));
                        tempArr.PutFixed(5, false, ImGearPDF.DoubleToFixed(radial.I));
                        ImGearPDFAtom key = new ImGearPDFAtom("Coords");
                        tempDict.Put(key, tempArr);
                    }
                }

                // The stitching below needs at least two stops, since Count - 2 and Count - 1 are
                // used as array sizes.
                TSC.ZRC gradientColor = gradient.B[0];
                TSC.ZRC gradientColor2 = gradient.B[gradient.B.Count - 1];
                // The shading's own Domain is fixed at [0 1], so the stop positions should lie in
                // 0..1 for the Bounds to fall inside it.
                using (ImGearPDFBasArray tempArr = new ImGearPDFBasArray(pdfctlr, false, 2u))
                {
                    tempArr.PutFixed(0, false, ImGearPDF.DoubleToFixed(0.0));
                    tempArr.PutFixed(1, false, ImGearPDF.DoubleToFixed(1.0));
                    ImGearPDFAtom key = new ImGearPDFAtom("Domain");
                    tempDict.Put(key, tempArr);
                }

                using (ImGearPDFBasName tempName = new ImGearPDFBasName(pdfctlr, false, new ImGearPDFAtom("DeviceRGB")))
                {
                    ImGearPDFAtom key = new ImGearPDFAtom("ColorSpace");
                    tempDict.Put(key, tempName);
                }

                // Extend [true true] carries the end colors on past the start and the end of the
                // axis or circles.
                using (ImGearPDFBasArray tempArr = new ImGearPDFBasArray(pdfctlr, false, 2u))
                {
                    tempArr.PutBool(0, false, true);
                    tempArr.PutBool(1, false, true);
                    ImGearPDFAtom key = new ImGearPDFAtom("Extend");
                    tempDict.Put(key, tempArr);
                }

                // The Function entry is a stitching function (type 3) that splits 0..1 at the
                // inner stops and hands each piece to its own sampled function.
                using (ImGearPDFBasDict tempDict2 = new ImGearPDFBasDict(pdfctlr, false, 0u))
                {
                    using (ImGearPDFBasInt tempInt = new ImGearPDFBasInt(pdfctlr, false, 3))
                    {
                        ImGearPDFAtom key = new ImGearPDFAtom("FunctionType");
                        tempDict2.Put(key, tempInt);
                    }

                    using (ImGearPDFBasArray tempArr = new ImGearPDFBasArray(pdfctlr, false, 2u))
                    {
                        tempArr.PutFixed(0, false, ImGearPDF.DoubleToFixed(0.0));
                        tempArr.PutFixed(1, false, ImGearPDF.DoubleToFixed(1.0));
                        ImGearPDFAtom key = new ImGearPDFAtom("Domain");
                        tempDict2.Put(key, tempArr);
                    }

                    // Bounds holds only the positions of the inner stops, Count - 2 of them; stops
                    // at 0, 0.4 and 1 give [0.4].
                    using (ImGearPDFBasArray tempArr = new ImGearPDFBasArray(pdfctlr, false, (uint)(gradient.B.Count - 2)))
                    {
                        for (int i = 1; i < gradient.B.Count - 1; i++)
                        {
                            TSC.ZRC stop = gradient.B[i];
                            tempArr.PutFixed(i - 1, false, ImGearPDF.DoubleToFixed(stop.A));
                        }

                        ImGearPDFAtom key = new ImGearPDFAtom("Bounds");
                        tempDict2.Put(key, tempArr);
                    }

                    // Encode gets one [start end] pair per adjacent stop pair, mapping each piece
                    // onto the stop positions themselves so it matches the Domain of that piece's
                    // sampled function; stops at 0, 0.4 and 1 give [0 0.4 0.4 1].
                    uint count = (uint)((gradient.B.Count - 1) * 2);
                    using (ImGearPDFBasArray tempArr = new ImGearPDFBasArray(pdfctlr, false, count))
                    {
                        int index = 0;
                        for (int i = 1; i < gradient.B.Count; i++)
                        {
                            gradientColor2 = gradient.B[i];
                            tempArr.PutFixed(index++, false, ImGearPDF.DoubleToFixed(gradientColor.A));
                            tempArr.PutFixed(index++, false, ImGearPDF.DoubleToFixed(gradientColor2.A));
                            gradientColor = gradientColor2;
                        }

                        ImGearPDFAtom key = new ImGearPDFAtom("Encode");
                        tempDict2.Put(key, tempArr);
                    }

                    // The Encode loop left gradientColor on the last stop, so it is reset to the
                    // first before the pairs are walked again.
                    gradientColor = gradient.B[0];
                    gradientColor2 = gradient.B[gradient.B.Count - 1];
                    // Functions gets Count - 1 sampled functions, one per adjacent pair; with
                    // three stops, one over [0 0.4] from the first color to the second and one
                    // over [0.4 1] from the second to the third.
                    using (ImGearPDFBasArray tempArr = new ImGearPDFBasArray(pdfctlr, false, (uint)(gradient.B.Count - 1)))
                    {
                        for (int i = 1; i < gradient.B.Count; i++)
                        {
                            gradientColor2 = gradient.B[i];
                            using (ImGearPDFBasStream stream = function(pdfctlr, gradientColor.A, gradientColor2.A, gradientColor.B.A, gradientColor2.B.A))
                            {
                                // The stream is put into the array before the using block disposes
                                // this handle.
                                tempArr.Put(i - 1, stream);
                            }

                            gradientColor = gradientColor2;
                        }

                        ImGearPDFAtom key = new ImGearPDFAtom("Functions");
                        tempDict2.Put(key, tempArr);
                    }

                    ImGearPDFAtom key2 = new ImGearPDFAtom("Function");
                    tempDict.Put(key2, tempDict2);
                }

                // The shading is built while tempDict is still open; the local handle is disposed
                // when the block ends.
                result = new ImGearPDEShading(tempDict, matrix);
            }

            return result;
        }

        //! GetObject
        public static UOC GetObject(CPC pdfctlr, TSC.DSC matrix2, ImGearPDEShading shading)
        {
            // Wraps an existing shading in a shading pattern dictionary (PatternType 2).
            UOC result = null;
            using (ImGearPDFBasDict tempDict = new ImGearPDFBasDict(pdfctlr, false, 0u))
            {
                ImGearPDFAtom key = new ImGearPDFAtom("Type");
                tempDict.PutName(key, false, new ImGearPDFAtom("Pattern"));
                ImGearPDFAtom key2 = new ImGearPDFAtom("PatternType");
                tempDict.PutInt(key2, false, 2);
                // The object returned by shading.FJ() becomes the Shading entry; its local handle
                // is disposed after the Put.
                using (ImGearPDFBasObj shadingObj = shading.FJ())
                {
                    ImGearPDFAtom key3 = new ImGearPDFAtom("Shading");
                    tempDict.Put(key3, shadingObj);
                }

                // With no matrix2, no Matrix is written, and PDF then uses the identity as the
                // pattern matrix.
                if (matrix2 != null)
                {
                    // Entries go out in PDF order a b c d e f: A[0,0], A[1,0], A[0,1] and A[1,1]
                    // fill a to d, and A[2,0], A[2,1] fill the translation slots e and f.
                    using (ImGearPDFBasArray tempArr = new ImGearPDFBasArray(pdfctlr, false, 6u))
                    {
                        tempArr.PutFixed(0, false, ImGearPDF.DoubleToFixed(matrix2.A[0, 0]));
                        tempArr.PutFixed(1, false, ImGearPDF.DoubleToFixed(matrix2.A[1, 0]));
                        tempArr.PutFixed(2, false, ImGearPDF.DoubleToFixed(matrix2.A[0, 1]));
                        tempArr.PutFixed(3, false, ImGearPDF.DoubleToFixed(matrix2.A[1, 1]));
                        tempArr.PutFixed(4, false, ImGearPDF.DoubleToFixed(matrix2.A[2, 0]));
                        tempArr.PutFixed(5, false, ImGearPDF.DoubleToFixed(matrix2.A[2, 1]));
                        ImGearPDFAtom key4 = new ImGearPDFAtom("Matrix");
                        tempDict.Put(key4, tempArr);
                    }
                }

                result = new UOC(tempDict);
            }

            return result;
        }

        //! GetObject
        public static UOC GetObject(CPC pdfctlr, TSC.DSC matrix2, ImageGear.Core.ImGearDoubleRectangle BBox, ImageGear.Core.ImGearDoublePoint Origin, ImGearPDEContent content)
        {
            // Both dictionaries start null and are set by content.ON through its ref arguments;
            // patternDict must come back set, because every later step writes into it.
            ImGearPDFBasDict resourcesDict = null;
            ImGearPDFBasDict patternDict = null;
            UOC result = null;
            try
            {
                content.ON(pdfctlr, ref patternDict, ref resourcesDict);
                // BBox starts at 0 0 and spans only the rectangle's width and height; the
                // rectangle's left and top go into the pattern matrix below.
                using (ImGearPDFBasArray tempArr = new ImGearPDFBasArray(pdfctlr, false, 4u))
                {
                    tempArr.PutFixed(0, false, 0);
                    tempArr.PutFixed(1, false, 0);
                    tempArr.PutFixed(2, false, ImGearPDF.DoubleToFixed(BBox.Width));
                    tempArr.PutFixed(3, false, ImGearPDF.DoubleToFixed(BBox.Height));
                    ImGearPDFAtom key = new ImGearPDFAtom("BBox");
                    patternDict.Put(key, tempArr);
                }

                ImGearPDFAtom key2 = new ImGearPDFAtom("Type");
                patternDict.PutName(key2, false, new ImGearPDFAtom("Pattern"));
                // PatternType 1, PaintType 1 and TilingType 2 make a colored tiling pattern whose
                // cells are not distorted, while their spacing may vary by up to a device pixel.
                ImGearPDFAtom key3 = new ImGearPDFAtom("PatternType");
                patternDict.PutInt(key3, false, 1);
                ImGearPDFAtom key4 = new ImGearPDFAtom("PaintType");
                patternDict.PutInt(key4, false, 1);
                ImGearPDFAtom key5 = new ImGearPDFAtom("TilingType");
                patternDict.PutInt(key5, false, 2);
                // The pattern matrix comes from TSC.DSC.E given matrix2 and the rectangle's left
                // and top, and is written in the same a b c d e f order as the shading pattern.
                TSC.DSC patternMatrix = TSC.DSC.E(matrix2, BBox.Left, BBox.Top);
                using (ImGearPDFBasArray tempArr = new ImGearPDFBasArray(pdfctlr, false, 6u))
                {
                    tempArr.PutFixed(0, false, ImGearPDF.DoubleToFixed(patternMatrix.A[0, 0]));
                    tempArr.PutFixed(1, false, ImGearPDF.DoubleToFixed(patternMatrix.A[1, 0]));
                    tempArr.PutFixed(2, false, ImGearPDF.DoubleToFixed(patternMatrix.A[0, 1]));
                    tempArr.PutFixed(3, false, ImGearPDF.DoubleToFixed(patternMatrix.A[1, 1]));
                    tempArr.PutFixed(4, false, ImGearPDF.DoubleToFixed(patternMatrix.A[2, 0]));
                    tempArr.PutFixed(5, false, ImGearPDF.DoubleToFixed(patternMatrix.A[2, 1]));
                    ImGearPDFAtom key6 = new ImGearPDFAtom("Matrix");
                    patternDict.Put(key6, tempArr);
                }

                // Steps equal to the box size place the tiles edge to edge: a 50 by 20 box repeats
                // every 50 units across and every 20 down.
                ImGearPDFAtom key7 = new ImGearPDFAtom("XStep");
                patternDict.PutFixed(key7, false, ImGearPDF.DoubleToFixed(BBox.Width));
                ImGearPDFAtom key8 = new ImGearPDFAtom("YStep");
                patternDict.PutFixed(key8, false, ImGearPDF.DoubleToFixed(BBox.Height));
                ImGearPDFAtom key9 = new ImGearPDFAtom("Resources");
                patternDict.Put(key9, resourcesDict);
                // The UOC is built before finally disposes the local dictionary handles.
                result = new UOC(patternDict);
            }
            finally
            {
                // Whichever dictionaries content.ON set are disposed here, also when a step above
                // throws.
                if (patternDict != null)
                {
                    patternDict.Dispose();
                }

                if (resourcesDict != null)
                {
                    resourcesDict.Dispose();
                }
            }

            return result;
        }

        //! Set a pattern color space and its pattern object
        public static void GetObject(CPC pdfctlr, ImGearPDEColorSpec color_spec, TSC.DSC bb_matrix, ImGearDoubleRectangle bb_bbox, ImGearDoublePoint bb_point, ImGearPDEObject pattern)
        {
            // A null pattern, or any object that is neither content nor a shading, leaves
            // color_spec unchanged.
            if (pattern != null && (pattern is ImGearPDEContent || pattern is ImGearPDEShading))
            {
                // The new color space is a Pattern space built with a JRC made from the string
                // DeviceRGB; the JRC is disposed once the space is constructed.
                using (JRC data = new JRC("DeviceRGB"))
                {
                    color_spec.Space = new ImGearPDEColorSpace(new ImGearPDFAtom("Pattern"), data);
                }

                // Content becomes a tiling pattern and a shading becomes a shading pattern, each
                // built by the matching overload and stored as the color value's object.
                if (pattern is ImGearPDEContent)
                {
                    color_spec.Value.ColorObj = GetObject(pdfctlr, bb_matrix, bb_bbox, bb_point, pattern as ImGearPDEContent);
                }
                else
                {
                    color_spec.Value.ColorObj = GetObject(pdfctlr, bb_matrix, pattern as ImGearPDEShading);
                }
            }
        }
    }
}
