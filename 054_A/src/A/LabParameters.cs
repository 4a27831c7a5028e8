/*
 * Holds Lab space settings: white and black tristimulus points and a range array.
 */
using System;
using System.Windows.Forms;
using ImageGear.Formats.PDF;

namespace A
{
    internal class LabParameters
    {
        public Tristimulus WhitePoint;
        public Tristimulus BlackPoint;
        public double[] Range;
        public LabParameters() { }
    }
}
