/*
 * Prepares raster pages for recognition by converting, cleaning and binarizing them. The adaptive
 * path in A makes the page 8-bit gray and averages each row and column into brightness profiles.
 * It cuts those profiles where brightness jumps to form a grid of tiles, then picks a separate
 * threshold for each tile from its own histogram of occurring gray levels before reducing the page
 * to 1 bit. The other public methods give simpler steps: fixed-threshold reduction, plain depth
 * reduction, noise filtering, inversion and blanking a rectangle. Pixels are edited in place
 * through the page's raster rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ImageGear.Core;
using ImageGear.Processing;

namespace A
{
    class PageCleanupProcessor
    {
        public PageCleanupProcessor()
        {
        }
        /// <summary>
        /// Pages already at 1 bit are returned untouched. The order matters: the profile and
        /// histogram code reads one byte per pixel from the raster rows, which ConvertToGray8
        /// provides, and contrast is changed before any threshold is chosen; the default contrast
        /// of 50 changes nothing.
        /// </summary>
        public void A(ImGearRasterPage page, int contrast = 50)
        {
            if (page.DIB.BitDepth == 1)
                return;

            this.ConvertToGray8(page);
            this.AdjustContrast(page, contrast);

            ImGearRectangle[] tiles;
            byte[] rowProfile, columnProfile;
            // levels is the number of distinct gray values in the whole page.
            int levels = this.ComputeProfiles(page, out rowProfile, out columnProfile);
            // Columns come from the column profile and rows from the row profile, so each tile
            // covers one horizontal and one vertical run of similar average brightness.
            tiles = this.BuildTiles(this.SplitIntoSegments(columnProfile, levels), this.SplitIntoSegments(rowProfile, levels));
            for (int index = 0; index < tiles.Length; ++index)
                this.BinarizeTile(page, tiles[index], index);

            // Tiles that BinarizeTile skipped still hold gray values when the channel depth is cut
            // to 1 here.
            ImGearRasterProcessing.ChangeChannelDepths(page, new int[] { 1 });
            ImGearRasterProcessing.ConvertColorSpace(page, new ImGearColorSpace(ImGearColorSpaceIDs.COLORSPACE_GRAYSCALE));
        }

        /// <summary>
        /// Sums each row and column into ulong totals, then divides by the pixel count; a mean of
        /// bytes is at most 255, so the byte cast keeps it whole. Example: a 4-pixel row 0, 0, 255,
        /// 255 sums to 510 and gives 127 by integer division.
        /// </summary>
        private int ComputeProfiles(ImGearRasterPage page, out byte[] rowProfile, out byte[] columnProfile)
        {
            ulong[] rowSums = new ulong[page.DIB.Height];
            ulong[] columnSums = new ulong[page.DIB.Width];

            for (int y = 0; y < page.DIB.Height; ++y)
            {
                ImGearArrayRef raster = page.DIB.GetRaster(y);
                byte[] pixels = (byte[])raster.Content;
                for (int x = 0; x < page.DIB.Width; ++x)
                {
                    byte value = pixels[raster.Offset + x];
                    rowSums[y] += value;
                    columnSums[x] += value;
                }
            }

            rowProfile = new byte[rowSums.Length];
            for (int y = 0; y < page.DIB.Height; ++y)
            {
                rowSums[y] /= (ulong)page.DIB.Width;
                rowProfile[y] = (byte)rowSums[y];
            }

            columnProfile = new byte[columnSums.Length];
            for (int x = 0; x < page.DIB.Width; ++x)
            {
                columnSums[x] /= (ulong)page.DIB.Height;
                columnProfile[x] = (byte)columnSums[x];
            }

            // The return value counts distinct gray levels in the full-page histogram, after
            // BuildHistogram has copied the count of level 252 onto levels 253 to 255.
            return this.CollectLevels(this.BuildHistogram(page, new ImGearRectangle(0, 0, page.DIB.Width, page.DIB.Height))).Length;
        }

        /// <summary>
        /// Chooses and applies one threshold for a tile. Tiles of 7 pixels or fewer in either
        /// direction, tiles with a single gray level, and tiles whose smoothed peak sits at index 0
        /// or 1 are left unchanged. Indexes here point into the compact list of occurring levels,
        /// not at gray values; the chosen index becomes a gray value only in the final
        /// ApplyThreshold call.
        /// </summary>
        private void BinarizeTile(ImGearRasterPage page, ImGearRectangle tile, int tileIndex)
        {
            if (tile.Width <= 7) return;
            if (tile.Height <= 7) return;

            LevelCount[] histogram = this.CollectLevels(this.BuildHistogram(page, tile));
            if (histogram.Length <= 1) return;

            // Two-level tile: the more frequent level ends up white. Example: levels 30 (900
            // pixels) and 200 (100 pixels) invert to 225 and 55; after Reverse and remapping the
            // list is 55 then 225, and thresholding at 225 makes the 100 pixels black and the 900
            // white.
            if (histogram.Length == 2)
            {
                if (histogram[0].Count > histogram[1].Count)
                {
                    this.InvertTile(page, tile);
                    // Reversing and remapping keep the list ascending by level, so histogram[1] is
                    // the lighter level after inversion.
                    this.Reverse(histogram);
                    for (int entry = 0; entry < histogram.Length; ++entry)
                        histogram[entry].Level = 255 - histogram[entry].Level;
                }

                this.ApplyThreshold(page, tile, histogram[1].Level);

                return;
            }

            // Fifteen smoothing passes let the maximum and valley searches below see broad shapes
            // rather than single-level spikes.
            for (int pass = 0; pass < 15; ++pass)
                this.Smooth(histogram);

            int peak = this.IndexOfMax(histogram, 0, histogram.Length);
            if (peak <= 1) return;

            // Walks left from the peak while counts keep falling; slope stops at the first index
            // whose count exceeds its right neighbour, where the ground rises again past a valley,
            // or ends at -1 if counts fall all the way to index 0.
            int slope = peak - 1;
            for (; slope >= 0; --slope)
            {
                if (histogram[slope].Count > histogram[slope + 1].Count)
                    break;
            }

            int threshold = 0;
            // A rise left of the peak suggests a second, darker cluster, whose height is taken as
            // the largest count before slope.
            if (slope > 0)
            {
                int secondPeak = this.IndexOfMax(histogram, 0, slope);
                // The darker cluster counts only when it is not at index 0 and holds more than one
                // fifteenth of the main peak; then the threshold is the index from FindValley or,
                // if that search runs off the end, the lowest count between the two peaks.
                if (secondPeak > 0 && histogram[secondPeak].Count * 15 > histogram[peak].Count)
                {
                    threshold = this.FindValley(histogram);
                    if (threshold < 0 || threshold >= histogram.Length)
                        threshold = this.IndexOfMin(histogram, secondPeak, peak - secondPeak);
                }
                else
                {
                    // No significant darker cluster: move left from the peak to the first level
                    // whose count is below one fifteenth of the peak.
                    threshold = peak - 1;
                    for (; threshold >= 0; --threshold)
                    {
                        if (histogram[threshold].Count * 15 < histogram[peak].Count)
                            break;
                    }

                    // If no level is that low, retry against the mean of the peak and index-0
                    // counts. Example: peak 1000 and first entry 200 give middle 600, so the walk
                    // stops at the first count below 300; index 0 is the last resort.
                    if (threshold < 0)
                    {
                        ulong middle = (histogram[peak].Count + histogram[0].Count) / 2;
                        threshold = peak - 1;
                        for (; threshold >= 0; threshold--)
                        {
                            if (histogram[threshold].Count * 2 < middle)
                                break;
                        }

                        if (threshold < 0)
                            threshold = 0;
                    }
                }
            }
            else
            {
                // Counts fall to the left edge or turn only at index 0: take the first level left
                // of the peak whose count is under half the peak, with the same fallback as above.
                threshold = peak - 1;
                for (; threshold >= 0; --threshold)
                {
                    if (histogram[threshold].Count * 2 < histogram[peak].Count)
                        break;
                }

                if (threshold < 0)
                {
                    ulong middle = (histogram[peak].Count + histogram[0].Count) / 2;
                    threshold = peak - 1;
                    for (; threshold >= 0; threshold--)
                    {
                        if (histogram[threshold].Count * 2 < middle)
                            break;
                    }

                    if (threshold < 0)
                        threshold = 0;
                }
            }

            // Pixels darker than the chosen level become 0 and the rest 255.
            this.ApplyThreshold(page, tile, histogram[threshold].Level);
        }

        /// <summary>
        /// Bounds are inclusive on all four sides, matching the inclusive End of each Segment.
        /// </summary>
        private void ApplyThreshold(ImGearRasterPage page, ImGearRectangle tile, int threshold)
        {
            for (int y = tile.Top; y <= tile.Bottom; ++y)
            {
                ImGearArrayRef raster = page.DIB.GetRaster(y);
                byte[] pixels = (byte[])raster.Content;
                for (int x = tile.Left; x <= tile.Right; ++x)
                {
                    int offset = raster.Offset + x;
                    pixels[offset] = (byte)((pixels[offset] < threshold) ? 0 : 255);
                }
            }
        }

        /// <summary>
        /// Maps each byte v to 255 - v inside the inclusive tile bounds.
        /// </summary>
        private void InvertTile(ImGearRasterPage page, ImGearRectangle tile)
        {
            for (int y = tile.Top; y <= tile.Bottom; ++y)
            {
                ImGearArrayRef raster = page.DIB.GetRaster(y);
                byte[] pixels = (byte[])raster.Content;
                for (int x = tile.Left; x <= tile.Right; ++x)
                    pixels[raster.Offset + x] = (byte)(255 - pixels[raster.Offset + x]);
            }
        }

        private void Reverse(LevelCount[] entries)
        {
            for (int front = 0, back = entries.Length - 1; front < back; ++front, --back)
            {
                LevelCount swap = entries[front];
                entries[front] = entries[back];
                entries[back] = swap;
            }
        }

        /// <summary>
        /// Counts each byte value in the inclusive area into 256 bins. The counts at 253, 254 and
        /// 255 are then replaced by the count at 252, so those three levels occur in CollectLevels
        /// exactly when 252 does, each carrying its count.
        /// </summary>
        private ulong[] BuildHistogram(ImGearRasterPage page, ImGearRectangle area)
        {
            ulong[] histogram = new ulong[256];
            for (int y = area.Top; y <= area.Bottom; ++y)
            {
                ImGearArrayRef raster = page.DIB.GetRaster(y);
                byte[] pixels = (byte[])raster.Content;
                for (int x = area.Left; x <= area.Right; ++x)
                    histogram[pixels[raster.Offset + x]]++;
            }

            histogram[255] = histogram[252];
            histogram[254] = histogram[252];
            histogram[253] = histogram[252];

            return histogram;
        }

        /// <summary>
        /// Cuts a profile into consecutive inclusive runs. A running average (old average plus new
        /// value, halved) follows the profile. A run is closed just before index i when profile[i]
        /// differs from that average by 64 or more and the run from Start to i would span at least
        /// 8 entries; the average then restarts at profile[i].
        /// </summary>
        private List<Segment> SplitIntoSegments(byte[] profile, int levels)
        {
            List<Segment> segments = new List<Segment>();
            int average = profile[0];
            // Segment is a struct starting at 0; adding it to the list stores a copy, so current
            // can be reused for the next run.
            Segment current = new Segment();

            for (int index = 1; index < profile.Length; ++index)
            {
                if (System.Math.Abs(average - profile[index]) >= 64 && index - current.Start + 1 >= 8)
                {
                    current.End = index - 1;
                    segments.Add(current);
                    current.Start = index;
                    average = profile[index];
                }
                else average = (average + profile[index]) / 2;
            }

            // A tail where End minus Start is 8 or more, or the only run, becomes its own segment;
            // a shorter tail is merged into the last segment. Example: length 100 with a cut at 50
            // gives [0,49] and [50,99]; a single cut at 95 gives [0,99].
            if (profile.Length - 1 - current.Start >= 8 || segments.Count == 0)
            {
                current.End = profile.Length - 1;
                segments.Add(current);
            }
            else
            {
                // The list holds struct copies, so the extended segment must be written back.
                current = segments[segments.Count - 1];
                current.End = profile.Length - 1;
                segments[segments.Count - 1] = current;
            }

            return segments;
        }

        /// <summary>
        /// Builds every column run by row run rectangle in row-major order, index = row *
        /// columns.Count + column; with 3 column runs, row 1 and column 2 is tile 5.
        /// </summary>
        private ImGearRectangle[] BuildTiles(List<Segment> columns, List<Segment> rows)
        {
            ImGearRectangle[] tiles = new ImGearRectangle[columns.Count * rows.Count];

            for (int row = 0; row < rows.Count; ++row)
            {
                int rowStart = row * columns.Count;
                for (int column = 0; column < columns.Count; column++)
                {
                    tiles[rowStart + column] = new ImGearRectangle { Left = columns[column].Start, Right = columns[column].End, Top = rows[row].Start, Bottom = rows[row].End };
                }
            }

            return tiles;
        }

        /// <summary>
        /// contrast is clamped to 0..100, and 50 leaves the page unchanged. Otherwise the offset is
        /// (contrast - 50) / 100 * 2 * maxValue truncated toward zero; on an 8-bit channel 75 gives
        /// 127 and 0 gives -255, passed between two values of 1.0 to the library contrast call.
        /// </summary>
        private void AdjustContrast(ImGearRasterPage page, int contrast)
        {
            if (contrast < 0)
                contrast = 0;
            else if (contrast > 100)
                contrast = 100;
            if (contrast != 50)
            {
                int maxValue = (1 << page.DIB.ChannelDepths[0]) - 1;
                double offset = (int)(((contrast - 50.0) / 100.0 * 2.0 * maxValue));
                ImGearRasterProcessing.AdjustContrast(page, 1.0, offset, 1.0);
            }
        }

        /// <summary>
        /// Turns a 256-bin histogram into the levels that occur, ascending by level; the first pass
        /// sizes the array and the second fills it. An all-zero histogram gives an empty array.
        /// </summary>
        private LevelCount[] CollectLevels(ulong[] histogram)
        {
            int count = 0;
            for (int level = 0; level < histogram.Length; ++level)
            {
                if (histogram[level] > 0)
                    count++;
            }

            LevelCount[] levels = new LevelCount[count];
            for (int level = 0, next = 0; level < histogram.Length; ++level)
            {
                if (histogram[level] > 0)
                    levels[next++] = new LevelCount { Level = level, Count = histogram[level] };
            }

            return levels;
        }

        /// <summary>
        /// Returns the first index in [start, start + length) with the strictly largest count, or 0
        /// when the range is empty or holds only zero counts.
        /// </summary>
        private int IndexOfMax(LevelCount[] entries, int start, int length)
        {
            int result = 0;
            ulong max = 0;

            for (int index = start; index < start + length; index++)
            {
                if (entries[index].Count > max)
                {
                    max = entries[index].Count;
                    result = index;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first index with the smallest count in the range, or 0 for an empty range.
        /// </summary>
        private int IndexOfMin(LevelCount[] entries, int start, int length)
        {
            int result = 0;
            ulong min = ulong.MaxValue;

            for (int index = start; index < start + length; index++)
            {
                if (entries[index].Count < min)
                {
                    min = entries[index].Count;
                    result = index;
                }
            }

            return result;
        }

        /// <summary>
        /// Interior counts first become the mean of their two neighbours, then every count is
        /// averaged with its original value, by integer division; the two end entries keep their
        /// counts. Reading from the copy keeps each step from seeing values already changed.
        /// Example: counts 0, 8, 0 become 0, 4, 0.
        /// </summary>
        private void Smooth(LevelCount[] entries)
        {
            LevelCount[] original = new LevelCount[entries.Length];
            Array.Copy(entries, original, entries.Length);
            for (int index = 1; index < entries.Length - 1; ++index)
                entries[index].Count = (original[index - 1].Count + original[index + 1].Count) / 2;
            for (int index = 0; index < entries.Length; ++index)
                entries[index].Count = (original[index].Count + entries[index].Count) / 2;
        }

        /// <summary>
        /// Finds the first drop of more than 3 between neighbours, then from there the first rise
        /// of more than 3, and returns the index where that rise ends. Each test checks the order
        /// before subtracting because counts are unsigned. If either search fails the result equals
        /// entries.Length, which BinarizeTile treats as out of range.
        /// </summary>
        private int FindValley(LevelCount[] entries)
        {
            int index = 1;
            for (; index < entries.Length; ++index)
            {
                if (entries[index - 1].Count > entries[index].Count && entries[index - 1].Count - entries[index].Count > 3)
                    break;
            }
            for (; index < entries.Length; ++index)
            {
                if (entries[index].Count > entries[index - 1].Count && entries[index].Count - entries[index - 1].Count > 3)
                    break;
            }
            return index;
        }

        /// <summary>
        /// One occurring gray level and how many pixels have it; ToString prints the count before
        /// the level.
        /// </summary>
        struct LevelCount
        {
            public int Level;
            public ulong Count;
            public override string ToString()
            {
                return string.Format("{0}:  {1}", this.Count, this.Level);
            }
        }

        /// <summary>
        /// An inclusive index range along a row or column profile.
        /// </summary>
        struct Segment
        {
            public int Start;
            public int End;
        }

        /// <summary>
        /// Blanks a rectangle. Negative Left or Top is moved to 0, and Right or Bottom below Left
        /// or Top is raised to match, before the rectangle is intersected with the page. One filled
        /// row is then written to every row from Top to Bottom inclusive.
        /// </summary>
        public void P(ImGearRasterPage page, ImGearRectangle area)
        {
            ImGearRectangle bounds = area;
            if (bounds.Left < 0)
                bounds.Left = 0;
            if (bounds.Top < 0)
                bounds.Top = 0;
            if (bounds.Right < bounds.Left)
                bounds.Right = bounds.Left;
            if (bounds.Bottom < bounds.Top)
                bounds.Bottom = bounds.Top;

            bounds.Intersect(new ImGearRectangle(0, 0, page.DIB.Width, page.DIB.Height));

            // The row copy and the fill loop below use the clamped bounds. The fill value is 255
            // on 1-bit pages and 0 otherwise.
            ImGearPixelArray data = page.DIB.GetRowCopy(bounds.Left, bounds.Top, bounds.Width);
            int emptyColor = page.DIB.BitDepth == 1 ? 255 : 0;
            for (int index = 0; index < data.PixelCount; index++)
            {
                for (int channelIndex = 0; channelIndex < data.ChannelCount; channelIndex++)
                {
                    data[index, channelIndex] = emptyColor;
                }
            }
            for (int row = bounds.Top; row <= bounds.Bottom; row++)
            {
                page.DIB.UpdateRowFrom(bounds.Left, row, data);
            }
        }

        /// <summary>
        /// Noise removal with a 3 by 3 window: despeckling for 1-bit pages, a median filter for
        /// deeper ones.
        /// </summary>
        public void Q(ImGearRasterPage page)
        {
            if (page.DIB.BitDepth == 1)
                ImGearRasterProcessing.Despeckle(page, 3, 3);
            else
                ImGearRasterProcessing.FilterWithMedian(page, 3, 3);
        }

        /// <summary>
        /// Reduces a page that is not 1 bit to 1-bit grayscale through 8-bit gray, without the
        /// per-tile thresholds of A.
        /// </summary>
        public void R(ImGearRasterPage page)
        {
            if (page.DIB.BitDepth == 1)
                return;

            this.ConvertToGray8(page);
            ImGearRasterProcessing.ChangeChannelDepths(page, new int[] { 1 });
            ImGearRasterProcessing.ConvertColorSpace(page, new ImGearColorSpace(ImGearColorSpaceIDs.COLORSPACE_GRAYSCALE));
        }

        /// <summary>
        /// Fixed-threshold bitonal reduction of a page that is not already 1 bit. The threshold is
        /// clamped to 0..255 before it is stored in the options, so 300 is used as 255 and -5 as 0.
        /// </summary>
        public void S(ImGearRasterPage page, int threshold)
        {
            if (page.DIB.BitDepth == 1)
                return;

            ImGearReductionOptions options = new ImGearReductionOptions() { Bitonal = { Threshold = threshold, Mode = ImGearBitonalReductionModes.GRAYSCALE } };
            if (threshold < 0)
                threshold = 0;
            else if (threshold > 255)
                threshold = 255;

            options.Bitonal.Threshold = threshold;
            options.Bitonal.Mode = ImGearBitonalReductionModes.GRAYSCALE;

            ImGearRasterProcessing.Reduce(page, new ImGearColorSpace(ImGearColorSpaceIDs.COLORSPACE_GRAYSCALE), new int[] { 1 }, ImGearReductionMethods.BITONAL, options);
        }

        /// <summary>
        /// Inverts the whole page through BB.
        /// </summary>
        public void T(ImGearRasterPage page)
        {
            int width = page.DIB.Width;
            int height = page.DIB.Height;
            ImGearRectangle area = new ImGearRectangle(0, 0, width, height);

            this.BB(page, area);
        }

        /// <summary>
        /// Inverts a 1-bit page when more than 60 percent of its pixels count as black.
        /// </summary>
        public void U(ImGearRasterPage page)
        {
            if (page.DIB.BitDepth == 1 && this.GetBlackPercentage(page) > 60.0)
            {
                this.T(page);
            }
        }

        private bool IsGray8(ImGearRasterPage page)
        {
            int bitDepth = page.DIB.BitDepth;
            int channelCount = page.DIB.ChannelCount;

            return bitDepth == 8 && channelCount == 1;
        }

        /// <summary>
        /// Reads each 1-bit row as an int array of run positions; rows whose array has exactly 4
        /// entries add nothing. Otherwise, starting from runs[1], it adds the distance to each
        /// even-indexed entry, then jumps to the next odd entry, until the position reaches the
        /// width. Example: on a 100-pixel row with entries 0, 20, 40, 70, 100 from index 1, it adds
        /// 20 and 30, giving 50.
        /// </summary>
        private double GetBlackPercentage(ImGearRasterPage page)
        {
            int blackPixels = 0;
            for (int y = 0; y < page.DIB.Height; y++)
            {
                ImGearArrayRef raster = page.DIB.GetRaster(y);
                int[] runs = (int[])raster.Content;
                if (runs.Length == 4)
                    continue;
                int position = runs[1];
                for (int index = 2; position < page.DIB.Width; index += 2)
                {
                    blackPixels += runs[index] - position;
                    position = runs[index + 1];
                }
            }

            // The total is divided by width times height and scaled to a percentage.
            return (double)blackPixels / (double)(page.DIB.Width * page.DIB.Height) * 100.0;
        }

        /// <summary>
        /// Fixed-threshold binarization of an area of an 8-bit gray page: values at or above
        /// threshold become 255 and lower values 0. The area and format checks run first and throw
        /// before any pixel changes.
        /// </summary>
        private void Threshold(ImGearRasterPage page, ImGearRectangle area, int threshold)
        {
            this.ValidateArea(page.DIB.Width, page.DIB.Height, area);
            this.EnsureGray8(page);

            byte image = 0;
            byte background = 255;
            for (int y1 = area.Top; y1 <= area.Bottom; ++y1)
            {
                ImGearArrayRef imGearArrayRef = page.DIB.GetRaster(y1);
                byte[] pixels = (byte[])imGearArrayRef.Content;
                for (int x1 = area.Left; x1 <= area.Right; ++x1)
                {
                    if ((int)pixels[imGearArrayRef.Offset + x1] >= threshold)
                        pixels[imGearArrayRef.Offset + x1] = (byte)background;
                    else
                        pixels[imGearArrayRef.Offset + x1] = (byte)image;
                }
            }
        }

        private void EnsureGray8(ImGearRasterPage page)
        {
            if (!this.IsGray8(page))
            {
                throw new ImGearException(ImGearErrorCodes.GENERAL_WRONG_FORMAT, "It's not a supported bitmap!");
            }
        }

        /// <summary>
        /// Throws GENERAL_BAD_AREA when Right or Bottom falls outside the page or the rectangle is
        /// inverted.
        /// </summary>
        private void ValidateArea(int pageWidth, int pageHeight, ImGearRectangle area)
        {
            int width = pageWidth;
            int height = pageHeight;
            ImGearRectangle bounds = area;
            if (bounds.Right >= width || bounds.Bottom >= height || bounds.Left > bounds.Right || bounds.Top > bounds.Bottom)
            {
                throw new ImGearException(ImGearErrorCodes.GENERAL_BAD_AREA, "Bad area to be binarized!");
            }
        }

        /// <summary>
        /// Replaces each 8-bit value v with 255 - v in the checked area.
        /// </summary>
        private void Invert8(ImGearRasterPage page, ImGearRectangle area)
        {
            this.ValidateArea(page.DIB.Width, page.DIB.Height, area);
            this.EnsureGray8(page);

            byte image = 255;
            for (int y1 = area.Top; y1 <= area.Bottom; ++y1)
            {
                ImGearArrayRef imGearArrayRef = page.DIB.GetRaster(y1);
                byte[] pixels = (byte[])imGearArrayRef.Content;
                for (int x1 = area.Left; x1 <= area.Right; ++x1)
                {
                    byte num1 = pixels[imGearArrayRef.Offset + x1];
                    int num2 = (int)image - (int)num1;
                    pixels[imGearArrayRef.Offset + x1] = (byte)num2;
                }
            }
        }

        /// <summary>
        /// Inverts every channel of every pixel in the area at any depth: each value v becomes
        /// 2^BitsPerChannel - 1 - v, so 200 becomes 55 at 8 bits and 0 and 1 swap at 1 bit. The
        /// area is copied out, changed and written back in one update.
        /// </summary>
        public void BB(ImGearRasterPage page, ImGearRectangle area)
        {
            this.ValidateArea(page.DIB.Width, page.DIB.Height, area);

            int num1 = page.DIB.ChannelCount;
            int num2 = (int)System.Math.Pow(2.0, (double)page.DIB.BitsPerChannel) - 1;
            int top = area.Top;
            int bottom = area.Bottom;
            int left = area.Left;
            int right = area.Right;
            ImGearPixelArray areaCopy = page.DIB.GetAreaCopy(left, top, right, bottom);
            for (int index1 = 0; index1 < areaCopy.PixelCount; ++index1)
            {
                for (int index2 = 0; index2 < num1; ++index2)
                {
                    int num3 = areaCopy[index1, index2];
                    int num4 = num2 - num3;
                    areaCopy[index1, index2] = num4;
                }
            }

            page.DIB.UpdateAreaFrom(left, top, right, bottom, areaCopy);
        }

        /// <summary>
        /// Non-gray pages are first brought to RGB and then to gray, each step skipped by EB if the
        /// space already matches; the depth is then set to 8 bits.
        /// </summary>
        private void ConvertToGray8(ImGearRasterPage page)
        {
            if (page.DIB.ColorSpace.Value != ImGearColorSpaceIDs.COLORSPACE_GRAYSCALE)
            {
                this.EB(page, ImGearColorSpaceIDs.COLORSPACE_RGB);
                this.EB(page, ImGearColorSpaceIDs.COLORSPACE_GRAYSCALE);
            }
            if (page.DIB.BitDepth != 8)
                this.ChangeBitDepth(page, 8);
        }

        /// <summary>
        /// Sets every channel to bitDepth, and does nothing when BitsPerChannel already equals it.
        /// </summary>
        private void ChangeBitDepth(ImGearRasterPage page, int bitDepth)
        {
            if (page.DIB.BitsPerChannel == bitDepth)
                return;

            int[] numArray = new int[page.DIB.ChannelCount];
            for (int index = 0; index < page.DIB.ChannelCount; ++index)
                numArray[index] = bitDepth;

            ImGearRasterProcessing.ChangeChannelDepths(page, numArray);
        }

        /// <summary>
        /// Converts the color space only when it differs from the current one.
        /// </summary>
        public void EB(ImGearRasterPage page, ImGearColorSpaceIDs colorSpace)
        {
            if (page.DIB.ColorSpace.Value == colorSpace)
                return;

            ImGearRasterProcessing.ConvertColorSpace(page, new ImGearColorSpace(colorSpace));
        }
    }
}
