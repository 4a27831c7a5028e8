/*
 * Builds a byte table once from an assembly resource and returns length-prefixed UTF-16 strings
 * read from it at a given byte offset. The static constructor fills Data before the first
 * GetString call.
 */
using System;
using System.Text;

namespace A
{
    /// <summary>
    /// Speeds retrieving strings from metadata.
    /// </summary>
    internal class MetadataStrings
    {
        internal static readonly byte[] Data;

        static MetadataStrings()
        {
            if (Data == null)
            {
                
                string s = "SW1hZ2VHZWFyLkFydC5Gb3Jtc0ltYWdlR2Vhci5BcnQuRm9ybXM=";

                //convert base64 to byte range
                byte[] rA = System.Convert.FromBase64String(s);

                //convert byte range to unicode string
                s = System.Text.Encoding.UTF8.GetString(rA, 0, rA.Length);

                // The resource name is the stored Base64 text decoded as UTF-8, and the table is
                // the stream returned by DG.H.
                System.IO.Stream rStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(s);
                Data = DG.H(rStream);
            }
        }

        /// <summary>
        /// The offset must point at a length prefix, and reading past the end of Data throws
        /// IndexOutOfRangeException.
        /// </summary>
        internal static string GetString(int offset)
        {
            int length = 0;

            // A clear top bit means a one-byte length of 0 to 127. Bits 10 mean a 14-bit length in
            // two bytes, and bits 11 mean a 30-bit length in four bytes. For example, 0x81 0x02
            // gives (0x01 << 8) | 0x02 = 258 bytes, which is 129 UTF-16 characters, and moves
            // offset past 2 bytes.
            if ((Data[offset] & 0x80) == 0)
            {
                length = Data[offset];
                ++offset;
            }
            else if ((Data[offset] & 0x40) == 0)
            {
                length = (Data[offset] & ~0x80) << 8;
                length |= Data[offset + 1];
                offset += 2;
            }
            else
            {
                length = (Data[offset] & ~0xC0) << 24;
                length |= Data[offset + 1] << 16;
                length |= Data[offset + 2] << 8;
                length |= Data[offset + 3];
                offset += 4;
            }

            // A zero length returns empty without decoding any bytes.
            if (length < 1)
                return string.Empty;

            //convert byte range to unicode string
            string s = System.Text.Encoding.Unicode.GetString(Data, offset, length);
            // Interning makes repeated lookups of equal text return one shared instance.
            return string.Intern(s);
        }
    }
}
