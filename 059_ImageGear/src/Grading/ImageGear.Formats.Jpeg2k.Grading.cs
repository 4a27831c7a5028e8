using System;
using System.IO;


namespace Grading
{
  /// <summary>
  /// Reads length-prefixed UTF-16 strings from an embedded resource. Callers pass byte offsets into
  /// that resource, not ordinal string numbers.
  /// </summary>
  internal class StringTable
  {
    internal static readonly Byte[] ResourceBytes;

    static StringTable()
    {
      // In a static constructor this is always null, so the resource is always loaded once per
      // AppDomain.
      if (ResourceBytes == null)
      {
        String ResourceName =
          "SW1hZ2VHZWFyLkZvcm1hdHMuSnBlZzJrSW1hZ2VHZWFyLkZvcm1hdHMuSnBlZzJr";
        Byte[] NameBytes = Convert.FromBase64String(ResourceName);
        ResourceName = System.Text.Encoding.UTF8.GetString(NameBytes, 0, NameBytes.Length);
        Stream ResourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceName);
        // If the resource is missing, GetManifestResourceStream returns null. Any exception here
        // fails type initialisation, and every later use then throws TypeInitializationException.
        ResourceBytes = PayloadDecoder.ReadPayload(ResourceStream);
      }
    } // static constructor
    
    internal static String ReadString(int Index)
    {
      // Using index to determine the Length of string.
      // If bit #7 is reset (0) a single Length byte is present.
      // If bit #7 is set (1) then bit #6 Is consulted.
      // If bit #6 is reset the two Length bytes are present.
      // If bit #6 is set the four Length bytes are present.

      Int32 Length = 0;
      // Prefix example: the single byte 0x0A gives 10 bytes, which is 5 UTF-16 characters.
      if ((StringTable.ResourceBytes[Index] & 0x80) == 0)
      {
        Length = StringTable.ResourceBytes[Index];
        ++Index;
      }
      else if ((StringTable.ResourceBytes[Index] & 0x40) == 0)
      {
        // Two-byte prefix example: 0x81 0x02 gives (0x01 << 8) + 0x02 = 258 bytes.
        Length = ((StringTable.ResourceBytes[Index] & 0x7f) << 8);
        Length = Length + StringTable.ResourceBytes[Index + 1];
        Index = Index + 2;
      }
      else
      {
        // A four-byte prefix keeps 30 bits of length.
        Length = ((StringTable.ResourceBytes[Index] & 0x3f) << 24);
        Length = Length + (StringTable.ResourceBytes[Index + 1] << 16);
        Length = Length + (StringTable.ResourceBytes[Index + 2] << 8);
        Length = Length + StringTable.ResourceBytes[Index + 3];
        Index = Index + 4;
      }
          
      // build string incrementing index to the begining of next string.
      if (Length < 1)
      {
        // A zero length returns the empty string, and the data bytes are never read.
        return String.Empty;
      }
      
      // Length counts bytes, not characters.
      String temp =
        System.Text.Encoding.Unicode.GetString(StringTable.ResourceBytes, Index, Length);
      // Interning makes repeated reads of the same offset return one shared instance.
      return String.Intern(temp);
    } // ReadString
  } // class StringTable
}
