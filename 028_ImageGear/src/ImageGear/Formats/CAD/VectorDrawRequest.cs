using System;
using System.Drawing;
using ImageGear.Core;

namespace ImageGear.Formats.CAD
{
    /// <summary>
    /// What a CAD page draws for the display: the rectangle to draw in, the Graphics of the display's device, the
    /// handle of the view's window (for a window device), and image data to draw into instead (none from the
    /// display).
    /// </summary>
    internal class VectorDrawRequest
    {
        internal readonly ImGearRectangle Bounds;

        internal readonly Graphics Target;

        internal readonly IntPtr Hdc;

        internal readonly byte[] ImageData;

        internal VectorDrawRequest(ImageGear.Display.VectorParams parameters)
        {
            Bounds = parameters.DrawRectangle;
            Target = parameters.Device.Z();
            Hdc = parameters.WindowHandle;
        }
    }
}
