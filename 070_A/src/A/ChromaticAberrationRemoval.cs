/*
 * Reprocesses each RGB channel whose entry in beadSize differs from 1 and leaves the outer strips
 * of the page with their original pixels. The page is converted to RGB if needed. Four edge
 * strips, as wide as the largest per-channel reduction, are copied from the unchanged page. Each
 * affected channel is extracted, run through BorderReduceResize and written back. The saved strips
 * are then merged back over the edges, and the page is converted back to its original color space.
 */
using ImageGear.Core;
using ImageGear.Processing;

namespace A
{
    class ChromaticAberrationRemoval
    {
        /// <summary>
        /// beadSize is indexed by channel and needs at least three entries. borderSize is passed
        /// unchanged to BorderReduceResize for every processed channel.
        /// </summary>
        public ChromaticAberrationRemoval(ImGearRasterPage pg, double[] beadSize, ImGearPoint borderSize)
        {
            //init
            int considerBorderSize = 0;
            int width = pg.DIB.Width;
            int height = pg.DIB.Height;
            // The original color space is kept so the page can be converted back once the channels
            // are done.
            ImGearColorSpaceIDs imgCmdType = pg.DIB.ColorSpace.Value;

            if (imgCmdType != ImGearColorSpaceIDs.ImGCDSIDRGB)
            {
                ImGearRasterProcessing.ConvertColorSpace(pg, new ImGearColorSpace(ImGearColorSpaceIDs.ImGCDSIDRGB));
            }

            //calc the border size, because the (x-1, y) and (x, y-1) affectes the (x, y)
            for (int i = 0; i < 3; i++)
            {
                // For example, beadSize 1.01 on a 1000-pixel side gives 1 - 1/1.01 ≈ 0.0099, so
                // 9.9 truncates to 9. A beadSize at or below 1 gives a rate of zero or less and
                // never raises the border.
                double reductionRate = 1.0 - 1.0 / beadSize[i];
                if (reductionRate * width > considerBorderSize)
                {
                    considerBorderSize =
                        (int)(reductionRate * width);
                }
                if (reductionRate * height > considerBorderSize)
                {
                    considerBorderSize =
                        (int)(reductionRate * height);
                }
            }

            //copy each side of the original image
            ImGearRasterPage topPg = pg.DuplicateRect(
                new ImGearRectangle(new ImGearPoint(0, 0), new ImGearPoint(width - 1, considerBorderSize)));
            // The strips are copied before any channel changes, so the later merges put back the
            // original pixels.
            ImGearRasterPage bottomPg = pg.DuplicateRect(
                new ImGearRectangle(new ImGearPoint(0, height - 1 - considerBorderSize), new ImGearPoint(width - 1, height - 1)));
            ImGearRasterPage leftPg = pg.DuplicateRect(
                new ImGearRectangle(new ImGearPoint(0, 0), new ImGearPoint(considerBorderSize, height - 1)));
            ImGearRasterPage rightPg = pg.DuplicateRect(
                new ImGearRectangle(new ImGearPoint(width - 1 - considerBorderSize, 0), new ImGearPoint(width - 1, height - 1)));


            for (int channel = 0; channel < 3; channel++)
            {
                // A factor of exactly 1 leaves that channel untouched and skips the copy, resize
                // and write-back.
                if (beadSize[channel] != 1)
                {
                    // The channel is processed as a separate page and then written into the same
                    // channel index of pg.
                    ImGearRasterPage channelPg = ImGearRasterProcessing.CreateChannelCopy(pg, channel);
                    BorderReduceResize(channelPg, borderSize, beadSize[channel]);
                    ImGearRasterProcessing.UpdateChannelFrom(new ImGearChannelRef(pg, channel), new ImGearChannelRef(channelPg));
                }
            }

            // The strips overlap at the corners. Every strip comes from the same unchanged page,
            // so the merge order does not change the result.
            ImGearRasterProcessing.Merge(pg, topPg, 0, 0, ImGearMergeModes.ImGMergeModeCopy);
            ImGearRasterProcessing.Merge(pg, leftPg, 0, 0, ImGearMergeModes.ImGMergeModeCopy);
            ImGearRasterProcessing.Merge(pg, rightPg, width - 1 - considerBorderSize, 0, ImGearMergeModes.ImGMergeModeCopy);
            ImGearRasterProcessing.Merge(pg, bottomPg, 0, height - 1 - considerBorderSize, ImGearMergeModes.ImGMergeModeCopy);

            // The same test as at the start, so the conversion back runs only if the page was
            // converted to RGB.
            if (imgCmdType != ImGearColorSpaceIDs.ImGCDSIDRGB)
            {
                ImGearRasterProcessing.ConvertColorSpace(pg, new ImGearColorSpace(imgCmdType));
            }
        }

