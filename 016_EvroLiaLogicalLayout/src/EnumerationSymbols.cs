/*
 * Provides the regular-expression pieces and value conversions for list-item markers: Arabic
 * numbers, upper- and lower-case Roman numerals and letters, each bare or with a dot, a closing
 * bracket or surrounding brackets, plus symbol markers such as bullets and hyphens. Every pattern
 * field names its capture group after an EnumerationType member, so the group name in a match
 * corresponds to a type value that the public methods accept. TypeToNumber reduces a type to its
 * base form, strips the decoration from the text and parses what remains. GetOrder compares two
 * types after the same reduction. The only shared state is the static pattern strings and the two
 * numeral tables, all built when the type is initialised.
 */
using System;
using System.Collections.Generic;

namespace EvroLia.LogicalLayout
{
    public static class EnumerationSymbols
    {
        # region public methods
        /// <summary>
        /// Collapses each decorated form onto its base member through grouped switch cases; for
        /// example, ANRB and AN2RB both give AN. Base members and the symbol types B, MP, TB, GT
        /// and H fall to the default and come back unchanged, so applying the method to its own
        /// result returns the same value.
        /// </summary>
        public static EnumerationSymbols.EnumerationType ConvertToBaseType(
                EnumerationSymbols.EnumerationType type
            )
        {
            // The initial H is never returned as such, because every case and the default assign
            // convertedType.
            EnumerationSymbols.EnumerationType convertedType =
                    EnumerationSymbols.EnumerationType.H;
            switch (type)
            {
                case EnumerationSymbols.EnumerationType.AND:
                case EnumerationSymbols.EnumerationType.ANRB:
                case EnumerationSymbols.EnumerationType.AN2RB:
                { convertedType = EnumerationSymbols.EnumerationType.AN; } break;
                case EnumerationSymbols.EnumerationType.RND:
                case EnumerationSymbols.EnumerationType.RNRB:
                case EnumerationSymbols.EnumerationType.RN2RB:
                { convertedType = EnumerationSymbols.EnumerationType.RN; } break;
                case EnumerationSymbols.EnumerationType.SRND:
                case EnumerationSymbols.EnumerationType.SRNRB:
                case EnumerationSymbols.EnumerationType.SRN2RB:
                { convertedType = EnumerationSymbols.EnumerationType.SRN; } break;
                case EnumerationSymbols.EnumerationType.UD:
                case EnumerationSymbols.EnumerationType.URB:
                case EnumerationSymbols.EnumerationType.U2RB:
                { convertedType = EnumerationSymbols.EnumerationType.U; } break;
                case EnumerationSymbols.EnumerationType.LD:
                case EnumerationSymbols.EnumerationType.LRB:
                case EnumerationSymbols.EnumerationType.L2RB:
                { convertedType = EnumerationSymbols.EnumerationType.L; } break;
                default:
                { convertedType = type; } break;
            }

            return convertedType;
        }

        /// <summary>
        /// Strips the decoration from marker text according to the type. Dot and single-bracket
        /// forms lose their last character, and two-bracket forms lose their first and last
        /// characters. All other types get the text back as given. The removed characters are not
        /// checked, so the text must already have matched the type's pattern.
        /// </summary>
        public static string ConvertToBaseType(EnumerationSymbols.EnumerationType extendedType,
                string extendedString
            )
        {
            string normalString = extendedString;

            // Any failure inside the switch is rethrown as a bare FormatException and the original
            // exception is dropped. Such failures include null text for a decorated type, empty
            // text, or one character for a two-bracket type, where Substring(1, -1) is out of
            // range.
            try
            {
                switch (extendedType)
                {
                    case EnumerationSymbols.EnumerationType.AND:
                    case EnumerationSymbols.EnumerationType.ANRB:
                    case EnumerationSymbols.EnumerationType.RND:
                    case EnumerationSymbols.EnumerationType.RNRB:
                    case EnumerationSymbols.EnumerationType.SRND:
                    case EnumerationSymbols.EnumerationType.SRNRB:
                    case EnumerationSymbols.EnumerationType.UD:
                    case EnumerationSymbols.EnumerationType.URB:
                    case EnumerationSymbols.EnumerationType.LD:
                    case EnumerationSymbols.EnumerationType.LRB:
                    {
                        // Example: AND with "12." gives "12", and RNRB with "IV)" gives "IV".
                        normalString = extendedString.Substring(0,
                                extendedString.Length - 1
                            );
                    }
                    break;
                    case EnumerationSymbols.EnumerationType.AN2RB:
                    case EnumerationSymbols.EnumerationType.RN2RB:
                    case EnumerationSymbols.EnumerationType.SRN2RB:
                    case EnumerationSymbols.EnumerationType.U2RB:
                    case EnumerationSymbols.EnumerationType.L2RB:
                    {
                        // Length - 2 keeps everything between the outer characters: SRN2RB with
                        // "(iv)" gives Substring(1, 2) = "iv".
                        normalString = extendedString.Substring(1,
                                extendedString.Length - 2
                            );
                    }
                    break;
                }
            }
            catch (Exception)
            {
                throw new FormatException();
            }

            // Rejects text that was only decoration, such as "." or "()". It also rejects empty
            // text for undecorated types, so even symbol types throw FormatException on empty
            // text. Null text for an undecorated type passes through this check and is returned as
            // null.
            if (normalString == "")
                throw new FormatException();

            return normalString;
        }

