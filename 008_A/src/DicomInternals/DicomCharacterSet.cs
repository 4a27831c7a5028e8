/*
 * Maps a DICOM Specific Character Set value to .NET encodings and uses the result to decode
 * element bytes into strings and to encode strings back to bytes. The constructor splits the
 * backslash-separated value and looks each term up in a static table. The first known term
 * supplies the one encoding used for all conversion, and the rest are kept only for reporting. The
 * public GetString and ToBytes overloads apply this instance's encoding only to PN, LO, SH, LT, ST
 * and UT. Any other value representation goes through the shared default instance. Decoded text is
 * split on backslash into multiple values except for the ST, LT and UT text types.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ImageGear.Formats.DICOM;

namespace DicomInternals
{
    class DicomCharacterSet
    {
        /// <summary>
        /// Immutable pairing of a character set term with the Encoding for its code page.
        /// Encoding.GetEncoding throws if the code page is unavailable on the runtime. Because
        /// every instance is built in a static initializer, such a failure surfaces as a type
        /// initialization error on first use of DicomCharacterSet.
        /// </summary>
        private class RepertoireInfo
        {
            private string _repertoire;
            private string _description;
            private Encoding _encoding;
            public RepertoireInfo(string repertoire, int codePage, string description)
            {
                Repertoire = repertoire;
                Description = description;
                Encoding = Encoding.GetEncoding(codePage);
            }
            public string Repertoire
            {
                get
                {
                    return _repertoire;
                }
                private set
                {
                    _repertoire = value;
                }
            }
            public string Description
            {
                get
                {
                    return _description;
                }
                private set
                {
                    _description = value;
                }
            }
            public Encoding Encoding
            {
                get
                {
                    return _encoding;
                }
                private set
                {
                    _encoding = value;
                }
            }
        };
        private const char ValueSeparator = '\\';

        /// <summary>
        /// Lookup ignores case, so "iso_ir 100" finds the same entry as "ISO_IR 100". Several keys
        /// share a code page; for example, three ISO 2022 Japanese terms all map to 50222, so they
        /// decode identically here.
        /// </summary>
        private static readonly Dictionary<string, RepertoireInfo> _repertoireMap = new Dictionary<string, RepertoireInfo>(StringComparer.OrdinalIgnoreCase) {
            {"ISO_IR 6", new RepertoireInfo("ISO_IR 6", 20127, "Default")},
            {"ISO_IR 100", new RepertoireInfo("ISO_IR 100", 28591, "Latin alphabet No. 1")},
            {"ISO_IR 101", new RepertoireInfo("ISO_IR 101", 28592, "Latin alphabet No. 2")},
            {"ISO_IR 109", new RepertoireInfo("ISO_IR 109", 28593, "Latin alphabet No. 3")},
            {"ISO_IR 110", new RepertoireInfo("ISO_IR 110", 28594, "Latin alphabet No. 4")},
            {"ISO_IR 144", new RepertoireInfo("ISO_IR 144", 28595, "Cyrillic")},
            {"ISO_IR 127", new RepertoireInfo("ISO_IR 127", 28596, "Arabic")},
            {"ISO_IR 126", new RepertoireInfo("ISO_IR 126", 28597, "Greek")},
            {"ISO_IR 138", new RepertoireInfo("ISO_IR 138", 28598, "Hebrew")},
            {"ISO_IR 148", new RepertoireInfo("ISO_IR 148", 28599, "Latin alphabet No. 5")},
            {"ISO_IR 13", new RepertoireInfo("ISO_IR 13", 932, "Japanese")},
            {"ISO_IR 166", new RepertoireInfo("ISO_IR 166", 874, "Thai")},
            {"ISO_IR 192", new RepertoireInfo("ISO_IR 192", 65001, "Unicode in UTF-8")},
            {"GB18030", new RepertoireInfo("GB18030", 54936, "Chinese")},
            {"ISO 2022 IR 6", new RepertoireInfo("ISO 2022 IR 6", 28591, "Default G0 (from ISO 2022 IR 6 up to ISO 2022 IR 127)")},
            {"ISO 2022 IR 100", new RepertoireInfo("ISO 2022 IR 100", 28591, "Latin alphabet No. 1 G1 (from ISO 2022 IR 100 up to ISO 2022 IR 144)")},
            {"ISO 2022 IR 101", new RepertoireInfo("ISO 2022 IR 101", 28592, "Latin alphabet No. 2 G1 (from ISO 2022 IR 100 up to ISO 2022 IR 144)")},
            {"ISO 2022 IR 109", new RepertoireInfo("ISO 2022 IR 109", 28593, "Latin alphabet No. 3 G1 (from ISO 2022 IR 100 up to ISO 2022 IR 144)")},
            {"ISO 2022 IR 110", new RepertoireInfo("ISO 2022 IR 110", 28594, "Latin alphabet No. 4 G1 (from ISO 2022 IR 100 up to ISO 2022 IR 144)")},
            {"ISO 2022 IR 144", new RepertoireInfo("ISO 2022 IR 144", 28595, "Cyrillic G1 (from ISO 2022 IR 100 up to ISO 2022 IR 144)")},
            {"ISO 2022 IR 127", new RepertoireInfo("ISO 2022 IR 127", 28596, "Arabic G1 (from ISO 2022 IR 100 up to ISO 2022 IR 144)")},
            {"ISO 2022 IR 126", new RepertoireInfo("ISO 2022 IR 126", 28597, "Greek G1 (from ISO 2022 IR 100 up to ISO 2022 IR 144)")},
            {"ISO 2022 IR 138", new RepertoireInfo("ISO 2022 IR 138", 28598, "Hebrew G1 (from ISO 2022 IR 100 up to ISO 2022 IR 144)")},
            {"ISO 2022 IR 148", new RepertoireInfo("ISO 2022 IR 148", 28599, "Latin alphabet No. 5 G1 (from ISO 2022 IR 100 up to ISO 2022 IR 144)")},
            {"ISO 2022 IR 13", new RepertoireInfo("ISO 2022 IR 13", 50222, "Japanese G0/G1")},
            {"ISO 2022 IR 166", new RepertoireInfo("ISO 2022 IR 166", 874, "Thai G0 (from ISO 2022 IR 166 up to ISO 2022 IR 202)")},
            {"ISO 2022 IR 149", new RepertoireInfo("ISO 2022 IR 149", 20949, "Korean G0/G1")},
            {"ISO 2022 IR 159", new RepertoireInfo("ISO 2022 IR 159", 50222, "G0 Japanese with additional characters and G1 JIS X 0212-1990")},
            {"ISO 2022 IR 87", new RepertoireInfo("ISO 2022 IR 87", 50222, "G0 Japanese Kanji")}
        };
        /// <summary>
        /// Value representations whose bytes are converted with the instance's own character set;
        /// every other VR is converted with the default repertoire.
        /// </summary>
        private static readonly HashSet<ImGearDICOMValueRepresentations> _allowedMultiValueVRs;
        private static readonly DicomCharacterSet _instance;
        /// <summary>
        /// Static field initializers run before this body, so _repertoireMap is already filled when
        /// _instance is built. An empty string reaches the array constructor as null and selects
        /// ISO_IR 6.
        /// </summary>
        static DicomCharacterSet()
        {
            _allowedMultiValueVRs = new HashSet<ImGearDICOMValueRepresentations>();
            _allowedMultiValueVRs.Add(ImGearDICOMValueRepresentations.PersonName);
            _allowedMultiValueVRs.Add(ImGearDICOMValueRepresentations.LongString);
            _allowedMultiValueVRs.Add(ImGearDICOMValueRepresentations.ShortString);
            _allowedMultiValueVRs.Add(ImGearDICOMValueRepresentations.LongText);
            _allowedMultiValueVRs.Add(ImGearDICOMValueRepresentations.ShortText);
            _allowedMultiValueVRs.Add(ImGearDICOMValueRepresentations.UnlimitedText);
            _instance = new DicomCharacterSet(String.Empty);
        }

        public static string DefaultRepertoire => "ISO_IR 6";
        public static string Iso2022DefaultRepertoire => "ISO 2022 IR 6";
        /// <summary>
        /// Its Encoding drives every conversion this instance performs.
        /// </summary>
        private readonly RepertoireInfo _firstRepertoire;
        /// <summary>
        /// Holds only recognised terms after the first, in input order. Empty and unknown terms are
        /// not stored.
        /// </summary>
        private readonly List<RepertoireInfo> _otherRepertoires;

        /// <summary>
        /// Terms after the first are trimmed; blank ones are skipped, and unknown ones are dropped
        /// without error. A null element throws on Trim. If the first term is blank or unknown, it
        /// falls back to ISO 2022 IR 6 when other terms survived, else to ISO_IR 6. Example: "\ISO
        /// 2022 IR 87" splits to ["", "ISO 2022 IR 87"], giving first = ISO 2022 IR 6 (code page
        /// 28591) and others = [ISO 2022 IR 87].
        /// </summary>
        public DicomCharacterSet(string[] repertoires)
        {
            if (repertoires == null || repertoires.Length == 0)
            {
                _firstRepertoire = _repertoireMap[DefaultRepertoire];
                _otherRepertoires = new List<RepertoireInfo>(0);
                return;
            }

            _otherRepertoires = new List<RepertoireInfo>(repertoires.Length - 1);
            RepertoireInfo repertoireInMap;
            for (int index = 1; index < repertoires.Length; ++index)
            {
                string repertoireToFind = repertoires[index].Trim();
                if (String.IsNullOrEmpty(repertoireToFind))
                    continue;
                repertoireInMap = FindRepertoireInMap(repertoireToFind);
                if (repertoireInMap != null)
                    _otherRepertoires.Add(repertoireInMap);
            }

            repertoireInMap = FindRepertoireInMap(repertoires[0].Trim());
            _firstRepertoire = repertoireInMap == null ?
                _otherRepertoires.Count > 0 ?
                _repertoireMap[Iso2022DefaultRepertoire] : _repertoireMap[DefaultRepertoire]
                : repertoireInMap;
        }
        /// <summary>
        /// Null or empty input gives the default set; otherwise the value is split on every
        /// backslash and passed to the array constructor.
        /// </summary>
        public DicomCharacterSet(string specificCharacterSet)
            : this(String.IsNullOrEmpty(specificCharacterSet) ? null : specificCharacterSet.Split(ValueSeparator))
        {
        }
        public static DicomCharacterSet Instance { get { return _instance; } }

        /// <summary>
        /// True only for a lone ISO_IR 6. A single unknown term also qualifies, because the
        /// constructor replaced it with ISO_IR 6.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                if (_otherRepertoires.Count == 0)
                    return _firstRepertoire.Repertoire.Equals(DefaultRepertoire, StringComparison.OrdinalIgnoreCase);
                return false;
            }
        }

        public static bool IsMultivalueRepertoireSupported(ImGearDICOMValueRepresentations vr)
        {
            return _allowedMultiValueVRs.Contains(vr);
        }

        /// <summary>
        /// Rebuilds the value from table keys, so casing is normalised and dropped terms vanish.
        /// "iso 2022 ir 6\bogus\iso 2022 ir 87" returns "ISO 2022 IR 6\ISO 2022 IR 87". The
        /// StringBuilder capacity is only an estimate based on the first term's length.
        /// </summary>
        public string GetRepertoireList()
        {
            if (_otherRepertoires.Count == 0)
                return _firstRepertoire.Repertoire;

            var result = new StringBuilder((_otherRepertoires.Count + 1) * _firstRepertoire.Repertoire.Length);
            result.Append(_firstRepertoire.Repertoire);
            foreach (RepertoireInfo repertouire in _otherRepertoires)
                result.Append(ValueSeparator).Append(repertouire.Repertoire);

            return result.ToString();
        }

        /// <summary>
        /// Returns either a string or a string[] of split values. Only negative start and count are
        /// checked here; a null array or a range past its end is left to Encoding.GetString to
        /// reject. A zero count returns an empty string without reading the array.
        /// </summary>
        public object GetString(byte[] bytes, int start, int count, ImGearDICOMValueRepresentations vr)
        {
            if (start < 0)
                throw new ArgumentException("start < 0", "start");
            if (count < 0)
                throw new ArgumentException("count < 0", "count");

            if (count == 0)
                return String.Empty;

            // Text types may legitimately contain backslashes, so their value is never split. For
            // LO, "A\B" becomes ["A","B"], but for LT it stays one string.
            bool allowSplitMultiValue = vr != ImGearDICOMValueRepresentations.ShortText &&
                                        vr != ImGearDICOMValueRepresentations.LongText &&
                                        vr != ImGearDICOMValueRepresentations.UnlimitedText;

            if (IsMultivalueRepertoireSupported(vr))
                return GetString(bytes, start, count, allowSplitMultiValue);

            return _instance.GetString(bytes, start, count, allowSplitMultiValue);
        }

        /// <summary>
        /// Selects the encoding by VR just as GetString does, then joins the values with backslash
        /// separators.
        /// </summary>
        public byte[] ToBytes(System.Collections.IEnumerable strings, ImGearDICOMValueRepresentations vr)
        {
            if (IsMultivalueRepertoireSupported(vr))
                return ToBytes(strings);
            return _instance.ToBytes(strings);
        }

        /// <summary>
        /// Encodes a single value with no separators. Null or empty input returns an empty array.
        /// </summary>
        public byte[] ToBytes(string str, ImGearDICOMValueRepresentations vr)
        {
            if (String.IsNullOrEmpty(str))
                return new byte[0];

            if (IsMultivalueRepertoireSupported(vr))
                return Encoding.GetBytes(str);

            return _instance.Encoding.GetBytes(str);
        }

        /// <summary>
        /// Returns null rather than throwing when the term is absent.
        /// </summary>
        private static RepertoireInfo FindRepertoireInMap(string repertoire)
        {
            RepertoireInfo codePage;
            if (_repertoireMap.TryGetValue(repertoire, out codePage))
                return codePage;
            return null;
        }

        /// <summary>
        /// Only the first repertoire's encoding is used; the other repertoires affect only
        /// IsDefault and GetRepertoireList.
        /// </summary>
        private Encoding Encoding
        {
            get
            {
                return _firstRepertoire.Encoding;
            }
        }

        /// <summary>
        /// Splitting happens on the decoded text, so the separator is found as a character after
        /// decoding. "\" yields ["", ""], and text without a backslash is returned as one string.
        /// </summary>
        private object GetString(byte[] bytes, int start, int count, bool allowSplitMultiValue)
        {
            string result = Encoding.GetString(bytes, start, count);
            if (allowSplitMultiValue)
            {
                if (result.IndexOf(ValueSeparator) != -1)
                {
                    string[] splittedResult = result.Split(ValueSeparator);
                    if (splittedResult.Length > 1)
                        return splittedResult;
                }
            }
            return result;
        }
        /// <summary>
        /// The sequence is enumerated twice, once to size the buffer and once to fill it, so it
        /// must yield the same strings both times. A null element makes the byte count throw, and a
        /// non-string element throws on the cast.
        /// </summary>
        private byte[] ToBytes(System.Collections.IEnumerable strings)
        {
            if (strings == null)
                return new byte[0];

            const byte separatorByte = (byte)ValueSeparator;
            Encoding encoding = Encoding;
            // Starts at -1 because n values need n - 1 separators. Example in a single-byte
            // encoding: ["AB","C"] gives -1 + 3 + 2 = 4 bytes, "AB\C". A single empty value gives
            // 0, which returns an empty array.
            int cntOfBytes = -1;
            foreach (string str in strings)
                cntOfBytes += encoding.GetByteCount(str) + 1;
            if (cntOfBytes <= 0)
                return new byte[0];

            var resultBytes = new byte[cntOfBytes];
            int cntOfMovedBytes = 0;
            foreach (string str in strings)
            {
                cntOfMovedBytes += encoding.GetBytes(str, 0, str.Length, resultBytes, cntOfMovedBytes);
                // A separator is written only while bytes remain, so none follows the last value.
                // For ["A",""], the total is 2 and the result is "A\".
                if (cntOfMovedBytes < cntOfBytes)
                    resultBytes[cntOfMovedBytes++] = separatorByte;
            }
            return resultBytes;
        }
    }
}
