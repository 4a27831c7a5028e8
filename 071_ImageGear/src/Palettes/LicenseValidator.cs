/*
 * Checks whether this process holds a product license. It takes license text from an
 * owner-supplied string or from a locator chosen by operating system, decodes the license's
 * encoded body, and parses it into per-platform key patterns and a postfix program of function
 * calls joined by & and |. Callers queue numeric codes through SetLicenseCode, and
 * ValidatePendingKeys checks each queued code against the patterns. When a code is allowed, the
 * program runs, and each call in it is dispatched through a table of check methods built in the
 * constructor. Parsed state is reused while the CRC-32 of the license bytes is unchanged, and the
 * setters and ValidatePendingKeys serialize on one mutex.
 */
using System;
using System.Net.NetworkInformation;
using System.Collections;
using System.Management;
using System.Runtime.InteropServices;
using App.ByteConversion;
using Resources;

namespace Palettes
{
    /// <summary>
    /// All parsing and evaluation state lives in instance fields, so one instance holds one parsed
    /// license at a time.
    /// </summary>
    sealed class LicenseValidator
    {
        /// <summary>
        /// Size of every token buffer; a token holds at most 254 bytes so a terminating zero always
        /// fits.
        /// </summary>
        private const int MaxTokenLength = 255;

        /// <summary>
        /// Set by CheckPlatform from its second argument and read by CheckComponentVersion, so a
        /// license program that wants the component comparison must call the platform check first.
        /// </summary>
        private Alignment licenseLevel;
        /// <summary>
        /// Defaults to ResourceStrings.Qe() through Initialize. ValidatePendingKeys refuses to run
        /// while it is null or empty, the locator receives it, and CheckProductKey compares it byte
        /// for byte with a license argument.
        /// </summary>
        private string productKey;
        /// <summary>
        /// Text built from the MD5 hash of the decoded license body by ComputeKeyDigest;
        /// CheckKeyDigest compares it with an argument from the same license.
        /// </summary>
        private string keyDigest;
        /// <summary>
        /// Platform code and tag handed to the license locator; the constructor fixes them to
        /// GetPlatformCode() and the net platform tag.
        /// </summary>
        private char platformCode;
        private byte[] platformTag;
        /// <summary>
        /// Product version from ImGearVersion; the major part goes to the locator and both parts
        /// are tested by CheckVersionRange.
        /// </summary>
        private int majorVersion;
        private int minorVersion;

        /// <summary>
        /// Four-part version set by SetComponentVersion and compared field by field with the four
        /// arguments of CheckComponentVersion.
        /// </summary>
        private uint componentMajor;
        private uint componentMinor;
        private uint componentBuild;
        private uint componentRevision;

        /// <summary>
        /// When non-empty, used as the license text itself instead of asking a locator; it also
        /// decides CheckOwnerOverride and the final adjustment in EvaluateProgram.
        /// </summary>
        private string ownerName;
        /// <summary>
        /// True after the last parse attempt in CheckKey succeeded; gates both key passes there.
        /// </summary>
        private bool licenseParsed;

        private byte[] productType;

        /// <summary>
        /// CRC-32 of the last license that parsed successfully; CheckKey reparses only when a new
        /// CRC differs from it.
        /// </summary>
        private uint parsedLicenseCrc;

        /// <summary>
        /// Byte strings compared with KeyPattern keys and with hardware-ID prefixes; none carries a
        /// terminating zero, so StringLength stops at the array end.
        /// </summary>
        private byte[] anyPlatformTag = new byte[3] {
            50,  /* '2' */
            48,  /* '0' */
            48   /* '0' */
        };
        /// <summary>
        /// GetArchitectureTag picks this tag or platform64Tag by pointer size.
        /// </summary>
        private byte[] platform32Tag = new byte[2] {
            52,  /* '4' */
            48   /* '0' */
        };
        private byte[] platform64Tag = new byte[2] {
            52,  /* '4' */
            49   /* '1' */
        };
        /// <summary>
        /// Returned by GetNetPlatformTag and passed as the platform to CheckKey.
        /// </summary>
        private byte[] netPlatformTag = new byte[3] {
            49,  /* '1' */
            49,  /* '1' */
            48   /* '0' */
        };

        /// <summary>
        /// Keys queued by QueueKey and drained by ValidatePendingKeys; QueueKey keeps each key in
        /// it at most once.
        /// </summary>
        private ArrayList pendingKeys = new ArrayList();
        /// <summary>
        /// Keys whose latest check passed; ValidatePendingKeys adds and removes entries, and
        /// QueueKey reads them as deny and allow patterns when deciding whether to queue a key
        /// again.
        /// </summary>
        private ArrayList acceptedKeys = new ArrayList();
        /// <summary>
        /// Postfix program emitted by the expression parser and run by EvaluateProgram.
        /// </summary>
        private ArrayList tokenProgram = new ArrayList();
        /// <summary>
        /// KeyPattern entries from the license product list; keys are unique, values may repeat.
        /// </summary>
        private ArrayList keyPatterns = new ArrayList();
        /// <summary>
        /// Function table searched in order by EvaluateProgram; the first entry whose signature
        /// equals the called identifier is used.
        /// </summary>
        private ArrayList checkEntries = new ArrayList();

        /// <summary>
        /// Receives the first 50 bytes of the version token in ParseVersionHeader.
        /// </summary>
        private byte[] versionBuffer = new byte[50];

        /// <summary>
        /// Guards the shared state; a Mutex must be released by the same thread that acquired it.
        /// </summary>
        private System.Threading.Mutex syncMutex = new System.Threading.Mutex();

        // Constructor
        public LicenseValidator()
        {
            // Platform identity and product version are fixed before any check can run, since the
            // locator call and CheckVersionRange read them.
            Initialize(GetPlatformCode(), GetNetPlatformTag(),
                 ImageGear.Core.ImGearVersion.Major,
                 ImageGear.Core.ImGearVersion.Minor);

            // Each signature comes from ResourceStrings and is stored as bytes without a
            // terminating zero; EvaluateProgram matches identifiers against these entries in this
            // order.
            checkEntries.Add(new LicenseCheckEntry(ResourceStrings.pW(),
                                    new LicenseCheckDelegate(CheckPlatform)));
            checkEntries.Add(new LicenseCheckEntry(ResourceStrings.pw(),
                                    new LicenseCheckDelegate(CheckProductType)));
            checkEntries.Add(new LicenseCheckEntry(ResourceStrings.pX(),
                                    new LicenseCheckDelegate(CheckVersionRange)));
            checkEntries.Add(new LicenseCheckEntry(ResourceStrings.px(),
                                    new LicenseCheckDelegate(CheckExpiration)));
            checkEntries.Add(new LicenseCheckEntry(ResourceStrings.pY(),
                                    new LicenseCheckDelegate(CheckNoArguments)));
            checkEntries.Add(new LicenseCheckEntry(ResourceStrings.py(),
                                    new LicenseCheckDelegate(RejectOption1)));
            checkEntries.Add(new LicenseCheckEntry(ResourceStrings.pZ(),
                                    new LicenseCheckDelegate(CheckComponentVersion)));
            checkEntries.Add(new LicenseCheckEntry(ResourceStrings.pz(),
                                    new LicenseCheckDelegate(RejectOption2)));
            checkEntries.Add(new LicenseCheckEntry(ResourceStrings.QA(),
                                    new LicenseCheckDelegate(CheckHardwareId)));
            checkEntries.Add(new LicenseCheckEntry(ResourceStrings.Qa(),
                                    new LicenseCheckDelegate(RejectOption3)));
            checkEntries.Add(new LicenseCheckEntry(ResourceStrings.QB(),
                                    new LicenseCheckDelegate(RejectOption4)));
            checkEntries.Add(new LicenseCheckEntry(ResourceStrings.Qb(),
                                    new LicenseCheckDelegate(RejectOption5)));
            checkEntries.Add(new LicenseCheckEntry(ResourceStrings.QC(),
                                    new LicenseCheckDelegate(CheckProductKey)));
            checkEntries.Add(new LicenseCheckEntry(ResourceStrings.Qc(),
                                    new LicenseCheckDelegate(CheckKeyDigest)));
            checkEntries.Add(new LicenseCheckEntry(ResourceStrings.QD(),
                                    new LicenseCheckDelegate(CheckOwnerOverride)));

            // Any function mapped to AcceptAlways succeeds whatever its arguments.
            checkEntries.Add(new LicenseCheckEntry(ResourceStrings.Qd(),
                                    new LicenseCheckDelegate(AcceptAlways)));

        }


        // -- PRIVATE METHODS/FUNCTIONS -- //

