using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;

using EvroLia.DocumentObjects;

namespace EvroLia.CharacterSetTools
{
    /// <summary>
    /// This class handles checking if the font with some given font family and style in some given character set
    /// contains given characters or characters from a word.
    /// </summary>
    public static class InstallationIndependentFontCharSetChecker
    {
        /// <summary>
        /// A flag, which shows is the reference file already loaded.
        /// </summary>
        private static bool _referenceFileLoaded = false;

        /// <summary>
        /// Stores a set of supported characters for new styles.
        /// </summary>
        private static Dictionary<uint, CharacterSet> _fontCharSetDictionary;

        /// <summary>
        /// The class constructor.
        /// </summary>
        static InstallationIndependentFontCharSetChecker()
        {
            // Load the reference file only once.
            if (!_referenceFileLoaded)
            {
                // Loading FontCharSet.bin - preprocessed dictionary of font styles to their character sets.
                string fileName = GetFontCharSetFile();

                // Candidates are tried in order: next to the assembly, then the source tree
                // relative to the assembly, then under SRCDIR. The first existing file wins.
                if (fileName != null)
                {
                    // If opening or deserializing throws, the stream is not closed here and the
                    // type initializer fails the same way as a missing file.
                    FileStream binFile = new FileStream(fileName, FileMode.Open, FileAccess.Read);

                    // The flag is set before deserialization. Because a static constructor runs at
                    // most once per AppDomain, the flag never changes whether loading happens.
                    _referenceFileLoaded = true;
                    BinaryFormatter deserializer = new BinaryFormatter();
                    deserializer.Binder = new FontCharSetBinder();
                    binFile.Position = 0;
                    // The file must hold a binary-serialized Dictionary<uint, CharacterSet>. The
                    // key is the combined family-and-style value produced by
                    // FontFamilyStyleHelper.ReturnFamilyStyle, and the CharacterSet type must
                    // still deserialize with BinaryFormatter.
                    _fontCharSetDictionary = (Dictionary<uint, CharacterSet>)deserializer.Deserialize(binFile);
                    binFile.Close();
                }
                else
                {
                    // Throwing inside a static constructor surfaces as TypeInitializationException
                    // on first use of the class, and the type stays unusable for the rest of the
                    // AppDomain; every later call throws again.
                    throw new FileNotFoundException("FontCharSet file missing.");
                }
            }

            // Keeps the dictionary non-null if deserialization yields null, so every lookup below
            // can call ContainsKey without a null check.
            if (_fontCharSetDictionary == null)
                _fontCharSetDictionary = new Dictionary<uint, CharacterSet>();
        }


        #region Checking whether the font supports this character or characters and words
        /// <summary>
        /// This function checks whether the font with the given family and style that has new style, supports the given character.
        /// </summary>
        /// <param name="character">
        /// A character to check.
        /// </param>
        /// <param name="familyStyle">
        /// Font family and style(new style).
        /// </param>
        /// <returns>
        /// A boolean value that shows whether the font supports the character.
        /// </returns>
        public static bool SupportsCharacter(Char character, uint familyStyle)
        {
            // A key missing from the table counts as unsupported, so an unknown family or style
            // always gives false rather than an exception.
            bool result = true;

            if (_fontCharSetDictionary.ContainsKey(familyStyle))
            {
                if (!_fontCharSetDictionary[familyStyle].Contains(character))
                    result = false;
            }
            else
            {
                result = false;
            }
            
            return result;
        }

        /// <summary>
        /// This function checks whether the font with the given family and style that has new style,
        /// supports the given set of characters.
        /// </summary>
        /// <param name="givenCharSet">
        /// Set of characters to check.
        /// </param>
        /// <param name="familyStyle">
        /// Font family and style(new style).
        /// </param>
        /// <returns>
        /// A boolean value that shows whether the font supports the set of characters.
        /// </returns>
        public static bool SupportsCharSet(List<Char> givenCharSet, uint familyStyle)
        {
            // An empty list gives true for a known font and false for an unknown one. The loop
            // stops at the first unsupported character.
            bool result = true;

            if (_fontCharSetDictionary.ContainsKey(familyStyle))
            {
                CharacterSet fontCharSet = _fontCharSetDictionary[familyStyle];

                foreach (Char character in givenCharSet)
                {
                    if (!fontCharSet.Contains(character))
                    {
                        result = false;
                        break;
                    }
                }
            }
            else
            {
                result = false;
            }
            
            return result;
        }

        /// <summary>
        /// This function checks whether the font with the given family and style supports the given set of characters.
        /// </summary>
        /// <param name="givenCharSet">
        /// Set of characters to check.
        /// </param>
        /// <param name="family">
        /// Typeface family.
        /// </param>
        /// <param name="style">
        /// Font style.
        /// </param>
        /// <returns>
        /// A boolean value that shows whether the font supports the set of characters.
        /// </returns>
        public static bool SupportsCharSet(List<Char> givenCharSet, FontFamily family, FontStyle style = FontStyle.Regular)
        {
            uint familyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(family, style);
            return SupportsCharSet(givenCharSet, familyStyle);
        }

