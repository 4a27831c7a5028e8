/*
 * Decides whether the library is licensed for requested features. License text comes from a string
 * set through TB, or else from HKLM registry values, a file or an embedded resource. ParseLicense
 * checks a 2.0 header, decodes an encoded certificate in place, and fills groups (platform names
 * with feature entries) and expression (a postfix rule list). XB gates each feature queued by WB
 * through the group entries, then runs the rule list on a stack machine whose identifiers call the
 * registered check handlers. Parsed state is reused until the CRC-32 of the content changes;
 * public setters and XB take the instance mutex.
 */
using System;
using System.Collections;
using System.IO;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using ImageGear.Core;

namespace A
{
    /// <summary>
    /// 许可证内容检查类
    /// </summary>
    internal sealed class ECB
    {
        #region Token class
        /// <summary>
        /// One lexer or expression token. Type holds either a single punctuation byte such as '('
        /// or ',' or a TokenType value, which starts at 257 so the two ranges never overlap.
        /// </summary>
        private class Token : ICloneable
        {
            /// <summary>
            /// A punctuation byte value or a TokenType number; the lexer sets TokenType.Value for
            /// numbers and quoted strings and TokenType.Identifier for names.
            /// </summary>
            public int Type;
            /// <summary>
            /// A zero-terminated byte buffer for Identifier and Value tokens, a boxed int for Count
            /// tokens, and unused for punctuation.
            /// </summary>
            public object Value;

            object ICloneable.Clone()
            {
                return Copy();
            }

            /// <summary>
            /// Copy clones the byte array of Identifier and Value tokens and copies the int of
            /// Count tokens, so an entry stored in expression owns its own data. Every other type,
            /// punctuation included, leaves Value null in the copy, which is enough because
            /// operators carry no value.
            /// </summary>
            public Token Copy()
            {
                Token copy = new Token();
                copy.Type = Type;

                switch ((TokenType)Type)
                {
                    case TokenType.Identifier:
                    case TokenType.Value:
                    {
                        copy.Value = ((byte[])Value).Clone();
                        break;
                    }

                    case TokenType.Count:
                    {
                        copy.Value = (int)Value;
                        break;
                    }
                }

                return copy;
            }
        }
        #endregion

        #region Crc32 class
        /// <summary>
        /// Standard reflected CRC-32 with polynomial 0xEDB88320, the variant used by zip; the
        /// well-known check value for the ASCII bytes "123456789" is 0xCBF43926.
        /// </summary>
        private class Crc32
        {
            /// <summary>
            /// Built lazily by the first Compute call and shared by all instances afterwards.
            /// </summary>
            public static uint[] Table = null;

            /// <summary>
            /// For each byte value n, shifts eight times and XORs in the polynomial whenever the
            /// low bit is set; the 256 results let Compute process one byte per table lookup.
            /// </summary>
            private static void InitTable()
            {
                Table = new uint[256];

                uint crc;
                for (int n = 0; n < 256; n++)
                {
                    crc = (uint)n;
                    for (int i = 0; i < 8; i++)
                    {
                        if ((crc & 1) != 0)
                        {
                            crc = (crc >> 1) ^ 0xEDB88320;
                        }
                        else
                        {
                            crc = crc >> 1;
                        }
                    }

                    Table[n] = crc;
                }
            }

            public static uint Compute(byte[] data)
            {
                // Starts from all ones and inverts at the end, so an empty array yields 0.
                uint crc = 0xffffffff;

                if (Crc32.Table == null)
                {
                    InitTable();
                }

                // Every byte of the array is hashed, zeros included; it does not stop at a string
                // terminator, so two buffers holding the same text with different padding get
                // different values.
                for (uint i = 0; i < data.Length; i++)
                    crc = (uint)(Crc32.Table[(crc ^ data[i]) & 0xff] ^ (crc >> 8));

                return crc ^ 0xffffffff;
            }
        }
        #endregion

        #region Group class
        /// <summary>
        /// One platform section of the license's group list: Name is the platform tag and Entries
        /// holds the feature patterns (byte arrays) that apply to it. FindOrAddGroup keeps a single
        /// Group per distinct name.
        /// </summary>
        private class Group
        {
            public byte[] Name;
            public ArrayList Entries = null;
        }
        #endregion

        #region CheckHandler delegate, Handler class
        /// <summary>
        /// Signature shared by every rule check; the array holds each argument's bytes in the order
        /// the rule lists them.
        /// </summary>
        private delegate bool CheckHandler(byte[][] Args);

        /// <summary>
        /// Pairs a rule identifier with its check. EvaluateExpression uses the first handler whose
        /// Key equals the identifier byte for byte.
        /// </summary>
        private class Handler
        {
            public byte[] Key;
            public CheckHandler Check;

            public Handler(string key, CheckHandler check)
            {
                // The key is stored in the byte form produced by IBB.A, since identifiers from the
                // license are matched as bytes.
                this.Key = IBB.A(key);
                this.Check = check;
            }
        }
        #endregion

        #region NativeRegistry class
        /// <summary>
        /// Reads HKLM string values through the Win32 registry API so the 32- or 64-bit registry
        /// view can be chosen explicitly, and walks or creates key paths with the managed
        /// RegistryKey API.
        /// </summary>
        private class NativeRegistry
        {
            public static class Hive
            {
                /// <summary>
                /// 0x80000002 is the predefined Win32 handle value of HKEY_LOCAL_MACHINE.
                /// </summary>
                public static UIntPtr LocalMachine = new UIntPtr(0x80000002u);
            }

            /// <summary>
            /// Win32 registry access-right flags. Read and Execute equal KEY_READ (0x20019), Write
            /// equals KEY_WRITE (0x20006) and AllAccess equals KEY_ALL_ACCESS (0xF003F).
            /// </summary>
            public enum Access : int
            {
                QueryValue = 0x0001,
                SetValue = 0x0002,
                CreateSubKey = 0x0004,
                EnumerateSubKeys = 0x0008,
                Notify = 0x0010,
                CreateLink = 0x0020,
                /// <summary>
                /// KEY_WOW64_32KEY and KEY_WOW64_64KEY pick the 32-bit or 64-bit registry view
                /// regardless of the bitness of the running process.
                /// </summary>
                Wow64_32Key = 0x0200,
                Wow64_64Key = 0x0100,
                Wow64Res = (Wow64_32Key | Wow64_64Key),

                Read = 131097,
                Write = 131078,
                Execute = 131097,
                AllAccess = 983103,
            }

            [DllImport("Advapi32.dll")]
            private static extern int RegOpenKeyEx(UIntPtr hKey, string sSubKey, uint ulOptions, int nSam, out int hkResult);

            [DllImport("Advapi32.dll")]
            private static extern int RegCloseKey(int hKey);

            /// <summary>
            /// The value is returned as text in a StringBuilder; the size argument is in bytes,
            /// both on input and output.
            /// </summary>
            [DllImport("advapi32.dll")]
            public static extern int RegQueryValueEx(int hKey, string strValueName, int nReserved, ref uint nType, StringBuilder pBuffer, ref uint nBufferSize);

            /// <summary>
            /// Reads a registry value from the 64-bit view.
            /// </summary>
            public static string ReadValue(UIntPtr hKey, string subkey, string name)
            {
                // Passes Access.Wow64_64Key so that a 32-bit process also reads the 64-bit view.
                return ReadValue(hKey, subkey, Access.Wow64_64Key, name);
            }

            /// <summary>
            /// Reads a registry value from the 32-bit view.
            /// </summary>
            public static string ReadValue32(UIntPtr hKey, string subkey, string name)
            {
                return ReadValue(hKey, subkey, Access.Wow64_32Key, name);
            }

            /// <summary>
            /// Returns the string value, or null when the key cannot be opened or the value query
            /// fails. The key is opened with query-only rights and closed in the finally block
            /// whenever a handle was obtained.
            /// </summary>
            public static string ReadValue(UIntPtr hKey, string subkey, Access wow64flags, string name)
            {
                int outHKey = 0;

                try
                {
                    // Any nonzero result is a Win32 error code, for example a missing key, and
                    // maps to null.
                    int result = RegOpenKeyEx(hKey, subkey, 0, (int)Access.QueryValue | (int)wow64flags, out outHKey);

                    if (result != 0)
                    {
                        return null;
                    }

                    uint oType = 0;
                    uint nBufferSize = 0;
                    StringBuilder sbKeyValue = null;
                    string sKeyValue = null;

                    // The first query passes a null buffer only to learn the required size in
                    // bytes.
                    result = RegQueryValueEx(outHKey, name, 0, ref oType, null, ref nBufferSize);
                    if (result == 0)
                    {
                        // The capacity is set to the byte count, which is at least the number of
                        // characters the value needs.
                        sbKeyValue = new StringBuilder((int)nBufferSize);
                        result = RegQueryValueEx(outHKey, name, 0, ref oType, sbKeyValue, ref nBufferSize);
                        sKeyValue = sbKeyValue.ToString();
                    }
                    return sKeyValue;
                }
                finally
                {
                    // outHKey stays 0 when the open failed, so nothing is closed in that case.
                    if (outHKey != 0) RegCloseKey(outHKey);
                }
            }

            public static string ReadMachineValue(string subkey, string name)
            {
                // HKLM in the 64-bit view; ReadLicenseContent uses it for both value-name
                // candidates.
                return ReadValue(Hive.LocalMachine, subkey, name);
            }

            /// <summary>
            /// Opens the key path, creating missing keys, and reads a value.
            /// </summary>
            public static void OpenOrCreate(RegistryKey baseKey, string path, string valueName, Type valueType, out object value, out RegistryKey key)
            {
                RegistryKey parent = null;
                RegistryKey current = null;
                RegistryKey child = null;
                int index;
                string[] parts;
                bool creating = false;
                value = null;
                key = null;

                try
                {
                    // The path is split on backslashes, so "A\\B\\C" gives the three segments A, B
                    // and C, which are walked from baseKey downward.
                    parts = path.Split('\\');
                    current = baseKey;
                    // At each step parent, current and child hold at most the last three open
                    // keys, and each is closed once it is no longer needed, so only the keys the
                    // current step uses stay open.
                    for (index = 0; index < parts.Length; index++)
                    {
                        // Once one segment had to be created, every later segment is created as
                        // well, each under the key created just before it.
                        if (creating)
                        {
                            child = current.CreateSubKey(parts[index]);
                            if (child == null)
                            {
                                ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, string.Format(TFB.B(16935), path, valueName));
                            }
                            current.Close();
                            current = child;
                            child = null;
                            continue;
                        }

                        // Existing segments are opened read-only; write access is requested only
                        // where something must be created or the final key is handed back.
                        child = current.OpenSubKey(parts[index]);
                        if (child == null)
                        {
                            // A missing first segment is created directly under baseKey.
                            if (index == 0)
                            {
                                child = current.CreateSubKey(parts[0]);
                                if (child == null)
                                {
                                    ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, string.Format(TFB.B(16935), path, valueName));
                                }
                                current.Close();
                                current = child;
                                child = null;
                            }
                            else
                            {
                                // For a deeper missing segment the previous segment is reopened
                                // writable from its parent, because the read-only handle in
                                // current cannot create subkeys.
                                current.Close();
                                current = null;
                                child = parent.OpenSubKey(parts[index - 1], true);
                                if (child == null)
                                {
                                    ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, string.Format(TFB.B(16935), path, valueName));
                                }
                                parent.Close();
                                parent = null;
                                current = child.CreateSubKey(parts[index]);
                                if (current == null)
                                {
                                    ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, string.Format(TFB.B(16935), path, valueName));
                                }
                                child.Close();
                                child = null;
                            }
                            // Any segment created here means the value cannot exist yet, so value
                            // stays null.
                            creating = true;
                            continue;
                        }

