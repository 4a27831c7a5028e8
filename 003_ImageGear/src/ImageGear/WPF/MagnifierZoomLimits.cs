/*
 * Holds integer constants for the minimum and maximum magnifier zoom.
 */
using System.Runtime.CompilerServices;

namespace ImageGear.WPF
{
    internal class MagnifierZoomLimits
    {
        public const int MinZoom = 1;

            public const int MaxZoom = 500;
    }
}
