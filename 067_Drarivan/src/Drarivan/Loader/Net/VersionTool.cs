namespace Drarivan.Loader.Net
{
    using System;
    using System.Reflection;
    using System.IO;
    using System.Security.Cryptography;
    using System.IO.Compression;

    /// <summary>
    /// The class performs the decompression of the resource data.
    /// </summary>
    internal class VersionTool
    {
        /// <summary>
        /// An object that prevents a context switch while another thread is accessing the decompression buffers.
        /// </summary>
        private static readonly object ObjDecompression;

        /// <summary>
        /// An integer value represending the maximum number of bytes assigned to the buffer.
        /// </summary>
        private static readonly int _outputSize;

        /// <summary>
        /// An integer value representing the minimum number of bytes assigned to the buffer.
        /// </summary>
        private static readonly int _outputSize_Old;

        /// <summary>
        /// A stream object holing the decrypted data.
        /// </summary>
        private static readonly MemoryStream decrypted_stream;

        /// <summary>
        /// A stream object holing the decompressed data.
        /// </summary>
        private static readonly MemoryStream recompressed_stream;

        /// <summary>
        /// The static constructor.
        /// </summary>
        static VersionTool()
        {
            // Readonly static fields can be assigned only here, so both streams are created before
            // any call to Decompress.
            decrypted_stream = null;
            recompressed_stream = null;
            // These values act as markers meaning no configured size. Decompress compares against
            // them when choosing buffer capacities.
            _outputSize = Int32.MaxValue;
            _outputSize_Old = Int32.MinValue;
            decrypted_stream = new MemoryStream(0);
            recompressed_stream = new MemoryStream(0);
            ObjDecompression = new object();
        }

        /// <summary>
        /// A method parsing out the assembly name.
        /// </summary>
        /// <param name="assembly">An instance of the <see cref="Assembly"/> class.</param>
        /// <returns>A string value representing the name of the assembly without the surname.</returns>
        static private string GetAssemblyName(Assembly assembly)
        {
            // Keeps the simple name, which is everything before the first comma of the full name.
            string name = assembly.FullName;
            int n = name.IndexOf(',');
            if (n >= 0)
            {
                name = name.Substring(0, n);
            }
            return name;
        }

        /// <summary>
        /// A method parsing out the key token from the assembly.
        /// </summary>
        /// <param name="assembly">An instance of the <see cref="Assembly"/> class.</param>
        /// <returns>An array of bytes representing the token value.</returns>
        static private byte[] GetAssemblyToken(Assembly assembly)
        {
            try
            {
                string name = assembly.FullName;
                // Both spellings are checked because the display name can use either case.
                int n = name.IndexOf("PublicKeyToken=");
                if (n < 0)
                {
                    n = name.IndexOf("publickeytoken=");
                }
                if (n < 0)
                {
                    return null;
                }
                // 15 is the length of the text "PublicKeyToken=", so n now points at the token
                // value.
                n += 15;
                // A value of "null" means the assembly is not strong-named, so there is no key.
                if (name[n] == (System.Char)'n' || name[n] == (System.Char)'N')
                {
                    return null;
                }
                // The token is 16 hex digits. Parsing it as an Int64 and reversing the
                // little-endian bytes returns the 8 bytes in the order they are written.
                string token = name.Substring(n, 16);
                long val = Int64.Parse(token, System.Globalization.NumberStyles.HexNumber, null);
                byte[] b = BitConverter.GetBytes(val);
                Array.Reverse(b);
                return b;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// The method decompresses data supplied through the stream.
        /// </summary>
        /// <param name="input">An instance of the <see cref="MemoryStream"/> or<para></para>
        /// the resource stream hosting ImageGear-specific data compatible with the DEFLATE algorithm.</param>
        /// <returns>An array of bytes representing the data decompressed from the stream data.</returns>
        static internal byte[] Decompress(Stream input)
        {
            // Every call reuses the same two static MemoryStreams, so the lock keeps concurrent
            // calls from overwriting each other's output.
            lock (ObjDecompression)
            {
                Stream instream = input;
                MemoryStream outstream = null;
                // The first byte is a flag set: bit 1 means DES-encrypted and bit 3 means
                // DEFLATE-compressed. The flags can be combined, and decryption runs first.
                ushort restype = (ushort)input.ReadByte();

                //decrypt the stream
                if ((restype & 2) != 0)
                {/////////////////////////////////////////
                    DESCryptoServiceProvider tdecc = new DESCryptoServiceProvider();
                    byte[] iv = new byte[8];
                    // The encrypted layout is an 8-byte IV, then an 8-byte key, then the cipher
                    // text up to the end of the stream.
                    int bytes = input.Read(iv, 0, 8);
                    tdecc.IV = iv;
                    byte[] newkey = new byte[8];
                    bytes = input.Read(newkey, 0, 8);
                    bool keyempty = true;
                    foreach (byte bytekey in newkey)
                        if (bytekey != 0) { keyempty = false; break; }
                    // When the stored key is all zero bytes, the key is taken from the assembly's
                    // public key token, so the data can only be decrypted by an assembly signed
                    // with that key.
                    if (keyempty)
                        newkey = GetAssemblyToken(System.Reflection.Assembly.GetExecutingAssembly());

                    tdecc.Key = newkey;
                    if (decrypted_stream == null)
                        if (_outputSize == Int32.MaxValue)
                            decrypted_stream.Capacity = (int)input.Length;
                        else
                            decrypted_stream.Capacity = _outputSize;
                    // Writing restarts at position 0 without truncating, so a shorter result can
                    // still carry bytes from a longer earlier call, and ToArray returns them as
                    // well.
                    decrypted_stream.Position = 0;
                    ICryptoTransform transform = tdecc.CreateDecryptor();
                    int blocksize_ToRead = (int)transform.InputBlockSize;
                    int blocksize_ToWrite = (int)transform.OutputBlockSize;
                    byte[] decrypted_buffer = new byte[transform.OutputBlockSize];
                    byte[] toRead_buffer = new byte[transform.InputBlockSize];
                    // decrypt
                    int posinput = (int)input.Position;
                    // Leaves at least the last block, or a shorter remainder, for
                    // TransformFinalBlock, which strips the padding.
                    while (posinput + blocksize_ToRead < input.Length)
                    {
                        input.Read(toRead_buffer, 0, blocksize_ToRead);
                        int numdecbytes = transform.TransformBlock(toRead_buffer, 0, blocksize_ToRead, decrypted_buffer, 0);
                        decrypted_stream.Write(decrypted_buffer, 0, numdecbytes);
                        posinput += blocksize_ToRead;
                    }
                    input.Read(toRead_buffer, 0, (int)(input.Length - posinput));
                    byte[] finalblock = transform.TransformFinalBlock(toRead_buffer, 0, (int)(input.Length - posinput));
                    decrypted_stream.Write(finalblock, 0, finalblock.Length);

                    // The decrypted bytes become the input to inflation. Without the compression
                    // flag, they are also the result.
                    instream = decrypted_stream;
                    instream.Position = 0;
                    outstream = decrypted_stream;
                }/////////////////////////////////////////

                // Inflate the data
                if ((restype & 8) != 0)
                {
                    try
                    {
                        // Inflation writes into the second shared stream, which is likewise
                        // restarted at 0 without truncating.
                        if (recompressed_stream == null)
                            if (_outputSize_Old == Int32.MinValue)
                                recompressed_stream.Capacity = (int)instream.Length * 2;
                            else
                                recompressed_stream.Capacity = _outputSize_Old;

                        recompressed_stream.Position = 0;
                        // DeflateStream reads raw DEFLATE data with no zlib or gzip header.
                        DeflateStream inflater = new DeflateStream(instream, CompressionMode.Decompress);

                        int BUFFSIZE = 1000;
                        byte[] buff = new byte[BUFFSIZE];

                        int numbytes;
                        // Stops at the first read that returns fewer than 1000 bytes. A shorter
                        // read partway through the data would end the loop early.
                        do
                        {
                            numbytes = inflater.Read(buff, 0, BUFFSIZE);
                            if (numbytes == 0)
                                continue;

                            recompressed_stream.Write(buff, 0, numbytes);
                        }
                        while (numbytes >= BUFFSIZE);
                        outstream = recompressed_stream;
                    }
                    catch (Exception)
                    {
                    }
                }

                // The result is a copy, so callers never share the static buffers.
                if (outstream != null)
                    return outstream.ToArray();

                // With neither flag set, the rest of the input after the flag byte is returned as
                // it is.
                byte[] at = new byte[input.Length - input.Position];

                int L = input.Read(at, 0, at.Length);

                return at;
            }
        }
    }
}
