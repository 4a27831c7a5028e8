/*
 * Decodes a byte stream whose first byte is a flag set. Bit value 2 marks a DES-encrypted body,
 * preceded by an 8-byte IV and an 8-byte key. Bit value 8 marks a deflate-compressed body, which
 * is inflated after any decryption. Both stages write into two shared static memory streams, so a
 * decode runs under one lock, and the result is copied out with ToArray before the lock is
 * released. With neither flag set, the rest of the source stream is returned as read.
 */
using System;
using System.Text;
using System.Reflection;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Globalization;

namespace A
{
	internal class CE
	{
		/// <summary>
		/// Guards the two shared buffers below; DecompressStream holds it for its whole run, so
		/// concurrent callers are serialised.
		/// </summary>
		static private readonly object s_Lock;

		/// <summary>
		/// Flag bits tested against the first byte of the source stream; any other bits in that
		/// byte are ignored.
		/// </summary>
		private const ushort cEncrypted = 2;
		private const ushort cCompressedMedium = 8;

		static CE()
		{
			s_MemoryStreamDecrypt = new MemoryStream( 0 );
			s_MemoryStreamDeflate = new MemoryStream( 0 );
			s_Lock = new object();
		}

		/// <summary>
		/// Returns the text before the first comma of the assembly's full name, which is its simple
		/// name; a full name with no comma comes back whole.
		/// </summary>
		static string GetAssemblyName( Assembly a )
		{
			string s = a.FullName;
			int i = s.IndexOf( ',' );
			if ( 0 <= i )
			{
				s = s.Substring( 0, i );
			}
			return s;

		}

		/// <summary>
		/// Reads the 16 hex digits after the token label into an 8-byte array in the order they are
		/// written. Returns null if the label is absent, if the value is "null", or if parsing
		/// throws, for example on a name too short for 16 digits.
		/// </summary>
		static byte[] GetPublicKeyToken( Assembly a )
		{
			try
			{
				string fullName = a.FullName;
				int i = fullName.IndexOf( "PublicKeyToken=" );
				if( i < 0 )
					i = fullName.IndexOf( "publickeytoken=" );
				if( i < 0 )
					return null;
				// 15 is the length of "PublicKeyToken=", so i now points at the first hex digit.
				i += 15;
				if( ( 'n' == fullName[ i ] ) || ( 'N' == fullName[ i ] ) )
					return null;
				string hexValues = fullName.Substring( i, 16 );
				long value = long.Parse( hexValues,NumberStyles.HexNumber );
				byte[] bytes = BitConverter.GetBytes( value );
				// BitConverter emits the machine's byte order, which is little-endian on common
				// platforms; reversing puts the most significant byte first, matching the written
				// digits.
				Array.Reverse( bytes );
				return bytes;
			}
			catch
			{
			}
			return null;
		}

		internal static byte[] DecompressStream( Stream sourceStream )
		{
			lock( s_Lock )
			{
				MemoryStream decodedStream = null;

				// Everything after this single flag byte is the body.
				ushort flags = (ushort)( sourceStream.ReadByte() );
				if( ( flags & cEncrypted ) != 0 )
				{
					DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider();
					const int ivsize = 8;
					byte[]  iv = new byte[ ivsize ] ;
					sourceStream.Read( iv, 0, ivsize );
					desProvider.IV = iv;

					const int ksize = 8;
					byte[]  k = new byte[ ksize ] ;
					int kBytesRead = sourceStream.Read( k, 0, ksize );
					bool allZeros = true;
					foreach( byte b in k )
					{
						if( 0 != b )
						{
							allZeros = false;
							break;
						}
					}
					// When the eight key bytes read are all zero, the key comes from the executing
					// assembly's public key token instead.
					if( allZeros )
						k = GetPublicKeyToken( Assembly.GetExecutingAssembly() );
					desProvider.Key = k;

					s_MemoryStreamDecrypt.Position = 0;
					ICryptoTransform decryptor = desProvider.CreateDecryptor();
					int inputBlockSize = decryptor.InputBlockSize;
					int outputBlockSize = decryptor.OutputBlockSize;
					byte[] outputBlock = new byte[ outputBlockSize ];
					byte[] inputBlock  = new byte[ inputBlockSize  ];

					// The loop transforms whole blocks only while more than one block remains,
					// leaving the last block for TransformFinalBlock, which removes padding.
					// Example with 8-byte blocks and 24 bytes of ciphertext after the key: two
					// blocks pass through the loop, and the third goes to the final call.
					int position = (int)sourceStream.Position;
					for( ;
						position + inputBlockSize < sourceStream.Length;
						position += inputBlockSize )
					{
						sourceStream.Read(  inputBlock, 0, inputBlockSize );
						int didOutputCount = decryptor.TransformBlock( inputBlock, 0, inputBlockSize, outputBlock, 0 );
						s_MemoryStreamDecrypt.Write( outputBlock, 0, didOutputCount );
					}

					sourceStream.Read(  inputBlock, 0, (int)( sourceStream.Length - position ) );
					byte[] decomp = decryptor.TransformFinalBlock(  inputBlock, 0, (int)( sourceStream.Length - position ) );
					s_MemoryStreamDecrypt.Write( decomp, 0, decomp.Length );

					// Points the rest of decoding at the plaintext from its start, so the deflate
					// step reads decrypted bytes and not the ciphertext.
					sourceStream = s_MemoryStreamDecrypt;
					sourceStream.Position = 0;
					decodedStream = s_MemoryStreamDecrypt;
				}

				if( ( flags & cCompressedMedium ) != 0 )
				{
					try
					{
						s_MemoryStreamDeflate.Position = 0;
						// Inflates in 1000-byte chunks and stops at the first read that returns
						// fewer bytes. If inflating throws, decodedStream keeps its earlier value,
						// so the result falls back to the decrypted bytes or to the raw remainder.
						DeflateStream z = new DeflateStream( sourceStream, CompressionMode.Decompress );
						int bufSize = 1000;
						byte[] buf = new byte[ bufSize ] ;

						while( true )
						{
							int n = z.Read( buf, 0, bufSize );
							if( n > 0 )
							{
								s_MemoryStreamDeflate.Write( buf, 0, n );
							}
							if( bufSize != n )
							{
								break;
							}
						}
						decodedStream = s_MemoryStreamDeflate;
					}
					catch( Exception )
					{
					}
				}

				byte[] results;

				// The result comes from the last stage that ran; with no stage, the unread
				// remainder of the source is copied as is.
				if( null != decodedStream )
				{
					results = decodedStream.ToArray();
				}
				else
				{
					byte[] opt = new byte[ sourceStream.Length - sourceStream.Position ];
					sourceStream.Read( opt, 0, opt.Length );
					results = opt;
				}
				return results;
			}
		}

		private static readonly MemoryStream s_MemoryStreamDeflate;

		private static readonly MemoryStream s_MemoryStreamDecrypt;
	}
}
