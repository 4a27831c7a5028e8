/*
 * Computes the MD5 digest of a byte array in managed code. ComputeHash pads the message and feeds
 * each 64-byte block, turned into sixteen little-endian words, through ProcessChunk. ProcessChunk
 * runs 64 steps on copies of four state words and adds the results back into the shared state
 * array. The four step helpers differ only in their mixing function, and each takes one constant
 * per step from the static table. The final state words are written out least significant byte
 * first as the 16-byte result.
 */
using System;

namespace A
{
    class ImGearMd5Hash
    {
        public ImGearMd5Hash() {
        }
        /// <summary>
        /// Sixty-four per-step constants, read by each step helper at position step - 1.
        /// </summary>
        static readonly uint[] SineTable = new uint[64] {
            0xd76aa478, 0xe8c7b756, 0x242070db, 0xc1bdceee,
            0xf57c0faf, 0x4787c62a, 0xa8304613, 0xfd469501,
            0x698098d8, 0x8b44f7af, 0xffff5bb1, 0x895cd7be,
            0x6b901122, 0xfd987193, 0xa679438e, 0x49b40821,
            0xf61e2562, 0xc040b340, 0x265e5a51, 0xe9b6c7aa,
            0xd62f105d, 0x02441453, 0xd8a1e681, 0xe7d3fbc8,
            0x21e1cde6, 0xc33707d6, 0xf4d50d87, 0x455a14ed,
            0xa9e3e905, 0xfcefa3f8, 0x676f02d9, 0x8d2a4c8a,
            0xfffa3942, 0x8771f681, 0x6d9d6122, 0xfde5380c,
            0xa4beea44, 0x4bdecfa9, 0xf6bb4b60, 0xbebfbc70,
            0x289b7ec6, 0xeaa127fa, 0xd4ef3085, 0x04881d05,
            0xd9d4d039, 0xe6db99e5, 0x1fa27cf8, 0xc4ac5665,
            0xf4292244, 0x432aff97, 0xab9423a7, 0xfc93a039,
            0x655b59c3, 0x8f0ccc92, 0xffeff47d, 0x85845dd1,
            0x6fa87e4f, 0xfe2ce6e0, 0xa3014314, 0x4e0811a1,
            0xf7537e82, 0xbd3af235, 0x2ad7d2bb, 0xeb86d391,
        };

        /// <summary>
        /// Hash message.
        /// </summary>
        /// <param name="message">message to hash</param>
        /// <returns>hashed data</returns>
        internal static byte[] ComputeHash(byte[] message)
        {
            byte[] padded = Pad(message);

            // Starting state; each block adds into these four words, so the blocks must be
            // processed in order.
            uint[] buffer = new uint[4] { 0x67452301, 0xefcdab89, 0x98badcfe, 0x10325476 };
            for (int j = 0; j < (padded.Length / 64); j++)
            {
                ProcessChunk(ToWords(padded, 64 * j), buffer);
            }
            byte[] result = new byte[16];
            for (int j = 0; j < 4; j++)
            {
                // Little-endian output: a word 0x04030201 is written as the bytes 01 02 03 04.
                result[j * 4 + 0] = (byte)(buffer[j]);
                result[j * 4 + 1] = (byte)(buffer[j] >> 8);
                result[j * 4 + 2] = (byte)(buffer[j] >> 16);
                result[j * 4 + 3] = (byte)(buffer[j] >> 24);
            }

            return result;
        }

        /// <summary>
        /// Calculate padded buffer size and fill it with data.
        /// </summary>
        /// <param name="message">Message to create buffer </param>
        /// <returns>padded buffer</returns>
        private static byte[] Pad(byte[] message)
        {
            // Calculate size of padded buffer. Left 1 + 8 byte for padding.
            byte[] Result = new byte[((message.Length + 9 + 63) & (-64))];

            // Size example: 55 bytes give (55 + 72) & -64 = 64, but 56 bytes give 128, because the
            // marker byte and the 8-byte length must fit after the data. The & -64 clears the low
            // six bits. Bytes after the copy start as zero, which supplies the fill.
            System.Array.Copy(message, Result, message.Length);
            // A single 1 bit right after the data marks where the data ends.
            Result[message.Length] = 0x80;

            // The bit length is computed as a long, so messages over 256 MB do not overflow an int
            // multiplication.
            long size = message.Length * 8L;
            for (int i = 8; i > 0; i--)
            {
                // Writes the bit length into the last eight bytes, low byte first; a 3-byte
                // message puts 24 in byte 56 of a 64-byte buffer.
                Result[Result.Length - i] = (byte)(size);
                size >>= 8;
            }
            return Result;
        }

