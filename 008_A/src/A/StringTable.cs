/*
 * Loads a string table once from an embedded resource, passing its stream through ResourceDecoder
 * into Data. The resource name is stored Base64-encoded and decoded as UTF-8. Get reads a
 * length-prefixed UTF-16 string at a byte offset in that table.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace A
{
  internal class StringTable
  {
    internal static readonly byte[] Data = (byte[]) null;

    static StringTable()
    {
      if (StringTable.Data != null)
        return;
      string name = "SW1hZ2VHZWFyLkZvcm1hdHMuRGljb21JbWFnZUdlYXIuRm9ybWF0cy5EaWNvbQ==";
      byte[] bytes = Convert.FromBase64String(name);
      name = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
      using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
        StringTable.Data = ResourceDecoder.Decode(manifestResourceStream);
    }

    public StringTable()
    {
    }

    /// <summary>
    /// The prefix is one byte when the top bit is clear, two bytes with 15 length bits when the top
    /// bits are 10, and four bytes with 30 bits when they are 11. The length counts bytes, so
    /// prefix 0x81 0x00 gives 256 bytes, that is 128 characters. Results are interned, and a zero
    /// length gives an empty string.
    /// </summary>
    internal static string Get(int index)
    {
      int length = 0;
      if ((StringTable.Data[index] & 128) == 0)
      {
        length = (int) StringTable.Data[index];
        ++index;
      }
      else if ((StringTable.Data[index] & 64) == 0)
      {
        length = (StringTable.Data[index] & 0x7F) << 8;
        length |= (int) StringTable.Data[index + 1];
        index += 2;
      }
      else
      {
        length = (StringTable.Data[index] & 0x3F) << 24;
        length |= (int) StringTable.Data[index + 1] << 16;
        length |= (int) StringTable.Data[index + 2] << 8;
        length |= (int) StringTable.Data[index + 3];
        index += 4;
      }
      if (length < 1)
        return string.Empty;
      string str = Encoding.Unicode.GetString(StringTable.Data, index, length);
      return string.Intern(str);
    }
  }
}
