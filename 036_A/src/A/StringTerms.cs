/*
 * Supplies strings at runtime from a byte block held in an embedded manifest resource. The static
 * constructor of StringTerms loads the whole block once through Zip.GetBytes, and Get reads one
 * length-prefixed UTF-16 string at a given byte offset. Zip.GetBytes reads a leading flags byte
 * from the stream. Bit value 2 selects DES decryption, and bit value 8 selects Deflate
 * decompression, which runs after decryption when both bits are set. Callers pass fixed offsets,
 * so each offset must point at the start of a length prefix in Data.
 */
using System;
using System.Globalization;
using System.IO.Compression;
using System.IO;
using System.Security.Cryptography;
using System.Reflection;
using System.Text;

namespace A
{
	[AttributeUsage( AttributeTargets.Assembly )]
	public class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute( string str )
		{
		}
	}
}

namespace ImageGear.Comparison
{
    internal class StringTerms
    {
        /// <summary>
        /// Holds the bytes of every string; it is assigned once by the static constructor and only
        /// read after that.
        /// </summary>
        internal static readonly byte[] Data;

        static StringTerms()
        {
            if ( Data == null )
            {
                // The manifest resource name is stored Base64-encoded and is decoded as UTF-8
                // before the lookup.
                string resourceName = "SW1hZ2VHZWFyLkNvbXBhcmlzb25JbWFnZUdlYXIuQ29tcGFyaXNvbg==";
                byte[] base64Bytes = Convert.FromBase64String( resourceName );
                resourceName = Encoding.UTF8.GetString( base64Bytes, 0, base64Bytes.Length );
                Stream manifestStream = Assembly.GetExecutingAssembly().GetManifestResourceStream( resourceName );
                Data = Zip.GetBytes( manifestStream );
            }
        }

        /// <summary>
        /// Reads a big-endian length prefix at offset, then that many bytes of UTF-16 little-endian
        /// text. A first byte below 0x80 is itself the length (0 to 127). A first byte of the form
        /// 10xxxxxx gives 14 bits of length across two bytes, and 11xxxxxx gives 30 bits across
        /// four. Example: the bytes 0x81 0x02 give (0x01 &lt;&lt; 8) | 0x02 = 258 bytes, which
        /// decode to 129 characters.
        /// </summary>
        internal static string Get( int offset )
        {
            int length = 0;
            if ( ( Data[offset] & 0x80 ) == 0 )
            {
                length = Data[offset];
                offset++;
            }
            else if ( ( Data[offset] & 0x40 ) == 0 )
            {
                length = ( Data[offset] & ~0x80 ) << 8;
                length |= Data[offset + 1];
                offset += 2;
            }
            else
            {
                length = ( Data[offset] & ~0xC0 ) << 24;
                length |= Data[offset + 1] << 16;
                length |= Data[offset + 2] << 8;
                length |= Data[offset + 3];
                offset += 4;
            }
            // A zero length yields the empty string.
            if ( length < 1 )
            {
                return string.Empty;
            }
            string value = Encoding.Unicode.GetString( Data, offset, length );
            return string.Intern( value );
        }
    }

    internal class Zip
    {
        /// <summary>
        /// Guards GetBytes, because its two work buffers are static and shared by every call.
        /// </summary>
        private static readonly object SyncRoot = new object();

        private static readonly MemoryStream DecryptBuffer = new MemoryStream( 0 );

        private static readonly MemoryStream InflateBuffer = new MemoryStream( 0 );

