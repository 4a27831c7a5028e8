using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace A
{
    internal class GUC
    {
        private byte[] source;

        private byte[] output;

        private int position;

        private int tableDirectoryOffset;

        private string fontType;

        private uint flavor;

        private string extension;

        private List<FUC> tables;

        public GUC(byte[] source, string fontType, string extension)
        {
            this.source = source;
            this.fontType = fontType;
            position = 0;
            tableDirectoryOffset = 0;
            tables = new List<FUC>();
            this.extension = extension;
        }

        /// <summary>
        /// Returns null for any type string not listed, and for the third type whenever the
        /// extension is not exactly ".ttf".
        /// </summary>
        public byte[] I()
        {
            byte[] result = null;
            if (fontType == "ffs " || fontType == "PFF9")
            {
                result = ConvertToWoff();
            }
            else
            {
                if (fontType == "FFS ")
                {
                    if (extension == ".ttf")
                    {
                        result = ConvertToWoff();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null when the directory checks fail; in that case nothing is read or written.
        /// </summary>
        private byte[] ConvertToWoff()
        {
            if (!HasValidTableDirectory())
            {
                return null;
            }
            ReadTableDirectory();
            BuildWoff();
            return output;
        }

        /// <summary>
        /// The table count is the big-endian value at bytes 4–5. The directory of 16-byte entries
        /// must fit in source, and each table's offset plus length must too. The total is an upper
        /// bound on the output size: header plus entries plus each length rounded up to 4, since
        /// stored data is never longer than the original. Example: two tables of 5 and 8 bytes give
        /// 44 + 40 + 8 + 8 = 100. Stays in long so the sum cannot overflow.
        /// </summary>
        private bool HasValidTableDirectory()
        {
            if (this.source == null || this.source.Length < 12)
            {
                return false;
            }
            int count = (int)this.source[4] << 8 | (int)this.source[5];
            if (12L + count * 16L > this.source.Length)
            {
                return false;
            }
            long total = 44L + 20L * count;
            for (int i = 0; i < count; i++)
            {
                int entry = 12 + i * 16;
                long offset = ReadUInt32At(entry + 8);
                long length = ReadUInt32At(entry + 12);
                if (offset + length > this.source.Length)
                {
                    return false;
                }
                total += (length + 3L) & ~3L;
            }
            return total <= int.MaxValue;
        }

        private uint ReadUInt32At(int index)
        {
            return (uint)this.source[index] << 24 | (uint)this.source[index + 1] << 16 |
                (uint)this.source[index + 2] << 8 | (uint)this.source[index + 3];
        }

        /// <summary>
        /// Reads the flavor and table count, then skips three 16-bit fields, leaving position at
        /// 12, where the entries begin.
        /// </summary>
        private void ReadTableDirectory()
        {
            flavor = ReadUInt32();
            ushort t = ReadUInt16();
            ReadUInt16();
            ReadUInt16();
            ReadUInt16();
            tableDirectoryOffset = position;
            for (int i = 0; i < t; i++)
            {
                ReadTableEntry(i);
            }
        }

        /// <summary>
        /// GetWoffLength must run before WriteHeader, because the header stores output.Length.
        /// Compression has already run by then, and it needed each table's source Offset, which
        /// GetWoffLength overwrites with the output offset.
        /// </summary>
        private byte[] BuildWoff()
        {
            int num = GetWoffLength();
            output = new byte[num];
            position = 0;
            WriteHeader();
            WriteTables();
            return output;
        }

        /// <summary>
        /// Directory entries are written in sequence at position, straight after the header. Table
        /// data is copied at num, starting after the last directory entry and rounded up to 4 after
        /// each table. Padding bytes stay zero because the new array starts zeroed.
        /// </summary>
        private void WriteTables()
        {
            uint num = (uint)(44 + tables.Count * 20);
            using (List<FUC>.Enumerator enumerator = tables.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    FUC current = enumerator.Current;
                    WriteUInt32(current.Tag);
                    WriteUInt32(num);
                    WriteUInt32(current.CompressedLength);
                    WriteUInt32(current.OriginalLength);
                    WriteUInt32(current.Checksum);
                    current.Data.CopyTo(output, num);
                    num += current.CompressedLength;
                    if (num % 4U > 0U)
                    {
                        num += 4U - num % 4U;
                    }
                }
            }
        }

        /// <summary>
        /// The fields are written in order: the first 32-bit value, flavor, total length, table
        /// count, a reserved 0, the uncompressed size, version 1.0, then five zero words, so there
        /// is no metadata or private block.
        /// </summary>
        private void WriteHeader()
        {
            ushort num = 1;
            ushort num2 = 0;
            WriteUInt32(2001684038U);
            WriteUInt32(flavor);
            WriteUInt32((uint)output.Length);
            WriteUInt16((ushort)tables.Count);
            WriteUInt16(0);
            WriteUInt32(GetTotalSfntSize());
            WriteUInt16(num);
            WriteUInt16(num2);
            WriteUInt32(0U);
            WriteUInt32(0U);
            WriteUInt32(0U);
            WriteUInt32(0U);
            WriteUInt32(0U);
        }

        /// <summary>
        /// Size of the font as stored uncompressed: 12 + 16 per table plus each original length
        /// rounded up to 4. Example: tables of 5 and 8 bytes give 12 + 32 + 8 + 8 = 60.
        /// </summary>
        private uint GetTotalSfntSize()
        {
            uint num = (uint)(12 + tables.Count * 16);
            foreach (FUC current in tables)
            {
                uint num2 = current.OriginalLength;
                if (current.OriginalLength % 4U > 0U)
                {
                    num2 += 4U - current.OriginalLength % 4U;
                }
                num += num2;
            }
            return num;
        }

        private void WriteUInt16(ushort value)
        {
            output[position++] = (byte)(value >> 8);
            output[position++] = (byte)(value & 255);
        }

        private void WriteUInt32(uint value)
        {
            WriteUInt16((ushort)(value >> 16));
            WriteUInt16((ushort)(value & 65535U));
        }

        /// <summary>
        /// Computes the output size and records each table's output offset. Example: one table
        /// compressed to 13 bytes gives 44 + 20 + 16 = 80, with an offset of 64.
        /// </summary>
        private int GetWoffLength()
        {
            int num = 0;
            num += 44;
            num += 20 * tables.Count;
            int num2 = num;
            using (List<FUC>.Enumerator enumerator = tables.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    FUC current = enumerator.Current;
                    uint num3 = current.CompressedLength;
                    if (current.CompressedLength % 4U > 0U)
                    {
                        num3 += 4U - current.CompressedLength % 4U;
                    }
                    current.Offset = (uint)num2;
                    num2 += (int)num3;
                    num += (int)num3;
                }
            }
            return num;
        }

        /// <summary>
        /// Each entry is read at its own computed offset, so compression in between does not
        /// disturb the cursor for the next entry.
        /// </summary>
        private void ReadTableEntry(int index)
        {
            int num = tableDirectoryOffset + index * 16;
            position = num;
            FUC fuc = new FUC();
            fuc.Tag = ReadUInt32();
            fuc.Checksum = ReadUInt32();
            fuc.Offset = ReadUInt32();
            fuc.OriginalLength = ReadUInt32();
            // An empty table gets an empty Data array, so WriteTables copies nothing for it.
            if (fuc.OriginalLength > 0U)
            {
                CompressTable(fuc);
            }
            else
            {
                fuc.Data = new byte[0];
            }
            tables.Add(fuc);
        }

        /// <summary>
        /// Builds a zlib stream by hand: a two-byte header, raw deflate data, then the Adler-32 of
        /// the input, big-endian. The deflate stream is left open over the memory stream, and
        /// disposing it flushes the data before the checksum is appended. When the result is not
        /// smaller than the original, the raw bytes are stored, and an equal compressed and
        /// original length marks them as uncompressed.
        /// </summary>
        private void CompressTable(FUC table)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                memoryStream.WriteByte(0x78);
                memoryStream.WriteByte(0x9C);
                using (DeflateStream deflateStream = new DeflateStream(memoryStream, CompressionMode.Compress, true))
                {
                    deflateStream.Write(this.source, (int)table.Offset, (int)table.OriginalLength);
                }
                uint adler = Adler32(this.source, (int)table.Offset, (int)table.OriginalLength);
                memoryStream.WriteByte((byte)(adler >> 24));
                memoryStream.WriteByte((byte)(adler >> 16));
                memoryStream.WriteByte((byte)(adler >> 8));
                memoryStream.WriteByte((byte)adler);
                table.Data = memoryStream.ToArray();
                table.CompressedLength = (uint)table.Data.Length;
            }
            if (table.CompressedLength >= table.OriginalLength)
            {
                table.Data = new byte[(int)table.OriginalLength];
                table.CompressedLength = table.OriginalLength;
                for (int i = 0; i < (long)(ulong)table.OriginalLength; i++)
                {
                    table.Data[i] = this.source[(long)(ulong)table.Offset + (long)i];
                }
            }
        }

        /// <summary>
        /// Adler-32 over the given range, with both sums kept modulo 65521. Example: the single
        /// byte 0x01 gives a = 2, b = 2, and a result of 0x00020002.
        /// </summary>
        private static uint Adler32(byte[] data, int offset, int count)
        {
            uint a = 1U;
            uint b = 0U;
            for (int i = offset; i < offset + count; i++)
            {
                a = (a + data[i]) % 65521U;
                b = (b + a) % 65521U;
            }
            return b << 16 | a;
        }

        private uint ReadUInt32()
        {
            ushort num = ReadUInt16();
            ushort num2 = ReadUInt16();
            return (uint)num << 16 | (uint)num2;
        }

        private ushort ReadUInt16()
        {
            byte b = this.source[position++];
            byte b2 = this.source[position++];
            return (ushort)((int)b << 8 | (int)b2);
        }

        /// <summary>
        /// One table: the tag, checksum and original length are copied from source; Offset is first
        /// the source offset and, after GetWoffLength, the output offset; Data holds the bytes that
        /// are written out.
        /// </summary>
        internal class FUC
        {
            public uint Tag;
            public uint Checksum;
            public uint Offset;
            public uint OriginalLength;
            public uint CompressedLength;
            public byte[] Data;
        }
    }
}
