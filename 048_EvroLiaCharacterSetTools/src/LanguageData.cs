/*
 * Maps languages to preferred font families and flags East Asian languages. Lookups read two fixed
 * tables, one used when pitch is true and one otherwise. Each single-language lookup falls back to
 * a default family, so it returns at least one font. The multi-language overload merges the
 * per-language results in order without repeats, and
 * InstallationIndependentFontFamilyCharSetChecker tries that merged list before its full table.
 */
using System.Collections.Generic;
using EvroLia.DocumentObjects;

namespace EvroLia.CharacterSetTools
{ public static class LanguageData
  {
    #region Fonts
    public static List<FontFamily> GetFavoriteFontsFor(Language language)
      { return GetFavoriteFontsFor(language, pitch: false); }
    /// <summary>
    /// Returns the list stored in the table itself, not a copy, so a caller that changes it changes
    /// later lookups. A language without an entry gets a new one-item list: MonoSerifDefault when
    /// pitch is true, ProportionalSansDefault otherwise.
    /// </summary>
    public static List<FontFamily> GetFavoriteFontsFor(Language language, bool pitch)
      { List<FontFamily> fonts = new List<FontFamily>();
        if (pitch)
          { if (_favoritePitchFonts.ContainsKey(language))
              { fonts = _favoritePitchFonts[language]; } }
        else
          { if (_favoriteProportionalFonts.ContainsKey(language))
              { fonts = _favoriteProportionalFonts[language]; } }
        if (fonts.Count == 0)
          { FontFamily fontStyle;
            if (pitch)
              { fontStyle = FontFamily.MonoSerifDefault; }
            else
              { fontStyle = FontFamily.ProportionalSansDefault; }
            fonts.Add(fontStyle); }

        return fonts;
      }
    public static List<FontFamily> GetFavoriteFontsFor(List<Language> languages)
      { return GetFavoriteFontsFor(languages, pitch: false); }
    /// <summary>
    /// Keeps first-seen order and drops repeats, so ChineseTraditional plus ChineseTraditionalHK
    /// gives MonoSerifMyoutei once. An empty language list gives an empty result, not a default.
    /// </summary>
    public static List<FontFamily> GetFavoriteFontsFor(List<Language> languages, bool pitch)
      { List<FontFamily> fonts = new List<FontFamily>();
        foreach (Language language in languages)
          { List<FontFamily> favoritesForThisLanguage = GetFavoriteFontsFor(language, pitch);
            if (favoritesForThisLanguage.Count > 0)
              { foreach (FontFamily font in favoritesForThisLanguage)
                  { if (!fonts.Contains(font))
                      { fonts.Add(font); } } } }

        return fonts;
      }
    /// <summary>
    /// True as soon as any listed language is one of the three Chinese variants, Japanese or
    /// Korean; Thai does not count.
    /// </summary>
    public static bool WithAsian(List<Language> languages)
      { bool asian = false;
        foreach (Language language in languages)
          { if (language == Language.ChineseSimplified || language == Language.ChineseTraditional ||
                language == Language.Japanese || language == Language.Korean ||
                language == Language.ChineseTraditionalHK)
              { asian = true;
                break; } }

        return asian;
      }
    #region Private Fields

    private static Dictionary<Language, List<FontFamily>> _favoritePitchFonts =
              new Dictionary<Language, List<FontFamily>>
              { { Language.ChineseSimplified, new List<FontFamily> { FontFamily.MonoSerifHunks } },
                { Language.ChineseTraditional, new List<FontFamily> { FontFamily.MonoSerifMyoutei } },
                { Language.ChineseTraditionalHK, new List<FontFamily> { FontFamily.MonoSerifMyoutei } },
                { Language.Japanese, new List<FontFamily> { FontFamily.MonoSerifMincho } },
                { Language.Korean, new List<FontFamily> { FontFamily.MonoSerifBatang } },
                { Language.Thai, new List<FontFamily> { FontFamily.MonoSerif } }, };
    private static Dictionary<Language, List<FontFamily>> _favoriteProportionalFonts =
              new Dictionary<Language, List<FontFamily>>
              { { Language.ChineseSimplified, new List<FontFamily> { FontFamily.MonoSerifHunks } },
                { Language.ChineseTraditional, new List<FontFamily> { FontFamily.MonoSerifMyoutei } },
                { Language.ChineseTraditionalHK, new List<FontFamily> { FontFamily.MonoSerifMyoutei } },
                { Language.Japanese, new List<FontFamily> { FontFamily.MonoSerifMincho } },
                { Language.Korean, new List<FontFamily> { FontFamily.MonoSerifBatang } },
                { Language.Thai, new List<FontFamily> { FontFamily.MonoSerif } }, };

    #endregion
    #endregion
  }
}
