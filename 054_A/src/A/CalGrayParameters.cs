/*
 * Holds calibrated gray settings: white and black tristimulus points and one gamma.
 */
using System.Windows.Forms;
using ImageGear.Formats.PDF;

namespace A
{
    internal class CalGrayParameters
    {
        public Tristimulus WhitePoint, BlackPoint;
        public double Gamma;

        public CalGrayParameters() { }
    }
}
