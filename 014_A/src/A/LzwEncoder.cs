/*
 * Compresses a byte array into LZW codes of growing width, written to a VDB stream through IB
 * either least- or most-significant bit first. The constructor picks a pair of delegates, one that
 * packs a code into the bit buffer and one that emits whole bytes. Encode looks up each (prefix
 * code, next byte) pair in a hashed table. When the pair is new, Encode emits the prefix code and
 * stores the pair as an entry, or, once codes run out, sends a clear code and resets the table
 * instead. Pending bits are flushed after each emitted code, and the last partial byte is written
 * at the end.
 */
namespace A
{
    internal class LzwEncoder
    {
        private delegate void CodeWriter(uint Code);

        private delegate void BitFlusher(VDB Stream);

        private const int HashSize = 8192;

        private const ushort MaxCode = 4094;

        private int initialCodeSize;

        private int codeSize;

        private bool lsbFirst;

        private uint clearCode;

        private uint endOfInformation;

        private uint nextCodeLimit;

        private uint nextCode;

        private LzwEncoder.CodeWriter writeCode;

        private LzwEncoder.BitFlusher flushBits;

        private uint bitBuffer;

        private int lsbBitCount;

        private int msbBitPosition;

        /// <summary>
        /// Each entry packs its code shifted left 20 above a 20-bit key of prefix code &lt;&lt; 8 |
        /// byte. Zero marks an empty slot; no real entry is zero, because assigned codes start
        /// above EOI.
        /// </summary>
        private uint[] table = new uint[8192];

        public LzwEncoder(int minimumCodeSize, bool isLsbFirst)
        {
            // A minimum code size of 1 is raised to 2, giving 3-bit starting codes and clear code
            // 4.
            initialCodeSize = ((minimumCodeSize == 1) ? 2 : minimumCodeSize) + 1;
            lsbFirst = isLsbFirst;
            clearCode = (uint)(1 << ((minimumCodeSize == 1) ? 2 : minimumCodeSize));
            endOfInformation = clearCode + 1u;
            if (isLsbFirst)
            {
                writeCode = WriteCodeLsb;
                flushBits = FlushLsb;
                return;
            }
            writeCode = WriteCodeMsb;
            flushBits = FlushMsb;
        }

