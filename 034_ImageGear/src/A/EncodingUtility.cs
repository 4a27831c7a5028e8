namespace A
{
  using System;
  using System.Text;
  using System.ComponentModel;
  using System.Web;

  /// <summary>
  /// Text helpers for file-system-safe names, JavaScript literals and Base64.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal static class EncodingUtility
  {
    #region Secure URLs

    /// <summary>
    /// Encodes the query string to become friendly with the Microsoft file system. 
    /// Friendly with NTFS, but not with hosting that has DirectoryServices enabled.
    /// </summary>
    /// <param name="value">The string to be converted to the safe format.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static string EncodeForFileSystem(string value)
    {
      if (string.IsNullOrEmpty(value))
        return string.Empty;

      // Each char becomes two bytes, low byte first. For example, 'A' (65) becomes 65, 0. The
      // bytes are then encoded in URL-token form, which contains only characters that are valid in
      // file names.
      byte[] bytes = new byte[value.Length * 2];

      for (int index = 0; index < value.Length; index++)
      {
        bytes[index * 2] = (byte)(value[index] % 256);
        bytes[index * 2 + 1] = (byte)(value[index] / 256);
      }

      return HttpServerUtility.UrlTokenEncode(bytes);
    }

    /// <summary>
    /// Decodes a string into the format that is helpful while accessing the file system.
    /// </summary>
    /// <param name="value">The string to be decoded.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static string DecodeFromFileSystem(string value)
    {
      if (String.IsNullOrEmpty(value))
        return String.Empty;

      string result = null;
      byte[] bytes;

      // UrlTokenDecode returns null for input it rejects. In that case this method returns null,
      // whereas empty input returns an empty string.
      if ((bytes = System.Web.HttpServerUtility.UrlTokenDecode(value)) != null)
      {
        StringBuilder builder = new StringBuilder(bytes.Length / 2);

        // Rebuilds each char from a low/high byte pair. An odd trailing byte is ignored.
        for (int index = 0; index < bytes.Length - 1; index += 2)
        { builder.Append((char)(bytes[index] + 256 * bytes[index + 1]));}

        result = builder.ToString();
      }

      return result;
    }

    #endregion

    #region String for JS

    /// <summary>
    /// Converts a string to an escaped string.
    /// </summary>
    /// <param name="value">The string for the conversion.</param>
    internal static string ToJavaScriptString(string value)
    {
      StringBuilder builder = new StringBuilder();

      // Represent as a double quote
      builder.Append(GHE.B(18666));

      // Throws on a null value. The result is already wrapped in double quotes.
      foreach (char character in value)
      {
        switch (character)
        {
          case '"':
            {
              // Represent as backslash and double quote
              builder.Append(GHE.B(20948));
              break;
            }
          case '\b':
            {
              // Represent as backslash and b
              builder.Append(GHE.B(20973));
              break;
            }
          case '\f':
            {
              // Represent as backslash and f
              builder.Append(GHE.B(20978));
              break;
            }
          case '\n':
            {
              // Represent as backslash and n
              builder.Append(GHE.B(20958));
              break;
            }
          case '\r':
            {
              // Represent as backslash and r
              builder.Append(GHE.B(20963));
              break;
            }
          case '\t':
            {
              // Represent as backslash and t
              builder.Append(GHE.B(20968));
              break;
            }
          case '\\':
            {
              // Represent as backslash and backslash
              builder.Append(GHE.B(20953));
              break;
            }
          default:
            {
              // Escape any character not in the range
              // of ASCII displayables
              int code = character;
              // Control characters and everything above 127, including DEL, are written as numeric
              // escapes.
              if (code < 32 || code > 127)
              {
                builder.AppendFormat(GHE.B(49761), code);
              }
              else
              {
                builder.Append(character);
              }
              break;
            }
        }
      }

      // Represent as a double quote
      builder.Append(GHE.B(18666));

      return builder.ToString();
    }

    /// <summary>
    /// Decodes a Base64 string that is invariant to whether it was encoded in a single block or in 
    /// separate parts as per section 5.2 of RFC 1521.
    /// </summary>
    /// <param name="encodedData">The ASCII bytes of the string to be decoded</param>
    /// <returns>The decoded data.</returns>
    internal static byte[] DecodeBase64Blocks(byte[] encodedData)
    {
      // Padding marks the end of each separately encoded part. For example, "QQ==QkM=" decodes as
      // "QQ==" and then "QkM=", giving "ABC".
      string text = System.Text.Encoding.ASCII.GetString(encodedData);
      int start = 0;
      int end;
      byte[] decoded;

      // RFC 1521 section 5.2 says that if you have a big Base64-encoded text block, you can break it up 
      // in smaller parts as you please as long as the splits fall on 4-byte boundaries.
      // See http://tools.ietf.org/html/rfc1521#page-28   
      // Each part ending with '=' padding is therefore decoded separately.

      System.IO.MemoryStream output = new System.IO.MemoryStream();

      try
      {
        while (
          (end = text.IndexOf('=', start)) >= 0
         )
        {
          end++;
          // If the part up to the first '=' is not a multiple of four characters, the next
          // character must be a second '='. Reading past the end here throws
          // IndexOutOfRangeException rather than FormatException.
          if ((end - start & 3) != 0)
          {
            if (text[end] != '=')
            {
              throw new FormatException(GHE.B(49780));
            }
            end++;
          }
          decoded = System.Convert.FromBase64String(text.Substring(start, end - start));
          output.Write(decoded, 0, decoded.Length);
          start = end;
        }

        // Whatever follows the last padded part is decoded as the final part; an empty remainder
        // adds nothing.
        decoded = System.Convert.FromBase64String(text.Substring(start));
        output.Write(decoded, 0, decoded.Length);
        output.Flush();
        output.Position = 0;

        decoded = output.ToArray();
      }
      finally
      {
        if (output != null) output.Dispose();
      }

      return decoded;
    }
    #endregion

    #region Base64

    /// <summary>
    /// Decodes a Base64 text to bytes.
    /// </summary>
    /// <param name="value">Text to be decoded.</param>
    internal static byte[] FromBase64(string value)
    {
      if (String.IsNullOrEmpty(value))
        return null;

      return Convert.FromBase64String(value);
    }

    /// <summary>
    /// Converts bytes to a Base64-form.
    /// </summary>
    /// <param name="value">Bytes to be converted.</param>
    internal static string ToBase64(byte[] value)
    {
      return Convert.ToBase64String(value);
    }
    #endregion
  };
}
