/*
 * Loads one table of length-prefixed UTF-16 strings from an embedded resource, once, and returns a
 * string by its byte offset in that table.
 */
using System;
using System.Reflection;
using System.IO;
using System.Text;

namespace A
{

	internal class StringResources
	{
		internal static readonly byte[] Data;

		static StringResources()
		{
			if (StringResources.Data == null)
			{
				string text = "SW1hZ2VHZWFyLkZvcm1hdHMuSnBlZzJrSW1hZ2VHZWFyLkZvcm1hdHMuSnBlZzJr";
				byte[] bytes = Convert.FromBase64String(text);
				text = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
				// The resource name is the Base64 text above, and its stream is decoded by
				// ResourceDecoder.Decode.
				Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(text);
				StringResources.Data = ResourceDecoder.Decode(manifestResourceStream);
			}
		}

		internal static string Get(int offset)
		{
			// The prefix is 1, 2 or 4 bytes, chosen by the top two bits of the first byte. For
			// example, 0x81 0x02 gives 258 bytes, which is 129 characters.
			int num = 0;
			if ((StringResources.Data[offset] & 128) == 0)
			{
				num = StringResources.Data[offset];
				offset++;
			}
			else if ((StringResources.Data[offset] & 64) == 0)
			{
				num = ((int)StringResources.Data[offset] & -129) << 8;
				num |= (int)StringResources.Data[offset + 1];
				offset += 2;
			}
			else
			{
				num = ((int)StringResources.Data[offset] & -193) << 24;
				num |= (int)StringResources.Data[offset + 1] << 16;
				num |= (int)StringResources.Data[offset + 2] << 8;
				num |= (int)StringResources.Data[offset + 3];
				offset += 4;
			}
			if (num < 1)
			{
				return string.Empty;
			}
			string @string = Encoding.Unicode.GetString(StringResources.Data, offset, num);
			// Interning makes repeated lookups share one instance.
			return string.Intern(@string);
		}
	}
}
