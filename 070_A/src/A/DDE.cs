/*
 * Unpacks a stream whose first byte holds flags. Bit value 2 selects DES decryption with an 8-byte
 * IV and an 8-byte key read from the stream. Bit value 8 selects Deflate decompression of either
 * the decrypted bytes or the raw bytes after the flag byte. Output is built in two static
 * MemoryStreams that are reused across calls under a single lock, and each call returns a copied
 * byte array. The assembly-name helpers supply the key bytes when the stored key is all zeros.
 */
using System;
using System.Reflection;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

namespace A
{
    class DDE
    {
        /// <summary>
        /// Serializes UnpackRawStream, because the two output streams are static and shared by
        /// every call.
        /// </summary>
        static readonly object syncRoot;
        static readonly int _maxDecompressedSize;  // capacity used for the decryption output stream when it has to be sized
        static readonly int _startingOutputStreamCapacity;  // capacity used for the decompression output stream when it has to be sized
        static readonly MemoryStream _decrMemoryStream = null;
        static readonly MemoryStream _decompMemoryStream = null;

        /// <summary>
        /// MaxValue and MinValue act as markers for sizing the output capacities from the input
        /// length.
        /// </summary>
        static DDE()
        {
            _maxDecompressedSize = Int32.MaxValue;
            _startingOutputStreamCapacity = Int32.MinValue;
            _decrMemoryStream = new MemoryStream(0);
            _decompMemoryStream = new MemoryStream(0);
            syncRoot = new Object();
        }

        /// <summary>
        /// Returns the part of the assembly's full name before the first comma, or the whole name
        /// when it has no comma.
        /// </summary>
        private static string GetPublicKey(Assembly assm)
        {
            string publicKey = assm.FullName;
            int comma = publicKey.IndexOf(',');
            if (comma >= 0)
            {
                publicKey = publicKey.Substring(0, comma);
            }
            return publicKey;
        }
        /// <summary>
        /// Reads the hex token from the assembly's full name and returns it as 8 bytes. It returns
        /// null when the token is absent, starts with n or N, or cannot be parsed, because any
        /// exception is caught.
        /// </summary>
        private static byte[] GetPublicKeyToken(Assembly assm)
        {
            try
            {
                string publicKey = assm.FullName;
                int startIndex = publicKey.IndexOf("PublicKeyToken=");
                if (startIndex < 0)
                {
                    startIndex = publicKey.IndexOf("publickeytoken=");
                }
                if (startIndex < 0)
                {
                    return null;
                }
                else
                    startIndex += 15;
                // A token value beginning with n or N is treated as having no token, for example
                // the text null.
                if (publicKey[startIndex] == 'n' || publicKey[startIndex] == 'N')
                {
                    return null;
                }
                string hexString = publicKey.Substring(startIndex, 16);
                // HexNumber parsing accepts all 16 digits, including values with the high bit set,
                // which become negative Int64 values.
                Int64 publicKeyToken = Int64.Parse(hexString, System.Globalization.NumberStyles.HexNumber);
                byte[] token = BitConverter.GetBytes(publicKeyToken);
                // BitConverter produces bytes in machine order. On a little-endian machine,
                // reversing them makes the array follow the hex text, so 0123456789abcdef becomes
                // 01 23 45 67 89 AB CD EF.
                Array.Reverse(token);
                return token;
            }
            catch
            { }
            return null;

        }


