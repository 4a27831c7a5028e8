/*
 * Packs a font family and a font style into one UInt32, with the family in the upper 16 bits and
 * the style in the lower 16, and answers questions about such packed words. ReturnFamilyStyle does
 * the packing and ExtractFamily and ExtractStyle undo it. Most predicates extract one half and
 * defer to FontFamilyHelper or FontStyleHelper. SetFamily and SetStyle replace one half in place
 * while checking the other, throwing a Hint with PRG_ASSERT_FAILED when a non-machine family would
 * carry a concrete style. The two list builders walk the named families and return either the
 * plain families or four packed words per family.
 */
using System;
using System.Collections.Generic;
using EvroLia.Messaging;


namespace EvroLia.DocumentObjects
{
    public static class FontFamilyStyleHelper
    {
        /// <summary>
        /// Example: a family valued 1005 (0x03ED) packed with a style valued 0x0002 gives
        /// 0x03ED0002. Only handwriting families are checked here, and they may carry only Unset or
        /// Unknown as style; SetFamily and SetStyle apply the stricter rule to every non-machine
        /// family. The style is cast to 16 bits, so any higher bits it has are dropped.
        /// </summary>
        public static UInt32 ReturnFamilyStyle(FontFamily family = FontFamily.Unset, FontStyle style = FontStyle.Unset)
        {
            if (FontFamilyHelper.IsHandwriting(family))
            {
                if ((style != FontStyle.Unset) && (style != FontStyle.Unknown))
                {
                    throw new Hint(HintType.PRG_ASSERT_FAILED);
                }
            }
            return (((UInt32)family << 16) | (UInt16)style);
        }


        public static UInt32 ReturnUnsetFamilyStyle()
        {
            return ReturnFamilyStyle(FontFamily.Unset, FontStyle.Unset);
        }


        public static UInt32 ReturnUnknownHandwriting()
        {
            return ReturnFamilyStyle(FontFamily.UnknownHandwriting, FontStyle.Unknown);
        }


        public static UInt32 ReturnUnknownMachinePrint()
        {
            return ReturnFamilyStyle(FontFamily.UnknownMachineprint, FontStyle.Unknown);
        }


        /// <summary>
        /// Keeps the current style half and checks it against the new family. A concrete style
        /// combined with a non-machine family throws before the word changes.
        /// </summary>
        public static void SetFamily(ref UInt32 familyStyle, FontFamily family)
        {
            FontStyle style = ExtractStyle(familyStyle);
            if (! FontFamilyHelper.IsMachine(family))
            {
                if ((style != FontStyle.Unset) && (style != FontStyle.Unknown))
                {
                    throw new Hint(HintType.PRG_ASSERT_FAILED);
                }
            }
            familyStyle = ReturnFamilyStyle(family, style);
        }


        /// <summary>
        /// Mirror of SetFamily: keeps the family half and refuses a concrete style when that family
        /// is not machine print, so a concrete style can only be set once a machine family is in
        /// place.
        /// </summary>
        public static void SetStyle(ref UInt32 familyStyle, FontStyle style)
        {
            FontFamily family = ExtractFamily(familyStyle);
            if (!FontFamilyHelper.IsMachine(family))
            {
                if ((style != FontStyle.Unset) && (style != FontStyle.Unknown))
                {
                    throw new Hint(HintType.PRG_ASSERT_FAILED);
                }
            }
            familyStyle = ReturnFamilyStyle(family, style);
        }


        /// <summary>
        /// The mask keeps the upper half and shifting right by 16 restores the family value, so
        /// 0x03ED0002 gives 1005.
        /// </summary>
        public static FontFamily ExtractFamily(UInt32 familyStyle)
        {
            return (FontFamily)((familyStyle & 0xFFFF0000) >> 16);
        }


        /// <summary>
        /// The mask keeps the lower half, so 0x03ED0002 gives style 0x0002.
        /// </summary>
        public static FontStyle ExtractStyle(UInt32 familyStyle)
        {
            return (FontStyle)(familyStyle & 0xFFFF);
        }


        /// <summary>
        /// True only for the all-zero word, where both halves are zero.
        /// </summary>
        public static bool IsCompletelyUnset(UInt32 familyStyle)
        {
            return (familyStyle == 0);
        }


        /// <summary>
        /// Matches only the single word 0x0001FFFF (upper half 1, lower half 0xFFFF). Other
        /// combinations that IsCompletelyUnspecific accepts return false here.
        /// </summary>
        public static bool IsCompletelyUnknown(UInt32 familyStyle)
        {
            return (familyStyle == 0x0001FFFF);
        }


