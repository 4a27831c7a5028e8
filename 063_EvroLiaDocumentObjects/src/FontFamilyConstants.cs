/*
 * Declares three 16-bit unsigned compile-time constants that set limits on font family numbering
 * and counts.
 */
using System;


namespace EvroLia.DocumentObjects
{
    internal class FontFamilyConstants
    {
        internal const UInt16 MaxNumberOfSpecialEntries = 1000;
        internal const UInt16 MaxNumberOfFontFamilies = 3000;
        internal const UInt16 UnknownFontFamiliesStart = 20000;
    }
}
