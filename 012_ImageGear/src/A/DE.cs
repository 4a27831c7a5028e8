/*
 * On first use, loads an embedded resource whose name is stored Base64-encoded and decodes it
 * through CE.DecompressStream into the shared table A. B then reads length-prefixed UTF-16 strings
 * out of that table by byte offset.
 */
using System;
using System.Resources;
using System.Reflection;
using System.IO;
using System.Text;

namespace A
{
	internal class DE
	{
		internal static readonly byte[] A;

		static DE()
		{
			if( null == A )
			{
				string in_data = "SW1hZ2VHZWFyLkFydEltYWdlR2Vhci5BcnQ=";
				byte[] decodedBinaryData =
					Convert.FromBase64String( in_data );

				in_data = System.Text.Encoding.UTF8.GetString( decodedBinaryData, 0,
					decodedBinaryData.Length );
				Stream stream =
					System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream( in_data );
				A = CE.DecompressStream( stream );
			}
		}
		/// <summary>
		/// Decodes a length prefix at in_Index. With the top bit clear, one byte holds the length
		/// (0–127). With the top bits 10, two bytes hold a 14-bit length, high byte first. With 11,
		/// four bytes hold 30 bits. The length counts bytes, not characters: prefix 0x81 0x04 gives
		/// 260 bytes, or 130 characters, starting two bytes later. A zero length returns an empty
		/// string. Results are interned, so equal strings share one instance.
		/// </summary>
		internal static string B( int in_Index )
		{
			int length = 0;
			if( 0 == ( DE.A[ in_Index ] & 128 ) )
			{
				length = DE.A[ in_Index ];
				in_Index++;
			}
			else if( 0 == ( DE.A[ in_Index ] & 64 ) )
			{
				length = ( DE.A[ in_Index ] & ~128 ) << 8;
				length |= DE.A[ in_Index + 1 ];
				in_Index += 2;
			}
			else
			{
				length = ( DE.A[ in_Index ] & ~128 & ~64 ) << 24;
				length |= DE.A[ in_Index + 1 ] << 16;
				length |= DE.A[ in_Index + 2 ] << 8;
				length |= DE.A[ in_Index + 3 ];
				in_Index += 4;
			}
			if( 1 > length )
				return string.Empty;
            string returnString = Encoding.Unicode.GetString(DE.A, in_Index, length);
			return string.Intern(returnString);
		}
	}
}
