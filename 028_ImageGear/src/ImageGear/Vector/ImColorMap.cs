using System;
using ImageGear.Core;

namespace ImageGear.Vector
{
    /// <summary>
    /// Converts rows of a raster page into 8-bit RGB or RGBA bytes (the target colour space), as the
    /// vector data hands raster content and selection bitmaps to the vector engine. A row is given as
    /// the DIB holds it: at its offset in an interleaved DIB's pixel buffer, or as a bilevel DIB's row.
    /// </summary>
    internal class ImColorMap
    {
        private readonly ImGearDIB dib;
        private readonly bool alpha;

        private ImColorMap(ImGearDIB dib, bool alpha)
        {
            this.dib = dib;
            this.alpha = alpha;
        }

        /// <summary>The map from the page's colour space to the target (RGB, with alpha when it carries A); null for no page.</summary>
        internal static ImColorMap AllocMapForBmpImage(ImGearRasterPage page, ImGearColorSpace target)
        {
            if (page == null || page.DIB == null)
                return null;
            return new ImColorMap(page.DIB, (target.Value & ImGearColorSpaceIDs.A) != 0);
        }

        /// <summary>Converts count pixels of the row source points at into destination.</summary>
        internal void Convert(ImGearArrayRef source, ImGearArrayRef destination, int count)
        {
            global::A.InterleavedDIB interleaved = dib as global::A.InterleavedDIB;
            global::A.BilevelRunLengthDIB bilevel = dib as global::A.BilevelRunLengthDIB;
            int row;
            if (interleaved != null)
                row = interleaved.GetRowStride() == 0 ? 0 : source.Offset / interleaved.GetRowStride();
            else if (bilevel != null)
                row = Array.IndexOf(bilevel.Rows, source.Content);
            else
                row = 0;

            ImGearPixelArray pixels = dib.GetRowCopy(0, row, count);
            ImGearColorSpaceIDs space = dib.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;
            bool hasAlpha = (dib.ColorSpace.Value & ImGearColorSpaceIDs.A) != 0;
            int max = (1 << Math.Min(dib.BitsPerChannel, 30)) - 1;
            byte[] target = (byte[])destination.Content;
            int k = destination.Offset;
            for (int i = 0; i < pixels.PixelCount; i++)
            {
                byte r, g, b, a = 255;
                if (space == ImGearColorSpaceIDs.I && dib.Palette != null && pixels[i, 0] < dib.Palette.Length)
                {
                    ImGearRGBQuad quad = dib.Palette[pixels[i, 0]];
                    r = quad.Red; g = quad.Green; b = quad.Blue;
                }
                else if (space == ImGearColorSpaceIDs.RGB && pixels.ChannelCount >= 3)
                {
                    r = Scale(pixels[i, 0], max); g = Scale(pixels[i, 1], max); b = Scale(pixels[i, 2], max);
                }
                else
                {
                    r = g = b = Scale(pixels[i, 0], max);
                }
                if (hasAlpha)
                    a = Scale(pixels[i, pixels.ChannelCount - 1], max);
                target[k++] = r;
                target[k++] = g;
                target[k++] = b;
                if (alpha)
                    target[k++] = a;
            }
        }

        private static byte Scale(int value, int max)
        {
            return max == 255 || max <= 0 ? (byte)value : (byte)(value * 255L / max);
        }
    }
}
