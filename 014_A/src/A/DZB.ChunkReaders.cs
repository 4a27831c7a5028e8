/*
 * Decodes the bodies of individual PNG chunks into metadata nodes and decoder state. Each handler
 * receives the chunk bytes and the declared length. It checks that enough bytes are present, and
 * if not it reports a FileRead warning and returns early. Otherwise it appends leaves or subtrees
 * under state.I, in most handlers only when state.E is set; the background handler also writes
 * colour values into state.G. Text-style chunks are parsed with small cursor helpers that advance
 * a ref offset and set it to -1 when data runs out, so callers chain "offset > 0" tests. A
 * table-driven CRC builder and update routine sit alongside them.
 */
namespace A
{
    using ImageGear.Core;
    using ImageGear.Formats;
    using System;
    using System.Globalization;

    internal partial class DZB : LY
    {
        /// <summary>
        /// Fills a 256-entry lookup table for the reflected CRC-32 algorithm. Each entry is its
        /// index shifted right eight times, XORing in the polynomial whenever the bit shifted out
        /// is 1. The caller must pass an array of at least 256 ints, and MFB expects a table built
        /// this way.
        /// </summary>
        private void LFB(int[] table)
        {
            long crc;
            short entry = 0;
            // The counters are shorts, but 0x100 fits, so the loop ends cleanly after entry 255.
            while (entry < 0x100)
            {
                crc = entry;
                short bit = 0;
                while (bit < 8)
                {
                    // Example: for entry 1, the first shift drops a 1 bit and XORs in the
                    // polynomial; the seven later shifts use whichever branch the new low bit
                    // selects.
                    if ((crc & 1L) != 0L)
                    {
                        crc = 0xedb88320L ^ (crc >> 1);
                    }
                    else
                    {
                        crc = crc >> 1;
                    }
                    bit = (short) (bit + 1);
                }
                // The long result is truncated to int; every value is below 2^32, so only the low
                // 32 bits are kept in the table.
                table[entry] = (int) crc;
                entry = (short) (entry + 1);
            }
        }

        /// <summary>
        /// Advances a running CRC over the first length bytes of data, one table lookup per byte,
        /// and returns the new register value. It does no pre- or post-inversion, so the caller
        /// supplies the starting value and finishes the result. Calling it on consecutive slices
        /// gives the same result as one call over the joined bytes.
        /// </summary>
        private int MFB(int crc, byte[] data, int length, int[] table)
        {
            long value = crc;
            for (int i = 0; i < length; i++)
            {
                // The low byte of the register XORed with the input byte picks the table entry;
                // the register's remaining bits are shifted down eight and folded in.
                value = table[((int) (value ^ data[i])) & 0xff] ^ (value >> 8);
            }
            return (int) value;
        }

