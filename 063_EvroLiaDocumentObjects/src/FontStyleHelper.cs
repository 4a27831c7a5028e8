/*
 * Treats FontStyle as a bit set and provides membership, add, remove and classification operations
 * on it, plus a text parser. CompileNamesToRegEx fills two static fields that StandardizeFontStyle
 * reads: a list of unanchored per-name regexes and a separator regex. It must therefore be called
 * before parsing. Add keeps Regular from being combined with Italic, Bold or Oblique. Contrast
 * compares a lower-level style against an upper-level one in one direction only.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;


namespace EvroLia.DocumentObjects
{
    public static class FontStyleHelper
    {
        /// <summary>
        /// Returns early once both fields are filled; the separator regex is assigned last, so a
        /// finished run sets both. Enum.GetValues sorts by value, and the loop skips the first
        /// three values and the last one. Each remaining name becomes a case-insensitive,
        /// unanchored regex, so a name matches anywhere inside the input.
        /// </summary>
        public static void CompileNamesToRegEx()
        {
            if ((_unsetRegEx != null) && (_styleRegExes.Count > 0))
            {
                return;
            }
            Array availableStyles = Enum.GetValues(typeof(FontStyle));
            UInt16 numberOfFontNames = (UInt16)availableStyles.Length;
            for (UInt16 i = 3; i < numberOfFontNames - 1; ++i)
            {
                Regex actualRegEx = new Regex((availableStyles.GetValue(i)).ToString(), RegexOptions.IgnoreCase);
                _styleRegExes.Add(actualRegEx);
            }
            // These entries are not enum names; StandardizeFontStyle maps them to Italic and Bold
            // explicitly.
            foreach (string specialName in FunnyStyleNames)
            {
                Regex actualRegEx = new Regex(specialName, RegexOptions.IgnoreCase);
                _styleRegExes.Add(actualRegEx);
            }
            // Matches any single underscore, comma or hyphen. StandardizeFontStyle uses it only
            // when no style name matched.
            _unsetRegEx = new Regex("[_,-]", RegexOptions.IgnoreCase);
        }


        /// <summary>
        /// Regular conflicts with Italic, Bold and Oblique. Adding Regular to a list that holds any
        /// of these leaves the list unchanged. Adding one of them to a list that is exactly Regular
        /// replaces it, so Regular then Bold gives Bold; if the list holds Regular together with
        /// other flags, the conflicting style is not added. Any other addition is a plain bitwise
        /// OR, so Bold then Italic gives Bold|Italic.
        /// </summary>
        public static void Add (ref FontStyle styleList, FontStyle specificStyle)
        {
            bool incompatibleWithRegular = false;
            if (specificStyle == FontStyle.Regular)
            {
                if (IsIncompatibleWithRegular(styleList))
                {
                    incompatibleWithRegular = true;
                }
            }
            else
            {
                if (IsMember(styleList, FontStyle.Regular))
                {
                    if (IsIncompatibleWithRegular(specificStyle))
                    {
                        incompatibleWithRegular = true;
                    }
                }
            }
            if (incompatibleWithRegular)
            {
                if (styleList == FontStyle.Regular)
                {
                    styleList = specificStyle;
                }
            }
            else
            {
                styleList = styleList | specificStyle;
            }
        }


        /// <summary>
        /// Clears the given bits; removing a flag that is not present changes nothing.
        /// </summary>
        public static void Remove(ref FontStyle styleList, FontStyle specificStyle)
        {
            styleList &= ~specificStyle;
        }


        public static void Unset(ref FontStyle styleList)
        {
            styleList = FontStyle.Unset;
        }


        public static void SetUnknown(ref FontStyle styleList)
        {
            styleList = FontStyle.Unknown;
        }


        /// <summary>
        /// Starts from Unset and adds Italic and Oblique through Add, so the result carries both
        /// slant flags and IsSlanted accepts it.
        /// </summary>
        public static void SetSlantedActive(ref FontStyle styleList)
        {
            styleList = FontStyle.Unset;
            FontStyleHelper.Add(ref styleList, FontStyle.Italic);
            FontStyleHelper.Add(ref styleList, FontStyle.Oblique);
        }


        /// <summary>
        /// Same pattern with Narrow and Condensed, which IsDense accepts.
        /// </summary>
        public static void SetDenseActive(ref FontStyle styleList)
        {
            styleList = FontStyle.Unset;
            FontStyleHelper.Add(ref styleList, FontStyle.Narrow);
            FontStyleHelper.Add(ref styleList, FontStyle.Condensed);
        }


        /// <summary>
        /// A zero value on either side has no bits to share, so equality is used instead:
        /// IsMember(0, 0) is true, whereas a bitwise test would give false. Otherwise one shared
        /// bit is enough, so IsMember(Bold|Italic, Italic) is true.
        /// </summary>
        public static bool IsMember(FontStyle styleList, FontStyle specificStyle)
        {
            if (((UInt16)styleList == 0) || ((UInt16)specificStyle == 0))
            {
                return (styleList == specificStyle);
            }
            else
            {
                return ((styleList & specificStyle) != 0);
            }
        }


        public static bool IsUnset(FontStyle styleList)
        {
            return (styleList == FontStyle.Unset);
        }


        public static bool IsUnknown(FontStyle styleList)
        {
            return (styleList == FontStyle.Unknown);
        }


        public static bool IsInhomogeneous(FontStyle styleList)
        {
            return (styleList == FontStyle.Inhomogeneous);
        }


        /// <summary>
        /// Only Unset and Unknown count; Inhomogeneous is not treated as undefined here.
        /// </summary>
        public static bool IsUndefined(FontStyle style)
        {
            bool undefinedStyle = false;
            if ((style == FontStyle.Unset) || (style == FontStyle.Unknown))
            {
                undefinedStyle = true;
            }
            return undefinedStyle;
        }


        /// <summary>
        /// Either slant bit is enough; Italic and Oblique are not told apart.
        /// </summary>
        public static bool IsSlanted(FontStyle styleList)
        {
            bool slantedStyle = false;
            if ((styleList & FontStyle.Italic) != 0)
            {
                slantedStyle = true;
            }
            else if ((styleList & FontStyle.Oblique) != 0)
            {
                slantedStyle = true;
            }
            return slantedStyle;
        }


        public static bool IsDense(FontStyle styleList)
        {
            bool denseStyle = false;
            if ((styleList & FontStyle.Condensed) != 0)
            {
                denseStyle = true;
            }
            else if ((styleList & FontStyle.Narrow) != 0)
            {
                denseStyle = true;
            }
            return denseStyle;
        }


        public static bool IsBold(FontStyle styleList)
        {
            bool boldStyle = false;
            if ((styleList & FontStyle.Bold) != 0)
            {
                boldStyle = true;
            }
            return boldStyle;
        }
        

        public static bool IsRegular(FontStyle styleList)
        {
            bool regularStyle = false;
            if ((styleList & FontStyle.Regular) != 0)
            {
                regularStyle = true;
            }
            return regularStyle;
        }


        public static bool IsSpaced(FontStyle styleList)
        {
            bool spacedStyle = false;
            if ((styleList & FontStyle.Spaced) != 0)
            {
                spacedStyle = true;
            }
            return spacedStyle;
        }
        

        /// <summary>
        /// Works in one direction: true when the lower level has Spaced, Bold or a slant that the
        /// upper level lacks. Both sides must first show Spaced, Regular, Bold or a slant, and
        /// Unknown on either side gives false whatever its bits are. Lower Bold with upper Regular
        /// gives true, while lower Regular with upper Bold gives false. Density flags play no part.
        /// </summary>
        public static bool Contrast(FontStyle lowerLevelStyle, FontStyle upperLevelStyle)
        {
            bool contrast = false;
            bool lowerLevel = false;
            bool upperLevel = false;
            if (lowerLevelStyle != FontStyle.Unknown)
            {
                if (IsSpaced(lowerLevelStyle) || IsRegular(lowerLevelStyle) || IsBold(lowerLevelStyle) || IsSlanted(lowerLevelStyle))
                {
                    lowerLevel = true;
                }
            }
            if (upperLevelStyle != FontStyle.Unknown)
            {
                if (IsSpaced(upperLevelStyle) || IsRegular(upperLevelStyle) || IsBold(upperLevelStyle) || IsSlanted(upperLevelStyle))
                {
                    upperLevel = true;
                }
            }
            if (lowerLevel && upperLevel)
            {
                if (IsSpaced(lowerLevelStyle) && !IsSpaced(upperLevelStyle))
                {
                    contrast = true;
                }
                if (IsBold(lowerLevelStyle) && !IsBold(upperLevelStyle))
                {
                    contrast = true;
                }
                if (IsSlanted(lowerLevelStyle) && !IsSlanted(upperLevelStyle))
                {
                    contrast = true;
                }
            }
            return contrast;
        }


        /// <summary>
        /// Needs CompileNamesToRegEx to have run. Every compiled regex is tried and each hit is
        /// merged through Add, so input containing two style names yields both flags, subject to
        /// the Regular rule. startPosMatch ends as the position found by the last matching regex in
        /// list order, which is not necessarily the leftmost hit. Empty input returns Unset with
        /// -1.
        /// </summary>
        public static FontStyle StandardizeFontStyle(string inputFontStyle, out int startPosMatch)
        {
            FontStyle specificPositions = FontStyle.Unset;
            startPosMatch = -1;
            if (inputFontStyle.Length > 0)
            {
                bool matchFound = false;
                foreach (Regex actualStyleMatch in _styleRegExes)
                {
                    Match matchingFontStyle = actualStyleMatch.Match(inputFontStyle);
                    if (matchingFontStyle.Success)
                    {
                        FontStyle actualStyle = FontStyle.Unset;
                        // These two texts are checked first because Enum.Parse would throw for
                        // text that is not an enum name.
                        if (string.Equals(matchingFontStyle.Value, "ItWeb", StringComparison.OrdinalIgnoreCase))
                        {
                            actualStyle = FontStyle.Italic;
                        }
                        else if (string.Equals(matchingFontStyle.Value, "BdWeb", StringComparison.OrdinalIgnoreCase))
                        {
                            actualStyle = FontStyle.Bold;
                        }
                        else
                        {
                            actualStyle = (FontStyle)Enum.Parse(typeof(FontStyle), matchingFontStyle.Value, true);
                        }
                        FontStyleHelper.Add(ref specificPositions, actualStyle);
                        matchFound = true;
                        startPosMatch = matchingFontStyle.Groups[0].Index;
                    }
                }
                // When no style name is found, a separator anywhere gives Unknown and its
                // position, so "x_y" gives Unknown with 1. Otherwise the result is Regular and
                // startPosMatch stays -1.
                if (! matchFound)
                {
                    Match unsetFontStyle = _unsetRegEx.Match(inputFontStyle);
                    if (unsetFontStyle.Success)
                    {
                        specificPositions = FontStyle.Unknown;
                        startPosMatch = unsetFontStyle.Groups[0].Index;
                    }
                    else
                    {
                        specificPositions = FontStyle.Regular;
                    }
                }
            }
            return specificPositions;
        }

        
        /// <summary>
        /// Used by Add in both directions; by IsMember, true for any list that holds Italic, Bold
        /// or Oblique bits.
        /// </summary>
        private static bool IsIncompatibleWithRegular(FontStyle styleList)
        {
            bool incompatibleWithRegular = false;
            if (IsMember(styleList, FontStyle.Italic))
            {
                incompatibleWithRegular = true;
            }
            else if (IsMember(styleList, FontStyle.Bold))
            {
                incompatibleWithRegular = true;
            }
            else if (IsMember(styleList, FontStyle.Oblique))
            {
                incompatibleWithRegular = true;
            }
            return incompatibleWithRegular;
        }
        

        private static readonly string[] FunnyStyleNames =
        {
                    "ItWeb",
                    "BdWeb"
        };
        /// <summary>
        /// Filled once by CompileNamesToRegEx and shared by all callers; its order decides which
        /// match sets startPosMatch.
        /// </summary>
        private static List<Regex> _styleRegExes = new List<Regex>();
        private static Regex _unsetRegEx = null;
    }
}
