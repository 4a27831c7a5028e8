/*
 * Applies a majority filter, sized by ac and ad, to a two-level image stored as run-length rows,
 * inside rectangle ab. Rows outside the rectangle are copied unchanged. For each row inside it, a
 * window of kernel samples slides left to right while per-row indices in sigma track the next
 * transition each window row will cross. Each output row is rebuilt as a transition list: the
 * centre row's transitions left of the rectangle, then the filtered transitions inside it, then
 * the centre row's remaining transitions and closing Width entries.
 */
namespace Imaging {
    using Annotations.Model;
    using ImageGear.Core;
    using Palettes;
    using System;

    internal sealed class RunLengthCropper {
        private RunLengthCropper()
        {
        }

        /// <summary>
        /// Returns aa itself when the clamped rectangle is empty or malformed; otherwise it returns
        /// a new bitmap of the same size and color space.
        /// </summary>
        public static ImGearDIB CropByRunLengths(DibBitmap aa, ImGearRectangle ab, int ac, int ad)
        {
            // Both kernel dimensions must be positive; a zero or negative value goes to
            // ThrowError.
            ValidateKernelSize(aa, ac, ad);
            KernelExtent t1 = new KernelExtent(ac, ad);
            RectangleHelper.ClampToKernelBounds(aa, ref ab, t1);
            if (ab.IsEmpty() || !ab.IsWellFormed())
            {
                return aa;
            }
            DibBitmap item = new DibBitmap(aa.Width, aa.Height, aa.ColorSpace, true);
            ImGearDIB.CopyProperties(item, aa);
            // numArray holds the run rows under the window, numArray2 each row's first transition
            // right of the window's left column, sigma each row's next transition, numArray4 each
            // row's current value, and numArray5 the samples with column c, row r at c·Height + r.
            int[][] numArray = new int[t1.Height()][];
            int[] numArray2 = new int[t1.Height()];
            int[] sigma = new int[t1.Height()];
            int[] numArray4 = new int[t1.Height()];
            int[] numArray5 = new int[t1.Height() * t1.Width()];
            int[] numArray6 = RunLengthRow.CreateBuffer(aa.Width);
            int[] numArray7 = RunLengthRow.CreateBlankRow(aa.Width);
            RectangleHelper.CopyOutsideRows(item, aa, ab);
            int index = 1;
            // Rows 1 to Height−1 are preloaded because each output row first shifts the rows up
            // and appends the bottom one, which fills the window for the first row.
            while (index < t1.Height())
            {
                numArray[index] = aa.Rows[(ab.Top + t1.Top()) + (index - 1)];
                if (RunLengthRow.IsBlank(numArray[index]))
                {
                    numArray[index] = numArray7;
                }
                numArray2[index] = 1;
                // Skips transitions at or left of the window's left column; the index reached then
                // sets the row's starting value through ColorAtRun.
                while ((ab.Left + t1.Left()) >= numArray[index][numArray2[index]])
                {
                    numArray2[index]++;
                }
                index++;
            }
            int top = ab.Top;
            while (top <= ab.Bottom)
            {
                int num7;
                int num8;
                int num10;
                index = 1;
                while (index < t1.Height())
                {
                    numArray[index - 1] = numArray[index];
                    numArray2[index - 1] = numArray2[index];
                    index++;
                }
                num10 = t1.Height() - 1;
                numArray[num10] = aa.Rows[top + t1.Bottom()];
                if (RunLengthRow.IsBlank(numArray[num10]))
                {
                    numArray[num10] = numArray7;
                }
                numArray2[num10] = 1;
                while ((ab.Left + t1.Left()) >= numArray[num10][numArray2[num10]])
                {
                    numArray2[num10]++;
                }
                num8 = 1;
                // The centre row's transitions left of ab.Left go to the output unchanged, and
                // num12 becomes the output value where filtering begins.
                for (num7 = t1.Height() / 2; ab.Left > numArray[num7][num8]; num8++)
                {
                    numArray6[num8] = numArray[num7][num8];
                }
                int num12 = DibBitmap.ColorAtRun(num8);
                for (int i = 0; i < t1.Height(); i++)
                {
                    numArray4[i] = DibBitmap.ColorAtRun(numArray2[i]);
                    sigma[i] = numArray2[i];
                    // Fills window columns 1 to Width−1; each time the position equals a row's
                    // next transition, that row's value flips and sigma advances.
                    for (index = 1; index < t1.Width(); index++)
                    {
                        if (((ab.Left + t1.Left()) + (index - 1)) == numArray[i][sigma[i]])
                        {
                            numArray4[i] = ((0 < numArray4[i]) ? DibBitmap.OffValue : DibBitmap.OnValue);
                            sigma[i]++;
                        }
                        numArray5[(t1.Height() * index) + i] = numArray4[i];
                    }
                }
                int num4 = ab.Left;
                while (num4 <= ab.Right)
                {
                    int num11;
                    int[] numArray10;
                    int num13;
                    // Drops the oldest column by moving the array left by Height slots, then
                    // writes the newest column into the last Height slots.
                    Array.Copy(numArray5, t1.Height(), numArray5, 0, numArray5.Length - t1.Height());
                    num13 = 0;
                    while (num13 < t1.Height())
                    {
                        if (num4 == numArray[num13][sigma[num13]])
                        {
                            numArray4[num13] = ((0 < numArray4[num13]) ? DibBitmap.OffValue : DibBitmap.OnValue);
                            sigma[num13]++;
                        }
                        numArray5[(numArray5.Length - t1.Height()) + num13] = numArray4[num13];
                        num13++;
                    }
                    int num14 = 0;
                    numArray10 = numArray5;
                    num13 = 0;
                    while (num13 < numArray10.Length)
                    {
                        int num15 = numArray10[num13];
                        num14 += num15;
                        num13++;
                    }
                    // num14 is the sum of all window samples, and the result is OnValue when that
                    // sum is at least half the sample count, so a tie gives OnValue; for example,
                    // a 9-sample window summing to 5 gives 9 − 5 = 4 ≤ 5, hence OnValue.
                    num11 = ((numArray5.Length - num14) <= num14) ? DibBitmap.OnValue : DibBitmap.OffValue;
                    // A transition is recorded only where the filtered value changes.
                    if (num11 != num12)
                    {
                        numArray6[num8++] = num4;
                        num12 = num11;
                    }
                    num4++;
                }
                int num5 = t1.Height() / 2;
                // If the filtered value at the right edge differs from the centre row's own value
                // there, a transition at Right+1 restores the original value.
                if (num12 != numArray4[num5])
                {
                    numArray6[num8++] = ab.Right + 1;
                }
                // The centre row's remaining transitions are copied up to its Width entry; three
                // Width entries then close the row, and index 0 stores the entry count.
                while (aa.Width != numArray[num5][sigma[num5]])
                {
                    numArray6[num8++] = numArray[num5][sigma[num5]++];
                }
                numArray6[num8++] = aa.Width;
                numArray6[num8++] = aa.Width;
                numArray6[num8++] = aa.Width;
                numArray6[0] = num8;
                item.Rows[top] = RunLengthRow.Compact(numArray6);
                top++;
            }
            return item;
        }

        private static void ValidateKernelSize(DibBitmap aa, int ab, int ac)
        {
            if ((0 >= ab) || (0 >= ac))
            {
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.InvalidParameterValue());
            }
        }
    }
}
