/*
 * Loads a byte table once from an embedded resource in the static constructor; Get then reads a
 * length-prefixed UTF-16 string at a byte offset.
 */
namespace ImageGear.Formats.Internal
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Text;
    internal class StringTable
    {
        internal static readonly byte[] Data;

        static StringTable()
        {
            if (Data == null)
            {
                // The resource name is stored in Base64 and decoded to UTF-8 text before the
                // manifest lookup.
                string s = /*SW1hZ2VHZWFyLkZvcm1hdHMuU2ltcGxpZmllZE1ldGFkYXRhSW1hZ2VHZWFyLkZvcm1hdHMuU2ltcGxpZmllZE1ldGFkYXRh*/ "SW1hZ2VHZWFyLkZvcm1hdHMuU2ltcGxpZmllZE1ldGFkYXRhSW1hZ2VHZWFyLkZvcm1hdHMuU2ltcGxpZmllZE1ldGFkYXRh";
                byte[] bytes = Convert.FromBase64String(s);
                s = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(s);
                Data = StringResource.Load(manifestResourceStream);
            }
        }

        public StringTable()
        {
        }

        internal static string Get(int offset)
        {
            int length = 0;
            // The first byte's top bits pick the prefix size: 0 means one byte (0–127), 10 means
            // two bytes, 11 means four.
            if ((StringTable.Data[offset] & 0x80) == 0)
            {
                length = StringTable.Data[offset];
                offset++;
            }
            else if ((StringTable.Data[offset] & 0x40) == 0)
            {
                // Masking with -129 clears bit 7, so bytes 0x81 0x02 give (0x01 << 8) | 0x02 =
                // 258.
                length = (StringTable.Data[offset] & -129) << 8;
                length |= StringTable.Data[offset + 1];
                offset += 2;
            }
            else
            {
                // Masking with -193 clears bits 7 and 6, leaving a 30-bit big-endian length.
                length = (StringTable.Data[offset] & -193) << 0x18;
                length |= StringTable.Data[offset + 1] << 0x10;
                length |= StringTable.Data[offset + 2] << 8;
                length |= StringTable.Data[offset + 3];
                offset += 4;
            }
            // check if length is not less than 1 return emptly string    
            if (length < 1)
                return string.Empty;
            // Length counts bytes, so 10 bytes yield 5 UTF-16 characters; interning returns one
            // shared instance per distinct text.
            string str = Encoding.Unicode.GetString(StringTable.Data, offset, length);
            return string.Intern(str);
        }
    }
}
