/*
 * Turns a single-channel 9–16-bit color-filter-array mosaic into an RGB or CMYK image the size of
 * rectangle ab. Each output sample is the mean, or a centre-weighted mean, of source samples that
 * the NeighborTable for that pixel's pattern phase lists as offsets. The tables are built once per
 * pattern cell before the pixel loop and are picked by row and column modulo the pattern size.
 * Source border rows and columns are never averaged. In the origin and whole-image cases the
 * output's edge rows and columns are then copied from their inner neighbours, and the new DIB
 * replaces the page's.
 */
namespace Imaging {
    internal sealed class CfaAverager {
        public static void ApplyCfaBinning(ImageGear.Core.ImGearRasterPage aa, ImageGear.Core.IImGearRectangle ab, ImageGear.Processing.ImGearCFAColor[,] ac, int ad, ProcessorBase ae) {
            ImageGear.Core.ImGearDIB af = aa.DIB;
            // Any other channel count or depth goes to ThrowError.
            if (af.ChannelCount != 1 || af.ChannelDepths[0] < 9 || af.ChannelDepths[0] > 16) {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB, Resources.ResourceStrings.FunctionNotApplicableToDib());
            }
            CfaPattern ag = new CfaPattern(ac);
            // A magenta-cyan over yellow-magenta 2×2 layout is replaced by the pattern built from
            // ChannelMode.DefaultChannelAlt instead of ac.
            if (ac[0, 0] == ImageGear.Processing.ImGearCFAColor.Magenta && ac[0, 1] == ImageGear.Processing.ImGearCFAColor.Cyan && ac[1, 0] == ImageGear.Processing.ImGearCFAColor.Yellow && ac[1, 1] == ImageGear.Processing.ImGearCFAColor.Magenta) {
                ag = new CfaPattern(ChannelMode.DefaultChannelAlt);
            }
            ImageGear.Core.ImGearColorSpace ah;
            // Three pattern colors give RGB and any other count gives CMYK; every output channel
            // keeps the source depth.
            if (ag.ColorCount == 3) {
                ah = new ImageGear.Core.ImGearColorSpace(ImageGear.Core.ImGearColorSpaceIDs.RGB);
            } else {
                ah = new ImageGear.Core.ImGearColorSpace(ImageGear.Core.ImGearColorSpaceIDs.CMYK);
            }
            int[] ai = new int[ag.ColorCount];
            ImageGear.Core.ImGearDIB aj;
            NeighborTable[,] ak;
            ImageGear.Core.ImGearArrayRef al;
            short[] am;
            short[] an;
            int ao;
            int ap;
            int aq;
            int ar;
            int @as;
            int at;
            int au;
            int av;
            int aw;
            int ax;
            int ay;
            int az;
            int ba;
            for (int bb = 0; bb < ag.ColorCount; bb++) {
                ai[bb] = af.ChannelDepths[0];
            }
            aj = ImageGear.Core.ImGearDIB.Create(ab.Width, ab.Height, ah, ai, true);
            ak = new NeighborTable[ag.Rows, ag.Columns];
            for (int bc = 0; bc < ag.Rows; bc++) {
                for (int bd = 0; bd < ag.Columns; bd++) {
                    ak[bc, bd] = new NeighborTable(ag, bc, bd, af.GetRaster(1).Offset, ad);
                }
            }
            ImageGear.Core.ImGearArrayRef bv = af.GetRaster(1);
            al = aj.GetRaster(1);
            am = (short[])bv.Content;
            an = (short[])al.Content;
            ao = bv.Offset;
            ap = al.Offset;
            aq = ag.ColorCount;
            ar = ag.Columns;
            @as = ag.Rows;
            at = ab.Top;
            au = ab.Bottom;
            av = ab.Left;
            aw = ab.Right;
            ax = 0;
            ay = at;
            // When the rectangle touches the top or left edge, the loop starts at row or column 1,
            // and ay = 0 and ax = 1 keep output row 0 and column 0 free for the fill pass.
            if (at == 0) {
                at = 1;
                ay = 0;
            }
            if (av == 0) {
                av = 1;
                ax = 1;
            }
            if (au == af.Height - 1) {
                au = af.Height - 2;
            }
            if (aw == af.Width - 1) {
                aw = af.Width - 2;
            }
            az = ab.Left == 1 ? 0 : ab.Left;
            ba = ab.Top == 1 ? 0 : ab.Top;
            for (int be = at; be <= au; be++) {
                int bf = ao * be + av;
                // Output offset is the stride times the row relative to the first output row, plus
                // one pixel's worth of channels when column 0 is skipped.
                int bg = ap * (be - ay) + ax * aq;
                int bh = av;
                while (bh <= aw) {
                    int[][] bi = ak[(be + ba) % @as, (bh + az) % ar].Neighbors;
                    for (int bj = 0; bj < aq; bj++) {
                        int bk = 0;
                        int bl = bi[bj].Length;
                        for (int bm = 0; bm < bl; bm++) {
                            // Samples are summed as ushort, so 16-bit values above 32767 stay
                            // positive in the sum.
                            bk += (ushort)am[bf + bi[bj][bm]];
                        }
                        // With ad > 0 and five neighbours, the centre gets weight 3 and the
                        // divisor becomes 8: neighbours of 100 and a centre of 200 give (500 +
                        // 600) / 8 = 137.
                        if (ad > 0 && bl == 5) {
                            bk += 3 * (ushort)am[bf];
                            bl = 8;
                        }
                        an[bg++] = (short)(bk / bl);
                    }
                    bh++;
                    bf++;
                }
            }
            // When the rectangle sits at the origin but is not the whole image, row 0 takes row 1
            // and then column 0 takes column 1; ar now holds the output stride.
            if (ab.Left == 0 && ab.Top == 0 && !(ab.Width == af.Width && af.Height == ab.Height)) {
                ar = ap;
                for (int bn = 0; bn < ar; bn++) {
                    an[bn] = an[bn + ar];
                }
                for (int bo = 0; bo < aj.Height - 1; bo++) {
                    for (int bp = 0; bp < aq; bp++) {
                        an[bo * ar + bp] = an[bo * ar + bp + aq];
                    }
                }
            } else if (ab.Width == af.Width && af.Height == ab.Height) {
                ar = ap;
                for (int bq = 0; bq < ar; bq++) {
                    an[bq] = an[bq + ar];
                    an[bq + ar * (aj.Height - 1)] = an[bq + ar * (aj.Height - 2)];
                }
                for (int br = 0; br < aj.Height - 1; br++) {
                    int bs;
                    for (int bt = 0; bt < aq; bt++) {
                        an[br * ar + bt] = an[br * ar + bt + aq];
                    }
                    bs = aj.Width * aq - aq;
                    for (int bu = 0; bu < aq; bu++) {
                        an[br * ar + bu + bs] = an[br * ar + bs + bu - aq];
                    }
                }
            }
            aa.SetDIB(aj);
        }
    }
}