        /// <summary>
        /// Compares two marker types after reducing both to their base, so decoration is ignored
        /// and AND against AN2RB is Equivalent. Pairs not listed in the nested switches, and any
        /// pair of two differing symbol types, give Unknown.
        /// </summary>
        public static EnumerationSymbols.EnumerationTypeOrder GetOrder(
                EnumerationSymbols.EnumerationType type1,
                EnumerationSymbols.EnumerationType type2
            )
        {
            EnumerationSymbols.EnumerationTypeOrder order =
                    EnumerationSymbols.EnumerationTypeOrder.Unknown;

            EnumerationSymbols.EnumerationType convertedType1 = ConvertToBaseType(type1);
            EnumerationSymbols.EnumerationType convertedType2 = ConvertToBaseType(type2);

            if (convertedType1 == convertedType2)
            {
                order = EnumerationSymbols.EnumerationTypeOrder.Equivalent;
            }
            else
            {
                // The relation is a fixed table, not derived from enum values: RN precedes AN, SRN
                // and L; AN precedes SRN and L; U precedes SRN and L; L precedes SRN. No entry
                // relates U to AN or RN, so those pairs stay Unknown in either argument order.
                switch (convertedType1)
                {
                    case EnumerationSymbols.EnumerationType.RN:
                    {
                        // The inner switches have no default, so an unlisted second type leaves
                        // order at Unknown.
                        switch (convertedType2)
                        {
                            case EnumerationSymbols.EnumerationType.AN:
                            case EnumerationSymbols.EnumerationType.SRN:
                            case EnumerationSymbols.EnumerationType.L:
                            { order = EnumerationSymbols.EnumerationTypeOrder.Precedes; }
                                break;
                        }
                    }
                    break;
                    case EnumerationSymbols.EnumerationType.AN:
                    {
                        switch (convertedType2)
                        {
                            case EnumerationSymbols.EnumerationType.RN:
                            {
                                order = EnumerationSymbols.EnumerationTypeOrder.Succeeds;
                            }
                            break;
                            case EnumerationSymbols.EnumerationType.SRN:
                            case EnumerationSymbols.EnumerationType.L:
                            {
                                order = EnumerationSymbols.EnumerationTypeOrder.Precedes;
                            }
                            break;
                        }
                    }
                    break;
                    case EnumerationSymbols.EnumerationType.L:
                    {
                        switch (convertedType2)
                        {
                            case EnumerationSymbols.EnumerationType.AN:
                            case EnumerationSymbols.EnumerationType.RN:
                            case EnumerationSymbols.EnumerationType.U:
                            {
                                order = EnumerationSymbols.EnumerationTypeOrder.Succeeds;
                            }
                            break;
                            case EnumerationSymbols.EnumerationType.SRN:
                            {
                                order = EnumerationSymbols.EnumerationTypeOrder.Precedes;
                            }
                            break;
                        }
                    }
                    break;
                    case EnumerationSymbols.EnumerationType.SRN:
                    {
                        switch (convertedType2)
                        {
                            case EnumerationSymbols.EnumerationType.AN:
                            case EnumerationSymbols.EnumerationType.RN:
                            case EnumerationSymbols.EnumerationType.U:
                            case EnumerationSymbols.EnumerationType.L:
                            {
                                order = EnumerationSymbols.EnumerationTypeOrder.Succeeds;
                            }
                            break;
                        }
                    }
                    break;
                    case EnumerationSymbols.EnumerationType.U:
                    {
                        if ((convertedType2 == EnumerationSymbols.EnumerationType.SRN)
                                || (convertedType2 == EnumerationSymbols.EnumerationType.L)
                            )
                        {
                            order = EnumerationSymbols.EnumerationTypeOrder.Precedes;
                        }
                    }
                    break;
                }
            }

            return order;
        }

