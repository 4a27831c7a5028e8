using System;
using ImageGear.Core;
using ImageGear.FreqIP;

namespace A
{
    /// <summary>
    /// Band-pass mask between cut-offs F and E; the shape comes from the filter brand.
    /// </summary>
    internal sealed class BandPassFilter : QCE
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
            // The band must have F strictly below E, and the constructor throws otherwise.
            if (!(this.F < this.E))
            {
                String message = "The cut-off frequency of the high pass filter must be greater than " + this.F.ToString("F5") + " but less than " + this.E.ToString("F5") + ".";
                ImGearException.ThrowError((ImGearErrorCodes)3, message);
            }
        }

        protected override void L(double[] spectrum)
        {
            int row, column;
            double distance, normalized;
            // Centre frequency squared is F*E, the geometric mean squared; for F = 2 and E = 8 it
            // is 16, so the centre is 4.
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
                            // Zero distance would divide by zero, so the DC point is always
                            // blocked.
                            if (distance == 0.0)
                            {
                                line[column] = 0.0;
                                continue;
                            }

                            // Low-pass to band-pass mapping |(F*E - d^2) / ((E-F)*d)|. It is 0 at
                            // the geometric centre; for F = 2, E = 8 and d = 4 it gives 0, so the
                            // response N, O, P, Q or R is evaluated at zero there.
                            normalized = (centerSquared - (distance * distance)) / (bandwidth * distance);
                            normalized = Math.Abs(normalized);
                            line[column] = this.N(normalized);
                        }
                        // The mask is written one row at a time into a row-major array of width A.
                        System.Array.Copy(line, 0, spectrum, row * this.A, this.A);
                    }
                    break;
                case ImGearFreqIPFilterBrands.BUTTERWORTH:
                    for (row = 0; row < this.B; row++)
                    {
                        for (column = 0; column < this.A; column++)
                        {
                            distance = this.T(column, row);
                            if (distance == 0.0)
                            {
                                line[column] = 0.0;
                                continue;
                            }

                            normalized = (centerSquared - (distance * distance)) / (bandwidth * distance);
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
                            if (distance == 0.0)
                            {
                                line[column] = 0.0;
                                continue;
                            }

                            normalized = (centerSquared - (distance * distance)) / (bandwidth * distance);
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
                            if (distance == 0.0)
                            {
                                line[column] = 0.0;
                                continue;
                            }

                            normalized = (centerSquared - (distance * distance)) / (bandwidth * distance);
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
                            if (distance == 0.0)
                            {
                                line[column] = 0.0;
                                continue;
                            }

                            normalized = (centerSquared - (distance * distance)) / (bandwidth * distance);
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
