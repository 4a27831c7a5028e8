/*
 * Maps a backslash-separated list of character-set terms to one primary .NET Encoding plus an
 * ordered list of recognised extension entries, using a static case-insensitive table built once
 * in the static constructor. Decode and Encode use this instance's encoding only for the six text
 * value representations and use the shared default instance for every other one. Only the primary
 * entry's encoding ever converts bytes; extension entries affect only IsDefault, ToValueString and
 * the choice of fallback primary. Multi-valued text is split and joined on backslash, except for
 * ShortText, LongText and UnlimitedText, which are decoded as one string.
 */
namespace A
{
    using ImageGear.Formats.DICOM;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Instances are not changed after construction: the primary entry is set once and the
    /// extension list is filled only in the constructor, which is what lets Default hand out one
    /// shared instance.
    /// </summary>
    internal class SpecificCharacterSet
    {
        /// <summary>
        /// Separates values both in the attribute string split by the string constructor and in
        /// decoded multi-valued text; the private Encode writes it as the byte 0x5C.
        /// </summary>
        private const char ValueSeparator = '\\';
        /// <summary>
        /// Keyed with OrdinalIgnoreCase, so term case does not matter; each key comes from the same
        /// call as its entry's Repertoire, and several terms share one code page.
        /// </summary>
        private static readonly Dictionary<string, CharacterSetEntry> KnownCharacterSets;
        /// <summary>
        /// Representations whose bytes go through this instance's encoding; any other
        /// representation is converted with DefaultInstance instead.
        /// </summary>
        private static readonly HashSet<ImGearDICOMValueRepresentations> TextValueRepresentations;
        private static readonly SpecificCharacterSet DefaultInstance;
        private readonly CharacterSetEntry primaryCharacterSet;
        /// <summary>
        /// Recognised terms after the first, kept in input order; blank or unknown terms are
        /// dropped silently rather than raising an error.
        /// </summary>
        private readonly List<CharacterSetEntry> extensionCharacterSets;

        /// <summary>
        /// A null or empty array gives the default repertoire with no extensions; otherwise
        /// terms[0] picks the primary and the rest become extensions.
        /// </summary>
        public SpecificCharacterSet(string[] terms)
        {
            if ((terms == null) || (terms.Length == 0))
            {
                this.primaryCharacterSet = KnownCharacterSets[DefaultRepertoire];
                this.extensionCharacterSets = new List<CharacterSetEntry>(0);
            }
            else
            {
                // Capacity is only a hint; Length is at least 1 in this branch, so terms.Length -
                // 1 is never negative.
                this.extensionCharacterSets = new List<CharacterSetEntry>(terms.Length - 1);
                for (int i = 1; i < terms.Length; i++)
                {
                    string str = terms[i].Trim();
                    if (!string.IsNullOrEmpty(str))
                    {
                        CharacterSetEntry item = FindCharacterSet(str);
                        if (item != null)
                        {
                            this.extensionCharacterSets.Add(item);
                        }
                    }
                }
                // The first term is resolved after the extensions because its fallback depends on
                // them. Example: terms {"Z", "Y"} with Z unknown and Y known gives extensions [Y]
                // and primary ExtendedDefaultRepertoire; {"Z"} alone gives DefaultRepertoire.
                CharacterSetEntry primary = FindCharacterSet(terms[0].Trim());
                CharacterSetEntry selected = primary;
                if (primary == null)
                {
                    selected = KnownCharacterSets[(this.extensionCharacterSets.Count > 0) ? ExtendedDefaultRepertoire : DefaultRepertoire];
                }
                this.primaryCharacterSet = selected;
            }
        }

        /// <summary>
        /// Splits on backslash keeping empty pieces, so "X\\\\Y" yields three terms and the blank
        /// middle one is skipped; a null or empty value gives the default set.
        /// </summary>
        public SpecificCharacterSet(string value) : this(string.IsNullOrEmpty(value) ? null : value.Split(new char[] { ValueSeparator }))
        {
        }

