/*
 * Turns hex text into bytes. A strips or zero-fills a trailing '>' end marker, then HexToBytes
 * decodes two characters per byte, with C mapping each character to its nibble value.
 */
using System;

namespace A {
    internal static class AUC {
        public static byte[] A(string hex) {
            // "4142>" has odd length and trims to "4142"; "414>" has even length and becomes
            // "4140".
            if (hex.Length % 2 == 1) {
                var trimChars = new[] { '>' };
                hex = hex.TrimEnd(trimChars);
            }
            else if (hex.Length > 0 && hex[hex.Length - 1] == '>') {
                hex = hex.Replace('>', '0');
            }

            return HexToBytes(hex);
        }

        private static byte[] HexToBytes(string hex) {
            if (hex.Length % 2 == 1) {
                throw new Exception(CVC.B(30117));
            }
            var bytes = new byte[hex.Length >> 1];
            for (var i = 0; i < (hex.Length >> 1); i++) {
                bytes[i] = (byte)((C(hex[i << 1]) << 4) + (C(hex[(i << 1) + 1])));
            }
            return bytes;
        }

        public static int C(char hexChar) {
            int value = hexChar;
            int offset;
            // 'b' gives 98 - 87 = 11, 'B' gives 66 - 55 = 11, and '7' gives 55 - 48 = 7.
            if (value >= 58) {
                if (value >= 97) {
                    offset = 87;
                }
                else {
                    offset = 55;
                }
            }
            else {
                offset = 48;
            }

            return value - offset;
        }
    }
}
