/*
 * Reads a string value from the Windows registry through the Win32 functions RegOpenKeyEx,
 * RegQueryValueEx and RegCloseKey. GetValue64 and GetValue32 only pick the registry view flag and
 * forward to GetValue. GetValue opens the key for query access, asks once for the value's size,
 * then reads the value into a buffer of that size. The handle is closed in a finally block.
 * Failure to open the key or to size the value gives null instead of an exception.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace HistoryActions
{
    internal class NativeRegistryReader : Palettes.IObjectFactory
    {        
        [DllImport("Advapi32.dll",EntryPoint="RegOpenKeyEx")]
        static extern int RegOpenKeyEx(nuint hive, string subKey, uint options, int access, out nint handle);

        [DllImport("Advapi32.dll", EntryPoint = "RegCloseKey")]
        static extern int RegCloseKey(nint handle);

        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx")]
        public static extern int RegQueryValueEx(nint handle, string valueName, int reserved, ref uint type, StringBuilder data, ref uint size);

        // constants for registry operations
        enum RegistryAccess
        { 
            /// <summary>
            /// GetValue passes the raw numbers 1, 0x0100 and 0x0200, which equal QueryValue,
            /// Wow64Key64 and Wow64Key32 here.
            /// </summary>
            QueryValue = 0x00000001,
            SetValue = 0x00000002,
            CreateSubKey = 0x00000004,
            EnumerateSubKeys = 0x00000008,
            Notify = 0x00000010,
            CreateLink = 0x00000020,
            Wow64Key64 = 0x00000100,
            Wow64Key32 = 0x00000200,
            Read = 0x00020019,
            Wow64Mask = Wow64Key64 | Wow64Key32,
            Write = 0x00020006,
            ReadAlias = Read,
            AllAccess = 0x000F003F
        }

        public object GetValue64(nuint hive, string subKey, string valueName)
        {
            // 0x0100 is the Wow64Key64 view flag.
            return GetValue(hive, subKey, valueName, 0x0100);
        }

        public object GetValue32(nuint hive, string subKey, string valueName)
        {
            // 0x0200 is the Wow64Key32 view flag.
            return GetValue(hive, subKey, valueName, 0x0200);
        }

        /// <summary>
        /// The view flag is ORed with 1, the query-value right, so the key is opened only for
        /// reading values.
        /// </summary>
        public object GetValue(nuint hive, string subKey, string valueName, int viewFlags)
        {
            nint handle = 0;
                        
            try
            {
                // open key
                int result = RegOpenKeyEx(hive, subKey, 0, 1 | viewFlags /* KEY_QUERY_VALUE */, out handle);
                if (result != 0) return null;

                // determine buffer size
                uint type = 0;
                uint size = 0;
                StringBuilder buffer = null;
                string value = null;

                // The first call passes no buffer, so it only reports the value's type and its
                // size in bytes.
                result = RegQueryValueEx(handle, valueName, 0, ref type /* type */, null, ref size /* buf size */);
                // If the size query fails, value stays null and null is returned.
                if (result == 0)
                {
                    // The buffer capacity is the byte size reported by the first call.
                    buffer = new StringBuilder((int)size);
                    result = RegQueryValueEx(handle, valueName, 0, ref type /* type */, buffer, ref size /* buf size */);
                    value = buffer.ToString();
                }                
                return value;
            }
            finally
            {
                // close the registry key
                if (handle != 0)
                {
                    RegCloseKey(handle);
                }
            }
        }
    }
}