        /// <summary>
        /// This function checks whether the font with the given family and style that has new style,
        /// supports the given set of characters.
        /// </summary>
        /// <param name="givenCharSet">
        /// Set of characters to check.
        /// </param>
        /// <param name="familyStyle">
        /// Font family and style(new style).
        /// </param>
        /// <returns>
        /// A boolean value that shows whether the font supports the set of characters.
        /// </returns>
        public static bool SupportsCharSet(CharacterSet givenCharSet, uint familyStyle)
        {
            // Same rule as the list overload: empty sets pass for any font that is in the table,
            // and an unknown font always fails.
            bool result = true;

            if (_fontCharSetDictionary.ContainsKey(familyStyle))
            {
                CharacterSet fontCharSet = _fontCharSetDictionary[familyStyle];

                foreach (Char character in givenCharSet.CharSetIterator())
                {
                    if (!fontCharSet.Contains(character))
                    {
                        result = false;
                        break;
                    }
                }
            }
            else
            {
                result = false;
            }

            return result;
        }
        /// <summary>
        /// This function checks whether the font with the given family and style supports the given set of characters.
        /// </summary>
        /// <param name="givenCharSet">
        /// Set of characters to check.
        /// </param>
        /// <param name="family">
        /// Typeface family.
        /// </param>
        /// <param name="style">
        /// Font style.
        /// </param>
        /// <returns>
        /// A boolean value that shows whether the font supports the set of characters.
        /// </returns>
        public static bool SupportsCharSet(CharacterSet givenCharSet, FontFamily family, FontStyle style = FontStyle.Regular)
        {
            uint familyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(family, style);
            return SupportsCharSet(givenCharSet, familyStyle);
        }

        /// <summary>
        /// This function checks whether the font with the given family and style supports the given word.
        /// </summary>
        /// <param name="word">
        /// A word to check.
        /// </param>
        /// <param name="familyStyle">
        /// Font family and style(new style).
        /// </param>
        /// <returns>
        /// A boolean value that shows whether the font supports the word.
        /// </returns>
        public static bool SupportsWord(Word word, uint familyStyle)
        {
            // Characters for which IsTotalReject is true are skipped, so a word made only of
            // rejected symbols is supported by every font in the table.
            bool result = true;

            if (_fontCharSetDictionary.ContainsKey(familyStyle))
            {
                CharacterSet fontCharSet = _fontCharSetDictionary[familyStyle];

                foreach (CharacterProposal character in word.Symbols)
                {
                    // Rejected symbols are ignored here, but the fraction and subset methods for
                    // words still count them by their Code.
                    if (!character.IsTotalReject() && !fontCharSet.Contains(character.Code))
                    {
                        result = false;
                        break;
                    }
                }
            }
            else
            {
                result = false;
            }
            
            return result;
        }

        /// <summary>
        /// This function checks whether the font with the given family and style supports the given word.
        /// </summary>
        /// <param name="word">
        /// A word to check.
        /// </param>
        /// <param name="family">
        /// Typeface family.
        /// </param>
        /// <param name="style">
        /// Font style.
        /// </param>
        /// <returns>
        /// A boolean value that shows whether the font supports the word.
        /// </returns>
        public static bool SupportsWord(Word word, FontFamily family, FontStyle style = FontStyle.Regular)
        {
            uint familyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(family, style);
            return SupportsWord(word, familyStyle);
        }
        #endregion

        #region Methods for getting a fraction of supported characters in the given character set or word

        /// <summary>
        /// This function returns the fraction of supported characters and the given character set using the given font family and style.
        /// </summary>
        /// <param name="givenCharSet">
        /// Character set to check.
        /// </param>
        /// <param name="familyStyle">
        /// Font family and style(new style).
        /// </param>
        /// <returns>
        /// Fraction of supported characters.
        /// </returns>
        public static float GetFractionOfSupportedCharacters(List<Char> givenCharSet, uint familyStyle)
        {
            // When the font is known and the list is empty, 0 / 0 in float gives NaN, not 0.
            // Duplicates are counted each time: for ['a','a','b'] with only 'a' supported, the
            // result is 2/3 ≈ 0.667.
            int charSetSize = givenCharSet.Count;
            int supportedCharacters = 0;
            float fraction;

            if (_fontCharSetDictionary.ContainsKey(familyStyle))
            {
                CharacterSet fontCharSet = _fontCharSetDictionary[familyStyle];

                foreach (Char character in givenCharSet)
                {
                    if (fontCharSet.Contains(character))
                    {
                        supportedCharacters++;
                    }
                }
                // The cast to float before dividing avoids integer division. For example, 3
                // supported out of 4 gives 0.75 rather than 0.
                fraction = (float)supportedCharacters / charSetSize;
            }
            else
            {
                // An unknown font gives 0 even for an empty input, which differs from the NaN a
                // known font gives for the same input.
                fraction = 0.0f;
            }
            
            return fraction;
        }

