/*
 * Once, in the static constructor, loads a byte table from a resource of the executing assembly,
 * named by a Base64 string decoded as UTF-8; B then serves strings out of that table by offset.
 */
using System;
using System.IO;
using System.Reflection; 
using System.Text;

namespace A
{
    internal class GFC
    {
        // Resources
        internal static readonly byte[] A;

        static GFC()
        {
            if (A == null)
            {
                string str = "SW1hZ2VHZWFyLkZvcm1hdHMuQ29tbW9uSW1hZ2VHZWFyLkZvcm1hdHMuQ29tbW9u";
                byte[] base64 = System.Convert.FromBase64String(str);
                str = System.Text.Encoding.UTF8.GetString(base64, 0, base64.Length);
                System.IO.Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(str);
                A = FFC.H(stream);
            }
        }

        /// <summary>
        /// The length prefix at St works like this: with the high bit clear it is one byte (0–127),
        /// with bits 10 it is 14 bits over two bytes, and with bits 11 it is 30 bits over four. The
        /// length counts bytes of UTF-16LE text, so the prefix 0x81 0x02 gives 258 bytes, which is
        /// 129 characters.
        /// </summary>
        internal static String B(int St)
        {
            int len = 0;

            if ((A[St] & 0x80) == 0x00)
            { // One-byte length 
                len = A[St];
                St++;
            }
            else if ((A[St] & 0x40) == 0x00)
            { // two-bytes length
                len = (A[St] & ~0x80) << 8;
                len |= A[St + 1];
                St += 2;
            }
            else
            {
                // four bytes length
                len = (A[St] & ~0xC0) << 24;
                len |= A[St + 1] << 16;
                len |= A[St + 2] << 8;
                len |= A[St + 3];
                St += 4;
            }

            if (len < 1) 
                return string.Empty;

            String res = Encoding.Unicode.GetString(A, St, len);
            return String.Intern(res); // The same string will be returned if it already exists
        }
    };
}
