/*
 * Turns PDF hex text into bytes, two characters per byte, after tidying a trailing '>' delimiter.
 */
using System;
using hb;

namespace App.Pdf {
	// Utility functions to decode PDF hex data
	internal static class HexDecoder {
		private const byte EHexDBreakByte = (byte)'>';

		public static byte[] Decode( string data ) {
			// With odd length, trailing '>' characters are dropped, so "4A>" gives 0x4A. With even
			// length ending in '>', every '>' becomes '0', so "4>" gives 0x40.
			if( data.Length % 2 == 1 ) {
				var chars = new[] {
					(char) '>'
				};
				data = data.TrimEnd( chars );
			} else if( data.Length > 0 && data[data.Length - 1] == (char)EHexDBreakByte ) {
				data = data.Replace( (char)EHexDBreakByte, (char)'0' );
			}
			return DoDecode( data );
		}

		private static byte[] DoDecode( string data ) {
			// Text still odd after tidying, such as "ABC", throws.
			if( data.Length % 2 == 1 ) {
				throw new Exception( ResourceStrings.InvalidHexString() );
			}
			var result = new byte[data.Length >> 1];
			for( var i = 0; i < ( data.Length >> 1 ); i++ ) {
				result[i] = (byte)( ( HexValue( data[i << 1] ) << 4 ) + HexValue( data[( i << 1 ) + 1] ) );
			}
			return result;
		}

		public static int HexValue( char c ) {
			// '0'-'9' subtract 48, 'A'-'F' subtract 55 and 'a'-'f' subtract 87; e.g. 'B' (66)
			// gives 11.
			return c - ( c < 58 ? 48 : c < 97 ? 55 : 87 );
		}
	}
}