        /// <summary>
        /// Order matters: the provider must be registered before the table, because each entry
        /// resolves its code page, and DefaultInstance must come last, because the constructor
        /// reads the table and DefaultRepertoire.
        /// </summary>
        static SpecificCharacterSet()
        {
            // The code pages the runtime itself lacks (Mono has no 20949, the Korean one) come from the
            // System.Text.Encoding.CodePages package.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // Each entry calls Encoding.GetEncoding here, so a code page the runtime cannot supply
            // makes the type initializer throw and the whole class unusable.
            KnownCharacterSets = new Dictionary<string, CharacterSetEntry>(StringComparer.OrdinalIgnoreCase) { 
                { QHC.B(242334), new CharacterSetEntry(QHC.B(242334), 20127, QHC.B(242482)) }, { QHC.B(242533), new CharacterSetEntry(QHC.B(242533), 28591, QHC.B(242554)) }, { QHC.B(242627), new CharacterSetEntry(QHC.B(242627), 28592, QHC.B(242648)) }, { QHC.B(242703), new CharacterSetEntry(QHC.B(242703), 28593, QHC.B(242724)) }, { QHC.B(242761), new CharacterSetEntry(QHC.B(242761), 28594, QHC.B(242782)) }, { QHC.B(242817), new CharacterSetEntry(QHC.B(242817), 28595, QHC.B(242838)) }, { QHC.B(242877), new CharacterSetEntry(QHC.B(242877), 28596, QHC.B(242898)) }, { QHC.B(242933), new CharacterSetEntry(QHC.B(242933), 28597, QHC.B(242954)) }, { QHC.B(242987), new CharacterSetEntry(QHC.B(242987), 28598, QHC.B(243008)) }, { QHC.B(243043), new CharacterSetEntry(QHC.B(243043), 28599, QHC.B(243064)) }, { QHC.B(243101), new CharacterSetEntry(QHC.B(243101), 932, QHC.B(243120)) }, { QHC.B(243185), new CharacterSetEntry(QHC.B(243185), 874, QHC.B(243206)) }, { QHC.B(243245), new CharacterSetEntry(QHC.B(243245), 65001, QHC.B(243266)) }, { QHC.B(243297), new CharacterSetEntry(QHC.B(243297), 54936, QHC.B(243312)) }, { 
                    QHC.B(242351),
                    new CharacterSetEntry(QHC.B(242351), 28591, QHC.B(243353))
                 }, { 
                    QHC.B(243368),
                    new CharacterSetEntry(QHC.B(243368), 28591, QHC.B(243399))
                 }, { 
                    QHC.B(243494),
                    new CharacterSetEntry(QHC.B(243494), 28592, QHC.B(243525))
                 }, { 
                    QHC.B(243602),
                    new CharacterSetEntry(QHC.B(243602), 28593, QHC.B(243633))
                 }, { 
                    QHC.B(243692),
                    new CharacterSetEntry(QHC.B(243692), 28594, QHC.B(243723))
                 }, { 
                    QHC.B(243780),
                    new CharacterSetEntry(QHC.B(243780), 28595, QHC.B(243811))
                 }, { 
                    QHC.B(243872),
                    new CharacterSetEntry(QHC.B(243872), 28596, QHC.B(243903))
                 }, { 
                    QHC.B(243960),
                    new CharacterSetEntry(QHC.B(243960), 28597, QHC.B(243991))
                 }, { 
                    QHC.B(244046),
                    new CharacterSetEntry(QHC.B(244046), 28598, QHC.B(244077))
                 }, { 
                    QHC.B(244134),
                    new CharacterSetEntry(QHC.B(244134), 28599, QHC.B(244165))
                 }, { 
                    QHC.B(244224),
                    new CharacterSetEntry(QHC.B(244224), 50222, QHC.B(244253))
                 }, { 
                    QHC.B(244316),
                    new CharacterSetEntry(QHC.B(244316), 874, QHC.B(244347))
                 }, { 
                    QHC.B(244404),
                    new CharacterSetEntry(QHC.B(244404), 50222, QHC.B(244433))
                 }, { 
                    QHC.B(244488),
                    new CharacterSetEntry(QHC.B(244488), 50222, QHC.B(244519))
                 }, { 
                    QHC.B(244574),
                    new CharacterSetEntry(QHC.B(244574), 20949, QHC.B(244605))
                 }
             };
            TextValueRepresentations = new HashSet<ImGearDICOMValueRepresentations> { 
                ImGearDICOMValueRepresentations.PersonName, ImGearDICOMValueRepresentations.LongString, ImGearDICOMValueRepresentations.ShortString, ImGearDICOMValueRepresentations.LongText, ImGearDICOMValueRepresentations.ShortText, ImGearDICOMValueRepresentations.UnlimitedText
             };
            // An empty string takes the null-terms path, so this instance has the default
            // repertoire as primary and no extensions.
            DefaultInstance = new SpecificCharacterSet(string.Empty);
        }

