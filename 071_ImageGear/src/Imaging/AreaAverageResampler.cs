/*
 * Shrinks a rectangle of a source image into a target row by area averaging with fixed-point
 * weights, one output row per call. The constructor wraps the image in a ScanlineSource, derives
 * source-per-output ratios on both axes, and precomputes for every target column the run of source
 * columns it covers and the fractional weights of that run's two edge columns. Resample is then
 * called with an output row index and dispatches on bytes per pixel to one of three near-identical
 * workers. Each worker first sums weighted source rows into a per-sample accumulator, reading only
 * a quality-controlled share of the fully covered rows. It then folds each column run with the
 * precomputed weights and divides by a normalizer of horizontal scale × vertical scale × 256. The
 * workers rewrite rowWeights, sampledRows, rowMultipliers and weightView on every call, so calls
 * on one instance must not overlap. The static helpers choose a gray or RGB layout for a given
 * image.
 */
using System;
using ImageGear.Core;
using Conversion;
using Annotations.Model;
using App.ByteConversion;

namespace Imaging
{
    /// <summary>
    /// Keeps its state in two kinds of field. The scale, span and column weight fields are set once
    /// by the constructor. The row weight and sampling fields are refilled on each per-row call.
    /// </summary>
    internal class AreaAverageResampler
    {
        /// <summary>
        /// Same quality value that the constructor substitutes when it is given a quality of zero
        /// or below.
        /// </summary>
        public const int DefaultQuality = 50;
        /// <summary>
        /// Equals the fixed-point value that stands for a whole source pixel, matching the 256 kept
        /// in weightScale.
        /// </summary>
        public const int FullWeight = 256;
        public const int Unity = 1;
        public const int MaxPixelBytes = 4;
        public const int BilinearTaps = 2;

        /// <summary>
        /// Multiplier applied by GetRowBytes when it converts a row byte count.
        /// </summary>
        public const int BitsPerByte = 8;

        /// <summary>
        /// Source image cast to AlignedDib in the constructor; passing any other ImGearDIB type
        /// makes that cast throw InvalidCastException.
        /// </summary>
        AlignedDib dib = null;

        /// <summary>
        /// Row provider built over dib with the LUT and color profile. Every source row read by the
        /// workers comes from it, as do the pixel format facts they branch on: bytes per pixel,
        /// channel count and signedness.
        /// </summary>
        ScanlineSource scanlineSource;

        /// <summary>
        /// Fixed-point unit for weights: 256 means a source pixel counts in full and 128 means
        /// half. Both row and column weights use it, and it is folded into normalizer.
        /// </summary>
        uint weightScale = 256;

        /// <summary>
        /// Index into rowMap whose entry is added to every source row the workers read; the
        /// constructor leaves targetRect.Top here.
        /// </summary>
        int targetTop;
        /// <summary>
        /// Number of target rows; a Resample call whose row lies outside 0 to targetHeight-1 writes
        /// nothing.
        /// </summary>
        int targetHeight;
        /// <summary>
        /// Index into columnMap whose entry is added to the start column of every column span.
        /// </summary>
        int targetLeft;
        /// <summary>
        /// Number of pixels each worker writes per call, and the length of columnSpans.
        /// </summary>
        int targetWidth;
        /// <summary>
        /// Source rectangle size: column runs are clamped to sourceWidth and row windows to
        /// sourceHeight.
        /// </summary>
        int sourceWidth;
        int sourceHeight;
        int outputWidth;
        int outputHeight;
        byte[] rowBuffer;
        /// <summary>
        /// Fixed-point weight of each source row in the current output row's window, indexed by
        /// offset from the window's first row; holds maxRowTaps entries.
        /// </summary>
        int[] rowWeights;
        /// <summary>
        /// Source rows per output row, for example 1000 source rows into 400 output rows gives 2.5.
        /// </summary>
        double verticalScale;
        /// <summary>
        /// Upper bound on the rows one window can touch: a span of length s crosses at most (int)s
        /// + 2 whole rows.
        /// </summary>
        int maxRowTaps;
        /// <summary>
        /// Flat table with maxColumnTaps slots per target column. Slot 0 and slot span-1 hold the
        /// edge weights and the slots between them hold weightScale. Slot span is set to 0 whenever
        /// it exists.
        /// </summary>
        int[] columnWeights;

        /// <summary>
        /// Accessor over columnWeights; its offset selects the slot block of one target column, and
        /// tap indexes are relative to that offset.
        /// </summary>
        ArrayAccessor weightView;

        double horizontalScale;
        /// <summary>
        /// Total fixed-point weight of one complete output pixel: horizontalScale × verticalScale ×
        /// weightScale, truncated to int. Every channel sum is divided by it.
        /// </summary>
        int normalizer;
        /// <summary>
        /// Extra bias added before the final division: half of normalizer when channel 0 has a
        /// depth below 3, otherwise 0.
        /// </summary>
        int rounding;
        int maxColumnTaps;
        /// <summary>
        /// Offsets, relative to the first row of the window, of the rows actually read for the
        /// current output row: partly covered edge rows first, then the sampled interior rows.
        /// </summary>
        int[] sampledRows;
        /// <summary>
        /// For each entry of sampledRows, the number of source rows that single read stands for.
        /// Interior entries carry the sampling step, so rows that are skipped still add to the
        /// total.
        /// </summary>
        int[] rowMultipliers;
        /// <summary>
        /// For each target column, X is the first absolute source column and Y is the number of
        /// source columns the column covers.
        /// </summary>
        ImGearPoint[] columnSpans;
        ImGearRectangle sourceRect = new ImGearRectangle(0, 0, 0, 0);
        ImGearRectangle outputRect = new ImGearRectangle(0, 0, 0, 0);
        ImGearRectangle targetRect = new ImGearRectangle(0, 0, 0, 0);
        /// <summary>
        /// Maps built by IndexedResampler.BuildIndexMap from output size against source size. Only
        /// the entries at targetLeft and targetTop are read, as offsets added to every source
        /// column and row.
        /// </summary>
        int[] columnMap;
        int[] rowMap;
        /// <summary>
        /// Percentage of interior source rows read per output row, held in 1..100 by the
        /// constructor.
        /// </summary>
        int quality;

