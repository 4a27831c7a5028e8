/*
 * Turns the fields of a NotateXpress XML Font element into the trimmed name, height and style
 * flags that ImageGear ART uses. GetHeight calls GetText so that negative heights are scaled
 * against the trimmed font name.
 */
using System;

namespace A
{
	using ImageGear.ART;
	using ImageGear.ART.NotateXpress.Xml;
	using ImageGear.Core;
	using ImageGear.Display;
	using ImageGear.Formats;

    #region XmlFontConverter

    internal class XmlFontConverter
    {
        #region ham

        /// <summary>
        /// lay ten font
        /// </summary>
        /// <param name="Font"></param>
        /// <returns></returns>
        internal static string GetText(ImageGear.ART.NotateXpress.Xml.Font Font)
        {
            // A null Value would throw NullReferenceException from Trim.
            return Font.Value.Trim();
        }

        /// <summary>
        /// lay kich thuoc
        /// </summary>
        /// <param name="FontSettings"></param>
        /// <returns></returns>
        internal static float GetHeight(ImageGear.ART.NotateXpress.Xml.Font FontSettings)
        {
            int fontHeight = 1;
            // TryParse overwrites the starting 1, so an unreadable Height gives 0. A positive
            // value such as "12" is returned as 12f. Only a negative one goes, with the font name,
            // G.A and G.B, to ImGearART.ScaleFontSize.
            int.TryParse(FontSettings.Height, out fontHeight);
            if (fontHeight < 0)
            {
                return ImGearART.ScaleFontSize(GetText(FontSettings), fontHeight, G.A, G.B);
            }
            return fontHeight;
        }

        /// <summary>
        /// lay kieu chu
        /// </summary>
        /// <param name="FontSettings"></param>
        /// <returns></returns>
        internal static ImGearARTFontStyles GetFontStyle(ImageGear.ART.NotateXpress.Xml.Font FontSettings)
        {
            // ImageGear.ART.ImGearARTFontStyles.Regular; tt thường
            ImageGear.ART.ImGearARTFontStyles style = ImageGear.ART.ImGearARTFontStyles.Regular;
            const int seminBold = 600;
            const int defaultWeight = 400;
            int newWeight = defaultWeight;
            // A failed parse sets newWeight to 0, not 400. Because Bold needs a weight above 600,
            // a weight of 600 stays regular and 700 turns bold.
            int.TryParse(FontSettings.Weight, out newWeight);
            if (newWeight > seminBold)
            {
                style |= ImGearARTFontStyles.Bold;
            }
            // Italic, StrikeOut and UnderLine each add their flag when the field differs from
            // DE.B(782). The flags are ORed, so weight 700 with a differing Italic gives Bold |
            // Italic.
            if (FontSettings.Italic != DE.B(782))
            {
                style |= ImGearARTFontStyles.Italic;
            }
            if (FontSettings.StrikeOut != DE.B(782))
            {
                style |= ImGearARTFontStyles.Strikeout;
            }
            if (FontSettings.UnderLine != DE.B(782))
            {
                style |= ImGearARTFontStyles.Underline;
            }
            return style;
        }

        #endregion
    }

    #endregion
}
