/*
 * Decides whether a stream holding a compound file looks like the document kind asked for. L runs
 * four checks in order and stops at the first one that settles the answer. First, the 8-byte
 * header must match CompoundFileSignature, or the result is false. Then the class id of the first
 * directory entry is compared with the ids listed for the kind, then byte patterns at offset 0x200
 * are tried, and last ApplicationNameDetector.D reads the property set. The checks seek from the
 * start; only MatchesRootClassId puts the caller's position back, and any exception becomes false.
 */
using System;
using System.IO;


namespace A
{
  internal class CompoundFileDetector
  {
    public CompoundFileDetector()
    {
    }

    /// <summary>
    /// Holds a class id as a 4-byte value, two 2-byte values and 8 trailing bytes in Data5.
    /// </summary>
    internal struct ClassId
    {
      private uint data1;
      public uint Data1
      {
        get
        {
          return data1;
        }
        set
        {
          data1 = value;
        }
      }
      private ushort data2;
      public ushort Data2
      {
        get
        {
          return data2;
        }
        set
        {
          data2 = value;
        }
      }
      private ushort data3;
      public ushort Data3
      {
        get
        {
          return data3;
        }
        set
        {
          data3 = value;
        }
      }
      private byte[] data5;
      public byte[] Data5
      {
        get
        {
          return data5;
        }
        set
        {
          data5 = value;
        }
      }

