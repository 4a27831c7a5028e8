/*
 * Decides whether a stream holds a binary Office file of the expected kind: Word, Excel or
 * PowerPoint. IsSupportedFileType first requires the 8-byte compound file signature at offset 0.
 * It then tries three tests in order, and the first one that succeeds wins: the class id stored in
 * the root directory entry, byte patterns read at offset 512, and finally EKC.D. The tests seek
 * freely in the one shared stream, and only IsCompoundFileSignature puts the position back, so
 * callers should not rely on where the stream is left. Any exception along the way makes the
 * answer false.
 */
using System;
using System.IO;

namespace A
{
    internal class OfficeFileSignature
    {
        #region Guid declarations

        // Class ids of the root storage of OLE structured storage (compound) files

        private static readonly Uuid WordDocument6Guid = new Uuid()
        {
            Data1 = 0x20900,
            Data2 = 0,
            Data3 = 0,
            Data5 = new byte[] { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 }
        };

        /// <summary>
        /// Data1, Data2 and Data3 are compared with the first 4-byte and two 2-byte little-endian
        /// fields of a class id read from the file. Data5 is compared with its last 8 bytes in file
        /// order.
        /// </summary>
        private static readonly Uuid WordDocument8Guid = new Uuid()
        {
            Data1 = 0x20906,
            Data2 = 0,
            Data3 = 0,
            Data5 = new byte[] { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 }
        };

        private static readonly Uuid ExcelSheet5Guid = new Uuid()
        {
            Data1 = 0x20810,
            Data2 = 0,
            Data3 = 0,
            Data5 = new byte[] { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 }
        };

        private static readonly Uuid ExcelSheet8Guid = new Uuid()
        {
            Data1 = 0x20820,
            Data2 = 0,
            Data3 = 0,
            Data5 = new byte[] { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 }
        };

        private static readonly Uuid PowerPoint7Guid = new Uuid()
        {
            Data1 = 0xEA7BAE70,
            Data2 = 0xFB3B,
            Data3 = 0x11CD,
            Data5 = new byte[] { 0xA9, 0x03, 0x00, 0xAA, 0x00, 0x51, 0x0E, 0xA3 }
        };

        private static readonly Uuid PowerPoint8Guid = new Uuid()
        {
            Data1 = 0x64818D10,
            Data2 = 0x4F9B,
            Data3 = 0x11CF,
            Data5 = new byte[] { 0x86, 0xEA, 0x00, 0xAA, 0x00, 0xB9, 0x29, 0xE8 }
        };

        private static readonly Uuid PowerPointShowGuid = new Uuid()
        {
            Data1 = 0x44851,
            Data2 = 0,
            Data3 = 0,
            Data5 = new byte[] { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 }
        };

        #endregion

        #region Signatures

        // beginning of compound file
        private static readonly int[] CompoundFileSignature =
        {
            0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1
        };

        // beginning of Word stream
        private static readonly int[][] WordFileSignatures =
        {
            new[]
            {
                0xEC, 0xA5, 0xC1, 0x00
            },
            new[]
            {
                0xDB, 0xA5, 0x2D, 0x00
            }
        };

        // beginning of Excel stream; negative values match any byte
        private static readonly int[][] ExcelFileSignatures =
        {
            new[] 
            { 
                0x09, 0x08, 0x10, 0x00, 0x00, 0x06, 0x05, 0x00
            },

            new[] 
            { 
                0xFD, 0xFF, 0xFF, 0xFF, - 0xFF, 0x02
            },

            new[] 
            { 
                0xFD, 0xFF, 0xFF, 0xFF, 0xFE, 0xFF
            }
        };

        // beginning of PowerPoint stream; negative values match any byte
        private static readonly int[][] PowerPointFileSignatures =
        {
            new[]
            {
                0x00, 0x6E, 0x1E, 0xF0
            },

            new[]
            {
                0xA0, 0x46, 0x1D, 0xF0
            },

            new[]
            {
                0x0F, 0x00, 0xE8, 0x03
            },

            new[]
            {
                0xFD, 0xFF, 0xFF, 0xFF,
                - 0xFF, - 0xFF, 
                0x00, 0x00
            }
        };
        #endregion

