/*
 * Expands a stream of variable-width LZW codes into a byte array; the codes are packed least- or
 * most-significant bit first. A code table of prefixes, suffixes and first bytes is rebuilt by
 * ResetTable at the start and on each clear code. Decode reads each code, builds its string
 * backwards in a scratch stream, and writes that string out reversed. When the caller passes a
 * length of zero, a first pass only counts output bytes; the stream's GB value is then restored
 * and a second pass writes into a buffer of that size.
 */
namespace A
{
    internal class LzwDecoder
    {
        private const byte BitsPerByte = 8;

        private const int TableSize = 4096;

        private const ushort MaxCode = 4095;

        /// <summary>
        /// Marks an entry as not yet defined. ResetTable puts it in every slot from the clear code
        /// up, and previousCode holds it until the first code after a reset.
        /// </summary>
        private const ushort NoPrefix = 65535;

        /// <summary>
        /// Marks a root entry: a single byte with no prefix. Walking a chain stops when it reaches
        /// this value.
        /// </summary>
        private const ushort RootPrefix = 65534;

        private int initialCodeSize;

        private int codeSize;

        private bool lsbFirst;

        private uint clearCode;

        private uint endOfInformation;

        private uint nextCodeLimit;

        private uint nextCode;

        private uint previousCode;

        /// <summary>
        /// prefixes[c] is the code of the string that c extends, suffixes[c] is its last byte and
        /// firstBytes[c] is its first byte, so a string can only be read back from its end.
        /// </summary>
        private ushort[] prefixes = new ushort[4096];

        private byte[] firstBytes = new byte[4096];

        private byte[] suffixes = new byte[4096];

        public LzwDecoder(int minimumCodeSize, bool isLsbFirst)
        {
            // The initial width of minimumCodeSize + 1 bits must not address more than the
            // 4096-entry table, so minimumCodeSize runs from 0 to 11.
            if (minimumCodeSize < 0 || (1 << (minimumCodeSize + 1)) > TableSize)
            {
                throw new System.ArgumentOutOfRangeException("minimumCodeSize");
            }
            initialCodeSize = minimumCodeSize + 1;
            lsbFirst = isLsbFirst;
            clearCode = 1u << minimumCodeSize;
            endOfInformation = clearCode + 1u;
        }

        public byte[] Decode(VDB stream, uint length)
        {
            return Decode(stream, length, SCC.YBC.B);
        }

