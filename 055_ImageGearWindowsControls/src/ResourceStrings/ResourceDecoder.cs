/*
 * Turns an embedded resource stream into bytes. A leading flag byte selects DES decryption (bit
 * value 2) and Deflate decompression (bit value 8); when both are set, decryption runs first and
 * its output is the decompressor's input. The two static MemoryStream buffers are reused by every
 * call, so Decode holds SyncRoot for its whole body. When no stage produces a result, the bytes
 * after the flag byte are returned unchanged.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Globalization;

namespace ResourceStrings
{
    internal class ResourceDecoder
    {
        /// <summary>
        /// Guards DecryptBuffer and DecompressBuffer, which all calls share.
        /// </summary>
        private static readonly Object SyncRoot;
        private static readonly int DecryptCapacity;
        private static readonly int DecompressCapacity;
        /// <summary>
        /// Receives decrypted bytes; its Position is rewound to 0 at the start of each decryption
        /// rather than allocating a new stream.
        /// </summary>
        private static readonly MemoryStream DecryptBuffer;
        private static readonly MemoryStream DecompressBuffer;

        static ResourceDecoder()
        {
            DecryptBuffer = null;
            DecompressBuffer = null;

            DecryptBuffer = new MemoryStream(0);
            DecompressBuffer = new MemoryStream(0);

            SyncRoot = new Object();

            DecryptCapacity = System.Int32.MaxValue;
            DecompressCapacity = System.Int32.MinValue;
        }

        private static String GetSimpleName(Assembly assembly)
        {
            String name = assembly.FullName;
            int index = name.IndexOf(',');
            if (index >= 0)
            {
                name = name.Substring(0, index);
            }

            return name;
        }

        /// <summary>
        /// Returns the eight token bytes from the assembly's full name, or null when the name has
        /// no token, the token reads "null", or parsing fails. For example,
        /// "PublicKeyToken=0123456789abcdef" parses to 0x0123456789ABCDEF; on a little-endian
        /// machine BitConverter yields ef..01, and Array.Reverse restores 01 23 45 67 89 ab cd ef.
        /// </summary>
        private static byte[] GetPublicKeyToken(Assembly assembly)
        {
            try
            {
                String fullName = assembly.FullName;
                int index = fullName.IndexOf("PublicKeyToken=");
                if (index < 0)
                    index = fullName.IndexOf("publickeytoken=");
                if (index < 0)
                    return null;

                // Both spellings searched above have the same length, so one offset works for
                // either match.
                index += ("PublicKeyToken=").Length;
                if ((fullName[index] == 'N') || (fullName[index] == 'n'))
                {
                    return null;
                }

                // A name ending too early makes Substring or Parse throw, and the catch turns that
                // into null.
                String token = fullName.Substring(index, 16);
                Int64 value = Int64.Parse(token, NumberStyles.HexNumber);
                Byte[] bytes = BitConverter.GetBytes(value);
                Array.Reverse(bytes);
                return bytes;
            }
            catch
            {
            }

            return null;
        }

        internal static byte[] Decode(Stream input)
        {
            Stream source;

            lock (ResourceDecoder.SyncRoot)
            {
                source = input;
                MemoryStream result = null;

                // Only the first byte of the stream carries flags; everything after it is payload.
                UInt16 flags = (UInt16)(input.ReadByte());

                // An encrypted payload is laid out as an 8-byte IV, an 8-byte key, then ciphertext
                // up to the end of the stream.
                if ((flags & (UInt16)(2)) != 0)  // encrypted
                {
                    DESCryptoServiceProvider des = new DESCryptoServiceProvider();

                    byte[] iv = new byte[8];
                    input.Read(iv, 0, 8);
                    des.IV = iv;

                    byte[] key = new byte[8];
                    input.Read(key, 0, 8);

                    bool isZeros = true;
                    foreach (byte keyByte in key)
                    {
                        if (keyByte != 0)
                        {
                            isZeros = false;
                            break;
                        }
                    }

                    // When all eight stored key bytes are zero, the key is taken from this
                    // assembly's public key token instead.
                    if (isZeros)
                    {
                        key = GetPublicKeyToken(Assembly.GetExecutingAssembly());
                    }
                    des.Key = key;

                    if (DecryptBuffer == null)
                    {
                        if (DecryptCapacity == System.Int32.MaxValue)
                        {
                            DecryptBuffer.Capacity = ((Int32)(input.Length));
                        }
                        else
                        {
                            DecryptBuffer.Capacity = DecryptCapacity;
                        }
                    }
                    
                    DecryptBuffer.Position = 0;

                    ICryptoTransform decryptor = des.CreateDecryptor();

                    int inputBlockSize = decryptor.InputBlockSize;
                    int outputBlockSize = decryptor.OutputBlockSize;
                    byte[] outputBlock = new byte[decryptor.OutputBlockSize];
                    byte[] inputBlock = new byte[decryptor.InputBlockSize];
                    // Whole blocks are transformed while more than one block remains, so the last
                    // 1 to 8 bytes go to TransformFinalBlock, which removes the padding. Example:
                    // ciphertext from position 17 to length 41 gives loop passes at 17 and 25,
                    // then the final block is read at 33.
                    int position = (int)input.Position;
                    for (; position + inputBlockSize < input.Length; position += inputBlockSize)
                    {
                        int read = input.Read(inputBlock, 0, inputBlockSize);
                        int transformed = decryptor.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
                        DecryptBuffer.Write(outputBlock, 0, transformed);
                    }
                    input.Read(inputBlock, 0, (int)(input.Length - position));
                    byte[] finalBlock = decryptor.TransformFinalBlock(inputBlock, 0, (int)(input.Length - position));
                    DecryptBuffer.Write(finalBlock, 0, finalBlock.Length);

                    // Redirects decompression to read the plaintext from its start instead of the
                    // raw input.
                    source = DecryptBuffer;
                    source.Position = 0;

                    result = DecryptBuffer;
                }

                if ((flags & (UInt16)(8)) != 0)  // compressed
                {
                    try
                    {
                        if (DecompressBuffer == null)
                        {
                            if (DecompressCapacity == System.Int32.MinValue)
                            {
                                DecompressBuffer.Capacity = ((Int32)(source.Length)) * 2;
                            }
                            else
                            {
                                DecompressBuffer.Capacity = DecompressCapacity;
                            }
                        }

                        DecompressBuffer.Position = 0;

                        // With no encryption, source is still the input stream, so the inflater
                        // reads the bytes that follow the flag byte.
                        DeflateStream inflater = new DeflateStream(source, CompressionMode.Decompress);

                        const int BufferSize = 1000;
                        byte[] buffer = new byte[BufferSize];
                        int count;
                        // Reads in 1000-byte chunks and stops after the first read that returns
                        // fewer than 1000 bytes.
                        do
                        {
                            count = inflater.Read(buffer, 0, BufferSize);
                            if (count > 0)
                            {
                                DecompressBuffer.Write(buffer, 0, count);
                            }
                        }
                        while (count >= BufferSize);

                        result = DecompressBuffer;
                    }
                    catch (System.Exception)
                    {
                    }
                }

                // result holds the last stage that completed; decompressed output takes precedence
                // over decrypted output.
                if (result != null)
                {
                    return result.ToArray();
                }
                else
                {
                    byte[] remaining = new byte[input.Length - input.Position];
                    int readCount = input.Read(remaining, 0, remaining.Length);
                    return remaining;
                }
            }
        }
    }
}
