using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Globalization;
using System.Security.Cryptography;
using ImageGear.Core;
using ImageGear.Formats.XMP;
using ImageGear.Formats;

namespace A
{
    /// <summary>
    /// Decodes data that may be encrypted and/or compressed.
    /// </summary>
    internal class PackedDataDecoder
    {
        /// <summary>
        /// Decode holds this lock for its whole body because both output buffers are shared static
        /// streams that every call resets and refills.
        /// </summary>
        private static readonly object s_SyncRoot = new Object();
        #region Decoder_limits

        /// <summary>
        /// int.MaxValue marks "no size chosen" for the decrypt buffer, which is then sized from the
        /// input length.
        /// </summary>
        private static readonly int s_DecryptBufferSize = int.MaxValue;
        /// <summary>
        /// int.MinValue marks "no size chosen" for the decompress buffer, which is then sized from
        /// twice the source length.
        /// </summary>
        private static readonly int s_DecompressBufferSize = int.MinValue;
        #endregion Decoder_limits

        #region Allocate_buffers

        private static readonly MemoryStream s_DecryptBuffer = null;

        private static readonly MemoryStream s_DecompressBuffer = null;
        #endregion Allocate_buffers

        #region Constructors

        /// <summary>
        /// Static constructor.
        /// </summary>
        static PackedDataDecoder()
        {
            s_DecryptBuffer = null;
            s_DecompressBuffer = null;
            s_DecryptBufferSize = int.MaxValue;
            s_DecompressBufferSize = int.MinValue;
            // Both buffers start at capacity 0 and grow as data is written. They live for the
            // process and are reused by every Decode call.
            s_DecryptBuffer = new MemoryStream( 0 );
            s_DecompressBuffer = new MemoryStream( 0 );
            s_SyncRoot = new Object();
        }
        #endregion Constructors

        #region PublicKeyToken

        /// <summary>
        /// Gets the name of the AssemblyName.
        /// </summary>
        /// <param name="asm">
        /// The <see cref="Assembly"/> object from which the name is read.
        /// </param>
        /// <returns>The name of <paramref name="asm"/>.</returns>
        private static string GetAssemblyName( Assembly asm )
        {
            // uses string manipulation to split up the full name
            // string returned is of the form:
            // "TestApp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null"

            string FullName = asm.FullName;
            // The simple name ends at the first comma. A full name with no comma is returned
            // whole.
            int Index = FullName.IndexOf( ',' );
            if (Index >= 0)
            {
                FullName = FullName.Substring( 0, Index );
            }

            return FullName;
        }

        /// <summary>
        /// Gets the PublicKeyToken as an array of bytes.
        /// </summary>
        /// <param name="asm">
        /// The <see cref="Assembly"/> object from which the public key token is read.
        /// </param>
        /// <returns>The token of <paramref name="asm"/> as an array of bytes.</returns>
        private static byte[] GetPublicKeyToken( Assembly asm )
        {
            // Any exception, such as a token shorter than 16 characters or non-hex digits, is
            // swallowed and ends in a null return.
            try
            {
                // uses string manipulation to split up the full name
                // string returned is of the form:
                // "TestApp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null"

                string FullName = asm.FullName;
                // Only the exact casing shown or all lower case is found. Any other casing leads
                // to the assert and a null return.
                int Index = FullName.IndexOf( "PublicKeyToken=" );
                if (Index < 0)
                {
                    Index = FullName.IndexOf( "publickeytoken=" );
                }
                if (Index < 0)
                {
                    // Something is wrong
                    System.Diagnostics.Debug.Assert( false, "Assert in getting the PublicKeyToken for assembly" );
                    return null;
                }

                // 15 is the length of "PublicKeyToken=", so Index now points at the first
                // character of the token value.
                Index += 15; // skip past the characters "PublicKeyToken="
                // A value beginning with 'n' or 'N' is read as "null", meaning the assembly has no
                // token.
                if ( FullName[ Index ]=='n' || FullName[ Index ]=='N')
                {
                    // The string is something like "PublicKeyToken=null". This exists for assemblies created
                    // with options like AssemblyKeyFileAttribute("") Just skip it.
                    return null;
                }

                // A token is 16 hex digits, which is 8 bytes. For example, "0123456789abcdef"
                // becomes the bytes 01 23 45 67 89 AB CD EF after the reversal below, on a
                // little-endian host. With HexNumber, tokens whose top bit is set parse as
                // negative longs, and the byte pattern is unchanged.
                string Token = FullName.Substring( Index, 16 );
                long LongToken = long.Parse( Token, NumberStyles.HexNumber );
                byte[] ByteToken = BitConverter.GetBytes( LongToken );
                Array.Reverse( ByteToken );
                return ByteToken;
            }
            catch
            {
            }

            return null;
        }

        #endregion PublicKeyToken

        #region Decoding

