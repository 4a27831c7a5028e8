/*
 * Holds ICC-based space settings: component count, alternate name, raw profile bytes and a range
 * array.
 */
using System;
using System.Windows.Forms;
using ImageGear.Formats.PDF;

namespace A
{
    internal class IccBasedParameters
    {
        public int Components;
        public string Alternate;
        public byte[] Profile;
        public double[] Range;

        public IccBasedParameters() { }
    }
}
