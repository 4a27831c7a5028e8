/*
 * Estimates the skew of a two-level run-length image and can rotate a page to undo it. Runs on
 * consecutive rows are joined into 8-connected components, whose bounding boxes grow in a
 * resizable SegmentBuffer. FilterSegments reduces each box to its centre and diagonal and drops
 * boxes far from the most common size. FindDominantAngles then votes the centres into a
 * fixed-point Hough accumulator, first over 0–180° in 1° steps and then within ±1° of the chosen
 * angle in 0.05° steps. CountLongLines reuses the component pass to count large components
 * instead.
 */
namespace Imaging {
    using Annotations.Model;
    using App.ByteConversion;
    using ImageGear.Core;
    using ImageGear.Processing;
    using System;

    internal sealed class SkewDetector {
        private const double CoarseAngleStep = 1d;
        private const double FineAngleStep = 0.05;
        private const int BufferChunkSize = 0xfb8;
        private const int RemovedMarker = -1;
        private const int BlackLevel = 0;
        private const int WhiteLevel = 0xff;
        private const int HistogramBinSize = 10;
        private const double DegreesToRadians = 0.017453292519943295;
        private const double RadiansToDegrees = 57.29577951308232;
        private const int ProjectionBinSize = 3;
        private const int TableSize = 0x401;
        private const int NeighborCount = 5;
        private const int MaxSegmentsForSkew = 0x1a90;
        private const int MaxSegmentsForCounting = 0x800000;
        private const int MinimumStep = 1;
        private const int MinSegmentsForReliableAngle = 30;

        private SkewDetector()
        {
        }

        /// <summary>
        /// Only DibBitmap inputs are analysed; any other DIB returns 0.0.
        /// </summary>
        public static double DetectSkewAngle(ImageGear.Core.ImGearDIB aa, bool ab = true)
        {
            double num = 0.0;
            if (aa is DibBitmap)
            {
                DibBitmap wq = (DibBitmap) aa;
                wq.GetRaster((int) 0);
                bool flag = false;
                // flag is set when a palette exists whose entry 0 is not gray 0 or whose entry 1
                // is not gray 255, and it is passed on to ComputeSkewAngle.
                if (wq.Palette != null)
                {
                    if (!wq.Palette[0].IsGray((byte) 0) || !wq.Palette[1].IsGray((byte) 0xff))
                    {
                        flag = true;
                    }
                }
                ComputeSkewAngle(wq, flag, out num);
                // With ab true, results beyond ±89° are reported as 0.
                if (ab && (Math.Abs(num) > 89.0))
                {
                    num = 0.0;
                }
            }
            return num;
        }

        /// <summary>
        /// Returns false with ad = 0 when component collection fails; otherwise ad counts the
        /// surviving components whose bounding-box diagonal is at least ac. Collection stops after
        /// any row that leaves more than 0x800000 components active.
        /// </summary>
        internal static bool CountLongLines(DibBitmap aa, bool ab, int ac, out int ad)
        {
            SegmentBuffer aaq = default(SegmentBuffer);
            int width = aa.Width;
            int height = aa.Height;
            ad = 0;
            InitializeBuffer(ref aaq);
            if (!CollectSegments(aa, ref aaq, ab, false, MaxSegmentsForCounting))
            {
                ad = 0;
                return false;
            }
            for (int i = 0; i < aaq.Count; i++)
            {
                LineSegment aap = aaq.Segments[i];
                if (aap.X1 != -1)
                {
                    // Truncated diagonal of the box from (X1,Y1) to (X2,Y2); a 30 by 40 box gives
                    // 50.
                    int num2 = (int) Math.Sqrt((double) (((aap.X2 - aap.X1) * (aap.X2 - aap.X1)) + ((aap.Y2 - aap.Y1) * (aap.Y2 - aap.Y1))));
                    if (num2 >= ac)
                    {
                        ad++;
                    }
                }
            }
            ReleaseBuffer(ref aaq);
            return true;
        }

        /// <summary>
        /// Rotates when the detected angle's magnitude is above ab and below 89°, or always when ad
        /// is false, using a one-channel 8-bit background of 0xff.
        /// </summary>
        internal static void DeskewPage(ImGearRasterPage aa, double ab, ImGearRotationModes ac, bool ad)
        {
            double num = DetectSkewAngle(aa.DIB, true);
            if ((((Math.Abs(num) > ab) && (Math.Abs(num) < 89.0)) || !ad))
            {
                ImGearPixel bgcolor = new ImGearPixel(1, 8);
                bgcolor[0] = (byte) 0xff;
                ImGearProcessing.Rotate(aa, num, ac, bgcolor);
            }
        }

