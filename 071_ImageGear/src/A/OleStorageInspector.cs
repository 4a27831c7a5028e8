/*
 * Checks whether a stream is an OLE2 structured storage file whose embedded object data mentions a
 * given extension. B runs the steps in order, each seeking the stream and reusing one buffer. It
 * matches the signature, reads the sector size, walks the directory to "Root Entry", follows
 * offsets to a table of id/offset pairs, and searches the data at id 18 under four encodings. Any
 * exception ends in false.
 */
using System;
using System.IO;
using System.Text;

namespace A
{
internal static class OleStorageInspector
{
    private static readonly byte[] OleSignature = new byte[] { 208, 207, 17, 224, 161, 177, 26, 225 };

    //
    // Summary:
    //     Quick check that reads embedded object data from an OLE2 structured storage
    //     stream and looks for the given extension in it.
    //
    // Parameters:
    //   stream:
    //     Source stream.
    //
    //   extension:
    //     Extension to check in stream in lower case.
    //
    // Returns:
    //     true if stream is in OLE format and its object data contains the extension,
    //     otherwise returns false.
    //
    public static bool B(Stream stream, string extension)
    {
        try
        {
            // Every helper shares this buffer, so no read may exceed 4096 bytes; a larger length
            // in ContainsExtension makes Read throw, and the catch turns that into false.
            byte[] buffer = new byte[4096];
            if (!HasOleSignature(stream, buffer))
            {
                return false;
            }

            int sectorSize = ReadSectorSize(stream, buffer);
            long rootOffset = FindRootEntryOffset(stream, buffer, sectorSize);
            int propertyOffset = ReadStreamOffset(stream, buffer, rootOffset);
            int propertyCount = ReadPropertyCount(stream, buffer, propertyOffset);
            if (FindProperty(stream, buffer, propertyCount, ref propertyOffset))
            {
                return ContainsExtension(stream, extension, buffer, propertyOffset);
            }
            return false;
        }
        catch (Exception)
        {
        }

        return false;
    }

    private static bool HasOleSignature(Stream stream, byte[] buffer)
    {
        stream.Seek(0L, SeekOrigin.Begin);
        stream.Read(buffer, 0, 8);
        // Returns true only when all eight bytes equal OleSignature, and false at the first
        // mismatch.
        int index = 0;
        while (true)
        {
            if (index < OleSignature.Length)
            {
                if (OleSignature[index] != buffer[index])
                {
                    break;
                }

                index++;
                continue;
            }

            return true;
        }

        return false;
    }

    private static int GetSectorOffset(int sector, int sectorSize)
    {
        // One sector-sized block comes before sector 0, so with 512-byte sectors sector 0 is at
        // 512 and sector 3 is at 2048.
        return (sector + 1) * sectorSize;
    }

    private static int ReadSectorSize(Stream stream, byte[] buffer)
    {
        // Only version 3 with shift 9 (2^9 = 512) or version 4 with shift 12 (2^12 = 4096) is
        // accepted; anything else throws.
        stream.Seek(26L, SeekOrigin.Begin);
        stream.Read(buffer, 0, 2);
        int majorVersion = BitConverter.ToUInt16(buffer, 0);
        stream.Seek(30L, SeekOrigin.Begin);
        stream.Read(buffer, 0, 2);
        int sectorShift = BitConverter.ToUInt16(buffer, 0);
        if (majorVersion == 3 && sectorShift == 9)
        {
            return 512;
        }

        if (majorVersion == 4 && sectorShift == 12)
        {
            return 4096;
        }

        throw new Exception("Malformed OLE2 structured storage file");
    }

    private static int FindRootEntryOffset(Stream stream, byte[] buffer, int sectorSize)
    {
        int directoryOffset = GetDirectoryOffset(stream, buffer, sectorSize);
        // Entries are read as consecutive 128-byte records in file order; reaching the end of the
        // stream without finding "Root Entry" throws.
        stream.Seek(directoryOffset, SeekOrigin.Begin);
        while (true)
        {
            if (stream.Read(buffer, 0, 128) != 128)
            {
                throw new Exception("Malformed OLE2 structured storage file");
            }

            // The entry name is read as 64 bytes of UTF-16 from the start of the entry, up to the
            // first null character.
            if (Encoding.Unicode.GetString(buffer, 0, 64).Split('\0')[0].Equals("Root Entry"))
            {
                break;
            }
        }

        int startSector = BitConverter.ToInt32(buffer, 116);
        return GetSectorOffset(startSector, sectorSize);
    }

    private static int GetDirectoryOffset(Stream stream, byte[] buffer, int sectorSize)
    {
        stream.Seek(48L, SeekOrigin.Begin);
        stream.Read(buffer, 0, 4);
        int directorySector = BitConverter.ToInt32(buffer, 0);
        return GetSectorOffset(directorySector, sectorSize);
    }

    private static int ReadStreamOffset(Stream stream, byte[] buffer, long rootOffset)
    {
        stream.Seek(rootOffset + 44, SeekOrigin.Begin);
        stream.Read(buffer, 0, 4);
        // The stored int is relative to the root entry's data start; the long offset is truncated
        // to int.
        return (int)rootOffset + BitConverter.ToInt32(buffer, 0);
    }

    private static int ReadPropertyCount(Stream stream, byte[] buffer, int offset)
    {
        stream.Seek(offset + 4, SeekOrigin.Begin);
        stream.Read(buffer, 0, 4);
        return BitConverter.ToInt32(buffer, 0);
    }

    private static bool FindProperty(Stream stream, byte[] buffer, int count, ref int offset)
    {
        // Pairs start 8 bytes past offset. On id 18 the second int is added, so offset 1000 with
        // pair (18, 96) gives 1096. The loop stops after count pairs or a short read.
        stream.Seek(offset + 8, SeekOrigin.Begin);
        for (int i = 0; i < count; i++)
        {
            if (stream.Read(buffer, 0, 8) != 8)
            {
                return false;
            }

            if (BitConverter.ToInt32(buffer, 0) == 18)
            {
                offset += BitConverter.ToInt32(buffer, 4);
                return true;
            }
        }

        return false;
    }

    private static bool ContainsExtension(Stream stream, string extension, byte[] buffer, int offset)
    {
        // The length sits 4 bytes past offset and the text follows it directly; lowercasing all
        // four decodings lets a lowercase extension match in any of them.
        stream.Seek(offset + 4, SeekOrigin.Begin);
        stream.Read(buffer, 0, 4);
        int length = BitConverter.ToInt32(buffer, 0);
        stream.Read(buffer, 0, length);
        string defaultText = Encoding.Default.GetString(buffer, 0, length).ToLower();
        string utf8Text = Encoding.UTF8.GetString(buffer, 0, length).ToLower();
        string unicodeText = Encoding.Unicode.GetString(buffer, 0, length).ToLower();
        string utf32Text = Encoding.UTF32.GetString(buffer, 0, length).ToLower();
        if (!defaultText.Contains(extension) && !utf8Text.Contains(extension) && !unicodeText.Contains(extension))
        {
            return utf32Text.Contains(extension);
        }

        return true;
    }
}
}
