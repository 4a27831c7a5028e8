using System;
using ImageGear.Core;
using ImageGear.FreqIP;

namespace A
{
    /// <summary>
    /// Band-reject mask; it uses the reciprocal of the band-pass mapping, so frequencies near the
    /// centre are rejected.
    /// </summary>
    internal sealed class BandStopFilter : QCE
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
            if (!(this.F < this.E))
            {
                String message = "The cut-off frequency of the low pass filter must be greater than " + this.F.ToString("F5") + " but less than " + this.E.ToString("F5") + ".";
                ImGearException.ThrowError((ImGearErrorCodes)3, message);
            }
        }

        protected override void L(double[] spectrum)
        {
            int row, column;
            double distance, normalized;
            double centerSquared = this.F * this.E;
            double bandwidth = this.E - this.F;
            double[] line = new double[this.A];

            switch (H) // filter brand
            {
                case ImGearFreqIPFilterBrands.IDEAL:
                    for (row = 0; row < this.B; row++)
                    {
                        for (column = 0; column < this.A; column++)
                        {
                            distance = this.T(column, row);
                            // At d = sqrt(F*E) the denominator is zero and the value becomes
                            // infinite. At d = 0 the result is 0, so DC passes.
                            normalized = (bandwidth * distance) / (centerSquared - (distance * distance));
                            normalized = Math.Abs(normalized);
                            line[column] = this.N(normalized);
                        }
                        System.Array.Copy(line, 0, spectrum, row * this.A, this.A);
                    }
                    break;
                case ImGearFreqIPFilterBrands.BUTTERWORTH:
                    for (row = 0; row < this.B; row++)
                    {
                        for (column = 0; column < this.A; column++)
                        {
                            distance = this.T(column, row);
                            normalized = (bandwidth * distance) / (centerSquared - (distance * distance));
                            normalized = Math.Abs(normalized);
                            line[column] = this.O(normalized);
                        }
                        System.Array.Copy(line, 0, spectrum, row * this.A, this.A);
                    }
                    break;
                case ImGearFreqIPFilterBrands.GAUSSIAN:
                    for (row = 0; row < this.B; row++)
                    {
                        for (column = 0; column < this.A; column++)
                        {
                            distance = this.T(column, row);
                            normalized = (bandwidth * distance) / (centerSquared - (distance * distance));
                            normalized = Math.Abs(normalized);
                            line[column] = this.P(normalized);
                        }
                        System.Array.Copy(line, 0, spectrum, row * this.A, this.A);
                    }
                    break;
                case ImGearFreqIPFilterBrands.CHEBYSHEV_I:
                    for (row = 0; row < this.B; row++)
                    {
                        for (column = 0; column < this.A; column++)
                        {
                            distance = this.T(column, row);
                            normalized = (bandwidth * distance) / (centerSquared - (distance * distance));
                            normalized = Math.Abs(normalized);
                            line[column] = this.Q(normalized);
                        }
                        System.Array.Copy(line, 0, spectrum, row * this.A, this.A);
                    }
                    break;
                case ImGearFreqIPFilterBrands.CHEBYSHEV_II:
                    for (row = 0; row < this.B; row++)
                    {
                        for (column = 0; column < this.A; column++)
                        {
                            distance = this.T(column, row);
                            normalized = (bandwidth * distance) / (centerSquared - (distance * distance));
                            normalized = Math.Abs(normalized);
                            line[column] = this.R(normalized);
                        }
                        System.Array.Copy(line, 0, spectrum, row * this.A, this.A);
                    }
                    break;
                // An unknown brand leaves the spectrum unwritten.
                default: break;
            }
        }
    }
}