        private static void ComputeSkewAngle(DibBitmap aa, bool ab, out double ac)
        {
            SegmentBuffer aaq = default(SegmentBuffer);
            double num = 0.0;
            double num2 = 0.0;
            double num3;
            int num6;
            int num7;
            double num9;
            int width = aa.Width;
            int height = aa.Height;
            ac = 0.0;
            InitializeBuffer(ref aaq);
            // num6 is the active count straight from collection and num7 the count left after
            // FilterSegments; both feed the selection and tolerance rules below.
            if (CollectSegments(aa, ref aaq, ab, true, 0x1a90))
            {
                num6 = aaq.ActiveCount;
                FilterSegments(ref aaq);
                num7 = aaq.ActiveCount;
                // num receives the angle of the single strongest Hough cell, and num2 the angle
                // whose cells, counting only those above 1, add up highest.
                FindDominantAngles(ref aaq, 0.0, 180.0, 1.0, ref num, ref num2, width, height);
                bool flag = false;
                // Angles 80° or more apart select the strongest-cell angle. So do 30 or more
                // filtered components. With fewer, the strongest-cell angle wins only when both
                // lie within 10° of 90° and it is the nearer one; otherwise the summed angle is
                // used.
                if (Math.Abs((double) (num - num2)) >= 80.0)
                {
                    flag = true;
                }
                else if (num7 < 30)
                {
                    double num4 = Math.Abs((double) (Math.Abs(num) - 90.0));
                    double num5 = Math.Abs((double) (Math.Abs(num2) - 90.0));
                    if ((num4 < 10.0) && (num5 < 10.0))
                    {
                        flag = num4 < num5;
                    }
                    else
                    {
                        flag = false;
                    }
                }
                else
                {
                    flag = true;
                }
                num3 = flag ? num : num2;
                // The refinement pass searches ±1° around the chosen angle in 0.05° steps and then
                // takes the result of the same kind that flag chose.
                FindDominantAngles(ref aaq, num3 - 1.0, num3 + 1.0, 0.05, ref num, ref num2, width, height);
                num3 = flag ? num : num2;
                ReleaseBuffer(ref aaq);
                // With distance x·cos θ + y·sin θ, a horizontal row of centres peaks at θ = 90°,
                // so 90 minus the peak angle is the skew.
                ac = 90.0 - num3;
                // num9 is an angular tolerance from the mean component spacing. For a 1000×1000
                // image with 25 components, round(sqrt(1e6/25)) = 200 and atan(200/2000) ≈ 5.71°,
                // so skews below about 1.43° become 0. This applies only when collection stayed
                // under the 0x1a90 cap.
                num9 = Math.Atan((double) ((int) (Math.Sqrt((double) (width * height) / ((double) num7)) + 0.5)) / ((double) (Math.Max(width, height) * 2))) * 57.29577951308232;
                if (((num9 > 1.0) && (Math.Abs(ac) < (num9 / 4.0))) && (num6 < 0x1a90))
                {
                    ac = 0.0;
                }
                // Residual skews of 0.1° or less are reported as 0.
                if (Math.Abs(ac) <= 0.1)
                {
                    ac = 0.0;
                }
            }
            else
            {
                ac = 0.0;
            }
        }

        private static bool InitializeBuffer(ref SegmentBuffer aa)
        {
            // Result buffers start at 0xfb8 entries; AddSegment grows them by the same step.
            aa.Segments = new LineSegment[0xfb8];
            if (aa.Segments == null)
            {
                return false;
            }
            aa.Capacity = 0xfb8;
            aa.Count = 0;
            aa.ActiveCount = 0;
            return true;
        }

        private static bool InitializeWorkBuffer(ref SegmentBuffer aa)
        {
            aa.Segments = new LineSegment[0xfb8];
            aa.Capacity = 0xfb8;
            aa.Count = 0;
            aa.ActiveCount = 0;
            return true;
        }

        private static void ReleaseBuffer(ref SegmentBuffer aa)
        {
            aa.Count = 0;
            aa.Segments = null;
        }