        /// <summary>
        /// Turns a marker's type and matched text into its ordinal value: the base type picks the
        /// parser, and the decoration-free text is what gets parsed. For example, (URB, "C)") gives
        /// base U and text "C", which yields 3, and (RN2RB, "(XIV)") gives RN and "XIV", which
        /// yields 14. Parser exceptions propagate to the caller.
        /// </summary>
        public static int TypeToNumber(EnumerationSymbols.EnumerationType type,
                string text
            )
        {
            int number = 0;

            EnumerationSymbols.EnumerationType convertedType = ConvertToBaseType(type);
            // This call throws FormatException before any parsing when the text is empty or is
            // only decoration, whatever the type.
            string convertedText = ConvertToBaseType(type, text);

            switch (convertedType)
            {
                case EnumerationSymbols.EnumerationType.AN:
                {
                    number = ArabicNumberStringToNumber(convertedText);
                }
                break;
                case EnumerationSymbols.EnumerationType.RN:
                {
                    number = RomanNumberStringToNumber(convertedText);
                }
                break;
                case EnumerationSymbols.EnumerationType.SRN:
                {
                    number = SmallRomanNumberStringToNumber(convertedText);
                }
                break;
                case EnumerationSymbols.EnumerationType.L:
                {
                    number = LowerCaseAlphaStringToNumber(convertedText);
                }
                break;
                case EnumerationSymbols.EnumerationType.U:
                {
                    number = UpperCaseAlphaStringToNumber(convertedText);
                }
                break;
                // Symbol markers carry no value and give 0. GT has no case at all and also returns
                // the 0 set at the start.
                case EnumerationSymbols.EnumerationType.B:
                case EnumerationSymbols.EnumerationType.MP:
                case EnumerationSymbols.EnumerationType.TB:
                case EnumerationSymbols.EnumerationType.H:
                {
                    number = 0;
                }
                break;
            }

            return number;
        }
        # endregion

        # region private methods
        /// <summary>
        /// Convert.ToInt32 throws FormatException for non-numeric text and OverflowException beyond
        /// the Int32 range. Text that matched ArabicNumber has one or two digits, so the result is
        /// 0 to 99.
        /// </summary>
        private static int ArabicNumberStringToNumber(string text)
        {
            int number = Convert.ToInt32(text);

            return number;
        }

        /// <summary>
        /// Sums the table values found in the text. For each entry, it repeatedly finds the first
        /// occurrence of the key, adds the value and cuts that occurrence out. It moves to the next
        /// entry when the key is gone and stops once nothing is left. Taking entries in their
        /// listed order, "XIV" matches nothing until X (10, leaving "IV"), then IV (4, leaving ""),
        /// so 14. "XIX" matches IX first (9, leaving "X"), then X (10), so 19.
        /// </summary>
        private static int RomanNumberStringToNumber(string text)
        {
            int number = 0;

            string stringToConvert = text;

            foreach (KeyValuePair<string, int> element in RomanNumbers)
            {
                int indexOfLetters = 0;

                do
                {
                    indexOfLetters = stringToConvert.IndexOf(element.Key);
                    if (indexOfLetters != -1)
                    {
                        number += element.Value;

                        string beginnningString = "";
                        string endString = "";

                        if (indexOfLetters > 0)
                        {
                            beginnningString = stringToConvert.Substring(0,
                                    indexOfLetters
                                );
                        }
                        if ((indexOfLetters + element.Key.Length) <
                                stringToConvert.Length
                            )
                        {
                            endString = stringToConvert.Substring(
                                    indexOfLetters + element.Key.Length
                                );
                        }

                        // Joining the parts around the removed key makes the letters on either
                        // side adjacent, so later keys can match across the cut.
                        stringToConvert = beginnningString + endString;
                    }
                } while ((indexOfLetters != -1)
                        && (stringToConvert.Length != 0)
                    );

                // Leaving early only skips entries that have nothing left to match.
                if (stringToConvert.Length == 0)
                    break;
            }

            // Characters that match no key are left over rather than rejected. Only a total of
            // zero, as for text with no Roman letter at all, raises FormatException.
            if (number == 0)
            {
                throw new FormatException();
            }

            return number;
        }

