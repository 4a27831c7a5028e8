using System.Collections.Generic;
using EvroLia.DocumentObjects;

namespace EvroLia.CharacterSetTools
{
    public partial class ReplacementCharGenerator
    {
        /// <summary>
        /// Chooses the font of the replacement codes: the first family of the font table (the favourites
        /// of the languages first) that holds every code of the sequence, with the style and size of the
        /// first proposal of the input character, as SuspiciousCodeReplacer does for its replacements.
        /// </summary>
        private void FindSuitableFont(Character inputCharacter, char[] altCodeSequence, out FontSource fSource, out FontProperty fProperty)
        {
            FontStyle origStyle = FontStyle.Unset;
            int origSize = 0;
            List<IFontProperty> fontPropertyList = inputCharacter.Proposals[0].FontProperties;
            if (fontPropertyList != null && fontPropertyList.Count > 0)
            {
                origStyle = fontPropertyList[0].FontStyle;
                origSize = fontPropertyList[0].FontSize;
            }
            FontFamily family = InstallationIndependentFontFamilyCharSetChecker.FindFirstFontFromDictionarySupportingGivenCharSet(new List<char>(altCodeSequence), _languages, false);
            fSource = family != FontFamily.SerifStd ? FontSource.LOCALLY_AVAILABLE : FontSource.POOL_EMBEDDED;
            fProperty = new FontProperty(family, origStyle, origSize);
        }
    }
}
