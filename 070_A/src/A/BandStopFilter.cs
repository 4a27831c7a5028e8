/*
 * Builds a band-stop transfer function over a page's frequency grid by the same row-by-row walk as
 * the band-pass filter, but with the reciprocal frequency mapping. The constructor lets the base
 * class store its inputs and then rejects a band whose LowerCutoff is not below HigherCutoff.
 * BuildFilter gives each brand's prototype function 1 at either cutoff and 0 at zero distance,
 * with values growing without bound toward the band centre.
 */
using System;
using ImageGear.Core;
using ImageGear.FreqIP;

namespace A
{
    internal sealed class BandStopFilter : FrequencyFilterBase
    {
        public BandStopFilter(
                    ImGearRasterPage page,
                    ImGearFreqIPFilterBrands filterBrand,
                    double firstFrequency,
                    double secondFrequency,
                    int order,
                    double ripple)
                    : base(page, filterBrand, firstFrequency, secondFrequency, order, ripple)
        {
            // Runs after the base constructor on the base's cutoff values; equality is rejected
            // too, so bandwidth stays positive.
            if (!(this.LowerCutoff < this.HigherCutoff))
            {
                String message = "The cut-off frequency of the low pass filter must be greater than " + this.LowerCutoff.ToString("F5") + " but less than " + this.HigherCutoff.ToString("F5") + ".";
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, message);
            }
        }

        /// <summary>
        /// Writes Width * Height values into spectrum in row-major order; a brand with no case
        /// leaves it unchanged.
        /// </summary>
        protected override void BuildFilter(double[] spectrum)
        {
            int row, column;
            double distance, normalized;
            // Squared geometric centre of the band, the distance at which the mapping below has a
            // zero denominator.
            double centerSquared = this.LowerCutoff * this.HigherCutoff;
            double bandwidth = this.HigherCutoff - this.LowerCutoff;
            double[] line = new double[this.Width];

            switch (FilterBrand) // filter brand
            {
                case ImGearFreqIPFilterBrands.IDEAL:
                    for (row = 0; row < this.Height; row++)
                    {
                        for (column = 0; column < this.Width; column++)
                        {
                            distance = this.Distance(column, row);
                            // Band-stop mapping |W·d / (c² − d²)|, the reciprocal of the band-pass
                            // one. With cutoffs 0.2 and 0.4, d = 0.2 gives 0.04 / 0.04 = 1, d =
                            // 0.4 gives |0.08 / −0.08| = 1, and for nonzero c², d = 0 gives 0.
                            // Where d² equals c², double division yields infinity, which Math.Abs
                            // keeps positive.
                            normalized = (bandwidth * distance) / (centerSquared - (distance * distance));
                            normalized = Math.Abs(normalized);
                            line[column] = this.Ideal(normalized);
                        }
                        // Copies the finished row to offset row * Width; line is reused for every
                        // row.
                        System.Array.Copy(line, 0, spectrum, row * this.Width, this.Width);
                    }
                    break;
                case ImGearFreqIPFilterBrands.BUTTERWORTH:
                    for (row = 0; row < this.Height; row++)
                    {
                        for (column = 0; column < this.Width; column++)
                        {
                            distance = this.Distance(column, row);
                            normalized = (bandwidth * distance) / (centerSquared - (distance * distance));
                            normalized = Math.Abs(normalized);
                            line[column] = this.Butterworth(normalized);
                        }
                        System.Array.Copy(line, 0, spectrum, row * this.Width, this.Width);
                    }
                    break;
                case ImGearFreqIPFilterBrands.GAUSSIAN:
                    for (row = 0; row < this.Height; row++)
                    {
                        for (column = 0; column < this.Width; column++)
                        {
                            distance = this.Distance(column, row);
                            normalized = (bandwidth * distance) / (centerSquared - (distance * distance));
                            normalized = Math.Abs(normalized);
                            line[column] = this.Gaussian(normalized);
                        }
                        System.Array.Copy(line, 0, spectrum, row * this.Width, this.Width);
                    }
                    break;
                case ImGearFreqIPFilterBrands.CHEBYSHEV_I:
                    for (row = 0; row < this.Height; row++)
                    {
                        for (column = 0; column < this.Width; column++)
                        {
                            distance = this.Distance(column, row);
                            normalized = (bandwidth * distance) / (centerSquared - (distance * distance));
                            normalized = Math.Abs(normalized);
                            line[column] = this.ChebyshevI(normalized);
                        }
                        System.Array.Copy(line, 0, spectrum, row * this.Width, this.Width);
                    }
                    break;
                case ImGearFreqIPFilterBrands.CHEBYSHEV_II:
                    for (row = 0; row < this.Height; row++)
                    {
                        for (column = 0; column < this.Width; column++)
                        {
                            distance = this.Distance(column, row);
                            normalized = (bandwidth * distance) / (centerSquared - (distance * distance));
                            normalized = Math.Abs(normalized);
                            line[column] = this.ChebyshevII(normalized);
                        }
                        System.Array.Copy(line, 0, spectrum, row * this.Width, this.Width);
                    }
                    break;
                default: break;
            }
        }
    }
}
