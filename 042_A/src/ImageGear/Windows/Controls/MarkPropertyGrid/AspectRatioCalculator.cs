using ImageGear.ART;
using ImageGear.Core;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    /// <summary>
    /// The aspect fractions that turn a ruler's pixel lengths into a measurement unit at a page
    /// resolution: each axis takes the unit's ratio, with the denominator scaled by that axis's
    /// dots per metre (dots per inch times 39.37) when the resolution is known.
    /// </summary>
    internal class AspectRatioCalculator
    {
        public IImGearResolution Resolution { get; set; }

        public ImGearARTMeasurementUnit MeasurementUnit { get; set; }

        public int AspectRatioNX { get; private set; }

        public int AspectRatioDX { get; private set; }

        public int AspectRatioNY { get; private set; }

        public int AspectRatioDY { get; private set; }

        public void Calculate()
        {
            AspectRatioNX = AspectRatioNY = MeasurementUnit.AspectNumerator;
            AspectRatioDX = AspectRatioDY = MeasurementUnit.AspectDenominator;
            if (Resolution == null || Resolution.Units == ImGearResolutionUnits.NO_ABS)
                return;
            // A copy is converted, so the page's own resolution keeps its units.
            IImGearResolution inches = new ImGearResolution(Resolution);
            inches.ConvertUnits(ImGearResolutionUnits.INCHES);
            if (inches.XNumerator > 0 && inches.XDenominator > 0)
                AspectRatioDX = (int)(MeasurementUnit.AspectDenominator * ((double)inches.XNumerator / inches.XDenominator) * 39.37);
            if (inches.YNumerator > 0 && inches.YDenominator > 0)
                AspectRatioDY = (int)(MeasurementUnit.AspectDenominator * ((double)inches.YNumerator / inches.YDenominator) * 39.37);
        }
    }
}