        public static string DefaultRepertoire
        {
            get
            {
                // Same key as the table's first entry, so the indexer lookups in the constructor
                // always find it.
                return QHC.B(242334);
            }
        }

        public static string ExtendedDefaultRepertoire
        {
            get
            {
                // Same key as one table entry; used as primary only when the first term is unknown
                // but at least one extension was recognised.
                return QHC.B(242351);
            }
        }

        public static SpecificCharacterSet Default
        {
            get
            {
                return DefaultInstance;
            }
        }

        /// <summary>
        /// True only with no extensions and a primary whose repertoire equals DefaultRepertoire
        /// ignoring case, so naming the default term explicitly, or an unknown single term, also
        /// counts.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return ((this.extensionCharacterSets.Count == 0) && this.primaryCharacterSet.Repertoire.Equals(DefaultRepertoire, StringComparison.OrdinalIgnoreCase));
            }
        }

        public static bool IsTextValueRepresentation(ImGearDICOMValueRepresentations valueRepresentation)
        {
            return TextValueRepresentations.Contains(valueRepresentation);
        }

        /// <summary>
        /// Rebuilds the attribute string from recognised entries only, so unknown terms vanish and
        /// a fallback primary's name appears; for example input "Z\\Y" with Z unknown comes back as
        /// ExtendedDefaultRepertoire followed by "\\Y".
        /// </summary>
        public string ToValueString()
        {
            if (this.extensionCharacterSets.Count == 0)
            {
                return this.primaryCharacterSet.Repertoire;
            }
            // Capacity is only an estimate based on the primary name length; the builder grows as
            // needed.
            StringBuilder builder = new StringBuilder((this.extensionCharacterSets.Count + 1) * this.primaryCharacterSet.Repertoire.Length);
            builder.Append(this.primaryCharacterSet.Repertoire);
            using (List<CharacterSetEntry>.Enumerator enumerator = this.extensionCharacterSets.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    CharacterSetEntry current = enumerator.Current;
                    builder.Append('\\');
                    builder.Append(current.Repertoire);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns either a string or a string[]; the range check of offset plus count against
        /// data.Length is left to Encoding.GetString, which throws if it is exceeded.
        /// </summary>
        public object Decode(byte[] data, int offset, int count, ImGearDICOMValueRepresentations valueRepresentation)
        {
            if (offset < 0)
            {
                throw new ArgumentException(QHC.B(242378), QHC.B(242419));
            }
            if (count < 0)
            {
                throw new ArgumentException(QHC.B(242430), QHC.B(242471));
            }
            // Returns before data is touched, so a null array with count 0 still yields an empty
            // string.
            if (count == 0)
            {
                return string.Empty;
            }
            // Splitting is also requested for non-text representations, which then go through
            // DefaultInstance with backslash splitting still on.
            bool splitValues = ((valueRepresentation != ImGearDICOMValueRepresentations.ShortText) && (valueRepresentation != ImGearDICOMValueRepresentations.LongText)) && (valueRepresentation != ImGearDICOMValueRepresentations.UnlimitedText);
            if (IsTextValueRepresentation(valueRepresentation))
            {
                return this.Decode(data, offset, count, splitValues);
            }
            return DefaultInstance.Decode(data, offset, count, splitValues);
        }

        /// <summary>
        /// Non-text representations are encoded with DefaultInstance's primary encoding, whatever
        /// this instance holds.
        /// </summary>
        public byte[] Encode(IEnumerable values, ImGearDICOMValueRepresentations valueRepresentation)
        {
            if (IsTextValueRepresentation(valueRepresentation))
            {
                return this.Encode(values);
            }
            return DefaultInstance.Encode(values);
        }

        /// <summary>
        /// Encodes the value as one string with no separator handling, so any backslash inside it
        /// is written as ordinary text; null or empty gives a zero-length array.
        /// </summary>
        public byte[] Encode(string value, ImGearDICOMValueRepresentations valueRepresentation)
        {
            if (string.IsNullOrEmpty(value))
            {
                return new byte[0];
            }
            if (IsTextValueRepresentation(valueRepresentation))
            {
                return this.GetEncoding().GetBytes(value);
            }
            return DefaultInstance.GetEncoding().GetBytes(value);
        }

        /// <summary>
        /// Returns null for an unknown term instead of throwing; callers always pass a trimmed,
        /// non-null string.
        /// </summary>
        private static CharacterSetEntry FindCharacterSet(string term)
        {
            CharacterSetEntry entry;
            if (!KnownCharacterSets.TryGetValue(term, out entry))
            {
                return null;
            }
            return entry;
        }

        private Encoding GetEncoding()
        {
            return this.primaryCharacterSet.Encoding;
        }

        /// <summary>
        /// Splits on decoded characters, after conversion with the primary encoding. Example:
        /// "A\\B" with splitting on gives {"A", "B"}; "A\\" gives {"A", ""}; the same text for
        /// ShortText stays one string.
        /// </summary>
        private object Decode(byte[] data, int offset, int count, bool splitValues)
        {
            string str = this.GetEncoding().GetString(data, offset, count);
            if (splitValues && (str.IndexOf('\\') != -1))
            {
                string[] strArray = str.Split(new char[] { ValueSeparator });
                if (strArray.Length > 1)
                {
                    return strArray;
                }
            }
            return str;
        }

        /// <summary>
        /// Makes two passes over values, first to size the buffer and then to write it, so the
        /// sequence must yield the same strings both times; every element must be a string for the
        /// casts to succeed.
        /// </summary>
        private byte[] Encode(IEnumerable values)
        {
            if (values == null)
            {
                return new byte[0];
            }
            Encoding encoding = this.GetEncoding();
            // Starting at -1 and adding each value's byte count plus 1 counts one separator
            // between each pair of values. Example: "AB" and "C" in a one-byte encoding give -1 +
            // 3 + 2 = 4 bytes, written as AB, separator, C.
            int num = -1;
            using (IDisposable enumerator = values.GetEnumerator() as IDisposable)
            {
            }
            IEnumerator countEnumerator = values.GetEnumerator();
            try
            {
                while (countEnumerator.MoveNext())
                {
                    string current = (string)countEnumerator.Current;
                    num += encoding.GetByteCount(current) + 1;
                }
            }
            finally
            {
                IDisposable disposable = countEnumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // An empty sequence leaves -1 and a single empty string leaves 0, and both give a
            // zero-length array.
            if (num <= 0)
            {
                return new byte[0];
            }
            byte[] buffer = new byte[num];
            int byteIndex = 0;
            IEnumerator writeEnumerator = values.GetEnumerator();
            try
            {
                while (writeEnumerator.MoveNext())
                {
                    string s = (string)writeEnumerator.Current;
                    byteIndex += encoding.GetBytes(s, 0, s.Length, buffer, byteIndex);
                    // The separator is skipped only after the last value, when byteIndex has
                    // reached num, so no trailing backslash is written.
                    if (byteIndex < num)
                    {
                        buffer[byteIndex++] = 0x5c;
                    }
                }
            }
            finally
            {
                IDisposable disposable = writeEnumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            return buffer;
        }

        /// <summary>
        /// Holds one table row: the term, its description and the Encoding resolved from the code
        /// page when the row is built.
        /// </summary>
        private class CharacterSetEntry
        {
            private string repertoire;
            private string description;
            private Encoding encoding;

            public CharacterSetEntry(string repertoire, int codePage, string description)
            {
                this.Repertoire = repertoire;
                this.Description = description;
                this.Encoding = System.Text.Encoding.GetEncoding(codePage);
            }

            public string Repertoire
            {
                get
                {
                    return this.repertoire;
                }
                private set
                {
                    this.repertoire = value;
                }
            }

            public string Description
            {
                get
                {
                    return this.description;
                }
                private set
                {
                    this.description = value;
                }
            }

            public Encoding Encoding
            {
                get
                {
                    return this.encoding;
                }
                private set
                {
                    this.encoding = value;
                }
            }
        }
    }
}