        /// <summary>
        /// Layout: a first byte of flags, with bit 0x02 for DES (then an 8-byte IV and an 8-byte
        /// key) and bit 0x08 for deflate. The input must be seekable, because Length and Position
        /// are read. On an empty stream ReadByte returns -1, which casts to 0xFFFF, so both flag
        /// bits test as set.
        /// </summary>
        internal static byte[] Decode( Stream input )
        {
            lock (s_SyncRoot)
            {
                Stream Source = input;
                MemoryStream Stream = null;

                // Type of encoding
                ushort Type = (ushort)input.ReadByte();
                if ((Type & 0x02) != 0)
                {
                    // Then we handle DES

                    DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                    // Taking IV
                    byte[] IV = new byte [ 8 ];
                    int Read = input.Read( IV, 0, 8 );

                    des.IV = IV;
                    // Check the key
                    byte[] CustomKey = new byte[8];
                    input.Read( CustomKey, 0, 8 );
                    // Eight zero bytes in the key field mean the key is taken from the executing
                    // assembly's public key token instead of the stream.
                    bool Default = true;
                    foreach (byte B in CustomKey)
                    {
                        if (B != 0)
                        {
                            Default = false;
                            break;
                        }
                    }
                    if (Default)
                    {
                        // Then we are looking for the PublicKey
                        CustomKey = PackedDataDecoder.GetPublicKeyToken( System.Reflection.Assembly.GetExecutingAssembly() );
                    }
                    // DES needs an 8-byte key, which matches the 8-byte token. If the token lookup
                    // returned null, this assignment throws.
                    des.Key = CustomKey;
                    // specify the output data buffer we are using here
                    if ( s_DecryptBuffer == null )
                    {
                        if ( s_DecryptBufferSize == int.MaxValue )
                        {
                            // initial value - file length
                            s_DecryptBuffer.Capacity = (int)input.Length;
                        }
                        else
                        {
                            // user defined value
                            s_DecryptBuffer.Capacity = s_DecryptBufferSize;
                        }
                    }
                    // Position and length are reset so that no bytes from an earlier call remain
                    // ahead of this call's output.
                    s_DecryptBuffer.Position = 0;
                    s_DecryptBuffer.SetLength( 0 );
                    // The encrypted byte stream is made up of Overhead+Data where the Data is made up of
                    // Header+EncryptedData. We copy Overhead to result byte stream right away and decrypt the Data
                    ICryptoTransform Transform = des.CreateDecryptor();

                    // The input and Output block size is fixed for a given decryptor
                    int InputBlockSize = Transform.InputBlockSize;
                    // For DES both block sizes are 8 bytes, so each TransformBlock call consumes
                    // and emits one 8-byte block.
                    int OutputBlockSize = Transform.OutputBlockSize;

                    byte[] OutBuffer = new byte[ Transform.OutputBlockSize ];
                    byte[] InBuffer = new byte[ Transform.InputBlockSize ];

                    // The loop stops while at most one block remains, so the last block always
                    // goes through TransformFinalBlock, which removes the padding. For example,
                    // with Position 17 and Length 57, blocks at 17, 25, 33 and 41 are decrypted in
                    // the loop and the block at 49 is decrypted as the final block.
                    int Position = (int)input.Position;
                    // Iterate through all blocks
                    while (Position + InputBlockSize < input.Length)
                    {
                        // Take block's data with specified size
                        input.Read( InBuffer, 0, InputBlockSize );

                        // process the data input block and place the result into the output block
                        int Bytes = Transform.TransformBlock( InBuffer, 0, InputBlockSize, OutBuffer, 0 );

                        // write the decrypted data to the memory stream we created
                        s_DecryptBuffer.Write( OutBuffer, 0, Bytes );

                        Position += InputBlockSize;
                    }
                    // final block
                    // read the last of the data into the input buffer
                    input.Read( InBuffer, 0, (int)(input.Length - Position) );
                    // process the final block
                    byte[] Last = Transform.TransformFinalBlock( InBuffer, 0, (int)(input.Length - Position) );
                    s_DecryptBuffer.Write( Last, 0, Last.Length );

                    // After we are finished, we move to result stream
                    Source = s_DecryptBuffer;
                    // The buffer is rewound so that decompression reads the decrypted bytes from
                    // their start.
                    Source.Position = 0;
                    // Setting the result here means the decrypted bytes are returned even when the
                    // deflate flag is absent or decompression throws.
                    Stream = s_DecryptBuffer;
                }

                // Then check, if we compress data
                if ((Type & 0x08) != 0)
                {
                    // Then the data is compressed
                    try
                    {
                        // specify the output data buffer we are using here
                        if ( s_DecompressBuffer == null )
                        {
                            if ( s_DecompressBufferSize == int.MinValue )
                            {
                                // initial value - 2* file length
                                s_DecompressBuffer.Capacity = (int)Source.Length * 2;
                            }
                            else
                            {
                                // user defined value
                                s_DecompressBuffer.Capacity = s_DecompressBufferSize;
                            }
                        }

                        // The same reset as for the decrypt buffer. Without decryption, Source is
                        // the input itself, read from just after the flag byte.
                        s_DecompressBuffer.Position = 0;
                        s_DecompressBuffer.SetLength( 0 );

                        DeflateStream d = new DeflateStream(Source, CompressionMode.Decompress);
                        int chuckSize = 1000;
                        byte[] buffer = new byte[chuckSize];

                        int bytesRead = 0;
                        do
                        {
                            // Data is copied in 1000-byte chunks. The loop ends at the first read
                            // that returns fewer than 1000 bytes.
                            bytesRead = d.Read(buffer, 0, chuckSize);
                            if (bytesRead > 0)
                            {
                                s_DecompressBuffer.Write(buffer, 0, bytesRead);
                            }
                        } while (bytesRead >= chuckSize);
                        // This is set only after the copy completes. On an exception, Stream keeps
                        // the decrypted buffer, or null when no decryption ran.
                        Stream = s_DecompressBuffer;
                    }
                    catch ( Exception ) // ignore invalid compressed stream
                    {
                        // We just return result of decryption.
                    }
                }

                if (Stream != null)
                {
                    // ToArray copies the contents, so the returned array is unaffected when the
                    // next call reuses the shared buffer.
                    return Stream.ToArray();
                }
                else
                {
                    // Otherwise we copy the stream AS IS - there's no encrypting/compression
                    byte[] Array = new byte[input.Length - input.Position];
                    // With neither flag set, the result is everything after the flag byte,
                    // unchanged.
                    int Read = input.Read( Array, 0, Array.Length );
                    return Array;
                }
            }
        }
#endregion Decoding
    }
}