        /// <summary>
        /// Converts chunk of message into uint array
        /// </summary>
        private static uint[] ToWords(byte[] data, int offset)
        {
            uint[] words = new uint[16];
            uint i = 0;
            uint j = 0;
            while (i < 16)
            {
                // Builds word i from bytes 4i to 4i+3, least significant byte first: bytes 01 02
                // 03 04 give 0x04030201.
                words[i] = data[offset + j];
                words[i] |= (uint)(data[offset + (int)(j + 1)] << 8);
                words[i] |= (uint)(data[offset + (int)(j + 2)] << 16);
                words[i] |= (uint)(data[offset + (int)(j + 3)] << 24);

                i++;
                j += 4;
            }
            return words;
        }

        /// <summary>
        /// Digest chunk into buffer
        /// </summary>
        private static void ProcessChunk(uint[] chunk, uint[] state)
        {
            // Works on local copies, so the state array changes only once, at the end of the
            // block.
            uint a = state[0];
            uint b = state[1];
            uint c = state[2];
            uint d = state[3];

            // Each step updates one variable, with the roles rotating a, d, c, b; the arguments
            // are word index, rotation and step number. This group reads the words in order 0 to
            // 15.
            RoundF(chunk, ref a, b, c, d, 0, 7, 1);
            RoundF(chunk, ref d, a, b, c, 1, 12, 2);
            RoundF(chunk, ref c, d, a, b, 2, 17, 3);
            RoundF(chunk, ref b, c, d, a, 3, 22, 4);
            RoundF(chunk, ref a, b, c, d, 4, 7, 5);
            RoundF(chunk, ref d, a, b, c, 5, 12, 6);
            RoundF(chunk, ref c, d, a, b, 6, 17, 7);
            RoundF(chunk, ref b, c, d, a, 7, 22, 8);
            RoundF(chunk, ref a, b, c, d, 8, 7, 9);
            RoundF(chunk, ref d, a, b, c, 9, 12, 10);
            RoundF(chunk, ref c, d, a, b, 10, 17, 11);
            RoundF(chunk, ref b, c, d, a, 11, 22, 12);
            RoundF(chunk, ref a, b, c, d, 12, 7, 13);
            RoundF(chunk, ref d, a, b, c, 13, 12, 14);
            RoundF(chunk, ref c, d, a, b, 14, 17, 15);
            RoundF(chunk, ref b, c, d, a, 15, 22, 16);

            // Second group: the word index starts at 1 and advances by 5 modulo 16, with rotations
            // 5, 9, 14 and 20.
            RoundG(chunk, ref a, b, c, d, 1, 5, 17);
            RoundG(chunk, ref d, a, b, c, 6, 9, 18);
            RoundG(chunk, ref c, d, a, b, 11, 14, 19);
            RoundG(chunk, ref b, c, d, a, 0, 20, 20);
            RoundG(chunk, ref a, b, c, d, 5, 5, 21);
            RoundG(chunk, ref d, a, b, c, 10, 9, 22);
            RoundG(chunk, ref c, d, a, b, 15, 14, 23);
            RoundG(chunk, ref b, c, d, a, 4, 20, 24);
            RoundG(chunk, ref a, b, c, d, 9, 5, 25);
            RoundG(chunk, ref d, a, b, c, 14, 9, 26);
            RoundG(chunk, ref c, d, a, b, 3, 14, 27);
            RoundG(chunk, ref b, c, d, a, 8, 20, 28);
            RoundG(chunk, ref a, b, c, d, 13, 5, 29);
            RoundG(chunk, ref d, a, b, c, 2, 9, 30);
            RoundG(chunk, ref c, d, a, b, 7, 14, 31);
            RoundG(chunk, ref b, c, d, a, 12, 20, 32);

            // Third group: the index starts at 5 and advances by 3 modulo 16, with rotations 4,
            // 11, 16 and 23.
            RoundH(chunk, ref a, b, c, d, 5, 4, 33);
            RoundH(chunk, ref d, a, b, c, 8, 11, 34);
            RoundH(chunk, ref c, d, a, b, 11, 16, 35);
            RoundH(chunk, ref b, c, d, a, 14, 23, 36);
            RoundH(chunk, ref a, b, c, d, 1, 4, 37);
            RoundH(chunk, ref d, a, b, c, 4, 11, 38);
            RoundH(chunk, ref c, d, a, b, 7, 16, 39);
            RoundH(chunk, ref b, c, d, a, 10, 23, 40);
            RoundH(chunk, ref a, b, c, d, 13, 4, 41);
            RoundH(chunk, ref d, a, b, c, 0, 11, 42);
            RoundH(chunk, ref c, d, a, b, 3, 16, 43);
            RoundH(chunk, ref b, c, d, a, 6, 23, 44);
            RoundH(chunk, ref a, b, c, d, 9, 4, 45);
            RoundH(chunk, ref d, a, b, c, 12, 11, 46);
            RoundH(chunk, ref c, d, a, b, 15, 16, 47);
            RoundH(chunk, ref b, c, d, a, 2, 23, 48);

            // Fourth group: the index starts at 0 and advances by 7 modulo 16, with rotations 6,
            // 10, 15 and 21.
            RoundI(chunk, ref a, b, c, d, 0, 6, 49);
            RoundI(chunk, ref d, a, b, c, 7, 10, 50);
            RoundI(chunk, ref c, d, a, b, 14, 15, 51);
            RoundI(chunk, ref b, c, d, a, 5, 21, 52);
            RoundI(chunk, ref a, b, c, d, 12, 6, 53);
            RoundI(chunk, ref d, a, b, c, 3, 10, 54);
            RoundI(chunk, ref c, d, a, b, 10, 15, 55);
            RoundI(chunk, ref b, c, d, a, 1, 21, 56);
            RoundI(chunk, ref a, b, c, d, 8, 6, 57);
            RoundI(chunk, ref d, a, b, c, 15, 10, 58);
            RoundI(chunk, ref c, d, a, b, 6, 15, 59);
            RoundI(chunk, ref b, c, d, a, 13, 21, 60);
            RoundI(chunk, ref a, b, c, d, 4, 6, 61);
            RoundI(chunk, ref d, a, b, c, 11, 10, 62);
            RoundI(chunk, ref c, d, a, b, 2, 15, 63);
            RoundI(chunk, ref b, c, d, a, 9, 21, 64);

            // Adds the block result into the shared state; uint addition wraps modulo 2^32 in an
            // unchecked context.
            state[0] += a;
            state[1] += b;
            state[2] += c;
            state[3] += d;
        }

