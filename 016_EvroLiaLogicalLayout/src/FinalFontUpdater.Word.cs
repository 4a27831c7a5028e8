using System.Collections.Generic;
using EvroLia.CharacterSetTools;
using EvroLia.DocumentObjects;

namespace EvroLia.LogicalLayout
{
    public partial class FinalFontUpdater
    {
        /// <summary>
        /// Fallback for a word whose symbols disagree: a mixed style or size is replaced by the most
        /// representative one of its machine-box proposals, and a mixed family by the first family of the
        /// font table that supports the whole word (the favourites of the languages first), which then
        /// counts as taken from the electronic text, as in the line font estimation.
        /// </summary>
        private void PolishWordFont(Word word, ref FontFamily family, ref FontStyle style, ref int size, ref FontSource source)
        {
            if (style == FontStyle.Inhomogeneous)
                FindRepresentativeStyle(word, ref style);
            if (size == -2)
                FindRepresentativeSize(word, ref size);
            if (family == FontFamily.mixed)
            {
                family = InstallationIndependentFontFamilyCharSetChecker.FindFirstFontFromDictionarySupportingGivenWord(word, _languages, word.Pitch > 0);
                source = FontSource.EText;
            }
        }

        /// <summary>
        /// A word that is no separator becomes the reference for the separators after it in the line:
        /// its first font and its source.
        /// </summary>
        private void SetReferenceFont(Word word, ref IFontProperty referenceFont, ref FontSource fontSource)
        {
            if (word.FontProperties.Count > 0)
            {
                referenceFont = word.FontProperties[0];
                fontSource = word.FontSource;
            }
        }
    }
}
