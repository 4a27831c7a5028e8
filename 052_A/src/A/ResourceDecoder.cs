/*
 * Turns a resource stream into bytes according to a flags byte at its start. Bit 0x02 marks DES
 * encryption and bit 0x08 deflate compression; either stage may apply, and decryption runs first.
 * Both stages write into static MemoryStream buffers shared by all calls, which is why Decode
 * holds SyncRoot for its whole run. If neither stage yields output, the rest of the input after
 * the flags byte is returned.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;

namespace A
{
    internal class ResourceDecoder
    {
        private static readonly object SyncRoot;
        private static readonly MemoryStream DecryptionBuffer;
        private static readonly MemoryStream DecompressionBuffer;

        static ResourceDecoder()
        {
            DecryptionBuffer = new MemoryStream(0);
            DecompressionBuffer = new MemoryStream(0);

            SyncRoot = new object();
        }

        /// <summary>
        /// Tries to get the public key token of an assembly, returns null in case of a failure
        /// </summary>
        private static byte[] GetPublicKeyToken(Assembly assembly)
        {
            try
            {
                string fullName = assembly.FullName;
                int index = fullName.IndexOf("PublicKeyToken=");
                if (index < 0)
                {
                    index = fullName.IndexOf("publickeytoken=");
                }

                if (index < 0)
                {
                    return null;
                }

                // 15 is the length of the key text searched for above, so index now points at the
                // first of the 16 hex digits.
                index += 15;

                // "null" means the assembly is not strong named
                if (fullName[index] == 'n' || fullName[index] == 'N')
                {
                    return null;
                }

                // The 16 hex digits are parsed as one long, and BitConverter gives its bytes low
                // byte first on little-endian machines. Reversing restores the written order, e.g.
                // "0123456789abcdef" gives 01 23 45 67 89 AB CD EF. Any failure along the way ends
                // in the catch and gives null.
                string tokenString = fullName.Substring(index, 16);
                long token = Int64.Parse(tokenString, System.Globalization.NumberStyles.HexNumber);
                byte[] tokenBytes = BitConverter.GetBytes(token);
                Array.Reverse(tokenBytes);

                return tokenBytes;
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Decrypts and decompresses the contents of the stream if required (the stream must support reading)
        /// </summary>
        internal static byte[] Decode(Stream input)
        {
            // Held for the whole decode, because both static buffers are reused by every call.
            lock (SyncRoot)
            {
                Stream source = input;
                MemoryStream result = null;

                // At end of stream ReadByte returns -1, which the cast turns into 0xFFFF, so every
                // flag bit reads as set.
                ushort flags = (ushort)input.ReadByte();

                if ((flags & 2) != 0) // stream is encrypted
                {
                    // After the flags byte come an 8-byte IV, then an 8-byte key, then the
                    // ciphertext up to the end of the stream.
                    var des = new DESCryptoServiceProvider();

                    var iv = new byte[8];
                    input.Read(iv, 0, 8);
                    des.IV = iv;

                    var key = new byte[8];
                    input.Read(key, 0, 8);

                    bool isEmptyKey = true;
                    foreach (byte keyByte in key)
                    {
                        if (keyByte != 0)
                        {
                            isEmptyKey = false;
                            break;
                        }
                    }
                    // An all-zero stored key is replaced by the executing assembly's public key
                    // token.
                    if (isEmptyKey)
                    {
                        key = GetPublicKeyToken(Assembly.GetExecutingAssembly());
                    }

                    des.Key = key;

                    // The buffer is reused across calls; writing starts again at position 0.
                    DecryptionBuffer.Position = 0;

                    ICryptoTransform decryptor = des.CreateDecryptor();
                    int inputBlockSize = decryptor.InputBlockSize;
                    var outputBlock = new byte[decryptor.OutputBlockSize];
                    var inputBlock = new byte[decryptor.InputBlockSize];

                    int position = (int)input.Position;
                    // Whole blocks go through TransformBlock while more than one block remains, so
                    // the last 1 to 8 bytes always reach TransformFinalBlock, which removes the
                    // padding. Trace: the header ends at 17, and a 41-byte stream gives blocks at
                    // 17 and 25. Then 33 + 8 = 41 is not below 41, so the last 8 bytes are the
                    // final block.
                    while (position + inputBlockSize < input.Length)
                    {
                        input.Read(inputBlock, 0, inputBlockSize);
                        int written = decryptor.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
                        DecryptionBuffer.Write(outputBlock, 0, written);
                        position += inputBlockSize;
                    }

                    input.Read(inputBlock, 0, (int)(input.Length - position));
                    byte[] finalBlock = decryptor.TransformFinalBlock(inputBlock, 0, (int)(input.Length - position));
                    DecryptionBuffer.Write(finalBlock, 0, finalBlock.Length);

                    // Decompression, if flagged, then reads the decrypted bytes instead of the raw
                    // input.
                    source = DecryptionBuffer;
                    source.Position = 0;

                    result = DecryptionBuffer;
                }

                if ((flags & 8) != 0) // stream is compressed
                {
                    try
                    {
                        DecompressionBuffer.Position = 0;

                        // source is either the decrypted buffer or the input just after the flags
                        // byte.
                        var deflateStream = new DeflateStream(source, CompressionMode.Decompress);
                        const int chunkSize = 1000;
                        var chunk = new byte[chunkSize];

                        int bytesRead;
                        // The loop stops at the first read that returns fewer than 1000 bytes.
                        do
                        {
                            bytesRead = deflateStream.Read(chunk, 0, chunkSize);
                            if (bytesRead > 0)
                            {
                                DecompressionBuffer.Write(chunk, 0, bytesRead);
                            }
                        } while (bytesRead >= chunkSize);

                        result = DecompressionBuffer;
                    }
                    catch (Exception)
                    {
                        // the data is not compressed and is read directly below
                    }
                }

                // If decryption ran but decompression threw, the decrypted bytes are what is
                // returned.
                if (result != null)
                {
                    return result.ToArray();
                }

                // Neither stage produced output, so the input from its current position to the end
                // is returned.
                var data = new byte[input.Length - input.Position];
                input.Read(data, 0, data.Length);
                return data;
            }
        }
    }
}
