/*
 * Maps each character of a character set to the font families and font files in a directory whose
 * glyph tables contain it. The constructor turns each supported family into an anchored,
 * case-insensitive prefix pattern. GetFontFamilyToFilesDictionary loads each .ttf and .ttc file as
 * a GlyphTypeface and assigns it to the first family whose pattern matches the file's
 * space-stripped en-US family name. GetCodeToFontFamiliesDictionary rebuilds that assignment, then
 * checks every assigned file against the character set and fills the two public per-character
 * dictionaries, which callers read once it returns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;
using EvroLia.DocumentObjects;
using FontFamily = EvroLia.DocumentObjects.FontFamily;

namespace EvroLia.CharacterSetTools
{
    public class CodeToFontListMapper
    {
        /// <summary>
        /// Holds one pattern per supported family, filled by the constructor; its key enumeration
        /// order decides which family claims a file when several patterns match.
        /// </summary>
        private Dictionary<FontFamily, Regex> _fontFamilyToRegExDictionary = new Dictionary<FontFamily, Regex>();

        private Dictionary<FontFamily, List<Uri>> _fontFamilyToFilesDictionary = new Dictionary<FontFamily, List<Uri>>();

        /// <summary>
        /// Shares its keys with CodeToFilesDictionary, because both get an entry for a character in
        /// the same step; each family is listed once per character.
        /// </summary>
        public Dictionary<Char, List<FontFamily>> CodeToFontFamiliesDictionary = new Dictionary<Char, List<FontFamily>>();

        /// <summary>
        /// Lists every matching file for a character, so two files of the same family both appear
        /// here while that family appears once in CodeToFontFamiliesDictionary.
        /// </summary>
        public Dictionary<Char, List<Uri>> CodeToFilesDictionary = new Dictionary<Char, List<Uri>>();

        public CodeToFontListMapper(List<FontFamily> supportedFontFamilies)
        {
            foreach (var supportedFontFamily in supportedFontFamilies)
            {
                // The pattern is anchored only at the start, so a family whose string form is
                // Arial also matches a file named "Arial Black" once its spaces are stripped to
                // ArialBlack; IgnorePatternWhitespace drops any spaces in the family's own string
                // as well.
                var regex = new Regex("^" + supportedFontFamily.ToString(),
                              RegexOptions.IgnoreCase |
                              RegexOptions.IgnorePatternWhitespace);

                _fontFamilyToRegExDictionary.Add(supportedFontFamily, regex);
            }
        }

        public void GetFontFamilyToFilesDictionary(string directoryPath)
        {
            var fileList = Directory.GetFiles(directoryPath, "*ttf");
            var fileList2 = Directory.GetFiles(directoryPath, "*ttc");
            int arr1Count = fileList.Length;
            int arr2Count = fileList2.Length;

            // The .ttf results come first in the combined array, followed by the .ttc results.
            var files = new string[arr1Count + arr2Count];

            for (int i = 0; i < arr1Count; i++)
            {
                files[i] = fileList[i];
            }
            for (int i = 0; i < arr2Count; i++)
            {
                files[i + arr1Count] = fileList2[i];
            }

            var cultureInfo = CultureInfo.CreateSpecificCulture("en-US");
            foreach (var file in files)
            {
                var uri = new Uri(file);
                var gt= new GlyphTypeface(uri, StyleSimulations.None);
                //text font 
                string familyName;
                // Only the en-US family name is compared, and a file without one is skipped and
                // joins no family.
                if (!gt.FamilyNames.TryGetValue(cultureInfo, out familyName))
                {
                    continue;
                }
                // Spaces are removed so that "Times New Roman" is compared as TimesNewRoman.
                string fontName = familyName.Replace(" ", "");
                // The break after each add means a file joins only the first family that matches,
                // so no file is listed under two families.
                foreach (var supportedFontFamily in _fontFamilyToRegExDictionary.Keys)
                {
                    var obj = _fontFamilyToRegExDictionary[supportedFontFamily].Match(fontName);
                    if (obj.Success )
                    {
                        if (_fontFamilyToFilesDictionary.ContainsKey(supportedFontFamily))
                        {
                            _fontFamilyToFilesDictionary[supportedFontFamily].Add(uri);
                            break;
                        }
                        else
                        {
                            var list = new List<Uri>();
                            list.Add(uri);
                            _fontFamilyToFilesDictionary.Add(supportedFontFamily, list);
                            break;
                        }
                    }                    
                }
            }
        }
        /// <summary>
        /// Forms the dictionary that defines which of the available fonts support which unicode characters in the character set.
        /// Input of directory path with scanned files (*.ttf, *.ttc)
        /// The regular expressions are used to match the font files to the supported font families.
        /// </summary>
        public void GetCodeToFontFamiliesDictionary(string directoryPath)
        {
            // Clearing here rebuilds the file assignment from the given directory, but the two
            // public dictionaries are not cleared, so a second call adds to the entries earlier
            // calls stored.
            _fontFamilyToFilesDictionary.Clear();
            GetFontFamilyToFilesDictionary(directoryPath);
            CharacterSet characterSet = new CharacterSet(false);

            foreach (var supportedFontFamily in _fontFamilyToFilesDictionary.Keys)
            {
                foreach (var uri in _fontFamilyToFilesDictionary[supportedFontFamily])
                {
                    var glyphTypeface = new GlyphTypeface(uri, StyleSimulations.None);                    
                    // Every character of the set is tested against each file's glyph map, and a
                    // character that no file covers gets no key in either public dictionary.
                    foreach (char unicode in characterSet.CharSetIterator())
                    {                        
                        if (glyphTypeface.CharacterToGlyphMap.ContainsKey(unicode))
                        {
                            if (CodeToFontFamiliesDictionary.ContainsKey(unicode))
                            {                                
                                if (!CodeToFontFamiliesDictionary[unicode].Contains(supportedFontFamily))
                                {
                                    CodeToFontFamiliesDictionary[unicode].Add(supportedFontFamily);     
                                }
                                // Within one call a file belongs to a single family and is visited
                                // once, so each file is added at most once per character.
                                CodeToFilesDictionary[unicode].Add(uri);
                            }
                            else
                            {                                
                                var lstFamilies = new List<FontFamily>();
                                lstFamilies.Add(supportedFontFamily);
                                CodeToFontFamiliesDictionary.Add(unicode, lstFamilies);

                                var lstFiles = new List<Uri>();
                                lstFiles.Add(uri);
                                CodeToFilesDictionary.Add(unicode, lstFiles);
                            }                            
                        }
                    }                    
                }
            }
        }

        /// <summary>
        /// Builds the same anchored, case-insensitive prefix patterns as the constructor, writing
        /// them into the shared field and returning that same dictionary.
        /// </summary>
        private Dictionary<FontFamily, Regex> GetFontFamilyRegExDictionary()
        {
            foreach (var supportedFontFamily in _fontFamilyToRegExDictionary.Keys)
            {
                var regex = new Regex("^" + supportedFontFamily.ToString(),
                              RegexOptions.IgnoreCase |
                              RegexOptions.IgnorePatternWhitespace);

                _fontFamilyToRegExDictionary.Add(supportedFontFamily, regex);
            }
            return _fontFamilyToRegExDictionary;
        }
    }
}