        /// <summary>
        /// Returns the source row byte count; each worker sizes its per-sample accumulator from it.
        /// </summary>
        public int GetDepth()
        {
            return scanlineSource.GetRowByteCount();
        }

        /// <summary>
        /// Scales the row byte count by BitsPerByte / bytes per pixel when bytes per pixel is 1, 2
        /// or 4, and returns it unchanged for any other pixel size. For example, 300 bytes at 2
        /// bytes per pixel gives 300 × 8 / 2 = 1200. The signed and unsigned branches assign the
        /// same values.
        /// </summary>
        public int GetRowBytes()
        {
            int rowBytes = scanlineSource.GetRowByteCount();
            int bytesPerPixel = 0;
            int bits = 0;
            if (!scanlineSource.IsSigned())
            {
                switch (scanlineSource.GetBytesPerPixel())
                {
                    case 1:
                        bytesPerPixel = 1;
                        bits = BitsPerByte;
                        break;
                    case 2:
                        bytesPerPixel = 2;
                        bits = BitsPerByte;
                        break;
                    case 4:
                        bytesPerPixel = 4;
                        bits = BitsPerByte;
                        break;
                }
            }
            else
            {
                switch (scanlineSource.GetBytesPerPixel())
                {
                    case 1:
                        bytesPerPixel = 1;
                        bits = BitsPerByte;
                        break;
                    case 2:
                        bytesPerPixel = 2;
                        bits = BitsPerByte;
                        break;
                    case 4:
                        bytesPerPixel = 4;
                        bits = BitsPerByte;
                        break;
                }
            }

            // bytesPerPixel stays 0 for 3-byte or other pixel sizes, which selects the plain byte
            // count and also keeps the division away from zero.
            return bytesPerPixel == 0 ? rowBytes : rowBytes * bits / bytesPerPixel;
        }

        public ScanlineSource GetPipeline()
        {
            return scanlineSource;
        }

        /// <summary>
        /// Called by the constructor once both scales are known. It resets weightScale to 256,
        /// which the constructor folds into normalizer right after this call.
        /// </summary>
        public void ComputeScaleWeights()
        {
            double maxScale = Math.Max(horizontalScale, verticalScale);
            weightScale = 256;
            int depth = 0;
            int shift = 0;

            switch (scanlineSource.GetBytesPerPixel())
            {
                case 1:
                    {
                        depth = scanlineSource.GetChannelDepths()[0];
                        // shift is the number of bits left above a channel of this depth within 32
                        // bits, for example 16 for a 16-bit channel.
                        shift = 32 - depth;
                        double weight = (1 << shift) / (maxScale * maxScale) / 2.0;
                        break;
                    }
                case 2:
                    {
                        depth = scanlineSource.GetChannelDepths()[0];
                        shift = 32 - depth;
                        double weight = (1 << shift) / (maxScale * maxScale) / 2.0;
                        break;
                    }
            }
        }

        /// <summary>
        /// Chooses Gy or RGB as the output color space. DibBitmap images and plain gray stay Gy,
        /// and gray with alpha becomes RGB. Indexed images of at most 8 bits whose palette
        /// ScanlineSource.IsLinearRamp accepts become Gy, and all other cases become RGB.
        /// GetChannelDepths follows the same branches, so its channel count agrees with the space
        /// chosen here.
        /// </summary>
        public static ImGearColorSpace GetTargetColorSpace(ImGearDIB image)
        {
            ImGearColorSpaceIDs id = ImGearColorSpaceIDs.NONE;
            if (image is DibBitmap)
            {
                id = ImGearColorSpaceIDs.Gy;
            }
            else
            {
                // Masking with ColorMask keeps only the color-model bits, so flags outside that
                // mask do not change the case taken.
                switch (image.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask)
                {
                    case ImGearColorSpaceIDs.Gy:
                        if (image.ColorSpace.ContainsAlpha)
                        {
                            id = ImGearColorSpaceIDs.RGB;
                        }
                        else
                            id = ImGearColorSpaceIDs.Gy;
                        break;
                    case ImGearColorSpaceIDs.I:
                        // With a ramp palette the index values can be read as gray levels; any
                        // other palette is expanded to three channels.
                        if (image.ChannelDepths[0] <= 8 && ScanlineSource.IsLinearRamp(image.Palette))
                        {
                            id = ImGearColorSpaceIDs.Gy;
                        }
                        else
                            id = ImGearColorSpaceIDs.RGB;
                        break;
                    default:
                        id = ImGearColorSpaceIDs.RGB;
                        break;
                }
            }

            return new ImGearColorSpace(id);
        }

        /// <summary>
        /// Returns one entry per output channel, all with the same depth. For example, 16-bit gray
        /// with alpha gives {16, 16, 16}, 4-bit indexed with a ramp palette gives {8}, and a
        /// DibBitmap gives {8}.
        /// </summary>
        public static int[] GetChannelDepths(ImGearDIB image)
        {
            int depth = 0;
            int count = 0;
            if (image is DibBitmap)
            {
                depth = 8;
                count = 1;
            }
            else
            {
                switch (image.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask)
                {
                    case ImGearColorSpaceIDs.Gy:
                        if (image.ColorSpace.ContainsAlpha)
                        {
                            count = 3;
                        }
                        else
                            count = 1;
                        // Gray depths below 8 are raised to 8, while deeper gray keeps its own
                        // depth.
                        if (image.ChannelDepths[0] > 8)
                        {
                            depth = image.ChannelDepths[0];
                        }
                        else
                            depth = 8;
                        break;
                    case ImGearColorSpaceIDs.I:
                        depth = 8;
                        if (image.ChannelDepths[0] <= 8 && ScanlineSource.IsLinearRamp(image.Palette))
                        {
                            count = 1;
                        }
                        else
                            count = 3;
                        break;
                    default:
                        depth = 8;
                        count = 3;
                        break;
                }
            }

            // count is 1 or 3 on every path, so the returned array is never empty.
            int[] depths = new int[count];
            for (int index = 0; index < depths.Length; index++)
            {
                depths[index] = depth;
            }

            return depths;
        }

