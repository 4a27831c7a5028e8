/*
 * Builds a band-pass transfer function over a page's frequency grid. The constructor lets the base
 * class store the page, brand, frequencies, order and ripple, and then rejects a band whose
 * LowerCutoff is not below HigherCutoff. BuildFilter maps each grid point's Distance onto a
 * low-pass prototype axis, so that both cutoffs land at 1 and the band centre at 0. It feeds that
 * value to the brand's prototype function from the base class and writes the results row by row
 * into the caller's flat spectrum array.
 */
using System;
using ImageGear.Core;
using ImageGear.FreqIP;

namespace A
{
    internal sealed class BandPassFilter : FrequencyFilterBase
    {
        public BandPassFilter(

                    ImGearRasterPage page,
                    ImGearFreqIPFilterBrands filterBrand,
                    double firstFrequency,
                    double secondFrequency,
                    int order,
                    double ripple)
                    : base(page, filterBrand, firstFrequency, secondFrequency, order, ripple)
        {
            // The base constructor has already run, so these are the base class's cutoff values;
            // equal cutoffs fail too, which keeps bandwidth in BuildFilter above zero.
            if (!(this.LowerCutoff < this.HigherCutoff))
            {
                String message = "The cut-off frequency of the high pass filter must be greater than " + this.LowerCutoff.ToString("F5") + " but less than " + this.HigherCutoff.ToString("F5") + ".";
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, message);
            }
        }

        /// <summary>
        /// Fills spectrum in row-major order with Width values per row, so it must hold at least
        /// Width * Height elements or Array.Copy throws.
        /// </summary>
        protected override void BuildFilter(double[] spectrum)
        {
            int row, column;
            double distance, normalized;
            // The product of the cutoffs is the squared geometric centre of the band; for cutoffs
            // 0.2 and 0.4 it is 0.08, so the centre lies at about 0.283.
            double centerSquared = this.LowerCutoff * this.HigherCutoff;
            double bandwidth = this.HigherCutoff - this.LowerCutoff;
            // One row is computed into this buffer and then copied out; the same buffer is reused
            // for every row.
            double[] line = new double[this.Width];

            // Each case runs the same grid walk and differs only in the prototype function it
            // calls; a brand with no case leaves spectrum untouched.
            switch (FilterBrand) // filter brand
            {
                case ImGearFreqIPFilterBrands.IDEAL:
                    for (row = 0; row < this.Height; row++)
                    {
                        for (column = 0; column < this.Width; column++)
                        {
                            distance = this.Distance(column, row);
                            // At zero distance the mapping below would divide by zero, so that
                            // point is set to 0 directly.
                            if (distance == 0.0)
                            {
                                line[column] = 0.0;
                                continue;
                            }

                            // Band-pass to low-pass mapping |(c² − d²) / (W·d)|: with cutoffs 0.2
                            // and 0.4 (c² = 0.08, W = 0.2), d = 0.2 gives (0.08 − 0.04) / 0.04 =
                            // 1, d = 0.4 gives |−0.08 / 0.08| = 1, and d ≈ 0.283 gives 0.
                            normalized = (centerSquared - (distance * distance)) / (bandwidth * distance);
                            normalized = Math.Abs(normalized);
                            line[column] = this.Ideal(normalized);
                        }
                        // Row r occupies spectrum[r * Width] through spectrum[r * Width + Width −
                        // 1].
                        System.Array.Copy(line, 0, spectrum, row * this.Width, this.Width);
                    }
                    break;
                case ImGearFreqIPFilterBrands.BUTTERWORTH:
                    for (row = 0; row < this.Height; row++)
                    {
                        for (column = 0; column < this.Width; column++)
                        {
                            distance = this.Distance(column, row);
                            if (distance == 0.0)
                            {
                                line[column] = 0.0;
                                continue;
                            }

                            normalized = (centerSquared - (distance * distance)) / (bandwidth * distance);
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
                            if (distance == 0.0)
                            {
                                line[column] = 0.0;
                                continue;
                            }

                            normalized = (centerSquared - (distance * distance)) / (bandwidth * distance);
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
                            if (distance == 0.0)
                            {
                                line[column] = 0.0;
                                continue;
                            }

                            normalized = (centerSquared - (distance * distance)) / (bandwidth * distance);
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
                            if (distance == 0.0)
                            {
                                line[column] = 0.0;
                                continue;
                            }

                            normalized = (centerSquared - (distance * distance)) / (bandwidth * distance);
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
