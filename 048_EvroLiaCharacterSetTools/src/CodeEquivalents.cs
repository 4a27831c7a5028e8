using System.Collections.Generic;
using System.Linq;

namespace EvroLia.CharacterSetTools
{
    /// <summary>
    /// A utility class to provide equivalents.
    /// </summary>
    public static class CodeEquivalents
    {
        /// <summary>
        /// Gets the number of equivalents one code poin has.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <returns></returns>
        public static int GetNumberOfEquivalentsOf(char code)
        {
            return _equivalents[code].Length;
        }

        /// <summary>
        /// Gets the length of this code's nth equivalent.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="n">The nth equivalent.</param>
        /// <returns></returns>
        public static int GetLengthOfNthEquivalentOf(char code, int n)
        {
            return _equivalents[code][n].Length;
        }

        /// <summary>
        /// Gets the nth equivalent of this code.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="n">The nth equivalent.</param>
        /// <returns></returns>
        public static char[] GetNthEquivalentOf(char code, int n)
        {
            // Returns the array held in the table itself, not a copy. Writing into it changes the
            // mapping for every later caller in the process, so treat the result as read-only.
            return _equivalents[code][n];
        }

        /// <summary>
        /// Gets the ith character of this code's nth equivalent
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="i">The string position of the character to get.</param>
        /// <param name="n">The nth equivalent.</param>
        /// <returns></returns>
        public static char GetIthCharacterOfNthEquivalentOf(char code, int i, int n)
        {
            return _equivalents[code][n][i];
        }

        /// <summary>
        /// Gets the first equivalent that can be expressed using the given character set.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <param name="charSet">The charSet.</param>
        /// <returns>One of the known character equivalents.</returns>
        public static char[] GetBestEquivalentFromCharSet(char code, CharacterSet charSet)
        {
            // The method returns null when the character has no entry or when no alternative fits
            // the set, so callers must handle null before using the result. A non-null result is
            // the array stored in the table, so it must not be changed.
            char[] bestEquivalent = null;

            // Checking first means an unmapped character yields null instead of the
            // KeyNotFoundException the other accessors throw. With no entry, charSet is never
            // consulted, so a null charSet only throws when the code has an entry.
            if (_equivalents.ContainsKey(code))
            {
                foreach (char[] equivalent in _equivalents[code])
                {
                    // The flag starts true, so an empty alternative would match any set. Every
                    // alternative in the table has at least one char.
                    bool allCharsFound = true;
                    foreach (char c in equivalent)
                    {
                        // An alternative is accepted only when every one of its chars is in the
                        // set. A partial match such as "dm" without '²' counts as a miss, and the
                        // next alternative, "dm2", is tried.
                        if (!charSet.Contains(c))
                        {
                            allCharsFound = false;
                            // One missing char rules out the whole alternative, so the rest of its
                            // chars need not be checked.
                            break;
                        }
                    }
                    if (allCharsFound)
                    {
                        bestEquivalent = equivalent;
                        // Stop at the first fit so that a later, plainer alternative cannot
                        // replace an earlier, richer one.
                        break;
                    }
                }
            }

            // Null here means there is nothing to substitute, not an empty spelling. An empty
            // result never occurs, because every alternative is non-empty.
            return bestEquivalent;
        }