        /// <summary>
        /// This function returns the fraction of supported characters and the given character set using the given font family and style.
        /// </summary>
        /// <param name="givenCharSet">
        /// Character set to check.
        /// </param>
        /// <param name="family">
        /// Typeface family.
        /// </param>
        /// <param name="style">
        /// Font style.
        /// </param>
        /// <returns>
        /// Fraction of supported characters.
        /// </returns>
        public static float GetFractionOfSupportedCharacters(List<Char> givenCharSet, FontFamily family, FontStyle style = FontStyle.Regular)
        {
            uint familyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(family, style);
            return GetFractionOfSupportedCharacters(givenCharSet, familyStyle);
        }

        /// <summary>
        /// This function returns the fraction of supported characters and the given character set using the given font family and style.
        /// </summary>
        /// <param name="givenCharSet">
        /// Character set to check.
        /// </param>
        /// <param name="familyStyle">
        /// Font family and style(new style).
        /// </param>
        /// <returns>
        /// Fraction of supported characters.
        /// </returns>
        public static float GetFractionOfSupportedCharacters(CharacterSet givenCharSet, uint familyStyle)
        {
            // The denominator is givenCharSet.Count while the numerator counts what
            // CharSetIterator yields, so the result stays within 0..1 only when both agree.
            int charSetSize = givenCharSet.Count;
            int supportedCharacters = 0;
            float fraction;

            if (_fontCharSetDictionary.ContainsKey(familyStyle))
            {
                CharacterSet fontCharSet = _fontCharSetDictionary[familyStyle];

                foreach (Char character in givenCharSet.CharSetIterator())
                {
                    if (fontCharSet.Contains(character))
                    {
                        supportedCharacters++;
                    }
                }
                fraction = (float)supportedCharacters / charSetSize;
            }
            else
            {
                fraction = 0.0f;
            }

            return fraction;
        }

        /// <summary>
        /// This function returns the fraction of supported characters and the given character set using the given font family and style.
        /// </summary>
        /// <param name="givenCharSet">
        /// Character set to check.
        /// </param>
        /// <param name="family">
        /// Typeface family.
        /// </param>
        /// <param name="style">
        /// Font style.
        /// </param>
        /// <returns>
        /// Fraction of supported characters.
        /// </returns>
        public static float GetFractionOfSupportedCharacters(CharacterSet givenCharSet, FontFamily family, FontStyle style = FontStyle.Regular)
        {
            uint familyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(family, style);
            return GetFractionOfSupportedCharacters(givenCharSet, familyStyle);
        }


        /// <summary>
        /// This function returns the fraction of supported characters and the characters in the given word using the given font family and style.
        /// </summary>
        /// <param name="word">
        /// Word to check.
        /// </param>
        /// <param name="familyStyle">
        /// Font family and style(new style).
        /// </param>
        /// <returns>
        /// Fraction of supported characters.
        /// </returns>
        public static float GetFractionOfSupportedCharacters(Word word, uint familyStyle)
        {
            // Every symbol counts here, including total rejects, unlike SupportsWord. For a
            // 5-symbol word with 4 supported codes the result is 0.8. An empty word on a known
            // font gives NaN.
            int wordSize = word.Symbols.Count;
            int supportedCharacters = 0;
            float fraction;

            if (_fontCharSetDictionary.ContainsKey(familyStyle))
            {
                CharacterSet fontCharSet = _fontCharSetDictionary[familyStyle];

                foreach (CharacterProposal character in word.Symbols)
                {
                    if (fontCharSet.Contains(character.Code))
                    {
                        supportedCharacters++;
                    }
                }
                fraction = (float)supportedCharacters / wordSize;
            }
            else
            {
                fraction = 0.0f;
            }

            return fraction;
        }

        /// <summary>
        /// This function returns the fraction of supported characters and the characters in the given word using the given font family and style.
        /// </summary>
        /// <param name="word">
        /// Word to check.
        /// </param>
        /// <param name="family">
        /// Typeface family.
        /// </param>
        /// <param name="style">
        /// Font style.
        /// </param>
        /// <returns>
        /// Fraction of supported characters.
        /// </returns>
        public static float GetFractionOfSupportedCharacters(Word word, FontFamily family, FontStyle style = FontStyle.Regular)
        {
            uint familyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(family, style);
            return GetFractionOfSupportedCharacters(word, familyStyle);
        }
        #endregion


        #region Methods for getting the supported and unsupported subsets of the given character set and word