        /// <summary>
        /// Reads a transparency chunk according to the image colour type in state.A.D and stores
        /// the result as a metadata leaf, flagged true, when state.E is set. Short data produces a
        /// warning and no leaf.
        /// </summary>
        private void NFB(SYB state, byte[] data, int length)
        {
            byte[] buffer;
            // Only the first length bytes are used, so trailing bytes in an oversized array never
            // reach the raw-bytes default branch.
            if (data.Length > length)
            {
                buffer = new byte[length];
                Array.Copy(data, 0, buffer, 0, length);
            }
            else
            {
                buffer = data;
            }
            // This three-element default is replaced by the RAB.C result in the YYB.B branch; the
            // other branches do not read it.
            short[] values = new short[3];
            switch (state.A.D)
            {
                // YYB.A needs one 16-bit value, so at least 2 bytes, read in the ABB.A byte order.
                case YYB.A:
                {
                    if (buffer.Length < 2)
                    {
                        ImGearWarning.D(ImGearErrorCodes.FileRead, "The transparency chunk does not contain a valid transparency value.");
                        return;
                    }
                    short value = CBB.C(buffer, 0, ABB.A);
                    if (state.E)
                    {
                        state.I.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x74524e53, value, ImGearNativeDataTypes.UInt16, true));
                    }
                    break;
                }
                // YYB.B needs three 16-bit values, so at least 6 bytes.
                case YYB.B:
                    if (buffer.Length < 6)
                    {
                        ImGearWarning.D(ImGearErrorCodes.FileRead, "The transparency chunk does not contain a valid transparency value.");
                        return;
                    }
                    values = RAB.C(3, buffer, 0, ABB.A);
                    if (state.E)
                    {
                        state.I.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x74524e53, values, (ImGearNativeDataTypes) UM, true));
                    }
                    break;

                // Any other colour type keeps the trimmed bytes as they are; an empty buffer still
                // yields a leaf.
                default:
                    if (state.E)
                    {
                        state.I.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x74524e53, buffer, (ImGearNativeDataTypes) UM, true));
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads a 4-byte gamma value in the ABB.A order. Both the declared length and the real
        /// array must hold 4 bytes. The stream and state parameters are not used to locate the
        /// value.
        /// </summary>
        private void OFB(VDB stream, ref SYB state, byte[] data, int length)
        {
            if ((length < 4) || (data.Length < 4))
            {
                ImGearWarning.D(ImGearErrorCodes.FileRead, "The gamma chunk does not contain a valid gamma value.");
                return;
            }
            int value = CBB.G(data, 0, ABB.A);
            if (state.E)
            {
                state.I.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x67414d41, value, ImGearNativeDataTypes.UInt32, false));
            }
        }

        /// <summary>
        /// Reads one coordinate pair, two 4-byte integers in the ABB.A order, as two leaves under
        /// node, and moves offset past them by 8. QFB calls it repeatedly with the same offset so
        /// the pairs are read in sequence.
        /// </summary>
        private void PFB(ref byte[] data, ref int offset, ImGearMetadataTree node)
        {
            ABB byteOrder = ABB.A;
            int value = CBB.G(data, offset, byteOrder);
            node.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x70485984, value, ImGearNativeDataTypes.UInt32, false));
            offset += 4;
            value = CBB.G(data, offset, byteOrder);
            node.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x70485985, value, ImGearNativeDataTypes.UInt32, false));
            offset += 4;
        }

        /// <summary>
        /// Builds a subtree of up to four coordinate-pair subtrees from the chunk data. A null
        /// array produces nothing. Each pair is read only if the test against data.Length passes at
        /// the current index; the declared length is not consulted.
        /// </summary>
        private void QFB(SYB state, byte[] data, int length)
        {
            ImGearMetadataTree chromaticityTree = null;
            if (data != null)
            {
                chromaticityTree = new ImGearMetadataTree(ImGearMetadataFormats.PNG, 0x6348524d);
                ImGearMetadataTree pointTree = null;
                int index = 0;
                // Each block reads the next 8 bytes through PFB, which moves index forward, so the
                // four blocks take consecutive slices at 0, 8, 16 and 24.
                if ((index + 8) < data.Length)
                {
                    pointTree = new ImGearMetadataTree(ImGearMetadataFormats.PNG, 0x70485980);
                    this.PFB(ref data, ref index, pointTree);
                    chromaticityTree.Children.Add(pointTree);
                }
                if ((index + 8) < data.Length)
                {
                    pointTree = new ImGearMetadataTree(ImGearMetadataFormats.PNG, 0x70485981);
                    this.PFB(ref data, ref index, pointTree);
                    chromaticityTree.Children.Add(pointTree);
                }
                if ((index + 8) < data.Length)
                {
                    pointTree = new ImGearMetadataTree(ImGearMetadataFormats.PNG, 0x70485982);
                    this.PFB(ref data, ref index, pointTree);
                    chromaticityTree.Children.Add(pointTree);
                }
                if ((index + 8) < data.Length)
                {
                    pointTree = new ImGearMetadataTree(ImGearMetadataFormats.PNG, 0x70485983);
                    this.PFB(ref data, ref index, pointTree);
                    chromaticityTree.Children.Add(pointTree);
                }
                // The tree is built even when state.E is clear but is attached only when it is
                // set.
                if (state.E)
                {
                    state.I.Children.Add(chromaticityTree);
                }
            }
        }

        /// <summary>
        /// Stores the first byte of the chunk as a single leaf typed SByte; an empty chunk only
        /// warns.
        /// </summary>
        private void RFB(SYB state, byte[] data, int length)
        {
            if ((length < 1) || (data.Length < 1))
            {
                ImGearWarning.D(ImGearErrorCodes.FileRead, "The rendering intent chunk does not contain a valid value.");
                return;
            }
            if (state.E)
            {
                state.I.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x73524742, data[0], ImGearNativeDataTypes.SByte, false));
            }
        }

        /// <summary>
        /// Parses a colour-profile chunk: a null-terminated name, one following byte that is
        /// skipped, then the rest, which is handed to KHB. The name and KHB's output become two
        /// leaves under a new subtree.
        /// </summary>
        private void SFB(VDB stream, int position, ref SYB state, byte[] data, int length)
        {
            ImGearMetadataTree profileTree = null;
            if (length > 0)
            {
                int index = 0;
                // Finds the name's terminator. The scan stops at the declared length, the array
                // end or the first zero byte, whichever comes first.
                for (index = 0; (index < length) && (index < data.Length) && (data[index] != 0); index++)
                {
                }
                // At least two bytes must lie past the name's start: the terminator and the
                // skipped byte. Example: length 10 with a zero at index 8 gives 10 > 10 false, so
                // parsing continues.
                if ((index + 2) > length)
                {
                    ImGearWarning.D(ImGearErrorCodes.FileRead, "The colour profile chunk does not contain a valid profile name.");
                    return;
                }
                profileTree = new ImGearMetadataTree(ImGearMetadataFormats.PNG, 0x69434350);
                string name = IBB.E(index, data, 0);
                profileTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x7048597e, name, ImGearNativeDataTypes.StringAnsi, false));
                byte[] buffer = null;
                int bufferLength = 0;
                // KHB gets a VDB built over data from index + 2 and is asked for (length - index)
                // - 2 bytes, which is everything after the skipped byte. It fills buffer and
                // bufferLength through the ref parameters.
                this.KHB(VDB.YB(data, index + 2, length - index, TDB.A), 0, (length - index) - 2, ref buffer, ref bufferLength);
                if (buffer != null)
                {
                    // When KHB produced output, buffer.Length - 2 is passed to RAB.K and its
                    // returned array is what gets stored.
                    buffer = (byte[]) RAB.K(buffer, buffer.Length - 2);
                    profileTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x7048597f, buffer, (ImGearNativeDataTypes) UM, false));
                }
            }
            if (state.E)
            {
                state.I.Children.Add(profileTree);
            }
        }

        /// <summary>
        /// Reads the background colour. Its shape depends on colour type: one 16-bit value for
        /// YYB.A and YYB.D, three for YYB.B and YYB.E, and otherwise a single byte. The value is
        /// written into state.G whether or not state.E is set, while the metadata leaf needs
        /// state.E.
        /// </summary>
        private void TFB(SYB state, byte[] data, int length)
        {
            switch (state.A.D)
            {
                case YYB.A:
                case YYB.D:
                {
                    if ((length < 2) || (data.Length < 2))
                    {
                        ImGearWarning.D(ImGearErrorCodes.FileRead, "The background chunk does not contain a valid colour value.");
                        return;
                    }
                    // The 16-bit value is read signed and reinterpreted as ushort, so bytes 0xFF
                    // 0xFF become 65535, not -1.
                    ushort value = (ushort) CBB.C(data, 0, ABB.A);
                    state.G.A = value;
                    if (state.E)
                    {
                        state.I.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x624b4744, value, ImGearNativeDataTypes.UInt16, false));
                    }
                    return;
                }
                case YYB.B:
                case YYB.E:
                {
                    if ((length < 6) || (data.Length < 6))
                    {
                        ImGearWarning.D(ImGearErrorCodes.FileRead, "The background chunk does not contain a valid colour value.");
                        return;
                    }
                    // The three shorts go into state.G as they are; only the metadata copy below
                    // is converted element by element to ushort.
                    short[] values = RAB.C(3, data, 0, ABB.A);
                    state.G.A = values[0];
                    state.G.B = values[1];
                    state.G.C = values[2];
                    if (state.E)
                    {
                        ushort[] colour = new ushort[values.Length];
                        colour[0] = (ushort) values[0];
                        colour[1] = (ushort) values[1];
                        colour[2] = (ushort) values[2];
                        state.I.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x624b4744, colour, ImGearNativeDataTypes.UInt16, false));
                    }
                    return;
                }
            }
            // This is reached for every colour type not handled by the cases above. It uses one
            // byte and stores it in state.G.D instead of G.A to G.C.
            if ((length < 1) || (data.Length < 1))
            {
                ImGearWarning.D(ImGearErrorCodes.FileRead, "The background chunk does not contain a valid colour value.");
                return;
            }
            state.G.D = data[0];
            if (state.E)
            {
                state.I.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x624b4744, data[0], ImGearNativeDataTypes.Byte, false));
            }
        }

        /// <summary>
        /// Copies count bytes from offset and advances offset, but only when offset + count fits
        /// inside length. Otherwise it warns and returns a zero-filled array of count bytes,
        /// leaving offset unchanged. Callers tell success from failure by whether offset moved.
        /// </summary>
        private byte[] UFB(byte[] data, int length, ref int offset, int count, string fieldName)
        {
            byte[] result = new byte[count];
            if ((offset + count) <= length)
            {
                Array.Copy(data, offset, result, 0, count);
                offset += count;
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.FileRead, "There is not enough data in in the TRC chunk to read the " + fieldName + " value.");
            }
            return result;
        }

        /// <summary>
        /// Stores a per-channel byte array whose size depends on colour type: 1 byte for YYB.A, 3
        /// for YYB.B and YYB.C, 2 for YYB.D and 4 for YYB.E. Other types store nothing. All reads
        /// start at 0, so "offset &gt; 0" afterwards means the read succeeded.
        /// </summary>
        private void VFB(SYB state, byte[] data, int length)
        {
            if (state.E)
            {
                int offset = 0;
                YYB colorType = state.A.D;
                switch (colorType)
                {
                    case YYB.A:
                    {
                        // The single-byte case uses NGB, which sets offset to -1 on shortage
                        // instead of leaving it at 0; either way the leaf is skipped.
                        byte value = NGB(data, length, ref offset, "destination primaries");
                        if (offset > 0)
                        {
                            state.I.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x73424954, value, ImGearNativeDataTypes.Byte, true));
                        }
                        return;
                    }
                    case YYB.B:
                    case YYB.C:
                    {
                        byte[] buffer = this.UFB(data, length, ref offset, 3, "destination primaries");
                        if ((offset > 0) && (buffer != null))
                        {
                            state.I.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x73424954, buffer, ImGearNativeDataTypes.Byte, true));
                        }
                        return;
                    }
                    case YYB.D:
                    {
                        byte[] buffer2 = this.UFB(data, length, ref offset, 2, "destination primaries");
                        if ((offset > 0) && (buffer2 != null))
                        {
                            state.I.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x73424954, buffer2, ImGearNativeDataTypes.Byte, true));
                        }
                        return;
                    }
                    case YYB.E:
                    {
                        byte[] buffer3 = this.UFB(data, length, ref offset, 4, "destination primaries");
                        if ((offset > 0) && (buffer3 != null))
                        {
                            state.I.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x73424954, buffer3, ImGearNativeDataTypes.Byte, true));
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for bytes printable in ISO-8859-1: 0x20 to 0x7E and 0xA1 to 0xFF. Control
        /// bytes and 0x7F to 0xA0 return false.
        /// </summary>
        private bool WFB(byte value)
        {
            if (((value < 0x20) || (value > 0x7e)) && ((value < 0xa1) || (value > 0xff)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks count bytes starting at offset and stops at the first one WFB rejects. A count of
        /// zero returns true.
        /// </summary>
        private bool XFB(byte[] data, int offset, int count)
        {
            bool printable = true;
            for (int i = 0; i < count; i++)
            {
                if (!this.WFB(data[offset++]))
                {
                    printable = false;
                    break;
                }
            }
            return printable;
        }

        /// <summary>
        /// Scans from offset for a zero terminator within the first Math.Min(QM, length) bytes. On
        /// success it stores the bytes before the terminator as a keyword leaf and returns the
        /// position just past it. With no terminator in range it warns and returns -1.
        /// </summary>
        private int YFB(byte[] data, int length, int offset, ImGearMetadataTree node)
        {
            int limit = Math.Min(QM, length);
            while (offset < limit)
            {
                if (data[offset] == 0)
                {
                    break;
                }
                offset++;
            }
            // A terminator exactly at the limit does not count. Example: QM 79 and a 200-byte
            // chunk accept a zero at index 78 but not at 79.
            if (offset < limit)
            {
                // The printability check always starts at index 0 and runs to the terminator, so
                // it matches the keyword only when the scan began at 0, as FGB calls it.
                if (!this.XFB(data, 0, offset))
                {
                    ImGearWarning.D(ImGearErrorCodes.FileRead, "The text string contains ISO-8859-1 characters that are not printable.");
                }
                string name = IBB.E(offset, data, 0);
                ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x70485991, name, ImGearNativeDataTypes.StringAnsi, false);
                node.Children.Add(leaf);
                offset++;
                return offset;
            }
            ImGearWarning.D(ImGearErrorCodes.FileRead, "The TEXT chunk does not contain a valid keyword field.");
            return -1;
        }

        /// <summary>
        /// Reads one sample-depth byte at offset, records it as a leaf, and sets isEightBit when
        /// the depth is 8 or less. This choice fixes the entry size EGB uses. It warns when the
        /// depth is neither 8 nor 16, but still accepts the value.
        /// </summary>
        private int ZFB(byte[] data, int length, int offset, ImGearMetadataTree node, ref bool isEightBit)
        {
            // With no byte left it warns and returns offset unchanged; isEightBit keeps the
            // caller's value.
            if (offset >= length)
            {
                ImGearWarning.D(ImGearErrorCodes.FileRead, "CLL image chunk does not contain sampleDepth fields.");
                return offset;
            }
            byte sampleDepth = data[offset++];
            isEightBit = sampleDepth <= 8;
            if (isEightBit)
            {
                if (sampleDepth != 8)
                {
                    ImGearWarning.D(ImGearErrorCodes.FileRead, "TEXT chunk contains a sampleDepth that does not match the bitmap's.");
                }
            }
            else if (sampleDepth != 0x10)
            {
                ImGearWarning.D(ImGearErrorCodes.FileRead, "TEXT chunk contains a sampleDepth that does not match the bitmap's.");
            }
            ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x70485992, sampleDepth, ImGearNativeDataTypes.Byte, false);
            node.Children.Add(leaf);
            return offset;
        }

        /// <summary>
        /// Stores the byte at offset under the given tag and returns offset + 1; no bounds check is
        /// done here.
        /// </summary>
        private int AGB(byte[] data, int offset, ImGearMetadataTree node, ImGearPNGTagIDs tag)
        {
            ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int) tag, data[offset], ImGearNativeDataTypes.Byte, false);
            node.Children.Add(leaf);
            return (offset + 1);
        }

        /// <summary>
        /// Stores the 16-bit value at offset, in the ABB.A order and reinterpreted as ushort, and
        /// returns offset + 2; no bounds check is done here.
        /// </summary>
        private int BGB(byte[] data, int offset, ImGearMetadataTree node, ImGearPNGTagIDs tag)
        {
            ushort value = (ushort) CBB.C(data, offset, ABB.A);
            ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, (int) tag, value, ImGearNativeDataTypes.UInt16, false);
            node.Children.Add(leaf);
            return (offset + 2);
        }

        /// <summary>
        /// Reads one 6-byte palette entry: four single-byte channels and a 16-bit frequency,
        /// grouped in its own subtree under node.
        /// </summary>
        private int CGB(byte[] data, int offset, ImGearMetadataTree node)
        {
            ImGearMetadataTree entryTree = new ImGearMetadataTree(ImGearMetadataFormats.PNG, 0x70485994);
            node.Children.Add(entryTree);
            offset = this.AGB(data, offset, entryTree, ImGearPNGTagIDs.SuggestedPaletteRed);
            offset = this.AGB(data, offset, entryTree, ImGearPNGTagIDs.SuggestedPaletteGreen);
            offset = this.AGB(data, offset, entryTree, ImGearPNGTagIDs.SuggestedPaletteBlue);
            offset = this.AGB(data, offset, entryTree, ImGearPNGTagIDs.SuggestedPaletteAlpha);
            offset = this.BGB(data, offset, entryTree, ImGearPNGTagIDs.SuggestedPaletteFrequency);
            return offset;
        }

        /// <summary>
        /// Reads one 10-byte palette entry: four 16-bit channels and a 16-bit frequency.
        /// </summary>
        private int DGB(byte[] data, int offset, ImGearMetadataTree node)
        {
            ImGearMetadataTree entryTree = new ImGearMetadataTree(ImGearMetadataFormats.PNG, 0x70485994);
            node.Children.Add(entryTree);
            offset = this.BGB(data, offset, entryTree, ImGearPNGTagIDs.SuggestedPaletteRed);
            offset = this.BGB(data, offset, entryTree, ImGearPNGTagIDs.SuggestedPaletteGreen);
            offset = this.BGB(data, offset, entryTree, ImGearPNGTagIDs.SuggestedPaletteBlue);
            offset = this.BGB(data, offset, entryTree, ImGearPNGTagIDs.SuggestedPaletteAlpha);
            offset = this.BGB(data, offset, entryTree, ImGearPNGTagIDs.SuggestedPaletteFrequency);
            return offset;
        }

        /// <summary>
        /// Splits the bytes after offset into whole entries, 6 bytes each for 8-bit depth and 10
        /// bytes otherwise, and records the entry count before the entries. Example: length 40,
        /// offset 12, 8-bit gives 28 / 6 = 4 entries with remainder 4, so four entries are read and
        /// the leftover bytes trigger the warning.
        /// </summary>
        private void EGB(byte[] data, int length, int offset, ImGearMetadataTree node, bool isEightBit)
        {
            int entrySize = isEightBit ? 6 : 10;
            // Because only whole entries are counted, CGB and DGB never read past length, even
            // though they do no checks of their own.
            int entryCount = (length - offset) / entrySize;
            int remainder = (length - offset) % entrySize;
            ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x70485993, entryCount, ImGearNativeDataTypes.UInt32, true);
            node.Children.Add(leaf);
            if (isEightBit)
            {
                for (int i = 0; i < entryCount; i++)
                {
                    offset = this.CGB(data, offset, node);
                }
            }
            else
            {
                for (int j = 0; j < entryCount; j++)
                {
                    offset = this.DGB(data, offset, node);
                }
            }
            if (remainder != 0)
            {
                ImGearWarning.D(ImGearErrorCodes.FileRead, "Excessive bytes found in a sample_chunk.");
            }
        }

        /// <summary>
        /// Parses a suggested-palette chunk in order: keyword, sample depth, then entries. Each
        /// step runs only if the previous one returned a positive offset. The palette subtree is
        /// attached to state.I before parsing and without any state.E check, so a failed keyword
        /// still leaves an empty subtree.
        /// </summary>
        private void FGB(SYB state, byte[] data, int length)
        {
            int offset = 0;
            ImGearMetadataTree paletteTree = new ImGearMetadataTree(ImGearMetadataFormats.PNG, 0x73504c54);
            state.I.Children.Add(paletteTree);
            offset = this.YFB(data, length, offset, paletteTree);
            if (offset > 0)
            {
                bool isEightBit = false;
                offset = this.ZFB(data, length, offset, paletteTree, ref isEightBit);
                if (offset > 0)
                {
                    this.EGB(data, length, offset, paletteTree, isEightBit);
                }
            }
        }

        /// <summary>
        /// Reads a table of 16-bit frequencies, one per palette entry, when state.E is set. A
        /// colour type other than YYB.C, or a length that does not match the palette size, only
        /// warns; the table is still built from whatever length holds.
        /// </summary>
        private void GGB(SYB state, byte[] data, int length)
        {
            if (state.E)
            {
                if (state.A.D != YYB.C)
                {
                    ImGearWarning.D(ImGearErrorCodes.FileRead, "The SPE chunk refers to a non-paletted bitmap.");
                }
                // The expected entry count comes from state.A.C as a power of two. Example: C = 4
                // gives 16 entries, so 32 bytes are expected.
                int count = 1 << state.A.C;
                if (length != (count * 2))
                {
                    ImGearWarning.D(ImGearErrorCodes.FileRead, "The SPE chunk contains an incorrect number of palette entries.");
                }
                // The count actually read is length / 2, so an odd final byte is ignored.
                count = length / 2;
                ushort[] frequencies = new ushort[count];
                for (int i = 0; i < count; i++)
                {
                    frequencies[i] = (ushort) CBB.C(data, i * 2, ABB.A);
                }
                ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x68495354, frequencies, ImGearNativeDataTypes.UInt16, true);
                state.I.Children.Add(leaf);
            }
        }

        /// <summary>
        /// Reads a 7-byte time record: a 16-bit value at bytes 0 and 1 in the ABB.A order, then
        /// bytes 2 to 6 as single-byte leaves. Shorter chunks are ignored without a warning.
        /// </summary>
        private void HGB(SYB state, byte[] data, int length)
        {
            ImGearMetadataTree timeTree = null;
            if (length >= 7)
            {
                timeTree = new ImGearMetadataTree(ImGearMetadataFormats.PNG, 0x74494d45);
                ushort year = (ushort) CBB.C(data, 0, ABB.A);
                timeTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x7048599a, year, ImGearNativeDataTypes.UInt16, false));
                timeTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x7048599b, data[2], ImGearNativeDataTypes.Byte, false));
                timeTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x7048599c, data[3], ImGearNativeDataTypes.Byte, false));
                timeTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x7048599d, data[4], ImGearNativeDataTypes.Byte, false));
                timeTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x7048599e, data[5], ImGearNativeDataTypes.Byte, false));
                timeTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x7048599f, data[6], ImGearNativeDataTypes.Byte, false));
                if (state.E)
                {
                    state.I.Children.Add(timeTree);
                }
            }
        }

        /// <summary>
        /// Splits a text chunk at its first zero byte into a keyword and a text value and stores
        /// both as string leaves under a new subtree when state.E is set.
        /// </summary>
        private void IGB(SYB state, byte[] data, int length)
        {
            byte[] keyword = new byte[80];
            int index = 0;
            // The scan continues to the terminator even after the keyword buffer is full; only the
            // first Math.Min(QM, 80) bytes are copied, so long keywords are truncated, not
            // rejected.
            for (index = 0; (index < length) && (index < data.Length) && (data[index] != 0); index++)
            {
                if ((index < QM) && (index < keyword.Length))
                {
                    keyword[index] = data[index];
                }
            }
            // A chunk with no zero byte before length has no keyword terminator and is rejected
            // with a warning before anything is added.
            if (index >= length)
            {
                ImGearWarning.D(ImGearErrorCodes.FileRead, "The TEXT chunk does not contain a valid keyword field.");
                return;
            }
            int keywordLength = index;
            ImGearMetadataTree tree = null;
            if (state.E)
            {
                tree = new ImGearMetadataTree(ImGearMetadataFormats.PNG, 0x74455874);
                state.I.Children.Add(tree);
            }
            if (state.E)
            {
                tree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x70485986, IBB.E(Math.Min(keywordLength, keyword.Length), keyword, 0), ImGearNativeDataTypes.StringAnsi, false));
            }
            if (state.E)
            {
                // The text value runs from just past the terminator to length. Example: length 12
                // with the terminator at 5 gives 6 bytes starting at index 6.
                tree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x70485987, IBB.E((length - keywordLength) - 1, data, keywordLength + 1), ImGearNativeDataTypes.StringAnsi, false));
            }
        }

        /// <summary>
        /// Reads a zero-terminated string starting at offset. The terminator may sit at most QM
        /// bytes after offset, and must lie before length. On success it returns the string and
        /// leaves offset just past the terminator. Otherwise it warns and returns null, with offset
        /// left at the scan's stopping point.
        /// </summary>
        private static string JGB(byte[] data, int length, ref int offset)
        {
            string str = null;
            int start = offset;
            int limit = Math.Min((offset + QM) + 1, length);
            while (offset < limit)
            {
                if (data[offset] == 0)
                {
                    break;
                }
                offset++;
            }
            if (offset < limit)
            {
                str = IBB.E(offset - start, data, start);
                offset++;
                return str;
            }
            ImGearWarning.D(ImGearErrorCodes.FileRead, "The TEXT chunk does not contain a valid keyword field.");
            return str;
        }

        /// <summary>
        /// Reads a 4-byte integer in the given byte order at offset and advances by 4. When fewer
        /// than 4 bytes remain it warns, returns 0 and sets offset to -1 so the caller's "offset
        /// &gt; 0" test fails.
        /// </summary>
        private static int KGB(byte[] data, int length, ref int offset, string fieldName, ABB byteOrder)
        {
            int value = 0;
            if ((offset + 4) <= length)
            {
                value = CBB.G(data, offset, byteOrder);
                offset += 4;
                return value;
            }
            ImGearWarning.D(ImGearErrorCodes.FileRead, "TEXT chunk does not contain a valid " + fieldName + " field.");
            offset = -1;
            return value;
        }

        /// <summary>
        /// Reads bytes from offset up to a zero byte or length, whichever comes first, and returns
        /// them as a string. Offset steps past the terminator only when one was found. It never
        /// fails: at the end of data it returns an empty string with offset equal to length.
        /// </summary>
        private static string LGB(byte[] data, int length, ref int offset, string fieldName)
        {
            int start = offset;
            while (offset < length)
            {
                if (data[offset] == 0)
                {
                    break;
                }
                offset++;
            }
            string str = IBB.E(offset - start, data, start);
            if (offset < length)
            {
                offset++;
            }
            return str;
        }

        /// <summary>
        /// Parses a decimal or exponent-form number in the invariant culture, so "1.5e3" gives 1500
        /// regardless of the current locale.
        /// </summary>
        private static bool MGB(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Reads one byte at offset and advances by 1. On shortage it warns, returns 0 and sets
        /// offset to -1, the same failure signal KGB uses.
        /// </summary>
        private static byte NGB(byte[] data, int length, ref int offset, string fieldName)
        {
            byte value = 0;
            if ((offset + 1) <= length)
            {
                value = data[offset++];
                return value;
            }
            ImGearWarning.D(ImGearErrorCodes.FileRead, "TEXT chunk does not contain a valid " + fieldName + " field.");
            offset = -1;
            return value;
        }

        /// <summary>
        /// Parses a calibration chunk as a chain: name, two 4-byte integers, a units byte, a count
        /// byte, a unit string, then count numeric strings. Each step runs only if the previous
        /// left offset positive, so parsing stops at the first short field while keeping the leaves
        /// already added.
        /// </summary>
        private void OGB(SYB state, byte[] data, int length)
        {
            if (state.E)
            {
                int offset = 0;
                string str = JGB(data, length, ref offset);
                // The name must end before length; a name that uses up the whole chunk is rejected
                // here with the warning at the end of the method.
                if (((str != null) && (offset > 0)) && (offset < length))
                {
                    ImGearMetadataTree calibrationTree = new ImGearMetadataTree(ImGearMetadataFormats.PNG, 0x7043414c);
                    state.I.Children.Add(calibrationTree);
                    ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x704859a3, str, ImGearNativeDataTypes.StringAnsi, false);
                    calibrationTree.Children.Add(leaf);
                    int intValue = KGB(data, length, ref offset, "Xref x0", ABB.A);
                    if (offset > 0)
                    {
                        leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x704859a4, intValue, ImGearNativeDataTypes.Int32, false);
                        calibrationTree.Children.Add(leaf);
                        intValue = KGB(data, length, ref offset, "Xref y0", ABB.A);
                        if (offset > 0)
                        {
                            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x704859a5, intValue, ImGearNativeDataTypes.Int32, false);
                            calibrationTree.Children.Add(leaf);
                            byte byteValue = NGB(data, length, ref offset, "Xref units");
                            if (offset > 0)
                            {
                                leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x704859a6, byteValue, ImGearNativeDataTypes.Byte, false);
                                calibrationTree.Children.Add(leaf);
                                byteValue = NGB(data, length, ref offset, "Xref point count");
                                if (offset > 0)
                                {
                                    leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x704859a7, byteValue, ImGearNativeDataTypes.Byte, false);
                                    calibrationTree.Children.Add(leaf);
                                    str = LGB(data, length, ref offset, "Xref metric unit");
                                    if ((str != null) && (offset > 0))
                                    {
                                        ImGearMetadataTree parameterTree = new ImGearMetadataTree(ImGearMetadataFormats.PNG, 0x704859a8);
                                        calibrationTree.Children.Add(parameterTree);
                                        leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x704859a9, str, ImGearNativeDataTypes.StringAnsi, false);
                                        parameterTree.Children.Add(leaf);
                                        // The loop runs at most byteValue times and also stops
                                        // once offset reaches length. Example: count 3 with only
                                        // two values present stores two leaves.
                                        for (int i = 0; (i < byteValue) && ((offset > 0) && (offset < length)); i++)
                                        {
                                            double value;
                                            string valueText = LGB(data, length, ref offset, "Xref metric value");
                                            // An unparseable number is stored as 0.0 after a
                                            // warning instead of ending the loop.
                                            if (!MGB(valueText, out value))
                                            {
                                                ImGearWarning.D(ImGearErrorCodes.FileRead, "Xref value is invalid.");
                                                value = 0.0;
                                            }
                                            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x704859aa, value, ImGearNativeDataTypes.Double, false);
                                            parameterTree.Children.Add(leaf);
                                        }
                                    }
                                    // Any bytes left after the loop are reported, but the parsed
                                    // leaves are kept.
                                    if (offset < length)
                                    {
                                        ImGearWarning.D(ImGearErrorCodes.FileRead, "Excessive bytes found in TEXT caXS chunk.");
                                    }
                                }
                            }
                        }
                    }
                    return;
                }
                ImGearWarning.D(ImGearErrorCodes.FileRead, "TEXT chunk does not contain caXS textual data.");
            }
        }

        /// <summary>
        /// Parses a scale chunk: a flag byte, a zero-terminated number string, then a second number
        /// that takes all remaining bytes. Numbers that fail to parse are stored as 0.0 with a
        /// warning. The scale subtree is attached as soon as state.E is confirmed, even if nothing
        /// follows.
        /// </summary>
        private void PGB(SYB state, byte[] data, int length)
        {
            if (state.E)
            {
                int offset = 0;
                double value;
                ImGearMetadataTree scaleTree = new ImGearMetadataTree(ImGearMetadataFormats.PNG, 0x7343414c);
                state.I.Children.Add(scaleTree);
                // The returned byte is discarded; the call only confirms a byte exists and
                // advances offset to 1, and data[0] below is that same byte.
                NGB(data, length, ref offset, "AspectX flags");
                if (offset > 0)
                {
                    ImGearMetadataLeaf leaf;
                    leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x7048597d, data[0], ImGearNativeDataTypes.Byte, false);
                    scaleTree.Children.Add(leaf);
                    string str = LGB(data, length, ref offset, "aspectX");
                    if ((str != null) && (offset > 0))
                    {
                        if (!MGB(str, out value))
                        {
                            ImGearWarning.D(ImGearErrorCodes.FileRead, "Aspect value is invalid.");
                            value = 0.0;
                        }
                        leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x7048597b, value, ImGearNativeDataTypes.Double, false);
                        scaleTree.Children.Add(leaf);
                        // The second number has no terminator of its own; everything from offset
                        // to length is taken as its text.
                        if (offset < length)
                        {
                            str = IBB.E(length - offset, data, offset);
                            if (!MGB(str, out value))
                            {
                                ImGearWarning.D(ImGearErrorCodes.FileRead, "Aspect value is invalid.");
                                value = 0.0;
                            }
                            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.PNG, 0x7048597c, value, ImGearNativeDataTypes.Double, false);
                            scaleTree.Children.Add(leaf);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads an 8-byte string at offset and advances by 8. On shortage it sets offset to -1,
        /// warns and returns null.
        /// </summary>
        private string QGB(byte[] data, int length, ref int offset)
        {
            string str = null;
            if ((offset + 8) <= length)
            {
                str = IBB.E(8, data, offset);
                offset += 8;
                return str;
            }
            offset = -1;
            ImGearWarning.D(ImGearErrorCodes.FileRead, "TRNS chunk does not contain a valid transparency color.");
            return str;
        }

        /// <summary>
        /// Copies 3 bytes at offset and advances by 3. On shortage it sets offset to -1, warns and
        /// returns a zero-filled 3-byte array, so callers must check offset, not null.
        /// </summary>
        private byte[] RGB(byte[] data, int length, ref int offset)
        {
            byte[] buffer = new byte[3];
            if ((offset + 3) <= length)
            {
                Array.Copy(data, offset, buffer, 0, 3);
                offset += 3;
                return buffer;
            }
            offset = -1;
            ImGearWarning.D(ImGearErrorCodes.FileRead, "TRNS chunk doesn't contain a valid transparency color.");
            return buffer;
        }
    }
}
