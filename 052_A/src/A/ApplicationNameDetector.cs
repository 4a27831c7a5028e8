/*
 * Checks a guessed document kind by reading a compound file's property set and testing the text
 * stored under property id 18. D drives a fixed chain: the sector size from the header, then the
 * directory entry whose name matches, then the offset of its first section, the section's property
 * count, the offset of the id 18 value, and last a substring test of that value against the name
 * chosen for the kind. The reading helpers share one 4096-byte buffer that D creates, and each one
 * seeks from the stream start, so a step depends only on the offsets the step before it returned.
 * Any exception along the chain turns into false.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;


namespace A
{
  internal class ApplicationNameDetector
  {
    public ApplicationNameDetector()
    {
    }

    private static readonly string WordApplicationName = LOC.B(101);
    private static readonly string ExcelApplicationName = LOC.B(110);
    private static readonly string PowerPointApplicationName = LOC.B(121);
    public static bool D(OfficeFormatHandler.OfficeDocumentKind format, Stream stream)
    {
      try
      {
        byte[] buffer = new byte[4096];
        int sectorSize = ReadSectorSize(stream, buffer);
        long propertyStreamOffset = FindPropertyStreamOffset(stream, buffer, sectorSize);
        int sectionOffset = ReadSectionOffset(stream, buffer, propertyStreamOffset);
        int propertyCount = ReadPropertyCount(stream, buffer, sectionOffset);
        // The section offset is passed by ref and, on success, becomes the offset of the id 18
        // value; false means the section has no such entry or the stream ended early.
        if (!FindApplicationNameOffset(stream, buffer, propertyCount, ref sectionOffset))
        {
          return false;
        }
        return ApplicationNameMatches(format, stream, buffer, sectionOffset);
      }
      catch (System.Exception)
      {
        return false;
      }
    }
    private static string GetExpectedApplicationName(OfficeFormatHandler.OfficeDocumentKind format)
    {
      // Kinds not listed in the switch fall back to WordApplicationName, the same as kind A.
      string name = WordApplicationName;
      switch (format)
      {
        case OfficeFormatHandler.OfficeDocumentKind.A:
          name = WordApplicationName;
          break;
        case OfficeFormatHandler.OfficeDocumentKind.B:
          name = PowerPointApplicationName;
          break;
        case OfficeFormatHandler.OfficeDocumentKind.C:
          name = ExcelApplicationName;
          break;
      }
      return name;
    }
    private static int ToFileOffset(int sector, int sectorSize)
    {
      // Sector numbers start after the header, which fills one sector-sized block, so sector 0
      // begins at sectorSize; for example sector 5 with 512-byte sectors starts at 6 * 512 = 3072.
      return (sector + 1) * sectorSize;
    }
    private static int ReadSectorSize(Stream stream, byte[] buffer)
    {
      // Reads the compound file header's major version at byte 26 and sector shift at byte 30;
      // only version 3 with shift 9 (512 bytes) and version 4 with shift 12 (4096 bytes) are
      // accepted.
      long position = stream.Seek(26L, SeekOrigin.Begin);
      int read = stream.Read(buffer, 0, 2);
      int majorVersion = BitConverter.ToUInt16(buffer, 0);
      position = stream.Seek(30L, SeekOrigin.Begin);
      read = stream.Read(buffer, 0, 2);
      int sectorShift = BitConverter.ToUInt16(buffer, 0);
      if (majorVersion == 3 && sectorShift == 9)
      {
        return 512;
      }
      if (majorVersion == 4 && sectorShift == 12)
      {
        return 4096;
      }
      // Other combinations go to ThrowError; the -1 after it is reached only if that call returns.
      ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INTERNAL_FAILURE, LOC.B(1));
      return -1;
    }
    private static int FindPropertyStreamOffset(Stream stream, byte[] buffer, int sectorSize)
    {
      int directoryOffset = ReadDirectoryOffset(stream, buffer, sectorSize);
      long position = stream.Seek(32L, SeekOrigin.Begin);
      int read = stream.Read(buffer, 0, 2);
      // The mini sector size is 1 shifted left by the value at byte 32, so 6 gives 64 bytes; the
      // value at byte 56 is the size below which a stream is kept in the mini stream.
      int miniSectorSize = 1 << BitConverter.ToUInt16(buffer, 0);
      position = stream.Seek(56L, SeekOrigin.Begin);
      read = stream.Read(buffer, 0, 4);
      long miniStreamCutoff = BitConverter.ToUInt32(buffer, 0);
      position = stream.Seek(directoryOffset, SeekOrigin.Begin);
      int rootStartSector = 0;
      bool isRootEntry = true;
      // Directory entries are 128 bytes each and are read in order until one matches or the stream
      // runs out; the first entry is the root, and its start sector marks where the mini stream
      // begins.
      while (stream.Read(buffer, 0, 128) == 128)
      {
        if (isRootEntry)
        {
          rootStartSector = BitConverter.ToInt32(buffer, 116);
          isRootEntry = false;
        }
        // The 36 bytes from byte 2 are 18 UTF-16 characters, so the first character of the stored
        // name is left out of the comparison with LOC.B(64).
        string entryName = Encoding.Unicode.GetString(buffer, 2, 36);
        if (entryName.Equals(LOC.B(64)))
        {
          // The start sector is at byte 116 of the entry. The size at byte 120 decides whether
          // that sector lies in the mini stream held by the root entry.
          int startSector = BitConverter.ToInt32(buffer, 116);
          long streamSize = BitConverter.ToInt64(buffer, 120);
          if (streamSize < miniStreamCutoff)
          {
            // Example: 512-byte sectors, root start sector 3, start sector 2 and 64-byte mini
            // sectors give 4 * 512 + 2 * 64 = 2176.
            return ToFileOffset(rootStartSector, sectorSize) + startSector * miniSectorSize;
          }
          return ToFileOffset(startSector, sectorSize);
        }
      }
      ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INTERNAL_FAILURE, LOC.B(1));
      return -1;
    }
    private static int ReadDirectoryOffset(Stream stream, byte[] buffer, int sectorSize)
    {
      long position = stream.Seek(48L, SeekOrigin.Begin);
      int read = stream.Read(buffer, 0, 4);
      int firstDirectorySector = BitConverter.ToInt32(buffer, 0);
      return ToFileOffset(firstDirectorySector, sectorSize);
    }
    private static int ReadSectionOffset(Stream stream, byte[] buffer, long streamOffset)
    {
      // Byte 44 of the property set stream holds the first section's offset, which is relative to
      // the stream start, so it is added back to make it absolute.
      long position = stream.Seek(streamOffset + 44L, SeekOrigin.Begin);
      int read = stream.Read(buffer, 0, 4);
      int sectionOffset = BitConverter.ToInt32(buffer, 0);
      return (int)streamOffset + sectionOffset;
    }
    private static int ReadPropertyCount(Stream stream, byte[] buffer, int sectionOffset)
    {
      // The section begins with a 4-byte size, and the property count follows at byte 4.
      long position = stream.Seek(sectionOffset + 4, SeekOrigin.Begin);
      int read = stream.Read(buffer, 0, 4);
      int propertyCount = BitConverter.ToInt32(buffer, 0);
      return propertyCount;
    }
    private static bool FindApplicationNameOffset(Stream stream, byte[] buffer, int propertyCount, ref int offset)
    {
      // The id and offset pairs start at byte 8 of the section, 8 bytes each: a 4-byte id and a
      // 4-byte offset relative to the section start.
      long position = stream.Seek(offset + 8, SeekOrigin.Begin);
      for (int index = 0; index < propertyCount; index++)
      {
        if (stream.Read(buffer, 0, 8) != 8)
        {
          return false;
        }
        int propertyId = BitConverter.ToInt32(buffer, 0);
        if (propertyId == 18)
        {
          // Example: a section at 1000 with the pair (18, 144) yields 1144.
          offset = offset + BitConverter.ToInt32(buffer, 4);
          return true;
        }
      }
      return false;
    }
    private static bool ApplicationNameMatches(OfficeFormatHandler.OfficeDocumentKind format, Stream stream, byte[] buffer, int offset)
    {
      // Skips the 4-byte type of the value, then reads a 4-byte length and that many bytes of
      // text.
      long position = stream.Seek(offset + 4, SeekOrigin.Begin);
      int read = stream.Read(buffer, 0, 4);
      int length = BitConverter.ToInt32(buffer, 0);
      int readName = stream.Read(buffer, 0, length);
      string expectedName = GetExpectedApplicationName(format);
      // Only the read text is lowercased, and the test is a substring check, so extra characters
      // around the expected name still count as a match.
      return (Encoding.Default.GetString(buffer, 0, length)).ToLower().Contains(expectedName);
    }
  }
}