        /// <summary>
        /// Uses the same remove-and-sum algorithm as RomanNumberStringToNumber but with the
        /// lower-case table, so "xiv" gives 14 and upper-case letters are simply left over.
        /// </summary>
        private static int SmallRomanNumberStringToNumber(string text)
        {
            int number = 0;

            string stringToConvert = text;

            foreach (KeyValuePair<string, int> element in SmallRomanNumbers)
            {
                int indexOfLetters = 0;

                do
                {
                    indexOfLetters = stringToConvert.IndexOf(element.Key);
                    if (indexOfLetters != -1)
                    {
                        number += element.Value;

                        string beginnningString = "";
                        string endString = "";

                        if (indexOfLetters > 0)
                        {
                            beginnningString = stringToConvert.Substring(0,
                                    indexOfLetters
                                );
                        }
                        if ((indexOfLetters + element.Key.Length) <
                                stringToConvert.Length
                            )
                        {
                            endString = stringToConvert.Substring(
                                    indexOfLetters + element.Key.Length
                                );
                        }

                        stringToConvert = beginnningString + endString;
                    }
                } while ((indexOfLetters != -1)
                        && (stringToConvert.Length != 0)
                    );

                if (stringToConvert.Length == 0)
                    break;
            }

            if (number == 0)
            {
                throw new FormatException();
            }

            return number;
        }

        /// <summary>
        /// Maps 'a' to 1 through 'z' to 26 by offset; for example, 'c' - 'a' + 1 = 3. Any other
        /// character, upper case included, throws FormatException.
        /// </summary>
        private static int LowerCaseAlphaToNumber(char letter)
        {
            int number = 0;

            if ((letter < 'a') || (letter > 'z'))
            {
                throw new FormatException();
            }

            number = (letter - 'a') + 1;

            return number;
        }

        /// <summary>
        /// Convert.ToChar requires exactly one character, so text such as "ab" throws
        /// FormatException before the range check is reached.
        /// </summary>
        private static int LowerCaseAlphaStringToNumber(string text)
        {
            int number = 0;

            number = LowerCaseAlphaToNumber(Convert.ToChar(text));

            return number;
        }

        /// <summary>
        /// Works like the lower-case version, so 'A' gives 1 and 'Z' gives 26. The whole alphabet
        /// is accepted here, although the UpperCaseAlpha pattern matches only A to H.
        /// </summary>
        private static int UpperCaseAlphaToNumber(char letter)
        {
            int number = 0;

            if ((letter < 'A') || (letter > 'Z'))
            {
                throw new FormatException();
            }

            number = (letter - 'A') + 1;

            return number;
        }

        private static int UpperCaseAlphaStringToNumber(string text)
        {
            int number = 0;

            number = UpperCaseAlphaToNumber(Convert.ToChar(text));

            return number;
        }
        # endregion

        # region public nested enums
        /// <summary>
        /// Members come in groups of four: the dot, single-bracket and two-bracket forms, then the
        /// base type. Each base value is therefore three above its group's first member, for
        /// example AN = 3 and RN = 7. B through H are standalone symbols. Member names are used
        /// verbatim as regex group names by the pattern fields.
        /// </summary>
        public enum EnumerationType : ushort
        {
            AND = 0,
            ANRB = 1,
            AN2RB = 2,
            AN = 3,
            RND = 4,
            RNRB = 5,
            RN2RB = 6,
            RN = 7,
            SRND = 8,
            SRNRB = 9,
            SRN2RB = 10,
            SRN = 11,
            UD = 12,
            URB = 13,
            U2RB = 14,
            U = 15,
            LD = 16,
            LRB = 17,
            L2RB = 18,
            L = 19,
            B = 20,
            MP = 21,
            TB = 22,
            GT = 23,
            H = 24
        }

        /// <summary>
        /// Precedes and Succeeds describe the first argument of GetOrder relative to the second.
        /// Unknown means the table defines no relation for the pair.
        /// </summary>
        public enum EnumerationTypeOrder : byte
        {
            Precedes = 0,
            Succeeds = 1,
            Equivalent = 2,
            Unknown = 3
        }
        # endregion

