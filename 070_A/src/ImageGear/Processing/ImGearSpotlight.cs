using System;
using ImageGear.Core;

namespace ImageGear.Processing
{
    /// <summary>
    /// A light of ImGearEffects.Spotlights: its Color (converted to the page's pixel format while the
    /// effect runs), ClearY (drops what the light worked out for an earlier page) and W (the light's
    /// level per channel at a pixel). The code does not show the light's shape or fall-off, so W
    /// is not written and the Spotlights effects fail at it.
    /// </summary>
    public class ImGearSpotlight
    {
        public ImGearPixel Color { get; set; }

        internal void ClearY()
        {
        }

        internal double[] W(int x, int y)
        {
            throw new NotImplementedException("ImGearSpotlight.W");
        }
    }
}