        /// <summary>
        /// Builds the ScanlineSource and every per-column table; once it returns, Resample can be
        /// called for any target row. image must be an AlignedDib. The three rectangles give the
        /// source area, the full output size used for the ratios, and the part of the output
        /// actually produced.
        /// </summary>
        public AreaAverageResampler(ImGearDIB image, ImGearRectangle sourceRectangle, ImGearRectangle outputRectangle, ImGearRectangle targetRectangle, int qualityPercent, ImGearLUT lut, ImGearColorProfile colorProfile)
        {
            weightScale = 256;
            dib = (AlignedDib)image;
            scanlineSource = new ScanlineSource();
            scanlineSource.Initialize(dib, lut, colorProfile);
            sourceRect = new ImGearRectangle(sourceRectangle);
            outputRect = new ImGearRectangle(outputRectangle);
            targetRect = new ImGearRectangle(targetRectangle);
            quality = qualityPercent;
            // Quality outside 1..100 is pulled into range: zero or negative becomes 50 and
            // anything above 100 becomes 100.
            if (quality <= 0)
            {
                quality = 50;
            }

            if (quality > 100)
            {
                quality = 100;
            }

            // rowMap is read at targetTop for every source row, and columnMap is read at
            // targetLeft for every column span.
            columnMap = IndexedResampler.BuildIndexMap(outputRectangle.Width, sourceRectangle.Width);
            rowMap = IndexedResampler.BuildIndexMap(outputRectangle.Height, sourceRectangle.Height);
            sourceWidth = sourceRect.Width;
            sourceHeight = sourceRect.Height;
            outputWidth = outputRect.Width;
            outputHeight = outputRect.Height;
            verticalScale = (double)sourceHeight / outputHeight;
            // For verticalScale 2.5 this gives (int)4.5 = 4 slots, enough for a window from 0.9 to
            // 3.4, which touches rows 0 to 3.
            maxRowTaps = (int)(verticalScale + 1.0 + 1.0);
            horizontalScale = (double)sourceWidth / outputWidth;
            ComputeScaleWeights();
            // For example, 2.5 × 2.5 × 256 = 1600: an output pixel collects 6.25 source pixels,
            // each at full weight 256.
            normalizer = (int)(horizontalScale * verticalScale * weightScale);
            // For sources whose channel 0 depth is below 3, the bias is half the normalizer. This
            // is added on top of the half the workers already add, so the result leans one step
            // upward.
            if (scanlineSource.GetChannelDepth(0) < 3)
            {
                rounding = (int)(normalizer / 2);
            }
            else
                rounding = 0;

            // Same bound as maxRowTaps, applied to columns.
            maxColumnTaps = (int)(horizontalScale + 1.0 + 1.0);
            int column;
            int rowBytes = 0;
            rowBytes = GetRowBytes();
            rowBuffer = new byte[rowBytes];
            rowWeights = new int[maxRowTaps];
            targetTop = outputRect.Height - (targetRect.Top + targetRect.Height);
            targetHeight = targetRect.Height;
            targetTop = targetRect.Top;
            targetLeft = targetRect.Left;
            targetWidth = targetRect.Width;
            // Allocates maxColumnTaps slots for each target column; they are cleared below and
            // then filled column by column.
            columnWeights = new int[maxColumnTaps * targetWidth];
            columnSpans = new ImGearPoint[targetWidth];
            for (int index = 0; index < columnWeights.Length; index++)
            {
                columnWeights[index] = 0;
            }

            // first and second refer to the same element, so this zeroes both X and Y of every
            // span.
            for (column = 0; column < columnSpans.Length; column++)
            {
                ref ImGearPoint first = ref columnSpans[column];
                ref ImGearPoint second = ref columnSpans[column];
                first.X = second.Y = 0;
            }

            weightView = ArrayAccessor.CreateView(columnWeights, 0);
            // Worked example with horizontalScale 2.5: column 0 covers source positions 0 to 2.5,
            // giving span 3 with weights 256, 256, 128. Column 1 covers 2.5 to 5.0, giving start 2
            // and span 3 with weights 128, 256, 256. Each set sums to 640 = 2.5 × 256.
            for (column = 0; column < targetWidth; column++)
            {
                int tap, start, end, span;
                double fraction;
                // Moves the view to this column's slot block, so the tap indexes written below are
                // relative to it.
                weightView.SetOffset(maxColumnTaps * column);
                // Every slot starts at full weight; only the two edge slots are lowered
                // afterwards.
                for (tap = 0; tap < maxColumnTaps; tap++)
                {
                    weightView.WriteInt(tap, (int)weightScale);
                }

                // Takes the fractional part of the column's start in source coordinates. A start
                // on an exact pixel boundary keeps full weight for the first source column.
                // Otherwise only the part after the start counts: a start of 2.5 gives 1 - 0.5 =
                // 0.5, stored as 128.
                fraction = column * horizontalScale - (int)(column * horizontalScale);
                if (fraction == 0.0)
                {
                    fraction = 1.0;
                }
                else
                {
                    fraction = 1.0 - fraction;
                }

                weightView.WriteInt(0, (int)(fraction * weightScale));
                start = (int)(column * horizontalScale);
                // The end is rounded up only when it lies more than 1e-05 past a whole column, so
                // an end that sits just above a whole number through floating-point error does not
                // pull in one more column.
                if ((column + 1) * horizontalScale - (int)((column + 1) * horizontalScale) > 1e-05)
                {
                    end = (int)((column + 1) * horizontalScale) + 1;
                }
                else
                {
                    end = (int)((column + 1) * horizontalScale);
                }

                // Clamps the run so it never reaches past the right edge of the source rectangle.
                if (end > sourceWidth)
                {
                    end = sourceWidth;
                }

                // span is the number of source columns this target column reads; for scale 2.5 and
                // column 1 it is 5 - 2 = 3.
                span = end - start;
                // The last source column counts only for the part the window covers; an end on a
                // whole column keeps full weight.
                if ((column + 1) * horizontalScale - (int)((column + 1) * horizontalScale) > 1e-05)
                {
                    fraction = (column + 1) * horizontalScale - (int)((column + 1) * horizontalScale);
                }
                else
                {
                    fraction = 1.0;
                }

                // Writes the end weight into slot span-1; when span is 1 this lands on slot 0 and
                // replaces the start weight written above.
                weightView.WriteInt(span - 1, (int)(fraction * weightScale));
                // Converts the start into an absolute source column: rectangle left, plus the
                // start within the window, plus the columnMap entry at targetLeft.
                columnSpans[column].X = sourceRect.Left + start + columnMap[targetLeft];
                columnSpans[column].Y = span;
                // When the block has spare slots, the slot right after the run is set to 0.
                if (span < maxColumnTaps)
                {
                    weightView.WriteInt(span, 0);
                }
            }

        }

