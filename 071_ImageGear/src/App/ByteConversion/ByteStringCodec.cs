using System;
using System.Text;

namespace App.ByteConversion {
    /// <summary>
    /// Moves text between strings and byte buffers for the codecs: one byte per character (ISO 8859-1) unless a
    /// method names another encoding. DrawMode.DrawNone selects little-endian order, any other value big-endian,
    /// as in EndianConverter.
    /// </summary>
    internal static class ByteStringCodec {
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        public static byte[] A(string text) {
            return GetBytes(text);
        }

        public static string A(int count, byte[] buffer, int offset) {
            return GetString(count, buffer, offset);
        }

        public static byte[] GetBytes(string text) {
            if (text == null) {
                return new byte[0];
            }
            return Latin1.GetBytes(text);
        }

        public static string GetString(int count, byte[] buffer, int offset) {
            return Latin1.GetString(buffer, offset, count);
        }

        public static string GetString(byte[] buffer) {
            return Latin1.GetString(buffer);
        }

        public static string ByteBufferToStringASCII(int count, byte[] buffer, int offset) {
            return Encoding.ASCII.GetString(buffer, offset, count);
        }

        public static byte[] StringToByteBufferASCII(string text) {
            return Encoding.ASCII.GetBytes(text);
        }

        public static byte[] StringToByteBufferEncoded(string text, DrawMode order) {
            return order == DrawMode.DrawNone ? Encoding.Unicode.GetBytes(text) : Encoding.BigEndianUnicode.GetBytes(text);
        }

        public static byte[] UTF8BufferEncode(string text) {
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>The string up to the first zero byte, or the whole buffer when there is none.</summary>
        public static string A(byte[] buffer) {
            int length = Array.IndexOf(buffer, (byte)0);
            return Latin1.GetString(buffer, 0, length < 0 ? buffer.Length : length);
        }

        /// <summary>The decimal number written in count ASCII digits from offset; a character that is not a digit ends it.</summary>
        public static int A(byte[] buffer, int offset, int count) {
            int value = 0;
            for (int i = offset; i < offset + count && i < buffer.Length; i++) {
                if (buffer[i] < (byte)'0' || buffer[i] > (byte)'9') {
                    break;
                }
                value = value * 10 + (buffer[i] - '0');
            }
            return value;
        }

        /// <summary>The UTF-8 bytes of a document held in a string.</summary>
        public static byte[] a(string text) {
            return text == null ? null : Encoding.UTF8.GetBytes(text);
        }

        /// <summary>The unsigned decimal number written in count ASCII digits from offset (0 when there are none).</summary>
        public static uint a(byte[] buffer, int offset, int count) {
            uint value = 0;
            for (int i = offset; i < offset + count; i++) {
                value = value * 10 + (uint)(buffer[i] - '0');
            }
            return value;
        }
    }
}
