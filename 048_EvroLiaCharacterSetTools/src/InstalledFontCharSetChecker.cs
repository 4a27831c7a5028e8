/*
 * Checks characters against a real font file rather than a stored table. The constructor loads a
 * WPF GlyphTypeface from the given URI once, and every method looks characters up in its
 * CharacterToGlyphMap. The same four checks exist for a char list and for a CharacterSet.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace EvroLia.CharacterSetTools
{ public class InstalledFontCharSetChecker
  { private Uri _fontUri;
    /// <summary>
    /// CharacterToGlyphMap is keyed by int code point, and each char is widened to int, so a
    /// surrogate half is looked up on its own rather than as part of a pair.
    /// </summary>
    private GlyphTypeface _glyphTypeface;

    public InstalledFontCharSetChecker(Uri fontUri)
      { _fontUri = fontUri;
        _glyphTypeface = new GlyphTypeface(fontUri, StyleSimulations.None);
      }
    public  bool SupportsCharSet(List<char> charSet)
      { bool supportsCharSet = true;
        foreach (char c in charSet)
          { if (!_glyphTypeface.CharacterToGlyphMap.ContainsKey(c))
              { supportsCharSet = false;
                break; } }

        return supportsCharSet;
      }
    /// <summary>
    /// Duplicates count each time, so [a, a, z] with only a mapped gives 2/3; an empty list divides
    /// 0f by 0f and returns NaN.
    /// </summary>
    public float GetFractionOfSupportedCharacters(List<char> charSet)
      { int givenSetLength = charSet.Count;
        int supportedCount = 0;
        foreach (char c in charSet)
          { if (_glyphTypeface.CharacterToGlyphMap.ContainsKey(c))
              { ++supportedCount; } }

        return (((float)supportedCount) / ((float)givenSetLength));
      }
    public List<char> GetSupportedSubset(List<char> charSet)
      { List<char> supportedSubset = new List<char>();
        foreach (char c in charSet)
          { if (_glyphTypeface.CharacterToGlyphMap.ContainsKey(c))
              { supportedSubset.Add(c); } }

        return supportedSubset;
      }
    public List<char> GetUnsupportedSubset(List<char> charSet)
      { List<char> unsupportedSubset = new List<char>();
        foreach (char c in charSet)
          { if (!_glyphTypeface.CharacterToGlyphMap.ContainsKey(c))
              { unsupportedSubset.Add(c); } }

        return unsupportedSubset;
      }
    /// <summary>
    /// Stops at the first character without a glyph; an empty set gives true.
    /// </summary>
    public  bool SupportsCharSet(CharacterSet charSet)
      { bool supportsCharSet = true;
        foreach (char c in charSet.CharSetIterator())
          { if (!_glyphTypeface.CharacterToGlyphMap.ContainsKey(c))
              { supportsCharSet = false;
                break; } }

        return supportsCharSet;
      }
    public float GetFractionOfSupportedCharacters(CharacterSet charSet)
      { int givenSetLength = charSet.Count;
        int supportedCount = 0;
        foreach (char c in charSet.CharSetIterator())
          { if (_glyphTypeface.CharacterToGlyphMap.ContainsKey(c))
              { ++supportedCount; } }

        // An empty set gives 0f / 0f, which is NaN.
        return (((float)supportedCount) / ((float)givenSetLength));
      }
    public List<char> GetSupportedSubset(CharacterSet charSet)
      { List<char> supportedSubset = new List<char>();
        foreach (char c in charSet.CharSetIterator())
          { if (_glyphTypeface.CharacterToGlyphMap.ContainsKey(c))
              { supportedSubset.Add(c); } }

        return supportedSubset;
      }
    public List<char> GetUnsupportedSubset(CharacterSet charSet)
      { List<char> unsupportedSubset = new List<char>();
        foreach (char c in charSet.CharSetIterator())
          { if (!_glyphTypeface.CharacterToGlyphMap.ContainsKey(c))
              { unsupportedSubset.Add(c); } }

        return unsupportedSubset;
      }
  }
}