                        // The last segment exists: its value decides whether the key must be
                        // reopened writable.
                        if (index == parts.Length - 1)
                        {
                            if (index != 0)
                            {
                                parent.Close();
                                parent = null;
                            }
                            // GetValue returns null when the value is absent.
                            value = child.GetValue(valueName);
                            if (valueType == null)
                            {
                                if (value == null)
                                {
                                    value = "";
                                    current.Close();
                                    child.Close();
                                }
                                else
                                {
                                    value = null;
                                }
                            }

                            // Type conversion: a long is parsed from the stored string, and an
                            // empty string counts as missing. Any parse failure also turns the
                            // value into null.
                            if (value != null)
                            {
                                try
                                {
                                    if (valueType.Equals(typeof(long)))
                                    {
                                        value = long.Parse((string)value);
                                    }
                                    if (valueType.Equals(typeof(string)))
                                    {
                                        if ((string)value == "")
                                        {
                                            value = null;
                                        }
                                    }
                                }
                                catch
                                {
                                    value = null;
                                }
                            }
                            // A usable value needs no further access, so both handles are closed.
                            if (value != null)
                            {
                                current.Close();
                                child.Close();
                            }
                            else
                            {
                                // With no usable value the final key is reopened writable from its
                                // parent handle and becomes the current key.
                                child.Close();
                                child = null;
                                child = current.OpenSubKey(parts[index], true);
                                if (child == null)
                                {
                                    ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, string.Format(TFB.B(16935), path, valueName));
                                }
                                current.Close();
                                current = child;
                            }
                        }
                        else
                        {
                            // Moving one level down: the old parent is closed, and the current key
                            // becomes the new parent.
                            if (parent != null) parent.Close();
                            parent = current;
                            current = child;
                            child = null;
                        }
                    }
                    key = current;
                }
                catch (Exception ex)
                {
                    // On any failure, including errors reported inside the try, every open handle
                    // is closed and the cause is reported as NOT_LICENSED with the original
                    // message appended.
                    if (parent != null) parent.Close();
                    if (current != null) current.Close();
                    if (child != null) child.Close();
                    ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(15971) + ex.Message);
                }
            }
        }
        #endregion

        #region StackEntry struct, TokenType enum
        /// <summary>
        /// One slot of the EvaluateExpression stack: Type is Value, Count or Boolean, and Value
        /// holds bytes, an int or a bool to match.
        /// </summary>
        private struct StackEntry
        {
            public int Type;
            public object Value;
        }

        /// <summary>
        /// Numbered from 257 so that they cannot collide with single-byte punctuation types stored
        /// in Token.Type.
        /// </summary>
        private enum TokenType : int
        {
            Identifier = 257,
            Number = 258,
            Count = 259,
            Date = 260,
            Hex = 261,
            Value = 262,
            End = 263,
            Boolean = 264,
        }
        #endregion

        /// <summary>
        /// Length of the pseudo-random stream in DecodeSubstitution: the first 16 bytes pick key1,
        /// the next 16 pick key2.
        /// </summary>
        private const int RandomStreamLength = 32;

        private const string ReservedKey = "LICENSE_KEY_PLACEHOLDER";

        private const string CertificatePrefix = "&(IN_cert,\"";

        private const string VendorName = "Drarivan";

        private const int Margin = 2;

        private const int Offset = 0;

        /// <summary>
        /// Size of each token buffer; the lexers stop at 254 bytes so a terminating zero always
        /// fits.
        /// </summary>
        private const int MaxTokenLength = 255;

        /// <summary>
        /// Capacity of the evaluation stack; pushing past it is reported as INTERNAL_FAILURE.
        /// </summary>
        private const int StackSize = 1024;

        private const string LicenseRegistryPath = "SOFTWARE\\DrariVan\\Licensing\\{0}";

        private const string LicenseKeyName = "LicenseKey";

        private const string KeyAlphabet = "QWERTYUIOPLKJHGFDSAZXCVBNMqwertyuioplkjhgfdsazxcvbnm1209356478";

        /// <summary>
        /// Set by CheckRelease during evaluation and read by CheckMaintenance and the RB property;
        /// it keeps its last value between evaluations.
        /// </summary>
        private JBB certificateRelease;

        /// <summary>
        /// Product key name: it builds the registry path and is compared by CheckProductName and
        /// CheckTicket. XB refuses to run while it is null or empty.
        /// </summary>
        private string keyName = null;

        /// <summary>
        /// Text form of the certificate's MD5 digest, built by ComputeCertificateHash during
        /// parsing and compared later by CheckCertificateHash.
        /// </summary>
        private string certificateHash = null;

        /// <summary>
        /// Release character placed into the registry value name that ReadLicenseContent looks up.
        /// </summary>
        private char releaseCode;

        /// <summary>
        /// Platform id used for the first registry value name tried; set by Initialize to the
        /// product platform.
        /// </summary>
        private byte[] platformId;

        /// <summary>
        /// Library version compared with the limits of CheckVersionRange; the major number also
        /// appears in the registry value name.
        /// </summary>
        private int versionMajor;

        private int versionMinor;

        /// <summary>
        /// These four values are set by UB and must all match the arguments of CheckMaintenance
        /// when the certificate release equals JBB.C.
        /// </summary>
        private uint versionYear;
        private uint versionModule;
        private uint maintenanceYear;
        private uint maintenanceModule;

        /// <summary>
        /// When non-empty it replaces every other license source and flips the expectation of
        /// CheckClientFlag.
        /// </summary>
        private string licenseString = null;

        /// <summary>
        /// Result of the last parse; Evaluate grants nothing while it is false.
        /// </summary>
        private bool contentValid;

        private byte[] certificateContent;

        /// <summary>
        /// CRC-32 of the last content that parsed successfully; Evaluate reparses whenever the new
        /// content's CRC differs.
        /// </summary>
        private uint contentCrc;

        /// <summary>
        /// Created on demand by AddMonitoredFeatures and AddDiscardedFeature; TB and
        /// ClearLicenseContent drop it.
        /// </summary>
        internal TCB NB;

        /// <summary>
        /// Platform ids are ASCII digit strings without a terminating zero, so comparisons span the
        /// whole array. The "200" id matches as an any-platform group name and host-id prefix.
        /// </summary>
        private byte[] anyPlatformId = { (byte)'2', (byte)'0', (byte)'0' };
        /// <summary>
        /// NativePlatformId picks "40" or "41" depending on process bitness.
        /// </summary>
        private byte[] platformId32 = { (byte)'4', (byte)'0' };
        private byte[] platformId64 = { (byte)'4', (byte)'1' };
        private byte[] platformId42 = { (byte)'4', (byte)'2' };
        /// <summary>
        /// The product platform is the one XB checks every feature against and the preferred
        /// registry value name.
        /// </summary>
        private byte[] productPlatformId = { (byte)'4', (byte)'3' };
        private byte[] platformId44 = { (byte)'4', (byte)'4' };

        /// <summary>
        /// Feature keys queued by WB and consumed by XB; duplicates are not queued.
        /// </summary>
        private ArrayList pendingFeatures = new ArrayList();
        /// <summary>
        /// Feature keys that passed their last check; QueueFeature consults them to skip re-checks,
        /// and XB adds or removes keys after each evaluation.
        /// </summary>
        private ArrayList validFeatures = new ArrayList();
        /// <summary>
        /// The parsed rule in postfix order: arguments, then a Count token, then the identifier,
        /// with each operator after its right operand.
        /// </summary>
        private ArrayList expression = new ArrayList();
        /// <summary>
        /// Groups from the license's bracketed group list, in first-seen order.
        /// </summary>
        private ArrayList groups = new ArrayList();
        /// <summary>
        /// Registered rule checks, searched in order by EvaluateExpression.
        /// </summary>
        private ArrayList handlers = new ArrayList();

        /// <summary>
        /// Holds the header token while it is split; only its first 50 bytes are copied from the
        /// token.
        /// </summary>
        private byte[] versionBuffer = new byte[50];

        /// <summary>
        /// Serializes TB, UB, VB, WB and XB; each method pairs one WaitOne with one ReleaseMutex.
        /// </summary>
        private System.Threading.Mutex mutex = new System.Threading.Mutex();

        /// <summary>
        /// 初始化 ECB 类的新实例
        /// </summary>
        public ECB()
        {
            // Fixes release '5', the product platform and the library's version, and sets the
            // default key name through VB.
            Initialize(ReleaseCharacter, ProductPlatformId, ImGearVersion.Major, ImGearVersion.Minor);

            // Each string from TFB.B is a rule identifier that may appear in the license
            // expression; its handler runs when EvaluateExpression reaches that identifier.
            handlers.Add(new Handler(TFB.B(19011), new CheckHandler(CheckRelease)));
            handlers.Add(new Handler(TFB.B(19016), new CheckHandler(StoreCertificate)));
            handlers.Add(new Handler(TFB.B(19021), new CheckHandler(CheckVersionRange)));
            handlers.Add(new Handler(TFB.B(19026), new CheckHandler(CheckExpiryDate)));
            handlers.Add(new Handler(TFB.B(19033), new CheckHandler(CheckTicket)));
            handlers.Add(new Handler(TFB.B(19040), new CheckHandler(CheckEndDate)));
            handlers.Add(new Handler(TFB.B(19047), new CheckHandler(CheckMaintenance)));
            handlers.Add(new Handler(TFB.B(19052), new CheckHandler(CheckMachineSuffix)));
            handlers.Add(new Handler(TFB.B(19059), new CheckHandler(CheckHostId)));
            handlers.Add(new Handler(TFB.B(19066), new CheckHandler(CheckLongName)));
            handlers.Add(new Handler(TFB.B(19073), new CheckHandler(CheckCdLabel)));
            handlers.Add(new Handler(TFB.B(19080), new CheckHandler(CheckHardware)));
            handlers.Add(new Handler(TFB.B(19087), new CheckHandler(CheckProductName)));
            handlers.Add(new Handler(TFB.B(19110), new CheckHandler(CheckCertificateHash)));
            handlers.Add(new Handler(TFB.B(17348), new CheckHandler(CheckClientFlag)));
            handlers.Add(new Handler(TFB.B(19125), new CheckHandler(AcceptAlways)));
            handlers.Add(new Handler(TFB.B(19132), new CheckHandler(AddMonitoredFeatures)));
            handlers.Add(new Handler(TFB.B(19159), new CheckHandler(AddDiscardedFeature)));
        }

        /// <summary>
        /// The platform passed to Evaluate by XB for every queued feature.
        /// </summary>
        private byte[] ProductPlatformId
        {
            get
            {
                return productPlatformId;
            }
        }

        /// <summary>
        /// Selects the id that matches the process bitness: IntPtr.Size is 8 in a 64-bit process,
        /// giving "41", otherwise "40".
        /// </summary>
        private byte[] NativePlatformId
        {
            get
            {
                // Any size other than 8 is treated as 32-bit.
                if (System.IntPtr.Size != 8)
                {
                    return platformId32;
                }
                else
                {
                    return platformId64;
                }
            }
        }

        /// <summary>
        /// CheckRelease requires the first byte of its first argument to equal this character.
        /// </summary>
        private char ReleaseCharacter
        {
            get
            {
                return '5';
            }
        }

        /// <summary>
        /// The release recorded by the last CheckRelease call; it holds JBB's default until a rule
        /// with that check has run.
        /// </summary>
        public JBB RB
        {
            get
            {
                return certificateRelease;
            }
        }

        /// <summary>
        /// 是否设置了许可证字符串
        /// </summary>
        private bool HasLicenseString
        {
            // True only for a non-null, non-empty string; an empty string counts as no license
            // string.
            get
            {
                bool myLicense = false;

                if (licenseString != null && licenseString != string.Empty)
                {
                    myLicense = true;
                }

                return myLicense;
            }
        }

        /// <summary>
        /// 设置许可证字符串
        /// </summary>
        public void TB(string license)
        {
            mutex.WaitOne();
            // Setting the same string again changes nothing; otherwise parsed state and both
            // feature lists are cleared, so features queued before this call are lost and must be
            // queued again.
            if (licenseString != license)
            {
                licenseString = license;
                // An existing NB is shut down through Q only when O reports true; in every case
                // the field is reset by ClearLicenseContent below.
                if (NB != null && NB.O())
                {
                    NB.Q();
                    NB = null;
                }

                ClearLicenseContent();
            }
            mutex.ReleaseMutex();
        }

        /// <summary>
        /// 设置年份，用于确定许可证许可的版本
        /// </summary>
        public void UB(uint vYear, uint vModule, uint mYear, uint mModule)
        {
            // Only stores the values; CheckMaintenance reads them when a license rule asks for
            // them.
            mutex.WaitOne();
            versionYear = vYear;
            versionModule = vModule;
            maintenanceYear = mYear;
            maintenanceModule = mModule;

            mutex.ReleaseMutex();
        }

        /// <summary>
        /// 设置长名字用于注册表键值的查找
        /// </summary>
        public void VB(string name)
        {
            // The name is used on the next XB call for the registry path and for name comparisons.
            mutex.WaitOne();
            keyName = name;
            mutex.ReleaseMutex();
        }

        /// <summary>
        /// 设置许可证
        /// </summary>
        public void WB(ImGearLicenseFeature feature, int percent)
        {
            mutex.WaitOne();
            // The feature's integer value as decimal text, passed through IBB.A, is the key
            // compared with group entries; for example feature 12 becomes the key "12".
            QueueFeature(IBB.A(((int)feature).ToString()), percent);
            mutex.ReleaseMutex();
        }

        /// <summary>
        /// 检查许可证
        /// </summary>
        public bool XB()
        {
            // Features are taken from the end of pendingFeatures, so the earliest queued is
            // processed last. The return value is that last result; with nothing queued, valid
            // keeps its initial true.
            mutex.WaitOne();

            int index = 0;
            int count = pendingFeatures.Count;
            byte[] feature = null;
            bool valid = true;
            int validCount = 0;
            byte[] content = null;

            // The mutex is released before the error is reported so it is not left held.
            if (keyName == null || keyName == string.Empty)
            {
                mutex.ReleaseMutex();
                ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(16477));
            }

            // License content is read only when something is queued, so an empty queue does not
            // touch the registry or any file.
            if (count > 0)
            {
                content = ReadLicenseContent();
            }

            for (; count > 0; count--)
            {
                // The feature is removed before evaluation, so it is not checked twice.
                feature = (byte[])pendingFeatures[count - 1];
                pendingFeatures.RemoveAt(count - 1);

                valid = Evaluate(content, ProductPlatformId, feature);

                validCount = validFeatures.Count;

                index = 0;
                // Linear search for the feature among previously granted keys; index equals
                // validCount when absent.
                while (index < validCount)
                {
                    if (StringEquals((byte[])validFeatures[index], 0, feature, 0)) break;
                    index++;
                }

                // A granted feature is added once, and a refused one is removed if present, so
                // validFeatures tracks the latest result of each key.
                if (valid)
                {
                    if (index >= validCount)
                    {
                        validFeatures.Add(feature);
                    }
                }
                else
                {
                    if (index < validCount)
                    {
                        validFeatures.RemoveAt(index);
                    }
                }
            }

            mutex.ReleaseMutex();

            // Example: queue A, then B. B is checked first and A last, so the return value is A's
            // result, while validFeatures reflects both.
            return valid;
        }

        /// <summary>
        /// The input is ignored; the result is always a one-character string containing NUL.
        /// </summary>
        public string YB(string input)
        {
            return new string('\0', 1);
        }

        private void Initialize(char release, byte[] platform, int major, int minor)
        {
            releaseCode = release;
            platformId = platform;
            versionMajor = major;
            versionMinor = minor;

            // The default key name is set here, so XB can run before any VB call.
            VB(TFB.B(16574));
        }

        /// <summary>
        /// 处理读取许可证文件时的异常
        /// </summary>
        private void HandleFileError(Exception ex)
        {
            // FileNotFoundException and DirectoryNotFoundException both derive from IOException,
            // so every IOException becomes a LICENSE_FILE_UNREADABLE warning and the caller
            // returns null. Any other exception is rethrown.
            if (ex is FileNotFoundException || ex is IOException || ex is DirectoryNotFoundException)
            {
                ImGearWarning.D(ImGearErrorCodes.LICENSE_FILE_UNREADABLE, TFB.B(16591));
                return;
            }
            throw ex;
        }

        /// <summary>
        /// Returns the text of this assembly's manifest resource named by TFB.B(16771), or null
        /// when there is no such resource or it cannot be read.
        /// </summary>
        private string ReadEmbeddedLicense()
        {
            Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(TFB.B(16771));

            if (s == null) return null;

            string rs = null;
            try
            {
                // Disposing the reader also closes the resource stream.
                using (StreamReader sr = new StreamReader(s))
                {
                    rs = sr.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                HandleFileError(e);
            }

            return rs;
        }

        /// <summary>
        /// 在许可证文件中获取内容
        /// </summary>
        /// <returns>没有发现该文件,返回 null</returns>
        private string ReadLicenseFile()
        {
            // Returns the whole file text, or null when the file does not exist or an IO error is
            // turned into a warning.
            string s = TFB.B(16820);

            if (!File.Exists(s))
            {
                return null;
            }

            string content = null;

            try
            {
                using (StreamReader sr = new StreamReader(s))
                {
                    content = sr.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                HandleFileError(e);
            }

            return content;
        }

        /// <summary>
        /// 获取许可证内容
        /// </summary>
        private byte[] ReadLicenseContent()
        {
            string c = string.Empty;

            // A non-empty license string wins, and no other source is consulted.
            if (HasLicenseString)
            {
                c = licenseString;
            }
            else
            {
                // The key path is formatted with keyName, so each product name reads its own
                // registry key.
                string path = string.Format(TFB.B(16849), keyName);

                // The value name combines releaseCode, the product platform id and the major
                // version. If it is missing, the same name built with the native platform id is
                // tried next.
                string n = string.Format(TFB.B(16912), releaseCode, IBB.E(platformId), versionMajor);
                c = NativeRegistry.ReadMachineValue(path, n);

                if (c == null)
                {
                    n = string.Format(TFB.B(16912), releaseCode, IBB.E(NativePlatformId), versionMajor);
                    c = NativeRegistry.ReadMachineValue(path, n);
                }

                // Fallback order after the registry: the license file, then the embedded resource.
                // Only if all four sources return null is NOT_LICENSED reported, naming the path
                // and the last value name tried.
                if (c == null)
                {
                    c = ReadLicenseFile();
                }

                if (c == null)
                {
                    c = ReadEmbeddedLicense();
                }

                if (c == null)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, string.Format(TFB.B(16935), path, n));
                }
            }

            // Each character is narrowed to its low 8 bits, so the parser works on single-byte
            // text.
            char[] cc = c.ToCharArray();

            byte[] cb = new byte[cc.Length];

            for (int i = 0; i < cc.Length; i++)
            {
                cb[i] = (byte)cc[i];
            }

            return cb;
        }

        /// <summary>
        /// Queues key for XB unless it is already granted and sampling skips it. Granted means that
        /// no validFeatures key excludes it (IsExcluded) and at least one includes it (IsIncluded).
        /// </summary>
        private void QueueFeature(byte[] key, int percent)
        {
            bool b = true;

            // 101 is above any value Next(100) can return, so the r <= percent test below can pass
            // only when r was actually drawn.
            int r = 101;

            // Exclusion is checked first: one matching exclusion makes the key ungranted, whatever
            // inclusions exist.
            foreach (byte[] keyb in validFeatures)
            {
                if (IsExcluded(key, keyb))
                {
                    b = false;
                    break;
                }
            }
            if (b)
            {
                b = false;
                foreach (byte[] keyb in validFeatures)
                {
                    if (IsIncluded(key, keyb))
                    {
                        b = true;
                        break;
                    }
                }
            }

            // A granted key with percent 0 is never re-checked.
            if (percent == 0 && b) return;

            // Granted keys with a partial percent are re-checked at random. With percent 25,
            // Next(100) returns 0 to 99, and the 26 values 0 to 25 queue the key.
            if (percent != 100 && b)
            {
                r = new Random().Next(100);
            }

            // Ungranted keys and percent 100 are always queued; a negative percent never queues a
            // granted key, because r is never negative.
            if (percent == 100 || r <= percent || !b)
            {
                // A key already waiting in pendingFeatures is not added again.
                bool existSw = false;
                foreach (byte[] keyItem in pendingFeatures)
                {
                    if (StringEquals(key, 0, keyItem, 0))
                    {
                        existSw = true;
                        break;
                    }
                }
                if (!existSw)
                {
                    pendingFeatures.Add(key);
                }
            }
        }

        /// <summary>
        /// A pattern equal to the decimal text of int.MinValue excludes every key; a pattern made
        /// of '-' and a key excludes exactly that key, for example "-12" excludes "12".
        /// </summary>
        private bool IsExcluded(byte[] src, byte[] pattern)
        {
            // StringEquals compares bytes up to the shorter array span, so the pattern must be the
            // exact text, not only share its prefix.
            if (StringEquals(pattern, 0, IBB.A(int.MinValue.ToString()), 0))
            {
                return true;
            }
            else
            if (pattern[0] == '-' && StringEquals(src, 0, pattern, 1))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A pattern matches when it equals the key exactly or is the wildcard "0", for example "0"
        /// includes "12".
        /// </summary>
        private bool IsIncluded(byte[] src, byte[] pattern)
        {
            if (StringEquals(src, 0, pattern, 0))
            {
                return true;
            }
            else
            if (StringEquals(pattern, 0, IBB.A(((int)0).ToString()), 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A group applies when its name equals the requested platform, the product platform, the
        /// native platform or the any-platform id. The last three tests ignore the platform
        /// argument, so such groups apply to every request.
        /// </summary>
        private bool MatchesPlatform(byte[] platform, byte[] pattern)
        {
            if (StringEquals(platform, 0, pattern, 0))
            {
                return true;
            }
            if (StringEquals(pattern, 0, ProductPlatformId, 0))
            {
                return true;
            }
            if (StringEquals(pattern, 0, NativePlatformId, 0))
            {
                return true;
            }
            if (StringEquals(pattern, 0, anyPlatformId, 0))
            {
                return true;
            }
            return false;
        }

        private bool Evaluate(byte[] content, byte[] platform, byte[] feature)
        {
            bool rs = false;

            // The CRC covers every content byte, so any change to the license text forces a
            // reparse.
            uint inCrc = Crc32.Compute(content);
            if (inCrc != contentCrc)
            {
                // Old groups, expression and feature lists are dropped before reparsing, so rules
                // from different content never mix.
                ClearLicenseContent();

                contentValid = ParseLicense(content, 0);

                // The CRC is recorded only after a successful parse, so content that fails to
                // parse is parsed again on every call.
                if (contentValid)
                {
                    contentCrc = inCrc;
                }
            }

            if (contentValid)
            {
                bool decided = false;

                // First pass: any exclusion in any applicable group refuses the feature, even when
                // another group includes it.
                foreach (Group nt in groups)
                {
                    if (MatchesPlatform(platform, nt.Name))
                    {
                        foreach (byte[] nx in nt.Entries)
                        {
                            if (IsExcluded(feature, nx))
                            {
                                rs = false;
                                decided = true;
                                break;
                            }
                        }
                    }
                    if (decided) break;
                }

                // Second pass: the first applicable inclusion runs the shared rule expression, and
                // its result becomes the answer. A feature that no entry includes stays refused.
                if (!decided)
                {
                    foreach (Group nt in groups)
                    {
                        if (MatchesPlatform(platform, nt.Name))
                        {
                            foreach (byte[] nx in nt.Entries)
                            {
                                if (IsIncluded(feature, nx))
                                {
                                    // The expression does not depend on the feature: every
                                    // included feature gets the same rule result.
                                    rs = EvaluateExpression();
                                    decided = true;
                                    break;
                                }
                            }
                        }
                        if (decided) break;
                    }
                }
            }

            return rs;
        }

        /// <summary>
        /// The header must parse before the body; index advances through both so the body continues
        /// where the header stopped.
        /// </summary>
        private bool ParseLicense(byte[] sign, int index)
        {
            bool fgResult = false;
            if (ParseHeader(sign, ref index))
            {
                fgResult = ParseBody(sign, ref index);
            }
            return fgResult;
        }

        /// <summary>
        /// Expects a Value token of the form major.minor followed by a '.' token. For the text
        /// "2.0." ReadNumber reads "2.0", backs up before the second '.', and the next token is the
        /// '.'.
        /// </summary>
        private bool ParseHeader(byte[] src, ref int index)
        {
            bool rtn = false;
            Token tag = new Token();

            if (NextToken(src, ref index, tag))
            {
                // A first token of any other type makes the header fail without an error message.
                if (tag.Type == (int)TokenType.Value)
                {
                    // The token buffer is 255 bytes but only the first 50 are copied, so a longer
                    // header is cut off.
                    Array.Copy((byte[])tag.Value, 0, versionBuffer, 0, versionBuffer.Length);
                    string[] parts = IBB.E(versionBuffer).Split(new char[] { '.' });
                    // Exactly one dot with digits on both sides is required; anything else reports
                    // a malformed header.
                    if (parts.Length == 2 && parts[0].Length > 0 && parts[1].Length > 0)
                    {
                        // For "2.0" the parts are "2" and "0": the major is read at offset 0 with
                        // length 1 and the minor at offset 2 with length 1, which skips the dot.
                        int major = IBB.G(versionBuffer, 0, parts[0].Length);
                        int minor = IBB.G(versionBuffer, parts[0].Length + 1, parts[1].Length);
                        // Only header 2.0 is accepted; any other well-formed number reports an
                        // unsupported-format error.
                        if (major == 2 && minor == 0)
                        {
                            if (NextToken(src, ref index, tag) && tag.Type == '.')
                            {
                                rtn = true;
                            }
                        }
                        else
                        {
                            ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(17052));
                        }
                    }
                    else
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(17113));
                    }
                }
            }

            return rtn;
        }

        /// <summary>
        /// Computes the MD5 over the certificate text with the span right after a marker
        /// overwritten by a filler string of the same length, so that span's own characters do not
        /// affect the digest. Example: marker at position 10 with length 5 and a filler of 32
        /// characters replaces characters 15 to 46.
        /// </summary>
        private bool ComputeCertificateHash(byte[] certificate)
        {
            // The text ends at the certificate's terminating zero.
            string text = IBB.E(StringLength(certificate, 0), certificate, 0);
            bool found = false;
            string marker = TFB.B(17172);
            int position = text.IndexOf(marker);
            // A certificate without the marker is reported as NOT_LICENSED.
            if (position >= 0)
            {
                string filler = TFB.B(17195);
                int start = position + marker.Length;
                // The text must extend at least filler.Length characters past the marker;
                // otherwise Substring throws ArgumentOutOfRangeException.
                int rest = start + filler.Length;
                byte[] hash = ImGearMd5Hash.ComputeHash(IBB.A(string.Concat(text.Substring(0, start), filler, text.Substring(rest, text.Length - rest))));
                string hex = string.Empty;
                // Each digest byte is formatted with the TFB.B(17260) format string and appended
                // in order, giving certificateHash for CheckCertificateHash.
                foreach (byte b in hash)
                {
                    hex += string.Format(TFB.B(17260), b);
                }
                certificateHash = hex;
                found = true;
            }
            else
            {
                ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(17052));
            }
            return found;
        }

        /// <summary>
        /// The rest of the license after the header is an encoded certificate. It is decoded,
        /// hashed, and then written back over the source so the group and rule parser reads the
        /// decoded text.
        /// </summary>
        private bool ParseBody(byte[] src, ref int index)
        {
            bool rtn = false;
            byte[] certificate = null;

            // DecodeCertificate reads from index but leaves it unchanged, so the later parse
            // starts at the same position.
            if (DecodeCertificate(src, index, ref certificate))
            {
                if (ComputeCertificateHash(certificate))
                {
                    // The decoded text, with its terminating zero, is copied over src at index. It
                    // is shorter than the encoded text (about half), so it fits, and the zero ends
                    // tokenizing there.
                    CopyString(src, index, certificate, 0);
                    rtn = ParseRules(src, ref index);
                }
            }
            else
            {
                // Failing to decode is reported as NOT_LICENSED.
                ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(17273));
            }

            return rtn;
        }

        private bool ParseRules(byte[] src, ref int index)
        {
            bool rtn = false;

            // The group list must come first, followed by the braced rule expression.
            if (ParseGroups(src, ref index))
            {
                rtn = ParseExpression(src, ref index);
            }

            return rtn;
        }

        /// <summary>
        /// Parses [ {names} (entries), {names} (entries) ... ]. Every entry in parentheses is added
        /// to every group named in the braces before it. Example: [{"40","41"}("1","-7")] gives
        /// groups 40 and 41, each with entries "1" and "-7".
        /// </summary>
        private bool ParseGroups(byte[] src, ref int index)
        {
            Token tag = new Token();
            bool rtn = false;
            bool failed = false;
            // Holds the group indexes named in one brace list, so a single list can name at most
            // 50 groups.
            int[] groupIndexes = new int[50];
            int count = 0;
            int k = 0;

            if (NextToken(src, ref index, tag))
            {
                if (tag.Type == '[')
                {
                    if (NextToken(src, ref index, tag))
                    {
                        // Each iteration parses one {names}(entries) pair; after ')' only ','
                        // followed by '{' continues the list, and ']' ends it successfully.
                        while (tag.Type == '{')
                        {
                            count = 0;
                            if (NextToken(src, ref index, tag) && tag.Type == (int)TokenType.Value)
                            {
                                // Names are Value tokens; a name already seen reuses its group, so
                                // entries from several pairs can collect in one group.
                                groupIndexes[count] = FindOrAddGroup(tag);
                                count++;
                                if (NextToken(src, ref index, tag))
                                {
                                    while (tag.Type == ',')
                                    {
                                        if (NextToken(src, ref index, tag) && tag.Type == (int)TokenType.Value)
                                        {
                                            groupIndexes[count] = FindOrAddGroup(tag);
                                            count++;
                                            if (!NextToken(src, ref index, tag))
                                            {
                                                failed = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            if (!failed && tag.Type == '}')
                            {
                                // At least one entry must follow '('; the do-while then adds it to
                                // each named group.
                                if (NextToken(src, ref index, tag) && tag.Type == '(' && NextToken(src, ref index, tag) && tag.Type == (int)TokenType.Value)
                                {
                                    k = 0;
                                    do
                                    {
                                        AddGroupEntry(tag, groupIndexes[k]);
                                        k++;
                                    } while (k < count);

                                    if (NextToken(src, ref index, tag))
                                    {
                                        while (tag.Type == ',')
                                        {
                                            if (NextToken(src, ref index, tag) && tag.Type == (int)TokenType.Value)
                                            {
                                                k = 0;
                                                do
                                                {
                                                    AddGroupEntry(tag, groupIndexes[k]);
                                                    k++;
                                                } while (k < count);

                                                if (!NextToken(src, ref index, tag))
                                                {
                                                    failed = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Any token after ')' other than ',' or ']' fails the list, and so
                            // does input ending there.
                            if (!failed && tag.Type == ')')
                            {
                                if (!NextToken(src, ref index, tag))
                                {
                                    continue;
                                }
                                if (tag.Type == ',')
                                {
                                    if (NextToken(src, ref index, tag))
                                    {
                                        continue;
                                    }
                                    failed = true;
                                    break;
                                }
                                // Only reaching ']' returns true; every other exit leaves rtn
                                // false.
                                if (tag.Type == ']')
                                {
                                    rtn = true;
                                    break;
                                }
                                failed = true;
                                break;
                            }
                            failed = true;
                            break;
                        }
                    }
                }
            }

            return rtn;
        }

        /// <summary>
        /// Parses { term (op term)* } into postfix order. Operators have no precedence and apply
        /// left to right: { (a) &amp; (b) | (c) } becomes a b &amp; c |, meaning (a &amp; b) | c.
        /// </summary>
        private bool ParseExpression(byte[] src, ref int index)
        {
            Token tag = new Token();
            Token op = new Token();
            bool rtn = false;
            bool failed = false;

            if (NextToken(src, ref index, tag))
            {
                if (tag.Type == '{')
                {
                    // ParseTerm leaves the token after the term in tag, which is why the loop can
                    // test it for an operator directly.
                    if (ParseTerm(src, ref index, tag))
                    {
                        while (tag.Type == '|' || tag.Type == '&')
                        {
                            int type = tag.Type;
                            if (!ParseTerm(src, ref index, tag))
                            {
                                failed = true;
                                break;
                            }
                            // The operator is pushed after its right operand has been pushed,
                            // which produces postfix order.
                            op.Type = type;
                            PushToken(op);
                        }

                        // The expression must close with '}'; anything else fails the parse.
                        if (!failed && tag.Type == '}')
                        {
                            rtn = true;
                        }
                    }
                }
            }

            return rtn;
        }

        /// <summary>
        /// Reads one argument, pushes it, and then reads the token after it into tag for the
        /// caller. TokenType.Number through TokenType.Value are accepted, though the lexer produces
        /// only Value among them.
        /// </summary>
        private bool ParseArgument(byte[] src, ref int index, Token tag)
        {
            bool rtn = false;

            if (NextToken(src, ref index, tag) && tag.Type >= (int)TokenType.Number && tag.Type <= (int)TokenType.Value)
            {
                PushToken(tag);
                if (NextToken(src, ref index, tag))
                {
                    rtn = true;
                }
            }

            return rtn;
        }

        /// <summary>
        /// A term is ( identifier [, argument]* ). It is pushed as the arguments, then a Count
        /// token holding their number, then the identifier, and tag holds the following token on
        /// return.
        /// </summary>
        private bool ParseTerm(byte[] src, ref int index, Token tag)
        {
            bool rtn = false;
            bool failed = false;
            int argCount = 0;
            Token countTag = new Token();
            Token nameTag = null;

            if (NextToken(src, ref index, tag))
            {
                if (tag.Type == '!')
                {
                    rtn = ParseTerm(src, ref index, tag);
                }
                else if (tag.Type == '(' && NextToken(src, ref index, tag))
                {
                    if (tag.Type == (int)TokenType.Identifier)
                    {
                        // The identifier is copied because tag is reused for the arguments that
                        // follow.
                        nameTag = tag.Copy();
                        if (NextToken(src, ref index, tag))
                        {
                            // Each ',' introduces one argument; argCount records how many
                            // EvaluateExpression must pop for this identifier.
                            while (tag.Type == ',')
                            {
                                if (!ParseArgument(src, ref index, tag))
                                {
                                    failed = true;
                                    break;
                                }
                                argCount++;
                            }
                        }
                    }

                    // Example: (ver,"1.0","9.9") pushes Value "1.0", Value "9.9", Count 2 and
                    // Identifier ver, in that order.
                    if (!failed && tag.Type == ')')
                    {
                        // The term succeeds only when another token follows ')', because a term is
                        // always followed by an operator or the closing '}'.
                        if (NextToken(src, ref index, tag))
                        {
                            rtn = true;
                        }
                        countTag.Type = (int)TokenType.Count;
                        countTag.Value = argCount;
                        PushToken(countTag);
                        PushToken(nameTag);
                    }
                }
            }

            return rtn;
        }

        /// <summary>
        /// Runs the postfix expression. Values and counts are pushed; each identifier pops its
        /// count and arguments, runs its handler and pushes a Boolean; '&amp;' and '|' combine the
        /// top two Booleans. Every handler in the sequence runs, because the operators do not
        /// short-circuit.
        /// </summary>
        private bool EvaluateExpression()
        {
            // A fresh stack for each run; nothing carries over between evaluations except fields
            // that handlers set.
            StackEntry[] stack = new StackEntry[StackSize];
            int top = 0;
            int argCount = 0;
            byte[][] args = null;
            int i;
            CheckHandler check;
            bool clientFlagChecked = false;
            bool result = false;

            foreach (Token tag in expression)
            {
                switch (tag.Type)
                {
                    case '&':
                    case '|':
                        // The right operand is popped, and the result replaces the left operand in
                        // place. Fewer than two entries, or operands that are not both Boolean,
                        // are reported as INTERNAL_FAILURE.
                        top--;
                        if (top >= 1)
                        {
                            if (stack[top - 1].Type == (int)TokenType.Boolean && stack[top].Type == (int)TokenType.Boolean)
                            {
                                if (tag.Type == '|')
                                {
                                    stack[top - 1].Value = (bool)stack[top - 1].Value | (bool)stack[top].Value;
                                }
                                else
                                {
                                    stack[top - 1].Value = (bool)stack[top - 1].Value & (bool)stack[top].Value;
                                }
                            }
                            else
                            {
                                ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE, TBB.A, 0, 0);
                            }
                        }
                        else
                        {
                            ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE, TBB.A, 0, 0);
                        }
                        break;

                    // All literal kinds are stored with type Value, since handlers only see bytes.
                    case (int)TokenType.Number:
                    case (int)TokenType.Date:
                    case (int)TokenType.Hex:
                    case (int)TokenType.Value:
                        if (top < StackSize)
                        {
                            stack[top].Type = (int)TokenType.Value;
                            stack[top++].Value = tag.Value;
                        }
                        else
                        {
                            ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE, TBB.A, 0, 0);
                        }
                        break;

                    case (int)TokenType.Count:
                        if (top < StackSize)
                        {
                            stack[top].Type = (int)TokenType.Count;
                            stack[top++].Value = tag.Value;
                        }
                        else
                        {
                            ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE, TBB.A, 0, 0);
                        }
                        break;

                    case (int)TokenType.Identifier:
                        // The Count token pushed by ParseTerm sits directly below the identifier,
                        // so it must be on top here.
                        if (stack[top - 1].Type == (int)TokenType.Count)
                        {
                            top--;
                            if (top >= 0)
                            {
                                // Example: the stack holds Value "1.0", Value "9.9" and Count 2,
                                // so top is 3. Popping the count leaves top at 2, and the
                                // arguments are slots 0 and 1, in rule order.
                                argCount = (int)stack[top].Value;
                                args = new byte[argCount][];
                            }
                            else
                            {
                                ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE, TBB.A, 0, 0);
                            }

                            for (i = 0; i < argCount; i++)
                            {
                                if (top - argCount + i >= 0)
                                {
                                    // Each argument is cloned, so a handler cannot alter the
                                    // stored expression.
                                    byte[] p = (byte[])stack[top - argCount + i].Value;
                                    args[i] = (byte[])p.Clone();
                                }
                                else
                                {
                                    ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE, TBB.A, 0, 0);
                                }
                            }

                            // The arguments are dropped, and the Boolean result takes the lowest
                            // slot they used.
                            top -= argCount;

                            check = null;
                            // The first handler whose key equals the identifier byte for byte runs
                            // the check.
                            foreach (Handler it in handlers)
                            {
                                if (StringEquals(it.Key, 0, (byte[])tag.Value, 0))
                                {
                                    check = it.Check;
                                    break;
                                }
                            }

                            if (StartsWith((byte[])tag.Value, 0, IBB.A(TFB.B(17348)), 0, 0))
                            {
                                clientFlagChecked = true;
                            }

                            // An identifier with no handler is accepted only when its first three
                            // bytes equal those of TFB.B(17355); any other unknown identifier is
                            // reported as INTERNAL_FAILURE.
                            if (check != null)
                            {
                                result = check(args);
                            }
                            else
                            if (StartsWith((byte[])tag.Value, 0, IBB.A(TFB.B(17355)), 0, 3))
                            {
                                result = true;
                            }
                            else
                            {
                                ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE, TBB.A, 0, 0);
                            }

                            // The handler's result is pushed as a Boolean for the operators that
                            // follow.
                            stack[top].Type = (int)TokenType.Boolean;
                            stack[top].Value = result;
                            top++;
                        }
                        break;

                    default:
                        break;
                }
            }

            // A well-formed expression leaves exactly one Boolean; any other stack depth is
            // reported as INTERNAL_FAILURE.
            if (top == 1)
            {
                if ((bool)stack[0].Value && !clientFlagChecked)
                {
                    if (HasLicenseString)
                    {
                        stack[0].Value = false;
                    }
                }

                result = (bool)stack[0].Value;
            }
            else
            {
                ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE, TBB.A, 0, 0);
            }

            return result;
        }

        /// <summary>
        /// Decodes the zero-terminated text at src[index] into len / 2 - 1 bytes plus a terminating
        /// zero, where len is the text length. Three key characters hidden in the text give a
        /// number a; the character pairs are mapped through a key-dependent substitution and then
        /// XORed with a stream seeded from a, a*a and a*a*a.
        /// </summary>
        private bool DecodeCertificate(byte[] src, int index, ref byte[] content)
        {
            byte[] p;

            int len = StringLength(src, index);

            // Example: a text of 10 characters gives subLen 4, so 4 output bytes come from the
            // first 8 characters.
            int subLen = len / 2 - 1;
            byte[] keyBf = new byte[4];

            p = new byte[3 * len];

            int a;
            int b;
            int d;
            int i;

            byte[] rand = new byte[3 * len];

            // A working copy with room for the zero, so src is not changed.
            byte[] vBytes = new byte[len + 1];
            vBytes[0] = 0;

            CopyString(vBytes, 0, src, index);

            int vert_length = StringLength(vBytes, 0);

            // The key characters sit at positions 0, subLen and length-4. With length 10 these are
            // 0, 4 and 6.
            keyBf[0] = vBytes[0];
            keyBf[1] = vBytes[subLen];
            keyBf[2] = vBytes[vert_length - 4];

            // The last three characters are moved into the key positions before decoding; with
            // length 10, characters 7, 8 and 9 go to positions 0, 4 and 6.
            vBytes[0] = vBytes[vert_length - 3];
            vBytes[subLen] = vBytes[vert_length - 2];
            vBytes[vert_length - 4] = vBytes[vert_length - 1];

            // Each key character's index in the TFB.B(17362) alphabet is weighted by 100, 10 and
            // 1. Indexes 1, 2 and 3 give a = 123.
            a = TFB.B(17362).IndexOf((char)keyBf[0]) * 100 + TFB.B(17362).IndexOf((char)keyBf[1]) * 10 + TFB.B(17362).IndexOf((char)keyBf[2]);

            // b = a*a and d = a*a*a use int arithmetic, so large values of a wrap around without
            // error.
            b = a * a;
            d = b * a;

            DecodeSubstitution(p, subLen, a, vBytes);
            GenerateStream(a, b, d, subLen, rand);

            content = new byte[subLen + 1];

            // A decoded byte of 128 or more is rejected as NOT_LICENSED, so a successful decode is
            // always 7-bit text.
            for (i = 0; i < subLen; i++)
            {
                content[i] = (byte)(p[i] ^ rand[i]);

                if ((sbyte)content[i] < 0 || content[i] > 127)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(17273));
                    return false;
                }
            }

            // The terminator lets the result be used by CopyString and StringLength like any other
            // buffer.
            content[i] = 0;
            return true;
        }

        /// <summary>
        /// Turns each pair of characters in txt into one byte: the first character's position in
        /// key1 gives the low 4 bits and the second's position in key2 gives the high 4 bits. A
        /// character not in the table contributes 0.
        /// </summary>
        private void DecodeSubstitution(byte[] dst, int maxLen, int sm, byte[] txt)
        {
            int a, x;
            byte[] key = IBB.A(TFB.B(17362));
            int cs = key.Length;
            byte[] key1 = new byte[16];
            byte[] key2 = new byte[16];

            byte[] addInfo = new byte[RandomStreamLength];

            int sm1;
            int sm2;
            int sm3;

            byte[] tmp2 = new byte[cs + 1];

            // The sum of the alphabet bytes, combined with sm through XOR, AND and OR, seeds a
            // 32-byte stream that selects both tables.
            int temp1 = Checksum(key);
            sm1 = sm ^ temp1;
            sm2 = sm & temp1;
            sm3 = sm | temp1;
            CopyString(tmp2, 0, key, 0);

            GenerateStream(sm1, sm2, sm3, RandomStreamLength, addInfo);

            // Each step picks an unused alphabet character and moves the last remaining one into
            // its slot, so key1 and key2 hold 32 distinct characters between them. The alphabet
            // must have at least 32 characters.
            for (int i = 0; i < 16; i++)
            {
                // The pool shrinks by one on each pick, so the modulus uses the current pool size.
                a = addInfo[i] % cs;
                key1[i] = tmp2[a];
                tmp2[a] = tmp2[--cs];

                a = addInfo[16 + i] % cs;
                key2[i] = tmp2[a];
                tmp2[a] = tmp2[--cs];
            }

            int len1 = key1.Length;
            int len2 = key2.Length;

            Array.Clear(dst, 0, dst.Length);
            int i0 = 0;
            int xi = 0;

            while (i0 < maxLen)
            {
                x = 0;
                for (; x < len1; x++)
                {
                    if (key1[x] == txt[xi])
                    {
                        dst[i0] = (byte)x;
                        break;
                    }
                }

                x = 0;
                for (; x < len2; x++)
                {
                    if (key2[x] == txt[xi + 1])
                    {
                        // Example: the pair (key1[3], key2[10]) gives 3 | (10 << 4), which is 0xA3
                        // or 163.
                        dst[i0] = (byte)(dst[i0] | (x << 4));
                        break;
                    }
                }

                // Output advances by one byte for every two input characters.
                i0++;
                xi += 2;
            }
        }

        /// <summary>
        /// Linear congruential generator: r starts as b cut to 16 bits, each step sets r to (a*r +
        /// d) mod 65535, and the low byte of r is emitted. With a = 2, b = 4 and d = 8 the values
        /// of r are 16 and then 40.
        /// </summary>
        private void GenerateStream(int a, int b, int d, int maxLen, byte[] output)
        {
            int u;
            UInt16 r = (UInt16)b;
            for (u = 0; u < maxLen; u++)
            {
                // The product is computed in int and may overflow for large a before the modulus
                // and the 16-bit cast.
                r = (UInt16)((a * r + d) % 65535);
                output[u] = (byte)(r % 256);
            }
        }

        /// <summary>
        /// Returns the index of the group whose name equals the token, appending a new empty group
        /// when none matches, so the index always refers to a group of that name.
        /// </summary>
        private int FindOrAddGroup(Token tag)
        {
            int ret;
            int sz = groups.Count;
            for (ret = 0; ret < sz; ret++)
            {
                if (StringEquals(((Group)groups[ret]).Name, 0, (byte[])tag.Value, 0))
                {
                    break;
                }
            }

            // Reaching the end means no match; the new group is appended at index sz, which is the
            // value returned.
            if (ret == sz)
            {
                Group nd = new Group();
                nd.Entries = new ArrayList();
                nd.Entries.Capacity = 10;
                // The name is cloned so the group does not share the token's buffer.
                nd.Name = (byte[])((byte[])tag.Value).Clone();
                groups.Add(nd);
            }

            return ret;
        }

        private void AddGroupEntry(Token tag, int ndIx)
        {
            byte[] p = null;

            Group nd = (Group)groups[ndIx];
            // Entries are cloned and appended; a repeated entry is stored again.
            p = (byte[])((byte[])tag.Value).Clone();
            nd.Entries.Add(p);
        }

        private void PushToken(Token tag)
        {
            // The copy keeps the expression independent of the token object the parser keeps
            // reusing.
            Token cp = tag.Copy();
            expression.Add(cp);
        }

        /// <summary>
        /// Reads one token at index. Digits and signs start a number, letters an identifier, and a
        /// double quote a string; any other byte is a token only if it occurs in the TFB.B(17487)
        /// character set. Returns false at the terminating zero or on an unknown byte.
        /// </summary>
        private bool NextToken(byte[] src, ref int index, Token tag)
        {
            byte b;
            bool rtn = false;

            b = NextByte(src, ref index);
            // NextByte does not move past a zero, so at the end of input every later call also
            // returns false.
            if (b <= 0) return false;

            if (IsDigit(b) || b == '-' || b == '+')
            {
                rtn = ReadNumber(src, ref index, tag, b);
            }
            else
            if (IsLetter(b))
            {
                rtn = ReadIdentifier(src, ref index, tag, b);
            }
            else
            if (b == 34)
            {
                rtn = ReadQuoted(src, ref index, tag, b);
            }
            else
            {
                string s = TFB.B(17487);
                // A punctuation token stores the byte itself as its Type, for example '(' or ','.
                if (Contains(s, b))
                {
                    tag.Type = b;
                    rtn = true;
                }
            }

            return rtn;
        }

        // 用于权限改变
        private void ClearLicenseContent()
        {
            // Resets everything derived from license content; contentValid and contentCrc are left
            // as they are.
            expression.Clear();
            groups.Clear();
            validFeatures.Clear();
            pendingFeatures.Clear();
            NB = null;
        }

        /// <summary>
        /// Reads a Value token that starts with c, always of type Value. Accepted shapes are
        /// digits.digits, dd/dd/dddd, a hex form with 'x', and digits followed by 'M' or 'H' and
        /// more digits, besides a plain integer.
        /// </summary>
        private bool ReadNumber(byte[] app, ref int posIdx, Token tag, byte c)
        {
            bool rtn = false;
            byte nc;
            byte[] b = new byte[MaxTokenLength];
            int bIdx = 0;

            // Every numeric form becomes a Value token, so rule handlers receive the text rather
            // than a parsed number.
            tag.Type = (int)TokenType.Value;
            byte[] ret = new byte[MaxTokenLength];

            b[bIdx++] = c;
            nc = NextByte(app, ref posIdx);

            // The 254 limit keeps room for the terminator within the 255-byte buffer.
            while (nc > 0 && IsDigit(nc) && bIdx < 254)
            {
                b[bIdx++] = nc;
                nc = NextByte(app, ref posIdx);
            }

            // Decimal or version form: digits, a dot and digits. It succeeds only when a nonzero
            // non-digit byte follows, which is then left for the next token.
            if (nc == '.')
            {
                b[bIdx++] = nc;
                nc = NextByte(app, ref posIdx);
                while (nc > 0 && IsDigit(nc) && bIdx < 254)
                {
                    b[bIdx++] = nc;
                    nc = NextByte(app, ref posIdx);
                }

                if (nc > 0 && !IsDigit(nc) && bIdx < MaxTokenLength)
                {
                    b[bIdx] = 0;
                    Array.Copy(b, 0, ret, 0, bIdx + 1);
                    // The byte that ended the number was consumed, so the index steps back for
                    // NextToken to read it.
                    posIdx--;
                    rtn = true;
                }
            }
            else
            if (nc == '/' && bIdx == 2)
            {
                // Date form, chosen only after exactly two leading characters: two digits, '/',
                // then four digits are required, so the layout is dd/dd/dddd and one-digit parts
                // fail.
                b[bIdx++] = nc;
                nc = NextByte(app, ref posIdx);
                if (nc > 0)
                {
                    if (IsDigit(nc))
                    {
                        b[bIdx++] = nc;
                        nc = NextByte(app, ref posIdx);
                    }
                }

                if (nc > 0)
                {
                    if (IsDigit(nc))
                    {
                        b[bIdx++] = nc;
                        nc = NextByte(app, ref posIdx);

                        if (nc == '/')
                        {
                            int i = 0;
                            b[bIdx++] = nc;
                            nc = NextByte(app, ref posIdx);
                            while (nc > 0 && IsDigit(nc) && i < 4)
                            {
                                b[bIdx++] = nc;
                                nc = NextByte(app, ref posIdx);
                                ++i;
                            }

                            // Succeeds only when exactly four digits were read after the second
                            // '/'.
                            if (i == 4)
                            {
                                b[bIdx] = 0;
                                Array.Copy(b, 0, ret, 0, bIdx + 1);
                                posIdx--;
                                rtn = true;
                            }
                        }
                    }
                }
            }
            else
            if (nc == 'x')
            {
                // Hex form: digits, 'x', then any run of hex digits in either case.
                b[bIdx++] = nc;
                nc = NextByte(app, ref posIdx);
                while (nc > 0 && (IsDigit(nc) || nc >= 'a' && nc <= 'f' || nc >= 'A' && nc <= 'F') && bIdx < 254)
                {
                    b[bIdx++] = nc;
                    nc = NextByte(app, ref posIdx);
                }

                if (bIdx < MaxTokenLength)
                {
                    b[bIdx] = 0;
                    Array.Copy(b, 0, ret, 0, bIdx + 1);
                    posIdx--;
                    rtn = true;
                }
            }
            else
            if (nc == 'M' || nc == 'H')
            {
                // Host-id form: digits, 'M' or 'H', then digits, the same layout CheckHostId
                // expects after a platform prefix.
                b[bIdx++] = nc;
                nc = NextByte(app, ref posIdx);
                while (nc > 0 && IsDigit(nc) && bIdx < 254)
                {
                    b[bIdx++] = nc;
                    nc = NextByte(app, ref posIdx);
                }

                if (bIdx < MaxTokenLength)
                {
                    b[bIdx] = 0;
                    Array.Copy(b, 0, ret, 0, bIdx + 1);
                    posIdx--;
                    rtn = true;
                }
            }
            else
            if (nc > 0)
            {
                // A plain integer must be followed by a nonzero non-digit byte; a number at the
                // very end of input fails.
                if (!IsDigit(nc) && bIdx < MaxTokenLength)
                {
                    b[bIdx] = 0;
                    Array.Copy(b, 0, ret, 0, bIdx + 1);
                    posIdx--;
                    rtn = true;
                }
            }

            // On failure the token still carries the empty buffer, but callers check only the
            // result.
            tag.Value = ret;
            return rtn;
        }

        /// <summary>
        /// Reads a letter followed by letters, digits or underscores. Success requires a following
        /// nonzero byte that is not a letter or digit; that byte is left for the next token.
        /// </summary>
        private bool ReadIdentifier(byte[] app, ref int posIdx, Token tag, byte c)
        {
            int bIdx = 0;
            bool rtn = false;

            byte nc;
            byte[] b = new byte[MaxTokenLength];

            tag.Type = (int)TokenType.Identifier;
            b[bIdx] = c;
            nc = NextByte(app, ref posIdx);
            // An identifier that is the last byte of the input fails.
            if (nc <= 0) return false;

            // The loop stops at 254 so the terminator written below still fits.
            while (nc > 0 && (IsDigit(nc) || IsLetter(nc) || nc == '_') && bIdx < 254)
            {
                b[++bIdx] = nc;
                nc = NextByte(app, ref posIdx);
            }

            if (nc > 0 && bIdx < 254)
            {
                if (!IsDigit(nc))
                {
                    if (!IsLetter(nc))
                    {
                        b[++bIdx] = (byte)0;
                        posIdx--;

                        rtn = true;
                    }
                }
            }

            tag.Value = b;
            return rtn;
        }

        /// <summary>
        /// Reads bytes after the opening quote until the closing quote, which is consumed. There is
        /// no escape sequence, so a value cannot contain '"'; reaching the terminator or 254 bytes
        /// first fails.
        /// </summary>
        private bool ReadQuoted(byte[] app, ref int posIdx, Token tag, byte c)
        {
            int bIdx = 0;
            bool rtn = false;
            byte nc;
            nc = NextByte(app, ref posIdx);
            tag.Type = (int)TokenType.Value;
            byte[] b = new byte[MaxTokenLength];

            while (nc != 0 && nc != '"' && bIdx < 254)
            {
                b[bIdx++] = nc;
                nc = NextByte(app, ref posIdx);
            }

            // The closing quote becomes the buffer's terminator position.
            if (nc == '"')
            {
                b[bIdx++] = (byte)0;
                rtn = true;
            }
            else
            {
                rtn = false;
            }

            tag.Value = b;
            return rtn;
        }

        /// <summary>
        /// Returns the byte at index and advances only past nonzero bytes, so the index parks on
        /// the terminator. The array must contain a zero at or after index.
        /// </summary>
        private byte NextByte(byte[] src, ref int index)
        {
            byte rtn = src[index];
            if (rtn != 0)
            {
                ++index;
            }

            return rtn;
        }

        /// <summary>
        /// ASCII '0' to '9' only.
        /// </summary>
        private bool IsDigit(byte b)
        {
            return b >= '0' && b <= '9';
        }

        /// <summary>
        /// ASCII letters only; bytes from 128 up are not letters.
        /// </summary>
        private bool IsLetter(byte b)
        {
            return (b >= 'a' && b <= 'z') || (b >= ('A') && b <= 'Z');
        }

        /// <summary>
        /// True when any character of the set has the same value as the byte.
        /// </summary>
        private bool Contains(string sc, byte b)
        {
            char[] chs = sc.ToCharArray();
            foreach (char ch in chs)
            {
                if (ch == b) return true;
            }
            return false;
        }

        /// <summary>
        /// Copies bytes up to and including the first zero, bounded by the shorter remaining span
        /// of the two arrays; when no zero occurs in that span, the copy ends without a terminator.
        /// </summary>
        private static void CopyString(byte[] lp, int lpos, byte[] rp, int rpos)
        {
            int rsPos = rpos;
            int lsPos = lpos;
            int i;
            int min = System.Math.Min(rp.Length - rpos, lp.Length - lpos);
            for (i = 0; i < min; i++, rsPos++, lsPos++)
            {
                lp[lsPos] = rp[rsPos];
                if (lp[lsPos] == '\0')
                    break;
            }
        }

        /// <summary>
        /// Two buffers are equal when their lengths up to the first zero match and the bytes agree
        /// over the shorter remaining array span.
        /// </summary>
        private static bool StringEquals(byte[] src, int sIdx, byte[] dst, int dIdx)
        {
            int i = 0;
            int spos = sIdx;
            int dpos = dIdx;
            // Different text lengths fail at once, so "12" never equals "123".
            if (StringLength(src, sIdx) != StringLength(dst, dIdx)) return false;

            // The comparison can run past the terminators: a 2-byte "12" equals a 255-byte buffer
            // holding "12" and zeros, but two 255-byte buffers must agree in all 255 bytes.
            int min = System.Math.Min(src.Length - sIdx, dst.Length - dIdx);

            i = 0;
            while (i < min)
            {
                if (src[spos] != dst[dpos])
                    break;
                spos++;
                dpos++; i++;
            }
            return (i == min);
        }

        /// <summary>
        /// True when the first num bytes agree, with num capped by both remaining spans; with num 0
        /// the result is always true.
        /// </summary>
        private static bool StartsWith(byte[] src, int sIdx, byte[] dst, int dIdx, int num)
        {
            int i;
            int spos = sIdx;
            int dpos = dIdx;

            int min = System.Math.Min(System.Math.Min(src.Length - sIdx, dst.Length - dIdx), num);

            i = 0;
            while (i < min)
            {
                if (src[spos] != dst[dpos])
                    break;
                spos++;
                dpos++; i++;
            }
            return (i == min);
        }

        /// <summary>
        /// Counts bytes from sp up to the first zero, or up to the array end when there is no zero.
        /// </summary>
        private static int StringLength(byte[] s, int sp)
        {
            int unProcNum = s.Length;
            int i = 0;
            for (int c = sp; c < unProcNum; ++c, i++)
            {
                if (s[c] == '\0')
                    break;
            }
            return i;
        }

        /// <summary>
        /// Sum of the bytes before the first zero; DecodeSubstitution combines it with the key
        /// number.
        /// </summary>
        private static int Checksum(byte[] txt)
        {
            int rst = 0;
            for (int i = 0, len = StringLength(txt, 0); i < len; i++)
            {
                rst += txt[i];
            }

            return rst;
        }

        /// <summary>
        /// Needs at least two arguments, the first starting with ReleaseCharacter. The second
        /// argument sets certificateRelease through IBB.G and is later read by CheckMaintenance and
        /// RB.
        /// </summary>
        private bool CheckRelease(byte[][] args)
        {
            char pubSign = ReleaseCharacter;

            // Only the first byte of the first argument is tested, so "5" and "5x" both pass.
            if (args.Length >= 2 && args[0] != null && args[0][0] == pubSign && args[1] != null)
            {
                certificateRelease = (JBB)IBB.G(args[1], 0, 1);

                return true;
            }
            ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(17510));
            return false;
        }

        /// <summary>
        /// Keeps a copy of the first argument as the certificate content; passes whenever one is
        /// present.
        /// </summary>
        private bool StoreCertificate(byte[][] args)
        {
            if (args.Length >= 1 && args[0] != null)
            {
                certificateContent = (byte[])args[0].Clone();
                return true;
            }
            ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(17601));
            return false;
        }

        /// <summary>
        /// Needs a minimum and a maximum argument, each split on the TFB.B(2676) characters into
        /// major and optional minor. The library version must lie within them, comparing majors
        /// first and minors only on equal majors.
        /// </summary>
        private bool CheckVersionRange(byte[][] args)
        {
            if (args.Length >= 2)
            {
                char[] chAry = TFB.B(2676).ToCharArray();

                string[] MinArg = IBB.E(args[0].Length, args[0], 0).Split(chAry);

                string[] MaxArg = IBB.E(args[1].Length, args[1], 0).Split(chAry);

                // A part that is not a number makes int.Parse throw FormatException.
                int startCompInt = int.Parse(MinArg[0]);
                // A missing minor counts as 0 for the minimum and int.MaxValue for the maximum, so
                // a bare major covers all of that major's minors.
                int startFeature = MinArg.Length > 1 ? int.Parse(MinArg[1]) : 0;

                int endCompInt = int.Parse(MaxArg[0]);
                int endFeature = MaxArg.Length > 1 ? int.Parse(MaxArg[1]) : int.MaxValue;

                // Example: minimum parts 3 and 2, maximum part 4, version 4.5. The start test
                // passes since 3 < 4, and the end test passes since 4 == 4 and int.MaxValue >= 5.
                bool r = startCompInt < versionMajor || startCompInt == versionMajor && !(startFeature > versionMinor);

                if (r)
                {
                    r = endCompInt > versionMajor || endCompInt == versionMajor && !(endFeature < versionMinor);
                }

                if (r)
                {
                    return true;
                }
                ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(17668));
            }

            ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(17601));

            return false;
        }

        /// <summary>
        /// Needs a first argument of at least 10 characters in the dd/mm/yyyy layout. The license
        /// is valid while that day, at the hour computed below, is later than the local time now.
        /// </summary>
        private bool CheckExpiryDate(byte[][] args)
        {
            if (args.Length >= 1)
            {
                if (StringLength(args[0], 0) >= 10)
                {
                    int timezone = 0;
                    // The hour is the local UTC offset at a fixed reference date plus 5, floored
                    // at 0: an offset of -5 gives hour 0, +1 gives 6, and -8 gives 0.
                    timezone = System.TimeZone.CurrentTimeZone.GetUtcOffset(new System.DateTime(1999, 1, 1)).Hours + 5;
                    if (timezone < 0)
                    {
                        timezone = 0;
                    }
                    // The DateTime takes the four characters at offset 6 as year, the two at
                    // offset 3 as month and the two at offset 0 as day.
                    if (new System.DateTime(IBB.G(args[0], 6, 4), IBB.G(args[0], 3, 2), IBB.G(args[0], 0, 2), timezone, 0, 0) > System.DateTime.Now)
                        return true;
                }
                ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(17775));
            }

            ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(17601));
            return false;
        }

        /// <summary>
        /// Needs an argument of at least two bytes holding a day count. Searches the HKCR key named
        /// by TFB.B(18035) for a value whose decoded name equals keyName, whose decoded data holds
        /// a start and an end day.
        /// </summary>
        private bool CheckTicket(byte[][] args)
        {
            // Too short an argument returns false without reporting an error.
            if (args.Length == 0 || args[0].Length < 2)
                return false;

            RegistryKey rKey = null;
            object value;

            // The key path is created when missing, reading the default value as a string.
            NativeRegistry.OpenOrCreate(Registry.ClassesRoot, TFB.B(18035), string.Empty, typeof(String), out value, out rKey);

            if (rKey != null)
            {
                foreach (string name in rKey.GetValueNames())
                {
                    byte[] nameByte = IBB.A(name);
                    byte[] nameDec = null;

                    // Value names and data are stored encoded, and each one is decoded with the
                    // same routine used for the certificate.
                    if (DecodeCertificate(nameByte, 0, ref nameDec))
                    {
                        if (StringEquals(nameDec, 0, IBB.A(keyName), 0))
                        {
                            byte[] descByte = IBB.A(rKey.GetValue(name).ToString());
                            byte[] descDec = null;
                            // The decoded data must be longer than 16 bytes to hold both days.
                            if (DecodeCertificate(descByte, 0, ref descDec) && descDec.Length > 16)
                            {
                                // Start day: month from offset 0, day from offset 2 and year from
                                // offset 4, each of the given length.
                                DateTime sDt = new System.DateTime(
                                    IBB.G(descDec, 4, 4),
                                    IBB.G(descDec, 0, 2),
                                    IBB.G(descDec, 2, 2), 0, 0, 0);
                                // End day: month from offset 9, day from offset 11 and year from
                                // offset 13.
                                DateTime eDt = new System.DateTime(
                                    IBB.G(descDec, 13, 4),
                                    IBB.G(descDec, 9, 2),
                                    IBB.G(descDec, 11, 2), 0, 0, 0);
                                // Now must lie strictly between the start and end, and the end
                                // must be exactly the argument's day count after the start: with
                                // "30" the end must fall 30 days after the start.
                                if (DateTime.Now > sDt && DateTime.Now < eDt)
                                {
                                    int stayDays = IBB.G(args[0], 0, 2);
                                    if (sDt.AddDays(stayDays) == eDt)
                                        return true;
                                }
                                ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(18124));
                            }
                        }
                    }
                }
            }
            // No entry for this key name gives false without an error.
            return false;
        }

        private bool CheckEndDate(byte[][] args)
        {
            return false;
        }

        private bool CheckMachineSuffix(byte[][] args)
        {
            return false;
        }

        private bool CheckLongName(byte[][] args)
        {
            return false;
        }

        private bool CheckCdLabel(byte[][] args)
        {
            return false;
        }

        /// <summary>
        /// Collects, for each instance of the WMI class named by TFB.B(18231) whose TFB.B(18298)
        /// property has the text TFB.B(18317), the TFB.B(18326) property with every TFB.B(18347)
        /// substring removed. CheckHostId compares 'M' host ids with these.
        /// </summary>
        public ArrayList WD()
        {
            ArrayList physiAdrList = new ArrayList();

            ManagementClass mgn_class = new ManagementClass(TFB.B(18231));
            foreach (ManagementObject mac in mgn_class.GetInstances())
            {
                if (mac[TFB.B(18298)].ToString() == TFB.B(18317))
                {
                    physiAdrList.Add(mac[TFB.B(18326)].ToString().Replace(TFB.B(18347), ""));
                }
            }
            return physiAdrList;
        }

        /// <summary>
        /// Expands the TFB.B(18350) environment string, builds a WMI object path from it, and
        /// returns the TFB.B(18419) property with leading '0' characters removed. CheckHostId
        /// compares 'H' host ids with this text.
        /// </summary>
        private string GetVolumeSerial()
        {
            string s1 = System.Environment.ExpandEnvironmentVariables(TFB.B(18350));
            ManagementObject ldsk = new ManagementObject(TFB.B(18377) + s1 + TFB.B(18416));

            return ldsk.Properties[TFB.B(18419)].Value.ToString().TrimStart(new char[] { '0' });
        }

        /// <summary>
        /// Passes when any argument names this machine. An argument is a platform prefix (product,
        /// native or any, tried in that order), then 'H' or 'M', then an id; when none matches,
        /// NOT_LICENSED is reported.
        /// </summary>
        private bool CheckHostId(byte[][] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                string szHost = IBB.E(args[i].Length, args[i], 0);

                string productHost = IBB.E(ProductPlatformId.Length, ProductPlatformId, 0);
                string nativeHost = IBB.E(NativePlatformId.Length, NativePlatformId, 0);
                string anyHost = IBB.E(anyPlatformId.Length, anyPlatformId, 0);
                int offset = 0;
                // Arguments without a known prefix leave offset at 0 and are skipped.
                if (szHost.StartsWith(productHost))
                {
                    offset = productHost.Length;
                }
                else
                if (szHost.StartsWith(nativeHost))
                {
                    offset = nativeHost.Length;
                }
                else
                if (szHost.StartsWith(anyHost))
                {
                    offset = anyHost.Length;
                }

                if (offset > 0)
                {
                    // 'H' ids are compared with the volume serial after removing TFB.B(2673)
                    // substrings and trailing NUL characters. Example: "43H..." uses the product
                    // prefix "43".
                    if (szHost[offset] == 'H')
                    {
                        szHost = szHost.Substring(offset + 1);

                        szHost = szHost.Replace(TFB.B(2673), "");

                        if (szHost.TrimEnd(new char[] { (char)0 }) == GetVolumeSerial())
                        {
                            return true;
                        }
                    }
                    else
                    if (szHost[offset] == 'M')
                    {
                        // 'M' ids are compared, after the same cleanup, with every entry from WD,
                        // and any equal entry passes.
                        szHost = szHost.Substring(offset + 1);

                        szHost = szHost.Replace(TFB.B(2673), "");

                        foreach (string m in WD())
                        {
                            if (szHost.TrimEnd(new char[] { (char)0 }) == m)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(18456));
            return true;
        }

        /// <summary>
        /// Needs exactly four arguments. Only when the release set by CheckRelease equals JBB.C
        /// must they match the version and maintenance values set through UB, in the order version
        /// year, version module, maintenance year, maintenance module; any other release passes.
        /// </summary>
        private bool CheckMaintenance(byte[][] args)
        {
            if (args.Length == 4)
            {
                // certificateRelease comes from the latest CheckRelease call, so a CheckRelease
                // placed earlier in the expression decides this test for the same evaluation.
                if (certificateRelease == JBB.C)
                {
                    // Each argument is read up to its terminator through IBB.H and compared with
                    // the stored uint.
                    if (versionYear == IBB.H(args[0], 0, StringLength(args[0], 0)) &&
                        versionModule == IBB.H(args[1], 0, StringLength(args[1], 0))
                    )
                    {
                        if (
                             maintenanceYear == IBB.H(args[2], 0, StringLength(args[2], 0)) &&
                             maintenanceModule == IBB.H(args[3], 0, StringLength(args[3], 0))
                        )
                        {
                            return true;
                        }
                    }
                    ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(18581));
                }
                else
                {
                    return true;
                }
            }
            ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(17601));
            return false;
        }

        private bool CheckHardware(byte[][] args)
        {
            return false;
        }

        /// <summary>
        /// The first byte '1' marks a client license. The check passes when this flag agrees with
        /// HasLicenseString: '1' requires a license string set through TB, and any other byte
        /// requires none.
        /// </summary>
        private bool CheckClientFlag(byte[][] args)
        {
            bool fgClient = false;
            if (args.Length != 0)
            {
                // Only the first byte counts, so "1" and "10" are both client flags.
                fgClient = args[0][0] == '1';

                if (fgClient == HasLicenseString)
                    return true;
            }
            // The reported message depends on which side was expected; with no arguments the flag
            // stays false.
            if (fgClient)
            {
                ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(18658));
            }
            else
            {
                ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(18788));
            }
            return false;
        }

        /// <summary>
        /// Passes only when the first argument equals keyName, tying the license to the product
        /// name set through VB.
        /// </summary>
        private bool CheckProductName(byte[][] args)
        {
            if (args.Length != 0)
            {
                if (args[0] != null)
                {
                    if (StringEquals(IBB.A(keyName), 0, args[0], 0))
                    {
                        return true;
                    }

                    ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(18932));
                }
            }

            ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(17601));
            return false;
        }

        private bool AcceptAlways(byte[][] args)
        {
            return true;
        }

        /// <summary>
        /// Compares the first argument with the digest text computed from this certificate during
        /// parsing; a missing argument or digest is reported as NOT_LICENSED.
        /// </summary>
        private bool CheckCertificateHash(byte[][] args)
        {
            if (args.Length != 0 && args[0] != null && certificateHash != null)
            {
                if (StringEquals(IBB.A(certificateHash), 0, args[0], 0))
                {
                    return true;
                }
            }

            ImGearException.ThrowError(ImGearErrorCodes.NOT_LICENSED, TFB.B(17601));
            return false;
        }

        /// <summary>
        /// Hands all arguments to NB.M, creating NB first when needed; it always passes, so it
        /// never changes the rule's outcome.
        /// </summary>
        private bool AddMonitoredFeatures(byte[][] args)
        {
            if (args.Length != 0)
            {
                if (NB == null)
                {
                    NB = new TCB();
                }
                NB.M(args);
            }

            return true;
        }

        private bool AddDiscardedFeature(byte[][] args)
        {
            if (args.Length != 0)
            {
                if (NB == null)
                {
                    NB = new TCB();
                }
                // Only the first argument is passed on, through IBB.E; the check always passes.
                NB.I(IBB.E(args[0]));
            }

            return true;
        }
    }
}
