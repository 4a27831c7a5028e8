/*
 * Holds calibrated RGB settings: white and black points, one gamma, and a nine-entry matrix that
 * starts as all zeros.
 */
using System.Windows.Forms;
using ImageGear.Formats.PDF;


namespace A
{
    internal class CalRgbParameters
    {
        public Tristimulus WhitePoint, BlackPoint;
        public double Gamma;
        public double[] Matrix = new double[ 9 ];

        public CalRgbParameters() { }
    }
}
