/*
 * Reads interned strings by byte offset from a table loaded once, in the static constructor, out
 * of an embedded manifest resource whose name is stored base64-encoded. Each entry is a length
 * prefix of one, two or four bytes followed by that many bytes of UTF-16 text.
 */
using System;
using System.Reflection;
using System.Text;
using System.IO;
using ImageGear.Evaluation;

namespace ImageGear.Evaluation
{
    class NativeString
    {
        internal static readonly byte[] Strings;

        static NativeString()
        {
            if (Strings == null)
            {
                string name = "SW1hZ2VHZWFyLkV2YWx1YXRpb25JbWFnZUdlYXIuRXZhbHVhdGlvbg==";

                byte[] input = Convert.FromBase64String(name);
                name = Encoding.UTF8.GetString(input, 0, input.Length);
                Stream resStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);

                Strings = MiscUtils.StreamToBytes(resStream);
            }
        }

        internal static string Get(int id)
        {
            int length = 0;

            // Top bit clear: a one-byte length from 0 to 127. Bits 10: a 14-bit length over two
            // bytes. Bits 11: a 30-bit length over four bytes. For example, 0x81 0x02 gives 258
            // bytes, which is 129 UTF-16 characters.
            if ((Strings[id] & 0x80) == 0)
            {
                length = (int)Strings[id];
                id++;
            }
            else if ((Strings[id] & 0x40) == 0)
            {
                length = (int)(Strings[id] & 0x7F) << 8;
                length |= (int)Strings[id + 1];

                id += 2;
            }
            else
            {
                length = (int)(Strings[id] & 0x3F) << 24;
                length |= (int)Strings[id + 1] << 16;
                length |= (int)Strings[id + 2] << 8;
                length |= (int)Strings[id + 3];

                id += 4;
            }

            if (length < 1) return string.Empty;

            string str = Encoding.Unicode.GetString(Strings, id, length);
            // Interning means repeated lookups of the same id return a single shared string
            // instance.
            return string.Intern(str);
        }
    }
}
