/*
 * Turns an image resolution and a measurement unit into a horizontal and a vertical scale, each a
 * numerator over a denominator. Callers set MeasurementUnit and Resolution, then call Calculate,
 * then read the four getters. The Resolution setter normalizes the resolution to dots per meter,
 * which Calculate combines with the unit's aspect numerator and denominator. Until Calculate runs,
 * the getters return zero.
 */
using ImageGear.ART;
using ImageGear.Core;


namespace ImageGear.ART.Forms
{
    internal class MeasurementScale
    {
        private ImGearARTMeasurementUnit measurementUnit;
        private ImGearResolution resolution;
        private int horizontalNumerator;
        private int verticalNumerator;
        private long horizontalDenominator;
        private long verticalDenominator;

        public MeasurementScale()
        {

        }
        public int HorizontalNumerator { get { return this.horizontalNumerator; } }
        public int VerticalNumerator { get { return this.verticalNumerator; } }
        public long HorizontalDenominator { get { return this.horizontalDenominator; } }
        public long VerticalDenominator { get { return this.verticalDenominator; } }

        public ImGearARTMeasurementUnit MeasurementUnit { set { this.measurementUnit = value; } }
        public IImGearResolution Resolution
        {
            set
            {
                this.resolution.Units = value.Units;
                this.resolution.XNumerator = value.XNumerator;
                this.resolution.XDenominator = value.XDenominator;
                this.resolution.YNumerator = value.YNumerator;
                this.resolution.YDenominator = value.YDenominator;

                // When both numerators are zero, the resolution falls back to 300 dots per inch on
                // both axes.
                if (this.resolution.XNumerator == 0 && this.resolution.YNumerator == 0)
                {
                    this.resolution.XNumerator = 300;
                    this.resolution.YNumerator = 300;
                    this.resolution.XDenominator = this.resolution.YDenominator = 1;
                    this.resolution.Units = ImGearResolutionUnits.INCHES;
                }

                // For a resolution that gives only an aspect ratio, Y is fixed at 300 dpi and X is
                // scaled by the ratio. For example, X 2/1 and Y 1/1 give XNumerator 600000000 over
                // 1000000, which is 600 dpi.
                if (this.resolution.Units == ImGearResolutionUnits.NO_ABS)
                {
                    this.resolution.XNumerator = (int)((double)300000000 * ((double)this.resolution.XNumerator / (double)this.resolution.XDenominator) /
                                        ((double)this.resolution.YNumerator / (double)this.resolution.YDenominator));
                    this.resolution.XDenominator = 1000000;
                    this.resolution.YNumerator = 300000000;
                    this.resolution.YDenominator = 1000000;
                    this.resolution.Units = ImGearResolutionUnits.INCHES;
                }

                // Converting to meters makes the numerator over denominator in Calculate a count
                // of dots per meter.
                this.resolution.ConvertUnits(ImGearResolutionUnits.METERS);
            }
        }

        public void Calculate()
        {
            // Both axes share the unit's aspect numerator, so they differ only in their
            // denominators.
            this.horizontalNumerator = this.verticalNumerator = this.measurementUnit.AspectNumerator;
            // Rounding to whole dots per meter loses the fractional part, which is under one part
            // in ten thousand at 300 dpi. The denominators are longs: a mile's 100000 times the
            // 23622 dots per meter of 600 dpi is past the int range.
            this.horizontalDenominator = this.measurementUnit.AspectDenominator * (long)System.Math.Round((double)this.resolution.XNumerator / (double)this.resolution.XDenominator);
            this.verticalDenominator = this.measurementUnit.AspectDenominator * (long)System.Math.Round((double)this.resolution.YNumerator / (double)this.resolution.YDenominator);
        }
    }
}