        /// <summary>
        /// A stream that cannot seek, or a truncated file that makes a BinaryReader hit end of
        /// stream, throws somewhere below; the catch turns that into false instead of letting it
        /// escape.
        /// </summary>
        public static bool IsSupportedFileType(OfficeFormatBase.OfficeFormatType expectedFormat, 
            Stream inputStream)
        {
            try
            {
                #region Check beginning of input stream

                // Inputs that are not compound files are rejected here, before any format-specific
                // test runs.
                if (!IsStreamHeaderSigned(inputStream))
                {
                    return false;
                }

                #endregion

                if (IsCompoundFileSignature(expectedFormat, inputStream))
                {
                    return true;
                }

                // Used when the class id did not match: the per-format byte patterns are tried at
                // offset 512.
                if (IsUnknownFileSignature(expectedFormat, inputStream))
                {
                    return true;
                }

                // Last resort; its result is returned as is.
                return EKC.D(expectedFormat, inputStream);
            }
            catch (Exception)
            {
                return false;
            }
        }

        #region Check signatures

        /// <summary>
        /// Compares the first 8 bytes with CompoundFileSignature. If Read returns fewer than 8
        /// bytes, the unread tail of buf stays zero. That fails the comparison, because the
        /// signature contains no zero byte.
        /// </summary>
        private static bool IsStreamHeaderSigned(Stream fs)
        {
            var buf = new byte[8];

            fs.Seek(0, SeekOrigin.Begin);
            fs.Read(buf, 0, 8);

            return IsFileSigned(CompoundFileSignature, buf);
        }

        private static int[][] GetFileSignatures(OfficeFormatBase.OfficeFormatType expectedFormat)
        {
            // Word is also the result for any enum value the switch does not handle.
            int[][] signature = WordFileSignatures;

            switch (expectedFormat)
            {
                case OfficeFormatBase.OfficeFormatType.Word:
                    signature = WordFileSignatures;
                    break;
                case OfficeFormatBase.OfficeFormatType.PowerPoint:
                    signature = PowerPointFileSignatures;
                    break;
                case OfficeFormatBase.OfficeFormatType.Excel:
                    signature = ExcelFileSignatures;
                    break;
            }

            return signature;
        }

        /// <summary>
        /// Walks the compound file header to the first directory entry, which by the compound file
        /// format is the root storage. It then compares that entry's class id with the GUIDs for
        /// the expected format. The position on entry is restored in finally, whatever the outcome.
        /// </summary>
        private static bool IsCompoundFileSignature(OfficeFormatBase.OfficeFormatType expectedFormat, 
            Stream fs)
        {
            long streamStartPos = fs.Position;

            try
            {
                var binReader = new BinaryReader(fs);
                // Skips 8 bytes of signature, then 20 more: the 16-byte header class id plus the
                // minor and major version fields. This lands on the byte order field at offset 28.
                fs.Seek(0, SeekOrigin.Begin);
                fs.Seek(2*4, SeekOrigin.Current);
                fs.Seek(5*4, SeekOrigin.Current);

                ushort byteOrder = binReader.ReadUInt16();
                // The sector size is 1 << uSectorShift, e.g. a shift of 9 gives 512-byte sectors
                // and 12 gives 4096-byte sectors.
                ushort uSectorShift = binReader.ReadUInt16();
                // The mini sector shift at offset 32 is read and dropped. The 10 skipped bytes are
                // 6 reserved bytes and the directory sector count, which leaves the reader at
                // offset 44.
                binReader.ReadUInt16();
                fs.Seek(10, SeekOrigin.Current);

                // Offset 44, the FAT sector count, is read only to move on; the field at offset 48
                // is the first directory sector number.
                binReader.ReadUInt32();
                uint uFirstDirectorySectorLocation = binReader.ReadUInt32();

                #region Seek to the first directory sector

                // The header occupies the slot of sector -1, so sector N starts at (N + 1) <<
                // shift; e.g. sector 1 with shift 9 starts at 2 * 512 = 1024.
                fs.Seek(((uFirstDirectorySectorLocation + 1) << uSectorShift), 
                    SeekOrigin.Begin);

                // A directory entry begins with a 64-byte name and a 2-byte name length. The byte
                // after them is the object type, where 0x05 marks the root storage.
                fs.Seek(64, SeekOrigin.Current);
                fs.Seek(2, SeekOrigin.Current);

                if (binReader.ReadByte() != 0x05)
                {
                    return false;
                }

                // Skips the color flag (1 byte) and the left sibling, right sibling and child ids
                // (4 bytes each), reaching the entry's class id at offset 80 within the entry.
                fs.Seek(13, SeekOrigin.Current);

                // BinaryReader reads little-endian, which is how the first three GUID fields are
                // stored; the last 8 bytes are taken in file order.
                var guid = new Uuid()
                {
                    Data1 = binReader.ReadUInt32(),
                    Data2 = binReader.ReadUInt16(),
                    Data3 = binReader.ReadUInt16(),
                    Data5 = binReader.ReadBytes(8)
                };

                #endregion

                // An expected format outside the three cases falls through to false.
                switch (expectedFormat)
                {
                    case OfficeFormatBase.OfficeFormatType.Word:
                        if (guid.Equals(WordDocument8Guid) || 
                            guid.Equals(WordDocument6Guid))
                        {
                            return true;
                        }
                        break;
                    case OfficeFormatBase.OfficeFormatType.Excel:
                        if (guid.Equals(ExcelSheet8Guid) || 
                            guid.Equals(ExcelSheet5Guid))
                        {
                            return true;
                        }
                        break;
                    case OfficeFormatBase.OfficeFormatType.PowerPoint:
                        if (guid.Equals(PowerPointShowGuid) || 
                            guid.Equals(PowerPoint8Guid) || 
                            guid.Equals(PowerPoint7Guid))
                        {
                            return true;
                        }
                        break;
                }
            }
            finally
            {
                fs.Seek(streamStartPos, SeekOrigin.Begin);
            }

            return false;
        }

