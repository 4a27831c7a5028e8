/*
 * Searches a list of font files for those whose glyphs cover a CharacterSet. It builds a fresh
 * InstalledFontCharSetChecker, and so loads the font again, for every file on every call.
 */
using System;
using System.Collections.Generic;

namespace EvroLia.CharacterSetTools
{ public class InstalledFontCharSetSearcher
  { public Uri FindFirstFontFromListSupportingGivenCharSet(List<Uri> fontFiles, CharacterSet charSet)
      { Uri compatibleFont = null;
        // Files are tried in list order; null is returned when none covers the set.
        foreach (Uri fontFile in fontFiles)
          { InstalledFontCharSetChecker fontChecker = new InstalledFontCharSetChecker(fontFile);
            if (fontChecker.SupportsCharSet(charSet))
              { compatibleFont = fontFile;
                break; } }

        return compatibleFont;
      }
    public List<Uri> FindAllFontsFromListSupportingGivenCharSet(List<Uri> fontFiles, CharacterSet charSet)
      { List<Uri> compatibleFonts = new List<Uri>();
        foreach (Uri fontFile in fontFiles)
          { InstalledFontCharSetChecker fontChecker = new InstalledFontCharSetChecker(fontFile);
            if (fontChecker.SupportsCharSet(charSet))
              { compatibleFonts.Add(fontFile); } }

        return compatibleFonts;
      }
  }
}
