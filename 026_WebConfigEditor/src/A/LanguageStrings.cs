/*
 * Reads an embedded manifest resource once into a shared byte table, then decodes strings from it
 * by byte offset: each entry is a length prefix of one, two or four bytes followed by that many
 * bytes of UTF-16 text.
 */
namespace A
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text;

    internal class LanguageStrings
    {
        internal static readonly byte[] Data;

        static LanguageStrings()
        {
            if (Data == null)
            {
                // The resource name is stored as Base64 and decoded as UTF-8 before the lookup.
                string b = "V2ViQ29uZmlnRWRpdG9yV2ViQ29uZmlnRWRpdG9y";
                byte[] c = Convert.FromBase64String(b);
                b = Encoding.UTF8.GetString(c, 0, c.Length);

                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(b);
                Data = OLE.H(stream);
            }
        }

        public LanguageStrings()
        {

        }

        internal static string GetString(int offset)
        {
            int b = 0;
            // High bit clear: a single byte gives a length from 0 to 127.
            if ((LanguageStrings.Data[offset] & 0x80) == 0)
            {
                b = LanguageStrings.Data[offset];
                offset++;
            }
            else if ((LanguageStrings.Data[offset] & 0x40) == 0)
            {
                // Two-byte big-endian form with bit 7 cleared, so 0x81 0x02 gives 258.
                b = (LanguageStrings.Data[offset] & -129) << 8;
                b |= LanguageStrings.Data[offset + 1];
                offset += 2;
            }
            else
            {
                // Four-byte form clears bits 7 and 6, leaving a 30-bit length.
                b = (LanguageStrings.Data[offset] & -193) << 24;
                b |= LanguageStrings.Data[offset + 1] << 16;
                b |= LanguageStrings.Data[offset + 2] << 8;
                b |= LanguageStrings.Data[offset + 3];
                offset += 4;
            }

            if (b < 1)
                return string.Empty;

            // The length counts bytes, so 10 bytes yield 5 characters.
            string c = Encoding.Unicode.GetString(LanguageStrings.Data, offset, b);

            // Interning makes repeated reads return one shared instance.
            return string.Intern(c);
        }
    }
}