        static uint RotateLeft(uint value, int count)
        {
            // Counts used here run from 4 to 23. RotateLeft(0x80000001, 4) gives 0x00000018: bit 0
            // moves to bit 4 and the top bit wraps round to bit 3.
            return (value << count) | (value >> (32 - count));
        }

        /// <summary>
        /// Takes a by reference, so each step writes the caller's variable in the first argument
        /// position; b, c and d are only read.
        /// </summary>
        static void RoundF(uint[] chunk, ref uint a, uint b, uint c, uint d, uint index, int shift, int step)
        {
            // The mixing function takes each bit from c where b has a 1 bit and from d where b has
            // a 0 bit.
            a = b + RotateLeft(a + ((b & c) | (~b & d)) + chunk[index] + ImGearMd5Hash.SineTable[step - 1], shift);
        }

        static void RoundG(uint[] chunk, ref uint a, uint b, uint c, uint d, uint index, int shift, int step)
        {
            // Takes each bit from b where d has a 1 bit, otherwise from c.
            a = b + RotateLeft(a + ((b & d) | (c & ~d)) + chunk[index] + ImGearMd5Hash.SineTable[step - 1], shift);
        }
        static void RoundH(uint[] chunk, ref uint a, uint b, uint c, uint d, uint index, int shift, int step)
        {
            a = b + RotateLeft(a + (b ^ c ^ d) + chunk[index] + ImGearMd5Hash.SineTable[step - 1], shift);
        }

        static void RoundI(uint[] chunk, ref uint a, uint b, uint c, uint d, uint index, int shift, int step)
        {
            a = b + RotateLeft(a + (c ^ (b | ~d)) + chunk[index] + ImGearMd5Hash.SineTable[step - 1], shift);
        }
    }
}
