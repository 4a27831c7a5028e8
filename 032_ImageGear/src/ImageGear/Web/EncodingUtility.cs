/*
 * Converts strings and bytes between the text forms used by the web layer: strings to and from URL
 * tokens through their two-byte character codes, strings to escaped JSON literals, and base64 text
 * to bytes, including text holding several padded base64 blocks back to back. The class has no
 * fields, so the methods share no state. The JSON escapes and the format error message are read
 * from StringTable by byte offset.
 */
using System;
using System.Web;
using System.Text;

namespace ImageGear.Web
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    static class EncodingUtility
    {

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        internal static string EncodeToUrlToken(string text)
        {
            // Null and empty input both give an empty string rather than a token.
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            // Each character becomes two bytes, low byte first, which is the UTF-16 little-endian
            // form of the text; for example 'A' (65) gives 65, 0 and U+263A gives 0x3A, 0x26.
            byte[] bytes = new byte[text.Length * 2];
            int i = 0;
            while(i<text.Length)
            {
                bytes[i*2] = (byte)(text[i]%256);
                bytes[(i*2)+1] = (byte)(text[i]/256);
                i++;
            }
            return HttpServerUtility.UrlTokenEncode(bytes);
        }
        
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        internal static string DecodeFromUrlToken(string token)
        {
            // Null and empty tokens give an empty string, but a token that UrlTokenDecode rejects
            // with null gives null.
            if (string.IsNullOrEmpty(token))
            {
                return string.Empty;
            }
            
            string result = null;
            byte[] bytes = HttpServerUtility.UrlTokenDecode(token);
            if(bytes!=null)
            {
                StringBuilder builder = new StringBuilder(bytes.Length/2);
                // Joins each pair of bytes back into one character, low byte first, which undoes
                // EncodeToUrlToken; stopping before Length - 1 drops a trailing odd byte.
                for (int j = 0; j<bytes.Length-1; j += 2)
                {
                    builder.Append((char)(bytes[j] + (256 * bytes[j+1])));
                }
                result = builder.ToString();
            }
            return result;
        }

        /// <summary>
        /// Writes the StringTable entry at 114 before and after the text, and maps quote, backslash
        /// and the five named control characters to their own entries. Any other code below 32 or
        /// above 127 goes through the format entry at 152 with its integer value, and text must not
        /// be null.
        /// </summary>
        internal static string ToJsonString(string text)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(StringTable.GetString(114));
            foreach (var character in text)
            {
                switch (character)
                {
                    case '"':
                        builder.Append(StringTable.GetString(117));
                        break;
                    case '\\':
                        builder.Append(StringTable.GetString(122));
                        break;
                    case '\b':
                        builder.Append(StringTable.GetString(127));
                        break;
                    case '\f':
                        builder.Append(StringTable.GetString(132));
                        break;
                    case '\n':
                        builder.Append(StringTable.GetString(137));
                        break;
                    case '\r':
                        builder.Append(StringTable.GetString(142));
                        break;
                    case '\t':
                        builder.Append(StringTable.GetString(147));
                        break;
                    default:
                        int i = (int)character;
                        if (i < 32 || i > 127)
                        {
                            builder.AppendFormat(StringTable.GetString(152), i);
                        }
                        else
                        {
                            builder.Append(character);
                        }
                        break;
                }
            }
            builder.Append(StringTable.GetString(114));
            return builder.ToString();
        }

        internal static byte[] DecodeConcatenatedBase64(byte[] data)
        {
            string text = Encoding.ASCII.GetString(data);
            int num = 0;
            int num2;
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
            {
                while ((num2 = text.IndexOf('=', num)) >= 0)
                {
                    num2++;
                    // The block runs from its start through the first '='; if that length is not a
                    // multiple of 4, the next character must be a second '='. For "QQ==QkM=" the
                    // first '=' gives length 3, the second '=' brings it to 4 and yields 'A', and
                    // then "QkM=" yields 'B', 'C'.
                    int num3 = num2 - num;
                    if ((num3 & 3) != 0)
                    {
                        if (text[num2] != '=')
                        {
                            throw new FormatException(StringTable.GetString(171));
                        }
                        num2++;
                    }
                    byte[] array = Convert.FromBase64String(text.Substring(num, num2 - num));
                    memoryStream.Write(array, 0, array.Length);
                    num = num2;
                }
                // Decodes whatever follows the last padded block; when the text ends in padding,
                // this substring is empty and adds no bytes.
                byte[] array2 = Convert.FromBase64String(text.Substring(num));
                memoryStream.Write(array2, 0, array2.Length);

                memoryStream.Flush();
                memoryStream.Position = 0L;
                byte[] result = memoryStream.ToArray();
                return result;
            }
        }

        internal static byte[] FromBase64(string text)
        {
            // Null or empty text gives null rather than an empty array.
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            return Convert.FromBase64String(text);
        }

        internal static string ToBase64(byte[] data)
        {
            return Convert.ToBase64String(data);
        }
    }
}
