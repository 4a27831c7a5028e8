using System;
using System.Drawing;

namespace ImageGear.ART.ART30.WindowsAPI
{
    /// <summary>
    /// Font.FromLogFont for the marks' LOGFONT record. Mono's System.Drawing takes only its own
    /// LOGFONT type there (an InvalidCastException for any other record); the font is then built
    /// from the record's fields as GDI reads them at the screen resolution (A.G.A dots per inch,
    /// A.G.B points per inch): the height's magnitude in pixels, weight 700 and above bold.
    /// </summary>
    internal static class LogFonts
    {
        internal static Font FromLogFont(LOGFONT lf)
        {
            try
            {
                return Font.FromLogFont(lf);
            }
            catch (InvalidCastException)
            {
                FontStyle style = FontStyle.Regular;
                if (lf.lfWeight >= 700) style |= FontStyle.Bold;
                if (lf.lfItalic != 0) style |= FontStyle.Italic;
                if (lf.lfUnderline != 0) style |= FontStyle.Underline;
                if (lf.lfStrikeOut != 0) style |= FontStyle.Strikeout;
                float points = lf.lfHeight == 0
                    ? SystemFonts.DefaultFont.SizeInPoints
                    : Math.Abs(lf.lfHeight) * global::A.G.B / global::A.G.A;
                return new Font(lf.lfFaceName ?? string.Empty, points, style, GraphicsUnit.Point);
            }
        }
    }
}
