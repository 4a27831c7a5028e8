/*
 * Reads one flag byte from a stream and returns the remaining bytes, transformed according to that
 * byte. With bit 2 set, the rest is DES-decrypted using an IV and key taken from the next 16
 * bytes. With bit 8 set, the data is inflated. Both transforms reuse two static MemoryStreams, so
 * ReadPayload holds a shared lock for the whole call and copies the result out with ToArray before
 * returning.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;

namespace Grading
{
    internal class PayloadDecoder
    {
        /// <summary>
        /// Guards the two shared buffers; because ToArray copies inside the lock, a later call
        /// clearing a buffer cannot alter an array already returned.
        /// </summary>
        private static readonly object SyncRoot;
        private static readonly MemoryStream DecryptedBuffer;
        private static readonly MemoryStream InflatedBuffer;

        static PayloadDecoder()
        {
            DecryptedBuffer = new MemoryStream(0);
            InflatedBuffer = new MemoryStream(0);
            SyncRoot = new object();
        }

        public PayloadDecoder()
        {
        }

        /// <summary>
        /// Pulls the 16 hex digits after "PublicKeyToken=" (15 characters, hence the +15) from the
        /// assembly's full name. A token starting with 'n' or 'N', no token, or any parse error
        /// yields null.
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
                index += 15;
                if (fullName[index] == 'n' || fullName[index] == 'N')
                {
                    return null;
                }
                string tokenText = fullName.Substring(index, 16);
                long token = long.Parse(tokenText, NumberStyles.HexNumber);
                // BitConverter uses machine byte order, so on a little-endian machine the reversal
                // leaves the bytes in text order: "0011223344556677" gives 00 11 22 33 44 55 66
                // 77.
                byte[] tokenBytes = BitConverter.GetBytes(token);
                Array.Reverse(tokenBytes);
                return tokenBytes;
            }
            catch
            {
            }
            return null;
        }

        internal static byte[] ReadPayload(Stream input)
        {
            lock (SyncRoot)
            {
                Stream source = input;
                MemoryStream result = null;
                ushort flags = (ushort)input.ReadByte();
                if ((flags & 2) != 0)
                {
                    DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                    byte[] iv = new byte[8];
                    input.Read(iv, 0, 8);
                    des.IV = iv;
                    byte[] key = new byte[8];
                    input.Read(key, 0, 8);
                    // When all eight key bytes read from the stream are zero, the key comes from
                    // the executing assembly's public key token instead.
                    bool keyIsEmpty = true;
                    foreach (byte value in key)
                    {
                        if (value != 0)
                        {
                            keyIsEmpty = false;
                            break;
                        }
                    }
                    if (keyIsEmpty)
                    {
                        key = GetPublicKeyToken(Assembly.GetExecutingAssembly());
                    }
                    des.Key = key;
                    DecryptedBuffer.SetLength(0);
                    DecryptedBuffer.Position = 0;
                    ICryptoTransform decryptor = des.CreateDecryptor();
                    int blockSize = decryptor.InputBlockSize;
                    byte[] outputBlock = new byte[decryptor.OutputBlockSize];
                    byte[] inputBlock = new byte[decryptor.InputBlockSize];
                    // Whole blocks are decrypted while a full block still leaves bytes after it.
                    // With length 41 and block size 8, blocks start at 17 and 25; at 33 the loop
                    // stops, and those last 8 bytes go to TransformFinalBlock.
                    int position = (int)input.Position;
                    while (position + blockSize < input.Length)
                    {
                        input.Read(inputBlock, 0, blockSize);
                        int written = decryptor.TransformBlock(inputBlock, 0, blockSize, outputBlock, 0);
                        DecryptedBuffer.Write(outputBlock, 0, written);
                        position += blockSize;
                    }
                    input.Read(inputBlock, 0, (int)(input.Length - position));
                    byte[] finalBlock = decryptor.TransformFinalBlock(inputBlock, 0, (int)(input.Length - position));
                    DecryptedBuffer.Write(finalBlock, 0, finalBlock.Length);
                    source = DecryptedBuffer;
                    source.Position = 0;
                    result = DecryptedBuffer;
                }
                // Inflation reads from the decrypted buffer when bit 2 was set, otherwise straight
                // from input.
                if ((flags & 8) != 0)
                {
                    try
                    {
                        InflatedBuffer.SetLength(0);
                        InflatedBuffer.Position = 0;
                        DeflateStream inflater = new DeflateStream(source, CompressionMode.Decompress);
                        // The loop stops at the first read that returns fewer than 1000 bytes;
                        // 2500 inflated bytes arrive as 1000, 1000 and 500.
                        int chunkSize = 1000;
                        int read;
                        byte[] chunk = new byte[chunkSize];
                        do
                        {
                            read = inflater.Read(chunk, 0, chunkSize);
                            if (read > 0)
                            {
                                InflatedBuffer.Write(chunk, 0, read);
                            }
                        }
                        while (read >= chunkSize);
                        result = InflatedBuffer;
                    }
                    catch (Exception)
                    {
                    }
                }
                // With neither transform producing a buffer, the rest of input from its current
                // position is returned as read.
                if (result != null)
                {
                    return result.ToArray();
                }
                byte[] raw = new byte[input.Length - input.Position];
                input.Read(raw, 0, raw.Length);
                return raw;
            }
        }
    }
}
