/*
 * Supplies strings from a byte table that the static constructor reads once from an embedded
 * manifest resource and passes through ResourceDecoder.Decode. GetString takes a byte offset into
 * that table, reads a length prefix, and decodes the bytes after it as UTF-16.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace A
{
    internal class OfficeResourceHelper
    {
        internal static readonly byte[] Data;

        #region Resource helper static initialization

        static OfficeResourceHelper()
        {
            if (Data == null)
            {
                // The resource name is stored base64-encoded and turned into a string through
                // UTF-8 before the lookup.
                string aString = 
                    "SW1hZ2VHZWFyLkZvcm1hdHMuT2ZmaWNlSW1hZ2VHZWFyLkZvcm1hdHMuT2ZmaWNl";
                byte[] decodedString = Convert.FromBase64String(aString);
                aString = Encoding.UTF8.GetString(decodedString, 0, decodedString.Length);
                Stream s = 
                    Assembly.GetExecutingAssembly().GetManifestResourceStream(aString);
                Data = ResourceDecoder.Decode(s);
            }
        }

        #endregion

        #region Resource helper

        /// <summary>
        /// The prefix takes 1, 2 or 4 bytes, chosen by its top bits: 0xxxxxxx holds the length
        /// itself, 10xxxxxx plus one byte holds a 14-bit big-endian length, and 11xxxxxx plus three
        /// bytes holds a 30-bit one. The length counts bytes: prefix 0x81 0x2C gives (1 &lt;&lt; 8)
        /// | 0x2C = 300 bytes, read as 150 UTF-16 characters.
        /// </summary>
        internal static string GetString(int offset)
        {
            int length = 0;

            if ((Data[offset] & 0x80) == 0) 
            {
                length = (Data[offset]);
                offset += 1; 
            }
            else if ((Data[offset] & 0x40) == 0) 
            {
                length = (Data[offset] & ~0x80) << 8;
                length |= (Data[offset+1]);
                offset += 2;
            }
            else  
            {
                length = (Data[offset] & ~0xC0) << 24;
                length |= (Data[offset+1]) << 16;
                length |= (Data[offset+2]) << 8;
                length |= (Data[offset+3]);
                offset += 4;
            }

            if (length<1)
                return String.Empty;

            string sString = 
                System.Text.Encoding.Unicode.GetString(Data, offset, length);
            // Interned, so equal strings from repeated lookups share one instance.
            return String.Intern(sString);
        }
        #endregion
    }
}
