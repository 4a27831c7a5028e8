/*
 * Provides generic min, max and clamp helpers over IComparable, whole-stream copy and conversion
 * helpers, and a pair of string substitutions that map five character sequences to replacements
 * and back. The stream helpers follow one pattern: rewind the source to position 0, truncate or
 * size the destination, write, then rewind so the caller can read the result from the start. They
 * therefore need seekable streams. The string overloads of ToMemoryStream and WriteToStream encode
 * text as UTF-8, then delegate to the byte overloads.
 */
using System;
using System.Text;
using System.IO;

namespace A {
	/// 
	/// @ingroup Utilities
	/// 
	/// @brief Static min/max, stream and text functions.
	/// 
	internal static class Utilities {
		/// <summary>
		/// Keeps a as the current best and replaces it only with an item that compares strictly
		/// smaller, so on ties the earliest argument wins. For example, Min(5, 3, 7, 3) returns the
		/// first 3, and with no extra arguments a comes back unchanged.
		/// </summary>
		public static T		Min<T>(T a, params T[] maxTest) where T : IComparable {
			foreach(T item in maxTest)
				if(item.CompareTo(a) < 0)
					a			= item;
			return a;
		}

		/// <summary>
		/// Mirrors Min with a strictly-greater test, so the earliest of equal maxima is returned.
		/// </summary>
		public static T		Max<T>(T a, params T[] maxTest) where T : IComparable {
			foreach(T item in maxTest)
				if(item.CompareTo(a) > 0)
					a			= item;
			return a;
		}

		/// <summary>
		/// Tests the lower bound first, so if min exceeds max, a value below min yields min and any
		/// other value yields max. For example, Clamp(12, 0, 10) passes the first test, fails the
		/// second and returns 10.
		/// </summary>
		public static T		Clamp<T>(T x, T min, T max) where T : IComparable {
			if(x.CompareTo(min) >= 0) {
				if(x.CompareTo(max) <= 0)
					return x;					//x is inside the bounds.
				else
					return max;					//x is outside the maximum bound.
			} else {
				return min;						//x is outside the minimum bound.
			}
		}

		/// <summary>
		/// Replaces the whole content of output with input read from its start in 64 KB chunks,
		/// then returns output with both streams rewound to position 0.
		/// </summary>
		public static Stream	CopyStream(Stream input, Stream output) {
			Byte[] buffer							= new Byte[65536]; // 64K buffer

			input.Seek(0, SeekOrigin.Begin);
			// Prepare output
			Int64 startOutput						= output.Seek(0, SeekOrigin.Begin);
			// Truncating first leaves no trailing old bytes when the new content is shorter.
			output.SetLength(0);

			// Copy input
			Int32 read;
			while((read = input.Read(buffer, 0, buffer.Length)) != 0)
				output.Write(buffer, 0, read);

			// Reset input and output
			input.Seek(0, SeekOrigin.Begin);
			Int64 endOutput							= output.Seek(0, SeekOrigin.Begin);

			return output;
		}

		/// <summary>
		/// The replacements run in this order, so each later Replace also sees the output of
		/// earlier ones. RecoverSpecialChars applies the same five pairs with source and
		/// replacement swapped.
		/// </summary>
		public static String	ReplaceSpecialChars(String text) {
			return text.Replace(GHE.B(20994)	, GHE.B(20958))
				       .Replace(GHE.B(21000)	, GHE.B(20968))
				       .Replace(GHE.B(23442)	, GHE.B(23445))
				       .Replace(GHE.B(20997)	, GHE.B(20963))
				       .Replace(GHE.B(23450)	, GHE.B(23453))
				       ;
		}

		public static String	ReplaceSpecialChars(Char c) {
			return Utilities.ReplaceSpecialChars(c.ToString());
		}

		public static String	RecoverSpecialChars(String text) {
			return text.Replace(GHE.B(20958)	, GHE.B(20994))
				       .Replace(GHE.B(20968)	, GHE.B(21000))
				       .Replace(GHE.B(23445)	, GHE.B(23442))
				       .Replace(GHE.B(20963)	, GHE.B(20997))
				       .Replace(GHE.B(23453)	, GHE.B(23450))
				       ;
		}

		public static void		Log(String format, params Object[] args) {
		}

		public static void		LogError(String format, params Object[] args) {
		}
	}

	/// 
	/// @ingroup Utilities
	/// 
	/// @brief Static stream functions.
	/// 
	internal static class StreamUtilities {
		/// <summary>
		/// Sizes the buffer from the stream's Length and reads from position 0, so the stream must
		/// be seekable and report its length.
		/// </summary>
		public static Byte[]		ToBytes(Stream stream) {
			Byte[] bytes							= new Byte[stream.Length];
			stream.Seek(0, SeekOrigin.Begin);
			stream.Read(bytes, 0, bytes.Length);
			return bytes;
		}

		public static String		ToStringUTF8(Stream stream) {
			return Encoding.UTF8.GetString(StreamUtilities.ToBytes(stream));
		}

		public static MemoryStream	ToMemoryStream(Byte[] bytes) {
			MemoryStream stream						= new MemoryStream();
			stream.Write(bytes, 0, bytes.Length);
			stream.Seek(0, SeekOrigin.Begin);
			return stream;
		}

		public static MemoryStream	ToMemoryStream(String text) {
			return ToMemoryStream(Encoding.UTF8.GetBytes(text));
		}

		/// <summary>
		/// Sets the length to exactly the byte count before writing, so longer earlier content is
		/// cut off.
		/// </summary>
		public static T				WriteToStream<T>(Byte[] bytes, T output) where T : Stream {
			Int64 startOutput						= output.Seek(0, SeekOrigin.Begin);
			output.SetLength(bytes.Length);
			output.Write(bytes, 0, bytes.Length);
			output.Seek(0, SeekOrigin.Begin);
			return output;
		}

		public static T				WriteToStream<T>(String text, T output) where T : Stream {
			return WriteToStream<T>(Encoding.UTF8.GetBytes(text), output);
		}

		/// <summary>
		/// Follows the same steps as Utilities.CopyStream, but with a 256 KB buffer and a Flush
		/// before the final rewind.
		/// </summary>
		public static T				CopyToStream<T>(Stream input, T output) where T : Stream {
			Byte[] buffer							= new Byte[262144]; // 256K buffer

			input.Seek(0, SeekOrigin.Begin);
			// Prepare output
			Int64 startOutput						= output.Seek(0, SeekOrigin.Begin);
			output.SetLength(0);

			// Copy input
			Int32 read;
			while((read = input.Read(buffer, 0, buffer.Length)) != 0)
				output.Write(buffer, 0, read);

			// Reset input and output
			input.Seek(0, SeekOrigin.Begin);
			output.Flush();
			Int64 endOutput							= output.Seek(0, SeekOrigin.Begin);

			return output;
		}

		public static void			Log(String format, params Object[] args) {
		}
	}
}