        /// <summary>
        /// Fills the target row numbered row into destination. Unsigned sources, and sources whose
        /// ScanlineSource expands a palette, go to the worker for 1, 2 or 4 bytes per pixel.
        /// Three-byte pixels, and signed sources without palette expansion, match no worker, and
        /// destination is left as it was.
        /// </summary>
        public void Resample(ImGearArrayRef destination, int column, int row)
        {
            if (!scanlineSource.IsSigned() || scanlineSource.expandsPalette)
            {
                switch (scanlineSource.GetBytesPerPixel())
                {
                    case 3:
                        break;
                    case 1:
                        ResampleBytes(destination, column, row);
                        break;
                    case 2:
                        ResampleUShorts(destination, column, row);
                        break;
                    case 4:
                        ResampleUInts(destination, column, row);
                        break;
                }
            }
            else
            {
                switch (scanlineSource.GetChannelDepths()[0])
                {
                    case 1:
                        break;
                    case 2:
                        break;
                    case 3:
                        break;
                    case 4:
                        break;
                }
            }

        }

        /// <summary>
        /// Produces one output row for 1-byte samples in two passes. The vertical pass sums
        /// weighted source rows per sample into rowSums. The horizontal pass then folds each target
        /// column's run of source columns into channel sums and divides by normalizer. A row
        /// outside 0 to targetHeight-1 returns without writing.
        /// </summary>
        public void ResampleBytes(ImGearArrayRef destination, int column, int row)
        {
            int outputRow, x;
            int channels = scanlineSource.GetChannelCount();
            outputRow = row;
            GetRowBytes();
            bool isSigned = scanlineSource.IsSigned();
            // One accumulator per source row byte, indexed by column × channels + channel. The
            // ulong type holds sums of 8-bit samples times weights up to 256 times row
            // multipliers.
            ulong[] rowSums = new ulong[GetDepth()];
            if (outputRow >= 0 && outputRow < targetHeight)
            {
                int index = 0;
                int firstRow = 0;
                int lastRow = 0;
                int rowCount = 0;
                double fraction = 0.0;
                // Resets every row slot to full weight, since the previous call may have left edge
                // weights in them.
                for (index = 0; index < maxRowTaps; index++)
                {
                    rowWeights[index] = (int)weightScale;
                }

                // Worked example with verticalScale 2.5 and row 1: the window starts at 2.5, so
                // firstRow is 2 and the first row's weight is (1 - 0.5) × 256 = 128.
                fraction = outputRow * verticalScale - (int)(outputRow * verticalScale);
                if (fraction == 0.0)
                {
                    fraction = 1.0;
                }
                else
                {
                    fraction = 1.0 - fraction;
                }

                rowWeights[0] = (int)(fraction * weightScale);
                firstRow = (int)(outputRow * verticalScale);
                // Unlike the column tables, the row end is rounded up for any fractional part
                // above 0.0, with no tolerance.
                if ((outputRow + 1) * verticalScale - (int)((outputRow + 1) * verticalScale) > 0.0)
                {
                    lastRow = (int)((outputRow + 1) * verticalScale) + 1;
                }
                else
                {
                    lastRow = (int)((outputRow + 1) * verticalScale);
                }

                if (lastRow > sourceHeight)
                {
                    lastRow = sourceHeight;
                }

                // In the same example the end is 5.0, so lastRow is 5, rowCount is 3, and the last
                // row keeps weight 256.
                rowCount = lastRow - firstRow;
                if ((outputRow + 1) * verticalScale - (int)((outputRow + 1) * verticalScale) > 0.0)
                {
                    fraction = (outputRow + 1) * verticalScale - (int)((outputRow + 1) * verticalScale);
                }
                else
                {
                    fraction = 1.0;
                }

                // When rowCount is 1, this write replaces the start weight in slot 0, as in the
                // column tables.
                rowWeights[rowCount - 1] = (int)(fraction * weightScale);
                ArrayCodec.FillULongs(rowSums, 0);
                int sampleCount = channels * scanlineSource.GetWidth();
                // Interior rows are those at full weight. A partly covered first or last row is
                // taken out of the interior and is always read, at its own weight.
                int innerStart = 0, innerCount = rowCount;
                if (rowWeights[0] != weightScale)
                {
                    innerStart = 1;
                    innerCount--;
                }

                if (rowWeights[rowCount - 1] != weightScale)
                {
                    innerCount--;
                }

                int sampledCount = 0;
                sampledRows = new int[rowCount];
                rowMultipliers = new int[rowCount];
                int rowsToRead;
                ArrayAccessor output;
                ulong[] partialSums, edgeSums, innerSums;
                ImGearPoint[] spans;
                int[] weights;
                for (int m = 0; m < rowMultipliers.Length; m++)
                {
                    rowMultipliers[m] = 1;
                }

                rowsToRead = 0;
                // Edge rows are listed first: offset 0 for a partial first row, and rowCount-1 for
                // a last row that was excluded from the interior.
                if (innerStart > 0)
                {
                    sampledRows[sampledCount++] = 0;
                }

                if ((innerStart + Math.Max(0, innerCount)) < rowCount)
                {
                    sampledRows[sampledCount++] = (int)(rowCount - 1);
                }

                // Reads about quality percent of the interior rows at an even step, giving each
                // read row a multiplier for the rows it stands for. For example, 5 interior rows
                // at quality 50 give samples = (int)(2.5 + 0.5) = 3, step = (int)(1.67 + 0.5) = 2
                // and steps = 2. Offsets innerStart and innerStart + 2 are read with multipliers 2
                // and 2 + 1 = 3, which sum to 5.
                if (innerCount > 0)
                {
                    rowsToRead = sampledCount;
                    int samples = (int)(innerCount * quality / 100.0 + 0.5);
                    if (samples == 0)
                    {
                        samples = 1;
                    }

                    int step = (int)((double)innerCount / samples + 0.5);
                    if (step == 0)
                    {
                        step = 1;
                    }

                    int steps = innerCount / step;
                    for (index = 0; index < steps; index++)
                    {
                        sampledRows[sampledCount + index] = (int)(innerStart + index * step);
                        rowMultipliers[sampledCount + index] = step;
                    }

                    // Rows left over after whole steps are added to the last sampled entry,
                    // keeping the multipliers' total equal to innerCount.
                    rowMultipliers[sampledCount + (index - 1)] += innerCount - steps * step;
                    rowsToRead += steps;
                }
                else
                    rowsToRead = rowCount;

                index = 0;
                for (; index < rowsToRead; index++)
                {
                    // Absolute row = rectangle top + rowMap entry at targetTop + window start +
                    // offset. It is clamped to the source image's last row, so a window running
                    // past the bottom reads that row again.
                    int sourceRow = sourceRect.Top + rowMap[targetTop] + firstRow + sampledRows[index];
                    if (sourceRow >= scanlineSource.source.Height)
                    {
                        sourceRow = scanlineSource.source.Height - 1;
                    }

                    ArrayAccessor sourceView = ArrayAccessor.FromRef(scanlineSource.GetRow(sourceRow));
                    int sample = 0;
                    // Weight of that row times the rows it stands for; an interior row read with
                    // multiplier 2 adds 512 × its sample value.
                    ulong rowWeight = (ulong)(rowWeights[sampledRows[index]] * rowMultipliers[index]);
                    for (sample = 0; sample < sampleCount; sample++)
                    {
                        ulong weighted = sourceView.PeekByte(sample, (byte)0) * rowWeight;
                        rowSums[sample] += weighted;
                    }
                }

                // Horizontal pass: each target column is reduced from rowSums and written as
                // channels consecutive values.
                output = ArrayAccessor.FromRef(destination);
                partialSums = new ulong[channels];
                // edgeSums and partialSums name the same array, so clearing through either clears
                // both.
                edgeSums = partialSums;
                innerSums = new ulong[channels];
                spans = columnSpans;
                weights = columnWeights;
                weightView = ArrayAccessor.CreateView(weights, 0);
                for (x = 0; x < targetWidth; x++)
                {
                    int tap = 0, position = 0;
                    int channel = 0;
                    for (index = 0; index < partialSums.Length; index++)
                    {
                        edgeSums[index] = 0;
                        innerSums[index] = 0;
                    }

                    // At a horizontal scale of exactly 1, each target column reads only its single
                    // source column at weight 1, which matches a normalizer of 1 × verticalScale ×
                    // 256.
                    if (horizontalScale == 1.0)
                    {
                        tap = 0;
                        position = (spans[x].X + tap) * channels;
                        channel = 0;
                        for (; channel < channels; channel++)
                        {
                            innerSums[channel] += rowSums[position + channel];
                        }
                    }
                    else
                    {
                        // Interior taps 1 to span-2 are added unscaled. The two edge taps are
                        // multiplied by their slot weight and divided by weightScale, so a
                        // full-weight edge also counts once.
                        weightView.SetOffset(maxColumnTaps * x);
                        tap = 1;
                        for (; tap < spans[x].Y - 1; tap++)
                        {
                            position = (spans[x].X + tap) * channels;
                            channel = 0;
                            for (; channel < channels; channel++)
                            {
                                innerSums[channel] += rowSums[position + channel];
                            }
                        }

                        tap = 0;
                        position = (spans[x].X + tap) * channels;
                        channel = 0;
                        for (; channel < channels; channel++)
                        {
                            // The multiply happens in long before dividing by weightScale, so
                            // fractional edge weights keep the low bits of the sum.
                            edgeSums[channel] += (ulong)((long)rowSums[position + channel] * weightView.GetInt(tap)) / weightScale;
                        }

                        tap = spans[x].Y - 1;
                        position = (spans[x].X + tap) * channels;
                        channel = 0;
                        for (; channel < channels; channel++)
                        {
                            edgeSums[channel] += (ulong)((long)rowSums[position + channel] * weightView.GetInt(tap)) / weightScale;
                        }
                    }

                    channel = 0;
                    for (; channel < channels; channel++)
                    {
                        // Adds half the normalizer, plus rounding, before integer division.
                        // Example with both scales 2 and every sample 100: each source column
                        // holds 2 × 256 × 100 = 51200, two taps sum to 102400, and (102400 + 512)
                        // / 1024 = 100.
                        ulong half = (ulong)(normalizer >> 1);
                        ulong value = (ulong)((long)(edgeSums[channel] + innerSums[channel]) + rounding + (long)half) / (ulong)normalizer;
                        // The truncated value is stored first; for unsigned sources anything above
                        // 255 is then overwritten with 255.
                        output.SetByte(channel, (byte)value);
                        if (!isSigned && value > 255)
                        {
                            output.SetByte(channel, (byte)255);
                        }
                    }

                    // Advances by one pixel, so destination receives targetWidth × channels bytes
                    // in column order from its starting offset.
                    output.SetOffset(output.GetOffset() + channels);
                }
            }
        }

