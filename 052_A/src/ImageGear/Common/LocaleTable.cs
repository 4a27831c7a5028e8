/*
 * Loads a string table from a manifest resource of this assembly once, in the static constructor,
 * and serves entries by byte offset: Value reads a length prefix at the offset, then decodes that
 * many following bytes as UTF-16.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using ImageGear.Core;
using ImageGear.Formats.PDF;
using System.IO;
using System.Text;


namespace ImageGear.Common
{
  /// <summary>
  /// Summary description for LocaleTable.
  /// </summary>
  internal class LocaleTable
  {
    internal static readonly byte[] StringTable;

    static LocaleTable()
    {
      if (StringTable == null)
      {
        string encResource = "SW1hZ2VHZWFyLkZvcm1hdHMuT2ZmaWNlSW1hZ2VHZWFyLkZvcm1hdHMuT2ZmaWNl";
        byte[] verStamp = Convert.FromBase64String(encResource);
        encResource = Encoding.UTF8.GetString(verStamp, 0, verStamp.Length);
        Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(encResource);
        StringTable = ResourceReader.ReadResource(stream);
      }
    }

    internal static string Value(int id)
    {
      int len = 0;

      // The top bits of the first byte pick the prefix size: 0xxxxxxx is a one-byte length,
      // 10xxxxxx adds one more byte and 11xxxxxx adds three; for example 0x81 0x10 gives (0x01 <<
      // 8) | 0x10 = 272 bytes.
      if ((StringTable[id] & 128) == 0)
      {
        len = StringTable[id];
        id++;
      }
      else if ((StringTable[id] & 64) == 0)
      {
        len = (StringTable[id] & unchecked((int)0xFF7F)) << 8;
        len |= StringTable[id + 1];
        id += 2;
      }
      else
      {
        len = (StringTable[id] & unchecked((int)0xFF3F)) << 24;
        len |= StringTable[id + 1] << 16;
        len |= StringTable[id + 2] << 8;
        len |= StringTable[id + 3];
        id += 4;
      }

      if (len < 1)
      {
        return String.Empty;
      }

      // The length counts bytes, not characters, so 272 bytes decode to 136 UTF-16 characters.
      string retString = Encoding.Unicode.GetString(StringTable, id, len);

      return String.Intern(retString);
    }
  }
}
