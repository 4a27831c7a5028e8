using System;
using System.Text;

namespace ImageGear.Web.Internal
{
	internal class StringTranslate
	{
        /// <summary>
        /// Contains all of the unicode symbols in a rather non-human-readable fashion,
        /// encoded for space conservation.
        /// </summary>
        internal static readonly byte[] rawStringData;

		/// <summary>
		/// Runs once per AppDomain. The resource name is stored as Base64 of UTF-8 text, and the
		/// resource is unwrapped by StreamIOHelper before any Decode call can use it.
		/// </summary>
		static StringTranslate()
		{
			if (rawStringData == null)
			{
				string resourceName
					= "SW1hZ2VHZWFyLldlYi5JbWFnZURhdGFQcm9jZXNzb3JJbWFnZUdlYXIuV2ViLkltYWdlRGF0YVByb2Nlc3Nvcg==";

				byte[] resourceBytes = Convert.FromBase64String(resourceName);
				resourceName = Encoding.UTF8.GetString(resourceBytes, 0, resourceBytes.Length);

				System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
				rawStringData = StreamIOHelper.ReadCompressedIfNecessary(stream);
			}
		}

		/// <summary>
		/// Initializes a new instance of the StringTranslate class.		
		/// </summary>
		public StringTranslate()
		{
		}

		/// <summary>
		/// Returns buffered and interned string data.
		/// </summary>
		/// <param name="stringOffset">The offset of the string's raw data.</param>
		/// <returns>The string from the raw data.</returns>
		internal static string Decode(int stringOffset)
		{
			// We read the length of the string from specific
			// sequences of bits to make thievery as difficult as possible.
			int length = 0;
			// The top bits of the first byte pick the width of the length prefix. 0xxxxxxx is one
			// byte (0–127), 10xxxxxx is two bytes (14 bits), and 11xxxxxx is four bytes (30 bits).
			if ((rawStringData[stringOffset] & 128) == 0)
			{
				length = rawStringData[stringOffset];
				++stringOffset;
			}
			else if ((rawStringData[stringOffset] & 64) == 0)
			{
				// Example: the bytes 0x81 0x02 give (0x01 << 8) | 0x02 = 258 bytes, read from the
				// third byte on.
				length = (rawStringData[stringOffset] & ~128) << 8;
				length |= rawStringData[stringOffset + 1];
				stringOffset += 2;
			}
			else
			{
				length = (rawStringData[stringOffset] & ~192) << 24;
				length |= rawStringData[stringOffset + 1] << 16;
				length |= rawStringData[stringOffset + 2] << 8;
				length |= rawStringData[stringOffset + 3];
				stringOffset += 4;
			}
            
			// The length counts bytes of UTF-16LE text, so 258 bytes decode to 129 characters.
			if (length < 1)
				return string.Empty;

			string theString = Encoding.Unicode.GetString(rawStringData, stringOffset, length);
			// Interning makes repeated lookups of the same offset share one string instance.
			return string.Intern(theString);
		}
	}
}
