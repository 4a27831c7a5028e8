/*
 * Loads a byte table once from an embedded assembly resource and reads length-prefixed UTF-16
 * strings out of it by byte offset.
 */
using System;
namespace ImageGear.Web
{
    internal class StringTable
    {
        static internal readonly byte[] Data;

        static StringTable()
        {
            if (StringTable.Data == null)
            {
                // The resource name is kept as base64 of its UTF-8 bytes and is decoded before the
                // lookup.
                string text = "SW1hZ2VHZWFyLldlYkltYWdlR2Vhci5XZWI=";
                byte[] bytes = System.Convert.FromBase64String(text);
                text = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                System.IO.Stream manifestResourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(text);
                StringTable.Data = CEE.H(manifestResourceStream);
            }
        }
        static internal string GetString(int offset)
        {
            int byteCount = 0;
            // offset is a byte position in Data where a length prefix starts. The top bits of the
            // first byte set the prefix width: 0 means a one-byte length, 10 a two-byte big-endian
            // length, and 11 a four-byte length. For example, 0x81 0x02 means (1 << 8) | 2 = 258
            // bytes, or 129 characters.
            if ((StringTable.Data[offset] & 0x80) == 0)
            {
                byteCount = StringTable.Data[offset];
                offset += (1);
            }
            else if ((StringTable.Data[offset] & 0x40) == 0)
            {
                byteCount = (StringTable.Data[offset] & (~0x80)) << (8);
                byteCount |= StringTable.Data[offset + 1];
                offset += (2);
            }
            else
            {
                byteCount = (StringTable.Data[offset] & (~0xC0)) << (24);
                byteCount |= (StringTable.Data[offset + 1]) << (16);
                byteCount |= (StringTable.Data[offset + 2]) << (8);
                byteCount |= StringTable.Data[offset + 3];
                offset += (4);
            }

            if (byteCount < 1)
            {
                return String.Empty;
            }

            // Interning makes equal strings share one instance.
            string text = System.Text.Encoding.Unicode.GetString(StringTable.Data, offset, byteCount);
            return String.Intern(text);
        }
    }
}