        /// <summary>
        /// Runs the same two passes as ResampleBytes for 2-byte samples, with a 65535 ceiling for
        /// unsigned sources. It creates a fresh view at each column's slot block instead of moving
        /// one view. When rounding is 0 it also weights the edge taps by dividing the row sum by
        /// weightScale first and then multiplying by the slot weight.
        /// </summary>
        public void ResampleUShorts(ImGearArrayRef destination, int column, int row)
        {
            int outputRow, x;
            int channels = scanlineSource.GetChannelCount();
            outputRow = row;
            GetRowBytes();
            bool isSigned = scanlineSource.IsSigned();
            ulong[] rowSums = new ulong[GetDepth()];
            if (outputRow >= 0 && outputRow < targetHeight)
            {
                int index = 0;
                int firstRow = 0;
                int lastRow = 0;
                int rowCount = 0;
                double fraction = 0.0;
                for (index = 0; index < maxRowTaps; index++)
                {
                    // Resets every row slot to full weight, since an earlier call may have left
                    // edge weights in them.
                    rowWeights[index] = (int)weightScale;
                }

                fraction = outputRow * verticalScale - (int)(outputRow * verticalScale);
                if (fraction == 0.0)
                {
                    fraction = 1.0;
                }
                else
                {
                    fraction = 1.0 - fraction;
                }

                rowWeights[0] = (int)(fraction * weightScale);
                firstRow = (int)(outputRow * verticalScale);
                if ((outputRow + 1) * verticalScale - (int)((outputRow + 1) * verticalScale) > 0.0)
                {
                    lastRow = (int)((outputRow + 1) * verticalScale) + 1;
                }
                else
                {
                    lastRow = (int)((outputRow + 1) * verticalScale);
                }

                if (lastRow > sourceHeight)
                {
                    lastRow = sourceHeight;
                }

                rowCount = lastRow - firstRow;
                if ((outputRow + 1) * verticalScale - (int)((outputRow + 1) * verticalScale) > 0.0)
                {
                    fraction = (outputRow + 1) * verticalScale - (int)((outputRow + 1) * verticalScale);
                }
                else
                {
                    fraction = 1.0;
                }

                rowWeights[rowCount - 1] = (int)(fraction * weightScale);
                ArrayCodec.FillULongs(rowSums, 0);
                int sampleCount = channels * scanlineSource.GetWidth();
                int innerStart = 0, innerCount = rowCount;
                if (rowWeights[0] != weightScale)
                {
                    innerStart = 1;
                    innerCount--;
                }

                if (rowWeights[rowCount - 1] != weightScale)
                {
                    innerCount--;
                }

                int sampledCount = 0;
                sampledRows = new int[rowCount];
                rowMultipliers = new int[rowCount];
                int rowsToRead;
                ArrayAccessor output;
                ulong[] partialSums, edgeSums, innerSums;
                ImGearPoint[] spans;
                int[] weights;
                for (int m = 0; m < rowMultipliers.Length; m++)
                {
                    rowMultipliers[m] = 1;
                }

                rowsToRead = 0;
                if (innerStart > 0)
                {
                    sampledRows[sampledCount++] = 0;
                }

                if ((innerStart + Math.Max(0, innerCount)) < rowCount)
                {
                    sampledRows[sampledCount++] = (int)(rowCount - 1);
                }

                // Same interior sampling as the byte worker: about quality percent of full-weight
                // rows, with multipliers that sum to innerCount.
                if (innerCount > 0)
                {
                    rowsToRead = sampledCount;
                    int samples = (int)(innerCount * quality / 100.0 + 0.5);
                    if (samples == 0)
                    {
                        samples = 1;
                    }

                    int step = (int)((double)innerCount / samples + 0.5);
                    if (step == 0)
                    {
                        step = 1;
                    }

                    int steps = innerCount / step;
                    for (index = 0; index < steps; index++)
                    {
                        sampledRows[sampledCount + index] = (int)(innerStart + index * step);
                        rowMultipliers[sampledCount + index] = step;
                    }

                    rowMultipliers[sampledCount + (index - 1)] += innerCount - steps * step;
                    rowsToRead += steps;
                }
                else
                    rowsToRead = rowCount;

                index = 0;
                for (; index < rowsToRead; index++)
                {
                    // Offset by the rectangle top and the rowMap entry at targetTop, and clamped
                    // to the last row of the source image.
                    int sourceRow = sourceRect.Top + rowMap[targetTop] + firstRow + sampledRows[index];
                    if (sourceRow >= scanlineSource.source.Height)
                    {
                        sourceRow = scanlineSource.source.Height - 1;
                    }

                    ArrayAccessor sourceView = ArrayAccessor.FromRef(scanlineSource.GetRow(sourceRow));
                    int sample = 0;
                    ulong rowWeight = (ulong)(rowWeights[sampledRows[index]] * rowMultipliers[index]);
                    for (sample = 0; sample < sampleCount; sample++)
                    {
                        // Each 16-bit sample is multiplied by its row weight times multiplier
                        // before being added to its column's accumulator.
                        ulong weighted = sourceView.PeekUShort(sample, (ushort)0) * rowWeight;
                        rowSums[sample] += weighted;
                    }
                }

                output = ArrayAccessor.FromRef(destination);
                partialSums = new ulong[channels];
                edgeSums = partialSums;
                innerSums = new ulong[channels];
                spans = columnSpans;
                weights = columnWeights;
                for (x = 0; x < targetWidth; x++)
                {
                    int tap = 0, position = 0;
                    int channel = 0;
                    for (index = 0; index < partialSums.Length; index++)
                    {
                        edgeSums[index] = 0;
                        innerSums[index] = 0;
                    }

                    if (horizontalScale == 1.0)
                    {
                        tap = 0;
                        position = (spans[x].X + tap) * channels;
                        channel = 0;
                        for (; channel < channels; channel++)
                        {
                            innerSums[channel] += rowSums[position + channel];
                        }
                    }
                    else
                    {
                        // Creates a view whose offset is this column's slot block, so tap 0 and
                        // tap span-1 index the edge weights directly.
                        weightView = ArrayAccessor.CreateView(weights, maxColumnTaps * x);
                        tap = 1;
                        for (; tap < spans[x].Y - 1; tap++)
                        {
                            position = (spans[x].X + tap) * channels;
                            channel = 0;
                            for (; channel < channels; channel++)
                            {
                                innerSums[channel] += rowSums[position + channel];
                            }
                        }

                        tap = 0;
                        position = (spans[x].X + tap) * channels;
                        // With a nonzero rounding bias, the edge sum is multiplied by the slot
                        // weight before dividing by weightScale.
                        if (rounding > 0)
                        {
                            channel = 0;
                            for (; channel < channels; channel++)
                            {
                                edgeSums[channel] += (ulong)((long)rowSums[position + channel] * weightView.GetInt(tap)) / weightScale;
                            }
                        }
                        else
                        {
                            channel = 0;
                            for (; channel < channels; channel++)
                            {
                                // Dividing first drops the part of the sum below weightScale: a
                                // sum of 1000 at weight 128 gives 1000 / 256 = 3, then 3 × 128 =
                                // 384, against 500 on the multiply-first path.
                                edgeSums[channel] += rowSums[position + channel] / weightScale * (ulong)weightView.GetInt(tap);
                            }
                        }

                        tap = spans[x].Y - 1;
                        position = (spans[x].X + tap) * channels;
                        if (rounding > 0)
                        {
                            channel = 0;
                            for (; channel < channels; channel++)
                            {
                                edgeSums[channel] += (ulong)((long)rowSums[position + channel] * weightView.GetInt(tap)) / weightScale;
                            }
                        }
                        else
                        {
                            channel = 0;
                            for (; channel < channels; channel++)
                            {
                                edgeSums[channel] += rowSums[position + channel] / weightScale * (ulong)weightView.GetInt(tap);
                            }
                        }
                    }

                    channel = 0;
                    for (; channel < channels; channel++)
                    {
                        ulong half = (ulong)(normalizer >> 1);
                        // Same rounding as the byte worker: half the normalizer plus the rounding
                        // bias are added before the division.
                        ulong value = (ulong)((long)(edgeSums[channel] + innerSums[channel]) + rounding + (long)half) / (ulong)normalizer;
                        output.SetUShort(channel, (ushort)value);
                        // The truncated value is stored first; for unsigned sources anything above
                        // 65535 is then overwritten with 65535.
                        if (!isSigned && value > 65535)
                        {
                            output.SetUShort(channel, (ushort)65535);
                        }
                    }

                    output.SetOffset(output.GetOffset() + channels);
                }
            }
        }