        # region public fields
        /// <summary>
        /// Each pattern wraps its body in a group named after the enum member, so whichever group
        /// took part in a match identifies the type. Bare Arabic numbers are one or two digits.
        /// </summary>
        public static string ArabicNumber = "(?<" + EnumerationType.AN.ToString() + ">[0-9]{1,2})";

        public static string RomanNumber = "(?<" + EnumerationType.RN.ToString() + ">"
            + @"[I]{1,3}|IV|V[I]{0,3}|IX|X[I]{0,3}|XIV|XV[I]{0,3}|XIX|XX[I]{0,3}"
            + ")";

        /// <summary>
        /// Lower-case mirror of RomanNumber, covering i to xxiii.
        /// </summary>
        public static string SmallRomanNumber = "(?<" + EnumerationType.SRN.ToString() + ">"
            + @"[i]{1,3}|iv|v[i]{0,3}|ix|x[i]{0,3}|xiv|xv[i]{0,3}|xix|xx[i]{0,3}"
            + ")";

        /// <summary>
        /// Matching only A to H here, and a to h below, keeps the letter patterns disjoint from the
        /// Roman letters I, V and X and i, v and x.
        /// </summary>
        public static string UpperCaseAlpha = "(?<" + EnumerationType.U.ToString() + ">[A-H])";

        public static string LowerCaseAlpha = "(?<" + EnumerationType.L.ToString() + ">[a-h])";

        public static string Bullet = "(?<" + EnumerationType.B.ToString() + ">[•])";

        public static string MiddlePoint = "(?<" + EnumerationType.MP.ToString() + ">[·])";

        public static string TriangularBullet = "(?<" + EnumerationType.TB.ToString() + ">[‣])";

        public static string GreaterThan = "(?<" + EnumerationType.GT.ToString() + ">[>])";

        /// <summary>
        /// Accepts the ASCII hyphen or any character in the range between the two dash characters
        /// of the second class.
        /// </summary>
        public static string Hyphen = "(?<" + EnumerationType.H.ToString() + ">[-]|[‐-―])";

        /// <summary>
        /// The composites concatenate fields declared above them. C# runs static field initialisers
        /// in textual order, so moving a composite above a field it uses would concatenate null as
        /// an empty string, and the pattern would silently lose that part.
        /// </summary>
        public static string ArabicNumberWithDot = "(?<" + EnumerationType.AND.ToString() + ">"
                + ArabicNumber + @"[.]"
                + ")";

        public static string ArabicNumberWithRoundBracket = "(?<" + EnumerationType.ANRB.ToString() + ">"
                + ArabicNumber + @"[)]"
                + ")";

        /// <summary>
        /// Two-bracket forms put an opening bracket before the value and a closing one after it,
        /// which is why ConvertToBaseType strips one character from each end for them.
        /// </summary>
        public static string ArabicNumberWithTwoRoundBrackets = "(?<" + EnumerationType.AN2RB.ToString() + ">"
                + @"[(]" + ArabicNumber + @"[)]"
                + ")";

        public static string RomanNumberWithDot = "(?<" + EnumerationType.RND.ToString() + ">"
                + RomanNumber + @"[.]"
                + ")";

        public static string RomanNumberWithRoundBracket = "(?<" + EnumerationType.RNRB.ToString() + ">"
                + RomanNumber + @"[)]"
                + ")";

        public static string RomanNumberWithTwoRoundBrackets = "(?<" + EnumerationType.RN2RB.ToString() + ">"
                + @"[(]" + RomanNumber + @"[)]"
                + ")";

        public static string SmallRomanNumberWithDot = "(?<" + EnumerationType.SRND.ToString() + ">"
                + SmallRomanNumber + @"[.]"
                + ")";

        public static string SmallRomanNumberWithRoundBracket = "(?<" + EnumerationType.SRNRB.ToString() + ">"
                + SmallRomanNumber + @"[)]"
                + ")";

        public static string SmallRomanNumberWithTwoRoundBrackets = "(?<" + EnumerationType.SRN2RB.ToString() + ">"
                + @"[(]" + SmallRomanNumber + @"[)]"
                + ")";

        public static string UpperCaseAlphaWithDot = "(?<" + EnumerationType.UD.ToString() + ">"
                + UpperCaseAlpha + @"[.]"
                + ")";

