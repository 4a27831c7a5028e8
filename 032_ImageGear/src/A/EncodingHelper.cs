/*
 * Converts strings and byte arrays between encodings. Strings become URL-safe tokens built from
 * their UTF-16 code units, and back again. Strings also become quoted, escaped literals whose
 * delimiters and escapes come from StringTable entries. Base64 text is decoded either as one block
 * or as several padded blocks joined end to end. The methods share no state and can be called in
 * any order.
 */
using System;
using System.Text;
using System.IO;

using ComponentModel = System.ComponentModel;
using Configuration = System.Configuration;
using Diagnostics = System.Diagnostics;
using Security = System.Security;
using Threading = System.Threading;
using Web = System.Web;
using Globalization = System.Globalization;
using Collections = System.Collections;

namespace A
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal static class EncodingHelper
    {
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        internal static string EncodeUrlToken(string value)
        {
            string result = null;
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            // Each char takes two bytes, low byte first and high byte second, so the array is
            // twice the string length. For example, 'A' (65) gives 65, 0, and U+20AC (8364) gives
            // 172, 32.
            byte[] x = new byte[value.Length * 2];
            for (int i = 0; i < value.Length; ++i)
            {
                x[i * 2] = (byte)(value[i] % 256);
                x[i * 2 + 1] = (byte)(value[i] / 256);
            }
            if (x != null)
            {
                result = Web.HttpServerUtility.UrlTokenEncode(x);
            }
            return result;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        internal static string DecodeUrlToken(string token)
        {
            string result = null;
            if (string.IsNullOrEmpty(token))
            {
                return string.Empty;
            }
            // When the decoder returns null, result stays null and is returned instead of an empty
            // string.
            byte[] x = Web.HttpServerUtility.UrlTokenDecode(token);
            if (x != null)
            {
                StringBuilder str = new StringBuilder(x.Length / 2);
                // Bytes are read in pairs, low byte then high byte, which reverses EncodeUrlToken:
                // 172, 32 gives 172 + 256 * 32 = 8364. An odd trailing byte is skipped because the
                // loop stops before Length - 1.
                for (int i = 0; i < x.Length - 1; i += 2)
                {
                    str.Append((char)(x[i] + 256 * x[i + 1]));
                }
                result = str.ToString();
            }
            return result;
        }

        /// <summary>
        /// Entry 114 wraps the result on both sides. Quote, backslash, backspace, form feed,
        /// newline, carriage return and tab each map to their own entry. A null value throws when
        /// its Length is read.
        /// </summary>
        internal static string QuoteJsonString(string value)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(StringTable.Get(114));
    
            string t = value;
            for (int index = 0; index < t.Length; index++)
            {
                char c = t[index];
                switch (c)
                {
                    case '\"':
                        builder.Append(StringTable.Get(117));
                        break;
                    case '\\':
                        builder.Append(StringTable.Get(122));
                        break;
                    case '\b':
                        builder.Append(StringTable.Get(127));
                        break;
                    case '\f':
                        builder.Append(StringTable.Get(132));
                        break;
                    case '\n':
                        builder.Append(StringTable.Get(137));
                        break;
                    case '\r':
                        builder.Append(StringTable.Get(142));
                        break;
                    case '\t':
                        builder.Append(StringTable.Get(147));
                        break;
                    // Vertical tab has no entry of its own, so it takes the numeric path because
                    // its code, 11, is below 32.
                    case '\v':
                    default:
                        int code = (int)c;
                        // Codes below 32 or above 127 are written through the format in entry 152
                        // with the code as its argument; for example, 'é' passes 233. Codes from
                        // 32 to 127 are copied unchanged.
                        if ((((code) < 32) || ((code) > 127)))
                        {
                            builder.AppendFormat(StringTable.Get(152), code);
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            builder.Append(StringTable.Get(114));
            return builder.ToString();
        }

        /// <summary>
        /// Reads the bytes as ASCII text made of Base64 blocks, each ending in '=' padding. Each
        /// block is decoded on its own and the results are joined in order. Text after the last
        /// padding is decoded as a final block, and an empty tail adds no bytes.
        /// </summary>
        internal static byte[] DecodeConcatenatedBase64(byte[] encoded)
        {
            byte[] bytes = null;
            string text = System.Text.Encoding.ASCII.GetString(encoded);
            int start = 0;
            int end;
            MemoryStream stream = new MemoryStream();
            try
            {
                while ((end = text.IndexOf('=', start)) >= 0)
                {
                    ++end;
                    // A block that ends in one '=' must be a multiple of four long; otherwise a
                    // second '=' has to follow. For example, with start 0 and '=' at index 2, end
                    // becomes 3 and 3 & 3 is nonzero, so index 3 must be '=' and the block is 4
                    // characters long.
                    if (((end - start) & 3) != 0)
                    {
                        if (text[end] != '=')
                        {
                            throw new FormatException(StringTable.Get(171));
                        }
                        ++end;
                    }
                    bytes = Convert.FromBase64String(text.Substring(start, end - start));
                    stream.Write(bytes, 0, bytes.Length);
                    start = end;
                }

                bytes = Convert.FromBase64String(text.Substring(start));
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
                stream.Position = 0;
                bytes = stream.ToArray();
            }
            finally
            {
                if (stream != null)
                {
                    ((IDisposable)stream).Dispose();
                }
            }
            
            return bytes;
        }

        /// <summary>
        /// Null or empty input returns null, not an empty array.
        /// </summary>
        internal static byte[] FromBase64(string encoded)
        {
            byte[] result = null;
            if (!string.IsNullOrEmpty(encoded))
            {
                result = Convert.FromBase64String(encoded);
            }
            return result;
        }

        internal static string ToBase64(byte[] data)
        {
            return Convert.ToBase64String(data);
        }
    }
}
