using System;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Formats;
using ImageGear.ART;

namespace A
{
    internal class ColorMixer
    {
		/// <summary>
		/// Blends `foreground` over `background` using the foreground alpha and returns an opaque
		/// color. Example: red 200 at alpha 128 over red 100 gives (200·128 + 100·127)/255 =
		/// 38300/255 = 150. Each channel sum is at most 255·255, so the `uint` math never overflows
		/// and the byte casts never truncate.
		/// </summary>
		public static System.Drawing.Color AccumulateColors(System.Drawing.Color foreground, System.Drawing.Color background)
        {
            uint alpha = (uint)foreground.A;
            uint num = (uint)foreground.R;
            uint num2 = (uint)foreground.G;
            uint num3 = (uint)foreground.B;

            num = num * alpha + background.R * (255 - alpha);
            num2 = num2 * alpha + background.G * (255 - alpha);
            num3 = num3 * alpha + background.B * (255 - alpha);

            return System.Drawing.Color.FromArgb(255, (byte)(num / 255), (byte)(num2 / 255), (byte)(num3 / 255));
        }
        /// <summary>
        /// Combines the channels with a bitwise AND, not arithmetic multiplication. Example: 0xF0
        /// &amp; 0x3C = 0x30. The result is always opaque.
        /// </summary>
        public static System.Drawing.Color MultiplyColors(System.Drawing.Color foreground, System.Drawing.Color background)
        {
            return System.Drawing.Color.FromArgb(255, foreground.R & background.R, foreground.G & background.G, foreground.B & background.B);
        }
        /// <summary>
        /// In lookup mode the palette color is ANDed with the background. Otherwise an opacity
        /// below 255 becomes the palette color's alpha for blending over the background. At 255 or
        /// above, the palette color is returned unchanged.
        /// </summary>
        public static System.Drawing.Color GetPaletteColor(bool bLookupMode, int iOpacity, IImGearRGBQuad palette, IImGearRGBQuad backgroundColor)
        {
            System.Drawing.Color color1 = System.Drawing.Color.FromArgb((System.Int32)backgroundColor.Red, (System.Int32)backgroundColor.Green, (System.Int32)backgroundColor.Blue);
            System.Drawing.Color color0 = System.Drawing.Color.FromArgb((System.Int32)palette.Red, (System.Int32)palette.Green, (System.Int32)palette.Blue);

            if (bLookupMode)
            {
                return MultiplyColors(color0, color1);
            }
            else
            {
                if (iOpacity < 255)
                {
                    // `Color.FromArgb` throws if the opacity is below 0, so only 0 to 254 reach
                    // the blend.
                    color0 = System.Drawing.Color.FromArgb(iOpacity, color0);
                    return AccumulateColors(color0, color1);
                }
                else
                {
                    return color0;
                }
            }
        }
    }
}
