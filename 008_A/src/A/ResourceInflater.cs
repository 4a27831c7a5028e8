using System;
using System.Globalization;
using System.Reflection;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Security;

namespace A
{
/// <summary>
/// Turns an embedded resource stream into plain bytes, decrypting and/or decompressing as the
/// leading header byte says.
/// </summary>
internal class ResourceInflater
{
private static readonly object          SyncRoot;
private static readonly int             DecryptedCapacity;
private static readonly int             DecompressedCapacity;
private static readonly MemoryStream    DecryptedStream;		// cached output stream of decrypted data
private static readonly MemoryStream    DecompressedStream;		// cached output stream of decompressed data

static ResourceInflater()
{
	DecryptedStream = null;
	DecompressedStream = null;
	//
	DecryptedCapacity = Int32.MaxValue;    // we can specify fixed size of decrypted buffer, but normally large enough
	DecompressedCapacity = Int32.MinValue;    // same for decompressed, in rare cases of too optimistic estimates - memory stream will expand
	//
	DecryptedStream = new MemoryStream( 0 );
	DecompressedStream = new MemoryStream( 0 );
	//
	SyncRoot = new object();

}


private static string GetShortName( Assembly assembly )
{
	string name = assembly.FullName;
	int    comma = name.IndexOf( ',' );
	if( comma >= 0 )
		name = name.Substring( 0, comma );

	return name;
}


/// <summary>
/// Returns the eight token bytes in the order they are written in the assembly's full name, or null
/// when the assembly is unsigned or the name can't be parsed.
/// </summary>
private static byte[] GetPublicKeyToken( Assembly assembly )
{
	try
	{
		byte[] token;
		string fullName = assembly.FullName;
		int    index    = fullName.IndexOf( "PublicKeyToken=" );
		if( index < 0 ) {index = fullName.IndexOf( "publickeytoken=" );}
		if( index < 0 ) {return null;}

		// 15 is the length of "PublicKeyToken=", so index now points at the first hex digit.
		index += 15;
		// An unsigned assembly shows "null" here, so there is no token to use.
		if( fullName[index] == 'n' || fullName[index] == 'N' )
			return null;

		string hex = fullName.Substring( index, 16 );

		long tok = Int64.Parse( hex, NumberStyles.HexNumber );
		token = BitConverter.GetBytes( tok );
		// BitConverter yields the low byte first on little-endian hosts; reversing restores the
		// order of the hex text.
		Array.Reverse( token );

		return token;
	}
	catch // just in case
	{
	}

	return null;
}


/// <summary>
/// Inflates (uncompresses and decrypts if necessary) resource stream.
/// </summary>
/// <remarks>
/// Stream must be in the following format:
/// 1st byte:
/// bit value 2 - data stream is encrypted (followed by 8 bytes of IV and 8 bytes of key,
///               an all-zero key meaning the assembly's public key token)
/// bit value 8 - data stream is compressed
/// then binary resource data as defined in the above bits
/// </remarks>
internal static byte[] Inflate( Stream source )
{
Stream        input;
MemoryStream  output;
DeflateStream inflater;
ushort        hdr;
byte[]        result;
int           count = 0;


// NOTE: locking whole block for 1 instance at a time usage
lock( SyncRoot )
{

input  = source;
output = null;

// Only the header bits 2 (encrypted) and 8 (compressed) are tested; the rest of the byte is
// ignored.
hdr = (ushort)source.ReadByte();


if( (hdr & 2) != 0 )
{
	byte[] key = new byte[8];
	byte[] iv  = new byte[8];

	DESCryptoServiceProvider des = new DESCryptoServiceProvider();
	source.Read( iv, 0, 8 );
	des.IV = iv;

	// 8 bytes of encryption key
	source.Read( key, 0, 8 );

	// check if key comes from internal resource
	bool useToken = true;
	// An all-zero key in the stream means the key comes from the executing assembly's public key
	// token instead.
	foreach( byte b in key )
		if( b != 0 )
		{
			useToken = false;
			break;

		}

	if( useToken )
		key = ResourceInflater.GetPublicKeyToken( Assembly.GetExecutingAssembly() );

	des.Key = key;

	if( DecryptedStream == null )
	{
		if( DecryptedCapacity == Int32.MaxValue )
			DecryptedStream.Capacity = (int)source.Length;
		else
			DecryptedStream.Capacity = DecryptedCapacity;
	}
	DecryptedStream.Position = 0;		// (we will move MemoryStream position only, it doesn't affect source stream)


	ICryptoTransform decryptor = des.CreateDecryptor();
	int              blockSize = decryptor.InputBlockSize;

	byte[]           outBlock  = new byte[decryptor.OutputBlockSize];
	byte[]           inBlock   = new byte[decryptor.InputBlockSize];
	int              position  = (int)source.Position;

	// Every block except the last goes through TransformBlock. The remainder is left for
	// TransformFinalBlock, which removes the padding.
	while( position + blockSize < source.Length )
	{
		source.Read( inBlock, 0, blockSize );
		count = decryptor.TransformBlock( inBlock, 0, blockSize, outBlock, 0 );

		DecryptedStream.Write( outBlock, 0, count );

		position += blockSize;
	}

	source.Read( inBlock, 0, (int)(source.Length - position) );

	byte[] finalBlock = decryptor.TransformFinalBlock( inBlock, 0, (int)(source.Length - position) );
	DecryptedStream.Write( finalBlock, 0, finalBlock.Length );

	input = DecryptedStream;
	input.Position = 0;

	output = DecryptedStream;
}

// When both bits are set, decompression reads the decrypted stream, so decryption must run first.
if( (hdr & 8) != 0 )
{
	try
	{
		if( DecompressedStream == null )
		{
			if( DecompressedCapacity == Int32.MinValue )
				DecompressedStream.Capacity = ((int)input.Length)*2;	// (not that it matters cause the stream will dynamically capacitate)
			else
				DecompressedStream.Capacity = DecompressedCapacity;
		}

		DecompressedStream.Position = 0; // (we will move MemoryStream position only, it doesn't affect source stream)


		inflater = new DeflateStream( input, CompressionMode.Decompress );
		
		const int   bs = 1000;  // arbitrary buffer size for decompression
		int         real;
		byte[]      buffer = new byte[bs];

		// The loop ends on the first short read, which is taken as the end of the inflated data.
		do
		{
			real = inflater.Read( buffer, 0, bs );
			if( real > 0 )
				DecompressedStream.Write( buffer, 0, real );
		} while( real >= bs );

		output = DecompressedStream;
	}
	catch( Exception )
	{
	}
}


if( output != null )
{
	result = output.ToArray();
}
else // no encryption/compression
{
	// With neither bit set, the result is the rest of the source after the header byte.
	count = (int)(source.Length - source.Position);
	byte[] plain = new byte[count];
	source.Read( plain, 0, count );
	result = plain;
}

}
return result;
}


};  // ResourceInflater

}
