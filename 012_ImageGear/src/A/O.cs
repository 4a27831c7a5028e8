using System;
using ImageGear.Core;
using ImageGear.ART;

namespace A
{
    /// <summary>
    /// Turns a measurement unit (K) and the page resolution (L) into the aspect values a measuring
    /// mark stores (M): numerators G (X) and H (Y), denominators I (X) and J (Y). The denominators carry
    /// the page's pixel density, rounded to whole pixels per resolution unit, so that dividing it out
    /// again gives back the unit (ImGearARTMeasurementUnit.Find).
    /// </summary>
    internal class O
    {
        public ImGearARTMeasurementUnit K;

        public IImGearResolution L;

        public int G;

        public int H;

        public int I;

        public int J;

        public void M()
        {
            this.G = this.K.AspectNumerator;
            this.H = this.K.AspectNumerator;
            this.I = this.K.AspectDenominator * O.Density(this.L.XNumerator, this.L.XDenominator);
            this.J = this.K.AspectDenominator * O.Density(this.L.YNumerator, this.L.YDenominator);
        }

        /// <summary>Whole pixels per resolution unit; a density that rounds to 0 leaves the unit as it is.</summary>
        private static int Density(int numerator, int denominator)
        {
            int density = denominator == 0 ? 0 : (int)Math.Round((double)numerator / (double)denominator);
            return density == 0 ? 1 : density;
        }
    }
}