        /// <summary>
        /// Runs the same passes as ResampleUShorts for 4-byte samples. Edge weights are read with
        /// GetUInt, and results above 0xffffffff are capped for unsigned sources.
        /// </summary>
        public void ResampleUInts(ImGearArrayRef destination, int column, int row)
        {
            int outputRow, x;
            int channels = scanlineSource.GetChannelCount();
            outputRow = row;
            GetRowBytes();
            bool isSigned = scanlineSource.IsSigned();
            ulong[] rowSums = new ulong[GetDepth()];
            if (outputRow >= 0 && outputRow < targetHeight)
            {
                int index = 0;
                int firstRow = 0;
                int lastRow = 0;
                int rowCount = 0;
                double fraction = 0.0;
                for (index = 0; index < maxRowTaps; index++)
                {
                    rowWeights[index] = (int)weightScale;
                }

                fraction = outputRow * verticalScale - (int)(outputRow * verticalScale);
                if (fraction == 0.0)
                {
                    fraction = 1.0;
                }
                else
                {
                    fraction = 1.0 - fraction;
                }

                rowWeights[0] = (int)(fraction * weightScale);
                firstRow = (int)(outputRow * verticalScale);
                if ((outputRow + 1) * verticalScale - (int)((outputRow + 1) * verticalScale) > 0.0)
                {
                    lastRow = (int)((outputRow + 1) * verticalScale) + 1;
                }
                else
                {
                    lastRow = (int)((outputRow + 1) * verticalScale);
                }

                if (lastRow > sourceHeight)
                {
                    lastRow = sourceHeight;
                }

                rowCount = lastRow - firstRow;
                if ((outputRow + 1) * verticalScale - (int)((outputRow + 1) * verticalScale) > 0.0)
                {
                    fraction = (outputRow + 1) * verticalScale - (int)((outputRow + 1) * verticalScale);
                }
                else
                {
                    fraction = 1.0;
                }

                rowWeights[rowCount - 1] = (int)(fraction * weightScale);
                // Clears the accumulators before this row's weighted sums are added.
                ArrayCodec.FillULongs(rowSums, 0);
                int sampleCount = channels * scanlineSource.GetWidth();
                int innerStart = 0, innerCount = rowCount;
                if (rowWeights[0] != weightScale)
                {
                    innerStart = 1;
                    innerCount--;
                }

                if (rowWeights[rowCount - 1] != weightScale)
                {
                    innerCount--;
                }

                int sampledCount = 0;
                sampledRows = new int[rowCount];
                rowMultipliers = new int[rowCount];
                int rowsToRead;
                ArrayAccessor output;
                ulong[] partialSums, edgeSums, innerSums;
                ImGearPoint[] spans;
                int[] weights;
                for (int m = 0; m < rowMultipliers.Length; m++)
                {
                    rowMultipliers[m] = 1;
                }

                rowsToRead = 0;
                if (innerStart > 0)
                {
                    sampledRows[sampledCount++] = 0;
                }

                if ((innerStart + Math.Max(0, innerCount)) < rowCount)
                {
                    sampledRows[sampledCount++] = (int)(rowCount - 1);
                }

                if (innerCount > 0)
                {
                    rowsToRead = sampledCount;
                    int samples = (int)(innerCount * quality / 100.0 + 0.5);
                    if (samples == 0)
                    {
                        samples = 1;
                    }

                    int step = (int)((double)innerCount / samples + 0.5);
                    if (step == 0)
                    {
                        step = 1;
                    }

                    int steps = innerCount / step;
                    for (index = 0; index < steps; index++)
                    {
                        sampledRows[sampledCount + index] = (int)(innerStart + index * step);
                        rowMultipliers[sampledCount + index] = step;
                    }

                    rowMultipliers[sampledCount + (index - 1)] += innerCount - steps * step;
                    rowsToRead += steps;
                }
                else
                    rowsToRead = rowCount;

                index = 0;
                for (; index < rowsToRead; index++)
                {
                    int sourceRow = sourceRect.Top + rowMap[targetTop] + firstRow + sampledRows[index];
                    if (sourceRow >= scanlineSource.source.Height)
                    {
                        sourceRow = scanlineSource.source.Height - 1;
                    }

                    ArrayAccessor sourceView = ArrayAccessor.FromRef(scanlineSource.GetRow(sourceRow));
                    int sample = 0;
                    ulong rowWeight = (ulong)(rowWeights[sampledRows[index]] * rowMultipliers[index]);
                    for (sample = 0; sample < sampleCount; sample++)
                    {
                        // Each 32-bit sample is widened and multiplied by its row weight times
                        // multiplier, then added to its column's accumulator.
                        ulong weighted = sourceView.PeekUInt(sample, 0u) * rowWeight;
                        rowSums[sample] += weighted;
                    }
                }

                output = ArrayAccessor.FromRef(destination);
                partialSums = new ulong[channels];
                edgeSums = partialSums;
                innerSums = new ulong[channels];
                spans = columnSpans;
                weights = columnWeights;
                for (x = 0; x < targetWidth; x++)
                {
                    int tap = 0, position = 0;
                    int channel = 0;
                    for (index = 0; index < partialSums.Length; index++)
                    {
                        edgeSums[index] = 0;
                        innerSums[index] = 0;
                    }

                    if (horizontalScale == 1.0)
                    {
                        tap = 0;
                        position = (spans[x].X + tap) * channels;
                        channel = 0;
                        for (; channel < channels; channel++)
                        {
                            innerSums[channel] += rowSums[position + channel];
                        }
                    }
                    else
                    {
                        // Creates a view positioned at this column's slot block, as in the 2-byte
                        // worker.
                        weightView = ArrayAccessor.CreateView(weights, maxColumnTaps * x);
                        tap = 1;
                        for (; tap < spans[x].Y - 1; tap++)
                        {
                            position = (spans[x].X + tap) * channels;
                            channel = 0;
                            for (; channel < channels; channel++)
                            {
                                innerSums[channel] += rowSums[position + channel];
                            }
                        }

                        tap = 0;
                        position = (spans[x].X + tap) * channels;
                        if (rounding > 0)
                        {
                            channel = 0;
                            for (; channel < channels; channel++)
                            {
                                // Here the multiply comes first in ulong arithmetic, followed by
                                // the division by weightScale.
                                edgeSums[channel] += rowSums[position + channel] * weightView.GetUInt(tap) / weightScale;
                            }
                        }
                        else
                        {
                            channel = 0;
                            for (; channel < channels; channel++)
                            {
                                // Divides first, as in the 2-byte worker, so the part of the sum
                                // below weightScale is not carried into the edge contribution.
                                edgeSums[channel] += rowSums[position + channel] / weightScale * weightView.GetUInt(tap);
                            }
                        }

                        tap = spans[x].Y - 1;
                        position = (spans[x].X + tap) * channels;
                        if (rounding > 0)
                        {
                            channel = 0;
                            for (; channel < channels; channel++)
                            {
                                edgeSums[channel] += rowSums[position + channel] * weightView.GetUInt(tap) / weightScale;
                            }
                        }
                        else
                        {
                            channel = 0;
                            for (; channel < channels; channel++)
                            {
                                edgeSums[channel] += rowSums[position + channel] / weightScale * weightView.GetUInt(tap);
                            }
                        }
                    }

                    channel = 0;
                    for (; channel < channels; channel++)
                    {
                        ulong half = (ulong)(normalizer >> 1);
                        // Rounds the same way as the other workers, with half the normalizer plus
                        // the rounding bias added before the division.
                        ulong value = (ulong)((long)(edgeSums[channel] + innerSums[channel]) + rounding + (long)half) / (ulong)normalizer;
                        output.SetUInt(channel, (uint)value);
                        // The value is truncated to uint first; for unsigned sources a result
                        // above 0xffffffff is then overwritten with 0xffffffff.
                        if (!isSigned && value > 0xffffffff)
                        {
                            output.SetUInt(channel, 0xffffffff);
                        }
                    }

                    // Advances by one pixel, so destination receives targetWidth × channels 32-bit
                    // values in column order.
                    output.SetOffset(output.GetOffset() + channels);
                }
            }
        }
    }
}
