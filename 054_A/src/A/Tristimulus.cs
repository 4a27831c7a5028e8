/*
 * A plain X, Y, Z triple, used by the parameter classes for their white and black points.
 */
using System.Windows.Forms;
using ImageGear.Formats.PDF;

namespace A
{
    internal class Tristimulus { public double X, Y, Z; }
}
