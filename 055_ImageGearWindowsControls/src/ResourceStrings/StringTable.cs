/*
 * Holds the controls' resource strings. The static constructor loads one manifest resource,
 * decodes it through ResourceDecoder into Data, and Get then reads strings out of Data by byte
 * offset.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;

namespace ResourceStrings
{
    internal class StringTable
    {
        internal static readonly byte[] Data;

        static StringTable()
        {
            if (Data == null)
            {
                // The manifest resource name is kept as Base64 and turned into text as UTF-8
                // before lookup.
                String strmString = "SW1hZ2VHZWFyLldpbmRvd3MuQ29udHJvbHNJbWFnZUdlYXIuV2luZG93cy5Db250cm9scw==";
                Byte[] utfAssemblyName = Convert.FromBase64String(strmString);
                strmString = UTF8Encoding.UTF8.GetString(utfAssemblyName, 0, utfAssemblyName.Length);

                Stream strm;
                strm = Assembly.GetExecutingAssembly().GetManifestResourceStream(strmString);

                Data = ResourceDecoder.Decode(strm);
            }
        }

        /// <summary>
        /// Reads a length prefix at offset, then that many bytes as UTF-16. If the top bit is
        /// clear, one byte holds the length (0 to 127). With bits 10 set, two bytes hold it, so
        /// 0x81 0x04 gives (0x01 &lt;&lt; 8) | 0x04 = 260 bytes, which is 130 characters. With bits
        /// 11 set, four bytes hold it.
        /// </summary>
        internal static string Get(int offset)
        {
            int length = 0;
            if ((StringTable.Data[offset] & 0x80) == 0x00)
            {
                length = StringTable.Data[offset];
                offset += 1;
            }
            else if ((StringTable.Data[offset] & 0x40) == 0x00)
            {
                length = (StringTable.Data[offset] & ~0x80) << 8;
                length |= StringTable.Data[offset + 1];
                offset += 2;
            }
            else
            {
                length = (StringTable.Data[offset] & ~0xc0) << 24;
                length |= StringTable.Data[offset + 1] << 16;
                length |= StringTable.Data[offset + 2] << 8;
                length |= StringTable.Data[offset + 3] << 0;
                offset += 4;
            }
            // A zero length returns the empty string without touching the payload bytes.
            if (length < 1)
            {
                return String.Empty;
            }
            String str = System.Text.Encoding.Unicode.GetString(StringTable.Data, offset, length);
            // Interning makes repeated lookups of the same offset return one shared string
            // instance.
            return string.Intern(str);
        }
    }
}