        /// <summary>
        /// Reads the flag byte and applies decryption, then decompression, as the flags request. It
        /// returns a copy of the last stage that produced output. If neither stage did, it returns
        /// the bytes left after the flag byte. The stream must support Length and Position.
        /// </summary>
        internal static byte[] UnpackRawStream(System.IO.Stream stream)
        {
            lock (DDE.syncRoot)
            {
                //decrypt if needed
                System.IO.Stream resultStream = stream;
                System.IO.MemoryStream msOutputStream = null;
                ushort encryptionCodec = (ushort)stream.ReadByte();

                // Layout when this bit is set: flag byte, then 8 IV bytes, then 8 key bytes, then
                // ciphertext to the end of the stream.
                if ((encryptionCodec & 2) != 0)
                {
                    // create a new crypto service provider (Data Encryption Service) with no parameters
                    DESCryptoServiceProvider provider = new DESCryptoServiceProvider();

                    // read and set the IV
                    byte[] IV = new byte[8];
                    stream.Read(IV, 0, 8);
                    provider.IV = IV;

                    // create and read in the key
                    byte[] key = new byte[8];
                    stream.Read(key, 0, 8);

                    // look to see if the key is all 0s. If so, use the publicKeyToken of this assembly.
                    bool IsAllZeroKey = true;
                    foreach (byte v in key)
                    {
                        if (v != 0)
                        {
                            IsAllZeroKey = false;
                            break;
                        }
                    }

                    if (IsAllZeroKey)
                        key = GetPublicKeyToken(Assembly.GetExecutingAssembly());

                    // set the key
                    provider.Key = key;

                    // prepare the output memory stream
                    if (_decrMemoryStream == null)
                    {
                        if (_maxDecompressedSize == Int32.MaxValue)
                            _decrMemoryStream.Capacity = (int)stream.Length;
                        else
                            _decrMemoryStream.Capacity = _maxDecompressedSize;
                    }
                    // The stream is static and reused, so its length is reset to drop bytes left
                    // from the previous call.
                    _decrMemoryStream.SetLength(0);

                    // get the decryptor
                    System.Security.Cryptography.ICryptoTransform decryptor = provider.CreateDecryptor();

                    // allocate the block arrays.
                    int inputBlockSize = decryptor.InputBlockSize;
                    int outputBlockSize = decryptor.OutputBlockSize;
                    byte[] outputBlock = new byte[decryptor.OutputBlockSize];
                    byte[] inputBlock = new byte[decryptor.InputBlockSize];

                    // begin decrypt loop
                    int decrPosition = (int)stream.Position;
                    // The loop stops while at least one block is still unread, so the last block
                    // always goes to TransformFinalBlock. For example, with 17 header bytes, 24
                    // ciphertext bytes and 8-byte blocks, it reads at 17 and 25 and stops at 33.
                    for (; (decrPosition + inputBlockSize) < stream.Length; decrPosition += inputBlockSize)
                    {
                        // read the input block
                        stream.Read(inputBlock, 0, inputBlockSize);

                        // decrypt it
                        int decryptBytes = decryptor.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);

                        // write
                        _decrMemoryStream.Write(outputBlock, 0, decryptBytes);


                    }

                    // do the final bytes
                    int bytesLeft = stream.Read(inputBlock, 0, (int)(stream.Length - decrPosition));
                    // TransformFinalBlock handles the last block and its padding, so the decrypted
                    // length can be shorter than the ciphertext.
                    byte[] tmpBytes = decryptor.TransformFinalBlock(inputBlock, 0, (int)(stream.Length - decrPosition));
                    _decrMemoryStream.Write(tmpBytes, 0, tmpBytes.Length);

                    // now decompress if needed
                    resultStream = _decrMemoryStream;
                    // The position is rewound so decompression reads the decrypted bytes from the
                    // start.
                    resultStream.Position = 0;
                    msOutputStream = _decrMemoryStream;

                }

                // Without decryption, Deflate reads the original stream starting right after the
                // flag byte.
                if ((encryptionCodec & 8) != 0)
                {
                    // Any exception during decompression is swallowed. msOutputStream then keeps
                    // its earlier value: the decrypted bytes if decryption ran, otherwise null.
                    try
                    {

                        if (_decompMemoryStream == null)
                        {
                            if (_startingOutputStreamCapacity == Int32.MinValue)
                            {
                                _decompMemoryStream.Capacity = (int)resultStream.Length * 2;
                            }
                            else
                            {
                                _decompMemoryStream.Capacity = _startingOutputStreamCapacity;
                            }
                        }
                        _decompMemoryStream.SetLength(0);
                        DeflateStream decompressionStream = new DeflateStream(resultStream, CompressionMode.Decompress);
                        int bufferSize = 1000;
                        byte[] buffArray = new byte[bufferSize];
                        int rBytesThisTime;

                        // The loop stops after the first read that returns fewer than 1000 bytes.
                        do
                        {
                            rBytesThisTime = decompressionStream.Read(buffArray, 0, bufferSize);
                            if (rBytesThisTime > 0)
                            {
                                _decompMemoryStream.Write(buffArray, 0, rBytesThisTime);
                            }

                        }
                        while (rBytesThisTime >= bufferSize);  // keep going until we receive the remaining bytes.
                        msOutputStream = _decompMemoryStream;

                    }
                    catch (Exception)
                    {
                    }
                }

                // ToArray returns a copy, so callers do not share the static buffer.
                if (msOutputStream != null)
                {
                    return msOutputStream.ToArray();

                }
                else
                {

                    // This path runs only when no stage produced output. In the plain case
                    // resultStream is stream at position 1, so this returns every byte after the
                    // flag.
                    byte[] remainingBytes = new byte[(int)resultStream.Length - (int)resultStream.Position];
                    int bytesLeft = stream.Read(remainingBytes, 0, remainingBytes.Length);
                    return remainingBytes;
                }
            }
        }
    }
}
