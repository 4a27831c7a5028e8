/*
 * Builds, for each requested font key, a CharacterSet of the characters that its font file maps to
 * glyphs. Both public overloads walk a key list and look each key up in a key-to-path dictionary.
 * They turn the path into a Uri and pass it to the Uri-based builder, which reads the
 * character-to-glyph map of a WPF GlyphTypeface. The results come back in a new dictionary keyed
 * like the input list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using EvroLia.DocumentObjects;
using FontFamily = EvroLia.DocumentObjects.FontFamily;

namespace EvroLia.CharacterSetTools
{
    public class CharSetFromFontListGenerator
    {
        /// <summary>
        /// Every key in fontFamilyStyles must be present in fontReferences, or the indexer throws
        /// KeyNotFoundException. A key listed twice makes results.Add throw ArgumentException, and
        /// an empty list gives an empty dictionary.
        /// </summary>
        public Dictionary<UInt32, CharacterSet> GenerateCharacterSets(List<UInt32> fontFamilyStyles, Dictionary<UInt32, string> fontReferences)
        {
            Dictionary<UInt32, CharacterSet> results = new Dictionary<UInt32, CharacterSet>();
            foreach (UInt32 fontFamilyStyle in fontFamilyStyles)
            {
                CharacterSet currentCharacterSet = GenerateCharacterSet(fontFamilyStyle, fontReferences);
                results.Add(fontFamilyStyle, currentCharacterSet);
            }
            return results;
        }
        /// <summary>
        /// Works like the UInt32 overload but is keyed by FontFamily, so lookups and duplicate
        /// detection depend on FontFamily's equality and hashing.
        /// </summary>
        public Dictionary<FontFamily, CharacterSet> GenerateCharacterSets(List<FontFamily> fontFamilies, Dictionary<FontFamily,string> fontReferences)
        {
            Dictionary<FontFamily, CharacterSet> results = new Dictionary<FontFamily, CharacterSet>();
            foreach (FontFamily fontFamily in fontFamilies)
            {
                CharacterSet currentCharacterSet = GenerateCharacterSet(fontFamily, fontReferences);
                results.Add(fontFamily, currentCharacterSet);
            }
            return results;
        }
        private CharacterSet GenerateCharacterSet(Uri fontUri)
        {
            CharacterSet currentCharacterSet = new CharacterSet(true);  // Leeres Characterset
            GlyphTypeface originalFont = new GlyphTypeface(fontUri, StyleSimulations.None);     // Glypfontface
            foreach (int character in originalFont.CharacterToGlyphMap.Keys)                    // Extrahiert aus GlyphTypeFace die Charactermap und Hinzufügen in das CharacterSet
            {
                // Keys are Unicode code points, and those above 0xFFFF are skipped because a cast
                // to char keeps only the low 16 bits. For example, 0x1F600 would otherwise be
                // added as the unrelated character 0xF600.
                if (character > char.MaxValue)
                    continue;
                currentCharacterSet.Add((char)character);
            }
            return currentCharacterSet;
        }
        private CharacterSet GenerateCharacterSet(UInt32 fontFamilyStyle, Dictionary<UInt32, string> fontReferences)
        {
            CharacterSet currentCharacterSet = new CharacterSet(true);  // Leeres Characterset
            // The stored string must parse as an absolute Uri, such as a full path to the font
            // file.
            Uri uri = new Uri(fontReferences[fontFamilyStyle]);
            currentCharacterSet = GenerateCharacterSet(uri);
            return currentCharacterSet;
        }
        private CharacterSet GenerateCharacterSet(FontFamily fontFamily, Dictionary<FontFamily, string> fontReferences)
        {
            CharacterSet currentCharacterSet = new CharacterSet(true);  // Leeres Characterset
            Uri uri = new Uri(fontReferences[fontFamily]);
            currentCharacterSet = GenerateCharacterSet(uri);
            return currentCharacterSet;
        }
    }
}
