using System;
using System.Drawing;
using System.Runtime.InteropServices;

using ImageGear.Formats.PDF;

namespace A
{
    /// <summary>
    /// The markup color handed by value to the native markup placer: red, green and blue in the
    /// engine's fixed-point form, 0 to 1.0.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct MarkupColor
    {
        internal int Red;
        internal int Green;
        internal int Blue;

        internal static MarkupColor H(Color color)
        {
            MarkupColor value = new MarkupColor();
            value.Red = ImGearPDF.DoubleToFixed(color.R / 255.0);
            value.Green = ImGearPDF.DoubleToFixed(color.G / 255.0);
            value.Blue = ImGearPDF.DoubleToFixed(color.B / 255.0);
            return value;
        }
    }
}