        /// <summary>
        /// This method returns a subset of the given character set, that contains characters that are supported by the font with the given family and style.
        /// </summary>
        /// <param name="givenCharSet"> 
        /// Given character set.
        /// </param>
        /// <param name="familyStyle"> 
        /// Font family and style(new style).
        /// </param>
        /// <returns> 
        /// Subset of the given character set with the characters, that are supported by the font. 
        /// </returns>
        public static List<char> GetSupportedSubset(List<char> givenCharSet, uint familyStyle)
        {
            // Order and duplicates of the input list are kept. An unknown font yields an empty
            // list, which cannot be told apart from "nothing supported".
            List<char> result = new List<char>();

            if (_fontCharSetDictionary.ContainsKey(familyStyle))
            {
                CharacterSet fontCharSet = _fontCharSetDictionary[familyStyle];
                foreach (char character in givenCharSet)
                    if (fontCharSet.Contains(character))
                        result.Add(character);
            }
            
            return result;
        }

        /// <summary>
        /// This method returns a subset of the given character set, that contains characters that are supported by a font with the given family and style.
        /// </summary>
        /// <param name="givenCharSet"> 
        /// Given character set.
        /// </param>
        /// <param name="family"> 
        /// Typeface family.
        /// </param>
        /// <param name="style">
        /// Font style.
        /// </param>
        /// <returns> 
        /// Subset of the given character set with the characters, that are supported by the font. 
        /// </returns>
        public static List<char> GetSupportedSubset(List<char> givenCharSet, FontFamily family, FontStyle style = FontStyle.Regular)
        {
            uint familyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(family, style);
            return GetSupportedSubset(givenCharSet, familyStyle);
        }

        /// <summary>
        /// This method returns a subset of the given character set, that contains characters that are supported by the font with the given family and style.
        /// </summary>
        /// <param name="givenCharSet"> 
        /// Given character set.
        /// </param>
        /// <param name="familyStyle"> 
        /// Font family and style(new style).
        /// </param>
        /// <returns> 
        /// Subset of the given character set with the characters, that are supported by the font. 
        /// </returns>
        public static CharacterSet GetSupportedSubset(CharacterSet givenCharSet, uint familyStyle)
        {
            // The meaning of the constructor argument true is defined in CharacterSet. The result
            // is built from a fresh set rather than from the input, so the input is left
            // unchanged.
            CharacterSet result = new CharacterSet(true);

            if (_fontCharSetDictionary.ContainsKey(familyStyle))
            {
                CharacterSet fontCharSet = _fontCharSetDictionary[familyStyle];
                foreach (char character in givenCharSet.CharSetIterator())
                    if (fontCharSet.Contains(character))
                        result.Add(character);
            }

            return result;
        }

        /// <summary>
        /// This method returns a subset of the given character set, that contains characters that are supported by a font with the given family and style.
        /// </summary>
        /// <param name="givenCharSet"> 
        /// Given character set.
        /// </param>
        /// <param name="family"> 
        /// Typeface family.
        /// </param>
        /// <param name="style">
        /// Font style.
        /// </param>
        /// <returns> 
        /// Subset of the given character set with the characters, that are supported by the font. 
        /// </returns>
        public static CharacterSet GetSupportedSubset(CharacterSet givenCharSet, FontFamily family, FontStyle style = FontStyle.Regular)
        {
            uint familyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(family, style);
            return GetSupportedSubset(givenCharSet, familyStyle);
        }

        /// <summary>
        /// This method returns a subset of the characters in a word, that are supported by the font with the given family and style.
        /// </summary>
        /// <param name="word"> 
        /// Word to check.
        /// </param>
        /// <param name="familyStyle"> 
        /// Font family and style(new style).
        /// </param>
        /// <returns> 
        /// Subset of the characters that are supported by the font. 
        /// </returns>
        public static CharacterSet GetSupportedSubset(Word word, uint familyStyle)
        {
            // The result is a set, so repeated codes in the word appear once. Rejected symbols are
            // included when their Code is in the font.
            CharacterSet result = new CharacterSet(true);

            if (_fontCharSetDictionary.ContainsKey(familyStyle))
            {
                CharacterSet fontCharSet = _fontCharSetDictionary[familyStyle];
                foreach (CharacterProposal character in word.Symbols)
                    if (fontCharSet.Contains(character.Code))
                        result.Add(character.Code);
            }
            
            return result;
        }

        /// <summary>
        /// This method returns a subset of the characters in a word, that are supported by the font with the given family and style.
        /// </summary>
        /// <param name="word"> 
        /// Word to check.
        /// </param>
        /// <param name="family"> 
        /// Typeface family.
        /// </param>
        /// <param name="style">
        /// Font style.
        /// </param>
        /// <returns> 
        /// Subset of the characters that are supported by the font. 
        /// </returns>
        public static CharacterSet GetSupportedSubset(Word word, FontFamily family, FontStyle style = FontStyle.Regular)
        {
            uint familyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(family, style);
            return GetSupportedSubset(word, familyStyle);
        }