        /// <summary>
        /// Tries each signature of the expected format against the bytes at offset 512, where the
        /// first sector after a 512-byte header begins; the first match wins. The stream is left
        /// just after the bytes read last.
        /// </summary>
        private static bool IsUnknownFileSignature(OfficeFormatBase.OfficeFormatType expectedFormat, Stream fs)
        {
            int[][] signature = GetFileSignatures(expectedFormat);

            for (int si = 0; si < signature.Length; si++)
            {
                var buf = new byte[signature[si].Length];

                // Seeks again for every signature, since the previous Read moved the position.
                fs.Seek(512, SeekOrigin.Begin);
                int iRead = fs.Read(buf, 0, buf.Length);

                if (IsFileSigned(signature[si], buf))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Compares only over the signature's length, so a longer buffer matches on its prefix. A
        /// negative entry accepts any byte: {0xFD, 0xFF, 0xFF, 0xFF, -0xFF, 0x02} matches FD FF FF
        /// FF 7A 02. buf must be at least as long as the signature, or indexing throws.
        /// </summary>
        private static bool IsFileSigned(int[] signature, byte[] buf)
        {
            for (int i = 0; i < signature.Length; i++)
            {
                if (signature[i] >= 0 && signature[i] != buf[i])
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region Nested type: Uuid

        /// <summary>
        /// Holds a GUID split into one 4-byte field, two 2-byte fields and one 8-byte field, so it
        /// can be compared with class ids read field by field from the file.
        /// </summary>
        internal struct Uuid
        {
            private uint _data1;
            private ushort _data2;
            private ushort _data3;
            private byte[] _data5;

            public uint Data1
            {
                get
                {
                    return _data1;
                }
                set
                {
                    _data1 = value;
                }
            }

            public ushort Data2
            {
                get
                {
                    return _data2;
                }
                set
                {
                    _data2 = value;
                }
            }

            public ushort Data3
            {
                get
                {
                    return _data3;
                }
                set
                {
                    _data3 = value;
                }
            }

            public byte[] Data5
            {
                get
                {
                    return _data5;
                }
                set
                {
                    _data5 = value;
                }
            }

            /// <summary>
            /// Compares two UUIDs.
            /// </summary>
            public bool Equals(Uuid uuid)
            {
                // Both Data5 arrays must be non-null; if uuid.Data5 is shorter than this one, the
                // loop throws IndexOutOfRangeException.
                if (Data1 == uuid.Data1 && 
                    Data2 == uuid.Data2 && 
                    Data3 == uuid.Data3)
                {
                    int i = 0;
                    for (; i < Data5.Length; i++)
                    {
                        if (Data5[i] != uuid.Data5[i])
                        {
                            break;
                        }
                    }
                    // i reaches Data5.Length only when the loop ended without a break, that is,
                    // when every byte matched.
                    if (i == Data5.Length)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        #endregion
    }
}