        public void Encode(byte[] data, VDB stream)
        {
            // MSB bits fill the buffer from bit 31 downward.
            msbBitPosition = 32;
            ResetTable();
            writeCode(clearCode);
            // current keeps the prefix code in bits 8 to 19 and the next byte in bits 0 to 7. data
            // must hold at least one byte, since data[0] is read unconditionally.
            uint current = (uint)data[0] << 8;
            for (int i = 1; i < data.Length; i++)
            {
                current = (current | (uint)data[i]);
                int slot = 0;
                // With 3-bit starting codes, the slot is taken directly as prefix * 2 plus the
                // byte's low bit, at most 4095 * 2 + 1 = 8191. A hit still needs the whole 20-bit
                // key to match, and a new entry simply overwrites the slot.
                if (initialCodeSize == 3)
                {
                    slot = ((int)(current & 1048320u) >> 7 | (int)(current & 1u));
                    if (table[slot] != 0u && ((table[slot] ^ current) & 1048575u) == 0u)
                    {
                        // Keeping the top 12 bits and shifting right by 12 moves the stored code
                        // into the prefix position; an entry for code 300 leaves current = 300 <<
                        // 8, ready for the next byte.
                        current = ((table[slot] & 4293918720u) >> 12);
                        continue;
                    }
                }
                else
                {
                    // Other sizes hash the key into 8192 slots and probe linearly until a match or
                    // an empty slot is found.
                    slot = (((int)current >> 7 ^ (int)current) & 8191);
                    bool found = false;
                    int probe = slot;
                    while (table[probe] != 0u)
                    {
                        if (((table[probe] ^ current) & 1048575u) == 0u)
                        {
                            current = ((table[probe] & 4293918720u) >> 12);
                            found = true;
                            break;
                        }
                        probe = ((probe + 1) & 8191);
                    }
                    if (found)
                    {
                        continue;
                    }
                }
                // No match, so the longest known string is emitted as its code.
                writeCode((current >> 8) & 4095u);
                // At the last usable code (4094 for MSB, 4095 for LSB), a clear code is sent at
                // the current width and the table starts over, and no entry is added.
                if (nextCode == 4094uL + ((!lsbFirst) ? 0u : 1u))
                {
                    writeCode(clearCode);
                    ResetTable();
                }
                else
                {
                    if (initialCodeSize == 3)
                    {
                        table[slot] = (nextCode << 20 | current);
                    }
                    else
                    {
                        int freeSlot = slot;
                        while (table[freeSlot] != 0u)
                        {
                            freeSlot = ((freeSlot + 1) & 8191);
                        }
                        table[freeSlot] = (nextCode << 20 | current);
                    }
                    uint assignedCode = nextCode;
                    nextCode = assignedCode + 1u;
                    // Width grows after the code equal to nextCodeLimit is assigned. With
                    // minimumCodeSize 8 and LSB, codes start at 258 and width goes to 10 bits once
                    // code 512 is assigned; MSB uses 511.
                    if (assignedCode == nextCodeLimit)
                    {
                        codeSize++;
                        nextCodeLimit = (uint)((1 << codeSize) - (lsbFirst ? 0 : 1));
                    }
                }
                // At most two codes are written between flushes, so with under 8 bits left over
                // the buffer never holds more than 7 + 12 + 12 = 31 bits.
                flushBits(stream);
                // The unmatched byte becomes the new prefix, a root code equal to its value.
                current &= 255u;
                current <<= 8;
            }
            // Emits the code for the last pending string, then EOI, then any final partial byte
            // padded with zero bits.
            writeCode((current & 1048320u) >> 8);
            writeCode(endOfInformation);
            flushBits(stream);
            if (lsbFirst)
            {
                if (lsbBitCount > 0)
                {
                    stream.IB((byte)(bitBuffer & 255u));
                    return;
                }
            }
            else if (msbBitPosition < 32)
            {
                stream.IB((byte)(bitBuffer >> 24));
            }
        }

        /// <summary>
        /// Every slot is zeroed because zero means empty to both lookup paths.
        /// </summary>
        private void ResetTable()
        {
            codeSize = initialCodeSize;
            nextCodeLimit = (uint)((1 << initialCodeSize) - (lsbFirst ? 0 : 1));
            nextCode = endOfInformation + 1u;
            for (int i = 0; i < table.Length; i++)
            {
                table[i] = 0u;
            }
        }

        /// <summary>
        /// Places the code directly above the lsbBitCount bits already pending.
        /// </summary>
        private void WriteCodeLsb(uint code)
        {
            bitBuffer |= code << lsbBitCount;
            lsbBitCount += codeSize;
        }

        /// <summary>
        /// Emits the low byte while a whole byte is pending.
        /// </summary>
        private void FlushLsb(VDB stream)
        {
            while (lsbBitCount >= 8)
            {
                byte value = (byte)(bitBuffer & 255u);
                stream.IB(value);
                bitBuffer >>= 8;
                lsbBitCount -= 8;
            }
        }

        /// <summary>
        /// Moves the write position down by the width, placing the code just below the bits already
        /// pending.
        /// </summary>
        private void WriteCodeMsb(uint code)
        {
            bitBuffer |= code << (msbBitPosition -= codeSize);
        }

        /// <summary>
        /// A position of 24 or lower means at least 8 bits are pending; the top byte is emitted and
        /// the rest shift up.
        /// </summary>
        private void FlushMsb(VDB stream)
        {
            while (msbBitPosition <= 24)
            {
                byte value = (byte)(bitBuffer >> 24);
                stream.IB(value);
                bitBuffer <<= 8;
                msbBitPosition += 8;
            }
        }
    }
}