      /// <summary>
      /// Compares the three numeric parts, then Data5 byte by byte; index reaches this.Data5.Length
      /// only if no byte differed. Data5 must be set on both sides, and other.Data5 must be at
      /// least as long as this one.
      /// </summary>
      public bool E(CompoundFileDetector.ClassId other)
      {
        if ((this.Data1 == other.Data1) && (this.Data2 == other.Data2) && (this.Data3 == other.Data3))
        {
          int index = 0;
          for (; index < this.Data5.Length; index++)
          {
            if (this.Data5[index] != other.Data5[index])
            {
              break;
            }
          }
          if (index == this.Data5.Length)
          {
            return true;
          }
        }
        return false;
      }
    }
    /// <summary>
    /// Each of these ids is compared with the one read from the first directory entry; a kind
    /// matches if any of its ids is equal.
    /// </summary>
    private static readonly ClassId WordClassId = new ClassId { Data1 = 0x20900, Data2 = 0x0, Data3 = 0x0, Data5 = new byte[] { 0xc0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x46 } };
    private static readonly ClassId Word8ClassId = new ClassId { Data1 = 0x20906, Data2 = 0x0, Data3 = 0x0, Data5 = new byte[] { 0xc0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x46 } };
    private static readonly ClassId ExcelClassId = new ClassId { Data1 = 0x20810, Data2 = 0x0, Data3 = 0x0, Data5 = new byte[] { 0xc0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x46 } };
    private static readonly ClassId Excel8ClassId = new ClassId { Data1 = 0x20820, Data2 = 0x0, Data3 = 0x0, Data5 = new byte[] { 0xc0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x46 } };
    private static readonly ClassId PowerPointClassId3 = new ClassId { Data1 = 0xea7bae70, Data2 = 0xfb3b, Data3 = 0x11cd, Data5 = new byte[] { 0xa9, 0x3, 0x0, 0xaa, 0x0, 0x51, 0xe, 0xa3 } };
    private static readonly ClassId PowerPointClassId2 = new ClassId { Data1 = 0x64818d10, Data2 = 0x4f9b, Data3 = 0x11cf, Data5 = new byte[] { 0x86, 0xea, 0x0, 0xaa, 0x0, 0xb9, 0x29, 0xe8 } };
    private static readonly ClassId PowerPointClassId1 = new ClassId { Data1 = 0x44851, Data2 = 0x0, Data3 = 0x0, Data5 = new byte[] { 0xc0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x46 } };
    /// <summary>
    /// Compared with the first 8 bytes of the stream by HasCompoundFileSignature.
    /// </summary>
    private static readonly int[] CompoundFileSignature = new int[] { 0xd0, 0xcf, 0x11, 0xe0, 0xa1, 0xb1, 0x1a, 0xe1 };
    /// <summary>
    /// Patterns tried against the bytes at offset 0x200; an entry below zero is a wildcard that
    /// matches any byte, as the -255 entries do.
    /// </summary>
    private static readonly int[][] WordSignatures = new int[][]
    {
      new int[] { 0xec, 0xa5, 0xc1, 0},
      new int[] { 0xdb, 0xa5, 0x2d, 0}
    };
    private static readonly int[][] ExcelSignatures = new int[][]
    {
      new int[] { 0x9, 0x8, 0x10, 0, 0, 0x6, 0x5, 0},
      new int[] { 0xfd, 0xff, 0xff, 0xff, -255, 2},
      new int[] { 0xfd, 0xff, 0xff, 0xff, 0xfe, 0xff}
    };
    private static readonly int[][] PowerPointSignatures = new int[][]
    {
      new int[] { 0, 110, 30, 240},
      new int[] { 160, 70, 29, 240},
      new int[] { 15, 0, 232, 3},
      new int[] { 0xfd, 0xff, 0xff, 0xff, -255, -255, 0, 0}
    };
    public static bool L(OfficeFormatHandler.OfficeDocumentKind format, Stream stream)
    {
      try
      {
        if (!HasCompoundFileSignature(stream))
        {
          return false;
        }
        if (MatchesRootClassId(format, stream))
        {
          return true;
        }
        if (MatchesSignatures(format, stream))
        {
          return true;
        }
        // Reached only after both the class id check and the pattern check fail.
        return ApplicationNameDetector.D(format, stream);
      }
      catch (Exception)
      {
        return false;
      }
    }
    private static bool HasCompoundFileSignature(Stream stream)
    {
      byte[] header = new byte[8];
      long position = stream.Seek(0L, SeekOrigin.Begin);
      int read = stream.Read(header, 0, 8);
      // A short stream leaves the unread tail of header as zeros, and those zeros are compared as
      // they are.
      return MatchesPattern(CompoundFileSignature, header);
    }
    private static int[][] GetSignatures(OfficeFormatHandler.OfficeDocumentKind format)
    {
      // Kinds not listed in the switch fall back to WordSignatures.
      int[][] signatures = WordSignatures;
      switch (format)
      {
        case OfficeFormatHandler.OfficeDocumentKind.A:
          signatures = WordSignatures;
          break;
        case OfficeFormatHandler.OfficeDocumentKind.B:
          signatures = PowerPointSignatures;
          break;
        case OfficeFormatHandler.OfficeDocumentKind.C:
          signatures = ExcelSignatures;
          break;
      }
      return signatures;
    }
    private static bool MatchesRootClassId(OfficeFormatHandler.OfficeDocumentKind format, Stream stream)
    {
      // The position is restored in finally, whatever the result and even on an exception.
      long originalPosition = stream.Position;
      try
      {
        BinaryReader reader = new BinaryReader(stream);
        stream.Seek(0L, SeekOrigin.Begin);
        // Seeking 8 and then 20 puts the reader at byte 28, so the three 2-byte reads cover bytes
        // 28, 30 and 32, leaving the sector shift in sectorShift.
        long position = stream.Seek(8L, SeekOrigin.Current);
        long headerPosition = stream.Seek(20L, SeekOrigin.Current);
        ushort byteOrder = reader.ReadUInt16();
        ushort sectorShift = reader.ReadUInt16();
        ushort miniSectorShift = reader.ReadUInt16();
        // Skipping 10 from byte 34 reaches byte 44; the two 4-byte reads take bytes 44 and 48, and
        // the second is the first directory sector.
        position = stream.Seek(10L, SeekOrigin.Current);
        uint fatSectorCount = reader.ReadUInt32();
        uint firstDirectorySector = reader.ReadUInt32();
        // The directory offset is (sector + 1) << shift; for example sector 1 with shift 9 gives 2
        // << 9 = 1024.
        position = stream.Seek((long)((firstDirectorySector + 1) << sectorShift), SeekOrigin.Begin);
        position = stream.Seek(64L, SeekOrigin.Current);
        // Moving 64 and then 2 more bytes puts the reader at byte 66 of the first directory entry,
        // the type byte, which must equal 5 for the check to go on.
        long entryTypePosition = stream.Seek(2L, SeekOrigin.Current);
        if (reader.ReadByte() != 0x5)
        {
          return false;
        }
        // Reading the type byte leaves the reader at 67, and 13 more bytes reach byte 80, where
        // the class id is read as its three numeric parts and 8 bytes.
        position = stream.Seek(13L, SeekOrigin.Current);
        CompoundFileDetector.ClassId classId = default(CompoundFileDetector.ClassId);
        classId.Data1 = reader.ReadUInt32();
        classId.Data2 = reader.ReadUInt16();
        classId.Data3 = reader.ReadUInt16();
        classId.Data5 = reader.ReadBytes(8);
        // Kinds not listed here fall through and give false.
        switch (format)
        {
          case OfficeFormatHandler.OfficeDocumentKind.A:
            if (classId.E(Word8ClassId))
            {
              return true;
            }
            else if (classId.E(WordClassId))
            {
              return true;
            }
            break;
          case OfficeFormatHandler.OfficeDocumentKind.C:
            if (classId.E(Excel8ClassId))
            {
              return true;
            }
            else if (classId.E(ExcelClassId))
            {
              return true;
            }
            break;
          case OfficeFormatHandler.OfficeDocumentKind.B:
            if (classId.E(PowerPointClassId1))
            {
              return true;
            }
            else if (classId.E(PowerPointClassId2))
            {
              return true;
            }
            else if (classId.E(PowerPointClassId3))
            {
              return true;
            }
            break;
        }
        return false;
      }
      finally
      {
        long restoredPosition = stream.Seek(originalPosition, SeekOrigin.Begin);
      }
    }
    private static bool MatchesSignatures(OfficeFormatHandler.OfficeDocumentKind format, Stream stream)
    {
      int[][] signatures = GetSignatures(format);
      for (int index = 0; index < signatures.Length; index++)
      {
        byte[] data = new byte[signatures[index].Length];
        // Each pattern is read fresh from 0x200, the start of sector 0 for 512-byte sectors; a
        // short read leaves zeros at the end of data.
        long position = stream.Seek(0x200L, SeekOrigin.Begin);
        int read = stream.Read(data, 0, data.Length);
        if (MatchesPattern(signatures[index], data))
        {
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Walks the pattern rather than the data, so data must be at least as long as the pattern;
    /// negative pattern entries are skipped.
    /// </summary>
    private static bool MatchesPattern(int[] pattern, byte[] data)
    {
      for (int index = 0; index < pattern.Length; index++)
      {
        if (pattern[index] < 0)
        {
          continue;
        }
        if (pattern[index] != data[index])
        {
          return false;
        }
      }
      return true;
    }
  }
}