        /// <summary>
        /// This method returns a subset of the given character set, that contains characters that are not supported by the font with the given family and style.
        /// </summary>
        /// <param name="givenCharSet"> 
        /// Given character set.
        /// </param>
        /// <param name="familyStyle"> 
        /// Font family and style(new style).
        /// </param>
        /// <returns> 
        /// Subset of the given character set with the characters, that are not supported by the font. 
        /// </returns>
        public static List<char> GetUnsupportedSubset(List<char> givenCharSet, uint familyStyle)
        {
            // An unknown font returns an empty list, not the whole input. An empty result
            // therefore does not mean the font supports everything.
            List<char> result = new List<char>();

            if (_fontCharSetDictionary.ContainsKey(familyStyle))
            {
                CharacterSet fontCharSet = _fontCharSetDictionary[familyStyle];
                foreach (char character in givenCharSet)
                    if (!fontCharSet.Contains(character))
                        result.Add(character);
            }
            
            return result;
        }

        /// <summary>
        /// This method returns a subset of the given character set, that contains characters that are not supported by the font with the given family and style.
        /// </summary>
        /// <param name="givenCharSet"> 
        /// Given character set.
        /// </param>
        /// <param name="family"> 
        /// Typeface family.
        /// </param>
        /// <param name="style">
        /// Font style.
        /// </param>
        /// <returns> 
        /// Subset of the given character set with the characters, that are not supported by the font. 
        /// </returns>
        public static List<char> GetUnsupportedSubset(List<char> givenCharSet, FontFamily family, FontStyle style = FontStyle.Regular)
        {
            uint familyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(family, style);
            return GetUnsupportedSubset(givenCharSet, familyStyle);
        }

        /// <summary>
        /// This method returns a subset of the given character set, that contains characters that are not supported by the font with the given family and style.
        /// </summary>
        /// <param name="givenCharSet"> 
        /// Given character set.
        /// </param>
        /// <param name="familyStyle"> 
        /// Font family and style(new style).
        /// </param>
        /// <returns> 
        /// Subset of the given character set with the characters, that are not supported by the font. 
        /// </returns>
        public static CharacterSet GetUnsupportedSubset(CharacterSet givenCharSet, uint familyStyle)
        {
            CharacterSet result = new CharacterSet(true);

            if (_fontCharSetDictionary.ContainsKey(familyStyle))
            {
                CharacterSet fontCharSet = _fontCharSetDictionary[familyStyle];
                foreach (char character in givenCharSet.CharSetIterator())
                    if (!fontCharSet.Contains(character))
                        result.Add(character);
            }

            return result;
        }

        /// <summary>
        /// This method returns a subset of the given character set, that contains characters that are not supported by the font with the given family and style.
        /// </summary>
        /// <param name="givenCharSet"> 
        /// Given character set.
        /// </param>
        /// <param name="family"> 
        /// Typeface family.
        /// </param>
        /// <param name="style">
        /// Font style.
        /// </param>
        /// <returns> 
        /// Subset of the given character set with the characters, that are not supported by the font. 
        /// </returns>
        public static CharacterSet GetUnsupportedSubset(CharacterSet givenCharSet, FontFamily family, FontStyle style = FontStyle.Regular)
        {
            uint familyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(family, style);
            return GetUnsupportedSubset(givenCharSet, familyStyle);
        }

        /// <summary>
        /// This method returns a subset of the characters in a word, that are not supported by the font with the given family and style.
        /// </summary>
        /// <param name="word"> 
        /// Word to check.
        /// </param>
        /// <param name="familyStyle"> 
        /// Font family and style(new style).
        /// </param>
        /// <returns> 
        /// Subset of the characters that are not supported by the font. 
        /// </returns>
        public static CharacterSet GetUnsupportedSubset(Word word, uint familyStyle)
        {
            // Rejected symbols whose Code is not in the font are reported as unsupported, although
            // SupportsWord ignores them.
            CharacterSet result = new CharacterSet(true);

            if (_fontCharSetDictionary.ContainsKey(familyStyle))
            {
                CharacterSet fontCharSet = _fontCharSetDictionary[familyStyle];
                foreach (CharacterProposal character in word.Symbols)
                    if (!fontCharSet.Contains(character.Code))
                        result.Add(character.Code);
            }
            
            return result;
        }

        /// <summary>
        /// This method returns a subset of the characters in a word, that are not supported by the font with the given family and style.
        /// </summary>
        /// <param name="word"> 
        /// Word to check.
        /// </param>
        /// <param name="family"> 
        /// Typeface family.
        /// </param>
        /// <param name="style">
        /// Font style.
        /// </param>
        /// <returns> 
        /// Subset of the characters that are not supported by the font. 
        /// </returns>
        public static CharacterSet GetUnsupportedSubset(Word word, FontFamily family, FontStyle style = FontStyle.Regular)
        {
            uint familyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(family, style);
            return GetUnsupportedSubset(word, familyStyle);
        }
        #endregion

        #region Methods for finding some font style with supporting a given character set or a word

