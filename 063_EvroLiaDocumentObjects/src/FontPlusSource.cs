/*
 * Pairs a font family with a font source as two public fields; the parameterless constructor
 * starts them at Unknown family and Unset source.
 */
namespace EvroLia.DocumentObjects
{
    public class FontPlusSource
    {
        public FontFamily FontFamily;
        public FontSource FontSource;

        public FontPlusSource()
        {
            FontFamily = FontFamily.Unknown;
            FontSource = FontSource.Unset;
        }

        public FontPlusSource(FontFamily fontFamily, FontSource fontSource)
        {
            FontFamily = fontFamily;
            FontSource = fontSource;
        }
    }
}