        /// <summary>
        /// Requires both halves to be undetermined: family Unset or Unknown and style Unset or
        /// Unknown, in any of the four combinations.
        /// </summary>
        public static bool IsCompletelyUnspecific(UInt32 familyStyle)
        {
            bool isUnspecific = false;
            FontFamily family = ExtractFamily(familyStyle);
            FontStyle  style = ExtractStyle(familyStyle);
            if (FontFamilyHelper.IsUnset(family) || FontFamilyHelper.IsUnknown(family))
            {
                if (FontStyleHelper.IsUnset(style) || (FontStyleHelper.IsUnknown(style)))
                {
                    isUnspecific = true;
                }
            }
            return isUnspecific;
        }


        /// <summary>
        /// True as soon as either half is Unset or Unknown, so every word IsCompletelyUnspecific
        /// accepts is also accepted here.
        /// </summary>
        public static bool IsPartiallyUnspecific(UInt32 familyStyle)
        {
            bool isUnspecific = false;
            FontFamily family = ExtractFamily(familyStyle);
            FontStyle style = ExtractStyle(familyStyle);

            if (FontFamilyHelper.IsUnset(family))
            {
                isUnspecific = true;
            }
            else if (FontFamilyHelper.IsUnknown(family))
            {
                isUnspecific = true;
            }
            else if (FontStyleHelper.IsUnset(style))
            {
                isUnspecific = true;
            }
            else if (FontStyleHelper.IsUnknown(style))
            {
                isUnspecific = true;
            }
            return isUnspecific;
        }
        

        /// <summary>
        /// Delegates to FontFamilyHelper.IsMachine, so UnknownMachineprint, Inhomogeneous and both
        /// the named and indexed ranges count.
        /// </summary>
        public static bool IsMachine(UInt32 familyStyle)
        {
            bool isUnspecific = false;
            if (FontFamilyHelper.IsMachine(ExtractFamily(familyStyle)))
            {
                isUnspecific = true;
            }
            return isUnspecific;
        }

        public static bool IsHandwriting(UInt32 familyStyle)
        {
            bool isHandwriting = false;
            if (FontFamilyHelper.IsHandwriting(ExtractFamily(familyStyle)))
            {
                isHandwriting = true;
            }
            return isHandwriting;
        }
        

        public static bool IsUnknownHandwriting(UInt32 familyStyle)
        {
            bool isUnknownHandwriting = false;
            if (FontFamilyHelper.IsUnknownHandwriting(ExtractFamily(familyStyle)))
            {
                isUnknownHandwriting = true;
            }
            return isUnknownHandwriting;
        }


        public static bool IsMachineFontKnownByName(UInt32 familyStyle)
        {
            bool isMachine = false;
            if (FontFamilyHelper.IsMachineFontKnownByName(ExtractFamily(familyStyle)))
            {
                isMachine = true;
            }
            return isMachine;
        }


        public static bool IsIndexedMachineFont(UInt32 familyStyle)
        {
            bool isMachine = false;
            if (FontFamilyHelper.IsIndexedMachineFont(ExtractFamily(familyStyle)))
            {
                isMachine = true;
            }
            return isMachine;
        }


        /// <summary>
        /// Exact comparison, so named or indexed machine fonts return false here even though
        /// IsMachine accepts them.
        /// </summary>
        public static bool IsUnknownMachineprint(UInt32 familyStyle)
        {
            bool isMachine = false;
            if (ExtractFamily(familyStyle) == FontFamily.UnknownMachineprint)
            {
                isMachine = true;
            }
            return isMachine;
        }


        public static bool IsSansserif(UInt32 familyStyle)
        {
            bool isSansserif = false;
            if (FontFamilyHelper.IsSansserif(ExtractFamily(familyStyle)))
            {
                isSansserif = true;
            }
            return isSansserif;
        }


        public static bool IsSerif(UInt32 familyStyle)
        {
            bool isSerif = false;
            if (FontFamilyHelper.IsSerif(ExtractFamily(familyStyle)))
            {
                isSerif = true;
            }
            return isSerif;
        }


        public static bool IsMonospaced(UInt32 familyStyle)
        {
            bool isMonospaced = false;
            if (FontFamilyHelper.IsMonospaced(ExtractFamily(familyStyle)))
            {
                isMonospaced = true;
            }
            return isMonospaced;
        }


        /// <summary>
        /// Tests the family half only; IsInhomogeneousStyle tests the style half.
        /// </summary>
        public static bool IsInhomogeneousFamily(UInt32 familyStyle)
        {
            bool isInhomog = false;
            if (ExtractFamily(familyStyle) == FontFamily.Inhomogeneous)
            {
                isInhomog = true;
            }
            return isInhomog;
        }
        