        /// <summary>
        /// This function finds the new style of the font with the given style, supporting the given character.
        /// </summary>
        /// <param name="character">
        /// Character to check.
        /// </param>
        /// <param name="style">
        /// Style to check. Possible values: FontStyle.Regular, FontStyle.Bold, FontStyle.Italic, FontStyle.BoldItalic(probably FontStyle.Unknown if all fonts are unsupported).
        /// </param>
        /// <param name="languages">
        /// Languages.
        /// </param>
        /// <param name="pitch">
        /// Pitch.
        /// </param>
        /// <returns>
        /// Font family and style(new style).
        /// </returns>
        public static uint FindFirstFontFromDictionarySupportingGivenCharacter(Char character, FontStyle style, List<Language> languages, bool pitch = false)
        {
            // The returned value stays at Unknown/Unknown when no font in the table covers the
            // character. Callers should compare against that value rather than test for zero.
            uint foundFamilyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Unknown, FontStyle.Unknown);
            bool found = false;

            // Unsupported requested styles fall back to Regular, so the search never targets a
            // style the table is not built for.
            if (!FontReferences.IsCurrentlySupportedStyle(style))
                style = FontStyle.Regular;

            // Favourite families are tried in the order returned, and the first one that has the
            // requested style and supports the character wins.
            List<FontFamily> favoriteFonts = LanguageData.GetFavoriteFontsFor(languages, pitch);

            // Firstly, checking whether there are favorite fonts supporting the character and with the given style.
            foreach (FontFamily family in favoriteFonts)
            {
                uint familyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(family, style);
                if (SupportsCharacter(character, familyStyle))
                {
                    foundFamilyStyle = familyStyle;
                    found = true;
                    break;
                }
            }

            // Finding some other font supporting the character, if there are no favorite fonts that support it.
            if (!found)
            {
                // The fallback search walks the dictionary's key order, which is not a defined
                // ordering. Which font is picked among several candidates therefore depends on the
                // table's insertion order.
                foreach (uint family in _fontCharSetDictionary.Keys)
                {
                    found = SupportsCharacter(character, family);

                    if (found)
                    {
                        uint newFamilyStyle = family;

                        // The first supporting key decides the family. If its style differs, the
                        // same family in the requested style is tried next.
                        if (FontFamilyStyleHelper.ExtractStyle(newFamilyStyle) == style)
                        {
                            foundFamilyStyle = newFamilyStyle;
                            break;
                        }
                        else
                        {
                            uint sameFamily = FontFamilyStyleHelper.ReturnFamilyStyle(FontFamilyStyleHelper.ExtractFamily(newFamilyStyle), style);

                            if (SupportsCharacter(character, sameFamily))
                            {
                                foundFamilyStyle = sameFamily;
                                break;
                            }

                            // If the requested style of that family does not support the
                            // character, the supporting key is still returned even though its
                            // style differs. The search stops here instead of looking at other
                            // families for a style match.
                            foundFamilyStyle = newFamilyStyle;
                            break;
                        }
                    }
                }
            }

            return foundFamilyStyle;
        }

        /// <summary>
        /// This function finds the new style of the font with the given style, supporting the given character set.
        /// </summary>
        /// <param name="charSet">
        /// Character set to check.
        /// </param>
        /// <param name="style">
        /// Style to check. Possible values: FontStyle.Regular, FontStyle.Bold, FontStyle.Italic, FontStyle.BoldItalic(probably FontStyle.Unknown if all fonts are unsupported).
        /// </param>
        /// <param name="languages">
        /// Languages.
        /// </param>
        /// <param name="pitch">
        /// Pitch.
        /// </param>
        /// <returns>
        /// Font family and style(new style).
        /// </returns>
        public static uint FindFirstFontFromDictionarySupportingGivenCharSet(List<char> charSet, FontStyle style, List<Language> languages, bool pitch = false)
        {
            // Same search order as the single-character version. An empty list is supported by the
            // first favourite present in the table.
            uint foundFamilyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Unknown, FontStyle.Unknown);
            bool found = false;

            if (!FontReferences.IsCurrentlySupportedStyle(style))
                style = FontStyle.Regular;

            List<FontFamily> favoriteFonts = LanguageData.GetFavoriteFontsFor(languages, pitch);

            // Firstly, checking whether there are favorite fonts supporting the character set and with the given style.
            foreach (FontFamily family in favoriteFonts)
            {
                uint familyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(family, style);
                if (SupportsCharSet(charSet, familyStyle))
                {
                    foundFamilyStyle = familyStyle;
                    found = true;
                    break;
                }
            }

            // Finding some other font supporting the character set, if there are no favorite fonts that support it.
            if (!found)
            {
                foreach (uint family in _fontCharSetDictionary.Keys)
                {
                    found = SupportsCharSet(charSet, family);

                    if (found)
                    {
                        uint newFamilyStyle = family;

                        if (FontFamilyStyleHelper.ExtractStyle(newFamilyStyle) == style)
                        {
                            foundFamilyStyle = newFamilyStyle;
                            break;
                        }
                        else
                        {
                            uint sameFamily = FontFamilyStyleHelper.ReturnFamilyStyle(FontFamilyStyleHelper.ExtractFamily(newFamilyStyle), style);

                            if (SupportsCharSet(charSet, sameFamily))
                            {
                                foundFamilyStyle = sameFamily;
                                break;
                            }

                            foundFamilyStyle = newFamilyStyle;
                            break;
                        }
                    }
                }
            }