        public static string UpperCaseAlphaWithRoundBracket = "(?<" + EnumerationType.URB.ToString() + ">"
                + UpperCaseAlpha + @"[)]"
                + ")";

        public static string UpperCaseAlphaWithTwoRoundBrackets = "(?<" + EnumerationType.U2RB.ToString() + ">"
                + @"[(]" + UpperCaseAlpha + @"[)]"
                + ")";

        public static string LowerCaseAlphaWithDot = "(?<" + EnumerationType.LD.ToString() + ">"
                + LowerCaseAlpha + @"[.]"
                + ")";

        public static string LowerCaseAlphaWithRoundBracket = "(?<" + EnumerationType.LRB.ToString() + ">"
                + LowerCaseAlpha + @"[)]"
                + ")";

        public static string LowerCaseAlphaWithTwoRoundBrackets = "(?<" + EnumerationType.L2RB.ToString() + ">"
                + @"[(]" + LowerCaseAlpha + @"[)]"
                + ")";

        /// <summary>
        /// Anchored at the start of the text, Left captures one marker of any supported kind, and
        /// End takes the rest of the line with no space required in between. Composites nest their
        /// base group, so matching "(3) item" sets Left, AN2RB and AN, with AN holding "3" and End
        /// holding " item".
        /// </summary>
        public static string TopLevelLeftmostEntry = @"^(?<Left>"
                + ArabicNumberWithDot + "|"
                + ArabicNumberWithTwoRoundBrackets + "|"
                + ArabicNumberWithRoundBracket + "|"

                + RomanNumberWithDot + "|"
                + RomanNumberWithTwoRoundBrackets + "|"
                + RomanNumberWithRoundBracket + "|"

                + SmallRomanNumberWithDot + "|"
                + SmallRomanNumberWithTwoRoundBrackets + "|"
                + SmallRomanNumberWithRoundBracket + "|"

                + UpperCaseAlphaWithDot + "|"
                + UpperCaseAlphaWithTwoRoundBrackets + "|"
                + UpperCaseAlphaWithRoundBracket + "|"

                + LowerCaseAlphaWithDot + "|"
                + LowerCaseAlphaWithTwoRoundBrackets + "|"
                + LowerCaseAlphaWithRoundBracket + "|"

                + Bullet + "|"
                + MiddlePoint + "|"
                + TriangularBullet + "|"
                + GreaterThan + "|"
                + Hyphen
                + @")(?<End>.*)";

        /// <summary>
        /// Inner-level markers are limited to Arabic numbers, small Roman numerals and lower-case
        /// letters. The dotted Arabic form must stay before the bare ArabicNumber, because End
        /// accepts anything. Otherwise "12. x" would match AN as "12" with End ". x".
        /// </summary>
        public static string InnerLevelLeftmostEntry = @"^(?<Left>"
                + ArabicNumberWithDot + "|"
                + ArabicNumber + "|"

                + SmallRomanNumberWithDot + "|"
                + SmallRomanNumberWithTwoRoundBrackets + "|"
                + SmallRomanNumberWithRoundBracket + "|"

                + LowerCaseAlphaWithDot + "|"
                + LowerCaseAlphaWithTwoRoundBrackets + "|"
                + LowerCaseAlphaWithRoundBracket
                + @")(?<End>.*)";
        # endregion


        # region private fields
        private static Dictionary<string, int> RomanNumbers = new Dictionary<string, int>()
                { { "CM", 900 },    { "M", 1000 },  { "CD", 400 },  { "D", 500 },
                        { "XC", 90 },   { "C", 100 },   { "XL", 40 },   { "L", 50 },
                        { "IX", 9 },    { "X", 10 },    { "IV", 4 },    { "V", 5 },
                        { "I", 1 }
                };

        /// <summary>
        /// Lower-case copy of RomanNumbers, read by SmallRomanNumberStringToNumber.
        /// </summary>
        private static Dictionary<string, int> SmallRomanNumbers = new Dictionary<string, int>()
                { { "cm", 900 },    { "m", 1000 },  { "cd", 400 },  { "d", 500 },
                        { "xc", 90 },   { "c", 100 },   { "xl", 40 },   { "l", 50 },
                        { "ix", 9 },    { "x", 10 },    { "iv", 4 },    { "v", 5 },
                        { "i", 1 }
                };
        # endregion
    }
}