        [System.Runtime.CompilerServices.SpecialName]
        private byte[] GetNetPlatformTag()
        {
            // Returns the shared array itself, not a copy.
            return netPlatformTag;
        }

        /// <summary>
        /// Returns platform64Tag in a 64-bit process (8-byte pointers) and platform32Tag otherwise.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        private byte[] GetArchitectureTag()
        {
            if (IntPtr.Size == 8)
                return platform64Tag;

            return platform32Tag;
        }


        /// <summary>
        /// Constant platform code; CheckPlatform requires the first byte of its first argument to
        /// equal it.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        private char GetPlatformCode()
        {
            return '5';
        }

        /// <summary>
        /// Level recorded by the last successful CheckPlatform call; it keeps its default value
        /// until one runs.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public Alignment GetLicenseLevel()
        {
            return licenseLevel;
        }

        /// <summary>
        /// True only for a non-null, non-empty owner name.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        private bool HasOwnerName()
        {
            return ownerName != null && ownerName != string.Empty;
        }



        public void SetOwnerName(string name)
        {
            // A different owner name means different license text, so the program, patterns and
            // both key lists are dropped; setting the same name again keeps them.
            syncMutex.WaitOne();

            if (ownerName != name)
            {
                ownerName = name;
                ClearState();
            }

            syncMutex.ReleaseMutex();
        }

        public void SetComponentVersion(uint major,
                           uint minor,
                           uint build,
                           uint revision)
        {
            // The values are only stored; they take effect the next time the license program runs
            // CheckComponentVersion.
            syncMutex.WaitOne();

            componentMajor = major;
            componentMinor = minor;
            componentBuild = build;
            componentRevision = revision;

            syncMutex.ReleaseMutex();
        }

        public void SetProductKey(string key)
        {
            syncMutex.WaitOne();

            productKey = key;

            syncMutex.ReleaseMutex();
        }

        /// <summary>
        /// The decimal text of the code's numeric value becomes the key, e.g. a code with value 42
        /// becomes the bytes of "42"; sampleRate controls how often an already accepted key is
        /// queued again, as traced in QueueKey.
        /// </summary>
        public void SetLicenseCode(ErrorCode code, int sampleRate)
        {
            syncMutex.WaitOne();

            QueueKey(ByteStringCodec.A(((int)code).ToString()), sampleRate);

            syncMutex.ReleaseMutex();
        }

        // Checks to see if the product is licensed
        public bool ValidatePendingKeys()
        {
            // Drains pendingKeys from the newest entry to the oldest, checking each with CheckKey
            // and updating acceptedKeys. It returns the result of the last key processed, which is
            // the oldest one queued; with nothing pending it returns true without reading the
            // license.
            syncMutex.WaitOne();

            int index;
            int remaining;
            byte[] key = null;
            bool licensed = true;
            int acceptedCount;
            byte[] licenseBytes = null;

            // A missing product key is reported as NOT_LICENSED before any license is read, with
            // the mutex already released.
            if (productKey == null || productKey == string.Empty)
            {
                syncMutex.ReleaseMutex();
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED,
                                                            ResourceStrings.QE());
            }

            remaining = pendingKeys.Count;

            index = 0;

            // The license is read once and shared by every key checked in this call.
            if (remaining > 0)
                licenseBytes = ReadLicenseBytes();

            for (; remaining > 0; remaining--)
            {
                // Taking keys from the end lets RemoveAt run without shifting the entries still to
                // be processed.
                key = (byte[])pendingKeys[remaining - 1];
                pendingKeys.RemoveAt(remaining - 1);

                licensed = CheckKey(licenseBytes, GetNetPlatformTag(), key);

                // Linear lookup of the key in acceptedKeys; index ends equal to acceptedCount when
                // the key is absent.
                acceptedCount = acceptedKeys.Count;
                index = 0;
                for (; index < acceptedCount; index++)
                {
                    if (StringEquals((byte[])acceptedKeys[index], 0, key, 0))
                        break;
                }

                // A pass adds the key once and a failure removes an earlier acceptance, so
                // acceptedKeys reflects the latest check of each key.
                if (licensed)
                {
                    /* add to positive count */
                    if (index >= acceptedCount)
                    {
                        acceptedKeys.Add(key);
                    }
                }
                else
                {
                    /* remove from positive count */
                    if (index < acceptedCount)
                    {
                        acceptedKeys.RemoveAt(index);
                    }
                }
            }

            syncMutex.ReleaseMutex();

            return licensed;
        }

        /// <summary>
        /// Ignores value and always returns a one-character string holding '\0'.
        /// </summary>
        public string MaskString(string value)
        {
            return new string('\0', 1);
        }

        /// <summary>
        /// Must run before ReadLicenseBytes, because the locator call uses all four values as well
        /// as the product key set here.
        /// </summary>
        private void Initialize(char code, byte[] tag,
                       int major, int minor)
        {
            platformCode = code;
            platformTag = tag;
            majorVersion = major;
            minorVersion = minor;

            SetProductKey(ResourceStrings.Qe());
        }