        /// <summary>
        /// True when the style half carries the Italic or the Oblique bit.
        /// </summary>
        public static bool IsSlanted(UInt32 familyStyle)
        {
            bool isSlanted = false;
            if (FontStyleHelper.IsSlanted(ExtractStyle(familyStyle)))
            {
                isSlanted = true;
            }
            return isSlanted;
        }


        public static bool IsDense(UInt32 familyStyle)
        {
            bool isDense = false;
            if (FontStyleHelper.IsDense(ExtractStyle(familyStyle)))
            {
                isDense = true;
            }
            return isDense;
        }

        
        public static bool IsBold(UInt32 familyStyle)
        {
            bool isBold = false;
            if (FontStyleHelper.IsBold(ExtractStyle(familyStyle)))
            {
                isBold = true;
            }
            return isBold;
        }


        public static bool IsRegular(UInt32 familyStyle)
        {
            bool isRegular = false;
            if (FontStyleHelper.IsRegular(ExtractStyle(familyStyle)))
            {
                isRegular = true;
            }
            return isRegular;
        }
        

        public static bool IsSpaced(UInt32 familyStyle)
        {
            bool isSpaced = false;
            if (FontStyleHelper.IsSpaced(ExtractStyle(familyStyle)))
            {
                isSpaced = true;
            }
            return isSpaced;
        }


        public static bool IsInhomogeneousStyle(UInt32 familyStyle)
        {
            bool isInhomog = false;
            if (ExtractStyle(familyStyle) == FontStyle.Inhomogeneous)
            {
                isInhomog = true;
            }
            return isInhomog;
        }


        /// <summary>
        /// Walks enum values in ascending order and keeps those from 11 to 1070, a wider range than
        /// the 1000 to 1070 of IsMachineFontKnownByName. Each kept family adds four words in a
        /// fixed order: regular, bold, bold-italic, italic. The list length is therefore four times
        /// the number of kept families. Each word goes through ReturnFamilyStyle, which throws if a
        /// kept family counts as handwriting.
        /// </summary>
        public static List<UInt32> GetListOfAllNamedMachineFontFamilyStyles()
        {
            var allNamedMachineFamilyStyles = new List<UInt32>();
            Array familyNames = Enum.GetValues(typeof(FontFamily));
            UInt16 numberOfFontNames = (UInt16)familyNames.Length;
            for (UInt16 i = 0; i < numberOfFontNames; ++i)
            {
                if (((UInt16)familyNames.GetValue(i) > 10) && ((UInt16)familyNames.GetValue(i) < 1071))
                {
                    UInt32 regularStyle = FontFamilyStyleHelper.ReturnFamilyStyle((FontFamily)familyNames.GetValue(i), FontStyle.Regular);
                    allNamedMachineFamilyStyles.Add(regularStyle);
                    UInt32 boldStyle = FontFamilyStyleHelper.ReturnFamilyStyle((FontFamily)familyNames.GetValue(i), FontStyle.Bold);
                    allNamedMachineFamilyStyles.Add(boldStyle);
                    UInt32 boldslantedStyle = FontFamilyStyleHelper.ReturnFamilyStyle((FontFamily)familyNames.GetValue(i), FontStyle.Italic | FontStyle.Bold);
                    allNamedMachineFamilyStyles.Add(boldslantedStyle);
                    UInt32 slantedStyle = FontFamilyStyleHelper.ReturnFamilyStyle((FontFamily)familyNames.GetValue(i), FontStyle.Italic);
                    allNamedMachineFamilyStyles.Add(slantedStyle);
                }
            }
            return allNamedMachineFamilyStyles;
        }

        
        /// <summary>
        /// Applies the same value filter as the style list but returns the families themselves, in
        /// ascending value order. The result can go to FontFamilyHelper.CompileNameListToRegEx,
        /// which needs it to be non-empty.
        /// </summary>
        public static List<FontFamily> GetListOfAllNamedMachineFontFamilies()
        {
            var allNamedMachineFonts = new List<FontFamily>();
            Array familyNames = Enum.GetValues(typeof(FontFamily));
            UInt16 numberOfFontNames = (UInt16)familyNames.Length;
            for (UInt16 i = 0; i < numberOfFontNames; ++i)
            {
                if (((UInt16)familyNames.GetValue(i) > 10) && ((UInt16)familyNames.GetValue(i) < 1071))
                {
                    allNamedMachineFonts.Add((FontFamily)familyNames.GetValue(i));
                }
            }
            return allNamedMachineFonts;
        }
    }
}