        /// <summary>
        /// A dictionary of string lists, the code poitn is the key, the list contains all known character equivalents.
        /// </summary>
        private static Dictionary<char, char[][]> _equivalents = new Dictionary<char, char[][]>
        {
            { '\t', new char[][]               { new char[] { ' ' }}},               // CHARACTER TABULATION -> SPACE
            { '\u00a0', new char[][]           { new char[] { ' ' }}},               // NO-BREAK SPACE -> SPACE
            { '\u00a1', new char[][]           { new char[] { '!' }}},               // INVERTED EXCLAMATION MARK -> EXCLAMATION MARK
            { '\u00ad', new char[][]           { new char[] { '-' }}},               // SOFT HYPHEN -> HYPHEN-MINUS
            { '\u00b1', new char[][]           { new char[] { '+', '-' }}},          // PLUS-MINUS
            { '\u00b2', new char[][]           { new char[] { '2' }}},               // SUPERSCRIPT TWO
            { '\u00b3', new char[][]           { new char[] { '3' }}},               // SUPERSCRIPT THREE
            { '\u00b4', new char[][]           { new char[] { '\'' }}},              // ACUTE ACCENT
            { '\u00b5', new char[][]           { new char[] { '\u03bc' }}},          // MICRO SIGN
            { '\u00b7', new char[][]           { new char[] { '•' }, new char[] { '.' }}}, // MIDDLE DOT
            { '\u00b9', new char[][]           { new char[] { '1' }}},               // SUPERSCRIPT ONE
            { '\u00bc', new char[][]           { new char[] { '1', '/', '4' }}},     // VULGAR FRACTION ONE QUARTER
            { '\u00bd', new char[][]           { new char[] { '1', '/', '2' }}},     // VULGAR FRACTION ONE HALF
            { '\u00be', new char[][]           { new char[] { '3', '/', '4' }}},     // VULGAR FRACTION THREE QUARTERS
            { '\u00bf', new char[][]           { new char[] { '?' }}},               // INVERTED QUESTION MARK
            { '\u00d7', new char[][]           { new char[] { 'x' }}},               // MULTIPLICATION SIGN
            { '\u00f7', new char[][]           { new char[] { '\u2215' }, new char[] { '\u2044' }, new char[] { '/' }}}, // DIVISION SIGN
            { '\u01b5', new char[][]           { new char[] { 'Z' }}},               // LATIN CAPITAL LETTER Z WITH STROKE
            { '\u01b6', new char[][]           { new char[] { 'z' }}},               // LATIN SMALL LETTER Z WITH STROKE
            { '\u01c3', new char[][]           { new char[] { '!' }}},               // LATIN LETTER RETROFLEX CLICK
            { '\u0261', new char[][]           { new char[] { 'g' }}},               // LATIN SMALL LETTER SCRIPT G
            { '\u02da', new char[][]           { new char[] { '°' }}},               // RING ABOVE
            { '\u037e', new char[][]           { new char[] { ';' }}},               // GREEK QUESTION MARK
            { '\u03a9', new char[][]           { new char[] { '\u2126' }}},          // GREEK CAPITAL LETTER OMEGA
            { '\u03bc', new char[][]           { new char[] { '\u00b5' }}},
            { '\u060c', new char[][]           { new char[] { ',' }}},               // ARABIC COMMA
            { '\u061f', new char[][]           { new char[] { '?' }}},               // ARABIC QUESTION MARK
            { '\u066a', new char[][]           { new char[] { '%' }}},               // ARABIC PERCENT SIGN
            { '\u066d', new char[][]           { new char[] { '*' }}},               // ARABIC FIVE POINTED STAR
            { '\u06d4', new char[][]           { new char[] { '.' }}},               // ARABIC FULL STOP
            { '\u2000', new char[][]           { new char[] { ' ' }}},               // EN QUAD -> Space
            { '\u2001', new char[][]           { new char[] { ' ' }}},               // EM QUAD -> Space
            { '\u2002', new char[][]           { new char[] { ' ' }}},               // EN SPACE -> Space
            { '\u2003', new char[][]           { new char[] { ' ' }}},               // EM SPACE -> Space
            { '\u2004', new char[][]           { new char[] { ' ' }}},               // THREE-PER-EM SPACE -> Space
            { '\u2005', new char[][]           { new char[] { ' ' }}},               // FOUR-PER-EM SPACE -> Space
            { '\u2006', new char[][]           { new char[] { ' ' }}},               // SIX-PER-EM SPACE -> Space
            { '\u2007', new char[][]           { new char[] { ' ' }}},               // FIGURE SPACE -> Space
            { '\u2008', new char[][]           { new char[] { ' ' }}},               // PUNCTUATION SPACE -> Space
            { '\u2009', new char[][]           { new char[] { ' ' }}},               // THIN SPACE -> Space
            { '\u200a', new char[][]           { new char[] { ' ' }}},               // HAIR SPACE -> Space
            { '\u2010', new char[][]           { new char[] { '-' }}},               // HYPHEN
            { '\u2011', new char[][]           { new char[] { '-' }}},               // NON-BREAKING HYPHEN
            { '\u2012', new char[][]           { new char[] { '-' }}},               // FIGURE DASH
            { '\u2013', new char[][]           { new char[] { '-' }}},               // EN DASH
            { '\u2014', new char[][]           { new char[] { '-' }}},               // EM DASH
            { '\u2015', new char[][]           { new char[] { '-' }}},               // HORIZONTAL BAR
            { '\u2018', new char[][]           { new char[] { '\'' }}},              // LEFT SINGLE QUOTATION MARK --> '
            { '\u2019', new char[][]           { new char[] { '\'' }}},              // RIGHT SINGLE QUOTATION MARK --> '
            { '\u201a', new char[][]           { new char[] { '\u2018' }, new char[] { '\'' }}}, // SINGLE LOW-9 QUOTATION MARK
            { '\u201b', new char[][]           { new char[] { '\u2018' }, new char[] { '\'' }}}, // SINGLE HIGH-REVERSED-9 QUOTATION MARK
            { '\u201c', new char[][]           { new char[] { '"' }}},               // LEFT DOUBLE QUOTATION MARK --> "
            { '\u201d', new char[][]           { new char[] { '"' }}},               // RIGHT DOUBLE QUOTATION MARK --> "
            { '\u201e', new char[][]           { new char[] { '“' }, new char[] { '"' }}},
            { '\u201f', new char[][]           { new char[] { '“' }, new char[] { '"' }}},
            { '\u2022', new char[][]           { new char[] { '·' }, new char[] { '.' }}}, // BULLET
            { '\u2023', new char[][]           { new char[] { '•' }, new char[] { '·' }}}, // TRIANGULAR BULLET
            { '\u2024', new char[][]           { new char[] { '·' }}},               // ONE DOT LEADER
            { '\u2025', new char[][]           { new char[] { '.', '.' }}},          // TWO DOT LEADER
            { '\u2026', new char[][]           { new char[] { '.', '.', '.' }}},     // HORIZONTAL ELLIPSIS
            { '\u2032', new char[][]           { new char[] { '\'' }}},              // PRIME
            { '\u2033', new char[][]           { new char[] { '”' }, new char[] { '"' }}},
            { '\u2034', new char[][]           { new char[] { '\'', '\'', '\'' }}},
            { '\u2035', new char[][]           { new char[] { '\'' }}},              // REVERSED PRIME
            { '\u2036', new char[][]           { new char[] { '"' }}},               // REVERSED DOUBLE PRIME
            { '\u2039', new char[][]           { new char[] { '‘' }, new char[] { '\'' }}}, // SINGLE LEFT-POINTING ANGLE QUOTATION MARK
            { '\u203a', new char[][]           { new char[] { '’' }, new char[] { '\'' }}}, // SINGLE RIGHT-POINTING ANGLE QUOTATION MARK
            { '\u203c', new char[][]           { new char[] { '!', '!' }}},          // DOUBLE EXCLAMATION MARK
            { '\u2043', new char[][]           { new char[] { '•' }, new char[] { '·' }}}, // HYPHEN BULLET
            { '\u2044', new char[][]           { new char[] { '\u2215' }, new char[] { '/' }}},
            { '\u2047', new char[][]           { new char[] { '?', '?' }}},          // DOUBLE QUESTION MARK
            { '\u2048', new char[][]           { new char[] { '?', '!' }}},          // QUESTION EXCLAMATION MARK
            { '\u2049', new char[][]           { new char[] { '!', '?' }}},          // EXCLAMATION QUESTION MARK
            { '\u204e', new char[][]           { new char[] { '*' }}},               // LOW ASTERISK
            { '\u2053', new char[][]           { new char[] { '~' }}},               // SWUNG DASH
            { '\u205f', new char[][]           { new char[] { ' ' }}},               // MEDIUM MATHEMATICAL SPACE
            { '\u2070', new char[][]           { new char[] { '0' }}},               // SUPERSCRIPT ZERO
            { '\u2071', new char[][]           { new char[] { 'i' }}},               // SUPERSCRIPT LATIN SMALL LETTER I
            { '\u2074', new char[][]           { new char[] { '4' }}},               // SUPERSCRIPT FOUR
            { '\u2075', new char[][]           { new char[] { '5' }}},               // SUPERSCRIPT FIVE
            { '\u2076', new char[][]           { new char[] { '6' }}},               // SUPERSCRIPT SIX
            { '\u2077', new char[][]           { new char[] { '7' }}},               // SUPERSCRIPT SEVEN
            { '\u2078', new char[][]           { new char[] { '8' }}},               // SUPERSCRIPT EIGHT
            { '\u2079', new char[][]           { new char[] { '9' }}},               // SUPERSCRIPT NINE
            { '\u207a', new char[][]           { new char[] { '+' }}},               // SUPERSCRIPT PLUS SIGN
            { '\u207b', new char[][]           { new char[] { '-' }}},               // SUPERSCRIPT MINUS
            { '\u207c', new char[][]           { new char[] { '=' }}},               // SUPERSCRIPT EQUALS SIGN
            { '\u207d', new char[][]           { new char[] { '(' }}},               // SUPERSCRIPT LEFT PARENTHESIS
            { '\u207e', new char[][]           { new char[] { ')' }}},               // SUPERSCRIPT RIGHT PARENTHESIS
            { '\u207f', new char[][]           { new char[] { 'n' }}},               // SUPERSCRIPT LATIN SMALL LETTER N
            { '\u2080', new char[][]           { new char[] { '0' }}},               // SUBSCRIPT ZERO
            { '\u2081', new char[][]           { new char[] { '1' }}},               // SUBSCRIPT ONE
            { '\u2082', new char[][]           { new char[] { '2' }}},               // SUBSCRIPT TWO
            { '\u2083', new char[][]           { new char[] { '3' }}},               // SUBSCRIPT THREE
            { '\u2084', new char[][]           { new char[] { '4' }}},               // SUBSCRIPT FOUR
            { '\u2085', new char[][]           { new char[] { '5' }}},               // SUBSCRIPT FIVE
            { '\u2086', new char[][]           { new char[] { '6' }}},               // SUBSCRIPT SIX
            { '\u2087', new char[][]           { new char[] { '7' }}},               // SUBSCRIPT SEVEN
            { '\u2088', new char[][]           { new char[] { '8' }}},               // SUBSCRIPT EIGHT
            { '\u2089', new char[][]           { new char[] { '9' }}},               // SUBSCRIPT NINE
            { '\u208a', new char[][]           { new char[] { '+' }}},               // SUBSCRIPT PLUS SIGN
            { '\u208b', new char[][]           { new char[] { '-' }}},               // SUBSCRIPT MINUS
            { '\u208c', new char[][]           { new char[] { '=' }}},               // SUBSCRIPT EQUALS SIGN
            { '\u208d', new char[][]           { new char[] { '(' }}},               // SUBSCRIPT LEFT PARENTHESIS
            { '\u208e', new char[][]           { new char[] { ')' }}},               // SUBSCRIPT RIGHT PARENTHESIS
            { '\u2090', new char[][]           { new char[] { 'a' }}},               // LATIN SUBSCRIPT SMALL LETTER A
            { '\u2091', new char[][]           { new char[] { 'e' }}},               // LATIN SUBSCRIPT SMALL LETTER E
            { '\u2092', new char[][]           { new char[] { 'o' }}},               // LATIN SUBSCRIPT SMALL LETTER O
            { '\u2093', new char[][]           { new char[] { 'x' }}},               // LATIN SUBSCRIPT SMALL LETTER X
            { '\u2102', new char[][]           { new char[] { 'C' }}},               // DOUBLE-STRUCK CAPITAL C
            { '\u2103', new char[][]           { new char[] { '°', 'C' }}},          // DEGREE CELSIUS
            { '\u2107', new char[][]           { new char[] { 'E' }}},               // EULER CONSTANT
            { '\u2109', new char[][]           { new char[] { '°', 'F' }}},          // DEGREE FAHRENHEIT
            { '\u210a', new char[][]           { new char[] { 'g' }}},               // SCRIPT SMALL G
            { '\u210b', new char[][]           { new char[] { 'H' }}},               // SCRIPT CAPITAL H
            { '\u210c', new char[][]           { new char[] { 'H' }}},               // BLACK-LETTER CAPITAL H
            { '\u210d', new char[][]           { new char[] { 'H' }}},               // DOUBLE-STRUCK CAPITAL H
            { '\u210e', new char[][]           { new char[] { 'h' }}},               // PLANCK CONSTANT
            { '\u2110', new char[][]           { new char[] { 'I' }}},               // SCRIPT CAPITAL I
            { '\u2111', new char[][]           { new char[] { 'I' }}},               // BLACK-LETTER CAPITAL I
            { '\u2112', new char[][]           { new char[] { 'L' }}},               // SCRIPT CAPITAL L
            { '\u2113', new char[][]           { new char[] { 'l' }}},               // SCRIPT SMALL L
            { '\u2115', new char[][]           { new char[] { 'N' }}},               // DOUBLE-STRUCK CAPITAL N
            { '\u2116', new char[][]           { new char[] { 'N', 'o' }}},          // NUMERO SIGN
            { '\u2118', new char[][]           { new char[] { 'P' }}},               // SCRIPT CAPITAL P
            { '\u2119', new char[][]           { new char[] { 'P' }}},               // DOUBLE-STRUCK CAPITAL P
            { '\u211a', new char[][]           { new char[] { 'Q' }}},               // DOUBLE-STRUCK CAPITAL Q
            { '\u211b', new char[][]           { new char[] { 'R' }}},               // SCRIPT CAPITAL R
            { '\u211c', new char[][]           { new char[] { 'R' }}},               // BLACK-LETTER CAPITAL R
            { '\u211d', new char[][]           { new char[] { 'R' }}},               // DOUBLE-STRUCK CAPITAL R
            { '\u2120', new char[][]           { new char[] { 'S', 'M' }}},          // SERVICE MARK
            { '\u2121', new char[][]           { new char[] { 'T', 'E', 'L' }}},     // TELEPHONE SIGN
            { '\u2122', new char[][]           { new char[] { 'T', 'M' }}},          // TRADE MARK SIGN
            { '\u2124', new char[][]           { new char[] { 'Z' }}},               // DOUBLE-STRUCK CAPITAL Z
            { '\u2126', new char[][]           { new char[] { '\u03a9' }}},          // OHM SIGN
            { '\u2128', new char[][]           { new char[] { 'Z' }}},               // BLACK-LETTER CAPITAL Z
            { '\u212a', new char[][]           { new char[] { 'K' }}},               // KELVIN SIGN
            { '\u212d', new char[][]           { new char[] { 'C' }}},               // BLACK-LETTER CAPITAL C
            { '\u212e', new char[][]           { new char[] { 'e' }}},               // ESTIMATED SYMBOL
            { '\u212f', new char[][]           { new char[] { 'e' }}},               // SCRIPT SMALL E
            { '\u2130', new char[][]           { new char[] { 'E' }}},               // SCRIPT CAPITAL E
            { '\u2131', new char[][]           { new char[] { 'F' }}},               // SCRIPT CAPITAL F
            { '\u2133', new char[][]           { new char[] { 'M' }}},               // SCRIPT CAPITAL M
            { '\u2134', new char[][]           { new char[] { 'o' }}},               // SCRIPT SMALL O
            { '\u2139', new char[][]           { new char[] { 'i' }}},               // INFORMATION SOURCE
            { '\u213b', new char[][]           { new char[] { 'F', 'A', 'X' }}},     // FACSIMILE SIGN
            { '\u2153', new char[][]           { new char[] { '1', '/', '3' }}},     // VULGAR FRACTION ONE THIRD
            { '\u2154', new char[][]           { new char[] { '2', '/', '3' }}},     // VULGAR FRACTION TWO THIRDS
            { '\u2155', new char[][]           { new char[] { '1', '/', '5' }}},     // VULGAR FRACTION ONE FIFTH
            { '\u2156', new char[][]           { new char[] { '2', '/', '5' }}},     // VULGAR FRACTION TWO FIFTHS
            { '\u2157', new char[][]           { new char[] { '3', '/', '5' }}},     // VULGAR FRACTION THREE FIFTHS
            { '\u2158', new char[][]           { new char[] { '4', '/', '5' }}},     // VULGAR FRACTION FOUR FIFTHS
            { '\u2159', new char[][]           { new char[] { '1', '/', '6' }}},     // VULGAR FRACTION ONE SIXTH
            { '\u215a', new char[][]           { new char[] { '5', '/', '6' }}},     // VULGAR FRACTION FIVE SIXTHS
            { '\u215b', new char[][]           { new char[] { '1', '/', '8' }}},     // VULGAR FRACTION ONE EIGHTH
            { '\u215c', new char[][]           { new char[] { '3', '/', '8' }}},     // VULGAR FRACTION THREE EIGHTHS
            { '\u215d', new char[][]           { new char[] { '5', '/', '8' }}},     // VULGAR FRACTION FIVE EIGHTHS
            { '\u215e', new char[][]           { new char[] { '7', '/', '8' }}},     // VULGAR FRACTION SEVEN EIGHTHS
            { '\u2160', new char[][]           { new char[] { 'I' }}},               // ROMAN NUMERAL ONE
            { '\u2161', new char[][]           { new char[] { 'I', 'I' }}},          // ROMAN NUMERAL TWO
            { '\u2162', new char[][]           { new char[] { 'I', 'I', 'I' }}},     // ROMAN NUMERAL THREE
            { '\u2163', new char[][]           { new char[] { 'I', 'V' }}},          // ROMAN NUMERAL FOUR
            { '\u2164', new char[][]           { new char[] { 'V' }}},               // ROMAN NUMERAL FIVE
            { '\u2165', new char[][]           { new char[] { 'V', 'I' }}},          // ROMAN NUMERAL SIX
            { '\u2166', new char[][]           { new char[] { 'V', 'I', 'I' }}},     // ROMAN NUMERAL SEVEN
            { '\u2167', new char[][]           { new char[] { 'V', 'I', 'I', 'I' }}}, // ROMAN NUMERAL EIGHT
            { '\u2168', new char[][]           { new char[] { 'I', 'X' }}},          // ROMAN NUMERAL NINE
            { '\u2169', new char[][]           { new char[] { 'X' }}},               // ROMAN NUMERAL TEN
            { '\u216a', new char[][]           { new char[] { 'X', 'I' }}},          // ROMAN NUMERAL ELEVEN
            { '\u216b', new char[][]           { new char[] { 'X', 'I', 'I' }}},     // ROMAN NUMERAL TWELVE
            { '\u216c', new char[][]           { new char[] { 'L' }}},               // ROMAN NUMERAL FIFTY
            { '\u216d', new char[][]           { new char[] { 'C' }}},               // ROMAN NUMERAL ONE HUNDRED
            { '\u216e', new char[][]           { new char[] { 'D' }}},               // ROMAN NUMERAL FIVE HUNDRED
            { '\u216f', new char[][]           { new char[] { 'M' }}},               // ROMAN NUMERAL ONE THOUSAND
            { '\u2170', new char[][]           { new char[] { 'i' }}},               // SMALL ROMAN NUMERAL ONE
            { '\u2171', new char[][]           { new char[] { 'i', 'i' }}},          // SMALL ROMAN NUMERAL TWO
            { '\u2172', new char[][]           { new char[] { 'i', 'i', 'i' }}},     // SMALL ROMAN NUMERAL THREE
            { '\u2173', new char[][]           { new char[] { 'i', 'v' }}},          // SMALL ROMAN NUMERAL FOUR
            { '\u2174', new char[][]           { new char[] { 'v' }}},               // SMALL ROMAN NUMERAL FIVE
            { '\u2175', new char[][]           { new char[] { 'v', 'i' }}},          // SMALL ROMAN NUMERAL SIX
            { '\u2176', new char[][]           { new char[] { 'v', 'i', 'i' }}},     // SMALL ROMAN NUMERAL SEVEN
            { '\u2177', new char[][]           { new char[] { 'v', 'i', 'i', 'i' }}}, // SMALL ROMAN NUMERAL EIGHT
            { '\u2178', new char[][]           { new char[] { 'i', 'x' }}},          // SMALL ROMAN NUMERAL NINE
            { '\u2179', new char[][]           { new char[] { 'x' }}},               // SMALL ROMAN NUMERAL TEN
            { '\u217a', new char[][]           { new char[] { 'x', 'i' }}},          // SMALL ROMAN NUMERAL ELEVEN
            { '\u217b', new char[][]           { new char[] { 'x', 'i', 'i' }}},     // SMALL ROMAN NUMERAL TWELVE
            { '\u217c', new char[][]           { new char[] { 'l' }}},               // SMALL ROMAN NUMERAL FIFTY
            { '\u217d', new char[][]           { new char[] { 'c' }}},               // SMALL ROMAN NUMERAL ONE HUNDRED
            { '\u217e', new char[][]           { new char[] { 'd' }}},               // SMALL ROMAN NUMERAL FIVE HUNDRED
            { '\u217f', new char[][]           { new char[] { 'm' }}},               // SMALL ROMAN NUMERAL ONE THOUSAND
            { '\u2212', new char[][]           { new char[] { '-' } } }, // minus sign
            { '\u2213', new char[][]           { new char[] { '±' }, new char[] { '+', '-' } } }, // inverse of 'plus minus' sign
            { '\u2215', new char[][]           { new char[] { '/' } } }, // division slash used in ISO 8859-x maps for '÷'
            { '\u2216', new char[][]           { new char[] { '\\' } } }, // set minus
            { '\u2217', new char[][]           { new char[] { '*' } } }, // used in software engineering for 'times' 
            { '\u2218', new char[][]           { new char[] { '°' } } }, // ring operator
            { '\u2219', new char[][]           { new char[] { '•' }, new char[] { '·' }, new char[] { '.' } } }, // bullet operator
            { '\u223A', new char[][]           { new char[] { ':' } } }, // used in ISO 8859-x maps for ':'
            { '\u223c', new char[][]           { new char[] { '~' } } }, // tilde operator
            { '\u2261', new char[][]           { new char[] { '=' } } }, // identical to
            { '\u2264', new char[][]           { new char[] { '<', '=' } } }, // less-than or equal to
            { '\u2265', new char[][]           { new char[] { '>', '=' } } }, // greater-than or equal to
            { '\u2266', new char[][]           { new char[] { '<', '=' } } }, // less-than over equal to
            { '\u2267', new char[][]           { new char[] { '>', '=' } } }, // greater-than over equal to
            { '\u226a', new char[][]           { new char[] { '<', '<' } } }, // much less-than
            { '\u226b', new char[][]           { new char[] { '>', '>' } } }, // much greater-than
            { '\u22ee', new char[][]           { new char[] { '.', '.', '.' } } }, // vertical ellipsis
            { '\u22ef', new char[][]           { new char[] { '.', '.', '.' } } }, // Horizontal  Ellipsis with Center Dots
            { '\u22f0', new char[][]           { new char[] { '.', '.', '.' } } }, // Up-Right Diagonal Ellipsis
            { '\u22f1', new char[][]           { new char[] { '.', '.', '.' } } }, // Down-Right Diagonal Ellipsis
            { '\u2329', new char[][]           { new char[] { '<' } } }, // left angle bracket
            { '\u232a', new char[][]           { new char[] { '>' } } }, // right angle bracket
            { '\u2474', new char[][]           { new char[] { '(', '1', ')' } } }, // parenthesized digit one
            { '\u2475', new char[][]           { new char[] { '(', '2', ')' } } }, // parenthesized digit two
            { '\u2476', new char[][]           { new char[] { '(', '3', ')' } } }, // parenthesized digit three
            { '\u2477', new char[][]           { new char[] { '(', '4', ')' } } }, // parenthesized digit four
            { '\u2478', new char[][]           { new char[] { '(', '5', ')' } } }, // parenthesized digit five
            { '\u2479', new char[][]           { new char[] { '(', '6', ')' } } }, // parenthesized digit six
            { '\u247a', new char[][]           { new char[] { '(', '7', ')' } } }, // parenthesized digit seven
            { '\u247b', new char[][]           { new char[] { '(', '8', ')' } } }, // parenthesized digit eight
            { '\u247c', new char[][]           { new char[] { '(', '9', ')' } } }, // parenthesized digit nine
            { '\u247d', new char[][]           { new char[] { '(', '1', '0', ')' } } }, // parenthesized number ten
            { '\u247e', new char[][]           { new char[] { '(', '1', '1', ')' } } }, // parenthesized number eleven
            { '\u247f', new char[][]           { new char[] { '(', '1', '2', ')' } } }, // parenthesized number twelve
            { '\u2480', new char[][]           { new char[] { '(', '1', '3', ')' } } }, // parenthesized number thirteen
            { '\u2481', new char[][]           { new char[] { '(', '1', '4', ')' } } }, // parenthesized number fourteen
            { '\u2482', new char[][]           { new char[] { '(', '1', '5', ')' } } }, // parenthesized number fifteen
            { '\u2483', new char[][]           { new char[] { '(', '1', '6', ')' } } }, // parenthesized number sixteen
            { '\u2484', new char[][]           { new char[] { '(', '1', '7', ')' } } }, // parenthesized number seventeen
            { '\u2485', new char[][]           { new char[] { '(', '1', '8', ')' } } }, // parenthesized number eighteen
            { '\u2486', new char[][]           { new char[] { '(', '1', '9', ')' } } }, // parenthesized number nineteen
            { '\u2487', new char[][]           { new char[] { '(', '2', '0', ')' } } }, // parenthesized number twenty
            { '\u2488', new char[][]           { new char[] { '1', '.' } } }, // digit one full stop
            { '\u2489', new char[][]           { new char[] { '2', '.' } } }, // digit two full stop
            { '\u248a', new char[][]           { new char[] { '3', '.' } } }, // digit three full stop
            { '\u248b', new char[][]           { new char[] { '4', '.' } } }, // digit four full stop
            { '\u248c', new char[][]           { new char[] { '5', '.' } } }, // digit five full stop
            { '\u248d', new char[][]           { new char[] { '6', '.' } } }, // digit six full stop
            { '\u248e', new char[][]           { new char[] { '7', '.' } } }, // digit seven full stop
            { '\u248f', new char[][]           { new char[] { '8', '.' } } }, // digit eight full stop
            { '\u2490', new char[][]           { new char[] { '9', '.' } } }, // digit nine full stop
            { '\u2491', new char[][]           { new char[] { '1', '0', '.' } } }, // number ten full stop
            { '\u2492', new char[][]           { new char[] { '1', '1', '.' } } }, // number eleven full stop
            { '\u2493', new char[][]           { new char[] { '1', '2', '.' } } }, // number twelve full stop
            { '\u2494', new char[][]           { new char[] { '1', '3', '.' } } }, // number thirteen full stop
            { '\u2495', new char[][]           { new char[] { '1', '4', '.' } } }, // number fourteen full stop
            { '\u2496', new char[][]           { new char[] { '1', '5', '.' } } }, // number fifteen full stop
            { '\u2497', new char[][]           { new char[] { '1', '6', '.' } } }, // number sixteen full stop
            { '\u2498', new char[][]           { new char[] { '1', '7', '.' } } }, // number seventeen full stop
            { '\u2499', new char[][]           { new char[] { '1', '8', '.' } } }, // number eighteen full stop
            { '\u249a', new char[][]           { new char[] { '1', '9', '.' } } }, // number nineteen full stop
            { '\u249b', new char[][]           { new char[] { '2', '0', '.' } } }, // number twenty full stop
            { '\u249c', new char[][]           { new char[] { '(', 'a', ')' } } }, // parenthesized latin small letter a
            { '\u249d', new char[][]           { new char[] { '(', 'b', ')' } } }, // parenthesized latin small letter b
            { '\u249e', new char[][]           { new char[] { '(', 'c', ')' } } }, // parenthesized latin small letter c
            { '\u249f', new char[][]           { new char[] { '(', 'd', ')' } } }, // parenthesized latin small letter d
            { '\u24a0', new char[][]           { new char[] { '(', 'e', ')' } } }, // parenthesized latin small letter e
            { '\u24a1', new char[][]           { new char[] { '(', 'f', ')' } } }, // parenthesized latin small letter f
            { '\u24a2', new char[][]           { new char[] { '(', 'g', ')' } } }, // parenthesized latin small letter g
            { '\u24a3', new char[][]           { new char[] { '(', 'h', ')' } } }, // parenthesized latin small letter h
            { '\u24a4', new char[][]           { new char[] { '(', 'i', ')' } } }, // parenthesized latin small letter i
            { '\u24a5', new char[][]           { new char[] { '(', 'j', ')' } } }, // parenthesized latin small letter j
            { '\u24a6', new char[][]           { new char[] { '(', 'k', ')' } } }, // parenthesized latin small letter k
            { '\u24a7', new char[][]           { new char[] { '(', 'l', ')' } } }, // parenthesized latin small letter l
            { '\u24a8', new char[][]           { new char[] { '(', 'm', ')' } } }, // parenthesized latin small letter m
            { '\u24a9', new char[][]           { new char[] { '(', 'n', ')' } } }, // parenthesized latin small letter n
            { '\u24aa', new char[][]           { new char[] { '(', 'o', ')' } } }, // parenthesized latin small letter o
            { '\u24ab', new char[][]           { new char[] { '(', 'p', ')' } } }, // parenthesized latin small letter p
            { '\u24ac', new char[][]           { new char[] { '(', 'q', ')' } } }, // parenthesized latin small letter q
            { '\u24ad', new char[][]           { new char[] { '(', 'r', ')' } } }, // parenthesized latin small letter r
            { '\u24ae', new char[][]           { new char[] { '(', 's', ')' } } }, // parenthesized latin small letter s
            { '\u24af', new char[][]           { new char[] { '(', 't', ')' } } }, // parenthesized latin small letter t
            { '\u24b0', new char[][]           { new char[] { '(', 'u', ')' } } }, // parenthesized latin small letter u
            { '\u24b1', new char[][]           { new char[] { '(', 'v', ')' } } }, // parenthesized latin small letter v
            { '\u24b2', new char[][]           { new char[] { '(', 'w', ')' } } }, // parenthesized latin small letter w
            { '\u24b3', new char[][]           { new char[] { '(', 'x', ')' } } }, // parenthesized latin small letter x
            { '\u24b4', new char[][]           { new char[] { '(', 'y', ')' } } }, // parenthesized latin small letter y
            { '\u24b5', new char[][]           { new char[] { '(', 'z', ')' } } }, // parenthesized latin small letter z
            { '\u24b8', new char[][]           { new char[] { '©' } } }, // CIRCLED LATIN CAPITAL LETTER C
            { '\u24c7', new char[][]           { new char[] { '®' } } }, // CIRCLED LATIN CAPITAL LETTER R
            { '\u25d8', new char[][]           { new char[] { '•' }, new char[] { '·' }, new char[] { '.' } } }, // INVERSE BULLET
            { '\u25e6', new char[][]           { new char[] { '•' }, new char[] { '·' }, new char[] { '.' } } }, // white bullet
            { '\u260e', new char[][]           { new char[] { '℡' }, new char[] { 'T', 'E', 'L' } } }, // BLACK TELEPHONE
            { '\u260f', new char[][]           { new char[] { '℡' }, new char[] { 'T', 'E', 'L' } } }, // WHITE TELEPHONE
            { '\u2706', new char[][]           { new char[] { '℡' }, new char[] { 'T', 'E', 'L' } } }, // TELEPHONE LOCATION SIGN
            { '\u2731', new char[][]           { new char[] { '*' } } }, // HEAVY ASTERISK was used instead of bullet in ISO 8859-15
            { '\u275b', new char[][]           { new char[] { '‘' }, new char[] { '\'' } } }, // HEAVY SINGLE TURNED COMMA QUOTATION MARK ORNAMENT
            { '\u275c', new char[][]           { new char[] { '’' }, new char[] { '\'' } } }, // HEAVY SINGLE COMMA QUOTATION MARK ORNAMENT
            { '\u275d', new char[][]           { new char[] { '“' }, new char[] { '"' } } }, // HEAVY DOUBLE TURNED COMMA QUOTATION MARK ORNAMENT
            { '\u275e', new char[][]           { new char[] { '”' }, new char[] { '"' } } }, // HEAVY DOUBLE COMMA QUOTATION MARK ORNAMENT
            { '\u2762', new char[][]           { new char[] { '!' } } }, // HEAVY EXCLAMATION MARK ORNAMENT
            { '\u2763', new char[][]           { new char[] { '!' } } }, // HEAVY HEART EXCLAMATION MARK ORNAMENT
            { '\u2768', new char[][]           { new char[] { '(' } } }, // MEDIUM LEFT PARENTHESIS ORNAMENT
            { '\u2769', new char[][]           { new char[] { ')' } } }, // MEDIUM RIGHT PARENTHESIS ORNAMENT
            { '\u276a', new char[][]           { new char[] { '(' } } }, // MEDIUM FLATTENED LEFT PARENTHESIS ORNAMENT
            { '\u276b', new char[][]           { new char[] { ')' } } }, // MEDIUM FLATTENED RIGHT PARENTHESIS ORNAMENT
            { '\u276c', new char[][]           { new char[] { '<' } } }, // MEDIUM LEFT-POINTING ANGLE BRACKET ORNAMENT
            { '\u276d', new char[][]           { new char[] { '>' } } }, // MEDIUM RIGHT-POINTING ANGLE BRACKET ORNAMENT
            { '\u276e', new char[][]           { new char[] { '‘' }, new char[] { '<' } } }, // HEAVY LEFT-POINTING ANGLE QUOTATION MARK ORNAMENT
            { '\u276f', new char[][]           { new char[] { '’' }, new char[] { '>' } } }, // HEAVY RIGHT-POINTING ANGLE QUOTATION MARK ORNAMENT
            { '\u2770', new char[][]           { new char[] { '<' } } }, // HEAVY LEFT-POINTING ANGLE BRACKET ORNAMENT
            { '\u2771', new char[][]           { new char[] { '>' } } }, // HEAVY RIGHT-POINTING ANGLE BRACKET ORNAMENT
            { '\u2774', new char[][]           { new char[] { '{' } } }, // MEDIUM LEFT CURLY BRACKET ORNAMENT
            { '\u2775', new char[][]           { new char[] { '}' } } }, // MEDIUM RIGHT CURLY BRACKET ORNAMENT
            { '\u3000', new char[][]           { new char[] { ' ' } } }, // IDEOGRAPHIC SPACE -> Space
            { '\u3001', new char[][]           { new char[] { ',' } } }, // IDEOGRAPHIC COMMA
            { '\u3002', new char[][]           { new char[] { '.' } } }, // IDEOGRAPHIC FULL STOP
            { '\u3003', new char[][]           { new char[] { '3' }, new char[] { '"' } } },
            { '\u3008', new char[][]           { new char[] { '<' } } }, // left angle bracket
            { '\u3009', new char[][]           { new char[] { '>',  } } }, // right angle bracket
            { '\u300a', new char[][]           { new char[] { '«' } } }, // LEFT DOUBLE ANGLE BRACKET
            { '\u300b', new char[][]           { new char[] { '»' } } }, // RIGHT DOUBLE ANGLE BRACKET
            { '\u301d', new char[][]           { new char[] { '“' }, new char[] { '‶' }, new char[] { '"' } } }, // REVERSED DOUBLE PRIME QUOTATION MARK
            { '\u301e', new char[][]           { new char[] { '”' }, new char[] { '″' }, new char[] { '"' } } }, // DOUBLE PRIME QUOTATION MARK
            { '\u301f', new char[][]           { new char[] { '“' }, new char[] { '"' } } }, // LOW DOUBLE PRIME QUOTATION MARK
            { '\u3371', new char[][]           { new char[] { 'h','P','a' } } }, // square hpa
            { '\u3372', new char[][]           { new char[] { 'd','a' } } }, // square da
            { '\u3373', new char[][]           { new char[] { 'A','U' } } }, // square au
            { '\u3374', new char[][]           { new char[] { 'b','a','r' } } }, // square bar
            { '\u3375', new char[][]           { new char[] { 'o','V' } } }, // square ov
            { '\u3376', new char[][]           { new char[] { 'p','c' } } }, // square pc
            { '\u3377', new char[][]           { new char[] { 'd','m' } } }, // square dm
            { '\u3378', new char[][]           { new char[] { 'd','m','²' }, new char[] { 'd','m','2' } } }, // square dm squared
            { '\u3379', new char[][]           { new char[] { 'd','m','³' }, new char[] { 'd','m','3' } } }, // square dm cubed
            { '\u337a', new char[][]           { new char[] { 'I','U' } } }, // square IU
            { '\u3380', new char[][]           { new char[] { 'p','A' } } }, // SQUARE PA AMPS
            { '\u3381', new char[][]           { new char[] { 'n','A' } } }, // SQUARE NA
            { '\u3382', new char[][]           { new char[] { 'μ','A' } } }, // SQUARE MU A
            { '\u3383', new char[][]           { new char[] { 'm','A' } } }, // SQUARE MA
            { '\u3384', new char[][]           { new char[] { 'k','A' } } }, // SQUARE KA
            { '\u3385', new char[][]           { new char[] { 'K','B' } } }, // SQUARE KB
            { '\u3386', new char[][]           { new char[] { 'M','B' } } }, // SQUARE MB
            { '\u3387', new char[][]           { new char[] { 'G','B' } } }, // SQUARE GB
            { '\u3388', new char[][]           { new char[] { 'c','a','l' } } }, // SQUARE CAL
            { '\u3389', new char[][]           { new char[] { 'k','c','a','l' } } }, // SQUARE KCAL
            { '\u338a', new char[][]           { new char[] { 'p','F' } } }, // SQUARE PF
            { '\u338b', new char[][]           { new char[] { 'n','F' } } }, // SQUARE NF
            { '\u338c', new char[][]           { new char[] { 'μ','F' } } }, // SQUARE MU F
            { '\u338d', new char[][]           { new char[] { 'μ','g' } } }, // SQUARE MU G
            { '\u338e', new char[][]           { new char[] { 'm','g' } } }, // SQUARE MG
            { '\u338f', new char[][]           { new char[] { 'k','g' } } }, // SQUARE KG
            { '\u3390', new char[][]           { new char[] { 'H','z' } } }, // SQUARE HZ
            { '\u3391', new char[][]           { new char[] { 'k','H','z' } } }, // SQUARE KHZ
            { '\u3392', new char[][]           { new char[] { 'M','H','z' } } }, // SQUARE MHZ
            { '\u3393', new char[][]           { new char[] { 'G','H','z' } } }, // SQUARE GHZ
            { '\u3394', new char[][]           { new char[] { 'T','H','z' } } }, // SQUARE THZ
            { '\u3395', new char[][]           { new char[] { 'μ','ℓ' }, new char[] { 'μ','l' } } }, // SQUARE MU L
            { '\u3396', new char[][]           { new char[] { 'm','ℓ' }, new char[] { 'm','l' } } }, // SQUARE ML
            { '\u3397', new char[][]           { new char[] { 'd','ℓ' }, new char[] { 'd','l' } } }, // SQUARE DL
            { '\u3398', new char[][]           { new char[] { 'k','ℓ' }, new char[] { 'k','l' } } }, // SQUARE KL
            { '\u3399', new char[][]           { new char[] { 'f','m' } } }, // SQUARE FM
            { '\u339a', new char[][]           { new char[] { 'n','m' } } }, // SQUARE NM
            { '\u339b', new char[][]           { new char[] { 'μ','m' } } }, // SQUARE MU M
            { '\u339c', new char[][]           { new char[] { 'm','m' } } }, // SQUARE MM
            { '\u339d', new char[][]           { new char[] { 'c','m' } } }, // SQUARE CM
            { '\u339e', new char[][]           { new char[] { 'k','m' } } }, // SQUARE KM
            { '\u339f', new char[][]           { new char[] { 'm','m','²' }, new char[] { 'm','m','2' } } }, // SQUARE MM SQUARED
            { '\u33a0', new char[][]           { new char[] { 'c','m','²' }, new char[] { 'c','m','2' } } }, // SQUARE CM SQUARED
            { '\u33a1', new char[][]           { new char[] { 'm','²' }, new char[] { 'm','2' } } }, // SQUARE M SQUARED
            { '\u33a2', new char[][]           { new char[] { 'k','m','²' }, new char[] { 'k','m','2' } } }, // SQUARE KM SQUARED
            { '\u33a3', new char[][]           { new char[] { 'm','m','³' }, new char[] { 'm','m','3' } } }, // SQUARE MM CUBED
            { '\u33a4', new char[][]           { new char[] { 'c','m','³' }, new char[] { 'c','m','3' } } }, // SQUARE CM CUBED
            { '\u33a5', new char[][]           { new char[] { 'm','³' }, new char[] { 'm','3' } } }, // SQUARE M CUBED
            { '\u33a6', new char[][]           { new char[] { 'k','m','³' }, new char[] { 'k','m','3' } } }, // SQUARE KM CUBED
            { '\u33a7', new char[][]           { new char[] { 'm','/','s' } } }, // SQUARE M OVER S
            { '\u33a8', new char[][]           { new char[] { 'm','/','s','²' }, new char[] { 'm','/','s','2' } } }, // SQUARE M OVER S SQUARED
            { '\u33a9', new char[][]           { new char[] { 'P','a' } } }, // SQUARE PA
            { '\u33aa', new char[][]           { new char[] { 'k','P','a' } } }, // SQUARE KPA
            { '\u33ab', new char[][]           { new char[] { 'M','P','a' } } }, // SQUARE MPA
            { '\u33ac', new char[][]           { new char[] { 'G','P','a' } } }, // SQUARE GPA
            { '\u33ad', new char[][]           { new char[] { 'r','a','d' } } }, // SQUARE RAD
            { '\u33ae', new char[][]           { new char[] { 'r','a','d','/','s' } } }, // SQUARE RAD OVER S
            { '\u33af', new char[][]           { new char[] { 'r','a','d','/','s','²' }, new char[] { 'r','a','d','/','s','2' } } }, // SQUARE RAD OVER S SQUARED
            { '\u33b0', new char[][]           { new char[] { 'p','s' } } }, // SQUARE PS
            { '\u33b1', new char[][]           { new char[] { 'n','s' } } }, // SQUARE NS
            { '\u33b2', new char[][]           { new char[] { 'μ','s' } } }, // SQUARE MU S
            { '\u33b3', new char[][]           { new char[] { 'm','s' } } }, // SQUARE MS
            { '\u33b4', new char[][]           { new char[] { 'p','V' } } }, // SQUARE PV
            { '\u33b5', new char[][]           { new char[] { 'n','V' } } }, // SQUARE NV
            { '\u33b6', new char[][]           { new char[] { 'μ','V' } } }, // SQUARE MU V
            { '\u33b7', new char[][]           { new char[] { 'm','V' } } }, // SQUARE MV
            { '\u33b8', new char[][]           { new char[] { 'k','V' } } }, // SQUARE KV
            { '\u33b9', new char[][]           { new char[] { 'M','V' } } }, // SQUARE MV MEGA
            { '\u33ba', new char[][]           { new char[] { 'p','W' } } }, // SQUARE PW
            { '\u33bb', new char[][]           { new char[] { 'n','W' } } }, // SQUARE NW
            { '\u33bc', new char[][]           { new char[] { 'μ','W' } } }, // SQUARE MU W
            { '\u33bd', new char[][]           { new char[] { 'm','W' } } }, // SQUARE MW
            { '\u33be', new char[][]           { new char[] { 'k','W' } } }, // SQUARE KW
            { '\u33bf', new char[][]           { new char[] { 'M','W' } } }, // SQUARE MW MEGA
            { '\u33c0', new char[][]           { new char[] { 'k','Ω' } } }, // SQUARE K OHM
            { '\u33c1', new char[][]           { new char[] { 'M','Ω' } } }, // SQUARE M OHM
            { '\u33c2', new char[][]           { new char[] { 'a','.','m','.' } } }, // SQUARE AM
            { '\u33c3', new char[][]           { new char[] { 'B','q' } } }, // SQUARE BQ
            { '\u33c4', new char[][]           { new char[] { 'c','c' } } }, // SQUARE CC CUBIC CENTIMETER
            { '\u33c5', new char[][]           { new char[] { 'c','d' } } }, // SQUARE CD CANDELA
            { '\u33c6', new char[][]           { new char[] { 'C','/','k','g' } } }, // SQUARE C OVER KG
            { '\u33c7', new char[][]           { new char[] { 'C','o','.' } } }, // SQUARE CO
            { '\u33c8', new char[][]           { new char[] { 'd','B' } } }, // SQUARE DB
            { '\u33c9', new char[][]           { new char[] { 'G','y' } } }, // SQUARE GY
            { '\u33ca', new char[][]           { new char[] { 'h','a' } } }, // SQUARE HA
            { '\u33cb', new char[][]           { new char[] { 'H','P' } } }, // SQUARE HP
            { '\u33cc', new char[][]           { new char[] { 'i','n' } } }, // SQUARE IN
            { '\u33cd', new char[][]           { new char[] { 'K','K' } } }, // SQUARE KK
            { '\u33ce', new char[][]           { new char[] { 'K','M' } } }, // SQUARE KM CAPITAL
            { '\u33cf', new char[][]           { new char[] { 'k','t' } } }, // SQUARE KT
            { '\u33d0', new char[][]           { new char[] { 'l','m' } } }, // SQUARE LM
            { '\u33d1', new char[][]           { new char[] { 'l','n' } } }, // SQUARE LN
            { '\u33d2', new char[][]           { new char[] { 'l','o','g' } } }, // SQUARE LOG
            { '\u33d3', new char[][]           { new char[] { 'l','x' } } }, // SQUARE LX
            { '\u33d4', new char[][]           { new char[] { 'm','b' } } }, // SQUARE MB SMALL
            { '\u33d5', new char[][]           { new char[] { 'm','i','l' } } }, // SQUARE MIL
            { '\u33d6', new char[][]           { new char[] { 'm','o','l' } } }, // SQUARE MOL
            { '\u33d7', new char[][]           { new char[] { 'P','H' } } }, // SQUARE PH
            { '\u33d8', new char[][]           { new char[] { 'p','.','m','.' } } }, // SQUARE PM
            { '\u33d9', new char[][]           { new char[] { 'P','P','M' } } }, // SQUARE PPM
            { '\u33da', new char[][]           { new char[] { 'P','R' } } }, // SQUARE PR
            { '\u33db', new char[][]           { new char[] { 's','r' } } }, // SQUARE SR
            { '\u33dc', new char[][]           { new char[] { 'S','v' } } }, // SQUARE SV
            { '\u33dd', new char[][]           { new char[] { 'W','b' } } }, // SQUARE WB
            { '\u33de', new char[][]           { new char[] { 'V','/','m' } } }, // SQUARE V OVER M
            { '\u33df', new char[][]           { new char[] { 'A','/','m' } } }, // SQUARE A OVER M
            { '\ufe13', new char[][]           { new char[] { ':' } } }, // presentation form for vertical colon
            { '\ufe14', new char[][]           { new char[] { ';' } } }, // presentation form for vertical semicolon
            { '\ufe15', new char[][]           { new char[] { '!' } } }, // presentation form for vertical exclamation mark
            { '\ufe16', new char[][]           { new char[] { '?' } } }, // presentation form for vertical question mark
            { '\ufe19', new char[][]           { new char[] { '.', '.', '.' } } }, // presentation form for vertical three dot leader
            { '\ufe50', new char[][]           { new char[] { ',' } } }, // SMALL COMMA
            { '\ufe51', new char[][]           { new char[] { ',' } } }, // SMALL IDEOGRAPHIC COMMA
            { '\ufe52', new char[][]           { new char[] { '.' } } }, // SMALL FULL STOP
            { '\ufe54', new char[][]           { new char[] { ';' } } }, // SMALL SEMICOLON
            { '\ufe55', new char[][]           { new char[] { ':' } } }, // SMALL COLON
            { '\ufe56', new char[][]           { new char[] { '?' } } }, // SMALL QUESTION MARK
            { '\ufe57', new char[][]           { new char[] { '!' } } }, // SMALL EXCLAMATION MARK
            { '\ufe58', new char[][]           { new char[] { '-' } } }, // SMALL EM DASH
            { '\ufe59', new char[][]           { new char[] { '(' } } }, // SMALL LEFT PARENTHESIS
            { '\ufe5a', new char[][]           { new char[] { ')' } } }, // SMALL RIGHT PARENTHESIS
            { '\ufe5b', new char[][]           { new char[] { '{' } } }, // SMALL LEFT CURLY BRACKET
            { '\ufe5c', new char[][]           { new char[] { '}' } } }, // SMALL RIGHT CURLY BRACKET
            { '\ufe5d', new char[][]           { new char[] { '(' } } }, // SMALL LEFT TORTOISE SHELL BRACKET
            { '\ufe5e', new char[][]           { new char[] { ')' } } }, // SMALL RIGHT TORTOISE SHELL BRACKET
            { '\ufe5f', new char[][]           { new char[] { '#' } } }, // SMALL NUMBER SIGN
            { '\ufe60', new char[][]           { new char[] { '&' } } }, // SMALL AMPERSAND
            { '\ufe61', new char[][]           { new char[] { '*' } } }, // SMALL ASTERISK
            { '\ufe62', new char[][]           { new char[] { '+' } } }, // SMALL PLUS SIGN
            { '\ufe63', new char[][]           { new char[] { '-' } } }, // SMALL HYPHEN-MINUS
            { '\ufe64', new char[][]           { new char[] { '<' } } }, // SMALL LESS-THAN SIGN
            { '\ufe65', new char[][]           { new char[] { '>' } } }, // SMALL GREATER-THAN SIGN
            { '\ufe66', new char[][]           { new char[] { '=' } } }, // SMALL EQUALS SIGN
            { '\ufe68', new char[][]           { new char[] { '\\' } } }, // SMALL REVERSE SOLIDUS
            { '\ufe69', new char[][]           { new char[] { '$' } } }, // SMALL DOLLAR SIGN
            { '\ufe6a', new char[][]           { new char[] { '%' } } }, // SMALL PERCENT SIGN
            { '\ufe6b', new char[][]           { new char[] { '@' } } }, // SMALL COMMERCIAL AT
            { '\uff01', new char[][]           { new char[] { '!' } } }, // FULLWIDTH EXCLAMATION MARK
            { '\uff02', new char[][]           { new char[] { '"' } } }, // FULLWIDTH QUOTATION MARK
            { '\uff03', new char[][]           { new char[] { '#' } } }, // FULLWIDTH NUMBER SIGN
            { '\uff04', new char[][]           { new char[] { '$' } } }, // FULLWIDTH DOLLAR SIGN
            { '\uff05', new char[][]           { new char[] { '%' } } }, // FULLWIDTH PERCENT SIGN
            { '\uff06', new char[][]           { new char[] { '&' } } }, // FULLWIDTH AMPERSAND
            { '\uff07', new char[][]           { new char[] { '\'' } } }, // FULLWIDTH APOSTROPHE
            { '\uff08', new char[][]           { new char[] { '(' } } }, // FULLWIDTH LEFT PARENTHESIS
            { '\uff09', new char[][]           { new char[] { ')' } } }, // FULLWIDTH RIGHT PARENTHESIS
            { '\uff0a', new char[][]           { new char[] { '*' } } }, // FULLWIDTH ASTERISK
            { '\uff0b', new char[][]           { new char[] { '+' } } }, // FULLWIDTH PLUS SIGN
            { '\uff0c', new char[][]           { new char[] { ',', } } }, // FULLWIDTH COMMA
            { '\uff0d', new char[][]           { new char[] { '-' } } }, // FULLWIDTH HYPHEN-MINUS
            { '\uff0e', new char[][]           { new char[] { '.' } } }, // FULLWIDTH FULL STOP
            { '\uff0f', new char[][]           { new char[] { '/' } } }, // FULLWIDTH SOLIDUS
            { '\uff10', new char[][]           { new char[] { '0' } } }, // FULLWIDTH DIGIT ZERO
            { '\uff11', new char[][]           { new char[] { '1' } } }, // FULLWIDTH DIGIT ONE
            { '\uff12', new char[][]           { new char[] { '2' } } }, // FULLWIDTH DIGIT TWO
            { '\uff13', new char[][]           { new char[] { '3' } } }, // FULLWIDTH DIGIT THREE
            { '\uff14', new char[][]           { new char[] { '4' } } }, // FULLWIDTH DIGIT FOUR
            { '\uff15', new char[][]           { new char[] { '5' } } }, // FULLWIDTH DIGIT FIVE
            { '\uff16', new char[][]           { new char[] { '6' } } }, // FULLWIDTH DIGIT SIX
            { '\uff17', new char[][]           { new char[] { '7' } } }, // FULLWIDTH DIGIT SEVEN
            { '\uff18', new char[][]           { new char[] { '8' } } }, // FULLWIDTH DIGIT EIGHT
            { '\uff19', new char[][]           { new char[] { '9' } } }, // FULLWIDTH DIGIT NINE
            { '\uff1a', new char[][]           { new char[] { ':' } } }, // FULLWIDTH COLON
            { '\uff1b', new char[][]           { new char[] { ';' } } }, // FULLWIDTH SEMICOLON
            { '\uff1c', new char[][]           { new char[] { '<' } } }, // FULLWIDTH LESS-THAN SIGN
            { '\uff1d', new char[][]           { new char[] { '=' } } }, // FULLWIDTH EQUALS SIGN
            { '\uff1e', new char[][]           { new char[] { '>' } } }, // FULLWIDTH GREATER-THAN SIGN
            { '\uff1f', new char[][]           { new char[] { '?' } } }, // FULLWIDTH QUESTION MARK
            { '\uff20', new char[][]           { new char[] { '@', } } }, // FULLWIDTH COMMERCIAL AT
            { '\uff21', new char[][]           { new char[] { 'A' } } }, // FULLWIDTH LATIN CAPITAL LETTER A
            { '\uff22', new char[][]           { new char[] { 'B' } } }, // FULLWIDTH LATIN CAPITAL LETTER B
            { '\uff23', new char[][]           { new char[] { 'C' } } }, // FULLWIDTH LATIN CAPITAL LETTER C
            { '\uff24', new char[][]           { new char[] { 'D' } } }, // FULLWIDTH LATIN CAPITAL LETTER D
            { '\uff25', new char[][]           { new char[] { 'E' } } }, // FULLWIDTH LATIN CAPITAL LETTER E
            { '\uff26', new char[][]           { new char[] { 'F' } } }, // FULLWIDTH LATIN CAPITAL LETTER F
            { '\uff27', new char[][]           { new char[] { 'G' } } }, // FULLWIDTH LATIN CAPITAL LETTER G
            { '\uff28', new char[][]           { new char[] { 'H' } } }, // FULLWIDTH LATIN CAPITAL LETTER H
            { '\uff29', new char[][]           { new char[] { 'I' } } }, // FULLWIDTH LATIN CAPITAL LETTER I
            { '\uff2a', new char[][]           { new char[] { 'J' } } }, // FULLWIDTH LATIN CAPITAL LETTER J
            { '\uff2b', new char[][]           { new char[] { 'K' } } }, // FULLWIDTH LATIN CAPITAL LETTER K
            { '\uff2c', new char[][]           { new char[] { 'L' } } }, // FULLWIDTH LATIN CAPITAL LETTER L
            { '\uff2d', new char[][]           { new char[] { 'M' } } }, // FULLWIDTH LATIN CAPITAL LETTER M
            { '\uff2e', new char[][]           { new char[] { 'N' } } }, // FULLWIDTH LATIN CAPITAL LETTER N
            { '\uff2f', new char[][]           { new char[] { 'O' } } }, // FULLWIDTH LATIN CAPITAL LETTER O
            { '\uff30', new char[][]           { new char[] { 'P' } } }, // FULLWIDTH LATIN CAPITAL LETTER P
            { '\uff31', new char[][]           { new char[] { 'Q' } } }, // FULLWIDTH LATIN CAPITAL LETTER Q
            { '\uff32', new char[][]           { new char[] { 'R' } } }, // FULLWIDTH LATIN CAPITAL LETTER R
            { '\uff33', new char[][]           { new char[] { 'S' } } }, // FULLWIDTH LATIN CAPITAL LETTER S
            { '\uff34', new char[][]           { new char[] { 'T' } } }, // FULLWIDTH LATIN CAPITAL LETTER T
            { '\uff35', new char[][]           { new char[] { 'U' } } }, // FULLWIDTH LATIN CAPITAL LETTER U
            { '\uff36', new char[][]           { new char[] { 'V' } } }, // FULLWIDTH LATIN CAPITAL LETTER V
            { '\uff37', new char[][]           { new char[] { 'W' } } }, // FULLWIDTH LATIN CAPITAL LETTER W
            { '\uff38', new char[][]           { new char[] { 'X' } } }, // FULLWIDTH LATIN CAPITAL LETTER X
            { '\uff39', new char[][]           { new char[] { 'Y' } } }, // FULLWIDTH LATIN CAPITAL LETTER Y
            { '\uff3a', new char[][]           { new char[] { 'Z' } } }, // FULLWIDTH LATIN CAPITAL LETTER Z
            { '\uff3b', new char[][]           { new char[] { '[' } } }, // FULLWIDTH LEFT SQUARE BRACKET
            { '\uff3c', new char[][]           { new char[] { '\\' } } }, // FULLWIDTH REVERSE SOLIDUS
            { '\uff3d', new char[][]           { new char[] { ']' } } }, // FULLWIDTH RIGHT SQUARE BRACKET
            { '\uff41', new char[][]           { new char[] { 'a' } } }, // FULLWIDTH LATIN SMALL LETTER A
            { '\uff42', new char[][]           { new char[] { 'b' } } }, // FULLWIDTH LATIN SMALL LETTER B
            { '\uff43', new char[][]           { new char[] { 'c' } } }, // FULLWIDTH LATIN SMALL LETTER C
            { '\uff44', new char[][]           { new char[] { 'd' } } }, // FULLWIDTH LATIN SMALL LETTER D
            { '\uff45', new char[][]           { new char[] { 'e' } } }, // FULLWIDTH LATIN SMALL LETTER E
            { '\uff46', new char[][]           { new char[] { 'f' } } }, // FULLWIDTH LATIN SMALL LETTER F
            { '\uff47', new char[][]           { new char[] { 'g' } } }, // FULLWIDTH LATIN SMALL LETTER G
            { '\uff48', new char[][]           { new char[] { 'h' } } }, // FULLWIDTH LATIN SMALL LETTER H
            { '\uff49', new char[][]           { new char[] { 'i' } } }, // FULLWIDTH LATIN SMALL LETTER I
            { '\uff4a', new char[][]           { new char[] { 'j' } } }, // FULLWIDTH LATIN SMALL LETTER J
            { '\uff4b', new char[][]           { new char[] { 'k' } } }, // FULLWIDTH LATIN SMALL LETTER K
            { '\uff4c', new char[][]           { new char[] { 'l' } } }, // FULLWIDTH LATIN SMALL LETTER L
            { '\uff4d', new char[][]           { new char[] { 'm' } } }, // FULLWIDTH LATIN SMALL LETTER M
            { '\uff4e', new char[][]           { new char[] { 'n' } } }, // FULLWIDTH LATIN SMALL LETTER N
            { '\uff4f', new char[][]           { new char[] { 'o' } } }, // FULLWIDTH LATIN SMALL LETTER O
            { '\uff50', new char[][]           { new char[] { 'p' } } }, // FULLWIDTH LATIN SMALL LETTER P
            { '\uff51', new char[][]           { new char[] { 'q' } } }, // FULLWIDTH LATIN SMALL LETTER Q
            { '\uff52', new char[][]           { new char[] { 'r' } } }, // FULLWIDTH LATIN SMALL LETTER R
            { '\uff53', new char[][]           { new char[] { 's' } } }, // FULLWIDTH LATIN SMALL LETTER S
            { '\uff54', new char[][]           { new char[] { 't' } } }, // FULLWIDTH LATIN SMALL LETTER T
            { '\uff55', new char[][]           { new char[] { 'u' } } }, // FULLWIDTH LATIN SMALL LETTER U
            { '\uff56', new char[][]           { new char[] { 'v' } } }, // FULLWIDTH LATIN SMALL LETTER V
            { '\uff57', new char[][]           { new char[] { 'w' } } }, // FULLWIDTH LATIN SMALL LETTER W
            { '\uff58', new char[][]           { new char[] { 'x' } } }, // FULLWIDTH LATIN SMALL LETTER X
            { '\uff59', new char[][]           { new char[] { 'y' } } }, // FULLWIDTH LATIN SMALL LETTER Y
            { '\uff5a', new char[][]           { new char[] { 'z' } } }, // FULLWIDTH LATIN SMALL LETTER Z
            { '\uff5b', new char[][]           { new char[] { '{' } } }, // FULLWIDTH LEFT CURLY BRACKET
            { '\uff5d', new char[][]           { new char[] { '}' } } }, // FULLWIDTH RIGHT CURLY BRACKET
            { '\uff5e', new char[][]           { new char[] { '~' } } }, // FULLWIDTH TILDE
            { '\uffe0', new char[][]           { new char[] { '¢' } } }, // FULLWIDTH CENT SIGN
            { '\uffe1', new char[][]           { new char[] { '£' } } }, // FULLWIDTH POUND SIGN
            { '\uffe5', new char[][]           { new char[] { '¥' } } }  // FULLWIDTH YEN SIGN
        };
    }
}