        /// <summary>
        /// An owner name, when set, is the license text. Otherwise a locator chosen by operating
        /// system is asked with the product key, platform code, platform tag and major version, and
        /// a null answer is reported as NOT_LICENSED.
        /// </summary>
        private byte[] ReadLicenseBytes()
        {
            string licenseText = string.Empty;
            char[] chars;
            byte[] bytes;

            if (HasOwnerName())
            {
                licenseText = ownerName;
            }
            else
            {
                ITextTransformer reader;

                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    reader = new HistoryActions.RegistryLicenseLocator(new HistoryActions.NativeRegistryReader());
                }
                else
                {
                    reader = new HistoryActions.LicenseFileLocator(new LicenseStore());
                }

                licenseText = reader?.ReadLicense(productKey,
                                platformCode.ToString(),
                                ByteStringCodec.A(platformTag),
                                majorVersion.ToString());

                if (licenseText == null)
                {
                    ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED,
                                                                ResourceStrings.QF());
                }
            }

            // Each char is narrowed to its low 8 bits. No terminating zero is appended, so the
            // array length marks the end.
            chars = licenseText.ToCharArray();
            bytes = new byte[chars.Length];
            for (int i = 0; i < chars.Length; i++)
                bytes[i] = (byte)chars[i];

            return bytes;
        }

        /// <summary>
        /// Decides whether key needs a fresh check. An accepted entry that denies the key forces
        /// queueing; otherwise the key counts as allowed when an accepted entry matches it or is
        /// the wildcard. An allowed key is skipped at rate 0, always queued at 100, and at other
        /// rates queued when a roll from 0 to 99 is at most sampleRate; at rate 30 that is 31 of
        /// 100 rolls. A key that is not allowed is queued at any rate.
        /// </summary>
        private void QueueKey(byte[] key, int sampleRate)
        {
            bool allowed = true;
            // 101 exceeds any rate up to 100, so without a roll only the other two conditions can
            // queue the key.
            int roll = 101;

            foreach (byte[] denied in acceptedKeys)
            {
                if (IsKeyDenied(key, denied))
                {
                    allowed = false;   /* disallow unlicensed session */
                    break;
                }
            }
            if (allowed)
            {
                allowed = false;
                foreach (byte[] accepted in acceptedKeys)
                {
                    if (IsKeyAllowed(key, accepted))
                    {
                        allowed = true;    /* allow unlicensed session */
                        break;
                    }
                }
            }
            if (sampleRate == 0 && allowed)
            {
                return;
            }

            if (sampleRate != 100 && allowed)
            {
                roll = (new Random()).Next(100);
            }

            if (sampleRate == 100 || roll <= sampleRate || allowed == false)
            {
                // The key is added only if it is not already pending, so it is checked at most
                // once per ValidatePendingKeys call.
                bool queued = false;
                foreach (byte[] pending in pendingKeys)
                {
                    if (StringEquals(key, 0, pending, 0))
                    {
                        queued = true;
                        break;
                    }
                }
                if (queued == false)
                {
                    pendingKeys.Add(key);
                }
            }
        }


        /// <summary>
        /// A pattern equal to the decimal text of int.MinValue denies every key. A pattern of '-'
        /// followed by a key denies just that key: pattern "-42" denies key "42", while "42" is not
        /// a denial.
        /// </summary>
        private bool IsKeyDenied(byte[] key, byte[] pattern)
        {
            if (StringEquals(pattern, 0, ByteStringCodec.A(int.MinValue.ToString()), 0))
                return true;

            if (pattern[0] == '-' && StringEquals(key, 0, pattern, 1))
                return true;

            return false;
        }

        /// <summary>
        /// Allows an exact match, and the pattern "0" allows every key.
        /// </summary>
        private bool IsKeyAllowed(byte[] key, byte[] pattern)
        {
            if (StringEquals(key, 0, pattern, 0))
                return true;

            if (StringEquals(pattern, 0, ByteStringCodec.A(((int)(0)).ToString()), 0))
                return true;

            return false;
        }

        /// <summary>
        /// A pattern name applies when it equals the given platform or any of the three tags this
        /// process accepts: the net tag, the tag for the current pointer size, or the any-platform
        /// tag.
        /// </summary>
        private bool IsPlatformMatch(byte[] platform, byte[] pattern)
        {
            if (StringEquals(platform, 0, pattern, 0))
                return true;

            if (StringEquals(pattern, 0, GetNetPlatformTag(), 0))
                return true;

            if (StringEquals(pattern, 0, GetArchitectureTag(), 0))
                return true;

            if (StringEquals(pattern, 0, anyPlatformTag, 0))
                return true;

            return false;
        }

        private bool CheckKey(byte[] license, byte[] platform, byte[] key)
        {
            bool result = false;

            // Reparses only when the CRC-32 differs from the last successful parse; ClearState
            // runs first so patterns and program from two licenses never mix.
            uint crc = Crc32Calculator.ComputeCrc(license);
            if (crc != parsedLicenseCrc)
            {
                ClearState();

                licenseParsed = ParseLicense(license, 0);

                if (licenseParsed == true)
                    parsedLicenseCrc = crc;
            }

            if (licenseParsed == true)
            {
                // Denials win: this first pass stops at the first denying value in a
                // platform-matching pattern and leaves result false.
                bool matched = false;

                foreach (KeyPattern pattern in keyPatterns)
                {
                    if (IsPlatformMatch(platform, pattern.Key))
                    {
                        foreach (byte[] value in pattern.Values)
                        {
                            if (IsKeyDenied(key, value))
                            {
                                result = false;
                                matched = true;
                                break;
                            }
                        }
                    }

                    if (matched)
                        break;
                }

                // Only when nothing denied the key does the second pass look for an allowing
                // value, and then the program's result decides; a key neither denied nor allowed
                // yields false.
                if (!matched)
                {
                    foreach (KeyPattern pattern in keyPatterns)
                    {
                        if (IsPlatformMatch(platform, pattern.Key))
                        {
                            foreach (byte[] value in pattern.Values)
                            {
                                if (IsKeyAllowed(key, value))
                                {
                                    result = EvaluateProgram();
                                    matched = true;
                                    break;
                                }
                            }
                        }

                        if (matched)
                            break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The license is a version header followed directly by the encoded body, and position
        /// advances through both.
        /// </summary>
        private bool ParseLicense(byte[] license, int position)
        {
            bool parsed = false;
            if (ParseVersionHeader(license, ref position))
            {
                parsed = ParseBody(license, ref position);
            }
            return parsed;
        }

        /// <summary>
        /// Accepts only version 2.0 followed by a '.' token. Any other well-formed version, or a
        /// malformed version token, is reported as NOT_LICENSED, while a missing or non-text first
        /// token just returns false.
        /// </summary>
        private bool ParseVersionHeader(byte[] license, ref int position)
        {
            bool valid = false;
            LicenseToken token = new LicenseToken();

            if (NextToken(license, ref position, token) && token.Kind == (int)TokenKind.Text)
            {
                int minor = -1;
                // Copies a fixed 50 bytes; token buffers are 255 bytes, so a longer version token
                // is cut to 50.
                System.Array.Copy((byte[])token.Value, 0, versionBuffer, 0, versionBuffer.Length);
                string[] parts = ByteStringCodec.A(versionBuffer).Split('.');
                // Needs exactly one dot with text on both sides, such as "2.0"; "2" or "2.0.1" is
                // rejected.
                if (parts.Length == 2 && parts[0].Length > 0 && parts[1].Length > 0)
                {
                    int major;
                    major = ByteStringCodec.A(versionBuffer, 0, parts[0].Length);
                    minor = ByteStringCodec.A(versionBuffer, parts[0].Length + 1, parts[1].Length);
                    if (major == 2 && minor == 0)
                    {
                        if (NextToken(license, ref position, token) && token.Kind == '.')
                        {
                            valid = true;
                        }
                    }
                    else
                    {
                        ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED,
                                                                    ResourceStrings.Qf());
                    }
                }
                else
                {
                    ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED,
                                                                ResourceStrings.QG());
                }
            }
            return valid;
        }

        /// <summary>
        /// Hashes the decoded body with MD5 after overwriting the QH().Length characters that
        /// follow the first Qg() marker with QH() itself, so whatever stood there does not change
        /// the hash. Each of the 16 hash bytes is formatted with Qh() and the pieces are
        /// concatenated into keyDigest. A body without the marker is reported as NOT_LICENSED.
        /// </summary>
        private bool ComputeKeyDigest(byte[] decoded)
        {
            string text = ByteStringCodec.A(StringLength(decoded, 0), decoded, 0);
            bool computed = false;
            int markerIndex = text.IndexOf(ResourceStrings.Qg());

            if (markerIndex >= 0)
            {
                byte[] hash = Md5Hash.ComputeHash(ByteStringCodec.A(text.Substring(0, markerIndex + ResourceStrings.Qg().Length) +
                                              ResourceStrings.QH() +
                                              text.Substring(markerIndex + ResourceStrings.Qg().Length + ResourceStrings.QH().Length,
                                                            text.Length -
                                                            (markerIndex + ResourceStrings.Qg().Length + ResourceStrings.QH().Length))));
                string digest = string.Empty;

                foreach (byte value in hash)
                {
                    digest += string.Format(ResourceStrings.Qh(), value);
                }

                keyDigest = digest;
                computed = true;
            }
            else
            {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED,
                                                            ResourceStrings.Qf());
            }
            return computed;
        }

        private bool ParseBody(byte[] license, ref int position)
        {
            bool parsed = false;
            byte[] decoded = null;

            // Decodes the body and records its digest, then writes the plaintext with its
            // terminating zero over the license buffer at position. The section parser then
            // tokenizes the plaintext in place, so the caller's array is changed by this step.
            if (DecodeLicense(license, position, ref decoded))
            {
                if (ComputeKeyDigest(decoded))
                {
                    CopyString(license, position, decoded, 0);
                    parsed = ParseSections(license, ref position);
                }
            }
            else
            {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED,
                                                            ResourceStrings.QI());
            }
            return parsed;
        }

        /// <summary>
        /// Product list first, then exactly one braced expression.
        /// </summary>
        private bool ParseSections(byte[] license, ref int position)
        {
            bool parsed = false;
            if (ParseProductList(license, ref position))
            {
                parsed = ParseExpression(license, ref position);
            }
            return parsed;
        }

        /// <summary>
        /// Reads '[' group (',' group)* ']', where a group is '{' name (',' name)* '}' '(' value
        /// (',' value)* ')' and names and values are text tokens. Every value of a group is added
        /// to every name in it: [{"A","B"}("1","2")] gives patterns A and B each the values 1 and
        /// 2. Any unexpected token ends parsing with false.
        /// </summary>
        private bool ParseProductList(byte[] license, ref int position)
        {
            LicenseToken token = new LicenseToken();
            bool parsed = false;
            bool failed = false;
            // Indexes of the names in the current group, which can hold at most 50 names.
            int[] patternIndexes = new int[50];
            int patternCount = 0;
            int index = 0;

            if (NextToken(license, ref position, token) && token.Kind == ('['))
            {
                if (NextToken(license, ref position, token))
                {
                    while (token.Kind == '{')
                    {
                        /* name */
                        patternCount = 0;
                        if (NextToken(license, ref position, token) && token.Kind == (int)TokenKind.Text)
                        {
                            // A name repeated in a later group reuses its KeyPattern, so its
                            // values accumulate.
                            patternIndexes[patternCount++] = FindOrAddPattern(token);

                            if (NextToken(license, ref position, token))
                            {
                                while (token.Kind == (','))
                                {
                                    if (NextToken(license, ref position, token) && token.Kind == (int)TokenKind.Text)
                                    {
                                        patternIndexes[patternCount++] = FindOrAddPattern(token);

                                        if (!NextToken(license, ref position, token))
                                        {
                                            failed = false;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        if (failed == false && token.Kind == ('}') &&
                            NextToken(license, ref position, token) && token.Kind == ('(') &&
                            NextToken(license, ref position, token) && token.Kind == (int)TokenKind.Text)
                        {
                            /* product */
                            index = 0;
                            // do-while is sound here because reaching this point means the group
                            // has at least one name.
                            do
                            {
                                AddPatternValue(token, patternIndexes[index]);
                            } while (++index < patternCount);

                            if (NextToken(license, ref position, token))
                            {
                                while (token.Kind == (','))
                                {
                                    if (NextToken(license, ref position, token) && token.Kind == (int)TokenKind.Text)
                                    {
                                        index = 0;
                                        do
                                        {
                                            AddPatternValue(token, patternIndexes[index]);
                                        } while (++index < patternCount);

                                        if (!NextToken(license, ref position, token))
                                        {
                                            failed = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        if (failed == true ||
                            token.Kind != (')'))
                        {
                            failed = true; 
                            break;
                        }

                        // After ')' a comma must be followed by another token, which the loop then
                        // tests as '{'; a ']' ends the list successfully.
                        if (NextToken(license, ref position, token))
                        {
                            if (token.Kind == (','))
                            {
                                if (NextToken(license, ref position, token))
                                    continue;

                                failed = true; 
                                break;
                            }

                            if (token.Kind == (']'))
                            {
                                parsed = true; break;
                            }
                            failed = true;
                            break;
                        }

                        /* set to exit loop */
                        failed = true; break;
                    }
                }
            }
            return parsed;
        }


        /* expr (('&'|'|') expr)* */
        private bool ParseExpression(byte[] license, ref int position)
        {
            // Requires the expression inside '{' and '}'. Each operator is emitted after its right
            // operand, giving postfix with no precedence. For example, {(a)|(b)&(c)} emits call a,
            // call b, |, call c, &, which evaluates as (a|b)&c.
            LicenseToken token = new LicenseToken();
            LicenseToken operatorToken = new LicenseToken();
            bool parsed = false;
            bool failed = false;

            if (NextToken(license, ref position, token) && token.Kind == '{' &&
                ParseElement(license, ref position, token))
            {
                // ParseElement leaves the token after the element in token, so the loop tests that
                // token as the next operator.
                while (token.Kind == '|' || token.Kind == '&')
                {
                    int op = token.Kind; /* operator: & or | */

                    if (!ParseElement(license, ref position, token))
                    {
                        failed = true;
                        break;
                    }
                    else
                    {
                        /* add op */
                        operatorToken.Kind = op;
                        EmitToken(operatorToken);
                    }
                }

                if (failed == false && token.Kind == '}')
                {
                    parsed = true;
                }
            }

            return parsed;
        }


        /// <summary>
        /// Accepts any token whose kind lies in Variable..Text, which relies on those enum members
        /// being consecutive. The argument is emitted at once, and the following token is read into
        /// token as lookahead.
        /// </summary>
        private bool ParseArgument(byte[] license, ref int position, LicenseToken token)
        {
            bool parsed = false;
            if (NextToken(license, ref position, token) &&
                token.Kind >= (int)TokenKind.Variable && token.Kind <= (int)TokenKind.Text)
            {
                EmitToken(token);

                if (NextToken(license, ref position, token))
                {
                    parsed = true;
                }
            }
            return parsed;
        }

        /* ('!')* element (('&'|'|') element)* */
        private bool ParseElement(byte[] license, ref int position, LicenseToken token)
        {
            // Parses '(' identifier (',' argument)* ')' and emits the arguments, then a Call token
            // holding their count, then the identifier, so an identifier always sits directly
            // after its Call marker. For example, (f,"x","y") emits x, y, Call(2), f. A leading
            // '!' is read and the element after it is parsed, but the '!' itself adds no token.
            // parsed becomes true only if a token follows the ')'.
            bool parsed = false;
            bool failed = false;
            int argumentCount = 0;
            LicenseToken callToken = new LicenseToken();
            LicenseToken functionToken = null;

            if (NextToken(license, ref position, token))
            {
                /* match quantifier */
                if (token.Kind == ('!'))
                {
                    parsed = ParseElement(license, ref position, token);
                }
                else
                {
                    /* match (expr) */
                    if (token.Kind == '(' && NextToken(license, ref position, token))
                    {
                        if (token.Kind == (int)TokenKind.Identifier)
                        {
                            // Copied because token is reused for each argument.
                            functionToken = token.CopyToken();
                            if (NextToken(license, ref position, token))
                            {
                                while (token.Kind == (','))
                                {
                                    if (!ParseArgument(license, ref position, token))
                                    {
                                        failed = true;
                                        break;
                                    }
                                    argumentCount++;
                                }
                            }
                        }

                        if (failed == false && token.Kind == (')'))
                        {
                            if (NextToken(license, ref position, token))
                            {
                                parsed = true;
                            }

                            callToken.Kind = (int)TokenKind.Call;
                            callToken.Value = argumentCount;
                            EmitToken(callToken);
                            EmitToken(functionToken);
                        }
                    }
                }
            }
            return parsed;
        }


        private bool EvaluateProgram()
        {
            // Runs tokenProgram on a 1024-slot stack. Operand tokens push Text slots and Call
            // pushes its argument count. An identifier pops the Call slot and that many arguments,
            // runs the matching check and pushes a Result, while '&' and '|' fold the top Result
            // into the one below. A stack holding anything other than exactly one slot at the end
            // is reported as INTERNAL_FAILURE.
            StackSlot[] stack = new StackSlot[1024];
            int depth = 0;
            int argumentCount = 0;
            int argIndex;
            byte[][] arguments = null;
            LicenseCheckDelegate check;
            bool hasUnregisteredCheck = false;

            bool result = false;

            foreach (LicenseToken token in tokenProgram)
            {
                switch (token.Kind)
                {
                    case (int)TokenKind.Variable:
                    case (int)TokenKind.Constant:
                    case (int)TokenKind.Literal:
                    case (int)TokenKind.Text:
                        // Every operand kind is stored as Text; the checks use only its byte
                        // payload.
                        if (depth < 1024)
                        {
                            stack[depth].Kind = (int)TokenKind.Text;
                            stack[depth++].Payload = token.Value;
                        }
                        else
                            ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INTERNAL_FAILURE,
                                ResourceStrings.j(), 0, 0);
                        break;
                    case (int)TokenKind.Call:
                        if (depth < 1024)
                        {
                            stack[depth].Kind = (int)TokenKind.Call;
                            stack[depth++].Payload = token.Value;
                        }
                        else
                            ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INTERNAL_FAILURE,
                                ResourceStrings.j(), 0, 0);
                        break;
                    case '&':
                    case '|':
                        // After the decrement the right operand sits at depth and the left at
                        // depth - 1, where the combined value stays.
                        depth--;

                        if (depth >= 1)
                        {
                            if (stack[depth - 1].Kind == (int)TokenKind.Result &&
                                stack[depth].Kind == (int)TokenKind.Result)
                            {
                                if (token.Kind == ('|'))
                                {
                                    stack[depth - 1].Payload =
                                        (bool)stack[depth - 1].Payload || (bool)stack[depth].Payload;
                                }
                                else
                                    stack[depth - 1].Payload =
                                        (bool)stack[depth - 1].Payload && (bool)stack[depth].Payload;
                            }
                            else
                                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INTERNAL_FAILURE,
                                     ResourceStrings.j(), 0, 0);
                        }
                        else
                            ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INTERNAL_FAILURE,
                                ResourceStrings.j(), 0, 0);
                        break;

                    case (int)TokenKind.Identifier:
                        // An identifier that is not directly above a Call slot leaves the stack
                        // unchanged.
                        if (stack[depth - 1].Kind == (int)TokenKind.Call)
                        {
                            depth--;

                            if (depth >= 0)
                            {
                                argumentCount = (int)stack[depth].Payload;
                                arguments = new byte[argumentCount][];
                            }
                            else
                                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INTERNAL_FAILURE,
                                    ResourceStrings.j(), 0, 0);

                            // Arguments keep program order: for x, y, Call(2), f the loop reads
                            // stack[0] then stack[1], so arguments[0] is x.
                            for (argIndex = 0; argIndex < argumentCount; argIndex++)
                            {
                                if (depth - argumentCount + argIndex >= 0)
                                {
                                    byte[] argument = (byte[])stack[depth - argumentCount + argIndex].Payload;
                                    // Cloned so a check can keep or alter an argument without
                                    // touching the program.
                                    arguments[argIndex] = (byte[])argument.Clone();
                                }
                                else
                                    ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INTERNAL_FAILURE,
                                        ResourceStrings.j(), 0, 0);
                            }

                            // The Result is later written into the slot the first argument held.
                            depth -= argumentCount;
                            check = null;
                            foreach (LicenseCheckEntry entry in checkEntries)
                            {
                                if (StringEquals(entry.Signature, 0, (byte[])token.Value, 0))
                                {
                                    check = entry.Check;
                                    break;
                                }
                            }
                            if (PrefixEquals((byte[])token.Value, 0,
                                ByteStringCodec.A(ResourceStrings.QD()),
                                0, 0))
                            {
                                hasUnregisteredCheck = true;
                            }

                            /* did we find it in the list? */
                            if (check != null)
                            {
                                result = check(arguments);
                            }
                            else
                            {
                                // A name missing from checkEntries succeeds only when its first
                                // three bytes equal those of Qi(); any other unknown name is
                                // reported as INTERNAL_FAILURE.
                                if (PrefixEquals((byte[])token.Value, 0,
                                    ByteStringCodec.A(ResourceStrings.Qi()), 0, 3))
                                    result = true;  /* this is alowed case*/
                                else
                                    ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INTERNAL_FAILURE,
                                        ResourceStrings.j(), 0, 0);
                            }
                            // A false result is pushed like a true one and combined by later
                            // operators.
                            stack[depth].Kind = (int)TokenKind.Result;
                            stack[depth].Payload = result;
                            depth++;
                        }
                        break;
                }

            }

            // With an owner name set and hasUnregisteredCheck still false, a true program result
            // is turned into false.
            if (depth == 1)
            {
                if ((bool)stack[0].Payload == true && hasUnregisteredCheck == false && HasOwnerName())
                {
                    stack[0].Payload = false;
                }
                result = (bool)stack[0].Payload;
            }
            else
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INTERNAL_FAILURE,
                     ResourceStrings.j(), 0, 0);
            return result;
        }


        private bool DecodeLicense(byte[] license, int position,
                        ref byte[] decoded)
        {
            byte[] cipher;
            int length;
            int halfLength;
            int index;
            byte[] seedChars = new byte[4];
            byte[] keyStream;
            int seed, seedSquared;
            int seedCubed;
            byte[] work;

            // Let L be the length of the zero-terminated text at position; it yields halfLength =
            // L/2 - 1 output bytes, so 20 characters give 9 bytes.
            length = StringLength(license, position);
            halfLength = length / 2 - 1;

            cipher = new byte[3 * length];
            keyStream = new byte[3 * length];

            // work is one byte longer than the text, and the new array's zero fill gives it a
            // terminator when the source has none in range.
            work = new byte[length + 1];
            work[0] = 0;
            CopyString(work, 0, license, position);
            int workLength;
            workLength = StringLength(work, 0);

            // The characters at 0, halfLength and L-4 are the seed digits; they are then replaced
            // by the last three characters to restore the encoded stream.
            seedChars[0] = work[0];
            seedChars[1] = work[halfLength];
            seedChars[2] = work[workLength - 4];

            work[0] = work[workLength - 3];
            work[halfLength] = work[workLength - 2];
            work[workLength - 4] = work[workLength - 1];

            // Each seed character's index in the QJ() alphabet is one decimal digit, so indexes 1,
            // 2 and 3 give seed 123. IndexOf gives -1 for a character absent from the alphabet,
            // and that -1 enters the sum like any digit.
            seed = ResourceStrings.QJ().IndexOf((char)seedChars[0]) * 100 +
                  ResourceStrings.QJ().IndexOf((char)seedChars[1]) * 10 +
                  ResourceStrings.QJ().IndexOf((char)seedChars[2]);

            // int multiplication wraps in the default unchecked context, so large seeds give
            // wrapped powers.
            seedSquared = seed * seed;

            seedCubed = seedSquared * seed;

            DecodeHexPairs(cipher, halfLength, seed, work);

            // The keystream uses seed as multiplier, seed squared as starting state and seed cubed
            // as increment.
            GeneratePseudoRandom(seed, seedSquared, seedCubed, halfLength, keyStream);

            decoded = new byte[halfLength + 1];

            index = 0;

            for (; index < halfLength; index++)
            {
                decoded[index] = (byte)(cipher[index] ^ keyStream[index]);
                // Plaintext must be 7-bit; both tests reject the same range 128 to 255, and a
                // failing byte is reported as NOT_LICENSED.
                if ((sbyte)decoded[index] < 0 ||
                decoded[index] > 127)
                {
                    ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED,
                             ResourceStrings.QI());
                    return false;
                }
            }
            // The zero terminator lets StringLength and CopyString find the end of the plaintext.
            decoded[index] = 0;
            return true;
        }


        private void DecodeHexPairs(byte[] output, int count,
                       int seed,
                       byte[] input)
        {
            // Builds two 16-symbol substitution tables from the QJ() alphabet, drawn without
            // replacement in an order fixed by seed. It then reads input two characters per output
            // byte: the first character's position in lowDigits is the low nibble and the second's
            // position in highDigits is the high nibble. If a pair is lowDigits[3] then
            // highDigits[10], the byte is 3 | 10<<4 = 163.
            int outIndex, inIndex, symbol, pick;
            byte[] lowDigits = new byte[16];
            byte[] highDigits = new byte[16];
            byte[] randomBytes = new byte[32];
            byte[] alphabet = ByteStringCodec.A(ResourceStrings.QJ());
            int alphabetLength = alphabet.Length;

            int multiplier;
            int start;
            int increment;
            byte[] shuffled = new byte[alphabetLength + 1];

            // The three generator parameters mix the seed with the alphabet's byte sum by XOR, AND
            // and OR.
            int alphabetSum = ByteSum(alphabet);
            multiplier = seed ^ alphabetSum;
            start = seed & alphabetSum;
            increment = seed | alphabetSum;

            CopyString(shuffled, 0, alphabet, 0);

            GeneratePseudoRandom(multiplier, start, increment, 32, randomBytes);

            outIndex = 0;
            for (; outIndex < 16; outIndex++)
            {
                // Swap-remove draw: the picked slot is refilled from the last live entry and the
                // live count shrinks, so 32 distinct symbols are drawn and the alphabet needs at
                // least 32 characters.
                pick = randomBytes[outIndex] % alphabetLength;
                lowDigits[outIndex] = shuffled[pick];

                shuffled[pick] = shuffled[alphabetLength = alphabetLength - 1];

                pick = randomBytes[16 + outIndex] % alphabetLength;
                highDigits[outIndex] = shuffled[pick];
                shuffled[pick] = shuffled[alphabetLength = alphabetLength - 1];
            }
            int lowCount;
            int highCount;

            lowCount = lowDigits.Length;
            highCount = highDigits.Length;

            // Cleared so a character found in neither table leaves its nibble zero.
            System.Array.Clear(output, 0, output.Length);

            outIndex = 0;
            inIndex = 0;

            while (outIndex < count)
            {
                symbol = 0;
                for (; symbol < lowCount; symbol++)
                {
                    if (lowDigits[symbol] == input[inIndex])
                    {
                        output[outIndex] = (byte)(symbol);
                        break;
                    }
                }

                symbol = 0;
                for (; symbol < highCount; symbol++)
                {
                    if (highDigits[symbol] == input[inIndex + 1])
                    {
                        output[outIndex] = (byte)(output[outIndex] | (symbol) << 4);
                        break;
                    }
                }
                outIndex++;
                inIndex += 2;
            }
        }

        /* simple linear random number function */
        private void GeneratePseudoRandom(int multiplier, int seed,
                       int increment,
                       int count,
                       byte[] output)
        {
            // Linear congruential sequence on a 16-bit state, state = (multiplier*state +
            // increment) mod 65535, emitting the low byte of each state. With multiplier 3, seed 2
            // and increment 1 the states are 7, 22 and 67, and so are the bytes. The product is
            // int arithmetic, so overflow wraps, and the ushort cast wraps a negative remainder
            // such as -5 to 65531.
            int index;
            ushort state = (ushort)seed;

            for (index = 0; index < count; index++)
            {
                state = (ushort)((multiplier * state + increment) % 65535);
                output[index] = (byte)((state) % 256);
            }
        }


        private int FindOrAddPattern(LicenseToken token)
        {
            int index;
            // Returns the index of the pattern whose key equals the token text. When none does, it
            // appends a pattern with a cloned key and returns the old count, which is the new
            // entry's index.
            int count = keyPatterns.Count;

            index = 0;
            for (; index < count; index++)
            {
                if (StringEquals(((KeyPattern)keyPatterns[index]).Key, 0,
                              (byte[])token.Value, 0))
                {
                    break;
                }
            }
            if (index == count)
            {
                KeyPattern pattern = new KeyPattern();
                pattern.Values = new ArrayList();
                pattern.Values.Capacity = 10;
                pattern.Key = (byte[])((byte[])token.Value).Clone();
                keyPatterns.Add(pattern);
            }
            return index;
        }

        private void AddPatternValue(LicenseToken token, int patternIndex)
        {
            // Values are appended without a duplicate check, and the clone keeps each value apart
            // from the reused token buffer.
            byte[] value = null;
            KeyPattern pattern = (KeyPattern)keyPatterns[patternIndex];
            value = (byte[])((byte[])token.Value).Clone();
            pattern.Values.Add(value);
        }


        private void EmitToken(LicenseToken token)
        {
            // Stores a copy because the parser methods reuse one token object for many tokens.
            LicenseToken copy = token.CopyToken();
            tokenProgram.Add(copy);
        }

        private bool NextToken(byte[] license, ref int position, LicenseToken token)
        {
            byte ch;
            bool found = false;

            // Dispatches on the first character: digits and signs start numbers, letters start
            // identifiers, '"' starts quoted text, and a character listed in Qj() becomes a
            // one-character token whose Kind is its code. Such kinds stay below 256 and never
            // clash with TokenKind values. A zero byte or an unlisted character returns false.
            ch = NextChar(license, ref position);
            if (ch <= 0)
            {
                return false;
            }

            if (IsDigit(ch) || ch == '-' || ch == '+')
            {
                found = ReadNumber(license, ref position, token, ch);
            }
            else
            {
                if (IsLetter(ch))
                {
                    found = ReadIdentifier(license, ref position, token, ch);
                }
                else if (ch == '"')
                {
                    found = ReadQuoted(license, ref position, token, ch);
                }
                else
                {
                    string punctuation
                        = ResourceStrings.Qj();
                    if (ContainsChar(punctuation, ch))
                    {
                        token.Kind = ch;
                        found = true;
                    }
                }
            }
            return found;
        }


        private void ClearState()
        {
            // Drops the compiled program, the key patterns and both key lists.
            tokenProgram.Clear();
            keyPatterns.Clear();
            acceptedKeys.Clear();
            pendingKeys.Clear();
        }


        private bool ReadNumber(byte[] license, ref int position, LicenseToken token, byte first)
        {
            // Reads a Text token in one of five forms: a decimal such as 2.0, a date such as
            // 31/12/2030 (two characters, two digits, exactly four year digits), hex after 'x'
            // such as 0x1F, digits with 'M' or 'H' then digits such as 41M123, or a plain integer.
            // The character that ended the token is pushed back with position - 1 for the next
            // read.
            bool found = false;
            byte ch;
            byte[] buffer = new byte[MaxTokenLength];
            int length = 0;
            token.Kind = (int)TokenKind.Text;
            byte[] result = new byte[MaxTokenLength];

            buffer[length++] = first;

            ch = NextChar(license, ref position);
            for (; ch > 0; ch = NextChar(license, ref position))
            {
                if (!(IsDigit(ch) && length < (MaxTokenLength - 1)))
                    break;

                buffer[length++] = ch;
            }

            // The decimal and plain-integer forms succeed only when a non-zero, non-digit
            // character follows the digits.
            if (ch == '.')
            {
                buffer[length++] = ch;
                ch = NextChar(license, ref position);
                for (; ch > 0; ch = NextChar(license, ref position))
                {
                    if (!(IsDigit(ch) && length < (MaxTokenLength - 1)))
                        break;

                    buffer[length++] = ch;
                }

                if (ch > 0 && IsDigit(ch) == false &&
                    length < MaxTokenLength)
                {
                    buffer[length] = 0;
                    System.Array.Copy(buffer, 0, result, 0, length + 1);
                    position = position - 1;
                    found = true;
                }
            }
            else if (ch == '/' && length == 2)
            {
                buffer[length++] = ch;
                ch = NextChar(license, ref position);
                if (ch > 0 && IsDigit(ch))
                {
                    buffer[length++] = ch;
                    ch = NextChar(license, ref position);
                }
                if (ch > 0 && IsDigit(ch))
                {
                    buffer[length++] = ch;
                    ch = NextChar(license, ref position);
                    if (ch == '/')
                    {
                        int yearDigits = 0;
                        buffer[length++] = ch;
                        ch = NextChar(license, ref position);
                        for (; ch > 0; ch = NextChar(license, ref position))
                        {
                            if (!(IsDigit(ch) && yearDigits < 4))
                                break;

                            buffer[length++] = ch;
                            yearDigits++;
                        }
                        if (yearDigits == 4)
                        {
                            buffer[length] = 0;
                            System.Array.Copy(buffer, 0, result, 0, length + 1);
                            position = position - 1;
                            found = true;
                        }
                    }
                }
            }
            else if (ch == 'x')
            {
                buffer[length++] = ch;
                ch = NextChar(license, ref position);
                for (; ch > 0; ch = NextChar(license,
                                                              ref position))
                {
                    if (!((IsDigit(ch) ||
                            (ch >= 'a' &&
                             ch <= 'f') ||
                            (ch >= 'A' &&
                             ch <= 'F')) &&
                            length < (MaxTokenLength - 1)))
                        break;

                    buffer[length++] = ch;
                }
                if (length < MaxTokenLength)
                {
                    buffer[length] = 0;
                    System.Array.Copy(buffer, 0, result, 0, length + 1);
                    position = position - 1;
                    found = true;
                }
            }
            else if (ch == 'M' || ch == 'H')
            {
                buffer[length++] = ch;
                ch = NextChar(license, ref position);
                for (; ch > 0; ch = NextChar(license, ref position))
                {
                    if (!(IsDigit(ch) && length < (MaxTokenLength - 1)))
                        break;

                    buffer[length++] = ch;
                }
                if (length < MaxTokenLength)
                {
                    buffer[length] = 0;
                    System.Array.Copy(buffer, 0, result, 0, length + 1);
                    position = position - 1;
                    found = true;
                }
            }
            else if (ch > 0 && IsDigit(ch) == false &&
                length < MaxTokenLength)
            {
                buffer[length] = 0;
                System.Array.Copy(buffer, 0, result, 0, length + 1);
                position = position - 1;
                found = true;
            }
            token.Value = result;
            return found;
        }

        /// <summary>
        /// A letter followed by letters, digits or '_'. It succeeds only when a non-zero character
        /// that is neither a letter nor a digit follows; that character is pushed back. The value
        /// is the whole 255-byte buffer, zero-terminated.
        /// </summary>
        private bool ReadIdentifier(byte[] license, ref int position, LicenseToken token, byte first)
        {
            int length = 0;
            bool found = false;
            byte ch;

            byte[] buffer = new byte[MaxTokenLength];

            token.Kind = (int)TokenKind.Identifier;

            buffer[length] = first;

            ch = NextChar(license, ref position);
            if (ch <= 0)
                return false;

            while (ch > 0 &&
                   ((IsDigit(ch) ||
                     IsLetter(ch) ||
                     ch == '_') && length < (MaxTokenLength - 1)))
            {
                buffer[++length] = ch;
                ch = NextChar(license, ref position);
            }

            if (ch > 0 && length < (MaxTokenLength - 1) &&
                IsDigit(ch) == false &&
                IsLetter(ch) == false)
            {
                buffer[++length] = 0;
                position = position - 1;
                found = true;
            }

            token.Value = buffer;
            return found;
        }

        private bool ReadQuoted(byte[] license, ref int position, LicenseToken token, byte first)
        {
            // Collects bytes up to the closing '"', which is consumed rather than pushed back, and
            // the quotes are not part of the value. Text that hits a zero byte or 254 bytes
            // without a closing quote fails.
            int length = 0;
            bool found = false;
            byte ch = NextChar(license, ref position);

            token.Kind = (int)TokenKind.Text;

            byte[] buffer = new byte[MaxTokenLength];

            for (; ch != 0 && ch != '"' && (length < (MaxTokenLength - 1));
                 ch = NextChar(license, ref position))
            {
                buffer[length++] = ch;
            }

            if (ch == '"')
            {
                buffer[length++] = 0;
                found = true;
            }
            else
            {
                found = false;
            }


            token.Value = buffer;
            return found;
        }


        private byte NextChar(byte[] license, ref int position)
        {
            // Never steps past a zero byte, so reading at the end keeps returning 0.
            byte ch = license[position];
            if (ch != 0)
                position = position + 1;
            return ch;
        }

        private bool IsDigit(byte value)
        {
            // ASCII digits only.
            return (value >= '0' && value <= '9');
        }

        private bool IsLetter(byte value)
        {
            // ASCII letters only.
            return ((value >= 'a' && value <= 'z') ||
                    (value >= 'A' && value <= 'Z'));
        }

        private bool ContainsChar(string characters, byte value)
        {
            foreach (char c in characters.ToCharArray())
            {
                if (c == value)
                    return true;
            }
            return false;
        }


        // Copies source until a zero byte is reached
        private static void CopyString(byte[] destination, int destinationIndex,
                              byte[] source, int sourceIndex)
        {
            // Copies up to and including the first zero, bounded by the space left in both arrays;
            // without a zero in range it copies as many bytes as fit and writes no terminator.
            int sourcePos, destinationPos, count;

            int limit;
            limit = System.Math.Min(source.Length - sourceIndex,
                                 destination.Length - destinationIndex);
            sourcePos = sourceIndex;
            destinationPos = destinationIndex;

            for (count = 0; count < limit; count++)
            {
                destination[destinationPos] = source[sourcePos];
                if (destination[destinationPos] == 0) break;
                sourcePos++;
                destinationPos++;
            }
        }


        // Compares source strings
        private static bool StringEquals(byte[] first, int firstIndex,
                              byte[] second, int secondIndex)
        {
            // The zero-terminated lengths must match first. Raw bytes are then compared over the
            // smaller remaining span of the two arrays, which can reach past the terminator. A
            // 3-byte signature "abc" matches a 255-byte token buffer holding "abc" and zeros,
            // because only 3 bytes are compared.
            int matched = 0;
            int firstPos = firstIndex;
            int secondPos = secondIndex;

            int limit;

            if (StringLength(first, firstIndex) !=
                StringLength(second, secondIndex))
            {
                return false;
            }
            limit = System.Math.Min(first.Length -
                                 firstIndex, second.Length - secondIndex);
            for (matched = 0; matched < limit; matched++)
            {
                if (first[firstPos] != second[secondPos])
                    break;
                firstPos++;
                secondPos++;
            }
            return matched == limit;
        }


        private static bool PrefixEquals(byte[] first, int firstIndex,
                              byte[] second, int secondIndex, int maxLength)
        {
            // Compares at most maxLength bytes, also stopping at the shorter array; with maxLength
            // 0 nothing is compared and the result is true.
            int matched = 0;
            int firstPos = firstIndex;
            int secondPos = secondIndex;

            int limit;
            limit = System.Math.Min(System.Math.Min(first.Length -
                          firstIndex, second.Length - secondIndex), maxLength);

            for (matched = 0; matched < limit; matched++)
            {
                if (first[firstPos] != second[secondPos])
                    break;

                firstPos++;
                secondPos++;
            }
            return matched == limit;
        }

        // Gets length of string
        private static int StringLength(byte[] buffer, int start)
        {
            // Counts bytes from start up to the first zero or the array end.
            int size = buffer.Length;
            int length = 0;
            int position = start;

            while (position < size)
            {
                if (buffer[position] == 0) break;
                position++;
                length++;
            }
            return length;
        }


        private static int ByteSum(byte[] buffer)
        {
            // Sum of the bytes before the first zero; DecodeHexPairs derives its generator
            // parameters from it.
            int sum = 0;
            int length = StringLength(buffer, 0);

            for (int i = 0; i < length; i++)
                sum += buffer[i];
            return sum;
        }

        private bool CheckPlatform(byte[][] arguments)
        {
            // License function: the first argument must start with the platform code and a second
            // argument must be present. The level is converted from the first byte of the second
            // argument and kept in licenseLevel; any other input is reported as NOT_LICENSED.
            char code;
            code = GetPlatformCode();

            if (arguments.Length >= 2 && arguments[0] != null &&
                arguments[0][0] == code && arguments[1] != null)
            {
                licenseLevel = (Alignment)
                    ByteStringCodec.A(arguments[1], 0, 1);
                return true;
            }
            else
            {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED,
                                                            ResourceStrings.QK());
            }

            return false;
        }

        private bool CheckProductType(byte[][] arguments)
        {
            // Needs one argument and keeps a copy of it; otherwise NOT_LICENSED is reported.
            if (arguments.Length >= 1 && arguments[0] != null)
            {
                productType = (byte[])arguments[0].Clone();
                return true;
            }
            else
            {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED,
                                                            ResourceStrings.Qk());
            }
            return false;
        }

        private bool CheckVersionRange(byte[][] arguments)
        {
            // The arguments are lower and upper bounds split on the characters of m(); a missing
            // lower minor means 0 and a missing upper minor means any minor. The product version
            // must lie within both bounds inclusively: with bounds 10 and 11.2, version 11.1
            // passes and 11.3 is reported as NOT_LICENSED. Fewer than two arguments is reported
            // too.
            if (arguments.Length >= 2)
            {
                char[] separators
                    = ResourceStrings.m().ToCharArray();
                string[] lowerParts
                    = ByteStringCodec.A(arguments[0].Length, arguments[0], 0).Split(separators);
                string[] upperParts
                    = ByteStringCodec.A(arguments[1].Length, arguments[1], 0).Split(separators);
                int lowerMajor = int.Parse(lowerParts[0]);
                int lowerMinor = lowerParts.Length > 1 ? int.Parse(lowerParts[1]) : 0;
                int upperMajor = int.Parse(upperParts[0]);
                int upperMinor = upperParts.Length > 1 ? int.Parse(upperParts[1]) : int.MaxValue;
                bool inRange =
                    lowerMajor < majorVersion ||
                    (lowerMajor == majorVersion &&
                     lowerMinor <= minorVersion);
                if (inRange)
                {
                    inRange =
                        upperMajor > majorVersion ||
                        (upperMajor == majorVersion &&
                         upperMinor >= minorVersion);
                }
                if (inRange)
                {
                    return true;
                }
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED,
                                                            ResourceStrings.QL());
            }
            ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED,
                                                        ResourceStrings.Qk());

            return false;
        }

        private bool CheckExpiration(byte[][] arguments)
        {
            // Reads the first argument as day (bytes 0-1), month (3-4) and year (6-9), matching
            // the date form from ReadNumber. It passes while that moment is later than
            // DateTime.Now, and a short or past date is reported as NOT_LICENSED.
            if (arguments.Length >= 1)
            {
                if (StringLength(arguments[0], 0) >= 10)
                {
                    int hour;
                    System.DateTime expiration;

                    hour = 0;

                    // The hour is the local UTC offset on 1 January 1999 plus 5, floored at 0: an
                    // offset of -8 gives hour 0 and +1 gives hour 6.
                    hour = System.TimeZoneInfo.Local.GetUtcOffset(new System.DateTime(1999, 1, 1)).Hours + 5;
                    if (hour < 0)
                        hour = 0;

                    expiration =
                        (new System.DateTime(ByteStringCodec.A(arguments[0], 6, 4),
                                                              ByteStringCodec.A(arguments[0], 3, 2),
                                                              ByteStringCodec.A(arguments[0], 0, 2),
                                                              hour, 0, 0));
                    if (expiration > System.DateTime.Now)
                    {
                        return true;
                    }
                }
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED,
                                                            ResourceStrings.Ql());
            }
            ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED,
                                                        ResourceStrings.Qk());
            return false;
        }

        private bool CheckNoArguments(byte[][] arguments)
        {
            // Returns false on every path.
            if (arguments.Length > 0)
            {
                /* if there are non-null parameters, fail */
                if (arguments[0].Length > 0)
                {
                    return false;
                }
            }
            return false;
        }


        private bool RejectOption1(byte[][] arguments)
        {
            // Returns false for any arguments, as do the other RejectOption methods.
            return false;
        }

        private bool RejectOption2(byte[][] arguments)
        {
            return false;
        }

        private bool RejectOption3(byte[][] arguments)
        {
            return false;
        }

        private bool RejectOption4(byte[][] arguments)
        {
            return false;
        }

        public ArrayList GetHardwareAddresses()
        {
            // On Windows, queries the WMI class named by QM() and keeps the Qn() property of each
            // instance whose Qm() property equals QN(); elsewhere it takes every interface's
            // physical address and skips empty ones. In both cases QO() is replaced by j() before
            // the strings are collected for CheckHardwareId.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                ArrayList addresses = new ArrayList();

                System.Management.ManagementClass adapterClass = new System.Management.ManagementClass(ResourceStrings.QM());
                foreach (ManagementObject adapter in adapterClass.GetInstances())
                {
                    if (adapter[ResourceStrings.Qm()].ToString()
                            == ResourceStrings.QN())
                    {
                        addresses.Add((adapter[ResourceStrings.Qn()].ToString()).Replace(ResourceStrings.QO(),
                                                   ResourceStrings.j()));
                    }
                }

                return addresses;
            }
            else
            {
                ArrayList addresses = new ArrayList();

                foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    string mac = nic.GetPhysicalAddress().ToString().Replace(ResourceStrings.QO(), ResourceStrings.j());

                    if (!string.IsNullOrEmpty(mac))
                    {
                        addresses.Add(mac);
                    }
                }

                return addresses;
            }
        }


        // gets the disk serial number
        private string GetSystemDiskSerial()
        {
            // Expands the environment string Qo(), builds a WMI object path around it, and returns
            // the QQ() property as text with leading '0' characters removed.
            string systemDrivePath = System.Environment.ExpandEnvironmentVariables(ResourceStrings.Qo());

            return (string)(new ManagementObject(ResourceStrings.QP() + systemDrivePath +
                                                 ResourceStrings.Qp())).Properties[ResourceStrings.QQ()].Value.ToString().TrimStart('0');
        }


        private bool CheckHardwareId(byte[][] arguments)
        {
            // Passes when any argument names this machine. An argument must start with the net
            // tag, the current architecture tag or the any-platform tag. That tag is followed by
            // 'H' and a value compared with the system disk serial, or by 'M' and a value compared
            // with each hardware address. If no argument matches, NOT_LICENSED is reported.
            for (int index = 0; index < arguments.Length; index++)
            {
                string value = ByteStringCodec.A(arguments[index].Length, arguments[index], 0);
                string netTag = ByteStringCodec.A(GetNetPlatformTag().Length, GetNetPlatformTag(), 0);
                string architectureTag = ByteStringCodec.A(GetArchitectureTag().Length, GetArchitectureTag(), 0);
                string anyTag = ByteStringCodec.A(anyPlatformTag.Length, anyPlatformTag, 0);
                int prefixLength = 0;

                if (value.StartsWith(netTag) == true)
                {
                    prefixLength = netTag.Length;
                }
                else if (value.StartsWith(architectureTag) == true)
                {
                    prefixLength = architectureTag.Length;
                }
                else if (value.StartsWith(anyTag) == true)
                {
                    prefixLength = anyTag.Length;
                }

                if (prefixLength > 0)
                {
                    if (value[prefixLength] == 'H')
                    {
                        value = value.Substring(++prefixLength);
                        // M() is removed and trailing '\0' characters are trimmed, because the
                        // argument was converted over its whole zero-padded token buffer.
                        value = value.Replace(ResourceStrings.M(),
                            ResourceStrings.j());

                        if (value.TrimEnd('\0') == GetSystemDiskSerial())
                        {
                            return true;
                        }
                    }
                    else if (value[prefixLength] == 'M')
                    {
                        value = value.Substring(++prefixLength);
                        value = value.Replace(ResourceStrings.M(),
                            ResourceStrings.j());
                        foreach (string address in GetHardwareAddresses())
                        {
                            if (value.TrimEnd('\0') == address)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED,
                                                        ResourceStrings.Qq());
            return true;
        }


        private bool CheckComponentVersion(byte[][] arguments)
        {
            // Needs exactly four arguments. Only when licenseLevel is AlignEnd are they read as
            // unsigned numbers and compared with the values from SetComponentVersion, and any
            // difference is reported. Other levels pass without comparing.
            if (arguments.Length == 4)
            {
                if (licenseLevel == Alignment.AlignEnd)
                {
                    if ((componentMajor ==
                            ByteStringCodec.a(arguments[0], 0, StringLength(arguments[0], 0))) &&
                        (componentMinor ==
                            ByteStringCodec.a(arguments[1], 0, StringLength(arguments[1], 0))) &&
                        (componentBuild ==
                            ByteStringCodec.a(arguments[2], 0, StringLength(arguments[2], 0))) &&
                        (componentRevision ==
                            ByteStringCodec.a(arguments[3], 0, StringLength(arguments[3], 0))))
                    {
                        return true;
                    }
                    else
                    {
                        ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED,
                                                                    ResourceStrings.QR());
                    }
                }
                else
                {
                    return true;
                }
            }
            ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED,
                                                        ResourceStrings.Qk());
            return false;
        }

        private bool RejectOption5(byte[][] arguments)
        {
            return false;
        }


        private bool CheckOwnerOverride(byte[][] arguments)
        {
            // A first argument starting with '1' requires an owner name and anything else requires
            // none. A mismatch or an empty argument list is reported, with a different message for
            // each expectation.
            bool expected = false;
            if (arguments.Length > 0)
            {
                expected = arguments[0][0] == '1';

                if (expected == HasOwnerName())
                {
                    return true;
                }
            }
            if (expected == false)
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED,
                                                            ResourceStrings.QS());
            else
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED,
                                                            ResourceStrings.Qr());
            return false;
        }


        private bool CheckProductKey(byte[][] arguments)
        {
            // Passes when the first argument equals the product key; a mismatch or a missing
            // argument is reported as NOT_LICENSED.
            if (arguments.Length > 0 && arguments[0] != null)
            {
                if (StringEquals(ByteStringCodec.A(productKey), 0, arguments[0], 0))
                {
                    return true;
                }
                else
                {
                    ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED,
                                                                ResourceStrings.Qs());
                }
            }
            ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED,
                                                        ResourceStrings.Qk());

            return false;
        }

        private bool AcceptAlways(byte[][] arguments)
        {
            return true;
        }



        private bool CheckKeyDigest(byte[][] arguments)
        {

            // Passes when the first argument equals the digest computed from the decoded body
            // during this parse; otherwise NOT_LICENSED is reported.
            if (arguments.Length > 0 && arguments[0] != null && keyDigest != null &&
                StringEquals(ByteStringCodec.A(keyDigest), 0, arguments[0], 0))
            {
                return true;
            }
            ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.NOT_LICENSED,
                                                        ResourceStrings.Qk());

            return false;
        }


        /// <summary>
        /// Kind is either a single character code or a TokenKind value. Value is a byte buffer for
        /// Identifier and Text, the argument count for Call, and unused otherwise.
        /// </summary>
        private class LicenseToken : ICloneable
        {
            public int Kind;
            public object Value;

            object ICloneable.Clone()
            {
                return CopyToken();
            }

            public LicenseToken CopyToken()
            {
                // Deep-copies byte buffers and copies the count for Call; any other kind gets a
                // null Value.
                LicenseToken copy = new LicenseToken();

                copy.Kind = Kind;

                switch ((TokenKind)Kind)
                {
                    case TokenKind.Identifier:
                        copy.Value = ((byte[])Value).Clone();
                        break;
                    case TokenKind.Text:
                        copy.Value = ((byte[])Value).Clone();
                        break;
                    case TokenKind.Call:
                        copy.Value = (int)Value;
                        break;
                }

                return copy;
            }

        }

        /// <summary>
        /// Table-driven CRC-32 with the reflected polynomial 0xEDB88320 and all-ones initial value
        /// and final XOR, the variant used by zip; the table is built on first use.
        /// </summary>
        private class Crc32Calculator
        {
            public static uint[] CrcTable;

            private static void BuildTable()
            {
                uint crc;
                int index;
                int bit;

                CrcTable = new uint[256];

                for (index = 0; index < 256; index++)
                {
                    crc = (uint)index;
                    for (bit = 0; bit < 8; bit++)
                    {
                        if ((crc & 1) != 0)
                        {
                            crc = (uint)0xEDB88320 ^ (crc >> 1);
                        }
                        else
                        {
                            crc = crc >> 1;
                        }
                    }
                    CrcTable[index] = crc;
                }
            }

            public static uint ComputeCrc(byte[] data)
            {
                uint crc;
                uint index;

                crc = (uint)0xFFFFFFFF;

                if (CrcTable == null)
                    BuildTable();

                for (index = 0; index < data.Length; index++)
                {
                    crc = CrcTable[(int)((crc ^ data[(int)index]) &
                        0xFF)] ^ (crc >> 8);
                }

                return crc ^ (uint)0xFFFFFFFF;
            }

        }

        /// <summary>
        /// Key is a name from a product-list group, matched against platform tags; Values are the
        /// keys listed for it, read as deny or allow patterns.
        /// </summary>
        private class KeyPattern
        {
            public byte[] Key;
            public ArrayList Values;
        }

        /// <summary>
        /// Signature holds the bytes of the function name with no terminating zero.
        /// </summary>
        private class LicenseCheckEntry
        {
            public byte[] Signature;
            public LicenseCheckDelegate Check;

            public LicenseCheckEntry(string signature, LicenseCheckDelegate check)
            {
                Signature = ByteStringCodec.A(signature);
                Check = check;
            }
        }

        /// <summary>
        /// Values start at 257 so they never equal a single-character kind. Variable through Text
        /// must stay consecutive for ParseArgument, and Result marks evaluated calls on the stack.
        /// </summary>
        private enum TokenKind
        {
            Identifier = 257,
            Variable = 258,
            Call = 259,
            Constant = 260,
            Literal = 261,
            Text = 262,
            Empty = 263,
            Result = 264
        }

        /// <summary>
        /// Each check receives the cloned argument buffers of one call, in program order.
        /// </summary>
        private delegate bool LicenseCheckDelegate(byte[][] arguments);

        /// <summary>
        /// Kind is Text, Call or Result, and Payload is then a byte buffer, an argument count or a
        /// bool.
        /// </summary>
        private struct StackSlot
        {
            public int Kind;
            public object Payload;
        }
    }
}
