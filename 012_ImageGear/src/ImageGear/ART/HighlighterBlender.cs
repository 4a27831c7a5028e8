using System;
using System.Drawing;
using ImageGear.Core;

namespace ImageGear.ART
{
    /// <summary>
    /// Blends a highlighter mark, drawn opaque into a bitmap of its own, with what lies under it:
    /// each drawn pixel is multiplied (ANDed per channel) with the pixel beneath, so dark page content
    /// stays visible through the highlight. What lies beneath is the target's own bitmap where the
    /// drawing device holds one, else the display background color.
    /// </summary>
    internal class HighlighterBlender : IDisposable
    {
        private readonly Bitmap mUnderlying;

        private readonly Rectangle mArea;

        private readonly Color mBackground;

        public HighlighterBlender(A.HAB host, Rectangle area, IImGearRGBQuad background)
            : this(host == null ? null : host.AB, area, background)
        {
        }

        public HighlighterBlender(Bitmap underlying, Rectangle area, IImGearRGBQuad background)
        {
            this.mUnderlying = underlying;
            this.mArea = area;
            this.mBackground = background == null
                ? Color.White
                : Color.FromArgb(255, background.Red, background.Green, background.Blue);
        }

        /// <summary>
        /// Returns a new bitmap of the mark's size (the caller disposes it): drawn pixels blended with
        /// what lies beneath, undrawn (fully transparent) pixels left transparent.
        /// </summary>
        public Bitmap Blend(Bitmap mark)
        {
            Bitmap result = new Bitmap(mark.Width, mark.Height);
            for (int y = 0; y < mark.Height; y++)
            {
                for (int x = 0; x < mark.Width; x++)
                {
                    Color drawn = mark.GetPixel(x, y);
                    if (drawn.A != 0)
                    {
                        Color beneath = this.GetBeneath(this.mArea.Left + x, this.mArea.Top + y);
                        result.SetPixel(x, y, A.ColorMixer.MultiplyColors(drawn, beneath));
                    }
                }
            }
            return result;
        }

        private Color GetBeneath(int x, int y)
        {
            if (this.mUnderlying != null && x >= 0 && y >= 0 && x < this.mUnderlying.Width && y < this.mUnderlying.Height)
            {
                return this.mUnderlying.GetPixel(x, y);
            }
            return this.mBackground;
        }

        public void Dispose()
        {
        }
    }
}
