/*
 * Answers whether font families can show given characters, using a table from font family to
 * character set that is read once from a binary file rather than from fonts installed on the
 * machine. The static constructor finds the file and deserializes the table into a shared
 * dictionary, and the public methods only read that dictionary. The checks come in overloads for a
 * char list, a CharacterSet and a Word. A family missing from the table fails every Supports
 * check, scores 0 and yields empty subsets. The search methods build on the Supports methods,
 * trying the favourites from LanguageData before scanning the whole table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using EvroLia.DocumentObjects;

namespace EvroLia.CharacterSetTools
{ public static class InstallationIndependentFontFamilyCharSetChecker
  { static InstallationIndependentFontFamilyCharSetChecker()
      { if (!_referenceFileLoaded)
          { string _charSetFile = GetFontFamilyCharSetFile();
            // Runs once, before the class is first used. If no file is found, the
            // FileNotFoundException reaches callers wrapped in a TypeInitializationException, and
            // the type stays unusable for the rest of the process.
            if (_charSetFile != null)
              { FileStream fs = new FileStream(_charSetFile, FileMode.Open, FileAccess.Read);
                _referenceFileLoaded = true;
                BinaryFormatter binFormatter = new BinaryFormatter();
                // The formatter asks this binder from InstallationIndependentFontCharSetChecker to
                // resolve each type name recorded in the stream before it creates the objects.
                binFormatter.Binder = new InstallationIndependentFontCharSetChecker.FontCharSetBinder();
                fs.Position = 0;
                // The cast throws InvalidCastException if the stream's root object is of another
                // type; a null root passes the cast and is handled below.
                _fontFamilyCharSetDictionary =
                          (Dictionary<FontFamily, CharacterSet>)binFormatter.Deserialize(fs);
                fs.Close();
              }
            else
              { throw new FileNotFoundException("FontCharSet file missing."); } }
        // Guarantees a non-null dictionary, so the public methods can call ContainsKey without a
        // null check; with an empty table every check reports unsupported.
        if (_fontFamilyCharSetDictionary == null)
          { _fontFamilyCharSetDictionary = new Dictionary<FontFamily, CharacterSet>(); }
      }
    /// <summary>
    /// True only when the family is in the table and its set contains the character; an unknown
    /// family gives false.
    /// </summary>
    public static bool SupportsCharacter(char character, FontFamily family)
      { bool supportsChar = true;
        if (_fontFamilyCharSetDictionary.ContainsKey(family))
          { if (!_fontFamilyCharSetDictionary[family].Contains(character))
              { supportsChar = false; } }
        else
          { supportsChar = false; }

        return supportsChar;
      }
    /// <summary>
    /// Stops at the first missing character, so a family whose set holds a and b fails on [a, c] at
    /// c. An empty list gives true for any family in the table and false for one not in it.
    /// </summary>
    public static bool SupportsCharSet(List<char> givenCharSet, FontFamily family)
      { bool supportsCharSet = true;
        if (_fontFamilyCharSetDictionary.ContainsKey(family))
          { CharacterSet fontCharSet = _fontFamilyCharSetDictionary[family];
            foreach (char c in givenCharSet)
              { if (!fontCharSet.Contains(c))
                  { supportsCharSet = false;
                    break; } } }
        else
          { supportsCharSet = false; }

        return supportsCharSet;
      }
    /// <summary>
    /// Same test as the list overload, walking the given set through CharSetIterator.
    /// </summary>
    public static bool SupportsCharSet(CharacterSet givenCharSet, FontFamily family)
      { bool supportsCharSet = true;
        if (_fontFamilyCharSetDictionary.ContainsKey(family))
          { CharacterSet fontCharSet = _fontFamilyCharSetDictionary[family];
            foreach (char c in givenCharSet.CharSetIterator())
              { if (!fontCharSet.Contains(c))
                  { supportsCharSet = false;
                    break; } } }
        else
          { supportsCharSet = false; }

        return supportsCharSet;
      }
    /// <summary>
    /// Symbols whose proposal is a total reject are skipped, so symbols a, x (rejected) and b
    /// against a set holding a and b give true. A word made only of rejected symbols is supported
    /// by any family in the table.
    /// </summary>
    public static bool SupportsWord(Word word, FontFamily family)
      { bool supportsWord = true;
        if (_fontFamilyCharSetDictionary.ContainsKey(family))
          { CharacterSet fontCharSet = _fontFamilyCharSetDictionary[family];
            foreach (CharacterProposal charPropOfWord in word.Symbols)
              { if ((!charPropOfWord.IsTotalReject()) && (!fontCharSet.Contains(charPropOfWord.Code)))
                  { supportsWord = false;
                    break; } } }
        else
          { supportsWord = false; }

        return supportsWord;
      }
    /// <summary>
    /// Duplicates in the list count each time, so [a, a, z] against a set with a gives 2/3 ≈ 0.667.
    /// An empty list for a known family divides 0f by 0f and returns NaN, while an unknown family
    /// returns 0.
    /// </summary>
    public static float GetFractionOfSupportedCharacters(List<char> givenCharSet, FontFamily family)
      { int givenSetLength = givenCharSet.Count;
        int supportedCount = 0;
        float fraction;
        if (_fontFamilyCharSetDictionary.ContainsKey(family))
          { CharacterSet fontCharSet = _fontFamilyCharSetDictionary[family];
            foreach (char c in givenCharSet)
              { if (fontCharSet.Contains(c))
                  { ++supportedCount; } }
            fraction = ((float)supportedCount) / ((float)givenSetLength); }
        else
          { fraction = 0.0f; }

        return fraction;
      }
    /// <summary>
    /// The denominator is the set's Count and the numerator counts what CharSetIterator yields, so
    /// both come from the same set.
    /// </summary>
    public static float GetFractionOfSupportedCharacters(CharacterSet givenCharSet, FontFamily family)
      { int givenSetLength = givenCharSet.Count;
        int supportedCount = 0;
        float fraction;
        if (_fontFamilyCharSetDictionary.ContainsKey(family))
          { CharacterSet fontCharSet = _fontFamilyCharSetDictionary[family];
            foreach (char c in givenCharSet.CharSetIterator())
              { if (fontCharSet.Contains(c))
                  { ++supportedCount; } }
            fraction = ((float)supportedCount) / ((float)givenSetLength); }
        else
          { fraction = 0.0f; }

        return fraction;
      }
    /// <summary>
    /// Unlike SupportsWord, this does not skip total-reject symbols, so every symbol counts in both
    /// numerator and denominator. A word with no symbols gives NaN for a known family.
    /// </summary>
    public static float GetFractionOfSupportedCharacters(Word word, FontFamily family)
      { int wordLen = word.Symbols.Count;
        int supportedCount = 0;
        float fraction;
        if (_fontFamilyCharSetDictionary.ContainsKey(family))
          { CharacterSet fontCharSet = _fontFamilyCharSetDictionary[family];
            foreach (CharacterProposal charProp in word.Symbols)
              { if (fontCharSet.Contains(charProp.Code))
                  { ++supportedCount; } }
            fraction = ((float)supportedCount) / ((float)wordLen); }
        else
          { fraction = 0.0f; }

        return fraction;
      }
    /// <summary>
    /// Keeps input order and duplicates; the result is empty when the family is unknown.
    /// </summary>
    public static List<char> GetSupportedSubset(List<char> givenCharSet, FontFamily family)
      { List<char> supportedSubset = new List<char>();
        if (_fontFamilyCharSetDictionary.ContainsKey(family))
          { CharacterSet fontCharSet = _fontFamilyCharSetDictionary[family];
            foreach (char c in givenCharSet)
              { if (fontCharSet.Contains(c))
                  { supportedSubset.Add(c); } } }

        return supportedSubset;
      }
    public static CharacterSet GetSupportedSubset(CharacterSet givenCharSet, FontFamily familyStyle)
      { CharacterSet supportedSubset = new CharacterSet(empty: true);
        if (_fontFamilyCharSetDictionary.ContainsKey(familyStyle))
          { CharacterSet fontCharSet = _fontFamilyCharSetDictionary[familyStyle];
            foreach (char c in givenCharSet.CharSetIterator())
              { if (fontCharSet.Contains(c))
                  { supportedSubset.Add(c); } } }

        return supportedSubset;
      }
    /// <summary>
    /// Rejected symbols are included here too, unlike SupportsWord, and repeated codes are passed
    /// to Add each time they occur.
    /// </summary>
    public static CharacterSet GetSupportedSubset(Word word, FontFamily family)
      { CharacterSet supportedSubset = new CharacterSet(empty: true);
        if (_fontFamilyCharSetDictionary.ContainsKey(family))
          { CharacterSet fontCharSet = _fontFamilyCharSetDictionary[family];
            foreach (CharacterProposal charProp in word.Symbols)
              { if (fontCharSet.Contains(charProp.Code))
                  { supportedSubset.Add(charProp.Code); } } }

        return supportedSubset;
      }
    /// <summary>
    /// An unknown family yields an empty list, not the whole input, so an empty result alone does
    /// not mean every character is supported.
    /// </summary>
    public static List<char> GetUnsupportedSubset(List<char> givenCharSet, FontFamily family)
      { List<char> unsupportedSubset = new List<char>();
        if (_fontFamilyCharSetDictionary.ContainsKey(family))
          { CharacterSet fontCharSet = _fontFamilyCharSetDictionary[family];
            foreach (char c in givenCharSet)
              { if (!fontCharSet.Contains(c))
                  { unsupportedSubset.Add(c); } } }

        return unsupportedSubset;
      }
    public static CharacterSet GetUnsupportedSubset(CharacterSet givenCharSet, FontFamily family)
      { CharacterSet unsupportedSubset = new CharacterSet(empty: true);
        if (_fontFamilyCharSetDictionary.ContainsKey(family))
          { CharacterSet fontCharSet = _fontFamilyCharSetDictionary[family];
            foreach (char c in givenCharSet.CharSetIterator())
              { if (!fontCharSet.Contains(c))
                  { unsupportedSubset.Add(c); } } }

        return unsupportedSubset;
      }
    public static CharacterSet GetUnsupportedSubset(Word word, FontFamily family)
      { CharacterSet unsupportedSubset = new CharacterSet(empty: true);
        if (_fontFamilyCharSetDictionary.ContainsKey(family))
          { CharacterSet fontCharSet = _fontFamilyCharSetDictionary[family];
            foreach (CharacterProposal charProp in word.Symbols)
              { if (!fontCharSet.Contains(charProp.Code))
                  { unsupportedSubset.Add(charProp.Code); } } }

        return unsupportedSubset;
      }
    /// <summary>
    /// Tries the language favourites first, in the order LanguageData returns them, then every
    /// table key in dictionary enumeration order; favourites absent from the table simply fail
    /// SupportsCharacter. If nothing matches, FontFamily.Sans is returned, so the return value
    /// alone does not show whether a match was found. Example: if no favourite's set has the
    /// character but the second key's set does, that key is returned.
    /// </summary>
    public static FontFamily FindFirstFontFromDictionarySupportingGivenCharacter(char character,
                                                                        List<Language> languages, bool pitch = false)
      { FontFamily fontDictionaryStyle = FontFamily.Sans;
        bool found = false;

        foreach (FontFamily font in LanguageData.GetFavoriteFontsFor(languages, pitch))
          { if (SupportsCharacter(character, font))
              { fontDictionaryStyle = font;
                found = true;
                break; } }

        // found is true here only if the favourites loop broke out on a match.
        if (!found)
          { foreach (FontFamily item in _fontFamilyCharSetDictionary.Keys)
              { found = SupportsCharacter(character, item);
                if (found)
                  { fontDictionaryStyle = item;
                    break; } } }

        return fontDictionaryStyle;
      }
    /// <summary>
    /// Same two-stage search as the character version, using SupportsCharSet on the list.
    /// </summary>
    public static FontFamily FindFirstFontFromDictionarySupportingGivenCharSet(List<char> charSet,
                                                                        List<Language> languages, bool pitch = false)
      { FontFamily fontDictionaryStyle = FontFamily.Sans;
        bool found = false;

        foreach (FontFamily font in LanguageData.GetFavoriteFontsFor(languages, pitch))
          { if (SupportsCharSet(charSet, font))
              { fontDictionaryStyle = font;
                found = true;
                break; } }

        if (!found)
          { foreach (FontFamily item in _fontFamilyCharSetDictionary.Keys)
              { found = SupportsCharSet(charSet, item);
                if (found)
                  { fontDictionaryStyle = item;
                    break; } } }

        return fontDictionaryStyle;
      }
    /// <summary>
    /// Same two-stage search, using the CharacterSet overload of SupportsCharSet.
    /// </summary>
    public static FontFamily FindFirstFontFromDictionarySupportingGivenCharSet(CharacterSet charSet,
                                                                        List<Language> languages, bool pitch = false)
      { FontFamily fontDictionaryStyle = FontFamily.Sans;
        bool found = false;

        foreach (FontFamily font in LanguageData.GetFavoriteFontsFor(languages, pitch))
          { if (SupportsCharSet(charSet, font))
              { fontDictionaryStyle = font;
                found = true;
                break; } }

        if (!found)
          { foreach (FontFamily item in _fontFamilyCharSetDictionary.Keys)
              { found = SupportsCharSet(charSet, item);
                if (found)
                  { fontDictionaryStyle = item;
                    break; } } }

        return fontDictionaryStyle;
      }
    /// <summary>
    /// Same two-stage search, using SupportsWord, so total-reject symbols do not affect which font
    /// is chosen.
    /// </summary>
    public static FontFamily FindFirstFontFromDictionarySupportingGivenWord(Word word,
                                                                        List<Language> languages, bool pitch = false)
      { FontFamily fontDictionaryStyle = FontFamily.Sans;
        bool found = false;

        foreach (FontFamily font in LanguageData.GetFavoriteFontsFor(languages, pitch))
          { if (SupportsWord(word, font))
              { fontDictionaryStyle = font;
                found = true;
                break; } }

        if (!found)
          { foreach (FontFamily item in _fontFamilyCharSetDictionary.Keys)
              { found = SupportsWord(word, item);
                if (found)
                  { fontDictionaryStyle = item;
                    break; } } }

        return fontDictionaryStyle;
      }
    /// <summary>
    /// Scans every table key, and the result follows the dictionary's enumeration order; an empty
    /// char list matches every family in the table.
    /// </summary>
    public static List<FontFamily> FindAllFontsFromDictionarySupportingGivenCharSet(List<char> charSet)
      { List<FontFamily> compatibleFonts = new List<FontFamily>();
        foreach (FontFamily item in _fontFamilyCharSetDictionary.Keys)
          { if (SupportsCharSet(charSet, item))
              { compatibleFonts.Add(item); } }

        return compatibleFonts;
      }
    public static List<FontFamily> FindAllFontsFromDictionarySupportingGivenCharSet(CharacterSet charSet)
      { List<FontFamily> compatibleFonts = new List<FontFamily>();
        foreach (FontFamily item in _fontFamilyCharSetDictionary.Keys)
          { if (SupportsCharSet(charSet, item))
              { compatibleFonts.Add(item); } }

        return compatibleFonts;
      }
    /// <summary>
    /// A word made only of total-reject symbols matches every family in the table.
    /// </summary>
    public static List<FontFamily> FindAllFontsFromDictionarySupportingGivenWord(Word word)
      { List<FontFamily> compatibleFonts = new List<FontFamily>();
        foreach (FontFamily item in _fontFamilyCharSetDictionary.Keys)
          { if (SupportsWord(word, item))
              { compatibleFonts.Add(item); } }

        return compatibleFonts;
      }
    #region Private Methods

    /// <summary>
    /// Tries three places in turn and returns the first path that exists, or null: an EvroLia
    /// folder beside the executing assembly, a pkg path three levels above it, and the same pkg
    /// path under the directory held in SRCDIR. Paths are joined with backslashes. If SRCDIR is not
    /// set, ExpandEnvironmentVariables leaves the text %SRCDIR% unchanged at the start of that last
    /// path.
    /// </summary>
    private static string GetFontFamilyCharSetFile()
      { string executingAssemblyDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        string charSetFile = executingAssemblyDir + @"\EvroLia\FontFamilyCharSet.bin";
        if (File.Exists(charSetFile))
          { return charSetFile; }

        charSetFile =
                  executingAssemblyDir + @"\..\..\..\pkg\BELTARIA_EVROLIA\cs_src\EvroLia\Base\CharacterSetTools\" +
                  @"EvroLia.CharacterSetTools\FontFamilyCharSet.bin";
        if (File.Exists(charSetFile))
          { return charSetFile; }

        string bindingsBinaryargs = Environment.ExpandEnvironmentVariables("%SRCDIR%");
        charSetFile = bindingsBinaryargs +
                      @"\pkg\BELTARIA_EVROLIA\cs_src\EvroLia\Base\CharacterSetTools\EvroLia.CharacterSetTools\" +
                      @"FontFamilyCharSet.bin";
        if (File.Exists(charSetFile))
          { return charSetFile; }

        return null;
      }
    /// <summary>
    /// Field initializers run before the static constructor body, so the constructor sees false
    /// here.
    /// </summary>
    private static bool _referenceFileLoaded = false;
    /// <summary>
    /// Family-to-character-set table shared by all methods; the static constructor fills it once
    /// and later calls only read it.
    /// </summary>
    private static Dictionary<FontFamily, CharacterSet> _fontFamilyCharSetDictionary;

    #endregion
  }
}