        public byte[] Decode(VDB stream, uint length, SCC.YBC fillOrder)
        {
            System.IO.MemoryStream output = null;
            System.IO.MemoryStream chain = new System.IO.MemoryStream();
            // A length of zero means the size is unknown, so the first pass counts bytes instead
            // of writing them.
            bool lengthKnown = length > 0u;
            while (output == null)
            {
                // Saved so that after the counting pass the same input is read again from here.
                long startPosition = stream.GB;
                if (lengthKnown)
                {
                    output = new System.IO.MemoryStream((int)length);
                }
                ResetTable();
                // Root entries are set once per pass; ResetTable only touches slots from clearCode
                // up, so later resets leave them intact.
                for (int i = 0; i < clearCode; i++)
                {
                    firstBytes[i] = (suffixes[i] = (byte)i);
                    prefixes[i] = 65534;
                }
                uint bitBuffer = 0u;
                uint code = 0u;
                uint chainCode = 0u;
                ushort bitCount = 0;
                long position = stream.GB;
                long end = stream.JB;
                while (position < end && (!lengthKnown || output.Position < length))
                {
                    // Bytes are pulled one at a time until at least codeSize bits are buffered or
                    // the input runs out.
                    while (bitCount < codeSize && position < end)
                    {
                        byte value = stream.LB();
                        if (fillOrder == SCC.YBC.B)
                        {
                            // For fill order B, each byte first goes through the lookup table
                            // IZ.A.
                            value = IZ.A[value];
                        }
                        position++;
                        if (lsbFirst)
                        {
                            // LSB-first: each new byte lands above the bits already held, and
                            // codes are taken from the low end.
                            bitBuffer |= (uint)((uint)value << (int)bitCount);
                        }
                        else
                        {
                            bitBuffer <<= 8;
                            bitBuffer |= value;
                        }
                        bitCount += 8;
                    }
                    if (lsbFirst)
                    {
                        code = (bitBuffer & ((1u << codeSize) - 1u));
                        bitBuffer >>= codeSize;
                    }
                    else
                    {
                        // MSB-first: bytes shift in at the bottom and the code is the highest
                        // codeSize of the bitCount valid bits. Older bits above them are masked
                        // off rather than cleared; for example, with bitCount 16 and codeSize 9,
                        // the code is bits 7 to 15.
                        code = (bitBuffer >> (int)(bitCount - codeSize) & ((1u << codeSize) - 1u));
                    }
                    bitCount -= (ushort)codeSize;
                    if (code == endOfInformation)
                    {
                        break;
                    }
                    if (code == clearCode)
                    {
                        ResetTable();
                        continue;
                    }
                    // The first code after a reset is a root, so its value is the output byte
                    // itself and no entry is added.
                    if (previousCode == 65535u)
                    {
                        if (lengthKnown)
                        {
                            output.WriteByte((byte)code);
                        }
                        else
                        {
                            length++;
                        }
                        previousCode = code;
                        continue;
                    }
                    int count;
                    // A defined code gives the new entry its suffix from the code's own first
                    // byte. An undefined code can only be the entry now being built, so its string
                    // is previousCode's string plus that string's first byte; that byte goes into
                    // chain first because chain is filled from the end of the string.
                    if (prefixes[(int)code] != 65535)
                    {
                        suffixes[(int)nextCode] = firstBytes[(int)(chainCode = code)];
                    }
                    else
                    {
                        suffixes[(int)nextCode] = firstBytes[(int)(chainCode = previousCode)];
                        chain.WriteByte(suffixes[(int)nextCode]);
                    }
                    firstBytes[(int)nextCode] = firstBytes[(int)previousCode];
                    // The prefix is set only while the slot is undefined. Once nextCode stops at
                    // 4095, later strings overwrite that slot's suffix and first byte but keep its
                    // prefix.
                    if (prefixes[(int)nextCode] >= 65534)
                    {
                        prefixes[(int)nextCode] = (ushort)previousCode;
                    }
                    // Walks back to a root while writing suffixes, so chain holds the string
                    // reversed. For example, entry 258 with prefix 97 and suffix 98 yields 98, 97.
                    // The walk stops at 32768 bytes.
                    while (chainCode != 65534u)
                    {
                        if (chain.Length >= 32768L)
                        {
                            break;
                        }
                        chain.WriteByte(suffixes[(int)chainCode]);
                        chainCode = prefixes[(int)chainCode];
                        if (chainCode == 65535u)
                        {
                            break;
                        }
                    }
                    // Meeting an undefined entry during the walk ends decoding.
                    if (chainCode == 65535u)
                    {
                        break;
                    }
                    // Copies chain back to front into output, or only counts bytes in the first
                    // pass. Writing stops once length bytes are in output.
                    for (count = (int)chain.Position; count > 0; count--)
                    {
                        if (lengthKnown && output.Position >= length)
                        {
                            chain.Position = 0L;
                            break;
                        }
                        chain.Position = (long)(count - 1);
                        if (lengthKnown)
                        {
                            output.WriteByte((byte)chain.ReadByte());
                            continue;
                        }
                        length++;
                    }
                    chain.Position = 0L;
                    // Width grows when nextCode reaches nextCodeLimit. With minimumCodeSize 8,
                    // codes start at 258 and width goes from 9 to 10 bits when nextCode hits 512
                    // for LSB, or 511 for MSB.
                    if (nextCode < 4095u)
                    {
                        nextCode++;
                        if (nextCode == nextCodeLimit && nextCode != 4095u)
                        {
                            codeSize += 1;
                            nextCodeLimit = (uint)((1 << codeSize) - (lsbFirst ? 0 : 1));
                        }
                    }
                    previousCode = code;
                }
                // Rewinds and switches to writing. After a known-length pass output is set, so the
                // outer loop ends.
                stream.GB = startPosition;
                lengthKnown = true;
            }
            // The returned array has the capacity of length given when output was made; any bytes
            // never written stay zero.
            return output.GetBuffer();
        }

        /// <summary>
        /// Restores the starting width and growth limit, makes the code after EOI the next free
        /// code, and marks every non-root slot undefined, clear and EOI included.
        /// </summary>
        private void ResetTable()
        {
            codeSize = initialCodeSize;
            nextCodeLimit = (uint)((1 << initialCodeSize) - (lsbFirst ? 0 : 1));
            nextCode = endOfInformation + 1u;
            previousCode = 65535u;
            for (int i = (int)clearCode; i < prefixes.Length; i++)
            {
                prefixes[i] = 65535;
            }
        }
    }
}