        /// <summary>
        /// Each corner copy is built from a corner point of the page and borderSize. The copies are
        /// flipped, resampled with bicubic parameters set to beadSize, flipped back, and merged
        /// into channelPg at offsets taken from borderSize.
        /// </summary>
        private void BorderReduceResize(ImGearRasterPage channelPg,
                                                  ImGearPoint borderSize, double beadSize)
        {/*border data is reduce and magninfy for moderate the difference of each side's size.*/
            //copy each corner for reuse to reduce calculation time
            ImGearRasterPage lTopPg = channelPg.DuplicateRect(
                new ImGearRectangle(new ImGearPoint(0, 0), borderSize));
            ImGearRasterPage rTopPg = channelPg.DuplicateRect(
                new ImGearRectangle(new ImGearPoint(channelPg.DIB.Width - 1, 0), borderSize));
            ImGearRasterPage lBottomPg = channelPg.DuplicateRect(
                new ImGearRectangle(new ImGearPoint(0, channelPg.DIB.Height - 1), borderSize));
            ImGearRasterPage rBottomPg = channelPg.DuplicateRect(
                new ImGearRectangle(new ImGearPoint(channelPg.DIB.Width - 1, channelPg.DIB.Height - 1), borderSize));

            //reverse to current coordinate system for calculation
            ImGearProcessing.Flip(lTopPg, ImGearFlipModes.ImGHorizontalMirror);
            // The top-left copy is mirrored on both axes, the bottom-left horizontally, the
            // top-right vertically, and the bottom-right not at all. This puts the page's outer
            // corner of every copy at its bottom-right before resizing.
            ImGearProcessing.Flip(lTopPg, ImGearFlipModes.ImGVerticalMirror);
            ImGearProcessing.Flip(lBottomPg, ImGearFlipModes.ImGHorizontalMirror);
            ImGearProcessing.Flip(rTopPg, ImGearFlipModes.ImGVerticalMirror);

            //resize for output
            ImGearBicubicInterpolationOptions resizeOption = new ImGearBicubicInterpolationOptions();
            // Both bicubic parameters B and C take the same beadSize value.
            resizeOption.ParameterB(beadSize);
            resizeOption.ParameterC(beadSize);
            // With a margin of 0, each resize targets the copy's own width and height.
            int borderMargin = 0;
            ImGearProcessing.Resize(lTopPg, lTopPg.DIB.Width - borderMargin, lTopPg.DIB.Height - borderMargin, resizeOption);
            ImGearProcessing.Resize(rTopPg, rTopPg.DIB.Width - borderMargin, rTopPg.DIB.Height - borderMargin, resizeOption);
            ImGearProcessing.Resize(lBottomPg, lBottomPg.DIB.Width - borderMargin, lBottomPg.DIB.Height - borderMargin, resizeOption);
            ImGearProcessing.Resize(rBottomPg, rBottomPg.DIB.Width - borderMargin, rBottomPg.DIB.Height - borderMargin, resizeOption);

            //reverse to original coordinate system for merge
            ImGearProcessing.Flip(lTopPg, ImGearFlipModes.ImGHorizontalMirror);
            // Each mirror is its own inverse, and the two mirror axes commute. Repeating the same
            // flips therefore restores every copy's orientation.
            ImGearProcessing.Flip(lTopPg, ImGearFlipModes.ImGVerticalMirror);
            ImGearProcessing.Flip(lBottomPg, ImGearFlipModes.ImGHorizontalMirror);
            ImGearProcessing.Flip(rTopPg, ImGearFlipModes.ImGVerticalMirror);


            //merge to original page
            ImGearRasterProcessing.Merge(channelPg, lTopPg, borderMargin, borderMargin, ImGearMergeModes.ImGMergeModeCopy);
            // The right-hand copies go to column borderSize.X and the bottom copies to row
            // borderSize.Y. The left and top copies start at the margin, which is 0.
            ImGearRasterProcessing.Merge(channelPg, rTopPg, borderSize.X, borderMargin, ImGearMergeModes.ImGMergeModeCopy);
            ImGearRasterProcessing.Merge(channelPg, lBottomPg, borderMargin, borderSize.Y, ImGearMergeModes.ImGMergeModeCopy);
            ImGearRasterProcessing.Merge(channelPg, rBottomPg, borderSize.X, borderSize.Y, ImGearMergeModes.ImGMergeModeCopy);
        }
    }
}
