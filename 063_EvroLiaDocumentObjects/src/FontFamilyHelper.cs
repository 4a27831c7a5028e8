/*
 * Classifies FontFamily enum values by numeric range and by fixed membership lists, and maps
 * free-text family names onto the enum. CompileNamesToRegEx fills a shared static regex from the
 * enum names valued from 1000 upward. StandardizeFontFamily reads that regex, so the compile call
 * must run first or the match dereferences null. Range tests treat 1000 to 1070 as machine fonts
 * known by name and 4000 to 4049 as indexed machine fonts, which SetIndexedMachineFont and
 * GetMachineFontIndex convert to and from. Contrast combines the range test, the serif, sans-serif
 * and monospaced lists and the handwriting-like test into a decision about a pair of families.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using EvroLia.Messaging;


namespace EvroLia.DocumentObjects
{
    public static class FontFamilyHelper
    {
        /// <summary>
        /// Builds the anchored alternation once and caches it, so later calls return at once
        /// because the field is already set. Enum.GetValues yields members sorted by value, so
        /// names are appended in numeric order. Regex alternation takes the first alternative that
        /// matches at the start, not the longest one, so a name that is a prefix of a later name
        /// wins over it.
        /// </summary>
        public static void CompileNamesToRegEx()
        {
            if (_familyNameRegEx != null)
            {
                return;
            }
            StringBuilder maxExtended = new StringBuilder("^(");
            Array availableNames = Enum.GetValues(typeof(FontFamily));
            UInt16 numberOfFontNames = (UInt16)availableNames.Length;
            UInt16 i = 0;
            // i is declared outside the loop so that after the break it still points at the member
            // that stopped the loop.
            for (; i < numberOfFontNames; ++i)
            {
                if ((UInt16)availableNames.GetValue(i) >= 1000)
                {
                    maxExtended.Append(availableNames.GetValue(i).ToString());
                    maxExtended.Append("|"); // = OR
                    // Stops at the first value above 1069. That member has already been appended
                    // with a separator, and the line after the loop appends the member at i again
                    // to close the group without a trailing "|".
                    if ((UInt16)availableNames.GetValue(i) > 1069)
                    {
                        break;
                    }
                }
            }
            // Relies on the enum holding a value above 1069 so that the loop breaks; without one,
            // i equals the array length here.
            maxExtended.Append((availableNames.GetValue(i)).ToString());
            maxExtended.Append(")");
            // IgnoreCase lets input in any letter case match. The pattern has only a start anchor,
            // so text after a family name does not stop a match.
            _familyNameRegEx = new Regex(maxExtended.ToString(), 
                                                                RegexOptions.IgnoreCase |
                                                                        RegexOptions.IgnorePatternWhitespace);
        }


        /// <summary>
        /// Unlike CompileNamesToRegEx, builds a fresh regex from the caller's list on every call
        /// and caches nothing. The list needs at least one entry: with none, the loop is skipped
        /// and reading index 0 throws. Example: [Arial, Tahoma] gives "^(Arial|Tahoma)".
        /// </summary>
        public static Regex CompileNameListToRegEx(List<FontFamily> relevantFonts)
        {
            StringBuilder maxExtended = new StringBuilder("^(");
            UInt16 numberOfFonts = (UInt16)relevantFonts.Count;
            UInt16 i = 0;
            // The subtraction is done in int, so numberOfFonts - 1 is -1 rather than wrapping when
            // the count is 0.
            for (; i < numberOfFonts - 1; ++i)
            {
                maxExtended.Append(relevantFonts[i].ToString());
                maxExtended.Append("|"); // = OR
            }
            maxExtended.Append(relevantFonts[i].ToString());
            maxExtended.Append(")");
            return new Regex(maxExtended.ToString(),
                                                                RegexOptions.IgnoreCase |
                                                                        RegexOptions.IgnorePatternWhitespace);
        }

        /// <summary>
        /// Clamps the index to at most 49 and stores 4000 plus it, so every result lies in the
        /// range IsIndexedMachineFont accepts. For example, index 7 gives 4007, and index 120 is
        /// clamped to 49, giving 4049.
        /// </summary>
        public static void SetIndexedMachineFont(ref FontFamily family, UInt16 index)
        {
            if (index >= 50)
            {
                index = 49;
            }
            family = (FontFamily)(UInt16)(4000 + index);
        }


        public static bool IsUnset(FontFamily family)
        {
            return (family == FontFamily.Unset);
        }


        public static bool IsUnknown(FontFamily family)
        {
            return (family == FontFamily.Unknown);
        }


        /// <summary>
        /// Counts as machine print: UnknownMachineprint, any name-known value from 1000 to 1070,
        /// any indexed value from 4000 to 4049, and Inhomogeneous.
        /// </summary>
        public static bool IsMachine(FontFamily family)
        {
            bool isMachine = false;
            if (family == FontFamily.UnknownMachineprint)
            {
                isMachine = true;
            }
            else if (IsMachineFontKnownByName(family))
            {
                isMachine = true;
            }
            else if (IsIndexedMachineFont(family))
            {
                isMachine = true;
            }
            else if (family == FontFamily.Inhomogeneous)
            {
                isMachine = true;
            }
            return isMachine;
        }


        /// <summary>
        /// Only these three exact members count; IsHandwritingLike is a separate test that checks
        /// other values.
        /// </summary>
        public static bool IsHandwriting(FontFamily family)
        {
            bool isHandwriting = false;
            if ((family == FontFamily.Handwriting) || (family == FontFamily.HandCursive) || (family == FontFamily.UnknownHandwriting))
            {
                isHandwriting = true;
            }
            return isHandwriting;
        }


        public static bool IsUnknownHandwriting(FontFamily family)
        {
            bool isUnknownHandwriting = false;
            if (family == FontFamily.UnknownHandwriting)
            {
                isUnknownHandwriting = true;
            }
            return isUnknownHandwriting;
        }


        /// <summary>
        /// The lower bound is inclusive and the upper exclusive, so values 1000 through 1070 count.
        /// </summary>
        public static bool IsMachineFontKnownByName(FontFamily family)
        {
            bool isMachine = false;
            if (((UInt16)family >= 1000) && ((UInt16)family < 1071))
            {
                isMachine = true;
            }
            return isMachine;
        }

        
        /// <summary>
        /// Values 4000 through 4049, exactly the range SetIndexedMachineFont produces.
        /// </summary>
        public static bool IsIndexedMachineFont(FontFamily family)
        {
            bool isMachine = false;
            if (((UInt16)family >= 4000) && ((UInt16)family < 4050))
            {
                isMachine = true;
            }
            return isMachine;
        }


        /// <summary>
        /// Inverse of SetIndexedMachineFont, so 4007 gives 7. Any family outside 4000..4049 throws
        /// a Hint with PRG_ASSERT_FAILED instead of returning a value.
        /// </summary>
        public static UInt16 GetMachineFontIndex(FontFamily family)
        {
            UInt16 index = 0;
            if (IsIndexedMachineFont(family))
            {
                index = (UInt16)((UInt16)family - 4000);
            }
            else
            {
                throw new Hint(HintType.PRG_ASSERT_FAILED);
            }
            return index;
        }


        /// <summary>
        /// Membership comes from a fixed list, not from a value range, and the generic Sansserif
        /// member is included alongside the named faces. Every family not listed returns false,
        /// including Unset and Unknown.
        /// </summary>
        public static bool IsSansserif(FontFamily family)
        {
            bool isSansserif = false;
            switch (family)
            {
                case FontFamily.Sansserif:
                case FontFamily.Agency:
                case FontFamily.Arial:
                case FontFamily.Browallia:
                case FontFamily.Calibri:
                case FontFamily.Candara:
                case FontFamily.CenturyGothic:
                case FontFamily.Corbel:
                case FontFamily.Cordia:
                case FontFamily.Dotum:
                case FontFamily.Euphemia:
                case FontFamily.FranklinGothicBook:
                case FontFamily.FranklinGothicDemi:
                case FontFamily.Freesia:
                case FontFamily.GillSans:
                case FontFamily.Gulim:
                case FontFamily.Haettenschweiler:
                case FontFamily.Impact:
                case FontFamily.Leelawadee:
                case FontFamily.Lily:
                case FontFamily.MalgunGothic:
                case FontFamily.Meiryo:
                case FontFamily.MicrosoftSansSerif:
                case FontFamily.MSReferenceSansSerif:
                case FontFamily.SegoeUI:
                case FontFamily.Tahoma:
                case FontFamily.THKrub:
                case FontFamily.THSarabun:
                case FontFamily.Trebuchet:
                case FontFamily.Verdana:
                case FontFamily.LeelawadeeUI:
                case FontFamily.MicrosoftJhengHei:
                case FontFamily.MicrosoftYaHei:
                case FontFamily.YuGothic:
                    isSansserif = true;
                    break;
            }
            return isSansserif;
        }


        /// <summary>
        /// Fixed list that includes the generic Serif member. A family can sit in more than one
        /// list, for example Angsana is also in IsTypicalThai.
        /// </summary>
        public static bool IsSerif(FontFamily family)
        {
            bool isSerif = false;
            switch (family)
            {
                case FontFamily.Serif:
                case FontFamily.Angsana:
                case FontFamily.BaskervilleOldFace:
                case FontFamily.Batang:
                case FontFamily.Bell:
                case FontFamily.Bodoni:
                case FontFamily.BookAntiqua:
                case FontFamily.BookmanOldStyle:
                case FontFamily.Cambria:
                case FontFamily.Centaur:
                case FontFamily.CenturySchoolbook:
                case FontFamily.Constantia:
                case FontFamily.Dillenia:
                case FontFamily.Elephant:
                case FontFamily.Eucrosia:
                case FontFamily.Garamond:
                case FontFamily.Georgia:
                case FontFamily.Jasmine:
                case FontFamily.PalatinoLinotype:
                case FontFamily.Rockwell:
                case FontFamily.Sylfaen:
                case FontFamily.Symbol:
                case FontFamily.TimesNewRoman:
                    isSerif = true;
                    break;
            }
            return isSerif;
        }

        
        /// <summary>
        /// Fixed list that includes the generic Monospaced member. Contrast uses it to decide
        /// whether pairing a family with CourierNew counts as a change.
        /// </summary>
        public static bool IsMonospaced(FontFamily family)
        {
            bool isMonospaced = false;
            switch (family)
            {
                case FontFamily.Monospaced:
                case FontFamily.Consolas:
                case FontFamily.CourierNew:
                case FontFamily.FangSong:
                case FontFamily.Gungsuh:
                case FontFamily.LucidaConsole:
                case FontFamily.LucidaSansUnicode:
                case FontFamily.MingLiU:
                case FontFamily.MSGothic:
                case FontFamily.MSMincho:
                case FontFamily.OCRAExtended:
                case FontFamily.SimHei:
                case FontFamily.SimSun:
                    isMonospaced = true;
                    break;
            }
            return isMonospaced;
        }


        /// <summary>
        /// Every member of this list also appears in either IsSansserif or IsSerif.
        /// </summary>
        public static bool IsTypicalThai(FontFamily family)
        {
            bool isThai = false;
            switch (family)
            {
                case FontFamily.Angsana:
                case FontFamily.Browallia:
                case FontFamily.Cordia:
                case FontFamily.Dillenia:
                case FontFamily.Eucrosia:
                case FontFamily.Freesia:
                case FontFamily.Jasmine:
                case FontFamily.Lily:
                case FontFamily.THKrub:
                case FontFamily.THSarabun:
                    isThai = true;
                    break;
            }
            return isThai;
        }
        
        
        /// <summary>
        /// Accepts exactly the values 1017 and 1018 plus FreestyleScript. The numeric pair lies
        /// inside the 1000..1070 name-known range.
        /// </summary>
        public static bool IsHandwritingLike(FontFamily family)
        {
            bool isHandwriting = false;
            if ((((UInt16)family >= 1017) && ((UInt16)family <= 1018)) ||
                (family == FontFamily.FreestyleScript))
            {
                isHandwriting = true;
            }
            return isHandwriting;
        }


        /// <summary>
        /// Returns true only when both families are in the large set (the name-known range or one
        /// of the three style lists) and they differ in one of two ways: one is CourierNew while
        /// the other is not monospaced, or exactly one is handwriting-like. The test is symmetric.
        /// Arial against CourierNew gives true, while Consolas against CourierNew gives false
        /// because Consolas is monospaced. Any indexed, unknown or handwriting family gives false.
        /// </summary>
        public static bool Contrast(FontFamily family1, FontFamily family2)
        {
            bool contrast = false;
            bool largeSet1 = false;
            bool largeSet2 = false;
            if (IsMachineFontKnownByName(family1) || IsSansserif(family1) || IsSerif(family1) || IsMonospaced(family1))
            {
                largeSet1 = true;
            }
            if (IsMachineFontKnownByName(family2) || IsSansserif(family2) || IsSerif(family2) || IsMonospaced(family2))
            {
                largeSet2 = true;
            }
            if (largeSet1 && largeSet2)
            {
                if (((!FontFamilyHelper.IsMonospaced(family1)) && (family2 == FontFamily.CourierNew)) ||
                    ((family1 == FontFamily.CourierNew) && (!FontFamilyHelper.IsMonospaced(family2))))
                {
                    contrast = true;
                }
                else
                {
                    if (IsHandwritingLike(family1) && (!IsHandwritingLike(family2)))
                    {
                        contrast = true;
                    }
                    else
                    {
                        if ((IsHandwritingLike(family2)) && (!IsHandwritingLike(family1)))
                        {
                            contrast = true;
                        }
                    }
                }
            }
            return contrast;
        }


        /// <summary>
        /// Removes plain spaces only, so "Times New Roman" becomes "TimesNewRoman" before matching,
        /// while tabs and other whitespace stay. The cached regex must already be built by
        /// CompileNamesToRegEx. When nothing matches at the start, the result stays
        /// UnknownMachineprint. Because only the start is anchored, "TimesNewRomanBold" still
        /// yields the leading family name if that name is among the compiled ones.
        /// </summary>
        public static FontFamily StandardizeFontFamily(string inputFontFamily)
        {
            string fontFamilyWithoutWhitespaces = inputFontFamily.Replace(" ", "");
            FontFamily specificPositions = FontFamily.UnknownMachineprint;
            Match matchingFamilyName = _familyNameRegEx.Match(fontFamilyWithoutWhitespaces);
            if (matchingFamilyName.Success)
            {
                // The matched text is one of the enum names the pattern was built from, so a
                // case-insensitive Enum.Parse of it succeeds.
                specificPositions = (FontFamily) Enum.Parse(typeof(FontFamily), matchingFamilyName.Value, true);
            }
            return specificPositions;
        }
        
        
        /// <summary>
        /// Shared by all callers; it is null until CompileNamesToRegEx runs and is not rebuilt
        /// afterwards.
        /// </summary>
        private static Regex _familyNameRegEx;
    }
}