        /// <summary>
        /// Returns the 8 token bytes parsed from the assembly's FullName. It returns null when
        /// there is no token, when the token is "null", or when parsing throws. The 16 hex digits
        /// become a long; on a little-endian machine the reversal puts the bytes in text order, so
        /// 0123456789abcdef gives 01 23 45 67 89 AB CD EF.
        /// </summary>
        private static byte[] GetPublicKeyToken( Assembly assembly )
        {
            try
            {
                string fullName = assembly.FullName;
                int index = fullName.IndexOf( "PublicKeyToken=" );
                if ( index < 0 )
                {
                    index = fullName.IndexOf( "publickeytoken=" );
                }
                if ( index < 0 )
                {
                    return null;
                }
                index += 15;
                if ( fullName[index] == 'n' || fullName[index] == 'N' )
                {
                    return null;
                }
                string token = fullName.Substring( index, 16 );
                long value = long.Parse( token, NumberStyles.HexNumber );
                byte[] bytes = BitConverter.GetBytes( value );
                Array.Reverse( bytes );
                return bytes;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Expects one flags byte first. When bit 2 is set, an 8-byte IV and an 8-byte key follow,
        /// then DES ciphertext; otherwise the payload follows directly. Returns the processed
        /// bytes, or the rest of the stream unchanged when no step produced output.
        /// </summary>
        internal static byte[] GetBytes( Stream stream )
        {
            lock ( SyncRoot )
            {
                Stream source = stream;
                MemoryStream output = null;
                ushort flags = (ushort)stream.ReadByte();
                if ( ( flags & 2 ) != 0 )
                {
                    DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                    byte[] iv = new byte[8];
                    stream.Read( iv, 0, 8 );
                    des.IV = iv;
                    byte[] key = new byte[8];
                    stream.Read( key, 0, 8 );
                    bool keyIsEmpty = true;
                    foreach ( byte value in key )
                    {
                        if ( value != 0 )
                        {
                            keyIsEmpty = false;
                            break;
                        }
                    }
                    // An all-zero key field means the key is taken from the executing assembly's
                    // public key token instead.
                    if ( keyIsEmpty )
                    {
                        key = GetPublicKeyToken( Assembly.GetExecutingAssembly() );
                    }
                    des.Key = key;
                    DecryptBuffer.Position = 0L;
                    ICryptoTransform decryptor = des.CreateDecryptor();
                    int blockSize = decryptor.InputBlockSize;
                    byte[] outputBlock = new byte[decryptor.OutputBlockSize];
                    byte[] inputBlock = new byte[decryptor.InputBlockSize];
                    // Blocks are fed only while more than one full block remains, so the final
                    // remainder goes to TransformFinalBlock, which removes padding. Example: 24
                    // ciphertext bytes give two loop blocks and one 8-byte final block.
                    int position = (int)stream.Position;
                    for ( ; position + blockSize < stream.Length; position += blockSize )
                    {
                        stream.Read( inputBlock, 0, blockSize );
                        int written = decryptor.TransformBlock( inputBlock, 0, blockSize, outputBlock, 0 );
                        DecryptBuffer.Write( outputBlock, 0, written );
                    }
                    stream.Read( inputBlock, 0, (int)( stream.Length - position ) );
                    byte[] finalBlock = decryptor.TransformFinalBlock( inputBlock, 0, (int)( stream.Length - position ) );
                    DecryptBuffer.Write( finalBlock, 0, finalBlock.Length );
                    source = DecryptBuffer;
                    source.Position = 0L;
                    output = DecryptBuffer;
                }
                if ( ( flags & 8 ) != 0 )
                {
                    try
                    {
                        InflateBuffer.Position = 0L;
                        DeflateStream inflater = new DeflateStream( source, CompressionMode.Decompress );
                        int bufferSize = 1000;
                        byte[] buffer = new byte[bufferSize];
                        int read;
                        do
                        {
                            read = inflater.Read( buffer, 0, bufferSize );
                            if ( read > 0 )
                            {
                                InflateBuffer.Write( buffer, 0, read );
                            }
                        } while ( read >= bufferSize );
                        output = InflateBuffer;
                    }
                    catch ( Exception )
                    {
                    }
                }
                // If inflation threw, output stays as the decryption step left it, or null, and
                // the exception is discarded.
                if ( output != null )
                {
                    return output.ToArray();
                }
                // When neither step produced output, the bytes after the flags byte are returned
                // as read.
                byte[] raw = new byte[stream.Length - stream.Position];
                stream.Read( raw, 0, raw.Length );
                return raw;
            }
        }
    }
}
