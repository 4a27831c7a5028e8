/*
 * Decodes ASCII85 text into bytes. Each five characters in '!'..'u' are summed as base-85 digits
 * into a 32-bit tuple and written as four big-endian bytes. A 'z' at a group boundary yields four
 * zero bytes, whitespace is skipped, and '~' must be followed by '>'. A trailing partial group is
 * padded with the highest digit and shortened on output.
 */
using System;
using System.IO;

namespace A {
    internal static class ZTC {
        private const char FirstChar = '!';
        private const char LastChar = 'u';
        /// <summary>
        /// 85^4, 85^3, 85^2, 85 and 1, indexed by the character's position in the group.
        /// </summary>
        private static readonly uint[] Powers = new uint[] { 52200625u, 614125u, 7225u, 85u, 1u };
        /// <summary>
        /// Decodes an Ascii 85 encoded string into its binary equivalent.
        /// </summary>
        /// <remarks>
        /// Adheres to the Ascii85 definition, see http://en.wikipedia.org/wiki/Ascii85#ASCII85
        /// </remarks>
        public static byte[] D(string input) {
            if (input == null) {
                throw new ArgumentNullException(CVC.B(29746));
            }
            using (MemoryStream output = new MemoryStream(input.Length * 4 / 5)) {
                int count = 0;
                uint tuple = 0;
                bool expectEnd = false;

                foreach (char c in input) {
                    // After '~' the next character has to be '>'; processing then continues with
                    // whatever follows.
                    if (expectEnd) {
                        if (c != '>') {
                            throw new FormatException(CVC.B(29761));
                        }
                        expectEnd = false;
                        continue;
                    }

                    // A 'z' character outside of a block stands for four zero bytes.
                    if (c == 'z' && count == 0) {
                        WriteBlock(output, tuple, 0);
                        continue;
                    }

                    if (c >= '!' && c <= 'u') {
                        try {
                            // The checked sum rejects groups above uint.MaxValue: "uuuuu" sums to
                            // 85^5 - 1 = 4437053124, which overflows and becomes a
                            // FormatException.
                            tuple = checked(tuple + (uint)((long)Powers[count] * (c - 33)));
                        } catch (OverflowException ex) {
                            throw new FormatException(CVC.B(29832), ex);
                        }
                        ++count;
                        if (count == 5) {
                            WriteBlock(output, tuple, 0);
                            count = 0;
                            tuple = 0;
                        }
                    }
                    else if(!IsWhitespace(c)) {
                        if (c == '~') {
                            expectEnd = true;
                        }
                        else {
                            throw new FormatException(CVC.B(29761));
                        }
                    }
                }
                // Spec requires us to throw an exception if there is only a single byte at the end.
                if (count == 1) {
                    throw new FormatException(CVC.B(29994));
                }
                if (count > 1) {
                    // For example, count = 3 adds 84 * 85 and 84 * 1 for the missing digits, then
                    // WriteBlock with padding 2 emits only the first two bytes.
                    for (int i = count; i < 5; i++) {
                        try {
                            tuple = checked(tuple + 84u * Powers[i]);
                        } catch (OverflowException ex) {
                            throw new FormatException(CVC.B(29832), ex);
                        }
                    }
                    WriteBlock(output, tuple, 5 - count);
                }
                return output.ToArray();
            }
        }

        /// <summary>
        /// Null, tab, line feed, form feed, carriage return and space are ignored between digits.
        /// </summary>
        private static bool IsWhitespace(char c) {
            switch (c) {
                case '\0':
                case '\t':
                case '\n':
                case '\f':
                case '\r':
                case ' ': return true;
                default: return false;
            }
        }

        /// <summary>
        /// Writes the tuple high byte first and drops the last padding bytes; padding 0 writes all
        /// four.
        /// </summary>
        private static void WriteBlock(Stream stream, uint tuple, int padding) {
            stream.WriteByte((byte)(tuple >> 24));
            if (padding == 3) return;
            stream.WriteByte((byte)((tuple >> 16) & 0xFF));
            if (padding == 2) return;
            stream.WriteByte((byte)((tuple >> 8) & 0xFF));
            if (padding == 1) return;
            stream.WriteByte((byte)(tuple & 0xFF));
        }
    }
}
