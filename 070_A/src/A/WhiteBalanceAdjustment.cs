/*
 * Adjusts the page's white balance with a 3x3 matrix applied in linear light. Samples are first
 * decoded with an sRGB-to-linear table, 8-bit or 16-bit by pixel depth. The matrix built from the
 * two points passed to the constructor is then applied through ConvertColorSpace, and the samples
 * are re-encoded with the matching linear-to-sRGB table.
 */
using System;
using ImageGear.Core;
using ImageGear.Processing;

namespace A
{
    class WhiteBalanceAdjustment
    {
        public WhiteBalanceAdjustment(ImGearRasterPage pg, ImGearDoublePoint cl, ImGearDoublePoint nw)
        {
            TemperatureTint(pg, cl, nw);
        }

        private static ushort[] CreateLinearToSRGBBit16Table()
        {
            const double linSRGBMax = 65536;
            const double noLinSRGBMax = 65535;
            // The sRGB curve 1.055 * (i / 65536)^(1 / 2.4) * 65536 - 0.055 * 65536 is folded into
            // a * i^(1 / 2.4) - 3604.48, since 1 - 1 / 2.4 ≈ 0.5833.
            double a = 1.055 * Math.Pow(linSRGBMax, 0.58333333333333337);
            int i;
            ushort[] table = new ushort[65536];
            // 205.18 is the sRGB linear-segment limit, 0.0031308, scaled by 65536. Inputs below it
            // use the 12.92 slope.
            for (i = 0; i < 205.1801088; i++)
            {
                table[i] = (ushort)(i * 12.92 + 0.5);
            }
            for (; i < 65536; i++)
            {
                table[i] = (ushort)Math.Min(noLinSRGBMax, a * Math.Pow(i, (1.0 / 2.4)) - 3604.48 + 0.5);
            }
            return table;
        }

        private static ushort[] CreateSRGBBit16ToLinearTable()
        {
            const double noLinSRGBMax = 65535;
            const double linSRGBMax = 65536;
            int i;
            ushort[] table = new ushort[65536];

            // 2650.93 is the sRGB threshold 0.04045 scaled by 65536. Results are capped at 65535.
            for (i = 0; i <= 2650.9312; i++)
            {
                table[i] = (ushort)(i / 12.92 + 0.5);
            }
            for (; i < 65536; i++)
            {
                table[i] = (ushort)Math.Min(noLinSRGBMax, Math.Pow(((i / linSRGBMax) + 0.055) / 1.055, 2.4) * linSRGBMax + 0.5);
            }
            return table;
        }

        private static byte[] CreateLinearToSRGBBit8Table()
        {
            const double noLinSRGBMax = 255;
            const double linSRGBMax = 256;
            // The same curves at a 256 scale. For example, input 128 gives 26.8 * 7.55 - 14.08 +
            // 0.5 ≈ 188.7, which casts to 188.
            double a = 1.055 * Math.Pow(linSRGBMax, 0.58333333333333337);
            int i;
            byte[] table = new byte[256];
            for (i = 0; i <= 0.8014848; i++)
            {
                unchecked
                {
                    table[i] = (byte)(i * 12.92 + 0.5);
                }
            }
            for (; i < 256; i++)
            {
                unchecked
                {
                    table[i] = (byte)Math.Min(noLinSRGBMax, a * Math.Pow(i, (1.0 / 2.4)) - 14.08 + 0.5);
                }
            }
            return table;
        }

        private static byte[] CreateSRGBToLinearBit8Table()
        {
            const double noLinSRGBMax = 255;
            const double linSRGBMax = 256;
            int i;
            byte[] table = new byte[256];
            for (i = 0; i <= 10.3552; i++)
            {
                unchecked
                {
                    table[i] = (byte)(i / 12.92 + 0.5);
                }
            }
            for (; i < 256; i++)
            {
                unchecked
                {
                    table[i] = (byte)Math.Min(noLinSRGBMax, Math.Pow(((i / linSRGBMax) + 0.055) / 1.055, 2.4) * linSRGBMax + 0.5);
                }
            }
            return table;
        }

        /// <summary>
        /// Maps every byte of the raster, across all channels, through the table in place.
        /// </summary>
        private void LookupTable(ImGearRasterPage pg, byte[] lut)
        {
            ImGearArrayRef rasterRef = pg.DIB.GetRaster(0);
            byte[] data = rasterRef.Content as byte[];
            int length = data.Length;
            for (int i = 0; i < length; i++)
            {
                data[i] = lut[data[i]];
            }
        }

        /// <summary>
        /// The 16-bit variant expects the raster content to be a ushort array.
        /// </summary>
        private void LookupTable(ImGearRasterPage pg, ushort[] lut)
        {
            ImGearArrayRef rasterRef = pg.DIB.GetRaster(0);
            ushort[] data = rasterRef.Content as ushort[];
            int length = data.Length;
            for (int i = 0; i < length; i++)
            {
                data[i] = lut[data[i]];
            }
        }


        private void TemperatureTint(
            ImGearRasterPage pg,
            ImGearDoublePoint cl,
            ImGearDoublePoint nw)
        {
            ImGearDoublePoint d65 = new ImGearDoublePoint(0.3457, 0.3585);
            IGDoubleMatrix fromCorrectedTempTint = RR.H(d65, cl);
            IGDoubleMatrix toCorrectedTempTint = RR.H(nw, d65);
            IGDoubleMatrix xyzToYuv = new IGDoubleMatrix(new double[3, 3]{
                {0.4361, 0.3851, 0.1431},
                {0.2225, 0.7169, 0.0606},
                {0.0139, 0.0971, 0.7141} });
            // Reading right to left, a pixel is multiplied by xyzToYuv, then by the two RR.H
            // results, then mapped back by the pseudo-inverse.
            IGDoubleMatrix interMat = xyzToYuv.PseudoInverse() * toCorrectedTempTint * fromCorrectedTempTint * xyzToYuv;


            // Only 24-bit pages use the 8-bit tables. Every other depth takes the 16-bit path.
            if (pg.DIB.BitDepth == 24)
            {
                LookupTable(pg, CreateSRGBToLinearBit8Table());
            }
            else
            {
                LookupTable(pg, CreateSRGBBit16ToLinearTable());
            }

            // The matrix is applied to the linearized samples, which is why decoding runs before
            // this step and encoding after it.
            ImGearRasterProcessing.ConvertColorSpace(pg, new ImGearColorSpace(ImGearColorSpaceIDs.ImGCDSIDRGB), interMat.GetValues());

            if (pg.DIB.BitDepth == 24)
            {
                LookupTable(pg, CreateLinearToSRGBBit8Table());
            }
            else
            {
                LookupTable(pg, CreateLinearToSRGBBit16Table());
            }
        }
    }
}