            return foundFamilyStyle;
        }

        /// <summary>
        /// This function finds the new style of the font with the given style, supporting the given character set.
        /// </summary>
        /// <param name="charSet">
        /// Character set to check.
        /// </param>
        /// <param name="style">
        /// Style to check. Possible values: FontStyle.Regular, FontStyle.Bold, FontStyle.Italic, FontStyle.BoldItalic(probably FontStyle.Unknown if all fonts are unsupported).
        /// </param>
        /// <param name="languages">
        /// Languages.
        /// </param>
        /// <param name="pitch">
        /// Pitch.
        /// </param>
        /// <returns>
        /// Font family and style(new style).
        /// </returns>
        public static uint FindFirstFontFromDictionarySupportingGivenCharSet(CharacterSet charSet, FontStyle style, List<Language> languages, bool pitch = false)
        {
            // Same search as the list overload, but over a CharacterSet.
            uint foundFamilyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Unknown, FontStyle.Unknown);
            bool found = false;

            if (!FontReferences.IsCurrentlySupportedStyle(style))
                style = FontStyle.Regular;

            List<FontFamily> favoriteFonts = LanguageData.GetFavoriteFontsFor(languages, pitch);

            // Firstly, checking whether there are favorite fonts supporting the character set and with the given style.
            foreach (FontFamily family in favoriteFonts)
            {
                uint familyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(family, style);
                if (SupportsCharSet(charSet, familyStyle))
                {
                    foundFamilyStyle = familyStyle;
                    found = true;
                    break;
                }
            }

            // Finding some other font supporting the character set, if there are no favorite fonts that support it.
            if (!found)
            {
                foreach (uint family in _fontCharSetDictionary.Keys)
                {
                    found = SupportsCharSet(charSet, family);

                    if (found)
                    {
                        uint newFamilyStyle = family;

                        if (FontFamilyStyleHelper.ExtractStyle(newFamilyStyle) == style)
                        {
                            foundFamilyStyle = newFamilyStyle;
                            break;
                        }
                        else
                        {
                            uint sameFamily = FontFamilyStyleHelper.ReturnFamilyStyle(FontFamilyStyleHelper.ExtractFamily(newFamilyStyle), style);

                            if (SupportsCharSet(charSet, sameFamily))
                            {
                                foundFamilyStyle = sameFamily;
                                break;
                            }

                            foundFamilyStyle = newFamilyStyle;
                            break;
                        }
                    }
                }
            }

            return foundFamilyStyle;
        }

        /// <summary>
        /// This function finds the new style of the font with the given style, supporting the given word.
        /// </summary>
        /// <param name="word">
        /// Word to check.
        /// </param>
        /// <param name="style">
        /// Style to check. Possible values: FontStyle.Regular, FontStyle.Bold, FontStyle.Italic, FontStyle.BoldItalic(probably FontStyle.Unknown if all fonts are unsupported).
        /// </param>
        /// <param name="languages">
        /// Languages.
        /// </param>
        /// <param name="pitch">
        /// Pitch.
        /// </param>
        /// <returns>
        /// Font family and style(new style).
        /// </returns>
        public static uint FindFirstFontFromDictionarySupportingGivenWord(Word word, FontStyle style, List<Language> languages, bool pitch = false)
        {
            // Uses SupportsWord, so total-reject symbols do not count against a font.
            uint foundFamilyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(FontFamily.Unknown, FontStyle.Unknown);
            bool found = false;

            if (!FontReferences.IsCurrentlySupportedStyle(style))
                style = FontStyle.Regular;

            List<FontFamily> favoriteFonts = LanguageData.GetFavoriteFontsFor(languages, pitch);

            // Firstly, checking whether there are favorite fonts supporting the word and with the given style.
            foreach (FontFamily family in favoriteFonts)
            {
                uint familyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(family, style);
                if (SupportsWord(word, familyStyle))
                {
                    foundFamilyStyle = familyStyle;
                    found = true;
                    break;
                }
            }

            // Finding some other font supporting the word, if there are no favorite fonts that support it.
            if (!found)
            {
                foreach (uint family in _fontCharSetDictionary.Keys)
                {
                    found = SupportsWord(word, family);

                    if (found)
                    {
                        uint newFamilyStyle = family;

                        if (FontFamilyStyleHelper.ExtractStyle(newFamilyStyle) == style)
                        {
                            foundFamilyStyle = newFamilyStyle;
                            break;
                        }
                        else
                        {
                            uint sameFamily = FontFamilyStyleHelper.ReturnFamilyStyle(FontFamilyStyleHelper.ExtractFamily(newFamilyStyle), style);

                            if (SupportsWord(word, sameFamily))
                            {
                                foundFamilyStyle = sameFamily;
                                break;
                            }

                            foundFamilyStyle = newFamilyStyle;
                            break;
                        }
                    }
                }
            }

            return foundFamilyStyle;
        }

        /// <summary>
        /// This function finds all new styles of the fonts with the given style, supporting the given character set.
        /// </summary>
        /// <param name="charSet">
        /// Character set to check.
        /// </param>
        /// <returns>
        /// List of all new family styles of supporting fonts.
        /// </returns>
        public static List<uint> FindAllFontsFromDictionarySupportingGivenCharSet(List<Char> charSet)
        {
            // Lists every table key supporting the set, in dictionary key order and regardless of
            // style. An empty set returns all keys.
            List<uint> supportingFonts = new List<uint>();

            // Checking whether there are fonts supporting the character set.
            foreach (uint family in _fontCharSetDictionary.Keys)
            {
                if (SupportsCharSet(charSet, family))
                {
                    supportingFonts.Add(family);
                }
            }

            return supportingFonts;
        }

        /// <summary>
        /// This function finds all new styles of the fonts with the given style, supporting the given character set.
        /// </summary>
        /// <param name="charSet">
        /// Character set to check.
        /// </param>
        /// <returns>
        /// List of all new family styles of supporting fonts.
        /// </returns>
        public static List<uint> FindAllFontsFromDictionarySupportingGivenCharSet(CharacterSet charSet)
        {
            List<uint> supportingFonts = new List<uint>();

            // Checking whether there are fonts supporting the character set.
            foreach (uint family in _fontCharSetDictionary.Keys)
            {
                if (SupportsCharSet(charSet, family))
                {
                    supportingFonts.Add(family);
                }
            }

            return supportingFonts;
        }

        /// <summary>
        /// This function finds all new styles of the fonts with the given style, supporting the given word.
        /// </summary>
        /// <param name="word">
        /// Word to check.
        /// </param>
        /// <returns>
        /// List of all new family styles of supporting fonts.
        /// </returns>
        public static List<uint> FindAllFontsFromDictionarySupportingGivenWord(Word word)
        {
            // A word containing only rejected symbols returns every key in the table.
            List<uint> supportingFonts = new List<uint>();

            // Checking whether there are fonts supporting the given word.
            foreach (uint family in _fontCharSetDictionary.Keys)
            {
                if (SupportsWord(word, family))
                {
                    supportingFonts.Add(family);
                }
            }

            return supportingFonts;
        }
        #endregion

        #region Utility methods

        /// <summary>
        /// Limits the types read from the reference files to collections, primitives and types
        /// from the assemblies that define CharacterSet and FontFamily.
        /// </summary>
        internal sealed class FontCharSetBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("Unexpected type in FontCharSet file: " + typeName);
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                while (type.IsArray)
                    type = type.GetElementType();
                if (typeof(Delegate).IsAssignableFrom(type))
                    return false;
                if (type.IsGenericType && !type.GetGenericArguments().All(IsAllowed))
                    return false;
                return type.IsPrimitive || type == typeof(string)
                    || type.Assembly == typeof(CharacterSet).Assembly
                    || type.Assembly == typeof(FontFamily).Assembly
                    || type.Namespace == "System.Collections"
                    || type.Namespace == "System.Collections.Generic";
            }
        }

        /// <summary>
        /// Locates the FontCharSet file checking for it in different possible locations.
        /// </summary>
        private static string GetFontCharSetFile()
        {
            // Candidate paths are built from the directory of the executing assembly, so the
            // lookup depends on where the assembly is loaded from, not on the current working
            // directory. Paths are joined with backslashes, so they only resolve on Windows path
            // conventions.
            string location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string fileName1 = location + "\\EvroLia\\FontCharSet.bin";

            if (File.Exists(fileName1))
                return fileName1;

            // Second candidate climbs three directories above the assembly location into the
            // source tree, so it only matches when the assembly runs from a build output folder at
            // that depth.
            string fileName2 = location + "\\..\\..\\..\\pkg\\RSP_EVROLIA\\cs_src\\EvroLia\\Base\\CharacterSetTools\\EvroLia.CharacterSetTools\\FontCharSet.bin";

            if (File.Exists(fileName2))
                return fileName2;

            // Third candidate uses the SRCDIR environment variable. If the variable is not set,
            // ExpandEnvironmentVariables leaves "%SRCDIR%" in the string unchanged, so the path
            // simply fails the File.Exists check.
            string fileName3 = Environment.ExpandEnvironmentVariables("%SRCDIR%") + "\\pkg\\RSP_EVROLIA\\cs_src\\EvroLia\\Base\\CharacterSetTools\\EvroLia.CharacterSetTools\\FontCharSet.bin";

            if (File.Exists(fileName3))
                return fileName3;

            // Null tells the static constructor that no candidate exists, and the constructor then
            // throws FileNotFoundException.
            return null;
        }
        #endregion
    }
}