        /// <summary>
        /// Appends a box and returns its index. As called from CollectSegments, the box is one run
        /// ab..ad on row ac = ae. When the array is full, it is resized 0xfb8 entries larger
        /// through ArrayCodec.ResizeArray first.
        /// </summary>
        private static int AddSegment(ref SegmentBuffer aa, int ab, int ac, int ad, int ae)
        {
            if (aa.Count >= aa.Capacity)
            {
                LineSegment[] aapArray;
                aapArray = (LineSegment[]) ArrayCodec.ResizeArray((Array) aa.Segments, aa.Capacity + 0xfb8);
                aa.Segments = aapArray;
                aa.Capacity += 0xfb8;
            }
            aa.Segments[aa.Count].X1 = ab;
            aa.Segments[aa.Count].Y1 = ac;
            aa.Segments[aa.Count].X2 = ad;
            aa.Segments[aa.Count].Y2 = ae;
            aa.Count++;
            aa.ActiveCount++;
            return (aa.Count - 1);
        }

        /// <summary>
        /// Two work buffers, sized to the image width, hold the runs of the current and previous
        /// rows and swap roles every row. Each previous-row run still carries its component index
        /// in X2. Parameter ac is not read here.
        /// </summary>
        private static bool CollectSegments(DibBitmap aa, ref SegmentBuffer ab, bool ac, bool ad, int ae)
        {
            bool flag = false;
            int num8 = aa.Width;
            int num9 = aa.Height;
            SegmentBuffer aaq1 = new SegmentBuffer();
            SegmentBuffer aaq2 = new SegmentBuffer();
            if (InitializeWorkBuffer(ref aaq1) && InitializeWorkBuffer(ref aaq2))
            {
                if (ResizeBuffer(ref aaq1, num8) && ResizeBuffer(ref aaq2, num8))
                {
                    SegmentBuffer aaq = aaq1;
                    SegmentBuffer aaq4 = aaq2;
                    int num = num9;
                    int num7 = num8 - 1;
                    // For skew detection only, a tall page is limited to 2×width rows and a wide
                    // one to 2×height columns; for example, a 1000 by 3000 page scans rows 0 to
                    // 1999.
                    if (ad)
                    {
                        if (num9 > num8)
                        {
                            if (num9 > (num8 * 2))
                            {
                                num = Math.Min(num9, num8 * 2);
                            }
                        }
                        else if ((num8 > num9) && (num8 > (num9 * 2)))
                        {
                            num7 = Math.Min((num8 - 1), num9 * 2);
                        }
                    }
                    for (int i = 0; i < num; i++)
                    {
                        SegmentBuffer aaq3 = aaq;
                        aaq = aaq4;
                        aaq4 = aaq3;
                        LineSegment[] atm = aaq.Segments;
                        LineSegment[] aapArray2 = aaq4.Segments;
                        // LoadRowRuns fills aaq with this row's runs as X1 = first column and Y1 =
                        // last column, leaving out runs that start at or beyond num7.
                        LoadRowRuns(ref aaq, aa, i, num7);
                        int index = 0;
                        for (int j = 0; j < aaq.Count; j++)
                        {
                            int num12 = atm[j].X1;
                            int num13 = atm[j].Y1;
                            bool flag2 = true;
                            int num5 = -1;
                            int num19 = aaq4.Count;
                            flag = false;
                            // The scan of previous-row runs resumes from index, which is where the
                            // prior current run's matches ended, because a row's runs come in
                            // increasing column order.
                            for (int k = index; k < num19; k++)
                            {
                                int num6 = aapArray2[k].X1;
                                int num14 = aapArray2[k].Y1;
                                int num4 = aapArray2[k].X2;
                                // This is an 8-connected overlap test: the previous run widened by
                                // one pixel on each side must intersect the current run. A run 5–9
                                // above a run 10–12 touches, since max(4,10) = 10 ≤ min(10,12) =
                                // 10.
                                int num15 = Math.Max((int) (num6 - 1), num12);
                                int num16 = Math.Min((int) (num14 + 1), num13);
                                if (num15 <= num16)
                                {
                                    // The first touching run's component is extended to take in
                                    // this run on row i.
                                    if (flag2)
                                    {
                                        if (!ExtendSegment(ref ab, num4, num12, i, num13))
                                        {
                                            return false;
                                        }
                                        num5 = num4;
                                        flag2 = false;
                                        flag = true;
                                    }
                                    else if (num4 != num5)
                                    {
                                        int num2 = num4;
                                        MergeSegments(ref ab, num5, num4);
                                        int num18 = k;
                                        while (num18 <= num19)
                                        {
                                            if (aapArray2[num18].X2 == num2)
                                            {
                                                aapArray2[num18].X2 = num5;
                                            }
                                            num18++;
                                        }
                                        num18 = 0;
                                        while (num18 < j)
                                        {
                                            if (atm[num18].X2 == num2)
                                            {
                                                atm[num18].X2 = num5;
                                            }
                                            num18++;
                                        }
                                    }
                                }
                                else if (flag)
                                {
                                    index = k - 1;
                                    break;
                                }
                            }
                            // With no touching run above, the run starts a new component.
                            if (flag2)
                            {
                                num5 = AddSegment(ref ab, num12, i, num13, i);
                            }
                            atm[j].X2 = num5;
                        }
                        // The cap is checked only after whole rows, so ActiveCount can finish
                        // above ae.
                        if (ab.ActiveCount > ae)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hough vote over angles from ab up to ac, clamped to 0–180, in steps of ad. Each active
        /// box centre (X2,Y2) votes once per angle into one of diagonal/3+1 distance bins. ae gets
        /// the angle of the largest single cell; af gets the angle with the largest sum of cells
        /// above 1.
        /// </summary>
        private static void FindDominantAngles(ref SegmentBuffer aa, double ab, double ac, double ad, ref double ae, ref double af, int ag, int ah)
        {
            long[] numArray;
            long[] numArray2;
            long[] numArray3;
            long num = (long) Math.Sqrt((double) ((ag * ag) + (ah * ah)));
            long num2 = ag;
            long num3 = num2 + num;
            int num4 = 3;
            long num5 = (num / num4) + 1;
            ae = 0.0;
            // Sines and cosines are stored as 16.16 fixed-point values.
            double num6 = 65536.0;
            ab = Math.Max(0.0, ab);
            ac = Math.Min(180.0, ac);
            // This gives 180 angles for 0–180 in 1° steps, and about 40 for a ±1° window in 0.05°
            // steps, fewer when the window is clipped at 0 or 180.
            long length = (long) (Math.Abs((double) (ac - ab)) / ad);
            numArray = new long[length];
            numArray2 = new long[length];
            long num8 = 0L;
            while (num8 < length)
            {
                double num9 = (ab + (num8 * ad)) * 0.017453292519943295;
                numArray[num8] = (long) (Math.Sin(num9) * num6);
                numArray2[num8] = (long) (Math.Cos(num9) * num6);
                num8 += 1L;
            }
            numArray3 = new long[num5 * length];
            long[] numArray4 = new long[num5 * 2L];
            long[] numArray5 = new long[length];
            long num10 = 0L;
            while (num10 < num5)
            {
                // Each distance bin's best count starts at 3 with angle index length, so only
                // cells above 3 register. If none does, ae ends up as ab + length·ad, the top of
                // the range.
                numArray4[(int) (num10 * 2L)] = 3L;
                numArray4[(int) ((num10 * 2L) + 1L)] = length;
                num10 += 1L;
            }
            long num11 = 0L;
            while (num11 < (num5 * length))
            {
                numArray3[(int) num11] = 0L;
                num11 += 1L;
            }
            long num12 = 0L;
            while (num12 < length)
            {
                numArray5[(int) num12] = 0L;
                num12 += 1L;
            }
            // num13 maps a shifted distance from 0 to width + diagonal onto bins 0 to num5−1, as a
            // 16.16 scale factor.
            long num13 = (long) ((((double) (num5 - 1L)) / ((double) num3)) * num6);
            num2 = num2 << 0x10;
            long num15 = 0L;
            while (num15 < aa.Count)
            {
                if (aa.Segments[(int) (num15)].X1 != -1)
                {
                    long num17 = aa.Segments[(int) (num15)].X2;
                    long num18 = aa.Segments[(int) (num15)].Y2;
                    long index = 0L;
                    while (index < length)
                    {
                        // The distance is offset by the width so negative values stay positive,
                        // then scaled and rounded. On a 1000×1000 image, centre (500,500) at 0°
                        // gives 1500, which falls in bin 293 of 472.
                        long num16 = (((((num17 * numArray2[(int) (index)]) + (num18 * numArray[(int) (index)])) + num2) >> 0x10) & 0xffffL) * num13;
                        num16 = (((num16 + 0x8000L) >> 0x10) & 0xffffL);
                        numArray3[(int) (index + (length * num16))] += 1;
                        index += 1L;
                    }
                }
                num15 += 1L;
            }
            num15 = 0L;
            while (num15 < num5)
            {
                long num19 = num15 * length;
                long num24 = 0L;
                while (num24 < length)
                {
                    if (numArray4[(int) (num15 * 2L)] < numArray3[(int) (num19 + num24)])
                    {
                        numArray4[(int) (num15 * 2L)] = numArray3[(int) (num19 + num24)];
                        numArray4[(int) ((num15 * 2L) + 1L)] = num24;
                    }
                    // Only cells with more than one vote add to the per-angle total.
                    if (numArray3[(int) (num19 + num24)] > 1L)
                    {
                        numArray5[(int) num24] += numArray3[(int) (num19 + num24)];
                    }
                    num24 += 1L;
                }
                num15 += 1L;
            }
            long num20 = 0L;
            long num21 = 0L;
            long num22 = 0L;
            long num23 = 0L;
            num15 = 0L;
            while (num15 < num5)
            {
                if (num20 < numArray4[(int) (num15 * 2L)])
                {
                    num20 = numArray4[(int) (num15 * 2L)];
                    num21 = numArray4[(int) ((num15 * 2L) + 1L)];
                }
                num15 += 1L;
            }
            num15 = 0L;
            while (num15 < length)
            {
                if (num22 < numArray5[(int) num15])
                {
                    num22 = numArray5[(int) num15];
                    num23 = num15;
                }
                num15 += 1L;
            }
            af = ab + (num23 * ad);
            ae = ab + (num21 * ad);
        }

        /// <summary>
        /// Turns each active box into its centre (X2,Y2) and its truncated diagonal (Y1), builds a
        /// histogram of diagonals in 10-pixel bins, and removes boxes far from the most common
        /// size.
        /// </summary>
        private static void FilterSegments(ref SegmentBuffer aa)
        {
            int num = 0;
            int num2 = 0;
            int num3 = 0;
            int num4 = 0;
            int num5 = 0;
            int num6 = 1;
            int num7 = 0;
            int num8 = 0;
            while (num8 < aa.Count)
            {
                LineSegment aap = aa.Segments[num8];
                if (aap.X1 != -1)
                {
                    aa.Segments[num8].X2 = (aap.X2 + aap.X1) >> 1;
                    aa.Segments[num8].Y2 = (aap.Y2 + aap.Y1) >> 1;
                    aa.Segments[num8].Y1 = (int) Math.Sqrt((double) (((aap.X2 - aap.X1) * (aap.X2 - aap.X1)) + ((aap.Y2 - aap.Y1) * (aap.Y2 - aap.Y1))));
                    num3 = Math.Max(num3, aa.Segments[num8].Y1);
                    num5++;
                }
                num8++;
            }
            aa.ActiveCount = num5;
            int num9 = (int) (0.95 * num5);
            num = (num3 / 10) + 1;
            int[] numArray = new int[num];
            num8 = 0;
            while (num8 < num)
            {
                numArray[num8] = 0;
                num8++;
            }
            num8 = 0;
            while (num8 < aa.Count)
            {
                LineSegment aap2 = aa.Segments[num8];
                if (aap2.X1 != -1)
                {
                    numArray[aap2.Y1 / 10]++;
                }
                num8++;
            }
            // The mode search covers bins 1 to num−2, so the first and last bins never become the
            // mode; with three or fewer bins, num6 stays 1.
            num8 = 1;
            while (num8 < (num - 1))
            {
                num2 += numArray[num8];
                if (num2 >= num9)
                {
                    num7 = num8;
                }
                if (numArray[num8] > numArray[num6])
                {
                    num6 = num8;
                }
                num8++;
            }
            if (num7 == 0)
            {
                num7 = num8;
            }
            // The reference length is the top of the mode bin. Mode bin 2 (lengths 20–29) gives
            // 30, which keeps diagonals from 15 to 60 that are also above 7.
            num4 = (num6 + 1) * 10;
            num5 = 0;
            num8 = 0;
            while (num8 < aa.Count)
            {
                LineSegment aap3 = aa.Segments[num8];
                if (aap3.X1 != -1)
                {
                    if (((aap3.Y1 > (num4 << 1)) || (aap3.Y1 < (num4 >> 1))) || (aap3.Y1 <= 7))
                    {
                        aa.Segments[num8].X1 = -1;
                    }
                    else
                    {
                        num5++;
                    }
                }
                num8++;
            }
            aa.ActiveCount = num5;
        }

        /// <summary>
        /// Widens box ab to columns ac..ae and moves its last row to ad. It fails for an
        /// out-of-range or removed index, and CollectSegments then returns false.
        /// </summary>
        private static bool ExtendSegment(ref SegmentBuffer aa, int ab, int ac, int ad, int ae)
        {
            if ((ab >= aa.Count) || (aa.Segments[ab].X1 == -1))
            {
                return false;
            }
            aa.Segments[ab].X2 = Math.Max(ae, aa.Segments[ab].X2);
            aa.Segments[ab].X1 = Math.Min(ac, aa.Segments[ab].X1);
            aa.Segments[ab].Y2 = ad;
            return true;
        }

        /// <summary>
        /// Unions box ac into box ab, marks ac removed with X1 = −1, and lowers ActiveCount; it
        /// fails only for an out-of-range index.
        /// </summary>
        private static bool MergeSegments(ref SegmentBuffer aa, int ab, int ac)
        {
            if ((ab >= aa.Count) || (ac >= aa.Count))
            {
                return false;
            }
            aa.Segments[ab].X1 = Math.Min(aa.Segments[ab].X1, aa.Segments[ac].X1);
            aa.Segments[ab].Y1 = Math.Min(aa.Segments[ab].Y1, aa.Segments[ac].Y1);
            aa.Segments[ab].X2 = Math.Max(aa.Segments[ab].X2, aa.Segments[ac].X2);
            aa.Segments[ab].Y2 = Math.Max(aa.Segments[ab].Y2, aa.Segments[ac].Y2);
            aa.ActiveCount--;
            aa.Segments[ac].X1 = -1;
            return true;
        }

        /// <summary>
        /// Sets the array to ab entries and records ab as the capacity; CollectSegments uses it to
        /// size work buffers to one row's width.
        /// </summary>
        private static bool ResizeBuffer(ref SegmentBuffer aa, int ab)
        {
            LineSegment[] aapArray;
            aapArray = (LineSegment[]) ArrayCodec.ResizeArray((Array) aa.Segments, ab);
            aa.Segments = aapArray;
            aa.Capacity = ab;
            return true;
        }

        /// <summary>
        /// Reads transition pairs from run-length row ac. X1 is a pair's first entry and Y1 one
        /// less than its second, so pair (10, 15) gives run 10–14. Reading stops at index
        /// numArray[0] − 4 or at a run starting at or beyond ad. A row beyond the height, or a null
        /// row, returns false and leaves Count unchanged.
        /// </summary>
        private static bool LoadRowRuns(ref SegmentBuffer aa, DibBitmap ab, int ac, int ad)
        {
            int index = 0;
            int width = ab.Width;
            int height = ab.Height;
            if (ac > height)
            {
                return false;
            }
            int[] numArray = ab.Rows[ac];
            if (numArray == null)
            {
                return false;
            }
            int num3 = 1;
            int num4 = numArray[0] - 4;
            int sx = num3;
            while ((sx <= num4) && (numArray[sx] < ad))
            {
                aa.Segments[index].X1 = numArray[sx];
                sx++;
                aa.Segments[index].Y1 = numArray[sx] - 1;
                sx++;
                index++;
            }
            aa.Count = index;
            return true;
        }

        /// <summary>
        /// Fields change meaning by stage. In work buffers, X1 and Y1 are a run's first and last
        /// column and X2 is its component index. In result buffers, X1..X2 is the box's column
        /// range and Y1..Y2 its row range. After FilterSegments, X2 and Y2 are the centre and Y1
        /// the diagonal. X1 = −1 marks a removed entry.
        /// </summary>
        private struct LineSegment
        {
            public int X1;

            public int Y1;

            public int X2;

            public int Y2;
        }

        /// <summary>
        /// Count includes removed entries and ActiveCount excludes them, so loops run to Count and
        /// skip X1 = −1; Capacity is the array length.
        /// </summary>
        private struct SegmentBuffer
        {
            public int Capacity;

            public int Count;

            public int ActiveCount;

            public LineSegment[] Segments;
        }
    }
}
