/*
 * Produces a layered tone result from three copies of one page. Two clones are taken before any
 * change. The base, top and bottom layers each get their own contrast stretch. The top and bottom
 * layers receive alpha masks from their luminance through lookup tables and a Gaussian blur. Both
 * are then alpha-blended onto the base, top first and bottom last.
 */
using ImageGear.Core;
using ImageGear.Processing;

namespace A
{
    class HighDensityRangeFilter
    {
        public HighDensityRangeFilter(ImGearRasterPage pg,
            double topLow, double topHigh, double topRange,
            double bottomLow, double bottomHigh, double bottomRange,
            double baseLow, double baseHigh, double blurRadius)
        {
            // The clones are taken before the base contrast change, so every layer starts from the
            // original pixels.
            ImGearRasterPage topPg = (ImGearRasterPage)pg.Clone();
            ImGearRasterPage bottomPg = (ImGearRasterPage)pg.Clone();
            ContrastAdjust(pg, baseLow, baseHigh);
            ContrastAdjust(topPg, topLow, topHigh);
            ContrastAdjust(bottomPg, bottomLow, bottomHigh);
            ApplyVignette(topPg, CreateInvBlurGamma((byte)(255.0 * topRange)), blurRadius);
            ApplyVignette(bottomPg, CreateBlurGamma((byte)(255.0 * bottomRange)), blurRadius);
            // The bottom layer is blended last, so it wins where both masks are opaque.
            ImGearRasterProcessing.BlendWithAlpha(pg, 0, 0, topPg);
            ImGearRasterProcessing.BlendWithAlpha(pg, 0, 0, bottomPg);
        }

        private void ContrastAdjust(
            ImGearRasterPage OrgPg,
            double top,
            double bottom)
        {
            // The arguments arrive as low then high. For example, 0.2 and 0.8 give a factor of 1 /
            // 0.6 ≈ 1.667 and an offset of -0.2 * 255 / 0.6 = -85. The two values are expected to
            // differ.
            double outerDistance = 255.0 / (bottom - top);

            ImGearRasterProcessing.AdjustContrast(OrgPg, 1.0 / (bottom - top), -top * outerDistance, 1.0f);
        }

        private void ApplyVignette(
            ImGearRasterPage OrgPg,
            byte range)
        {
            // Builds a mask that rises linearly with luminance below range and is 255 at or above
            // it.
            double distanceVig0 = 255f / range;

            ImGearRasterPage maskPage = (ImGearRasterPage)OrgPg.Clone();

            ImGearRasterProcessing.ConvertColorSpace(maskPage, new ImGearColorSpace(ImGearColorSpaceIDs.ImGCDSIDYUV));

            ImGearArrayRef rasterRef = maskPage.DIB.GetRaster(0);
            byte[] data = rasterRef.Content as byte[];
            int length = data.Length;
            // Every byte of the YUV raster is mapped, but only channel 0 is copied into the alpha
            // channel afterwards.
            for (int i = 0; i < length; i++)
            {
                if (data[i] < range)
                {
                    data[i] = (byte)(data[i] * distanceVig0);
                }
                else
                {
                    data[i] = 255;
                }
            }

            // Channel 3 is written next, so the page is expected to have a fourth channel after
            // this conversion.
            ImGearRasterProcessing.ConvertColorSpace(OrgPg, new ImGearColorSpace(ImGearColorSpaceIDs.ImGCDSIDAlpha));
            ImGearRasterProcessing.Smooth(maskPage, 4);
            ImGearRasterProcessing.UpdateChannelFrom(new ImGearChannelRef(OrgPg, 3), new ImGearChannelRef(maskPage, 0));
        }

        private void ApplyVignette(
            ImGearRasterPage OrgPg,
            byte[] lut,
            double alpVig0RD)
        {
            ImGearRasterPage maskPage = (ImGearRasterPage)OrgPg.Clone();
            ImGearRasterProcessing.ConvertColorSpace(maskPage, new ImGearColorSpace(ImGearColorSpaceIDs.ImGCDSIDYUV));

            byte[] lum = maskPage.DIB.GetRaster(0).Content as byte[];
            int length = lum.Length;
            for (int i = 0; i < length; i++)
            {
                // Each luminance byte is replaced through the table, and the whole raster is
                // mapped.
                lum[i] = lut[lum[i]];
            }
            ImGearRasterProcessing.ConvertColorSpace(OrgPg, new ImGearColorSpace(ImGearColorSpaceIDs.ImGCDSIDAlpha));
            // alpVig0RD is used as the blur radius, softening the mask before it becomes channel
            // 3.
            ImGearRasterProcessing.GaussianBlur(maskPage, alpVig0RD);
            ImGearRasterProcessing.UpdateChannelFrom(new ImGearChannelRef(OrgPg, 3), new ImGearChannelRef(maskPage, 0));
        }

        private byte[] CreateInvBlurGamma(int hwmtRg)
        {
            // Bytes above hwmtRg fall linearly from 255 toward 0 at 255, and the rest stay 255.
            // With hwmtRg 200, 228 maps to 27 * 255 / 55 ≈ 125.
            double alpha = 255f / (255 - hwmtRg);
            byte[] table = new byte[256];
            for (int i = 0; i < table.Length; i++)
            {
                if (i > hwmtRg)
                {
                    table[i] = (byte)((255 - i) * alpha);
                }
                else
                {
                    table[i] = 255;
                }
            }
            return table;
        }

        private byte[] CreateBlurGamma(int hwmtRg)
        {
            // Bytes below hwmtRg rise linearly from 0, and the rest are 255. With hwmtRg 100, 50
            // maps to 127. With hwmtRg 0, every entry is 255.
            double alpha = 255f / (hwmtRg);
            byte[] table = new byte[256];
            for (int i = 0; i < table.Length; i++)
            {
                if (i < hwmtRg)
                {
                    table[i] = (byte)(i * alpha);
                }
                else
                {
                    table[i] = 255;
                }
            }
            return table;
        }
    }
}
