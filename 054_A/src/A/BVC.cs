/*
 * Turns a packed byte stream into plain bytes. A leading flag byte says whether the rest is
 * DES-encrypted, deflate-compressed, both, or neither. When the key stored in the stream is all
 * zero, the key is taken from the public key token of the running assembly, which G reads.
 * Decryption and inflation write into two static memory streams that are reused, so H holds a lock
 * for the whole call and copies the result out with ToArray before releasing it.
 */
namespace A
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Reflection;
    using System.Security.Cryptography;

    internal class BVC
    {
        private static readonly object syncRoot;
        /// <summary>
        /// These are sentinel capacities. int.MaxValue for decryption and int.MinValue for
        /// inflation mean the buffer is sized from the input instead of from a fixed value.
        /// </summary>
        private static readonly int decryptCapacity;
        private static readonly int inflateCapacity;
        /// <summary>
        /// This buffer is reused across calls and is never reallocated, so each H call rewinds it
        /// to position 0 before writing.
        /// </summary>
        private static readonly MemoryStream decryptBuffer;
        private static readonly MemoryStream inflateBuffer;

        static BVC()
        {
            decryptBuffer = null;
            inflateBuffer = null;
            decryptCapacity = 0x7fffffff;
            inflateCapacity = -2147483648;
            decryptBuffer = new MemoryStream(0);
            inflateBuffer = new MemoryStream(0);
            syncRoot = new object();
        }

        public BVC()
        {
        }

        /// <summary>
        /// Returns the eight bytes of the assembly's public key token in the order they appear as
        /// hex text. It returns null when the name has no token, the token is null, or parsing
        /// fails. Example: a token written 0123456789abcdef parses to 0x0123456789ABCDEF.
        /// BitConverter puts the low byte first on a little-endian machine, and the reverse puts
        /// 0x01 first.
        /// </summary>
        private static byte[] G(Assembly assembly)
        {
            try
            {
                string fullName = assembly.FullName;
                int startIndex = fullName.IndexOf("PublicKeyToken=");
                if (startIndex < 0)
                {
                    startIndex = fullName.IndexOf("publickeytoken=");
                }
                if (startIndex < 0)
                {
                    return null;
                }
                // Skips the 15 characters of the PublicKeyToken= prefix so the index lands on the
                // first hex digit.
                startIndex += 15;
                if ((fullName[startIndex] == 'n') || (fullName[startIndex] == 'N'))
                {
                    return null;
                }
                // The token is 16 hex digits. A shorter remainder throws, and the catch turns that
                // into null.
                string s = fullName.Substring(startIndex, 0x10);
                long num2 = long.Parse(s, System.Globalization.NumberStyles.HexNumber);
                byte[] bytes = BitConverter.GetBytes(num2);
                Array.Reverse(bytes);
                return bytes;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Reads the flag byte, then undoes each stage it names, in order. Bit 2 selects DES
        /// decryption, and bit 8 selects inflation of either the decrypted bytes or the raw input.
        /// The result is always a new array. With neither bit set, it holds just the bytes that
        /// follow the flag byte.
        /// </summary>
        internal static byte[] H(Stream input)
        {
            byte[] buffer;
            lock (syncRoot)
            {
                Stream stream = input;
                MemoryStream stream3 = null;
                ushort num2 = (ushort) input.ReadByte();
                if ((num2 & 2) != 0)
                {
                    // After the flag byte, the encrypted layout is an 8-byte IV, then an 8-byte
                    // key, then ciphertext running to the end of the stream.
                    DESCryptoServiceProvider hash = new DESCryptoServiceProvider();
                    byte[] buffer2 = new byte[8];
                    int num5 = input.Read(buffer2, 0, 8);
                    hash.IV = buffer2;
                    byte[] destinationArray = new byte[8];
                    int num7 = input.Read(destinationArray, 0, 8);
                    bool flag = true;
                    foreach (byte num2X in destinationArray)
                    {
                        if (num2X != 0)
                        {
                            flag = false;
                            break;
                        }
                    }
                    // An all-zero stored key is replaced by the bytes G returns for the executing
                    // assembly.
                    if (flag)
                    {
                        destinationArray = BVC.G(Assembly.GetExecutingAssembly());
                    }
                    hash.Key = destinationArray;
                    if (decryptBuffer == null)
                    {
                        if (decryptCapacity == 0x7fffffff)
                        {
                            decryptBuffer.Capacity = (int) input.Length;
                        }
                        else
                        {
                            decryptBuffer.Capacity = decryptCapacity;
                        }
                    }
                    decryptBuffer.Position = 0L;
                    ICryptoTransform transform = hash.CreateDecryptor();
                    int inputBlockSize = transform.InputBlockSize;
                    int outputBlockSize = transform.OutputBlockSize;
                    byte[] sourceArray = new byte[transform.OutputBlockSize];
                    byte[] inputBuffer = new byte[transform.InputBlockSize];
                    int num9 = (int) input.Position;
                    // Whole blocks go through the loop only while more than one block remains, so
                    // the last 1 to 8 bytes always go to TransformFinalBlock, which removes the
                    // padding. Example: with block size 8 and a 41-byte stream whose ciphertext
                    // starts at 17, the blocks at 17 and 25 go through the loop and the block at
                    // 33 is final.
                    while ((num9 + inputBlockSize) < input.Length)
                    {
                        input.Read(inputBuffer, 0, inputBlockSize);
                        int num6 = transform.TransformBlock(inputBuffer, 0, inputBlockSize, sourceArray, 0);
                        decryptBuffer.Write(sourceArray, 0, num6);
                        num9 += inputBlockSize;
                    }
                    int num11 = input.Read(inputBuffer, 0, (int) (input.Length - num9));
                    byte[] buffer6 = transform.TransformFinalBlock(inputBuffer, 0, (int) (input.Length - num9));
                    decryptBuffer.Write(buffer6, 0, buffer6.Length);
                    // The decrypted buffer is rewound so that the inflate stage reads the
                    // plaintext from its start rather than from the original input.
                    stream = decryptBuffer;
                    stream.Position = 0L;
                    stream3 = decryptBuffer;
                }
                if ((num2 & 8) != 0)
                {
                    // Any failure while inflating is swallowed. The result then falls back to the
                    // decrypted bytes if there are any, or otherwise to whatever remains unread in
                    // the input.
                    try
                    {
                        if (inflateBuffer == null)
                        {
                            if (inflateCapacity == -2147483648)
                            {
                                inflateBuffer.Capacity = ((int) stream.Length) * 2;
                            }
                            else
                            {
                                inflateBuffer.Capacity = inflateCapacity;
                            }
                        }
                        inflateBuffer.Position = 0L;
                        DeflateStream stream4 = new DeflateStream(stream, CompressionMode.Decompress);
                        // Decompresses in 1000-byte chunks. The loop ends on the first read that
                        // returns fewer than 1000 bytes.
                        int count = 0x3e8;
                        int num13 = 0;
                        byte[] buffer5 = new byte[count];
                        do
                        {
                            num13 = stream4.Read(buffer5, 0, count);
                            if (num13 > 0)
                            {
                                inflateBuffer.Write(buffer5, 0, num13);
                            }
                        }
                        while (num13 >= count);
                        stream3 = inflateBuffer;
                    }
                    catch (Exception)
                    {
                    }
                }
                // stream3 holds the output of the last stage that succeeded. ToArray copies it, so
                // the next call can reuse the shared buffer.
                if (stream3 != null)
                {
                    buffer = stream3.ToArray();
                }
                else
                {
                    // No stage produced output, so the bytes from the current position to the end
                    // are returned unchanged.
                    byte[] buffer3 = new byte[input.Length - input.Position];
                    int num22 = input.Read(buffer3, 0, buffer3.Length);
                    buffer = buffer3;
                }
            }
            return buffer;
        }
    }
}
