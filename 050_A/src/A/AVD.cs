/*
 * Decodes a byte payload from a stream whose first byte holds option bits: bit value 2 marks a
 * DES-encrypted body that follows an 8-byte IV and an 8-byte key, and bit value 8 marks a
 * deflate-compressed body. H decrypts into one static buffer, inflates from it into a second, and
 * returns a copy of the last stage that ran. Both buffers are reused across calls, so H runs
 * entirely under one lock.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;

namespace A {
    internal class AVD {
        /// <summary>
        /// Serializes calls to H, because every call writes into the same two static buffers.
        /// </summary>
        private static readonly object SyncRoot;

        private static readonly MemoryStream DecryptBuffer;

        private static readonly MemoryStream InflateBuffer;

        static AVD() {
            DecryptBuffer = new MemoryStream(0);
            InflateBuffer = new MemoryStream(0);
            SyncRoot = new object();
        }

        public AVD() {
        }

        /// <summary>
        /// Reads the token from the assembly's full name and returns null when there is no token,
        /// the token is "null", or any step throws.
        /// </summary>
        private static byte[] GetPublicKeyToken(Assembly assembly) {
            try {
                string fullName = assembly.FullName;
                int index = fullName.IndexOf("PublicKeyToken=");
                if (index < 0) {
                    index = fullName.IndexOf("publickeytoken=");
                }
                if (index < 0) {
                    return null;
                }
                // 15 is the length of "PublicKeyToken=", so index now points at the first hex
                // digit.
                index += 15;
                if (fullName[index] == 'n' || fullName[index] == 'N') {
                    return null;
                }
                string tokenText = fullName.Substring(index, 16);
                long token = long.Parse(tokenText, System.Globalization.NumberStyles.HexNumber);
                // Example: "0123456789abcdef" parses to one long, and on a little-endian machine
                // GetBytes yields ef cd … 01. The reverse restores 01 23 45 67 89 ab cd ef,
                // matching the text order.
                byte[] tokenBytes = BitConverter.GetBytes(token);
                Array.Reverse(tokenBytes);
                return tokenBytes;
            } catch {
            }
            return null;
        }

        internal static byte[] H(Stream input) {
            lock (SyncRoot) {
                Stream source = input;
                MemoryStream result = null;
                ushort flags = (ushort)input.ReadByte();
                if ((flags & 2) != 0) {
                    DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                    byte[] iv = new byte[8];
                    input.Read(iv, 0, 8);
                    des.IV = iv;
                    byte[] key = new byte[8];
                    input.Read(key, 0, 8);
                    bool keyIsEmpty = true;
                    foreach (byte keyByte in key) {
                        if (keyByte != 0) {
                            keyIsEmpty = false;
                            break;
                        }
                    }
                    if (keyIsEmpty) {
                        key = GetPublicKeyToken(Assembly.GetExecutingAssembly());
                    }
                    des.Key = key;
                    DecryptBuffer.SetLength(0);
                    ICryptoTransform decryptor = des.CreateDecryptor();
                    int blockSize = decryptor.InputBlockSize;
                    byte[] outputBlock = new byte[decryptor.OutputBlockSize];
                    byte[] inputBlock = new byte[blockSize];
                    // The loop stops while one block or less remains, so the last block always
                    // goes through TransformFinalBlock, which strips padding. Example: position 17
                    // and length 41 decrypt blocks at 17 and 25, then the final 8 bytes at 33.
                    int position = (int)input.Position;
                    for (; position + blockSize < input.Length; position += blockSize) {
                        input.Read(inputBlock, 0, blockSize);
                        int written = decryptor.TransformBlock(inputBlock, 0, blockSize, outputBlock, 0);
                        DecryptBuffer.Write(outputBlock, 0, written);
                    }
                    int remaining = (int)(input.Length - position);
                    input.Read(inputBlock, 0, remaining);
                    byte[] finalBlock = decryptor.TransformFinalBlock(inputBlock, 0, remaining);
                    DecryptBuffer.Write(finalBlock, 0, finalBlock.Length);
                    // Inflation below must read plaintext rather than ciphertext, so the source
                    // switches to the rewound buffer.
                    source = DecryptBuffer;
                    source.Position = 0;
                    result = DecryptBuffer;
                }
                if ((flags & 8) != 0) {
                    // A decompression failure is swallowed. result then keeps the decrypted
                    // buffer, or stays null so that the raw remainder is returned.
                    try {
                        InflateBuffer.SetLength(0);
                        DeflateStream inflater = new DeflateStream(source, CompressionMode.Decompress);
                        int chunkSize = 1000;
                        byte[] chunk = new byte[chunkSize];
                        int read;
                        do {
                            read = inflater.Read(chunk, 0, chunkSize);
                            if (read > 0) {
                                InflateBuffer.Write(chunk, 0, read);
                            }
                        } while (read > 0);
                        result = InflateBuffer;
                    } catch (Exception) {
                    }
                }
                // ToArray copies the data out, so the next call can reset the shared buffers
                // without touching this result.
                if (result != null) {
                    return result.ToArray();
                }
                // With neither bit set, the bytes after the flag byte are returned unchanged.
                byte[] rest = new byte[input.Length - input.Position];
                input.Read(rest, 0, rest.Length);
                return rest;
            }
        }
    }
}
