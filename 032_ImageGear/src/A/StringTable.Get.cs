/*
 * Loads a byte table from an embedded resource once, in the static constructor, and then reads
 * length-prefixed UTF-16 strings from it by byte offset.
 */
using System;
using System.Text;
using System.IO;
using System.Reflection;

namespace A
{
    internal class StringTable
    {
        internal static readonly byte[] Data;

        static StringTable()
        {
            if (Data == null)
            {
                String encoding = "SW1hZ2VHZWFyLldlYkltYWdlR2Vhci5XZWI=";
                byte[] decodingData = Convert.FromBase64String(encoding);
                encoding = System.Text.Encoding.UTF8.GetString(decodingData, 0, decodingData.Length);
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(encoding);
                Data = ZDE.H(stream);
            }
        }

        internal static String Get(int offset)
        {
            int length = 0;
            // The top bits of the first byte choose the prefix size. A leading 0 gives a 7-bit
            // length in one byte, 10 gives a 14-bit length in two bytes, and 11 gives a 30-bit
            // length in four bytes. For example, 0x81 0x02 gives 256 + 2 = 258.
            if ((StringTable.Data[offset] & 0x80) == 0)
            {
                length = StringTable.Data[offset];
                offset++;
            }
            else if ((StringTable.Data[offset] & 0x40) == 0)
            {
                length = ((StringTable.Data[offset] & ~0x80) << 8);
                length |= StringTable.Data[offset + 1];
                offset += 2;
            }
            else
            {
                length = ((StringTable.Data[offset] & ~0xC0) << 24);
                length |= StringTable.Data[offset + 1] << 16;
                length |= StringTable.Data[offset + 2] << 8;
                length |= StringTable.Data[offset + 3];
                offset += 4;
            }

            if (length < 1)
            {
                return string.Empty;
            }

            // The length counts bytes, not chars, so 258 bytes decode to 129 chars.
            String text = System.Text.Encoding.Unicode.GetString(StringTable.Data, offset, length);
            return string.Intern(text);
        }
    }
}
